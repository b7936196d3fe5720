// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Collision
{
    /// <summary>Axis-aligned bounding box.</summary>
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;

        public AABB(Vector2 min, Vector2 max)
        {
            LowerBound = min;
            UpperBound = max;
        }

        public float Width { get { return UpperBound.X - LowerBound.X; } }
        public float Height { get { return UpperBound.Y - LowerBound.Y; } }
        public Vector2 Center { get { return 0.5f * (LowerBound + UpperBound); } }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public enum ShapeType { Unknown = -1, Circle = 0, Edge = 1, Polygon = 2, Loop = 3 }

    /// <summary>Base of the circle and polygon shapes. Geometry is in body-local coordinates.</summary>
    public abstract class Shape
    {
        private float _density;
        internal float Area, Inertia; // for density 1: area and polar moment about the local origin
        internal Vector2 Centroid;
        internal float Size;          // a length scale (inner radius) used for slop and corrections

        protected Shape(float density) { _density = density; }

        private float _radius;

        public ShapeType ShapeType { get; protected set; }

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; Update(); }
        }

        internal virtual void Update() { }

        public float Density
        {
            get { return _density; }
            set { _density = value; }
        }

        public abstract void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex);
        public abstract bool TestPoint(ref Transform transform, ref Vector2 point);

        // ---- narrow phase (internal) ----
        // Fills up to two points (world midpoints), separations (negative = overlap) and ids;
        // normal points from shape a to shape b. Returns the point count.
        internal static int Collide(Shape a, ref Transform xa, Shape b, ref Transform xb,
            out Vector2 normal, Vector2[] pts, float[] seps, int[] ids)
        {
            var ca = a as CircleShape; var cb = b as CircleShape;
            if (ca != null && cb != null) return CircleCircle(ca, ref xa, cb, ref xb, out normal, pts, seps, ids);
            if (ca == null && cb != null) return PolyCircle((PolygonShape)a, ref xa, cb, ref xb, out normal, pts, seps, ids);
            if (ca != null)
            {
                int n = PolyCircle((PolygonShape)b, ref xb, ca, ref xa, out normal, pts, seps, ids);
                normal = -normal;
                return n;
            }
            return PolyPoly((PolygonShape)a, ref xa, (PolygonShape)b, ref xb, out normal, pts, seps, ids);
        }

        private static int CircleCircle(CircleShape a, ref Transform xa, CircleShape b, ref Transform xb,
            out Vector2 normal, Vector2[] pts, float[] seps, int[] ids)
        {
            Vector2 pa = xa.Mul(a.Position), pb = xb.Mul(b.Position);
            Vector2 d = pb - pa;
            float r = a.Radius + b.Radius, dist2 = d.LengthSquared();
            normal = new Vector2(0, 1);
            if (dist2 > r * r) return 0;
            float dist = (float)Math.Sqrt(dist2);
            if (dist > 1e-9f) normal = d / dist;
            Vector2 sa = pa + normal * a.Radius, sb = pb - normal * b.Radius;
            pts[0] = 0.5f * (sa + sb);
            seps[0] = dist - r;
            ids[0] = 0;
            return 1;
        }

        // Normal from the polygon to the circle.
        private static int PolyCircle(PolygonShape p, ref Transform xp, CircleShape c, ref Transform xc,
            out Vector2 normal, Vector2[] pts, float[] seps, int[] ids)
        {
            normal = new Vector2(0, 1);
            Vector2 cl = xp.MulT(xc.Mul(c.Position));
            float r = c.Radius;
            Vector2[] v = p.V, nrm = p.N;
            int cnt = v.Length, best = 0;
            float s = float.MinValue;
            for (int i = 0; i < cnt; i++)
            {
                float si = Vector2.Dot(nrm[i], cl - v[i]);
                if (si > r) return 0;
                if (si > s) { s = si; best = i; }
            }
            Vector2 n, onPoly;
            Vector2 v1 = v[best], v2 = v[(best + 1) % cnt];
            if (s < 1e-7f * p.Size)
            {
                n = nrm[best]; onPoly = cl - n * s;
            }
            else
            {
                float u1 = Vector2.Dot(cl - v1, v2 - v1), u2 = Vector2.Dot(cl - v2, v1 - v2);
                if (u1 <= 0 || u2 <= 0)
                {
                    Vector2 corner = u1 <= 0 ? v1 : v2;
                    Vector2 d = cl - corner;
                    float dl = d.Length();
                    if (dl > r) return 0;
                    n = dl > 1e-9f ? d / dl : nrm[best];
                    onPoly = corner;
                    s = dl;
                }
                else
                {
                    n = nrm[best]; onPoly = cl - n * s;
                }
            }
            normal = xp.Rot(n);
            Vector2 onCircle = cl - n * r;
            pts[0] = xp.Mul(0.5f * (onPoly + onCircle));
            seps[0] = s - r;
            ids[0] = best;
            return 1;
        }

        // Largest over a's faces of the smallest distance of b's vertices to that face.
        private static float MaxSeparation(PolygonShape a, ref Transform xa, PolygonShape b, ref Transform xb, out int edge)
        {
            Vector2[] va = a.V, na = a.N, vb = b.V;
            float best = float.MinValue; edge = 0;
            for (int i = 0; i < va.Length; i++)
            {
                // face normal and vertex of a, expressed in b's frame
                Vector2 n = xb.RotT(xa.Rot(na[i]));
                Vector2 p = xb.MulT(xa.Mul(va[i]));
                float m = float.MaxValue;
                for (int j = 0; j < vb.Length; j++)
                {
                    float d = Vector2.Dot(n, vb[j] - p);
                    if (d < m) m = d;
                }
                if (m > best) { best = m; edge = i; }
            }
            return best;
        }

        private static int PolyPoly(PolygonShape a, ref Transform xa, PolygonShape b, ref Transform xb,
            out Vector2 normal, Vector2[] pts, float[] seps, int[] ids)
        {
            normal = new Vector2(0, 1);
            int ea, eb;
            float sa = MaxSeparation(a, ref xa, b, ref xb, out ea);
            // Polygon Radius plays no part in polygon contacts here. Farseer pads each polygon by
            // its radius, so shapes there touch that much sooner.
            if (sa > 0) return 0;
            float sb = MaxSeparation(b, ref xb, a, ref xa, out eb);
            if (sb > 0) return 0;

            // Reference face: prefer a unless b's face is clearly better (keeps it from flipping).
            bool flip = sb > 0.98f * sa + 1e-3f * Math.Min(a.Size, b.Size);
            PolygonShape rp = flip ? b : a, ip = flip ? a : b;
            Transform xr = flip ? xb : xa, xi = flip ? xa : xb;
            int e = flip ? eb : ea;

            Vector2 nRef = xr.Rot(rp.N[e]);
            Vector2 r1 = xr.Mul(rp.V[e]), r2 = xr.Mul(rp.V[(e + 1) % rp.V.Length]);

            // Incident face: most anti-parallel to the reference normal.
            int k = 0; float kmin = float.MaxValue;
            for (int i = 0; i < ip.N.Length; i++)
            {
                float d = Vector2.Dot(xi.Rot(ip.N[i]), nRef);
                if (d < kmin) { kmin = d; k = i; }
            }
            Vector2 w1 = xi.Mul(ip.V[k]), w2 = xi.Mul(ip.V[(k + 1) % ip.V.Length]);

            // Clip the incident edge to the side planes of the reference face.
            Vector2 t = r2 - r1;
            float tl = t.Length();
            if (tl < 1e-12f) return 0;
            t /= tl;
            int id1 = 0, id2 = 1;
            if (!Clip(-t, -Vector2.Dot(t, r1), ref w1, ref w2, ref id1, ref id2)) return 0;
            if (!Clip(t, Vector2.Dot(t, r2), ref w1, ref w2, ref id1, ref id2)) return 0;

            int count = 0, baseId = (flip ? 1 << 20 : 0) | (e << 12) | (k << 4);
            for (int q = 0; q < 2; q++)
            {
                Vector2 w = q == 0 ? w1 : w2;
                float s = Vector2.Dot(nRef, w - r1);
                if (s > 0) continue;
                pts[count] = w - 0.5f * s * nRef;
                seps[count] = s;
                ids[count] = baseId | (q == 0 ? id1 : id2);
                count++;
            }
            normal = flip ? -nRef : nRef;
            return count;
        }

        // Keeps the part of segment p1-p2 with dot(m, p) <= o. False if nothing is left.
        private static bool Clip(Vector2 m, float o, ref Vector2 p1, ref Vector2 p2, ref int id1, ref int id2)
        {
            float d1 = Vector2.Dot(m, p1) - o, d2 = Vector2.Dot(m, p2) - o;
            if (d1 > 0 && d2 > 0) return false;
            if (d1 <= 0 && d2 <= 0) return true;
            Vector2 x = p1 + (d1 / (d1 - d2)) * (p2 - p1);
            if (d1 > 0) { p1 = x; id1 |= 2; } else { p2 = x; id2 |= 2; }
            return true;
        }
    }

    public class CircleShape : Shape
    {
        private Vector2 _position;

        public CircleShape(float radius, float density) : base(density)
        {
            ShapeType = ShapeType.Circle;
            Radius = radius;
            Update();
        }

        /// <summary>Centre in body-local coordinates.</summary>
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; Update(); }
        }

        internal override void Update()
        {
            float r = Radius;
            Area = MathHelper.Pi * r * r;
            Centroid = _position;
            Inertia = Area * (0.5f * r * r + _position.LengthSquared());
            Size = r;
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex)
        {
            Vector2 p = transform.Mul(_position), r = new Vector2(Radius);
            aabb = new AABB(p - r, p + r);
        }

        public override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            return (point - transform.Mul(_position)).LengthSquared() <= Radius * Radius;
        }
    }

    /// <summary>A convex polygon (a non-convex outline is replaced by its convex hull).</summary>
    public class PolygonShape : Shape
    {
        internal Vector2[] V = new Vector2[0], N = new Vector2[0];
        private Vertices _vertices = new Vertices();

        public PolygonShape(float density) : base(density)
        {
            ShapeType = ShapeType.Polygon;
        }

        public PolygonShape(Vertices vertices, float density) : this(density)
        {
            Set(vertices);
        }

        public Vertices Vertices { get { return _vertices; } }

        public void Set(Vertices input)
        {
            // Any number of points is accepted here, including fewer than three. Farseer asserts a
            // count between three and its maximum polygon vertex count.
            V = Hull(input);
            int n = V.Length;
            N = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                Vector2 e = V[(i + 1) % n] - V[i];
                Vector2 nn = new Vector2(e.Y, -e.X);
                N[i] = nn.LengthSquared() > 0 ? Vector2.Normalize(nn) : new Vector2(0, 1);
            }
            _vertices = new Vertices(V);
            ComputeProps();
        }

        public void SetAsBox(float halfWidth, float halfHeight)
        {
            SetAsBox(halfWidth, halfHeight, Vector2.Zero, 0);
        }

        public void SetAsBox(float halfWidth, float halfHeight, Vector2 center, float angle)
        {
            var xf = new Transform(center, angle);
            var v = new Vertices(4);
            v.Add(xf.Mul(new Vector2(-halfWidth, -halfHeight)));
            v.Add(xf.Mul(new Vector2(halfWidth, -halfHeight)));
            v.Add(xf.Mul(new Vector2(halfWidth, halfHeight)));
            v.Add(xf.Mul(new Vector2(-halfWidth, halfHeight)));
            Set(v);
        }

        // Monotone-chain hull, counter-clockwise in the x-right/y-up sense (positive area).
        private static Vector2[] Hull(Vertices input)
        {
            var p = input.ToArray();
            Array.Sort(p, (a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            int n = p.Length, k = 0;
            if (n < 3) return p;
            var h = new Vector2[2 * n];
            for (int i = 0; i < n; i++)
            {
                while (k >= 2 && Cross(h[k - 1] - h[k - 2], p[i] - h[k - 2]) <= 0) k--;
                h[k++] = p[i];
            }
            for (int i = n - 2, lo = k + 1; i >= 0; i--)
            {
                while (k >= lo && Cross(h[k - 1] - h[k - 2], p[i] - h[k - 2]) <= 0) k--;
                h[k++] = p[i];
            }
            Array.Resize(ref h, Math.Max(k - 1, 0));
            return h;
        }

        private static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }

        private void ComputeProps()
        {
            float area = 0, inertia = 0;
            Vector2 c = Vector2.Zero;
            int n = V.Length;
            for (int i = 0; i < n; i++)
            {
                // triangle (origin, v1, v2)
                Vector2 e1 = V[i], e2 = V[(i + 1) % n];
                float d = Cross(e1, e2);
                area += 0.5f * d;
                c += (0.5f * d / 3f) * (e1 + e2);
                inertia += d / 12f * (Vector2.Dot(e1, e1) + Vector2.Dot(e1, e2) + Vector2.Dot(e2, e2));
            }
            Area = Math.Max(area, 0);
            Centroid = area > 1e-12f ? c / area : (n > 0 ? V[0] : Vector2.Zero);
            Inertia = Math.Max(inertia, 0);
            float size = float.MaxValue;
            for (int i = 0; i < n; i++) size = Math.Min(size, Math.Abs(Vector2.Dot(N[i], V[i] - Centroid)));
            Size = n >= 3 ? Math.Max(size, 1e-6f) : 1e-6f;
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex)
        {
            if (V.Length == 0) { aabb = new AABB(transform.Position, transform.Position); return; }
            Vector2 lo = transform.Mul(V[0]), hi = lo;
            for (int i = 1; i < V.Length; i++)
            {
                Vector2 p = transform.Mul(V[i]);
                lo = Vector2.Min(lo, p);
                hi = Vector2.Max(hi, p);
            }
            aabb = new AABB(lo, hi);
        }

        public override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            if (V.Length < 3) return false;
            Vector2 p = transform.MulT(point);
            for (int i = 0; i < V.Length; i++)
                if (Vector2.Dot(N[i], p - V[i]) > 0) return false;
            return true;
        }
    }
}
