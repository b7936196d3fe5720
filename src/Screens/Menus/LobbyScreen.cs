/*
 * Runs the multiplayer lobby: it mirrors the Steam lobby's members and one-character settings into
 * the menu, and after a start it runs a P2P handshake before building the match. Steam callbacks
 * only set flags or show chat, and Update acts on the flags each frame and drains incoming
 * packets. The host's start packet (type 3) lists the host first, then the other members. Each
 * receiver adopts that list, sends its outfits (type 5) to everyone on it, and then sends a ready
 * packet (type 9) to the first entry. When every entry is ready, the host builds the field and
 * sends a go packet (type 17).
 */
using System.Collections.Generic;

using Steamworks;

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using TormeBex;
using GameComponents;
using PhysicsHandler;


namespace Screens.Menus
{

    /// <summary>
    /// Screen that represents the lobby before a game starts
    /// </summary>
    public class LobbyScreen : Screen
    {

        /// <summary>
        /// a visual element
        /// </summary>
        menus.SceneBackdrop m_backdrop;

        /// <summary>
        /// A menu that iterfaces with the steam lobby
        /// </summary>
        menus.LobbyScreenMenu m_lobbyMenu;

        /// <summary>
        /// config settings for the lobby
        /// </summary>
        int m_timer, m_mode, m_maxPlayers, m_locale, m_spawn;

        /// <summary>
        /// Steam lobby this screen belongs to; every lobby query, data write and leave call targets
        /// it.
        /// </summary>
        ulong m_lobbyID;

        /// <summary>
        /// Display names of current lobby members, cleared and refilled in place by
        /// UpdatePlayerState; StartMatch checks that its Count is more than one.
        /// </summary>
        List<String> m_playerNames;

        //callbacks
        Callback<LobbyChatUpdate_t> m_updateCall;
        /// <summary>
        /// Accepts incoming P2P session requests so that peers can send packets to this client.
        /// </summary>
        Callback<P2PSessionRequest_t> m_sessionReq;
        /// <summary>
        /// Lobby data changes only raise m_bGetData; the settings are re-read in Update.
        /// </summary>
        Callback<LobbyDataUpdate_t> m_dataUpdate;
        /// <summary>
        /// On a timeout from a current member, resends whichever start-phase packets were already
        /// sent.
        /// </summary>
        Callback<P2PSessionConnectFail_t> m_error;
        /// <summary>
        /// Chat messages carry both plain chat text and the chat-based kick command.
        /// </summary>
        Callback<LobbyChatMsg_t> m_chatUpdate;

        /// <summary>
        /// the network version
        /// </summary>
        public static int NETWORK_VER = 11;

        /// <summary>
        /// stores any outfits the host receives and saves them until the field is made using them
        /// </summary>
        Dictionary<ulong, List<OutfitDefinition>> m_outfitsReceived;

        /// <summary>
        /// used by the host for all players they are waiting on a response from before the game starts
        /// used by clients to hold the host they are waiting to receive a start packet from
        /// </summary>
        List<ulong> m_playersToWaitOn;
        /// <summary>
        /// Ready flags, index-parallel to m_playersToWaitOn: WaitOnPlayer adds one per entry and
        /// Update removes at the same index. On a client that only received a start packet it stays
        /// empty, because that handler rebuilds the wait list without touching this list.
        /// </summary>
        List<bool> m_readyPlayers;
        /// <summary>
        /// Set once the ready-to-load packet is sent, so it is sent at most once per lobby screen.
        /// </summary>
        bool m_SentReadLoadField;

        /// <summary>
        /// Whether this screen was built as host; a client that becomes lobby owner gets a new
        /// LobbyScreen built with true, and this flag is not changed.
        /// </summary>
        bool m_host;

        /// <summary>
        /// Shared match seed: -1 until first needed. The host generates it on its first start
        /// packet and reuses it on resends. Clients overwrite it with the value from the host's
        /// packet, and LoadGame seeds RandomGenConst with it.
        /// </summary>
        int m_randNum;

        /// <summary>
        /// Whether the lobby is public; it is only passed on to a replacement LobbyScreen and to
        /// FieldScreen.
        /// </summary>
        bool m_public;

        /// <summary>
        /// False when the owner reported by Steam is not among the members; Update then leaves the
        /// lobby.
        /// </summary>
        bool m_hasOwner;

        /// <summary>
        /// Set by a chat kick from the owner naming this user, or by a packet with bit 128 from the
        /// owner; Update then leaves.
        /// </summary>
        bool m_kicked;

        /// <summary>
        /// Flags set from callbacks and consumed in Update. m_bSetJoinable records whether
        /// SetLobbyJoinable succeeded, and Update retries that call every frame until it does.
        /// </summary>
        bool m_bUpdatePlayerState, m_bSetJoinable, m_bGetData;

        /// <summary>
        /// Member IDs from the last UpdatePlayerState, replaced by a new list each call. Packets
        /// from senders outside it are dropped, waited players missing from it are pruned, and
        /// ConnectionFail only resends to IDs in it.
        /// </summary>
        List<ulong> m_savedPlayerIDs;

        /// <summary>
        /// The lobby's netVersion value. It is 0 when absent or not an integer, since TryParse
        /// writes 0 on failure, and 0 disables the version check in Update.
        /// </summary>
        int m_netVersion;

        /// <summary>
        /// Record which packets were sent, so ConnectionFail can resend the same ones to a peer
        /// that timed out.
        /// </summary>
        bool m_bSentStartPacket;
        bool m_bSentOutfits;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="host">whether the user is the host</param>
        /// <param name="playerCount">maximum number of players</param>
        public LobbyScreen(bool host, int playerCount, bool isPublicServer, ulong steamLobbyID) :
            base(false, false, false)
        {

            // Marks the P2P layer as in a server, initialises it only once, and resets its delayed
            // packet counters for this lobby.
            Steam.P2PNetworking.InServer = true;
            if (!Steam.P2PNetworking.m_bInit)
            {
                Steam.P2PNetworking.Init();

            }
            Steam.P2PNetworking.DelayedPacketCount = 0;
            Steam.P2PNetworking.DelayedDataIndex = 0;
            Logger.Log("Lobby info:  Host" + host + " players " + playerCount + " public " + isPublicServer + " id " + steamLobbyID);
            m_bUpdatePlayerState = m_bGetData = m_kicked = false;
            m_hasOwner = true;
            // Only the host makes the lobby joinable here; if that call fails the flag stays false
            // and Update retries. Clients start with true, so no retry happens for them.
            if (host)
            {
                m_bSetJoinable = SteamMatchmaking.SetLobbyJoinable(new CSteamID(steamLobbyID), true);
            }
            else
            {
                m_bSetJoinable = true;
            }
            // The callbacks are kept in fields so every exit path (GoBack, LoadGame, owner
            // takeover) can unregister all five.
            m_updateCall = new Callback<LobbyChatUpdate_t>(OnLobbyUpdate);
            m_sessionReq = new Callback<P2PSessionRequest_t>(SessionRequestResponse);
            m_dataUpdate = new Callback<LobbyDataUpdate_t>(DataUpdate);
            m_chatUpdate = new Callback<LobbyChatMsg_t>(OnChatUpdate);
            m_error = new Callback<P2PSessionConnectFail_t>(ConnectionFail);
            m_public = isPublicServer;
            m_randNum = -1;
            m_host = host;
            m_playersToWaitOn = new List<ulong>();
            m_outfitsReceived = new Dictionary<ulong, List<OutfitDefinition>>();
            m_readyPlayers = new List<bool>();
            m_SentReadLoadField = false;
            m_playerNames = new List<string>();
            m_lobbyID = steamLobbyID;
            m_maxPlayers = playerCount;
            m_locale = 0;
            m_mode = 0;
            m_timer = 0;
            m_spawn = 0;

            m_backdrop = new menus.SceneBackdrop();
            // Menu actions are bound to this screen's methods; the mode action passed is
            // ChangeModeInd, which sets the mode by index rather than cycling it.
            m_lobbyMenu = new menus.LobbyScreenMenu(host, ChangeSpawn, ChangePlace, ChangeTimerType, StartMatch, GoBack, ChangeModeInd, ChooseKick, InviteFriend, m_lobbyID);
            // The names list is still empty here; UpdatePlayerState below fills the same list
            // object.
            m_lobbyMenu.SetPlayers(m_playerNames, m_maxPlayers);
            SelectAction();
            // Fills the member names and m_savedPlayerIDs before the first Update, which reads
            // m_savedPlayerIDs.
            UpdatePlayerState();

            // Reads settings already stored on the lobby, so a joining client starts with the
            // host's choices.
            ObtainData();
        }

        private void OnChatUpdate(LobbyChatMsg_t t)
        {
            // Message layout as parsed here: byte 0 is the character count, then two bytes per
            // character read with BitConverter.ToChar, then, for a kick, an 8-byte Steam ID. With
            // a 256-byte buffer at most (256 - 1) / 2 = 127 characters are read.
            byte[] bytes = new byte[256];
            EChatEntryType entryType;
            CSteamID id;

            SteamMatchmaking.GetLobbyChatEntry(new CSteamID(t.m_ulSteamIDLobby), (int)t.m_iChatID, out id, bytes, bytes.Length, out entryType);

            int TextLength = bytes[0];
            int maxChars = (bytes.Length - 1) / 2;
            if (TextLength > maxChars)
            {
                TextLength = maxChars;
            }
            String text = "";
            for (int i = 0; i < TextLength; i++)
            {
                text += System.BitConverter.ToChar(bytes, 1 + i*2);
            }
            // Example: "kick" has 4 characters, so the ID starts at 1 + 4*2 = 9 and needs 9 + 8 =
            // 17 bytes, within the 256-byte buffer; when the bytes do not fit, the kick branch is
            // skipped.
            if (text == "kick" && 1 + TextLength * 2 + sizeof(ulong) <= bytes.Length)
            {
                ulong ID = System.BitConverter.ToUInt64(bytes, 1 + TextLength*2);
                CSteamID lobbyOwner = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));
                // Only a kick naming this user and sent by the current owner sets m_kicked; any
                // other kick message is only shown as text.
                if (SteamUser.GetSteamID().m_SteamID == ID && id.m_SteamID == lobbyOwner.m_SteamID)
                {
                    m_kicked = true;
                }
                text = "Kicking " + SteamFriends.GetFriendPersonaName(new CSteamID(ID));
            }
            String name = SteamFriends.GetFriendPersonaName(id);
            m_lobbyMenu.SetChatEntry(name, text);
        }

        private void ConnectionFail(P2PSessionConnectFail_t t)
        {
            Logger.Log("failed connection to " + t.m_steamIDRemote);
            Logger.Log("Err " + ((EP2PSessionError)t.m_eP2PSessionError).ToString());
            // Only timeouts are handled; other session errors are just logged.
            if ((EP2PSessionError)t.m_eP2PSessionError == EP2PSessionError.k_EP2PSessionErrorTimeout)
            {
                // A resent start packet carries the same seed, because m_randNum is generated only
                // once.
                if (m_savedPlayerIDs.Contains(t.m_steamIDRemote.m_SteamID))
                {
                    List<ulong> IDs = new List<ulong>();
                    IDs.Add(t.m_steamIDRemote.m_SteamID);
                    if (m_bSentStartPacket)
                    {
                        SendStartPacket(IDs);
                    }
                    if (m_bSentOutfits)
                    {
                        SendTeamSettingsPacket(IDs);
                    }
                }
            }
        }

        private void DataUpdate(LobbyDataUpdate_t d)
        {
            // Updates for other lobbies are ignored; the re-read happens in Update, not inside the
            // callback.
            if (d.m_ulSteamIDLobby == m_lobbyID)
            {
                m_bGetData = true;
            }
        }

        /// <summary>
        /// Grabs the steam lobby data and changes the lobby graphics if needed
        /// </summary>
        private void ObtainData()
        {
            // A missing or non-numeric version leaves m_netVersion at 0, which Update treats as no
            // version to check.
            int.TryParse(SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "netVersion"), out m_netVersion);

            String mode = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "mode");
            // Only one-character values are parsed; a missing, empty or longer value keeps the
            // current field.
            if (mode != null && mode.Length == 1) this.m_mode = int.Parse(mode);
            String locale = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "locale");
            if (locale != null && locale.Length == 1) this.m_locale = int.Parse(locale);
            String timer = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "timerType");
            if (timer != null && timer.Length == 1) this.m_timer = int.Parse(timer);
            String spawn = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "spawn");
            if (spawn != null && spawn.Length == 1) this.m_spawn = int.Parse(spawn);
            // Pushes the possibly updated settings to the menu display.
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        private void SessionRequestResponse(P2PSessionRequest_t req)
        {
            // Every session request is accepted here; packets from non-members are filtered later
            // in HandlePacketsReceieved.
            bool accepted = SteamNetworking.AcceptP2PSessionWithUser(req.m_steamIDRemote);
            if (accepted)
            {
                Logger.Log("Accepted session with " + SteamFriends.GetFriendPersonaName(req.m_steamIDRemote));
            }
            else
            {
                Logger.Log("Accepting session failed with " + SteamFriends.GetFriendPersonaName(req.m_steamIDRemote));
            }
        }

        /// <summary>
        /// Lets the host start the match
        /// </summary>
        public void StartMatch()
        {
            // Needs at least two members. Lobby joining is switched off before the start packet
            // lists the members.
            if (m_playerNames.Count > 1)
            {
                SteamMatchmaking.SetLobbyJoinable(new CSteamID(m_lobbyID), false);

                // Null means send to the whole wait list that SendStartPacket builds.
                SendStartPacket(null);
            }
        }

        /// <summary>
        /// prompts the host to select a player to kick from the lobby
        /// </summary>
        public void ChooseKick()
        {
            // Candidates are every lobby member except this user; the kick screen receives them
            // along with the lobby ID.
            List<ulong> possibilities = new List<ulong>();
            CSteamID myID = SteamUser.GetSteamID();
            int numPlayers = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            for (int i = 0; i < numPlayers; i++)
            {
                CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                if (id.m_SteamID != myID.m_SteamID)
                {
                    possibilities.Add(id.m_SteamID);
                }
            }
            new LobbyKickScreen(possibilities, m_lobbyID);
        }

        /// <summary>
        /// allows the host/clients to invite new people to the lobby
        /// </summary>
        public void InviteFriend()
        {
            // Opens the Steam overlay's lobby invite dialog.
            SteamFriends.ActivateGameOverlay("LobbyInvite");
        }

        /// <summary>
        /// a callback on lobby state change
        /// </summary>
        public void OnLobbyUpdate(LobbyChatUpdate_t data)
        {
            // Only flags the change; UpdatePlayerState runs on the next Update.
            m_bUpdatePlayerState = true;
        }

        /// <summary>
        /// changes the shown visual state of players
        /// </summary>
        private void UpdatePlayerState()
        {
            int players = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            CSteamID owner = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));
            bool ownPresent = false;
            // Cleared and refilled rather than replaced, so the list handed to the menu in the
            // constructor stays the same object.
            m_playerNames.Clear();
            List<ulong> playerIds = new List<ulong>();
            for (int i = 0; i < players; i++)
            {
                CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                m_playerNames.Add(SteamFriends.GetFriendPersonaName(id));
                playerIds.Add(id.m_SteamID);
                if (id.m_SteamID == owner.m_SteamID)
                {
                    ownPresent = true;
                    // A screen not built as host whose user is now reported as owner takes over
                    // the lobby.
                    if (!m_host && owner.m_SteamID == SteamUser.GetSteamID().m_SteamID)
                    {
                        // we're the owner now take over the lobby
                        if (m_playersToWaitOn.Count > 0)
                        {
                            GoBack();
                            return;
                        }
                        // The old screen's callbacks are removed before the new host LobbyScreen
                        // registers its own, and the lobby name is set to this user's persona
                        // name.
                        m_updateCall.UnRegister();
                        m_sessionReq.UnRegister();
                        m_dataUpdate.UnRegister();
                        m_error.UnRegister();
                        m_chatUpdate.UnRegister();
                        ScreenStorage.PopScreen("");
                        String friendName = SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID());
                        SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "name", friendName);
                        new LobbyScreen(true, m_maxPlayers, m_public, m_lobbyID);
                    }
                }
            }
            // Update reads this and leaves when no owner is among the members.
            m_hasOwner = ownPresent;
            m_savedPlayerIDs = playerIds;
            // An owner ID of 0 means no valid owner was returned, and the screen leaves the lobby.
            if (owner.m_SteamID == 0)
            {
                GoBack();
            }
        }


        /// <summary>
        /// Advances forward the spawn modified rule
        /// </summary>
        public void ChangeSpawn()
        {
            // Cycles 0, 1, 2: from 2, (2 + 1) % 3 = 0. The value is written to lobby data so other
            // members' DataUpdate triggers a re-read, and it is shown locally at once.
            m_spawn = (m_spawn + 1) % 3;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "spawn", m_spawn.ToString());
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        /// <summary>
        /// Advances the place forward
        /// </summary>
        public void ChangePlace()
        {
            // Cycles 0, 1, 2; LoadGame passes the value to RoundOptions.IsSpaceOrStorm.
            m_locale = (m_locale + 1) % 3;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "locale", m_locale.ToString());
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        /// <summary>
        /// Advances the mode forward
        /// </summary>
        public void ChangeMode()
        {
            // Only alternates between 0 and 1, so modes 2 and 3 are reached only through
            // ChangeModeInd.
            m_mode = (m_mode + 1) % 2;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "mode", m_mode.ToString());
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        public void ChangeModeInd(int m)
        {
            // Takes the index as given, with no range check. LoadGame maps 0 to 3 and leaves any
            // other value on the vertical basic defaults.
            m_mode = m;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "mode", m_mode.ToString());
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        /// <summary>
        /// Advances the time type forward
        /// </summary>
        public void ChangeTimerType()
        {
            // Cycles 0, 1, 2; LoadGame maps these to turn times of 60000, 40000 and 90000.
            m_timer = (m_timer + 1) % 3;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "timerType", m_timer.ToString());
            m_lobbyMenu.SetStatus(m_locale, m_mode, m_timer, m_spawn);
        }

        public void SelectAction()
        {
        }

        public void UseAction()
        {
        }

        /// <summary>
        /// Goes back to the parent screen
        /// </summary>
        public void GoBack()
        {
            // Callers return right after this, since this screen is no longer current.
            ScreenStorage.PopScreen("");
            m_updateCall.UnRegister();
            m_sessionReq.UnRegister();
            m_dataUpdate.UnRegister();
            m_error.UnRegister();
            m_chatUpdate.UnRegister();
            Steam.Lobbies.LeaveLobby(m_lobbyID);
            new TopMenu();
            
        }


        /// <summary>
        /// returns the correct name for mode m
        /// </summary>
        private String ModeString(int m)
        {
            // Maps 0 to 3 to names; any other value falls back to "Horizontal".
            if (m == 0)
            {
                return "Vertical";
            }
            if (m == 1)
            {
                return "Horizontal";
            }
            if (m == 2)
            {
                return "Edge Safe Vertical";
            }
            if (m == 3)
            {
                return "Vertical Obstacles";
            }
            return "Horizontal";
        }

        /// <summary>
        /// draws the item selection
        /// </summary>
        /// <param name="gameTime">the elapsed time</param>
        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_lobbyMenu.Draw(gameTime);
            // A non-empty wait list means the start handshake is running.
            if (m_playersToWaitOn.Count > 0)
            {
                CommonComponents.CleanTextDraw("Game starting, please wait", 1.0f, new Vector2(0, 300), true);
            }
        }

        /// <summary>
        /// handles input
        /// </summary>
        /// <param name="gameTime">timing</param>
        public override void HandleInput(TimeTracker gameTime)
        {
            // Menu input is ignored during the handshake, so settings cannot change after a start
            // packet.
            if (m_playersToWaitOn.Count == 0)
            {
                m_lobbyMenu.HandleInput(gameTime);
            }
        }

        /// <summary>
        /// Update function for the object
        /// </summary>
        /// <param name="gameTime">the amount of time since last updated</param>
        public override void Update(TimeTracker gameTime)
        {
            // Retries joinability each frame until Steam reports success.
            if (!m_bSetJoinable)
            {
                m_bSetJoinable = SteamMatchmaking.SetLobbyJoinable(new CSteamID(m_lobbyID), true);
            }
            m_backdrop.Update(gameTime);
            m_lobbyMenu.Update(gameTime);
            if (m_playersToWaitOn.Count > 0)
            {
                // Drops waited players who have left the lobby, walking backwards so RemoveAt
                // keeps the remaining indices valid. m_readyPlayers is trimmed at the same index
                // only when it is non-empty.
                for (int i = m_playersToWaitOn.Count - 1; i >= 0; i--)
                {
                    if (!m_savedPlayerIDs.Contains(m_playersToWaitOn[i]))
                    {
                        m_playersToWaitOn.RemoveAt(i);
                        if (m_readyPlayers.Count > 0)
                        {
                            m_readyPlayers.RemoveAt(i);
                        }
                    }
                }
            }
            // Incoming packets are drained once per frame, before the flags set by callbacks are
            // acted on.
            HandlePacketsReceieved();
            if (m_bGetData)
            {
                m_bGetData = false;
                ObtainData();
            }
            // After the member list is refreshed the frame ends, so the owner and kick check below
            // runs on the next frame with a fresh m_hasOwner.
            if (m_bUpdatePlayerState)
            {
                m_bUpdatePlayerState = false;
                UpdatePlayerState();
                return;
            }
            if (!m_hasOwner || m_kicked)
            {
                // Leaves only while a LobbyScreen is the top screen.
                if (ScreenStorage.PeekScreen() is LobbyScreen)
                {
                    GoBack();
                    new KickMessage();
                    return;
                }
            }
            // A lobby netVersion of 0 means none was read, so only a real mismatch sends the
            // player back.
            if (NETWORK_VER != m_netVersion && m_netVersion != 0)
            {
                GoBack();
                new MixedVersions();
            }
        }

        /// <summary>
        /// Adds a player to wait on, with a not-ready flag, once: a start packet sent again after
        /// a timeout adds nobody twice.
        /// </summary>
        private void WaitOnPlayer(ulong id)
        {
            if (!m_playersToWaitOn.Contains(id))
            {
                m_playersToWaitOn.Add(id);
                m_readyPlayers.Add(false);
            }
        }

        /// <summary>
        /// Sends packet indicating the start of the game to higher index players and waits on theirs
        /// </summary>
        public void SendStartPacket(List<ulong> recipients)
        {
            // Packet layout, read back in HandlePacketsReceieved: type byte 3, NETWORK_VER, seed,
            // member count, host ID, the other member IDs, then mode, locale, timer and spawn.
            m_bSentStartPacket = true;
            Logger.Log("Sending start Packet");
            Steam.P2PNetworking.ReadySending();
            byte TypePacket = 3;
            Steam.P2PNetworking.Write(TypePacket);
            Steam.P2PNetworking.Write(NETWORK_VER);
            if (m_randNum == -1)
            {
                m_randNum = RandomGenIncon.GetRandInt(0, 1000000);
            }
            Steam.P2PNetworking.Write(m_randNum);
            Logger.Log("Updating player state");
            // Refreshes m_savedPlayerIDs and the names before the members are listed.
            UpdatePlayerState();
            int numMemb = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            Logger.Log("number of players " + numMemb);
            CSteamID me = SteamUser.GetSteamID();
            // The host is added to the wait list first and written first, so every receiver's wait
            // list starts with the host. SendReadyToLoadField and SendReadyToPlay send to index 0
            // on that basis.
            WaitOnPlayer(me.m_SteamID);
            // The count includes the host, matching the IDs written: one host ID plus one ID for
            // each other member.
            Steam.P2PNetworking.Write(numMemb);
            Steam.P2PNetworking.Write(me.m_SteamID);
            Logger.Log("host " + me.m_SteamID);
            for (int i = 0; i < numMemb; i++)
            {
                CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                if (id.m_SteamID != me.m_SteamID)
                {
                    Steam.P2PNetworking.Write(id.m_SteamID);
                    Logger.Log("player " + id.m_SteamID);
                    WaitOnPlayer(id.m_SteamID);
                }
            }
            Logger.Log("wrote players");
            Steam.P2PNetworking.Write(m_mode);
            Steam.P2PNetworking.Write(m_locale);
            Steam.P2PNetworking.Write(m_timer);
            Steam.P2PNetworking.Write(m_spawn);

            // With no recipients given, it sends to the whole wait list, the host's own ID
            // included.
            if (recipients == null)
            {
                recipients = m_playersToWaitOn;
            }
            for (int i = 0; i < recipients.Count; i++)
            {
                Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, recipients[i]);
            }
        }

        public void SendTeamSettingsPacket(List<ulong> recipients)
        {
            m_bSentOutfits = true;
            Logger.Log("Sending team settings packet");
            Steam.P2PNetworking.ReadySending();
            byte TypePacket = 5;

            Steam.P2PNetworking.Write(TypePacket);
            // An out-of-range DefaultTeam sends a count of 0, so the receiver stores an empty
            // outfit list, which still counts as outfits received.
            if (SaveManager.DefaultTeam < 0 || SaveManager.Outfits.Count <= SaveManager.DefaultTeam)
            {
                Logger.Log("Sending zero outfits");
                Steam.P2PNetworking.Write(0);
            }
            else
            {
                Logger.Log("Sending " + SaveManager.Outfits[SaveManager.DefaultTeam].Count + " outfits");
                Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam].Count);
                // Each outfit is written as Body, Face, Hat, CustomBody, CustomFace and the skin
                // tone's R, G, B, A, the order in which the outfit branch of
                // HandlePacketsReceieved reads them.
                for (int i = 0; i < SaveManager.Outfits[SaveManager.DefaultTeam].Count; i++)
                {
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].Body);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].Face);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].Hat);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].CustomBody);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].CustomFace);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].SkinTone.R);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].SkinTone.G);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].SkinTone.B);
                    Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam][i].SkinTone.A);
                }
            }
            for (int i = 0; i < recipients.Count; i++)
            {
                Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, recipients[i]);
            }
        }

        public void SendReadyToLoadField()
        {
            Logger.Log("Sending ready to load field packet");
            Steam.P2PNetworking.ReadySending();
            byte TypePacket = 9;

            Steam.P2PNetworking.Write(TypePacket);
            m_SentReadLoadField = true;
            // Index 0 is the host, because the start packet lists the host first.
            Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[0]);
        }

        /// <summary>
        /// Tells all partiipants that it's okay to send the ready to play packets
        /// </summary>
        public void SendOkayGoAnnouncement()
        {
            Logger.Log("Sending okay go packet");
            Steam.P2PNetworking.ReadySending();
            byte TypePacket = 17;
            Steam.P2PNetworking.Write(TypePacket);
            // Goes to every waited player; each accepts it only when it comes from the lobby
            // owner.
            for (int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[i]);
            }
        }

        public void SendReadyToPlay()
        {
            Logger.Log("Sending ready to play packet");
            Steam.P2PNetworking.ReadySending();
            // In this screen a type-33 packet is only logged as unexpected.
            byte TypePacket = 33;

            Steam.P2PNetworking.Write(TypePacket);
            // write and send ready packet to world loader
            Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[0]);
        }

        /// <summary>
        /// Gets and deals with network packets
        /// </summary>
        public void HandlePacketsReceieved()
        {
            while (Steam.P2PNetworking.GetNetworkPacket())
            {
                Logger.Log("Got network packet");
                // Packets from IDs outside m_savedPlayerIDs are dropped unread.
                if (m_savedPlayerIDs.Contains(Steam.P2PNetworking.Sender.m_SteamID))
                {
                    CSteamID lobbyOwner = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));
                    bool fromOwner = Steam.P2PNetworking.Sender.m_SteamID == lobbyOwner.m_SteamID;
                    byte TypePacket = Steam.P2PNetworking.GetByte();
                    // Type bytes need bit 0 set. The branches then test bits 1, 2, 3, 4, 5 and 7
                    // in that order, so the sent types 3, 5, 9, 17 and 33 each reach exactly one
                    // branch, and a kick needs 129.
                    if ((TypePacket & 1) == 1)
                    {
                        if ((TypePacket & 2) == 2)
                        {
                            // got host game start packet
                            // update and wait for outfits from host
                            Logger.Log("receiving host info packet");
                            // Only the lobby owner's start packet is accepted.
                            if (!fromOwner)
                            {
                                Logger.Log("ignoring host info packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                                continue;
                            }
                            int netV = Steam.P2PNetworking.GetInt32();
                            // A version mismatch leaves the lobby at once and stops handling
                            // further packets.
                            if (netV != NETWORK_VER)
                            {
                                Logger.Log("network version didn't match");
                                GoBack();
                                return;
                            }
                            int randNum = Steam.P2PNetworking.GetInt32();
                            int numMemb = Steam.P2PNetworking.GetInt32();
                            // The count must fit the lobby size; otherwise the packet is skipped
                            // before the wait list is touched.
                            if (numMemb < 0 || numMemb > m_maxPlayers)
                            {
                                Logger.Log("invalid player count " + numMemb);
                                continue;
                            }
                            // The host's list replaces this client's list in the host's order;
                            // m_readyPlayers is not touched.
                            m_playersToWaitOn.Clear();
                            for (int i = 0; i < numMemb; i++)
                            {
                                ulong ID = Steam.P2PNetworking.GetUInt64();
                                m_playersToWaitOn.Add(ID);
                                Logger.Log("added waiting for player " + ID);
                            }
                            int mode = Steam.P2PNetworking.GetInt32();
                            int locale = Steam.P2PNetworking.GetInt32();
                            int timeType = Steam.P2PNetworking.GetInt32();
                            int spawnType = Steam.P2PNetworking.GetInt32();
                            m_mode = mode;
                            m_locale = locale;
                            m_timer = timeType;
                            m_spawn = spawnType;
                            m_randNum = randNum;
                            // The outfits go to every listed player, this client included.
                            SendTeamSettingsPacket(m_playersToWaitOn);
                        }
                        else if ((TypePacket & 4) == 4)
                        {
                            Logger.Log("Getting outfits packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                            List<OutfitDefinition> outfits = new List<OutfitDefinition>();
                            int numMemb = Steam.P2PNetworking.GetInt32();
                            Logger.Log("getting " + numMemb + " outfits");
                            for (int i = 0; i < numMemb; i++)
                            {
                                // Reads fields in the order SendTeamSettingsPacket writes them,
                                // with each custom string read with a limit of 200.
                                outfits.Add(new OutfitDefinition(false));
                                outfits[i].Body = Steam.P2PNetworking.GetInt32();
                                outfits[i].Face = Steam.P2PNetworking.GetInt32();
                                outfits[i].Hat = Steam.P2PNetworking.GetInt32();
                                outfits[i].CustomBody = Steam.P2PNetworking.GetString(200);
                                outfits[i].CustomFace = Steam.P2PNetworking.GetString(200);
                                outfits[i].SkinTone = new Color(Steam.P2PNetworking.GetByte(), Steam.P2PNetworking.GetByte(), Steam.P2PNetworking.GetByte(), Steam.P2PNetworking.GetByte());
                            }
                            // A later outfit packet from the same sender replaces its earlier
                            // outfits.
                            m_outfitsReceived[Steam.P2PNetworking.Sender.m_SteamID] = outfits;
                        }
                        else if ((TypePacket & 8) == 8)
                        {
                            Logger.Log("got ready message from " + Steam.P2PNetworking.Sender.m_SteamID);
                            // Ready flags exist only where WaitOnPlayer filled m_readyPlayers;
                            // where that list is empty, every ready message is skipped.
                            int readyIndex = m_playersToWaitOn.IndexOf(Steam.P2PNetworking.Sender.m_SteamID);
                            if (readyIndex < 0 || readyIndex >= m_readyPlayers.Count)
                            {
                                Logger.Log("ignoring ready message from " + Steam.P2PNetworking.Sender.m_SteamID);
                                continue;
                            }
                            m_readyPlayers[readyIndex] = true;
                            bool allReady = true;
                            for (int i = 0; i < m_readyPlayers.Count; i++)
                            {
                                allReady = allReady && m_readyPlayers[i];
                            }
                            if (allReady)
                            {
                                // Only more than one waited player starts a match; otherwise the
                                // lobby is left.
                                if (m_playersToWaitOn.Count > 1)
                                {
                                    LoadGame();
                                    SendOkayGoAnnouncement();
                                    SendReadyToPlay();
                                }
                                else
                                {
                                    GoBack();
                                }
                                // Returns because LoadGame or GoBack has already removed this
                                // screen.
                                return;
                            }
                        }
                        else if ((TypePacket & 16) == 16)
                        {
                            // okay go packet
                            // send ready to play packets
                            if (!fromOwner)
                            {
                                Logger.Log("ignoring okay go packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                                continue;
                            }
                            LoadGame();
                            SendReadyToPlay();
                            return;
                        }
                        else if ((TypePacket & 32) == 32)
                        {
                            Logger.Log("got unexpected start message from " + Steam.P2PNetworking.Sender.m_SteamID);
                        }
                        else if ((TypePacket & 128) == 128)
                        {
                            // Bit 128 is a kick, obeyed only when it comes from the owner.
                            if (fromOwner)
                            {
                                m_kicked = true;
                            }
                        }
                        else
                        {
                            Logger.Log("got unknown packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                            Logger.Log("first byte " + TypePacket);
                        }
                    }
                    else
                    {
                        Logger.Log("got unknown packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                        Logger.Log("first byte " + TypePacket);
                    }
                }
            }
            if (m_playersToWaitOn.Count > 0)
            {
                // The host also checks readiness after draining. This catches flags that all
                // became true without a ready packet in this call, for example after Update pruned
                // a waited player who left.
                if (m_host)
                {
                    bool ready = true;
                    for (int i = 0; i < m_readyPlayers.Count; i++)
                    {
                        ready = ready && m_readyPlayers[i];
                    }
                    if (ready)
                    {
                        // start the game
                        if (m_readyPlayers.Count > 1)
                        {
                            LoadGame();
                            SendOkayGoAnnouncement();
                            SendReadyToPlay();
                        }
                        // shouldn't end up here (should have boot ourselves)
                        // we can't play alone
                        else
                        {
                            GoBack();
                        }
                        return;
                    }
                }
                // Starts false once the ready-to-load packet was sent, so it goes out only once.
                // Otherwise it needs an outfit entry for every waited player, this client
                // included.
                bool gotOutfits = !m_SentReadLoadField;
                for (int i = 0; i < m_playersToWaitOn.Count; i++)
                {
                    gotOutfits = gotOutfits && m_outfitsReceived.ContainsKey(m_playersToWaitOn[i]);
                }
                if (gotOutfits)
                {
                    SendReadyToLoadField();
                }
            }
        }

        /// <summary>
        /// creates the field
        /// </summary>
        private void LoadGame()
        {
            Logger.Log("Starting game from Lobby");
            // unregister callbacks to prevent leaks
            m_updateCall.UnRegister();
            m_sessionReq.UnRegister();
            m_dataUpdate.UnRegister();
            m_error.UnRegister();
            m_chatUpdate.UnRegister();
            // Every peer seeds with the same number from the start packet before colours are
            // drawn, one per player in wait-list order.
            RandomGenConst.Init(m_randNum);
            List<SpriteInstance> flags = new List<SpriteInstance>();
            List<List<OutfitDefinition>> outfits = new List<List<OutfitDefinition>>();
            List<Color> colors = new List<Color>();
            List<TournamentName> names = new List<TournamentName>();
            // Every waited ID needs an entry in m_outfitsReceived; the dictionary indexer throws
            // otherwise.
            for (int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                flags.Add(NameGenerator.GetFlag());
                colors.Add(new Color(RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f), RandomGenConst.GetRand(0f, 1f)));
                outfits.Add(m_outfitsReceived[m_playersToWaitOn[i]]);
                CSteamID id = new CSteamID(m_playersToWaitOn[i]);
                names.Add(new TournamentName(SteamFriends.GetFriendPersonaName(id), "", ""));
            }
            // The lobby screen is popped before the field and prep screens are created.
            ScreenStorage.PopScreen("");
            CSteamID myID = SteamUser.GetSteamID();
            RoundOptions.IsSpaceOrStorm = m_locale;
            RoundOptions roundOps = new RoundOptions();
            // Timer index 0, 1 or 2 gives a TurnTime of 60000, 40000 or 90000; any other value
            // keeps RoundOptions' default.
            if (m_timer == 0)
            {
                roundOps.TurnTime = 60000;
            }
            if (m_timer == 1)
            {
                roundOps.TurnTime = 40000;
            }
            if (m_timer == 2)
            {
                roundOps.TurnTime = 90000;
            }
            // Mode 0: vertical basic with modifier 0. Mode 1: horizontal mode with a horizontal
            // goal. Modes 2 and 3: vertical basic with modifier 1 and 2. Any other value: vertical
            // basic with the default modifier.
            GAME_MODES mode = GAME_MODES.BASIC_MIN;
            roundOps.IsVerticalGoal = true;
            if (m_mode == 0)
            {
                roundOps.BasicLevelModifier = 0;
            }
            if (m_mode == 1)
            {
                mode = GAME_MODES.HORIZ_BASIC_MIN;
                roundOps.IsVerticalGoal = false;
            }
            if (m_mode == 2)
            {
                roundOps.BasicLevelModifier = 1;
            }
            if (m_mode == 3)
            {
                roundOps.BasicLevelModifier = 2;
            }
            roundOps.SpawnRules = m_spawn;
            Logger.Log("Creating field");
            // Draws and discards one value, advancing the seeded sequence before FieldScreen is
            // built.
            RandomGenConst.GetRandInt(0, 1000);
            // This player's index is the position of its own ID in the wait list, the order every
            // peer received from the host.
            FieldScreen field = new FieldScreen(names, flags, colors, mode, roundOps, outfits, m_playersToWaitOn.IndexOf(myID.m_SteamID), m_playersToWaitOn, m_lobbyID, m_host, m_maxPlayers, m_public);
            // FieldPrepScreen gets its own copy of the IDs, while FieldScreen is given
            // m_playersToWaitOn itself.
            List<ulong> ids = new List<ulong>();
            for (int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                ids.Add(m_playersToWaitOn[i]);
            }
            Logger.Log("Waiting for other players in field");
            new FieldPrepScreen(m_host, ids, myID.m_SteamID, field);
        }

    }
}
