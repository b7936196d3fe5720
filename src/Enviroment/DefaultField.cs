/*
 * Builds a play field between two walls at x -1500 and 1500, over a floor. It can add no-go strips
 * along both walls and a stack of random diamond sensors that climbs as y grows negative. The rect
 * list is indexed by position: floor 0, walls 1 and 2, side strips 3 and 4 when enabled, then
 * obstacles, and Update and Draw rely on that order. Every sensor shares the caller's collision
 * handler, so what a touch means is decided by that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using FarseerPhysics.Dynamics;

namespace Enviroment
{
    public class DefaultField : Enviroment
    {
        List<SimpleRect> m_rects;
        List<Renderer.SpriteInstance> m_ground;
        /// <summary>
        /// Tells Update whether indices 3 and 4 hold the side strips.
        /// </summary>
        bool m_bannedEdges;

        public DefaultField(bool sidesBanned, bool randomObstacles, OnCollisionEventHandler handler)
        {
            m_rects = new List<SimpleRect>();
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat1;
            m_rects.Add(new SimpleRect(new Rectangle(-1550, -500, 50, 1000))); //left boundary
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat2;
            m_rects.Add(new SimpleRect(new Rectangle(1500, -500, 50, 1000))); //right boundary
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat2;

            m_ground = new List<SpriteInstance>();
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(0.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X*2.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X*2.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(m_ground[0].SurfaceScale.X*3.0f, 600.0f), 1.0f));
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(-m_ground[0].SurfaceScale.X*3.0f, 600.0f), 1.0f));

            m_bannedEdges = sidesBanned;
            // Each strip is 256 wide and lies just inside a wall, spanning x -1500 to -1244 and
            // 1244 to 1500. They are sensors, so only the handler reacts to them. They must be
            // added before any obstacle so that they keep indices 3 and 4.
            if (sidesBanned)
            {
                m_rects.Add(new SimpleRect(new Rectangle(-1500, 0, 256, 10000)));
                m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat1;
                m_rects.Last().PhysObj.Sensor = true;
                m_rects.Last().Sprite.Alpha = 0.5f;
                m_rects.Last().PhysObj.SetCollisionHandler(handler);
                m_rects.Last().Sprite.Depth = 0.002f;
                m_rects.Add(new SimpleRect(new Rectangle(1244, 0, 256, 10000)));
                m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat1;
                m_rects.Last().PhysObj.Sensor = true;
                m_rects.Last().Sprite.Alpha = 0.5f;
                m_rects.Last().PhysObj.SetCollisionHandler(handler);
                m_rects.Last().Sprite.Depth = 0.002f;
            }
            if (randomObstacles)
            {
                // Rows start at y 0 and move up by decreasing y. Each row picks one layout:
                // centred, a small offset, a mirrored pair, or a wide offset.
                float y = 0;
                for (int i = 0; i < 50; i++)
                {
                    int next = RandomGenConst.GetRandInt(0, 3);
                    float width = RandomGenConst.GetRandInt(60, 400);
                    switch (next)
                    {
                        case 0:
                            AddDiamond(new Vector2(0, y), width, handler);
                            break;
                        case 1:
                            int x = RandomGenConst.GetRandInt(-300, 300);
                            AddDiamond(new Vector2(x, y), width, handler);
                            break;
                        case 2:
                            // The lower bound keeps x2 at least width, so the pair's centres are
                            // at least two widths apart and the two diamonds cannot touch.
                            int x2 = RandomGenConst.GetRandInt((int)width, 900);
                            AddDiamond(new Vector2(-x2, y), width, handler);
                            AddDiamond(new Vector2(x2, y), width, handler);
                            break;
                        case 3:
                            int x3 = RandomGenConst.GetRandInt(-800, 800);
                            AddDiamond(new Vector2(x3, y), width, handler);
                            break;
                    }
                    // The next row moves up by the diamond's size plus a random gap. With a width
                    // of 200 and a gap of 500, it lands 700 units higher.
                    y -= width + RandomGenConst.GetRand(400.0f, 800.0f);
                }
            }
        }

        /// <summary>
        /// Adds a square sensor of side scale centred on pos, turned 45 degrees (2π/8) so it stands
        /// as a diamond. For pos (0, -700) and scale 200, the rectangle is (-100, -800, 200, 200).
        /// The default sprite is swapped for the restricted image and given the body's size and
        /// rotation, so the drawing matches the collision shape.
        /// </summary>
        public void AddDiamond(Vector2 pos, float scale, OnCollisionEventHandler handler)
        {
            m_rects.Add(new SimpleRect(new Rectangle((int)(pos.X - scale / 2), (int)(pos.Y - scale / 2), (int)scale, (int)scale)));
            m_rects.Last().PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat1;
            m_rects.Last().PhysObj.Rotation = (float)((2 * Math.PI) / 8);
            m_rects.Last().PhysObj.Sensor = true;
            m_rects.Last().Sprite = TextureContainer.GetSprite("images/restrictedsmall", m_rects.Last().Sprite.Position, 0.010f);
            m_rects.Last().Sprite.SurfaceScale = new Vector2(scale, scale);
            m_rects.Last().Sprite.Rotation = m_rects.Last().PhysObj.Rotation;
            m_rects.Last().Sprite.Alpha = 0.5f;
            m_rects.Last().PhysObj.SetCollisionHandler(handler);
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The grass keeps the positions set in the constructor; nothing here moves it with the
            // camera.
            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
            // Starting at 3 leaves the floor and both walls undrawn.
            for (int i = 3; i < m_rects.Count; i++)
            {
                m_rects[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            // The walls follow the camera's y and keep their fixed x, so they block at every
            // height the view reaches.
            m_rects[1].PhysObj.Position = new Vector2(m_rects[1].PhysObj.Position.X, SceneRenderer.GetCameraPosition().Y);
            m_rects[2].PhysObj.Position = new Vector2(m_rects[2].PhysObj.Position.X, SceneRenderer.GetCameraPosition().Y);
            if (m_bannedEdges)
            {
                // Math.Min picks the point higher on screen, since y shrinks upward. With a sprite
                // height of 10000, the limit is -524 - 5000 = -5524, so the strips hold there
                // until the camera climbs above that point and then follow it.
                float y = Math.Min(SceneRenderer.GetCameraPosition().Y, -524.0f - m_rects[3].Sprite.SurfaceScale.Y / 2.0f);
                m_rects[3].PhysObj.Position = new Vector2(m_rects[3].PhysObj.Position.X, y);
                m_rects[4].PhysObj.Position = new Vector2(m_rects[4].PhysObj.Position.X, y);
            }
            
        }

        public override void SetTeamColor(Color c)
        {
        }

        public override Rectangle GetEnvDim()
        {
            // The width of 3000 matches the span between the walls at -1500 and 1500.
            return new Rectangle(-1500, 300, 3000, -1000000);
        }
    }
}
