/*
 * Runs one round of a two-player sword duel on a fresh physics world. The constructor resets the
 * simulation with gravity from the round options and builds the backdrop. For each player it makes
 * a sword body, moves it to that player's start, fixes it to one body of the generated player,
 * turns it into a near-massless sensor and gives it OnSwordCollide. The first sword contact with
 * the other player's body kills that player, records the index and scores for the opponent. After
 * that, collisions are ignored and HandleInput offers a rematch or the menu. Screens opened above
 * report back through OnRegainFocus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using TormeBex;
using MathTools;
using GameComponents;
using Renderer;
using Screens.Menus;
using PhysicsHandler;
namespace Screens
{
    class FencingGame : Screen
    {
        /// <summary>
        /// Indexed by player: entry i of m_sword, m_player and m_playerShape all belong to player
        /// i, and the code works with exactly two.
        /// </summary>
        List<PhysicsShape> m_sword;
        List<PlayerController> m_player;
        List<PhysicsShape> m_playerShape;
        List<SpriteInstance> m_ground;
        SpriteInstance m_bg;
        RenderLight m_light;
        RoundTimer m_timer;

        List<List<OutfitDefinition>> m_outfits;
        Enviroment.Enviroment m_env;

        GameComponents.RoundOptions m_roundOptions;

        List<int> m_playerControlSettings;

        /// <summary>
        /// List passed in by the caller and handed on to rematches, so wins accumulate across
        /// rounds; index 0 and 1 are the two players.
        /// </summary>
        List<int> m_scores;

        /// <summary>
        /// -1 while the round is on; otherwise the index of the player who was hit.
        /// </summary>
        int m_deadPlayer = -1;
        /// <summary>
        /// Frame counter that paces the particle trails in Update.
        /// </summary>
        int Wait = 0;
        /// <summary>
        /// Collision callback for both swords. It returns true in every case, which in Farseer
        /// keeps the contact active, and it does nothing once a player is dead, so only the first
        /// hit counts.
        /// </summary>
        public bool OnSwordCollide(FarseerPhysics.Dynamics.Fixture f1, FarseerPhysics.Dynamics.Fixture f2,FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            if(m_deadPlayer >= 0)
                return true;
            // Proceeds when at least one of the two fixtures is not a sensor.
            if (!f1.IsSensor || !f2.IsSensor)
            {
                // Finds which sword's body is in the contact; if neither body is a sword it stays
                // -1 and no player is excluded below.
                int swordowner = -1;
                for (int i = 0; i < m_sword.Count; i++)
                {
                    if (f1.Body == m_sword[i].m_phyObjs[0].GetGeom() || f2.Body == m_sword[i].m_phyObjs[0].GetGeom())
                    {
                        swordowner = i;
                        break;
                    }
                }

                for (int i = 0; i < m_player.Count; i++)
                {
                    // A sword is never checked against the player it belongs to.
                    if (i != swordowner)
                    {
                        for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                        {
                            if (m_playerShape[i].m_phyObjs[j].GetGeom() == f1.Body || m_playerShape[i].m_phyObjs[j].GetGeom() == f2.Body)
                            {
                                m_player[i].Kill();
                                m_deadPlayer = i;

                                // Relies on two players: a dead player 0 scores for index 1, and a
                                // dead player 1 scores for index 0.
                                m_scores[1 - m_deadPlayer]++;

                                // Ten red copies of every sprite of the dead player, each with a
                                // random value from 500 to 1500 and a random vector with X in
                                // -200..200 and Y in -200..100, placed at the sprite's depth minus
                                // 1.01.
                                for (int k = 0; k < 10; k++)
                                {
                                    for (int l = 0; l < m_playerShape[m_deadPlayer].sprites.Count; l++)
                                    {
                                        SpriteInstance tempInst = m_playerShape[m_deadPlayer].sprites[l];
                                        ParticleManager.GetParticle().Initialize(tempInst.GetSpriteImage(), tempInst.Position, tempInst.Depth - 1.01f, RandomGenIncon.GetRandInt(500, 1500), new Vector2(RandomGenIncon.GetRand(-200f, 200f), RandomGenIncon.GetRand(-200f, 100f)), true, Color.Red, Color.Red, tempInst.WidthScale, tempInst.WidthScale, true, new Vector2(0, 200), tempInst.Rotation, -0.01f, tempInst.Origin, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Empty callback handed to the RoundTimer.
        /// </summary>
        public void PlaySound()
        {
        }

        /// <summary>
        /// A null controls list marks a first match, which starts a song and an empty control list;
        /// a rematch passes the previous list so the assignments carry over.
        /// </summary>
        public FencingGame(List<List<OutfitDefinition>> outfits, GameComponents.RoundOptions roundOptions,  List<int> scores, List<int> controls = null)
            : base(false, false, false)
        {
            

            
            m_scores = scores   ;

            // Player 0 is drawn in lime and player 1 in red.
            List<Color> forceColor = new List<Color>();
            forceColor.Add( Color.Lime);
            forceColor.Add(Color.Red);

            m_timer = new RoundTimer(30000, PlaySound, 3);

            m_roundOptions = roundOptions;
            m_outfits = outfits;

            m_light = new RenderLight(new Vector3(300, -100, 130), 1f, 1000, Color.Cyan);

            m_ground = new List<SpriteInstance>();

            // One random colour tints the backdrop gradient, and a darker version with each
            // channel divided by three colours the field, e.g. (90, 150, 210) gives (30, 50, 70).
            Color backColor = GameComponents.CommonComponents.GenColor();

            m_bg = TextureContainer.GetSprite("images/graydient");
            m_bg.Color = backColor;
            m_bg.FlatColor = false;
           

            // Resets the physics world; the gravity option scales a base of 400, so 1.5 gives 600.
            PhysicsObjectManager.Initialize(400f * m_roundOptions.Gravity, 200f);
            m_env = new Enviroment.FencingField(new Color(backColor.R/3,backColor.G/3,backColor.B/3));

            // Empties the simulation's contact list before the new shapes are made.
            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            CommonComponents.InitContainers();



            
            bool swordMade = true;





            m_sword = new List<PhysicsShape>();
            m_playerShape = new List<PhysicsShape>();
            m_player = new List<PlayerController>();
            if (controls == null)
            {
                CommonComponents.PlaySong(false);
                m_playerControlSettings = new List<int>();
            }
            else
            {
                m_playerControlSettings = controls;
            }

            // The music volume setting is scaled by a tenth, e.g. 7 becomes 0.7.
            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * 0.1f;
            for (int i = 0; i < 2; i++)
            {

                // Players start mirrored: i = 0 at (-600, 200) and i = 1 at (600, 200).
                Vector2 start = new Vector2(-600 + 2 * 600 * i, 200);

                if (swordMade)
                {
                    System.IO.FileStream stream = new System.IO.StreamReader("sword.mod").BaseStream as System.IO.FileStream;
                    System.IO.BinaryReader modelReader = new System.IO.BinaryReader(stream);
                    // Each sword is a generated shape; its first physics object is the one moved,
                    // attached and watched for hits below.
                    m_sword.Add(new PhysicsShape(PhysicsShapeDefinition.Generate(3), false));
                    modelReader.Close();
                }
                else
                {
                    System.IO.FileStream stream = new System.IO.StreamReader("sword.mod").BaseStream as System.IO.FileStream;
                    System.IO.BinaryReader modelReader = new System.IO.BinaryReader(stream);
                    m_sword.Add(new PhysicsShape(PhysicsShapeDefinition.Generate(3), false));
                    modelReader.Close();
                }

                // The sword uses the same collision category that is passed to GeneratePlayer for
                // the player bodies.
                m_sword[i].m_phyObjs[0].CollisionCategory = FarseerPhysics.Dynamics.Category.Cat2;
                

                // The sword is lifted 280 units from its generated position and then shifted by
                // the player's start, so both offsets apply before the attachment below.
                m_sword[i].m_phyObjs[0].Position -= new Vector2(0, 280);

                if (!swordMade)
                {

                    if (i == 0)
                        m_sword[i].m_phyObjs[0].Position += new Vector2(250, 100);
                    else
                        m_sword[i].m_phyObjs[0].Position += new Vector2(-250, 100);
                }

                m_sword[i].m_phyObjs[0].Position += start;

                m_sword[i].sprites[0].Depth = 0f;
                // Sword i takes a source region 256 pixels further down per index, and the texture
                // coordinates must be recalculated for the change to take effect.
                m_sword[i].sprites[0].GetSpriteImage().Y += 256 * i;
                m_sword[i].sprites[0].RecalcTexCoordinates();


                m_sword[i].m_phyObjs[0].SetCollisionHandler(OnSwordCollide);





                // Appends player i's controller and shape to the lists, so the attachment below
                // can index m_playerShape[i]; Nil is the empty callback it is given.
                GameComponents.CommonComponents.GeneratePlayer(start, i, m_player, m_playerShape, m_outfits, m_playerControlSettings, forceColor, m_roundOptions, Nil, FarseerPhysics.Dynamics.Category.Cat2,null,true);
                if (swordMade)
                {
                    // The sword is fixed to physics object 9 of its own player's shape, which the
                    // generated player must have.
                    m_sword[i].m_phyObjs[0].RigidAttach(m_playerShape[i].m_phyObjs[9]);
                }
                else
                {
                    if (i == 0)
                    {
                        m_sword[i].m_phyObjs[0].RigidAttach(m_playerShape[i].m_phyObjs[8]);
                    }
                    else
                    {
                        m_sword[i].m_phyObjs[0].RigidAttach(m_playerShape[i].m_phyObjs[7]);
                    }
                }
                // Made a sensor with a tiny mass after attaching, so the sword adds almost no
                // weight to the player, and as a Farseer sensor its contacts are reported rather
                // than pushed apart.
                m_sword[i].m_phyObjs[0].Sensor = true;
                m_sword[i].m_phyObjs[0].Mass = .001f;
                
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The winner is the other player: an m_deadPlayer of 0 prints Player 2.
            if (m_deadPlayer >= 0)
            {
                CommonComponents.CleanTextDraw("Player " + (1 + (1 - m_deadPlayer)) + " wins!", 1, new Vector2(0, 0), true);
                CommonComponents.CleanTextDraw("Score: " + m_scores[0] + " - " + m_scores[1], 1, new Vector2(0, 70), true);
                CommonComponents.CleanTextDraw("Start - Play Again", .5f, new Vector2(0, 130), true);
                CommonComponents.CleanTextDraw("Back - Return to Menu", .5f, new Vector2(0, 160), true);
            }

            m_env.Draw(gameTime);
            // The light is placed from the camera every frame, e.g. a camera at (100, 50) puts it
            // at (1000, 350, 140).
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;


            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900f, -SceneRenderer.GetCameraPosition().Y + 400f, 140f);

            m_light.Draw(gameTime);

            // Dividing the screen size by the zoom keeps the gradient covering the view at any
            // zoom.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();
            m_bg.Draw(gameTime);
            for (int i = 0; i < m_sword.Count; i++)
            {
                // Bodies and swords are drawn only once the player's first frame has passed; the
                // controller itself is always drawn.
                if (m_player[i].FirstFramePassed)
                {
                    m_playerShape[i].Draw(gameTime);
                    m_sword[i].Draw(gameTime);
                    m_sword[i].sprites[0].Draw(gameTime);
                }
                m_player[i].Draw(gameTime);
            }

            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
        }
        /// <summary>
        /// Only the top screen moves the camera, centring it on the origin with a zoom that fits a
        /// width of about 1706.67 world units, e.g. a 1920-pixel screen gives 1.125.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            if (ScreenStorage.PeekScreen() == this)
            {
                float max = 1280f * 4 / 3;
                SceneRenderer.MoveCamera(new Vector2(), 0f, SceneRenderer.GetScreenDim().X / max);
            }
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            

            // After a hit, any player's Start or the configured confirm key replaces this screen
            // with a rematch that keeps the scores and control list, while Back or Escape returns
            // to the top menu; the loop breaks after either because the screen has been replaced.
            if (m_deadPlayer >= 0)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (ControlManager.PressedStart(i) || ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]))
                    {
                        ScreenStorage.PopScreen("");
                        new FencingGame(m_outfits, m_roundOptions, m_scores, m_playerControlSettings);
                        break;
                    }
                    if (ControlManager.PressedBackButton(i) || ControlManager.KeyPressed(Keys.Escape))
                    {
                        ScreenStorage.PopScreen("");
                        new TopMenu();
                        break;
                    }
                }
            }
            else if (ControlManager.KeyPressed(Keys.Escape))
            {
                // Escape pauses as player 0; otherwise each controller's Back pauses with that
                // player's index.
                new NewPause(0, false, m_timer, 0);
            }
            else
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (ControlManager.PressedBackButton(i))
                    {
                        new NewPause(i, false, m_timer, 0);
                    }
                }
            }

            // The fallen player no longer takes input.
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                if (m_deadPlayer != i)
                    m_player[i].HandleInput(gameTime);
            }
        }
        public override void Update(TimeTracker gameTime)
        {

            // While this screen is on top, a control value of -2 marks a player without controls
            // and opens the controller prompt, at most one per frame; the answer comes back
            // through OnRegainFocus.
            if (ScreenStorage.PeekScreen() == this)
            {
                for (int i = 0; i < m_playerControlSettings.Count; i++)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        new GameController(new TournamentName("Player " + (i + 1), "", ""), true, m_playerControlSettings[0], 0, false, null);
                        break;
                    }
                }
            }

            m_timer.Update(gameTime);

            m_env.Update(gameTime, new Vector2());
            PhysicsObjectManager.Update(gameTime, 1);
            // Wind is scaled by the frame's fraction of a second, rotated to the round's direction
            // and added to every non-sensor player body, so the push per second does not depend on
            // frame rate; e.g. MaxWind 120 at 1/60 s adds 2 per frame.
            Vector2 wind = MathTools.VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind * gameTime.FractionOfSecond), m_roundOptions.WindDirection);
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                {
                    if(!m_playerShape[i].m_phyObjs[j].Sensor)
                        m_playerShape[i].m_phyObjs[j].Velocity += wind;
                }
            }
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                m_sword[i].Update(gameTime);
                m_player[i].Update(gameTime);
                m_playerShape[i].Update(gameTime);
            }

            // Once Wait passes 2 it drops back by 2, so during play white copies of each sword
            // appear every second frame (Wait goes 1, 2, 3, emits and returns to 1); after a hit
            // the threshold is 4, so the winner's sprites leave yellow copies every fourth frame.
            if (m_deadPlayer >= 0)
            {
                Wait++;
                if (Wait > 4)
                {
                    Wait -= 4;
                    for (int k = 0; k < m_playerShape[1 - m_deadPlayer].sprites.Count; k++)
                    {
                        SpriteInstance tempInst = m_playerShape[1 - m_deadPlayer].sprites[k];
                        ParticleManager.GetParticle().Initialize(tempInst.GetSpriteImage(), tempInst.Position, tempInst.Depth - 1.01f, 250, new Vector2(), true, Color.Yellow, Color.Yellow, tempInst.WidthScale, tempInst.WidthScale, true, new Vector2(), tempInst.Rotation, -0.01f, tempInst.Origin, true);
                    }
                }
            }
            else
            {
                Wait++;
                if (Wait > 2)
                {
                    Wait = Wait - 2;
                    for (int i = 0; i < m_sword.Count; i++)
                    {
                        SpriteInstance tempInst = m_sword[i].sprites[0];
                        ParticleManager.GetParticle().Initialize(tempInst.GetSpriteImage(), tempInst.Position, tempInst.Depth - 0.01f, 500, new Vector2(), true, Color.White, Color.White, tempInst.WidthScale, tempInst.WidthScale, true, new Vector2(), tempInst.Rotation, -0.01f, tempInst.Origin, true);
                    }
                }
            }
            MoveCam(gameTime);
        }
        /// <summary>
        /// Empty callback handed to GeneratePlayer.
        /// </summary>
        public void Nil()
        {

        }

        /// <summary>
        /// Reads the string left by the screen that closed above this one: a number of -1 or more
        /// is a controller choice, stored in the first slot still at -2 and applied to that player,
        /// while anything that does not parse, such as the two keywords below, skips this step.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int readIn = -2;
            base.OnRegainFocus(applicatorInfo);
            if (Int32.TryParse(applicatorInfo, out readIn) && readIn >= -1)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        m_playerControlSettings[i] = readIn;
                        m_player[i].SetControls(readIn);
                        break;
                    }
                }
            }
            
            // An error returns to the top menu; Restart starts a new round with both scores reset
            // to 0.
            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new TopMenu();
            }
            if (applicatorInfo == "Restart")
            {
                ScreenStorage.PopScreen("");
                List<int> mult = new List<int>();
                mult.Add(0);
                mult.Add(0);
                new FencingGame(m_outfits, m_roundOptions, mult, null);
            }

            
        }
    }
}
