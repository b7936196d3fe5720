// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine; see README.md.
// This file: Callback<T>, CallResult<T> and the queue that SteamAPI.RunCallbacks empties.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal interface IStubDispatchTarget
    {
        void Run(object data, bool ioFailure);
    }

    /// <summary>
    /// Callback registration is kept until UnRegister; each event of type T reaches every handler
    /// registered when RunCallbacks delivers it.
    /// </summary>
    public class Callback<T> : IStubDispatchTarget
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate m_func;

        public Callback(DispatchDelegate func, bool bGameServer = false)
        {
            m_func = func;
            StubDispatch.AddCallback(typeof(T), this);
        }

        public void UnRegister()
        {
            StubDispatch.RemoveCallback(typeof(T), this);
        }

        void IStubDispatchTarget.Run(object data, bool ioFailure)
        {
            m_func((T)data);
        }
    }

    /// <summary>
    /// Waits for the result of one API call; it is dropped after its one delivery.
    /// </summary>
    public class CallResult<T> : IStubDispatchTarget
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        readonly APIDispatchDelegate m_func;

        public CallResult(APIDispatchDelegate func, SteamAPICall_t hAPICall)
        {
            m_func = func;
            StubDispatch.Watch(hAPICall.m_SteamAPICall, this);
        }

        void IStubDispatchTarget.Run(object data, bool ioFailure)
        {
            m_func((T)data, ioFailure);
        }
    }

    internal static class StubDispatch
    {
        struct Pending
        {
            public object Data;
            public ulong Call;
            public bool IoFailure;
        }

        static readonly object s_gate = new object();
        static readonly Dictionary<Type, List<IStubDispatchTarget>> s_callbacks = new Dictionary<Type, List<IStubDispatchTarget>>();
        static readonly Dictionary<ulong, IStubDispatchTarget> s_calls = new Dictionary<ulong, IStubDispatchTarget>();
        static readonly Queue<Pending> s_queue = new Queue<Pending>();
        static ulong s_lastCall;

        internal static void AddCallback(Type t, IStubDispatchTarget target)
        {
            lock (s_gate)
            {
                if (!s_callbacks.TryGetValue(t, out var list))
                {
                    s_callbacks[t] = list = new List<IStubDispatchTarget>();
                }
                if (!list.Contains(target))
                {
                    list.Add(target);
                }
            }
        }

        internal static void RemoveCallback(Type t, IStubDispatchTarget target)
        {
            lock (s_gate)
            {
                if (s_callbacks.TryGetValue(t, out var list))
                {
                    list.Remove(target);
                }
            }
        }

        internal static void Watch(ulong call, IStubDispatchTarget target)
        {
            if (call == 0)
            {
                return;
            }
            lock (s_gate)
            {
                s_calls[call] = target;
            }
        }

        /// <summary>A fresh, never-zero handle for an asynchronous call.</summary>
        internal static SteamAPICall_t NewCall()
        {
            lock (s_gate)
            {
                return new SteamAPICall_t { m_SteamAPICall = ++s_lastCall };
            }
        }

        /// <summary>Queues a callback (call == 0) or the result of a call for the next RunCallbacks.</summary>
        internal static void Post(object data, ulong call = 0, bool ioFailure = false)
        {
            lock (s_gate)
            {
                s_queue.Enqueue(new Pending { Data = data, Call = call, IoFailure = ioFailure });
            }
        }

        /// <summary>
        /// Delivers what was queued before this call. A call result goes to its CallResult; every
        /// successful event also goes to the Callback handlers of its type, as Steam does.
        /// </summary>
        internal static void Run()
        {
            int count;
            lock (s_gate)
            {
                count = s_queue.Count;
            }
            for (int i = 0; i < count; i++)
            {
                Pending p;
                IStubDispatchTarget result = null;
                List<IStubDispatchTarget> handlers = null;
                lock (s_gate)
                {
                    if (s_queue.Count == 0)
                    {
                        return;
                    }
                    p = s_queue.Dequeue();
                    if (p.Call != 0 && s_calls.TryGetValue(p.Call, out result))
                    {
                        s_calls.Remove(p.Call);
                    }
                    if (!p.IoFailure && s_callbacks.TryGetValue(p.Data.GetType(), out var list))
                    {
                        handlers = new List<IStubDispatchTarget>(list);
                    }
                }
                result?.Run(p.Data, p.IoFailure);
                if (handlers == null)
                {
                    continue;
                }
                foreach (var h in handlers)
                {
                    bool still;
                    lock (s_gate)
                    {
                        still = s_callbacks.TryGetValue(p.Data.GetType(), out var now) && now.Contains(h);
                    }
                    // A handler unregistered by an earlier one (e.g. a screen closing) is skipped.
                    if (still)
                    {
                        h.Run(p.Data, false);
                    }
                }
            }
        }

        /// <summary>Shutdown: drops queued events, waiting call results and every registration.</summary>
        internal static void Clear()
        {
            lock (s_gate)
            {
                s_queue.Clear();
                s_calls.Clear();
                s_callbacks.Clear();
            }
        }
    }
}
