/*
 * Runs an unlock-code entry screen. The constructor builds a grid of the letters A to Z plus a '<'
 * backspace key. HandleInput moves a wrapping cursor over that grid and writes the chosen letter
 * into a ten-slot code buffer. Draw renders the grid, the cursor highlight, a prompt and the
 * buffer each frame. HandleInput and Draw share the cursor (xInd, yInd), the buffer and its write
 * index. The constructor also fills a table that maps code strings to lists of outfit definitions,
 * each made by NewUnlock and given one changed property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Renderer;

using TormeBex;
using Microsoft.Xna.Framework;

namespace Screens
{
    public class CodeEntry : Screen
    {      
        /// <summary>
        /// Rows of selectable characters, indexed [row][column]; the constructor fills rows of six
        /// letters, so the last row is Y, Z and '&lt;'.
        /// </summary>
        List<List<char>> m_characters;

        SpriteInstance m_highlight;

        /// <summary>
        /// Cursor column within the current row; HandleInput wraps it against that row's own
        /// length, not a fixed width.
        /// </summary>
        int xInd;
        /// <summary>
        /// Cursor row, wrapped by HandleInput between 0 and the last row of m_characters.
        /// </summary>
        int yInd;

        SpriteInstance m_Bg;

        /// <summary>
        /// Ten slots, with '_' marking an empty one; Draw reads indices 0 to 9 directly, so the
        /// list must keep exactly ten entries.
        /// </summary>
        List<char> m_code;
        /// <summary>
        /// Index of the next slot to fill, from 0 to 10; backspace clears the slot just below it
        /// and steps back.
        /// </summary>
        int m_codeIndex;

        /// <summary>
        /// Maps each code string to the outfits it lists, one entry per NewUnlock call for that
        /// code.
        /// </summary>
        Dictionary<String, List<OutfitDefinition>> m_unlocks;
        Dictionary<String, String> m_unlockTexts;

        SpriteInstance m_unlockString;
        /// <summary>
        /// Constructor.
        /// </summary>
        public CodeEntry()
            :base(false,false,false)
        {
            m_unlockString = TextureContainer.GetSprite("images/unlockString", new Vector2(), 10000);

            m_codeIndex = 0;
            m_Bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000);
            m_code = new List<char>();

            for (int i = 0; i < 10; i++)
            {
                m_code.Add('_');
            }

            m_highlight = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 0);
            // This alpha is overwritten every frame in Draw with a random value.
            m_highlight.Alpha = 0.4f;
            m_highlight.SurfaceScale = new Vector2(60, 60);

            m_characters = new List<List<char>>();
            m_characters.Add(new List<char>());
            
            // count is the letter's position in the current row, and reaching 7 starts a new row
            // with that letter as its first. For example, A to F fill row 0 as counts 1 to 6, then
            // G hits 7 and opens row 1. This gives the rows A-F, G-L, M-R, S-X and Y-Z.
            int count = 0;

            for (char c = 'A'; c <= 'Z'; c++)
            {
                count++;

                if (count == 7)
                {
                    m_characters.Add(new List<char>());
                    count = 1;
                }

                m_characters.Last().Add(c);
            }

            // The backspace key goes after Z, and HandleInput recognises it by the '<' character
            // rather than by its position.
            m_characters.Last().Add('<');

            m_unlocks = new Dictionary<string, List<OutfitDefinition>>();
            m_unlockTexts = new Dictionary<string, string>();
            AddUnlocks();
        }

        /// <summary>
        /// Appends a fresh OutfitDefinition(false) under the code, creating the list on first use.
        /// Callers can then set one property on Last() straight after, and repeated calls for one
        /// code build up several entries.
        /// </summary>
        private void NewUnlock(string code)
        {
            if (!m_unlocks.ContainsKey(code))
            {
                m_unlocks[code] = new List<OutfitDefinition>();
            }
            m_unlocks[code].Add(new OutfitDefinition(false));
        }

        /// <summary>
        /// Called from the constructor. If it runs a second time on one instance, each call appends
        /// more outfits to the existing lists, and m_unlockTexts.Add throws ArgumentException on
        /// the existing PAINTMENOW key.
        /// </summary>
        public void AddUnlocks()
        {
            NewUnlock("FRIENDSHIP");
            m_unlocks["FRIENDSHIP"].Last().SkinTone = new Color(212, 179, 204);

            NewUnlock("STARSEED");
            m_unlocks["STARSEED"].Last().SkinTone = new Color(51, 166, 148);

            NewUnlock("SPACETIME");
            m_unlocks["SPACETIME"].Last().SkinTone = new Color(13, 198, 16);
            // A second call for the same code adds a separate entry, so SPACETIME ends up holding
            // two outfits with different skin tones.
            NewUnlock("SPACETIME");
            m_unlocks["SPACETIME"].Last().SkinTone = new Color(225, 221, 0);

            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Face = 2000;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Hat = 2000;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Body = 2000;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Face = 2001;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Hat = 2001;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Body = 2001;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Face = 2002;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Hat = 2002;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Body = 2002;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Face = 2003;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Hat = 2003;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Body = 2003;
            NewUnlock("NOTNAKED");
            m_unlocks["NOTNAKED"].Last().Hat = 2004;

            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(204, 255, 0);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(98, 141, 52);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(172, 115, 86);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(151, 65, 0);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(144, 66, 109);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(90, 0, 49);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(40, 0, 90);
            NewUnlock("PAINTMENOW");
            m_unlocks["PAINTMENOW"].Last().SkinTone = new Color(61, 131, 146);

            // PAINTMENOW is the only code given a text here.
            m_unlockTexts.Add("PAINTMENOW","A BUNCH OF BODY PAINTS");

            NewUnlock("...");
            m_unlocks["..."].Last().SkinTone = new Color(216, 68, 66);
            NewUnlock("...");
            m_unlocks["..."].Last().SkinTone = new Color(153, 1, 0);
            NewUnlock("...");
            m_unlocks["..."].Last().SkinTone = new Color(61, 89, 101);
        }


        /// <summary>
        /// Draws this object to the screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Draw(TimeTracker gameTime)
        {
            m_Bg.Draw(gameTime);

            // Alpha is reset to a new random value every frame, so the highlight flickers.
            m_highlight.Alpha = RandomGenIncon.GetRand(.5f, 1);
            // This first draw uses whatever position the highlight kept from the previous frame,
            // since the position is set only below.
            m_highlight.Draw(gameTime);

            // Uses the same cell formula as the letters: column x sits at -200 + 70x and row y at
            // -100 + 50y, so '<' at column 2, row 4 lands at (-60, 100).
            m_highlight.Position = new Vector2(-200 + xInd * 70, -100 + yInd * 50);
            m_highlight.Draw(gameTime);

            m_unlockString.Position = new Vector2(220, 285);
            float v2 = GameComponents.TextDrawFlickerManager.GetVal();

            m_unlockString.Color = new Color(v2, v2, v2);
            m_unlockString.Draw(gameTime);


            // Three passes draw the same text: pass 0 uses wfont, passes 1 and 2 use
            // menuFontSmall, and each pass uses depth 1 - i, giving 1, 0 and -1.
            for (int i = 0; i < 3; i++)
            {
                fonts font = fonts.menuFontSmall;

                if (i == 0)
                {
                    font = fonts.wfont;
                }

                for (int y = 0; y < m_characters.Count; y++)
                {
                    for (int x = 0; x < m_characters[y].Count; x++)
                    {
                        // A grey level of 0.6 * i gives black for pass 0, 0.6 for pass 1 and 1.2
                        // for pass 2, which the float Color constructor clamps to white.
                        Color col = new Color(0.6f * i, 0.6f * i, 0.6f * i);

                        // Only in pass 1 does the selected cell take the flicker brightness
                        // instead of its grey.
                        if (xInd == x && yInd == y && i == 1)
                        {
                            float v = GameComponents.TextDrawFlickerManager.GetVal();
                            col = new Color(v, v, v);
                        }

                        SceneRenderer.DrawStringCentered(
                            font,
                            "" + m_characters[y][x],
                            new Microsoft.Xna.Framework.Vector2(-200 + x * 70, -100 + y * 50), 
                            col,
                            1 - (float)i);
                    }
                }

                // The prompt and the buffer are black in passes 0 and 2 and take the flicker
                // brightness in pass 1.
                Color col2 = Color.Black;

                if (i == 1)
                {
                    float v = GameComponents.TextDrawFlickerManager.GetVal();
                    col2 = new Color(v, v, v);
                }

                // The last slot is filled only after all ten letters are entered, so "Invalid
                // Code" shows exactly when the buffer is full.
                if (m_code[m_code.Count - 1] != '_')
                {
                    SceneRenderer.DrawStringCentered(font, "Invalid Code", new Vector2(0, -200), col2, 1 - (float)i);
                }
                else
                {
                    SceneRenderer.DrawStringCentered(font, "Enter unlock code", new Vector2(0, -200), col2, 1 - (float)i);
                }

                // Each slot is followed by a space, so an empty buffer shows as ten spaced
                // underscores.
                SceneRenderer.DrawStringCentered(
                    font,
                    "" +
                    m_code[0] + " " +
                    m_code[1] + " " +
                    m_code[2] + " " +
                    m_code[3] + " " +
                    m_code[4] + " " +
                    m_code[5] + " " +
                    m_code[6] + " " +
                    m_code[7] + " " +
                    m_code[8] + " " +
                    m_code[9] + " "
                    , new Vector2(-1 * 100, 2 * 100), col2, 1 - (float)i);    
            }
        }


        /// <summary>
        /// Handles the menu and input.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void HandleInput(TimeTracker gameTime)
        {
            // Vertical movement and its wrap run before horizontal movement, so the column is then
            // wrapped against the newly chosen row. For example, moving down from column 5 into
            // the three-key last row sends the cursor to column 0.
            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                yInd--;
            }

            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                yInd++;
            }

            // Moving up from row 0 wraps to the last row, and moving down from the last row wraps
            // to row 0.
            if (yInd >= m_characters.Count)
            {
                yInd = 0;
            }

            if (yInd < 0)
            {
                yInd = m_characters.Count - 1;
            }

            if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
            {
                xInd--;
            }

            if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
            {
                xInd++;
            }

            if (xInd >= m_characters[yInd].Count)
            {
                xInd = 0;
            }

            if (xInd < 0)
            {
                xInd = m_characters[yInd].Count - 1;
            }

            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                if (m_characters[yInd][xInd] == '<')
                {
                    // Backspace on an empty buffer does nothing, which keeps m_codeIndex from
                    // going below 0.
                    if (m_codeIndex > 0)
                    {
                        m_code[m_codeIndex - 1] = '_';
                        m_codeIndex--;
                    }
                }
                else 
                {
                    // Letters are accepted only while the last slot is empty, so m_codeIndex
                    // never goes past 9 when it is written.
                    if (m_code[m_code.Count - 1] == '_')
                    {
                        m_code[m_codeIndex] = m_characters[yInd][xInd];
                        m_codeIndex++;
                    }
                }
            }

            // The B button or the back button leaves this screen by popping it from ScreenStorage
            // with an empty string.
            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) ||
                ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
            {
                ScreenStorage.PopScreen("");
            }
        }


        /// <summary>
        /// Updates the game.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Update(TimeTracker gameTime)
        {

        }
    }
}
