/*
 * Runs one gem pickup: a static sensor body made from a shared shape definition, the gem sprite,
 * and three extra sprites (a band and two swinging pieces) that are placed relative to the body
 * every frame. The owner supplies the collision callback and sets Enabled to false on pickup. Draw
 * then lifts the body upward, fades the gem sprite once it is above Y -400, and finally disables
 * the physics object, which marks the gem as finished.
 */
using System;


using TormeBex;
using Renderer;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using PhysicsHandler;

namespace Enviroment
{
    class GemKini
    {
        PhysicsShape m_shape;
        PhysicalRepresentation m_orb;
        SpriteInstance m_spr;
        public bool Enabled;
        SpriteInstance m_band;
        SpriteInstance m_ding1;
        SpriteInstance m_ding2;

        int m_timer;
        
        public GemKini(Vector2 pos, OnCollisionEventHandler collisionHandler, PhysicsShapeDefinition def) {
            // Milliseconds that drive the swing of the two hanging sprites; a random start up to
            // 19000 keeps gems from swinging in step.
            m_timer = RandomGenOther.GetRandInt(0, 19000);
            Enabled = true;
            m_shape = new PhysicsShape(def);
            m_orb = m_shape.m_phyObjs[0];
            // As a static sensor, the body reports contacts to the handler without moving or
            // pushing anything.
            m_orb.Sensor = true;
            m_orb.Static = true;
            m_orb.SetCollisionHandler(collisionHandler);
            m_orb.Position = pos;
            var colore = new Color(RandomGenConst.GetRand(0f, 1f),
                                   RandomGenConst.GetRand(0f, 1f),
                                   RandomGenConst.GetRand(0f, 1f));

            TextureContainer.GetPage("images/gem").NormTex = TextureContainer.GetTexture("images/gemnorm");
            m_spr = m_shape.sprites[0];

            // The band and the colored piece get WidthScale 40; the flat black copy is 1.2 times
            // that (48) and shares the position, angle and pivot of the colored one.
            int width = 20;
            m_band = TextureContainer.GetSprite("images/humanClean",
                     new Rectangle(923, 181, 60, 25),
                     new Vector2(0, 34), m_spr.Depth + RandomGenOther.GetRand(0f, 1f));
            m_band.WidthScale = width * 2;
            m_band.Color = colore;

            m_ding1 = TextureContainer.GetSprite("images/humanClean",
                     new Rectangle(407, 21, 46, 40),
                     new Vector2(0, 34), m_band.Depth + RandomGenOther.GetRand(0f, 0.01f));
            m_ding1.WidthScale = width * 2;
            m_ding1.Color = colore;

            m_ding2 = TextureContainer.GetSprite("images/humanClean",
                     new Rectangle(407, 21, 46, 40),
                     new Vector2(0, 34), m_band.Depth - RandomGenOther.GetRand(0f, 0.01f));
            m_ding2.FlatColor = true;
            m_ding2.WidthScale = m_ding1.WidthScale * 1.2f;
            m_ding2.Color = Color.Black;

            // At width 40 the origin is (0, -10); both pieces share it so they turn about the same
            // point.
            m_ding1.Origin = new Vector2(0f, -m_ding1.WidthScale/4);
            m_ding2.Origin = m_ding1.Origin;

            

        }

        public SpriteInstance Sprite { get { return m_spr; } }

        public void Draw(TimeTracker gameTime) {
            m_timer += gameTime.ElapsedMilli;
            // The fly-away runs only after pickup and ends once the physics object is disabled,
            // after which GemRoom stops drawing this gem and counts it in the score.
            if (!Enabled && m_orb.Enabled)
            {
                // Rises by FractionOfSecond × 1000 each frame; once above Y -400, alpha drops by
                // twice FractionOfSecond per frame until it reaches zero.
                m_orb.Position -= new Vector2(0, gameTime.FractionOfSecond * 1000);
                if (m_orb.Position.Y < -400)
                {
                    m_spr.Alpha -= gameTime.FractionOfSecond * 2;
                    if (m_spr.Alpha <= 0)
                    {
                        m_orb.Enabled = false;
                    }
                }
            }

            m_spr.Position = m_orb.Position;
            m_spr.Draw(gameTime);

            // The offset scales with the band width: at WidthScale 40 it is (3.2, 16).
            m_band.Position = m_spr.Position + new Vector2(m_band.WidthScale * 0.08f, m_band.WidthScale * 0.4f);
            m_band.Draw(gameTime);

            // The sine of m_timer/400 swings between -1 and 1 radian, with one full swing about
            // every 2513 ms.
            m_ding1.Rotation = (float)Math.Sin(m_timer / 400f);
            m_ding2.Rotation = m_ding1.Rotation;

            // Hangs 5 units below the band at width 40.
            m_ding1.Position = m_band.Position + new Vector2(0, m_band.WidthScale / 8);
            m_ding1.Draw(gameTime);

            m_ding2.Position = m_ding1.Position;
            m_ding2.Draw(gameTime);
        }

        public PhysicalRepresentation Obj { get { return m_orb; } }
    }
}
