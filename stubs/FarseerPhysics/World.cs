// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    /// <summary>Holds bodies, joints and contacts and advances them (sequential impulses).</summary>
    public class World
    {
        private const int VelocityIterations = 8, PositionIterations = 3;
        private const float Baumgarte = 0.2f;

        private readonly List<Body> _bodies = new List<Body>();
        private readonly List<Joint> _joints = new List<Joint>();
        private readonly List<Contact> _contacts = new List<Contact>();
        private readonly Dictionary<long, Contact> _map = new Dictionary<long, Contact>();
        private readonly List<Contact> _work = new List<Contact>(), _solid = new List<Contact>();
        private readonly List<Joint> _active = new List<Joint>();
        private readonly List<Body> _moving = new List<Body>();
        private Fixture[] _proxies = new Fixture[64];
        private readonly Vector2[] _pts = new Vector2[2];
        private readonly float[] _seps = new float[2];
        private readonly int[] _ids = new int[2];
        private int _stampNow;
        private static readonly Comparison<Fixture> ByLowerX = (a, b) => a.Box.LowerBound.X.CompareTo(b.Box.LowerBound.X);
        private static readonly IComparer<Fixture> ByLowerXComparer = Comparer<Fixture>.Create(ByLowerX);

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public Vector2 Gravity { get; set; }
        public List<Body> BodyList { get { return _bodies; } }
        public List<Joint> JointList { get { return _joints; } }

        /// <summary>Current fixture pairs. Clear() just forgets them (they are found again, as new, next step).</summary>
        public List<Contact> ContactList { get { return _contacts; } }

        // ---- bodies and joints ----
        internal void AddBody(Body b)
        {
            b.InWorld = true;
            _bodies.Add(b);
        }

        /// <summary>Removes the body, its joints and its contacts (touching ones report OnSeparation).</summary>
        public void RemoveBody(Body body)
        {
            // The body leaves the world at once here, even when called from a handler during a
            // step; Farseer queues the removal and carries it out at the start of the next Step.
            if (body == null || body.World != this || !body.InWorld) return;
            for (JointEdge e = body.Joints; e != null;)
            {
                JointEdge next = e.Next;
                RemoveJoint(e.Joint);
                e = next;
            }
            body.InWorld = false;
            _bodies.Remove(body);
            EndContacts(body);
        }

        /// <summary>Adds a joint; adding one already in the world does nothing.</summary>
        public void AddJoint(Joint joint)
        {
            // Joints join and leave at once here; Farseer queues added and removed joints until
            // the next Step.
            if (joint == null || joint.World == this) return;
            joint.World = this;
            _joints.Add(joint);
            Link(joint.BodyA, joint.EdgeA, joint, joint.BodyB);
            if (joint.BodyB != null) Link(joint.BodyB, joint.EdgeB, joint, joint.BodyA);
            joint.ResetImpulses();
        }

        /// <summary>Removes a joint; removing one not in the world does nothing.</summary>
        public void RemoveJoint(Joint joint)
        {
            if (joint == null || joint.World != this) return;
            joint.World = null;
            _joints.Remove(joint);
            Unlink(joint.BodyA, joint.EdgeA);
            if (joint.BodyB != null) Unlink(joint.BodyB, joint.EdgeB);
        }

        private static void Link(Body b, JointEdge e, Joint j, Body other)
        {
            e.Joint = j; e.Other = other; e.Prev = null; e.Next = b.Joints;
            if (b.Joints != null) b.Joints.Prev = e;
            b.Joints = e;
        }

        private static void Unlink(Body b, JointEdge e)
        {
            if (e.Prev != null) e.Prev.Next = e.Next;
            if (e.Next != null) e.Next.Prev = e.Prev;
            if (b.Joints == e) b.Joints = e.Next;
        }

        /// <summary>The first fixture of an enabled body containing the point, or null.</summary>
        public Fixture TestPoint(Vector2 point)
        {
            for (int i = 0; i < _bodies.Count; i++)
            {
                Body b = _bodies[i];
                if (!b.Enabled) continue;
                foreach (Fixture f in b.FixtureList)
                    if (f.Shape.TestPoint(ref b.Xf, ref point)) return f;
            }
            return null;
        }

        // ---- contacts ----
        private static long Key(Fixture a, Fixture b)
        {
            int lo = Math.Min(a.Id, b.Id), hi = Math.Max(a.Id, b.Id);
            return ((long)lo << 32) | (uint)hi;
        }

        internal static bool ShouldCollide(Fixture fa, Fixture fb)
        {
            Body a = fa.Body, b = fb.Body;
            if (a == b || !a.Active || !b.Active || a.World != b.World) return false;
            if (!a.IsDynamic && !b.IsDynamic) return false;
            // Only the category masks filter pairs here; Farseer also filters by the fixtures'
            // CollisionGroup.
            if ((fa.CollisionCategories & fb.CollidesWith) == 0 || (fb.CollisionCategories & fa.CollidesWith) == 0) return false;
            if (a.Ignores != null && a.Ignores.Contains(b)) return false;
            if (b.Ignores != null && b.Ignores.Contains(a)) return false;
            for (JointEdge e = a.Joints; e != null; e = e.Next)
                if (e.Other == b && e.Joint.Enabled && !e.Joint.CollideConnected) return false;
            return true;
        }

        // Ends every contact of a body (disabled or removed).
        internal void EndContacts(Body b)
        {
            var ended = _contacts.FindAll(c => c.FixtureA.Body == b || c.FixtureB.Body == b);
            if (ended.Count == 0) return;
            _contacts.RemoveAll(c => c.FixtureA.Body == b || c.FixtureB.Body == b);
            foreach (Contact c in ended) Destroy(c);
        }

        private static void Destroy(Contact c)
        {
            if (c.Destroyed) return;
            c.Destroyed = true;
            if (c.Touching)
            {
                c.Touching = false;
                FireSeparation(c);
            }
        }

        private static void FireSeparation(Contact c)
        {
            Fixture fa = c.FixtureA, fb = c.FixtureB;
            OnSeparationEventHandler h = fa.OnSeparation;
            if (h != null) h(fa, fb);
            h = fb.OnSeparation;
            if (h != null) h(fb, fa);
        }

        private void UpdateContacts()
        {
            // Broad phase: sort boxes on x and sweep.
            int n = 0;
            for (int i = 0; i < _bodies.Count; i++)
            {
                Body b = _bodies[i];
                if (!b.Active) continue;
                foreach (Fixture f in b.FixtureList)
                {
                    f.Shape.ComputeAABB(out f.Box, ref b.Xf, 0);
                    if (n == _proxies.Length) Array.Resize(ref _proxies, n * 2);
                    _proxies[n++] = f;
                }
            }
            Array.Sort(_proxies, 0, n, ByLowerXComparer);

            _map.Clear();
            foreach (Contact c in _contacts) _map[Key(c.FixtureA, c.FixtureB)] = c;
            int stamp = ++_stampNow;
            for (int i = 0; i < n; i++)
            {
                Fixture fa = _proxies[i];
                for (int j = i + 1; j < n && _proxies[j].Box.LowerBound.X <= fa.Box.UpperBound.X; j++)
                {
                    Fixture fb = _proxies[j];
                    if (fa.Box.LowerBound.Y > fb.Box.UpperBound.Y || fb.Box.LowerBound.Y > fa.Box.UpperBound.Y) continue;
                    if (!fa.Body.IsDynamic && !fb.Body.IsDynamic) continue;
                    if (!ShouldCollide(fa, fb)) continue;
                    long key = Key(fa, fb);
                    Contact c;
                    if (!_map.TryGetValue(key, out c))
                    {
                        c = new Contact(fa, fb);
                        _map[key] = c;
                        _contacts.Add(c);
                    }
                    c.Stamp = stamp;
                }
            }
            Array.Clear(_proxies, 0, n);

            // Pairs no longer overlapping (or no longer allowed) end.
            _work.Clear();
            foreach (Contact c in _contacts) if (c.Stamp != stamp) _work.Add(c);
            if (_work.Count > 0)
            {
                _contacts.RemoveAll(c => c.Stamp != stamp);
                foreach (Contact c in _work) Destroy(c);
            }

            // Narrow phase and events. Handlers may change anything, so work on a copy.
            _work.Clear();
            _work.AddRange(_contacts);
            foreach (Contact c in _work)
            {
                if (c.Destroyed) continue;
                if (!ShouldCollide(c.FixtureA, c.FixtureB))
                {
                    _contacts.Remove(c);
                    Destroy(c);
                    continue;
                }
                UpdateContact(c);
            }
            _work.Clear();
        }

        private void UpdateContact(Contact c)
        {
            Fixture fa = c.FixtureA, fb = c.FixtureB;
            Body a = fa.Body, b = fb.Body;
            Vector2 normal;
            int cnt = Shape.Collide(fa.Shape, ref a.Xf, fb.Shape, ref b.Xf, out normal, _pts, _seps, _ids);
            bool touching = cnt > 0, was = c.Touching;
            c.Enabled = true;

            // Keep the manifold, carrying impulses over by point id (warm start).
            float n0 = 0, t0 = 0, n1 = 0, t1 = 0;
            int id0 = int.MinValue, id1 = int.MinValue;
            if (c.Count > 0) { id0 = c.Points[0].Id; n0 = c.Points[0].Ni; t0 = c.Points[0].Ti; }
            if (c.Count > 1) { id1 = c.Points[1].Id; n1 = c.Points[1].Ni; t1 = c.Points[1].Ti; }
            c.Count = cnt;
            c.Normal = normal;
            for (int k = 0; k < cnt; k++)
            {
                c.Points[k].P = _pts[k];
                c.Points[k].Sep = _seps[k];
                c.Points[k].Id = _ids[k];
                if (_ids[k] == id0) { c.Points[k].Ni = n0; c.Points[k].Ti = t0; }
                else if (_ids[k] == id1) { c.Points[k].Ni = n1; c.Points[k].Ti = t1; }
                else { c.Points[k].Ni = 0; c.Points[k].Ti = 0; }
            }
            c.Fric = (float)Math.Sqrt(Math.Max(fa.Friction * fb.Friction, 0));
            c.Rest = Math.Max(fa.Restitution, fb.Restitution);

            if (touching && !was)
            {
                // Begin: the fixture holding the handler comes first. Any false = pass through,
                // not touching, so it is reported again next step.
                bool ok = true;
                OnCollisionEventHandler h = fa.OnCollision;
                if (h != null) ok &= h(fa, fb, c);
                if (!c.Destroyed)
                {
                    h = fb.OnCollision;
                    if (h != null) ok &= h(fb, fa, c);
                }
                if (c.Destroyed) return;
                if (ok) c.Touching = true;
                else c.Enabled = false;
            }
            else if (!touching && was)
            {
                c.Touching = false;
                FireSeparation(c);
            }
        }

        // ---- step ----
        public void Step(float dt)
        {
            if (dt <= 0) return;
            UpdateContacts();
            // The step is discrete only. Unlike Farseer, bodies never sleep and there is no
            // time-of-impact pass, so a fast body can pass through a thin one within a single
            // step.
            Solve(dt);
        }

        private void Solve(float dt)
        {
            Vector2 g = Gravity;
            _moving.Clear();
            foreach (Body b in _bodies)
            {
                if (!b.Active || b.BodyType == BodyType.Static) continue;
                _moving.Add(b);
                if (!b.IsDynamic) continue;
                if (!b.IgnoreGravity) b.V += dt * g;
                b.V += dt * b.InvMass * b.Force;
                b.W += dt * b.InvI * b.Torque;
                if (b.LinearDamping > 0) b.V *= 1 / (1 + dt * b.LinearDamping);
                if (b.AngularDamping > 0) b.W *= 1 / (1 + dt * b.AngularDamping);
            }

            _solid.Clear();
            foreach (Contact c in _contacts)
            {
                if (!c.Touching || !c.Enabled || c.Count == 0 || c.FixtureA.IsSensor || c.FixtureB.IsSensor) continue;
                Body a = c.FixtureA.Body, b = c.FixtureB.Body;
                if (!a.Active || !b.Active || (!a.IsDynamic && !b.IsDynamic)) continue;
                _solid.Add(c);
            }
            float threshold = Math.Max(2 * g.Length() * dt, 1e-3f);
            foreach (Contact c in _solid) InitContact(c, threshold);

            _active.Clear();
            foreach (Joint j in _joints) if (j.Active) _active.Add(j);
            foreach (Joint j in _active) j.InitVelocity(dt);

            for (int it = 0; it < VelocityIterations; it++)
            {
                foreach (Joint j in _active) j.SolveVelocity(dt);
                foreach (Contact c in _solid) SolveContact(c);
            }

            foreach (Body b in _moving)
            {
                b.Center += dt * b.V;
                b.Angle += dt * b.W;
                b.SyncFromCenter();
            }

            for (int it = 0; it < PositionIterations; it++)
            {
                foreach (Contact c in _solid) CorrectContact(c);
                foreach (Joint j in _active) j.SolvePosition();
            }

            foreach (Body b in _bodies) { b.Force = Vector2.Zero; b.Torque = 0; }
        }

        private static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        private static Vector2 Cross(float w, Vector2 r) { return new Vector2(-w * r.Y, w * r.X); }

        private static void InitContact(Contact c, float threshold)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            Vector2 n = c.Normal, t = new Vector2(n.Y, -n.X);
            for (int k = 0; k < c.Count; k++)
            {
                Contact.Pt p = c.Points[k];
                p.RA = p.P - a.Center;
                p.RB = p.P - b.Center;
                float rna = Cross(p.RA, n), rnb = Cross(p.RB, n), rta = Cross(p.RA, t), rtb = Cross(p.RB, t);
                float kn = a.InvMass + b.InvMass + a.InvI * rna * rna + b.InvI * rnb * rnb;
                float kt = a.InvMass + b.InvMass + a.InvI * rta * rta + b.InvI * rtb * rtb;
                p.NMass = kn > 0 ? 1 / kn : 0;
                p.TMass = kt > 0 ? 1 / kt : 0;
                float vn = Vector2.Dot(b.V + Cross(b.W, p.RB) - a.V - Cross(a.W, p.RA), n);
                p.Bias = vn < -threshold ? -c.Rest * vn : 0;
                // warm start
                Vector2 imp = p.Ni * n + p.Ti * t;
                a.V -= a.InvMass * imp; a.W -= a.InvI * Cross(p.RA, imp);
                b.V += b.InvMass * imp; b.W += b.InvI * Cross(p.RB, imp);
                c.Points[k] = p;
            }
        }

        private static void SolveContact(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            Vector2 n = c.Normal, t = new Vector2(n.Y, -n.X);
            Contact.Pt[] pts = c.Points;
            for (int k = 0; k < c.Count; k++)
            {
                Vector2 dv = b.V + Cross(b.W, pts[k].RB) - a.V - Cross(a.W, pts[k].RA);
                float l = -pts[k].TMass * Vector2.Dot(dv, t);
                float max = c.Fric * pts[k].Ni;
                float nt = MathHelper.Clamp(pts[k].Ti + l, -max, max);
                l = nt - pts[k].Ti; pts[k].Ti = nt;
                Vector2 imp = l * t;
                a.V -= a.InvMass * imp; a.W -= a.InvI * Cross(pts[k].RA, imp);
                b.V += b.InvMass * imp; b.W += b.InvI * Cross(pts[k].RB, imp);
            }
            for (int k = 0; k < c.Count; k++)
            {
                Vector2 dv = b.V + Cross(b.W, pts[k].RB) - a.V - Cross(a.W, pts[k].RA);
                float l = -pts[k].NMass * (Vector2.Dot(dv, n) - pts[k].Bias);
                float nn = Math.Max(pts[k].Ni + l, 0);
                l = nn - pts[k].Ni; pts[k].Ni = nn;
                Vector2 imp = l * n;
                a.V -= a.InvMass * imp; a.W -= a.InvI * Cross(pts[k].RA, imp);
                b.V += b.InvMass * imp; b.W += b.InvI * Cross(pts[k].RB, imp);
            }
        }

        // Pushes overlapping shapes apart directly (a few passes after moving).
        private void CorrectContact(Contact c)
        {
            Fixture fa = c.FixtureA, fb = c.FixtureB;
            Body a = fa.Body, b = fb.Body;
            Vector2 n;
            int cnt = Shape.Collide(fa.Shape, ref a.Xf, fb.Shape, ref b.Xf, out n, _pts, _seps, _ids);
            float size = Math.Min(fa.Shape.Size, fb.Shape.Size);
            float slop = 0.02f * size, maxCorr = 0.2f * size;
            for (int k = 0; k < cnt; k++)
            {
                float corr = MathHelper.Clamp(Baumgarte * (_seps[k] + slop), -maxCorr, 0);
                if (corr >= 0) continue;
                Vector2 ra = _pts[k] - a.Center, rb = _pts[k] - b.Center;
                float rna = Cross(ra, n), rnb = Cross(rb, n);
                float kk = a.InvMass + b.InvMass + a.InvI * rna * rna + b.InvI * rnb * rnb;
                if (kk <= 0) continue;
                Vector2 imp = (-corr / kk) * n;
                a.Center -= a.InvMass * imp; a.Angle -= a.InvI * Cross(ra, imp); a.SyncFromCenter();
                b.Center += b.InvMass * imp; b.Angle += b.InvI * Cross(rb, imp); b.SyncFromCenter();
            }
        }
    }
}
