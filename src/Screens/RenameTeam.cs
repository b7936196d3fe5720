/*
 * Lets the player type a team name of up to ten letters on an on-screen letter grid, using the
 * mouse, the keyboard or any of four controllers. The constructor builds the grid as rows of six
 * letters ending in a '<' delete cell and a '>' confirm cell. HandleInput moves the selection
 * (xInd, yInd) and edits the name buffer, and Draw renders the grid, the selection and the buffer
 * from that state each frame. Confirming writes the typed letters into the last entry of
 * SaveManager.OutfitTeamNames, saves and pops the screen. Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using TormeBex;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts; 
using FarseerPhysics;
using GameComponents;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

namespace Screens
{
    public class RenameTeam : Screen
    {
        /// <summary>
        /// Grid rows; cell (i, j) is drawn and hit-tested at (-200 + j*70, -100 + i*50).
        /// </summary>
        List<List<char>> m_characters;
        SpriteInstance m_highlight;
        int xInd = 0;
        int yInd = 0;
        /// <summary>
        /// Fixed ten-slot name buffer. '_' marks an empty slot, and m_initialIndex counts the
        /// filled slots.
        /// </summary>
        List<char> m_initials;
        menus.SceneBackdrop m_bg;
        SpriteInstance m_cursor;
        int m_initialIndex = 0;
        public RenameTeam() : base(false, false, false)
        {
            m_cursor = TextureContainer.GetSprite("images/cursorhand", new Vector2(),10000);
            m_cursor.Origin = -m_cursor.SurfaceScale / 2;
            m_cursor.WidthScale /= 2;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1;
            m_cursor.Origin /= 2;
            m_bg = new menus.SceneBackdrop();
            m_bg.Corner = "";
            m_bg.Title = "";
            m_bg.SubTitle = "";
            m_initials = new List<char>();
            for (int i = 0; i < 10; i++)
            {
                m_initials.Add('_');
            }
            m_highlight = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 0);
            m_highlight.Alpha = .4f;
            m_highlight.SurfaceScale = new Vector2(60, 60);
            m_characters = new List<List<char>>();
            m_characters.Add(new List<char>());
            
            int indr = 0;
            for (char k = 'A'; k <= 'Z'; k++)
            {
                indr++;
                // A new row starts at every seventh letter, giving rows A-F, G-L, M-R, S-X and a
                // last row beginning Y, Z.
                if (indr == 7)
                {
                    m_characters.Add(new List<char>());
                    indr = 1;
                }
                m_characters.Last().Add(k);
            }
            
            // The last row becomes Y, Z, '<', '>', so '<' sits at index Count - 2, which the
            // Backspace handling relies on.
            m_characters.Last().Add('<');
            m_characters.Last().Add('>');

            m_back = ButtonManager.GetKey(Keys.Back);
            m_enter = ButtonManager.GetKey(Keys.Enter);
            m_back.SurfaceScale /= 2.5f;
            m_enter.SurfaceScale /= 2.5f;
        }

        void SelAction()
        {

        }
        SpriteInstance m_back;
        SpriteInstance m_enter; 
        public override void Draw(TimeTracker gameTime)
        {
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);
            m_bg.Draw(gameTime);
            
            m_highlight.Alpha = RandomGenIncon.GetRand(.5f, 1f);
            m_highlight.Draw(gameTime);
            // Moves the highlight square onto the selected cell's grid position.
            m_highlight.Position = new Vector2(-200 + xInd * 70, -100 + yInd * 50);
            m_highlight.Draw(gameTime);
            // Three passes are drawn on layers 1, 0 and -1. The first is black in the larger font,
            // the second is 0.6 grey with the selected letter flickering, and the third is white,
            // because 0.6*2 is clamped to 1.
            for (int a = 0; a < 3; a++)
            {
                fonts font = fonts.main20;
                if (a == 0)
                    font = fonts.main30;
                for (int i = 0; i < m_characters.Count; i++)
                {
                    for (int j = 0; j < m_characters[i].Count; j++)
                    {
                        Color col = new Color(.6f * a, .6f * a,.6f * a);
                        if (xInd == j && yInd == i && a == 1)
                        {
                            float val = TextDrawFlickerManager.GetVal();
                            col = new Color(val, val, val);
                        }
                        SceneRenderer.DrawStringCentered(font, "" + m_characters[i][j], new Vector2(-200 + j*70, -100 + i*50), col,1-a);
                        // The delete and confirm cells also show the Backspace and Enter key icons
                        // at the same spot.
                        if (m_characters[i][j] == '<')
                        {
                            m_back.Position = new Vector2(-200 + j * 70, -100 + i * 50);
                            m_back.Draw(gameTime);
                        }
                        if (m_characters[i][j] == '>')
                        {
                            m_enter.Position = new Vector2(-200 + j * 70, -100 + i * 50);
                            m_enter.Draw(gameTime);
                        }
                    }
                }

                Color cool = Color.Black;
                if (a == 1)
                {
                    float val = TextDrawFlickerManager.GetVal();
                    cool = new Color(val, val, val);
                }
                SceneRenderer.DrawStringCentered(font,"enter team name",new Vector2(0,-200),cool,1-a);
                string val2 = "";
                for (int i = 0; i < m_initials.Count; i++)
                {
                    val2 += m_initials[i];
                }
                SceneRenderer.DrawStringCentered(font, "" + val2, new Vector2(-100, 200), cool, 1 - a);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            bool enterPress = false;
            // Mouse selection runs only when the cursor moved or was clicked. A cell is hit when
            // the cursor lies within 25 units of its centre on both axes.
            if (ControlManager.CursorOffset() != new Vector2() || ControlManager.PressedLeftClick()) 
            {
                Vector2 cit = ControlManager.CursorPositionCamera();
                for (int i = 0; i < m_characters.Count; i++)
                {
                    for (int j = 0; j < m_characters[i].Count; j++)
                    {

                        Vector2 endPos = new Vector2(-200 + j * 70, -100 + i * 50);
                        if (Math.Abs((cit-endPos).X) <= 25 && Math.Abs((cit - endPos).Y) <= 25)
                        {
                            xInd = j;
                            yInd = i;
                        }
                        enterPress = ControlManager.PressedLeftClick();
                    }
                }
            }
            // The first of the four controllers that pressed up or down wins, so one frame moves
            // at most one row.
            for (int c = 0; c < 4; c++)
            {
                if (ControlManager.PressedUp(c))
                {
                    yInd--;
                    break;
                }
                if (ControlManager.PressedDown(c))
                {
                    yInd++;
                    break;
                }
            }
            // Rows wrap around at both ends.
            if (yInd >= m_characters.Count)
                yInd = 0;
            if (yInd < 0)
                yInd = m_characters.Count - 1;
            for (int c = 0; c < 4; c++)
            {
                if (ControlManager.PressedLeft(c))
                {
                    xInd--;
                    break;
                }
                if (ControlManager.PressedRight(c))
                {
                    xInd++;
                    break;
                }
            }
            // The column is checked against the new row's length after the vertical move. Going
            // down from S-X at column 5 into the four-cell last row gives 5 >= 4, so xInd becomes
            // 0.
            if (xInd >= m_characters[yInd].Count)
                xInd = 0;
            if (xInd < 0)
                xInd = m_characters[yInd].Count - 1;
            // A typed letter selects its cell and counts as an activation. Keys.A to Keys.Z are
            // consecutive, so a key's offset from A matches the character's offset from 'A'. '<'
            // and '>' give negative offsets and never match.
            for (Keys c = Keys.A; c <= Keys.Z; c++)
            {
                if (ControlManager.KeyPressed(c))
                {
                    enterPress = true;
                    for (int i = 0; i < m_characters.Count; i++)
                    {
                        for (int j = 0; j < m_characters[i].Count; j++)
                        {
                            if ((int)c - (int)Keys.A == m_characters[i][j] - 'A')
                            {
                                yInd = i;
                                xInd = j;
                            }
                        }
                    }
                }
            }
            // Backspace selects the '<' cell and activates it, which deletes the last letter.
            if (ControlManager.KeyPressed(Keys.Back))
            {
                yInd = m_characters.Count - 1;
                xInd = m_characters.Last().Count - 2;
                enterPress = true;
            }
            // Enter, or Start on any controller, confirms at once and skips the activation
            // handling below.
            if (ControlManager.KeyPressed(Keys.Enter) || ControlManager.PressedStart(0) || ControlManager.PressedStart(1) || ControlManager.PressedStart(2) || ControlManager.PressedStart(3))
            {
                PressedEnter();
                return;
            }
            if (ControlManager.PressedActivate(0) || ControlManager.PressedActivate(1) || ControlManager.PressedActivate(2) || ControlManager.PressedActivate(3) || enterPress)
            {
                if (m_characters[yInd][xInd] == '<')
                {
                    // Deleting with an empty buffer does nothing.
                    if (m_initialIndex > 0)
                    {
                        m_initials[m_initialIndex - 1] = '_';
                        m_initialIndex--;
                    }
                    return;
                }
                if (m_characters[yInd][xInd] == '>')
                {
                    PressedEnter();
                }
                else if (m_initials[m_initials.Count - 1] == '_')
                {
                    m_initials[m_initialIndex] = m_characters[yInd][xInd];
                    m_initialIndex++;
                }
            }
        }

        /// <summary>
        /// Builds the name from the first m_initialIndex slots only, leaving out the '_'
        /// placeholders, so three typed letters give a three-character name. OutfitTeamNames must
        /// hold at least one entry, because the last one is overwritten.
        /// </summary>
        void PressedEnter()
        {
            string team = "";
            for (int i = 0; i < m_initialIndex; i++)
                team += m_initials[i];
            SaveManager.OutfitTeamNames[SaveManager.OutfitTeamNames.Count - 1] = team;
            SaveManager.Save();
            ScreenStorage.PopScreen("");
        }

        public override void Update(TimeTracker gameTime)
        {

        }
    }
}
