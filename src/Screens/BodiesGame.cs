/*
 * Runs a turn-based climbing game on one screen. Each turn a ragdoll body is spawned and steered
 * by grabbing surfaces with its four sensor limbs, each bound to a face button. At the end of the
 * turn the body is frozen into a static statue that later climbers can grab. The constructor
 * builds the ground, zones, timer, sounds and statues, fills the static body pool through
 * InitBodies, and then calls GeneratePlayer. During play, the physics step fires
 * OnSensorCollide/OnSensorSeparate, which maintain m_collidedFixtures; Update replays those
 * contacts through SensorApplication to create welds, while HandleInput picks the active limb via
 * SetHandle and pushes it with the left stick. LockPlayer or the losing branch in Update then
 * calls Lose and/or FullGenPlayer to start the next turn, with lastHeight, m_playerNum and
 * m_turnNum carrying the game state between turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using GameComponents;
using MathTools;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using TormeBex;
using MusicPlayer;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics.Contacts;
namespace Screens
{
    /// <summary>
    /// The screen owns the current body (m_player), the statues left by earlier turns, and the
    /// camera. It reads the shared static body pool, which InitBodies must have filled before
    /// GetModel is called.
    /// </summary>
    public class BodiesGame : Screen
    {
        /// <summary>
        /// InitBodies builds a shuffled permutation of the integers 0 through MAX_RAND inclusive,
        /// so the permutation holds MAX_RAND + 1 = 70 entries.
        /// </summary>
        private const int MAX_RAND = 69;
        private bool m_isMale;
        private static PhysicsShapeDefinition m_playerDef;
        /// <summary>
        /// This is the per-turn duration passed to RoundTimer and to every m_timer.Reset call.
        /// LONG_CLIMB mode raises it to 180000 in the constructor; FIVE_MIN mode replaces the timer
        /// with a single 300000 one that FullGenPlayer never resets.
        /// </summary>
        private int TURN_TIME = 60000;
        /// <summary>
        /// This is the height to beat, stored with up as positive, so Draw places the line at world
        /// Y = -lastHeight. LockPlayer raises it whenever a frozen body ends higher, except in the
        /// default mode, where it stays at -10000 so every locked body counts as higher.
        /// </summary>
        private float lastHeight = -260;
        /// <summary>
        /// This holds the controller index for the current player, or for player 0 in a local
        /// two-player game. A value of -1 means OnRegainFocus has not assigned one yet.
        /// </summary>
        private int controlNum0 = -1;
        /// <summary>
        /// This holds the controller index for player 1 in a local two-player game; OnRegainFocus
        /// sets both fields to the same index in a networked game.
        /// </summary>
        private int controlNum1 = -1;
        private PhysicsShape m_player;
        /// <summary>
        /// This is the position of the next unused body in m_bodyLibrary. Bodies are never handed
        /// back, so it only grows until InitBodies resets it to 0.
        /// </summary>
        private static int m_bodyIndex;
        /// <summary>
        /// This is the pool of prebuilt bodies, parked disabled far off to the side. GetModel keeps
        /// it one body ahead of m_bodyIndex.
        /// </summary>
        private static List<PhysicsShape> m_bodyLibrary;
        /// <summary>
        /// Index 0 is a static shape built in the constructor. Every later entry is a body frozen
        /// by LockPlayer, and the last entry is the most recent one.
        /// </summary>
        private static List<PhysicsShape> m_statues;

        /// <summary>
        /// These are the current body's sensor limbs, in part order. Index j lines up with
        /// m_sensorSprites[j], m_buttons[j], m_buttonHooks[j] and m_connectionPoints[j].
        /// HandleInput indexes it by the four button hooks, so the body definition must yield
        /// exactly four sensor parts.
        /// </summary>
        private List<PhysicalRepresentation> m_sensors;
        private List<SpriteInstance> m_sensorSprites;
        /// <summary>
        /// This is the limb the stick currently moves, shown with a red sprite; null means no limb
        /// is selected. SensorApplication never welds the active limb.
        /// </summary>
        private PhysicalRepresentation m_activeSensor;
        /// <summary>
        /// These are two static sensor rectangles over the left and right restricted areas. Their
        /// handler, OnSpawnCollide, sets m_inBadArea while any dynamic body overlaps them.
        /// </summary>
        private List<PhysicalRepresentation> m_playerZones;

        /// <summary>
        /// The code depends on this index layout: 0 is the centre grass, 1 and 2 are the left and
        /// right restricted areas (also used as spawn sides and camera limits), and 3 through 8 are
        /// more grass tiles. In LONG_CLIMB mode, pairs of block and shadow sprites follow.
        /// </summary>
        private List<SpriteInstance> m_ground;

        /// <summary>
        /// This is the index into the parallel per-player lists (colours, names, flags, outfits,
        /// tourney names) for whoever is on turn.
        /// </summary>
        private int m_playerNum;
        /// <summary>
        /// This counts every finished turn. Its parity picks the spawn side: even turns spawn at
        /// m_ground[1], odd turns at m_ground[2].
        /// </summary>
        private int m_turnNum;

        private GameComponents.SkyDrawer m_Bg;
        private SpriteInstance m_arrow;
        /// <summary>
        /// When true, Update moves the camera to the smoothed position m_cam; when false, it snaps
        /// the camera straight to the clamped target.
        /// </summary>
        private bool m_cameraDrunk = true;
        /// <summary>
        /// Update clears this flag at the start of every frame, before stepping physics, so it is
        /// true only if OnSpawnCollide fired during that frame's step.
        /// </summary>
        private bool m_inBadArea;

        /// <summary>
        /// These are the button icons in the order Y, B, X, A, each one depth step above the
        /// previous. Each icon is drawn on top of the sensor limb with the same index.
        /// </summary>
        private List<SpriteInstance> m_buttons;
        private List<Buttons> m_buttonHooks;
        private SpriteInstance m_line;
        private List<SoundEffect> m_slaps;
        private List<SoundEffect> m_grunts;
        private SpriteInstance m_aboveLine;
        /// <summary>
        /// These are the revolute joints pinning sensor limbs to connection points. A non-zero
        /// count means the body is holding on somewhere, which CanMove, the end-turn check and the
        /// height band all require.
        /// </summary>
        private List<FarseerPhysics.Dynamics.Joints.Joint> m_welds;
        private List<string> m_playerNames;
        private List<TournamentName> m_tourneyNames;
        private List<List<OutfitDefinition>> m_outfits;

        private List<SpriteInstance> m_flags;
        private RoundTimer m_timer;
        private StatusDrawer m_status;
        /// <summary>
        /// This counts the milliseconds the body has stayed above the line while holding on. Draw
        /// resets it whenever that stops; once it exceeds 1000, the "Start to end turn" prompt
        /// appears.
        /// </summary>
        private int m_iEndTimer;
        private SpriteInstance m_glow;
        private SpriteInstance m_LS;
        /// <summary>
        /// This maps each sensor's first fixture to the non-sensor, non-Cat2 fixtures currently
        /// touching it. GeneratePlayer adds the key with Dictionary.Add, which throws if the same
        /// fixture is added twice.
        /// </summary>
        private Dictionary<Fixture, List<Fixture>> m_collidedFixtures;
        private List<Color> m_playerColors;

        private int m_playerCount;

        private Renderer.RenderLight m_light;

        private Vector2 m_cam;
        private Vector2 m_camVel;

        /// <summary>
        /// These are four small static Cat2 sensor anchors, one per sensor index. WeldJoint moves
        /// anchor i onto sensor i before joining them. Because sensors ignore Cat2, the anchors are
        /// never grabbed themselves.
        /// </summary>
        List<PhysicalRepresentation> m_connectionPoints;
        /// <summary>
        /// SendTurnMessage resets both counters to 70000. For a non-local player, Update ends the
        /// turn once m_lastNetTimeReadNorm reaches 0 or below.
        /// </summary>
        private int m_lastNetTimeReadNorm = 70000;
        private int m_lastNetTimeReadState = 70000;
        /// <summary>
        /// A negative value means local play. Otherwise this is the index of the player on this
        /// machine, and IsLocalPlayer compares it with m_playerNum.
        /// </summary>
        private int m_networkedPlayerNum;
        private Vector2 m_networkedLeftStick;
        private GAME_MODES m_mode;
        private int m_iNetworkSendWait = 0;
        /// <summary>
        /// Update uses these two fields to rate-limit grunt sounds. After each grunt the wait is
        /// redrawn between 1500 and 3500 milliseconds.
        /// </summary>
        private int m_iGruntTimer = 0;
        private int m_iGruntWait = 2000;

        /// <summary>
        /// The constructor builds the whole scene in order: optional shuffle of the players,
        /// sounds, button icons, timer, static shape, ground and zones, LONG_CLIMB blocks, walls,
        /// body pool, and finally the first body at its spawn point.
        /// </summary>
        public BodiesGame(List<TournamentName> names, List<SpriteInstance> flags, List<Color> playerColors, int networkedPlayerNum, GAME_MODES mode, List<List<OutfitDefinition>> outfits)
            : base(false,false,false)
        {
            // In the default mode nothing has to be beaten: every height is above -10000, and
            // LockPlayer leaves lastHeight unchanged in this mode.
            if (mode == default(GAME_MODES))
            {
                lastHeight = -10000;
            }
            if (names.Count > 2)
            {
                ControlManager.ActiveMenuIndex = -1;
            }

            List<string> songPaths = new List<string>();
            songPaths.Add("incompetech/Hero Down");
            songPaths.Add("incompetech/Majestic Hills");
            songPaths.Add("incompetech/String Impromptu Number 1");
            songPaths.Add("incompetech/The Descent");
            Mp3MusicPlayer.Initialize(songPaths, true, true, false);

            m_mode = mode;
            m_goat = TextureContainer.GetSprite("images/goat", new Vector2(0, 0), 0.5f);
            m_goat.Position = new Vector2(-22, 367);
            m_networkedPlayerNum = networkedPlayerNum;
            List<TournamentName> playerNames = new List<TournamentName>();
            // With more than two players, the names, flags and outfits are reordered together.
            // Each pass moves one random remaining entry into a random slot of the new lists,
            // using the same indices for all three so they stay parallel. The loop empties the
            // caller's three lists, and the fields take the new ones; playerColors is not touched.
            if (names.Count > 2)
            {
                List<SpriteInstance> playerFlags = new List<SpriteInstance>();
                List<List<OutfitDefinition>> playerOutfits = new List<List<OutfitDefinition>>();
                do
                {
                    int removeIndex = RandomGenConst.GetRandInt(0, names.Count);
                    int addIndex = RandomGenConst.GetRandInt(0, playerNames.Count);
                    playerNames.Insert(addIndex, names[removeIndex]);
                    playerFlags.Insert(addIndex, flags[removeIndex]);
                    playerOutfits.Insert(addIndex, outfits[removeIndex]);
                    outfits.RemoveAt(removeIndex);
                    names.RemoveAt(removeIndex);
                    flags.RemoveAt(removeIndex);

                } while (names.Count > 0);
                flags = playerFlags;
                names = playerNames;
                outfits = playerOutfits;
            }
            m_camVel = new Vector2(0, 0);
            m_light = new Renderer.RenderLight(new Vector3(300.0f, -100.0f, 130.0f), 1.0f, 1000, Color.Cyan);
            m_playerCount = names.Count;
            m_tourneyNames = names;
            m_outfits = outfits;
            m_playerColors = playerColors;
            m_collidedFixtures = new Dictionary<Fixture, List<Fixture>>();
            m_glow = TextureContainer.GetSprite("images/glow");
            m_LS = ButtonManager.GetButton(BUTTON_TYPES.LS, true);
            m_LS.Depth += 1000;
            m_playerNames = new List<string>();
            for (int i = 0; i < names.Count; i++)
            {
                m_playerNames.Add(names[i].GetFullName());
            }


            m_flags = flags;

            m_aboveLine = TextureContainer.GetSprite("images/whitesquare", new Vector2(0, 0), -0.5f);
            m_aboveLine.Color = Color.Lime;
            m_aboveLine.Alpha = 0.3f;

            m_welds = new List<FarseerPhysics.Dynamics.Joints.Joint>();

            m_slaps = new List<SoundEffect>();
            m_grunts = new List<SoundEffect>();

            // These 100 stored draws feed GetPsuedoRand and GetPsuedoRandInt, which cycle through
            // them. They also feed the SkyDrawer, which receives those two methods.
            m_randLib = new List<float>();
            for (int i = 0; i < 100; i++)
            {
                m_randLib.Add(RandomGenConst.GetRand(0, 1));
            }

            // This loads grunt1 through grunt7 and slap1 through slap31. The random picks in
            // Update, SensorApplication and PlayTimer take their ranges from these list counts.
            for (int i = 1; i <= 7; i++)
            {
                m_grunts.Add(SoundManager.GetSoundEffect("sfx/grunt" + i));
            }
            for (int i = 1; i <= 31; i++)
            {
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + i));
            }
            m_line = TextureContainer.GetSprite("images/whitesquare", new Vector2(0, 0));
            m_buttonHooks = new List<Buttons>();
            m_buttons = new List<SpriteInstance>();
            // The order Y, B, X, A fixes which button grabs with which sensor limb. The growing
            // depth offsets keep each icon on its own layer, and GeneratePlayer puts each sensor
            // sprite 0.01 below its button's depth.
            m_buttonHooks.Add(Buttons.Y);
            m_buttons.Add(ButtonManager.GetButton(BUTTON_TYPES.Y, false));
            m_buttonHooks.Add(Buttons.B);
            m_buttons.Add(ButtonManager.GetButton(BUTTON_TYPES.B, false));
            m_buttons.Last().Depth += 1;

            m_buttonHooks.Add(Buttons.X);
            m_buttons.Add(ButtonManager.GetButton(BUTTON_TYPES.X, false));
            m_buttons.Last().Depth += 2;

            m_buttonHooks.Add(Buttons.A);
            m_buttons.Add(ButtonManager.GetButton(BUTTON_TYPES.A, false));
            m_buttons.Last().Depth += 3;

            // RoundTimer calls PlayTimer as its callback. FIVE_MIN mode swaps in a 300000 timer
            // for the whole match, and LONG_CLIMB later resets this one to 180000.
            m_timer = new RoundTimer(TURN_TIME, PlayTimer);
            if (m_mode == GAME_MODES.FIVE_MIN)
            {
                m_timer = new RoundTimer(300000, PlayTimer);
            }

            // The placeholder text here is replaced by m_status.Reset in every GeneratePlayer
            // call.
            m_status = new StatusDrawer(new Vector2(400, 300), 0, "hallo","QWE");

            m_arrow = TextureContainer.GetSprite(@"images/arrow", new Vector2(0, 0), 100);
            m_arrow.InScreenSpace = true;

            m_Bg = new SkyDrawer(GetPsuedoRand, GetPsuedoRandInt, new Vector2(0, 0));

            // This sprite takes a 254 by 44 region of the humanClean page. Draw trims that
            // region's left edge each frame to show how far the stick is pushed.
            m_pointArrow = TextureContainer.GetSprite("images/humanClean", new Rectangle(15, 339, 254, 44), new Vector2(0, 0), 10000);

            PhysicsObjectManager.Initialize(400, 200);
            // m_statues[0] is built from shape definition 0 with its joints disabled, moved down
            // 530 units, and made static and Cat3. Clearing the contact list drops any contacts
            // created while the parts overlapped. Draw skips index 0, and the on-screen prompts
            // count statues from 1.
            m_statues = new List<PhysicsShape>();
            m_statues.Add(new PhysicsShape(PhysicsShapeDefinition.Generate(0), false));
            for (int i = 0; i < m_statues.Last().jointObjs.Count; i++)
            {
                m_statues.Last().jointObjs[i].Enabled = false;
            }
            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
            {
                m_statues.Last().m_phyObjs[i].Position += new Vector2(0, 530);
                m_statues.Last().sprites[i].Position = m_statues.Last().m_phyObjs[i].Position;
                m_statues.Last().m_phyObjs[i].Static = true;
                m_statues.Last().m_phyObjs[i].CollisionCategory = FarseerPhysics.Dynamics.Category.Cat3;
            }


            // Each grass tile is spaced by the first tile's width, so seven tiles cover three
            // widths either side of the centre. The two restricted-area sprites at x = ±1000 are
            // 1024 by 1024, and the right one is mirrored.
            m_ground = new List<SpriteInstance>();
            m_ground.Add(TextureContainer.GetSprite(@"images/grass", new Vector2(0.0f, 600.0f), 1.0f));

            m_ground.Add(TextureContainer.GetSprite(@"images/restrictedArea", new Vector2(-1000.0f, -12.0f)));
            m_ground.Last().SurfaceScale = new Vector2(1024, 1024);
            m_ground.Last().Color = Color.Lime;
            m_ground.Last().Alpha = 0.5f;

            m_ground.Add(TextureContainer.GetSprite(@"images/restrictedArea", new Vector2(1000.0f, -12.0f)));
            m_ground.Last().SurfaceScale = new Vector2(1024, 1024);
            m_ground.Last().Color = Color.Red;
            m_ground.Last().Mirrored = true;
            m_ground.Last().Alpha = 0.5f;
            m_ground.Last().RecalcTexCoordinates();

            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 3, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 3, 600), 1));

            // The zone sensors copy the position and size of the two restricted-area sprites. They
            // are static sensors, so they report overlaps without pushing anything.
            m_playerZones = new List<PhysicalRepresentation>();
            m_playerZones.Add(PhysicsObjectManager.CreatePhysicalRepresentation(m_ground[1].Position, m_ground[1].SurfaceScale, Category.Cat1, true));
            m_playerZones.Last().Sensor = true;
            m_playerZones.Last().Static = true;
            m_playerZones.Last().SetCollisionHandler(OnSpawnCollide);
            m_playerZones.Add(PhysicsObjectManager.CreatePhysicalRepresentation(m_ground[2].Position, m_ground[2].SurfaceScale, Category.Cat1, true));
            m_playerZones.Last().Sensor = true;
            m_playerZones.Last().Static = true;
            m_playerZones.Last().SetCollisionHandler(OnSpawnCollide);

            // This is a static Cat1 rectangle spanning x -5000 to 5000 and y 500 to 700. The same
            // variable is reused for every later static block and wall.
            PhysicalRepresentation deathZone = PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(-5000, 500, 10000, 200), Category.Cat1, true);
            deathZone.Static = true;
            // Each of the 400 blocks steps up 100 to 300 units from the previous one, and sideways
            // by a random amount in [minX, maxX]. Once the chain drifts past x = ±500, the range
            // is cut to one side so it drifts back. Each block gets a black, half-transparent copy
            // shifted by (10, 10), and the static Cat3 body is built from that copy's position,
            // size and rotation.
            if (m_mode == GAME_MODES.LONG_CLIMB)
            {
                TURN_TIME = 180000;
                m_timer.Reset(TURN_TIME);
                Vector2 holdPos = new Vector2(0, 300);
                for (int i = 0; i < 400; i++)
                {
                    float minX = -200;
                    float maxX = 200;
                    if(holdPos.X < -500)
                    {
                        minX = 0;
                    }
                    if(holdPos.X > 500)
                    {
                        maxX = 0;
                    }
                    float rand = RandomGenConst.GetRand(30, 130);
                    m_ground.Add(TextureContainer.GetSprite("images/whitesquare",
                        holdPos + new Vector2(RandomGenConst.GetRand(minX, maxX), -RandomGenConst.GetRand(100, 300)),
                        RandomGenConst.GetRand(1, 1.4f)));
                    // holdPos is read before the shadow copy is added, so the next block steps
                    // from the coloured block, not from its shadow.
                    holdPos = m_ground.Last().Position;
                    m_ground.Last().SurfaceScale = new Vector2(rand, rand);
                    m_ground.Last().Rotation = RandomGenConst.GetRand(0, MathHelper.PiOver2);
                    m_ground.Last().Color = new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1));
                    m_ground.Add((SpriteInstance)m_ground.Last().Clone());
                    m_ground.Last().Color = Color.Black;
                    m_ground.Last().Alpha = 0.5f;
                    m_ground.Last().Depth -= 1;
                    m_ground.Last().Position += new Vector2(10, 10);
                    deathZone = PhysicsObjectManager.CreatePhysicalRepresentation(
                        m_ground.Last().Position,
                        m_ground.Last().SurfaceScale, Category.Cat3, true);
                    deathZone.Rotation = m_ground.Last().Rotation;
                    deathZone.Static = true;
                }
            }
            m_connectionPoints = new List<PhysicalRepresentation>();
            for (int i = 0; i < 4; i++)
            {
                m_connectionPoints.Add(PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(0, 0, 10, 10), Category.Cat2, true));
                m_connectionPoints.Last().Sensor = true;
                m_connectionPoints.Last().Static = true;
            }
            // These are two tall static Cat2 walls just outside the restricted areas, each 5000
            // units taller than an area. Sensors ignore Cat2, so limbs can bump into the walls but
            // never weld to them.
            deathZone = PhysicsObjectManager.CreatePhysicalRepresentation(
                m_ground[1].Position + new Vector2(-m_ground[1].SurfaceScale.X, 0),
                m_ground[1].SurfaceScale + new Vector2(0, 5000), Category.Cat2, true);
            deathZone.Static = true;
            deathZone = PhysicsObjectManager.CreatePhysicalRepresentation(
                m_ground[2].Position + new Vector2(m_ground[2].SurfaceScale.X, 0),
                m_ground[2].SurfaceScale + new Vector2(0, 5000), Category.Cat2, true);
            deathZone.Static = true;
            // The default mode uses only the left side: the right restricted-area sprite is pushed
            // 5000 units down and its zone sensor is disabled.
            if (m_mode == default(GAME_MODES))
            {
                m_ground[2].Position += new Vector2(0, 5000);
                m_playerZones[1].Enabled = false;
            }
            InitBodies();

            // The spawn point is the current side's restricted area moved to Y = 0, with X pulled
            // 30% toward the centre. For example, turn 0 uses m_ground[1] at x = -1000, giving a
            // spawn point of (-700, 0). FullGenPlayer repeats this rule.
            Vector2 spawnPoint = m_ground[1 + m_turnNum % 2].Position;
            spawnPoint.Y = 0;
            spawnPoint.X *= 0.7f;
            if (m_mode == default(GAME_MODES))
            {
                spawnPoint = m_ground[1].Position;
                spawnPoint.Y = 0;
                spawnPoint.X *= 0.7f;
            }
            GeneratePlayer(spawnPoint);
            m_cam = spawnPoint;
            m_camVel = new Vector2(0, 0);
        }
        /// <summary>
        /// This resets the shared pool. It draws a fresh random permutation into m_randIndexes,
        /// sets the humanClean normal texture, generates the player shape definition, and prebuilds
        /// one disabled body parked 5000 units to the right and 1000 up. It must run before
        /// GetModel, because GetModel reads m_playerDef and m_bodyLibrary.
        /// </summary>
        public static void InitBodies()
        {
            m_randIndexes = new List<int>();
            List<int> ints = new List<int>();
            for (int i = 0; i <= MAX_RAND; i++)
            {
                ints.Add(i);
            }
            // Each pass takes a random element from the values not yet used and removes it from
            // them, so m_randIndexes ends up holding every value from 0 to MAX_RAND exactly once.
            for (int i = 0; i <= MAX_RAND; i++)
            {
                m_randIndexes.Add(ints[RandomGenConst.GetRandInt(0, ints.Count)]);
                ints.Remove(m_randIndexes.Last());
            }
            m_bodyIndex = 0;
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");
            m_playerDef = PhysicsShapeDefinition.Generate(1);
            m_bodyLibrary = new List<PhysicsShape>();
            
            for (int i = 0; i < 1; i++)
            {
                m_bodyLibrary.Add(new PhysicsShape(m_playerDef, false));

                for (int j = 0; j < m_bodyLibrary.Last().jointObjs.Count; j++)
                {
                    m_bodyLibrary.Last().jointObjs[j].Enabled = false;
                }
                for (int j = 0; j < m_bodyLibrary.Last().m_phyObjs.Count; j++)
                {
                    m_bodyLibrary.Last().m_phyObjs[j].Position += new Vector2(5000 + 200 * i, -1000);
                    m_bodyLibrary.Last().m_phyObjs[j].Enabled = false;
                }
            }
        }
        /// <summary>
        /// This hands out the next pooled body: every part is moved to pos and enabled, joints are
        /// enabled, and sensor sprites are set to half alpha. It then tops the pool up so one
        /// disabled spare exists past the new index. If the pool has run out, a new body is built
        /// and placed at pos directly, and its joints are not switched off. Either way m_bodyIndex
        /// advances, so every call returns a different body.
        /// </summary>
        public static PhysicsShape GetModel(Vector2 pos)
        {
            if (m_bodyLibrary.Count > m_bodyIndex)
            {
                PhysicsShape s = m_bodyLibrary[m_bodyIndex];
                m_bodyIndex++;
                for (int i = 0; i < s.m_phyObjs.Count; i++)
                {
                    // Every part gets the same position, pos, rather than keeping its layout
                    // offsets.
                    s.m_phyObjs[i].Position = pos;
                    s.m_phyObjs[i].Enabled = true;
                }
                for (int i = 0; i < s.jointObjs.Count; i++)
                {
                    s.jointObjs[i].Enabled = true;
                }
                for (int i = 0; i < s.sprites.Count; i++)
                {
                    if (s.m_phyObjs[i].Sensor)
                    {
                        s.sprites[i].Alpha = 0.5f;
                    }
                }
                // After taking a body, the index equals the pool count whenever this was the last
                // prebuilt body. The loop adds bodies until index m_bodyIndex exists, so the next
                // call takes the first branch.
                if (m_bodyLibrary.Count <= m_bodyIndex)
                {
                    while (m_bodyLibrary.Count <= m_bodyIndex)
                    {
                        m_bodyLibrary.Add(new PhysicsShape(m_playerDef, false));
                        for (int j = 0; j < m_bodyLibrary.Last().jointObjs.Count; j++)
                        {
                            m_bodyLibrary.Last().jointObjs[j].Enabled = false;
                        }
                        for (int j = 0; j < m_bodyLibrary.Last().m_phyObjs.Count; j++)
                        {
                            m_bodyLibrary.Last().m_phyObjs[j].Position += new Vector2(5000, -1000);
                            m_bodyLibrary.Last().m_phyObjs[j].Enabled = false;
                        }
                    }
                }
                return s;
            }
            m_bodyLibrary.Add(new PhysicsShape(m_playerDef, false));

            for (int j = 0; j < m_bodyLibrary.Last().m_phyObjs.Count; j++)
            {
                m_bodyLibrary.Last().m_phyObjs[j].Position += new Vector2(5000, -1000);
                m_bodyLibrary.Last().m_phyObjs[j].Position = pos;
            }
            m_bodyIndex++;
            return m_bodyLibrary.Last();

        }
        /// <summary>
        /// This builds the body for the current turn. It sets the music volume, makes a random
        /// display name and skin tone, takes a pooled body and dresses it, turns its sensor parts
        /// into grab circles linked to the button icons, adds joint stiffness, selects the first
        /// sensor, and resets the status panel. LockPlayer and FullGenPlayer rely on m_sensors,
        /// m_sensorSprites and m_activeSensor being rebuilt here.
        /// </summary>
        public void GeneratePlayer(Vector2 pos)
        {
            // The volume grows with the statue count and tops out at ten statues. With one statue
            // (the initial shape) it is 0.3 + 0.55 × 0.1 = 0.355; with ten or more it is 0.85.
            MusicPlayer.Mp3MusicPlayer.Volume = 0.3f + 0.55f*Math.Min(1, 0.1f * m_statues.Count);

            // The initials are random character codes counting from 65 ('A').
            string fullname = NameGenerator.GetFirstName((char)RandomGenConst.GetRandInt(65, 91)) + " " +
            NameGenerator.GetLastName((char)RandomGenConst.GetRandInt(65, 91));

            // Squaring and then inverting biases the blend weight toward 1, which favours the
            // lighter colour c1. For example, a draw of 0.5 becomes 0.25 and then 0.75, giving
            // 0.75 × c1 + 0.25 × c2.
            float rand = RandomGenConst.GetRand(0, 1);
            rand *= rand;
            rand = 1 - rand;

            Vector3 c1 = new Vector3(253 / 255.0f, 200 / 255.0f, 158 / 255.0f);
            Vector3 c2 = new Vector3(68 / 255.0f, 34 / 255.0f, 6 / 255.0f);

            Color c = new Color(c1 * rand + c2 * (1 - rand));

            m_isMale = true;
            if (m_isMale)
            {
                m_player = GetModel(pos);

                // A shared random depth shift of 0 to 4 moves this body's sprites as a group,
                // keeping its layers together relative to other bodies.
                float depthOff = RandomGenConst.GetRand(0, 4);
                for (int i = 0; i < m_player.sprites.Count; i++)
                {
                    m_player.sprites[i].Depth += depthOff;
                }
                // The trim colour and outfit come from the current player's lists. If that player
                // has no outfits, or the chosen one reports IsNil, a new OutfitDefinition(true) is
                // used instead.
                Color playerTrim = m_playerColors[m_playerNum];
                OutfitDefinition od = null;
                if (m_outfits[m_playerNum].Count != 0)
                {
                    od = m_outfits[m_playerNum][RandomGenConst.GetRandInt(0, m_outfits[m_playerNum].Count)];
                }
                if (od == null || od.IsNil)
                {
                    OutfitDefinition temp = new OutfitDefinition(true);
                    temp.ApplyToModel(m_player, c, playerTrim, false);
                }
                else
                {
                    od.ApplyToModel(m_player, c, playerTrim, false);
                }
            }


            m_sensors = new List<PhysicalRepresentation>();
            m_sensorSprites = new List<SpriteInstance>();

            // Every part ignores collisions with every other part of the same body, so the limbs
            // never push each other apart.
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                for (int j = 0; j < m_player.m_phyObjs.Count; j++)
                {
                    if (i != j)
                    {
                        m_player.m_phyObjs[i].GetGeom().IgnoreCollisionWith(m_player.m_phyObjs[j].GetGeom());
                    }
                }

                // Each sensor part is replaced by a radius-20 sensor circle at the position its
                // first connecting joint has in the definition, offset by pos. That joint is
                // removed and rebuilt as a revolute joint to the new circle, and the old object is
                // removed from physics. The new body needs its own collision ignores, and the loop
                // stops at the first matching joint.
                if (m_player.m_phyObjs[i].Sensor)
                {
                    for (int j = 0; j < m_player.jointObjs.Count; j++)
                    {
                        int defRadius = 20;
                        bool move = false;
                        PhysicalRepresentation pr = null;
                        if (m_player.jointObjs[j].BodyA == m_player.m_phyObjs[i].GetGeom())
                        {
                            move = true;
                            pr = PhysicsObjectManager.CreatePhysicalRepresentation(defRadius, m_playerDef.m_joints.m_pos[j] + pos,
                                Category.Cat1, true);


                            PhysicsObjectManager.GetSimulation().RemoveJoint(m_player.jointObjs[j]);
                            // The anchor is the new circle's centre, expressed in BodyB's local
                            // frame.
                            m_player.jointObjs[j] = JointFactory.CreateRevoluteJoint(pr.GetGeom(), m_player.jointObjs[j].BodyB, m_player.jointObjs[j].BodyB.GetLocalPoint(pr.GetGeom().Position));
                            PhysicsObjectManager.GetSimulation().AddJoint(m_player.jointObjs[j]);

                        }
                        else if (m_player.jointObjs[j].BodyB == m_player.m_phyObjs[i].GetGeom())
                        {
                            move = true;
                            pr = PhysicsObjectManager.CreatePhysicalRepresentation(defRadius, m_playerDef.m_joints.m_pos[j] + pos,
                                    Category.Cat1, true);

                            PhysicsObjectManager.GetSimulation().RemoveJoint(m_player.jointObjs[j]);
                            // The anchor passed here is the new circle's own centre, expressed in
                            // the circle's local frame.
                            m_player.jointObjs[j] = JointFactory.CreateRevoluteJoint(m_player.jointObjs[j].BodyA, pr.GetGeom(), pr.GetGeom().GetLocalPoint(pr.GetGeom().Position));
                            PhysicsObjectManager.GetSimulation().AddJoint(m_player.jointObjs[j]);

                        }
                        if (move)
                        {
                            pr.Sensor = true;
                            PhysicsObjectManager.RemoveObject(m_player.m_phyObjs[i]);
                            m_player.m_phyObjs[i] = pr;
                            m_player.sprites[i] = TextureContainer.GetSprite("images/whitecircle",
                                new Vector2(), m_player.sprites[i].Depth);
                            m_player.sprites[i].WidthScale = defRadius * 2;
                            m_player.offsets[i] = Vector2.Zero;

                            for (int k = 0; k < m_player.m_phyObjs.Count; k++)
                            {
                                if (i != k)
                                {
                                    m_player.m_phyObjs[i].GetGeom().IgnoreCollisionWith(m_player.m_phyObjs[k].GetGeom());
                                }
                            }
                            break;
                        }
                    }
                    // Every sensor part, replaced or not, gets the contact and separation handlers
                    // and a key in m_collidedFixtures. Its sprite depth is tied to the button with
                    // the same index, so a fifth sensor would index past the four buttons.
                    m_sensors.Add(m_player.m_phyObjs[i]);
                    m_player.m_phyObjs[i].SetCollisionHandler(OnSensorCollide);
                    m_player.m_phyObjs[i].SetSeparateHandler(OnSensorSeparate);
                    m_sensorSprites.Add(m_player.sprites[i]);
                    m_sensorSprites.Last().Depth = m_buttons[m_sensorSprites.Count - 1].Depth - 0.01f;
                    m_player.sprites[i].Alpha = 0.8f;
                    m_player.sprites[i].Color = Color.White;
                    m_collidedFixtures.Add(m_sensors.Last().GetGeom().FixtureList[0], new List<Fixture>());
                }
                m_player.sprites[i].FlatColor = false;
            }
            // Every revolute joint except the last gets a FrictionJoint with a maximum torque of
            // 8, which resists free swinging. The last joint is instead limited to ±0.5 radians.
            for (int i = 0; i < m_player.jointObjs.Count; i++)
            {
                if (m_player.jointObjs[i] is RevoluteJoint)
                {
                    if ((m_isMale && i < m_player.jointObjs.Count - 1) || (!m_isMale && i < m_player.jointObjs.Count - 2))
                    {
                        FrictionJoint fj = new FrictionJoint(m_player.jointObjs[i].BodyA, m_player.jointObjs[i].BodyB,
                            ((RevoluteJoint)m_player.jointObjs[i]).LocalAnchorA, ((RevoluteJoint)m_player.jointObjs[i]).LocalAnchorB);
                        fj.MaxTorque = 8;
                        PhysicsObjectManager.GetSimulation().AddJoint(fj);
                    }
                    else
                    {
                        ((RevoluteJoint)m_player.jointObjs[i]).LowerLimit = -0.5f;
                        ((RevoluteJoint)m_player.jointObjs[i]).UpperLimit = 0.5f;
                    }
                }



            }

            // Each turn starts with the first sensor selected but nothing welded, so HandleInput
            // applies the weaker 1000-scale impulse until a grab happens.
            m_activeSensor = m_sensors[0];
            m_sensorSprites[0].Color = Color.Red;



            m_status.Reset(m_statues.Count, fullname, "QEA", m_flags[m_playerNum]);

            // This is checked only while this screen is on top. A GameController is made for the
            // current player when there are more than two players, or when this controller setup
            // is not complete for a local turn. It is also made when there is more than one player
            // or controlNum0 is still unassigned. The instance is not kept.
            if (ScreenStorage.PeekScreen() == this)
            {
                if (m_playerCount > 2 || !((controlNum1 >= 0 || m_networkedPlayerNum >= 0) && controlNum0 >= 0 && IsLocalPlayer()))
                {
                    if (m_playerCount > 1 || controlNum0 < 0)
                    {
                        GameController gc = new GameController(m_tourneyNames[m_playerNum], IsLocalPlayer(), -2);
                    }
                }
            }

        }
        public int TimeLeft
        {
            get
            {
                return m_timer.Time;
            }
        }
        /// <summary>
        /// The default mode never runs the timer. Other modes run it when networked, after every
        /// player has had a turn, with more than two players, or in any mode except BASIC_MIN. For
        /// example, in a local two-player BASIC_MIN game, turns 0 and 1 are untimed and turn 2 is
        /// timed.
        /// </summary>
        public bool TimerCondition
        {
            get
            {
                if (m_mode != default(GAME_MODES))
                {
                    return m_networkedPlayerNum >= 0 || m_turnNum >= m_playerCount || m_playerCount > 2 || m_mode != GAME_MODES.BASIC_MIN;
                }
                return false;
            }
        }
        public void DrawTimer(TimeTracker gameTime)
        {
            if (TimerCondition)
            {
                m_timer.Draw(gameTime);
            }
        }
        private SpriteInstance m_goat;
        static private List<int> m_randIndexes;
        /// <summary>
        /// Draw also runs the end-turn bookkeeping: it measures the body against the line every
        /// frame and advances or clears m_iEndTimer, which the prompt text reads on the next frame.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_goat.Draw(gameTime);
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            // The light follows the camera, sitting 900 units right and 400 up from it, with the Y
            // sign flipped.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 140);
            m_light.Draw(gameTime);
            
            bool showStuff = ScreenStorage.PeekScreen() == this;
            m_line.SurfaceScale = new Vector2(976, 10);
            m_line.Position = new Vector2(0, -lastHeight);
            // Once the line rises above the top edge of the left restricted area, it is redrawn
            // 5000 wide and centred on the camera, so it stays visible wherever the player climbs.
            if (m_line.Position.Y < m_ground[1].Position.Y - m_ground[1].SurfaceScale.Y / 2)
            {
                m_line.Position = new Vector2(SceneRenderer.GetCameraPosition().X, -lastHeight);
                m_line.SurfaceScale = new Vector2(5000, 10);
            }
            m_line.Draw(gameTime);
            // Three passes draw each prompt. Pass 0 is small text whose grey level is the flicker
            // value times 0, which is black. Pass 1 is large text at the flicker grey level. Pass
            // 2 is a large, half-transparent black shadow offset by (10, 10). The depth 10 - i
            // sets their layering.
            for (int i = 0; i < 3; i++)
            {
                fonts f = fonts.Cheery;
                Vector2 off = new Vector2();
                float tempVal = TextDrawFlickerManager.GetVal();
                Color tempCol = new Color(tempVal * i, tempVal * i, tempVal * i);
                if (i == 1)
                    f = fonts.CheeryBig;
                if (i == 2)
                {
                    f = fonts.CheeryBig;
                    off = new Vector2(10, 10);
                    tempCol = Color.Black;
                    tempCol.A = 128;
                }
                if (m_mode == GAME_MODES.LONG_CLIMB)
                {
                    SceneRenderer.DrawStringCentered(f, " Get as high as you can!", SceneRenderer.GetCameraPosition() + new Vector2(0, -230) + off,
                        tempCol, 10 - i);
                }
                else if (m_mode != default(GAME_MODES))
                {
                    // After a second above the line, the prompt slides up over 3000 milliseconds
                    // of m_endTimer2. For example, at 1500 milliseconds the factor is 0.5, so the
                    // offset is -125.
                    if (m_iEndTimer > 1000 && IsLocalPlayer())
                    {
                        m_endTimer2 += gameTime.ElapsedMilli;
                        float factor = Math.Min(1, m_endTimer2 / 3000.0f);

                        SceneRenderer.DrawStringCentered(f, "Start to end turn", SceneRenderer.GetCameraPosition() + new Vector2(0, factor * (-250)) + off,
                            tempCol, 10 - i);
                    }
                    else if (m_statues.Count == 1)
                    {
                        SceneRenderer.DrawStringCentered(f, "Climb the goat!", SceneRenderer.GetCameraPosition() + new Vector2(0, -250) + off,
                            tempCol, 10 - i);
                    }
                    else if (m_statues.Count == 2)
                    {
                        SceneRenderer.DrawStringCentered(f, " Reach the TOP!", SceneRenderer.GetCameraPosition() + new Vector2(0, -250) + off,
                            tempCol, 10 - i);
                    }
                }
                else if (m_statues.Count >= 75)
                {
                    SceneRenderer.DrawStringCentered(f, "Max climbers reached", SceneRenderer.GetCameraPosition() + new Vector2(0, -200) + off,
                        tempCol, 10 - i);
                }
            }

            if (showStuff)
            {
                DrawTimer(gameTime);

                m_status.Draw(gameTime);
            }
            m_Bg.Draw(gameTime);

            // Both restricted areas take the current player's colour each frame, replacing the
            // lime and red set in the constructor.
            m_ground[1].Color = m_playerColors[m_playerNum];
            m_ground[2].Color = m_playerColors[m_playerNum];
            for (int j = 0; j < m_ground.Count; j++)
            {
                m_ground[j].Draw(gameTime);
            }
            // The live body stays visible under the pause menu. The statue loop starts at 1 and
            // draws only statues within 600 vertical units of the camera.
            if (ScreenStorage.PeekScreen() == this || ScreenStorage.PeekScreen() is PauseMenu)
            {
                m_player.Draw(gameTime);
            }

            for (int i = 1; i < m_statues.Count; i++)
            {
                if (Math.Abs(m_statues[i].sprites[0].Position.Y - SceneRenderer.GetCameraPosition().Y) < 600)
                {
                    m_statues[i].Draw(gameTime);
                }
            }

            if (showStuff)
            {
                for (int j = 0; j < m_sensors.Count; j++)
                {
                    m_buttons[j].Position = m_sensorSprites[j].Position;
                    m_buttons[j].Draw(gameTime);
                    // Only the active sensor's sprite is red. It gets a pulsing glow, a stick icon
                    // that fades in at 2 alpha per second and then grows from 32 to 38 wide, and a
                    // direction arrow.
                    if (m_sensorSprites[j].Color == Color.Red)
                    {
                        m_glow.Position = m_sensorSprites[j].Position;
                        m_glow.WidthScale = 170;
                        m_glow.Depth = m_sensorSprites[j].Depth - 1;
                        // This maps the flicker value from the range 0.8–1.0 onto an alpha of
                        // 0.5–1.0. For example, 0.9 gives 0.75.
                        m_glow.Alpha = 0.5f + 0.5f * ((TextDrawFlickerManager.GetVal() - 0.8f) / (0.2f));
                        m_glow.Draw(gameTime);


                        m_LS.Alpha += 2.0f * gameTime.FractionOfSecond;
                        m_LS.Position = m_glow.Position;
                        if (m_LS.Alpha < 1)
                        {
                            m_LS.WidthScale = 32;
                        }
                        else
                        {
                            m_LS.WidthScale += gameTime.FractionOfSecond * 16;
                            if (m_LS.WidthScale > 38)
                            {
                                m_LS.WidthScale = 38;
                            }
                        }
                        m_LS.Draw(gameTime);


                        // The controller is chosen the same way HandleInput chooses it. A remote
                        // player's turn uses the stick value received over the network.
                        int controlNum = controlNum0;
                        if (IsLocalPlayer() && m_playerCount == 2 && m_playerNum == 1)
                        {
                            controlNum = controlNum1;
                        }
                        Vector2 leftStick = new Vector2();
                        if (!IsLocalPlayer())
                        {
                            leftStick = m_networkedLeftStick;
                        }
                        else
                        {
                            leftStick = ControlManager.LeftStick(controlNum);
                        }
                        leftStick.Y = -leftStick.Y;
                        m_moveY = leftStick.Y;
                        // The arrow's source region is cut from the left according to how far the
                        // stick is pushed. At full length, X is about 91 and the width is 254 - 91
                        // + 15 = 178. At rest, X is 269 and the width is 0.
                        m_pointArrow.GetSpriteImage().X = (int)(91.2f + 177.8f * (1 - leftStick.Length()));
                        m_pointArrow.GetSpriteImage().Width = 254-m_pointArrow.GetSpriteImage().X+15;
                        m_pointArrow.RecalcTexCoordinates();
                        
                        m_pointArrow.FlatColor = true;
                        m_pointArrow.Color = Color.Black;
                        // The negative origin of a quarter width, together with a surface width of
                        // half the cut region, puts the arrow's base near the glow centre, so it
                        // points outward along the stick's angle.
                        m_pointArrow.Origin = new Vector2(-m_pointArrow.GetSpriteImage().Width / 4, 0);
                        m_pointArrow.SurfaceScale = new Vector2(m_pointArrow.GetSpriteImage().Width / 2, 22);
                        m_pointArrow.Position = m_glow.Position;
                        m_pointArrow.Depth = m_glow.Depth - 1;

                        m_pointArrow.Rotation = VectorTools.GetAngleFromVector(leftStick);
                        m_pointArrow.Alpha += 2.0f * gameTime.FractionOfSecond;
                        m_pointArrow.Draw(gameTime);
                    }
                }
            }
            
            float height = GetPlayerHeight();
            // The band between the line and the body's top is drawn only in timed modes other than
            // LONG_CLIMB. m_iEndTimer still accumulates in every mode whenever the body is above
            // the line, outside the zones and holding on.
            if (height > lastHeight && !m_inBadArea && m_welds.Count > 0)
            {
                m_aboveLine.Alpha = 0.3f;
                m_aboveLine.Position = m_line.Position;
                m_aboveLine.SurfaceScale = new Vector2(m_line.SurfaceScale.X, System.Math.Abs(height - lastHeight));
                m_aboveLine.Position -= new Vector2(0, m_aboveLine.SurfaceScale.Y / 2);
                m_aboveLine.Color = m_playerColors[m_playerNum];
                if(m_mode != GAME_MODES.LONG_CLIMB && m_mode != default(GAME_MODES))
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
        }
        /// <summary>
        /// This returns the highest top edge among the non-sensor parts, in up-positive units. Each
        /// fixture's AABB lower bound is its smallest physics Y, which is then negated and scaled
        /// by CONVERSION. If there are no non-sensor parts, the result stays at -1000.
        /// </summary>
        public float GetPlayerHeight()
        {
            float height = -1000;
            Transform f;
            AABB aabb;
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                if (!m_player.m_phyObjs[i].Sensor)
                {
                    m_player.m_phyObjs[i].GetGeom().GetTransform(out f);
                    m_player.m_phyObjs[i].GetFixtures()[0].Shape.ComputeAABB(out aabb, ref f, 0);
                    height = Math.Max(-aabb.LowerBound.Y * PhysicsObjectManager.CONVERSION, height);
                }
            }
            return height;
        }
        /// <summary>
        /// This ends a turn by freezing the body. It takes the next pooled body as a new statue,
        /// removes the live body's joints, copies each part's position and rotation onto the statue
        /// as static Cat3, hands over the sprites and stickers, and releases all welds. If the
        /// frozen body ends higher than lastHeight, play passes to the next player; otherwise the
        /// current player loses. Both paths start a new turn.
        /// </summary>
        public void LockPlayer()
        {
            SendTurnMessage();
            bool doExtend = false;
            if (m_isMale)
            {
                // The statue comes from the same pool as player bodies, so its parts line up index
                // for index with m_player's parts.
                m_statues.Add(GetModel(new Vector2(-5000, 1000)));
            }
            for (int i = 0; i < m_player.jointObjs.Count; i++)
            {
                m_player.jointObjs[i].Enabled = false;
                PhysicsObjectManager.GetSimulation().RemoveJoint(m_player.jointObjs[i]);
            }
            float minSens = GetPlayerHeight();
            for (int i = 0; i < m_player.m_phyObjs.Count; i++)
            {
                m_player.m_phyObjs[i].Enabled = false;
                m_statues.Last().m_phyObjs[i].Position = m_player.m_phyObjs[i].Position;
                m_statues.Last().m_phyObjs[i].Rotation = m_player.m_phyObjs[i].Rotation;
                m_statues.Last().m_phyObjs[i].Static = true;
                m_statues.Last().m_phyObjs[i].CollisionCategory = FarseerPhysics.Dynamics.Category.Cat3;
                m_statues.Last().sprites[i] = m_player.sprites[i];
                PhysicsObjectManager.RemoveObject(m_player.m_phyObjs[i]);
            }

            m_statues.Last().MoveStickers(m_player);
            for (int i = 0; i < m_welds.Count; i++)
            {
                m_welds[i].Enabled = false;
                PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[i]);
            }
            m_welds.Clear();

            for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
            {
                if (!m_statues.Last().m_phyObjs[i].Static)
                {
                    m_statues.Last().m_phyObjs[i].Static = true;
                }
                // The statue's sensor limbs are disabled and hidden, so later climbers grab only
                // its solid parts.
                if (m_statues.Last().m_phyObjs[i].Sensor)
                {
                    m_statues.Last().m_phyObjs[i].Enabled = false;
                    m_statues.Last().sprites[i].Alpha = 0;
                }
                // minSens becomes the larger of the body's physics height and the highest statue
                // sprite, using -Y as up.
                minSens = Math.Max(-m_statues.Last().sprites[i].Position.Y, minSens);
            }
            // For example, with lastHeight 200 and a result of 250, the turn counts as a success,
            // and outside the default mode lastHeight becomes 250.
            doExtend = minSens > lastHeight;
            if (doExtend && m_mode != default(GAME_MODES))
            {
                lastHeight = minSens;
            }

            // When a turn fails, m_playerNum is left unchanged. If Lose removes that player from a
            // game of three or more, the same index now points to the next player.
            if (!doExtend)
            {
                int oldPlayerNum = m_playerNum;
                Lose(oldPlayerNum);
                m_turnNum++;
            }
            else
            {
                m_playerNum++;
                m_turnNum++;
            }
            // The wrap uses the colour count, which Lose keeps equal to the name count. For
            // example, with three players left, index 3 wraps to 0.
            if (m_playerNum >= m_playerColors.Count)
            {
                m_playerNum = 0;
            }
            FullGenPlayer();
        }
        /// <summary>
        /// With more than two players, the loser is removed from all five parallel lists, and
        /// m_playerNum wraps to 0 if it now runs past the end. With two or fewer players, the game
        /// ends and the other player wins; for example, if player 0 loses, the winner is 1.
        /// </summary>
        public void Lose(int player)
        {
            if (m_playerNames.Count > 2)
            {
                m_playerColors.RemoveAt(player);
                m_playerNames.RemoveAt(player);
                m_flags.RemoveAt(player);
                m_outfits.RemoveAt(player);
                m_tourneyNames.RemoveAt(player);
                if (m_playerNum >= m_playerNames.Count)
                {
                    m_playerNum = 0;
                }
            }
            else
            {
                GameOverSpawn(1 - player);
            }

        }
        /// <summary>
        /// This starts the next turn. It clears the selection, picks the spawn side by turn parity
        /// (always the left side in the default mode), drops stale contacts before building the new
        /// body, flips the arrow, and restarts the turn timer except in FIVE_MIN mode, whose single
        /// clock keeps running.
        /// </summary>
        public void FullGenPlayer()
        {
            m_activeSensor = null;
            Vector2 spawnPoint = m_ground[1 + m_turnNum % 2].Position;
            spawnPoint.Y = 0;
            spawnPoint.X *= 0.7f;
            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            if (m_mode == default(GAME_MODES))
            {
                spawnPoint = m_ground[1].Position;
                spawnPoint.Y = 0;
                spawnPoint.X *= 0.7f;
            }

            GeneratePlayer(spawnPoint);

            m_arrow.Mirrored = !m_arrow.Mirrored;
            m_arrow.RecalcTexCoordinates();
            m_arrow.Alpha = 1;
            if (m_mode != GAME_MODES.FIVE_MIN)
            {
                m_timer.Reset(TURN_TIME);
            }
        }
        /// <summary>
        /// This pops every screen above this one before the game-over screen opens. The winner
        /// positions are the statues that each set a new top, in order; smaller Y is higher. For
        /// example, statue Ys of 300, 100, 200 and 50 give [300, 100, 50].
        /// </summary>
        public void GameOverSpawn(int winner)
        {
            while(ScreenStorage.PeekScreen() != this)
            {
                ScreenStorage.PopScreen("");
            }
            List<Vector2> winnerPositions = new List<Vector2>();
            for(int i = 0; i < m_statues.Count; i++)
            {
                if(winnerPositions.Count == 0 || m_statues[i].sprites[0].Position.Y < winnerPositions.Last().Y)
                {
                    winnerPositions.Add(m_statues[i].sprites[0].Position);
                }
            }
            // The model shown is the last statue if any turn was frozen; otherwise it is the live
            // body.
            new GameOver(winner,m_line.Position.Y,winnerPositions, m_playerNames, m_networkedPlayerNum >= 0, m_mode,
                m_statues.Count > 1 ? m_statues.Last() : m_player, new RoundOptions(), true, true, 8, true, 0, null);
        }
        /// <summary>
        /// This selects or deselects sensor limb i. Selecting a different limb turns the old one
        /// white and the new one red, then releases the new one's weld so it can move. Selecting
        /// the active limb again releases its weld and clears the selection. m_activeSensor is
        /// never null when the weld loop reads it: it is either the already-active sensor or was
        /// just set. The stick icon and arrow are made transparent so they fade in again.
        /// </summary>
        public void SetHandle(int i)
        {
            m_LS.Alpha = 0;
            m_pointArrow.Alpha = 0;
            bool alreadyActive = m_sensors[i] == m_activeSensor;
            
            if (!alreadyActive)
            {

                if (m_activeSensor == null)
                {
                    m_activeSensor = m_sensors[i];
                    m_sensorSprites[i].Color = Color.Red;
                }
                else
                {
                    for (int j = 0; j < m_sensors.Count; j++)
                    {
                        if (m_sensors[j] == m_activeSensor)
                        {
                            m_sensorSprites[j].Color = Color.White;
                            m_activeSensor = m_sensors[i];
                            m_sensorSprites[i].Color = Color.Red;
                            break;
                        }
                    }
                }

            }

            // The loop runs backward because it removes entries as it goes. Matching on BodyA
            // works because WeldJoint always puts the sensor's body first.
            for (int j = m_welds.Count - 1; j >= 0; j--)
            {
                if (m_welds[j].BodyA == m_activeSensor.GetGeom())
                {
                    m_welds[j].Enabled = false;
                    PhysicsObjectManager.GetSimulation().RemoveJoint(m_welds[j]);
                    m_welds.RemoveAt(j);
                    if (m_activeSensor != null)
                    {
                        m_activeSensor.Position = m_activeSensor.Position;
                    }
                }

            }

            if (alreadyActive)
            {
                for (int j = 0; j < m_sensors.Count; j++)
                {
                    if (m_sensors[j] == m_activeSensor)
                    {
                        m_sensorSprites[j].Color = Color.White;
                        break;
                    }
                }
                m_activeSensor = null;
            }
        }
        /// <summary>
        /// A focus return carrying "0" to "3" stores that controller index: in a local two-player
        /// game it goes to whichever player is on turn, otherwise to controlNum0, and a networked
        /// game sets both fields. "FAIL" sets the time to -1000, which fails Update's Time &gt;
        /// -1000 check, so when the timer completes the turn ends on the losing branch (except in
        /// LONG_CLIMB).
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
           
            int cnum = -1;
            base.OnRegainFocus(applicatorInfo);
            if (applicatorInfo == "0")
            {
                cnum = 0;
            }
            if (applicatorInfo == "1")
            {
                cnum = 1;
            }
            if (applicatorInfo == "2")
            {
                cnum = 2;
            }
            if (applicatorInfo == "3")
            {
                cnum = 3;
            }
            if (cnum >= 0)
            {
                if (m_playerCount == 2)
                {
                    if (m_playerNum == 0)
                    {
                        controlNum0 = cnum;
                    }
                    else
                    {
                        controlNum1 = cnum;
                    }
                }
                else
                {
                    controlNum0 = cnum;
                }
                if(m_networkedPlayerNum >= 0)
                {
                    controlNum0 = cnum;
                    controlNum1 = cnum;
                }
            }
            if (applicatorInfo == "FAIL")
            {
                m_timer.Reset(-1000);
            }
            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new Screens.Menus.TopMenu();
            }
        }
        /// <summary>
        /// This runs only for the local player's controller. Start ends the turn under the same
        /// conditions Draw uses for the prompt; Back or a disconnected controller opens the pause
        /// menu. A limb stays selected only while its button is held: releasing the button
        /// deselects it through SetHandle, and pressing a button (or holding one while nothing is
        /// selected) selects that limb.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {

            int runNum = controlNum0;
            if (IsLocalPlayer())
            {
                if (m_playerCount == 2 && m_playerNum == 1)
                {
                    runNum = controlNum1;
                }

                if (ControlManager.PressedButton(runNum, Buttons.Start))
                {
                    if (m_mode != GAME_MODES.LONG_CLIMB)
                    {
                        // Outside the default mode, Start needs at least one weld. In the default
                        // mode it is refused once there are 75 statues, matching the "Max climbers
                        // reached" text.
                        if (m_mode != default(GAME_MODES) || m_statues.Count < 75)
                        {
                            float height = GetPlayerHeight();
                            if (height > lastHeight && !m_inBadArea)
                            {
                                if (m_mode == default(GAME_MODES) || m_welds.Count > 0)
                                {
                                    LockPlayer();
                                }
                            }
                        }
                    }

                }
                if (ControlManager.PressedBackButton(runNum) || !ControlManager.ControlConn(runNum))
                {
                    new PauseMenu(runNum, m_networkedPlayerNum >= 0, this);
                }
                if (m_activeSensor != null)
                {
                    for (int j = 0; j < m_buttonHooks.Count; j++)
                    {
                        if (m_sensors[j] == m_activeSensor)
                        {
                            if (!ControlManager.HoldingButton(runNum, m_buttonHooks[j]))
                            {
                                SetHandle(j);
                            }
                        }
                    }
                }
                // This loop indexes m_sensors by the four button hooks, so it relies on the body
                // having exactly four sensors.
                for (int j = 0; j < m_buttonHooks.Count; j++)
                {
                    if (ControlManager.PressedButton(runNum, m_buttonHooks[j]) || (ControlManager.HoldingButton(runNum, m_buttonHooks[j]) && m_activeSensor == null))
                    {
                        if (m_sensors[j] != m_activeSensor)
                        {
                            SetHandle(j);
                        }
                    }
                }
            }
            else if(controlNum0 >= 0)
            {
                if (ControlManager.PressedBackButton(controlNum0) || !ControlManager.ControlConn(controlNum0))
                {
                    new PauseMenu(controlNum0, m_networkedPlayerNum >= 0, this);
                }
            }
            
            // A welded body moves its active limb with ten times the impulse of a free-falling
            // one. For example, a full stick held for 1/60 s gives about 167 versus about 17.
            if (CanMove())
            {
                Vector2 leftStick = new Vector2();
                if (!IsLocalPlayer())
                {
                    leftStick = m_networkedLeftStick;
                }
                else
                {
                    leftStick = ControlManager.LeftStick(runNum);
                }
                leftStick.Y = -leftStick.Y;
                m_moveY = leftStick.Y;
                m_activeSensor.ApplyImpulse(10000 * leftStick * gameTime.FractionOfSecond);
            }
            else if (m_activeSensor != null)
            {
                Vector2 leftStick = new Vector2();
                if (!IsLocalPlayer())
                {
                    leftStick = m_networkedLeftStick;
                }
                else
                {
                    leftStick = ControlManager.LeftStick(runNum);
                }
                leftStick.Y = -leftStick.Y;
                m_activeSensor.ApplyImpulse(1000 * leftStick * gameTime.FractionOfSecond);
            }

        }
        public bool IsLocalPlayer()
        {
            return m_networkedPlayerNum < 0 || m_networkedPlayerNum == m_playerNum;
        }
        public bool CanMove()
        {
            return m_welds.Count > 0 && m_activeSensor != null;
        }
        /// <summary>
        /// Anchor i is moved onto sensor i, and a revolute joint is created with the sensor as
        /// BodyA, pinned at the sensor's world centre. HasWeld and SetHandle find welds through
        /// that BodyA.
        /// </summary>
        public void WeldJoint(int i)
        {
            m_connectionPoints[i].Position = m_sensors[i].Position;
            m_welds.Add(JointFactory.CreateRevoluteJoint(PhysicsObjectManager.GetSimulation(), m_sensors[i].GetGeom(), m_connectionPoints[i].GetGeom(),
                m_connectionPoints[i].GetGeom().GetLocalPoint(m_sensors[i].GetGeom().WorldCenter)));
        }
        /// <summary>
        /// This resets the remote stick and both network counters to 70000 at every turn change, so
        /// a remote turn cannot end at once on stale values.
        /// </summary>
        public void SendTurnMessage()
        {
            m_networkedLeftStick = new Vector2();
            m_lastNetTimeReadNorm = 70000;
            m_lastNetTimeReadState = 70000;
        }
        float m_moveY;
        private List<float> m_randLib;
        private int m_randInd = 0;
        private SpriteInstance m_pointArrow;
        private int m_endTimer2;
        /// <summary>
        /// This cycles through m_randLib, incrementing before the read, so the first call uses
        /// entry 1, and the index wraps after entry 99. For example, the range 1500–3500 with a
        /// stored value of 0.25 gives 2000.
        /// </summary>
        public float GetPsuedoRand(float min, float max)
        {
            m_randInd++;
            if (m_randInd >= m_randLib.Count)
            {
                m_randInd = 0;
            }
            return min + (max - min) * m_randLib[m_randInd];
        }
        /// <summary>
        /// The value is floored, so the result stays below max whenever the stored value is below
        /// 1. For example, the range 0–7 with 0.99 gives 6, a valid index into the seven grunts.
        /// </summary>
        public int GetPsuedoRandInt(int min, int max)
        {
            m_randInd++;
            if (m_randInd >= m_randLib.Count)
            {
                m_randInd = 0;
            }
            return min + (int)Math.Floor((max - min) * m_randLib[m_randInd]);
        }
        /// <summary>
        /// Each frame, this steps physics (which fires the contact handlers and sets m_inBadArea),
        /// plays grunts, and turns recorded sensor contacts into welds for the local player. It
        /// then updates the timer and statues, ends the turn when time is up, and moves the camera
        /// with a clamped, damped follow.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            m_inBadArea = false;
            PhysicsObjectManager.Update(gameTime, 1);
            m_iGruntTimer += gameTime.ElapsedMilli;
            // A grunt needs a held limb and a stick pushed past half in the negative-Y direction
            // the impulse uses. The first part must also be moving faster than 500 in that
            // direction, and the randomised wait must have passed.
            if (m_activeSensor != null && m_welds.Count > 0 && m_moveY < -0.5f && m_player.m_phyObjs[0].Velocity.Y < -500 &&
                m_iGruntTimer > m_iGruntWait)
            {
                m_iGruntTimer = 0;
                m_iGruntWait = GetPsuedoRandInt(1500, 3500);
                SoundManager.AddSoundToPlay(m_grunts[GetPsuedoRandInt(0, m_grunts.Count)], 1, 0, SoundManager.SOUND_TYPE.NON_POSITIONAL);
            }
            if (IsLocalPlayer())
            {
                // Contacts recorded by OnSensorCollide are replayed every frame until they
                // separate. A limb that is deselected while still touching something therefore
                // welds again on the next frame.
                for (int i = 0; i < m_sensors.Count; i++)
                {
                    List<FarseerPhysics.Dynamics.Fixture> collidedFixtures = m_collidedFixtures[m_sensors[i].GetFixtures()[0]];
                    for (int j = 0; j < collidedFixtures.Count; j++)
                    {
                        SensorApplication(m_sensors[i].GetFixtures()[0], collidedFixtures[j]);
                    }
                }
            }
            m_Bg.Update(gameTime);
            m_player.Update(gameTime);
            if (TimerCondition)
            {
                m_timer.Update(gameTime);
            }
            m_status.Update(gameTime);

            for (int i = 0; i < m_statues.Count - 1; i++)
            {
                if (Math.Abs(m_statues[i].sprites[0].Position.Y - SceneRenderer.GetCameraPosition().Y) < 600)
                {
                    m_statues[i].UpdateStickerState(gameTime);
                }
            }
            m_statues.Last().Update(gameTime);

            if ((m_timer.Complete() && IsLocalPlayer()) || (!IsLocalPlayer() && m_lastNetTimeReadNorm <= 0))
            {
                // The && terms bind first, so LONG_CLIMB always locks the body. Other modes lock
                // only when the body is outside the zones, holding on, and the time has not been
                // forced to -1000; otherwise the body is removed and the player loses.
                if (!m_inBadArea && m_welds.Count > 0 && m_timer.Time > -1000 || m_mode == GAME_MODES.LONG_CLIMB)
                {
                    LockPlayer();
                    if (m_mode == GAME_MODES.LONG_CLIMB)
                    {
                        m_timer.Time = 0;
                    }
                }
                else
                {
                    SendTurnMessage();
                    for (int i = 0; i < m_player.jointObjs.Count; i++)
                    {
                        m_player.jointObjs[i].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_player.jointObjs[i]);
                    }
                    for (int i = 0; i < m_player.m_phyObjs.Count; i++)
                    {
                        m_player.m_phyObjs[i].Enabled = false;
                        PhysicsObjectManager.RemoveObject(m_player.m_phyObjs[i]);
                    }
                    if (m_playerCount > 2)
                    {
                        m_welds.Clear();
                    }
                    Lose(m_playerNum);
                    FullGenPlayer();
                }
            }
            // The camera limits sit half a screen inside the outer edges of the restricted areas,
            // so the view never goes past them. maxOut caps Y at 300, which keeps the view from
            // going below that level.
            float leftCheck = m_ground[1].Position.X - m_ground[1].SurfaceScale.X / 2 + SceneRenderer.GetScreenDim().X / 2;
            float rightCheck = m_ground[2].Position.X + m_ground[2].SurfaceScale.X / 2 - SceneRenderer.GetScreenDim().X / 2;
            float maxOut = 300;
            Vector2 t = m_player.sprites[0].Position;
            t.X = t.X * 0.7f;
            t.X = Math.Max(leftCheck, t.X);
            t.X = Math.Min(rightCheck, t.X);
            t.Y = Math.Min(t.Y, maxOut);
            if ((m_cam - t).Length() > 0)
            {


                // The pull toward the target grows with distance but is at least 2000 per second
                // squared. For example, a distance of 1000 gives 4000, while under 30 units it
                // equals the distance itself (20 gives 20), so the camera settles instead of
                // overshooting.
                float camVelAfterStop = Math.Max(2000, 4 * (m_cam - t).Length());
                if ((m_cam - t).Length() < 30)
                {
                    camVelAfterStop = (m_cam - t).Length();
                }
                // A constant 800 per second squared of drag acts against the current camera
                // velocity before the pull is added.
                if (m_camVel.Length() > 0)
                {
                    float stopCam = 800;
                    m_camVel -= gameTime.FractionOfSecond * Vector2.Normalize(m_camVel) * stopCam;
                }
                m_camVel += camVelAfterStop * Vector2.Normalize(t - m_cam) * gameTime.FractionOfSecond;
                // If the velocity points away from the target on either axis and differs from the
                // offset by more than 300, the pull is applied a second time so the camera turns
                // around faster.
                if (Math.Sign(m_camVel.X) != System.Math.Sign((t - m_cam).X) || Math.Sign(m_camVel.Y) != System.Math.Sign((t - m_cam).Y))
                {
                    if ((m_camVel - (t - m_cam)).Length() > 300)
                    {
                        m_camVel += camVelAfterStop * Vector2.Normalize(t - m_cam) * gameTime.FractionOfSecond;
                    }

                }
                
            }
            m_cam += m_camVel * gameTime.FractionOfSecond;
            m_cam.X = Math.Max(leftCheck, m_cam.X);
            m_cam.X = Math.Min(rightCheck, m_cam.X);
            m_cam.Y = Math.Min(m_cam.Y, maxOut);
            // A velocity pushing into a limit is zeroed, so the camera does not build up speed
            // while pinned there.
            if (m_cam.X == leftCheck && m_camVel.X < 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.X == rightCheck && m_camVel.X > 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.Y == maxOut && m_camVel.Y > 0)
            {
                m_camVel.Y = 0;
            }

            if (ScreenStorage.PeekScreen() == this)
            {
                if (m_cameraDrunk)
                {
                    SceneRenderer.MoveCamera(m_cam, 0, 1);
                }
                else
                {
                    SceneRenderer.MoveCamera(t, 0, 1);
                }
            }
        }

        /// <summary>
        /// The handler is installed on the zone sensors, so f1 is the zone. Any non-static body
        /// inside raises the flag, and returning false stops the contact from pushing anything.
        /// </summary>
        public bool OnSpawnCollide(Fixture f1, Fixture f2, Contact c)
        {
            if (f1.IsSensor && !f2.Body.IsStatic)
            {

                m_inBadArea = true;

            }
            return false;
        }

        public bool HasWeld(PhysicalRepresentation r)
        {
            for (int i = 0; i < m_welds.Count; i++)
            {
                if (m_welds[i].BodyA == r.GetGeom())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This records the touching fixture f2 under sensor fixture f1. Cat2 walls and anchors,
        /// and other sensors, are skipped, and so are duplicates. Returning true keeps the contact.
        /// The indexer throws if f1 was not registered by GeneratePlayer.
        /// </summary>
        public bool OnSensorCollide(Fixture f1, Fixture f2, Contact c)
        {
            if (f2.CollisionCategories != Category.Cat2 && !f2.IsSensor && !m_collidedFixtures[f1].Contains(f2))
            {

                m_collidedFixtures[f1].Add(f2);

            }
            return true;

        }
        public void OnSensorSeparate(Fixture f1, Fixture f2)
        {
            if (m_collidedFixtures[f1].Contains(f2))
            {
                m_collidedFixtures[f1].Remove(f2);
            }

        }
        /// <summary>
        /// This welds a sensor limb when it touches a solid, non-Cat2 fixture, unless that limb is
        /// the active one or is already welded. Touching Cat3 (statues and LONG_CLIMB blocks) plays
        /// a slap. The vibration strength is the limb's speed divided by 2000, capped at 0.25; for
        /// example, a speed of 300 gives 0.15. The limb's sprite turns lime to show the grab.
        /// </summary>
        public void SensorApplication(Fixture f1, Fixture f2)
        {
            if ((f1.IsSensor && !f2.IsSensor && f2.CollisionCategories != Category.Cat2) ||
                    (f2.IsSensor && !f1.IsSensor && f1.CollisionCategories != Category.Cat2))
            {
                for (int k = 0; k < m_sensors.Count; k++)
                {
                    if ((m_sensors[k].GetGeom() == f1.Body && m_activeSensor != m_sensors[k]) ||
                        (m_sensors[k].GetGeom() == f2.Body && m_activeSensor != m_sensors[k]))
                    {
                        int i = k;
                        if (!HasWeld(m_sensors[i]))
                        {
                            WeldJoint(i);
                            if (f1.CollisionCategories == Category.Cat3 || f2.CollisionCategories == Category.Cat3)
                            {
                                SoundManager.AddSoundToPlay(m_slaps[GetPsuedoRandInt(0, m_slaps.Count)], 1, 0, SoundManager.SOUND_TYPE.NON_POSITIONAL);
                            }
                            if (IsLocalPlayer())
                            {
                                int controlNum = controlNum0;
                                if (m_playerCount == 2 && m_playerNum == 1)
                                {
                                    controlNum = controlNum1;
                                }
                                
                                ControlManager.SetVibration(controlNum, Math.Min(0.25f, m_sensors[i].Velocity.Length()/2000));
                            }
                            m_sensorSprites[i].Color = Color.Lime;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// RoundTimer calls this back. It plays a random slap, passing -1 where the other slap and
        /// grunt calls pass 0.
        /// </summary>
        public void PlayTimer()
        {
            SoundManager.AddSoundToPlay(m_slaps[GetPsuedoRandInt(0, m_slaps.Count)], 1, -1, SoundManager.SOUND_TYPE.NON_POSITIONAL);
        }
    }
}
