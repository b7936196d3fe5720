// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine; see README.md.
// This file: lobbies. Each lobby is a JSON file in <STEAMSTUB_DIR>/lobbies, changed only under the
// folder lock and replaced atomically. Every instance polls the lobbies it is in from RunCallbacks
// and turns what changed into LobbyChatUpdate_t, LobbyDataUpdate_t and LobbyChatMsg_t.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            return StubLobbies.Create(eLobbyType, cMaxMembers);
        }

        public static void AddRequestLobbyListNumericalFilter(string pchKeyToMatch, int nValueToMatch, ELobbyComparison eComparisonType)
        {
            StubLobbies.Filters.Add((pchKeyToMatch, nValueToMatch, eComparisonType));
        }

        /// <summary>All instances share this machine, so every distance includes them all.</summary>
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter)
        {
        }

        public static SteamAPICall_t RequestLobbyList()
        {
            return StubLobbies.RequestList();
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            List<ulong> l = StubLobbies.Listed;
            return new CSteamID(iLobby >= 0 && iLobby < l.Count ? l[iLobby] : 0);
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            return StubLobbies.Join(steamIDLobby.m_SteamID);
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            StubLobbies.Leave(steamIDLobby.m_SteamID);
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            StubLobbyRec r = StubLobbies.View(steamIDLobby.m_SteamID);
            return r != null && pchKey != null && r.Data.TryGetValue(pchKey, out string v) ? v : "";
        }

        /// <summary>Only the owner may set lobby data; members see it on their next poll.</summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            if (pchKey == null || pchValue == null)
            {
                return false;
            }
            return StubLobbies.OwnerChange(steamIDLobby.m_SteamID, r =>
            {
                r.Data[pchKey] = pchValue;
            });
        }

        /// <summary>A lobby that is not joinable refuses joins and is left out of lobby lists.</summary>
        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            return StubLobbies.OwnerChange(steamIDLobby.m_SteamID, r =>
            {
                r.Joinable = bLobbyJoinable;
            });
        }

        // Members and owner are known only for lobbies this user is in, as with Steam.
        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            StubLobbyRec r = StubLobbies.Joined(steamIDLobby.m_SteamID);
            return r == null ? 0 : r.Members.Count;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            StubLobbyRec r = StubLobbies.Joined(steamIDLobby.m_SteamID);
            return new CSteamID(r != null && iMember >= 0 && iMember < r.Members.Count ? r.Members[iMember] : 0);
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            StubLobbyRec r = StubLobbies.Joined(steamIDLobby.m_SteamID);
            return new CSteamID(r == null ? 0 : r.Owner);
        }

        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            return StubLobbies.SendChat(steamIDLobby.m_SteamID, pvMsgBody, cubMsgBody);
        }

        /// <summary>Copies a received message (by the id from LobbyChatMsg_t); returns the bytes copied.</summary>
        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID peSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
        {
            StubChatRec c = StubLobbies.ChatEntry(steamIDLobby.m_SteamID, (uint)iChatID);
            peSteamIDUser = new CSteamID(c == null ? 0 : c.From);
            peChatEntryType = (EChatEntryType)(c == null ? 0 : 1);
            if (c == null || pvData == null)
            {
                return 0;
            }
            int n = Math.Max(0, Math.Min(Math.Min(cubData, pvData.Length), c.Body.Length));
            Array.Copy(c.Body, pvData, n);
            return n;
        }
    }

    internal sealed class StubLobbyRec
    {
        public ulong Id;
        public int Type;
        public int Max;
        public ulong Owner;
        public bool Joinable = true;
        public long Created;
        public List<ulong> Members = new List<ulong>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public List<StubChatRec> Chat = new List<StubChatRec>();
        public uint NextChat;
    }

    internal sealed class StubChatRec
    {
        public uint Id;
        public ulong From;
        public byte[] Body;
    }

    internal static class StubLobbies
    {
        const ulong LobbyBase = 0x0186000000000000UL;
        const int MaxListed = 50;
        const int ChatKept = 256;
        const int ChatMax = 4096;
        const long PollMs = 100;

        internal static readonly List<(string key, int value, ELobbyComparison cmp)> Filters = new List<(string, int, ELobbyComparison)>();
        internal static List<ulong> Listed = new List<ulong>();
        static Dictionary<ulong, StubLobbyRec> s_listedRecs = new Dictionary<ulong, StubLobbyRec>();
        /// <summary>What this instance last saw of each lobby it is in; answers member/owner/data queries.</summary>
        static readonly Dictionary<ulong, StubLobbyRec> s_joined = new Dictionary<ulong, StubLobbyRec>();
        static readonly Dictionary<ulong, Dictionary<uint, StubChatRec>> s_chat = new Dictionary<ulong, Dictionary<uint, StubChatRec>>();
        static ulong s_current;
        static readonly Stopwatch s_sincePoll = Stopwatch.StartNew();
        static readonly Random s_rand = new Random();

        static string PathOf(ulong id)
        {
            return Path.Combine(StubCore.Dir, "lobbies", id + ".json");
        }

        /// <summary>False on a read or parse error (try later); true with null if the lobby is gone.</summary>
        static bool TryLoad(ulong id, out StubLobbyRec rec)
        {
            return TryLoadFile(PathOf(id), out rec);
        }

        static bool TryLoadFile(string path, out StubLobbyRec rec)
        {
            rec = null;
            try
            {
                string text = StubCore.ReadText(path);
                if (text != null)
                {
                    rec = JsonSerializer.Deserialize<StubLobbyRec>(text, StubCore.Json);
                }
                return true;
            }
            catch (Exception e)
            {
                StubCore.Warn("could not read lobby " + path + ": " + e.Message);
                return false;
            }
        }

        static void Save(StubLobbyRec rec)
        {
            if (rec.Members.Count == 0)
            {
                File.Delete(PathOf(rec.Id));
            }
            else
            {
                StubCore.WriteAtomic(PathOf(rec.Id), JsonSerializer.Serialize(rec, StubCore.Json));
            }
        }

        /// <summary>
        /// Read-modify-write under the folder lock. change returns false to refuse (nothing is
        /// written). Members whose instance is gone are dropped first. rec is the lobby afterwards
        /// (null if it does not exist).
        /// </summary>
        static bool Mutate(ulong id, Func<StubLobbyRec, bool> change, out StubLobbyRec rec)
        {
            rec = null;
            try
            {
                using (StubCore.Lock())
                {
                    if (!TryLoad(id, out rec) || rec == null)
                    {
                        return false;
                    }
                    bool pruned = Prune(rec);
                    if (rec.Members.Count == 0)
                    {
                        Save(rec);
                        rec = null;
                        return false;
                    }
                    bool ok = change(rec);
                    if (ok || pruned)
                    {
                        Save(rec);
                    }
                    return ok;
                }
            }
            catch (Exception e)
            {
                StubCore.Warn("lobby change failed: " + e.Message);
                return false;
            }
        }

        static void RemoveMember(StubLobbyRec r, ulong who)
        {
            r.Members.Remove(who);
            if (r.Owner == who)
            {
                r.Owner = r.Members.Count > 0 ? r.Members[0] : 0;
            }
        }

        /// <summary>Drops members whose instance no longer runs (the server noticing a disconnect).</summary>
        static bool Prune(StubLobbyRec r)
        {
            bool any = false;
            foreach (ulong m in r.Members.ToList())
            {
                if (m != StubCore.MyId && !StubUsers.IsLive(m))
                {
                    RemoveMember(r, m);
                    any = true;
                }
            }
            return any;
        }

        static bool HasLiveMember(StubLobbyRec r)
        {
            return r.Members.Any(m => StubUsers.IsLive(m));
        }

        internal static StubLobbyRec Joined(ulong id)
        {
            return StubCore.Running && s_joined.TryGetValue(id, out StubLobbyRec r) ? r : null;
        }

        /// <summary>Lobby as this user can see it: joined snapshot, else the file, else the last list.</summary>
        internal static StubLobbyRec View(ulong id)
        {
            if (!StubCore.Running)
            {
                return null;
            }
            StubLobbyRec r = Joined(id);
            if (r != null)
            {
                return r;
            }
            if (TryLoad(id, out r) && r != null)
            {
                return r;
            }
            return s_listedRecs.TryGetValue(id, out r) ? r : null;
        }

        internal static SteamAPICall_t Create(ELobbyType type, int max)
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            StubLobbyRec rec = null;
            if (StubCore.Running)
            {
                try
                {
                    using (StubCore.Lock())
                    {
                        ulong id;
                        do
                        {
                            id = LobbyBase + (ulong)s_rand.Next(1, int.MaxValue);
                        }
                        while (File.Exists(PathOf(id)));
                        rec = new StubLobbyRec
                        {
                            Id = id, Type = (int)type, Max = Math.Clamp(max, 1, 250), Owner = StubCore.MyId, Created = DateTime.UtcNow.Ticks
                        };
                        rec.Members.Add(StubCore.MyId);
                        Save(rec);
                    }
                }
                catch (Exception e)
                {
                    StubCore.Warn("could not create lobby: " + e.Message);
                    rec = null;
                }
            }
            if (rec == null)
            {
                // 2 is Steam's generic failure result.
                StubDispatch.Post(new LobbyCreated_t { m_eResult = (EResult)2 }, call.m_SteamAPICall);
                return call;
            }
            Entered(rec);
            StubDispatch.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = rec.Id }, call.m_SteamAPICall);
            StubDispatch.Post(new LobbyEnter_t { m_ulSteamIDLobby = rec.Id });
            return call;
        }

        static void Entered(StubLobbyRec rec)
        {
            s_joined[rec.Id] = rec;
            s_chat[rec.Id] = new Dictionary<uint, StubChatRec>();
            s_current = rec.Id;
        }

        internal static SteamAPICall_t RequestList()
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            var filters = Filters.ToList();
            Filters.Clear();
            List<StubLobbyRec> found = new List<StubLobbyRec>();
            if (StubCore.Running)
            {
                foreach (string f in Directory.GetFiles(Path.Combine(StubCore.Dir, "lobbies"), "*.json"))
                {
                    if (!TryLoadFile(f, out StubLobbyRec r) || r == null)
                    {
                        continue;
                    }
                    if (!HasLiveMember(r))
                    {
                        // Left behind by instances that were killed: the server closes it.
                        Mutate(r.Id, x => false, out _);
                        continue;
                    }
                    if (r.Type != (int)ELobbyType.k_ELobbyTypePublic || !r.Joinable)
                    {
                        continue;
                    }
                    if (filters.All(flt => Matches(r, flt.key, flt.value, flt.cmp)))
                    {
                        found.Add(r);
                    }
                }
            }
            found = found.OrderBy(r => r.Created).Take(MaxListed).ToList();
            Listed = found.Select(r => r.Id).ToList();
            s_listedRecs = found.ToDictionary(r => r.Id);
            StubDispatch.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count }, call.m_SteamAPICall, !StubCore.Running);
            return call;
        }

        /// <summary>The lobby's value (a whole number) compared with the filter's value.</summary>
        static bool Matches(StubLobbyRec r, string key, int value, ELobbyComparison cmp)
        {
            if (key == null || !r.Data.TryGetValue(key, out string text) || !int.TryParse(text, out int v))
            {
                return false;
            }
            switch (cmp)
            {
                case ELobbyComparison.k_ELobbyComparisonEqual:
                    return v == value;
                case ELobbyComparison.k_ELobbyComparisonEqualToOrGreaterThan:
                    return v >= value;
                // Steam also supports less-than, greater-than and not-equal comparisons; in this
                // stub they never match, so a filter using one leaves the list empty.
                default:
                    return false;
            }
        }

        /// <summary>
        /// A join that cannot be done (lobby gone, full or not joinable) comes back as an IO
        /// failure: that is the only failure the game's join handlers check.
        /// </summary>
        internal static SteamAPICall_t Join(ulong id)
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            StubLobbyRec rec = null;
            bool ok = StubCore.Running && Mutate(id, r =>
            {
                if (r.Members.Contains(StubCore.MyId))
                {
                    return true;
                }
                if (!r.Joinable || r.Members.Count >= r.Max)
                {
                    return false;
                }
                r.Members.Add(StubCore.MyId);
                return true;
            }, out rec);
            if (ok)
            {
                if (!s_joined.ContainsKey(id))
                {
                    Entered(rec);
                }
                else
                {
                    Apply(id, rec);
                }
                s_current = id;
            }
            // Steam fills m_EChatRoomEnterResponse with success or the reason for a refusal and
            // keeps the IO flag clear; this stub never sets that field and signals a refusal only
            // through the IO-failure flag.
            StubDispatch.Post(new LobbyEnter_t { m_ulSteamIDLobby = id }, call.m_SteamAPICall, !ok);
            return call;
        }

        internal static void Leave(ulong id)
        {
            if (!StubCore.Running || !s_joined.ContainsKey(id))
            {
                return;
            }
            Mutate(id, r =>
            {
                RemoveMember(r, StubCore.MyId);
                return true;
            }, out _);
            s_joined.Remove(id);
            s_chat.Remove(id);
            if (s_current == id)
            {
                s_current = 0;
            }
        }

        internal static void LeaveAll()
        {
            foreach (ulong id in s_joined.Keys.ToList())
            {
                Leave(id);
            }
            Listed = new List<ulong>();
            s_listedRecs = new Dictionary<ulong, StubLobbyRec>();
            Filters.Clear();
        }

        internal static bool OwnerChange(ulong id, Action<StubLobbyRec> change)
        {
            if (Joined(id) == null)
            {
                return false;
            }
            bool ok = Mutate(id, r =>
            {
                if (r.Owner != StubCore.MyId || !r.Members.Contains(StubCore.MyId))
                {
                    return false;
                }
                change(r);
                return true;
            }, out StubLobbyRec rec);
            Apply(id, rec);
            return ok;
        }

        internal static bool SendChat(ulong id, byte[] body, int size)
        {
            if (Joined(id) == null || body == null || size <= 0 || size > body.Length || size > ChatMax)
            {
                return false;
            }
            byte[] copy = new byte[size];
            Array.Copy(body, copy, size);
            bool ok = Mutate(id, r =>
            {
                if (!r.Members.Contains(StubCore.MyId))
                {
                    return false;
                }
                r.Chat.Add(new StubChatRec { Id = r.NextChat++, From = StubCore.MyId, Body = copy });
                if (r.Chat.Count > ChatKept)
                {
                    r.Chat.RemoveRange(0, r.Chat.Count - ChatKept);
                }
                return true;
            }, out StubLobbyRec rec);
            // The sender gets its own message too, as with Steam.
            Apply(id, rec);
            return ok;
        }

        internal static StubChatRec ChatEntry(ulong id, uint chatId)
        {
            return StubCore.Running && s_chat.TryGetValue(id, out var log) && log.TryGetValue(chatId, out StubChatRec c) ? c : null;
        }

        /// <summary>Re-reads the lobbies this user is in (at most every 100 ms unless forced).</summary>
        internal static void Poll(bool force)
        {
            if (!force && s_sincePoll.ElapsedMilliseconds < PollMs)
            {
                return;
            }
            s_sincePoll.Restart();
            foreach (ulong id in s_joined.Keys.ToList())
            {
                if (!TryLoad(id, out StubLobbyRec rec))
                {
                    continue;
                }
                if (rec != null && rec.Members.Any(m => m != StubCore.MyId && !StubUsers.IsLive(m)))
                {
                    Mutate(id, r => true, out rec);
                }
                Apply(id, rec);
            }
        }

        /// <summary>Turns the difference between the last snapshot and rec into callbacks.</summary>
        static void Apply(ulong id, StubLobbyRec rec)
        {
            if (!s_joined.TryGetValue(id, out StubLobbyRec old))
            {
                return;
            }
            if (rec == null || !rec.Members.Contains(StubCore.MyId))
            {
                // Dropped from the lobby (it closed, or this instance was taken for gone).
                s_joined.Remove(id);
                s_chat.Remove(id);
                if (s_current == id)
                {
                    s_current = 0;
                }
                // Posted with every field zero, unlike Steam, which names the lobby, the member
                // who changed and the kind of change.
                StubDispatch.Post(new LobbyChatUpdate_t());
                return;
            }
            s_joined[id] = rec;
            int changes = old.Members.Except(rec.Members).Count() + rec.Members.Except(old.Members).Count();
            // One event per member who came or went, each with zeroed fields (no lobby, member or
            // state change), unlike Steam's.
            for (int i = 0; i < changes; i++)
            {
                StubDispatch.Post(new LobbyChatUpdate_t());
            }
            bool dataChanged = old.Owner != rec.Owner || old.Joinable != rec.Joinable || old.Data.Count != rec.Data.Count
                || rec.Data.Any(kv => !old.Data.TryGetValue(kv.Key, out string v) || v != kv.Value);
            if (dataChanged)
            {
                // m_bSuccess and m_ulSteamIDMember stay zero here; Steam sets success and, for a
                // change to lobby data, gives the lobby's own id as the member.
                StubDispatch.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = id });
            }
            if (!s_chat.TryGetValue(id, out var log))
            {
                s_chat[id] = log = new Dictionary<uint, StubChatRec>();
            }
            foreach (StubChatRec c in rec.Chat.Where(c => c.Id >= old.NextChat).OrderBy(c => c.Id))
            {
                log[c.Id] = c;
                // m_ulSteamIDUser and m_eChatEntryType stay zero here, unlike Steam; only
                // GetLobbyChatEntry gives the sender and the type.
                StubDispatch.Post(new LobbyChatMsg_t { m_ulSteamIDLobby = id, m_iChatID = c.Id });
            }
            if (log.Count > ChatKept * 4)
            {
                foreach (uint k in log.Keys.OrderBy(k => k).Take(log.Count - ChatKept * 4).ToList())
                {
                    log.Remove(k);
                }
            }
        }

        /// <summary>Sends the last entered lobby to every online friend who is in no lobby.</summary>
        internal static void InviteFriends()
        {
            if (Joined(s_current) == null)
            {
                return;
            }
            HashSet<ulong> busy = new HashSet<ulong>();
            foreach (string f in Directory.GetFiles(Path.Combine(StubCore.Dir, "lobbies"), "*.json"))
            {
                if (TryLoadFile(f, out StubLobbyRec r) && r != null)
                {
                    busy.UnionWith(r.Members);
                }
            }
            foreach (ulong friend in StubUsers.Known())
            {
                if (friend != StubCore.MyId && !busy.Contains(friend) && StubUsers.IsLive(friend))
                {
                    StubP2P.SendInvite(friend, s_current);
                }
            }
        }

        /// <summary>An invite arrived: the user accepts at once (GameLobbyJoinRequested_t).</summary>
        internal static void OnInvite(ulong from, ulong lobby)
        {
            if (lobby != 0 && !s_joined.ContainsKey(lobby))
            {
                StubDispatch.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = new CSteamID(lobby), m_steamIDFriend = new CSteamID(from) });
            }
        }
    }
}
