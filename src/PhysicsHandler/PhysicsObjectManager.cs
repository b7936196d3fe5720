using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using GameComponents;

namespace PhysicsHandler
{
    /// <summary>
    /// Owns the one Farseer world the current screen uses and builds bodies in display units.
    /// </summary>
    public static class PhysicsObjectManager
    {
        /// <summary>
        /// Display units (pixels) per simulation unit (metre): a 200 px climber is 2 m tall.
        /// </summary>
        public const float CONVERSION = 100f;
        /// <summary>
        /// Density of every new fixture, per square simulation unit.
        /// </summary>
        internal const float DENSITY = 1f;
        /// <summary>
        /// Longest frame time stepped at once; a longer frame runs the world slower.
        /// </summary>
        const float MAX_FRAME = 0.1f;

        static World sm_world;
        static float sm_stepTime = 1f / 60f;
        static float sm_accumulator;

        /// <summary>
        /// Starts a new, empty world. gravityY is in display units per second squared (+Y is
        /// down); stepsPerSecond sets the fixed step of Update.
        /// </summary>
        public static void Initialize(float gravityY, float stepsPerSecond)
        {
            sm_world = new World(new Vector2(0, gravityY / CONVERSION));
            sm_stepTime = stepsPerSecond > 0 ? 1f / stepsPerSecond : 1f / 60f;
            sm_accumulator = 0;
        }

        public static World GetSimulation()
        {
            return sm_world;
        }

        /// <summary>
        /// Advances the world by the frame time times timeScale in fixed steps. Any frame with time
        /// to run takes at least one step, borrowing from the next frame, so contact handlers
        /// run on every such frame.
        /// </summary>
        public static void Update(TimeTracker gameTime, float timeScale)
        {
            float dt = Math.Min(gameTime.FractionOfSecond * timeScale, MAX_FRAME);
            if (sm_world == null || dt <= 0)
            {
                return;
            }
            sm_accumulator += dt;
            do
            {
                sm_world.Step(sm_stepTime);
                sm_accumulator -= sm_stepTime;
            }
            while (sm_accumulator >= sm_stepTime);
        }

        /// <summary>
        /// A circle of the given radius centred at pos.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(float radius, Vector2 pos, Category category, bool moves)
        {
            return new PhysicalRepresentation(sm_world, radius, pos, category, moves);
        }

        /// <summary>
        /// An axis-aligned box of the given full size centred at pos.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(Vector2 pos, Vector2 size, Category category, bool moves)
        {
            PolygonShape box = new PolygonShape(DENSITY);
            box.SetAsBox(size.X / 2 / CONVERSION, size.Y / 2 / CONVERSION);
            return new PhysicalRepresentation(sm_world, box, pos, category, moves);
        }

        /// <summary>
        /// A box filling the rectangle, with the body at its centre.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(Rectangle rect, Category category, bool moves)
        {
            return CreatePhysicalRepresentation(new Vector2(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f), new Vector2(rect.Width, rect.Height), category, moves);
        }

        /// <summary>
        /// A convex polygon whose points are relative to the body origin, placed at pos. The
        /// points are not re-centred, so moving Position moves the polygon with them.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(List<Vector2> points, Vector2 pos, Category category, bool moves)
        {
            Vertices verts = new Vertices(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                verts.Add(points[i] / CONVERSION);
            }
            return new PhysicalRepresentation(sm_world, new PolygonShape(verts, DENSITY), pos, category, moves);
        }

        /// <summary>
        /// Takes the body out of its world, with its joints and contacts. Repeats are harmless.
        /// </summary>
        public static void RemoveObject(PhysicalRepresentation obj)
        {
            obj.Remove();
        }
    }
}
