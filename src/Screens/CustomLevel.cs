/*
 * Runs a timed level in which one player chases clocks that extend their timer. The constructor
 * sets up physics, the environment, the player and one RoundTimer per player. Draw spawns the
 * first clock once 100 ms have passed, then renders the scene. Update steps physics, pushes wind
 * onto the player, ticks the timers until one runs out, and then moves the camera. HandleInput
 * steers the player while time remains and offers restart or menu once it runs out, and
 * OnRegainFocus acts on the string handed back by screens this one opens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;
using FarseerPhysics.Dynamics.Contacts;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using MathTools;
using TormeBex;
namespace Screens
{
    /// <summary>
    /// Groups per-level flags, a time limit, a start position and four lists of block data; every
    /// field is private with no initialiser, so the lists start as null.
    /// </summary>
    public class CustomLevelDefinition
    {
        bool m_bCollectCoins;
        bool m_bCollectGem;
        bool m_bGetVertical;
        bool m_bGetHoriz;
        int m_timeRestriction;
        Vector2 m_startPosition;
        List<Vector2> m_blockPositions;
        List<Vector2> m_blockScales;
        List<float> m_blockRotations;
        List<int> m_blockTypes;
    }
    class CustomLevel : Screen
    {
        /// <summary>
        /// m_player, m_playerShape and m_timers are indexed in parallel: entry i in each belongs to
        /// the same player.
        /// </summary>
        List<GameComponents.PlayerController> m_player;
        List<PhysicsShape> m_playerShape;

        TormeBex.PhysicsShapeDefinition m_playerDef;

        List<SpriteInstance> m_ground;
        GameComponents.SkyDrawer m_Bg;
        RenderLight m_light;
        
        List<List<OutfitDefinition>> m_outfits;

        Enviroment.Enviroment m_env;

        RoundOptions m_roundOptions;

        

        List<RoundTimer> m_timers;
        Clock m_clock;

        /// <summary>
        /// An entry of -2 marks a player slot still waiting for a controller; Update opens the
        /// controller screen for it and OnRegainFocus fills it in.
        /// </summary>
        List<int> m_playerControlSettings;

        /// <summary>
        /// Starts at the origin, so the first clock must land at least 700 units from (0,0).
        /// </summary>
        Vector2 m_lastClock;
        /// <summary>
        /// Milliseconds counted by Draw; it gates only the first clock spawn.
        /// </summary>
        int m_clockTimer;

        /// <summary>
        /// Camera position and velocity that MoveCam integrates each frame so the view eases after
        /// the player instead of snapping.
        /// </summary>
        Vector2 m_cam;
        Vector2 m_camVel;
        public CustomLevel(List<List<OutfitDefinition>> outfits, RoundOptions roundOptions, List<int> controls)
            : base(false, false, false)
        {
            m_lastClock = new Vector2(0, 0);
            List<Color> colors = new List<Color>();

            // Only one colour is supplied because the loop below creates a single player.
            colors.Add(Color.Lime);

            if (controls != null)
                m_playerControlSettings = controls;
            else
                m_playerControlSettings = new List<int>();
            m_roundOptions = roundOptions;


            GameComponents.CommonComponents.PlaySong(false);
            MusicPlayer.Mp3MusicPlayer.Volume = .1f * SaveManager.MusicVolume;
            
            m_outfits = outfits;
            m_light = new RenderLight(new Vector3(300, -100, 130), 1.0f, 1000, Color.Cyan);
            
            m_ground = new List<SpriteInstance>();
            
            m_Bg = new GameComponents.SkyDrawer(
                RandomGenIncon.GetRand, RandomGenIncon.GetRandInt, new Vector2());

            // Gravity from the round options is scaled by 400 before it reaches the physics
            // manager.
            PhysicsHandler.PhysicsObjectManager.Initialize(400 * m_roundOptions.Gravity, 200);


            m_env = new Enviroment.CustomEnv();
            // Clears contacts still listed in the simulation before this level's bodies are
            // created.
            PhysicsHandler.PhysicsObjectManager.GetSimulation().ContactList.Clear();

            GameComponents.CommonComponents.InitContainers();

            m_timers = new List<GameComponents.RoundTimer>();



            m_playerShape = new List<PhysicsShape>();
            m_player = new List<GameComponents.PlayerController>();

            // Runs once, so the only player spawns at (-600, 0).
            for (int i = 0; i < 1; i++ )
            {
                Vector2 spawnPos = new Vector2(-600 + 1200 * i, 0);

                GameComponents.CommonComponents.GeneratePlayer(spawnPos, i, m_player, m_playerShape,
                    m_outfits, m_playerControlSettings, colors, m_roundOptions, Nil, Category.Cat2, null, true);

                // Forces every body of the player onto Cat2 after GeneratePlayer has built the
                // shape.
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                {
                    m_playerShape[i].m_phyObjs[j].GetGeom().CollisionCategories = Category.Cat2;
                }

                // Each player gets a timer starting at the round's turn time; PlayTick is the
                // callback and does nothing.
                m_timers.Add(new GameComponents.RoundTimer(m_roundOptions.TurnTime, PlayTick, m_player.Count));
                
            }

        }
        /// <summary>
        /// Picks random points until one is at least 700 units from the previous clock and free of
        /// any fixture, then places a new clock there. The loop has no retry limit, so it repeats
        /// until a point passes.
        /// </summary>
        public void SpawnClock()
        {
            Vector2 position;
            bool tooClose = false;
            do
            {
                // The range is inset 200 from the low edge and 400 from the high edge; for X =
                // -2000 and Width = 4000 it gives x in [-1800, 1600].
                position = new Vector2(RandomGenOther.GetRand(m_env.GetEnvDim().X + 200, m_env.GetEnvDim().X + m_env.GetEnvDim().Width - 400),
                        RandomGenOther.GetRand(m_env.GetEnvDim().Y + 200, m_env.GetEnvDim().Y + m_env.GetEnvDim().Height - 400));
                tooClose = (m_lastClock - position).Length() < 700;

                Vector2 conv = position / PhysicsHandler.PhysicsObjectManager.CONVERSION;
                // Probes the centre and four points 30 pixels away on each axis, converted to
                // physics units, so the clock does not overlap a block.
                tooClose = tooClose || PhysicsHandler.PhysicsObjectManager.GetSimulation().TestPoint(conv) != null
                    || PhysicsHandler.PhysicsObjectManager.GetSimulation().TestPoint(conv + new Vector2(30, 0) / PhysicsHandler.PhysicsObjectManager.CONVERSION) != null
                    || PhysicsHandler.PhysicsObjectManager.GetSimulation().TestPoint(conv + new Vector2(-30, 0) / PhysicsHandler.PhysicsObjectManager.CONVERSION) != null
                    || PhysicsHandler.PhysicsObjectManager.GetSimulation().TestPoint(conv + new Vector2(0, 30) / PhysicsHandler.PhysicsObjectManager.CONVERSION) != null
                    || PhysicsHandler.PhysicsObjectManager.GetSimulation().TestPoint(conv + new Vector2(0, -30) / PhysicsHandler.PhysicsObjectManager.CONVERSION) != null;
            } while (tooClose);
            // Stored before the clock is built so the next spawn measures its distance from this
            // one.
            m_lastClock = position;
            m_clock = new Clock(position, 40, OnClockCollide);
        }
        /// <summary>
        /// Collision callback for the clock. It finds which player's body touched the clock,
        /// removes that clock, spawns the next one and adds time for that player.
        /// </summary>
        public bool OnClockCollide(Fixture f1, Fixture f2, Contact c)
        {
            // Skips the contact only when both fixtures are sensors.
            if (!f1.IsSensor || !f2.IsSensor)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                    {
                        if (m_playerShape[i].m_phyObjs[j].GetGeom() == f1.Body || m_playerShape[i].m_phyObjs[j].GetGeom() == f2.Body)
                        {
                            if (m_clock.Obj.GetGeom() == f1.Body || m_clock.Obj.GetGeom() == f2.Body)
                            {
                                // Disabled before SpawnClock replaces m_clock, since the old clock
                                // object is no longer referenced afterwards.
                                m_clock.Obj.Enabled = false;
                                SpawnClock();
                                AddTime(i);
                            }
                        }
                    }
                }
            }
            // Returning true lets Farseer keep processing the contact.
            return true;
        }
        public void AddTime(int player)
        {
            // Adds 10000 to the timer's Time; Draw and Update track time in ElapsedMilli, so this
            // matches ten seconds if Time is also in milliseconds.
            m_timers[player].Time += 10000;
        }

        public void PlayTick()
        {
        }
        public override void Draw(TimeTracker gameTime)
        {
            
            // The first clock spawns here rather than in the constructor, so it only appears after
            // more than 100 ms of drawing.
            m_clockTimer += gameTime.ElapsedMilli;
            if (m_clockTimer > 100 && m_clock == null)
            {
                SpawnClock();
            }
            m_env.Draw(gameTime);
            
            if (m_clock != null)
                m_clock.Draw(gameTime);

            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            // The light follows the camera, 900 to the right and 400 up; screen Y is negated for
            // the light's coordinate space.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 140);
            m_light.Draw(gameTime);


            bool done = false;
            m_Bg.Draw(gameTime);
            // Timers and players are drawn only while this screen is on top, so a pause screen
            // hides them.
            if (ScreenStorage.PeekScreen() == this)
            {
                
                for (int i = 0; i < m_player.Count; i++)
                {
                    m_timers[i].Draw(gameTime);
                    if (m_timers[i].Complete())
                        done = true;
                    m_playerShape[i].Draw(gameTime);
                    m_player[i].Draw(gameTime);
                }

            }

            // done is true if any drawn timer reports Complete, which brings up the replay and
            // menu prompts.
            if (done)
            {
                GameComponents.CommonComponents.CleanTextDraw("Start - Play Again", 0.5f, SceneRenderer.GetCameraPosition() + new Vector2(0, 130), true);
                GameComponents.CommonComponents.CleanTextDraw("Back - Return to Menu", 0.5f, SceneRenderer.GetCameraPosition() + new Vector2(0, 160), true);
            }


            for (int i = 0; i < m_ground.Count; i++)
                m_ground[i].Draw(gameTime);
        }

        /// <summary>
        /// Clamps the player's position to the environment and accelerates the camera toward it,
        /// then integrates, clamps the camera and stops velocity that pushes into an edge.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            float minX = m_env.GetEnvDim().Left + SceneRenderer.GetScreenDim().X / 2;
            float maxX = m_env.GetEnvDim().Right - SceneRenderer.GetScreenDim().X / 2;
            float minY = m_env.GetEnvDim().Bottom;
            float maxY = m_env.GetEnvDim().Top;

            Vector2 pos = m_playerShape[0].sprites[0].Position;

            // When the horizontal bounds are nearly symmetric about zero, the target X is pulled
            // 30% toward the centre.
            if (Math.Abs(minX + maxX) < 200)
            {
                pos.X = pos.X * .7f;
            }

            pos.X = Math.Max(minX, pos.X);
            pos.X = Math.Min(maxX, pos.X);
            pos.Y = Math.Min(pos.Y, maxY);
            pos.Y = Math.Max(pos.Y, minY);

            float len = (pos - m_cam).Length();
            if (len > 0)
            {
                // Pull grows with distance but is at least 2000: len 100 gives 2000 and len 1000
                // gives 4000. Under 30 units acc equals len (for example 20), so the camera
                // settles instead of overshooting.
                float acc = Math.Max(2000, 4 * len);

                if (len < 30)
                {
                    acc = len;
                }

                if (m_camVel.Length() > 0)
                {
                    // A constant 800 of drag opposes the current velocity every frame.
                    float decc = 800;
                    m_camVel -= gameTime.FractionOfSecond * Vector2.Normalize(m_camVel) * decc;
                }
                m_camVel += acc * Vector2.Normalize(pos - m_cam) * gameTime.FractionOfSecond;
                // If velocity points away from the target on either axis and differs from the
                // offset by more than 300, the pull is applied a second time to turn the camera
                // round faster.
                if (Math.Sign(m_camVel.X) != Math.Sign((pos - m_cam).X) || Math.Sign(m_camVel.Y) != Math.Sign((pos - m_cam).Y))
                {
                    if ((m_camVel - (pos - m_cam)).Length() > 300)
                        m_camVel += acc * Vector2.Normalize(pos - m_cam) * gameTime.FractionOfSecond;
                }

            }
            m_cam += m_camVel * gameTime.FractionOfSecond;

            // The camera is clamped like the target; the checks below zero any velocity component
            // still pushing past a clamped edge so it does not build up.
            m_cam.X = Math.Max(minX, m_cam.X);
            m_cam.X = Math.Min(maxX, m_cam.X);
            m_cam.Y = Math.Min(m_cam.Y, maxY);
            m_cam.Y = Math.Max(m_cam.Y, minY);

            if (m_cam.X == minX && m_camVel.X < 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.X == maxX && m_camVel.X > 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.Y == maxY && m_camVel.Y > 0)
            {
                m_camVel.Y = 0;
            }
            if (m_cam.Y == minY && m_camVel.Y < 0)
            {
                m_camVel.Y = 0;
            }
            // Only the top screen moves the shared renderer camera, at rotation 0 and zoom 1.
            if (ScreenStorage.PeekScreen() == this)
                SceneRenderer.MoveCamera(m_cam, 0, 1);
        }

        /// <summary>
        /// Once the first timer is complete, Start or the confirm key rebuilds the level and Back
        /// or Escape returns to the top menu. Until then, Escape or a player's Back opens a pause
        /// screen.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (m_timers[0].Complete())
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (ControlManager.PressedStart(i) || ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]))
                    {
                        //removes this from existence
                        ScreenStorage.PopScreen("");

                        // The replacement level is created after this one is popped; the new
                        // instance is not stored here.
                        new CustomLevel(m_outfits, m_roundOptions, m_playerControlSettings);
                        break;
                    }
                    else if (ControlManager.PressedBackButton(i) || ControlManager.KeyPressed(Keys.Escape))
                    {
                        //removes this from existence
                        ScreenStorage.PopScreen("");
                        new Menus.TopMenu();
                        break;
                    }
                }
            }
            else
            {
                // Escape opens the pause for player 0; a pad's Back opens it for that pad's
                // player.
                if (ControlManager.KeyPressed(Keys.Escape))
                {
                    new NewPause(0, false, m_timers[0], 0);
                }
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (ControlManager.PressedBackButton(i))
                    {
                        new NewPause(i, false, m_timers[0], 0);
                    }
                }
            }

            for (int i = 0; i < m_playerShape.Count; i++)
            {
               
                // Input reaches a player only while their timer has time left.
                if (m_timers[i].Time > 0)
                {
                    m_player[i].HandleInput(gameTime);
                }

            }
        }
        /// <summary>
        /// Update runs its world steps even when another screen is on top; only the controller
        /// check below needs this screen to be on top.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (ScreenStorage.PeekScreen() == this)
            {
                for (int i = 0; i < m_playerControlSettings.Count; i++)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        // Opens the controller screen once for the first waiting slot; the chosen
                        // number returns through OnRegainFocus.
                        new GameController(new GameComponents.TournamentName("Player " + (i + 1), "", ""), true, m_playerControlSettings[0], 0, false, null);
                        break;
                    }
                }
            }


            m_Bg.Update(gameTime);
            m_env.Update(gameTime, m_cam);
            PhysicsHandler.PhysicsObjectManager.Update(gameTime, 1.0f);
            
            // Wind is (0, MaxWind × frame fraction) rotated by WindDirection and added to the
            // velocity of every non-sensor body, so its effect builds up across frames.
            Vector2 wind = VectorTools.Rotate(new Vector2(0, gameTime.FractionOfSecond * m_roundOptions.MaxWind), m_roundOptions.WindDirection);

            for (int i = 0; i < m_playerShape.Count; i++ )
            {
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                {
                    if (!m_playerShape[i].m_phyObjs[j].Sensor)
                        m_playerShape[i].m_phyObjs[j].Velocity += wind;
                }
            }

            // As soon as any timer reaches zero, all timers stop ticking, which freezes the round
            // at its end.
            bool OKToMove = false;
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                if (m_timers[i].Time <= 0)
                    OKToMove = true;
                m_player[i].Update(gameTime);
                m_playerShape[i].Update(gameTime);
               
            }

            if (!OKToMove)
            {
                for (int i = 0; i < m_timers.Count; i++)
                {
                    m_timers[i].Update(gameTime);
                }
            }

            // The camera moves after physics and players update, so it follows this frame's
            // positions.
            MoveCam(gameTime);

        }
        public void Nil() { }
        /// <summary>
        /// A number of -1 or higher fills the first slot still marked -2 and applies it to that
        /// player. "ErrorOccured" returns to the menu, and "Restart" rebuilds the level.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int num = -2;
            base.OnRegainFocus(applicatorInfo);
            if (int.TryParse(applicatorInfo, out num))
            {
                if (num >= -1)
                {
                    for (int i = 0; i < m_player.Count; i++)
                    {
                        if (m_playerControlSettings[i] == -2)
                        {
                            m_playerControlSettings[i] = num;
                            m_player[i].SetControls(num);
                            break;
                        }
                    }
                }
            }

            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new Menus.TopMenu();
            }
            if (applicatorInfo == "Restart")
            {
                ScreenStorage.PopScreen("");
                // Null controls make the new level start with an empty control list.
                new CustomLevel(m_outfits, m_roundOptions, null);
            }
        }
    }
}
