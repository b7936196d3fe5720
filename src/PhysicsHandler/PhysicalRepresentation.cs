using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;

namespace PhysicsHandler
{
    /// <summary>
    /// One Farseer body with one fixture, seen in display units (pixels). Position is the body
    /// origin, which polygons keep as the origin of their points.
    /// </summary>
    public class PhysicalRepresentation
    {
        World m_world;
        Body m_body;

        /// <summary>
        /// A circle of the given radius centred at pos. moves = false gives a static body.
        /// </summary>
        public PhysicalRepresentation(World world, float radius, Vector2 pos, Category category, bool moves)
            : this(world, new CircleShape(radius / PhysicsObjectManager.CONVERSION, PhysicsObjectManager.DENSITY), pos, category, moves)
        {
        }

        /// <summary>
        /// A body at pos (display units) with one fixture of the given shape (simulation units).
        /// </summary>
        internal PhysicalRepresentation(World world, Shape shape, Vector2 pos, Category category, bool moves)
        {
            m_world = world;
            m_body = new Body(world);
            m_body.Position = pos / PhysicsObjectManager.CONVERSION;
            m_body.CreateFixture(shape);
            m_body.CollisionCategories = category;
            m_body.IsStatic = !moves;
        }

        /// <summary>
        /// Takes the body out of the world it was made in, with its joints and contacts.
        /// </summary>
        internal void Remove()
        {
            m_world.RemoveBody(m_body);
        }

        /// <summary>
        /// The Farseer body; every fixture's Body is this same object.
        /// </summary>
        public Body GetGeom()
        {
            return m_body;
        }

        /// <summary>
        /// The body's own fixture list (one fixture).
        /// </summary>
        public List<Fixture> GetFixtures()
        {
            return m_body.FixtureList;
        }

        public Vector2 Position
        {
            get { return m_body.Position * PhysicsObjectManager.CONVERSION; }
            set { m_body.Position = value / PhysicsObjectManager.CONVERSION; }
        }

        /// <summary>
        /// Radians, clockwise on screen.
        /// </summary>
        public float Rotation
        {
            get { return m_body.Rotation; }
            set { m_body.Rotation = value; }
        }

        /// <summary>
        /// Display units per second.
        /// </summary>
        public Vector2 Velocity
        {
            get { return m_body.LinearVelocity * PhysicsObjectManager.CONVERSION; }
            set { m_body.LinearVelocity = value / PhysicsObjectManager.CONVERSION; }
        }

        public bool Sensor
        {
            get { return m_body.IsSensor; }
            set { m_body.IsSensor = value; }
        }

        public bool Static
        {
            get { return m_body.IsStatic; }
            set { m_body.IsStatic = value; }
        }

        public bool Enabled
        {
            get { return m_body.Enabled; }
            set { m_body.Enabled = value; }
        }

        public Category CollisionCategory
        {
            get { return m_body.CollisionCategories; }
            set { m_body.CollisionCategories = value; }
        }

        public Category CollidesWith
        {
            get { return m_body.CollidesWith; }
            set { m_body.CollidesWith = value; }
        }

        /// <summary>
        /// Not converted; the inertia scales with it. New bodies have density 1 per square
        /// simulation unit.
        /// </summary>
        public float Mass
        {
            get { return m_body.Mass; }
            set { m_body.Mass = value; }
        }

        public float Bounciness
        {
            get { return m_body.Restitution; }
            set { m_body.Restitution = value; }
        }

        public float FrictionCoeff
        {
            get { return m_body.Friction; }
            set { m_body.Friction = value; }
        }

        /// <summary>
        /// Replaces the fixture's begin-contact handler; null removes it.
        /// </summary>
        public void SetCollisionHandler(OnCollisionEventHandler handler)
        {
            for (int i = 0; i < m_body.FixtureList.Count; i++)
            {
                m_body.FixtureList[i].OnCollision = handler;
            }
        }

        /// <summary>
        /// Replaces the fixture's end-contact handler; null removes it.
        /// </summary>
        public void SetSeparateHandler(OnSeparationEventHandler handler)
        {
            for (int i = 0; i < m_body.FixtureList.Count; i++)
            {
                m_body.FixtureList[i].OnSeparation = handler;
            }
        }

        /// <summary>
        /// An impulse in display units (mass times pixels per second) at the centre of mass.
        /// </summary>
        public void ApplyImpulse(Vector2 impulse)
        {
            m_body.ApplyLinearImpulse(impulse / PhysicsObjectManager.CONVERSION);
        }

        /// <summary>
        /// Fixes the other body to this one as they stand now: a revolute joint at the other's
        /// centre of mass with both angle limits at 0, added to the world. BodyA is this body.
        /// </summary>
        public Joint RigidAttach(PhysicalRepresentation other)
        {
            RevoluteJoint joint = JointFactory.CreateRevoluteJoint(m_world, m_body, other.m_body, other.m_body.LocalCenter);
            joint.SetLimits(0, 0);
            return joint;
        }

        /// <summary>
        /// A hinge at anchor (display units, world space), added to the world. BodyA is this body.
        /// </summary>
        public Joint RevoluteAttach(PhysicalRepresentation other, Vector2 anchor)
        {
            return JointFactory.CreateRevoluteJoint(m_world, m_body, other.m_body, other.m_body.GetLocalPoint(anchor / PhysicsObjectManager.CONVERSION));
        }
    }
}
