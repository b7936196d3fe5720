/*
 * Shows one page of up to 20 Steam leaderboard scores for one board: the global top list, scores
 * around the local user, or friends' scores. Buttons page through the list, switch view or go
 * back. The constructor asks Steam.Manager to find the board. Update waits for its HasLeaderboard
 * flag and then requests a score range once. The download callback turns each entry into a text
 * line that Draw lays out in two columns. Each navigation button pops this screen and constructs a
 * new Leaderboard with a different offset or request type instead of changing this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using GameComponents;
using Steamworks;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class Leaderboard : Screen
    {
        
        menus.SceneBackdrop m_backdrop;
        /// <summary>
        /// One formatted "rank - name - score" line per downloaded entry, filled by the download
        /// callback and drawn every frame.
        /// </summary>
        List<string> m_text;
        SpriteInstance m_cursor;
        string m_board;
        SpriteInstance m_buttonBg;
        /// <summary>
        /// First wanted entry index, moved in steps of 20 by paging; for the non-global requests
        /// Update centres a 20-entry window on it instead.
        /// </summary>
        int m_offset;
        ELeaderboardDataRequest m_leaderType;
        /// <summary>
        /// Set when an around-user download returns no entries, which makes the next HandleInput
        /// act as if Top Players had been clicked.
        /// </summary>
        bool m_forceGlobal;
        public Leaderboard(string board, int offset, ELeaderboardDataRequest type) : base(false, false, false) {
            m_forceGlobal = false;
            m_board = board;
            m_offset = offset;
            m_leaderType = type;
            

            m_buttonBg = TextureContainer.GetSprite("images/UIComponents", new Rectangle(5, 13, 267, 69), Vector2.Zero, 5f);
            m_buttonBg.Alpha = 0;
            m_buttonBg.SurfaceScale = new Vector2(360, 40);
            m_backdrop = new menus.SceneBackdrop();
            m_backdrop.Corner = "";
            // The first character of the board string selects the scene name in the subtitle ('0'
            // Normal, '1' Space, anything else Storm), and the rest of the string is the title.
            m_backdrop.Title = board.Substring(1);
            m_backdrop.SubTitle = (type == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends ? "Friends" : "Global") + " in " + (board[0] == '0' ? "Normal" : (board[0] == '1' ? "Space" : "Storm"));
            // No download happens here; Update polls Steam.Manager.HasLeaderboard and requests the
            // scores once it is set.
            Steam.Manager.FindLeaderboard(board);
            m_text = new List<string>();
            SceneRenderer.MoveCamera(Vector2.Zero);
            m_cursor = TextureContainer.GetSprite("images/cursorhand", Vector2.Zero, 10000f);
            // The cursor origin ends at a quarter of the negated sprite size, after the width is
            // halved and one row is trimmed off the top of the source image.
            m_cursor.Origin = -m_cursor.SurfaceScale / 2f;
            m_cursor.WidthScale /= 2f;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1;
            m_cursor.Origin /= 2f;
        }

        

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);
            for (int i = 0; i < m_text.Count; i++)
            {
                // Ten lines per column, 500 units apart; e.g. i = 13 gives column 1 and row 3, so
                // x = 0 and y = -130 + 99 = -31.
                SceneRenderer.DrawString(fonts.Menu, m_text[i], new Vector2(-500 + 500 * (i/10), -130 + (i %10)*33), Color.Black, new Vector2(.5f), 100);
            }
            // These label positions are the same centres that HandleInput hit-tests, so the text
            // and its clickable area stay aligned.
            CommonComponents.CleanTextDraw("Next 20", .5f, new Vector2(-380, 300));
            CommonComponents.CleanTextDraw("Previous 20", .5f, new Vector2(-380, 260));
            CommonComponents.CleanTextDraw("Friends", .5f, new Vector2(100, 280));
            CommonComponents.CleanTextDraw("Top Players", .5f, new Vector2(100, 320));
            CommonComponents.CleanTextDraw("Your Position", .5f, new Vector2(100, 240));
            CommonComponents.CleanTextDraw("Back", .5f, new Vector2(450, 240));
            // Drawn last, and seen only when HandleInput set Alpha to 1 for a hovered button in
            // the same frame.
            m_buttonBg.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Hover highlight is cleared each frame and re-enabled only by a button whose area
            // contains the cursor.
            m_buttonBg.Alpha = 0;
            Vector2 diff = m_cursor.Position - new Vector2(-380, 300);
            // With SurfaceScale 360 by 40, a button counts as hovered within 180 units
            // horizontally and 20 units vertically of its label centre.
            if(Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X/2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y/2)
            {
                m_buttonBg.Alpha = 1;
                // -diff + cursor equals the button centre, so the highlight snaps to the button,
                // not to the mouse.
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick())
                {
                    ScreenStorage.PopScreen();
                    new Leaderboard(m_board, m_offset+20, m_leaderType);
                }
            }

            diff = m_cursor.Position - new Vector2(-380, 260);
            if (Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y / 2)
            {
                m_buttonBg.Alpha = 1;
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick())
                {
                    ScreenStorage.PopScreen();
                    // The around-user window may move to a negative offset because it is centred
                    // on the user; the other views stop at 0, e.g. offset 10 gives -10 around the
                    // user but 0 globally.
                    if (m_leaderType == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                    {
                        new Leaderboard(m_board, m_offset - 20, m_leaderType);
                    }
                    else
                    {
                        new Leaderboard(m_board, Math.Max(0, m_offset - 20), m_leaderType);
                    }
                }
            }

            diff = m_cursor.Position - new Vector2(100, 280);
            if (Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y / 2)
            {
                m_buttonBg.Alpha = 1;
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick())
                {
                    ScreenStorage.PopScreen();
                    new Leaderboard(m_board, 0, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends);
                }
            }

            diff = m_cursor.Position - new Vector2(100, 320);
            // m_forceGlobal bypasses both the hover and the click test, so an empty around-user
            // result switches straight to the global list from offset 0.
            if ((Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y / 2) || m_forceGlobal)
            {
                m_buttonBg.Alpha = 1;
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick() || m_forceGlobal)
                {
                    ScreenStorage.PopScreen();
                    new Leaderboard(m_board, 0, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
                }
            }

            diff = m_cursor.Position - new Vector2(100, 240);
            if (Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y / 2)
            {
                m_buttonBg.Alpha = 1;
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick())
                {
                    ScreenStorage.PopScreen();
                    new Leaderboard(m_board, 0, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
                }
            }

            diff = m_cursor.Position - new Vector2(450, 240);
            if (Math.Abs(diff.X) < m_buttonBg.SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttonBg.SurfaceScale.Y / 2)
            { 
                m_buttonBg.Alpha = 1;
                m_buttonBg.Position = -diff + m_cursor.Position;
                if (ControlManager.PressedLeftClick())
                {
                    ScreenStorage.PopScreen();
                }
            }
            // A back press on any of the four controller slots leaves the screen; the early return
            // skips nothing because this check comes last.
            for (int i = 0; i < 4; i++)
            {
                if (ControlManager.PressedBackButton(i))
                {
                    ScreenStorage.PopScreen();
                    return;
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            if (Steam.Manager.HasLeaderboard)
            {
                if (m_leaderType == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal)
                {
                    // Global requests span m_offset to m_offset + 20, e.g. 40 to 60.
                    Steam.Manager.DownloadLeaderboard(m_leaderType, m_offset, m_offset + 20, OnLeaderboardDownloaded); 
                }
                else
                {
                    // The other requests span 10 before to 9 after the offset, e.g. offset 0 asks
                    // for -10 to 9.
                    Steam.Manager.DownloadLeaderboard(m_leaderType, m_offset - 10, m_offset + 9, OnLeaderboardDownloaded);
                }
                // Clearing the flag makes the download request run only once per board lookup.
                Steam.Manager.HasLeaderboard = false;
            }
        }
        void OnLeaderboardDownloaded(LeaderboardScoresDownloaded_t result, bool bIOFailure)
        {
            LeaderboardEntry_t entry;
            int[] indeces = new int[0];
            int i;
            int start = 0;
            if (m_leaderType == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
            {
                start = 0;
            }
            else
            {
                start = m_offset;
                if (m_offset +20> result.m_cEntryCount) { start = result.m_cEntryCount - 20; }
                if (m_offset < 0) { start = 0; }
                if (start < 0) { start = 0; }

            }
            // At most 20 entries are read, beginning at start, and each one is looked up for its
            // persona name before formatting.
            for (i = 0; i < Math.Min(result.m_cEntryCount, 20); i++)
            {
                SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, start + i, out entry, indeces, 0);
                string friendName;
                friendName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                m_text.Add(entry.m_nGlobalRank + " - "+ friendName + " - " + entry.m_nScore);
            }
            if (result.m_cEntryCount == 0 && m_leaderType == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
            {
                m_forceGlobal = true;
            }
        }

    }
}
