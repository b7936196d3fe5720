/*
 * Wraps one rectangle as a physics body plus a white-square sprite sized to match. Border, shadow
 * and gradient sprites are built only by the full constructor. Draw copies the body's position and
 * rotation onto every sprite that exists and then draws them, so the sprites follow the body. The
 * environments read PhysObj and Sprite to build their own bevelled visuals instead of calling
 * Draw.
 */
using Renderer;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework; 
using PhysicsHandler;
using VisualMods;

public class SimpleRect
{
    SpriteInstance m_spr;
    SpriteInstance m_sprGradient;
    SpriteInstance m_sprBorder;
    SpriteInstance m_sprShadow;
    PhysicalRepresentation m_obj;
    Vector2 m_shadowDir;
    public SimpleRect(Rectangle r)
    {
        Init(r, false);
    }
    public SimpleRect(Rectangle r, bool moves)
    {
        Init(r, moves);
    }
    public SimpleRect(Rectangle r, bool moves, Color f, Color gradient, float border, Vector2 shadow, float shadowAlpha, float depth, float shadowDepth)
    {
        Init(r, moves);
        m_shadowDir = shadow;
        m_spr.Depth = depth;
        m_spr.Color = f;
        // The border is a clone grown by border on every side, drawn black 0.1 lower in depth. For
        // example, 100x50 with border 3 becomes 106x56.
        m_sprBorder = (SpriteInstance)m_spr.Clone();
        m_sprBorder.SurfaceScale = m_sprBorder.SurfaceScale + new Vector2(border, border) * 2;
        m_sprBorder.Color = Color.Black;
        m_sprBorder.Depth = m_sprBorder.Depth - 0.1f;

        m_sprShadow = (SpriteInstance)m_spr.Clone();
        m_sprShadow.Color = Color.Black;
        m_sprShadow.Alpha = shadowAlpha;
        m_sprShadow.Depth = shadowDepth;

        // The shadow is the main sprite offset by shadowDir. Draw reapplies this offset every
        // frame. In the other constructors shadowDir stays at its zero default.
        m_sprShadow.Position = m_sprShadow.Position + m_shadowDir;

        // Color.Transparent means no gradient. Any other colour adds a gradient sprite 0.1 above
        // the main depth, sized and placed like the main sprite.
        if (gradient == Color.Transparent)
        {
            m_sprGradient = null;
        }
        else
        {
            m_sprGradient = Renderer.TextureContainer.GetSprite("images/gradient", new Rectangle(0, 1, 1, 510), Vector2.Zero, depth + 0.1f);
            m_sprGradient.Color = gradient;
            m_sprGradient.Position = m_spr.Position;
            m_sprGradient.SurfaceScale = m_spr.SurfaceScale;
        }
    }
    public PhysicalRepresentation PhysObj
    {
        get
        {
            return m_obj;
        }
    }
    public SpriteInstance Sprite
    {
        get
        {
            return m_spr;
        }
        set
        {
            m_spr = value;
        }
    }
    public SpriteInstance SpriteGradient
    {
        get
        {
            return m_sprGradient;
        }
    }
    public SpriteInstance SpriteBorder
    {
        get
        {
            return m_sprBorder;
        }
    }
    public SpriteInstance SpriteShadow
    {
        get
        {
            return m_sprShadow;
        }
    }
    public void Init(Rectangle r, bool moves)
    {
        // The sprite is centred on the rectangle at depth 100 and scaled to its width and height.
        m_spr = Renderer.TextureContainer.GetSprite("images/whitesquare", new Vector2(r.Center.X, r.Center.Y), 100f);
        m_spr.SurfaceScale = new Vector2(r.Width, r.Height);
        // The body is built from the same rectangle in Cat1, then switched to Cat4. It is static
        // unless moves is true.
        m_obj = PhysicsHandler.PhysicsObjectManager.CreatePhysicalRepresentation(r, Category.Cat1, true);
        m_obj.Bounciness = 0;
        m_obj.FrictionCoeff = 0.5f;
        m_obj.Static = !moves;
        m_obj.CollisionCategory = Category.Cat4;
        // A moving rect gets a tenth of its computed mass and a bounciness of 0.4.
        if (moves)
        {
            m_obj.Mass = m_obj.Mass / 10;
            m_obj.Bounciness = 0.4f;
        }
    }
    public void Draw(TimeTracker gameTime)
    {
        m_spr.Position = m_obj.Position;
        m_spr.Rotation = m_obj.Rotation;
        // A non-null border means the full constructor ran, and that constructor also built the
        // shadow, so the shadow needs no null check of its own. The gradient may still be null.
        if (m_sprBorder != null)
        {
            m_sprBorder.Position = m_obj.Position;
            m_sprBorder.Rotation = m_obj.Rotation;

            m_sprShadow.Position = m_obj.Position + m_shadowDir;
            m_sprShadow.Rotation = m_obj.Rotation;
            if (m_sprGradient != null)
            {
                m_sprGradient.Position = m_obj.Position;
                m_sprGradient.Rotation = m_obj.Rotation;
            }
        }
        m_spr.Draw(gameTime);
        if (m_sprBorder != null)
        {
            m_sprBorder.Draw(gameTime);
            m_sprShadow.Draw(gameTime);
            if (m_sprGradient != null)
            {
                m_sprGradient.Draw(gameTime);
            }
        }
    }
}
