// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine: every instance registers itself in a shared folder, lobbies
// are files there, P2P packets and invites are UDP datagrams on 127.0.0.1. No canned answers.
// This file: start/pump/stop, identity, friends, the shared folder and the user registry.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return StubCore.Start();
        }

        public static void RunCallbacks()
        {
            StubCore.Pump();
        }

        public static void Shutdown()
        {
            StubCore.Stop();
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            StubCore.WarningHook = pFunction;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(StubCore.Running ? StubCore.MyId : 0);
        }
    }

    /// <summary>
    /// Friends are the other identities registered in the shared folder; the online ones are those
    /// whose instance is running.
    /// </summary>
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return StubCore.Running ? StubCore.MyName : "";
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (!StubCore.Running)
            {
                return "";
            }
            if (steamIDFriend.m_SteamID == StubCore.MyId)
            {
                return StubCore.MyName;
            }
            StubUserRec u = StubUsers.Get(steamIDFriend.m_SteamID);
            return u != null ? u.Name : "[unknown]";
        }

        /// <summary>
        /// There is no overlay; "LobbyInvite" invites, at once, every online friend who is in no
        /// lobby to the lobby this user entered last. Other dialogs do nothing.
        /// </summary>
        public static void ActivateGameOverlay(string pchDialog)
        {
            if (StubCore.Running && pchDialog == "LobbyInvite")
            {
                StubLobbies.InviteFriends();
            }
        }
    }

    internal sealed class StubUserRec
    {
        public string Name;
        public int Pid;
        public long Start;
        public int Port;
    }

    internal static class StubCore
    {
        internal const ulong IndividualBase = 76561197960265728UL;
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        internal static bool Running;
        internal static ulong MyId;
        internal static string MyName;
        internal static long MyStart;
        internal static string Dir;
        internal static SteamAPIWarningMessageHook_t WarningHook;

        internal static bool Start()
        {
            if (Running)
            {
                return true;
            }
            try
            {
                string dir = Environment.GetEnvironmentVariable("STEAMSTUB_DIR");
                Dir = string.IsNullOrWhiteSpace(dir) ? Path.Combine(Path.GetTempPath(), "steamstub") : dir;
                Directory.CreateDirectory(Path.Combine(Dir, "users"));
                Directory.CreateDirectory(Path.Combine(Dir, "lobbies"));
                Directory.CreateDirectory(Path.Combine(Dir, "stats"));
                int pid = Environment.ProcessId;
                MyId = IndividualBase + 1000000000UL + (ulong)pid;
                string idText = Environment.GetEnvironmentVariable("STEAMSTUB_ID");
                if (!string.IsNullOrWhiteSpace(idText))
                {
                    if (!ulong.TryParse(idText.Trim(), out ulong id) || id == 0)
                    {
                        Console.Error.WriteLine("steam stand-in: STEAMSTUB_ID must be a positive number");
                        return false;
                    }
                    // Small numbers are account numbers, made into individual-account SteamIDs.
                    MyId = id <= uint.MaxValue ? IndividualBase + id : id;
                }
                string name = Environment.GetEnvironmentVariable("STEAMSTUB_NAME");
                MyName = string.IsNullOrWhiteSpace(name) ? Environment.UserName + "-" + pid : name.Trim();
                MyName = MyName.Replace('\n', ' ').Replace('\r', ' ');
                using (Process p = Process.GetCurrentProcess())
                {
                    MyStart = p.StartTime.ToUniversalTime().Ticks;
                }
                StubUserRec old = StubUsers.Get(MyId, true);
                if (old != null && old.Pid != pid && StubUsers.IsLive(old))
                {
                    Console.Error.WriteLine("steam stand-in: SteamID " + MyId + " is already used by process " + old.Pid + "; give each instance its own STEAMSTUB_ID");
                    return false;
                }
                int port = StubP2P.Open();
                StubUsers.Put(MyId, new StubUserRec { Name = MyName, Pid = pid, Start = MyStart, Port = port });
                Running = true;
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("steam stand-in: start failed: " + e.Message);
                StubP2P.Close();
                return false;
            }
        }

        internal static void Pump()
        {
            if (!Running)
            {
                return;
            }
            StubP2P.Drain();
            StubLobbies.Poll(false);
            StubDispatch.Run();
        }

        internal static void Stop()
        {
            if (!Running)
            {
                return;
            }
            StubLobbies.LeaveAll();
            StubP2P.Close();
            try
            {
                // The user stays known (for names on leaderboards) but is marked offline.
                StubUsers.Put(MyId, new StubUserRec { Name = MyName });
            }
            catch (Exception e)
            {
                Warn("could not mark user offline: " + e.Message);
            }
            StubStats.Reset();
            StubDispatch.Clear();
            Running = false;
        }

        internal static void Warn(string text)
        {
            WarningHook?.Invoke(1, new StringBuilder("steam stand-in: " + text));
        }

        /// <summary>
        /// Exclusive lock on the shared folder for read-modify-write of lobbies and stats, held
        /// across processes (the runtime takes an flock for FileShare.None). Never nest it.
        /// </summary>
        internal static FileStream Lock()
        {
            string path = Path.Combine(Dir, "lock");
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (sw.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>Writes beside the target then renames over it, so readers never see half a file.</summary>
        internal static void WriteAtomic(string path, string text)
        {
            string tmp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(tmp, text);
            File.Move(tmp, path, true);
        }

        /// <summary>The file's text, null if it does not exist; retries short-lived IO errors.</summary>
        internal static string ReadText(string path)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    return File.ReadAllText(path);
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
                catch (DirectoryNotFoundException)
                {
                    return null;
                }
                catch (IOException) when (i < 20)
                {
                    Thread.Sleep(1);
                }
            }
        }
    }

    /// <summary>
    /// One small file per identity in users/: name, process id and start time, UDP port. Reads are
    /// cached for half a second.
    /// </summary>
    internal static class StubUsers
    {
        static readonly Dictionary<ulong, (StubUserRec rec, long at)> s_cache = new Dictionary<ulong, (StubUserRec, long)>();
        static readonly Dictionary<int, (bool live, long start, long at)> s_live = new Dictionary<int, (bool, long, long)>();
        const long CacheMs = 500;

        static string PathOf(ulong id)
        {
            return Path.Combine(StubCore.Dir, "users", id + ".json");
        }

        internal static void Put(ulong id, StubUserRec rec)
        {
            StubCore.WriteAtomic(PathOf(id), JsonSerializer.Serialize(rec, StubCore.Json));
            lock (s_cache)
            {
                s_cache[id] = (rec, Environment.TickCount64);
            }
        }

        internal static StubUserRec Get(ulong id, bool fresh = false)
        {
            long now = Environment.TickCount64;
            lock (s_cache)
            {
                if (!fresh && s_cache.TryGetValue(id, out var c) && now - c.at < CacheMs)
                {
                    return c.rec;
                }
            }
            StubUserRec rec = null;
            try
            {
                string text = StubCore.ReadText(PathOf(id));
                rec = text == null ? null : JsonSerializer.Deserialize<StubUserRec>(text, StubCore.Json);
            }
            catch (Exception)
            {
                rec = null;
            }
            lock (s_cache)
            {
                s_cache[id] = (rec, now);
            }
            return rec;
        }

        /// <summary>Every identity that has run with this shared folder.</summary>
        internal static List<ulong> Known()
        {
            List<ulong> ids = new List<ulong>();
            foreach (string f in Directory.GetFiles(Path.Combine(StubCore.Dir, "users"), "*.json"))
            {
                if (ulong.TryParse(Path.GetFileNameWithoutExtension(f), out ulong id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>Whether the process that registered this user still runs (same pid, same start).</summary>
        internal static bool IsLive(StubUserRec u)
        {
            if (u == null || u.Pid <= 0 || u.Port <= 0)
            {
                return false;
            }
            if (u.Pid == Environment.ProcessId)
            {
                return StubCore.Running && Math.Abs(u.Start - StubCore.MyStart) < TimeSpan.TicksPerSecond * 2;
            }
            long now = Environment.TickCount64;
            lock (s_live)
            {
                if (s_live.TryGetValue(u.Pid, out var c) && c.start == u.Start && now - c.at < CacheMs)
                {
                    return c.live;
                }
            }
            bool live = false;
            try
            {
                using (Process p = Process.GetProcessById(u.Pid))
                {
                    // Start times are compared loosely: the runtime derives them from the boot time.
                    live = !p.HasExited && Math.Abs(p.StartTime.ToUniversalTime().Ticks - u.Start) < TimeSpan.TicksPerSecond * 2;
                }
            }
            catch (Exception)
            {
                live = false;
            }
            lock (s_live)
            {
                s_live[u.Pid] = (live, u.Start, now);
            }
            return live;
        }

        internal static bool IsLive(ulong id)
        {
            return id == StubCore.MyId ? StubCore.Running : IsLive(Get(id));
        }
    }
}
