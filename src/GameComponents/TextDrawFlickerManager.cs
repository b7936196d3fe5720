/*
 * Produces a shared pulse for flickering draw colors. Update advances one phase each frame, and
 * GetVal turns that phase into a brightness factor.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameComponents
{
    public static class TextDrawFlickerManager
    {
        static float timeScale = 20f;
        static float time = 0f;

        public static void Init()
        {

        }

        public static void Update(TimeTracker gameTime)
        {
            time += timeScale * gameTime.FractionOfSecond;
            if (time > Math.PI*2)
            {
                time -= (float)(Math.PI*2);
            }
        }

        public static float GetVal()
        {
            // The result always stays between 0.8 and 1.0.
            return .9f + .1f * (float)Math.Sin(time);
        }
    }
}
