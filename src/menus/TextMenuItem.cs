/*
 * A menu entry that draws its text, tests whether a point falls inside the scaled text box, and
 * runs its stored callback on request; the highlight flag is kept here and passed to the draw
 * call.
 */
using System;
using Microsoft.Xna.Framework;

namespace menus
{
    public class TextMenuItem
    {
        string m_text;
        Vector2 m_pos;
        float m_scale;
        bool m_centered;
        bool m_highlighted;
        Action m_action;
        public bool Inactive = false;

        public TextMenuItem(string text, Vector2 pos, bool centered, float scale, Action a, bool inactive)
        {
            Inactive = inactive;
            m_action = a;
            m_scale = scale;
            m_pos = pos;
            m_text = text;
            m_centered = centered;
        }

        public void ChangeText(string s)
        {
            m_text = s;
        }

        public void Draw(TimeTracker gameTime)
        {
            GameComponents.CommonComponents.CleanTextDraw(m_text, m_scale, m_pos, m_centered, 10000, m_highlighted);
        }

        public bool IsTouching(Vector2 v)
        {
            // The hit box size is the measured string size multiplied by m_scale.
            Vector2 stringSize = Renderer.SceneRenderer.GetStringWidth(Renderer.fonts.ImprintMT64, m_text) * m_scale;
            Vector2 center;
            // Centered items treat m_pos as the box centre; otherwise m_pos is the top-left
            // corner, so half the size is added, e.g. pos (100,50) and size (40,20) give centre
            // (120,60).
            if (m_centered)
                center = m_pos;
            else
                center = m_pos + (stringSize / 2);

            Vector2 relativePos = v - center;

            // The comparisons are strict, so a point exactly on an edge does not count.
            return Math.Abs(relativePos.X) < stringSize.X / 2f && Math.Abs(relativePos.Y) < stringSize.Y / 2f; 
        }

        public void Update(TimeTracker gameTime)
        {
        }

        public void Action()
        {
            m_action();
        }

        public bool Highlight
        {
            get { return m_highlighted; }
            set { m_highlighted = value; }
        }
    }
}
