/*
 * Draws one translucent, labelled guide line for each entry in a list of heights. The constructor
 * places a white square sprite at a point derived from each height through
 * CommonComponents.GetPixelDistance. Each Draw then pins the line's other coordinate to the
 * camera, stretches it into a 2000-pixel band and draws the matching label beside it, so the lines
 * stay on screen while the camera scrolls.
 */
using System;
using System.Collections.Generic;
using Renderer;
using Microsoft.Xna.Framework;

namespace GameComponents
{
    public class ComparisonScoreDrawer
    {
        List<SpriteInstance> m_lines;
        List<int> m_heights;
        List<String> m_labels;
        bool m_vertical;
        public ComparisonScoreDrawer(List<int> heights, List<String> labels,bool isVertical)
        {
            m_vertical = isVertical;
            // Labels are read by the same index as heights, so the list needs at least one label
            // per height.
            m_labels = labels;

            m_heights = heights;
            m_lines = new List<SpriteInstance>();
            for (int i = 0; i < m_heights.Count; i++)
            {
                float b = CommonComponents.GetPixelDistance(m_heights[i]+1, isVertical);
                SpriteInstance line = TextureContainer.GetSprite("images/whitesquare", new Vector2(-b, b), 1000.0f);
                m_lines.Add(line);
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_lines.Count; i++)
            {
                if (m_vertical)
                {
                    // Vertical mode keeps the stored Y, so the band runs horizontally at 2000 by
                    // 10 pixels, with its label offset 30 pixels in Y.
                    m_lines[i].Position = new Vector2(SceneRenderer.GetCameraPosition().X + 300, m_lines[i].Position.Y);
                    m_lines[i].Alpha = 0.4f;
                    m_lines[i].SurfaceScale = new Vector2(2000, 10);
                    CommonComponents.CleanTextDraw(m_labels[i], 0.4f, m_lines[i].Position + new Vector2(0, 30), false);
                }
                else
                {
                    // Horizontal mode keeps the stored X instead, giving a 10 by 2000 band with
                    // the label 20 pixels to the right.
                    m_lines[i].Position = new Vector2(m_lines[i].Position.X, SceneRenderer.GetCameraPosition().Y + 200);
                    m_lines[i].Alpha = 0.4f;
                    m_lines[i].SurfaceScale = new Vector2(10, 2000);
                    CommonComponents.CleanTextDraw(m_labels[i], 0.4f, m_lines[i].Position + new Vector2(20, 0), false);
                }
                m_lines[i].Draw(gameTime);
                
            }
        }
        public void Update(TimeTracker gameTime)
        {

        }
    }
}
