/*
 * Builds a fixed scene with an undrawn floor and left wall for physics, one visible 200-unit
 * block, and a row of grass sprites. Update keeps the floor under the camera, and Draw snaps the
 * grass to the camera, so the ground keeps going as the view moves right. The rect list's order
 * matters because Draw skips its first two entries.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;

namespace Enviroment
{
    public class CustomEnv : Enviroment
    {
        /// <summary>
        /// Index 0 is the floor and index 1 is the left wall. Draw skips both, so only entries from
        /// index 2 on are drawn.
        /// </summary>
        List<SimpleRect> m_rects;
        List<SpriteInstance> m_ground;

        public CustomEnv()
        {
            m_rects = new List<SimpleRect>();
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat1;
            m_rects.Add(new SimpleRect(new Rectangle(-1550, -500, 50, 1000))); //left boundary
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat2;
            m_rects.Add(new SimpleRect(new Rectangle(-100, 0, 200, 200)));

            m_ground = new List<SpriteInstance>();
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(0.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 2.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 2.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 3.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 3.0f, 600.0f), 1.0f));
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 2; i < m_rects.Count; i++)
            {
                m_rects[i].Draw(gameTime);
            }
            for (int i = 0; i < m_ground.Count; i++)
            {
                // Snaps the tiles to whole tile widths of the camera's x, then starts them 1000
                // units to the left. With a width of 500 and a camera x of 1234, 1234/500
                // truncates to 2, so tile i sits at 1000 - 1000 + i*500, running from 0 to 3000.
                m_ground[i].Position = new Vector2(m_ground[i].SurfaceScale.X * ((int)SceneRenderer.GetCameraPosition().X / (int)m_ground[i].SurfaceScale.X) - 1000 + i * m_ground[i].SurfaceScale.X, 600.0f);
                m_ground[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            // The floor takes the camera's x and keeps its own y, so it stays beneath the view.
            m_rects[0].PhysObj.Position = new Vector2(camPos.X, m_rects[0].PhysObj.Position.Y);
        }

        public override void SetTeamColor(Color c)
        {
        }

        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1500, 300, 1000000, -1000000);
        }
    }
}
