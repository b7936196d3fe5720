/*
 * Builds a walled trophy room: four brown rectangles form a floor, a ceiling and two side walls,
 * all widened by the right argument, then one coloured stand per trophy position. Each rectangle's
 * sprite position, size, rotation, depth and colour are passed to a wood-grain box for the frame
 * or a bevelled box for a stand. Only those boxes are drawn. GetEnvDim keeps the playable area
 * inside the frame.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using VisualMods;

namespace Enviroment
{
    //a board with rectangles displayed to hold the trophies
    public class TrophyEnv : Enviroment
    {
        List<SimpleRect> m_rects;
        List<BevelledBox> m_stands;
        List<WoodGrainBox> m_boxes;

        /// <summary>
        /// Stored as 2000 + right; GetEnvDim subtracts 740 from it.
        /// </summary>
        int m_right;

        public TrophyEnv(int right, List<Vector2> positions, List<Color> colors)
        {
            m_rects = new List<SimpleRect>();
            // Floor at y 400 and ceiling at y -500 both start at x -1000 and run 2500 + right
            // wide.
            m_rects.Add(new SimpleRect(new Rectangle(-1000, 400, 2500 + right, 100), false, Color.White, Color.Transparent, 4, new Vector2(), 0, 1f, -.2f));
            m_rects.Add(new SimpleRect(new Rectangle(-1000, -500, 2500 + right, 100), false, Color.White, Color.Transparent, 4, new Vector2(), 0, 0f, -.2f));
            // Walls are 70 wide and 2000 tall; the right wall starts at 300 + right, so it moves
            // with the argument.
            m_rects.Add(new SimpleRect(new Rectangle(-900, -1000, 70, 2000), false, Color.White, Color.Transparent, 4, new Vector2(), 0, .5f, -.2f));
            m_rects.Add(new SimpleRect(new Rectangle(300 + right, -1000, 70, 2000), false, Color.White, Color.Transparent, 4, new Vector2(), 0, .5f, -.2f));

            m_right = 2000 + right;

            for (int i = 0; i < m_rects.Count; ++i) { m_rects[i].Sprite.Color = new Color(100, 60, 0); }

            // colors must hold at least as many entries as positions.
            for (int i = 0; i < positions.Count; ++i)
            {
                // Centred on X and ending at Y: position (400, 300) gives Rectangle(270, 200, 260,
                // 100).
                m_rects.Add(new SimpleRect(new Rectangle((int)positions[i].X - 130, (int)positions[i].Y - 100, 260, 100), false, colors[i], new Color(255, 255, 255), 4f, new Vector2(), 0, 10f, 0f));

                m_rects.Last().SpriteGradient.SurfaceScale *= .9f;
                m_rects.Last().SpriteGradient.Alpha = .4f;
            }

            m_stands = new List<BevelledBox>();
            m_boxes = new List<WoodGrainBox>();

            // The first four rects are the frame; the two walls pass true as an extra argument.
            m_boxes.Add(new WoodGrainBox(m_rects[0].Sprite.Position, m_rects[0].Sprite.SurfaceScale, 16f, m_rects[0].Sprite.Rotation, m_rects[0].Sprite.Depth, m_rects[0].Sprite.Color, 6));
            m_boxes.Add(new WoodGrainBox(m_rects[1].Sprite.Position, m_rects[1].Sprite.SurfaceScale, 16f, m_rects[1].Sprite.Rotation, m_rects[1].Sprite.Depth, m_rects[1].Sprite.Color, 6));
            m_boxes.Add(new WoodGrainBox(m_rects[2].Sprite.Position, m_rects[2].Sprite.SurfaceScale, 16f, m_rects[2].Sprite.Rotation, m_rects[2].Sprite.Depth, m_rects[2].Sprite.Color, 6, true));
            m_boxes.Add(new WoodGrainBox(m_rects[3].Sprite.Position, m_rects[3].Sprite.SurfaceScale, 16f, m_rects[3].Sprite.Rotation, m_rects[3].Sprite.Depth, m_rects[3].Sprite.Color, 6, true));

            // Starts at 4 so that each trophy position gets one BevelledBox, in the order of
            // positions.
            for (int i = 4; i < m_rects.Count; ++i)
            {
                m_stands.Add(new BevelledBox(m_rects[i].Sprite.Position, m_rects[i].Sprite.SurfaceScale, 16f, m_rects[i].Sprite.Rotation, m_rects[i].Sprite.Depth, m_rects[i].Sprite.Color, 6));
            }
        }

        /// <summary>
        /// Frame boxes draw before the stands; the SimpleRects themselves are never drawn here.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_boxes.Count; ++i)
            {
                m_boxes[i].Draw(gameTime);
            }
            for (int i = 0; i < m_stands.Count; ++i)
            {
                m_stands[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
        }

        public override void SetTeamColor(Color c)
        {
        }

        /// <summary>
        /// With right 0 the bounds start at (-900, 460), run 1260 wide to x 360, and reach up 960
        /// to y -500.
        /// </summary>
        public override Rectangle GetEnvDim()
        {
            //so you dont go too far to the right or into cout
            return new Rectangle(-900, 400 + 60, m_right - 1000 - 40 + 300, -960);
        }
    }
}
