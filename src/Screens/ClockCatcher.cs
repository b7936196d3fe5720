/*
 * Runs a two-player minigame in which players race to touch a randomly placed clock, scoring a
 * point per touch until one reaches SCORE_LIMIT. ClockCatcher keeps a single current Clock,
 * created by SpawnClock with OnClockCollide as its collision handler. That handler disables the
 * caught clock, bursts particles, spawns the replacement and raises the catcher's score. Draw
 * spawns the first clock about 100 ms in, then renders the scene and the per-player score
 * counters. HandleInput offers restart or menu once someone has won, while Update steps physics,
 * pushes players with wind and fixes the camera. OnRegainFocus fills control slots marked -2 with
 * the value a child screen hands back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Joints;
using TormeBex;
using Enviroment;
using PhysicsHandler;
using GameComponents;
using Renderer;
using MusicPlayer;
using MathTools;
using Steamworks;

namespace Screens
{
    /// <summary>
    /// One collectible clock: a static sensor circle for collision plus a gem sprite with a colored
    /// band and a swinging bell drawn on top.
    /// </summary>
    class Clock
    {
        PhysicalRepresentation m_orb;
        SpriteInstance m_spr;

        SpriteInstance m_band;
        SpriteInstance m_ding1, m_ding2;
        /// <summary>
        /// Milliseconds of animation time that drive the bell swing; it starts at a random value so
        /// separate clocks swing out of phase.
        /// </summary>
        int m_timer;
        public Clock(Vector2 pos, int radius, OnCollisionEventHandler handler)
        {
            m_timer = RandomGenOther.GetRandInt(0, 19000);
            // Category.Cat1 keeps the clock apart from the players, who are put in Cat2 by
            // ClockCatcher.
            m_orb = PhysicsObjectManager.CreatePhysicalRepresentation(radius, pos, Category.Cat1, true);
            // As a sensor the clock reports touches through the handler without pushing players
            // away; OnClockCollide relies on this to tell which fixture is the clock.
            m_orb.Sensor = true;
            m_orb.Static = true;
            m_orb.SetCollisionHandler(handler);

            Color clockColor = new Color(RandomGenOther.GetRand(0f,1f), RandomGenOther.GetRand(0f,1f), RandomGenOther.GetRand(0f,1f));

            // The gem texture page is shared, so its normal and specular maps are set again on
            // every construction before the sprite is taken from it.
            TextureContainer.GetPage("images/gem").NormTex = TextureContainer.GetTexture("images/gemnorm");
            TextureContainer.GetPage("images/gem").SpecTex = TextureContainer.GetTexture("images/blacksquare");

            m_spr = TextureContainer.GetSprite("images/gem", new Rectangle(113,6,82,82));
            // Scaled to the diameter, so the sprite covers the physics circle.
            m_spr.WidthScale = radius*2;

            // The random depth offset of 0 to 1 above the gem gives each clock's band its own
            // layering.
            m_band = TextureContainer.GetSprite("images/humanClean", new Rectangle(903, 181, 100, 25), new Vector2(0, 34), m_spr.Depth + RandomGenOther.GetRand(0f,1f));
            m_band.WidthScale = radius * 2;
            m_band.Color = clockColor;
            // The bell is drawn just above the band and a black copy just below it; the copy is
            // 1.2 times wider, so it shows as a dark outline around the bell.
            m_ding1 = TextureContainer.GetSprite("images/humanClean", new Rectangle(407, 21, 46, 40), new Vector2(0, 34), m_band.Depth + RandomGenOther.GetRand(0f, .01f));
            m_ding1.WidthScale = radius;
            m_ding1.Color = clockColor;

            m_ding2 = TextureContainer.GetSprite("images/humanClean", new Rectangle(407, 21, 46, 40), new Vector2(0, 34), m_band.Depth - RandomGenOther.GetRand(0f, .01f));
            m_ding2.FlatColor = true;
            m_ding2.WidthScale = m_ding1.WidthScale * 1.2f;
            m_ding2.Color = Color.Black;

            // Both bell sprites share this origin, so they rotate about the same point and the
            // outline stays aligned.
            m_ding1.Origin = new Vector2(0, -m_ding1.WidthScale / 4);
            m_ding2.Origin = m_ding1.Origin;

        }
        public void Draw(TimeTracker gameTime)
        {
            // Advances the swing timer, then positions each part relative to the one before it:
            // orb, gem, band, bell.
            m_timer += gameTime.ElapsedMilli;
            // Once the clock has been caught and disabled, it rises at 1000 units per second;
            // above y = -400 the gem fades at 2 alpha per second, so it vanishes within half a
            // second from full alpha.
            if (!m_orb.Enabled)
            {
                m_orb.Position -= new Vector2(0, gameTime.FractionOfSecond)*1000;
                if (m_orb.Position.Y < -400)
                {
                    m_spr.Alpha -= gameTime.FractionOfSecond * 2;
                    if (m_spr.Alpha <= 0)
                    {
                        m_orb.Enabled = false;
                    }
                }
            }
            m_spr.Position = m_orb.Position;
            m_spr.Draw(gameTime);

            // Band sits half a radius below the gem center (WidthScale is the diameter, so /4
            // gives r/2); for radius 40 that is 20 units down.
            m_band.Position = m_spr.Position + new Vector2(0, m_band.WidthScale/4);
            m_band.Draw(gameTime);

            // Swings between -1 and 1 radian; with the /400 divisor a full swing cycle takes about
            // 2513 ms.
            m_ding1.Rotation = (float)Math.Sin(m_timer / 400f);
            m_ding2.Rotation = m_ding1.Rotation;
            // The bell hangs a quarter radius below the band, 10 more units for radius 40.
            m_ding1.Position = m_band.Position + new Vector2(0, m_band.WidthScale / 8);
            m_ding1.Draw(gameTime);
            m_ding2.Position = m_ding1.Position;
            m_ding2.Draw(gameTime);
        }
        public PhysicalRepresentation Obj
        {
            get { return m_orb; }
        }
        public SpriteInstance Sprite
        {
            get { return m_spr; }
        }
    }
    /// <summary>
    /// Screen for the clock-catching round; players, shapes, scores and counter sprites are indexed
    /// per player, with two players created in the constructor.
    /// </summary>
    class ClockCatcher:Screen
    {
        List<PlayerController> m_player;
        List<PhysicsShape> m_playerShape;
        PhysicsShapeDefinition m_playerDef;
        List<SpriteInstance> m_ground;
        SpriteInstance m_bg;
        RenderLight m_light;
        List<List<OutfitDefinition>> m_outfits;

        /// <summary>
        /// Points needed to win, and also the number of counter sprites drawn per player.
        /// </summary>
        const int SCORE_LIMIT = 10;

        Enviroment.Enviroment m_env;
        GameComponents.RoundOptions m_roundOptions;
        /// <summary>
        /// The only live clock; SpawnClock replaces it, so the previous one stops being drawn or
        /// tested.
        /// </summary>
        Clock m_clock;

        List<int> m_scores;

        /// <summary>
        /// Per-player control assignment; -2 marks a slot still waiting for a controller to be
        /// chosen.
        /// </summary>
        List<int> m_playerControlSettings;

        SoundEffect m_sfx;
        /// <summary>
        /// Builds the arena, physics world and two players; the clock is not created here but on
        /// the first Draw after 100 ms.
        /// </summary>
        public ClockCatcher(List<List<OutfitDefinition>> outfits, RoundOptions roundOptions, List<int> controls)
            : base(false, false, false)
        {
            m_sfx = SoundManager.GetSoundEffect("sfx/coins");
            m_scores = new List<int>();
            m_lastClock = new Vector2(0,0);
            List<Color> playerColors = new List<Color>();
            playerColors.Add(Color.Lime);
            playerColors.Add(Color.Red);

            if (controls != null)
            {
                m_playerControlSettings = controls;
            }
            else
            {
                m_playerControlSettings = new List<int>();
            }

            m_roundOptions = roundOptions;

            CommonComponents.PlaySong(false);
            Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;
            m_outfits = outfits;

            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);
            m_ground = new List<SpriteInstance>();


            Color bgclr = CommonComponents.GenColor();

            m_bg = TextureContainer.GetSprite("images/graydient");
            m_bg.Color = bgclr;
            m_bg.FlatColor = false;


            // The world is created fresh for each round, with gravity scaled by the round's
            // gravity option.
            PhysicsObjectManager.Initialize(400 * m_roundOptions.Gravity, 200);
            // The arena's tint is the background color with each channel divided by 3, e.g. (150,
            // 90, 60) becomes (50, 30, 20).
            m_env = new ClockField(new Color(bgclr.R/3, bgclr.G/3, bgclr.B/3));
            // Clears contacts left in the simulation so nothing from an earlier state is carried
            // into the new round.
            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            CommonComponents.InitContainers();
            m_playerShape = new List<PhysicsShape>();
            m_player = new List<PlayerController>();

            m_coinCounters = new List<List<SpriteInstance>>();

            m_scores = new List<int>();
            for (int i = 0; i < 2; ++i )
            {
                m_scores.Add(0);

                m_coinCounters.Add(new List<SpriteInstance>());

                // Player 0 starts at x = -850 and player 1 at x = 850, both at y = 300.
                Vector2 startPos = new Vector2(-850 + 1700 * i, 300);
                CommonComponents.GeneratePlayer(startPos, i, m_player, m_playerShape, m_outfits, m_playerControlSettings, playerColors, m_roundOptions, Nil, Category.Cat2);
                // Every body of the player goes into Cat2, separate from the clock's Cat1.
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; ++j)
                {
                    m_playerShape[i].m_phyObjs[j].GetGeom().CollisionCategories = Category.Cat2;
                }

                
            }

            
        }

        /// <summary>
        /// Position of the previous clock, used to keep a new clock at least 700 units from the
        /// last one.
        /// </summary>
        Vector2 m_lastClock;
        /// <summary>
        /// Picks a position by rejection sampling inside the arena bounds, inset 200 units at the
        /// left and top and 400 at the right and bottom. When first is true the search still runs,
        /// but the result is overridden with (0, -200).
        /// </summary>
        public void SpawnClock(bool first)
        {
            Vector2 clockPos;
            bool cont = false;
            do
            {
                clockPos = new Vector2(RandomGenOther.GetRand(m_env.GetEnvDim().X + 200, m_env.GetEnvDim().X + m_env.GetEnvDim().Width - 400),
                    RandomGenOther.GetRand(m_env.GetEnvDim().Y + 200, m_env.GetEnvDim().Y + m_env.GetEnvDim().Height - 400));

                // Rejects positions closer than 700 units to the previous clock.
                cont = (m_lastClock - clockPos).Length() < 700;
                
                // TestPoint works in physics units, so pixel positions are divided by CONVERSION;
                // the center and four points 30 pixels away must all be free of fixtures, keeping
                // the clock clear of walls.
                Vector2 testPoint = clockPos / PhysicsObjectManager.CONVERSION;
                cont = cont || PhysicsObjectManager.GetSimulation().TestPoint(testPoint) != null ||
                    PhysicsObjectManager.GetSimulation().TestPoint(testPoint + new Vector2(30/PhysicsObjectManager.CONVERSION,0)) != null ||
                    PhysicsObjectManager.GetSimulation().TestPoint(testPoint + new Vector2(-30/PhysicsObjectManager.CONVERSION,0)) != null ||
                    PhysicsObjectManager.GetSimulation().TestPoint(testPoint + new Vector2(0,30/PhysicsObjectManager.CONVERSION)) != null ||
                    PhysicsObjectManager.GetSimulation().TestPoint(testPoint + new Vector2(0,-30/PhysicsObjectManager.CONVERSION)) != null;
            } while (cont);

            if (first)
            {
                clockPos = new Vector2(0, -200);
            }

            m_lastClock = clockPos;
            // Radius 40; the collision callback is this screen's OnClockCollide.
            m_clock = new Clock(clockPos, 40, OnClockCollide);
        }
        /// <summary>
        /// Collision callback for the clock. Returning true leaves the contact enabled, as Farseer
        /// expects from OnCollision handlers.
        /// </summary>
        public bool OnClockCollide(Fixture f1, Fixture f2, Contact c)
        {
            // At least one fixture must be solid; since the clock is a sensor, this skips touches
            // against other sensors.
            if (!f1.IsSensor || !f2.IsSensor)
            {
                for (int i = 0; i < m_player.Count; ++i)
                {
                    for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; ++j)
                    {
                        // Finds which player owns one of the touching bodies; that player's index
                        // i is what gets scored.
                        if (m_playerShape[i].m_phyObjs[j].GetGeom() == f1.Body || m_playerShape[i].m_phyObjs[j].GetGeom() == f2.Body)
                        {
                            // Compared against the current clock; once SpawnClock below replaces
                            // m_clock, later loop iterations cannot match the old body again, so
                            // one touch scores only once.
                            if (m_clock.Obj.GetGeom() == f1.Body || m_clock.Obj.GetGeom() == f2.Body)
                            {
                                // Disabling the orb starts the rise-and-fade animation in
                                // Clock.Draw.
                                m_clock.Obj.Enabled = false;

                                // Twenty particles made from the gem image are thrown upward
                                // within about ±0.8 rad of straight up, at 300 to 600 speed, with
                                // a downward pull of 400.
                                for (int k = 0; k < 20; ++k)
                                {
                                    ParticleManager.GetParticle().Initialize(m_clock.Sprite.GetSpriteImage(), m_clock.Sprite.Position,
                                                                     m_clock.Sprite.Depth + RandomGenIncon.GetRand(0, .1f),
                                                                     RandomGenIncon.GetRandInt(600, 1000),
                                                                     RandomGenIncon.GetRand(300f, 600f)*
                                                                     VectorTools.Rotate(new Vector2(0, -1),
                                                                                        RandomGenIncon.GetRand(-.8f, .8f)),
                                                                     true,
                                                                     Color.White, Color.White, m_clock.Sprite.WidthScale,
                                                                     m_clock.Sprite.WidthScale*.2f,
                                                                     false, new Vector2(0, 400));
                                }

                                SpawnClock(false);

                                SoundManager.AddSoundToPlay(m_sfx, 1, RandomGenIncon.GetRand(-.3f, .3f), 0);

                                AddTime(i);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds one point for the given player index, which must be 0 or 1.
        /// </summary>
        public void AddTime(int player)
        {
            m_scores[player]++; 
        }

        public void PlayTick()
        {

        }

        int m_clockTimer;
        /// <summary>
        /// Per-player row of SCORE_LIMIT counter sprites; the lists stay empty until the first
        /// clock is spawned.
        /// </summary>
        List<List<SpriteInstance>> m_coinCounters;
        public override void Draw(TimeTracker gameTime)
        {
            // The first clock and the counter sprites are created only once, after more than 100
            // ms and while no clock exists.
            m_clockTimer += gameTime.ElapsedMilli;
            if (m_clockTimer > 100 && m_clock == null)
            {
                SpawnClock(true);
                for (int i = 0; i < m_coinCounters.Count; ++i)
                {
                    for (int j = 0; j < SCORE_LIMIT; ++j)
                    {
                        m_coinCounters[i].Add(TextureContainer.GetSprite("images/gem", new Rectangle(113, 6, 82, 82)));
                    }
                }
            }

            m_env.Draw(gameTime);
            if (m_clock != null)
            {
                m_clock.Draw(gameTime);
            }
            
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 140);
            m_light.Draw(gameTime);

            bool allDone = false;
            int winner = 0;
            m_bg.Position = SceneRenderer.GetCameraPosition();
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();
            m_bg.Draw(gameTime);
            // The winner check is done while drawing players; if both have reached the limit, the
            // higher index is the one shown.
            for (int i = 0; i < m_player.Count; ++i)
            {
                if (m_scores[i] >= SCORE_LIMIT)
                {
                    winner = i;
                    allDone = true;
                }
                if (m_player[i].FirstFramePassed)
                {
                    m_playerShape[i].Draw(gameTime);
                }
                m_player[i].Draw(gameTime);
            }
            if (allDone)
            {
                CommonComponents.CleanTextDraw("Player " + (winner + 1) + " wins!", 1, new Vector2(0, 0));
                CommonComponents.CleanTextDraw("Start - Play Again", .5f, new Vector2(0, 130));
                CommonComponents.CleanTextDraw("Back - Return to Menu", .5f, new Vector2(0, 160));
            }

            for (int i = 0; i < m_ground.Count; ++i)
            {
                m_ground[i].Draw(gameTime);
            }

            for (int i = 0; i < m_coinCounters.Count; ++i )
            {
                for (int j = 0; j < m_coinCounters[i].Count; ++j )
                {
                    // Counters below the score are lit: a score of 3 turns counters 0 to 2 white
                    // and the rest black.
                    if (m_scores[i] > j)
                    {
                        m_coinCounters[i][j].Color = Color.White;
                    }
                    else
                    {
                        m_coinCounters[i][j].Color = Color.Black;
                    }
                    m_coinCounters[i][j].WidthScale = 30;
                    // Counters are laid out in rows of 5 at 30-unit spacing. Player 0 starts at x
                    // = -920 and player 1 at x = 800; for example, player 1's counter 7 lands at
                    // (860, 610).
                    m_coinCounters[i][j].Position = new Vector2(-800 - 120 * (1 - i) + 1600 * i + j % 5 * 30, 580 + j/5 * 30);
                    m_coinCounters[i][j].Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Only while this screen is on top, the camera is centered at the origin with a zoom that
        /// makes the screen width cover 2327.2727 world units; a 1280-wide screen gives about 0.55.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            if (ScreenStorage.PeekScreen() == this)
            {
                float height = 2327.2727f;
                SceneRenderer.MoveCamera(default(Vector2), 0, SceneRenderer.GetScreenDim().X / height);
            }
        }

        /// <summary>
        /// After a win, any player's start or the check-mark key restarts the round with the same
        /// settings, and back or Escape returns to the menu. The break stops a second pop of the
        /// screen stack in the same frame.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (m_scores[0] >= SCORE_LIMIT || m_scores[1] >= SCORE_LIMIT)
            {
                for (int i = 0; i < m_player.Count; ++i)
                {
                    if (ControlManager.PressedStart(i) || ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]))
                    {
                        ScreenStorage.PopScreen("");
                        new ClockCatcher(m_outfits, m_roundOptions, m_playerControlSettings);
                        break;
                    }
                    if (ControlManager.PressedBackButton(i) || ControlManager.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
                    {
                        ScreenStorage.PopScreen("");
                        new Screens.Menus.TopMenu();
                        break;
                    }
                }
                
            }
            else
            {
                // During play, Escape opens the pause for player 0 and each player's back button
                // opens it for that player.
                if (ControlManager.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
                {
                    new NewPause(0, false);
                }
                else
                {
                    for (int i = 0; i < m_player.Count; ++i)
                    {
                        if (ControlManager.PressedBackButton(i))
                        {
                            new NewPause(i, false);
                        }
                    }
                }
            }
            // Player input is handled every frame, including after a win.
            for (int i = 0; i < m_playerShape.Count; ++i)
            {
                m_player[i].HandleInput(gameTime);
            }
        }
        /// <summary>
        /// Requests controller assignment, steps the arena and physics, applies wind, updates
        /// players and fixes the camera, in that order.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (ScreenStorage.PeekScreen() == this)
            {
                // The first slot still marked -2 opens a GameController screen for that player;
                // the break opens only one per frame. The chosen value comes back through
                // OnRegainFocus.
                for (int i = 0; i < m_playerControlSettings.Count; ++i)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        new GameController(new TournamentName("Player " + (i + 1), "", ""), true, m_playerControlSettings[0]);
                        break;
                    }
                }
            }
            m_env.Update(gameTime, new Vector2());

            // Stepping physics here is what raises OnClockCollide, so scoring and clock respawning
            // happen inside this call.
            PhysicsObjectManager.Update(gameTime, 1);

            // Wind is (0, MaxWind × frame seconds) rotated by WindDirection. With MaxWind 100 at
            // 60 fps, each solid body gains about 1.7 units of velocity per frame.
            Vector2 windOffset = VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind * gameTime.FractionOfSecond), m_roundOptions.WindDirection);
            for (int i = 0; i < m_playerShape.Count; ++i)
            {
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; ++j )
                {
                    if (!m_playerShape[i].m_phyObjs[j].Sensor)
                    {
                        m_playerShape[i].m_phyObjs[j].Velocity += windOffset;
                    } 
                }
            }

            for (int i = 0; i < m_playerShape.Count; ++i)
            {
                m_player[i].Update(gameTime);
                m_playerShape[i].Update(gameTime);
            }
            MoveCam(gameTime);
        }

        public void Nil()
        {

        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // Starts below the accepted range, so a failed parse cannot assign anything.
            int test = -2;
            base.OnRegainFocus(applicatorInfo);
            // A numeric reply of -1 or more is stored in the first player slot still marked -2,
            // and that player's controls are switched to it.
            if (Int32.TryParse(applicatorInfo, out test) && test >= -1)
            {
                for (int i = 0; i < m_player.Count; ++i)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        m_playerControlSettings[i] = test;
                        m_player[i].SetControls(test);
                        break;
                    }
                }
            }

            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new Screens.Menus.TopMenu();
            }
            // Restart passes null controls, so the new round starts with an empty control list.
            if (applicatorInfo == "Restart")
            {
                ScreenStorage.PopScreen("");
                 new ClockCatcher(m_outfits, m_roundOptions, null);
            }
        }
    }
}
