/*
 * Stores joint definitions between physics bodies in three parallel lists, reads and writes them
 * in a binary layout, and turns them into Farseer joints. Entry i uses m_type[i] and m_pos[i] plus
 * two body indices at m_bodies[2i] and m_bodies[2i+1], and AddJoint and RemoveAt keep that ratio.
 * GenerateObject looks the body indices up in a list the caller supplies, so that list must be in
 * the order the indices were recorded against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PhysicsHandler;
using FarseerPhysics.Dynamics.Joints;

namespace TormeBex
{
    public class PhysicsJoints
    {
        public List<int> m_type;
        /// <summary>
        /// Holds two entries per joint: the first body's index, then the second's.
        /// </summary>
        public List<int> m_bodies;
        public List<Vector2> m_pos;

        public PhysicsJoints()
        {
            m_type = new List<int>();
            m_bodies = new List<int>();
            m_pos = new List<Vector2>();
        }

        public void AddJoint(int type, int body1, int body2, Vector2 pos)
        {
            m_type.Add(type);
            m_bodies.Add(body1);
            m_bodies.Add(body2);
            m_pos.Add(pos);
        }

        public void RemoveAt(int index)
        {
            m_type.RemoveAt(index);
            // The higher entry is removed first so that 2*index still points at the first body;
            // for index 1 this drops entry 3, then entry 2.
            m_bodies.RemoveAt(2*index+1);
            m_bodies.RemoveAt(2*index);
            m_pos.RemoveAt(index);
        }

        /// <summary>
        /// The layout is a leading count, then type, body1, body2, X and Y for each joint; the
        /// reading constructor expects this same order.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(m_type.Count);
            for (int i = 0; i < m_type.Count; i++)
            {
                writer.Write(m_type[i]);
                writer.Write(m_bodies[2 * i]);
                writer.Write(m_bodies[2 * i + 1]);
                writer.Write(m_pos[i].X);
                writer.Write(m_pos[i].Y);
            }
        }

        public PhysicsJoints(System.IO.BinaryReader reader, float scale)
        {
            m_type = new List<int>();
            m_bodies = new List<int>();
            m_pos = new List<Vector2>();
            int num = reader.ReadInt32();
            for (int i = 0; i < num; i++)
            {
                m_type.Add(reader.ReadInt32());
                m_bodies.Add(reader.ReadInt32());
                m_bodies.Add(reader.ReadInt32());
                // Only positions are scaled on load, and Save writes them as stored, so a load
                // with a scale other than 1 followed by a save changes them.
                m_pos.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle())*scale);
            }
        }

        public List<Joint> GenerateObject(List<PhysicalRepresentation> objs, bool autoIgnoreJointCollisions)
        {
            List<Joint> new_joints = new List<Joint>();
            for (int i = 0; i < m_type.Count; i++)
            {
                // Type 0 makes a revolute joint at the stored position, and type 1 makes a rigid
                // joint that does not use it. Other types add no joint, so the returned list can
                // be shorter than the definitions, yet collisions are still ignored for them when
                // requested.
                if (m_type[i] == 0)
                {
                    new_joints.Add(objs[m_bodies[2 * i]].RevoluteAttach(objs[m_bodies[2 * i + 1]],m_pos[i]));
                }
                if (m_type[i] == 1)
                {
                    new_joints.Add(objs[m_bodies[2 * i]].RigidAttach(objs[m_bodies[2 * i + 1]]));
                }

                if (autoIgnoreJointCollisions)
                {
                    objs[m_bodies[2 * i]].GetGeom().IgnoreCollisionWith(objs[m_bodies[2 * i + 1]].GetGeom());
                }
            }
            return new_joints;
        }
    }
}
