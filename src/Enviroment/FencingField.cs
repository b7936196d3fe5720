/*
 * Builds a fixed arena of static rectangular physics bodies and draws each one as a bevelled box.
 * It picks one of two obstacle layouts at random. The constructor creates every SimpleRect and
 * sets its rotation, colour and depth, then copies those values into a matching BevelledBox, so
 * each box is a snapshot taken at construction time. Draw renders only the boxes, while the
 * SimpleRect bodies give collision. Update and SetTeamColor do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using VisualMods;
using FarseerPhysics.Dynamics;
namespace Enviroment
{
    public class FencingField : Enviroment
    {
        List<SimpleRect> m_rects;
        List<BevelledBox> m_boxes;
        public FencingField(Color c)
        {
            m_rects = new List<SimpleRect>();
            // The first four rects form the frame: a floor and a ceiling 2000 wide, and two side
            // walls 70 wide and 2000 tall.
            m_rects.Add(new SimpleRect(new Rectangle(-1000, 400, 2000, 300)));
            m_rects.Add(new SimpleRect(new Rectangle(-1000, -700, 2000, 300)));
            m_rects.Add(new SimpleRect(new Rectangle(-900, -1000, 70, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(830, -1000, 70, 2000)));
            // Even odds between the two layouts. Both add their pieces after the frame, so indices
            // 0 to 3 are always the walls.
            if (RandomGenConst.GetRand(0.0f, 1.0f) < 0.5f)
            {
                m_rects.Add(new SimpleRect(new Rectangle(-150, -600, 300, 300)));
                // 0.7853982 radians is π/4, which turns the square into a diamond. Rotation must
                // be set before the box loop, because that loop reads it.
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-1020, -600, 300, 300)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(720, -600, 300, 300)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-380, 250, 80, 200)));
                m_rects.Add(new SimpleRect(new Rectangle(300, 250, 80, 200)));
            }
            else
            {
                m_rects.Add(new SimpleRect(new Rectangle(-150, 300, 300, 300)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-1120, -700, 500, 500)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(620, -700, 500, 500)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-1120, 300, 400, 400)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(720, 300, 400, 400)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-40, -220, 80, 80)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(-420, 20, 80, 80)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
                m_rects.Add(new SimpleRect(new Rectangle(380, 20, 80, 80)));
                m_rects.Last().PhysObj.Rotation = 0.7853982f;
            }
            // Colour and depth are set before the boxes are built, because each BevelledBox copies
            // its rect's sprite colour and depth.
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].Sprite.Depth = -0.1f;
                m_rects[i].Sprite.Color = c;
            }
            m_boxes = new List<BevelledBox>();
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].PhysObj.CollisionCategory = Category.Cat4;
                // One box per rect, in the same order, so m_boxes[i] matches m_rects[i]. Later
                // changes to a rect's body do not reach its box.
                m_boxes.Add(new BevelledBox(m_rects[i].PhysObj.Position, m_rects[i].Sprite.SurfaceScale, 16, m_rects[i].PhysObj.Rotation, m_rects[i].Sprite.Depth, m_rects[i].Sprite.Color, 6));
            }
        }
        public override void Draw(TimeTracker gameTime)
        {
            // Counts m_rects but indexes m_boxes, so it depends on the constructor making both
            // lists the same length.
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_boxes[i].Draw(gameTime);
            }
        }
        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
        }
        public override void SetTeamColor(Microsoft.Xna.Framework.Color c)
        {
        }
        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1500, 300, 3000, -1000000);
        }
    }
}
