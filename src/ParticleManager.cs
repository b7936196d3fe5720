using GameComponents;
using Microsoft.Xna.Framework;
using Renderer;

/// <summary>
/// A fixed pool of particles. SceneRenderer.Update steps them and SceneRenderer.RenderScene
/// queues the live ones, since no screen does either.
/// </summary>
public static class ParticleManager
{
    const int POOL_SIZE = 2000;
    static Particle[] sm_pool = new Particle[0];
    static int sm_next;

    /// <summary>
    /// A sprite image flying from pos at velocity, pulled by accel, over lifeMs milliseconds.
    /// Colour and width (in world units) blend from start to end; fade takes alpha from 1 to 0.
    /// </summary>
    public class Particle
    {
        SpriteImage m_image;
        Rectangle m_source;
        Vector2 m_pos, m_velocity, m_accel, m_origin;
        float m_depth, m_startScale, m_endScale, m_rotation, m_spin;
        int m_lifeMs, m_ageMs;
        bool m_fade, m_additive;
        Color m_startColor, m_endColor;

        internal bool Alive { get { return m_ageMs < m_lifeMs; } }

        /// <summary>spin is in radians per second; flatColor (no lighting) is how every particle draws here.</summary>
        public void Initialize(SpriteImage img, Vector2 pos, float depth, int lifeMs, Vector2 velocity, bool fade, Color startColor, Color endColor,
            float startScale, float endScale, bool additive = false, Vector2 accel = default(Vector2), float rotation = 0f, float spin = 0f,
            Vector2 origin = default(Vector2), bool flatColor = false)
        {
            m_image = img;
            m_source = img.GetPageRect();
            m_pos = pos;
            m_depth = depth;
            m_lifeMs = lifeMs;
            m_ageMs = 0;
            m_velocity = velocity;
            m_fade = fade;
            m_startColor = startColor;
            m_endColor = endColor;
            m_startScale = startScale;
            m_endScale = endScale;
            m_additive = additive;
            m_accel = accel;
            m_rotation = rotation;
            m_spin = spin;
            m_origin = origin;
        }

        internal void Update(TimeTracker gameTime)
        {
            m_ageMs += gameTime.ElapsedMilli;
            m_velocity += m_accel * gameTime.FractionOfSecond;
            m_pos += m_velocity * gameTime.FractionOfSecond;
            m_rotation += m_spin * gameTime.FractionOfSecond;
        }

        internal void Draw()
        {
            float t = MathHelper.Clamp((float)m_ageMs / m_lifeMs, 0f, 1f);
            float width = MathHelper.Lerp(m_startScale, m_endScale, t);
            Vector2 size = new Vector2(width, m_source.Width != 0 ? width * m_source.Height / m_source.Width : 0f);
            Color c = Color.Lerp(m_startColor, m_endColor, t) * (m_fade ? 1f - t : 1f);
            SceneRenderer.QueueSprite(m_image.GetSpritePage().DiffuseTex, m_source, m_pos, size, m_origin, m_rotation, c, false, m_additive, false, m_depth);
        }
    }

    public static void Initialize()
    {
        sm_pool = new Particle[POOL_SIZE];
        for (int i = 0; i < POOL_SIZE; i++)
            sm_pool[i] = new Particle();
        sm_next = 0;
    }

    /// <summary>
    /// The next pool slot; when all are alive the oldest one is reused.
    /// </summary>
    public static Particle GetParticle()
    {
        Particle p = sm_pool[sm_next];
        sm_next = (sm_next + 1) % sm_pool.Length;
        return p;
    }

    internal static void Update(TimeTracker gameTime)
    {
        foreach (Particle p in sm_pool)
            if (p.Alive)
                p.Update(gameTime);
    }

    internal static void Draw()
    {
        foreach (Particle p in sm_pool)
            if (p.Alive)
                p.Draw();
    }
}
