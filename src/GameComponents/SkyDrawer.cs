/*
 * Paints the sky behind play: a screen-space colour quad and a gradient quad whose colours blend
 * with camera height, plus a layer that depends on RoundOptions.IsSpaceOrStorm. Clouds are only
 * built if that value is 0 when the constructor runs; they are laid out with the random delegates
 * passed in, and Update scrolls them right and wraps them. In modes 1 and 2 Update instead spawns
 * particles near the camera on a millisecond countdown. Draw resizes and recolours both quads on
 * every call before drawing them and then the clouds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using PhysicsHandler;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameComponents
{
    public class SkyDrawer
    {
        /// <summary>
        /// Random-range delegates supplied by the caller; every cloud value, in the constructor and
        /// on wrap in Update, comes from them, while star and streak particles use RandomGenIncon
        /// instead.
        /// </summary>
        public delegate float RandFunc(float f1, float f2);
        public delegate int RandFuncInt(int f1, int f2);

        SpriteInstance m_bg;
        SpriteInstance m_gradient;
        /// <summary>
        /// Parallel lists: m_cloudSpeeds[i] is the rightward speed of m_clouds[i], so entries are
        /// added and indexed together.
        /// </summary>
        List<SpriteInstance> m_clouds;
        List<float> m_cloudSpeeds;

        RandFunc m_psuedoRand;
        RandFuncInt m_psuedoRandInt;

        /// <summary>
        /// Countdown in milliseconds to the next particle in modes 1 and 2; it starts at a random
        /// 50–100.
        /// </summary>
        public int m_starRate;

        /// <summary>
        /// Wind for mode 2: streak particles move at four times this vector and are rotated to its
        /// angle.
        /// </summary>
        Vector2 m_stormVel;

        public SkyDrawer(RandFunc f, RandFuncInt f2, Vector2 stormVel)
        {
            m_stormVel = stormVel;
            m_starRate = RandomGenIncon.GetRandInt(50, 100);
            m_psuedoRand = f;
            m_psuedoRandInt = f2;
            // Both quads are drawn in screen space; the colour given to m_bg below is replaced on
            // the first Draw call.
            m_bg = TextureContainer.GetSprite("images/whitesquare", new Vector2(), -10f);
            m_gradient = TextureContainer.GetSprite("images/gradient", new Vector2(), -9.5f);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_gradient.SurfaceScale = m_bg.SurfaceScale;
            m_bg.InScreenSpace = true;
            m_bg.Color = new Color(60, 246, 255);
            m_gradient.InScreenSpace = true;

            m_clouds = new List<SpriteInstance>();
            m_cloudSpeeds = new List<float>();
            // Each of the 30 clouds gets one of five source rectangles in images/humanClean, a
            // random depth between -9 and 9, a width of 50–100% of its image, alpha 0.3–0.7, an X
            // within ±1512, a Y between -4000 and -500, and a speed of 50–200.
            for (int i = 0; i < 30; i++)
            {
                int cloudType = m_psuedoRandInt(0, 5);
                Rectangle r = new Rectangle();
                switch (cloudType)
                {
                    case 0: r = new Rectangle(5, 675, 269, 108); break;
                    case 1: r = new Rectangle(276, 677, 240, 103); break;
                    case 2: r = new Rectangle(7, 785, 383, 124); break;
                    case 3: r = new Rectangle(11, 919, 166, 92); break;
                    case 4: r = new Rectangle(185, 919, 305, 98); break;
                }
                if (RoundOptions.IsSpaceOrStorm == 0)
                {
                    m_clouds.Add(TextureContainer.GetSprite("images/humanClean", r, new Vector2(), 
                        m_psuedoRand(-9f, 9f)));
                    m_clouds[i].WidthScale = m_clouds[i].GetSpriteImage().Width * m_psuedoRand(0.5f, 1);
                    m_clouds.Last().Alpha = m_psuedoRand(0.3f, 0.7f);
                    m_clouds.Last().Position = new Vector2(m_psuedoRand(-1512f, 1512f), m_psuedoRand(-4000, -500));
                    m_cloudSpeeds.Add(m_psuedoRand(50, 200));
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // Recomputed every frame so the quads follow size and zoom changes; at zoom 2 each
            // quad is half the screen dimensions.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();
            m_gradient.SurfaceScale = m_bg.SurfaceScale;
            float h = SceneRenderer.GetCameraPosition().Y;
            Vector3 upBase = new Vector3(0.6039216f, 0.79607844f, 0.9764706f);
            Vector3 downBase = new Vector3(0.003921569f, 0.12941177f, 0.5529412f);
            // Modes 1 and 2 both halve every base colour, so both darken the sky by the same
            // amount.
            if (RoundOptions.IsSpaceOrStorm == 1)
            {
                upBase *= 0.5f;
                downBase *= 0.5f;
            }
            if (RoundOptions.IsSpaceOrStorm == 2)
            {
                upBase /= 2;
                downBase /= 2;
            }
            Vector3 upClose = new Vector3(0.21568628f, 0.59607846f, 1f);
            if (RoundOptions.IsSpaceOrStorm == 1)
                upClose *= 0.5f;
            if (RoundOptions.IsSpaceOrStorm == 2)
                upClose /= 2;
            Vector3 downClose = new Vector3(0.003921569f, 0.08627451f, 0.34509805f);
            if (RoundOptions.IsSpaceOrStorm == 1)
                downClose *= 0.5f;
            if (RoundOptions.IsSpaceOrStorm == 2)
                downClose /= 2;

            // Blend factor from camera height: 0 at h = 0, 0.5 at h = -2500, and held at 1 for h
            // at or below -5000. There is no lower clamp, so a positive h gives a negative factor.
            float lerp = (float)Math.Min(1, -h / 5000);

            // With lerp 0.5 each channel is the midpoint of the two colours; the background's red
            // in mode 0 becomes (0.604 + 0.004) / 2 ≈ 0.304.
            m_bg.Color = new Color(downBase * lerp + upBase * (1 - lerp));
            m_gradient.Color = new Color(downClose * lerp + upClose * (1 - lerp));
            m_bg.Draw(gameTime);
            m_gradient.Draw(gameTime);
            // Clouds are drawn after the quads; the list is empty when no clouds were built.
            for (int i = 0; i < m_clouds.Count; i++)
            {
                m_clouds[i].Draw(gameTime);
            }

        }

        public void Update(TimeTracker gameTime)
        {
            if (RoundOptions.IsSpaceOrStorm == 0)
            {
                for (int i = 0; i < m_clouds.Count; i++)
                {
                    // Speed is per second, scaled by gameTime.FractionOfSecond; with speed 100 and
                    // a fraction of 0.5 a cloud moves 50 units right.
                    m_clouds[i].Position += new Vector2(m_cloudSpeeds[i] * gameTime.FractionOfSecond, 0);
                    // Once a cloud passes 1512 plus half its width scale, it gets a new width and
                    // height and moves to the mirrored left edge, so clouds loop across the ±1512
                    // band.
                    if (m_clouds[i].Position.X > 1512f + m_clouds[i].SurfaceScale.X / 2)
                    {
                        m_clouds[i].WidthScale = m_clouds[i].GetSpriteImage().Width * m_psuedoRand(0.5f, 1);
                        m_clouds[i].Position = new Vector2(-1512f - m_clouds[i].SurfaceScale.X / 2, m_psuedoRand(-4000, -500));
                    }
                }
            }
            else if (RoundOptions.IsSpaceOrStorm == 1)
            {
                // Resetting with += keeps any overshoot: with 10 ms left and 16 ms elapsed the
                // count is -6, and adding 70 gives 64. Only one particle spawns per Update,
                // however far below zero the count goes.
                m_starRate -= gameTime.ElapsedMilli;
                if (m_starRate < 0)
                {
                    m_starRate += RandomGenIncon.GetRandInt(50, 100);
                    // A star reuses the background quad's image and is placed at a random offset
                    // of up to 700 units on each axis from the camera.
                    ParticleManager.GetParticle().Initialize(m_bg.GetSpriteImage(), SceneRenderer.GetCameraPosition() + new Vector2(RandomGenIncon.GetRand(-700f, 700f), RandomGenIncon.GetRand(-700f, 700f)), -8f, RandomGenIncon.GetRandInt(300, 800), new Vector2(), true, Color.White, Color.White, 1, RandomGenIncon.GetRand(2, 8));
                }
            }
            else if (RoundOptions.IsSpaceOrStorm == 2)
            {
                m_starRate -= gameTime.ElapsedMilli;
                if (m_starRate < 0)
                {
                    m_starRate += RandomGenIncon.GetRandInt(50, 100);
                    // A storm streak is a 50×1 slice of the white square, moving at four times
                    // m_stormVel and rotated to that vector's angle.
                    ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/whitesquare", new Rectangle(0, 0, 50, 1)), SceneRenderer.GetCameraPosition() + new Vector2(RandomGenIncon.GetRand(-700f, 700f), RandomGenIncon.GetRand(-700f, 700f)), -8f, RandomGenIncon.GetRandInt(300, 800), m_stormVel*4, true, Color.White, Color.White, 50, 50, true, new Vector2(), MathTools.VectorTools.GetAngleFromVector(m_stormVel));
                }
            }

        }
    }
}
