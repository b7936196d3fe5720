/*
 * Builds the fixed clock-level board: twelve static rectangles that share one colour, depth and
 * collision category. Each rectangle is then wrapped in a bevelled box, and the boxes do all the
 * drawing. Nothing changes after construction, since Update and SetTeamColor are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Enviroment
{
    /// <summary>
    /// Clock level game board.
    /// </summary>
    public class ClockField : Enviroment
    {
        /// <summary>
        /// Physics rectangles. Index i here pairs with index i in m_boxes.
        /// </summary>
        List<SimpleRect> m_rects;
        List<VisualMods.BevelledBox> m_boxes;

        /// <summary>
        /// Initialize.
        /// </summary>
        public ClockField(Color c)
        {
            m_rects = new List<SimpleRect>();
            // XNA Rectangle takes x, y, width, height. These two are 2600-wide slabs, one on each
            // side of the origin, and the next two are 120-wide upright walls.
            m_rects.Add(new SimpleRect(new Rectangle(-1300, 550, 2600, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-1300, -950, 2600, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-1200, -1000, 120, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(1080, -1000, 120, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(-810, -200, 150, 150)));
            // Pi times 0.25 is 45 degrees, which turns the square into a diamond. This must be set
            // before the boxes are built, because each box copies PhysObj.Rotation.
            m_rects.Last().PhysObj.Rotation = (float)Math.PI * 0.25f;
            m_rects.Add(new SimpleRect(new Rectangle(660, -200, 150, 150)));
            m_rects.Last().PhysObj.Rotation = (float)Math.PI * 0.25f;
            m_rects.Add(new SimpleRect(new Rectangle(-680, 420, 80, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(600, 420, 80, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-340, -620, 80, 350)));
            m_rects.Add(new SimpleRect(new Rectangle(260, -620, 80, 350)));
            m_rects.Add(new SimpleRect(new Rectangle(-200, 100, 400, 80)));
            m_rects.Add(new SimpleRect(new Rectangle(-40, -40, 80, 340)));

            // Depth, colour and category must be set before the box loop below, which copies depth
            // and colour into each box.
            for (int i = 0; i < m_rects.Count; ++i)
            {
                m_rects[i].Sprite.Depth = -.1f;
                m_rects[i].Sprite.Color = c;
                m_rects[i].PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat3;
            }

            m_boxes = new List<VisualMods.BevelledBox>();
            for (int i = 0; i < m_rects.Count; ++i)
            {
                m_boxes.Add(new VisualMods.BevelledBox(m_rects[i].PhysObj.Position,
                    m_rects[i].Sprite.SurfaceScale, 16, m_rects[i].PhysObj.Rotation,
                    m_rects[i].Sprite.Depth, m_rects[i].Sprite.Color, 6));
            }
        }

        /// <summary>
        /// Draw the background
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(TimeTracker gameTime)
        {
            // Loops over m_rects.Count but indexes m_boxes, so the two lists must stay the same
            // length.
            for (int i = 0; i < m_rects.Count; ++i)
            {
                m_boxes[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            
        }

        public override void SetTeamColor(Color c) { }

        public override Microsoft.Xna.Framework.Rectangle GetEnvDim()
        {
            // Fixed bounds, not computed from the rectangles.
            return new Rectangle(-1163, -654, 2327, 1309);
        }
    }
}
