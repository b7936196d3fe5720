/*
 * Draws a speech bubble with text near an anchor point and keeps the bubble's box on screen. Draw
 * builds the visible world rectangle from the camera and places a 140 by 60 box with its top-left
 * corner at the anchor. FitRect shifts that box inside the screen, and the text is centered on it.
 * The tail sprite stays at the anchor without being clamped.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;

namespace GameComponents
{
    public class TextBubble
    {
        string m_text;
        SpriteInstance m_bubble;
        SpriteInstance m_tail;
        Vector2 m_anchorPos;

        public TextBubble(string text, Vector2 anchorPos)
        {
            m_bubble = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
            m_tail = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
            m_text = text;
            m_anchorPos = anchorPos;
        }

        public void SetAnchorPos(Vector2 v)
        {
            m_anchorPos = v;
        }

        /// <summary>
        /// Moves enclosed inside container without resizing it, handling the horizontal and
        /// vertical directions separately. The right check runs after the left one, so a box wider
        /// than the container ends up right-aligned. For example, a container at X 0 with width 100
        /// and a box at X 90 with width 140 gives X -40.
        /// </summary>
        public Rectangle FitRect(Rectangle container, Rectangle enclosed)
        {
            Rectangle ret = enclosed;
            if (container.Contains(ret))
            {
                return ret;
            }
            if (ret.Left < container.Left)
            {
                ret.X = container.X;
            }
            if (ret.Right > container.Right)
            {
                ret.X = container.Right - ret.Width;
            }
            if (ret.Top < container.Top)
            {
                ret.Y = container.Top;
            }
            if (ret.Bottom > container.Bottom)
            {
                ret.Y = container.Bottom - ret.Height;
            }
            return ret;
        }

        public void Draw(TimeTracker gameTime)
        {
            Vector2 camPos = SceneRenderer.GetCameraPosition();
            Vector2 camDim = SceneRenderer.GetScreenDim();
            Rectangle mapBounds = new Rectangle((int)(camPos.X - (camDim.X / 2f)),(int)(camPos.Y - (camDim.Y / 2f)),(int)camDim.X,(int)camDim.Y);
            Rectangle bubbleRect = new Rectangle((int)m_anchorPos.X, (int)m_anchorPos.Y, 140, 60);
            bubbleRect = FitRect(mapBounds, bubbleRect);
            m_bubble.Position = new Vector2(bubbleRect.Center.X, bubbleRect.Center.Y);
            m_bubble.SurfaceScale = new Vector2(140, 60);
            m_bubble.Draw(gameTime);
            m_tail.Position = m_anchorPos;
            m_tail.Draw(gameTime);
            // At depth 2000 the text is kept apart from both sprites, which are at depth 1000.
            SceneRenderer.DrawStringCentered(fonts.TextFont, m_text, m_bubble.Position, Color.Black, 2000);
        }

        public void Update(TimeTracker gameTime)
        {

        }
    }
}
