/*
 * Outlines a rectangle with copies of one hazard image, placing a tile at each 256-unit grid line
 * that falls inside each edge and turning all of them by the rectangle's rotation. A fixed pool of
 * sprites is built once and reused by every Draw call, which restarts at the first pool slot, so
 * drawing allocates nothing.
 */
using MathTools;
using Microsoft.Xna.Framework;
using Renderer;
using System.Collections.Generic;

namespace GameComponents
{
    public class ImgRectDrawer
    {
        /// <summary>
        /// Preallocated pool. The four edges of one rectangle together can use at most 2000
        /// entries.
        /// </summary>
        List<SpriteInstance> m_spriteList;
        int m_ind;

        public ImgRectDrawer()
        {
            m_ind = 0;
            m_spriteList = new List<SpriteInstance>();
            for (int k = 0; k < 2000; k++)
            {
                m_spriteList.Add(TextureContainer.GetSprite("images/hazard", new Rectangle(0, 1, 256, 255), Vector2.Zero, 299));
            }
        }

        public void ResetIndexState()
        {
            m_ind = 0;
        }

        public void Draw(TimeTracker gameTime, SpriteInstance spr)
        {
            // Converts a centre-positioned sprite into a rectangle. For example, position (500,
            // 300) with scale (200, 100) gives left 400, top 250, width 200 and height 100.
            Rectangle rect = new Rectangle((int)(spr.Position.X - spr.SurfaceScale.X / 2), (int)(spr.Position.Y - spr.SurfaceScale.Y / 2), (int)spr.SurfaceScale.X, (int)spr.SurfaceScale.Y);
            Draw(gameTime, rect, spr.Rotation);
        }

        public void Draw(TimeTracker gameTime, Rectangle rect, float rotation)
        {
            float getSize = 256;
            // The int cast truncates, so only grid multiples inside each edge get a tile. For
            // example, Left 100 and Right 900 give columns 1 to 3, with tiles at x 256, 512 and
            // 768.
            int left = (int)(rect.Left / getSize) + 1;
            int right = (int)(rect.Right / getSize);
            int top = (int)(rect.Top / getSize) + 1;
            int bottom = (int)(rect.Bottom / getSize);
            //Top
            m_ind = 0;
            for (int j = left; j <= right; j++)
            {
                // Each tile position is rotated by the same angle as the tile, so the whole
                // outline turns as one piece.
                m_spriteList[m_ind].Position = VectorTools.Rotate(new Vector2(j * getSize, rect.Top), rotation);
                m_spriteList[m_ind].Rotation = rotation;
                m_spriteList[m_ind].Draw(gameTime);
                m_ind++;
            }

            //Bottom
            for (int j = left; j <= right; j++)
            {
                m_spriteList[m_ind].Position = VectorTools.Rotate(new Vector2(j * getSize, rect.Bottom), rotation);
                // Bottom tiles are turned half a turn and side tiles a quarter turn either way,
                // giving each edge its own image orientation.
                m_spriteList[m_ind].Rotation = rotation + MathHelper.Pi;
                m_spriteList[m_ind].Draw(gameTime);
                m_ind++;
            }

            //Left
            for (int j = top; j <= bottom; j++)
            {
                m_spriteList[m_ind].Position = VectorTools.Rotate(new Vector2(rect.Left, j * getSize), rotation);
                m_spriteList[m_ind].Rotation = rotation + MathHelper.PiOver2;
                m_spriteList[m_ind].Draw(gameTime);
                m_ind++;
            }

            //Right
            for (int j =top; j <= bottom; j++)
            {
                m_spriteList[m_ind].Position = VectorTools.Rotate(new Vector2(rect.Right, j * getSize), rotation);
                m_spriteList[m_ind].Rotation = rotation - MathHelper.PiOver2;
                m_spriteList[m_ind].Draw(gameTime);
                m_ind++;
            }
        }
    }
}
