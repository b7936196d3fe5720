/*
 * Builds a cave level with a lava strip, an invisible floor to its left, grass tiles and two rock
 * quarries. The action given to the constructor runs from OnCollide whenever the lava's physics
 * body reports a contact. Update moves the lava body to the camera's X, and Draw moves the lava
 * sprite to the renderer's camera X. Both keep their Y, so the strip slides sideways under the
 * view at a fixed height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameComponents;
using Renderer;
using ControlHandler;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Audio;
using FarseerPhysics.Dynamics.Contacts;

namespace Enviroment
{
    public class InfiniteCavern : Enviroment
    {
        /// <summary>
        /// Index 0 is the lava strip and index 1 the invisible floor; Update and Draw only touch
        /// index 0.
        /// </summary>
        List<SimpleRect> m_rects;

        List<SpriteInstance> m_ground;

        RockQuarry m_rocks;
        RockQuarry m_rocks2;

        /// <summary>
        /// Runs on every lava contact, so it can fire more than once.
        /// </summary>
        Action m_endAct;

        ImgRectDrawer m_lavaDrawer;

        public InfiniteCavern(Action a)
        {
            m_endAct = a;

            m_rects = new List<SimpleRect>();
            // Lava strip: 10000 wide and 200 tall at y 590, drawn red, with OnCollide as its
            // collision handler.
            m_rects.Add(new SimpleRect(new Rectangle(500, 590, 10000, 200)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Last().Sprite.Color = Color.Red;
            m_rects.Last().PhysObj.SetCollisionHandler(OnCollide);
            
            // Floor runs from x -5000 to 60 at y 500; it stays in physics but is drawn at zero
            // alpha.
            m_rects.Add(new SimpleRect(new Rectangle(-5000, 500, 5060, 200)));
            m_rects.Last().PhysObj.CollisionCategory = Category.Cat1;
            m_rects.Last().Sprite.Alpha = 0f;

            m_rocks = new RockQuarry(-900, -400, 60, 300, new Vector2(-1300, -300), null, true);
            m_rocks2 = new RockQuarry(-1300, -1300, 200, 500, new Vector2(-1300, -800), null, false);

            m_lavaDrawer = new ImgRectDrawer();

            m_ground = new List<SpriteInstance>();
            m_ground.Add(TextureContainer.GetSprite("images/grass", new Vector2(60, 600), 1));
            // Shifts the first tile left by half its width; the next three step one full tile
            // width further left each.
            m_ground.Last().Position = new Vector2(60 - m_ground.Last().SurfaceScale.X / 2, 600);
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X * 1, 0), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X * 2, 0), 1));
            m_ground.Add(TextureContainer.GetSprite("images/grass", m_ground[0].Position + new Vector2(-m_ground[0].SurfaceScale.X * 3, 0), 1));
        }

        public bool OnCollide(Fixture f1, Fixture f2, Contact c)
        {
            m_endAct();
            return true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The sprite takes the camera X from the renderer each frame, matching what Update
            // does for the physics body.
            m_rects[0].Sprite.Position = new Vector2(SceneRenderer.GetCameraPosition().X, m_rects[0].Sprite.Position.Y);
            m_lavaDrawer.Draw(gameTime, m_rects[0].Sprite);

            for (int i = 0; i < m_ground.Count; ++i)
            { m_ground[i].Draw(gameTime); }

            m_rocks.Draw(gameTime);
            m_rocks2.Draw(gameTime);
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
            // Only X follows the camera; Y keeps the value set in the constructor.
            m_rects[0].PhysObj.Position = new Vector2(camPos.X, m_rects[0].PhysObj.Position.Y);

            m_rocks.Update(gameTime, camPos);
            m_rocks2.Update(gameTime, camPos);
        }

        public override void SetTeamColor(Color c)
        { }

        public override Rectangle GetEnvDim()
        {
            // Spans a million units across from x -1500 and has a negative height, as TrophyEnv's
            // bounds also do.
            return new Rectangle(-1500, 300, 1000000, -1000000);
        }
    }
}
