// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine; see README.md.
// This file: P2P packets and invites as UDP datagrams between instances, on 127.0.0.1 only. Each
// instance binds one socket on a free loopback port and publishes it in its users/ file. A
// background thread only drains the socket; everything else happens on the game's thread.
// Loopback does not lose datagrams while the receiver keeps draining, so "reliable" sends are
// not acknowledged or resent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Steamworks
{
    public static class SteamNetworking
    {
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            return StubP2P.Send(steamIDRemote.m_SteamID, pubData, cubData, nChannel);
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            return StubP2P.Peek(nChannel, out pcubMsgSize);
        }

        /// <summary>Copies the next packet (cut to cubDest) and reports how many bytes were copied.</summary>
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            return StubP2P.Read(pubDest, cubDest, out pcubMsgSize, out psteamIDRemote, nChannel);
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return StubP2P.Accept(steamIDRemote.m_SteamID);
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return StubP2P.CloseSession(steamIDRemote.m_SteamID);
        }
    }

    internal static class StubP2P
    {
        struct Packet
        {
            public ulong From;
            public byte[] Data;
        }

        sealed class Receiver
        {
            public Socket Sock;
            public volatile bool Stop;
            public Thread Thread;
        }

        // Datagram: 'S' 'T' kind(1) sender SteamID(8, little-endian) channel(4) payload.
        const byte KindData = 1;
        const byte KindInvite = 2;
        const int Header = 15;
        const int MaxPayload = 60000;
        const int MaxPendingPerUser = 1024;

        static Receiver s_rx;
        static int s_port;
        static readonly ConcurrentQueue<byte[]> s_inbox = new ConcurrentQueue<byte[]>();
        /// <summary>Users with an open session: accepted, or sent to by this user.</summary>
        static readonly HashSet<ulong> s_active = new HashSet<ulong>();
        static readonly HashSet<ulong> s_failed = new HashSet<ulong>();
        static readonly Dictionary<ulong, Queue<(int ch, byte[] data)>> s_pending = new Dictionary<ulong, Queue<(int, byte[])>>();
        static readonly Dictionary<ulong, long> s_lastRequest = new Dictionary<ulong, long>();
        static readonly Dictionary<int, Queue<Packet>> s_ready = new Dictionary<int, Queue<Packet>>();

        internal static int Open()
        {
            Close();
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                sock.ReceiveBufferSize = 4 * 1024 * 1024;
            }
            catch (SocketException)
            {
            }
            sock.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            sock.ReceiveTimeout = 200;
            s_port = ((IPEndPoint)sock.LocalEndPoint).Port;
            Receiver rx = new Receiver { Sock = sock };
            rx.Thread = new Thread(() => ReceiveLoop(rx)) { IsBackground = true, Name = "steam stand-in P2P" };
            rx.Thread.Start();
            s_rx = rx;
            return s_port;
        }

        static void ReceiveLoop(Receiver rx)
        {
            byte[] buf = new byte[65536];
            while (!rx.Stop)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = rx.Sock.ReceiveFrom(buf, ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (n < Header || buf[0] != (byte)'S' || buf[1] != (byte)'T' || !IPAddress.IsLoopback(((IPEndPoint)from).Address))
                {
                    continue;
                }
                byte[] d = new byte[n];
                Buffer.BlockCopy(buf, 0, d, 0, n);
                s_inbox.Enqueue(d);
            }
        }

        internal static void Close()
        {
            Receiver rx = s_rx;
            s_rx = null;
            if (rx != null)
            {
                rx.Stop = true;
                rx.Thread.Join(1000);
                rx.Sock.Close();
            }
            s_port = 0;
            while (s_inbox.TryDequeue(out _))
            {
            }
            s_active.Clear();
            s_failed.Clear();
            s_pending.Clear();
            s_lastRequest.Clear();
            s_ready.Clear();
        }

        static Queue<Packet> Ready(int ch)
        {
            if (!s_ready.TryGetValue(ch, out Queue<Packet> q))
            {
                s_ready[ch] = q = new Queue<Packet>();
            }
            return q;
        }

        /// <summary>Moves what the socket received into the read queues (game thread).</summary>
        internal static void Drain()
        {
            while (s_inbox.TryDequeue(out byte[] d))
            {
                ulong from = BitConverter.ToUInt64(d, 3);
                int ch = BitConverter.ToInt32(d, 11);
                byte[] payload = new byte[d.Length - Header];
                Buffer.BlockCopy(d, Header, payload, 0, payload.Length);
                if (d[2] == KindInvite && payload.Length >= 8)
                {
                    StubLobbies.OnInvite(from, BitConverter.ToUInt64(payload, 0));
                }
                else if (d[2] == KindData)
                {
                    Arrived(from, ch, payload);
                }
            }
        }

        /// <summary>
        /// Packets from a user without a session wait until AcceptP2PSessionWithUser; the user gets
        /// a P2PSessionRequest_t (again at most once a second while they keep coming).
        /// </summary>
        static void Arrived(ulong from, int ch, byte[] data)
        {
            s_failed.Remove(from);
            if (from == StubCore.MyId || s_active.Contains(from))
            {
                Ready(ch).Enqueue(new Packet { From = from, Data = data });
                return;
            }
            if (!s_pending.TryGetValue(from, out var q))
            {
                s_pending[from] = q = new Queue<(int, byte[])>();
            }
            q.Enqueue((ch, data));
            while (q.Count > MaxPendingPerUser)
            {
                q.Dequeue();
            }
            long now = Environment.TickCount64;
            if (!s_lastRequest.TryGetValue(from, out long last) || now - last >= 1000)
            {
                s_lastRequest[from] = now;
                StubDispatch.Post(new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(from) });
            }
        }

        static bool Datagram(ulong to, byte kind, byte[] data, int size, int ch)
        {
            Receiver rx = s_rx;
            if (rx == null)
            {
                return false;
            }
            int port = s_port;
            if (to != StubCore.MyId)
            {
                StubUserRec u = StubUsers.Get(to);
                if (u == null || !StubUsers.IsLive(u))
                {
                    // 3: never seen here (not logged in); 4: its instance went away (timeout).
                    if (s_failed.Add(to))
                    {
                        StubDispatch.Post(new P2PSessionConnectFail_t { m_steamIDRemote = new CSteamID(to), m_eP2PSessionError = (byte)(u == null ? 3 : 4) });
                    }
                    return false;
                }
                port = u.Port;
            }
            byte[] buf = new byte[Header + size];
            buf[0] = (byte)'S';
            buf[1] = (byte)'T';
            buf[2] = kind;
            BitConverter.GetBytes(StubCore.MyId).CopyTo(buf, 3);
            BitConverter.GetBytes(ch).CopyTo(buf, 11);
            Buffer.BlockCopy(data, 0, buf, Header, size);
            try
            {
                rx.Sock.SendTo(buf, new IPEndPoint(IPAddress.Loopback, port));
                return true;
            }
            catch (Exception e)
            {
                StubCore.Warn("UDP send to " + to + " failed: " + e.Message);
                return false;
            }
        }

        internal static bool Send(ulong to, byte[] data, uint size, int ch)
        {
            if (!StubCore.Running || to == 0 || data == null || size > data.Length || size > MaxPayload)
            {
                return false;
            }
            if (!Datagram(to, KindData, data, (int)size, ch))
            {
                return false;
            }
            s_active.Add(to);
            s_failed.Remove(to);
            return true;
        }

        internal static void SendInvite(ulong to, ulong lobby)
        {
            Datagram(to, KindInvite, BitConverter.GetBytes(lobby), 8, 0);
        }

        internal static bool Peek(int ch, out uint size)
        {
            size = 0;
            if (!StubCore.Running)
            {
                return false;
            }
            Drain();
            if (s_ready.TryGetValue(ch, out Queue<Packet> q) && q.Count > 0)
            {
                size = (uint)q.Peek().Data.Length;
                return true;
            }
            return false;
        }

        internal static bool Read(byte[] dest, uint cubDest, out uint size, out CSteamID from, int ch)
        {
            size = 0;
            from = new CSteamID(0);
            if (!Peek(ch, out _) || dest == null)
            {
                return false;
            }
            Packet p = s_ready[ch].Dequeue();
            int n = (int)Math.Min(Math.Min(cubDest, (uint)dest.Length), (uint)p.Data.Length);
            Buffer.BlockCopy(p.Data, 0, dest, 0, n);
            size = (uint)n;
            from = new CSteamID(p.From);
            return true;
        }

        internal static bool Accept(ulong user)
        {
            if (!StubCore.Running || user == 0)
            {
                return false;
            }
            s_active.Add(user);
            s_lastRequest.Remove(user);
            if (s_pending.TryGetValue(user, out var q))
            {
                s_pending.Remove(user);
                foreach (var (ch, data) in q)
                {
                    Ready(ch).Enqueue(new Packet { From = user, Data = data });
                }
            }
            return true;
        }

        /// <summary>Ends the session and drops every packet from that user not yet read.</summary>
        internal static bool CloseSession(ulong user)
        {
            if (!StubCore.Running || user == 0)
            {
                return false;
            }
            bool had = s_active.Remove(user) | s_pending.Remove(user);
            s_lastRequest.Remove(user);
            s_failed.Remove(user);
            foreach (int ch in s_ready.Keys.ToList())
            {
                s_ready[ch] = new Queue<Packet>(s_ready[ch].Where(p => p.From != user));
            }
            return had;
        }
    }
}
