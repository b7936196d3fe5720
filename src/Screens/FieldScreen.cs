/*
 * Runs one match of a turn-based stacking game. Each turn a player's ragdoll is spawned and moved,
 * then frozen into a static statue, and the turn succeeds only if the frozen body reaches past the
 * best mark so far (lastHeight, drawn as m_line). The constructor shuffles turn order and builds
 * the ground zones, the environment and the first player. Update advances physics and timers and,
 * in networked games, exchanges state packets over Steam P2P; Draw renders the scene and the
 * prompts. Turns end through TryEndTurn (a player callback), EndTurn (timer or network) and
 * LockPlayer, which call Lose to drop players until GameOverSpawn opens the result screen, with
 * m_playerNum indexing parallel per-player lists that Lose shrinks together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using MathTools;
using Microsoft.Xna.Framework.Input;
using TormeBex;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using Enviroment;
using GameComponents;
using Steamworks;

using Screens.Menus;

namespace Screens
{
    public class FieldScreen : Screen
    {
        /// <summary>
        /// These rates count Update frames, not milliseconds: state goes out every fourth frame and
        /// every second of those sends carries complex data, so complex state leaves every eighth
        /// frame.
        /// </summary>
        const int MSG_SEND_RATE = 4;
        const int COMPLEX_SEND_RATE = 2;

        const int TIME_PING_WARNING = 15000;// timeout is 30 seconds, so this is earlier
        const int TIME_PING_TIMEOUT = 35000;// timeout is 30 seconds, so this is a little later
        /// <summary>
        /// Frames between keep-alive packets sent by peers who are not playing the current turn,
        /// unlike the two ping times above, which are milliseconds.
        /// </summary>
        const int PING_SEND_RATE = 60;
        
        /// <summary>
        /// Only created for single-player matches (one colour); it is null otherwise, so every use
        /// is null-checked.
        /// </summary>
        AchievementTracker m_tracker;

        #region variables
        SpriteInstance m_line;
        SpriteInstance m_aboveLine;
        PlayerController m_player;
        PhysicsShape m_playerShape;
        /// <summary>
        /// Filled by CommonComponents.GeneratePlayer and indexed by m_playerNum; m_player and
        /// m_playerShape point at the current entry.
        /// </summary>
        List<PlayerController> m_players;
        List<PhysicsShape> m_playerShapes;

        List<SpriteInstance> m_ground;
        /// <summary>
        /// Sensor bodies laid over each m_ground sprite; touching them sets m_inBadArea through
        /// OnSpawnCollide.
        /// </summary>
        List<PhysicalRepresentation> m_playerZones;

        SkyDrawer m_Bg;
        SpriteInstance m_goat;
        /// <summary>
        /// Frozen bodies of finished turns; with HasGoat the goat statue sits at index 0, which
        /// Draw skips and whose presence makes a count of 1 show the "Climb the goat!" hint.
        /// </summary>
        List<PhysicsShape> m_statues;
        /// <summary>
        /// The statue that last raised lastHeight; when set, it is passed to GameOver in place of
        /// the current player shape.
        /// </summary>
        PhysicsShape m_bestClimber;
        /// <summary>
        /// Set by sensor contacts during the physics step and cleared in Update just before that
        /// step, so it reflects only the latest step; a player inside a zone cannot lock in above
        /// the line.
        /// </summary>
        bool m_inBadArea;
        /// <summary>
        /// Smoothed camera position that MoveCam eases toward the player; m_camVel is its velocity
        /// in units per second.
        /// </summary>
        Vector2 m_cam = new Vector2();
        Vector2 m_camVel;
        RenderLight m_light;

        RoundTimer m_timer;
        /// <summary>
        /// Total turns taken, which never goes back; it picks the spawn side and is sent with every
        /// state packet so peers can match packets to turns.
        /// </summary>
        int m_turnNum;
        /// <summary>
        /// Index into all per-player lists of whose turn it is; it wraps to 0 when it passes the
        /// end.
        /// </summary>
        int m_playerNum;
        int m_playerCount;
        List<string> m_playerNames;//cosmetic tournament names
        /// <summary>
        /// Colours, names, controls, flags, outfits, tournament names and player IDs are parallel
        /// lists; Lose removes the same index from each, so they must stay in step.
        /// </summary>
        List<Microsoft.Xna.Framework.Color> m_playerColors;
        List<TournamentName> m_tourneyNames;
        List<List<OutfitDefinition>> m_outfits;
        List<SpriteInstance> m_flags;

        //backup stuffs for restart
        List<Microsoft.Xna.Framework.Color> m_playerColorsBackup;
        /// <summary>
        /// The backups are separate lists filled after the shuffle, so players removed by Lose
        /// still remain in them when a Restart rebuilds the match.
        /// </summary>
        List<TournamentName> m_tourneyNamesBackup;
        List<List<OutfitDefinition>> m_outfitsBackup;
        List<SpriteInstance> m_flagsBackup;

        GAME_MODES m_mode;
        StatusDrawer m_status;
        /// <summary>
        /// Best extent reached so far, as a positive number: height above the ground for vertical
        /// goals (screen Y negated) or X for horizontal ones; a locked statue must exceed it to
        /// count.
        /// </summary>
        float lastHeight = -260;
        /// <summary>
        /// Milliseconds the current player has stayed welded above the line; after 1000 ms the
        /// end-turn prompt appears, and m_endTimer2 drives the prompt's slide-in.
        /// </summary>
        int m_iEndTimer;
        int m_endTimer2;

        /// <summary>
        /// Control per player: -2 means none chosen yet and makes GeneratePlayer open a
        /// GameController screen; -1 and above arrive through OnRegainFocus, with negative values
        /// using keyboard prompts and others gamepad buttons.
        /// </summary>
        List<int> m_playerControls;

        Enviroment.Enviroment m_env;

        RoundOptions m_roundOptions;
        SpriteInstance m_endSprite;

        ComparisonScoreDrawer m_comparisonDrawer;

        bool m_networked;
        ulong m_selfID;
        /// <summary>
        /// Turn order of players by Steam ID, shuffled together with the names; m_allPlayerIDs
        /// instead holds the caller's list of lobby members, which UpdatePlayerState prunes.
        /// </summary>
        List<ulong> m_playerIDs;
        bool m_gameOver;
        public List<ulong> m_allPlayerIDs;

#region networking variables

        bool m_host;
        int m_lobbyPlayerCount;
        bool m_pubServer;
        ulong m_lobbyID;
        public ulong m_ownerID;
        Steamworks.Callback<Steamworks.LobbyChatUpdate_t> m_updateCall;
        /// <summary>
        /// Set by OnLobbyUpdate and consumed at the start of the next networked Update, which then
        /// calls UpdatePlayerState.
        /// </summary>
        public bool m_bUpdatePlayerState;
        List<int> RandSeeds;
        /// <summary>
        /// Clock value of the newest accepted remote state this turn; it starts high so the first
        /// packet is accepted, and GeneratePlayer resets it each turn.
        /// </summary>
        int m_lastNetworkedTime = 10000000;
        Steamworks.Callback<Steamworks.P2PSessionRequest_t> m_sessionReq;
        /// <summary>
        /// Frame counters for the send rates above; m_TimeSinceLastPingReceived is the milliseconds
        /// since any packet from a lobby member arrived.
        /// </summary>
        int m_messageSendWait;
        int m_complexMessageWait;
        int m_pingSendWait;
        int m_TimeSinceLastPingReceived;

#endregion
        /// <summary>
        /// 99 spawn choices, one per turn, read with m_turnNum modulo the count; each value picks
        /// an entry in m_ground.
        /// </summary>
        List<int> m_spawnIndex;
        #endregion

        #region Ctor

        /// <summary>
        /// Lists passed in are consumed: when there is more than one name, names, flags and outfits
        /// are emptied by the shuffle and replaced by new lists. A localNetworkedIndex of 0 or more
        /// makes the match networked and must index playerIDs; playerColors is kept in the given
        /// order.
        /// </summary>
        public FieldScreen(List<GameComponents.TournamentName> names,
            List<SpriteInstance> flags,
            List<Microsoft.Xna.Framework.Color> playerColors, GAME_MODES mode, RoundOptions roundOptions,
            List<List<OutfitDefinition>> outfits, int localNetworkedIndex = -1, List<ulong> playerIDs = null, ulong lobbyID = 0, bool host = true, int lobbyPlayerCount = 8, bool pubServer = true)
            : base(false, false, false)
        {
            RandSeeds = new List<int>();

            m_bUpdatePlayerState = false;
            m_host = host;
            m_lobbyPlayerCount = lobbyPlayerCount;
            m_pubServer = pubServer;
            m_lobbyID = lobbyID;
            m_gameOver = false;
            m_selfID = 0;

            // Achievements are tracked only when a single colour is given, that is, in a solo
            // match.
            if (playerColors.Count > 1)
            {
                m_tracker = null;
            }
            else
            {
                m_tracker = new AchievementTracker();
            }
            m_networked = localNetworkedIndex >= 0;

            m_spawnIndex = new List<int>();
            m_mode = mode;
            m_roundOptions = roundOptions;
            // Two spawn sides exist only when the second ground zone is built below (non-basic
            // vertical goals); otherwise every entry is 0.
            int SpawnNum = 2;
            if (m_mode == GAME_MODES.FIELD_BASIC || !m_roundOptions.IsVerticalGoal)
            {
                SpawnNum = 1;
            }
            // SpawnRules 1 draws a fresh side each turn, 2 draws one side for the whole match, and
            // any other value alternates 0, 1, 0, 1 (or gives all 0 with one side).
            if (roundOptions.SpawnRules == 1)
            {
                for (int i = 0; i < 99; i++)
                {
                    m_spawnIndex.Add(RandomGenConst.GetRandInt(0, SpawnNum));
                }
            }
            else if (roundOptions.SpawnRules == 2)
            {
                int consistSpawn = RandomGenConst.GetRandInt(0, SpawnNum);

                for (int i = 0; i < 99; i++)
                {
                    m_spawnIndex.Add(consistSpawn);
                }
            }
            else
            {
                for (int i = 0; i < 99; i++)
                {
                    m_spawnIndex.Add(i % SpawnNum);
                }
            }

            // Without score collection, a solo player with a saved best for this mode gets a
            // comparison marker; the key joins RoundOptions.IsSpaceOrStorm with the mode string,
            // and only entry 0 of the saved list is shown.
            if (!roundOptions.CollectsScore)
            {
                String modeString = CommonComponents.GetModeString(mode);
                if (names.Count == 1 && SaveManager.Scores.ContainsKey(RoundOptions.IsSpaceOrStorm + modeString) && SaveManager.Scores[RoundOptions.IsSpaceOrStorm + modeString].Count > 0)
                {
                    float score = SaveManager.Scores[RoundOptions.IsSpaceOrStorm + modeString][0];
                    List<int> thisScore = new List<int>();
                    thisScore.Add((int)score);
                    List<String> flavorText = new List<string>();
                    flavorText.Add("Best\n" + (int)score);
                    m_comparisonDrawer = new ComparisonScoreDrawer(thisScore, flavorText, roundOptions.IsVerticalGoal);
                }
            }



            m_players = new List<PlayerController>();

            m_playerShapes = new List<PhysicsShape>();
            // Starting mark: -260 by default, -10000 for TurnTimeRules 2 so any statue counts, and
            // 320 more for horizontal goals; for example, a default horizontal round starts at 60.
            if (m_roundOptions.TurnTimeRules == 2)
            {
                lastHeight = -10000;
            }
            if (!m_roundOptions.IsVerticalGoal)
            {
                lastHeight += 320;
            }
            RandSeeds.Add(RandomGenConst.GetRandInt(0, 1000));
            CommonComponents.PlaySong(m_networked);
            RandSeeds.Add(RandomGenConst.GetRandInt(0, 1000));
            m_status = new StatusDrawer(SceneRenderer.GetScreenDim() / 2 - new Vector2(240, 60), 0, "hallo", "QWE");
            m_line = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 0.0f);
            m_aboveLine = TextureContainer.GetSprite("images/whitesquare", new Vector2(), -0.5f);
            m_aboveLine.Color = Color.Lime;
            m_aboveLine.Alpha = 0.3f;

            // The caller's ID list becomes m_allPlayerIDs untouched, while the shuffle below works
            // on this copy, so its removals don't empty the lobby list.
            List<ulong> copyList = new List<ulong>();
            if (playerIDs != null && playerIDs.Count > 0)
            {
                for (int i = 0; i < playerIDs.Count; i++)
                {
                    copyList.Add(playerIDs[i]);
                }
            }

            m_allPlayerIDs = playerIDs;
            playerIDs = copyList;

            if (names.Count > 1)
            {
                ulong selfID = 0;
                if (playerIDs != null && playerIDs.Count > 0)
                {
                    // localNetworkedIndex must be a valid index whenever IDs are given; after the
                    // shuffle this player's position is found again by value.
                    selfID = playerIDs[localNetworkedIndex];
                }
                List<TournamentName> shuffledNames = new List<TournamentName>();
                List<SpriteInstance> shuffledFlags = new List<SpriteInstance>();
                List<ulong> shuffledIDs = new List<ulong>();
                List<List<OutfitDefinition>> shuffledOutfits = new List<List<OutfitDefinition>>();

                // Each pass removes a random entry from the inputs and inserts it at a random spot
                // in the new lists, moving the same index in every parallel list so each name,
                // flag, outfit and ID stay matched.
                do
                {
                    int removeIndex = RandomGenConst.GetRandInt(0, names.Count);
                    int insertInddex = RandomGenConst.GetRandInt(0, shuffledNames.Count);
                    shuffledNames.Insert(insertInddex, names[removeIndex]);
                    shuffledFlags.Insert(insertInddex, flags[removeIndex]);
                    shuffledOutfits.Insert(insertInddex, outfits[removeIndex]);
                    if (playerIDs != null && playerIDs.Count > 0)
                    {
                        shuffledIDs.Insert(insertInddex, playerIDs[removeIndex]);
                    }

                    outfits.RemoveAt(removeIndex);
                    names.RemoveAt(removeIndex);
                    flags.RemoveAt(removeIndex);
                    if (playerIDs != null && playerIDs.Count > 0)
                    {
                        playerIDs.RemoveAt(removeIndex);
                    }
                }
                while (names.Count > 0);

                flags = shuffledFlags;
                names = shuffledNames;
                outfits = shuffledOutfits;
                // m_selfID is set only here; with a single name it stays 0.
                if (playerIDs != null && shuffledIDs.Count > 0)
                {
                    playerIDs = shuffledIDs;
                    localNetworkedIndex = playerIDs.IndexOf(selfID);
                    m_selfID = selfID;
                }
            }
            m_camVel = new Vector2();
            m_light = new RenderLight(new Vector3(300, -100, 130), 1.0f, 1000, Color.Cyan);

            // m_playerCount keeps the starting count and is not reduced by Lose, unlike the lists.
            m_playerCount = names.Count;
            m_tourneyNames = names;
            m_outfits = outfits;
            m_playerIDs = playerIDs;
            m_playerColors = playerColors;
            m_playerNames = new List<string>();
            m_playerControls = new List<int>();

            // Every player starts with control -2, so the first GeneratePlayer asks for a
            // controller.
            for (int i = 0; i < names.Count; i++)
            {
                m_playerNames.Add(names[i].GetFullName());
                m_playerControls.Add(-2);
            }
            m_flags = flags;
            if (m_roundOptions.HasGoat)
            {
                m_goat = TextureContainer.GetSprite("images/goat", new Vector2(), 0.5f);
                m_goat.Position = new Vector2(-22, 367);
            }


            m_light = new RenderLight(new Vector3(300, -100, 130), 1.0f, 1000, Color.Cyan);

            m_ground = new List<SpriteInstance>();
            // Ground zone 0 sits left of centre at (-1000, -12), where -12 comes from the integer
            // division of -216 by 18, and is tinted per turn; zone 1 mirrors it on the right.
            m_ground.Add(TextureContainer.GetSprite("images/restrictedArea", new Vector2(-1000, -216 / 18), 0.0f));
            m_ground.Last().SurfaceScale = new Vector2(1024, 1024);
            m_ground.Last().Color = Microsoft.Xna.Framework.Color.Lime;
            m_ground.Last().Alpha = 0.5f;

            if (m_mode != GAME_MODES.FIELD_BASIC && m_roundOptions.IsVerticalGoal)
            {
                m_ground.Add(TextureContainer.GetSprite("images/restrictedArea", new Vector2(1000, -216 / 18), 0.0f));
                m_ground.Last().SurfaceScale = new Vector2(1024, 1024);
                m_ground.Last().Color = Microsoft.Xna.Framework.Color.Red;
                m_ground.Last().Mirrored = true;
                m_ground.Last().Alpha = 0.5f;
                m_ground.Last().RecalcTexCoordinates();
            }

            // In scoring modes zone 0 stays invisible and, below, gets no sensor.
            if (m_roundOptions.CollectsScore)
            {
                m_ground[0].Alpha = 0;
            }

            // The sky drawer gets the wind vector: MaxWind along Y rotated by WindDirection, the
            // same direction Update applies to the player each frame.
            m_Bg = new SkyDrawer(RandomGenIncon.GetRand, RandomGenIncon.GetRandInt, VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind), m_roundOptions.WindDirection));

            // Gravity is 400 times RoundOptions.Gravity; the simulation is initialised before any
            // shape below is built.
            PhysicsObjectManager.Initialize(400 * m_roundOptions.Gravity, 200);

            m_statues = new List<PhysicsShape>();
            m_bestClimber = null;
            if (m_roundOptions.HasGoat)
            {
                // The goat statue uses definition 0 with joints disabled; its bodies are moved
                // down 530, made static and put in Cat3 like every later statue, and its sprites
                // are moved along with them.
                m_statues.Add(new PhysicsShape(PhysicsShapeDefinition.Generate(0), false));

                for (int i = 0; i < m_statues.Last().jointObjs.Count; i++)
                {
                    m_statues.Last().jointObjs[i].Enabled = false;
                }

                // Contacts gathered so far are dropped before the goat's bodies are moved and
                // frozen.
                PhysicsObjectManager.GetSimulation().ContactList.Clear();


                for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
                {
                    m_statues.Last().m_phyObjs[i].Position += new Vector2(0, 530);
                    m_statues.Last().sprites[i].Position = m_statues.Last().m_phyObjs[i].Position;
                    m_statues.Last().m_phyObjs[i].Static = true;
                    m_statues.Last().m_phyObjs[i].CollisionCategory = Category.Cat3;
                }
            }

            m_playerZones = new List<PhysicalRepresentation>();
            if (!m_roundOptions.CollectsScore)
            {
                for (int i = 0; i < m_ground.Count; i++)
                {
                    // Each zone is a static Cat1 sensor the size of its sprite, whose contacts go
                    // to OnSpawnCollide.
                    m_playerZones.Add(PhysicsObjectManager.CreatePhysicalRepresentation(m_ground[i].Position, m_ground[i].SurfaceScale, Category.Cat1, true));
                    m_playerZones.Last().Sensor = true;
                    m_playerZones.Last().Static = true;
                    m_playerZones.Last().SetCollisionHandler(OnSpawnCollide);
                }
            }


            // The environment depends on the mode: HANGING_DASH and HORIZ_BASIC_MIN get QuickEnd
            // so they can end the turn at once, and the default field gets OnSpawnCollide plus two
            // level flags from BasicLevelModifier (above 0, above 1).
            switch (m_mode)
            {
                case GAME_MODES.FIELD_DASH:
                    m_env = new RunField();
                    break;
                case GAME_MODES.HANGING_DASH:
                    m_env = new InfiniteCavern(this.QuickEnd);
                    break;
                case GAME_MODES.HORIZ_BASIC_MIN:
                    m_env = new SidewaysTower(this.QuickEnd);
                    break;
                case GAME_MODES.LONG_CLIMB:
                    m_env = new InfiniteTower();
                    break;
                case GAME_MODES.OBSTACLE_COURSE:
                    m_env = new ObstacleCourse();
                    break;
                case GAME_MODES.GEM_FIELD:
                    {
                        Color gemColor = CommonComponents.GenColor();
                        m_env = new GemRoom(gemColor);
                        break;
                    }
                default:
                    m_env = new DefaultField(m_roundOptions.BasicLevelModifier > 0, m_roundOptions.BasicLevelModifier > 1, OnSpawnCollide);
                    break;
            }

            CommonComponents.InitContainers();

            // The turn timer's Time is in milliseconds, and setting it to 0 forces the turn to end
            // (see QuickEnd).
            m_timer = new RoundTimer(m_roundOptions.TurnTime, this.PlayTick, 0);
            // The spawn X is 70% of the chosen zone's X at ground level, so zone 0 at -1000 gives
            // (-700, 0); TurnTimeRules 2 and 3 always use zone 0, and gem rooms shift the spawn by
            // (-100, 500).
            Vector2 pos = m_ground[m_spawnIndex[m_turnNum % m_spawnIndex.Count]].Position;
            pos.Y = 0;
            pos.X *= 0.7f;
            if (m_roundOptions.TurnTimeRules == 2 || m_roundOptions.TurnTimeRules == 3)
            {
                pos = m_ground[0].Position;
                pos.Y = 0;
                pos.X *= 0.7f;
            }

            if (m_mode == GAME_MODES.GEM_FIELD)
            {
                pos += new Vector2(-100, 500);
            }
            this.GeneratePlayer(pos);

            // The backups copy the list contents after the shuffle; Restart in OnRegainFocus
            // rebuilds the match from them.
            m_playerColorsBackup = new List<Microsoft.Xna.Framework.Color>();
            m_tourneyNamesBackup = new List<TournamentName>();
            m_outfitsBackup = new List<List<OutfitDefinition>>();
            m_flagsBackup = new List<SpriteInstance>();

            for (int i = 0; i < m_playerColors.Count; i++)
            {
                m_playerColorsBackup.Add(m_playerColors[i]);
            }
            for (int i = 0; i < m_tourneyNames.Count; i++)
            {
                m_tourneyNamesBackup.Add(m_tourneyNames[i]);
            }
            for (int i = 0; i < m_outfits.Count; i++)
            {
                m_outfitsBackup.Add(m_outfits[i]);
            }
            for (int i = 0; i < m_flags.Count; i++)
            {
                m_flagsBackup.Add(m_flags[i]);
            }
            //backup finished
            if (this.IsNetworked())
            {
                m_updateCall = new Callback<Steamworks.LobbyChatUpdate_t>(OnLobbyUpdate);
                m_sessionReq = new Callback<P2PSessionRequest_t>(SessionRequestResponse);
            }

            // Prunes m_allPlayerIDs of anyone who left before the match and records the lobby
            // owner.
            if (m_networked) { UpdatePlayerState(); }
        }
        #region networking
        private void SessionRequestResponse(Steamworks.P2PSessionRequest_t req)
        {
            // Accepts every incoming P2P session; packets are filtered by sender in Update.
            SteamNetworking.AcceptP2PSessionWithUser(req.m_steamIDRemote);
        }

        public void OnLobbyUpdate(Steamworks.LobbyChatUpdate_t data)
        {
            m_bUpdatePlayerState = true;
        }

        /// <summary>
        /// Queries the lobby's current members and owner, then removes from m_allPlayerIDs (the
        /// caller's list) every ID no longer present, iterating backwards so RemoveAt doesn't skip
        /// entries. m_playerIDs is left alone, which is how ShouldForceLoss notices that the
        /// current player has departed.
        /// </summary>
        public void UpdatePlayerState()
        {
            int memCount = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(m_lobbyID));

            CSteamID OwnerID = SteamMatchmaking.GetLobbyOwner(new CSteamID(m_lobbyID));

            m_ownerID = OwnerID.m_SteamID;

            List<ulong> CurrentPlayerIDs = new List<ulong>();

            for (int i = 0; i < memCount; i++)
            {
                CSteamID MemberID = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(m_lobbyID), i);

                CurrentPlayerIDs.Add(MemberID.m_SteamID);
            }

            for (int i = m_allPlayerIDs.Count - 1; i >= 0; i--)
            {
                if (!CurrentPlayerIDs.Contains(m_allPlayerIDs[i]))
                {
                    m_allPlayerIDs.RemoveAt(i);
                }
            }

        }
        #endregion
        #endregion

        /// <summary>
        /// This environment callback zeroes the timer so the turn ends on the next Update, and
        /// m_inBadArea keeps EndTurn out of its lock-in branch unless TurnTimeRules is 3.
        /// </summary>
        public void QuickEnd()
        {
            m_timer.Time = 0;
            this.m_inBadArea = true;
        }
        public void PlayTick()
        {

        }

        /// <summary>
        /// With more than two players left, the loser's entry is removed from every parallel list;
        /// m_playerNum is not advanced because the next player slides into that index, wrapping to
        /// 0 at the end. A controller screen opens for the new current player when needed, and a
        /// popup names the loser. With two or fewer players, the match ends.
        /// </summary>
        public void Lose(int player)
        {


            if (m_playerNames.Count > 2)
            {
                String name = m_playerNames[player];
                m_playerColors.RemoveAt(player);
                m_playerNames.RemoveAt(player);
                m_playerControls.RemoveAt(player);
                m_flags.RemoveAt(player);
                m_outfits.RemoveAt(player);
                m_tourneyNames.RemoveAt(player);
                if (m_playerIDs != null && m_playerIDs.Count > 0)
                {
                    m_playerIDs.RemoveAt(player);
                }
                if (m_playerNum >= m_playerNames.Count)
                {
                    m_playerNum = 0;
                }
                if (m_networked)
                {
                    // Networked games prompt for control only when the match isn't over, this
                    // screen is on top, and the new player is remote or has no control yet; local
                    // games always prompt.
                    if (!m_gameOver && ScreenStorage.PeekScreen() == this && (!IsLocal() || m_playerControls[m_playerNum] == -2))
                    {
                        new GameController(m_tourneyNames[m_playerNum], this.IsLocal(), -2, m_playerIDs[m_playerNum], m_networked, this);
                    }
                }
                else
                {
                    new GameController(m_tourneyNames[m_playerNum], this.IsLocal(), -2, 0, m_networked, this);
                }
                new PlayerLossPopup(name);
            }
            else
            {
                m_gameOver = true;
                // passes the opposite of the losing person since the losing person won't be at the front of the list yet
                // manifesting as 1 -player when player is 0 and 0 -player when player is 1
                GameOverSpawn(1 - player);
            }
        }

        /// <summary>
        /// Pops every screen above this one, then gathers the statue positions that set a new
        /// record in list order (smaller Y, or larger X) as endPos. For example, statues at Y 0,
        /// -50, -20 and -80 give endPos at 0, -50 and -80.
        /// </summary>
        public void GameOverSpawn(int winner)
        {
            while (ScreenStorage.PeekScreen() != this)
            {
                ScreenStorage.PopScreen("");
            }

            List<Vector2> endPos = new List<Vector2>();
            for (int i = 0; i < m_statues.Count; i++)
            {
                if (m_roundOptions.IsVerticalGoal)
                {
                    if (endPos.Count == 0 || m_statues[i].sprites[0].Position.Y < endPos.Last().Y)
                    {
                        endPos.Add(m_statues[i].sprites[0].Position);
                    }
                }
                else
                {
                    if (endPos.Count == 0 || m_statues[i].sprites[0].Position.X > endPos.Last().X)
                    {
                        endPos.Add(m_statues[i].sprites[0].Position);
                    }
                }
            }

            // Whether the winner (or, online, this machine's player) had a real control assigned,
            // passed to GameOver; with one player Lose passes 1 - 0 = 1, which is past the end of
            // m_playerControls, so index 0 is used.
            bool playerControlIndex = false;
            if (m_networked)
            {
                if (m_playerIDs.Contains(m_selfID))
                {
                    playerControlIndex = m_playerControls[m_playerIDs.IndexOf(m_selfID)] >= 0;
                }
                m_updateCall.UnRegister();
                m_sessionReq.UnRegister();
            }
            else if (m_playerControls.Count == 1)
            {
                playerControlIndex = m_playerControls[0] >= 0;
            }
            else
            {
                playerControlIndex = m_playerControls[winner] >= 0;
            }
            // The result passed on is the environment's score, the line's Y (negative upward) or
            // the negated line X, depending on the goal type.
            if (m_roundOptions.CollectsScore)
            {
                new GameOver(winner, m_env.GetScore(), endPos, m_playerNames, m_networked, m_mode, m_bestClimber == null ? m_playerShape : m_bestClimber, m_roundOptions, playerControlIndex, m_host, m_lobbyPlayerCount, m_pubServer, m_lobbyID, m_allPlayerIDs);
            }
            else if (m_roundOptions.IsVerticalGoal)
            {
                new GameOver(winner, m_line.Position.Y, endPos, m_playerNames, m_networked, m_mode, m_bestClimber == null ? m_playerShape : m_bestClimber, m_roundOptions, playerControlIndex, m_host, m_lobbyPlayerCount, m_pubServer, m_lobbyID, m_allPlayerIDs);
            }
            else
            {
                new GameOver(winner, -m_line.Position.X, endPos, m_playerNames, m_networked, m_mode, m_bestClimber == null ? m_playerShape : m_bestClimber, m_roundOptions, playerControlIndex, m_host, m_lobbyPlayerCount, m_pubServer, m_lobbyID, m_allPlayerIDs);
            }
        }

        /// <summary>
        /// True only for the lobby owner when the current turn's player has left the lobby; the
        /// owner then runs that turn like a local one, sending state and ending it.
        /// </summary>
        public bool ShouldForceLoss()
        {
            return m_networked && !m_allPlayerIDs.Contains(m_playerIDs[m_playerNum]) && (m_ownerID == m_selfID);
        }

        /// <summary>
        /// Local games are always local; a networked turn is local when its ID is this machine's.
        /// </summary>
        public bool IsLocal()
        {
            return !m_networked || m_playerIDs[m_playerNum] == m_selfID;
        }

        public bool IsNetworked()
        {
            return m_networked;
        }

        /// <summary>
        /// Spawns the player at m_playerNum; with TurnTimeRules 0 the timer restarts each turn,
        /// while other rules keep the running timer.
        /// </summary>
        public void FullGenPlayer()
        {
            Vector2 pos = m_ground[m_spawnIndex[m_turnNum % m_spawnIndex.Count]].Position;
            pos.Y = 0;
            pos.X *= 0.7f;
            PhysicsObjectManager.GetSimulation().ContactList.Clear();

            if (m_roundOptions.TurnTimeRules == 2 || m_roundOptions.TurnTimeRules == 3)
            {
                pos = m_ground[0].Position;
                pos.Y = 0;
                pos.X *= 0.7f;
            }

            this.GeneratePlayer(pos);

            if (m_roundOptions.TurnTimeRules == 0)
            {
                m_timer.Reset(m_roundOptions.TurnTime);
            }
        }

        /// <summary>
        /// Freezes the current player's body into a new statue and judges the turn. The state
        /// packet is built first (end turn, succeeded, complex) while m_playerNum still names this
        /// player. Bodies and sprites pass to the statue and the live bodies leave the simulation;
        /// if the statue's furthest point beats lastHeight the line moves and the turn passes,
        /// otherwise Lose is called. The packet is sent before the next player spawns.
        /// </summary>
        public void LockPlayer()
        {

            GenerateState(true, true, false, true, false);

            bool extended = false;


            // The statue is built from the round's definition and must have the same body count
            // and order as the player shape, since index i is copied across.
            m_statues.Add(new PhysicsShape(CommonComponents.GetDefinition(m_roundOptions), false));

            for (int i = 0; i < m_playerShape.jointObjs.Count; i++)
            {
                m_playerShape.jointObjs[i].Enabled = false;
                PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.jointObjs[i]);
            }
            // Starts from the player's bounding extent, then raises it with each statue sprite's
            // position: -Y for vertical goals (up is negative Y), X for horizontal ones.
            float thisLastHeight = m_player.GetBoundingHeight();
            if (!m_roundOptions.IsVerticalGoal)
            {
                thisLastHeight = m_player.GetBoundingHoriz();
            }
            for (int i = 0; i < m_playerShape.m_phyObjs.Count; i++)
            {
                m_playerShape.m_phyObjs[i].Enabled = false;
                m_statues.Last().m_phyObjs[i].Position = m_playerShape.m_phyObjs[i].Position;
                m_statues.Last().m_phyObjs[i].Rotation = m_playerShape.m_phyObjs[i].Rotation;
                m_statues.Last().m_phyObjs[i].Static = true;
                m_statues.Last().m_phyObjs[i].CollisionCategory = Category.Cat3;
                // The statue takes over the player's sprites, so the player's look carries over.
                m_statues.Last().sprites[i] = m_playerShape.sprites[i];
                PhysicsObjectManager.RemoveObject(m_playerShape.m_phyObjs[i]);
            }
            m_statues.Last().MoveStickers(m_playerShape);

            m_player.ClearWelds();

            for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
            {
                if (!m_statues.Last().m_phyObjs[i].Static)
                {
                    m_statues.Last().m_phyObjs[i].Static = true;
                }

                // Sensor parts stay in the statue but are disabled and invisible.
                if (m_statues.Last().m_phyObjs[i].Sensor)
                {
                    m_statues.Last().m_phyObjs[i].Enabled = false;
                    m_statues.Last().sprites[i].Alpha = 0;
                }

                if (m_roundOptions.IsVerticalGoal)
                {
                    thisLastHeight = Math.Max(-m_statues.Last().sprites[i].Position.Y, thisLastHeight);
                }
                else
                {
                    thisLastHeight = Math.Max(m_statues.Last().sprites[i].Position.X, thisLastHeight);
                }
            }

            // For example, lastHeight 100 and a sprite at Y -150 give 150, so the turn extends the
            // mark; under TurnTimeRules 2 the mark is never raised, so every statue is measured
            // against the starting -10000.
            extended = thisLastHeight > lastHeight;

            if (extended && m_roundOptions.TurnTimeRules != 2)
            {
                lastHeight = thisLastHeight;

                MoveLine();
                m_bestClimber = m_statues.Last();
            }
            bool localForceLoss = this.IsLocal() || this.ShouldForceLoss();

            // TurnTimeRules 3 ends every turn with a loss. Subtracting 4 (the succeeded flag
            // written by GenerateState above) from the outgoing buffer tells peers that the
            // lock-in failed; m_turnNum still advances, but m_playerNum does not, because Lose
            // moved the next player into this slot.
            if (!extended || m_roundOptions.TurnTimeRules == 3)
            {
                int pNum = m_playerNum;
                Lose(pNum);
                if (IsNetworked())
                {
                    if ((Steam.P2PNetworking.DataBuffer[0] & 4) == 4)
                    {
                        Steam.P2PNetworking.DataBuffer[0] -= 4;
                    }
                }
                m_turnNum++;
            }
            else
            {
                m_playerNum++;
                m_turnNum++;
            }

            // localForceLoss was taken before Lose changed m_playerNum, so it reflects the player
            // who just finished.
            if (localForceLoss && m_networked)
            {
                for (int i = 0; i < m_allPlayerIDs.Count; i++)
                {
                    if (m_allPlayerIDs[i] != m_selfID)
                    {
                        Steam.P2PNetworking.SendPacket(Steamworks.EP2PSend.k_EP2PSendReliable, m_allPlayerIDs[i]);
                    }
                }
            }

            if (m_playerNum >= m_playerColors.Count)
            {
                m_playerNum = 0;
            }
            FullGenPlayer();
            if (m_tracker != null)
            {
                // Achievements get the mark as world Y for vertical goals (negated) and as raw X
                // otherwise.
                m_tracker.CheckTurnEndAchievements(m_statues, m_mode, m_roundOptions.IsVerticalGoal ? -lastHeight : lastHeight);
            }
            
        }

        /// <summary>
        /// Player callback: the turn locks in at once when the body is past the line and outside
        /// any spawn zone, under TurnTimeRules 0 or 1, or under 2 with fewer than 75 statues;
        /// locking also needs TurnTimeRules 2, InAirFreeze, or a welded player.
        /// </summary>
        public void TryEndTurn()
        {
            //if infinite time or hit senseor of lock in immeadiately
            if (m_roundOptions.TurnTimeRules == 0 || m_roundOptions.TurnTimeRules == 1 ||
                (m_roundOptions.TurnTimeRules == 2 && m_statues.Count < 75))
            {
                float playerHeight = m_player.GetBoundingHeight();
                if (!m_roundOptions.IsVerticalGoal)
                {
                    playerHeight = m_player.GetBoundingHoriz();
                }
                if (playerHeight > lastHeight && !m_inBadArea)
                {

                    if (m_roundOptions.TurnTimeRules == 2 || m_roundOptions.InAirFreeze || m_player.Welded)
                    {

                        LockPlayer();
                    }
                }
            }
        }

        /// <summary>
        /// Called with (false, false) when the local timer runs out, or with decoded flags for a
        /// remote end-turn packet. It locks in when the local player is welded outside spawn zones,
        /// always under TurnTimeRules 3, or when a peer reported a failed lock-in (force-loss set,
        /// destroy clear). Otherwise the body is removed without a statue and Lose is called; the
        /// local player first sends an end-turn, destroy, complex packet so peers do the same.
        /// </summary>
        public void EndTurn(bool networkedForceLoss, bool networkDestroyModel)
        {
            if ((!networkedForceLoss && !m_inBadArea && m_player.Welded && m_timer.Time > -1000000) || m_roundOptions.TurnTimeRules == 3 || (networkedForceLoss && !networkDestroyModel))
            {
                LockPlayer();
                if (m_roundOptions.TurnTimeRules == 3)
                {
                    m_timer.Time = 0;//this essentially ends the round when 0 time is hit, the player gets one free throw then ends the game
                }
            }
            else
            {
                if (!networkedForceLoss)
                {
                    if (IsLocal() || ShouldForceLoss())
                    {
                        if (IsNetworked())
                        {
                            GenerateState(true, false, true, true, false);
                            for (int i = 0; i < m_allPlayerIDs.Count; i++)
                            {
                                if (m_allPlayerIDs[i] != m_selfID)
                                {
                                    Steam.P2PNetworking.SendPacket(Steamworks.EP2PSend.k_EP2PSendReliable, m_allPlayerIDs[i]);
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < m_playerShape.jointObjs.Count; i++)
                {
                    m_playerShape.jointObjs[i].Enabled = false;
                    PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.jointObjs[i]);
                }
                for (int i = 0; i < m_playerShape.m_phyObjs.Count; i++)
                {
                    m_playerShape.m_phyObjs[i].Enabled = false;
                    PhysicsObjectManager.RemoveObject(m_playerShape.m_phyObjs[i]);
                }

                // Welds are cleared only when the match started with more than two players.
                if (m_playerCount > 2)
                {
                    m_player.ClearWelds();
                }

                Lose(m_playerNum);
                FullGenPlayer();
            }
        }


        /// <summary>
        /// Builds, but does not send, a packet in the P2P write buffer; callers send it to each
        /// peer. A ping is the single byte 192. Only the local player, or an owner forcing a loss,
        /// builds a state packet: a flag byte (2 end turn, 4 succeeded, 8 complex, 16 destroy
        /// model), then the turn number, the timer and the player's state. For example, (true,
        /// false, true, true) gives 2 + 8 + 16 = 26.
        /// </summary>
        public void GenerateState(bool isEndTurn, bool succeeded, bool destroyModel, bool complexData, bool basicPing)
        {
            if (IsNetworked())
            {
                if (basicPing)
                {
                    Steam.P2PNetworking.ReadySending();

                    byte valForState = 192;

                    Steam.P2PNetworking.Write(valForState);
                }
                else
                {
                    if (IsLocal() || ShouldForceLoss())
                    {
                        Steam.P2PNetworking.ReadySending();

                        byte valForState = (byte)((isEndTurn ? 1 : 0) * 2 + (succeeded ? 1 : 0) * 4 + (complexData ? 1 : 0) * 8 + (destroyModel ? 1 : 0) * 16);

                        Steam.P2PNetworking.Write(valForState);
                        Steam.P2PNetworking.Write(m_turnNum);
                        Steam.P2PNetworking.Write(m_timer.Time);
                        m_player.WriteState(complexData);
                    }
                }
            }
        }

        /// <summary>
        /// Returning false makes Farseer ignore the contact, so the zones never push bodies; any
        /// non-static body touching a sensor fixture flags m_inBadArea.
        /// </summary>
        public bool OnSpawnCollide(Fixture f1, Fixture f2,
    FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            if (f1.IsSensor && !f2.Body.IsStatic)
            {
                m_inBadArea = true;
            }
            return false;
        }

        /// <summary>
        /// Vertical goals get a 976-wide bar at Y = -lastHeight, widened to 5000 and centred on the
        /// camera once it is above the top of ground zone 0; horizontal goals get a tall bar at X =
        /// lastHeight that follows the camera's Y.
        /// </summary>
        public void MoveLine()
        {
            if (m_roundOptions.IsVerticalGoal)
            {
                m_line.SurfaceScale = new Vector2(976f, 10);
                m_line.Position = new Vector2(0, -lastHeight);
                if (m_line.Position.Y < m_ground[0].Position.Y - m_ground[0].SurfaceScale.Y / 2)
                {
                    m_line.Position = new Vector2(SceneRenderer.GetCameraPosition().X, -lastHeight);
                    m_line.SurfaceScale = new Vector2(5000, 10);
                }
            }
            else
            {
                m_line.SurfaceScale = new Vector2(10f, 1000);
                m_line.Position = new Vector2(lastHeight, SceneRenderer.GetCameraPosition().Y);
                if (m_line.Position.Y < m_ground[0].Position.Y - m_ground[0].SurfaceScale.Y / 2)
                {
                    m_line.Position = new Vector2(lastHeight, SceneRenderer.GetCameraPosition().Y);
                    m_line.SurfaceScale = new Vector2(10f, 5000);
                }
            }
        }

        /// <summary>
        /// When the current turn's player has left the lobby while a controller screen is on top,
        /// that screen is popped here.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            if (IsNetworked() && ScreenStorage.PeekScreen() is GameController && !m_allPlayerIDs.Contains(m_playerIDs[m_playerNum]))
            {
                ScreenStorage.PopScreen("");
            }
            if (m_tracker != null)
            {
                m_tracker.DrawTest(gameTime);
            }
            if (m_comparisonDrawer != null)
            {
                m_comparisonDrawer.Draw(gameTime);
            }
            bool isOnScreen = (ScreenStorage.PeekScreen() == this);
            if (m_roundOptions.HasGoat)
            {
                m_goat.Draw(gameTime);
            }

            // The light follows the camera every frame, overriding the settings from the
            // constructor.
            m_light.range = 10000;
            m_light.color = Microsoft.Xna.Framework.Color.LightGoldenrodYellow;
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 1400 - 500, -SceneRenderer.GetCameraPosition().Y + 400, 140);
            m_light.Draw(gameTime);

            if (m_mode != GAME_MODES.GEM_FIELD)
            {
                m_Bg.Draw(gameTime);
            }
            // Under TurnTimeRules 3 the player is hidden while another screen covers this one.
            if (ScreenStorage.PeekScreen() == this || m_roundOptions.TurnTimeRules != 3)
            {
                if (m_player.FirstFramePassed)
                {
                    m_playerShape.Draw(gameTime);
                }
                m_player.Draw(gameTime);
            }
            MoveLine();
            if (m_roundOptions.TurnTimeRules == 0 || m_roundOptions.TurnTimeRules == 1)
            {
                m_line.Draw(gameTime);
            }
            float thislastHeight = m_player.GetBoundingHeight();
            if (!m_roundOptions.IsVerticalGoal)
            {
                thislastHeight = m_player.GetBoundingHoriz();
            }
            // While the welded player is past the line and outside the spawn zones, a tinted band
            // fills the gap; for example, a mark of 100 with the player at 160 gives a 60-unit
            // band centred 30 beyond the line. Time spent here drives the end-turn prompt.
            if (thislastHeight > lastHeight && !m_inBadArea && m_player.Welded)
            {

                m_aboveLine.Alpha = 0.3f;
                m_aboveLine.Position = this.m_line.Position;
                if (m_roundOptions.IsVerticalGoal)
                {
                    m_aboveLine.SurfaceScale = new Vector2(m_line.SurfaceScale.X, Math.Abs(thislastHeight - lastHeight));
                    m_aboveLine.Position -= new Vector2(0, m_aboveLine.SurfaceScale.Y / 2);
                }
                else
                {
                    m_aboveLine.SurfaceScale = new Vector2(Math.Abs(thislastHeight - lastHeight), m_line.SurfaceScale.Y);
                    m_aboveLine.Position += new Vector2(m_aboveLine.SurfaceScale.X / 2, 0);
                }
                m_aboveLine.Color = m_playerColors[m_playerNum];
                if (m_roundOptions.TurnTimeRules == 0 || m_roundOptions.TurnTimeRules == 1)
                {
                    m_aboveLine.Draw(gameTime);
                }
                m_iEndTimer += gameTime.ElapsedMilli;

            }
            else
            {
                m_iEndTimer = 0;
                m_aboveLine.Alpha = 0;
            }

            // The timer, status and team name are drawn only when this screen is on top.
            if (isOnScreen)
            {
                if (TimerCondition)
                {
                    m_timer.Draw(gameTime);
                }

                if (m_mode != GAME_MODES.GEM_FIELD)
                {
                    m_status.Draw(gameTime);
                }
                if (m_networked)
                {
                    CommonComponents.CleanTextDraw("Team " + m_playerNames[m_playerNum], .5f, m_status.Pos + new Vector2(-290, -50), false, 5000f, true);
                }

            }


            // The countdown is shown in tenths of a second: (35000 - 20000) / 100 = 150, and 150 /
            // 10 shows 15 seconds.
            if (m_TimeSinceLastPingReceived > TIME_PING_WARNING && m_networked)
            {
                CommonComponents.CleanTextDraw("Cannot find connection", .5f, SceneRenderer.GetCameraPosition() + new Vector2(0, -200), false, 5000f, true);
                CommonComponents.CleanTextDraw("Exiting in " + ((TIME_PING_TIMEOUT - m_TimeSinceLastPingReceived) / 100) / 10f + " seconds", .5f, SceneRenderer.GetCameraPosition() + new Vector2(0, -170), false, 5000f, true);
            }
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
            m_env.Draw(gameTime);
            // Skips the goat statue when there is one and culls statues more than 600 units from
            // the camera's Y.
            for (int i = m_roundOptions.HasGoat ? 1 : 0; i < m_statues.Count; i++)
            {
                if (Math.Abs(m_statues[i].sprites[0].Position.Y - SceneRenderer.GetCameraPosition().Y) < 600)
                {
                    m_statues[i].Draw(gameTime);
                }
            }
            // The end-turn button sprite slides up from the camera centre. m_endTimer2 grows at
            // five times the elapsed time, so endVal reaches 1 after 600 ms and the sprite sits
            // 250 units up; at 300 ms endVal is 0.5 and it sits at -125.
            float endVal = 0;
            if (IsLocal())
            {
                if (isOnScreen)
                {
                    if (m_roundOptions.TurnTimeRules != 3 && m_roundOptions.TurnTimeRules != 2 && m_iEndTimer > 1000)
                    {
                        m_endTimer2 += gameTime.ElapsedMilli * 5;
                        endVal = Math.Min(1, m_endTimer2 / 3000.0f);
                        m_endSprite.Position = SceneRenderer.GetCameraPosition() + new Vector2(-260, endVal * (-250));
                        m_endSprite.Draw(gameTime);
                    }

                }
            }

            // Each prompt is drawn three times: pass 0 in the base font in black (flicker times
            // 0), pass 1 in the system font tinted by the flicker value, and pass 2 as a
            // half-transparent black copy offset by (10, 10), at depths 10000, 9999 and 9998.
            for (int i = 0; i < 3; i++)
            {
                fonts font = fonts.baseFont;
                Vector2 offset = new Vector2(0, 0);
                float flicker = TextDrawFlickerManager.GetVal();
                Color color = new Color(flicker * i, flicker * i, flicker * i);

                if (i == 1)
                {
                    font = fonts.system;
                }
                if (i == 2)
                {
                    font = fonts.system;
                    offset = new Vector2(10, 10);
                    color = Color.Black;
                    color.A = 128;
                }
                if (isOnScreen)
                {
                    // TurnTimeRules 3 shows the score or goal text; rules 0 and 1 show the
                    // end-turn prompt or hints for the first statues; rules 2 shows the 75-statue
                    // cap that TryEndTurn enforces.
                    if (m_roundOptions.TurnTimeRules == 3)
                    {
                        if (m_roundOptions.CollectsScore)
                        {
                            if (m_mode == GAME_MODES.GEM_FIELD)
                            {
                                if (m_env.GetScore() > 0)
                                {
                                    SceneRenderer.DrawStringCentered(font, "" + m_env.GetScore(), SceneRenderer.GetCameraPosition() + new Vector2(0, 80) + offset, color, 10000 - i);
                                }
                                else
                                {
                                    SceneRenderer.DrawStringCentered(font, "Collect Gemkinis", SceneRenderer.GetCameraPosition() + new Vector2(0, 80) + offset, color, 10000 - i);
                                }
                            }
                            else
                            {
                                if (m_env.GetScore() > 0)
                                {
                                    SceneRenderer.DrawStringCentered(font, "Score: " + m_env.GetScore(), SceneRenderer.GetCameraPosition() + new Vector2(0, -230) + offset, color, 10000 - i);
                                }
                                else
                                {
                                    SceneRenderer.DrawStringCentered(font, "Collect coinkinis!", SceneRenderer.GetCameraPosition() + new Vector2(0, -230) + offset, color, 10000 - i);
                                }
                            }
                        }
                        else if (m_roundOptions.IsVerticalGoal)
                        {
                            SceneRenderer.DrawStringCentered(font, " Get as high as you can!", SceneRenderer.GetCameraPosition() + new Vector2(0, -230) + offset, color, 10000 - i);
                        }
                        else
                        {
                            SceneRenderer.DrawStringCentered(font, " Get as far as you can!", SceneRenderer.GetCameraPosition() + new Vector2(0, -230) + offset, color, 10000 - i);
                        }
                    }
                    else if (m_roundOptions.TurnTimeRules != 2)
                    {
                        if (m_iEndTimer > 1000 && IsLocal())
                        {
                            if (IsLocal())
                            {
                                // This text pairs with m_endSprite, which is drawn at the same
                                // endVal height.
                                SceneRenderer.DrawStringCentered(font, "      to end turn", SceneRenderer.GetCameraPosition() + new Vector2(0, endVal * (-250)) + offset, color, 10000 - i);
                            }
                        }
                        else if (m_statues.Count == 1)
                        {
                            SceneRenderer.DrawStringCentered(font, "Climb the goat!", SceneRenderer.GetCameraPosition() + new Vector2(0, -250) + offset, color, 10000 - i);
                        }
                        else if (m_statues.Count == 2)
                        {
                            if (m_roundOptions.IsVerticalGoal)
                            {
                                SceneRenderer.DrawStringCentered(font, " Reach the TOP!", SceneRenderer.GetCameraPosition() + new Vector2(0, -250) + offset, color, 10000 - i);
                            }
                            else
                            {
                                SceneRenderer.DrawStringCentered(font, " Reach out further!", SceneRenderer.GetCameraPosition() + new Vector2(0, -250) + offset, color, 10000 - i);
                            }
                        }
                    }
                    else if (m_statues.Count >= 75)
                    {
                        SceneRenderer.DrawStringCentered(font, "Max climbers reached", SceneRenderer.GetCameraPosition() + new Vector2(0, -200) + offset, color, 10000 - i);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the timer is drawn and advanced: never under TurnTimeRules 2, otherwise
        /// true, except in local games of one or two players during the first round (m_turnNum
        /// below m_playerCount), where it is true only if TurnTimeRules is non-zero. For example,
        /// two local players under rules 0 see no timer on turns 0 and 1, and it runs from turn 2.
        /// </summary>
        public bool TimerCondition
        {
            get
            {
                if (m_roundOptions.TurnTimeRules != 2)
                {
                    if ((m_turnNum < m_playerCount || m_playerCount > 2) && !IsNetworked() && m_playerCount <= 2)
                    {
                        return m_roundOptions.TurnTimeRules != 0;
                    }
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Gem rooms use a fixed view at the origin, zoomed so about 2327 units (1600 × 16 / 11)
        /// fit across the screen. Otherwise the camera chases the player's first sprite with a
        /// velocity that builds up and brakes, clamped to the environment bounds.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            if (m_mode == GAME_MODES.GEM_FIELD)
            {
                float size = 1600 * 16 / 11.0f;
                SceneRenderer.MoveCamera(new Vector2(), 0, SceneRenderer.GetScreenDim().X / size);
                return;
            }

            // These bounds apply to the camera centre and sit half a screen inside the
            // environment's sides; Top is the larger Y limit and Bottom the smaller, as the Min
            // and Max below show.
            float leftCST = m_env.GetEnvDim().Left + SceneRenderer.GetScreenDim().X / 2;
            float rightCST = m_env.GetEnvDim().Right - SceneRenderer.GetScreenDim().X / 2;
            float bottomCST = m_env.GetEnvDim().Bottom;
            float topCST = m_env.GetEnvDim().Top;

            Vector2 pos = m_playerShape.sprites[0].Position;
            // In a roughly centred environment the target X is pulled 30% toward the middle.
            if (Math.Abs(leftCST + rightCST) < 200)
            {
                pos.X = pos.X * 0.7f;
            }
            pos.X = Math.Max(leftCST, pos.X);
            pos.X = Math.Min(rightCST, pos.X);

            pos.Y = Math.Min(pos.Y, topCST);
            pos.Y = Math.Max(pos.Y, bottomCST);

            float dist = (pos - m_cam).Length();

            if (dist > 0)
            {
                // The desired speed is at least 2000 units per second, four times the distance
                // beyond 500 units, and just the distance within 30 units so the camera settles;
                // 100 away gives 2000, and 800 away gives 3200.
                float desiredSpeed = Math.Max((2000f), 4f * dist);
                if (dist < 30)
                {
                    desiredSpeed = dist;
                }

                if (m_camVel.Length() > 0)
                {
                    // Braking removes 800 units per second squared from the current velocity
                    // before accelerating toward the target; if a velocity component points away
                    // from the target and velocity and offset differ by more than 300, a second
                    // push is added.
                    float break_strength = 800f;
                    m_camVel -= (gameTime.FractionOfSecond) * Vector2.Normalize(m_camVel) * break_strength;
                }

                m_camVel += desiredSpeed * Vector2.Normalize(pos - m_cam) * gameTime.FractionOfSecond;
                if (Math.Sign(m_camVel.X) != Math.Sign((pos - m_cam).X) ||
                    Math.Sign(m_camVel.Y) != Math.Sign((pos - m_cam).Y))
                {
                    if ((m_camVel - (pos - m_cam)).Length() > 300)
                    {
                        m_camVel += desiredSpeed * Vector2.Normalize(pos - m_cam) * gameTime.FractionOfSecond;
                    }
                }
            }

            m_cam = m_cam + m_camVel * gameTime.FractionOfSecond;

            // After the move the camera is clamped, and velocity into a clamped edge is zeroed so
            // it does not keep building.
            m_cam.X = Math.Max(leftCST, m_cam.X);
            m_cam.X = Math.Min(rightCST, m_cam.X);

            m_cam.Y = Math.Min(m_cam.Y, topCST);
            m_cam.Y = Math.Max(m_cam.Y, bottomCST);

            if (m_cam.X == leftCST && m_camVel.X < 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.X == rightCST && m_camVel.X > 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.Y == topCST && m_camVel.Y > 0)
            {
                m_camVel.Y = 0;
            }
            if (m_cam.Y == bottomCST && m_camVel.Y < 0)
            {
                m_camVel.Y = 0;
            }

            // The real camera moves only when this screen is on top.
            if (ScreenStorage.PeekScreen() == this)
            {
                SceneRenderer.MoveCamera(m_cam, 0f, 1f);
            }
        }

        /// <summary>
        /// Player input runs every frame; Escape opens the pause for controller 0, otherwise a
        /// pressed back button on gamepads 0 to 3 opens it for that pad.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            m_player.HandleInput(gameTime);

            if (ControlManager.KeyPressed(Keys.Escape))
            {
                new NewPause(0, this.IsNetworked(), m_timer, m_lobbyID);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (ControlManager.PressedBackButton(i))
                    {
                        new NewPause(i, this.IsNetworked(), m_timer, m_lobbyID);
                    }
                }
            }
        }

        /// <summary>
        /// Order per frame: send state or a ping, receive and apply remote state, advance the
        /// timer, end the turn if due, then step physics, wind, statues, environment, player and
        /// camera; last, leave to the top menu after a connection timeout.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            PhysicsShape visualShape = null;
            // Packets go out only while the turn has more than this frame's time left on the
            // timer.
            if (m_timer.Time - gameTime.ElapsedMilli > 0)
            {
                if (IsLocal() || ShouldForceLoss())
                {
                    if (m_networked)
                    {
                        // An owner running a departed player's turn caps that turn at 5 seconds.
                        if (m_timer.Time > 5000 && ShouldForceLoss())
                        {
                            m_timer.Time = 5000;
                        }
                        // For example, frames 4, 8, 12 and 16 send state, and frames 8 and 16
                        // carry complex data.
                        m_messageSendWait++;
                        if (m_messageSendWait >= MSG_SEND_RATE)
                        {
                            m_messageSendWait -= MSG_SEND_RATE;

                            bool largeData = false;
                            m_complexMessageWait++;
                            if (m_complexMessageWait >= COMPLEX_SEND_RATE)
                            {
                                largeData = true;
                                m_complexMessageWait -= COMPLEX_SEND_RATE;
                            }

                            GenerateState(false, false, false, largeData, false);

                            for (int i = 0; i < m_allPlayerIDs.Count; i++)
                            {
                                if (m_allPlayerIDs[i] != m_selfID)
                                {
                                    Steam.P2PNetworking.SendPacket(Steamworks.EP2PSend.k_EP2PSendUnreliable, m_allPlayerIDs[i]);
                                }
                            }
                        }
                    }
                }
                else if (m_networked)
                {
                    // Peers not playing the current turn send a reliable ping byte every 60
                    // frames, which resets m_TimeSinceLastPingReceived on receivers.
                    m_pingSendWait++;
                    if (m_pingSendWait >= PING_SEND_RATE)
                    {
                        m_pingSendWait -= PING_SEND_RATE;

                        GenerateState(false, false, false, false, true);

                        for (int i = 0; i < m_allPlayerIDs.Count; i++)
                        {
                            if (m_allPlayerIDs[i] != m_selfID)
                            {
                                Steam.P2PNetworking.SendPacket(Steamworks.EP2PSend.k_EP2PSendReliable, m_allPlayerIDs[i]);
                            }
                        }
                    }
                }
            }

            bool needsAction = false;
            bool isEndTurn = false;
            bool succeeded = true;
            if (IsNetworked())
            {
                if (!IsLocal())
                {
                    // Only waiting peers count silence; the active player never times out this
                    // way.
                    m_TimeSinceLastPingReceived += gameTime.ElapsedMilli;
                }
                //receive
                if (m_bUpdatePlayerState)
                {
                    m_bUpdatePlayerState = false;
                    UpdatePlayerState();
                }

                // Reads all queued packets, ignoring those from IDs no longer in m_allPlayerIDs;
                // any accepted packet counts as contact.
                while (Steam.P2PNetworking.GetNetworkPacket())
                {
                    if (m_allPlayerIDs.Contains(Steam.P2PNetworking.Sender.m_SteamID))//packages from kicked players should be returned
                    {
                        m_TimeSinceLastPingReceived = 0;
                        byte received = Steam.P2PNetworking.GetByte();
                        // State packets have an even flag byte below 128. The halvings read the
                        // sender's flags by weight: isComplex gets the end-turn flag (2),
                        // lockingIn gets succeeded (4), playerDestroyed gets complex (8), and only
                        // when lockingIn is clear does succeeded get destroy (16). For example, 26
                        // gives isComplex true, lockingIn false, playerDestroyed true and
                        // succeeded true, hence EndTurn(true, true).
                        if (received % 2 == 0 && ((received & 128) != 128) && received != 192)
                        {
                            received /= 2;
                            bool isComplex = received % 2 == 1;
                            received /= 2;
                            bool lockingIn = received % 2 == 1;
                            received /= 2;
                            bool playerDestroyed = received % 2 == 1;
                            if (!lockingIn)
                            {
                                received /= 2;
                                succeeded = received % 2 == 1;
                            }

                            // So a successful lock-in packet (14) becomes EndTurn(false, true),
                            // and a failed one (10) becomes EndTurn(true, false).
                            isEndTurn = isComplex;
                            needsAction = !lockingIn;


                            int newTurnNum = Steam.P2PNetworking.GetInt32();
                            int clockTime = Steam.P2PNetworking.GetInt32();
                            // An end-turn packet from a later turn than this one is handed to
                            // DelayPacket instead of being applied.
                            if (m_turnNum < newTurnNum && isComplex != false)
                            {
                                Steam.P2PNetworking.DelayPacket();
                            }
                            else
                            {
                                // Same-turn states are applied only if their clock is not above
                                // the last accepted one; the timer counts down, so a higher clock
                                // means an older packet.
                                if (m_lastNetworkedTime >= clockTime && m_turnNum == newTurnNum)
                                {
                                    m_lastNetworkedTime = clockTime;
                                    m_timer.Time = m_lastNetworkedTime;
                                    m_player.ReadState(playerDestroyed);
                                    visualShape = m_playerShape;
                                }
                            }
                            // At most one end-turn packet is handled per frame; the loop stops
                            // there.
                            if (isEndTurn)
                            {
                                break;
                            }
                        }
                        // The ping byte 192 only refreshes the connection timer.
                        if (received == 192)
                        {
                            m_TimeSinceLastPingReceived = 0;
                        }
                    }
                }

                // Remote state is committed once, after all packets are read, and that shape gets
                // its update here instead of below.
                if (visualShape != null)
                {
                    m_player.CommitReadState();
                    visualShape.Update(gameTime);//update the shape specially due to it visually differing from the one in the model and not being !Static - so that it can move stickers around
                }
            }


            if (TimerCondition)
            {
                m_timer.Update(gameTime);
            }
            // The local player, or an owner forcing a loss, ends the turn when the timer
            // completes; other peers end it only through a received end-turn packet.
            if (m_timer.Complete() && (this.IsLocal() || this.ShouldForceLoss()))
            {
                this.EndTurn(false, false);
            }
            else if (isEndTurn)
            {
                this.EndTurn(needsAction, succeeded);
            }

            // The flag is cleared before the physics step so OnSpawnCollide sets it afresh from
            // this frame's contacts.
            m_inBadArea = false;
            if (m_comparisonDrawer != null)
            {
                m_comparisonDrawer.Update(gameTime);
            }
            m_Bg.Update(gameTime);
            PhysicsObjectManager.Update(gameTime, 1f);
            Vector2 wind = default(Vector2);
            // Wind adds a velocity change of MaxWind times the frame time along rotated Y each
            // frame, to non-sensor bodies only.
            wind = VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind * gameTime.FractionOfSecond), m_roundOptions.WindDirection);
            for (int i = 0; i < m_playerShape.m_phyObjs.Count; i++)
            {
                if (!m_playerShape.m_phyObjs[i].Sensor)
                {
                    m_playerShape.m_phyObjs[i].Velocity += wind;
                }
            }
            for (int i = 0; i < m_statues.Count; i++)
            {
                m_statues[i].UpdateStickerState(gameTime);
            }


            m_status.Update(gameTime);
            m_env.Update(gameTime, m_cam);
            m_player.Update(gameTime);
            if (visualShape != m_playerShape)
            {
                m_playerShape.Update(gameTime);
            }

            if (m_tracker != null)
            {
                m_tracker.CheckPerFrameAchievements(m_player, m_playerShape);
            }
            MoveCam(gameTime);
            // After TIME_PING_TIMEOUT without contact, every screen is removed (a FieldScreen
            // through Leave, which also leaves the lobby) and the top menu opens.
            if (m_networked && m_TimeSinceLastPingReceived > TIME_PING_TIMEOUT)
            {
                do
                {
                    if (ScreenStorage.PeekScreen() is FieldScreen)
                    {
                        ((FieldScreen)ScreenStorage.PeekScreen()).Leave();
                    }
                    else
                    {
                        ScreenStorage.PopScreen("");
                    }
                }
                while (ScreenStorage.ScreenCount() > 0);

                SceneRenderer.MoveCamera(new Vector2(), 0, 1f);
                new TopMenu();//exist all screens and go back to menu
            }
        }

        /// <summary>
        /// Makes the m_playerNum player active at pos: a networked pause is closed first, then the
        /// body is built and a random status name made. A GameController screen opens when this
        /// screen is on top and the player is remote or has control -2 (in local games also with
        /// more than two players); otherwise the controls apply and the end-turn sprite is chosen.
        /// </summary>
        private void GeneratePlayer(Vector2 pos)
        {
            if (IsNetworked() && ScreenStorage.PeekScreen() is NewPause)
            {
                ScreenStorage.PopScreen("");
            }
            // Reset so the first remote state of the new turn is accepted.
            m_lastNetworkedTime = 10000000;
            if (m_roundOptions.TurnTimeRules == 3)
            {
                MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * 0.1f;
            }
            else
            {
                // Music rises with the statue count from a base of a tenth of the saved volume: 0
                // statues play at 30% of the base, 5 at 65%, and 10 or more at 100%.
                MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * 0.1f * (.3f + .7f * Math.Min(1, .1f * m_statues.Count));//lowers during fight
            }

            CommonComponents.GeneratePlayer(pos, m_playerNum, m_players, m_playerShapes, m_outfits, m_playerControls, m_playerColors, m_roundOptions, TryEndTurn, Category.Cat1, null, this.IsLocal());

            m_player = m_players[m_playerNum];
            m_playerShape = m_playerShapes[m_playerNum];

            // Random letters from 'A' to 'Z' ('Z' + 1 as the bound) pick a first and a last name.
            String role = NameGenerator.GetFirstName((char)(RandomGenConst.GetRandInt('A', 'Z' + 1))) + " " + NameGenerator.GetLastName((char)(RandomGenConst.GetRandInt('A', 'Z' + 1)));
            m_status.Reset(m_statues.Count, role, "QEA", m_flags[m_playerNum]);
            if (IsNetworked() && ScreenStorage.PeekScreen() == this && (!IsLocal() || m_playerControls[m_playerNum] == -2) || !IsNetworked() && ScreenStorage.PeekScreen() == this && (m_playerCount > 2 ||
                m_playerControls[m_playerNum] == -2))
            {
                if (IsNetworked())
                {
                    if (!m_gameOver)
                    {
                        GameController g = new GameController(m_tourneyNames[m_playerNum], this.IsLocal(), -2, m_playerIDs[m_playerNum], m_networked, this);
                    }
                }
                else
                {
                    GameController g = new GameController(m_tourneyNames[m_playerNum], this.IsLocal(), -2, 0, m_networked, this);
                }
            }
            else
            {
                m_player.SetControls(m_playerControls[m_playerNum]);
                if (m_playerControls[m_playerNum] < 0)
                {
                    m_endSprite = ButtonManager.GetKey(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                }
                else
                {
                    m_endSprite = ButtonManager.GetButton(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], true);
                    m_endSprite.SurfaceScale *= 2f;
                }
            }

            // The ground zones take the current player's colour.
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Color = m_playerColors[m_playerNum];
            }

            if (m_tracker != null)
            {
                m_tracker.ResetFrame();
            }
        }

        /// <summary>
        /// Handles results from child screens: an integer of -1 or above is the control chosen for
        /// the current player, "ErrorOccured" returns to the top menu, and "Restart" replaces this
        /// screen with a fresh local match built from the backups, with no player IDs, so it is not
        /// networked.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int newControl = -2;
            base.OnRegainFocus(applicatorInfo);
            if (Int32.TryParse(applicatorInfo, out newControl))
            {
                if (newControl >= -1)
                {
                    m_playerControls[m_playerNum] = newControl;
                    m_player.SetControls(newControl);
                    if (newControl < 0)
                    {
                        m_endSprite = ButtonManager.GetKey(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                    }
                    else
                    {
                        m_endSprite = ButtonManager.GetButton(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], true);
                        m_endSprite.WidthScale *= 2;
                    }
                }
            }
            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new TopMenu();
            }
            if (applicatorInfo == "Restart")//uses the lists from backup to regenerate the game from scratch
            {
                SceneRenderer.MoveCamera(new Vector2(), 0, 1f);
                ScreenStorage.PopScreen("");
                new FieldScreen(m_tourneyNamesBackup, m_flagsBackup, m_playerColorsBackup, m_mode, m_roundOptions, m_outfitsBackup, -1, null, m_lobbyID, m_host, m_lobbyPlayerCount, m_pubServer);
            }
        }

        /// <summary>
        /// Pops every screen, this one included, then, when networked, unregisters the Steam
        /// callbacks and leaves the lobby.
        /// </summary>
        public void Leave()
        {
            do
            {
                ScreenStorage.PopScreen("");
            }
            while (ScreenStorage.ScreenCount() > 0);
            if (IsNetworked())
            {
                m_updateCall.UnRegister();
                m_sessionReq.UnRegister();
            }
            if (m_networked)
            {
                Steam.Lobbies.LeaveLobby(m_lobbyID);
            }
        }
    }
}
