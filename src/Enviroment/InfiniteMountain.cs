/*
 * Builds a fixed arena from three rectangles and draws them each frame. The floor is in collision
 * category 1 and the two tall side walls are in category 2. Team colour and per-frame updates have
 * no effect here.
 */
using System.Collections.Generic;
using System.Linq;
using GameComponents;
using Microsoft.Xna.Framework;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using TormeBex;
using MathTools;

namespace Enviroment
{
    public class InfiniteMountain : Enviroment
    {
        List<SimpleRect> m_rects;
        public InfiniteMountain()
            : base()
        {
            const int VERT_OFF = 500;
            const int HORIZ_OFF = 1500;
            const int WIDTH = 50;
            m_rects = new List<SimpleRect>();
            // The floor spans x from -5000 (-1500 - 3500) to 5000 (10000 wide), with its top edge
            // at y = 500.
            m_rects.Add(new SimpleRect(new Rectangle(-HORIZ_OFF - 3500, VERT_OFF, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            // Each wall is 50 wide and 1000 tall, from y = -500 to 500. The left wall's right edge
            // is at x = -1500 and the right wall's left edge is at x = 1500, leaving a 3000-wide
            // gap.
            m_rects.Add(new SimpleRect(new Rectangle(-HORIZ_OFF - WIDTH, -500, WIDTH, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;
            m_rects.Add(new SimpleRect(new Rectangle(HORIZ_OFF, -500, WIDTH, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;
        }
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].Draw(gameTime);
            }
        }
        public override void SetTeamColor(Color c)
        {
        }
        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
        }
        public override Rectangle GetEnvDim()
        {
            // The reported bounds start at the inner edge of the left wall and are 3000 wide,
            // matching the gap between the walls.
            return new Rectangle(-1500, 300, 3000, -1000000);
        }
    }
}
