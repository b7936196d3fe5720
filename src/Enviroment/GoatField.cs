/*
 * Builds a decorated stage around a goat pickup. It holds a scaled frame of walls, a stepped gold
 * and red stack, a group of shapes mirrored left to right, a row of wood-grain panels, and a
 * static sensor body shaped like the goat. Touching the goat calls the handler passed to the
 * constructor once and marks it collected, and Draw then fades the goat sprite out. Each
 * SimpleRect becomes a BevelledBox at construction, and only the panels, the goat sprite and the
 * boxes are drawn.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using VisualMods;
using FarseerPhysics.Dynamics.Contacts;
using TormeBex;
namespace Enviroment
{
    public class GoatField: Enviroment
    {
        List<SimpleRect> m_rects;
        List<BevelledBox> m_boxes;
        List<WoodGrainBox> m_panels;
        PhysicsShape m_goatModel;
        Renderer.SpriteInstance m_goat;
        FarseerPhysics.Dynamics.OnCollisionEventHandler m_handler;
        /// <summary>
        /// Set by the first goat contact and never cleared. It gates both the single handler call
        /// and the fade.
        /// </summary>
        bool m_collectedGoat = false;
        public GoatField(FarseerPhysics.Dynamics.OnCollisionEventHandler handler)
        {
            m_handler = handler;
            m_rects = new List<SimpleRect>();
            // Frame coordinates are multiplied by 1.5 and truncated to int. For example, the floor
            // becomes (-1500, 600, 3000, 450).
            float scale = 1.5f;
            m_rects.Add(new SimpleRect(new Rectangle((int)(-1000*scale), (int)(400*scale),(int)(2000*scale), (int)(300*scale))));
            m_rects.Add(new SimpleRect(new Rectangle((int)(-1000 * scale), (int)(-700 * scale), (int)(2000 * scale), (int)(300 * scale))));
            m_rects.Add(new SimpleRect(new Rectangle((int)(-900 * scale), (int)(-1000 * scale), (int)(70 * scale), (int)(2000 * scale))));
            m_rects.Add(new SimpleRect(new Rectangle((int)(830 * scale), (int)(-1000 * scale), (int)(70 * scale), (int)(2000 * scale))));
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].Sprite.Color = new Color(.1f, .1f, .1f);
                // The four walls get depths 100, 100.2, 100.4 and 100.6.
                m_rects[i].Sprite.Depth = 100.0f + i*0.2f;
            }

            m_goat = Renderer.TextureContainer.GetSprite("images/goat", Vector2.Zero, 0.5f);
            m_goat.Position = new Vector2(0, 200);
            m_goatModel = new PhysicsShape(PhysicsShapeDefinition.Generate(0), false);
            // Every joint of the goat shape is disabled, and the simulation's contact list is
            // cleared before its parts are moved.
            for (int i = 0; i < m_goatModel.jointObjs.Count;i++ )
            {
                m_goatModel.jointObjs[i].Enabled = false;
            }
            PhysicsHandler.PhysicsObjectManager.GetSimulation().ContactList.Clear();
            for (int i = 0; i < m_goatModel.m_phyObjs.Count; i++)
            {
               // Each part is shifted by (0,200)+(22,163) = (22,363) and its sprite is moved to
               // match. Each part becomes a static sensor in Cat2, so contacts reach OnGoatCollide
               // without the goat pushing bodies away.
               m_goatModel.m_phyObjs[i].Position += new Vector2(0, 200) + new Vector2(22, 163);
               m_goatModel.sprites[i].Position = m_goatModel.m_phyObjs[i].Position;
               m_goatModel.m_phyObjs[i].Static = true;
               m_goatModel.m_phyObjs[i].Sensor = true;
               m_goatModel.m_phyObjs[i].SetCollisionHandler(new FarseerPhysics.Dynamics.OnCollisionEventHandler(this.OnGoatCollide));
               m_goatModel.m_phyObjs[i].CollisionCategory = FarseerPhysics.Dynamics.Category.Cat2;
            }
            for (int i = 0; i < 5; i++)
            {
                // Five gold slabs step upward and shrink by 50 on each side. Each red slab is
                // inset by 120 on both sides and has a higher depth. For i=0, gold is
                // (-500,555,1000,200) and red is (-380,555,760,200). For i=4, gold is
                // (-300,355,600,200).
                m_rects.Add(new SimpleRect(new Rectangle(-500 + i * 50, 555 - i*50, 1000 - i*100, 200)));
                m_rects.Last().Sprite.Depth = 8.0f - i*0.1f;
                m_rects.Last().Sprite.Color = Color.Gold;
                m_rects.Add(new SimpleRect(new Rectangle(-500 + i * 50 + 120, 555 - i * 50, 1000 - i * 100 - 240, 200)));
                m_rects.Last().Sprite.Depth = 10.0f - i*0.1f;
                m_rects.Last().Sprite.Color = Color.Red;
            }
            // Marks where the mirrored group starts. Four walls plus ten slabs gives 14, so only
            // the six shapes added next get mirrored.
            int visualWallCount = m_rects.Count;
            m_rects.Add(new SimpleRect(new Rectangle(-2000, -1000, 1000, 1000)));
            m_rects.Last().PhysObj.Rotation = 0.68539816f;
            m_rects.Last().Sprite.Depth = 10.0f;
            m_rects.Last().Sprite.Color = new Color(132, 0, 208);
            m_rects.Add(new SimpleRect(new Rectangle(-1200, -1600, 1000, 1000)));
            m_rects.Last().PhysObj.Rotation = 1.1853982f;
            m_rects.Last().Sprite.Depth = 10.0f;
            m_rects.Last().Sprite.Color = new Color(132, 0, 208);
            m_rects.Add(new SimpleRect(new Rectangle(-2150, -700, 1000, 1000)));
            m_rects.Last().PhysObj.Rotation = 0.2853982f;
            m_rects.Last().Sprite.Depth = 10.0f;
            m_rects.Last().Sprite.Color = new Color(132, 0, 208);
            m_rects.Add(new SimpleRect(new Rectangle(-630, -130, 200, 200)));
            m_rects.Last().PhysObj.Rotation = 0.7853982f;
            m_rects.Last().Sprite.Depth = 10.0f;
            m_rects.Last().Sprite.Color = Color.Gold;
            m_rects.Add(new SimpleRect(new Rectangle(-580, -180, 100, 300)));
            m_rects.Last().PhysObj.Rotation = 0.7853982f;
            m_rects.Last().Sprite.Depth = 9.0f;
            m_rects.Last().Sprite.Color = Color.Gold;
            m_rects.Add(new SimpleRect(new Rectangle(-580, -180, 100, 300)));
            m_rects.Last().PhysObj.Rotation = -0.7853982f;
            m_rects.Last().Sprite.Depth = 11.0f;
            m_rects.Last().Sprite.Color = Color.Gold;
            // tot is fixed before the loop, so the copies appended inside it are not mirrored
            // again. Otherwise the list would grow without end.
            int tot = m_rects.Count;
            for (int i = visualWallCount; i < tot; i++)
            {
                // The copy is built at the source's size and place. Its body then gets the negated
                // X and the negated rotation. For example, a body centred at (-530,-30) rotated
                // 0.785 gives a copy at (530,-30) rotated -0.785.
                m_rects.Add(new SimpleRect(new Rectangle((int)(m_rects[i].Sprite.Position.X - m_rects[i].Sprite.SurfaceScale.X/2.0f), (int)(m_rects[i].Sprite.Position.Y - m_rects[i].Sprite.SurfaceScale.Y/2.0f), (int)(m_rects[i].Sprite.SurfaceScale.X), (int)(m_rects[i].Sprite.SurfaceScale.Y)) ));
                m_rects.Last().PhysObj.Position = new Vector2(-m_rects[i].PhysObj.Position.X, m_rects[i].PhysObj.Position.Y);
                m_rects.Last().PhysObj.Rotation = -m_rects[i].PhysObj.Rotation;
                m_rects.Last().Sprite.Color = m_rects[i].Sprite.Color;
                m_rects.Last().Sprite.Depth = m_rects[i].Sprite.Depth;
            }
            m_boxes = new List<BevelledBox>();
            // One bevelled box per rect, mirrors included, placed from the body's position and
            // rotation. The mirrored copies' sprites were never moved, so only the body values put
            // them on the right side.
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].PhysObj.CollisionCategory = FarseerPhysics.Dynamics.Category.Cat4;
                m_boxes.Add(new BevelledBox(m_rects[i].PhysObj.Position, m_rects[i].Sprite.SurfaceScale, 16, m_rects[i].PhysObj.Rotation, m_rects[i].Sprite.Depth, m_rects[i].Sprite.Color, 6));
            }

            m_panels = new List<WoodGrainBox>();
            for (int i = 0; i < 20; i++)
            {
                // Twenty panels, each 140 wide, with left positions from X=-1300 to X=1360. Each
                // gets a random value between -1 and -0.5.
                m_panels.Add(new WoodGrainBox(new Vector2(-1300 + i * 140, 0), new Vector2(140, 1400), 10.0f, 0.2f, -0.5f + RandomGenConst.GetRand(-0.5f, 0.0f), new Color(40, 28, 48), 0, true, 20000, 1));
            }
        }
        /// <summary>
        /// Collision handler shared by every goat part. Only the first contact reaches the external
        /// handler, and its result is returned. Later contacts return false, which Farseer treats
        /// as ignoring the contact.
        /// </summary>
        public bool OnGoatCollide(FarseerPhysics.Dynamics.Fixture f1, FarseerPhysics.Dynamics.Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            if (!m_collectedGoat)
            {
                m_collectedGoat = true;
                return m_handler(f1, f2, c);
            }
            return false;
        }
        public override void Draw(TimeTracker gameTime)
        {
            // Drawn in the order panels, goat, boxes. Final layering also depends on the depths
            // set in the constructor.
            for (int i = 0; i < m_panels.Count; i++)
            {
                m_panels[i].Draw(gameTime);
            }
            if (m_collectedGoat)
            {
                // Once the goat is collected, alpha drops by 4 per second of frame time, so an
                // alpha of 1 reaches 0 in a quarter second.
                m_goat.Alpha -= gameTime.FractionOfSecond * 4;
            }
            m_goat.Draw(gameTime);
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].Draw(gameTime);
            }
        }
        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
        }
        public override void SetTeamColor(Microsoft.Xna.Framework.Color c)
        {
        }
        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1500, 300, 3000, -1000000);
        }
    }
}
