using GameComponents;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A sprite cut from a page. Position is its centre in world units, SurfaceScale its drawn size
    /// and Origin the pivot's offset from the centre; the pivot sits at Position.
    /// </summary>
    public class SpriteInstance : DrawableComponent
    {
        SpriteImage m_image;
        Rectangle m_texRect;

        public Vector2 Position { get; set; }
        public Vector2 SurfaceScale { get; set; }
        public Vector2 Origin { get; set; }
        public Color Color { get; set; }
        public float Alpha { get; set; }
        public float Rotation { get; set; }
        /// <summary>Drawn flat, without normal-map lighting; every sprite draws unlit here, so it changes nothing.</summary>
        public bool FlatColor { get; set; }
        public bool Mirrored { get; set; }
        public bool Additive { get; set; }
        /// <summary>Ignores the camera: the screen centre is (0,0) at zoom 1.</summary>
        public bool InScreenSpace { get; set; }

        public SpriteInstance(SpriteImage image, Vector2 position, float depth)
        {
            m_image = image;
            m_texRect = image.GetPageRect();
            Position = position;
            Depth = depth;
            SurfaceScale = new Vector2(m_texRect.Width, m_texRect.Height);
            Color = Color.White;
            Alpha = 1f;
        }

        /// <summary>
        /// The drawn width. Setting it keeps the current aspect ratio.
        /// </summary>
        public float WidthScale
        {
            get { return SurfaceScale.X; }
            set
            {
                float aspect = SurfaceScale.X != 0 ? SurfaceScale.Y / SurfaceScale.X : (m_texRect.Width != 0 ? (float)m_texRect.Height / m_texRect.Width : 1f);
                SurfaceScale = new Vector2(value, value * aspect);
            }
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        /// <summary>
        /// Takes up the image's current rectangle; edits to the image are ignored until then.
        /// </summary>
        public void RecalcTexCoordinates()
        {
            m_texRect = m_image.GetPageRect();
        }

        public void Update(TimeTracker gameTime)
        {
        }

        /// <summary>
        /// A copy that shares this sprite's SpriteImage.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override void Draw(TimeTracker gameTime)
        {
            SceneRenderer.QueueSprite(m_image.GetSpritePage().DiffuseTex, m_texRect, Position, SurfaceScale, Origin, Rotation,
                Color * Alpha, Mirrored, Additive, InScreenSpace, Depth);
        }
    }
}
