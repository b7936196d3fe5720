/*
 * Shows a corrupt-save notice over a titled backdrop for five seconds, ignores input, and then
 * pops itself off the screen stack.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MathTools;
using Renderer;
#endregion

namespace Screens
{
    public class SaveFileError : Screen
    {
        menus.SceneBackdrop m_backdrop;
        /// <summary>
        /// Remaining display time in milliseconds; Update subtracts elapsed time and pops the
        /// screen once this reaches zero or below.
        /// </summary>
        int timer = 5000;

        public SaveFileError()
            : base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();
            m_backdrop.Title = "Mount Your Error";
            m_backdrop.SubTitle = "";
            m_backdrop.Corner = "sorry";
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            // The three lines are drawn at fixed offsets, and the last one is smaller (0.8 against
            // 1.2).
            GameComponents.CommonComponents.CleanTextDraw("Your Save file", 1.2f, new Vector2(0, -30), true);
            GameComponents.CommonComponents.CleanTextDraw("appears to be corrupt.", 1.2f, new Vector2(0, 40), true);
            GameComponents.CommonComponents.CleanTextDraw("resetting game defaults", 0.8f, new Vector2(0, 140), true);


        }

        public override void HandleInput(TimeTracker gameTime)
        {
           
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);

            timer -= gameTime.ElapsedMilli;
            if (timer <= 0)
                ScreenStorage.PopScreen("");
        }
    }
}
