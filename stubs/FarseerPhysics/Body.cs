// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    /// <summary>A rigid body. Position is the body origin; the solver works on the mass centre.</summary>
    public class Body
    {
        internal World World;
        internal bool InWorld;
        internal Transform Xf;
        internal Vector2 Center, LocalCenterInternal, V, Force;
        internal float Angle, W, Torque, InvMass, InvI;
        private float _mass, _inertia;
        private BodyType _type = BodyType.Static;
        private bool _enabled = true, _fixedRotation;
        internal HashSet<Body> Ignores;
        internal JointEdge Joints;

        public Body(World world) : this(world, null) { }

        public Body(World world, object userData)
        {
            FixtureList = new List<Fixture>();
            UserData = userData;
            Xf.Set(Vector2.Zero, 0);
            World = world;
            world.AddBody(this);
        }

        public object UserData { get; set; }
        public List<Fixture> FixtureList { get; private set; }
        public JointEdge JointList { get { return Joints; } }
        public bool IgnoreGravity { get; set; }
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }

        internal bool IsDynamic { get { return _type == BodyType.Dynamic; } }
        internal bool Active { get { return InWorld && _enabled; } }

        public BodyType BodyType
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                if (_type == BodyType.Static) { V = Vector2.Zero; W = 0; }
                Force = Vector2.Zero; Torque = 0;
                UpdateInverse();
            }
        }

        public bool IsStatic
        {
            get { return _type == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        /// <summary>Disabled bodies neither move nor collide; their touching contacts end at once.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!value && InWorld) World.EndContacts(this);
            }
        }

        public bool FixedRotation
        {
            get { return _fixedRotation; }
            // Angular velocity is cleared only when rotation becomes fixed, and only the inverses
            // are refreshed. Farseer clears it on any change and recomputes the full mass data.
            set { _fixedRotation = value; if (value) W = 0; UpdateInverse(); }
        }

        public Vector2 Position
        {
            get { return Xf.Position; }
            set { SetTransform(value, Angle); }
        }

        public float Rotation
        {
            get { return Angle; }
            set { SetTransform(Xf.Position, value); }
        }

        public void SetTransform(Vector2 position, float rotation)
        {
            Angle = rotation;
            Xf.Set(position, rotation);
            Center = Xf.Mul(LocalCenterInternal);
        }

        public Vector2 LinearVelocity
        {
            get { return V; }
            set { if (_type != BodyType.Static) V = value; }
        }

        public float AngularVelocity
        {
            get { return W; }
            set { if (_type != BodyType.Static) W = value; }
        }

        /// <summary>Setting the mass scales the inertia too (same radius of gyration).</summary>
        public float Mass
        {
            get { return _mass; }
            set
            {
                // Values of zero or below are ignored and the inertia is scaled with the mass.
                // Farseer's setter instead turns a non-positive mass into 1 and leaves the inertia
                // unchanged.
                if (value <= 0 || float.IsNaN(value)) return;
                if (_mass > 0) _inertia *= value / _mass;
                _mass = value;
                UpdateInverse();
            }
        }

        /// <summary>Rotational inertia about the mass centre.</summary>
        public float Inertia
        {
            get { return _inertia; }
            set { if (value >= 0) { _inertia = value; UpdateInverse(); } }
        }

        public Vector2 LocalCenter { get { return LocalCenterInternal; } }
        public Vector2 WorldCenter { get { return Center; } }

        // ---- per-fixture settings ----
        public float Restitution
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Restitution : 0; }
            set { foreach (var f in FixtureList) f.Restitution = value; }
        }

        public float Friction
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Friction : 0; }
            set { foreach (var f in FixtureList) f.Friction = value; }
        }

        public bool IsSensor
        {
            get { return FixtureList.Count > 0 && FixtureList[0].IsSensor; }
            set { foreach (var f in FixtureList) f.IsSensor = value; }
        }

        public Category CollisionCategories
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].CollisionCategories : Category.Cat1; }
            set { foreach (var f in FixtureList) f.CollisionCategories = value; }
        }

        public Category CollidesWith
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].CollidesWith : Category.All; }
            set { foreach (var f in FixtureList) f.CollidesWith = value; }
        }

        public event OnCollisionEventHandler OnCollision
        {
            add { foreach (var f in FixtureList) f.OnCollision += value; }
            remove { foreach (var f in FixtureList) f.OnCollision -= value; }
        }

        public event OnSeparationEventHandler OnSeparation
        {
            add { foreach (var f in FixtureList) f.OnSeparation += value; }
            remove { foreach (var f in FixtureList) f.OnSeparation -= value; }
        }

        // ---- fixtures and mass ----
        public Fixture CreateFixture(Shape shape) { return new Fixture(this, shape, null); }

        public Fixture CreateFixture(Shape shape, object userData) { return new Fixture(this, shape, userData); }

        internal void AddFixture(Fixture f)
        {
            FixtureList.Add(f);
            ResetMassData();
        }

        /// <summary>Recomputes mass, centre and inertia from the fixtures' densities
        /// (mass 1 spread like density 1 when all densities are zero).</summary>
        public void ResetMassData()
        {
            float m = 0, i = 0, m1 = 0, i1 = 0;
            Vector2 c = Vector2.Zero, c1 = Vector2.Zero;
            foreach (var f in FixtureList)
            {
                Shape s = f.Shape;
                m += s.Density * s.Area; c += s.Density * s.Area * s.Centroid; i += s.Density * s.Inertia;
                m1 += s.Area; c1 += s.Area * s.Centroid; i1 += s.Inertia;
            }
            // With all densities zero, Farseer gives mass 1 with zero inertia and the centre at
            // the body origin. This stub instead spreads that unit mass over the shapes' areas, so
            // the centre and inertia can be non-zero.
            if (m <= 0)
            {
                // no density: unit mass with the shapes' spread
                if (m1 > 0) { c = c1 / m1; i = (i1 - m1 * c.LengthSquared()) / m1; }
                else { c = Vector2.Zero; i = 0; }
                m = 1;
            }
            else
            {
                c /= m;
                i -= m * c.LengthSquared();
            }
            _mass = m;
            _inertia = Math.Max(i, 0);
            LocalCenterInternal = c;
            Center = Xf.Mul(c);
            UpdateInverse();
        }

        private void UpdateInverse()
        {
            bool dyn = _type == BodyType.Dynamic;
            InvMass = dyn && _mass > 0 ? 1 / _mass : 0;
            InvI = dyn && !_fixedRotation && _inertia > 0 ? 1 / _inertia : 0;
        }

        // ---- forces ----
        public void ApplyLinearImpulse(Vector2 impulse)
        {
            if (_type == BodyType.Dynamic) V += InvMass * impulse;
        }

        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            if (_type != BodyType.Dynamic) return;
            V += InvMass * impulse;
            W += InvI * Cross(point - Center, impulse);
        }

        public void ApplyAngularImpulse(float impulse)
        {
            if (_type == BodyType.Dynamic) W += InvI * impulse;
        }

        public void ApplyForce(Vector2 force)
        {
            if (_type == BodyType.Dynamic) Force += force;
        }

        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (_type != BodyType.Dynamic) return;
            Force += force;
            Torque += Cross(point - Center, force);
        }

        public void ApplyTorque(float torque)
        {
            if (_type == BodyType.Dynamic) Torque += torque;
        }

        // ---- frames ----
        public Vector2 GetWorldPoint(Vector2 localPoint) { return Xf.Mul(localPoint); }
        public Vector2 GetLocalPoint(Vector2 worldPoint) { return Xf.MulT(worldPoint); }
        public Vector2 GetWorldVector(Vector2 localVector) { return Xf.Rot(localVector); }
        public Vector2 GetLocalVector(Vector2 worldVector) { return Xf.RotT(worldVector); }
        public void GetTransform(out Transform transform) { transform = Xf; }

        // ---- filtering ----
        public void IgnoreCollisionWith(Body other)
        {
            if (other == null || other == this) return;
            (Ignores ?? (Ignores = new HashSet<Body>())).Add(other);
            (other.Ignores ?? (other.Ignores = new HashSet<Body>())).Add(this);
        }

        public void RestoreCollisionWith(Body other)
        {
            if (other == null) return;
            if (Ignores != null) Ignores.Remove(other);
            if (other.Ignores != null) other.Ignores.Remove(this);
        }

        // Placed after the solver moved the mass centre.
        internal void SyncFromCenter()
        {
            if (_type == BodyType.Static) return;
            Xf.Set(Vector2.Zero, Angle);
            Xf.Position = Center - Xf.Rot(LocalCenterInternal);
        }

        internal static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
    }
}
