/*
 * Runs the Steam lobby screen that gathers players, lets the lobby owner pick mode, environment
 * and timer, and carries the group through a packet handshake into a match. Steam callbacks only
 * set flags, log or accept sessions. Update consumes those flags each frame, refreshing membership
 * through UpdatePlayerState and settings through ObtainData, and pumps incoming packets through
 * HandlePacketsReceieved. Starting follows a fixed order. The host's start packet lists every
 * player with the host first, and each receiver answers with its team outfits. Each player reports
 * ready to load once it holds outfits from everyone, and when the host has every ready flag it
 * loads the game and announces go. A non-empty m_playersToWaitOn marks a start in progress, and
 * every path that leaves the screen unregisters the four callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TormeBex;
using FarseerPhysics.Dynamics;
using GameComponents;
using Renderer;
using PhysicsHandler;



using Steamworks;

namespace Screens.Menus
{
    /// <summary>
    /// A screen where the other players can be seen and various options can
    /// be set in preparation for starting a team battle.
    /// </summary>
    public class LobbyScreenOld:Screen
    {
        /// <summary>
        /// The network version.  Determines
        /// whether players were using the same version of the game
        /// when testing against an online match.
        /// </summary>
        public static int NETWORK_VER = 9;
		
		/// <summary>
		/// A pop up/down menu on the screen.
		/// </summary>
		menus.MenuContainer m_menu;

        /// <summary>
        /// The background scene displayed when the lobby is being
        /// </summary>
        menus.SceneBackdrop m_backdrop;
		
		/// <summary>
		/// The timer variable.
		/// </summary>
		int m_timer;

        /// <summary>
        /// Game mode index shared through lobby data key "mode" and the start packet; ChangeMode
        /// cycles only 0 and 1, while ModeString and LoadGame also accept 2 and 3.
        /// </summary>
        int m_mode;

        /// <summary>
        /// Capacity shown as the denominator of the player count and passed on to the field and to
        /// a host-mode LobbyScreen.
        /// </summary>
        int m_maxPlayers;

        /// <summary>
        /// Environment index 0, 1 or 2, mirrored in lobby data key "locale"; LoadGame copies it
        /// into RoundOptions.IsSpaceOrStorm.
        /// </summary>
        int m_locale;

        ulong m_lobbyID;

        /// <summary>
        /// Persona names in lobby member order, rebuilt by UpdatePlayerState and drawn under the
        /// settings; StartMatch uses its count to require at least two players.
        /// </summary>
        List<string> m_playerNames;

        /// <summary>
        /// This and the next three callback handles stay registered while the screen is up, and
        /// each exit path (GoBack, LoadGame and the host takeover in UpdatePlayerState) unregisters
        /// all four.
        /// </summary>
        Callback<LobbyChatUpdate_t> m_updateCall;

        Callback<P2PSessionRequest_t> m_sessionReq;

        Callback<LobbyDataUpdate_t> m_dataUpdate;

        Callback<P2PSessionConnectFail_t> m_error;

        /// <summary>
        /// Outfits from each team settings packet, keyed by sender ID; a later packet from the same
        /// sender replaces the earlier list. Once it holds an entry for every waited player, the
        /// ready-to-load message is sent.
        /// </summary>
        Dictionary<ulong, List<OutfitDefinition>> m_outfitsReceived;

        /// <summary>
        /// Match roster in start packet order, host first, so index 0 is where ready messages go.
        /// While non-empty a start is in progress, and Update drops members who have left the
        /// lobby.
        /// </summary>
        List<ulong> m_playersToWaitOn;

        /// <summary>
        /// Ready-to-load flags parallel to m_playersToWaitOn, filled by WaitOnPlayer, which only
        /// the start packet path calls; a client's list stays empty, so Update checks its count
        /// before removing at the same index.
        /// </summary>
        List<bool> m_readyPlayers;

        /// <summary>
        /// Set once the ready-to-load message has gone out, so it is sent only once.
        /// </summary>
        bool m_SentReadLoadField;

        bool m_host;

        /// <summary>
        /// Shared random seed; -1 until the host first sends a start packet, after which resends
        /// reuse the same value, and clients take the host's value from the packet.
        /// </summary>
        int m_randNum;

        bool m_public;

        /// <summary>
        /// False when the lobby owner isn't among the listed members; Update then returns to the
        /// menu with a kick message.
        /// </summary>
        bool m_hasOwner;

        /// <summary>
        /// Set by a kick packet from the lobby owner; Update handles it like a missing owner.
        /// </summary>
        bool m_kicked;

        /// <summary>
        /// This flag and m_bGetData are set by Steam callbacks and consumed in Update, so the lobby
        /// queries run in the frame loop.
        /// </summary>
        bool m_bUpdatePlayerState;

        /// <summary>
        /// Whether the lobby was made joinable; Update keeps retrying while it is false. Clients
        /// start with true and never make the call.
        /// </summary>
        bool m_bSetJoinable;

        bool m_bGetData;

        /// <summary>
        /// Member IDs from the last UpdatePlayerState; packets from senders not in this list are
        /// skipped, and waited players missing from it are dropped.
        /// </summary>
        List<ulong> m_savedPlayerIDs;

        /// <summary>
        /// Version read from lobby data key "netVersion"; it stays 0 when the key is missing or
        /// unparsable, and Update ignores 0.
        /// </summary>
        int m_netVersion;

        /// <summary>
        /// This flag and m_bSentOutfits record which packets were sent, so a failed connection to a
        /// member can be answered by resending them to that member alone.
        /// </summary>
        bool m_bSentStartPacket;

        bool m_bSentOutfits;

        public LobbyScreenOld(bool host, int playerCount, bool isPublicServer, ulong steamLobbyID)
            : base(false, false, false)
        {
            //Setup the network so that it can get into the 
            Steam.P2PNetworking.InServer = true;
            // The P2P layer is initialised only once across screens, and its delayed-packet
            // counters are reset for this lobby.
            if (!Steam.P2PNetworking.m_bInit)
            {
                Steam.P2PNetworking.Init();
            }
            Steam.P2PNetworking.DelayedPacketCount = 0;
            Steam.P2PNetworking.DelayedDataIndex = 0;
            Logger.Log("Lobby info:  Host" + host + " players " + playerCount 
                + " public " + isPublicServer + " id " + steamLobbyID);
            m_bUpdatePlayerState = false;
            m_bGetData = false;
            m_kicked = false;
            m_hasOwner = true;
            // Only the host makes the lobby joinable; a false result leaves m_bSetJoinable false
            // so Update retries each frame.
            if (host)
            {
                m_bSetJoinable = Steamworks.SteamMatchmaking.SetLobbyJoinable(new CSteamID(m_lobbyID), true);
            }
            else
            {
                m_bSetJoinable = true;
            }
            m_updateCall = new Callback<LobbyChatUpdate_t>(OnLobbyUpdate);
            m_sessionReq = new Callback<P2PSessionRequest_t>(SessionRequestResponse);
            m_dataUpdate = new Callback<LobbyDataUpdate_t>(DataUpdate);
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
            m_backdrop = new menus.SceneBackdrop();
			m_menu = new menus.MenuContainer(true);
			
            // Only the host gets the settings, start, invite and kick options; every player can
            // leave.
            if(host)
            {
                m_menu.AddOption("Change Mode", SelectAction, ChangeMode, new List<string>());
                m_menu.AddOption("Change Env", SelectAction, ChangePlace, new List<string>());
                m_menu.AddOption("Change Timer", SelectAction, ChangeTimerType, new List<string>());
                m_menu.AddOption("Start Match", SelectAction, StartMatch, new List<string>());
                m_menu.AddOption("Invite Friend", SelectAction, InviteFriend, new List<string>());
                m_menu.AddOption("Kick Player", SelectAction, ChooseKick, new List<string>());
            }
            m_menu.AddOption("Leave Server", SelectAction, GoBack, new List<string>());
			
			SelectAction();
            // Fills names, IDs and owner state, then reads the current settings, before the first
            // frame instead of waiting for a callback.
            UpdatePlayerState();
            ObtainData();
        }

        /// <summary>
        /// If a connection fails, then this is where that will be logged.
        /// </summary>
        /// <param name="t">The data returned about the connection failure.</param>
        void ConnectionFail(P2PSessionConnectFail_t t)
        {
            Logger.Log("failed connection to " + t.m_steamIDRemote);
            Logger.Log("Err " + ((EP2PSessionError)t.m_eP2PSessionError).ToString());
            // Resends only for error 4 and only to a current lobby member, and only the packets
            // this player has already sent, addressed to that one player.
            if(t.m_eP2PSessionError == 4 && m_savedPlayerIDs.Contains(t.m_steamIDRemote.m_SteamID))
            {
                List<ulong> rec = new List<ulong>();
                rec.Add(t.m_steamIDRemote.m_SteamID);
                if (m_bSentStartPacket)
                {
                    SendStartPacket(rec);
                }
                if (m_bSentOutfits)
                {
                    SendTeamSettingsPacket(rec);
                }
            }
        }

        /// <summary>
        /// An update has been received.  Do the data retrieval.  This code will 
        /// likely become obsolete.
        /// </summary>
        /// <param name="d"></param>
        void DataUpdate(LobbyDataUpdate_t d)
        {
            // Ignores updates for other lobbies; the flag makes Update call ObtainData on its next
            // frame.
            if (d.m_ulSteamIDLobby == m_lobbyID) m_bGetData = true;
        }

        void ObtainData()
        {
            // A missing or non-numeric version leaves m_netVersion at 0, which Update treats as
            // unknown.
            Int32.TryParse(SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "netVersion"), out m_netVersion);
            string minPlayString = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "mode");
            string localeString = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "locale");
            string timerString = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "timerType");
            // Only one-character values are parsed, so settings travel as single digits; for
            // example "1" sets m_mode to 1, while an empty or longer value keeps the current
            // setting.
            if (minPlayString != null && minPlayString.Length == 1)
            {
                m_mode = Int32.Parse(minPlayString);
            }
            if (localeString != null && localeString.Length == 1)
            {
                m_locale = Int32.Parse(localeString);
            }
            if (timerString != null && timerString.Length == 1)
            {
                m_timer = Int32.Parse(timerString);
            }
        }

        void SessionRequestResponse(P2PSessionRequest_t req)
        {
            // Accepts every incoming session request; membership filtering happens later, when
            // HandlePacketsReceieved checks m_savedPlayerIDs.
            if (SteamNetworking.AcceptP2PSessionWithUser(req.m_steamIDRemote))
            {
                Logger.Log("Accepted session with " + SteamFriends.GetFriendPersonaName(req.m_steamIDRemote));
            }
            else
            {
                Logger.Log("Accepting session failed with " + SteamFriends.GetFriendPersonaName(req.m_steamIDRemote));
            }
        }

        public void StartMatch()
        {
            // A match needs at least two members. The lobby is closed to joining first, and a null
            // recipient list sends the start packet to the whole roster, this player included.
            if (m_playerNames.Count > 1)
            {
                SteamMatchmaking.SetLobbyJoinable(new CSteamID(m_lobbyID), false);
                SendStartPacket(null);
            }
        }

        public void ChooseKick()
        {
            // Collects every member except this player for LobbyKickScreen, so the host cannot
            // pick themselves.
            List<ulong> playerIDs = new List<ulong>();
            CSteamID self = SteamUser.GetSteamID();
            int mem = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            for (int i = 0; i < mem; i++)
            {
                CSteamID card = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                if (card.m_SteamID != self.m_SteamID)
                {
                    playerIDs.Add(card.m_SteamID);
                }
            }
            new LobbyKickScreen(playerIDs, m_lobbyID);
        }

        public void InviteFriend()
        {
            SteamFriends.ActivateGameOverlay("LobbyInvite");
        }

        public void OnLobbyUpdate(LobbyChatUpdate_t data)
        {
            // Only flags the change; the membership refresh runs in Update.
            m_bUpdatePlayerState = true;
        }

        void UpdatePlayerState()
        {
            // Rebuilds names and IDs from Steam in member order and checks whether the owner is
            // among them.
            int mem = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            CSteamID owner = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));
            bool hasOwner = false;
            m_playerNames.Clear();
            List<ulong> ids = new List<ulong>();
            for (int i = 0; i < mem; i++)
            {
                CSteamID card = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                m_playerNames.Add(SteamFriends.GetFriendPersonaName(card));
                ids.Add(card.m_SteamID);
                if (card.m_SteamID == owner.m_SteamID)
                {
                    hasOwner = true;
                    // A client that finds itself the new owner takes over. If a start is in
                    // progress it leaves instead. Otherwise it unregisters its callbacks and
                    // replaces this screen with a host-mode LobbyScreen for the same lobby. Either
                    // way it returns before the fields below are updated.
                    if (!m_host)
                    {
                        if (owner.m_SteamID == SteamUser.GetSteamID().m_SteamID)
                        {
                            if (m_playersToWaitOn.Count > 0)
                            {
                                GoBack();
                                return;
                            }
                            else
                            {
                                m_updateCall.UnRegister();
                                m_sessionReq.UnRegister();
                                m_dataUpdate.UnRegister();
                                m_error.UnRegister();

                                ScreenStorage.PopScreen("");
                                new LobbyScreen(true, m_maxPlayers, m_public, m_lobbyID);
                            }
                        }
                    }
                }
            }

            // hasOwner stays false when the owner isn't among the listed members; Update turns
            // that into a return to the menu.
            m_hasOwner = hasOwner;
            m_savedPlayerIDs = ids;
            // An owner ID of 0 makes the player leave at once.
            if (owner.m_SteamID == 0)
            {
                GoBack();
            }
        }

        /// <summary>
        /// Change the location type (normal, space, or storm) of the field.
        /// </summary>
        public void ChangePlace()
        {
            // Cycles 0, 1, 2 and back (2 becomes 3 % 3 = 0) and publishes the value, which clients
            // pick up through DataUpdate and ObtainData.
            m_locale++;
            m_locale %= 3;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "locale", m_locale.ToString());
        }

        public void ChangeMode()
        {
            // Cycles only between 0 and 1: 1 becomes 2 % 2 = 0.
            m_mode++;
            m_mode %= 2;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "mode", m_mode.ToString());
        }

        /// <summary>
        /// Change the timer type (normal, hard, easy).
        /// </summary>
        public void ChangeTimerType()
        {
            // Cycles 0, 1, 2, which LoadGame turns into 60, 40 and 90 second turns.
            m_timer++;
            m_timer %= 3;
            SteamMatchmaking.SetLobbyData(new CSteamID(m_lobbyID), "timerType", m_timer.ToString());
        }

        public void SelectAction()
        {
        }

        public void UseAction()
        {
        }

        public void GoBack()
        {
            // Pops this screen, detaches the callbacks, leaves the Steam lobby and opens the top
            // menu; callers return right after because the screen is gone.
            ScreenStorage.PopScreen("");
            m_updateCall.UnRegister();
            m_sessionReq.UnRegister();
            m_dataUpdate.UnRegister();
            m_error.UnRegister();
            Steam.Lobbies.LeaveLobby(m_lobbyID);
            new TopMenu();
        }

        string ModeString(int m)
        {
            // Maps the four mode indexes to labels; any other value is shown as "Horizontal".
            if (m == 0) return "Vertical";
            if (m == 1) return "Horizontal";
            if (m == 2) return "Edge Safe Vertical";
            if (m == 3) return "Vertical Obstacles";
            return "Horizontal";
        }

		/// <summary>
		/// Draw everything for this lobby.
		/// </summary>
		public override void Draw(TimeTracker gameTime)
		{
            m_backdrop.Draw(gameTime);
			m_menu.Draw(gameTime);
			
            // For environment and timer, any value other than 0 or 1 shows as "Storm" and the easy
            // timer.
            string toDisp = "Mode: " + ModeString(m_mode) + "\n" +
                "Env: " + (m_locale == 0 ? "Normal Gravity" : m_locale == 1 ? "Space" : "Storm") + "\n" +
			"Timer: " + (m_timer == 0 ? "Normal 1 min" : m_timer == 1 ? "Hard 40 sec" : "Easy 1 min 30 sec") + "\n\n" +
			"Players " + m_playerNames.Count + "/" + m_maxPlayers;
				
			for(int j=0; j < m_playerNames.Count; ++j)
			{
				toDisp += "\n" + m_playerNames[j];
			}
            // Resolution index 0 draws the text 10 units higher than other resolutions.
            if (SaveManager.ResolutionIndex == 0)
            {
                SceneRenderer.DrawString(fonts.MenuItems, toDisp, new Vector2(140, -100),
                    Color.Black, new Vector2(.5f), 1000);
            }
            else
            {
                SceneRenderer.DrawString(fonts.MenuItems, toDisp, new Vector2(140, -90),
                    Color.Black, new Vector2(.5f), 1000);
            }
            // Shown while a start is in progress, matching the input block in HandleInput.
            if (m_playersToWaitOn.Count > 0)
            {
                CommonComponents.CleanTextDraw("Game starting, please wait", 1f, new Vector2(0, 300), true);
            }
		}

        /// <summary>
        /// Processes user input for this screen.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            //If this player isn't on the list to wait, then allow them to go into the menu.
            if (m_playersToWaitOn.Count == 0)
            {
                m_menu.HandleInput(gameTime);
            }
			
        }

        /// <summary>
        /// Processes logic for this screen each frame.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            // Keeps retrying until Steam accepts the joinable flag.
            if (!m_bSetJoinable)
            {
                m_bSetJoinable = SteamMatchmaking.SetLobbyJoinable(new CSteamID(m_lobbyID), true);
            }
            m_backdrop.Update(gameTime);
			m_menu.Update(gameTime);

            if (m_playersToWaitOn.Count > 0)
            {
                // Walks backwards so RemoveAt doesn't shift entries not yet checked. The ready
                // flag at the same index is removed too, keeping both lists aligned.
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

            // Packets are handled before the flags, and handling them may already end the screen.
            HandlePacketsReceieved();
            if (m_bGetData)
            {
                m_bGetData = false;
                ObtainData();
            }
			
            if (m_bUpdatePlayerState)
            {
                m_bUpdatePlayerState = false;
                UpdatePlayerState();
                // After a membership refresh the frame ends, so the owner and kick checks see the
                // new state on the next frame.
                return;
            }
            else if (!m_hasOwner || m_kicked)
            {
                //If the player left and there was no one to take ownership of the 
                //Steam lobby... exit back to the main menu for the client.
                if (ScreenStorage.PeekScreen() is LobbyScreenOld)
                {
                    GoBack();
                    new KickMessage();
                    return;
                }
            }

            // A differing version leaves with a version message; 0 means no version was read and
            // is ignored.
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
        /// Sends packet to everyone about which mode, time, locale, and network version
        /// everyone is using.
        /// </summary>
        /// <param name="recipients">The list of players to inform.</param>
        public void SendStartPacket(List<ulong> recipients)
        {
            // Recording the send lets ConnectionFail resend the start packet later.
            m_bSentStartPacket = true;

            Logger.Log("Sending start Packet");

            // Layout: byte 3, version, seed, member count, host ID, other member IDs, mode,
            // locale, timer. The start branch of HandlePacketsReceieved reads exactly this order.
            Steam.P2PNetworking.ReadySending();
            byte contentByte = 3;
            Steam.P2PNetworking.Write(contentByte);
            Steam.P2PNetworking.Write(LobbyScreenOld.NETWORK_VER);
            // The seed is drawn once and kept for resends, so every player seeds RandomGenConst
            // with the same value in LoadGame.
            if (m_randNum == -1)
            {
                m_randNum = RandomGenIncon.GetRandInt(0, 1000000);
            }
            Steam.P2PNetworking.Write(m_randNum);
            Logger.Log("Updating player state");
            // Refreshes m_savedPlayerIDs and the names before the roster is written.
            UpdatePlayerState();
            int playerCount = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));
            Logger.Log("number of players " + playerCount);

            CSteamID self = SteamUser.GetSteamID();

            // The host is queued and written first, so index 0 of every roster is the host;
            // SendReadyToLoadField and SendReadyToPlay rely on that.
            WaitOnPlayer(self.m_SteamID);

            // The count includes the host, whose ID is written first and skipped in the loop. For
            // example, 3 members give a count of 3, the host ID, then the two others.
            Steam.P2PNetworking.Write(playerCount);
            Steam.P2PNetworking.Write(self.m_SteamID);
            Logger.Log("host " + self.m_SteamID);
            for (int i = 0; i < playerCount; i++)
            {
                CSteamID member = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);
                if (member.m_SteamID != self.m_SteamID)
                {
                    Steam.P2PNetworking.Write(member.m_SteamID);
                    Logger.Log("player " + member.m_SteamID);
                    WaitOnPlayer(member.m_SteamID);
                    
                }
            }
            Logger.Log("wrote players");
            Steam.P2PNetworking.Write(m_mode);
            Steam.P2PNetworking.Write(m_locale);
            Steam.P2PNetworking.Write(m_timer);
            // Null means everyone on the roster, which includes this player.
            if (recipients == null)
            {
                recipients = m_playersToWaitOn;
            }
            for (int i = 0; i < recipients.Count; i++)
            {
                Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, recipients[i]);
            }
        }

        /// <summary>
        /// Updates the other players about the current team this player is using in the match.
        /// </summary>
        /// <param name="recipients">The list of players to inform.</param>
        public void SendTeamSettingsPacket(List<ulong> recipients)
        {
            // Recorded so ConnectionFail can resend outfits to a member whose connection failed.
            m_bSentOutfits = true;
            Logger.Log("Sending team settings packet");
            Steam.P2PNetworking.ReadySending();
            byte contentByte = 5;
            Steam.P2PNetworking.Write(contentByte);
            // An out-of-range default team sends a count of zero, which receivers store as an
            // empty list that still counts as received.
            if (SaveManager.DefaultTeam < 0 || SaveManager.Outfits.Count <= SaveManager.DefaultTeam)
            {
                Logger.Log("Sending zero outfits");
                Steam.P2PNetworking.Write(0);
            }
            else
            {
                Logger.Log("Sending " + SaveManager.Outfits[SaveManager.DefaultTeam].Count + " outfits");
                Steam.P2PNetworking.Write(SaveManager.Outfits[SaveManager.DefaultTeam].Count);
                // Each outfit is written as three ints, two strings and the skin tone bytes R, G,
                // B, A, the order the outfit branch reads them.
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

        /// <summary>
        /// Tells the host that this player is done downloading the players in the
        /// game and is ready to load the field.
        /// </summary>
        public void SendReadyToLoadField()
        {
            Logger.Log("Sending ready to load field packet");
            Steam.P2PNetworking.ReadySending();
            byte contentByte = 9;
            Steam.P2PNetworking.Write(contentByte);
            m_SentReadLoadField = true;
            // Index 0 is the host, listed first by the start packet.
            Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[0]);
        }

        /// <summary>
        /// Tells everyone that this player is ready to play off by playing 123 and going.
        /// Go.
        /// </summary>
        public void SendOkayGoAnnouncement()
        {
            Logger.Log("Sending okay go packet");
            Steam.P2PNetworking.ReadySending();
            byte contentByte = 17;
            Steam.P2PNetworking.Write(contentByte);
            // The roster includes the sender itself.
            for (int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[i]);
            }
        }

        /// <summary>
        /// Lets the host know that this player has completed going 123 and going and is ready
        /// to start the game.
        /// </summary>
        public void SendReadyToPlay()
        {
            Logger.Log("Sending ready to play packet");
            Steam.P2PNetworking.ReadySending();
            byte contentByte = 33;
            Steam.P2PNetworking.Write(contentByte);
            // Sent to roster index 0, the host; when received in this screen it is only logged.
            Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_playersToWaitOn[0]);
        }

        /// <summary>
        /// Reads in the packets sent over Steam to this system and processes them according
        /// to their content.
        /// </summary>
        public void HandlePacketsReceieved()
        {
            // Drains every queued packet each frame.
            while (Steam.P2PNetworking.GetNetworkPacket())
            {
                Logger.Log("Got network packet");
                // Packets from anyone not in the last member list are skipped unread.
                if (m_savedPlayerIDs.Contains(Steam.P2PNetworking.Sender.m_SteamID))
                {
                    // An Incon follows a specific method of coding in order to determine which data will be sent next
                    byte contentByte = Steam.P2PNetworking.GetByte();

                    // Every message type sets bit 0x01 plus one type bit: 3 start, 5 outfits, 9
                    // ready to load, 17 go, 33 ready to play, and kick uses 0x80. Bits are tested
                    // in this order, so the first match decides.
                    if ((contentByte & 0x01) == 0x01) // Init data packet
                    {
                        //If it is padded with 2 then this packet is one telling other players how to start
                        if ((contentByte & 0x02) == 0x02)
                        {
                            // Only the lobby owner may start a match.
                            if (!IsSenderLobbyOwner())
                            {
                                Logger.Log("ignoring host info packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                                continue;
                            }
                            Logger.Log("receiving host info packet");
                            int netVersion = Steam.P2PNetworking.GetInt32();
                            // A different version makes this player leave before anything else is
                            // read.
                            if (netVersion != LobbyScreenOld.NETWORK_VER)
                            {
                                Logger.Log("network version didn't match");
                                GoBack();
                                return;
                            }
                            int ranNum = Steam.P2PNetworking.GetInt32();
                            int playerCount = Steam.P2PNetworking.GetInt32();
                            // Replaces the roster with the host's list, host first. Mode, locale,
                            // timer and seed then overwrite the local settings, so every player
                            // loads with the host's values.
                            m_playersToWaitOn.Clear();
                            for(int i = 0; i < playerCount; i++)
                            {
                                ulong id = Steam.P2PNetworking.GetUInt64();
                                m_playersToWaitOn.Add(id);
                                Logger.Log("added waiting for player " + id);
                            }
                            int mode = Steam.P2PNetworking.GetInt32();
                            int locale = Steam.P2PNetworking.GetInt32();
                            int timer = Steam.P2PNetworking.GetInt32();

                            m_mode = mode;
                            m_locale = locale;
                            m_timer = timer;
                            m_randNum = ranNum;

                            // Answers by sending this player's outfits to the whole roster.
                            SendTeamSettingsPacket(m_playersToWaitOn);
                        }
                        //This packet is a list of outfits to save and equip for a game
                        else if ((contentByte & 0x04) == 0x04)
                        {
                            Logger.Log("Getting outfits packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                            List<OutfitDefinition> newOutfits = new List<OutfitDefinition>();
                            // Count and fields are read in the order SendTeamSettingsPacket writes
                            // them, with strings read under a limit of 200.
                            int numOutfits = Steam.P2PNetworking.GetInt32();
                            Logger.Log("getting " + numOutfits + " outfits");
                            for (int i = 0; i < numOutfits; i++)
                            {
                                newOutfits.Add(new OutfitDefinition(false));
                                newOutfits[i].Body = Steam.P2PNetworking.GetInt32();
                                newOutfits[i].Face = Steam.P2PNetworking.GetInt32();
                                newOutfits[i].Hat = Steam.P2PNetworking.GetInt32();
                                newOutfits[i].CustomBody = Steam.P2PNetworking.GetString(200);
                                newOutfits[i].CustomFace = Steam.P2PNetworking.GetString(200);
                                newOutfits[i].SkinTone = new Color(Steam.P2PNetworking.GetByte(),
                                    Steam.P2PNetworking.GetByte(),
                                    Steam.P2PNetworking.GetByte(),
                                    Steam.P2PNetworking.GetByte());

                            }
                            m_outfitsReceived[Steam.P2PNetworking.Sender.m_SteamID] = newOutfits;
                        }

                        else if ((contentByte & 0x08) == 0x08)
                        {
                            Logger.Log("got ready message from " + Steam.P2PNetworking.Sender.m_SteamID);
                            // Host side: marks the sender ready by its roster position, then
                            // checks all flags. With two or more players it loads, tells everyone
                            // to go and sends ready to play to roster index 0, itself; a lone
                            // player leaves instead.
                            m_readyPlayers[m_playersToWaitOn.IndexOf(Steam.P2PNetworking.Sender.m_SteamID)] = true;
                            bool ready = true;
                            for (int i = 0; i < m_readyPlayers.Count; i++)
                            {
                                ready = ready && m_readyPlayers[i];
                            }
                            if (ready)
                            {
                                if (m_playersToWaitOn.Count > 1)
                                {
                                    LoadGame();
                                    SendOkayGoAnnouncement();
                                    SendReadyToPlay();
                                    return;
                                }
                                else
                                {
                                    GoBack();
                                    return;
                                }
                            }
                        }
                        else if ((contentByte & 0x10) == 0x10)
                        {
                            // Only the lobby owner can release clients into the game. The client
                            // loads, reports to the host and stops reading packets, since this
                            // screen is gone.
                            if (!IsSenderLobbyOwner())
                            {
                                Logger.Log("ignoring okay go packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                                continue;
                            }
                            LoadGame();
                            SendReadyToPlay();
                            return;
                        }
                        else if ((contentByte & 0x20) == 0x20)
                        {
                            Logger.Log("got unexpected start message from " + Steam.P2PNetworking.Sender.m_SteamID);
                        }
                        else if ((contentByte & 0x80) == 0x80)
                        {
                            // Only a kick from the lobby owner counts; Update acts on the flag.
                            if (IsSenderLobbyOwner())
                            {
                                m_kicked = true;
                            }
                            else
                            {
                                Logger.Log("ignoring kick packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                            }
                        }
                        else
                        {
                            Logger.Log("got unknown packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                            Logger.Log("first byte " + contentByte);
                        }
                    }
                    else
                    {
                        Logger.Log("got unknown packet from " + Steam.P2PNetworking.Sender.m_SteamID);
                        Logger.Log("first byte " + contentByte);
                    }
                }
            }

            // After draining, the host rechecks its flags, which catches a roster that Update
            // shrank after players left. If every flag is set but fewer than two remain, it
            // returns to the menu.
            if (m_playersToWaitOn.Count > 0)
            {
                if (m_host)
                {
                    bool gogogo = true;
                    for (int i = 0; i < m_readyPlayers.Count; i++)
                    {
                        gogogo = gogogo && m_readyPlayers[i];
                    }
                    if (gogogo)
                    {
                        if (m_readyPlayers.Count > 1)
                        {
                            LoadGame();
                            SendOkayGoAnnouncement();
                            SendReadyToPlay();
                            return;
                        }
                        else
                        {
                            GoBack();
                            return;
                        }
                    }
                }

                // Sends ready to load only once, and only when outfits from every roster member,
                // this player included, have arrived.
                bool canSend = !m_SentReadLoadField;
                for (int i = 0; i < m_playersToWaitOn.Count; i++)
                {
                    canSend = canSend && m_outfitsReceived.ContainsKey(m_playersToWaitOn[i]);
                }
                if (canSend)
                {
                    SendReadyToLoadField();
                }
            }
        }

        /// <summary>
        /// Whether the sender of the current packet owns the Steam lobby.
        /// </summary>
        private bool IsSenderLobbyOwner()
        {
            CSteamID owner = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));
            // An owner ID of 0 never matches, so no sender counts as owner when none is reported.
            return owner.m_SteamID != 0 && owner.m_SteamID == Steam.P2PNetworking.Sender.m_SteamID;
        }

        /// <summary>
        /// Loads the field from the lobby preparation environment.
        /// </summary>
        private void LoadGame()
        {
            Logger.Log("Starting game from Lobby");
            // Callbacks are detached first, before this screen is popped.
            m_updateCall.UnRegister();
            m_sessionReq.UnRegister();
            m_dataUpdate.UnRegister();
            m_error.UnRegister();

            // Seeds RandomGenConst with the value every player got from the host's start packet,
            // before any draw below.
            RandomGenConst.Init(m_randNum);

            List<SpriteInstance> randomFlags = new List<SpriteInstance>();
            List<List<OutfitDefinition>> filledOutfitsReceived = new List<List<OutfitDefinition>>();
            List<Color> randomColor = new List<Color>();
            List<TournamentName> tournamentNames = new List<TournamentName>();
            // One flag, color, outfit list and persona name per roster entry, in roster order, so
            // index i in each list describes the same player.
            for (int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                //Finally set the number of players and a set of names
                randomFlags.Add(TormeBex.NameGenerator.GetFlag());
                randomColor.Add(new Color(RandomGenConst.GetRand(0.0f, 1.0f), RandomGenConst.GetRand(0.0f, 1.0f), RandomGenConst.GetRand(0.0f, 1.0f)));
                filledOutfitsReceived.Add(m_outfitsReceived[m_playersToWaitOn[i]]);
                CSteamID id = new CSteamID(m_playersToWaitOn[i]);
                tournamentNames.Add(new TournamentName(SteamFriends.GetFriendPersonaName(id), "", ""));
            }

            ScreenStorage.PopScreen("");
            CSteamID selfID = SteamUser.GetSteamID();
            GameComponents.RoundOptions.IsSpaceOrStorm = m_locale;
            RoundOptions RO = new RoundOptions();
            // Timer indexes map to turn times matching the labels in Draw: 0 gives 60000, 1 gives
            // 40000, 2 gives 90000; any other value keeps the RoundOptions default.
            if (m_timer == 0)
                RO.TurnTime = 60000;
            else if (m_timer == 1)
                RO.TurnTime = 40000;
            else if (m_timer == 2)
                RO.TurnTime = 90000;

            // Mode 1 switches to the horizontal game and goal; modes 0, 2 and 3 keep the vertical
            // goal with level modifiers 0, 1 and 2. Any other value keeps BASIC_MIN with the
            // default modifier.
            GAME_MODES mode = GAME_MODES.BASIC_MIN;
            RO.IsVerticalGoal = true;
            if (m_mode == 0)
            {
                RO.BasicLevelModifier = 0;
            }
            else if (m_mode == 1)
            {
                mode = GAME_MODES.HORIZ_BASIC_MIN;
                RO.IsVerticalGoal = false;
            }
            else if (m_mode == 2)
            {
                RO.BasicLevelModifier = 1;
            }
            else if (m_mode == 3)
            {
                RO.BasicLevelModifier = 2;
            }


            Logger.Log("Creating field");
            RandomGenConst.GetRandInt(0,1000);
            // The local player's index is its position in the roster.
            FieldScreen f1 = new FieldScreen(tournamentNames, randomFlags, randomColor, mode,
                RO, filledOutfitsReceived, m_playersToWaitOn.IndexOf(selfID.m_SteamID), m_playersToWaitOn, m_lobbyID, m_host, m_maxPlayers, m_public);

            // FieldPrepScreen gets its own copy of the roster, while the field receives
            // m_playersToWaitOn itself.
            List<ulong> test = new List<ulong>();
            for(int i = 0; i < m_playersToWaitOn.Count; i++)
            {
                test.Add(m_playersToWaitOn[i]);
            }
            Logger.Log("Waiting for other players in field");
            new FieldPrepScreen(m_host, test, selfID.m_SteamID, f1);
        }
	}
}
