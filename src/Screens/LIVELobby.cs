/*
 * Runs the two-player online lobby: it mirrors the session's player slots as names and ready
 * flags, lets the local player toggle ready or leave, and syncs peers with a small packet
 * exchange. While loading, Update keeps sending a request packet. Each peer answers with its
 * outfits, and the host also sends the level code; the reply clears loading so ready can be
 * toggled. The host starts the game once everyone is in the lobby and ready. After five seconds,
 * Update watches for the playing state, seeds the random generator with the shared level code and
 * builds the match.
 */
using Renderer;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Factories;
using System;
using FarseerPhysics.Dynamics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using GameplayComponents;

namespace Screens
{
    public class LIVELobby : Screen
    {
        /// <summary>
        /// Seed for the match. The host's value is the one used; a client holds -1 until the host's
        /// reply or NetworkHandler.LevelCode supplies it.
        /// </summary>
        private int levelCode;

        SpriteInstance m_bg;
        List<string> m_joinText;
        string m_startText;
        string m_errText;

        /// <summary>
        /// Parallel by index to m_joinText and NetworkHandler.PlayerData; a null entry is an open
        /// slot.
        /// </summary>
        List<NetworkGamer> m_allConnectedGamers;
        /// <summary>
        /// Outfits received from the other peer in its sync reply; Play1V1 gives them to the remote
        /// wrestler.
        /// </summary>
        List<TormeBex.OutfitDefinition> m_opponentOutfits;

        SpriteInstance m_backGameButton;
        SpriteInstance m_readyButton;

        /// <summary>
        /// Milliseconds since construction; the start and invite checks in Update wait until it
        /// passes 5000.
        /// </summary>
        int m_iWaitTimer;
        /// <summary>
        /// Host flag as seen at construction; Draw compares it with NetworkHandler.IsHost and swaps
        /// in the host label if this peer later reports as host.
        /// </summary>
        bool m_bIsHost;

        public LIVELobby(int levelNum)
            : base(false, false, false)
        {
            SceneRenderer.MoveCamera(Vector2.Zero);
            RandomGen.Init();

            // Without a session the lobby returns to the intro screen at once and skips the rest
            // of construction.
            if (!NetworkHandler.IsNetworked)
            {
                ScreenStorage.PopScreen();
                new IntroScreen();
                return;
            }

            // A random code is the default; a non-negative levelNum overrides it, so LIVELobby(-1)
            // keeps the random one.
            levelCode = RandomGen.GetRandInt(0, 100000);
            if (levelNum >= 0)
                levelCode = levelNum;

            //backgorund
            m_bg = TextureContainer.GetSprite("images/menuBg", SceneRenderer.GetCameraPosition(), 0);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg.FlatColor = true;

            SetConnectedPlayers();

            m_readyButton = TormeBex.ButtonManager.GetButton(TormeBex.BUTTON_TYPES.A, true);
            m_backGameButton = TormeBex.ButtonManager.GetButton(TormeBex.BUTTON_TYPES.BACK, true);

            m_readyButton.FlatColor = true;
            m_readyButton.WidthScale = 35;
            m_backGameButton.FlatColor = true;

            m_bIsHost = NetworkHandler.IsHost;
            if (NetworkHandler.IsHost)
            {

                // The leading newline pushes the label down a line, which is why Draw places the
                // host's ready button at y 250 rather than 220.
                m_startText = "     \n    - Ready";
                NetworkHandler.LevelCode = levelCode;
            }
            else
            {
                // A client discards its own code and waits for the host's code to arrive by
                // packet.
                levelCode = -1;
                m_startText = "     - Ready";
            }
            m_errText = "";
            

            // Marks the peer as loading, so Update sends sync requests and HandleInput refuses to
            // toggle ready until a reply arrives.
            NetworkHandler.IsLoading = true;
            NetworkHandler.Update(false);
            m_iWaitTimer = 0;
        }

        /// <summary>
        /// Rebuilds both slot lists from NetworkHandler.PlayerData in order, showing EMPTY for a
        /// slot without a gamer. It sets loading again so the new line-up is re-synced.
        /// </summary>
        public void SetConnectedPlayers()
        {
            NetworkGamer[] allGamers = NetworkHandler.AllGamers.ToArray();

            m_allConnectedGamers = new List<NetworkGamer>();
            m_joinText = new List<string>();

            NetworkHandler.IsLoading = true;

            for (int i = 0; i < NetworkHandler.PlayerData.Count; i++)
            {
                m_allConnectedGamers.Add(NetworkHandler.PlayerData[i].playerID);
                if (m_allConnectedGamers[i] == null)
                    m_joinText.Add("EMPTY");
                else
                    m_joinText.Add(m_allConnectedGamers[i].Gamertag);
            }
            
        }

        //creates the lobby display for all of the people in the session.
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            // Lifts the text 20 units on screens at least 1280 wide; narrower screens use 0.
            int heightOffset = 20;
            if (SceneRenderer.GetScreenDim().X < 1280)
                heightOffset = 0;

            // Only the first two slots are drawn: slot 0 at x -300, y 130 and slot 1 at x -100, y
            // 160, both minus heightOffset, with Ready 30 units below a gamer who is ready.
            for (int i = 0; i < 2; i++)
            {
                SceneRenderer.DrawStringCentered(fonts.font, m_joinText[i], new Vector2((-3 + (i * 2)) * 100, 130 + (i % 2) * 30 - heightOffset), Color.Black, 0.6f, 100f);

                if (m_allConnectedGamers[i] != null && m_allConnectedGamers[i].IsReady)
                    SceneRenderer.DrawStringCentered(fonts.font, "Ready", new Vector2((-3 + (i * 2)) * 100, 130 + (i % 2) * 30 + 30 - heightOffset), Color.Black, 0.6f, 100f);
            }

            // The button prompts appear only once every player is in the lobby.
            if ( NetworkHandler.AllPlayersInLobby())
            {
                if (NetworkHandler.IsHost)
                {
                    if (!m_bIsHost)
                    {
                        m_startText = "     \n    - Ready";
                        m_bIsHost = true;
                    }
                    m_readyButton.Position = new Vector2(-400, 250 - heightOffset);
                }
                else
                    m_readyButton.Position = new Vector2(-400, 220 - heightOffset);

                m_readyButton.Draw(gameTime);
                SceneRenderer.DrawString(fonts.font, m_startText, new Vector2(-400, 200 - heightOffset), Color.Black, 0.6f, 100f);

                m_backGameButton.Position = new Vector2(260, 240);
                m_backGameButton.Draw(gameTime);

                SceneRenderer.DrawString(fonts.font, "- Back to Menu", new Vector2(300, 220), Color.Black, 0.6f, 100f);
            }
            
            SceneRenderer.DrawString(fonts.font, m_errText, new Vector2(200, 200 - heightOffset), Color.Black, 0.6f, 100f);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // A disconnected controller drops the ready state.
            if (!ControlManager.ControlConn(ControlManager.ActiveMenuIndex))
            {
                NetworkHandler.Ready = false;
            }

            //player1 should have press start
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                // Ready can only be toggled after a sync reply has cleared loading.
                if (!NetworkHandler.IsLoading)
                    NetworkHandler.Ready = !NetworkHandler.Ready;
            }

            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
            {
                // Leaving disconnects from the session before returning to the intro screen; the
                // return skips the host start check for this frame.
                NetworkHandler.Disconnect();
                ScreenStorage.PopScreen();
                new IntroScreen();
                return;
            }

            //player1 should have press start
            if (NetworkHandler.IsHost)
            {
                // The host starts the game only with at least two players, all in the lobby and
                // all ready; with fewer players, Start only clears the error text.
                if ( NetworkHandler.PlayerCount >= 2)
                {
                    //all players have joined the lobby and all players are ready
                    if ( NetworkHandler.AllPlayersInLobby() && NetworkHandler.AllReady())
                    {
                        NetworkHandler.StartGame();
                    }
                }
                else
                {
                    if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                        m_errText = "";
                }
            }
            
        }

        /// <summary>
        /// A non-empty string from the returning screen must parse as an integer. It becomes the
        /// new level code, is published to NetworkHandler, and drops ready so players confirm
        /// again.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            if (applicatorInfo.Length > 0)
            {
                NetworkHandler.Ready = false;
                levelCode = int.Parse(applicatorInfo);
                NetworkHandler.LevelCode = levelCode;
            }
        }

        /// <summary>
        /// Milliseconds toward the next sync request; one request goes out for each 500 ms spent
        /// loading.
        /// </summary>
        int quickTimer = 0;
        public override void Update(TimeTracker gameTime)
        {
            if (NetworkHandler.IsNetworked)
            {
                quickTimer += gameTime.ElapsedMilli;

                foreach (LocalNetworkGamer lg in NetworkHandler.Session.LocalGamers)
                {
                    // For example, with 16 ms frames the 32nd frame brings quickTimer to 512, so a
                    // request is sent and 12 ms carry over.
                    if (NetworkHandler.IsLoading && quickTimer > 500)
                    {
                        quickTimer -= 500;
                        // Request packet: the 65535 marker followed by true.
                        NetworkHandler.PacketWriter.Write((ushort)65535);
                        NetworkHandler.PacketWriter.Write(true);
                        lg.SendData(NetworkHandler.PacketWriter, SendDataOptions.Reliable);
                    }
                }
                    
            }

            //handles base menu animations while networking
            NetworkHandler.Update(gameTime, false);

            if ( NetworkHandler.IsNetworked)
            {
                foreach (LocalNetworkGamer lg in NetworkHandler.Session.LocalGamers)
                {
                    while (lg.IsDataAvailable)
                    {
                        NetworkGamer sender;
                        lg.ReceiveData(NetworkHandler.PacketReader, out sender);
                        // Packets from this local gamer itself, and any that arrive outside the
                        // lobby state, are ignored.
                        if (sender != lg && NetworkHandler.GetState() == NetworkSessionState.Lobby)
                        {
                            //check if data is loading data
                            ushort flag = NetworkHandler.PacketReader.ReadUInt16();
                            if (flag == 65535)
                            {
                                bool requestData = NetworkHandler.PacketReader.ReadBoolean();
                                if (requestData)
                                {
                                    // Reply packet: the marker, false, the level code when the
                                    // sender is host, then a one-byte outfit count (0 to 255) and
                                    // each outfit.
                                    NetworkHandler.PacketWriter.Write((ushort)65535);
                                    NetworkHandler.PacketWriter.Write(false);

                                    //if we are the host, send the level code back
                                    if (lg.IsHost)
                                        NetworkHandler.PacketWriter.Write(NetworkHandler.LevelCode);

                                    List<TormeBex.OutfitDefinition> outfits = null;
                                    // A negative DefaultTeam means no saved team, so an empty
                                    // outfit list is sent.
                                    if (SaveManager.DefaultTeam >= 0)
                                        outfits = SaveManager.Outfits[SaveManager.DefaultTeam];
                                    else
                                        outfits = new List<TormeBex.OutfitDefinition>();

                                    NetworkHandler.PacketWriter.Write((byte)outfits.Count);
                                    for (int i = 0; i < outfits.Count; i++)
                                        outfits[i].Write(NetworkHandler.PacketWriter);

                                    lg.SendData(NetworkHandler.PacketWriter, SendDataOptions.Reliable);
                                }
                                else
                                {
                                    //if we get a sync reply from the host, it has the level code; otherwise, want the levelcode
                                    if (sender.IsHost)
                                    {
                                        levelCode = NetworkHandler.PacketReader.ReadInt32();
                                        NetworkHandler.LevelCode = levelCode;
                                    }

                                    List<TormeBex.OutfitDefinition> outfits = new List<TormeBex.OutfitDefinition>();
                                    int outfitCount = NetworkHandler.PacketReader.ReadByte();
                                    for (int i = 0; i < outfitCount; i++)
                                    {
                                        outfits.Add(new TormeBex.OutfitDefinition(false));
                                        outfits.Last().Read(NetworkHandler.PacketReader);
                                    }
                                    m_opponentOutfits = outfits;

                                    // Any reply ends loading, which stops the request loop and
                                    // allows ready to be toggled.
                                    NetworkHandler.IsLoading = false;
                                }
                            }
                        }
                    }
                }
            }

            if (NetworkHandler.IsNetworked)
            {
                //update the gamers in the lobby
                bool lobbyUpdated = true;

                // The slot list is stale if its count of non-null gamers differs from PlayerCount,
                // or if any listed gamer has left the session; either case triggers a rebuild.
                int numConnGamers = 0;
                for (int i = 0; i < m_allConnectedGamers.Count; i++)
                {
                    if (m_allConnectedGamers[i] != null)
                        numConnGamers++;
                }
                if (numConnGamers != NetworkHandler.PlayerCount)
                    lobbyUpdated = false;
                    

                if (lobbyUpdated)
                {
                    for (int i = 0; i < m_allConnectedGamers.Count; i++)
                    {
                        //make sure null, AND make sure we actually have left values.
                        if (m_allConnectedGamers != null && m_allConnectedGamers[i] != null &&
                            !NetworkHandler.AllGamers.Contains(m_allConnectedGamers[i]))
                        {
                            lobbyUpdated = false;
                            break;
                        }
                    }
                }

                if (!lobbyUpdated)
                {
                    //then update.
                    SetConnectedPlayers();
                }

                //update level loading code
                if (NetworkHandler.LevelCode >= 0)
                {
                    int newLevelCode = NetworkHandler.LevelCode;
                    if (newLevelCode != levelCode)
                    {
                        levelCode = newLevelCode;
                    }
                }

                //check for start command
                m_iWaitTimer += gameTime.ElapsedMilli;

                // No start or invite is acted on until five seconds have passed.
                if (m_iWaitTimer > 5000)
                {
                    if (NetworkHandler.GetState() == NetworkSessionState.Playing)
                    {
                        // Both peers hold the same code here, so they start their random draws in
                        // Play1V1 from the same seed.
                        RandomGen.Init(levelCode);
                        Play1V1();
                    }


                    if (NetworkHandler.IsInvited())
                    {
                        // Joining an invited session replaces this lobby with a fresh one that, as
                        // a client, waits for the host's code.
                        if (NetworkHandler.JoinInvitedSession())
                        {
                            ScreenStorage.PopScreen();
                            new LIVELobby(-1);
                            return;
                        }
                    }
                }
                

            }
            else
            {
                // Losing the session sends the player back to the intro screen.
                ScreenStorage.PopScreen();
                new IntroScreen();
            }
        }

        /// <summary>
        /// Replaces the lobby with a two-wrestler match in GAME_MODES.BASIC_MIN, with random
        /// colours, generated flags, and each slot's name and outfits filled from the connected
        /// gamers.
        /// </summary>
        public void Play1V1()
        {
            ScreenStorage.PopScreen();

            List<GameComponents.TournamentName> wrestlerNames = new List<GameComponents.TournamentName>();
            wrestlerNames.Add(new GameComponents.TournamentName("Player 1", "", ""));
            wrestlerNames.Add(new GameComponents.TournamentName("Player 2", "", ""));

            List<SpriteInstance> wrestlerFlags = new List<SpriteInstance>();
            wrestlerFlags.Add(TormeBex.NameGenerator.GetFlag());
            wrestlerFlags.Add(TormeBex.NameGenerator.GetFlag());

            List<Color> wrestlerColors = new List<Color>();
            wrestlerColors.Add(new Color(RandomGen.GetRand(0.0f,1f),RandomGen.GetRand(0.0f,1f),RandomGen.GetRand(0.0f,1f)));
            wrestlerColors.Add(new Color(RandomGen.GetRand(0.0f, 1f), RandomGen.GetRand(0.0f, 1f), RandomGen.GetRand(0.0f, 1f)));

            List<List<TormeBex.OutfitDefinition>> wrestlerOutfits = new List<List<TormeBex.OutfitDefinition>>();
            wrestlerOutfits.Add(null);
            wrestlerOutfits.Add(null);



            // The host flips the draw, so when both peers draw the same value they take opposite
            // slots: a draw of 0 puts the client in slot 0 and the host in slot 1.
            int playerOne = RandomGen.GetRandInt(0, 2);
            if (NetworkHandler.IsHost)
                playerOne = 1 - playerOne;
            for (int i = 0; i < m_allConnectedGamers.Count; i++)
            {
                
                // The local gamer takes slot playerOne with its saved default team outfits, or an
                // empty list if there is none; the remote gamer fills the other slot with the
                // outfits it sent.
                if (m_allConnectedGamers[i].IsLocal)
                {
                    wrestlerNames[playerOne].FirstName = m_allConnectedGamers[i].Gamertag;

                    
                    if (SaveManager.DefaultTeam >= 0)
                        wrestlerOutfits[playerOne] = SaveManager.Outfits[SaveManager.DefaultTeam];
                    else
                        wrestlerOutfits[playerOne] = new List<TormeBex.OutfitDefinition>();
                }
                else
                {
                    wrestlerNames[1 - playerOne].FirstName = m_allConnectedGamers[i].Gamertag;
                    wrestlerOutfits[1 - playerOne] = m_opponentOutfits;
                }
            }

            new BodiesGame(wrestlerNames, wrestlerFlags, wrestlerColors, playerOne, GAME_MODES.BASIC_MIN, wrestlerOutfits);
        }
    }
}
