using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A source rectangle on a page. Callers may edit it; a sprite only picks the change up in
    /// RecalcTexCoordinates.
    /// </summary>
    public class SpriteImage
    {
        SpritePage m_page;
        public int X, Y, Width, Height;

        public SpriteImage(SpritePage page, Rectangle rect)
        {
            m_page = page;
            X = rect.X;
            Y = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
        }

        public Rectangle GetPageRect()
        {
            return new Rectangle(X, Y, Width, Height);
        }

        public SpritePage GetSpritePage()
        {
            return m_page;
        }

        public void SetSpritePage(SpritePage page)
        {
            m_page = page;
        }
    }
}
