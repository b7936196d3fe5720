/*
 * Rasterizes a polygon, given as a list of points, into a texture of one flat colour. The
 * constructor finds the points' bounding box and tests each pixel with CheckPoint. It fills a
 * row-major colour buffer and uploads it to a new Texture2D on the renderer's graphics device,
 * which the Texture property exposes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using FarseerPhysics.Common;

namespace TormeBex
{
    public class GeneratedSprite
    {
        private Texture2D m_tex;
        public GeneratedSprite(List<Vector2> points, string name, Vector4 color)
        {

            // Needs at least one point: the box starts at the first point and widens to the
            // smallest and largest coordinates.
            Vector2 a = points[0];
            Vector2 b = points[0];
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].X < a.X)
                {
                    a.X = points[i].X;
                }
                if (points[i].Y < a.Y)
                {
                    a.Y = points[i].Y;
                }
                if (points[i].X > b.X)
                {
                    b.X = points[i].X;
                }
                if (points[i].Y > b.Y)
                {
                    b.Y = points[i].Y;
                }
            }
            // The box is rounded outward to whole pixels; for example, X from 0.5 to 3.2 gives
            // floor 0 and ceil 4, so width is 4 and offX is 0.
            int width1 = (int)(System.Math.Ceiling(b.X) - System.Math.Floor(a.X));
            int height1 = (int)(System.Math.Ceiling(b.Y) - System.Math.Floor(a.Y));
            int offX = (int)(System.Math.Floor(a.X));
            int offY = (int)(System.Math.Floor(a.Y));
            int num = width1 * height1;
            Color[] array = new Color[num];
            for (int k = 0; k < width1; k++)
            {
                for (int l = 0; l < height1; l++)
                {
                    // Each pixel is tested at its integer texture position shifted back into
                    // polygon space by the offsets, and its buffer index is column plus row times
                    // width.
                    if (CheckPoint(k+offX,l+offY,points))
                    {
                        array[k + l * width1] = new Color(color);
                    }
                    else
                    {
                        array[k + l * width1] = Color.Transparent;
                    }
                }
            }
            m_tex = new Texture2D(SceneRenderer.GetGraphicsDevice(), width1, height1);
            m_tex.SetData<Color>(array);
        }

        public Texture2D Texture
        {
            get
            {
                return m_tex;
            }
        }

        /// <summary>
        /// Any non-negative PointInPolygon result counts as inside, so the pixel gets the fill
        /// colour.
        /// </summary>
        public static bool CheckPoint(int x,int y, List<Vector2> points)
        {
            Vertices v = new Vertices(points);
            Vector2 vector = new Vector2(x, y);
            int i = v.PointInPolygon(ref vector);
            return i >= 0;
        }
    }
}
