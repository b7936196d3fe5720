/*
 * Team-selection menu screen that lists each saved outfit team plus a final entry, and shows a
 * swaying ragdoll preview wearing the highlighted team's first outfit. Moving the cursor runs the
 * row's highlight action, which tears down and rebuilds the preview through LoadBase, ClearPeople
 * and GeneratePeople; activating passes the cursor index to the exit delegate. Update keeps
 * retargeting a mouse joint on each figure and steps the shared physics simulation. Draw renders
 * the sliding markers, the preview and three layered text passes. Deleting a team rewrites the
 * saved default indices and replaces this screen with a new one.
 */
using Renderer;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MathTools;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using TormeBex;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework.Audio;

namespace Screens
{
    public class ChooseTeam : Screen
    {
        /// <summary>
        /// Receives the chosen row index: an index into SaveManager.Outfits for a team row, or
        /// Outfits.Count for the last row.
        /// </summary>
        IndexedAction m_exitAction;
        List<SoundEffect> m_slaps;

        public void ClearPeople()
        {
            // Null only on the first build from the constructor, before any preview exists.
            if (m_player != null)
            {
                for (int i = 0; i < m_player.Count; i++)
                {
                    for (int j = 0; j < m_player[i].jointObjs.Count; j++)
                    {
                        // Joints are disabled and removed before the bodies they connect.
                        m_player[i].jointObjs[j].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_player[i].jointObjs[j]);
                    }
                    for (int j = 0; j < m_player[i].m_phyObjs.Count; j++)
                    {
                        PhysicsObjectManager.RemoveObject(m_player[i].m_phyObjs[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one figure per entry in m_personOffs, which LoadBase fills with zero or one
        /// entry. m_player, m_Sensors and m_hold grow together, so index k refers to the same
        /// figure in each.
        /// </summary>
        public void GeneratePeople()
        {
            m_player = new List<PhysicsShape>();
            m_Sensors = new List<List<PhysicalRepresentation>>();
            m_hold = new List<FixedMouseJoint>();

            for (int k = 0; k < m_personOffs.Count; k++)
            {
                m_player.Add(new PhysicsShape(m_playerDef, false));
                float skincolor = RandomGenConst.GetRand(0, 1);
                // Squaring and then inverting biases the weight toward 1. A roll of 0.5 gives 0.25
                // and then 0.75, which is three quarters color1 and one quarter color2.
                skincolor *= skincolor;
                skincolor = 1 - skincolor; //More black
                Vector3 color1 = new Vector3(0.99215686f, 0.78431374f, 0.61960787f);
                Vector3 color2 = new Vector3(0.26666668f, 0.13333334f, 0.023529412f);
                m_Sensors.Add(new List<PhysicalRepresentation>());
                for (int i = 0; i < m_player.Last().sprites.Count; i++)
                {
                    var spriteInstance = m_player.Last().sprites[i];
                    // With the (300, 50) offset, every sprite depth drops by 50.
                    spriteInstance.Depth += m_personOffs[k].Y - 100;
                }
                for (int i = 0; i < m_player.Last().m_phyObjs.Count; i++)
                {
                    for (int j = 0; j < m_player.Last().m_phyObjs.Count; j++)
                    {
                        // With two or more parts, every part ends up with CollidesWith set to
                        // Category.None.
                        if (i != j)
                        {
                            m_player.Last().m_phyObjs[i].CollidesWith = Category.None;
                        }
                    }
                    // Sprites and physics parts are paired by index, so sprite i takes the skin
                    // colour for part i. The whole figure is moved down by 200 plus its offset.
                    m_player.Last().m_phyObjs[i].Position += new Vector2(0, 200) + m_personOffs[k];
                    m_player.Last().sprites[i].Color = new Color(color1 * skincolor + color2 * (1 - skincolor));
                    if (m_player.Last().m_phyObjs[i].Sensor)
                    {
                        m_Sensors.Last().Add(m_player.Last().m_phyObjs[i]);
                        // Sensor parts are collected for pinning below and hidden from view.
                        m_player.Last().sprites[i].Alpha = 0;
                    }
                }
                for (int i = 0; i < m_player.Last().jointObjs.Count; i++)
                {
                    if (m_player.Last().jointObjs[i] is RevoluteJoint)
                    {
                        // Every revolute joint except the last gets a friction joint at the same
                        // anchors with torque capped at 10. The last one gets limits of ±0.5
                        // radians instead.
                        if (i < m_player.Last().jointObjs.Count - 1)
                        {
                            //Fake center friction
                            FrictionJoint fj = new FrictionJoint(m_player.Last().jointObjs[i].BodyA, m_player.Last().jointObjs[i].BodyB,
                                ((RevoluteJoint)m_player.Last().jointObjs[i]).LocalAnchorA, ((RevoluteJoint)m_player.Last().jointObjs[i]).LocalAnchorB);
                            fj.MaxTorque = 10;
                            PhysicsObjectManager.GetSimulation().AddJoint(fj);
                        }
                        else
                        {
                            ((RevoluteJoint)m_player.Last().jointObjs[i]).LowerLimit = -0.5f;
                            ((RevoluteJoint)m_player.Last().jointObjs[i]).UpperLimit = 0.5f;
                        }
                    }
                }
                // Requires at least two sensor parts in the shape; the first two are made static.
                m_Sensors.Last()[1].Static = true;
                m_Sensors.Last()[0].Static = true;

                // Part 0 is kept from rotating and is pulled by a mouse joint capped at 400 force.
                // Its target starts at the origin and is replaced by Update every half second.
                FixedAngleJoint faj = new FixedAngleJoint(m_player.Last().m_phyObjs[0].GetGeom());
                PhysicsObjectManager.GetSimulation().AddJoint(faj);
                var v = m_player.Last().m_phyObjs[0].GetGeom().Position;
                m_hold.Add(new FixedMouseJoint(m_player.Last().m_phyObjs[0].GetGeom(), v));
                m_hold.Last().MaxForce = 400;
                PhysicsObjectManager.GetSimulation().AddJoint(m_hold.Last());
                m_hold.Last().WorldAnchorB = new Vector2();

                Color color = new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1));
                // Ensures the cursor's team has an outfit before reading it. This only runs when
                // the cursor is on a team row, because LoadBase adds no offset for the last row.
                if (SaveManager.Outfits.Count == 0)
                {
                    SaveManager.Outfits.Add(new List<OutfitDefinition>());
                }
                if (SaveManager.Outfits[m_iCursor].Count == 0)
                {
                    SaveManager.Outfits[m_iCursor].Add(new TormeBex.OutfitDefinition(false));
                }
                // The highlighted team's first outfit is applied with the skin colour and a random
                // second colour.
                m_curDef = SaveManager.Outfits[m_iCursor][0];
                m_curDef.ApplyToModel(m_player.Last(), m_player.Last().sprites[0].Color, color, false);
            }
        }

        /// <summary>
        /// showAdd controls both deletion and the last row's label. A negative controller hides the
        /// list and shows a prompt instead.
        /// </summary>
        public ChooseTeam(IndexedAction exitAction, bool showAdd, int controller)
            : base(false, false, false)
        {
            m_unlockString = TextureContainer.GetSprite("images/unlockString", Vector2.Zero, 10000);
            m_canDelete = showAdd;
            m_controller = controller;
            m_exitAction = exitAction;
            m_slaps = new List<SoundEffect>();
            // Loads slap1 through slap31; one is picked at random on each menu input.
            for (int i = 1; i <= 31; i++)
            {
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + i.ToString()));
            }
            SceneRenderer.MoveCamera(Vector2.Zero, 0, 1);
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");
            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            // Overrides the constructor values. The light sits 900 right of and 400 off the camera
            // position, with Y negated.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 140);

            m_playerDef = PhysicsShapeDefinition.Generate(1);

            m_Bg = TextureContainer.GetSprite("images/menuBg", Vector2.Zero, -1000);
            m_Bg.SurfaceScale = SceneRenderer.GetScreenDim();
            SceneRenderer.MoveCamera(Vector2.Zero, 0, 1);

            // Physics must be initialized before BaseMenu, whose LoadBase adds the preview bodies
            // and joints to the simulation.
            PhysicsObjectManager.Initialize(400, 200);
            m_descriptions = new List<string>();

            BaseMenu();

            if (!showAdd)
            {
                // Only the label changes; the row still runs AddTeam with the last index.
                m_text[m_text.Count - 1] = "Default Team";
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // Rebuilds the preview whenever the screen regains focus, so a team changed elsewhere
            // is redrawn.
            LoadBase();
        }

        /// <summary>
        /// Resets the cursor and rebuilds the three parallel lists: one row per saved team, named
        /// from OutfitTeamNames, then the final row. All rows share AddTeam and SelectSolo, so the
        /// row index alone tells them apart.
        /// </summary>
        public void BaseMenu()
        {
            m_iCursor = 0;
            m_highlightActions = new List<Action>();
            m_text = new List<string>();
            m_actions = new List<Action>();
            for (int i = 0; i < SaveManager.Outfits.Count; i++)
            {
                m_text.Add("Load team" + SaveManager.OutfitTeamNames[i]);
                m_actions.Add(AddTeam);
                m_highlightActions.Add(SelectSolo);
            }

            m_text.Add("Add Team");
            m_actions.Add(AddTeam);
            m_highlightActions.Add(SelectSolo);

            m_menuMarker = new List<SpriteInstance>();
            // At most seven markers, matching the seven visible text rows. They start off to the
            // left at an x offset of -1000.
            for (int i = 0; i < Math.Min(7, m_text.Count); i++)
            {
                m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", Vector2.Zero, 1));
                m_menuMarker[i].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000, 300 + i * 55);
            }
            LoadBase();
        }

        public void AddTeam()
        {
            m_exitAction(m_iCursor);
        }

        public void LoadBase()
        {
            ClearPeople();
            m_descriptions = new List<string>();
            m_personOffs = new List<Vector2>();
            // The last row gets no offset, so no figure is generated for it.
            if (m_iCursor != m_text.Count - 1) m_personOffs.Add(new Vector2(300, 50));
            GeneratePeople();
        }

        public void SelectSolo()
        {
            LoadBase();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_light.Draw(gameTime);

            for (int i = 0; i < m_menuMarker.Count; i++)
            {
                // Visible row of the cursor. With more than 7 rows and the cursor past 5, it is
                // pinned to row 5; for example, cursor 9 of 12 gives 9 - 9 + 5 = 5.
                int id = m_iCursor;
                if (m_iCursor > 5 && m_text.Count > 7)
                {
                    id += -m_iCursor + 5;
                }
                if (i == id && m_controller >= 0)
                {
                    if (m_controller >= 0)
                    {
                        // The selected marker slides right at 3000 units per second and stops at x
                        // = -270. The others slide back to -1000.
                        m_menuMarker[i].Position += new Vector2(3000 * gameTime.FractionOfSecond, 0);
                        if (m_menuMarker[i].Position.X > -270)
                        {
                            m_menuMarker[i].Position = new Vector2(-270, m_menuMarker[i].Position.Y);
                        }
                    }
                }
                else
                {
                    m_menuMarker[i].Position -= new Vector2(3000 * gameTime.FractionOfSecond, 0);
                    if (m_menuMarker[i].Position.X < -1000)
                    {
                        m_menuMarker[i].Position = new Vector2(-1000, m_menuMarker[i].Position.Y);
                    }
                }
                m_menuMarker[i].Draw(gameTime);
            }

            m_Bg.Draw(gameTime);

            for (int i = 0; i < m_player.Count; i++)
            {
                m_player[i].Draw(gameTime);
            }

            m_unlockString.Position = new Vector2(220, 285);
            float d = GameComponents.TextDrawFlickerManager.GetVal();
            m_unlockString.Color = new Color(d, d, d);
            m_unlockString.Draw(gameTime);

            // Three text passes stacked by depth 100 + j. Pass 0 is a half-transparent black
            // shadow offset by (6, 6), pass 1 is the flickering fill, and pass 2 is a black
            // outline font.
            for (int j = 0; j < 3; j++)
            {
                Vector2 offset = new Vector2(0, 0);
                Color c = Color.White;
                Color c2 = new Color(d, d, d);
                var font = (j == 2) ? fonts.File300_Outline : fonts.File300_Big;
                if (j == 2)
                {
                    c = Color.Black;
                    c2 = c;
                }
                if (j == 0)
                {
                    c = Color.Black;
                    c.A = 128;
                    c2 = c;
                    offset = new Vector2(6, 6);
                }
                SceneRenderer.DrawStringCentered(font, "MOUNT YOUR CLOTHING", new Vector2(0, -220) + offset, c2, new Vector2(1.25f, 1.25f), 100 + j);
                SceneRenderer.DrawStringCentered(font, "A SIMULATED FASHIONLIKE EXPERIENCE", new Vector2(180, -160) + offset, c2, new Vector2(0.5f, 0.5f), 100 + j);
                if (m_canDelete)
                {
                    SceneRenderer.DrawStringCentered(font, "X - Delete Team", new Vector2(300, -100) + offset, c2, new Vector2(0.5f, 0.5f), 100 + j);
                }
                if (m_controller < 0)
                {
                    SceneRenderer.DrawStringCentered(font, "PRESS A", new Vector2(0, 50) + offset, c2, new Vector2(1.25f, 1.25f), 100 + j);
                }
                else
                {
                    for (int i = 0; i < m_text.Count; i++)
                    {
                        // The shadow pass skips menu rows and descriptions.
                        if (j != 0)
                        {
                            Color c3 = c;
                            if (i == m_iCursor)
                            {
                                c3 = (c2);
                            }
                            else if (j == 1)
                            {
                                // Unselected rows are grey in the fill pass and black in the
                                // outline pass.
                                c3 = new Color(0.6f, 0.6f, 0.6f);
                            }
                            int id = i;
                            // Rows scroll with the cursor. Cursor 9 of 12 shifts every row by -4,
                            // so rows 4 to 10 land on visible slots 0 to 6.
                            if (m_iCursor > 5 && m_text.Count > 7)
                            {
                                id += -m_iCursor + 5;
                            }
                            if (id < 7 && id >= 0)
                            {
                                SceneRenderer.DrawString(font, m_text[i], new Vector2(-560, -90 + (id) * 55) + offset, c3, new Vector2(0.85f, 0.85f), 100 + j);
                            }
                        }
                    }
                    for (int i = 0; i < m_descriptions.Count; i++)
                    {
                        if (j != 0)
                        {
                            SceneRenderer.DrawStringCentered(font, m_descriptions[i], new Vector2(280, -70 + i * 30) + offset, c2, new Vector2(0.5f, 0.5f), 100 + j);
                        }
                    }
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedDown(m_controller))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1, -0.2f, 0);
                m_iCursor++;
                // The cursor wraps in both directions, and each move runs the highlight action,
                // which rebuilds the preview.
                if (m_iCursor >= m_text.Count) m_iCursor = 0;
                m_highlightActions[m_iCursor]();
            }
            if (ControlManager.PressedUp(m_controller))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1, 0.2f, 0);
                m_iCursor--;
                if (m_iCursor < 0) m_iCursor = m_text.Count - 1;
                m_highlightActions[m_iCursor]();
            }
            if (ControlManager.PressedActivate(m_controller))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1, 0, 0);
                m_actions[m_iCursor]();
            }
            // The last row cannot be deleted.
            if (ControlManager.PressedButton(m_controller, Buttons.X) && m_canDelete && m_iCursor != m_actions.Count - 1)
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1, 0, 0);
                SaveManager.Outfits.RemoveAt(m_iCursor);
                // Saved default indices follow the removal: a deleted default becomes -1 and later
                // ones shift down. For example, default 3 becomes 2 after deleting team 1.
                if (m_iCursor == SaveManager.DefaultTeam)
                {
                    SaveManager.DefaultTeam = -1;
                }
                else if (m_iCursor < SaveManager.DefaultTeam)
                {
                    SaveManager.DefaultTeam--;
                }
                if (m_iCursor == SaveManager.DefaultTeam2)
                {
                    SaveManager.DefaultTeam2 = -1;
                }
                else if (m_iCursor < SaveManager.DefaultTeam2)
                {
                    SaveManager.DefaultTeam2--;
                }
                // The screen is popped and a new one is built with deletion enabled, so the list
                // and cursor start over.
                ScreenStorage.PopScreen("");
                new ChooseTeam(m_exitAction, true, m_controller);
                m_iCursor = 0;
            }
        }

        /// <summary>
        /// Milliseconds since the last target change.
        /// </summary>
        int m_timer;
        public override void Update(TimeTracker gameTime)
        {
            //remove locked text when not locked
            if (m_descriptions.Count > 0 && m_descriptions.Last() == "Locked in trial" && !Game1.IsTrial())
            {
                m_descriptions.RemoveAt(m_descriptions.Count - 1);
            }

            m_timer += gameTime.ElapsedMilli;
            bool changelookDir = false;
            if (m_timer > 500)
            {
                // Subtracting 500 rather than zeroing keeps the overshoot, so targets change on
                // average every half second.
                m_timer -= 500;
                changelookDir = true;
            }

            for (int k = 0; k < m_personOffs.Count; k++)
            {
                if (changelookDir)
                {
                    // The new target is a random point on an ellipse 0.5 wide and 0.25 high around
                    // the figure's base (offset plus (0, 200), divided by CONVERSION). The mouse
                    // joint then drags part 0 toward it.
                    Vector2 v = VectorTools.Rotate(new Vector2(1f / 2, 0), RandomGenIncon.GetRand(0, MathHelper.TwoPi));
                    v.Y = v.Y/2;
                    m_hold[k].WorldAnchorB = v + (m_personOffs[k] + new Vector2(0, 200)) / PhysicsObjectManager.CONVERSION;
                }
                // m_hold and m_player are indexed alongside m_personOffs, relying on
                // GeneratePeople having built one of each per offset.
                m_player[k].Update(gameTime);
            }
            PhysicsObjectManager.Update(gameTime, 1f);
        }

        SpriteInstance m_Bg;
        PhysicsShapeDefinition m_playerDef;
        RenderLight m_light;

        List<string> m_descriptions;

        List<PhysicsShape> m_player;
        /// <summary>
        /// Sensor parts per figure, in part order.
        /// </summary>
        List<List<PhysicalRepresentation>> m_Sensors;
        List<FixedMouseJoint> m_hold;
        List<Vector2> m_personOffs;

        OutfitDefinition m_curDef;

        List<string> m_text;
        List<Action> m_actions;
        List<Action> m_highlightActions;
        List<SpriteInstance> m_menuMarker;
        /// <summary>
        /// Current row; indexes m_text, m_actions and m_highlightActions together.
        /// </summary>
        int m_iCursor;

        SpriteInstance m_unlockString;

        /// <summary>
        /// Negative when no controller is assigned.
        /// </summary>
        int m_controller;
        bool m_canDelete;

        public delegate void IndexedAction(int i);
    }
}
