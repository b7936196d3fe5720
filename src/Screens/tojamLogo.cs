/*
 * Shows a logo image for about two seconds, then replaces itself with the intro screen.
 */
using Renderer;
using Microsoft.Xna.Framework;

namespace Screens
{
    public class tojamLogo : Screen
    {
        SpriteInstance m_logo;
        int timer = 2000;

        public tojamLogo() : base(false, false, false)
        {
            m_logo = TextureContainer.GetSprite("images/required_tojam8certified");
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_logo.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
        }

        public override void Update(TimeTracker gameTime)
        {
            // Counts down by elapsed milliseconds; with 16 ms frames, the 126th frame takes 2000
            // below zero.
            timer -= gameTime.ElapsedMilli;
            if (timer < 0)
            {
                ScreenStorage.PopScreen();
                new IntroScreen();
            }
        }
    }
}
