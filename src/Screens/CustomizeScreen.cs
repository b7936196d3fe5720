/*
 * Shows a customization menu with one ragdoll figure wearing the selected saved outfit of a team,
 * and lets the player cycle through, add and delete that team's outfits or open selector screens
 * for face, hat, body and paint. The constructor loads sounds, button sprites, a light, the
 * figure's shape definition and a fresh physics world, then BaseMenu builds the menu and LoadBase
 * builds the figure. Each change to the outfit list goes through OnRegainFocus, which saves and
 * rebuilds the figure with ClearPeople followed by GeneratePeople. Update nudges the figure every
 * 500 ms and steps physics; Draw renders markers, figure and text in three layered passes.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Renderer;
using MathTools;
using PhysicsHandler;
using Microsoft.Xna.Framework.Audio;
using TormeBex;
using ControlHandler;
#endregion

namespace Screens
{
    public class CustomizeScreen : Screen
    {
        /// <summary>
        /// Slap sounds slap1 to slap31, one picked at random for each cursor move or activation in
        /// HandleInput.
        /// </summary>
        List<SoundEffect> m_slaps;
        SpriteInstance m_Bg;
        /// <summary>
        /// Milliseconds accumulated by Update; each time it passes 500, 500 is subtracted and the
        /// figures get a random tap.
        /// </summary>
        int m_timer = 0;
        /// <summary>
        /// m_text, m_actions and m_highlightActions are parallel lists built in BaseMenu and
        /// indexed by m_iCursor, so an entry must be added to all three together.
        /// </summary>
        List<string> m_text;
        List<Action> m_actions;
        List<Action> m_highlightActions;
        /// <summary>
        /// One marker sprite per menu entry; Draw slides the selected one in from the left and the
        /// rest back out.
        /// </summary>
        List<SpriteInstance> m_menuMarker;
        int m_iCursor;
        PhysicsShapeDefinition m_playerDef;
        RenderLight m_light;
        /// <summary>
        /// Lines drawn centered to the right of the menu; LoadBase empties it, and Update drops a
        /// trailing "Locked in trial" line when the game is not a trial.
        /// </summary>
        List<string> m_descriptions;
        SpriteInstance m_prevButton;
        SpriteInstance m_nextButton;
        SpriteInstance m_addButton;
        SpriteInstance m_removeButton;

        /// <summary>
        /// Takes each figure's joints and bodies out of the simulation before a rebuild. The null
        /// check covers the first LoadBase call, which runs before GeneratePeople has ever filled
        /// m_player.
        /// </summary>
        public void ClearPeople()
        {
            if (m_player != null)
            {
                for (int ii = 0; ii < m_player.Count; ii++)
                {
                    for (int sen = 0; sen < m_player[ii].jointObjs.Count; sen++)
                    {
                        // The joint is disabled before it is removed from the simulation.
                        m_player[ii].jointObjs[sen].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_player[ii].jointObjs[sen]);
                    }
                    for (int sen = 0; sen < m_player[ii].m_phyObjs.Count; sen++)
                    {
                        PhysicsObjectManager.RemoveObject(m_player[ii].m_phyObjs[sen]);
                    }
                }
            }
        }
        /// <summary>
        /// Builds one figure per entry in m_personOffs, starting with fresh lists for figures,
        /// sensors and hold joints so their indices line up with m_personOffs.
        /// </summary>
        public void GeneratePeople()
        {
            m_player = new List<PhysicsShape>();
            m_Sensors = new List<List<PhysicalRepresentation>>();
            m_hold = new List<FixedMouseJoint>();
            for (int ii = 0; ii < m_personOffs.Count; ii++)
            {
                this.m_player.Add(new PhysicsShape(this.m_playerDef, false));

                // Skin tone: val = 1 - r², used as the weight of the light colour c1 against the
                // dark c2. For r = 0.5, val = 0.75, so the tint is 0.75·c1 + 0.25·c2; squaring r
                // makes light tones more common.
                float val = RandomGenIncon.GetRand(0, 1);
                val *= val;
                val = 1 - val;
                Vector3 c1 = new Vector3(253f / 255, 200f / 255, 158f / 255);
                Vector3 c2 = new Vector3(68f / 255, 34f / 255, 6f / 255);
                m_Sensors.Add(new List<PhysicalRepresentation>());
                for (int sp = 0; sp < m_player.Last().sprites.Count; sp++)
                {
                    SpriteInstance si = m_player.Last().sprites[sp];
                    // Sprite depth is shifted by the figure's Y offset minus 100, so with the
                    // offset (0, 50) of LoadBase every sprite goes 50 deeper.
                    si.Depth += m_personOffs[ii].Y-100;
                }
                // When the shape has two or more parts, each part gets CollidesWith 0; every part
                // is then moved by (0, 200) plus its offset, (300, 250) for LoadBase's offset, and
                // tinted with the skin tone.
                for (int sp = 0; sp < m_player.Last().m_phyObjs.Count; sp++)
                {
                    for (int sp2 = 0; sp2 < m_player.Last().m_phyObjs.Count; sp2++)
                    {
                        if (sp != sp2)
                        {
                            m_player.Last().m_phyObjs[sp].CollidesWith = 0;
                        }
                    }
                    m_player.Last().m_phyObjs[sp].Position += new Vector2(0, 200) + m_personOffs[ii];
                    m_player.Last().sprites[sp].Color = new Color(c1 * val + c2 * (1 - val));
                    // Sensor parts are gathered per figure and made invisible by setting their
                    // sprite alpha to 0.
                    if (m_player.Last().m_phyObjs[sp].Sensor)
                    {
                        m_Sensors.Last().Add(m_player.Last().m_phyObjs[sp]);
                        m_player.Last().sprites[sp].Alpha = 0;
                    }
                }
                // Every revolute joint that is not the last entry of jointObjs gets a friction
                // joint with the same bodies and anchors and a MaxTorque of 10, which damps its
                // rotation. A revolute joint in the last position instead gets limits of ±0.5
                // radians.
                for (int jo = 0; jo < m_player.Last().jointObjs.Count; jo++)
                {
                    if (m_player.Last().jointObjs[jo] is RevoluteJoint)
                    {
                        if (jo < m_player.Last().jointObjs.Count - 1)
                        {
                            FrictionJoint jo3 = new FrictionJoint(
                            m_player.Last().jointObjs[jo].BodyA,
                            m_player.Last().jointObjs[jo].BodyB,
                            ((RevoluteJoint)m_player.Last().jointObjs[jo]).LocalAnchorA,
                            ((RevoluteJoint)m_player.Last().jointObjs[jo]).LocalAnchorB);
                            jo3.MaxTorque = 10;
                            PhysicsObjectManager.GetSimulation().AddJoint(jo3);
                        }
                        else
                        {
                            ((RevoluteJoint)m_player.Last().jointObjs[jo]).LowerLimit = -.5f;
                            ((RevoluteJoint)m_player.Last().jointObjs[jo]).UpperLimit = .5f;
                        }
                    }
                }
                // Pins the first two sensor parts in place; this needs at least two sensors in the
                // shape, or the index throws.
                m_Sensors.Last()[1].Static = true;
                m_Sensors.Last()[0].Static = true;
                // The fixed angle joint keeps part 0 from rotating, and the mouse joint on it,
                // with MaxForce 400, is what Update drags around to make the figure sway.
                FixedAngleJoint j = new FixedAngleJoint(m_player.Last().m_phyObjs[0].GetGeom());
                PhysicsObjectManager.GetSimulation().AddJoint(j);
                m_hold.Add(new FixedMouseJoint(m_player.Last().m_phyObjs[0].GetGeom(), m_player.Last().m_phyObjs[0].GetGeom().Position));
                m_hold.Last().MaxForce = 400;

                PhysicsObjectManager.GetSimulation().AddJoint(m_hold.Last());
                // The anchor starts at the origin and keeps it until Update's first tap replaces
                // it with a point near the figure.
                m_hold.Last().WorldAnchorB = new Vector2(0, 0);
                
                // Random colour handed to ApplyToModel together with the skin tone of sprite 0.
                Color c = new Color(RandomGenIncon.GetRand(0f,1f),RandomGenIncon.GetRand(0f,1f),RandomGenIncon.GetRand(0f,1f));

                // Guarantees a team list and at least one outfit before m_curDef is read.
                if (SaveManager.Outfits.Count == 0)
                {
                    SaveManager.Outfits.Add(new List<OutfitDefinition>());
                }
                if (SaveManager.Outfits[m_teamIndex].Count == 0)
                {
                    SaveManager.Outfits[m_teamIndex].Add(new OutfitDefinition(false));
                }
                // m_curDef is the outfit at m_climberIndex in the current team, and it is what the
                // Change actions pass to ClothingSelector.
                m_curDef = SaveManager.Outfits[m_teamIndex][m_climberIndex];
                m_curDef.ApplyToModel(m_player.Last(), m_player.Last().sprites[0].Color, c, false);
                
            }
        }
        SpriteInstance m_unlockString;
        /// <summary>
        /// Takes the index of the team whose outfits are edited.
        /// </summary>
        public CustomizeScreen(int team)
            : base(false, false, false)
        {
            m_unlockString = TextureContainer.GetSprite("images/unlockString", new Vector2(), 10000f);
            this.m_teamIndex = team;


            // The four button sprites match the controls HandleInput checks: X for previous, B for
            // next, Y for add and Back for delete.
            m_prevButton = TormeBex.ButtonManager.GetButton(BUTTON_TYPES.X, true);
            m_nextButton = TormeBex.ButtonManager.GetButton(BUTTON_TYPES.B, true);

            m_addButton = TormeBex.ButtonManager.GetButton(BUTTON_TYPES.Y, true);
            m_removeButton = TormeBex.ButtonManager.GetButton(BUTTON_TYPES.BACK, true);



            this.m_prevButton.Position = new Vector2(190, -40);
            this.m_nextButton.Position = new Vector2(390, -40);
            this.m_addButton.Position = new Vector2(290, -100);
            this.m_removeButton.Position = new Vector2(400, 200);
            m_slaps = new List<SoundEffect>(); 
            for (int ii = 1; ii <= 31; ii++)
            {
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + ii));
            }

            SceneRenderer.MoveCamera(new Vector2(), 0, 1);

            // Gives the human texture page its normal map so that m_light can shade the figure.
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");
            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            // The light sits 900 to the right of the camera and 400 along Y, with the camera's Y
            // sign flipped.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 130 + 10);
            m_playerDef = TormeBex.PhysicsShapeDefinition.Generate(1);
            m_Bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000f);
            m_Bg.SurfaceScale = SceneRenderer.GetScreenDim();
            SceneRenderer.MoveCamera(new Vector2(), 0, 1);
            // The physics world must be initialized before BaseMenu, because BaseMenu calls
            // LoadBase, which creates bodies and joints in it.
            PhysicsObjectManager.Initialize(400, 200);
            m_descriptions = new List<string>();
            BaseMenu();
        }
        /// <summary>
        /// Saves all outfits and rebuilds the figure. HandleInput calls it after every change to
        /// the outfit list or to m_climberIndex, so the figure always shows the current outfit.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            SaveManager.Save();
            this.LoadBase();
        }
        /// <summary>
        /// Builds the seven menu entries and resets the cursor to the first one. Every highlight
        /// action is SelectSolo, which does nothing. Markers start at x = -1000 relative to the
        /// screen's top-left, in rows 55 apart.
        /// </summary>
        public void BaseMenu()
        {
            m_iCursor = 0;
            this.m_highlightActions = new List<Action>();
            this.m_text = new List<string>();
            this.m_actions = new List<Action>();
            this.m_text.Add("Change Face");
            this.m_actions.Add(new Action(this.ChangeFace));
            this.m_highlightActions.Add(new Action(this.SelectSolo));
            this.m_text.Add("Change Hat");
            this.m_actions.Add(new Action(this.ChangeHat));
            this.m_highlightActions.Add(new Action(this.SelectSolo));
            this.m_text.Add("Change Body");
            this.m_actions.Add(new Action(this.ChangeBody));
            this.m_highlightActions.Add(new Action(this.SelectSolo));
            this.m_text.Add("Body Paint");
            this.m_actions.Add(new Action(this.ChangePaint));
            this.m_highlightActions.Add(new Action(this.SelectSolo));
            
            this.m_text.Add("Unlock Clothing");
            this.m_actions.Add(new Action(this.Unlock));
            this.m_highlightActions.Add(new Action(this.SelectSolo));
            

            this.m_text.Add("Change Team");
            this.m_actions.Add(new Action(this.ChangeTeam));
            this.m_highlightActions.Add(new Action(this.SelectSolo));

            this.m_text.Add("Back");
            this.m_actions.Add(new Action(this.GoBack));
            this.m_highlightActions.Add(new Action(this.SelectSolo));

            this.m_menuMarker = new List<SpriteInstance>();
            for (int ii = 0; ii < this.m_text.Count; ii++)
            {
                this.m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2(), 1f));
                this.m_menuMarker[ii].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000, 300 + ii * 55);
            }

            LoadBase();
        }
        /// <summary>
        /// Opens a CodeEntry screen; no reference to it is kept.
        /// </summary>
        public void Unlock()
        {
            new CodeEntry();
        }
        /// <summary>
        /// Pops this screen and opens team selection, which gets LoadAgain as its callback and the
        /// active controller's menu index.
        /// </summary>
        public void ChangeTeam()
        {
            ScreenStorage.PopScreen("");
            new Screens.Menus.SelectTeam(LoadAgain, true, ControlHandler.ControlManager.ActiveMenuIndex);
        }
        /// <summary>
        /// Receives the chosen team index. An index past the end of the list creates a new team
        /// with one default outfit, named "team X", and opens RenameTeam. With two teams, choosing
        /// index 2 makes a third team. It then pops the top screen, opens a customize screen for
        /// that team and saves.
        /// </summary>
        static void LoadAgain(int index)
        {
            if (index >= SaveManager.Outfits.Count)
            {
                SaveManager.Outfits.Add(new List<OutfitDefinition>());
                SaveManager.Outfits.Last().Add(new OutfitDefinition(false));
                SaveManager.OutfitTeamNames.Add("team X");
                new RenameTeam();
            }
            ScreenStorage.PopScreen("");
            
            new CustomizeScreen(index);
            SaveManager.Save();
        }
        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new Screens.Menus.TopMenu();
        }
        /// <summary>
        /// The ClothingSelector category number follows the menu order: 0 face, 1 hat, 2 body, 3
        /// paint.
        /// </summary>
        public void ChangeHat()
        {
            new ClothingSelector(1, m_curDef);
        }
        public void ChangeFace()
        {
            new ClothingSelector(0, m_curDef);
        }
        public void ChangeBody()
        {
            new ClothingSelector(2, m_curDef);
        }
        public void ChangePaint()
        {
            new ClothingSelector(3, m_curDef);
        }
        /// <summary>
        /// Rebuilds the scene with one figure at offset (300, 50) and clears the descriptions.
        /// </summary>
        public void LoadBase()
        {
            
            ClearPeople();
            m_descriptions = new List<string>(); 
            m_personOffs = new List<Vector2>();
            m_personOffs.Add(new Vector2(300, 50));

            GeneratePeople();
        }
        public void SelectSolo()
        {

        }
        List<PhysicsShape> m_player;
        List<List<PhysicalRepresentation>> m_Sensors;
        List<FixedMouseJoint> m_hold;
        List<Vector2> m_personOffs;
        OutfitDefinition m_curDef;
        /// <summary>
        /// Index of the shown outfit within the team's list, clamped by HandleInput to the list's
        /// range.
        /// </summary>
        int m_climberIndex;
        int m_teamIndex;
        /// <summary>
        /// Add is drawn only below 20 outfits and Delete only above one, the same limits
        /// HandleInput enforces.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_prevButton.Draw(gameTime);
            m_nextButton.Draw(gameTime);
            if (SaveManager.Outfits[m_teamIndex].Count < 20)
            {
                m_addButton.Draw(gameTime);
            }
            if (SaveManager.Outfits[m_teamIndex].Count > 1)
            {
                m_removeButton.Draw(gameTime);
            }

            this.m_light.Draw(gameTime);
            for (int ii = 0; ii < this.m_menuMarker.Count; ii++)
            {
                // The selected marker slides right at 3000 units per second and stops at x = -270,
                // while the others slide back and stop at x = -1000. At 60 frames per second that
                // is 50 units a frame, so a marker needs about 15 frames to cover the 730 units.
                if (ii == m_iCursor && ControlHandler.ControlManager.ActiveMenuIndex >= 0)
                {
                    if (ControlHandler.ControlManager.ActiveMenuIndex >= 0)
                    {
                        this.m_menuMarker[ii].Position += new Vector2(3000 * gameTime.FractionOfSecond, 0);
                        if (this.m_menuMarker[ii].Position.X > -270)
                        {
                            this.m_menuMarker[ii].Position = new Vector2(-270, this.m_menuMarker[ii].Position.Y);
                        }
                    }
                }
                else 
                {
                    this.m_menuMarker[ii].Position -= new Vector2(3000 * gameTime.FractionOfSecond, 0);
                    if (this.m_menuMarker[ii].Position.X < -1000)
                    {
                        this.m_menuMarker[ii].Position = new Vector2(-1000, this.m_menuMarker[ii].Position.Y);
                    }

                }
                this.m_menuMarker[ii].Draw(gameTime);
            }
            


            m_Bg.Draw(gameTime);

            for (int ii = 0; ii < this.m_player.Count; ii++)
            {
                this.m_player[ii].Draw(gameTime);
            }

            m_unlockString.Position = new Vector2(220,285);
            // Flicker brightness shared by the unlock banner and the main text pass.
            float curDraw = GameComponents.TextDrawFlickerManager.GetVal();
            m_unlockString.Color = new Color(curDraw, curDraw, curDraw);
            m_unlockString.Draw(gameTime);

            // Text is drawn in three passes at depths 100 to 102. Pass 0 is a black drop shadow at
            // alpha 128 shifted by (6, 6), pass 1 the main flickering Jura text, and pass 2 a
            // black SegoeUILight overlay.
            for (int jj = 0; jj < 3; jj++)
            {
                
                Vector2 extraOff = new Vector2(0,0);
                Color sc = Color.White;
                Color mc = new Color(curDraw,curDraw,curDraw);
                fonts curFont = fonts.Jura;
                if (jj == 2)
                {
                    sc = Color.Black;
                    mc = sc;
                    curFont = fonts.SegoeUILight;
                }
                if (jj == 0)
                {
                    sc = Color.Black;
                    sc.A = 128;
                    mc = sc;
                    extraOff = new Vector2(6, 6);
                }
                SceneRenderer.DrawStringCentered(curFont, "MOUNT YOUR CLOTHING", new Vector2(0, -220) + extraOff, mc, new Vector2(1.25f, 1.25f), 100+jj);

                SceneRenderer.DrawStringCentered(curFont, "A SIMULATED FASHIONLIKE EXPERIENCE", new Vector2(180, -160) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);

                
                SceneRenderer.DrawStringCentered(curFont, "Prev", m_prevButton.Position + new Vector2(0, 30) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);
                SceneRenderer.DrawStringCentered(curFont, "Next", m_nextButton.Position + new Vector2(0, 30) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);

                if (SaveManager.Outfits[m_teamIndex].Count < 20)
                {
                    SceneRenderer.DrawStringCentered(curFont, "Add", m_addButton.Position + new Vector2(0, 30) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);
                }
                if (SaveManager.Outfits[m_teamIndex].Count > 1)
                {
                    SceneRenderer.DrawStringCentered(curFont, "Delete", m_removeButton.Position + new Vector2(0, 30) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);
                    m_removeButton.Draw(gameTime);
                }

                // Until a controller has taken the menu, which ActiveMenuIndex shows by being
                // negative, only "PRESS A" is drawn in place of the menu.
                if (ControlManager.ActiveMenuIndex < 0)
                {
                    SceneRenderer.DrawStringCentered(curFont, "PRESS A", new Vector2(0, 50) + extraOff, mc, new Vector2(1.25f, 1.25f), 100 + jj);
                }
                else
                {
                    
                    for (int ii = 0; ii < m_text.Count; ii++)
                    {
                        // Menu labels and descriptions skip the shadow pass. In the main pass the
                        // selected label flickers and the others are drawn in fixed grey.
                        if (jj != 0)
                        {
                            Color curColor = sc;
                            if (ii == m_iCursor)
                            {
                                curColor = mc;
                            }
                            else if(jj == 1)
                            {
                                curColor = new Color(.6f,.6f,.6f);
                            }
                            SceneRenderer.DrawString(curFont, m_text[ii], new Vector2(-560, -90 + ii * 55) + extraOff, curColor, new Vector2(.85f, .85f), 100 + jj);
                        }
                        
                    }
                    for (int ii = 0; ii < m_descriptions.Count; ii++)
                    {
                        if (jj != 0)
                        {
                            SceneRenderer.DrawStringCentered(curFont, m_descriptions[ii], new Vector2(280, -70 + ii * 30) + extraOff, mc, new Vector2(.5f, .5f), 100 + jj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads input only from the controller at ActiveMenuIndex. Up and down move the cursor
        /// with wrap-around and then call its highlight action; activate runs the selected action.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlHandler.ControlManager.PressedDown(ControlHandler.ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f, 0);
                m_iCursor++;
                // Moving down past the last entry wraps around, so from entry 6 ("Back") the
                // cursor goes to entry 0.
                if (m_iCursor >= this.m_text.Count)
                {
                    m_iCursor = 0;
                }
                m_highlightActions[m_iCursor]();
            }
            if (ControlHandler.ControlManager.PressedUp(ControlHandler.ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, .2f, 0);
                m_iCursor--;
                if (m_iCursor < 0)
                {
                    m_iCursor = this.m_text.Count - 1;
                }
                m_highlightActions[m_iCursor]();
            }
            if (ControlHandler.ControlManager.PressedActivate(ControlHandler.ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, 0f, 0);
                m_actions[m_iCursor]();
            }
            // X steps to the previous outfit and stops at 0; B steps to the next and stops at the
            // last one. Both rebuild the figure, even when the index did not change.
            if (ControlHandler.ControlManager.PressedButton(ControlHandler.ControlManager.ActiveMenuIndex, Buttons.X))
            {
                m_climberIndex--;
                if (m_climberIndex < 0)
                {
                    m_climberIndex = 0;
                }
                this.OnRegainFocus("");
            }
            if (ControlHandler.ControlManager.PressedButton(ControlHandler.ControlManager.ActiveMenuIndex, Buttons.B))
            {
                m_climberIndex++;
                if (m_climberIndex >= SaveManager.Outfits[m_teamIndex].Count)
                {
                    m_climberIndex--;
                }
                this.OnRegainFocus("");
            }
            // Y appends a default outfit when the team has fewer than 20 and selects it.
            if (ControlHandler.ControlManager.PressedButton(ControlHandler.ControlManager.ActiveMenuIndex, Buttons.Y))
            {
                if (SaveManager.Outfits[m_teamIndex].Count < 20)
                {
                    SaveManager.Outfits[m_teamIndex].Add(new OutfitDefinition(false));
                    m_climberIndex = SaveManager.Outfits[m_teamIndex].Count - 1;
                    OnRegainFocus("");
                }
            }
            if (ControlHandler.ControlManager.PressedBackButton(ControlHandler.ControlManager.ActiveMenuIndex))
            {
                // Back deletes the shown outfit only when more than one remains, then selects the
                // previous one, clamped to 0. Deleting index 0 of three leaves index 0, which now
                // holds the former second outfit.
                if (SaveManager.Outfits[m_teamIndex].Count > 1)
                {
                    SaveManager.Outfits[m_teamIndex].RemoveAt(m_climberIndex);
                    m_climberIndex--;
                    if (m_climberIndex < 0)
                    {
                        m_climberIndex = 0;
                    }
                    OnRegainFocus("");
                }
            }
        }

        /// <summary>
        /// Makes the figures sway by moving their hold anchors, then updates each figure and steps
        /// the physics world.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (m_descriptions.Count > 0 && m_descriptions.Last() == "Locked in trial" && !Game1.IsTrial())
            {
                m_descriptions.RemoveAt(m_descriptions.Count - 1);
            }
            m_timer += gameTime.ElapsedMilli;
            bool doTap = false;
            // With 16 ms frames the timer reaches 512 after 32 frames; it fires and keeps the 12
            // ms remainder.
            if (m_timer > 500)
            {
                m_timer -= 500;
                doTap = true;
            }
            for (int ii = 0; ii < m_personOffs.Count; ii++)
            {
                if (doTap)
                {
                    // The tap is a point 0.5 away in a random direction, with Y halved, so it lies
                    // on an ellipse 0.5 wide and 0.25 tall. It is added to the figure's rest
                    // position, its offset plus (0, 200), which is divided by CONVERSION to turn
                    // display units into physics units.
                    Vector2 tap = MathTools.VectorTools.Rotate(new Vector2(.5f, 0), RandomGenIncon.GetRand(0, 6.2831855f));
                    tap.Y = tap.Y / 2;
                    m_hold[ii].WorldAnchorB = tap + (m_personOffs[ii] + new Vector2(0, 200)) / PhysicsHandler.PhysicsObjectManager.CONVERSION;
                }
                this.m_player[ii].Update(gameTime);
            }
            PhysicsObjectManager.Update(gameTime, 1);
        }
    }
}
