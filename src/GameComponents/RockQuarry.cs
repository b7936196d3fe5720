/*
 * Lays an endless rock track along a random zigzag path, either horizontal or vertical, using
 * pooled physics shapes. The constructor builds six rock types with 200 pre-made shapes each,
 * generates corner points up to 100000 along the track, and FillRocks walks that path to record
 * rock positions. While walking, it calls the coin callback at intervals. Update appends 50000
 * more path and rocks whenever the camera comes within 4000 of the end. The walk resumes from
 * m_cornerIndex and m_curPos, which persist between calls. Draw moves pooled shapes to the
 * recorded positions near the camera and draws them. It needs at least one rock to have been
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Renderer;
using TormeBex;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using PhysicsHandler;

namespace GameComponents
{
    public class RockQuarry
    {
        /// <summary>
        /// Spacing per rock type, set in the constructor; a rock is placed this far along the path
        /// from the previous point, and the walk moves this far again after it.
        /// </summary>
        List<float> m_radiuses;
        List<List<PhysicsShape>> m_rockLibrary;
        List<Vector2> m_spriteOffs;

        /// <summary>
        /// These four lists run in parallel, one entry per placed rock: the pool slot, the rock
        /// type, the position and the rotation.
        /// </summary>
        List<int> m_libraryIndexes;
        List<int> m_rockIndexesUsed;
        List<Vector2> m_rockPositions;
        List<float> m_rockRotations;

        Vector2 m_camPosition;
        int m_startIndex;

        /// <summary>
        /// A coin is spawned each time the walk's horizontal progress adds up to 300.
        /// </summary>
        int m_coinRate = 300;
        float m_coinRateCountdown;

        public delegate void CreationAction(Vector2 pos);

        CreationAction m_create;

        public RockQuarry(float minHeight, float maxHeight,
            float runMin, float runMax,
             Vector2 startPos, CreationAction c, bool isHoriz)
        {
            m_minHeight = minHeight;
            m_runMax = runMax;
            m_runMin = runMin;
            m_maxHeight = maxHeight;
            m_isHoriz = isHoriz;
            m_currentMax = 100000;
            m_create = c; 
            m_coinRateCountdown = m_coinRate;
            m_camPosition = new Vector2();
            m_startIndex = -1;

            m_radiuses = new List<float>();
            m_rockLibrary = new List<List<PhysicsShape>>();
            TextureContainer.GetPage("images/rocks").NormTex = TextureContainer.GetTexture("images/rocksnorm");
            m_spriteOffs = new List<Vector2>();
            m_spriteOffs.Add(new Vector2(0, 0));
            m_spriteOffs.Add(new Vector2(256, 0));
            m_spriteOffs.Add(new Vector2(610, 0));
            m_spriteOffs.Add(new Vector2(0, 333));
            m_spriteOffs.Add(new Vector2(570, 354));
            m_spriteOffs.Add(new Vector2(730, 0));

            // Six rock types, each with a pool of 200 static, disabled shapes that Draw enables
            // when it places them.
            for (int i = 1; i <= 6; i++)
            {
                m_radiuses.Add(80);
                m_rockLibrary.Add(new List<PhysicsShape>());
                var binread = new BinaryReader(new StreamReader("rock" + i + ".mod").BaseStream);
                var temp = PhysicsShapeDefinition.GenerateRock(i);
                binread.Close();
                for (int j = 0; j < 200; j++)
                {
                    m_rockLibrary.Last().Add(new PhysicsShape(temp));
                    m_rockLibrary.Last().Last().m_phyObjs[0].Static = true;
                    m_rockLibrary.Last().Last().m_phyObjs[0].Enabled = false;
                    m_rockLibrary.Last().Last().sprites[0].Color = new Color(new Vector3(RandomGenConst.GetRand(0.7f, 1f)));
                    m_rockLibrary.Last().Last().sprites[0].Depth += RandomGenConst.GetRand(0, 0.1f);

                    // The sprite's source rectangle is moved by that type's m_spriteOffs entry
                    // less one, then widened and heightened by two, so it grows by one pixel on
                    // each side before the texture coordinates are recomputed.
                    m_rockLibrary.Last().Last().sprites[0].GetSpriteImage().X += (int)m_spriteOffs[i - 1].X - 1;
                    m_rockLibrary.Last().Last().sprites[0].GetSpriteImage().Y += (int)m_spriteOffs[i - 1].Y - 1;
                    m_rockLibrary.Last().Last().sprites[0].GetSpriteImage().Width += 2;
                    m_rockLibrary.Last().Last().sprites[0].GetSpriteImage().Height += 2;
                    m_rockLibrary.Last().Last().sprites[0].RecalcTexCoordinates();

                    m_rockLibrary.Last().Last().m_phyObjs[0].CollisionCategory = Category.Cat3;
                }
            }

            // The radius list starts at 80 for every type and is then replaced per type; type 0
            // keeps 80.
            m_radiuses[1] = 140;
            m_radiuses[2] = 30;
            m_radiuses[3] = 100;
            m_radiuses[4] = 200;
            m_radiuses[5] = 80;

            m_cornerPoints = new List<Vector2>();
            m_cornerPoints.Add(startPos);

            // Each corner advances a random run along the track axis and takes a random cross
            // coordinate between the two heights. Generation stops once a corner reaches
            // m_currentMax along the axis.
            do
            {
                if (m_isHoriz)
                {
                    m_cornerPoints.Add(new Vector2(m_cornerPoints.Last().X +
                                                   RandomGenConst.GetRand(m_runMin, m_runMax),
                                               RandomGenConst.GetRand(m_minHeight, m_maxHeight)));
                }
                else
                {
                    m_cornerPoints.Add(new Vector2(RandomGenConst.GetRand(m_minHeight, m_maxHeight),
                                                   m_cornerPoints.Last().Y +
                                                   RandomGenConst.GetRand(m_runMin, m_runMax)));
                }
            } while (Along(m_cornerPoints.Last()) < m_currentMax);


            m_libraryIndexes = new List<int>();
            m_rockIndexesUsed = new List<int>();
            m_rockPositions = new List<Vector2>();
            m_rockRotations = new List<float>();
            m_cornerIndex = 0;
            m_curPos = startPos;
            m_counts = new List<int>();
            for (int i = 0; i < m_rockLibrary.Count; i++)
            {
                m_counts.Add(0);
            }
            FillRocks();
        }



        float m_minHeight;
        float m_maxHeight;

        float m_runMin;
        float m_runMax;

        int m_currentMax;

        Vector2 m_curPos;
        List<Vector2> m_cornerPoints;
        int m_cornerIndex;

        bool m_isHoriz;

        /// <summary>
        /// Round-robin counter per rock type: the 201st rock of a type reuses pool slot 0.
        /// </summary>
        List<int> m_counts;

        public void FillRocks()
        {
            // Stops when the walk reaches the last corner. Update later appends corners, and the
            // next call resumes from there.
            while (m_cornerIndex < m_cornerPoints.Count - 1)
            {
                int radiusIndex = RandomGenConst.GetRandInt(0, m_radiuses.Count);
                
                // The rock is placed one radius ahead, and the walk then moves one more radius.
                // Neighboring centers are therefore the sum of their two radii apart: an 80 rock
                // followed by a 140 rock are 220 apart.
                if (FollowPath(m_cornerPoints, ref m_cornerIndex,
                    ref m_curPos, m_radiuses[radiusIndex]))
                {
                    m_libraryIndexes.Add(m_counts[radiusIndex]++ %
                                     m_rockLibrary[radiusIndex].Count);
                    m_rockIndexesUsed.Add(radiusIndex);
                    m_rockRotations.Add(RandomGenConst.GetRand(0, MathHelper.TwoPi));
                    m_rockPositions.Add(m_curPos);

                    FollowPath(m_cornerPoints, ref m_cornerIndex,
                               ref m_curPos, m_radiuses[radiusIndex]);
                }
            }
        }

        /// <summary>
        /// Consumes distance segment by segment, passing corners, and leaves curPos and index at
        /// the new point. It returns false if the path runs out, leaving curPos on the last corner
        /// with index equal to Count, and the rest of the distance is dropped. Example: from (0,0)
        /// with corners (50,0) then (50,100), a distance of 80 passes the first corner and ends at
        /// (50,30).
        /// </summary>
        public bool FollowPath(List<Vector2> path, ref int index,
            ref Vector2 curPos, float distance)
        {
            Vector2 vectorToGo = path[index] - curPos;
            float distanceToGo = vectorToGo.Length();
            while (distanceToGo < distance)
            {
                distance -= distanceToGo;
                curPos = path[index];
                index++;
                if (index == path.Count)
                {
                    return false;
                }

                vectorToGo = path[index] - curPos;
                distanceToGo = vectorToGo.Length();
            }

            vectorToGo.Normalize();
            curPos += vectorToGo * distance;
            // Only the final leg after any corners counts, weighted by the X of its unit
            // direction, so vertical legs add nothing.
            m_coinRateCountdown -= vectorToGo.X * distance;
            if (m_coinRateCountdown < 0f)
            {
                m_coinRateCountdown += m_coinRate;
                // The coin goes above the new point by the step distance plus 200 to 400.
                SpawnCoin(curPos + new Vector2(0, -distance + RandomGenConst.GetRand(-400, -200)));
            }
            return true;
        }

        public void SpawnCoin(Vector2 v)
        {
            if (m_create != null)
            {
                m_create.Invoke(v);
            }
        }

        /// <summary>
        /// Gives the coordinate along the track: X for a horizontal track, Y for a vertical one.
        /// </summary>
        private float Along(Vector2 v)
        {
            return m_isHoriz ? v.X : v.Y;
        }

        /// <summary>
        /// Slides m_startIndex to the first rock no more than 1000 behind the camera along the
        /// track, then draws rocks over about the next 2000 along it.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            m_camPosition = SceneRenderer.GetCameraPosition();
            // Shapes are moved and re-enabled only on frames where the window start changes;
            // otherwise they are just drawn where they already are.
            int previousStartIndex = m_startIndex;

            // This runs only the first time; later calls step back first so that a camera moving
            // backward is still followed.
            if (m_startIndex < 0) m_startIndex = 0;
            else
            {
                for (; Along(m_rockPositions[m_startIndex]) > Along(m_camPosition) - 1000 && m_startIndex > 0; m_startIndex--) { }
            }
            // Example: with the camera at 5000 along the track, this stops at the first rock at or
            // beyond 4000, or at the last rock.
            for(; Along(m_rockPositions[m_startIndex]) < Along(m_camPosition) - 1000 && 
                m_startIndex < m_rockPositions.Count - 1; m_startIndex ++ ){}

            var trackPos = Along(m_rockPositions[m_startIndex]);
            // trackPos is updated after the check, so the first rock beyond start + 2000 is still
            // drawn.
            for (int i = 0; m_startIndex + i < m_rockPositions.Count && trackPos < Along(m_rockPositions[m_startIndex]) + 2000; i++)
            {
                trackPos = Along(m_rockPositions[m_startIndex + i]);
                var p = m_rockLibrary[m_rockIndexesUsed[m_startIndex + i]]
                    [m_libraryIndexes[m_startIndex + i]];
                if (previousStartIndex != m_startIndex)
                {
                    // The pool shape takes this rock's stored position and rotation, is enabled as
                    // a static body, and is updated so its sprite follows before drawing.
                    p.m_phyObjs[0].Enabled = true;
                    p.m_phyObjs[0].Static = true;
                    p.m_phyObjs[0].Position = m_rockPositions[m_startIndex + i];
                    p.m_phyObjs[0].Rotation = m_rockRotations[m_startIndex + i];
                    p.Update(gameTime);
                }
                p.Draw(gameTime);
            }

            
        }

        public void Update(TimeTracker gameTime, Vector2 camPos)
        {
            m_camPosition = camPos;

            // The camera position from the renderer replaces the camPos argument.
            m_camPosition = SceneRenderer.GetCameraPosition();
            // Once the camera is within 4000 of the final corner, the limit rises by 50000,
            // corners are appended up to it, and FillRocks adds rocks along the new part.
            if (Along(m_camPosition) > Along(m_cornerPoints.Last()) - 4000)
            {
                m_currentMax += 50000;
                do
                {
                    if (m_isHoriz)
                    {
                        m_cornerPoints.Add(new Vector2(m_cornerPoints.Last().X +
                                                       RandomGenConst.GetRand(m_runMin, m_runMax),
                                                   RandomGenConst.GetRand(m_minHeight, m_maxHeight)));
                    }
                    else
                    {
                        m_cornerPoints.Add(new Vector2(RandomGenConst.GetRand(m_minHeight, m_maxHeight),
                                                       m_cornerPoints.Last().Y +
                                                       RandomGenConst.GetRand(m_runMin, m_runMax)));
                    }
                } while (Along(m_cornerPoints.Last()) < m_currentMax);

                FillRocks();
            }
        }
    }
}
