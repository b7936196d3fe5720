/*
 * Builds a running field that never runs out as the view scrolls. It has a wide physics floor, a
 * fixed left wall and a row of seven grass sprites. Update slides the floor body to the camera's X
 * each step, and Draw re-tiles the grass around the camera every frame.
 */
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace Enviroment
{
    public class RunField : Enviroment
    {
        List<SimpleRect> m_rects;

        List<SpriteInstance> m_ground;

        public RunField()
        {
            m_rects = new List<SimpleRect>();
            // The floor body is 10000 wide and 200 tall at y 500, in collision category Cat1; the
            // wall below gets Cat2 so the two can be told apart when collisions are filtered.
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Add(new SimpleRect(new Rectangle(-1550, -500, 50, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;

            m_ground = new List<SpriteInstance>();
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(0, 600), 1f));

            // These starting positions only hold until the first Draw, which lays the tiles out
            // side by side from the camera.
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 3, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 3, 600), 1));
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_ground.Count; i++)
            {
                // Snaps to a whole tile width at or below the camera X, then starts 1000 to the
                // left. With width 400 and camera X 1250, 1250/400 truncates to 3, so 1200 - 1000
                // = 200 and tile i sits at 200 + 400i.
                m_ground[i].Position = new Vector2(m_ground[i].SurfaceScale.X * ((int)(SceneRenderer.GetCameraPosition().X / (int)m_ground[i].SurfaceScale.X))
                    - 1000 + i * m_ground[i].SurfaceScale.X, 600);
                m_ground[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            // Keeps the floor's Y but moves it to the camera X, so the finite floor body travels
            // with the view.
            m_rects[0].PhysObj.Position = new Vector2(camPos.X, m_rects[0].PhysObj.Position.Y);
        }

        public override void SetTeamColor(Color c)
        {

        }

        public override Rectangle GetEnvDim()
        {
            // The left edge of -1500 matches the wall rectangle's Right of -1550 + 50. The height
            // is negative, so Bottom works out to 300 - 1000000 = -999700.
            return new Rectangle(-1500, 300, 1000000, -1000000);
        }
    }
}
