/*
 * Runs a scrolling vertical menu with a few physics ragdolls wobbling in the background. AddOption
 * fills parallel lists of text, use actions, highlight actions and description lines. At most
 * seven options show at once, in a window that starts at m_startIndex, and m_iCursor is the
 * highlighted slot inside that window. HandleInput moves the cursor from keys, pad and mouse,
 * calls the highlight action when the cursor moves and the use action on activation. Update
 * wanders each ragdoll's anchor and steps the physics; Draw renders the light, ragdolls, cursor,
 * sliding slot markers, page buttons and text, pulsing with TextDrawFlickerManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics.Joints;
using PhysicsHandler;
using TormeBex;
using Microsoft.Xna.Framework;
using Renderer;
using GameComponents;
using FarseerPhysics.Dynamics;
using MathTools;
using Screens;
using Screens.Menus;
using Microsoft.Xna.Framework.Audio;

namespace menus
{
    public class MenuContainer
    {
        /// <summary>
        /// Holds one ragdoll per entry of m_personOffs; m_Sensors and m_hold are parallel lists
        /// with each ragdoll's sensor bodies and the mouse joint that drags it.
        /// </summary>
        List<PhysicsShape> m_player;
        List<List<PhysicalRepresentation>> m_Sensors;
        List<FixedMouseJoint> m_hold;

        /// <summary>
        /// Home offsets of the people in pixels; its count sets how many ragdolls Update touches.
        /// </summary>
        List<Vector2> m_personOffs;

        PhysicsShapeDefinition m_playerDef;

        /// <summary>
        /// m_text, m_actions, m_highlightActions and m_descriptions are parallel lists indexed by
        /// the full entry index, m_iCursor + m_startIndex.
        /// </summary>
        List<string> m_text;
        List<Action> m_actions;
        List<Action> m_highlightActions;
        SpriteInstance m_pgdownButton;
        SpriteInstance m_pgupButton;
        /// <summary>
        /// Holds one marker per entry, but Draw and the mouse hit test use only the first seven, as
        /// slot backgrounds indexed by m_iCursor.
        /// </summary>
        List<SpriteInstance> m_menuMarker;
        /// <summary>
        /// Visible slot of the highlighted entry, from 0 to 6; the entry itself is m_iCursor +
        /// m_startIndex.
        /// </summary>
        int m_iCursor;
        List<List<string>> m_descriptions;

        List<SoundEffect> m_slaps;

        Vector2 m_mousePos;

        SpriteInstance m_cursor;

        public Vector2 ExtraOffset;

        /// <summary>
        /// Milliseconds since the ragdoll anchors last moved.
        /// </summary>
        int m_timer;

        RenderLight m_light;

        /// <summary>
        /// Full index of the first visible entry; the scrolling code keeps it between 0 and
        /// m_text.Count - 7 when there are more than seven entries.
        /// </summary>
        int m_startIndex;

        public MenuContainer(bool initPhysics)
        {
            Logger.Log("Creating menu container");
            m_startIndex = 0;
            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");
            // The cyan set here is replaced two lines below; the light sits to the right of and
            // above the camera, with the camera Y negated.
            m_light = new RenderLight(new Vector3(300f, -100f, 130f), 1f, 1000, Color.Cyan);
            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900f, -SceneRenderer.GetCameraPosition().Y + 400f, 140f);

            m_personOffs = new List<Vector2>();

            m_playerDef = PhysicsShapeDefinition.Generate(1);
            // Pass false when the physics world already exists; the people built later add their
            // bodies and joints to whatever simulation PhysicsObjectManager holds.
            if (initPhysics)
            {
                Logger.Log("initiating physics");
                PhysicsObjectManager.Initialize(400f, 200f);
            }
            m_cursor = TextureContainer.GetSprite("images/cursorhand", new Vector2(), 10000f);
            m_cursor.Origin = -m_cursor.SurfaceScale / 2f;
            m_cursor.WidthScale /= 2f;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1;
            m_cursor.Origin /= 2f;
            m_mousePos = ControlManager.CursorPosition();
            m_text = new List<string>();
            m_actions = new List<Action>();
            m_highlightActions = new List<Action>();
            m_descriptions = new List<List<string>>();
            m_menuMarker = new List<SpriteInstance>();
            m_iCursor = 0;

            m_slaps = new List<SoundEffect>();
            Logger.Log("loading slaps");
            // Loads sfx/slap1 through sfx/slap31; every menu sound picks one of these at random.
            for (int ii = 1; ii <= 31; ii++)
            {
                m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + ii));
            }

            // Both page buttons come from one sheet: the up arrow is the top 53x32 region and the
            // down arrow is the region below it.
            m_pgdownButton = TextureContainer.GetSprite("images/updown", new Rectangle(0, 32, 53, 32), new Vector2(), 1000f);
            m_pgupButton = TextureContainer.GetSprite("images/updown", new Rectangle(0, 0, 53, 32), new Vector2(), 1000f);
        }

        /// <summary>
        /// Sets the layout of people and rebuilds the ragdolls. Zero or fewer gives no people, and
        /// one and two get their own spots. Any count above two gives the same four spots, so at
        /// most four ragdolls exist.
        /// </summary>
        public void GeneratePeople(int numPeople)
        {
            ClearPeople();
            m_personOffs = new List<Vector2>();
            if (numPeople == 1)
            {
                m_personOffs.Add(new Vector2(300, 80));
            }
            else if (numPeople == 2)
            {
                m_personOffs.Add(new Vector2(400, 75));
                m_personOffs.Add(new Vector2(200, 80));
            }
            else if (numPeople > 2)
            {
                m_personOffs.Add(new Vector2(400, 80));
                m_personOffs.Add(new Vector2(300, 40));
                m_personOffs.Add(new Vector2(100, 0));
                m_personOffs.Add(new Vector2(450, -20));
            }
            GeneratePeople();
        }

        /// <summary>
        /// Disables and removes each ragdoll's own joints and bodies from the simulation; the lists
        /// are left for GeneratePeople to replace.
        /// </summary>
        public void ClearPeople()
        {
            if(m_player != null)
            {
                for (int ii = 0; ii < m_player.Count; ii++)
                {
                    for (int jj = 0; jj < m_player[ii].jointObjs.Count; jj++)
                    {
                        m_player[ii].jointObjs[jj].Enabled = false;
                        PhysicsObjectManager.GetSimulation().RemoveJoint(m_player[ii].jointObjs[jj]);
                    }
                    for (int jj = 0; jj < m_player[ii].m_phyObjs.Count; jj++)
                    {
                        PhysicsObjectManager.RemoveObject(m_player[ii].m_phyObjs[jj]);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one ragdoll per offset in m_personOffs and replaces m_player, m_Sensors and
        /// m_hold. The old ragdolls are not removed here; GeneratePeople(int) calls ClearPeople
        /// first.
        /// </summary>
        public void GeneratePeople()
        {

            m_player = new List<PhysicsShape>();
            m_Sensors = new List<List<PhysicalRepresentation>>();
            m_hold = new List<FixedMouseJoint>();

            for (int ii = 0; ii < m_personOffs.Count; ii++)
            {
                m_player.Add(new PhysicsShape(m_playerDef, false));

                // Squaring a uniform value and taking 1 minus it skews toward 1: a draw of 0.5
                // gives 0.75, so most skins lean to the healthy tone.
                float whiteness = RandomGenIncon.GetRand(0f, 1f);
                whiteness *= whiteness;
                whiteness = 1 - whiteness;
                Vector3 healthyColor = new Vector3(0.99215686f, 0.78431374f, 0.61960787f);
                Vector3 deathlyColor = new Vector3(0.26666668f, 0.13333334f, 0.023529412f);

                m_Sensors.Add(new List<PhysicalRepresentation>());

                for (int jj = 0; jj < m_player.Last().sprites.Count; jj++)
                {
                    // Depth shifts with the person's Y offset, so people placed lower sort
                    // differently from higher ones; at Y 80 the shift is -20.
                    m_player.Last().sprites[jj].Depth += m_personOffs[ii].Y-100;
                }

                // When the shape has more than one body, every body gets CollidesWith 0, so
                // ragdoll parts collide with nothing; a single body keeps its setting.
                for (int jj = 0; jj < m_player.Last().m_phyObjs.Count; jj++)
                {
                    for (int kk = 0; kk < m_player.Last().m_phyObjs.Count; kk++)
                    {
                        if (jj != kk)
                        {
                            m_player.Last().m_phyObjs[jj].CollidesWith = 0;
                        }
                    }

                    // Bodies move 200 down plus the person's offset, the same point that Update
                    // later divides by CONVERSION to place the anchor.
                    m_player.Last().m_phyObjs[jj].Position += new Vector2(0, 200) + m_personOffs[ii];
                    m_player.Last().sprites[jj].Color = new Color((healthyColor * whiteness + deathlyColor * (1 - whiteness)));
                    // Sensor bodies are collected per person and hidden with zero alpha; Draw's
                    // flicker skips zero-alpha sprites, so they stay hidden.
                    if (m_player.Last().m_phyObjs[jj].Sensor)
                    {
                        m_Sensors.Last().Add(m_player.Last().m_phyObjs[jj]);
                        m_player.Last().sprites[jj].Alpha = 0f;
                    }
                }

                // Every revolute joint but the last gets a matching friction joint on the same
                // bodies and anchors with MaxTorque 10, which damps the limbs; the last revolute
                // joint is clamped to ±0.5 radians instead.
                for (int jj = 0; jj < m_player.Last().jointObjs.Count; jj++)
                {
                    if (m_player.Last().jointObjs[jj] is RevoluteJoint)
                    {
                        if (jj < m_player.Last().jointObjs.Count - 1)
                        {
                            FrictionJoint j = new FrictionJoint(m_player.Last().jointObjs[jj].BodyA, m_player.Last().jointObjs[jj].BodyB,
                                ((RevoluteJoint)m_player.Last().jointObjs[jj]).LocalAnchorA, ((RevoluteJoint)m_player.Last().jointObjs[jj]).LocalAnchorB);
                            j.MaxTorque = 10f;

                            PhysicsObjectManager.GetSimulation().AddJoint(j);
                        }
                        else
                        {
                            ((RevoluteJoint)m_player.Last().jointObjs[jj]).LowerLimit = -.5f;
                            ((RevoluteJoint)m_player.Last().jointObjs[jj]).UpperLimit = .5f;
                        }
                    }
                }

                // Expects at least two sensor bodies per shape; the first two are pinned static.
                m_Sensors.Last()[1].Static = true;
                m_Sensors.Last()[0].Static = true;

                // Keeps the first body at a fixed angle, so the ragdoll hangs upright from it.
                FixedAngleJoint f = new FixedAngleJoint(m_player.Last().m_phyObjs[0].GetGeom());
                PhysicsObjectManager.GetSimulation().AddJoint(f);

                // The mouse joint drags the first body with at most 400 force. Its target is reset
                // to the origin right after the joint is added, and it moves to the person's home
                // point at the next anchor move in Update.
                m_hold.Add(new FixedMouseJoint(m_player.Last().m_phyObjs[0].GetGeom(), m_player.Last().m_phyObjs[0].GetGeom().Position));
                m_hold.Last().MaxForce = 400f;

                PhysicsObjectManager.GetSimulation().AddJoint(m_hold.Last());
                m_hold.Last().WorldAnchorB = new Vector2();

                // Each person gets a random clothing color, and the skin color chosen above is
                // passed in as the first sprite's color.
                Color randomcol = new Color(RandomGenIncon.GetRand(0f, 1f), RandomGenIncon.GetRand(0f, 1f), RandomGenIncon.GetRand(0f, 1f));
                OutfitDefinition od = new OutfitDefinition(true);
                od.ApplyToModel(m_player.Last(), m_player.Last().sprites[0].Color, randomcol, false);
            }
        }

        /// <summary>
        /// Text of the highlighted entry; GetText(int) and SetText take full indices instead.
        /// </summary>
        public string GetText()
        {
            return m_text[m_iCursor + m_startIndex];
        }

        public string GetText(int index)
        {
            return m_text[index];
        }

        public void SetText(int index, string newText)
        {
            m_text[index] = newText;
        }

        /// <summary>
        /// Replaces the highlighted entry's text.
        /// </summary>
        public void ChangeText(string newText)
        {
            m_text[m_iCursor + m_startIndex] = newText;
        }

        public int FullCursorIndex
        {
            get { return (m_iCursor + m_startIndex); }
        }

        /// <summary>
        /// Setting walks one entry at a time toward the target full index, using the same scroll
        /// and wrap rules as HandleInput. It calls the highlight action of every entry it passes,
        /// not only the last. With ten entries, setting 8 from 0 first moves the slot to 6, then
        /// scrolls twice, ending at slot 6 with m_startIndex 2.
        /// </summary>
        public int Cursor
        {
            get { return m_iCursor; }
            set
            {
                // Past the last visible slot, the window scrolls down if entries remain below;
                // otherwise everything wraps to the first entry.
                while (m_iCursor + m_startIndex < value)
                {
                    m_iCursor++;
                    if (m_iCursor >= Math.Min(m_text.Count, 7))
                    {
                        if (m_text.Count > 7 && m_startIndex < m_text.Count - 7)
                        {
                            m_startIndex++;
                            m_iCursor--;
                        }
                        else
                        {
                            m_iCursor = 0;
                            m_startIndex = 0;
                        }
                    }
                    m_highlightActions[m_iCursor + m_startIndex]();
                }
                // Above slot 0, the window scrolls up if it can; otherwise the cursor jumps to the
                // last entry, on the bottom slot of the last window.
                while (m_iCursor + m_startIndex > value)
                {
                    m_iCursor--;
                    if (m_iCursor < 0)
                    {
                        if (m_text.Count > 7 && m_startIndex > 0)
                        {
                            m_startIndex--;
                            m_iCursor++;
                        }
                        else
                        {
                            m_iCursor = Math.Min(m_text.Count, 7) - 1;
                            m_startIndex = Math.Max(0, m_text.Count-7);
                        }
                    }
                    m_highlightActions[m_iCursor + m_startIndex]();
                }
            }
        }

        /// <summary>
        /// This is -1 when no option exists.
        /// </summary>
        public int MaxIndex
        {
            get
            {
                return m_text.Count - 1;
            }
        }

        /// <summary>
        /// selectAction runs whenever the entry becomes highlighted and useAction when it is
        /// activated; desc holds the lines drawn as the entry's description.
        /// </summary>
        public void AddOption(string text, Action selectAction, Action useAction, List<string> desc)
        {
            Logger.Log("adding menu option: " + text);
            m_menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2(), 1f));
            // The marker starts 1000 pixels left of the screen edge, in its entry's row with rows
            // 55 apart, and Draw slides it in. ExtraOffset is read only here for markers but every
            // frame for text, so changing it later moves the text without its marker.
            m_menuMarker.Last().Position = -SceneRenderer.GetScreenDim() / 2f + new Vector2(-1000, 300 + m_text.Count * 55) + ExtraOffset;
            m_descriptions.Add(desc);
            m_text.Add(text);    
            m_actions.Add(useAction);
            m_highlightActions.Add(selectAction);
        }

        /// <summary>
        /// m_timer keeps the leftover beyond 500 ms, so anchors move about twice a second; even
        /// after a long frame, only one move happens per call.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {
            m_timer += gameTime.ElapsedMilli;
            bool move = false;
            if (m_timer > 500)
            {
                m_timer -= 500;
                move = true;
            }

            for (int ii = 0; ii < m_personOffs.Count; ii++)
            {
                if (move)
                {
                    // The new target is a random point on an ellipse with half-axes 0.5 and 0.25
                    // around the person's home point, converted from pixels by CONVERSION.
                    Vector2 offset = VectorTools.Rotate(new Vector2(0.5f, 0), RandomGenIncon.GetRand(0f, 2 * (float)Math.PI));
                    offset.Y /= 2;

                    m_hold[ii].WorldAnchorB = offset + (m_personOffs[ii] + new Vector2(0, 200)) / PhysicsObjectManager.CONVERSION;
                }

                m_player[ii].Update(gameTime);
            }

            PhysicsObjectManager.Update(gameTime, 1f);
        }

        public void Draw(TimeTracker gameTime)
        {
            // Resets the camera to the origin before anything is drawn.
            SceneRenderer.MoveCamera(new Vector2(), 0, 1f);
            if (m_player != null && m_player.Count > 0)
            {
                // When the first person's sprites are additive, its visible sprites pulse with the
                // shared flicker. (GetVal - 0.8) / 0.2 maps 0.8 to 1.0 onto 0 to 1, so alpha runs
                // from 0.1 to 1.0; at GetVal 0.9 the alpha is 0.55. Only the first person is
                // checked and changed.
                if (m_player[0].sprites[0].Additive)
                {
                    for (int jj = 0; jj < m_player[0].sprites.Count; jj++)
                    {
                        if (m_player[0].sprites[jj].Alpha > 0)
                        {
                            m_player[0].sprites[jj].Alpha = 0.1f + .9f * ((TextDrawFlickerManager.GetVal()-.8f) / .2f);
                        }
                    }
                }
            }
            m_light.Draw(gameTime);
            if (m_player != null)
            {
                for (int ii = 0; ii < m_player.Count; ii++)
                {
                    m_player[ii].Draw(gameTime);
                }
            }
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);

            // The highlighted slot's marker slides right at 3000 pixels per second and stops at
            // -ScreenDim.X/2 + 370; the others slide left to -ScreenDim.X/2 - 360. With a negative
            // ActiveMenuIndex, all of them slide out.
            for (int ii = 0; ii < Math.Min(m_menuMarker.Count,7); ii++)
            {
                if (ii == m_iCursor && ControlManager.ActiveMenuIndex >= 0)
                {
                    if (ControlManager.ActiveMenuIndex >= 0)
                    {
                        m_menuMarker[ii].Position += new Vector2(3000f * gameTime.FractionOfSecond, 0);
                        if (m_menuMarker[ii].Position.X > -SceneRenderer.GetScreenDim().X / 2f + 370)
                        {
                            m_menuMarker[ii].Position = new Vector2(-SceneRenderer.GetScreenDim().X / 2f + 370, m_menuMarker[ii].Position.Y);
                        }
                    }
                }
                else
                {
                    m_menuMarker[ii].Position -= new Vector2(3000f * gameTime.FractionOfSecond, 0);
                    if (m_menuMarker[ii].Position.X < -SceneRenderer.GetScreenDim().X / 2f + -360)
                    {
                        m_menuMarker[ii].Position = new Vector2(-SceneRenderer.GetScreenDim().X / 2f + -360, m_menuMarker[ii].Position.Y);
                    }
                }
                m_menuMarker[ii].Draw(gameTime);
            }

            // The up button sits 60 above the first slot and shows only when entries are scrolled
            // off the top.
            if (m_startIndex > 0)
            {
                m_pgupButton.Position = new Vector2(-SceneRenderer.GetScreenDim().X / 2f + 370, m_menuMarker[0].Position.Y - 60);
                m_pgupButton.Color = new Color(TextDrawFlickerManager.GetVal(), TextDrawFlickerManager.GetVal(), TextDrawFlickerManager.GetVal());
                m_pgupButton.Draw(gameTime);
            }

            // The down button sits 60 below the seventh slot and shows only with more than seven
            // entries, so marker 6 always exists when it is used.
            if (m_text.Count > 7 && m_startIndex < m_text.Count - 7)
            {
                m_pgdownButton.Position = new Vector2(-SceneRenderer.GetScreenDim().X / 2f + 370, m_menuMarker[6].Position.Y + 60);
                m_pgdownButton.Color = new Color(TextDrawFlickerManager.GetVal(), TextDrawFlickerManager.GetVal(), TextDrawFlickerManager.GetVal());
                m_pgdownButton.Draw(gameTime);
            }

            // Draws three passes at depth 100 plus the pass number. Pass 0 draws only the '.'
            // string, because text and descriptions skip it. Pass 1 uses the border font, and pass
            // 2 uses the normal font in black.
            for (int ii = 0; ii < 3; ii++)
            {
                Vector2 offset = new Vector2(0, 0);
                Color colOn = Color.White;
                float scale = TextDrawFlickerManager.GetVal();
                Color colOff = new Color(scale, scale, scale);
                fonts font = fonts.Border;

                if (ii == 2)
                {
                    colOn = Color.Black;
                    colOff = colOn;
                    font = fonts.Normal;
                }

                if (ii == 0)
                {
                    colOn = Color.Black;
                    colOn.A = 128;
                    colOff = colOn;
                    offset = new Vector2(6, 6);
                }

                for (int jj = 0; jj < Math.Min(m_text.Count, 7); jj++)
                {
                    if (ii != 0)
                    {
                        Color col = colOn;
                        // In pass 1 the highlighted entry pulses between 0.8 and 1.0 grey while
                        // the rest stay at 0.6 grey; in pass 2 every entry is black.
                        if (jj == m_iCursor)
                        {
                            col = colOff;
                        }
                        else if (ii == 1)
                        {
                            col = new Color(.6f, .6f, .6f);
                        }
                        // Rows start 80 from the left edge and 270 below the top edge, 55 apart
                        // like the markers.
                        float xLoc = -SceneRenderer.GetScreenDim().X / 2 - 560 + 640;
                        SceneRenderer.DrawString(font, m_text[jj + m_startIndex], new Vector2(xLoc, -SceneRenderer.GetScreenDim().Y / 2 - 90 + jj * 55 + 360) + offset + ExtraOffset, col, new Vector2(.85f, .85f), 100 + ii);
                    }
                }
                // Descriptions of the highlighted entry are drawn only when
                // SaveManager.ResolutionIndex is not 0: centered, 30 apart, at half scale.
                if (SaveManager.ResolutionIndex != 0)
                {
                    for (int jj = 0; jj < m_descriptions[m_iCursor + m_startIndex].Count; jj++)
                    {
                        if (ii != 0)
                        {
                            SceneRenderer.DrawStringCentered(font, m_descriptions[m_iCursor + m_startIndex][jj], new Vector2(280, -70 + jj * 30) + offset, colOff, new Vector2(.5f, .5f), 100 + ii);
                        }
                    }
                }
                SceneRenderer.DrawString(font, ".", new Vector2() + offset + ExtraOffset, Color.Black, new Vector2(.85f, .85f), -100000f);
            }

        }

        /// <summary>
        /// Handles keyboard or pad moves, then mouse hover and clicks, then activation, then back;
        /// more than one of these can fire in the same call.
        /// </summary>
        public void HandleInput(TimeTracker gameTime)
        {
            // Down plays a random slap pitched low and steps the cursor with the same scroll or
            // wrap rule as the Cursor setter. With ten entries, slot 6 at m_startIndex 3 wraps to
            // entry 0.
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                m_iCursor++;
                if (m_iCursor >= Math.Min(m_text.Count,7))
                {
                    if (m_text.Count > 7 && m_startIndex < m_text.Count - 7)
                    {
                        m_startIndex++;
                        m_iCursor--;
                    }
                    else
                    {
                        m_iCursor = 0;
                        m_startIndex = 0;
                    }
                }
                m_highlightActions[m_iCursor + m_startIndex]();
            }
            // Up plays a slap pitched high. With ten entries, moving up from the first entry lands
            // on slot 6 with m_startIndex 3, the last entry; with three entries it lands on slot
            // 2.
            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, .2f);
                m_iCursor--;
                if (m_iCursor < 0)
                {
                    if (m_text.Count > 7 && m_startIndex > 0)
                    {
                        m_startIndex--;
                        m_iCursor++;
                    }
                    else
                    {
                        m_iCursor = Math.Min(m_text.Count, 7) - 1;
                        m_startIndex = Math.Max(0, m_text.Count-7);
                    }
                }
                m_highlightActions[m_iCursor + m_startIndex]();
            }
            Vector2 c = ControlManager.CursorPositionCamera();
            // Mouse logic runs only when the pointer moved or a click happened, so a still mouse
            // leaves keyboard choices alone.
            if(c != m_mousePos || ControlManager.PressedLeftClick())
            {
                m_mousePos = c;
                for (int ii = 0; ii < Math.Min(m_text.Count,7); ii++)
                {
                    // Hit testing uses a fixed column at X -270 plus each slot marker's Y and
                    // size, so the marker's sliding X does not matter. Hovering over a different
                    // slot highlights it.
                    if ((m_iCursor != ii) && Math.Abs(-270 - m_mousePos.X) < m_menuMarker[ii].SurfaceScale.X / 2 &&
                    Math.Abs(m_menuMarker[ii].Position.Y - m_mousePos.Y) < m_menuMarker[ii].SurfaceScale.Y / 2)
                    {
                        SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, .2f);
                        m_iCursor = ii;
                        m_highlightActions[m_iCursor + m_startIndex]();
                    }
                }


                // A click on the highlighted slot activates it. The page buttons shift
                // m_startIndex by one without moving m_iCursor, so the highlighted entry changes
                // without its highlight action running.
                if (ControlManager.PressedLeftClick())
                {
                    if (Math.Abs(-270 - m_mousePos.X) < m_menuMarker[m_iCursor].SurfaceScale.X / 2 &&
                        Math.Abs(m_menuMarker[m_iCursor].Position.Y - m_mousePos.Y) < m_menuMarker[m_iCursor].SurfaceScale.Y / 2)
                    {
                        SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, 0f);
                        m_actions[m_iCursor+m_startIndex]();
                    }
                    if (m_startIndex > 0)
                    {
                        if (Math.Abs(m_pgupButton.Position.X - m_mousePos.X) < m_pgupButton.SurfaceScale.X / 2 &&
                            Math.Abs(m_pgupButton.Position.Y - m_mousePos.Y) < m_pgupButton.SurfaceScale.Y / 2)
                        {
                            m_startIndex--;
                        }
                    }
                    if (m_text.Count > 7 && m_startIndex < m_text.Count-7)
                    {
                        if (Math.Abs(m_pgdownButton.Position.X - m_mousePos.X) < m_pgdownButton.SurfaceScale.X / 2 &&
                            Math.Abs(m_pgdownButton.Position.Y - m_mousePos.Y) < m_pgdownButton.SurfaceScale.Y / 2)
                        {
                            m_startIndex++;
                        }
                    }
                }
            }

            // Activation runs the highlighted entry's use action, even if a click above already
            // did.
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, 0f);
                m_actions[m_iCursor + m_startIndex]();
            }

            // Outside the customize menu, back or B runs the action of the first entry titled
            // exactly "Back"; with no such entry, nothing happens.
            if (ScreenStorage.PeekScreen() is CustomizeMenu == false)
            {
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Microsoft.Xna.Framework.Input.Buttons.B))
                {
                    for (int ii = 0; ii < m_text.Count; ii++)
                    {
                        if (m_text[ii] == "Back")
                        {
                            m_actions[ii]();
                            return;
                        }
                    }
                }
            }

        }
    }
}
