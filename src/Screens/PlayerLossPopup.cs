/*
 * Shows a given name with "eliminated" beneath it at the camera position, then removes itself
 * after about 1.5 seconds.
 */
namespace Screens
{
    public class PlayerLossPopup : Screen
    {
        private string m_text;
        private int m_timer;

        public PlayerLossPopup(string s)
            : base(false, true, false)
        {
            m_text = s;
        }

        public override void Draw(TimeTracker gameTime)
        {
            GameComponents.CommonComponents.CleanTextDraw(m_text, 1f, Renderer.SceneRenderer.GetCameraPosition(), true);
            // The second line is drawn 50 units below the first.
            GameComponents.CommonComponents.CleanTextDraw("eliminated", 1f, Renderer.SceneRenderer.GetCameraPosition() + new Microsoft.Xna.Framework.Vector2(0, 50), true);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
        }


        public override void Update(TimeTracker gameTime)
        {
            // Elapsed milliseconds accumulate across frames; once the total passes 1500 the screen
            // pops itself.
            m_timer += gameTime.ElapsedMilli;
            if (m_timer > 1500)
            {
                ScreenStorage.PopScreen("");
            }
        }
    }
}
