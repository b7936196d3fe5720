/*
 * Runs a two-player round where the king earns score: a player whose body triggers the
 * environment's OnGoatCollide callback becomes king, and the king gains elapsed milliseconds each
 * Update. A non-sensor contact that involves bodies of both players kills the king and hands the
 * title to the other player. The callbacks only change the shared fields m_goatPlayer and
 * m_deadPlayer, and Update respawns the dead player through Kill after the physics step. Once the
 * king's score reaches MAX_SCORE, Draw shows the winner, HandleInput offers a restart or the menu,
 * scoring stops and the callbacks no longer move the crown.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MusicPlayer;
using PhysicsHandler;
using TormeBex;
using Renderer;

namespace Screens
{
    class KingGoat: Screen
    {
        List<PlayerController> m_player;
        List<PhysicsShape> m_playerShape;
        List<Color> m_playerColors;
        List<SpriteInstance> m_ground;
        SpriteInstance m_bg;

        RenderLight m_light;
        RoundTimer m_timer;
        List<List<OutfitDefinition>> m_outfits;
        Enviroment.Enviroment m_env;
        RoundOptions m_roundOptions;
        List<int> m_playerControlSettings;
        /// <summary>
        /// Player whose death OnSwordCollide recorded but Update has not yet respawned, or -1.
        /// While it is set, sword contacts are ignored and that player gets no input.
        /// </summary>
        int m_deadPlayer = -1;
        /// <summary>
        /// Index of the king, or -1 before anyone claims the title. With two players, 1 -
        /// m_goatPlayer is the other one.
        /// </summary>
        int m_goatPlayer;
        SpriteInstance m_crown;
        List<int> m_scores;
        /// <summary>
        /// Milliseconds as king needed to win. The screen shows it divided by 50, as 1000.
        /// </summary>
        const int MAX_SCORE = 50000;

        public KingGoat(List<List<OutfitDefinition>> outfits, RoundOptions roundOptions, List<int> controls) : base(false, false, false)
        {
            m_crown = TextureContainer.GetSprite("images/humanClean", new Rectangle(278, 597, 52, 28), new Vector2(), 1000);
            m_crown.Color = Color.Gold;

            m_playerColors = new List<Color>();
            m_playerColors.Add(Color.Lime);
            m_playerColors.Add(Color.Red);
            m_goatPlayer = -1;
            m_timer = new RoundTimer(30000, new Action(PlaySound), 3);
            m_outfits = outfits;
            m_roundOptions = roundOptions;

            CommonComponents.PlaySong(false);
            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;

            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);
            m_ground = new List<SpriteInstance>();

            m_bg = TextureContainer.GetSprite("images/whitesquare");
            m_bg.Color = new Color(.3f, .3f, .3f);
            m_bg.FlatColor = false;

            PhysicsObjectManager.Initialize(400 * m_roundOptions.Gravity, 200);
            m_env = new Enviroment.GoatField(OnGoatCollide);

            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            CommonComponents.InitContainers();

            m_playerShape = new List<PhysicsShape>();
            m_player = new List<PlayerController>();
            if (controls != null)
            {
                m_playerControlSettings = controls;
            }
            else
            {
                m_playerControlSettings = new List<int>();
            }
            // The passed outfits are replaced by one goat outfit per player, and restarts pass
            // this rebuilt list to the next KingGoat.
            m_outfits = new List<List<OutfitDefinition>>();
            m_scores = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                m_scores.Add(0);
                m_outfits.Add(new List<OutfitDefinition>());
                OutfitDefinition od = new OutfitDefinition(false);
                od.CustomBody = "images/goatBody";
                od.CustomFace = "images/goatface";
                od.SkinTone = Color.White;
                m_outfits[i].Add(od);

                // Player 0 starts at x -900 and player 1 at x 900, the same as the first two
                // respawn points in Kill.
                Vector2 startPos = new Vector2(-900f + 1800 * i, 200);
                CommonComponents.GeneratePlayer(startPos, i, m_player, m_playerShape, m_outfits, m_playerControlSettings, m_playerColors, m_roundOptions, Nil, Category.Cat2,OnSwordCollide,true);
            }

        }

        /// <summary>
        /// Counts how many players own either fixture's body, skipping sensor fixtures and frames
        /// with a death still pending. A count of 2 with a king below MAX_SCORE kills the king,
        /// moves the crown to the other player and returns true. A count of 1 with no king, where
        /// both fixtures are Cat2, crowns that player and returns false. Every other case returns
        /// true.
        /// </summary>
        public bool OnSwordCollide(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            if (!f1.IsSensor && !f2.IsSensor && m_deadPlayer < 0)
            {
                int count = 0;
                int pNum = 0;
                for (int j = 0; j < 2; j++)
                {
                    bool b = false;
                    for (int i = 0; i < m_playerShape[j].m_phyObjs.Count; i++)
                    {
                        if (m_playerShape[j].m_phyObjs[i].GetGeom() == f1.Body || m_playerShape[j].m_phyObjs[i].GetGeom() == f2.Body)
                        {
                            b = true;
                            break;
                        }

                    }
                    if (b)
                    {
                        count++;
                        if (m_goatPlayer < 0)
                            pNum = j;
                    }
                }

                if (count == 2 && m_goatPlayer >= 0)
                {
                    // A finished round keeps its winner, because a king at MAX_SCORE cannot be
                    // killed.
                    if (m_scores[m_goatPlayer] < MAX_SCORE)
                    {
                        m_deadPlayer = m_goatPlayer;
                        m_player[m_deadPlayer].Kill();
                        m_goatPlayer = 1 - m_goatPlayer;
                    }
                }
                else if (count == 1 && m_goatPlayer < 0)
                {
                    if (f1.CollisionCategories == Category.Cat2 && f2.CollisionCategories == Category.Cat2)
                    {
                        m_goatPlayer = pNum;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Crowns the first player found, checking player 0 before player 1, who owns either body,
        /// unless the king has already reached MAX_SCORE. It returns false on every path.
        /// </summary>
        public bool OnGoatCollide(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < m_playerShape[j].m_phyObjs.Count; i++)
                {
                    if (m_playerShape[j].m_phyObjs[i].GetGeom() == f1.Body || m_playerShape[j].m_phyObjs[i].GetGeom() == f2.Body)
                    {
                        if (m_goatPlayer < 0 || m_scores[m_goatPlayer] < MAX_SCORE)
                        {
                            m_goatPlayer = j;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        public void PlaySound()
        {
        }

        /// <summary>
        /// Picks the respawn point by squared distance to the other player's first physics object.
        /// It first finds the largest distance, then chooses the largest one strictly below it,
        /// which is the second-farthest point. Distances 100, 400 and 900 select the 400 point.
        /// With 900, 900 and 0, nothing qualifies and selectedPos stays at (0, 0).
        /// </summary>
        public void Kill(int player)
        {
            m_player[player].Disable();
            List<Vector2> spawns = new List<Vector2>();
            spawns.Add(new Vector2(-900,200));
            spawns.Add(new Vector2(900, 200));
            spawns.Add(new Vector2(0,0));

            float maxDist=0;
            for(int i = 0;i<spawns.Count;i++)
            {
                Vector2 dif = spawns[i] - m_playerShape[1 - player].m_phyObjs[0].Position;
                float dist = dif.LengthSquared();
                if (maxDist < dist)
                {
                    maxDist = dist;
                }
            }

            float minDist=0;
            Vector2 selectedPos = new Vector2();
            for (int i = 0; i < spawns.Count; i++)
            {
                Vector2 dif = spawns[i] - m_playerShape[1 - player].m_phyObjs[0].Position;
                float dist = dif.LengthSquared();
                if (minDist < dist && dist<maxDist)
                {
                    selectedPos = spawns[i];
                    minDist = dist;
                }
            }

            CommonComponents.GeneratePlayer(selectedPos, player, m_player, m_playerShape, m_outfits, m_playerControlSettings, m_playerColors, m_roundOptions, Nil, Category.Cat2, OnSwordCollide, true);
        }

        int Wait = 0;
        public override void Draw(TimeTracker gameTime)
        {
            bool gameOver = false;
            if (m_goatPlayer >=0 && m_scores[m_goatPlayer] >= MAX_SCORE)
            {
                gameOver = true;
            }
            if (gameOver)
            {
                CommonComponents.CleanTextDraw("Player " + (m_goatPlayer + 1) + " wins!",1, new Vector2(), true);
                CommonComponents.CleanTextDraw("Start - Play Again",.5f, new Vector2(0,70), true);
                CommonComponents.CleanTextDraw("Back - Return to Menu", .5f, new Vector2(0, 100), true);
            }

            if (m_goatPlayer >= 0)
            {
                // The crown takes the rotation of sprite 9 of the king's shape and sits 26 units
                // along that sprite's rotated -Y axis.
                m_crown.Rotation = m_playerShape[m_goatPlayer].sprites[9].Rotation;
                m_crown.Position = m_playerShape[m_goatPlayer].sprites[9].Position+MathTools.VectorTools.Rotate(new Vector2(0,-26),m_crown.Rotation);
                m_crown.Draw(gameTime);
                Wait++;
                // Fires first on the fifth frame and then every fourth frame: Wait climbs to 5,
                // drops to 1 and climbs again.
                if(Wait > 4)
                {
                    Wait -= 4;
                    for (int i = 0; i < m_playerShape[m_goatPlayer].sprites.Count; i++)
                    {
                        SpriteInstance si = m_playerShape[m_goatPlayer].sprites[i];
                        ParticleManager.GetParticle().Initialize(si.GetSpriteImage(), si.Position, si.Depth - 1.01f, 250, new Vector2(), true, Color.Yellow, Color.Yellow, si.WidthScale, si.WidthScale, true, new Vector2(), si.Rotation,-.01f, si.Origin);
                    }
                }
            }

            m_env.Draw(gameTime);
            Vector2 camCenter = new Vector2();
            if (m_goatPlayer >= 0)
            {
                camCenter = m_playerShape[m_goatPlayer].sprites[0].Position;
            }

            camCenter *= SceneRenderer.GetCameraZoom();
            float height = 200;
            if (m_goatPlayer >= 0)
            {
                CommonComponents.CleanTextDraw("King  - Player " + (m_goatPlayer + 1), 1, new Vector2(0, -260), true);
                // A score of 12,345 ms shows as 246 of 1000, using integer division.
                CommonComponents.CleanTextDraw((m_scores[m_goatPlayer] / 50) + " of " + (1000) , 1, new Vector2(0, -200), true);
                height += 50 *(float)Math.Sin( (m_scores[m_goatPlayer]/80f));
            }
            else
            {
                CommonComponents.CleanTextDraw("Grab the Goat King", 1, new Vector2(0, -200), true);
            }

            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X+200*4.5f, -SceneRenderer.GetCameraPosition().Y + 400f, 140);
            m_light.Draw(gameTime);
            // Dividing the screen size by the zoom gives the background's size in world units, so
            // it covers the view at any zoom.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim()/SceneRenderer.GetCameraZoom();
            m_bg.Draw(gameTime);

            for (int i = 0; i < m_player.Count; i++)
            {
                if (m_player[i].FirstFramePassed)
                {
                    m_playerShape[i].Draw(gameTime);
                }
                m_player[i].Draw(gameTime);
            }
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
        }

        public void MoveCam(TimeTracker gameTime)
        {
            if(ScreenStorage.PeekScreen()==this)
            {
                // Passes screen width divided by 2534.6536 with the centre fixed at the origin, so
                // a 1280-pixel-wide screen gives about 0.505. This runs only while this screen is
                // on top.
                float totalSize = 2534.6536f;
                SceneRenderer.MoveCamera(new Vector2(), 0, SceneRenderer.GetScreenDim().X / totalSize);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            bool gameOver = false;
            if (m_goatPlayer >= 0 && m_scores[m_goatPlayer] >= MAX_SCORE)
            {
                gameOver = true;
            }
            if (gameOver)
            {
                // Game over is worked out as in Draw and Update. The break ends the loop after the
                // first screen change, so the screen is popped only once.
                for (int i = 0; i < m_player.Count; i++)
                {
                    // KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK] is a keyboard alternative to Start. Either one restarts with the
                    // same outfits, options and controls.
                    if (ControlManager.PressedStart(i) || ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]))
                    {
                        ScreenStorage.PopScreen("");
                        new KingGoat(m_outfits, m_roundOptions, m_playerControlSettings);
                        break;
                    }
                    if (ControlManager.PressedBackButton(i) || ControlManager.KeyPressed(Keys.Escape))
                    {
                        ScreenStorage.PopScreen("");
                        new Screens.Menus.TopMenu();
                        break;
                    }
                }
            }
            else
            {
                if (ControlManager.KeyPressed(Keys.Escape))
                {
                    new NewPause(0, false, m_timer);
                }
                else if (ControlManager.PressedBackButton(0))
                {
                    new NewPause(0, false, m_timer);
                }
                else if (ControlManager.PressedBackButton(1))
                {
                    new NewPause(1, false, m_timer);
                }
            }
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                // The player waiting for respawn gets no input until Update has called Kill.
                if (m_deadPlayer != i)
                {
                    m_player[i].HandleInput(gameTime);
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            if (this == ScreenStorage.PeekScreen())
            {
                // A control setting of -2 opens a GameController screen, but only on frames where
                // this screen is on top. OnRegainFocus later stores the value that comes back.
                for (int i = 0; i < m_playerControlSettings.Count; i++)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        new GameController(new TournamentName("Player " + (i + 1), "", ""), true, m_playerControlSettings[0]);
                        break;
                    }
                }
            }
            bool gameOver = false;
            if (m_goatPlayer >= 0 && m_scores[m_goatPlayer] >= MAX_SCORE)
            {
                gameOver = true;
            }
            if (!gameOver&& m_goatPlayer>=0)
            {
                // A MAX_SCORE of 50000 means 50 seconds as king. The last frame can push the score
                // past 50000.
                m_scores[m_goatPlayer] += gameTime.ElapsedMilli;
            }

            m_env.Update(gameTime, new Vector2());
            PhysicsObjectManager.Update(gameTime, 1);
            // Wind is (0, MaxWind × FractionOfSecond) rotated by WindDirection and added to every
            // non-sensor body. For example, a MaxWind of 100 and a FractionOfSecond of 0.016 add
            // 1.6 units.
            Vector2 wind = MathTools.VectorTools.Rotate(new Vector2(0, m_roundOptions.MaxWind * gameTime.FractionOfSecond), m_roundOptions.WindDirection);
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                for (int j = 0; j < m_playerShape[i].m_phyObjs.Count; j++)
                {
                    if (!m_playerShape[i].m_phyObjs[j].Sensor)
                    {
                        m_playerShape[i].m_phyObjs[j].Velocity += wind;
                    }
                }
            }
            if (m_goatPlayer >= 0)
            {
                for (int j = 0; j < m_playerShape[m_goatPlayer].m_phyObjs.Count; j++)
                {
                    if (!m_playerShape[m_goatPlayer].m_phyObjs[j].Sensor)
                    {
                        // The king alone also gets 200 × FractionOfSecond of +Y velocity on top of
                        // the wind.
                        m_playerShape[m_goatPlayer].m_phyObjs[j].Velocity += new Vector2(0,200 * gameTime.FractionOfSecond);
                    }
                }
            }

            // Runs after PhysicsObjectManager.Update and then clears the field, so sword contacts
            // count again.
            if (m_deadPlayer >= 0)
            {
                Kill(m_deadPlayer);
                m_deadPlayer = -1;
            }
            for (int i = 0; i < m_playerShape.Count; i++)
            {
                m_player[i].Update(gameTime);
                m_playerShape[i].Update(gameTime);
            }
            MoveCam(gameTime);
        }

        public void Nil()
        {

        }

        /// <summary>
        /// An integer of -1 or more becomes the controls of the first player still set to -2.
        /// "Restart" starts a new round with null controls, which become an empty list.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int val = -2;
            base.OnRegainFocus(applicatorInfo);
            if (int.TryParse(applicatorInfo, out val) && val >= -1)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    if (m_playerControlSettings[i] == -2)
                    {
                        m_playerControlSettings[i] = val;
                        m_player[i].SetControls(val);
                        break;
                    }
                }
            }
            if(applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new Screens.Menus.TopMenu();
            }
            if (applicatorInfo == "Restart")
            {
                ScreenStorage.PopScreen("");
                new KingGoat(m_outfits, m_roundOptions, null);
            }
        }
    }
}
