// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>A position and a rotation; maps body-local points to world points.</summary>
    public struct Transform
    {
        public Vector2 Position;
        internal float C, S, A;

        public Transform(Vector2 position, float angle) : this()
        {
            Set(position, angle);
        }

        public float Angle { get { return A; } }

        public void Set(Vector2 position, float angle)
        {
            Position = position;
            A = angle;
            C = (float)Math.Cos(angle);
            S = (float)Math.Sin(angle);
        }

        internal Vector2 Mul(Vector2 v)
        {
            return new Vector2(C * v.X - S * v.Y + Position.X, S * v.X + C * v.Y + Position.Y);
        }

        internal Vector2 MulT(Vector2 v)
        {
            float x = v.X - Position.X, y = v.Y - Position.Y;
            return new Vector2(C * x + S * y, -S * x + C * y);
        }

        internal Vector2 Rot(Vector2 v)
        {
            return new Vector2(C * v.X - S * v.Y, S * v.X + C * v.Y);
        }

        internal Vector2 RotT(Vector2 v)
        {
            return new Vector2(C * v.X + S * v.Y, -S * v.X + C * v.Y);
        }
    }

    /// <summary>A list of points (a polygon outline).</summary>
    public class Vertices : List<Vector2>
    {
        public Vertices() { }

        public Vertices(int capacity) : base(capacity) { }

        public Vertices(IList<Vector2> vertices) : base(vertices) { }

        /// <summary>-1 outside, 0 on an edge, 1 inside (any simple polygon).</summary>
        public int PointInPolygon(ref Vector2 point)
        {
            int n = Count;
            if (n < 3) return -1;
            bool inside = false;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Vector2 a = this[j], b = this[i];
                // On the edge: collinear and between the ends
                Vector2 ab = b - a, ap = point - a;
                float cross = ab.X * ap.Y - ab.Y * ap.X;
                float len2 = ab.LengthSquared();
                if (Math.Abs(cross) <= 1e-5f * Math.Max(len2, 1e-12f))
                {
                    float t = Vector2.Dot(ap, ab);
                    if (t >= 0 && t <= len2) return 0;
                }
                // Crossing test on a ray towards +X
                if ((a.Y > point.Y) != (b.Y > point.Y))
                {
                    float x = a.X + (point.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y);
                    if (point.X < x) inside = !inside;
                }
            }
            return inside ? 1 : -1;
        }
    }
}
