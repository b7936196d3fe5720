/*
 * Counts a round down in milliseconds and shows the remaining whole seconds as text over a
 * background sprite placed at one of four screen anchors. The constructor and Reset set the count.
 * Update subtracts elapsed time each tick and rebuilds the text only when the whole-second value
 * changes. Draw positions and renders the timer, and Complete reports when the count has reached
 * zero.
 */
using Microsoft.Xna.Framework;
using Renderer;
using System;
using System.Linq;

namespace GameComponents
{
    public class RoundTimer
    {
        SpriteInstance m_bg;
        int m_iTimer;
        string m_time;
        Action TickSound;
        Vector2 localPos;
        int m_posIndex;

        /// <summary>
        /// The lowest count seen since construction or Reset; the text is built from this value, so
        /// raising Time never makes the shown seconds go back up.
        /// </summary>
        int m_minTimeShown;

        public RoundTimer(int time, Action sound, int posIndex = 0)
        {
            m_posIndex = posIndex;
            TickSound = sound;

            m_bg = TextureContainer.GetSprite("images/UIComponents", new Rectangle(5, 13, 267, 69), new Vector2(0, 0), 1000);
            m_iTimer = time;
            m_minTimeShown = m_iTimer;
            // Rounds up by adding one after integer division, e.g. 4500 ms gives 4 + 1, so the
            // text reads "5s".
            m_time = (1 + m_iTimer / 1000) + "s";
        }

        public void Reset(int time)
        {
            m_iTimer = time;
            m_minTimeShown = m_iTimer;
        }

        public int Time
        {
            get
            {
                return m_iTimer;
            }
            set
            {
                m_iTimer = value;
                m_minTimeShown = Math.Min(m_iTimer, m_minTimeShown);
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            if (m_posIndex == 0)
            {
                // Anchor 0 starts at the camera centre and slides toward the top-left anchor at
                // half the screen width per second, then snaps onto that anchor once its X passes
                // it.
                localPos += Vector2.Normalize(-SceneRenderer.GetScreenDim() / 2 + new Vector2(200, 80)) * gameTime.FractionOfSecond * SceneRenderer.GetScreenDim().X / 2f;
                if (localPos.X < -SceneRenderer.GetScreenDim().X / 2 + 200)
                    localPos = -SceneRenderer.GetScreenDim() / 2 + new Vector2(200, 80);
            }
            else if (m_posIndex == 1)
            {
                localPos = -SceneRenderer.GetScreenDim() / 2 + new Vector2(200, 80);
            }
            else if (m_posIndex == 2)
            {
                localPos = -SceneRenderer.GetScreenDim() / 2 + new Vector2(SceneRenderer.GetScreenDim().X - 200, 80);
            }
            else if (m_posIndex == 3)
            {
                localPos = new Vector2(0, -(SceneRenderer.GetScreenDim().Y / 2 + 80) * SceneRenderer.GetCameraZoom());
            }
            m_bg.WidthScale = m_bg.GetSpriteImage().Width / SceneRenderer.GetCameraZoom();
            m_bg.Position = SceneRenderer.GetCameraPosition() + localPos;
            SceneRenderer.DrawStringCentered(fonts.xnaFont, m_time, m_bg.Position, Color.White, 1009);
            SceneRenderer.DrawStringCentered(fonts.geramFont, m_time, m_bg.Position, Color.Black, 1010);
            m_bg.Draw(gameTime);
            m_bg.Position = SceneRenderer.GetCameraPosition() + localPos / SceneRenderer.GetCameraZoom();
        }

        public void Update(TimeTracker gameTime)
        {
            int nCount = m_iTimer;
            m_iTimer -= gameTime.ElapsedMilli;

            m_minTimeShown = Math.Min(m_minTimeShown, m_iTimer);

            // Integer division puts the count into whole-second steps, so the tick and text
            // refresh happen once per step; division truncates toward zero, so counts from -999 to
            // 999 all fall in step 0.
            if (nCount / 1000 != m_iTimer / 1000)
            {
                if (m_iTimer < 5000)
                    TickSound();

                // Clamping keeps the text at "1s" or more once the count has gone negative.
                if (m_minTimeShown < 0)
                    m_minTimeShown = 0;

                m_time = (1 + m_minTimeShown / 1000) + "s";
            }
        }

        public bool Complete()
        {
            return m_iTimer <= 0;
        }
    }
}
