// A plain stand-in for the Farseer Physics engine, written for this project.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum Category
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1, Cat2 = 2, Cat3 = 4, Cat4 = 8, Cat5 = 16, Cat6 = 32, Cat7 = 64, Cat8 = 128,
        Cat9 = 256, Cat10 = 512, Cat11 = 1024, Cat12 = 2048, Cat13 = 4096, Cat14 = 8192,
        Cat15 = 16384, Cat16 = 32768, Cat17 = 65536, Cat18 = 131072, Cat19 = 262144,
        Cat20 = 524288, Cat21 = 1048576, Cat22 = 2097152, Cat23 = 4194304, Cat24 = 8388608,
        Cat25 = 16777216, Cat26 = 33554432, Cat27 = 67108864, Cat28 = 134217728,
        Cat29 = 268435456, Cat30 = 536870912, Cat31 = 1073741824
    }

    public enum BodyType { Static, Kinematic, Dynamic }

    /// <summary>Begin-touch handler; fixtureA is the fixture holding the handler. Return false to
    /// make the pair pass through (and be reported again next step while overlapping).</summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>End-touch handler; fixtureA is the fixture holding the handler.</summary>
    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>A shape attached to a body, with material and filtering data.</summary>
    public class Fixture
    {
        private static int _nextId;
        internal readonly int Id;
        internal AABB Box;

        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;

        public Fixture(Body body, Shape shape) : this(body, shape, null) { }

        public Fixture(Body body, Shape shape, object userData)
        {
            Id = ++_nextId;
            Body = body;
            Shape = shape;
            UserData = userData;
            Friction = 0.2f;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
            body.AddFixture(this);
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public object UserData { get; set; }
        public bool IsSensor { get; set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        public Category CollisionCategories { get; set; }
        public Category CollidesWith { get; set; }

        public bool TestPoint(ref Vector2 point)
        {
            Transform xf;
            Body.GetTransform(out xf);
            return Shape.TestPoint(ref xf, ref point);
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>A pair of fixtures whose boxes overlap; touching when the shapes overlap.</summary>
    public class Contact
    {
        internal struct Pt
        {
            public Vector2 P, RA, RB;
            public float Sep, Ni, Ti, NMass, TMass, Bias;
            public int Id;
        }

        internal bool Touching, Destroyed;
        internal int Count, Stamp;
        internal Vector2 Normal;
        internal Pt[] Points = new Pt[2];
        internal float Fric, Rest;

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
            Enabled = true;
        }

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }

        /// <summary>Set false (e.g. in a handler) to skip the response for this step.</summary>
        public bool Enabled { get; set; }

        public bool IsTouching() { return Touching; }
    }
}
