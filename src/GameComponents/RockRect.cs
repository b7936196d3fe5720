/*
 * Surrounds a rectangle with four rock quarries, one per edge, and forwards each frame's draw and
 * update to all of them, passing the current camera position on update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;

namespace GameComponents
{
    public class RockRect
    {
        List<RockQuarry> m_rocks;

        public RockRect(Rectangle r)
        {
            // Top and bottom quarries anchor at the left end of their edge and get true as the
            // last argument, while left and right anchor at the top of their edge and get false.
            m_rocks = new List<RockQuarry>();
            m_rocks.Add(new RockQuarry(r.Top, r.Top, 200, 500, new Vector2(r.Left, r.Top), null, true));
            m_rocks.Add(new RockQuarry(r.Bottom, r.Bottom, 200, 500, new Vector2(r.Left, r.Bottom), null, true));
            m_rocks.Add(new RockQuarry(r.Left, r.Left, 200, 500, new Vector2(r.Left, r.Top), null, false));
            m_rocks.Add(new RockQuarry(r.Right, r.Right, 200, 500, new Vector2(r.Right, r.Top), null, false));
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_rocks.Count; i++)
            {
                m_rocks[i].Draw(gameTime);
            }
        }

        public void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_rocks.Count; i++)
            {
                m_rocks[i].Update(gameTime, SceneRenderer.GetCameraPosition());
            }
        }
    }
}
