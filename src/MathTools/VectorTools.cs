using System;
using Microsoft.Xna.Framework;

namespace MathTools
{
    public static class VectorTools
    {
        public static Vector2 Rotate(Vector2 v, float radians)
        {
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            // Standard 2D rotation. With +Y down, positive radians turn clockwise on screen: (1,0)
            // by π/2 gives (0,1).
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }

        public static float GetAngleFromVector(Vector2 v)
        {
            // The result runs from -π to π; (0,1) gives π/2.
            return (float)Math.Atan2(v.Y, v.X);
        }
    }
}
