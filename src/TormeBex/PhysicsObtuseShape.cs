/*
 * Describes one polygon shape for a physics scene: its outline points plus collision group,
 * colour, mass, sensor and dynamic flags, bounciness and a depth value. It loads and saves those
 * fields in one fixed binary order. It builds a PhysicalRepresentation from the outline and
 * physical settings, and a GeneratedSprite from the outline and colour. Center and Scale give the
 * middle and size of the outline's axis-aligned bounding box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PhysicsHandler;

namespace TormeBex
{
    public class PhysicsObtuseShape
    {
        public List<Vector2> m_points;
        public int CollisionGroup;
        public float Mass;
        public Vector4 Color;
        public bool Sensor;
        public bool Dynamic;
        public float Bounce;

        /// <summary>
        /// A shape made with the default constructor gets a random value from RandomGenConst, while
        /// a loaded shape keeps its saved value.
        /// </summary>
        public float Depth;

        public PhysicsObtuseShape()
        {
            m_points = new List<Vector2>();
            Color = new Microsoft.Xna.Framework.Vector4(1,1,1,1);
            Sensor = false;
            CollisionGroup = 1;
            Bounce = 0;
            Dynamic = true;
            Mass = 1;
            Depth = RandomGenConst.GetRand(0, 1f);
        }

        public void AddPoint(Vector2 v)
        {
            m_points.Add(v);
        }

        /// <summary>
        /// Reads the layout Save writes: point count, point pairs, group, RGBA colour, mass,
        /// sensor, dynamic, bounce and depth. Only the points are multiplied by scale, so mass and
        /// the other values load unchanged.
        /// </summary>
        public PhysicsObtuseShape(System.IO.BinaryReader reader, float scale)
        {
            int num = reader.ReadInt32();
            m_points = new List<Vector2>();
            for (int i = 0; i < num; i++)
            {
                m_points.Add(scale*new Vector2(reader.ReadSingle(), reader.ReadSingle()));
            }

            CollisionGroup = reader.ReadInt32();
            Color = new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            Mass = reader.ReadSingle();
            Sensor = reader.ReadBoolean();
            Dynamic = reader.ReadBoolean();
            Bounce = reader.ReadSingle();
            Depth = reader.ReadSingle();
        }

        /// <summary>
        /// The field order must stay in step with the reading constructor, because the stream has
        /// no tags or lengths beyond the point count.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(m_points.Count);
            for (int i = 0; i < m_points.Count; i++)
            {
                writer.Write(m_points[i].X);
                writer.Write(m_points[i].Y);
            }
            writer.Write(CollisionGroup);
            writer.Write(Color.X);
            writer.Write(Color.Y);
            writer.Write(Color.Z);
            writer.Write(Color.W);
            writer.Write(Mass);
            writer.Write(Sensor);
            writer.Write(Dynamic);
            writer.Write(Bounce);
            writer.Write(Depth);
        }

        public PhysicalRepresentation GenerateObject()
        {
            // The body is built from the outline with category Cat1. Static is set to the inverse
            // of Dynamic, so a saved Dynamic of false gives a static body.
            PhysicalRepresentation new_body = PhysicsObjectManager.CreatePhysicalRepresentation(m_points,new Vector2(),FarseerPhysics.Dynamics.Category.Cat1,true);
            new_body.Mass = Mass;
            new_body.Static = !Dynamic;
            new_body.Sensor = Sensor;
            new_body.Bounciness = Bounce;
            return new_body;
        }

        public GeneratedSprite GenerateSprite()
        {
            // The sprite is rasterized from the same points, so its texture covers the outline's
            // bounding box rounded outward to whole pixels.
            return new GeneratedSprite(m_points,"name",Color);
        }

        public Vector2 Center
        {
            get
            {
                // Center and Scale both need at least one point and use the bounding box, not the
                // polygon's centroid; for (0,0), (4,0) and (0,2), Center is (2,1) and Scale is
                // (4,2).
                Vector2 a = m_points[0];
                Vector2 b = m_points[0];
                for (int i = 0; i < m_points.Count; i++)
                {
                    if (a.X > m_points[i].X)
                    {
                        a.X = m_points[i].X;
                    }
                    if (a.Y > m_points[i].Y)
                    {
                        a.Y = m_points[i].Y;
                    }
                    if (b.X < m_points[i].X)
                    {
                        b.X = m_points[i].X;
                    }
                    if (b.Y < m_points[i].Y)
                    {
                        b.Y = m_points[i].Y;
                    }
                }
                return (b + a) / 2.0f;
            }
        }

        public Vector2 Scale
        {
            get
            {
                Vector2 a = m_points[0];
                Vector2 b = m_points[0];
                for (int i = 0; i < m_points.Count; i++)
                {
                    if (a.X > m_points[i].X)
                    {
                        a.X = m_points[i].X;
                    }
                    if (a.Y > m_points[i].Y)
                    {
                        a.Y = m_points[i].Y;
                    }
                    if (b.X < m_points[i].X)
                    {
                        b.X = m_points[i].X;
                    }
                    if (b.Y < m_points[i].Y)
                    {
                        b.Y = m_points[i].Y;
                    }
                }
                // The width and height of the box; a single point, or points all on one line,
                // gives zero in at least one axis.
                return b - a;
            }
        }
    }
}
