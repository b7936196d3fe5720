/*
 * Lets the player pick one face, hat, body or skin tone for an outfit from a grid of ten buttons
 * per row that can scroll. The constructor chooses the category from its integer argument (0
 * faces, 1 hats, 2 bodies, 3 skin tones) and lays out unlocked entries first and locked ones
 * after, so a grid index below the unlocked count maps straight into the matching SaveManager
 * list. HandleInput moves m_highlightIndex by mouse or directional input and, on activation,
 * writes the choice into the outfit passed in and pops the screen; Draw keeps the camera on the
 * highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using TormeBex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
    public class ClothingSelector : Screen
    {
        /// <summary>
        /// Buttons sit on a 100-pixel grid starting at (-450, -270); a button's row is its index
        /// divided by this and its column the remainder, so index 12 lands at (-250, -170).
        /// </summary>
        const int NUM_PER_LINE = 10;
        List<SpriteInstance> m_buttons;
        int type;
        List<int> m_indexes;
        OutfitDefinition m_outfit;
        List<SpriteInstance> m_sprs;
        int m_highlightIndex;
        SpriteInstance m_highlight;
        SpriteInstance m_Bg;
        SpriteInstance m_cursor;
        public ClothingSelector(int t, OutfitDefinition saveddef)
            : base(false, false, false)
        {
            m_cursor = TextureContainer.GetSprite("images/cursorhand", new Vector2(), 10000.0f);
            // The cursor's origin is taken from its full size before its width is halved and one
            // row is trimmed from the top of its source image, and that origin is then halved.
            m_cursor.Origin = -m_cursor.SurfaceScale / 2;
            m_cursor.WidthScale /= 2;
            m_cursor.GetSpriteImage().Height--;
            m_cursor.GetSpriteImage().Y++;
            m_cursor.Origin = m_cursor.Origin / 2;

            m_Bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000.0f);
            m_Bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_highlight = TextureContainer.GetSprite("images/whitesquare", new Vector2(), -1.0f);
            m_highlight.WidthScale = 80.0f;
            m_highlightIndex = 0;
            
            m_outfit = saveddef;
            
            m_indexes = new List<int>();
            type = t;
            // Skin tones build colour swatches instead of outfit previews and leave m_indexes and
            // m_sprs empty, so they return before the part-list code.
            if (type == 3)
            {
                m_buttons = new List<SpriteInstance>();
                m_sprs = new List<SpriteInstance>();
                for (int i = 0; i < SaveManager.UnlockedSkinTones.Count; i++)
                {
                    SpriteInstance skinTone;
                    skinTone = TextureContainer.GetSprite("images/humanClean", new Rectangle(527, 141, 64, 81), new Vector2(-450 + 100 * (m_buttons.Count % NUM_PER_LINE), -270 + 100 * (m_buttons.Count / NUM_PER_LINE)));
                    skinTone.Color = SaveManager.UnlockedSkinTones[i];
                    // An unlocked tone stored as Color.Transparent is swapped for a sprite cut
                    // from a different rectangle of the same sheet.
                    if (skinTone.Color == Color.Transparent)
                    {
                        skinTone = TextureContainer.GetSprite("images/humanClean", new Rectangle(602, 141, 64, 81), new Vector2(-450 + 100 * (m_buttons.Count % NUM_PER_LINE), -270 + 100 * (m_buttons.Count / NUM_PER_LINE)));
                    }
                    skinTone.FlatColor = true;
                    m_buttons.Add(skinTone);
                }
                // Locked tones get the plain placeholder sprite and come after every unlocked one.
                for (int i = 0; i < SaveManager.LockedSkinTones.Count; i++)
                {
                    SpriteInstance skinTone;
                    skinTone = TextureContainer.GetSprite("images/humanClean", new Rectangle(394, 150, 60, 72), new Vector2(-450 + 100 * (m_buttons.Count % NUM_PER_LINE), -270 + 100 * (m_buttons.Count / NUM_PER_LINE)));
                    skinTone.FlatColor = true;
                    m_buttons.Add(skinTone);
                }
                return;
            }
            // For types 0 to 2 the unlocked part ids are copied into m_indexes, which sets how
            // many preview buttons are built.
            List<int> inds = null;
            if (type == 0)
            {
                inds = SaveManager.UnlockedFaces;
            }
            if (type == 1)
            {
                inds = SaveManager.UnlockedHats;
            }
            if (type == 2)
            {
                inds = SaveManager.UnlockedBodies;
            }

            for (int i = 0; i < inds.Count; i++)
            {
                m_indexes.Add(inds[i]);
            }

            m_buttons = new List<SpriteInstance>();
            // One scratch outfit is reused: each pass changes only the field for this screen's
            // type before ApplyToModel makes a new preview sprite from it.
            OutfitDefinition temp = new OutfitDefinition(false);
            m_sprs = new List<SpriteInstance>();
            for (int i = 0; i < m_indexes.Count; i++)
            {
                if (type == 0)
                {
                    temp.Face = m_indexes[i];
                }
                else if (type == 1)
                {
                    temp.Hat = m_indexes[i];
                }
                else
                {
                    temp.Body = m_indexes[i];
                }
                SpriteInstance button = TextureContainer.GetSprite("images/humanClean", new Rectangle(394, 150, 60, 72), new Vector2(-450 + 100 * (m_buttons.Count % NUM_PER_LINE), -270 + 100 * (m_buttons.Count / NUM_PER_LINE)));
                button.FlatColor = true;
                // The unlocked button is invisible and serves only as the hit and highlight area;
                // the preview sprite is drawn at its position one depth unit above.
                button.Alpha = 0;
                m_buttons.Add(button);
                
                Vector2 dat = m_buttons.Last().Position;
                m_sprs.Add(temp.ApplyToModel(null, Color.White, Color.White, true));
                m_sprs.Last().Position = dat;
                m_sprs.Last().Depth = m_sprs.Last().Depth + 1;
                m_sprs.Last().FlatColor = true;
            }

            if (type == 0)
            {
                inds = SaveManager.LockedFaces;
            }
            if (type == 1)
            {
                inds = SaveManager.LockedHats;
            }
            if (type == 2)
            {
                inds = SaveManager.LockedBodies;
            }
            for (int i = 0; i < inds.Count; i++)
            {
                SpriteInstance button = TextureContainer.GetSprite("images/humanClean", new Rectangle(394, 150, 60, 72), new Vector2(-450 + 100 * (m_buttons.Count % NUM_PER_LINE), -270 + 100 * (m_buttons.Count / NUM_PER_LINE)));
                button.FlatColor = true;
                // Locked entries show the visible placeholder, widened through WidthScale, with no
                // preview on top.
                button.WidthScale = 60;
                m_buttons.Add(button);
            }

        }
        public override void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Update(gameTime);
            }

        }

        public override void Draw(TimeTracker gameTime)
        {
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);


            m_highlight.Position = m_buttons[m_highlightIndex].Position;
            // The camera scrolls only when the grid is long and the highlight is low: the last
            // button's Y exceeds 288 from the seventh row on (-270 + 600 = 330), and the
            // highlight's Y exceeds 100 from the fifth row on (130). Otherwise MoveCamera gets a
            // zero vector.
            if (m_highlight.Position.Y > 100 && m_buttons.Last().Position.Y > 288)
            {
                SceneRenderer.MoveCamera(new Vector2(0, m_highlight.Position.Y));
            }
            else
            {
                SceneRenderer.MoveCamera(new Vector2());
            }

            // The background follows the camera each frame so it keeps covering the screen while
            // the grid scrolls.
            m_Bg.Position = SceneRenderer.GetCameraPosition();
            m_Bg.Draw(gameTime);

            m_highlight.Draw(gameTime);

            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Draw(gameTime);
            }

            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Draw(gameTime);
            }
            
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            bool mouseHover = false;
            // Any button whose box contains the cursor becomes the highlight; when boxes overlap,
            // the last one in the list wins. mouseHover gates left-click selection below.
            for (int i = 0; i < m_buttons.Count; i++)
            {
                Vector2 diff = m_buttons[i].Position - ControlManager.CursorPositionCamera();
                if (Math.Abs(diff.X) < m_buttons[i].SurfaceScale.X / 2 && Math.Abs(diff.Y) < m_buttons[i].SurfaceScale.Y / 2)
                {
                    m_highlightIndex = i;
                    mouseHover = true;
                }
            }

            // Right wraps within the row: from 9 the step to 10 is pulled back to 0. Past the last
            // button it jumps to the start of the last row, so with 23 buttons index 22 goes to
            // 20.
            if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
            {
                m_highlightIndex++;
                if (m_highlightIndex >= m_buttons.Count)
                {
                    m_highlightIndex = NUM_PER_LINE * ((m_buttons.Count - 1) / NUM_PER_LINE);
                }
                else
                {
                    if (m_highlightIndex % NUM_PER_LINE == 0)
                    {
                        m_highlightIndex -= NUM_PER_LINE;
                    }
                }
            }

            // Left wraps to the end of the same row: 0 becomes 9 and 10 becomes 19, each clamped
            // to the last button when that row is short.
            if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
            {
                m_highlightIndex--;
                if (m_highlightIndex < 0)
                {
                    m_highlightIndex += NUM_PER_LINE;
                    if (m_highlightIndex >= m_buttons.Count)
                    {
                        m_highlightIndex = m_buttons.Count - 1;
                    }
                }
                else
                {
                    if (m_highlightIndex %NUM_PER_LINE == NUM_PER_LINE-1)
                    {
                        m_highlightIndex += NUM_PER_LINE;
                        if (m_highlightIndex >= m_buttons.Count)
                        {
                            m_highlightIndex = m_buttons.Count - 1;
                        }
                    }
                }
            }

            // Up moves one row back; from the first row it jumps to the last button rather than
            // the same column.
            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_highlightIndex -= NUM_PER_LINE;

                if (m_highlightIndex < 0)
                {
                    m_highlightIndex = m_buttons.Count - 1;
                }
            }

            // Down moves one row on; past the end it returns to the same column of the first row,
            // so with 23 buttons index 15 becomes 5.
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_highlightIndex += NUM_PER_LINE;
                if (m_highlightIndex >= m_buttons.Count)
                {
                    m_highlightIndex %= NUM_PER_LINE;
                }
            }
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || (ControlManager.PressedLeftClick() && mouseHover != false))
            {
                // Only indices below the unlocked count select anything, because locked buttons
                // follow the unlocked ones, so picking a locked entry leaves the screen open. The
                // camera is reset before popping so the screen below is not left scrolled.
                if (type == 0 && m_highlightIndex < SaveManager.UnlockedFaces.Count)
                {
                    // The choice is written into the outfit object handed to the constructor
                    // rather than returned.
                    m_outfit.Face = SaveManager.UnlockedFaces[m_highlightIndex];
                    m_outfit.CustomFace = "";
                    SceneRenderer.MoveCamera(new Vector2());
                    ScreenStorage.PopScreen();
                }
                if (type == 1 && m_highlightIndex < SaveManager.UnlockedHats.Count)
                {
                    m_outfit.Hat = SaveManager.UnlockedHats[m_highlightIndex];
                    m_outfit.CustomFace = "";
                    SceneRenderer.MoveCamera(new Vector2());
                    ScreenStorage.PopScreen();
                }
                if (type == 2 && m_highlightIndex < SaveManager.UnlockedBodies.Count)
                {
                    m_outfit.Body = SaveManager.UnlockedBodies[m_highlightIndex];
                    m_outfit.CustomBody = "";
                    SceneRenderer.MoveCamera(new Vector2());
                    ScreenStorage.PopScreen();
                }
                if (type == 3 && m_highlightIndex < SaveManager.UnlockedSkinTones.Count)
                {
                    m_outfit.SkinTone = SaveManager.UnlockedSkinTones[m_highlightIndex];
                    SceneRenderer.MoveCamera(new Vector2());
                    ScreenStorage.PopScreen();
                }
            }
        }
    }
}
