// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine; see README.md.
// This file: achievements and leaderboards, kept in <STEAMSTUB_DIR>/stats so they last between
// runs. Any achievement or board name is taken as defined (the real ones were set up on Steam's
// side); boards rank higher scores first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Loads this user's achievements; Get/Set/Clear/Store work only after it.</summary>
        public static bool RequestCurrentStats()
        {
            return StubStats.Load();
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = StubStats.Loaded && pchName != null && StubStats.Achieved.Contains(pchName);
            return StubStats.Loaded && !string.IsNullOrEmpty(pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (!StubStats.Loaded || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            StubStats.Achieved.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!StubStats.Loaded || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            StubStats.Achieved.Remove(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            return StubStats.Store();
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            return StubStats.Find(pchLeaderboardName);
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return StubStats.Upload(hSteamLeaderboard.m_SteamLeaderboard, eLeaderboardUploadScoreMethod, nScore);
        }

        /// <summary>
        /// Global: ranks nRangeStart..nRangeEnd (1-based). Around user: offsets from this user's
        /// place (none if the user has no score). Friends: every registered user's entry.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            return StubStats.Download(hSteamLeaderboard.m_SteamLeaderboard, eLeaderboardDataRequest, nRangeStart, nRangeEnd);
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            return StubStats.Entry(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, index, out pLeaderboardEntry);
        }
    }

    internal sealed class StubScoreRec
    {
        public ulong User;
        public int Score;
        public long Ticks;
    }

    internal static class StubStats
    {
        const int MaxBoardName = 128;

        internal static bool Loaded;
        internal static HashSet<string> Achieved = new HashSet<string>();
        static readonly List<string> s_boards = new List<string>();
        static readonly Dictionary<ulong, List<LeaderboardEntry_t>> s_downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
        static ulong s_lastDownload;

        static string AchievementsPath()
        {
            return Path.Combine(StubCore.Dir, "stats", "achievements-" + StubCore.MyId + ".json");
        }

        static string BoardsPath()
        {
            return Path.Combine(StubCore.Dir, "stats", "leaderboards.json");
        }

        internal static void Reset()
        {
            Loaded = false;
            Achieved = new HashSet<string>();
            s_boards.Clear();
            s_downloads.Clear();
        }

        internal static bool Load()
        {
            if (!StubCore.Running)
            {
                return false;
            }
            try
            {
                string text = StubCore.ReadText(AchievementsPath());
                Achieved = text == null ? new HashSet<string>() : JsonSerializer.Deserialize<HashSet<string>>(text, StubCore.Json);
                Loaded = true;
                return true;
            }
            catch (Exception e)
            {
                StubCore.Warn("could not read achievements: " + e.Message);
                return false;
            }
        }

        internal static bool Store()
        {
            if (!StubCore.Running || !Loaded)
            {
                return false;
            }
            try
            {
                StubCore.WriteAtomic(AchievementsPath(), JsonSerializer.Serialize(Achieved.OrderBy(a => a).ToList(), StubCore.Json));
                return true;
            }
            catch (Exception e)
            {
                StubCore.Warn("could not store achievements: " + e.Message);
                return false;
            }
        }

        static Dictionary<string, List<StubScoreRec>> ReadBoards()
        {
            string text = StubCore.ReadText(BoardsPath());
            return text == null ? new Dictionary<string, List<StubScoreRec>>()
                : JsonSerializer.Deserialize<Dictionary<string, List<StubScoreRec>>>(text, StubCore.Json);
        }

        static string BoardName(ulong handle)
        {
            return handle >= 1 && handle <= (ulong)s_boards.Count ? s_boards[(int)handle - 1] : null;
        }

        internal static SteamAPICall_t Find(string name)
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            bool ok = StubCore.Running && !string.IsNullOrEmpty(name) && name.Length <= MaxBoardName;
            ulong handle = 0;
            if (ok)
            {
                int i = s_boards.IndexOf(name);
                if (i < 0)
                {
                    s_boards.Add(name);
                    i = s_boards.Count - 1;
                }
                handle = (ulong)i + 1;
            }
            StubDispatch.Post(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = handle }, m_bLeaderboardFound = (byte)(ok ? 1 : 0)
            }, call.m_SteamAPICall, !StubCore.Running);
            return call;
        }

        /// <summary>Done at once; KeepBest leaves a higher stored score in place.</summary>
        internal static SteamAPICall_t Upload(ulong handle, ELeaderboardUploadScoreMethod method, int score)
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            string board = BoardName(handle);
            if (!StubCore.Running || board == null)
            {
                return new SteamAPICall_t();
            }
            try
            {
                using (StubCore.Lock())
                {
                    var boards = ReadBoards();
                    if (!boards.TryGetValue(board, out var list))
                    {
                        boards[board] = list = new List<StubScoreRec>();
                    }
                    StubScoreRec mine = list.FirstOrDefault(e => e.User == StubCore.MyId);
                    if (mine == null)
                    {
                        list.Add(new StubScoreRec { User = StubCore.MyId, Score = score, Ticks = DateTime.UtcNow.Ticks });
                    }
                    else if (method != ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest || score > mine.Score)
                    {
                        mine.Score = score;
                        mine.Ticks = DateTime.UtcNow.Ticks;
                    }
                    StubCore.WriteAtomic(BoardsPath(), JsonSerializer.Serialize(boards, StubCore.Json));
                }
            }
            catch (Exception e)
            {
                StubCore.Warn("could not upload score: " + e.Message);
                return new SteamAPICall_t();
            }
            return call;
        }

        internal static SteamAPICall_t Download(ulong handle, ELeaderboardDataRequest request, int start, int end)
        {
            SteamAPICall_t call = StubDispatch.NewCall();
            string board = BoardName(handle);
            List<LeaderboardEntry_t> rows = new List<LeaderboardEntry_t>();
            bool ok = StubCore.Running && board != null;
            if (ok)
            {
                try
                {
                    ReadBoards().TryGetValue(board, out var list);
                    // Higher first; on equal scores the earlier one ranks higher.
                    List<LeaderboardEntry_t> ranked = (list ?? new List<StubScoreRec>()).OrderByDescending(e => e.Score).ThenBy(e => e.Ticks)
                        .Select((e, i) => new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.User), m_nGlobalRank = i + 1, m_nScore = e.Score }).ToList();
                    if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal)
                    {
                        rows = ranked.Where(e => e.m_nGlobalRank >= start && e.m_nGlobalRank <= end).ToList();
                    }
                    else if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                    {
                        int me = ranked.FindIndex(e => e.m_steamIDUser.m_SteamID == StubCore.MyId);
                        if (me >= 0)
                        {
                            int from = Math.Max(0, me + start), to = Math.Min(ranked.Count - 1, me + end);
                            rows = from <= to ? ranked.GetRange(from, to - from + 1) : rows;
                        }
                    }
                    else
                    {
                        HashSet<ulong> friends = new HashSet<ulong>(StubUsers.Known()) { StubCore.MyId };
                        rows = ranked.Where(e => friends.Contains(e.m_steamIDUser.m_SteamID)).ToList();
                    }
                }
                catch (Exception e)
                {
                    StubCore.Warn("could not read leaderboards: " + e.Message);
                    ok = false;
                }
            }
            ulong entries = 0;
            if (ok)
            {
                entries = ++s_lastDownload;
                s_downloads[entries] = rows;
                s_downloads.Remove(entries - 32);
            }
            StubDispatch.Post(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = entries }, m_cEntryCount = rows.Count
            }, call.m_SteamAPICall, !ok);
            return call;
        }

        internal static bool Entry(ulong entries, int index, out LeaderboardEntry_t entry)
        {
            entry = new LeaderboardEntry_t();
            if (!s_downloads.TryGetValue(entries, out var rows) || index < 0 || index >= rows.Count)
            {
                return false;
            }
            entry = rows[index];
            return true;
        }
    }
}
