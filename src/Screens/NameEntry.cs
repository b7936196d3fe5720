/*
 * Collects one player's name for a tournament or survival match and then offers to add another
 * player or begin. The screen first waits for a controller or the Enter key. It then shows a
 * letter grid driven by d-pad, mouse or keyboard, where '<' erases and '>' confirms, for up to 10
 * characters. Confirming assigns a random flag and opens team selection when saved outfits exist.
 * The player, flag and outfit lists are shared by reference and grow by one entry per player. Add
 * Player rebuilds this screen for the next player; Begin Match starts a FieldScreen for survival
 * or a Tournament otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameComponents;
using TormeBex;
using Renderer;

namespace Screens
{
    public class NameEntry : Screen
    {
        /// <summary>
        /// Letter grid rows of six: A-F, G-L, M-R, S-X, then Y, Z, '&lt;', '&gt;'.
        /// </summary>
        private List<List<char>> m_characters;
        private SpriteInstance m_highlight;
        private int xInd;
        private int yInd;
        /// <summary>
        /// Ten fixed slots, '_' when empty; m_initialIndex is the next slot to fill.
        /// </summary>
        private List<char> m_initials;
        private List<string> m_name;
        private SpriteInstance m_flag;
        private List<SpriteInstance> m_flags;
        /// <summary>
        /// Shared with the screen that created this one and with each following NameEntry, so
        /// players accumulate across screens.
        /// </summary>
        private List<TournamentName> m_Players;
        private PLAY_MODE m_mode;
        private List<List<OutfitDefinition>> m_outfits;
        /// <summary>
        /// -1 until some input is detected; afterwards the controller index that pad input is read
        /// from.
        /// </summary>
        private int m_controller;
        private menus.SceneBackdrop m_bg;
        private menus.MenuContainer m_welcomeMenu;
        private SpriteInstance m_cursor;
        private int m_initialIndex;
        private SpriteInstance m_back;
        private SpriteInstance m_enter;
        /// <summary>
        /// False while the letter grid is shown, true once a name is confirmed and the welcome menu
        /// takes over.
        /// </summary>
        private bool m_bChoseName;
        private RoundOptions m_roundOpt;
        private int m_scenery;
        public NameEntry(List<TournamentName> players, List<SpriteInstance> flags,
                         PLAY_MODE mode, List<List<OutfitDefinition>> outfits, RoundOptions opt,
                         int scenery)
            : base(false, false, false)
        {

            m_roundOpt = opt;
            m_scenery = scenery;
            m_bChoseName = false;
            m_cursor = TextureContainer.GetSprite("images/cursorhand", Vector2.Zero, 10000f);
            m_cursor.Origin = -m_cursor.SurfaceScale / 2f;
            m_cursor.WidthScale /= 2f;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1;
            m_cursor.Origin /= 2f;
            m_welcomeMenu = new menus.MenuContainer(true);
            m_welcomeMenu.ExtraOffset = new Vector2(0f, 200f);
            // The count excludes the player being named, so the first player sees only Add Player,
            // and Begin Match appears from the second player on.
            if (players.Count < 15) { m_welcomeMenu.AddOption("Add Player", SelAction, AddPlayer, new List<string>()); }
            if (players.Count >= 1) { m_welcomeMenu.AddOption("Begin Match", SelAction, BeginMatch, new List<string>()); }
            m_bg = new menus.SceneBackdrop();
            m_bg.Corner = "";
            m_bg.Title = "";
            m_bg.SubTitle = "";
            m_controller = -1;
            m_mode = mode;
            m_flags = flags;
            m_flag = null;
            m_Players = players;
            m_outfits = outfits;
            m_initials = new List<char>();
            for (int c = 0; c < 10; c++) { m_initials.Add('_'); }
            m_highlight = TextureContainer.GetSprite("images/whitesquare", Vector2.Zero, 0f);
            m_highlight.Alpha = .4f;
            m_highlight.SurfaceScale = new Vector2(60, 60);
            m_characters = new List<List<char>>();
            m_characters.Add(new List<char>());
            int i = 0;
            for (char s = 'A'; s <= 'Z'; s++)
            {
                i++;
                // Counter i reaches 7 on G, M, S and Y, which starts a new row and resets i to 1,
                // giving rows of six.
                if (i == 7)
                {
                    m_characters.Add(new List<char>());
                    i = 1;
                }
                m_characters.Last().Add(s);
            }
            // The control cells go at the end of the short last row, so '<' is at index Count-2
            // and '>' at Count-1.
            m_characters.Last().Add('<');
            m_characters.Last().Add('>');
            m_back = ButtonManager.GetKey(Keys.Back);
            m_enter = ButtonManager.GetKey(Keys.Enter);
            // Key icons are scaled down to fit over the grid cells for '<' and '>'.
            m_back.SurfaceScale /= 2.5f;
            m_enter.SurfaceScale /= 2.5f;
        }

        /// <summary>
        /// Empty selection callback passed to each welcome menu option.
        /// </summary>
        private void SelAction() { }

        private void AddPlayer()
        {
            if (m_Players.Count < 15)
            {
                // Flag and name are appended together so m_flags and m_Players stay the same
                // length.
                m_flags.Add(m_flag);
                m_Players.Add(new TournamentName(m_name[0]));
                ScreenStorage.PopScreen();
                // The new screen gets the same lists, so its prompt shows the next player number.
                new NameEntry(m_Players, m_flags, m_mode, m_outfits, m_roundOpt, m_scenery);
            }
        }
        /// <summary>
        /// Adds the current player like AddPlayer does, then leaves the name screens for the match.
        /// </summary>
        private void BeginMatch() {
            if (m_Players.Count >= 1)
            {
                m_flags.Add(m_flag);
                m_Players.Add(new TournamentName(m_name[0]));
                if (m_mode == PLAY_MODE.SURVIVAL)
                {
                    // Survival gives each player a random colour, one per entry in m_Players.
                    List<Microsoft.Xna.Framework.Color> clrs = new List<Microsoft.Xna.Framework.Color>();
                    for (int i = 0; i < m_Players.Count; i++)
                    {
                        clrs.Add(
                            new Microsoft.Xna.Framework.Color(
                                (float)RandomGenConst.GetRand(0f, 1f),
                                (float)RandomGenConst.GetRand(0f, 1f),
                                (float)RandomGenConst.GetRand(0f, 1f)));
                    }
                    ScreenStorage.PopScreen();
                    // Scenery 0, 2 and 3 keep the vertical BASIC_MIN mode with level modifier 0, 1
                    // or 2; scenery 1 uses HORIZ_BASIC_MIN with a horizontal goal and leaves the
                    // modifier as it was.
                    GAME_MODES gm = GAME_MODES.BASIC_MIN;
                    m_roundOpt.IsVerticalGoal = true;
                    if (m_scenery == 0)
                    {
                        m_roundOpt.BasicLevelModifier = 0;
                    }
                    else if (m_scenery == 1)
                    {
                        gm = GAME_MODES.HORIZ_BASIC_MIN;
                        m_roundOpt.IsVerticalGoal = false;
                    }
                    else if (m_scenery == 2)
                    {
                        m_roundOpt.BasicLevelModifier = 1;
                    }
                    else if (m_scenery == 3)
                    {
                        m_roundOpt.BasicLevelModifier = 2;
                    }
                    new FieldScreen(m_Players, m_flags, clrs, gm, m_roundOpt, m_outfits, -1, null, 0, true, 8, true); 
                }
                else
                {
                    ScreenStorage.PopScreen();
                    // Double elimination is chosen only for PLAY_MODE.DOUBLE_ELIM; every other
                    // non-survival mode starts a Tournament with it off.
                    new Tournament(m_Players, m_flags, m_mode == PLAY_MODE.DOUBLE_ELIM, m_outfits);
                }
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);
            m_bg.Draw(gameTime);
            // Before a controller is chosen only the join prompt is drawn, in three layered passes
            // with depth 1 - x.
            if (m_controller < 0)
            {
                for (int x = 0; x < 3; x++)
                {
                    fonts f = fonts.Title;
                    if (x == 0) { f = fonts.Basic; }
                    Color c = Color.Black;
                    if (x == 1)
                    {
                        float val = TextDrawFlickerManager.GetVal();
                        c = new Color(val, val, val);
                    }
                    SceneRenderer.DrawStringCentered(f, "Player " + (m_Players.Count +1) + " - Press Enter", new Vector2(0f, 0f), c, 1 - x);
                }
            }
            else
            {

                if (!m_bChoseName)
                {
                    m_highlight.Alpha = (float)RandomGenIncon.GetRand(.5f, 1f);
                    m_highlight.Draw(gameTime);
                    // The highlight uses the same -200 + column * 70, -100 + row * 50 layout as
                    // the letters, so it sits behind the selected cell.
                    m_highlight.Position = new Vector2(-200 + xInd * 70, -100 + yInd * 50);
                    m_highlight.Draw(gameTime);
                    for (int x = 0; x < 3; x++)
                    {
                        fonts f = fonts.Title;
                        if (x == 0) { f = fonts.Basic; }
                        for (int i = 0; i < m_characters.Count; i++)
                        {
                            for (int j = 0; j < m_characters[i].Count; j++)
                            {
                                // Unselected letters get shade 0.6 * x per pass; only the selected
                                // letter on the middle pass flickers.
                                Color c = new Color(.6f * x, .6f * x, .6f * x);

                                if (xInd == j && yInd == i && x == 1)
                                {
                                    float val = TextDrawFlickerManager.GetVal();
                                    c = new Color(val, val, val);
                                }
                                SceneRenderer.DrawStringCentered(f, "" + m_characters[i][j], new Vector2(-200 + j * 70, -100 + i * 50), c, 1 - x);
                                // The '<' and '>' cells also draw the Backspace and Enter key
                                // icons at the cell position.
                                if (m_characters[i][j] == '<')
                                {
                                    m_back.Position = new Vector2(-200 + j * 70, -100 + i * 50);
                                    m_back.Draw(gameTime);
                                }
                                if (m_characters[i][j] == '>')
                                {
                                    m_enter.Position= new Vector2(-200 + j * 70, -100 + i * 50);
                                    m_enter.Draw(gameTime);
                                }
                            }
                        }

                        Color m = Color.Black;
                        if (x == 1)
                        {
                            float val = TextDrawFlickerManager.GetVal();
                            m = new Color(val, val, val);
                        }

                        SceneRenderer.DrawStringCentered(f, "Player " + (m_Players.Count +1) + " - Type your name", new Vector2(0f, -200f), m, 1 - x);
                        string s = "";
                        for (int q = 0; q < m_initials.Count; q++)
                        {
                            s += m_initials[q];
                        }
                        // Shows all ten slots, so the underscores mark how many characters are
                        // left.
                        SceneRenderer.DrawStringCentered(f, s, new Vector2(-100f, 200f), m, 1 - x);

                    }
                }
                else
                {
                    // After a name is chosen, the flag, the welcome text and the menu replace the
                    // grid.
                    m_flag.Position = new Vector2(-330, -130);
                    m_flag.Draw(gameTime);
                    for (int x = 0; x < 3; x++)
                    {
                        float val = TextDrawFlickerManager.GetVal();
                        Color c = new Color(val * x, val*x, val*x);
                        Vector2 v = new Vector2();
                        fonts f = fonts.Basic;
                        if (x == 1) { f = fonts.Title; }
                        if (x == 2)
                        {
                            c = Color.Black;
                            c.A = 128;
                            f = fonts.Title;

                            // The third pass draws the text half-transparent black, 10 units down
                            // and right, as a drop shadow.
                            v = new Vector2(10, 10);
                        }

                        SceneRenderer.DrawStringCentered(f, "Welcome Captain", new Vector2(160f, -200f) + v, c, new Vector2(1f, 1f), 100 + (1 - x));
                        SceneRenderer.DrawStringCentered(f, m_name[0], new Vector2(160f, -130f) + v, c, new Vector2(.9f, .9f), 100 + (1 - x));
                        m_welcomeMenu.Draw(gameTime);
                    }
                }
            }
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            if (m_controller < 0)
            {
                // Any controller input or the Enter key starts entry, and the index returned by
                // DetectInput is kept.
                if (ControlManager.DetectInput() >= 0 || ControlManager.KeyPressed(Keys.Enter))
                {
                    m_controller = ControlManager.DetectInput();
                }
            }
            else
            {
                if (!m_bChoseName)
                {
                    bool hadToCorrect = false;
                    // The grid is mouse-checked only when the cursor moved or a click happened; a
                    // cell is hit within 25 units of its centre.
                    if (ControlManager.CursorOffset() != default(Vector2)
                        || ControlManager.PressedLeftClick())
                    {
                        Vector2 curpos = ControlManager.CursorPositionCamera();
                        for (int i = 0; i < m_characters.Count; i++)
                        {
                            for (int j = 0; j < m_characters[i].Count; j++)
                            {
                                Vector2 diff = new Vector2(-200 + j * 70, -100 + i * 50);
                                if (Math.Abs((curpos - diff).X) <= 25
                                    && Math.Abs((curpos-diff).Y) <= 25)
                                {
                                    xInd = j;
                                    yInd = i;
                                }
                                // This overwrites on each cell, so hadToCorrect ends as the
                                // left-click state, and a click then activates whichever cell the
                                // cursor selected.
                                hadToCorrect = ControlManager.PressedLeftClick();
                            }
                        }
                    }


                    if (ControlManager.PressedUp(m_controller))
                    {
                        yInd--;
                    }
                    if (ControlManager.PressedDown(m_controller))
                    {
                        yInd++;
                    }
                    // Vertical wrap runs before the column check because rows differ in length.
                    if (yInd >= m_characters.Count)
                    {
                        yInd = 0;
                    }
                    if (yInd < 0) { yInd = m_characters.Count - 1; }
                    if (ControlManager.PressedLeft(m_controller))
                    {
                        xInd--;
                    }
                    if (ControlManager.PressedRight(m_controller))
                    {
                        xInd++;
                    }
                    // Moving into the four-entry last row from column 4 or 5 resets the column to
                    // 0 rather than clamping.
                    if (xInd >= m_characters[yInd].Count)
                    {
                        xInd = 0;
                    }
                    if (xInd < 0) { xInd = m_characters[yInd].Count - 1; }

                    // Keys.A through Keys.Z have the same numeric values as the uppercase
                    // characters, so a typed letter selects its cell and hadToCorrect enters it at
                    // once.
                    for (Keys k = Keys.A; (int)k <= (int)Keys.Z; k++)
                    {
                        if (ControlManager.KeyPressed(k))
                        {
                            hadToCorrect = true; 
                            for (int i = 0; i < m_characters.Count; i++)
                            {
                                for (int j = 0; j < m_characters[i].Count; j++)
                                {
                                    if ((int)k - 65 == m_characters[i][j] - 65)
                                    {
                                        yInd = i;
                                        xInd = j;
                                    }
                                }
                            }
                        }
                    }
                    // Backspace selects the '<' cell and activates it, erasing one character.
                    if(ControlManager.KeyPressed(Keys.Back))
                    {
                        yInd = m_characters.Count -1;
                        xInd = m_characters.Last().Count -2;
                        hadToCorrect = true;
                    }
                    // Enter or Start confirms directly, taking precedence over an activation in
                    // the same frame.
                    if (ControlManager.KeyPressed(Keys.Enter) || ControlManager.PressedStart(m_controller))
                    {
                        PressedEnter();
                    }
                    else if (ControlManager.PressedActivate(m_controller) || hadToCorrect)
                    {
                        if (m_characters[yInd][xInd] == '<')
                        {
                            if (m_initialIndex > 0)
                            {
                                m_initials[m_initialIndex - 1] = '_';
                                m_initialIndex--;
                            }
                        }
                        else if (m_characters[yInd][xInd] == '>')
                        {
                            PressedEnter();
                        }
                        else
                        {
                            // A letter is stored only while the last slot is still '_', which
                            // keeps m_initialIndex below 10.
                            if (m_initials[m_initials.Count - 1] == '_')
                            {

                                m_initials[m_initialIndex] = m_characters[yInd][xInd];
                                m_initialIndex++;
                            }
                        }
                    }
                }
                else
                {
                    m_welcomeMenu.HandleInput(gameTime);
                }
            }
        }

        /// <summary>
        /// Needs at least one character; the name is the filled slots only, without trailing
        /// underscores.
        /// </summary>
        private void PressedEnter()
        {
            if (m_initialIndex > 0)
            {
                string s = "";
                for (int i = 0; i < m_initialIndex; i++)
                {
                    s += m_initials[i];
                }
                m_name = new List<string>();
                m_name.Add(s);
                m_flag = NameGenerator.GetFlag();
                // Either path adds one outfit entry for this player: the team screen does it later
                // through ReturnChangeTeam, otherwise an empty list is added here.
                if (SaveManager.Outfits.Count > 0)
                {
                    new Screens.Menus.SelectTeam(ReturnChangeTeam, false, m_controller);
                }
                else
                {
                    m_outfits.Add(new List<OutfitDefinition>());
                }
                // Set even while team selection is open, so the welcome view appears when that
                // screen returns.
                m_bChoseName = true;
            }
        }

        /// <summary>
        /// Maps the selection index to saved outfits: 0 adds an empty list, and n above 0 adds
        /// SaveManager.Outfits[n - 1], e.g. index 2 adds Outfits[1].
        /// </summary>
        public void ReturnChangeTeam(int index)
        {
            int ind = index;
            if (ind == 0)
            {
                ind = -1;
            }
            if (ind >= 0)
            {
                ind = ind - 1;
                m_outfits.Add(SaveManager.Outfits[ind]);
            }
            else
            {
                m_outfits.Add(new List<OutfitDefinition>());
            }
            // Pops the top screen after the outfit is recorded.
            ScreenStorage.PopScreen();
        }
        

        /// <summary>
        /// All state changes happen in HandleInput and the menu callbacks, so there is nothing to
        /// advance per frame.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
