/*
 * Shows a black full-screen backdrop with a logo for two seconds. The logo fades out over the last
 * half second, and then the screen pops itself off the screen stack.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class TitleScreen : Screen
    {
        SpriteInstance m_bg, m_bg2;
        /// <summary>
        /// Milliseconds left before the screen closes. Update subtracts each frame's elapsed time
        /// from it.
        /// </summary>
        int timer = 2000;
        public TitleScreen()
            : base(true, false, false)
        {
            m_bg = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 0f);
            m_bg.Color = Color.Black;
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();

            m_bg2 = TextureContainer.GetSprite("images/backdrops/belronexLogo", new Vector2(), 1f);
            m_bg2.WidthScale *= 0.9f;
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            m_bg2.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
        }

        public override void Update(TimeTracker gameTime)
        {
            timer -= gameTime.ElapsedMilli;
            if (timer < 500)
                m_bg2.Alpha = Math.Max(0, timer) / 500f;
            if (timer <= 0)
                ScreenStorage.PopScreen("");
        }
    }
}
