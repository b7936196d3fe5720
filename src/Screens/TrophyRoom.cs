/*
 * Builds a trophy room. One ragdoll that the player controls walks past static statues, one for
 * each saved score category that matches the current environment mode, and each statue is posed
 * from stored positions and rotations. The constructor sets up the light, the background, the
 * physics world and the player. It then builds the statues along with three parallel lists: statue
 * i uses base position i and the text entries 2i and 2i+1. Update steps the environment, the
 * physics, the wind, the statues and the player, then eases the camera toward the player. Draw and
 * HandleInput show and act on a leaderboard prompt when the player stands near a base.
 * OnRegainFocus reacts to strings handed back by screens opened above this one.
 */
using GameComponents;
using TormeBex;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace Screens
{
    /// <summary>
    /// Screen subclass; the base constructor receives three false flags, passed as they stand.
    /// </summary>
    class TrophyRoom : Screen
    {
        /// <summary>
        /// Parallel with m_playerShape: controller i drives shape i. The constructor's loop fills
        /// one entry, so index 0 is the only player.
        /// </summary>
        List<PlayerController> m_player;
        List<PhysicsShape> m_playerShape;
        PhysicsShapeDefinition m_playerDef;
        List<Renderer.SpriteInstance> m_ground;
        Renderer.SpriteInstance m_bg;
        Renderer.SpriteInstance m_bgGrad;
        Renderer.RenderLight m_light;
        Enviroment.Enviroment m_env;
        RoundOptions m_roundOptions;
        /// <summary>
        /// Kept in step with m_basePositions, so statue i stands on base i and is labelled by
        /// m_text[2i] and m_text[2i+1].
        /// </summary>
        List<PhysicsShape> m_statues;
        /// <summary>
        /// m_cam is the camera position that moves smoothly toward the player. m_camVel is its
        /// velocity in units per second, because each use scales it by FractionOfSecond.
        /// </summary>
        Vector2 m_cam, m_camVel;
        /// <summary>
        /// Index of a player whose input HandleInput skips; -1 matches no index, so every player
        /// gets input.
        /// </summary>
        int m_deadPlayer = -1;
        List<Vector2> m_basePositions;
        /// <summary>
        /// Holds two strings per statue: the score key without its first character (the category
        /// name), then the score with a leading space.
        /// </summary>
        List<String> m_text;
        /// <summary>
        /// Gamepad index that was pressing A when the room was built, or -1 for keyboard. The loop
        /// overwrites on each hit, so if several pads press A the highest index wins.
        /// </summary>
        int m_controller;
        public TrophyRoom(RoundOptions roundOptions)
            : base(false, false, false)
        {
            GameComponents.CommonComponents.InitContainers();
            m_controller = -1;
            for (int i = 0; i < 4; i++)
            {
                if (ControlManager.PressedButton(i, Buttons.A))
                {
                    m_controller = i;
                }
            }
            m_statues = new List<PhysicsShape>();
            m_roundOptions = roundOptions;
            m_light = new Renderer.RenderLight(new Vector3(300, -100, 130), 1f, 1000, Color.Cyan);
             m_light.range = 10000;
             m_light.color = Color.LightGoldenrodYellow;
             m_ground = new List<Renderer.SpriteInstance>();
             m_bg = Renderer.TextureContainer.GetSprite("images/whitesquare", Vector2.Zero, -1f);
             m_bg.Color = new Color(.3f, .3f, .3f);
            m_bg.Color = new Color(.1f, .1f, .1f);
             m_bg.FlatColor = false;
             m_bgGrad = Renderer.TextureContainer.GetSprite("images/graydient", Vector2.Zero, -.2f);
             m_bgGrad.Alpha = .3f;
             m_bgGrad.Additive = true;
             m_bgGrad.FlatColor = false;
            // Gravity is scaled by 400 from the round option. Clearing the contact list afterward
            // makes the new scene start with no contacts held in the simulation.
            PhysicsHandler.PhysicsObjectManager.Initialize(400*m_roundOptions.Gravity,200);
             PhysicsHandler.PhysicsObjectManager.GetSimulation().ContactList.Clear();
             Renderer.TextureContainer.GetPage("images/humanClean").NormTex =
                 Renderer.TextureContainer.GetTexture("images/humanCleanNorm");

            // One definition is shared by the player and every statue, so they all have the same
            // bodies, joints and sprite count, which lets stored poses be applied by index.
            m_playerDef = PhysicsShapeDefinition.Generate(1);

             m_playerShape = new List<PhysicsShape>();
             m_player = new List<PlayerController>();

             // Runs once with i = 0, giving pos = (-1200 * 0.5, 200) = (-600, 200).
             for (int i = 0; i < 1; i++)
             {
                 var pos = new Vector2(-1200 * (float)(.5f-i), 200);
                 GeneratePlayer(pos);

                 // The player's geoms go into Cat2, separate from the statues' Cat3.
                 for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                 {
                     m_playerShape[i].m_phyObjs[j].GetGeom().CollisionCategories = FarseerPhysics.Dynamics.Category.Cat2;
                 }
             }
             // Each score key starts with a character that marks the environment mode; the rest of
             // the key is the category name.
             var scores = SaveManager.Scores.Keys.ToList();
             var stinderdPosx = 0;

             m_basePositions = new List<Vector2>();
             var topColors = new List<Color>();
             m_text = new List<string>();
             //create base platform
            for (int i = 0; i < scores.Count; i++)
            {
                // Keeps keys whose first character equals the first letter of the current mode's
                // enum name (for normal, keys starting with 'n'), and only when that key has at
                // least one score.
                if(RoundOptions.IsSpaceOrStorm.ToString()[0].Equals(scores[i][0]) && SaveManager.Scores[scores[i]].Count > 0
                   )
                {
                    // The statue takes the first stored pose for the key. Object j gets position
                    // and rotation j, which relies on the pose lists matching the shared
                    // definition's object order.
                    AddStatue();
                    for (int j = 0; j < m_statues.Last().m_phyObjs.Count; j++)
                    {
                        m_statues.Last().m_phyObjs[j].Position = SaveManager.ScorePosePositions[scores[i]][0][j];
                        m_statues.Last().m_phyObjs[j].Rotation = SaveManager.ScorePoseRotations[scores[i]][0][j];
                    }
                    //centering figure to base
                    var boundMax = m_statues.Last().GetBoundMaxs();
                    var boundMin = m_statues.Last().GetBoundMins();
                    var boundLocX = (boundMin + boundMax).X / 2;
                    var boundHighY = boundMax.Y;
                    for (int j = 0; j < m_statues.Last().m_phyObjs.Count; j++)
                    {
                        // m_statues.Count already includes the new statue. The first statue is
                        // centered at x = 200, the second at 800, the third at 1400.
                        m_statues.Last().m_phyObjs[j].Position += new Vector2(-boundLocX - 400 + 600 * m_statues.Count, -boundHighY + 300);
                    }

                    // After the loop this holds the x of the last base, or 0 when no statue was
                    // added, and the environment receives it.
                    stinderdPosx = -400 + 600 * m_statues.Count;
                    m_basePositions.Add(new Vector2(stinderdPosx, 400));
                    // Each base gets the color of its statue's first sprite, passed on to the
                    // environment.
                    topColors.Add(m_statues.Last().sprites[0].Color);
                    m_text.Add(scores[i].Substring(1));
                    m_text.Add(" "+SaveManager.Scores[scores[i]][0]);
                }
            }
            // The environment is built last, because it needs the full list of base positions and
            // colors.
            m_env = new Enviroment.TrophyEnv(stinderdPosx, m_basePositions, topColors);
        }

        /// <summary>
        /// Appends one static statue with a random tint and a randomly chosen metal finish; the
        /// constructor then poses and moves it.
        /// </summary>
        public void AddStatue()
        {
            m_statues.Add(new PhysicsShape(m_playerDef,false));
            // randCol = 1 - r*r pulls the blend toward the gold vector. For r = 0.5, randCol =
            // 0.75, so col is 75% gold and 25% carne.
            float randCol = RandomGenConst.GetRand(0, 1);
            randCol *= randCol;
            randCol = 1 - randCol;
            Vector3 gold=new Vector3((float)(253f / 255f), (float)(200f / 255), (float)(158 / 255f));
            Vector3 carne = new Vector3((float)(68 / 255f), (float)(34 / 255f), (float)(6 / 255f));
            Color col = new Color(gold * randCol + carne * (1 - randCol));
            // One random offset from 0 to 4 is added to every sprite depth of this statue, so the
            // statue keeps its internal layering while moving as a whole against other figures.
            float depth = RandomGenConst.GetRand(0, 4);
            for (int i = 0; i < m_statues.Last().sprites.Count; i++)
            {
                var r = m_statues.Last().sprites[i];
                r.Depth = r.Depth + depth;
            }
            // Gold is also the default before the switch, so a type value that matches no case
            // keeps the gold item color and skin.
            Color itemCol = Color.Gold;
            OutfitDefinition o = new OutfitDefinition(false);
            o.SkinTone = new Color(208, 150, 11);
            var type= RandomGenConst.GetRandInt(0, 3);
            switch (type)
            {
                case 0:
                    itemCol = Color.Gold;
                    o.SkinTone = new Color(208, 150, 11); 
                    break;
                case 1:
                    itemCol = Color.Silver;
                    o.SkinTone = new Color(130,130,130);
                    break;
                case 2:
                    itemCol = (new Color(129, 66, 0));
                    o.SkinTone = new Color(173, 98, 1);
                    break;
            }
            // With a chance of about 1 in 30, the skin uses the blended col instead of the metal
            // tone.
            if(RandomGenConst.GetRand(0,1)<1f/30f)
            {
                o.SkinTone = col;
            }
            o.ApplyToModel(m_statues.Last(), col, itemCol, false);
            // Every body of the statue is made static and placed in Cat3, apart from the player's
            // Cat2.
            for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
            {
                m_statues.Last().m_phyObjs[i].Static = true;
                m_statues.Last().m_phyObjs[i].CollisionCategory = FarseerPhysics.Dynamics.Category.Cat3;
            }
            // Sensor bodies are disabled and their sprites hidden. This relies on sprites[i]
            // belonging to m_phyObjs[i].
            for (int i = 0; i < m_statues.Last().m_phyObjs.Count; i++)
            {
                if (!m_statues.Last().m_phyObjs[i].Static)
                {
                    m_statues.Last().m_phyObjs[i].Static = true;
                }
                if (m_statues.Last().m_phyObjs[i].Sensor)
                {
                    m_statues.Last().m_phyObjs[i].Enabled = false;
                    m_statues.Last().sprites[i].Alpha = 0;
                }
            }
        }


        public void PlaySound()
        {
        }

        /// <summary>
        /// Eases the camera toward the player using an acceleration, a constant drag and clamping
        /// to the environment bounds shrunk by half the screen on each side.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            float camMinX = m_env.GetEnvDim().Left + Renderer.SceneRenderer.GetScreenDim().X / 2;
            float camMaxX = m_env.GetEnvDim().Right - Renderer.SceneRenderer.GetScreenDim().X / 2;
            float camMinY = m_env.GetEnvDim().Bottom + Renderer.SceneRenderer.GetScreenDim().Y / 2;
            float camMaxY = m_env.GetEnvDim().Top - Renderer.SceneRenderer.GetScreenDim().Y / 2;
            var posCam = m_playerShape[0].sprites[0].Position;
            // When the clamped X range is nearly symmetric around zero (sum of the limits under
            // 200), the target X is pulled toward the center: a player at 1000 gives a target of
            // 700.
            if (Math.Abs(camMinX + camMaxX) < 200)
            {
                posCam.X = posCam.X * .7f;
            }
            posCam.X = Math.Max(camMinX, posCam.X);
            posCam.X = Math.Min(camMaxX, posCam.X);
            posCam.Y = Math.Min(posCam.Y, camMaxY);
            posCam.Y = Math.Max(posCam.Y, camMinY);
            // The camera only accelerates when it is away from the target; at zero distance
            // Normalize is never called on a zero vector.
            var lenCam = (posCam - m_cam).Length();
            if (lenCam > 0)
            {
                // Acceleration is 4 times the distance but never below 2000 (distance 1000 gives
                // 4000, distance 100 gives 2000), and under 30 units it drops to the distance
                // itself so the camera settles gently.
                var accCam = Math.Max(2000, 4 * lenCam);
                if(lenCam<30)
                {
                    accCam = lenCam;
                }
                // A constant drag of 800 units per second squared, applied against the current
                // velocity.
                if (m_camVel.Length() > 0)
                {
                    var dcc = 800;
                    m_camVel -= gameTime.FractionOfSecond * Vector2.Normalize(m_camVel) * dcc;
                }
                m_camVel += accCam * Vector2.Normalize(posCam - m_cam) * gameTime.FractionOfSecond;
                // If the velocity points away from the target on either axis and differs from the
                // offset by more than 300, the pull is applied a second time this frame to turn
                // the camera around faster.
                if(Math.Sign(m_camVel.X)!=Math.Sign((posCam-m_cam).X) || Math.Sign(m_camVel.Y) != Math.Sign((posCam - m_cam).Y))
                {
                    if ((m_camVel - (posCam - m_cam)).Length() > 300)
                        m_camVel += accCam * Vector2.Normalize(posCam - m_cam) * gameTime.FractionOfSecond;
                }
            }
            // The camera moves, then is clamped to the same bounds as the target.
            m_cam += m_camVel * gameTime.FractionOfSecond;
            m_cam.X = Math.Max(camMinX, m_cam.X);
            m_cam.X = Math.Min(camMaxX, m_cam.X);
            m_cam.Y = Math.Min(m_cam.Y, camMaxY);
            m_cam.Y = Math.Max(m_cam.Y, camMinY);
            // Any velocity component still pushing into a clamped edge is zeroed, so speed does
            // not build up against the wall.
            if (m_cam.X == camMinX && m_camVel.X < 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.X == camMaxX && m_camVel.X > 0)
            {
                m_camVel.X = 0;
            }
            if (m_cam.Y == camMaxY && m_camVel.Y > 0)
            {
                m_camVel.Y = 0;
            }
            if (m_cam.Y == camMinY && m_camVel.Y < 0)
            {
                m_camVel.Y = 0;
            }

            // Only the top screen moves the renderer camera, so a screen opened above this one
            // keeps its own view.
            if (ScreenStorage.PeekScreen() == this)
            {
                Renderer.SceneRenderer.MoveCamera(m_cam, 0f, 1f);
            }
        }


        /// <summary>
        /// Draws the prompts, environment, light, background layers, player, nearby statues with
        /// labels, headers and ground, then sets the camera again.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            // Text name of the current mode, used in the header.
            string space = "";
            switch (RoundOptions.IsSpaceOrStorm)
            {
                case RoundOptionEnums.IsSpace.normal:
                    space = "normal";
                    break;
                case RoundOptionEnums.IsSpace.space:
                    space = "space";
                    break;
                case RoundOptionEnums.IsSpace.storm:
                    space = "storm";
                    break;
            }
            if (ScreenStorage.PeekScreen() == this)
            {
                // When Steam is connected and the player is within 180 units horizontally of a
                // base, shows the leaderboard prompt. It uses the gamepad glyph if a pad was
                // picked and the key name otherwise, plus that base's category name.
                if (Steam.Manager.IsConnectedSteam)
                {
                    for (int i = 0; i < m_basePositions.Count; i++)
                    {
                        if (Math.Abs(m_basePositions[i].X - m_playerShape[0].sprites[0].Position.X) < 180)
                        {
                            if (m_controller >= 0)
                            {
                                CommonComponents.CleanTextDraw(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK] + " - Open Leaderboard", .7f,
                                    Renderer.SceneRenderer.GetCameraPosition() + new Vector2(0, -200), true);
                            }
                            else
                            {
                                CommonComponents.CleanTextDraw(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK] + " - Open Leaderboard", .7f,
                                    Renderer.SceneRenderer.GetCameraPosition() + new Vector2(0, -200), true);
                            }
                            
                            // m_text[i*2] is the category name of base i.
                            CommonComponents.CleanTextDraw("for " + m_text[i*2], .7f,
                                Renderer.SceneRenderer.GetCameraPosition() + new Vector2(0, -160), true);
                        }
                    }
                }
            }
            m_env.Draw(gameTime);
            // The light follows the camera at a fixed offset, with the camera Y negated.
            m_light.pos = new Vector3(Renderer.SceneRenderer.GetCameraPosition().X + 2700, -Renderer.SceneRenderer.GetCameraPosition().Y + 1200, 140);
            m_light.Draw(gameTime);
            m_light.Draw(gameTime);
            // Dividing the screen size by the zoom makes the background cover the whole view at
            // any zoom; it is centered on the camera.
            m_bg.SurfaceScale = Renderer.SceneRenderer.GetScreenDim() / Renderer.SceneRenderer.GetCameraZoom();
            m_bg.Position = Renderer.SceneRenderer.GetCameraPosition();
            m_bg.Draw(gameTime);
            m_bgGrad.Position = Renderer.SceneRenderer.GetCameraPosition();
            m_bgGrad.SurfaceScale = Renderer.SceneRenderer.GetScreenDim() / Renderer.SceneRenderer.GetCameraZoom();
            m_bgGrad.Draw(gameTime);
            for (int i = 0; i < m_player.Count; i++)
            {
                // The player's body is drawn only once its controller reports the first frame
                // passed; the controller itself is drawn every frame.
                if (m_player[i].FirstFramePassed)
                {
                    m_playerShape[i].Draw(gameTime);
                }
                m_player[i].Draw(gameTime);
            }
            for (int i = 0; i < m_statues.Count; i++)
            {
                // Statues and their labels are drawn only when their base is within 1000 units
                // horizontally of the camera.
                if (Math.Abs(m_basePositions[i].X - Renderer.SceneRenderer.GetCameraPosition().X) < 1000)
                {
                    // Labels use 20% of the statue's first sprite color, a darkened shade of the
                    // statue's tint.
                    var textCol=new Color(m_statues[i].sprites[0].Color.ToVector3() * .2f);


                    // Category name 60 units above the base at scale 0.4, then the score 30 units
                    // above at scale 0.7.
                    Renderer.SceneRenderer.DrawStringCentered(Renderer.fonts.MenuFont, m_text[i * 2], m_basePositions[i] + new Vector2(0, -60), textCol, .4f * Vector2.One, 1000);

                    Renderer.SceneRenderer.DrawStringCentered(Renderer.fonts.MenuFont, m_text[i * 2 + 1], m_basePositions[i] + new Vector2(0, -30), textCol, .7f * Vector2.One, 1000);
                    m_statues[i].Draw(gameTime);

                }
                
            }
            if (ScreenStorage.PeekScreen() == this)
            {
                // The header offset depends on the resolution setting: 400 left for index 0, 600
                // left otherwise.
                if (SaveManager.ResolutionIndex == 0)
                    CommonComponents.CleanTextDraw("Scores for " + space + " env", .5f,
                        Renderer.SceneRenderer.GetCameraPosition() - new Vector2(400, 300), false);
                else
                    CommonComponents.CleanTextDraw("Scores for " + space + " env", .5f,
                        Renderer.SceneRenderer.GetCameraPosition() - new Vector2(600, 300), false);
                
                // When no saved score matched the mode, a two-line message is centered on the
                // camera.
                if(m_statues.Count==0)
                {
                    CommonComponents.CleanTextDraw("You have not gotten", 1, Renderer.SceneRenderer.GetCameraPosition(), true);
                    CommonComponents.CleanTextDraw("any scores yet", 1, Renderer.SceneRenderer.GetCameraPosition()+new Vector2(0,60), true);
                }
            }
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
            // The camera is set again at the end of drawing, with the same guard as in MoveCam.
            if (ScreenStorage.PeekScreen() == this)
            {
                Renderer.SceneRenderer.MoveCamera(m_cam, 0f, 1f);
            }
        }

        /// <summary>
        /// Escape opens the pause screen for index 0. Otherwise, each pad pressing back opens the
        /// pause screen for that pad's index.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.KeyPressed(Keys.Escape))
            {
                new NewPause(0, false, null, 0ul);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (ControlManager.PressedBackButton(i))
                    {
                        new NewPause(i, false, null, 0ul);
                    }
                }
            }
            // Input goes to every player except the one whose index is in m_deadPlayer.
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                if (m_deadPlayer != i)
                {
                    m_player[i].HandleInput(gameTime);
                }
            }
            // With Steam connected, pressing the check-mark key, or the check-mark button on the
            // chosen pad, while near a base opens a global leaderboard around the user. The
            // leaderboard name is the mode enum joined to the base's category name.
            if (Steam.Manager.IsConnectedSteam)
            {
                for (int i = 0; i < m_basePositions.Count; i++)
                {
                    if (Math.Abs(m_basePositions[i].X - m_playerShape[0].sprites[0].Position.X) < 180)
                    {
                        if (ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]) || 
                            (m_controller>=0 && ControlManager.PressedButton(m_controller,SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK])))
                        {
                            new Leaderboard(RoundOptions.IsSpaceOrStorm + m_text[i*2], 0,
                                Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
                        }
                    }
                }    
            }
        }

        /// <summary>
        /// The environment and physics step first, then wind changes velocities for the next step,
        /// then the statues and the player update, and finally the camera follows the player's new
        /// position.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            m_env.Update(gameTime, Vector2.Zero);

            PhysicsHandler.PhysicsObjectManager.Update(gameTime, 1f);
            // Wind is a vector (0, MaxWind * dt) rotated by WindDirection and added to each
            // non-sensor player body every frame, so MaxWind works as an acceleration. With
            // MaxWind 100 and dt 0.016, each frame adds 1.6.
            Vector2 windVec = MathTools.VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind * gameTime.FractionOfSecond), m_roundOptions.WindDirection);
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                {
                    if (!m_playerShape[i].m_phyObjs[j].Sensor)
                    {
                        m_playerShape[i].m_phyObjs[j].Velocity += windVec;
                    }
                }
            }
            for (int i = 0; i < m_statues.Count; i++)
            {
                m_statues[i].Update(gameTime);
            }

            //update player
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                m_player[i].Update(gameTime);
                m_playerShape[i].Update(gameTime);
            }

            //MoveCam
            MoveCam(gameTime);
        }

        /// <summary>
        /// Builds the player's ragdoll and controller: places and weights the bodies, tints and
        /// dresses it, turns off self-collision, replaces sensor parts with circles and adds joint
        /// friction.
        /// </summary>
        void GeneratePlayer(Vector2 pos)
        {
            m_playerShape.Add(new PhysicsShape(m_playerDef,false));
            for (int j = 0; j < m_playerShape.Last().m_phyObjs.Count; j++)
            {
                //initial position
                m_playerShape.Last().m_phyObjs[j].Position += 5000 * Vector2.UnitX - 1000 * Vector2.UnitY;
                m_playerShape.Last().m_phyObjs[j].Position = pos;

                // Mass is multiplied by ClimberWeight, so a weight of 2 doubles each body's mass.
                m_playerShape.Last().m_phyObjs[j].Mass *= m_roundOptions.ClimberWeight;
            }
            //color
            float randCol = RandomGenConst.GetRand(0, 1);
            randCol *= randCol;
            randCol = 1 - randCol;
            Vector3 gold = new Vector3((float)(253f / 255f), (float)(200f / 255), (float)(158 / 255f));
            Vector3 carne = new Vector3((float)(68/255f), (float)(34/255f), (float)(6/255f));
            Color col = new Color(gold * randCol + carne * (1-randCol));
            float depth = RandomGenConst.GetRand(0, 4);
            for (int i = 0; i < m_playerShape.Last().sprites.Count; i++)
            {
                var r =m_playerShape.Last().sprites[i];
                r.Depth = r.Depth + depth;
            }
            // The first player gets a blue item color and any later player red; with one player it
            // is blue.
            Color itemCol = Color.Blue;
            if (m_player.Count == 0)
                itemCol = Color.Blue;
            else
                itemCol = Color.Red;
             OutfitDefinition o = null;
             if (o == null || o.IsNil)
             {
                 o = new OutfitDefinition(true);
             }
             
            o.ApplyToModel(m_playerShape.Last(), col, itemCol, false);

            // Every pair of the ragdoll's own bodies ignores collisions with each other.
            for (int j = 0; j < m_playerShape.Last().m_phyObjs.Count; j++)
            {
                for (int k = 0; k < m_playerShape.Last().m_phyObjs.Count; k++)
                {
                    if (j != k)
                    {
                        m_playerShape.Last().m_phyObjs[j].GetGeom().IgnoreCollisionWith(m_playerShape.Last().m_phyObjs[k].GetGeom());
                    }
                }
                // A sensor body is swapped for a circle of radius 20 on the first joint that uses
                // it. A new representation is created at that joint's definition position plus
                // pos, the old joint is removed, and a revolute joint links the circle to the
                // joint's other body.
                if (m_playerShape.Last().m_phyObjs[j].Sensor)
                {
                    for (int k = 0; k < m_playerShape.Last().jointObjs.Count; k++)
                    {
                        int size = 20;
                        bool success = false;
                        PhysicsHandler.PhysicalRepresentation p = null;
                        if (m_playerShape.Last().jointObjs[k].BodyA == m_playerShape.Last().m_phyObjs[j].GetGeom())
                        {
                            success = true;
                            // This uses m_pos[k] for joint k, which relies on the definition's
                            // joint positions matching the order of jointObjs.
                            p = PhysicsHandler.PhysicsObjectManager.CreatePhysicalRepresentation(size, m_playerDef.m_joints.m_pos[k] + pos,
                                FarseerPhysics.Dynamics.Category.Cat1, true);

                            PhysicsHandler.PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.Last().jointObjs[k]);

                            m_playerShape.Last().jointObjs[k] = FarseerPhysics.Factories.JointFactory.CreateRevoluteJoint(
                                p.GetGeom(),
                                m_playerShape.Last().jointObjs[k].BodyB,
                                m_playerShape.Last().jointObjs[k].BodyB.GetLocalPoint(p.GetGeom().Position));
                            // The replacement joint is added to the simulation and stored in the
                            // same slot k, so the shape keeps its joint list order.
                            PhysicsHandler.PhysicsObjectManager.GetSimulation().AddJoint(m_playerShape.Last().jointObjs[k]);
                        }
                        else if (m_playerShape.Last().jointObjs[k].BodyB == m_playerShape.Last().m_phyObjs[j].GetGeom())
                        {
                            success = true;
                            p = PhysicsHandler.PhysicsObjectManager.CreatePhysicalRepresentation(size, m_playerDef.m_joints.m_pos[k] + pos,
                                FarseerPhysics.Dynamics.Category.Cat1, true);
                            PhysicsHandler.PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.Last().jointObjs[k]);

                            m_playerShape.Last().jointObjs[k] = FarseerPhysics.Factories.JointFactory.CreateRevoluteJoint(
                                m_playerShape.Last().jointObjs[k].BodyA,
                                p.GetGeom(),
                                p.GetGeom().GetLocalPoint(p.GetGeom().Position));

                            PhysicsHandler.PhysicsObjectManager.GetSimulation().AddJoint(m_playerShape.Last().jointObjs[k]);
                        }
                        // On a match, the old sensor object leaves the physics manager and slot j
                        // gets the circle. Its sprite becomes a circle 40 units wide (2 * size) at
                        // the old depth with zero offset, and it ignores collisions with the rest
                        // of the ragdoll.
                        if (success)
                        {
                            p.Sensor = true;
                            PhysicsHandler.PhysicsObjectManager.RemoveObject(m_playerShape.Last().m_phyObjs[j]);

                            m_playerShape.Last().m_phyObjs[j] = p;
                            m_playerShape.Last().sprites[j] = Renderer.TextureContainer.GetSprite(
                                "images/whitecircle", Vector2.Zero, m_playerShape.Last().sprites[j].Depth);
                            m_playerShape.Last().sprites[j].WidthScale = size * 2;
                            m_playerShape.Last().offsets[j] = Vector2.Zero;
                            for (int l = 0; l < m_playerShape.Last().m_phyObjs.Count; l++)
                            {
                                if (j != l)
                                {
                                    m_playerShape.Last().m_phyObjs[j].GetGeom().IgnoreCollisionWith(m_playerShape.Last().m_phyObjs[l].GetGeom());
                                }
                            }
                            // Only the first matching joint is replaced for each sensor body.
                            break;
                        }
                    }
                }
                m_playerShape.Last().sprites[j].FlatColor = false;
            }
            // Every revolute joint except the last gets a friction joint on the same bodies and
            // anchors, with torque capped at 8 * JointTension. The last revolute joint is instead
            // limited to -0.5 to 0.5 radians.
            for (int j = 0; j < m_playerShape.Last().jointObjs.Count; j++)
            {
                if (m_playerShape.Last().jointObjs[j] is FarseerPhysics.Dynamics.Joints.RevoluteJoint)
                {
                    if (j < m_playerShape.Last().jointObjs.Count - 1)
                    {
                        var f = new FarseerPhysics.Dynamics.Joints.FrictionJoint(m_playerShape.Last().jointObjs[j].BodyA, m_playerShape.Last().jointObjs[j].BodyB, ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.Last().jointObjs[j]).LocalAnchorA, ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.Last().jointObjs[j]).LocalAnchorB);
                        f.MaxTorque = 8 * m_roundOptions.JointTension;
                        PhysicsHandler.PhysicsObjectManager.GetSimulation().AddJoint(f);
                    }
                    else
                    {
                        ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.Last().jointObjs[j]).LowerLimit = -.5f;
                        ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.Last().jointObjs[j]).UpperLimit = .5f;
                    }
                }
            }

            // The controller receives the shape, the definition, the empty Nil callback and the
            // round options, then takes the pad index chosen in the constructor.
            m_player.Add(new PlayerController(m_playerShape.Last(), m_playerDef, Nil, true, m_roundOptions));
            m_player.Last().SetControls(m_controller);
        }

        public void Nil()
        {

        }

        /// <summary>
        /// Strings "-1" through "3" reassign the player's controls, while -2 means "no change".
        /// "Restart" resets the camera, pops this screen and builds a fresh room with the same
        /// options. "ErrorOccured" pops this screen and opens the top menu.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int controlMethod = -2;
            base.OnRegainFocus(applicatorInfo);
            if (applicatorInfo == "-1")
            {
                controlMethod = -1;
            }
            if (applicatorInfo == "0")
            {
                controlMethod = 0;
            }
            if (applicatorInfo == "1")
            {
                controlMethod = 1;
            }
            if(applicatorInfo == "2")
            {
                controlMethod = 2;
            }
            if (applicatorInfo == "3")
            {
                controlMethod = 3;
            }
            if (controlMethod >= -1)
            {
                m_player.Last().SetControls(controlMethod);
            }
            if (applicatorInfo == "Restart")
            {
                Renderer.SceneRenderer.MoveCamera(Vector2.Zero, 0f, 1f);
                ScreenStorage.PopScreen("");

                new TrophyRoom(m_roundOptions);
            }
            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new Screens.Menus.TopMenu();
            }
        }
    }
}
