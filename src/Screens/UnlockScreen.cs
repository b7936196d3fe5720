/*
 * Shows an unlock message over a menu background and closes on input. Draw writes the text in
 * three layered passes, then draws the background and any unlock icons. HandleInput pops the
 * screen once ControlManager reports input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;

namespace Screens
{
    public class UnlockScreen : Screen
    {
        string m_text;
        SpriteInstance m_Bg;
        List<SpriteInstance> m_unlocks;

        public UnlockScreen(string text) : base(false, false, false)
        {
            m_text = text;
            m_Bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000.0f);
            m_unlocks = new List<SpriteInstance>();
            // Lays icons out in rows of eight, 100 units apart and centred on x 0. With three
            // icons the start is -300/2 = -150, giving x -100, 0 and 100 in the row at y 0.
            for (int i = 0; i < m_unlocks.Count; i++)
            {
                m_unlocks[i].Position = new Vector2(-100 * Math.Min(8, m_unlocks.Count) / 2 + i % 8 * 100 + 50, (i / 8) * 100);
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Pass 0 uses the lato font and passes 1 and 2 use benlo. Pass 1 takes a flickering
            // grey from TextDrawFlickerManager and the other passes are black, and 1 - i gives the
            // passes the final arguments 1, 0 and -1.
            for (int i = 0; i < 3; i++)
            {
                fonts font = fonts.benlo;
                if (i == 0)
                {
                    font = fonts.lato;
                }
                Color c = Color.Black;
                if (i == 1)
                {
                    float val = GameComponents.TextDrawFlickerManager.GetVal();
                    c = new Color(val, val, val);
                }
                SceneRenderer.DrawStringCentered(font, "You've unlocked", new Vector2(0, -200), c, 1 - i);
                // Shrinks the text to fit 1000 units, measured in lato for every pass. A 2000-wide
                // string draws at 0.5, while a short one stays at 1.
                float scale = Math.Min(1.0f, 1000.0f / (SceneRenderer.GetStringWidth(fonts.lato, m_text).X));
                SceneRenderer.DrawStringCentered(font, m_text, new Vector2(0, -100), c, new Vector2(scale), 1 - i);
                SceneRenderer.DrawStringCentered(font, "Press A to Continue", new Vector2(0, 260), c, new Vector2(0.5f), 1 - i);
            }

            m_Bg.Draw(gameTime);
            for (int i = 0; i < m_unlocks.Count; i++)
            {
                m_unlocks[i].Draw(gameTime);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Any nonnegative result from DetectInput pops this screen, passing an empty string.
            if (ControlManager.DetectInput() >= 0)
            {
                ScreenStorage.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            
        }
    }
}
