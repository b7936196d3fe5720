/*
 * Holds the title screen's text and full-screen background. The constructor sets default strings,
 * fetches the background sprite at depth -1000, stretches it to the screen and centres the camera
 * at zoom 1. Draw then renders the corner, subtitle and title text in layered passes before the
 * background.
 */
using Microsoft.Xna.Framework;

using Renderer;
using GameComponents;
namespace menus
{
    /// <summary>
    /// Scene displayed at the Title Screen
    /// </summary>
    public class SceneBackdrop
    {
        private SpriteInstance m_bg;
        private string m_title;
        private string m_subtitle;
        private string m_cornertext;

        /// <summary>
        /// Constructor
        /// Default stats
        /// </summary>
        public SceneBackdrop()
        {
            Logger.Log("Creating menu backdrop");
            m_title = "Mount your Friends";
            m_subtitle = "A simulated sportslike experience";
            // The corner shows the version string from SaveManager.
            m_cornertext = "version " +  SaveManager.VersionString;
            m_bg = TextureContainer.GetSprite("images/menuBg", new Vector2(), -1000f);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            // Resets the camera to the origin at zoom 1, the frame in which the fixed text
            // positions in Draw are given.
            SceneRenderer.MoveCamera(new Vector2(), 0f, 1f);
        }

        /// <summary>
        /// Title of the game
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// Subtitle of the game
        /// </summary>
        public string SubTitle
        {
            get { return m_subtitle; }
            set { m_subtitle = value; }
        }

        /// <summary>
        /// Text in the corner
        /// </summary>
        public string Corner
        {
            get { return m_cornertext; }
            set { m_cornertext = value; }
        }

        /// <summary>
        /// Draws the string three times at depths 100, 101 and 102: pass 0 is a half-transparent
        /// black shadow offset by (6, 6) in the menu font, pass 1 is the menu font in a gray that
        /// follows TextDrawFlickerManager, and pass 2 is black Arial32 at the exact position.
        /// </summary>
        public void CleanTextDraw(string s, float scale, Vector2 pos, bool centered)
        {
            for (int i = 0; i < 3; i++)
            {
                Vector2 plusPos = new Vector2(0,0);
                Color c = Color.White;
                // The float Color constructor takes 0 to 1 per channel, so the flicker value sets
                // the gray level directly.
                float glow = TextDrawFlickerManager.GetVal();
                Color fakeColor = new Color(glow, glow, glow);
                fonts fontToUse = fonts.Menu;
                if (i == 2)
                {
                    c = Color.Black;
                    fakeColor = c;
                    fontToUse = fonts.Arial32;

                }
                if (i == 0)
                {
                    c = Color.Black;
                    c.A = 128;
                    fakeColor = c;
                    plusPos = new Vector2(6, 6);
                }
                if (centered)
                {
                    SceneRenderer.DrawStringCentered(fontToUse, s, pos + plusPos, fakeColor, new Vector2(scale, scale), 100 + i);
                }
                else
                {
                    SceneRenderer.DrawString(fontToUse, s, pos + plusPos, fakeColor, new Vector2(scale, scale), 100 + i);
                }
            }
        }
        /// <summary>
        /// draws the backdrop text and image
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(TimeTracker gameTime)
        {

            // Positions are relative to the origin where the constructor placed the camera.
            CleanTextDraw(m_cornertext, .5f, new Vector2(220, 285), true);


            CleanTextDraw(m_subtitle, .5f, new Vector2(180, -160), true);
            CleanTextDraw(m_title, 1.25f, new Vector2(0, -220), true);

            m_bg.Draw(gameTime);
        }

        /// <summary>
        /// update the backdrop
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(TimeTracker gameTime)
        {

        }
    }
}
