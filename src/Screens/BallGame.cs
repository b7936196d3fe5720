/*
 * Runs a ball game: a box of frictionless walls with a center post, a bouncy ball whose speed is
 * capped, and a jointed physics player driven by a PlayerController. The constructor sets up
 * music, the physics world, the walls, the ball and a player definition, then GeneratePlayer
 * builds the ragdoll body, dresses it and wires its joints. Each Update caps the ball's speed,
 * steps the physics, then updates the player and the camera. OnRegainFocus reads a string from the
 * screen that closed to pick the control scheme or to back out to the top menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using TormeBex;
using PhysicsHandler;
using GameComponents;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics.Contacts;
using Screens.Menus;
using FarseerPhysics.Dynamics;

namespace Screens
{
    class BallGame : Screen
    {
        SpriteInstance m_ballSpr;
        PhysicalRepresentation m_ball;

        PlayerController m_player;
        PhysicsShape m_playerShape;
        PhysicsShapeDefinition m_playerDef;

        List<SpriteInstance> m_ground;

        List<PhysicalRepresentation> m_playerZones;

        SkyDrawer m_Bg;

        Vector2 m_cam;
        Vector2 m_camVel;

        RenderLight m_light;

        List<Color> m_playerColors;
        List<List<OutfitDefinition>> m_outfits;

        List<SimpleRect> m_rects;

        /// <summary>
        /// Largest length the ball's velocity may have; Update scales it down to this before each
        /// physics step.
        /// </summary>
        float MaxBallSpeed = 4;

        public BallGame(List<List<OutfitDefinition>> outfits)
            : base(false, false, false)
        {
            List<String> songs = new List<String>();
            songs.Add("incompetech/Hero Down");
            songs.Add("incompetech/Majestic Hills");
            songs.Add("incompetech/String Impromptu Number 1");
            songs.Add("incompetech/The Descent");
            // Queues the four tracks in the shared MP3 player as soon as the screen is built.
            MusicPlayer.Mp3MusicPlayer.Initialize(songs, true, true, false);
            m_camVel = new Vector2();
            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);

            m_outfits = outfits;

            m_light = new RenderLight(new Vector3(300, -100, 130), 1, 1000, Color.Cyan);

            m_ground = new List<SpriteInstance>();

            m_rects = new List<SimpleRect>();

            m_Bg = new SkyDrawer(RandomGenIncon.GetRand, RandomGenIncon.GetRandInt, new Vector2());

            // Resets the shared physics manager, so it must run before any of the rectangles, the
            // ball or the player are created.
            PhysicsObjectManager.Initialize(400, 200);

            // Floor (y 400 to 500), ceiling (y -500 to -400), left and right walls (x -900 to -850
            // and 850 to 900) and a center post from x -30 to 30 that rises from the floor to y
            // 200.
            m_rects.Add(new SimpleRect(new Rectangle(-1000, 400, 2000, 100)));
            m_rects.Add(new SimpleRect(new Rectangle(-1000, -500, 2000, 100)));
            m_rects.Add(new SimpleRect(new Rectangle(-900, -1000, 50, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(850, -1000, 50, 2000)));
            m_rects.Add(new SimpleRect(new Rectangle(-30, 200, 60, 300)));

            // With no friction on the walls, the ball keeps its tangential speed when it hits
            // them.
            for (int i = 0; i < m_rects.Count; i++)
            { m_rects[i].PhysObj.FrictionCoeff = 0; }

            // The sprite is 80 wide and the physics circle has radius 80 / 2 = 40, so the drawn
            // ball matches its body.
            int ballSize = 80;
            m_ballSpr = TextureContainer.GetSprite("images/whitecircle", new Vector2(), 100);
            m_ballSpr.WidthScale = ballSize;

            m_ball = new PhysicalRepresentation(PhysicsObjectManager.GetSimulation(), ballSize / 2, new Vector2(0, -100), Category.Cat2, true);
            // Bounciness 1 with no friction makes bounces keep their speed; only the cap in Update
            // limits it.
            m_ball.Bounciness = 1;
            m_ball.FrictionCoeff = 0;

            // Clears contacts recorded while the level was being built, before the player's bodies
            // are added.
            PhysicsObjectManager.GetSimulation().ContactList.Clear();

            TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm"); ;

            m_playerDef = PhysicsShapeDefinition.Generate(1);
            Vector2 v;
            v = new Vector2();
            v.Y = 0;
            // Since v.X starts at 0, 0.7 * 0 leaves the player at the origin, the same spot
            // FullGenPlayer uses.
            v.X = 0.7f * v.X;
            GeneratePlayer(v);
        }

        /// <summary>
        /// Rebuilds the player at the origin, clearing the contact list first as the constructor
        /// does.
        /// </summary>
        public void FullGenPlayer()
        {
            Vector2 v;
            v = new Vector2();
            v.Y = 0;
            v.X = 0;
            PhysicsObjectManager.GetSimulation().ContactList.Clear();
            GeneratePlayer(v);
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_rects.Count; i++)
            {
                m_rects[i].Draw(gameTime);
            }

            m_ballSpr.Position = m_ball.Position;
            m_ballSpr.Draw(gameTime);

            m_light.range = 10000;
            m_light.color = Color.LightGoldenrodYellow;
            // Keeps the light 900 to the right of the camera; the camera's Y is negated, so the
            // light moves opposite to it vertically.
            m_light.pos = new Vector3(SceneRenderer.GetCameraPosition().X + 900, -SceneRenderer.GetCameraPosition().Y + 400, 140);
            m_light.Draw(gameTime);


            m_Bg.Draw(gameTime);

            // The player's body is drawn only after the controller's first frame, while the
            // controller itself is drawn every frame.
            if (m_player.FirstFramePassed)
            {
                m_playerShape.Draw(gameTime);
            }
            m_player.Draw(gameTime);

            for (int i = 0; i < m_ground.Count; i++)
            {
                m_ground[i].Draw(gameTime);
            }

            for (int i = 0; i < 3; i++)
            {
                float perm = TextDrawFlickerManager.GetVal();
                Color c = new Color(perm * i, perm * i, perm * i);
                if (i == 2) {

                    Vector2 shadowOffset = new Vector2(10, 10);
                    c = Color.Black;
                    c.A = 128;
                }
            }
        }

        /// <summary>
        /// Moves the camera toward the origin only while this screen is on top of the stack, so any
        /// screen opened over it keeps control of the camera.
        /// </summary>
        public void MoveCam(TimeTracker gameTime)
        {
            if (ScreenStorage.PeekScreen() == this)
            {
                SceneRenderer.MoveCamera(new Vector2(), 0, 0.75f);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            m_player.HandleInput(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {

            m_Bg.Update(gameTime);

            // Clamps the speed while keeping its direction: a velocity of (6, 8) has length 10 >
            // 4, normalizes to (0.6, 0.8) and becomes (2.4, 3.2).
            if (m_ball.GetGeom().LinearVelocity.Length() > MaxBallSpeed)
            {
                m_ball.GetGeom().LinearVelocity = Vector2.Normalize(m_ball.GetGeom().LinearVelocity) * MaxBallSpeed;
            }

            // Steps the physics after the clamp, so the ball never enters a step faster than
            // MaxBallSpeed.
            PhysicsObjectManager.Update(gameTime, 1f);

            m_player.Update(gameTime);
            m_playerShape.Update(gameTime);

            MoveCam(gameTime);
        }

        /// <summary>
        /// Builds the player's ragdoll from m_playerDef at pos, dresses it, swaps each sensor body
        /// that has a joint for a small circular body, adds joint friction or limits, and hands the
        /// shape to a new PlayerController.
        /// </summary>
        void GeneratePlayer(Vector2 pos)
        {
            m_playerShape = new PhysicsShape(m_playerDef, false);

            // Each physics object of the shape ends up at pos.
            for (int i = 0; i < m_playerShape.m_phyObjs.Count; i++)
            {
                m_playerShape.m_phyObjs[i].Position += new Vector2(5000, -1000);
                m_playerShape.m_phyObjs[i].Position = pos;
            }



            String fname = NameGenerator.GetFirstName((char)RandomGenConst.GetRandInt(65, 91));
            String lirname = NameGenerator.GetLastName((char)RandomGenConst.GetRandInt(65, 91));
            String name = fname + " " + lirname;

            // Squaring before inverting biases the mix toward light skin: a roll of 0.5 gives 1 -
            // 0.25 = 0.75, so the color is 75% skinLight and 25% skinTan.
            float tanning = RandomGenConst.GetRand(0, 1);
            tanning *= tanning;
            tanning = 1 - tanning;

            Vector3 skinLight = new Vector3(253, 200, 158) / (255);
            Vector3 skinTan = new Vector3(68, 34, 6) / 255;
            Color skinColor = new Color(skinLight * tanning + skinTan * (1 - tanning));

            // The same random amount between 0 and 4 is added to every sprite's depth, so the
            // whole body shifts together in draw order.
            float hairType = RandomGenConst.GetRand(0, 4);
            for (int i = 0; i < m_playerShape.sprites.Count; i++)
            {
                m_playerShape.sprites[i].Depth += hairType;
            }

            Color hotPink = Color.Lime;
            OutfitDefinition out1 = null;
            {
                // Requires m_outfits to hold at least one list; an outfit is chosen at random from
                // the first list, and a default OutfitDefinition(true) is applied when that list
                // is empty or the chosen outfit is nil.
                if (m_outfits[0].Count != 0)
                {
                    out1 = m_outfits[0][RandomGenConst.GetRandInt(0, m_outfits[0].Count)];
                }
                //if not assigned default
                if (out1 == null || out1.IsNil)
                {
                    OutfitDefinition outTemp = new OutfitDefinition(true);
                    outTemp.ApplyToModel(m_playerShape, skinColor, hotPink, false);
                }
                else
                {
                    out1.ApplyToModel(m_playerShape, skinColor, hotPink, false);
                }
            }

            // Turns off collisions between every pair of the player's own bodies, so its limbs
            // don't push each other apart.
            for (int i = 0; i < m_playerShape.m_phyObjs.Count; i++)
            {
                for (int j = 0; j < m_playerShape.m_phyObjs.Count; j++)
                {
                    if (i != j)
                    {
                        m_playerShape.m_phyObjs[i].GetGeom().IgnoreCollisionWith(m_playerShape.m_phyObjs[j].GetGeom());
                    }
                }

                // For a sensor body, the loop finds the first joint that uses it as BodyA or
                // BodyB, builds a circle of radius 20 at that joint's position in the definition
                // plus pos, and rebuilds the joint on the new circle in place of the old body.
                if (m_playerShape.m_phyObjs[i].Sensor)
                {
                    for (int j = 0; j < m_playerShape.jointObjs.Count; j++)
                    {
                        int gradBoxSize = 20;

                        bool foundJoint = false;
                        PhysicalRepresentation pr = null;
                        if (m_playerShape.jointObjs[j].BodyA == m_playerShape.m_phyObjs[i].GetGeom())
                        {
                            foundJoint = true;

                            // This uses index j in both m_playerDef.m_joints.m_pos and jointObjs,
                            // so the definition's joint positions must line up with the shape's
                            // joint list.
                            pr = PhysicsObjectManager.CreatePhysicalRepresentation(gradBoxSize, m_playerDef.m_joints.m_pos[j] + pos, Category.Cat1, true);
                            PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.jointObjs[j]);
                            m_playerShape.jointObjs[j] = FarseerPhysics.Factories.JointFactory.CreateRevoluteJoint(pr.GetGeom(), m_playerShape.jointObjs[j].BodyB, m_playerShape.jointObjs[j].BodyB.GetLocalPoint(pr.GetGeom().Position));

                            PhysicsObjectManager.GetSimulation().AddJoint(m_playerShape.jointObjs[j]);
                        }
                        else if (m_playerShape.jointObjs[j].BodyB == m_playerShape.m_phyObjs[i].GetGeom())
                        {
                            foundJoint = true;
                            pr = PhysicsObjectManager.CreatePhysicalRepresentation(gradBoxSize, m_playerDef.m_joints.m_pos[j] + pos, Category.Cat1, true);
                            PhysicsObjectManager.GetSimulation().RemoveJoint(m_playerShape.jointObjs[j]);
                            m_playerShape.jointObjs[j] = FarseerPhysics.Factories.JointFactory.CreateRevoluteJoint(m_playerShape.jointObjs[j].BodyA, pr.GetGeom(), pr.GetGeom().GetLocalPoint(pr.GetGeom().Position));

                            PhysicsObjectManager.GetSimulation().AddJoint(m_playerShape.jointObjs[j]);
                        }

                        // The circle takes the old body's slot: it stays a sensor, the old body
                        // leaves the physics manager, and the sprite becomes a white circle 2 × 20
                        // = 40 wide with no offset. The circle also ignores the rest of the body,
                        // since it was made after the pair loop above.
                        if (foundJoint)
                        {
                            pr.Sensor = true;
                            PhysicsObjectManager.RemoveObject(m_playerShape.m_phyObjs[i]);
                            m_playerShape.m_phyObjs[i] = pr;
                            m_playerShape.sprites[i] = TextureContainer.GetSprite("images/whitecircle", new Vector2(), m_playerShape.sprites[i].Depth);
                            m_playerShape.sprites[i].WidthScale = gradBoxSize * 2;
                            m_playerShape.offsets[i] = new Vector2();
                            for (int k = 0; k < m_playerShape.m_phyObjs.Count; k++)
                            {
                                if (i != k)
                                {
                                    m_playerShape.m_phyObjs[i].GetGeom().IgnoreCollisionWith(m_playerShape.m_phyObjs[k].GetGeom());
                                }
                            }
                            // Only the first matching joint is rebuilt, so each sensor body is
                            // swapped at most once.
                            break;
                        }
                    }
                }
                m_playerShape.sprites[i].FlatColor = false;
            }


            // Every revolute joint except the last one in the list gets a FrictionJoint on the
            // same bodies and anchors, with MaxTorque 8, to damp its spin. If the last joint is
            // revolute, it is limited to -0.5 to 0.5 radians instead.
            for (int i = 0; i < m_playerShape.jointObjs.Count; i++)
            {
                if (m_playerShape.jointObjs[i] is FarseerPhysics.Dynamics.Joints.RevoluteJoint)
                {
                    if (i < m_playerShape.jointObjs.Count - 1)
                    {
                        FarseerPhysics.Dynamics.Joints.FrictionJoint f = new FarseerPhysics.Dynamics.Joints.FrictionJoint(m_playerShape.jointObjs[i].BodyA, m_playerShape.jointObjs[i].BodyB, ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.jointObjs[i]).LocalAnchorA, ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.jointObjs[i]).LocalAnchorB);
                        f.MaxTorque = 8f;
                        PhysicsObjectManager.GetSimulation().AddJoint(f);
                    }
                    else
                    {
                        ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.jointObjs[i]).LowerLimit = -0.5f;
                        ((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_playerShape.jointObjs[i]).UpperLimit = 0.5f;
                    }
                }
            }

            // Nil serves as the controller's callback, so nothing happens when the controller
            // invokes it.
            m_player = new PlayerController(m_playerShape, m_playerDef, Nil, true, null);
            m_player.SetControls(0);
        }

        public void Nil() { }

        /// <summary>
        /// The strings "-1" to "3" choose the control index passed to SetControls; any other string
        /// leaves player at -2, so the controls stay as they are. "ErrorOccured" pops the top
        /// screen and builds a TopMenu.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            int player = -2;
            base.OnRegainFocus(applicatorInfo);

            if (applicatorInfo == "-1")
            { player = -1; }
            if (applicatorInfo == "0")
            { player = 0; }
            if (applicatorInfo == "1")
            { player = 1; }
            if (applicatorInfo == "2")
            { player = 2; }
            if (applicatorInfo == "3")
            { player = 3; }

            if (player >= -1)
            {
                m_player.SetControls(player);
            }


            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                new TopMenu();
            }
        }
    }
}
