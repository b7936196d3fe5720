/*
 * Runs an interactive editor for a PhysicsShapeDefinition. Polyline shapes are drawn with the left
 * mouse button, shapes and joints are picked with the right button, and the picked shape's physics
 * and colour values are changed from the keyboard. The definition's last shape is the one being
 * drawn: Update moves its final point to the cursor, and UpdateLine keeps the last line sprite on
 * that final segment. m_lines holds one sprite per segment in shape order, so a shape's first
 * sprite index is the sum of (points − 1) over earlier shapes, which RemoveShape and the highlight
 * code both depend on. O writes the definition to a file and P reloads it into a new StartScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Renderer;
using TormeBex;
using MathTools;

namespace Screens
{
    public class StartScreen : Screen
    {
        /// <summary>
        /// The definition being edited; every edit changes its m_shapes and m_joints in place.
        /// </summary>
        PhysicsShapeDefinition m_shapeDef;
        /// <summary>
        /// One line sprite per shape segment, ordered by shape and then by point, so a shape with n
        /// points owns n − 1 consecutive entries.
        /// </summary>
        List<SpriteInstance> m_lines;

        /// <summary>
        /// Thick lime clones of the picked shape's line sprites, rebuilt on each right click while
        /// a shape is picked.
        /// </summary>
        List<SpriteInstance> m_highlightedLines;
        /// <summary>
        /// Index into m_shapeDef.m_shapes of the picked shape, or -1 when no shape is picked.
        /// </summary>
        int m_highlight;
        /// <summary>
        /// Index of the picked joint, shared by m_joints and the definition's joint lists, or -1
        /// when no joint is picked.
        /// </summary>
        int m_jointHighlight;
        /// <summary>
        /// The sprites of the previous pick, turned gray when a new pick is made.
        /// </summary>
        List<SpriteInstance> m_highlightedLinesOld;
        /// <summary>
        /// The shape picked before m_highlight; the J key joins these two shapes.
        /// </summary>
        int m_highlightOld;

        /// <summary>
        /// Marker sprites for joints, kept index-matched with m_shapeDef.m_joints.
        /// </summary>
        List<SpriteInstance> m_joints;

        /// <summary>
        /// Two black sprites at the origin, the second stretched to 600 by 5, drawn first as a
        /// fixed reference.
        /// </summary>
        List<SpriteInstance> m_world;

        /// <summary>
        /// Adds a fresh one-point shape with collision group 1 as the shape to draw, then builds a
        /// marker for each stored joint and a line sprite for each stored segment. The new shape
        /// has one point, so it gets no line sprite until the first left click.
        /// </summary>
        public StartScreen(PhysicsShapeDefinition p)
            : base(false, false, false)
        {
            m_jointHighlight = -1;
            m_joints = new List<SpriteInstance>();

            m_lines = new List<SpriteInstance>();

            m_shapeDef = p;
            m_shapeDef.AddShape();
            m_shapeDef.m_shapes.Last().m_points.Add(new Vector2());
            m_shapeDef.m_shapes.Last().CollisionGroup = 1;
            for (int i = 0; i < m_shapeDef.m_joints.m_pos.Count; i++)
            {
                m_joints.Add(TextureContainer.GetSprite("images/whitesquare", m_shapeDef.m_joints.m_pos[i], 100f));
            }
            // Lines are built in shape order so that m_lines matches the per-shape segment offsets
            // used by picking and removal.
            for (int i = 0; i < m_shapeDef.m_shapes.Count; i++)
            {
                List<Vector2> pts = m_shapeDef.m_shapes[i].m_points;
                for (int j = 0; j < pts.Count - 1; j++)
                    AddLine(pts[j], pts[j + 1]);
            }

            m_highlight = -1;
            m_highlightedLines = new List<SpriteInstance>();

            m_highlightOld = -1;
            m_highlightedLinesOld = new List<SpriteInstance>();

            m_world = new List<SpriteInstance>();
            m_world.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(), 10));
            m_world.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(), 10));
            m_world.Last().SurfaceScale = new Vector2(600, 5);
            m_world[0].Color = Color.Black;
            m_world[1].Color = Color.Black;
        }

        /// <summary>
        /// Adds the line sprite of one segment: 3 units thick, turned to the segment and centred
        /// on its midpoint.
        /// </summary>
        void AddLine(Vector2 from, Vector2 to)
        {
            m_lines.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(), 100f));
            m_lines.Last().SurfaceScale = new Vector2((to - from).Length(), 3);
            m_lines.Last().Rotation = VectorTools.GetAngleFromVector(to - from);
            m_lines.Last().Position = (to + from) / 2;
        }

        /// <summary>
        /// This adds a closed rectangle to the in-progress shape (the fifth point repeats the
        /// first), adds a line sprite for each new segment and then starts a new one-point shape.
        /// </summary>
        public void CreateRect(Vector2 pos, Vector2 scale)
        {
            // Corners go clockwise from the top left. For example, pos (0,0) and scale (4,2) give
            // (-2,-1), (2,-1), (2,1), (-2,1) and (-2,-1) again.
            m_shapeDef.m_shapes.Last().AddPoint(pos - scale / 2);
            m_shapeDef.m_shapes.Last().AddPoint(pos + new Vector2(scale.X, -scale.Y) / 2);
            m_shapeDef.m_shapes.Last().AddPoint(pos + scale / 2);
            m_shapeDef.m_shapes.Last().AddPoint(pos + new Vector2(-scale.X, scale.Y) / 2);
            m_shapeDef.m_shapes.Last().AddPoint(pos - scale / 2);
            List<Vector2> pts = m_shapeDef.m_shapes.Last().m_points;
            // The loop starts at the point before the first corner and covers five segments. With
            // a one-point shape, Count is 6 and j runs from 0 to 4, joining the existing point to
            // the first corner and then drawing the four edges.
            for (int j = pts.Count - 6; j < pts.Count - 1; j++)
                AddLine(pts[j], pts[j + 1]);
            // A new shape to draw is started, as in the constructor, so the rectangle stops being
            // the last shape and is no longer moved by Update.
            m_shapeDef.AddShape();
            m_shapeDef.m_shapes.Last().AddPoint(new Vector2());
            m_shapeDef.m_shapes.Last().CollisionGroup = 1;
        }
        
        /// <summary>
        /// Draws the reference sprites, the shape lines, the current and then the previous
        /// highlights, and the joint markers, then adds help text placed relative to the camera.
        /// The joint panel sits to the right of the camera position and the shape panel above and
        /// to the left of it, with each row 30 units below the one before.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_world.Count; i++)
                m_world[i].Draw(gameTime);
            for (int i = 0; i < m_lines.Count; i++)
                m_lines[i].Draw(gameTime);
            for (int i = 0; i < m_highlightedLines.Count; i++)
                m_highlightedLines[i].Draw(gameTime);
            for (int i = 0; i < m_highlightedLinesOld.Count; i++)
                m_highlightedLinesOld[i].Draw(gameTime);
            for (int i = 0; i < m_joints.Count; i++)
                m_joints[i].Draw(gameTime);

            if (m_jointHighlight >= 0)
            {
                
                SceneRenderer.DrawString(fonts.TimesNewRoman, "joint: " + m_jointHighlight + " k - remove",
                        SceneRenderer.GetCameraPosition() + new Vector2(400, -200), Color.Black, 0f);
                string type;
                // Types 0 and 1 are the two values the D key alternates between; any other stored
                // value falls to the other labels.
                switch (m_shapeDef.m_joints.m_type[m_jointHighlight])
                {
                    case 0:
                        type = "Revolute";
                        break;
                    case 1:
                        type = "Weld";
                        break;
                    case 2:
                        type = "third";
                        break;
                    default:
                        type = "aaaa";
                        break;
                }

                SceneRenderer.DrawString(fonts.TimesNewRoman, "type: " + type + " D",
                        SceneRenderer.GetCameraPosition() + new Vector2(400, -200 + 30), Color.Black, 0f);
            }

            // Each row shows one value of the picked shape together with the keys that change it
            // in HandleInput.
            if (m_highlight >= 0)
            {
                Vector2 pos = SceneRenderer.GetCameraPosition() + new Vector2(-500, -300);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Index: " + m_highlight, pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "group: " + m_shapeDef.m_shapes[m_highlight].CollisionGroup + " KL",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "R: " + m_shapeDef.m_shapes[m_highlight].Color.X + " QW",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "G: " + m_shapeDef.m_shapes[m_highlight].Color.Y + " ER",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "B: " + m_shapeDef.m_shapes[m_highlight].Color.Z + " TY",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "A: " + m_shapeDef.m_shapes[m_highlight].Color.W + " UI",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Dynamic: " + m_shapeDef.m_shapes[m_highlight].Dynamic + " A",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Sensor: " + m_shapeDef.m_shapes[m_highlight].Sensor + " S",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Mass: " + m_shapeDef.m_shapes[m_highlight].Mass + " ZX",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Bounce: " + m_shapeDef.m_shapes[m_highlight].Bounce + " CV",
                    pos, Color.Black, 100f);
                pos += new Vector2(0, 30);
                SceneRenderer.DrawString(fonts.TimesNewRoman, "Depth: " + m_shapeDef.m_shapes[m_highlight].Depth + " BN",
                    pos, Color.Black, 100f);
            }

            SceneRenderer.DrawString(fonts.TimesNewRoman, "Save/Load: O/P",
                    SceneRenderer.GetCameraPosition() +new Vector2(300, 0), Color.Black, 100f);
        }

        /// <summary>
        /// Handles one frame of input in a fixed order: camera pan, collision group, left-click
        /// drawing, right-click picking, shape removal, joint creation and editing, value changes,
        /// then test, save and load.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            // Held directions pan the camera by 1000 units per second, scaled by this frame's
            // fraction of a second.
            if (ControlManager.HoldingLeft(ControlManager.ActiveMenuIndex) > 0)
            {
                SceneRenderer.PushCamera(new Vector2(-1000 * gameTime.FractionOfSecond, 0));
            }
            if (ControlManager.HoldingRight(ControlManager.ActiveMenuIndex) > 0)
            {
                SceneRenderer.PushCamera(new Vector2(1000 * gameTime.FractionOfSecond, 0));
            }
            if (ControlManager.HoldingUp(ControlManager.ActiveMenuIndex) > 0)
            {
                SceneRenderer.PushCamera(new Vector2(0, -1000 * gameTime.FractionOfSecond));
            }
            if (ControlManager.HoldingDown(ControlManager.ActiveMenuIndex) > 0)
            {
                SceneRenderer.PushCamera(new Vector2(0, 1000 * gameTime.FractionOfSecond));
            }

            if (m_highlight >= 0)
            {
                    // K also removes a picked joint further down, so with both a shape and a joint
                    // picked, one press does both.
                    if (ControlManager.KeyPressed(Keys.K))
                        m_shapeDef.m_shapes[m_highlight].CollisionGroup--;
                    if (ControlManager.KeyPressed(Keys.L))
                        m_shapeDef.m_shapes[m_highlight].CollisionGroup++;
            }

            if (ControlManager.PressedLeftClick())
            {// do line draw stuff
               // pts is the shape being drawn; its last point is the one that follows the cursor.
               List<Vector2> pts = m_shapeDef.m_shapes.Last().m_points;

                //check to end for snap.
                if (pts.Count > 2)
                {
                    // A click close to the previous placed point closes the shape by setting the
                    // moving last point to the first point. For example, a click at (100,5) just
                    // after placing (100,0) is 5 units away, so the shape closes.
                    Vector2 d = pts[pts.Count - 2] - pts.Last();
                    if (d.Length() < 10)
                    {
                        pts[pts.Count - 1] = pts.First();
                        UpdateLine();
                    }
                }
                // A closed shape, meaning its first point equals its last, whether from this snap
                // or from Update's snap, is left as it is and a new one-point shape is started.
                // Otherwise the current point stays where it is and a new moving point is added
                // with its own line sprite.
                if (pts.Count > 2 && pts.First() == pts.Last())
                {
                    m_shapeDef.AddShape();
                    m_shapeDef.m_shapes.Last().AddPoint(new Vector2());
                    m_shapeDef.m_shapes.Last().CollisionGroup = 1;
                }
                else
                {
                    m_shapeDef.m_shapes.Last().AddPoint(new Vector2());
                    m_lines.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(), 100f));
                }
            }
            if (ControlManager.PressedRightClick())
            {
                // maxA holds the last point taken and starts at the origin, so while a shape is
                // already picked the first candidate must also be closer to the cursor than the
                // origin is.
                Vector2 maxA = new Vector2();
                // The last shape is the one being drawn, so it cannot be picked.
                for (int j = 0; j < m_shapeDef.m_shapes.Count-1; j++)
                {
                    List<Vector2> pts = m_shapeDef.m_shapes[j].m_points;

                    for (int i = 0; i < pts.Count; i++)
                    {
                        Vector2 d = pts[i] - ControlManager.CursorPositionCamera();
                        if (d.Length() < 20)
                        {
                            if (m_highlight >= 0)
                            {
                                d = pts[i] - ControlManager.CursorPositionCamera();
                                if (d.Length() >= (maxA - ControlManager.CursorPositionCamera()).Length())
                                    continue;
                            }
                            // Each time a point is taken, the current pick first moves into
                            // m_highlightOld. A scan that matches two shapes therefore leaves the
                            // earlier match as the old pick, and picking the same shape again
                            // makes both values equal, which blocks J.
                            if (m_highlight >= 0)
                                m_highlightOld = m_highlight;
                            m_highlight = j;
                            maxA = pts[i];
                        }
                    }
                }

                // maxA is reset so the joint search compares against joint positions rather than
                // the last shape point taken.
                maxA = new Vector2();
                // Only joints within 20 units of the cursor count. With no joint highlighted, the
                // first such joint is taken, and after that the closest joint wins.
                for (int i = 0; i < m_joints.Count; i++)
                {
                    Vector2 d = ControlManager.CursorPositionCamera() - m_joints[i].Position;
                    float t = d.Length();
                    if (t >= 20)
                        continue;
                    if (m_jointHighlight >= 0)
                    {
                        d = m_joints[i].Position - ControlManager.CursorPositionCamera();
                        if (d.Length() >= (maxA - ControlManager.CursorPositionCamera()).Length())
                            continue;
                    }
                    m_jointHighlight = i;
                    maxA = m_joints[i].Position;
                }
                if (m_highlight >= 0)
                {
                    // The previous lime sprites are kept and turned gray as the old pick. This
                    // runs on every right click while a shape is picked, even when the pick did
                    // not change.
                    m_highlightedLinesOld.Clear();
                    for (int i = 0; i < m_highlightedLines.Count; i++)
                    {
                        m_highlightedLinesOld.Add(m_highlightedLines[i]);
                        m_highlightedLinesOld[i].Color = Color.Gray;
                    }
                    m_highlightedLines.Clear();
                    
                    // sum becomes the first m_lines index of the picked shape. With earlier shapes
                    // of 4 and 5 points and m_highlight = 2, sum is 3 + 4 = 7.
                    int sum = 0;
                    for (int i = 0; i < m_highlight; i++)
                    {
                        sum += m_shapeDef.m_shapes[i].m_points.Count - 1;
                    }
                    for (int i = 0; i < m_shapeDef.m_shapes[m_highlight].m_points.Count - 1; i++)
                    {
                        // The clones take the segment's length and rotation but get a thickness of
                        // 20, half alpha and depth -1, so they show as wide translucent bands
                        // along the shape's 3-unit lines.
                        m_highlightedLines.Add((SpriteInstance)m_lines[sum + i].Clone());
                        m_highlightedLines.Last().Color = Color.Lime;
                        m_highlightedLines.Last().Alpha = .5f;
                        m_highlightedLines.Last().Depth = -1;
                        m_highlightedLines.Last().SurfaceScale = new Vector2(m_lines[sum + i].SurfaceScale.X, 20);
                        m_highlightedLines.Last().Rotation = m_lines[sum + i].Rotation;
                    }
                }
            }
            // Escape drops the shape being drawn once it has a placed point, and RemoveShape then
            // starts a new shape to draw.
            if (ControlManager.KeyPressed(Keys.Escape) && m_shapeDef.m_shapes.Last().m_points.Count > 1)
            {
                RemoveShape(m_shapeDef.m_shapes.Count - 1);
            }
            // A picked shape with only one point is not removed.
            if (ControlManager.KeyPressed(Keys.Delete) && m_highlight >= 0 && m_shapeDef.m_shapes[m_highlight].m_points.Count > 1)
            {
                RemoveShape(m_highlight);
                // Removing a shape shifts the shape indices, so both selections are cleared rather
                // than left pointing at another shape.
                m_highlight = -1;
                m_highlightedLines.Clear();
                m_highlightOld = -1;
                m_highlightedLinesOld.Clear();
            }
            // J needs two different picked shapes. The new joint is type 0 and is placed at the
            // cursor with a red marker; markers built in the constructor are not recoloured.
            if (ControlManager.KeyPressed(Keys.J) && m_highlight != m_highlightOld && m_highlightOld >= 0 && m_highlight >= 0)
            {
                m_joints.Add(TextureContainer.GetSprite("images/whitesquare", ControlManager.CursorPositionCamera(), 100f));
                m_joints.Last().Color = Color.Red;
                m_shapeDef.m_joints.AddJoint(0, m_highlight, m_highlightOld, ControlManager.CursorPositionCamera());
            }
            if (m_jointHighlight >= 0)
            {
                if (ControlManager.KeyPressed(Keys.K))
                {
                    // Removing from both lists together keeps the markers index-matched with the
                    // definition's joints. The pick stays on the same index, which now holds the
                    // next joint, unless that index is past the end.
                    m_joints.RemoveAt(m_jointHighlight);
                    m_shapeDef.m_joints.RemoveAt(m_jointHighlight);
                    if (m_jointHighlight >= m_joints.Count)
                        m_jointHighlight = -1;
                }
                if (ControlManager.KeyPressed(Keys.D))
                {
                    // Adding one and then taking the result mod 2 alternates between types 0 and
                    // 1; a loaded type of 2 becomes 1.
                    m_shapeDef.m_joints.m_type[m_jointHighlight]++;
                    m_shapeDef.m_joints.m_type[m_jointHighlight] = m_shapeDef.m_joints.m_type[m_jointHighlight] % 2;
                    
                }
            }
            if (m_highlight >= 0)
            {
                // Held keys change a value by this frame's fraction of a second, so holding for
                // one second changes it by 1. Colour channels and Bounce are clamped to 0..1, Mass
                // only has a floor of 0, and Depth is not clamped.
                if (ControlManager.KeyHeld(Keys.Q))
                    m_shapeDef.m_shapes[m_highlight].Color.X = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.X - gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.W))
                    m_shapeDef.m_shapes[m_highlight].Color.X = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.X + gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.E))
                    m_shapeDef.m_shapes[m_highlight].Color.Y = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.Y - gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.R))
                    m_shapeDef.m_shapes[m_highlight].Color.Y = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.Y + gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.T))
                    m_shapeDef.m_shapes[m_highlight].Color.Z = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.Z - gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.Y))
                    m_shapeDef.m_shapes[m_highlight].Color.Z = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.Z + gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.U))
                    m_shapeDef.m_shapes[m_highlight].Color.W = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.W - gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.I))
                    m_shapeDef.m_shapes[m_highlight].Color.W = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Color.W + gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.Z))
                    m_shapeDef.m_shapes[m_highlight].Mass = Math.Max(0, m_shapeDef.m_shapes[m_highlight].Mass - gameTime.FractionOfSecond);
                if (ControlManager.KeyHeld(Keys.X))
                    m_shapeDef.m_shapes[m_highlight].Mass = Math.Max(0, m_shapeDef.m_shapes[m_highlight].Mass + gameTime.FractionOfSecond);
                if (ControlManager.KeyHeld(Keys.C))
                    m_shapeDef.m_shapes[m_highlight].Bounce = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Bounce - gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.V))
                    m_shapeDef.m_shapes[m_highlight].Bounce = Math.Min(1, Math.Max(0, m_shapeDef.m_shapes[m_highlight].Bounce + gameTime.FractionOfSecond));
                if (ControlManager.KeyHeld(Keys.B))
                    m_shapeDef.m_shapes[m_highlight].Depth -= gameTime.FractionOfSecond;
                if (ControlManager.KeyHeld(Keys.N))
                    m_shapeDef.m_shapes[m_highlight].Depth += gameTime.FractionOfSecond;
                // Dynamic and Sensor toggle once per key press, not once per held frame.
                if (ControlManager.KeyPressed(Keys.A))
                    m_shapeDef.m_shapes[m_highlight].Dynamic = !m_shapeDef.m_shapes[m_highlight].Dynamic;
                if (ControlManager.KeyPressed(Keys.S))
                    m_shapeDef.m_shapes[m_highlight].Sensor = !m_shapeDef.m_shapes[m_highlight].Sensor;
            }

            if (ControlManager.KeyPressed(Keys.Space))
            {
                // Constructs a TestScreen on the same definition object.
                new TestScreen(m_shapeDef);
            }
            if (ControlManager.KeyPressed(Keys.O))
            {
                // Writes the whole definition to savedModel.mod in the working directory,
                // including the shape being drawn and its cursor-following point.
                System.IO.BinaryWriter b = new System.IO.BinaryWriter(new System.IO.StreamWriter("savedModel.mod").BaseStream);
                m_shapeDef.Save(b);
                b.Close();
            }
            if (ControlManager.KeyPressed(Keys.P))
            {
                // This screen is popped before its replacement is built from the file, and the
                // reader is closed only after the constructor has read from it.
                ScreenStorage.PopScreen("");
                System.IO.BinaryReader b = new System.IO.BinaryReader(new System.IO.StreamReader("savedModel.mod").BaseStream);
                new StartScreen(new PhysicsShapeDefinition(b, null, 1f, 0));
                b.Close();
            }
            

            
        }

        /// <summary>
        /// Index of the shape in m_shapeDef.m_shapes
        /// </summary>
        public void RemoveShape(int shapeNum)
        {
            // sum counts the segments of all earlier shapes, which gives this shape's first
            // m_lines index. Removing at that same index n − 1 times drops the shape's n − 1
            // sprites, because later sprites slide down each time.
            int sum = 0;
            for (int i = 0; i < shapeNum; i++)
            {
                for (int j = 1; j < m_shapeDef.m_shapes[i].m_points.Count; j++)
                {
                    sum++;
                }
            }
            for (int i = 1; i < m_shapeDef.m_shapes[shapeNum].m_points.Count; i++)
            {
                m_lines.RemoveAt(sum);
            }

            // When the shape being drawn is removed, a fresh one-point shape is added before the
            // removal, so the list still ends with a shape to draw.
            if (shapeNum == m_shapeDef.m_shapes.Count-1)
            {
                m_shapeDef.AddShape();
                m_shapeDef.m_shapes.Last().AddPoint(new Vector2());
                m_shapeDef.m_shapes.Last().CollisionGroup = 1;
            }
            m_shapeDef.m_shapes.RemoveAt(shapeNum);
            // Joints on the removed shape go with it, with their markers; joints on later shapes
            // follow their shapes down by one index.
            List<int> bodies = m_shapeDef.m_joints.m_bodies;
            // The loop walks backwards so that RemoveAt does not skip the joint that slides into a
            // freed slot; bodies holds two shape indices per joint.
            for (int i = m_joints.Count - 1; i >= 0; i--)
            {
                if (bodies[2 * i] == shapeNum || bodies[2 * i + 1] == shapeNum)
                {
                    m_shapeDef.m_joints.RemoveAt(i);
                    m_joints.RemoveAt(i);
                    m_jointHighlight = -1;
                    continue;
                }
                if (bodies[2 * i] > shapeNum)
                    bodies[2 * i]--;
                if (bodies[2 * i + 1] > shapeNum)
                    bodies[2 * i + 1]--;
            }
        }
       

        /// <summary>
        /// Moves the last point to the cursor and updates the current line.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            List<Vector2> pts = m_shapeDef.m_shapes.Last().m_points;
            pts[pts.Count - 1] = ControlManager.CursorPositionCamera();
            // Once the shape has three or more points, coming within 10 units of the first point
            // snaps the moving point onto it, and the next left click treats that as closing the
            // shape.
            if (pts.Count > 2)
            {
                Vector2 d = pts.Last() - pts.First();
                if (d.Length() < 10)
                {
                    pts[pts.Count - 1] = pts.First();
                }
            }
            
            // UpdateLine must run after the point moves so that the last line sprite matches it.
            UpdateLine();
        }

        /// <summary>
        /// Refits m_lines.Last() to the segment between the last two points of the shape being
        /// drawn. This is correct only while that shape is the last one and its segments are the
        /// last sprites in m_lines. The point-count guard matters because, with a single point,
        /// m_lines.Last() belongs to an earlier shape.
        /// </summary>
        public void UpdateLine()
        {
            List<Vector2> pts = m_shapeDef.m_shapes.Last().m_points;
            if (pts.Count > 1)
            {
                m_lines.Last().SurfaceScale = new Vector2((pts[pts.Count - 1] - pts[pts.Count - 2]).Length(), 3);
                m_lines.Last().Rotation = VectorTools.GetAngleFromVector(pts[pts.Count - 1] - pts[pts.Count - 2]);
                m_lines.Last().Position = (pts[pts.Count - 1] + pts[pts.Count - 2]) / 2;
            }
        }

    }
}
