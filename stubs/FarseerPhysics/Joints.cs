// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>A node of a body's joint list.</summary>
    public class JointEdge
    {
        public Joint Joint;
        public JointEdge Next;
        public JointEdge Prev;
        public Body Other;
    }

    /// <summary>Base of all joints. Fixed joints have BodyB == null.</summary>
    public abstract class Joint
    {
        public Body BodyA;
        public Body BodyB;
        public bool Enabled = true;
        public bool CollideConnected;
        internal World World;
        internal JointEdge EdgeA = new JointEdge(), EdgeB = new JointEdge();

        protected Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
        }

        // Usable this step: enabled, bodies in the world and enabled, something can move.
        internal bool Active
        {
            get
            {
                if (!Enabled || BodyA == null || !BodyA.Active) return false;
                if (BodyB == null) return BodyA.IsDynamic;
                return BodyB.Active && (BodyA.IsDynamic || BodyB.IsDynamic);
            }
        }

        internal abstract void InitVelocity(float dt);
        internal abstract void SolveVelocity(float dt);
        internal virtual void SolvePosition() { }
        internal abstract void ResetImpulses();

        // ---- small helpers ----
        internal static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        internal static Vector2 Cross(float w, Vector2 r) { return new Vector2(-w * r.Y, w * r.X); }

        internal static Vector2 Solve22(float a11, float a12, float a22, Vector2 b)
        {
            float det = a11 * a22 - a12 * a12;
            if (Math.Abs(det) < 1e-20f) return Vector2.Zero;
            det = 1 / det;
            return new Vector2(det * (a22 * b.X - a12 * b.Y), det * (a11 * b.Y - a12 * b.X));
        }

        // Arm from the mass centre to a local anchor, in world orientation.
        internal static Vector2 Arm(Body b, Vector2 localAnchor) { return b.Xf.Rot(localAnchor - b.LocalCenterInternal); }

        internal static void Apply(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 p)
        {
            a.V -= a.InvMass * p; a.W -= a.InvI * Cross(ra, p);
            b.V += b.InvMass * p; b.W += b.InvI * Cross(rb, p);
        }

        internal static void ApplyPos(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 p)
        {
            a.Center -= a.InvMass * p; a.Angle -= a.InvI * Cross(ra, p); a.SyncFromCenter();
            b.Center += b.InvMass * p; b.Angle += b.InvI * Cross(rb, p); b.SyncFromCenter();
        }

        // 2x2 effective mass terms of a point constraint
        internal static void PointMass(Body a, Body b, Vector2 ra, Vector2 rb, out float k11, out float k12, out float k22)
        {
            float ma = a.InvMass, mb = b.InvMass, ia = a.InvI, ib = b.InvI;
            k11 = ma + mb + ia * ra.Y * ra.Y + ib * rb.Y * rb.Y;
            k12 = -ia * ra.X * ra.Y - ib * rb.X * rb.Y;
            k22 = ma + mb + ia * ra.X * ra.X + ib * rb.X * rb.X;
        }
    }

    /// <summary>Pins a point of BodyA to a point of BodyB; optional angle limits.</summary>
    public class RevoluteJoint : Joint
    {
        /// <summary>
        /// This joint has no motor here; Farseer's RevoluteJoint also offers MotorEnabled,
        /// MotorSpeed and MaxMotorTorque.
        /// </summary>
        public Vector2 LocalAnchorA;
        public Vector2 LocalAnchorB;
        public float ReferenceAngle;
        public bool LimitEnabled;
        private float _lower, _upper;
        private Vector2 _impulse, _ra, _rb;
        private float _lowerImp, _upperImp, _axialMass, _k11, _k12, _k22;

        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        /// <summary>Lower angle limit (radians); setting it turns the limit on.</summary>
        public float LowerLimit
        {
            get { return _lower; }
            // Farseer's setter only stores the angle and leaves LimitEnabled as it was; here it
            // also turns the limit on.
            set { _lower = value; LimitEnabled = true; }
        }

        /// <summary>Upper angle limit (radians); setting it turns the limit on.</summary>
        public float UpperLimit
        {
            get { return _upper; }
            set { _upper = value; LimitEnabled = true; }
        }

        public void SetLimits(float lower, float upper)
        {
            // In Farseer, SetLimits does not turn the limit on either; here it does.
            _lower = lower; _upper = upper; LimitEnabled = true;
        }

        public float JointAngle { get { return BodyB.Angle - BodyA.Angle - ReferenceAngle; } }
        public Vector2 WorldAnchorA { get { return BodyA.GetWorldPoint(LocalAnchorA); } }
        public Vector2 WorldAnchorB { get { return BodyB.GetWorldPoint(LocalAnchorB); } }

        internal override void ResetImpulses() { _impulse = Vector2.Zero; _lowerImp = _upperImp = 0; }

        internal override void InitVelocity(float dt)
        {
            Body a = BodyA, b = BodyB;
            _ra = Arm(a, LocalAnchorA); _rb = Arm(b, LocalAnchorB);
            PointMass(a, b, _ra, _rb, out _k11, out _k12, out _k22);
            float ii = a.InvI + b.InvI;
            _axialMass = ii > 0 ? 1 / ii : 0;
            if (!LimitEnabled || _axialMass == 0) _lowerImp = _upperImp = 0;
            // warm start
            float l = _lowerImp - _upperImp;
            Apply(a, b, _ra, _rb, _impulse);
            a.W -= a.InvI * l; b.W += b.InvI * l;
        }

        internal override void SolveVelocity(float dt)
        {
            Body a = BodyA, b = BodyB;
            if (LimitEnabled && _axialMass > 0)
            {
                float angle = JointAngle, invDt = 1 / dt;
                // lower: keep angle >= lower (speculative when still above it)
                float c = angle - _lower;
                float imp = -_axialMass * (b.W - a.W + Math.Max(c, 0) * invDt);
                float old = _lowerImp; _lowerImp = Math.Max(old + imp, 0); imp = _lowerImp - old;
                a.W -= a.InvI * imp; b.W += b.InvI * imp;
                // upper: keep angle <= upper
                c = _upper - angle;
                imp = -_axialMass * (a.W - b.W + Math.Max(c, 0) * invDt);
                old = _upperImp; _upperImp = Math.Max(old + imp, 0); imp = _upperImp - old;
                a.W += a.InvI * imp; b.W -= b.InvI * imp;
            }
            Vector2 cdot = b.V + Cross(b.W, _rb) - a.V - Cross(a.W, _ra);
            Vector2 p = Solve22(_k11, _k12, _k22, -cdot);
            _impulse += p;
            Apply(a, b, _ra, _rb, p);
        }

        internal override void SolvePosition()
        {
            Body a = BodyA, b = BodyB;
            if (LimitEnabled && _axialMass > 0)
            {
                float angle = JointAngle, c = 0;
                if (angle < _lower) c = angle - _lower;
                else if (angle > _upper) c = angle - _upper;
                if (c != 0)
                {
                    c = MathHelper.Clamp(c, -0.15f, 0.15f);
                    float imp = -_axialMass * c;
                    a.Angle -= a.InvI * imp; a.SyncFromCenter();
                    b.Angle += b.InvI * imp; b.SyncFromCenter();
                }
            }
            Vector2 ra = Arm(a, LocalAnchorA), rb = Arm(b, LocalAnchorB);
            Vector2 err = b.Center + rb - a.Center - ra;
            float k11, k12, k22;
            PointMass(a, b, ra, rb, out k11, out k12, out k22);
            ApplyPos(a, b, ra, rb, Solve22(k11, k12, k22, -err));
        }
    }

    /// <summary>Resists relative motion (linear up to MaxForce, angular up to MaxTorque).</summary>
    public class FrictionJoint : Joint
    {
        public Vector2 LocalAnchorA;
        public Vector2 LocalAnchorB;
        public float MaxForce;
        public float MaxTorque;
        private Vector2 _impulse, _ra, _rb;
        private float _angImp, _axialMass, _k11, _k12, _k22;

        public FrictionJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
        }

        public Vector2 WorldAnchorA { get { return BodyA.GetWorldPoint(LocalAnchorA); } }
        public Vector2 WorldAnchorB { get { return BodyB.GetWorldPoint(LocalAnchorB); } }

        internal override void ResetImpulses() { _impulse = Vector2.Zero; _angImp = 0; }

        internal override void InitVelocity(float dt)
        {
            Body a = BodyA, b = BodyB;
            _ra = Arm(a, LocalAnchorA); _rb = Arm(b, LocalAnchorB);
            PointMass(a, b, _ra, _rb, out _k11, out _k12, out _k22);
            float ii = a.InvI + b.InvI;
            _axialMass = ii > 0 ? 1 / ii : 0;
            Apply(a, b, _ra, _rb, _impulse);
            a.W -= a.InvI * _angImp; b.W += b.InvI * _angImp;
        }

        internal override void SolveVelocity(float dt)
        {
            Body a = BodyA, b = BodyB;
            float maxA = MaxTorque * dt;
            float imp = -_axialMass * (b.W - a.W);
            float old = _angImp; _angImp = MathHelper.Clamp(old + imp, -maxA, maxA); imp = _angImp - old;
            a.W -= a.InvI * imp; b.W += b.InvI * imp;

            if (MaxForce > 0)
            {
                Vector2 cdot = b.V + Cross(b.W, _rb) - a.V - Cross(a.W, _ra);
                Vector2 p = Solve22(_k11, _k12, _k22, -cdot);
                Vector2 oldP = _impulse;
                _impulse += p;
                float maxF = MaxForce * dt;
                if (_impulse.LengthSquared() > maxF * maxF) _impulse = Vector2.Normalize(_impulse) * maxF;
                Apply(a, b, _ra, _rb, _impulse - oldP);
            }
            else _impulse = Vector2.Zero;
        }
    }

    /// <summary>Holds a body's rotation near TargetAngle.</summary>
    public class FixedAngleJoint : Joint
    {
        public float TargetAngle;
        public float BiasFactor = 0.2f;
        public float MaxImpulse = float.MaxValue;
        public float Softness;
        private float _mass, _bias;

        public FixedAngleJoint(Body body) : base(body, null)
        {
            TargetAngle = body.Rotation;
        }

        public Vector2 WorldAnchorA { get { return BodyA.Position; } }

        internal override void ResetImpulses() { }

        internal override void InitVelocity(float dt)
        {
            float k = BodyA.InvI + Softness;
            _mass = k > 0 ? 1 / k : 0;
            _bias = BiasFactor / dt * (BodyA.Angle - TargetAngle);
        }

        internal override void SolveVelocity(float dt)
        {
            float imp = -_mass * (BodyA.W + _bias);
            if (MaxImpulse < float.MaxValue) imp = MathHelper.Clamp(imp, -MaxImpulse, MaxImpulse);
            BodyA.W += BodyA.InvI * imp;
        }
    }

    /// <summary>A soft spring pulling a point of the body towards WorldAnchorB.</summary>
    public class FixedMouseJoint : Joint
    {
        public Vector2 LocalAnchorA;
        /// <summary>
        /// MaxForce starts at 0 here, which caps the impulse at 0, so the joint pulls with no force
        /// until it is set; Farseer's constructor sets it to 1000 times the body's mass.
        /// </summary>
        public float MaxForce;
        public float Frequency = 5f;
        public float DampingRatio = 0.7f;
        private Vector2 _target, _impulse, _r, _bias;
        private float _gamma, _k11, _k12, _k22;

        public FixedMouseJoint(Body body, Vector2 worldAnchor) : base(body, null)
        {
            _target = worldAnchor;
            LocalAnchorA = body.GetLocalPoint(worldAnchor);
        }

        public Vector2 WorldAnchorA { get { return BodyA.GetWorldPoint(LocalAnchorA); } }

        /// <summary>The target point.</summary>
        public Vector2 WorldAnchorB
        {
            get { return _target; }
            set { _target = value; }
        }

        internal override void ResetImpulses() { _impulse = Vector2.Zero; }

        internal override void InitVelocity(float dt)
        {
            Body b = BodyA;
            float mass = b.InvMass > 0 ? 1 / b.InvMass : 0;
            float omega = MathHelper.TwoPi * Frequency;
            float d = 2 * mass * DampingRatio * omega, k = mass * omega * omega;
            _gamma = dt * (d + dt * k);
            _gamma = _gamma != 0 ? 1 / _gamma : 0;
            float beta = dt * k * _gamma;
            _r = Arm(b, LocalAnchorA);
            float m = b.InvMass, i = b.InvI;
            _k11 = m + i * _r.Y * _r.Y + _gamma;
            _k12 = -i * _r.X * _r.Y;
            _k22 = m + i * _r.X * _r.X + _gamma;
            _bias = beta * (b.Center + _r - _target);
            b.V += m * _impulse; b.W += i * Cross(_r, _impulse);
        }

        internal override void SolveVelocity(float dt)
        {
            Body b = BodyA;
            Vector2 cdot = b.V + Cross(b.W, _r);
            Vector2 p = Solve22(_k11, _k12, _k22, -(cdot + _bias + _gamma * _impulse));
            Vector2 old = _impulse;
            _impulse += p;
            float max = MaxForce * dt;
            if (_impulse.LengthSquared() > max * max) _impulse *= max / _impulse.Length();
            p = _impulse - old;
            b.V += b.InvMass * p; b.W += b.InvI * Cross(_r, p);
        }
    }
}
