/*
 * Shows a two-line notice that the player was kicked by the lobby host over an animated backdrop.
 * Once about five seconds have passed, the screen removes itself from the screen stack.
 */
#region using statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameComponents;

#endregion

namespace Screens
{
    public class KickMessage : Screen
    {
        menus.SceneBackdrop m_backdrop;
        /// <summary>
        /// Milliseconds left; Update subtracts the elapsed frame time and pops the screen once this
        /// reaches zero or below.
        /// </summary>
        int timer = 5000;
        public KickMessage()
            : base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            CommonComponents.CleanTextDraw("You were kicked by",1.2f, new Vector2(0, -30), true);
            CommonComponents.CleanTextDraw("the lobby host",   1.2f, new Vector2(0, 40), true);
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
