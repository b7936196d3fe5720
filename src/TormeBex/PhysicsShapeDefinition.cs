/*
 * Builds and stores descriptions of physics bodies made of polygons and joints. Each definition
 * pairs a texture path with a list of outlined shapes and a joint table whose entries link shapes
 * by their index in that list. The static factories fill a fresh definition from hard-coded
 * outlines chosen by an integer model type: one method builds rocks, the other builds the goat,
 * climber, gem and sword. Scale multiplies every outline point and joint anchor in place. Save
 * writes the shape count, each shape and then the joints, in the order the reader constructor
 * reads them back. Shape order matters throughout, because joints store list positions rather than
 * references.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;

namespace TormeBex
{
    /// <summary>
    /// Holds one body description; all three fields are public and are changed directly by the
    /// factory methods, Scale and Save.
    /// </summary>
    public class PhysicsShapeDefinition
    {
        /// <summary>
        /// Texture path the outlines match; the generators set an "images/..." path and the default
        /// constructor leaves it null. Save never writes it, so the reader constructor takes it
        /// from its caller instead.
        /// </summary>
        public string m_shapeName;
        /// <summary>
        /// Polygon outlines in creation order; a shape's position here is the index the joint table
        /// uses. Inserting, removing or reordering entries silently rewires every joint that points
        /// past the change.
        /// </summary>
        public List<PhysicsObtuseShape> m_shapes;
        /// <summary>
        /// Joint table whose entries name two indices into m_shapes, a type and an anchor position
        /// in the same coordinate space as the outline points.
        /// </summary>
        public PhysicsJoints m_joints;

        /// <summary>
        /// Returns a one-polygon rock for modelType 1 through 6. Every rock uses the "images/rocks"
        /// texture, is dynamic, sits in collision group 1 with mass 1 and no bounce, and differs
        /// only in outline and Depth. No joints are added, and unlike Generate this path leaves
        /// each shape's Color unset.
        /// </summary>
        static public PhysicsShapeDefinition GenerateRock(int modelType)
        {
            PhysicsShapeDefinition p = new PhysicsShapeDefinition();

            // Case numbers carry no order of size or vertex count: case 3 is a five-sided ring
            // within 43 units of the origin, while case 5 has nine sides reaching x = 225.
            switch (modelType)
            {
                case 1:
                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    // Every outline ends by repeating its first vertex, so these seven calls
                    // describe a six-sided polygon; each outline in this file closes the same way.
                    p.m_shapes.Last().AddPoint(new Vector2(49, 69));
                    p.m_shapes.Last().AddPoint(new Vector2(-87, 62));
                    p.m_shapes.Last().AddPoint(new Vector2(-112, -36));
                    p.m_shapes.Last().AddPoint(new Vector2(37, -123));
                    p.m_shapes.Last().AddPoint(new Vector2(116, -42));
                    p.m_shapes.Last().AddPoint(new Vector2(113, 26));
                    p.m_shapes.Last().AddPoint(new Vector2(49, 69));

                    // Setting properties through Last() configures the polygon just added; moving
                    // these lines above the Add would change the previous shape, or throw on an
                    // empty list.
                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.6188294f;
                    break;

                case 2:

                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    p.m_shapes.Last().AddPoint(new Vector2(-181, -23));
                    p.m_shapes.Last().AddPoint(new Vector2(-123, -109));
                    p.m_shapes.Last().AddPoint(new Vector2(-6, -158));
                    p.m_shapes.Last().AddPoint(new Vector2(110, -132));
                    p.m_shapes.Last().AddPoint(new Vector2(148, -57));
                    p.m_shapes.Last().AddPoint(new Vector2(124, 89));
                    p.m_shapes.Last().AddPoint(new Vector2(-1, 148));
                    p.m_shapes.Last().AddPoint(new Vector2(-137, 81));
                    p.m_shapes.Last().AddPoint(new Vector2(-181, -23));


                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.1417103f;
                    break;

                case 3:
                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    p.m_shapes.Last().AddPoint(new Vector2(-18, -43));
                    p.m_shapes.Last().AddPoint(new Vector2(39, -22));
                    p.m_shapes.Last().AddPoint(new Vector2(37, 31));
                    p.m_shapes.Last().AddPoint(new Vector2(3, 39));
                    p.m_shapes.Last().AddPoint(new Vector2(-36, 10));
                    p.m_shapes.Last().AddPoint(new Vector2(-18, -43));


                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.5468303f;
                    break;

                case 4:

                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    p.m_shapes.Last().AddPoint(new Vector2(-247, -77));
                    p.m_shapes.Last().AddPoint(new Vector2(156, -91));
                    p.m_shapes.Last().AddPoint(new Vector2(229, -37));
                    p.m_shapes.Last().AddPoint(new Vector2(224, 66));
                    p.m_shapes.Last().AddPoint(new Vector2(94, 100));
                    p.m_shapes.Last().AddPoint(new Vector2(-188, 73));
                    p.m_shapes.Last().AddPoint(new Vector2(-266, 23));
                    p.m_shapes.Last().AddPoint(new Vector2(-247, -77));


                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.3925539f;
                    break;

                case 5:

                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    p.m_shapes.Last().AddPoint(new Vector2(-203, 70));
                    p.m_shapes.Last().AddPoint(new Vector2(-208, -95));
                    p.m_shapes.Last().AddPoint(new Vector2(-120, -177));
                    p.m_shapes.Last().AddPoint(new Vector2(44, -217));
                    p.m_shapes.Last().AddPoint(new Vector2(157, -147));
                    p.m_shapes.Last().AddPoint(new Vector2(225, -2));
                    p.m_shapes.Last().AddPoint(new Vector2(199, 146));
                    p.m_shapes.Last().AddPoint(new Vector2(26, 216));
                    p.m_shapes.Last().AddPoint(new Vector2(-146, 163));
                    p.m_shapes.Last().AddPoint(new Vector2(-203, 70));


                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.6188976f;
                    break;

                case 6:

                    p.m_shapeName = "images/rocks";
                    p.m_shapes.Add(new PhysicsObtuseShape());
                    p.m_shapes.Last().AddPoint(new Vector2(-69, 43));
                    p.m_shapes.Last().AddPoint(new Vector2(-58, -57));
                    p.m_shapes.Last().AddPoint(new Vector2(16, -85));
                    p.m_shapes.Last().AddPoint(new Vector2(75, -44));
                    p.m_shapes.Last().AddPoint(new Vector2(95, 18));
                    p.m_shapes.Last().AddPoint(new Vector2(48, 74));
                    p.m_shapes.Last().AddPoint(new Vector2(-23, 82));
                    p.m_shapes.Last().AddPoint(new Vector2(-69, 43));


                    p.m_shapes.Last().CollisionGroup = 1;
                    p.m_shapes.Last().Mass = 1f;
                    p.m_shapes.Last().Sensor = false;
                    p.m_shapes.Last().Dynamic = true;
                    p.m_shapes.Last().Bounce = 0f;
                    p.m_shapes.Last().Depth = 0.7113577f;
                    break;
            }

            // Also reached when no case matched; an unlisted modelType gives a null name and an
            // empty shape list, and calling Save on that result would throw from its Last() call.
            return p;
        }

        /// <summary>
        /// Builds a multi-part body: modelType 0 gives the goat sheet with nine shapes and eight
        /// joints, and 1 gives the climber with fifteen shapes and fourteen joints. Types 2 and 3
        /// each give a single polygon, the gem and the sword. Any other value returns a definition
        /// with a null name, no shapes and no joints. Every shape created here is finally tinted
        /// opaque white.
        /// </summary>
        static public PhysicsShapeDefinition Generate(int modelType)
        {
            PhysicsShapeDefinition p = new PhysicsShapeDefinition();


            if (modelType == 0)
            {
                // Only models 0 and 1 write a log line; the gem and the sword are built without
                // logging.
                Logger.Log("Generating Goat definition");
                // Torso
                p.m_shapeName = "images/goatSheet";
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-9, -99));
                p.m_shapes.Last().AddPoint(new Vector2(6.5f, -99));
                p.m_shapes.Last().AddPoint(new Vector2(6.5f, -0.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-11, -0.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-9, -99));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                // Shape 0 is the only goat part with Dynamic false. The joint chain reaches it
                // only through shape 2, by the joint anchored at (-2, -92.5).
                p.m_shapes.Last().Dynamic = false;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.8157226f;

                //Head
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-39.5f, -168.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-20.5f, -173f));
                p.m_shapes.Last().AddPoint(new Vector2(0, -99f));
                p.m_shapes.Last().AddPoint(new Vector2(-13.5f, -88));
                p.m_shapes.Last().AddPoint(new Vector2(-39.5f, -168.5f));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.1678079f;


                // Index 2 has no label; joints tie it to shape 3 at (36, -161.5) and to shape 0 at
                // (-2, -92.5).
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(30, -171f));
                p.m_shapes.Last().AddPoint(new Vector2(51, -164f));
                p.m_shapes.Last().AddPoint(new Vector2(5.5f, -89f));
                p.m_shapes.Last().AddPoint(new Vector2(-3.5f, -98.5f));
                p.m_shapes.Last().AddPoint(new Vector2(30, -171f));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.07612696f;

                //Back Left
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-61.5f, -257));
                p.m_shapes.Last().AddPoint(new Vector2(45f, -259));
                p.m_shapes.Last().AddPoint(new Vector2(70, -225));
                p.m_shapes.Last().AddPoint(new Vector2(60.5f, -176));
                p.m_shapes.Last().AddPoint(new Vector2(50.5f, -161));
                p.m_shapes.Last().AddPoint(new Vector2(-41.5f, -165.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-67.5f, -198.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-71, -233.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-61.5f, -257));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.9718894f;

                //Lower Left
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-114f, -262f));
                p.m_shapes.Last().AddPoint(new Vector2(-97.5f, -267f));
                p.m_shapes.Last().AddPoint(new Vector2(-77.5f, -253.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-78.5f, -214f));
                p.m_shapes.Last().AddPoint(new Vector2(-97f, -195f));
                p.m_shapes.Last().AddPoint(new Vector2(-112f, -196f));
                p.m_shapes.Last().AddPoint(new Vector2(-122f, -234));
                p.m_shapes.Last().AddPoint(new Vector2(-114f, -262f));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.8016727f;
                
                //Hoof Left
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-97, -264));
                p.m_shapes.Last().AddPoint(new Vector2(-47, -255.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-55, -211f));
                p.m_shapes.Last().AddPoint(new Vector2(-95.5f, -214));
                p.m_shapes.Last().AddPoint(new Vector2(-97, -264));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.4647737f;

                //Tail
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-121.5f, -241));
                p.m_shapes.Last().AddPoint(new Vector2(-111.5f, -286.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-91f, -282.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-101.5f, -233));
                p.m_shapes.Last().AddPoint(new Vector2(-121.5f, -241));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.1209884f;

                // Index 7 is a triangle (four calls with the closing repeat) lying past the tail
                // outline; its only joint is to shape 6 at (-101, -281.5).
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-111, -284.5f));
                p.m_shapes.Last().AddPoint(new Vector2(-67.5f, -315));
                p.m_shapes.Last().AddPoint(new Vector2(-92.5f, -279));
                p.m_shapes.Last().AddPoint(new Vector2(-111, -284.5f));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.6666815f;

                //Back Right Leg
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(53, -243));
                p.m_shapes.Last().AddPoint(new Vector2(71.5f, -252));
                p.m_shapes.Last().AddPoint(new Vector2(77.5f, -248));
                p.m_shapes.Last().AddPoint(new Vector2(62, -230));
                p.m_shapes.Last().AddPoint(new Vector2(53, -243));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.7454557f;



                // Each call passes the type, then the first and second shape index, then the
                // anchor. All goat joints use type 1. Indices follow creation order: 0 Torso, 1
                // Head, 2 the unlabelled piece after it, 3 Back Left, 4 Lower Left, 5 Hoof Left, 6
                // Tail, 7 the triangle, 8 Back Right Leg. Shape 3 is the hub, with joints to 5, 1,
                // 2 and 8.
                p.m_joints.AddJoint(1, 7, 6, new Vector2(-101, -281.5f));
                p.m_joints.AddJoint(1, 4, 6, new Vector2(-108, -250));
                p.m_joints.AddJoint(1, 4, 5, new Vector2(-87.5f, -237.5f));
                p.m_joints.AddJoint(1, 5, 3, new Vector2(-60, -233.5f));
                p.m_joints.AddJoint(1, 3, 1, new Vector2(-27.5f, -166));
                p.m_joints.AddJoint(1, 3, 2, new Vector2(36, -161.5f));
                p.m_joints.AddJoint(1, 2, 0, new Vector2(-2, -92.5f));
                p.m_joints.AddJoint(1, 3, 8, new Vector2(57, -237));

            }


            // This is a plain if rather than else-if, so after the goat branch the 1/2/3 chain is
            // still tested, though none of its tests can be true for 0.
            if (modelType == 1)
            {
                Logger.Log("Generating Climber Definition");
                // The climber outlines are axis-aligned rectangles mirrored across x = 0. Each
                // left-side shape has a right-side twin with negated x, created right after it, so
                // twin indices differ by one (1/2, 3/4, 5/6, 7/8, 11/12, 13/14).
                p.m_shapeName = "images/humanClean";

                // Index 0 is a 92 by 92 square from y -190 to -98; six of the fourteen climber
                // joints attach to it.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-46f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(46, -190));
                p.m_shapes.Last().AddPoint(new Vector2(46, -98));
                p.m_shapes.Last().AddPoint(new Vector2(-46, -98));
                p.m_shapes.Last().AddPoint(new Vector2(-46, -190));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.05f;

                // Indices 1 and 2 span y -111 to -49, overlapping shape 0 by 13 units, so the
                // joint anchors at y -98 lie inside both shapes.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-46, -111));
                p.m_shapes.Last().AddPoint(new Vector2(-20, -111));
                p.m_shapes.Last().AddPoint(new Vector2(-20, -49));
                p.m_shapes.Last().AddPoint(new Vector2(-46, -49));
                p.m_shapes.Last().AddPoint(new Vector2(-46, -111));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.5f;

                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(20, -111));
                p.m_shapes.Last().AddPoint(new Vector2(46, -111));
                p.m_shapes.Last().AddPoint(new Vector2(46, -49));
                p.m_shapes.Last().AddPoint(new Vector2(20, -49));
                p.m_shapes.Last().AddPoint(new Vector2(20, -111));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.6f;

                // Indices 3 and 4 span y -62 to 0. Their overlap with shapes 1 and 2 is y -62 to
                // -49, and the joint anchor y of -55.5 is that overlap's midpoint: (-62 + -49) /
                // 2.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-46, -62));
                p.m_shapes.Last().AddPoint(new Vector2(-20, -62));
                p.m_shapes.Last().AddPoint(new Vector2(-20, 0));
                p.m_shapes.Last().AddPoint(new Vector2(-46, 0));
                p.m_shapes.Last().AddPoint(new Vector2(-46, -62));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.3f;
                
                
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(20, -62));
                p.m_shapes.Last().AddPoint(new Vector2(46, -62));
                p.m_shapes.Last().AddPoint(new Vector2(46, 0));
                p.m_shapes.Last().AddPoint(new Vector2(20, 0));
                p.m_shapes.Last().AddPoint(new Vector2(20, -62));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.4f;
                
                // Indices 5 and 6 are bars 80 wide and 22 tall at y -190 to -168, overlapping
                // shape 0 between x -46 and -35. Their joints to shape 0 sit at y -179, the bars'
                // vertical centre.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-115f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(-35f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(-35f, -168f));
                p.m_shapes.Last().AddPoint(new Vector2(-115f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(-115f, -190));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.7f;

                
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(35f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(115f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(115f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(35f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(35f, -190));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.8f;

                
                // Indices 7 and 8 continue the bars outward. Shape 5 covers x -115 to -35 and
                // shape 7 covers -184 to -104, so they overlap from -115 to -104, and the joint at
                // x -109.5 is that overlap's midpoint.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-184f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(-104f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(-104f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(-184f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(-184f, -190));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.9f;


                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(104f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(184f, -190));
                p.m_shapes.Last().AddPoint(new Vector2(184f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(104f, -168));
                p.m_shapes.Last().AddPoint(new Vector2(104f, -190));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.95f;

                // Index 9 is a 42 by 58 block above shape 0 whose lower edge, y -188, lies 2 units
                // inside shape 0. It is the only climber shape joined with type 1, at (0, -190) on
                // shape 0's top edge.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-21, -246));
                p.m_shapes.Last().AddPoint(new Vector2(21, -246));
                p.m_shapes.Last().AddPoint(new Vector2(21, -188f));
                p.m_shapes.Last().AddPoint(new Vector2(-21, -188f));
                p.m_shapes.Last().AddPoint(new Vector2(-21, -246));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.1f;

                //WAIST
                p.m_shapes.Add(new PhysicsObtuseShape());
                // Index 10 is centred on shape 0's lower edge and is the lightest climber part,
                // with mass 0.1.
                p.m_shapes.Last().AddPoint(new Vector2(-8, -106));
                p.m_shapes.Last().AddPoint(new Vector2(8, -106));
                p.m_shapes.Last().AddPoint(new Vector2(8, -74));
                p.m_shapes.Last().AddPoint(new Vector2(-8, -74));
                p.m_shapes.Last().AddPoint(new Vector2(-8, -106));
                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 0.1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.2f;

                // Indices 11 to 14 are 30 by 30 squares of mass 0.5 centred on the limb ends.
                // Shapes 11 and 12 sit on y 0, where shapes 3 and 4 end; shapes 13 and 14 sit on x
                // ±184 at y -179, where shapes 7 and 8 end.
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-48, -15));
                p.m_shapes.Last().AddPoint(new Vector2(-18, -15));
                p.m_shapes.Last().AddPoint(new Vector2(-18, 15));
                p.m_shapes.Last().AddPoint(new Vector2(-48, 15));
                p.m_shapes.Last().AddPoint(new Vector2(-48, -15));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 0.5f;
                // These four climber squares are the only shapes in the file with Sensor set to
                // true.
                p.m_shapes.Last().Sensor = true;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.3f;

                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(18, -15));
                p.m_shapes.Last().AddPoint(new Vector2(48, -15));
                p.m_shapes.Last().AddPoint(new Vector2(48, 15));
                p.m_shapes.Last().AddPoint(new Vector2(18, 15));
                p.m_shapes.Last().AddPoint(new Vector2(18, -15));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 0.5f;
                p.m_shapes.Last().Sensor = true;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.3f;

                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(-199, -194));
                p.m_shapes.Last().AddPoint(new Vector2(-169, -194));
                p.m_shapes.Last().AddPoint(new Vector2(-169, -164));
                p.m_shapes.Last().AddPoint(new Vector2(-199, -164));
                p.m_shapes.Last().AddPoint(new Vector2(-199, -194));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 0.5f;
                p.m_shapes.Last().Sensor = true;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.9f;

                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(169, -194));
                p.m_shapes.Last().AddPoint(new Vector2(199, -194));
                p.m_shapes.Last().AddPoint(new Vector2(199, -164));
                p.m_shapes.Last().AddPoint(new Vector2(169, -164));
                p.m_shapes.Last().AddPoint(new Vector2(169, -194));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 0.5f;
                p.m_shapes.Last().Sensor = true;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0.0f;
                p.m_shapes.Last().Depth = 0.95f;

                // Each anchor lies where the two joined rectangles meet or overlap, as the
                // midpoints above show. Moving an outline without moving its anchor leaves the
                // joint outside the shared area.
                p.m_joints.AddJoint(0, 0, 1, new Vector2(-33, -98));
                p.m_joints.AddJoint(0, 0, 2, new Vector2(33, -98));
                p.m_joints.AddJoint(0, 1, 3, new Vector2(-33, -55.5f));
                p.m_joints.AddJoint(0, 2, 4, new Vector2(33, -55.5f));
                p.m_joints.AddJoint(0, 0, 5, new Vector2(-46, -179));
                p.m_joints.AddJoint(0, 0, 6, new Vector2(46, -179));
                p.m_joints.AddJoint(0, 5, 7, new Vector2(-109.5f, -179));
                p.m_joints.AddJoint(0, 6, 8, new Vector2(109.5f, -179));
                // This is the single type 1 entry among the climber joints, the same type every
                // goat joint uses.
                p.m_joints.AddJoint(1, 0, 9, new Vector2(0, -190));
                p.m_joints.AddJoint(0, 3, 11, new Vector2(-33, 0));
                p.m_joints.AddJoint(0, 4, 12, new Vector2(33, 0));
                p.m_joints.AddJoint(0, 7, 13, new Vector2(-184, -179));
                p.m_joints.AddJoint(0, 8, 14, new Vector2(184, -179));
                // This call comes after the limb-end joints, so the waist joint is the fourteenth
                // entry even though shape 10 was created before shapes 11 to 14.
                p.m_joints.AddJoint(0, 0, 10, new Vector2(0, -98));


            }

            else if (modelType == 2)
            {
                // The gem and the sword each produce one shape and no joints, so their joint table
                // stays empty.
                p.m_shapeName = "images/gem";
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(40, -27));
                p.m_shapes.Last().AddPoint(new Vector2(1, 38));
                p.m_shapes.Last().AddPoint(new Vector2(-43, -26));
                p.m_shapes.Last().AddPoint(new Vector2(-26, -45));
                p.m_shapes.Last().AddPoint(new Vector2(26, -45));
                p.m_shapes.Last().AddPoint(new Vector2(40, -27));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.4894891f;
            }

            else if (modelType == 3)
            {
                p.m_shapeName = "images/swordSheet1";
                p.m_shapes.Add(new PhysicsObtuseShape());
                p.m_shapes.Last().AddPoint(new Vector2(0, -100));
                p.m_shapes.Last().AddPoint(new Vector2(15, -50));
                p.m_shapes.Last().AddPoint(new Vector2(6, 40));
                p.m_shapes.Last().AddPoint(new Vector2(-6, 40));
                p.m_shapes.Last().AddPoint(new Vector2(-15, -50));
                p.m_shapes.Last().AddPoint(new Vector2(0, -100));

                p.m_shapes.Last().CollisionGroup = 1;
                p.m_shapes.Last().Mass = 1f;
                p.m_shapes.Last().Sensor = false;
                p.m_shapes.Last().Dynamic = true;
                p.m_shapes.Last().Bounce = 0f;
                p.m_shapes.Last().Depth = 0.479692f;
            }

            // Runs for every model type; when no branch matched the list is empty and the body
            // never runs. Color is a Vector4 of (1, 1, 1, 1).
            for (int a = 0; a < p.m_shapes.Count; a++)
            {
                p.m_shapes[a].Color = new Vector4(1, 1, 1, 1);
            }

            return p;
        }

        /// <summary>
        /// Multiplies every outline point and every joint anchor by f about the origin, in place.
        /// With f = 0.5, the climber anchor (-33, -98) becomes (-16.5, -49). Calls compound, so two
        /// calls with 2 give a factor of 4, and Mass, Depth and other shape properties stay
        /// unchanged.
        /// </summary>
        public void Scale(float f)
        {
            for (int a = 0; a < m_shapes.Count; a++)
            {
                for (int b = 0; b < m_shapes[a].m_points.Count; b++)
                {
                    m_shapes[a].m_points[b] = m_shapes[a].m_points[b] * f;
                }
            }
            // Joint anchors share the outline coordinate space, so they take the same factor;
            // scaling only the points would leave the anchors at their old distances from the
            // origin.
            for (int c = 0; c < m_joints.m_pos.Count; c++)
            {
                m_joints.m_pos[c] = m_joints.m_pos[c] * f;
            }
        }

        /// <summary>
        /// Writes an Int32 shape count, each shape's own record and then the joint table;
        /// m_shapeName is not written. A last shape with two or fewer points is left out of the
        /// stream and put back afterwards, so the list in memory ends as it began. Last() throws
        /// InvalidOperationException on an empty m_shapes, so at least one shape must exist before
        /// saving.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            PhysicsObtuseShape p = null;
            // Only the final shape is checked, such as one just appended by AddShape with fewer
            // than three points so far; a short shape earlier in the list is written as is.
            if (m_shapes.Last().m_points.Count <= 2)
            {
                p = m_shapes.Last();
                m_shapes.Remove(p);
            }
            // The count is taken after the removal, so it equals the number of shape records that
            // follow; the reader's loop consumes exactly that many before reading joints.
            writer.Write(m_shapes.Count);
            for (int a = 0; a < m_shapes.Count; a++)
            {
                m_shapes[a].Save(writer);
            }
            if (p != null)
            {
                m_shapes.Add(p);
            }
            // Joint data follows the last shape record, which is where the reader constructor
            // starts reading the joint table.
            m_joints.Save(writer);

        }



        /// <summary>
        /// Starts with a null name, an empty shape list and an empty joint table, so the factories
        /// can append to m_shapes and m_joints at once.
        /// </summary>
        public PhysicsShapeDefinition()
        {
            m_shapeName = null;
            m_shapes = new List<PhysicsObtuseShape>();
            m_joints = new PhysicsJoints();
        }

        /// <summary>
        /// Reads what Save wrote: the shape count, the shapes, then the joints, scaled by scale.
        /// Both callers pass 0 as the last argument, which nothing reads.
        /// </summary>
        public PhysicsShapeDefinition(System.IO.BinaryReader reader, string shapeName, float scale, int unused)
        {
            m_shapeName = shapeName;
            m_shapes = new List<PhysicsObtuseShape>();
            // This leading Int32 from Save decides how many shape records are read before the
            // joint table.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Shape records are read one after another from the same reader; a count that
                // disagreed with the records would misalign the joint read that follows.
                m_shapes.Add(new PhysicsObtuseShape(reader, scale));
            }
            m_joints = new PhysicsJoints(reader, scale);
        }

        /// <summary>
        /// Appends an empty polygon at the end of m_shapes, giving it the next index for joints.
        /// While it holds two or fewer points, Save leaves it out of the stream.
        /// </summary>
        public void AddShape()
        {
            m_shapes.Add(new PhysicsObtuseShape());
        }

        /// <summary>
        /// Reorders its arguments for PhysicsJoints.AddJoint, which takes the type first and the
        /// anchor last. ind1 and ind2 are positions in m_shapes and are passed on unchecked.
        /// </summary>
        public void AddJoint(Vector2 v, int type, int ind1, int ind2)
        {
            m_joints.AddJoint(type, ind1, ind2, v);
        }
       
    }
}
