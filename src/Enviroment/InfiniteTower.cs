/*
 * Builds an endless vertical level: a wide floor, two side walls and a column of randomly sized,
 * rotated and coloured boxes that climbs toward negative Y. The first three entries of m_rects are
 * the floor and walls, and every later entry has a bevelled visual in m_boxes at an index three
 * lower. Update keeps the walls at the camera's height and grows the column as the camera nears
 * its top, while Draw renders only boxes near the camera.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using FarseerPhysics.Dynamics;

namespace Enviroment
{
    public class InfiniteTower : Enviroment
    {
        List<SimpleRect> m_rects;
        List<SpriteInstance> m_ground;
        List<VisualMods.BevelledBox> m_boxes;
        /// <summary>
        /// First m_rects index that Draw considers. It is kept at 3 or more and moved a few steps
        /// per frame rather than searched from scratch.
        /// </summary>
        int m_startIndex;

        public InfiniteTower()
        {
            m_startIndex = 0;
            m_rects = new List<SimpleRect>();
            m_boxes = new List<VisualMods.BevelledBox>();
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Add(new SimpleRect(new Rectangle(-1550, -500, 50, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;
            m_rects.Add(new SimpleRect(new Rectangle(1500, -500, 50, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;

            Vector2 start = new Vector2(0, 300);
            GenerateBoxes(start, 400);


            m_ground = new List<SpriteInstance>();
            // Seven grass tiles at y 600 are placed one at x 0 and three to each side, spaced by
            // the first tile's SurfaceScale.X.
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(0, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 2, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X * 3, 600), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X * 3, 600), 1));
        }

        /// <summary>
        /// Each box is placed relative to the previous one: x shifts by GetRand(-200, 200) and y
        /// drops by GetRand(100, 300). Past x ±500, the outward side of the x range is set to 0, so
        /// from x -620 the shift comes from 0..200, which pulls the column back toward the centre.
        /// </summary>
        public void GenerateBoxes(Vector2 lastPos, int numGen)
        {
            for (int i = 0; i < numGen; i++)
            {
                float extraMinX = -200;
                float extraMaxX = 200;
                if (lastPos.X < -500)
                {
                    extraMinX = 0;
                }
                if (lastPos.X > 500)
                {
                    extraMaxX = 0;
                }
                float dim = RandomGenConst.GetRand(30, 130);
                Vector2 newPos = lastPos + new Vector2(RandomGenConst.GetRand(extraMinX, extraMaxX), -RandomGenConst.GetRand(100, 300));
                lastPos = newPos;
                // The rectangle is made at the origin and then moved through its body. The
                // BevelledBox copies that body's position, rotation, size, depth and colour, so
                // all of these must be set before it is built.
                m_rects.Add(new SimpleRect(new Rectangle(0, 0, (int)dim, (int)dim)));
                m_rects.Last().PhysObj.Position = lastPos;
                m_rects.Last().PhysObj.Rotation = RandomGenConst.GetRand(0, MathHelper.PiOver2);
                m_rects.Last().Sprite.Color = new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1));
                m_boxes.Add(new VisualMods.BevelledBox(m_rects.Last().PhysObj.Position, m_rects.Last().Sprite.SurfaceScale, 16, m_rects.Last().PhysObj.Rotation, m_rects.Last().Sprite.Depth, m_rects.Last().Sprite.Color, 6));
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            Vector2 camPos = SceneRenderer.GetCameraPosition();
            // Indices 0 to 2 have no m_boxes entry, so the window never starts below 3.
            if (m_startIndex < 3)
            {
                m_startIndex = 3;
            }
            // This walks back while the box is above the cutoff at camera Y + 1000, then forward
            // while it is below it. Because each generated box has a lower Y than the one before,
            // it lands on the first box at or above the cutoff. For example, a camera at y -5000
            // starts drawing at the first box with Y ≤ -4000.
            while (m_rects[m_startIndex].PhysObj.Position.Y < camPos.Y + 1000)
            {
                if (m_startIndex <= 3)
                {
                    break;
                }
                m_startIndex--;
            }
            while (m_rects[m_startIndex].PhysObj.Position.Y > camPos.Y + 1000 && m_startIndex < m_rects.Count - 1)
            {
                m_startIndex++;
            }
            for (int i = m_startIndex; i < m_rects.Count; i++)
            {
                // Drawing stops at the first box more than 1000 above the camera, which limits it
                // to a band about 2000 units tall.
                if (m_rects[i].PhysObj.Position.Y < SceneRenderer.GetCameraPosition().Y - 1000)
                {
                    break;
                }
                m_boxes[i - 3].Draw(gameTime);
            }
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            m_rects[1].PhysObj.Position = new Vector2(m_rects[1].PhysObj.Position.X, SceneRenderer.GetCameraPosition().Y);
            m_rects[2].PhysObj.Position = new Vector2(m_rects[2].PhysObj.Position.X, SceneRenderer.GetCameraPosition().Y);

            // Adds 200 boxes above the last one once the camera is under 2000 units below it. For
            // example, with the last box at y -80000, this happens when the camera's Y drops below
            // -78000.
            if (SceneRenderer.GetCameraPosition().Y < m_rects.Last().PhysObj.Position.Y + 2000)
            {
                GenerateBoxes(m_rects.Last().PhysObj.Position, 200);
            }
        }

        public override void SetTeamColor(Color c)
        {

        }

        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1500, 300, 3000, -1000000);
        }
    }
}
