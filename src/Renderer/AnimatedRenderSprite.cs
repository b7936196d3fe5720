using System.Collections.Generic;
using GameComponents;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// One sprite, or frames shown in turn. frameTimes holds each frame's end time in seconds,
    /// counted from the start of the cycle. Setters apply to every frame.
    /// </summary>
    public class AnimatedRenderSprite
    {
        List<SpriteInstance> m_frames;
        List<float> m_frameTimes;
        bool m_loop;
        float m_time;
        int m_frame;

        /// <summary>
        /// Without frame times, Update never moves off this one frame.
        /// </summary>
        public AnimatedRenderSprite(SpriteInstance sprite)
        {
            m_frames = new List<SpriteInstance> { sprite };
        }

        public AnimatedRenderSprite(List<SpriteInstance> frames, List<float> frameTimes, bool loop)
        {
            m_frames = frames;
            m_frameTimes = frameTimes;
            m_loop = loop;
        }

        /// <summary>Setting moves every frame by the same amount, keeping their relative depths.</summary>
        public float Depth
        {
            get { return GetRenderSprite().Depth; }
            set
            {
                float delta = value - GetRenderSprite().Depth;
                foreach (SpriteInstance s in m_frames)
                    s.Depth += delta;
            }
        }

        public Color Color
        {
            get { return GetRenderSprite().Color; }
            set { foreach (SpriteInstance s in m_frames) s.Color = value; }
        }

        public Vector2 Position
        {
            get { return GetRenderSprite().Position; }
            set { foreach (SpriteInstance s in m_frames) s.Position = value; }
        }

        public float Rotation
        {
            get { return GetRenderSprite().Rotation; }
            set { foreach (SpriteInstance s in m_frames) s.Rotation = value; }
        }

        /// <summary>Setting scales every frame by the same factor.</summary>
        public float WidthScale
        {
            get { return GetRenderSprite().WidthScale; }
            set
            {
                float old = GetRenderSprite().WidthScale;
                foreach (SpriteInstance s in m_frames)
                    s.WidthScale = old != 0 ? s.WidthScale * value / old : value;
            }
        }

        public SpriteInstance GetRenderSprite()
        {
            return m_frames[m_frame];
        }

        public void Update(TimeTracker gameTime)
        {
            if (m_frameTimes == null || m_frames.Count < 2)
                return;
            // The last frame's end time is the cycle length, e.g. times 0.1, 0.3 give a 0.3 s
            // cycle.
            float cycle = m_frameTimes[m_frames.Count - 1];
            m_time += gameTime.ElapsedMilli / 1000f;
            if (m_time >= cycle)
                m_time = m_loop && cycle > 0 ? m_time % cycle : cycle;
            // Covers a time that no end time exceeds, as in a finished one-shot.
            m_frame = m_frames.Count - 1;
            for (int i = 0; i < m_frames.Count; i++)
            {
                // The first frame still running wins: at 0.15 s with times 0.1, 0.3 that is frame
                // 1.
                if (m_time < m_frameTimes[i])
                {
                    m_frame = i;
                    break;
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            GetRenderSprite().Draw(gameTime);
        }
    }
}
