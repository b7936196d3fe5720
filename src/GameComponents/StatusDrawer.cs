/*
 * Draws a status strip that follows the camera: a background bar with a flag sprite and two text
 * fields, a body count and a name, at fixed offsets from the bar. The constructor and Reset fill
 * the fields, and Draw places everything relative to the camera each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;

namespace GameComponents
{
    public class StatusDrawer
    {
        SpriteInstance m_bg;
        SpriteInstance m_flag;
        Vector2 m_pos;
        string m_name;
        string m_country;
        string m_bodies;

        /// <summary>
        /// Returns the background's position, which Draw sets to camera position plus the stored
        /// offset, so the value is current only after a Draw.
        /// </summary>
        public Vector2 Pos
        {
            get 
            { 
                return m_bg.Position;
            }
        }

        public StatusDrawer(Vector2 pos, int bodies, string name, string country)
        {
            Reset(bodies, name, country, TextureContainer.GetSprite("images/whitesquare", pos, 1002));
            m_pos = pos;
            // The background is a 786 by 51 region of the UI sheet at depth 1001, under the flag
            // at 1003 and the text at 1009 and 1010.
            m_bg = TextureContainer.GetSprite("images/UIComponents", new Rectangle(17, 90, 786, 51),pos,1001);
        }

        public void Reset(int bodies, string name, string country, SpriteInstance flag)
        {
            m_flag = flag;
            m_flag.WidthScale = 70;
            m_name = name;
            // The count is converted to text once here, so a new count needs another Reset call.
            m_bodies = bodies.ToString();
            m_country = country;
            m_flag.Depth = 1003;
        }

        public void Draw(TimeTracker gameTime)
        {
            m_bg.Position = SceneRenderer.GetCameraPosition() + m_pos;
            m_bg.Draw(gameTime);
            m_flag.Position = m_bg.Position + new Vector2(-220, -5);
            m_flag.Draw(gameTime);
            // Each field is drawn twice at the same offset: white in MenuFont at depth 1009, then
            // black in MenuFontSmall at depth 1010.
            SceneRenderer.DrawString(fonts.MenuFont, m_bodies, m_bg.Position + new Vector2(-340, -17), Color.White, new Vector2(.5f, .5f), 1009);
            SceneRenderer.DrawString(fonts.MenuFont, m_name, m_bg.Position + new Vector2(-170,-17), Color.White, new Vector2(.5f, .5f), 1009);
            SceneRenderer.DrawString(fonts.MenuFontSmall, m_bodies, m_bg.Position + new Vector2(-340, -17), Color.Black, new Vector2(.5f, .5f), 1010);
            SceneRenderer.DrawString(fonts.MenuFontSmall, m_name, m_bg.Position + new Vector2(-170, -17), Color.Black, new Vector2(.5f, .5f), 1010);
        }

        public void Update(TimeTracker gameTime)
        {

        }
    }
}
