/*
 * Builds a side-scrolling level from three physics rectangles and a row of grass sprites. The
 * first rectangle is a wide red strip whose collision handler runs the end action, so touching it
 * finishes the level. Each frame that strip's X follows the camera, in Update for its physics body
 * and in Draw for its sprite, so it stays under the view as the camera moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using GameComponents;
using FarseerPhysics.Dynamics;

namespace Enviroment
{
    public class SidewaysTower : Enviroment
    {
        List<SimpleRect> m_rects;

        List<SpriteInstance> m_ground;

        /// <summary>
        /// Action given to the constructor; OnCollide invokes it each time the red strip reports a
        /// collision.
        /// </summary>
        Action m_endAct;

        ImgRectDrawer m_lavaDrawer;

        public SidewaysTower(Action a)
        {
            m_endAct = a;

            m_rects = new List<SimpleRect>();

            // The red strip is 10000 wide, with its top at y 710; it has no fixed X because Update
            // and Draw keep moving it to the camera's X.
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 710, 10000, 900)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Last().Sprite.Color = Color.Red;
            m_rects.Last().PhysObj.SetCollisionHandler(OnCollide);
            // Invisible ledge (alpha 0) that still collides; it runs from x -5000 to -5000 + 5060
            // = 60, with its top at y 500.
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 5060, 900)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Last().Sprite.Alpha = 0f;

            // Thin vertical wall 50 wide, placed in Cat2 while the other two rectangles are in
            // Cat1.
            m_rects.Add(new SimpleRect(new Rectangle(-1550, -500, 50, 1000)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat2;


            m_lavaDrawer = new ImgRectDrawer();

            m_ground = new List<SpriteInstance>();

            // The first grass tile is moved left by half its width from x 60, the ledge's right
            // edge; the next three are placed one, two and three tile widths further left of it,
            // so with a width of 200 they sit at -40, -240, -440 and -640.
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(60, 600), 1));
            m_ground.Last().Position = new Vector2(60 - m_ground.Last().SurfaceScale.X / 2, 600);
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X, 0), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X * 2, 0), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X * 3, 0), 1));
        }

        /// <summary>
        /// Farseer collision handler for the red strip; returning true lets the contact go ahead
        /// after the end action has run.
        /// </summary>
        public bool OnCollide(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            m_endAct.Invoke();
            return true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Matches the drawn strip to the body that Update moved, keeping its own Y.
            m_rects[0].Sprite.Position = new Vector2(SceneRenderer.GetCameraPosition().X, m_rects[0].Sprite.Position.Y);
            m_lavaDrawer.Draw(gameTime, m_rects[0].Sprite);

            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            // Only X is taken from the camera; Y stays fixed, so the strip slides along beneath
            // the level.
            m_rects[0].PhysObj.Position = new Vector2(camPos.X, m_rects[0].PhysObj.Position.Y);
        }

        public override void SetTeamColor(Color c)
        {
        }

        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1500, 450, 1000 * 1000, -1000 * 1000);
        }
    }
}
