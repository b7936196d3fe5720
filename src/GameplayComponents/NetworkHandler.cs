/*
 * Wraps a single peer-to-peer game session for up to two players and keeps one data slot per
 * player beside it. Init must run first, since it builds the packet reader/writer and the two
 * slots that every other member indexes. Menus then create, find or join a session; each of those
 * paths hooks the session events, and the join, leave and end events keep the slots in step with
 * who is actually in the session. Update must be called every frame: it pumps the session,
 * performs deferred disconnects and advances the end-of-round countdown. Most members dereference
 * the session directly, so they need IsNetworked to be true.
 */
namespace GameplayComponents
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.GamerServices;

    using System;

    using System.IO;

    /// <summary>
    /// Per-player state held in one of the two fixed slots, tied to a session gamer through
    /// playerID.
    /// </summary>
    public class PlayerGameData
    {
        public bool isNewData, isLoaded;
        public NetworkGamer playerID;
        public bool isCurled;
        public Vector2 stickInput;
        public uint numSend;
        public uint numSendImportant;
        public bool hasEnded;
        public List<Vector3> ParticlesGen;
        public bool isUnimportant;

        /// <summary>
        /// Resets every field, including playerID, so a slot emptied this way counts as free in
        /// GamerJoinedEventHandler; isUnimportant starts out true.
        /// </summary>
        public void Init()
        {
            ParticlesGen = new List<Vector3>();
            hasEnded = false;
            numSend = 0;
            numSendImportant = 0;
            isNewData = false;
            isLoaded = false;
            playerID = null;
            isUnimportant = true;
        }
    }

    public static class NetworkHandler
    {
        /// <summary>
        /// Session type used for create and find alike, so hosts and searchers only see sessions of
        /// the same type.
        /// </summary>
        public static NetworkSessionType AVAILTYPE = NetworkSessionType.PlayerMatch;
        static NetworkSession m_networkSession;
        static PacketReader m_packetReader;
        static PacketWriter m_packetWriter;


        /// <summary>
        /// Level chosen by the host; -1 means none has been chosen yet.
        /// </summary>
        private static int m_levelCode;

        private static List<PlayerGameData> m_playerData;

        /// <summary>
        /// While true, GetState reports Lobby whatever the real state is; Update clears it the
        /// first time the real session reaches Lobby.
        /// </summary>
        static bool m_bWaitingLobbyState;
        static bool m_bAcceptingInvite;

        public static void Init()
        {
            m_networkSession = null;
            m_packetReader = new PacketReader();
            m_packetWriter = new PacketWriter();
            m_levelCode = -1;
            m_playerData = new List<PlayerGameData>();
            // Exactly two slots, matching the two-gamer limit that CreateSession and
            // CreatePrivateSession pass.
            for (int i = 0; i < 2; i++)
            {
                m_playerData.Add(new PlayerGameData());
                m_playerData[i].Init();
            }
            Ending = false;

            m_bWaitingLobbyState = true;
            m_bAcceptingInvite = false;
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(InviteAcceptedEventHandler);
            // End countdown in milliseconds, decreased by the timed Update while Ending is set.
            m_iEndTime = 100000;
            m_bEndSession = false;
        }
        public static bool IsInvited()
        {
            return m_bAcceptingInvite;
        }

        /// <summary>
        /// Clears per-round counters but keeps playerID, isLoaded and isUnimportant, unlike
        /// PlayerGameData.Init.
        /// </summary>
        public static void ResetCounterData()
        {
            for (int i = 0; i < m_playerData.Count; i++)
            {
                m_playerData[i].ParticlesGen = new List<Vector3>();
                m_playerData[i].hasEnded = false;
                m_playerData[i].numSend = 0;
                m_playerData[i].numSendImportant = 0;
                m_playerData[i].isNewData = false;
            }
            Ending = false;
        }

        public static void ResetLobbyState()
        {
            Ending = false;
            // Each slot is re-initialised but keeps its gamer, so seat assignments survive a
            // return to the lobby.
            for (int i = 0; i < m_playerData.Count; i++)
            {
                NetworkGamer temp = m_playerData[i].playerID;
                m_playerData[i].Init();
                m_playerData[i].playerID = temp;
            }
            m_levelCode = -1;
            // Only the host may end the game; after that the waiting flag makes GetState report
            // Lobby.
            if (IsHost)
            {
                m_networkSession.EndGame();
            }
            IsLoading = false;
            m_bWaitingLobbyState = true;
            m_iEndTime = 100000;
        }

        public static bool Ending
        {
            get;
            set;
        }

        public static List<PlayerGameData> PlayerData
        {
            get
            {
                return m_playerData;
            }
        }
        public static bool IsNetworked
        {
            get
            {
                return m_networkSession != null;
            }
        }
        /// <summary>
        /// Slot index of the first local gamer found in the slots, or 0 when none matches; the
        /// session must be non-null.
        /// </summary>
        public static int MyIndex
        {
            get
            {
                foreach (LocalNetworkGamer g in m_networkSession.LocalGamers)
                {
                    for (int i = 0; i < m_playerData.Count; i++)
                    {
                        if (m_playerData[i].playerID == g)
                        {
                            return i;
                        }
                    }
                }
                return 0;
            }
        }

        public static int LevelCode
        {
            get
            {
                return m_levelCode;
            }
            set
            {
                m_levelCode = value;
            }
        }

        public static int PlayerCount
        {
            get
            {
                return m_networkSession.AllGamers.Count;
            }
        }

        public static GamerCollection<NetworkGamer> AllGamers
        {
            get
            {
                return m_networkSession.AllGamers;
            }
        }

        public static bool IsLoading
        {
            get;
            set;
        }

        /// <summary>
        /// Runs the untimed Update first, then counts EndTimer down by the frame's elapsed
        /// milliseconds while Ending is set.
        /// </summary>
        public static void Update(TimeTracker gameTime, bool forceSignIn)
        {

            Update(forceSignIn);
            if (Ending)
            {
                m_iEndTime -= gameTime.ElapsedMilli;
            }
        }

        private static int m_iEndTime;
        public static int EndTimer
        {
            get
            {
                return m_iEndTime;
            }
            set
            {
                m_iEndTime = value;
            }
        }

        static bool m_bEndSession;
        public static void Update(bool forceSignIn)
        {
            // The SessionEnded handler only raises this flag, so the session is disposed here on
            // the next frame; the early return keeps the disposed session from being updated.
            if (m_bEndSession)
            {
                Disconnect();
                m_bEndSession = false;
                return;
            }
            // Sign-in is only checked when there is no session and the caller asks for it.
            if (m_networkSession == null && forceSignIn)
            {
                Game1.CheckSignIn();
            }


            if (m_networkSession != null)
            {
                m_networkSession.Update();
                if (m_bWaitingLobbyState && GetPureState() == NetworkSessionState.Lobby)
                {
                    m_bWaitingLobbyState = false;
                }
            }
        }

        /// <summary>
        /// Returns a one-element list holding the signed-in gamer on the controller of the active
        /// menu; the element is null if nobody is signed in there.
        /// </summary>
        static List<SignedInGamer> GetGamers()
        {
            PlayerIndex index = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
            SignedInGamer l = null;
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == index)
                {
                    l = signedInGamer;
                }
            }
            List<SignedInGamer> a = new List<SignedInGamer>();
            a.Add(l);
            return a;
        }

        static AvailableNetworkSessionCollection m_availableSessions;
        /// <summary>
        /// Replaces the cached session list on success; any exception leaves the previous list in
        /// place.
        /// </summary>
        public static void PollAvailableSessions()
        {
            try
            {
                AvailableNetworkSessionCollection available = NetworkSession.Find(AVAILTYPE, GetGamers(), null);
                m_availableSessions = available;
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Index is a position in the list from the last PollAvailableSessions; an out-of-range
        /// index or any exception during the join returns false.
        /// </summary>
        public static bool JoinSession(int index)
        {
            try
            {
                if (m_availableSessions == null || m_availableSessions.Count <= index) return false;
                m_networkSession = NetworkSession.Join(m_availableSessions[index]);

                HookSessionEvents();
                FillPlayerList();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        /// <summary>
        /// Average round trip in milliseconds, or -1 when the index is out of range, quality data
        /// is not yet available, or an exception occurs. It combines the Seconds and Milliseconds
        /// parts of the TimeSpan, e.g. 1.25 s gives 1000 * 1 + 250 = 1250.
        /// </summary>
        public static int SessionSpeed(int index)
        {
            try
            {
                if (m_availableSessions == null || m_availableSessions.Count <= index) return -1;
                if (m_availableSessions[index].QualityOfService.IsAvailable)
                    return 1000 *
                                m_availableSessions[index].QualityOfService.AverageRoundtripTime.Seconds +
                                        m_availableSessions[index].QualityOfService.AverageRoundtripTime.Milliseconds;
                return -1;
            }
            catch (Exception e)
            {

            }
            return -1;
        }

        public static bool JoinInvitedSession()
        {
            // The flag is cleared before joining, so a failed join is not retried on the next
            // frame.
            m_bAcceptingInvite = false;
            if (m_networkSession != null)
                Disconnect();
            try
            {
                m_networkSession = NetworkSession.JoinInvited(GetGamers());
                HookSessionEvents();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }
        /// <summary>
        /// Raised when a gamer accepts an invitation; it records the request and points the menu at
        /// that gamer's controller, so GetGamers joins as them.
        /// </summary>
        public static void InviteAcceptedEventHandler(object sender, InviteAcceptedEventArgs e)
        {
            m_bAcceptingInvite = true;
            ControlManager.ActiveMenuIndex = ControlManager.GetControllerIndex(e.Gamer.PlayerIndex);
        }

        public static bool CreateSession()
        {
            try
            {
                // Two gamers at most, no private slots.
                m_networkSession = NetworkSession.Create(AVAILTYPE, GetGamers(), 2, 0, new NetworkSessionProperties());
                HookSessionEvents();
                FillPlayerList();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }
        public static bool CreatePrivateSession()
        {
            try
            {
                // Two gamers at most, one of them a private slot.
                m_networkSession = NetworkSession.Create(AVAILTYPE, GetGamers(), 2, 1, new NetworkSessionProperties());
                HookSessionEvents();
                FillPlayerList();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        /// <summary>
        /// Assigns session gamers to slots in AllGamers order and clears the remaining slots; the
        /// two-gamer session limit keeps i within the two slots.
        /// </summary>
        public static void FillPlayerList()
        {
            int i = 0;
            foreach (NetworkGamer gamer in AllGamers)
            {
                m_playerData[i].Init();
                m_playerData[i].playerID = gamer;
                i++;
            }
            for (; i < m_playerData.Count; i++)
            {
                m_playerData[i].Init();
            }
        }

        public static int NumAvailableSessions()
        {
            if (m_availableSessions == null)
                return 0;
            return m_availableSessions.Count;
        }
        public static String GetServerHostName(int i)
        {
            return m_availableSessions[i].HostGamertag;
        }

        /// <summary>
        /// Formats "current/total" where total adds the open public slots, e.g. 1 gamer and 1 open
        /// slot gives "1/2".
        /// </summary>
        public static String OpenCounts(int i)
        {
            int total = m_availableSessions[i].CurrentGamerCount + m_availableSessions[i].OpenPublicGamerSlots;
            return m_availableSessions[i].CurrentGamerCount.ToString() + "/" + total;
        }

        /// <summary>
        /// Getter is true if any local gamer is ready; the setter only ever sets ready to true and
        /// only while the session is in Lobby, so assigning false does nothing.
        /// </summary>
        public static bool Ready
        {
            get
            {
                foreach (LocalNetworkGamer gamer in m_networkSession.LocalGamers)
                {
                    if (gamer.IsReady)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                foreach (LocalNetworkGamer gamer in m_networkSession.LocalGamers)
                {
                    if (value && m_networkSession.SessionState == NetworkSessionState.Lobby)
                        gamer.IsReady = value;
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any slot holds a gamer still in the session whose isLoaded flag
        /// is set, otherwise true.
        /// </summary>
        public static bool AllPlayersInLobby()
        {
            for (int i = 0; i < m_playerData.Count; i++)
            {
                if (m_playerData[i].playerID != null && m_networkSession.AllGamers.Contains(m_playerData[i].playerID) && m_playerData[i].isLoaded)
                {
                    return false;
                }
            }
            return true;
        }

        public static NetworkSession Session
        {
            get
            {
                return m_networkSession;
            }
        }
        public static PacketWriter PacketWriter
        {
            get
            {
                return m_packetWriter;
            }
        }
        public static PacketReader PacketReader
        {
            get
            {
                return m_packetReader;
            }
        }

        public static void HookSessionEvents()
        {
            m_networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoinedEventHandler);
            m_networkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(SessionEndedEventHandler);
            m_networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(GamerLeftEventHandler);
            m_networkSession.GameStarted += new EventHandler<GameStartedEventArgs>(GameStartedEventHandler);
            m_networkSession.GameEnded += new EventHandler<GameEndedEventArgs>(GameEndedEventHandler);
            // The host turns off host migration and joining a game in progress.
            if (IsHost)
            {
                m_networkSession.AllowHostMigration = false;
                m_networkSession.AllowJoinInProgress = false;
            }
        }

        public static void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            // A gamer already in a slot is ignored; otherwise the first empty slot takes them, and
            // with no empty slot they are not stored.
            for (int i = 0; i < m_playerData.Count; i++)
            {
                if (m_playerData[i].playerID == e.Gamer)
                {
                    return;
                }
            }
            for (int i = 0; i < m_playerData.Count; i++)
            {
                if (m_playerData[i].playerID == null)
                {
                    m_playerData[i].Init();
                    m_playerData[i].playerID = e.Gamer;
                    break;
                }
            }

            // The host sends a reliable packet of three values: its host flag, false, and the
            // current level code, written through the shared writer and sent from its host local
            // gamer.
            if (m_networkSession.IsHost)
            {
                PacketWriter dataPacket = m_packetWriter;
                dataPacket.Write(m_networkSession.IsHost);
                dataPacket.Write(false);
                if (m_networkSession.IsHost)
                    dataPacket.Write(m_levelCode);
                foreach (LocalNetworkGamer gamer in m_networkSession.LocalGamers)
                {
                    if (gamer.IsHost)
                    {
                        gamer.SendData(dataPacket, SendDataOptions.Reliable);
                        break;
                    }
                }
            }
        }

        public static void GamerLeftEventHandler(object sender, GamerLeftEventArgs e)
        {
            // Slots are cleared, not removed, so the list stays at two entries.
            for (int i = 0; i < m_playerData.Count; i++)
            {
                if (m_playerData[i].playerID == e.Gamer)
                {
                    m_playerData[i].Init();
                    m_playerData[i].playerID = null;
                }
            }
        }

        public static void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            m_bEndSession = true;
        }


        /// <summary>
        /// Disposes and drops the session if any, then empties all slots including their gamers.
        /// </summary>
        public static void Disconnect()
        {
            if (m_networkSession != null)
            {
                m_networkSession.Dispose();
                m_networkSession = null;
            }
            for (int i = 0; i < m_playerData.Count; i++)
            {
                m_playerData[i].Init();
            }
        }

        public static void GameStartedEventHandler(object sender, GameStartedEventArgs e)
        {
        }

        public static void GameEndedEventHandler(object sender, GameEndedEventArgs e)
        {

        }

        /// <summary>
        /// Ready flags are cleared before starting so they can be reused for the next readiness
        /// check.
        /// </summary>
        public static void StartGame()
        {
            m_networkSession.ResetReady();
            m_networkSession.StartGame();
        }

        public static bool AllReady()
        {
            return m_networkSession.IsEveryoneReady;
        }

        /// <summary>
        /// Reports Lobby while the waiting flag is set, otherwise the session's real state;
        /// GetPureState skips the flag.
        /// </summary>
        public static NetworkSessionState GetState()
        {
            if (m_bWaitingLobbyState)
            {
                return NetworkSessionState.Lobby;
            }
            return m_networkSession.SessionState;
        }

        public static NetworkSessionState GetPureState()
        {
            return m_networkSession.SessionState;
        }

        public static bool IsHost
        {
            get
            {
                return m_networkSession.IsHost;
            }
        }
    }
}
