/*
 * Wraps the Steam API in static state: startup and shutdown, leaderboard lookup and score upload,
 * achievements, and friend join requests. Steam results arrive only when Update calls
 * RunCallbacks, so requests store what they need in static fields. For example, UploadScore starts
 * a leaderboard search and leaves the score pending, and OnFindLeaderboard uploads it once the
 * board is found. A lobby invite is also only recorded when it arrives; the next Update clears the
 * screen stack and opens the join prompt.
 */
using System;
using System.Text;
using Steamworks;

namespace Steam
{
    public class Manager
    {
        //this is the app id number for this app
        const int APP_ID = 0;

        /// <summary>
        /// The delegate is kept in a static field so it isn't garbage collected while native Steam
        /// code still holds it.
        /// </summary>
        static SteamAPIWarningMessageHook_t SteamAPIWarningMessageHook;

        public static bool IsConnectedSteam;

        static Steamworks.Callback<GameLobbyJoinRequested_t> LobbyRequest;

        public static bool HasLeaderboard;
        static SteamLeaderboard_t LeaderboardHandle;
        static CallResult<LeaderboardScoresDownloaded_t> DownloadCallResult;
        static CallResult<LeaderboardFindResult_t> FindCallResult;

        /// <summary>
        /// The score held until OnFindLeaderboard receives a board handle; SavingScore marks that a
        /// score is waiting.
        /// </summary>
        static int ScoreToSave;
        static bool SavingScore;

        /// <summary>
        /// Set by LobbyRequested and read by Update, which does the screen changes outside the
        /// callback.
        /// </summary>
        static bool Waiting;
        static ulong FriendID;
        static ulong FriendLobbyID;

        public static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
        {
            Logger.Log("Steam API failure severity " + nSeverity);
            Logger.Log(pchDebugText.ToString());
        }

        public static void Init()
        {
            //don't re-initialize
            if (IsConnectedSteam)
            { return; }

            bool success = SteamAPI.Init();

            if (!success)
            {
                IsConnectedSteam = false;
                Logger.Log("Could not initiate Steam API");
            }
            else
            {
                IsConnectedSteam = true;
                Logger.Log("Initiated Steam API");
            }

            if (IsConnectedSteam)
            {

                // The lobby join callback is registered whether or not the stats request succeeds,
                // but the warning hook is installed only when it does.
                bool requests = SteamUserStats.RequestCurrentStats();
                LobbyRequest = new Callback<GameLobbyJoinRequested_t>(LobbyRequested);
                if (!requests)
                {
                    Logger.Log("RequestCurrentStats failed");
                }
                else
                {
                    SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                    SteamClient.SetWarningMessageHook(SteamAPIWarningMessageHook);
                    Logger.Log("Set APIhook");
                }
            }
        }

        /// <summary>
        /// Only records the friend and lobby IDs; the switch to the join screen happens on the next
        /// Update.
        /// </summary>
        public static void LobbyRequested(GameLobbyJoinRequested_t data)
        {
            Logger.Log("Waiting for friend lobby");
            FriendID = data.m_steamIDFriend.m_SteamID;
            FriendLobbyID = data.m_steamIDLobby.m_SteamID;
            Waiting = true;
        }

        //starts the lookup process, ans saves the score when it's done
        public static void FindLeaderboard(String s)
        {
            if (IsConnectedSteam)
            {
                Logger.Log("searching for leaderboard " + s);

                // Cleared first so HasLeaderboard stays false until OnFindLeaderboard reports a
                // found board.
                HasLeaderboard = false;
                var hSteamAPICall = SteamUserStats.FindLeaderboard(s);
                FindCallResult = new CallResult<LeaderboardFindResult_t>(OnFindLeaderboard, hSteamAPICall);
            }
        }

        /// <summary>
        /// The score can be stored after the search begins, because OnFindLeaderboard runs only
        /// during a later RunCallbacks.
        /// </summary>
        public static void UploadScore(int score, string leaderboardName)
        {
            if (IsConnectedSteam)
            {
                FindLeaderboard(leaderboardName);
                ScoreToSave = score;
                SavingScore = true;
            }
        }

        private static void UploadLeaderboardScore(int score)
        {
            if (IsConnectedSteam)
            {
                int[] scoreDetails = new int[0];

                Logger.Log("uploading to leaderboard");
                // KeepBest means Steam keeps the player's stored score if the new one is lower; no
                // detail values are sent.
                SteamUserStats.UploadLeaderboardScore(LeaderboardHandle, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, scoreDetails, 0);
            }
        }

        /// <summary>
        /// Uses LeaderboardHandle, so a board must already have been found (HasLeaderboard true);
        /// results go to func when callbacks run.
        /// </summary>
        public static void DownloadLeaderboard(ELeaderboardDataRequest request, int startrange, int endrange, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate func)
        {
            if (IsConnectedSteam)
            {
                Logger.Log("downloading leaderboard");
                SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntries(LeaderboardHandle, request, startrange, endrange);
                // Kept in a field so it stays alive until Steam dispatches the result.
                DownloadCallResult =
                new CallResult<LeaderboardScoresDownloaded_t>(func, call);
            }
        }

        public static void OnFindLeaderboard(LeaderboardFindResult_t result, bool bIOFailure)
        {
            if (result.m_bLeaderboardFound != 0)
            {
                Logger.Log("found leaderboard");
                LeaderboardHandle = result.m_hSteamLeaderboard;
                HasLeaderboard = true;
                if (SavingScore)
                {
                    UploadLeaderboardScore(ScoreToSave);
                }
            }
            else
            {
                Logger.Log("could not find leaderboard");
            }
            // Cleared whether or not a board was found, so a failed lookup drops the pending
            // score.
            SavingScore = false;
        }

        public static void SetCheevo(string cheevo)
        {
            if (IsConnectedSteam)
            {
                Logger.Log("Setting cheevo " + cheevo);
                bool pbAchieved = false;
                // An achievement is set and stored only when Steam reports it as not yet earned.
                bool success = SteamUserStats.GetAchievement(cheevo, out pbAchieved);
                if (!pbAchieved)
                {
                    bool unlock = SteamUserStats.SetAchievement(cheevo);
                    bool upload = SteamUserStats.StoreStats();

                    if (unlock)
                    {
                        if (upload)
                        { return; }
                    }
                }
            }
        }

        public static void ClearCheevos(string cheevo)
        {
            SteamUserStats.ClearAchievement(cheevo);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Callbacks run first, so an invite received in this call is handled straight away. The
        /// stack is then emptied: FieldScreens use Leave, LobbyScreens use GoBack, and any other
        /// screen is popped. A TopMenu is built before the JoinRequestResponse, and P2P networking
        /// is updated on every connected call.
        /// </summary>
        public static void Update()
        {
            if (IsConnectedSteam)
            {
                RunCallBacks();

                if (Waiting)
                {
                    Logger.Log("Joining friend server");
                    while (Screens.ScreenStorage.StackCount() > 0)
                    {
                        if (Screens.ScreenStorage.PeekScreen() is Screens.FieldScreen)
                        {
                            ((Screens.FieldScreen)Screens.ScreenStorage.PeekScreen()).Leave();
                        }
                        else if (Screens.ScreenStorage.PeekScreen() is Screens.Menus.LobbyScreen)
                        {
                            ((Screens.Menus.LobbyScreen)Screens.ScreenStorage.PeekScreen()).GoBack();
                        }
                        else
                        {
                            Screens.ScreenStorage.PopScreen("");
                        }
                    }
                    new Screens.Menus.TopMenu();
                    Waiting = false;
                    new Screens.Menus.JoinRequestResponse(FriendID, FriendLobbyID);
                }
                P2PNetworking.Update();
            }
        }

        public static void RunCallBacks()
        {
            SteamAPI.RunCallbacks();
        }

        public static void ShutDown()
        {
            // The lobby callback is unregistered only if Init connected, since it is registered
            // only in that case; SteamAPI.Shutdown runs either way.
            if (IsConnectedSteam)
            {
                Logger.Log("unregistering lobby request");
                LobbyRequest.UnRegister();
            }

            IsConnectedSteam = false;
            Logger.Log("shutting down Steam API");
            SteamAPI.Shutdown();
        }
    }
}
