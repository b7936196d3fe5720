/*
 * Builds an arena of static blocks and runs a chain of gem pickups inside it. The constructor lays
 * out the blocks, gives each one a matching bevelled box for drawing, and spawns the first gem.
 * When a gem is touched, OnGemCollide disables it, bursts particles, plays a sound and spawns the
 * next gem. The next gem goes at a random free spot that is not too close to the last one.
 * GemKini.Draw then flies the collected gem away until its physics object is disabled. GetScore
 * counts those finished gems, and Draw skips them.
 */
using System.Collections.Generic;
using System.Linq;


using Renderer;
using TormeBex;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using PhysicsHandler;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using VisualMods;

namespace Enviroment
{
    public class GemRoom : Enviroment
    {
        List<SimpleRect> m_rects;
        List<GemKini> m_gems;

        /// <summary>
        /// Where the last gem went; SpawnGem rejects points within 500 of it. The start value
        /// (-400, 0) keeps the first gem away from that point.
        /// </summary>
        Vector2 m_lastGem;

        List<BevelledBox> m_boxes;
        private PhysicsShapeDefinition m_gemDef;
        private SoundEffect m_sfx;

        SpriteInstance m_bg;

        public GemRoom(Color c)
        {
            m_bg = TextureContainer.GetSprite(
                "images/graydient", new Vector2(), -1f);
            m_bg.Color = c;
            m_bg.FlatColor = false;
            m_sfx = SoundManager.GetSoundEffect("sfx/coins");

            m_lastGem = new Vector2(-400, 0);

            // The gem page's normal and specular textures are set before the definition is
            // generated, and that one definition is shared by every gem.
            TextureContainer.GetPage("images/gem").NormTex = TextureContainer.GetTexture("images/gemnorm");
            TextureContainer.GetPage("images/gem").SpecTex = TextureContainer.GetTexture("images/whitesquare");
            m_gemDef = PhysicsShapeDefinition.Generate(2);

            m_rects = new List<SimpleRect>();
            // The first four rectangles form the floor, the ceiling and the two side walls around
            // the ±1200 × ±550 area where gems spawn. The rest are obstacles inside it.
            m_rects.Add(new SimpleRect(new Rectangle(-1300, 550, 2600, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-1300, -950, 2600, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-1200, -1000, 120, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(1080, -1000, 120, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(600, -700, 600, 250)));
            m_rects.Add(new SimpleRect(new Rectangle(-1200, -700, 600, 250)));
            m_rects.Add(new SimpleRect(new Rectangle(-810, -200, 150, 150)));
            // Turning a square by a quarter pi makes it stand as a diamond.
            m_rects.Last().PhysObj.Rotation = MathHelper.PiOver4;
            m_rects.Add(new SimpleRect(new Rectangle(660, -200, 150, 150)));
            m_rects.Last().PhysObj.Rotation = MathHelper.PiOver4;
            m_rects.Add(new SimpleRect(new Rectangle(-680, 420, 80, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(600, 420, 80, 400)));
            m_rects.Add(new SimpleRect(new Rectangle(-340, -620, 80, 350)));
            m_rects.Add(new SimpleRect(new Rectangle(260, -620, 80, 350)));


            m_rects.Add(new SimpleRect(new Rectangle(-200, 60, 400, 150)));


            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].Sprite.Depth = -0.1f;
                // Blocks are the room color with each channel divided by three (integer division),
                // so (90, 150, 240) becomes (30, 50, 80).
                m_rects[i].Sprite.Color = new Color(c.R / 3, c.G / 3, c.B / 3);
            }

            m_boxes = new List<BevelledBox>();

            for (int i = 0; i < m_rects.Count; i++)
            {
                // Each bevelled box is built from its rectangle's position, size, rotation, depth
                // and color, so the drawn shape matches the physical one. Draw renders these
                // boxes, not the rectangle sprites.
                m_rects[i].PhysObj.CollisionCategory = Category.Cat3;
                m_boxes.Add(new BevelledBox(m_rects[i].PhysObj.Position,
                                            m_rects[i].Sprite.SurfaceScale, 16, m_rects[i].PhysObj.Rotation,
                                            m_rects[i].Sprite.Depth,
                                            m_rects[i].Sprite.Color,
                                            6f));
            }

            m_gems = new List<GemKini>();


            SpawnGem();
        }

        public override int GetScore()
        {
            // A gem counts only after its fly-away has finished and its physics object is
            // disabled, not at the moment it is touched.
            int p = 0;
            for (int i = 0; i < m_gems.Count; i++)
            {
                if (!m_gems[i].Obj.Enabled)
                {
                    p++;
                }
            }

            return p;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Position = SceneRenderer.GetCameraPosition();
            // The background is centered on the camera and sized to the screen divided by the
            // zoom, so it fills the view at any zoom. A 1280×720 screen at zoom 2 gives 640×360.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();

            m_bg.Draw(gameTime);
            for (int i = 0; i < m_boxes.Count; i++)
            {
                m_boxes[i].Draw(gameTime);
            }


            int ps = 0;
            for (int i = 0; i < m_gems.Count; i++)
            {
                // Finished gems stay in the list so GetScore can count them, but they are no
                // longer drawn.
                if (m_gems[i].Obj.Enabled)
                {
                    m_gems[i].Draw(gameTime);
                }
                else ps++;
            }
        }

        public override void Update(TimeTracker gameTime, Vector2 camPos)
        {
        }

        public override void SetTeamColor(Color c)
        {

        }

        public void SpawnGem()
        {
            Vector2 pos;
            // Samples random points until one passes both checks; the loop has no limit on tries.
            bool pass = false;
            do
            {
                pos = new Vector2(
                    RandomGenOther.GetRand(-1200f, 1200f),
                    RandomGenOther.GetRand(-550f, 550f));

                // A point closer than 500 to the previous gem is rejected.
                pass = (m_lastGem - pos).Length() < 500;

                // TestPoint works in simulation units, so pixel positions and the 30-unit probe
                // offsets are divided by CONVERSION. A point is rejected if any fixture lies under
                // it or 30 units left, right, above or below it.
                var unitInSpace = pos / PhysicsObjectManager.CONVERSION;

                
                pass = pass || PhysicsObjectManager.GetSimulation().TestPoint(unitInSpace) != null ||
                        PhysicsObjectManager.GetSimulation().TestPoint(
                        unitInSpace + new Vector2(30, 0) / PhysicsObjectManager.CONVERSION) != null ||
                        PhysicsObjectManager.GetSimulation().TestPoint(
                        unitInSpace + new Vector2(-30, 0) / PhysicsObjectManager.CONVERSION) != null ||
                        PhysicsObjectManager.GetSimulation().TestPoint(
                        unitInSpace + new Vector2(0, 30) / PhysicsObjectManager.CONVERSION) != null ||
                        PhysicsObjectManager.GetSimulation().TestPoint(
                        unitInSpace + new Vector2(0, -30) / PhysicsObjectManager.CONVERSION) != null;
            } while (pass);
            m_lastGem = pos;
            m_gems.Add(new GemKini(pos, OnGemCollide, m_gemDef));
        }

        /// <summary>
        /// Matches the gem whose body is on either side of the contact. Only the first contact
        /// while the gem is still Enabled triggers the pickup, so later contacts during the
        /// fly-away do nothing.
        /// </summary>
        public bool OnGemCollide(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact c)
        {
            
            for (int i = 0; i < m_gems.Count; i++)
            {
                if (m_gems[i].Obj.GetGeom() == f1.Body || m_gems[i].Obj.GetGeom() == f2.Body)
                {

                    if (m_gems[i].Enabled)
                    {
                        // Clearing Enabled starts the fly-away in GemKini.Draw.
                        m_gems[i].Enabled = false;

                        for (int k = 0; k < 20; k++)
                        {
                            // Twenty particles use the gem's sprite image and position. Each gets
                            // a vector of length 300 to 600, pointing within ±0.8 radians of (0,
                            // -1).
                            ParticleManager.GetParticle().Initialize(
                                m_gems[i].Sprite.GetSpriteImage(),
                                m_gems[i].Sprite.Position,
                                m_gems[i].Sprite.Depth + RandomGenIncon.GetRand(0f, 0.1f),
                                RandomGenIncon.GetRandInt(600, 1000),
                                RandomGenIncon.GetRand(300f, 600f) * MathTools.VectorTools.Rotate(new Vector2(0, -1), RandomGenIncon.GetRand(-0.8f, 0.8f)),
                                true,
                                Color.White,
                                Color.White,
                                m_gems[i].Sprite.WidthScale,
                                m_gems[i].Sprite.WidthScale * 0.2f,
                                false,
                                new Vector2(0, 400));
                        }
                        // A random value in ±0.3 goes with each coin sound, so repeated pickups
                        // vary.
                        SoundManager.AddSoundToPlay(m_sfx, 1f, RandomGenIncon.GetRand(-0.3f, 0.3f), 0);
                        // The next gem is appended while the loop runs; the loop reads Count again
                        // each pass, and the new gem's body does not match this contact.
                        SpawnGem();

                    }
                }
            }

            // Returning true keeps the contact enabled in Farseer; because the gem is a sensor, it
            // still has no physical response.
            return true;
        }

        public override Rectangle GetEnvDim()
        {
            return new Rectangle(-1000, 200, 2000, -200);
        }
    }
}
