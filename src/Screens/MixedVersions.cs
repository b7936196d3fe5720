/*
 * Shows a fixed message that the host ran a different game version over the shared backdrop,
 * ignores input, and removes itself after five seconds.
 */
using Renderer;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using menus;

namespace Screens
{
    public class MixedVersions : Screen
    {
        SceneBackdrop m_backdrop;
        int timer;

        public MixedVersions()
            : base(false, false, false)
        {
            // Countdown in milliseconds; Update subtracts elapsed time and pops the screen once
            // the count is zero or below.
            timer = 5000;
            m_backdrop = new SceneBackdrop();
            m_backdrop.Title = "Mount Your Error";
            m_backdrop.SubTitle = "";
            m_backdrop.Corner = "sorry";
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            // Three centred lines drawn at fixed vertical offsets.
            CommonComponents.CleanTextDraw("Server host was running", 1.2f, new Vector2(0, -30), true);
            CommonComponents.CleanTextDraw("a different version of", 1.2f, new Vector2(0, 40), true);
            CommonComponents.CleanTextDraw("the game", 1.2f, new Vector2(0, 150-40), true);
        }
        public override void HandleInput(TimeTracker gameTime)
        {

        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            timer -= gameTime.ElapsedMilli;
            if (timer <= 0)
            {
                ScreenStorage.PopScreen("");
            }
        }
    }
}
