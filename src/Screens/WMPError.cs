/*
 * Shows a notice that the media player was not found for five seconds, then removes itself. Input
 * is ignored. Update keeps the backdrop animating and counts the timer down by elapsed
 * milliseconds until it reaches zero.
 */
using Renderer;
using menus;

namespace Screens
{
    public class WMPError : Screen
    {
        SceneBackdrop m_backdrop;
        /// <summary>
        /// Remaining display time in milliseconds.
        /// </summary>
        int timer = 5000;

        public WMPError()
            : base( false, false, false )
        {
            m_backdrop = new SceneBackdrop();
            m_backdrop.Title = "Mount Your Error";
            m_backdrop.SubTitle = "";
            m_backdrop.Corner = "sorry";
        }

        public override void Draw( TimeTracker gameTime )
        {
            m_backdrop.Draw( gameTime );
            // Three centred lines at Y -30, 40 and 140; the last is drawn smaller, at 0.8.
            GameComponents.CommonComponents.CleanTextDraw(
                "Windows Media Player", 1.2f,
                new Microsoft.Xna.Framework.Vector2(
                    0, -30 ), true );
            GameComponents.CommonComponents.CleanTextDraw(
                "not found.", 1.2f,
                new Microsoft.Xna.Framework.Vector2(
                    0, 40 ), true );

            GameComponents.CommonComponents.CleanTextDraw(
                "game will not have music", 0.8f,
                new Microsoft.Xna.Framework.Vector2(
                    0, 140 ), true );
        }

        public override void HandleInput( TimeTracker gameTime )
        {
        }

        public override void Update( TimeTracker gameTime )
        {
            m_backdrop.Update( gameTime );
            timer -= gameTime.ElapsedMilli;
            // Uses <= 0 because frame steps rarely land exactly on zero, e.g. 5000 ms at 16 ms per
            // frame ends at -8.
            if( timer <= 0 )
            {
                ScreenStorage.PopScreen( "" );
            }
        }

    }
}
