// A plain stand-in for the Farseer Physics engine, written for this project.
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Factories
{
    public static class JointFactory
    {
        /// <summary>A revolute joint (not added to a world) pinning bodyB's local point
        /// localAnchorB to the same world point on bodyA.</summary>
        public static RevoluteJoint CreateRevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorB)
        {
            Vector2 localAnchorA = bodyA.GetLocalPoint(bodyB.GetWorldPoint(localAnchorB));
            return new RevoluteJoint(bodyA, bodyB, localAnchorA, localAnchorB);
        }

        /// <summary>As above, and adds the joint to the world.</summary>
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            RevoluteJoint joint = CreateRevoluteJoint(bodyA, bodyB, anchor);
            world.AddJoint(joint);
            return joint;
        }
    }

    public static class BodyFactory
    {
        public static Body CreateBody(World world)
        {
            return new Body(world);
        }

        public static Body CreateBody(World world, Vector2 position)
        {
            Body body = new Body(world);
            body.Position = position;
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density, Vector2 position)
        {
            Body body = CreateBody(world, position);
            FixtureFactory.AttachCircle(radius, density, body);
            return body;
        }

        /// <summary>
        /// Zero or negative sizes are accepted here. Farseer throws ArgumentOutOfRangeException for
        /// them.
        /// </summary>
        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            Body body = CreateBody(world, position);
            FixtureFactory.AttachRectangle(width, height, density, Vector2.Zero, body);
            return body;
        }

        public static Body CreatePolygon(World world, Vertices vertices, float density, Vector2 position)
        {
            Body body = CreateBody(world, position);
            FixtureFactory.AttachPolygon(vertices, density, body);
            return body;
        }
    }

    public static class FixtureFactory
    {
        /// <summary>
        /// A zero or negative radius is accepted here. Farseer throws ArgumentOutOfRangeException
        /// for it.
        /// </summary>
        public static Fixture AttachCircle(float radius, float density, Body body)
        {
            return body.CreateFixture(new CircleShape(radius, density));
        }

        public static Fixture AttachRectangle(float width, float height, float density, Vector2 offset, Body body)
        {
            PolygonShape shape = new PolygonShape(density);
            shape.SetAsBox(width / 2, height / 2, offset, 0);
            return body.CreateFixture(shape);
        }

        public static Fixture AttachPolygon(Vertices vertices, float density, Body body)
        {
            return body.CreateFixture(new PolygonShape(vertices, density));
        }
    }
}
