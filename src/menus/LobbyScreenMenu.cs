/*
 * Draws and drives a lobby screen with a 2x2 grid of mode icons and a column of text items for
 * environment, timer, spawns, start and leave. The host also gets invite and kick items, and the
 * screen shows a player list and a chat panel. All selection lives in m_yIndex and m_xIndex. Rows
 * 0 and 1 are icon rows, where x 0–1 picks an icon and x 2 picks that row's player item; higher
 * rows map to text items offset by the icon row count. HandleInput moves the selection from keys
 * or the mouse and then runs a callback or reports a mode index; Update highlights the matching
 * item, and Draw frames the selected icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using ControlHandler;
using Renderer;

namespace menus
{
    //lets you create a lobby, set some options and start the match when ready

    public class LobbyScreenMenu
    {
        /// <summary>
        /// Callback type that receives the chosen mode as a row-major icon index from 0 to 3.
        /// </summary>
        public delegate void ChangeMode(int m);
        private ChangeMode m_changeModeAction;

        //selector for the 3 options of the lobby and scroll between them
        private int m_xIndex; //goes between buttons
        /// <summary>
        /// Values below m_levels.Count are icon rows; value m_levels.Count + k selects
        /// m_textMenuItems[k].
        /// </summary>
        private int m_yIndex; //goes between the different buttons and the mode picker boxes

        private List<TextMenuItem> m_textMenuItems; //actions for the menu buttons
        /// <summary>
        /// Filled only for the host: entry 0 is Invite Friend and entry 1 Kick Player, reached from
        /// icon rows 0 and 1 at x 2.
        /// </summary>
        private List<TextMenuItem> m_playerMenuItems; //actions for each player box
        /// <summary>
        /// Stays null until SetPlayers is called, and Draw skips the player list while it is null.
        /// </summary>
        private List<String> m_playerList; //names of each player

        /// <summary>
        /// Total slots shown; slots past the number of names are listed as empty.
        /// </summary>
        private int m_maxPlayers;

        private bool m_host; //if this is the host or not
        
        /// <summary>
        /// Two rows of two icons: row 0 uses sheet columns 0 and 2 and row 1 columns 1 and 3, each
        /// 128 pixels square.
        /// </summary>
        private List<List<SpriteInstance>> m_levels; //images/buttons for the different level modes
        /// <summary>
        /// Thirty-one slap effects; every selection change or activation plays one picked at
        /// random.
        /// </summary>
        private List<SoundEffect> m_slaps;

        /// <summary>
        /// Last cursor position seen by HandleInput; mouse hit tests run only when it changes or on
        /// a click.
        /// </summary>
        private Vector2 m_mousePos;
        private SpriteInstance m_cursor;
        /// <summary>
        /// Half-transparent square drawn over the selected icon; its width of 96 exceeds the icons'
        /// 80.
        /// </summary>
        private SpriteInstance m_levelSel;

        private ChatMenu m_chatMenu;

        /// <summary>
        /// Each Action is stored in a menu item and run when that item is activated; m goes to
        /// m_changeModeAction, and lobby is handed to the chat panel.
        /// </summary>
        public LobbyScreenMenu(bool host, Action changeSpawn, Action changeEnv, Action changeTimer, Action startMatch, Action leave, ChangeMode m, Action kick, Action invite, UInt64 lobby)
        {
            m_chatMenu = new ChatMenu(lobby);
            m_changeModeAction = m;

            m_cursor = TextureContainer.GetSprite("images/cursorhand", new Vector2(0, 0), 100000);
            // The hand cursor gets a negative origin of a quarter of its size and a halved width,
            // and its source rectangle is moved down by one pixel.
            m_cursor.Origin = -m_cursor.SurfaceScale / 2;
            m_cursor.WidthScale /= 2;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1; //its just a little off but puts it right at the top left
            m_cursor.Origin /= 2;

            // Seeds the last-known cursor position so that the first HandleInput call has
            // something to compare against.
            m_mousePos = ControlManager.CursorPosition();

            m_host = host;

            m_xIndex = 0;
            m_yIndex = 0;

            // Left column of the layout sits half a screen left of centre plus 80; a screen 1280
            // wide gives -560.
            float startX = (-SceneRenderer.GetScreenDim().X / 2) - 560 + 640;
            //clocks
            m_levels = new List<List<SpriteInstance>>();

            m_levels.Add(new List<SpriteInstance>());
            m_levels[0].Add(TextureContainer.GetSprite("images/levelIcons", new Rectangle(0 * 128, 0 * 128, 128, 128), new Vector2(0.0f, 0.0f), 10000f));
            m_levels[0].Add(TextureContainer.GetSprite("images/levelIcons", new Rectangle(2 * 128, 0 * 128, 128, 128), new Vector2(0.0f, 0.0f), 10000f));

            m_levels.Add(new List<SpriteInstance>());
            m_levels[1].Add(TextureContainer.GetSprite("images/levelIcons", new Rectangle(1 * 128, 0 * 128, 128, 128), new Vector2(0.0f, 0.0f), 10000f));
            m_levels[1].Add(TextureContainer.GetSprite("images/levelIcons", new Rectangle(3 * 128, 0 * 128, 128, 128), new Vector2(0.0f, 0.0f), 10000f));

            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    // Icons sit at startX+70 and startX+160 across and at y -100 and -10 down;
                    // with startX -560 the top-left icon is at (-490, -100).
                    m_levels[i][j].Position = new Vector2(startX + 70 + j * 90, -100 + i * 90);
                    m_levels[i][j].WidthScale = 80;
                    m_levels[i][j].Color = Color.Gray;
                }
            }

            m_levelSel = TextureContainer.GetSprite("images/whitesquare", new Vector2(0, 0), 6000f);
            m_levelSel.Alpha = .5f;
            m_levelSel.WidthScale = 96;

            m_slaps = new List<SoundEffect>();
            Logger.Log("loading slaps");
            for (int i = 1; i <= 31; ++i)
            { m_slaps.Add(SoundManager.GetSoundEffect("sfx/slap" + i)); }

            m_textMenuItems = new List<TextMenuItem>();
            m_playerMenuItems = new List<TextMenuItem>();

            // Only the host gets invite and kick items, so for other players m_playerMenuItems
            // stays empty.
            if (host)
            {
                m_playerMenuItems.Add(new TextMenuItem("Invite Friend", new Vector2(startX + 320, -10), true, .4f, invite, !host));
                m_playerMenuItems.Add(new TextMenuItem("Kick Player", new Vector2(startX + 320, 20), true, .4f, kick, !host));
            }

            //menus
            m_textMenuItems.Add(new TextMenuItem("Env - Normal Grav", new Vector2(startX, 50), false, .6f, changeEnv, !host));
            // This order fixes the indices SetStatus relies on: 0 env, 1 timer, 2 spawns; the host
            // then gets Start Match at 3, and Leave Server comes last.
            m_textMenuItems.Add(new TextMenuItem("Timer Normal - 1 min", new Vector2(startX, 90), false, .6f, changeTimer, !host));
            m_textMenuItems.Add(new TextMenuItem("Spawns - Alternating", new Vector2(startX, 130), false, .6f, changeSpawn, !host));
            if (host)
            {
                m_textMenuItems.Add(new TextMenuItem("Start Match", new Vector2(startX, 190), false, .8f, startMatch, !host));
            }
            // Leave Server alone passes false for the last argument instead of !host.
            m_textMenuItems.Add(new TextMenuItem("Leave Server", new Vector2(startX, 250), false, .6f, leave, false));
        }

        /// <summary>
        /// Keeps the caller's list itself, so later changes to it show in the next Draw.
        /// </summary>
        public void SetPlayers(List<String> playerNames, int maxPlayers)
        {
            m_playerList = playerNames;
            m_maxPlayers = maxPlayers;
        }

        /// <summary>
        /// Relabels the first three text items and turns white the icon whose row-major index
        /// equals mode, graying the rest. Example: env 1, timer 2, spawnPos 0 gives 'Env - Space',
        /// 'Timer - Long 1 min 30 sec' and 'Spawns - Alternating', and mode 2 lights row 1, column
        /// 0.
        /// </summary>
        public void SetStatus(int env, int mode, int timer, int spawnPos)
        {
            string envNext = "";
            switch (env)
            {
                case 0:
                    envNext = "Normal Grav";
                    break;
                case 1:
                    envNext = "Space";
                    break;
                // Any env other than 0 or 1, negatives included, shows Storm.
                default:
                    envNext = "Storm";
                    break;
            }
            m_textMenuItems[0].ChangeText("Env - " + envNext);

            string timerNext = "";
            switch (timer)
            {
                // Timer value 1 means short and 0 normal; any other value shows long.
                case 1:
                    timerNext = "Short 40 sec";
                    break;
                case 0:
                    timerNext = "Normal 1 min";
                    break;
                default:
                    timerNext = "Long 1 min 30 sec";
                    break;
            }
            m_textMenuItems[1].ChangeText("Timer - " + timerNext);

            string spawnPosString = "";
            switch (spawnPos)
            {
                case 0:
                    spawnPosString = "Alternating";
                    break;
                case 1:
                    spawnPosString = "Random";
                    break;
                // Any spawn value other than 0 or 1 shows 1-sided.
                default:
                    spawnPosString = "1-sided";
                    break;
            }
            m_textMenuItems[2].ChangeText("Spawns - " + spawnPosString);

            int index = 0;
            for (int i = 0; i < m_levels.Count; ++i)
            {
                for (int j = 0; j < m_levels.Count; ++j)
                {
                    // index counts icons row by row, so modes 0–3 map to (0,0), (0,1), (1,0) and
                    // (1,1); a mode outside that range leaves every icon gray.
                    if (index == mode)
                    { m_levels[i][j].Color = Color.White; }
                    else
                    { m_levels[i][j].Color = Color.Gray; }
                    index++;
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            m_chatMenu.Draw(gameTime);

            m_cursor.Position = ControlManager.CursorPositionCamera(); //so the cursor doesnt get scaled with the camera
            m_cursor.Draw(gameTime);

            for (int i = 0; i < m_levels.Count; ++i)
            {
                for (int j = 0; j < m_levels.Count; ++j)
                {
                    m_levels[i][j].Draw(gameTime);
                }
            }

            for (int i = 0; i < m_textMenuItems.Count; ++i)
            {
                m_textMenuItems[i].Draw(gameTime);
            }

            for (int i = 0; i < m_playerMenuItems.Count; ++i)
            {
                m_playerMenuItems[i].Draw(gameTime);
            }

            if (m_playerList != null)
            {
                // Example: two names with four slots gives 'Players 2/4', both names, then two
                // 'empty' lines.
                string text = "Players " + m_playerList.Count + "/" + m_maxPlayers + "\n";
                for (int i = 0; i < m_playerList.Count; ++i)
                {
                    text += m_playerList[i] + "\n";
                }
                // If the list already holds maxPlayers names or more, this loop adds nothing.
                for (int i = m_playerList.Count; i < m_maxPlayers; ++i)
                {
                    text += "empty\n";
                }
                SceneRenderer.DrawString(fonts.PressStart, text, new Vector2(-SceneRenderer.GetScreenDim().X / 2 + 320, -150), Color.Black, new Vector2(.5f, .5f), 10000f);
            }

            // The frame shows only on an icon row at x 0 or 1; at x 2 the player item is
            // highlighted instead, and text rows get no frame.
            if (m_yIndex < m_levels.Count && m_xIndex < m_levels.Count)
            {
                m_levelSel.Position = m_levels[m_yIndex][m_xIndex].Position;
                m_levelSel.Draw(gameTime); //so it doesnt get resized
            }
        }

        /// <summary>
        /// Order matters: keyboard moves come first, mouse hover may then override them, non-hosts
        /// are then pinned to Leave Server, and only after that is activation checked against the
        /// final selection.
        /// </summary>
        public void HandleInput(TimeTracker gameTime)
        {
            m_chatMenu.HandleInput(gameTime);

            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                m_yIndex++;
                // Rows wrap: for a host, the 2 icon rows plus 5 text items give rows 0 to 6, so
                // moving down from 6 returns to 0.
                if (m_yIndex >= m_textMenuItems.Count + m_levels.Count) { m_yIndex = 0; }
            }
            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                m_yIndex--;
                // Moving up from row 0 wraps to the last text item.
                if (m_yIndex < 0) { m_yIndex = m_textMenuItems.Count + m_levels.Count - 1; }
            }

            // Left and right act only on icon rows, where x runs from 0 to 2 and wraps at both
            // ends.
            if (m_yIndex < m_levels.Count)
            {
                if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                    m_xIndex++;
                }
                if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                    m_xIndex--;
                }

                //allow one extra box for the invite button
                if (m_xIndex > m_levels[m_yIndex].Count) { m_xIndex = 0; }
                // Wrapping below 0 lands on the extra column, which is the row's player item.
                if (m_xIndex < 0) { m_xIndex = m_levels[m_yIndex].Count; }
            }

            Vector2 newMousePos = ControlManager.CursorPositionCamera();
            // Hit tests run only when the cursor moved or a click came, so a still mouse does not
            // undo keyboard moves.
            if (newMousePos != m_mousePos || ControlManager.PressedLeftClick())
            {
                m_mousePos = newMousePos;
                //switch index when the cursor collides with a level
                if (m_host)
                {
                    // Host only: the hit test treats Position as the icon's centre and checks half
                    // its size each way.
                    for (int i = 0; i < m_levels.Count; ++i)
                    {
                        for (int j = 0; j < m_levels[i].Count; ++j)
                        {
                            Vector2 diff = m_levels[i][j].Position - m_mousePos;
                            if (Math.Abs(diff.X) < m_levels[i][j].SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_levels[i][j].SurfaceScale.Y / 2)
                            {
                                // A slap plays only when hovering changes the selection, not on
                                // every move over the same item.
                                if (m_yIndex != i || m_xIndex != j) { SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f); }
                                m_yIndex = i;
                                m_xIndex = j;
                            }
                        }
                    }
                }
                for (int i = 0; i < m_textMenuItems.Count; ++i)
                {
                    // Inactive items are skipped, so hovering cannot select them.
                    if (m_textMenuItems[i].IsTouching(m_mousePos) && !m_textMenuItems[i].Inactive)
                    {
                        if (m_yIndex - m_levels.Count != i) { SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f); }
                        // Text item i lives at row i + 2, past the two icon rows.
                        m_yIndex = i + m_levels.Count;
                    }
                }
                for (int i = 0; i < m_playerMenuItems.Count; ++i)
                {
                    if (m_playerMenuItems[i].IsTouching(m_mousePos) && !m_playerMenuItems[i].Inactive)
                    {
                        if (m_yIndex != i || m_xIndex != m_levels[i].Count) { SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f); }
                        m_yIndex = i;
                        // A player item shares its row with icon row i and sits at the extra
                        // column.
                        m_xIndex = m_levels[m_yIndex].Count;
                    }
                }
            }

            // Non-hosts are always pinned to the last text item, Leave Server, whatever the input
            // above chose.
            if (!m_host) { m_yIndex = m_levels.Count + m_textMenuItems.Count - 1; m_xIndex = 0; }
            // Text rows have no columns, so x is reset to 0.
            if (m_yIndex >= m_levels.Count) { m_xIndex = 0; }

            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || ControlManager.PressedLeftClick())
            {
                // A key press activates the selection outright, while a click counts only if the
                // cursor is on the selected text item. Math.Max keeps the index at 0 or above
                // while an icon row is selected.
                if (!ControlManager.PressedLeftClick() || m_textMenuItems[Math.Max(0, m_yIndex - m_levels.Count)].IsTouching(m_mousePos))
                {
                    if (m_yIndex >= m_levels.Count)
                    {
                        SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                        m_textMenuItems[Math.Max(0, m_yIndex - m_levels.Count)].Action();
                    }
                }
                // On an icon row, an x equal to the row's icon count means the player item; any
                // smaller x means an icon.
                if (m_yIndex < m_levels.Count)
                {
                    if (m_xIndex == m_levels[m_yIndex].Count)
                    {
                        // Row 0 runs Invite Friend and row 1 runs Kick Player.
                        if (!ControlManager.PressedLeftClick() || m_playerMenuItems[m_yIndex].IsTouching(m_mousePos))
                        {
                            SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                            m_playerMenuItems[m_yIndex].Action();
                        }
                    }
                    else
                    {
                        Vector2 diff = m_levels[m_yIndex][m_xIndex].Position - m_mousePos;
                        // A click must land inside the selected icon; a key press picks it
                        // directly.
                        if (!ControlManager.PressedLeftClick() || (Math.Abs(diff.X) < m_levels[m_yIndex][m_xIndex].SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_levels[m_yIndex][m_xIndex].SurfaceScale.Y / 2))
                        {
                            SoundManager.AddSoundToPlay(m_slaps[RandomGenIncon.GetRandInt(0, m_slaps.Count)], 1f, -.2f);
                            // Counts the icons before the selected one in row-major order; for row
                            // 1, column 1 this gives 3.
                            bool done = false;
                            int index = 0;
                            for (int i = 0; i < m_levels.Count; ++i)
                            {
                                for (int j = 0; j < m_levels[i].Count; ++j)
                                {
                                    if (i == m_yIndex && j == m_xIndex) { done = true; }
                                    if(!done) { index++;}
                                }
                            }
                            // The mode index only leaves through the callback; the icon colours
                            // change when SetStatus is called.
                            m_changeModeAction(index);
                        }
                    }
                }
            }
        }

        public void SetChatEntry(string player, string message)
        {
            // Shown in chat as 'player: message'.
            m_chatMenu.GetMessage(player + ": " + message);
        }

        public void Update(TimeTracker gameTime)
        {
            m_chatMenu.Update(gameTime);

            for (int i = 0; i < m_textMenuItems.Count; ++i)
            {
                // Text item k is highlighted when the selection is on row k + 2; on an icon row
                // the difference is negative and matches no item.
                m_textMenuItems[i].Highlight = (i == m_yIndex - m_levels.Count);
                m_textMenuItems[i].Update(gameTime);
            }
            for (int i = 0; i < m_playerMenuItems.Count; ++i)
            {
                // The && tests the row first, so m_levels is indexed only when m_yIndex is 0 or 1;
                // player item i lights only when row i is selected at its extra column.
                m_playerMenuItems[i].Highlight = (i == m_yIndex && m_xIndex == m_levels[m_yIndex].Count);
                m_playerMenuItems[i].Update(gameTime);
            }
        }
    }

}
