using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using TormeBex;

/// <summary>
/// The physics wrapper as the game drives it: bodies made through PhysicsObjectManager and the
/// first-commit shape classes, stepped with 60 fps frames.
/// </summary>
[Collection("Game")]
public class PhysicsTests
{
    static readonly TimeTracker sm_frame = new TimeTracker { ElapsedMilli = 16, FractionOfSecond = 1f / 60f };
    readonly GameFixture m_game;

    public PhysicsTests(GameFixture game)
    {
        m_game = game;
    }

    static PhysicsTests()
    {
        // PhysicsObtuseShape draws a random depth.
        RandomGenConst.Init(1);
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            PhysicsObjectManager.Update(sm_frame, 1f);
        }
    }

    /// <summary>
    /// A box part as PhysicsShapeDefinition writes them: points around the origin, no closing point.
    /// </summary>
    static PhysicsObtuseShape Box(float w, float h)
    {
        PhysicsObtuseShape s = new PhysicsObtuseShape();
        s.AddPoint(new Vector2(-w / 2, -h / 2));
        s.AddPoint(new Vector2(w / 2, -h / 2));
        s.AddPoint(new Vector2(w / 2, h / 2));
        s.AddPoint(new Vector2(-w / 2, h / 2));
        return s;
    }

    [Fact]
    public void DynamicShapeFallsAndRestsOnStaticOne()
    {
        PhysicsObjectManager.Initialize(400, 200);
        // Ground as SimpleRect makes it: top edge at y = 100.
        PhysicalRepresentation ground = PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(-500, 100, 1000, 50), Category.Cat1, true);
        ground.Static = true;
        ground.CollisionCategory = Category.Cat4;
        PhysicalRepresentation box = Box(40, 40).GenerateObject();
        box.Position = new Vector2(0, -100);

        Run(30);
        Assert.True(box.Position.Y > -100 && box.Velocity.Y > 0);
        Run(240);
        Assert.InRange(box.Position.Y, 77f, 81f);
        Assert.True(box.Velocity.Length() < 5f);
        Assert.Equal(0f, ground.Position.Y - 125f, 3);
    }

    [Fact]
    public void FalseHandlerFiresEveryStepTrueHandlerOnceUntilSeparation()
    {
        PhysicsObjectManager.Initialize(0, 200);
        // Spawn-zone style sensors (FieldScreen): one answers false, one true.
        PhysicalRepresentation zoneFalse = PhysicsObjectManager.CreatePhysicalRepresentation(new Vector2(0, 0), new Vector2(200, 200), Category.Cat1, true);
        zoneFalse.Sensor = true;
        zoneFalse.Static = true;
        PhysicalRepresentation zoneTrue = PhysicsObjectManager.CreatePhysicalRepresentation(new Vector2(1000, 0), new Vector2(200, 200), Category.Cat1, true);
        zoneTrue.Sensor = true;
        zoneTrue.Static = true;
        int falseCount = 0, trueCount = 0, separations = 0;
        zoneFalse.SetCollisionHandler((f1, f2, c) => { Assert.Same(zoneFalse.GetGeom(), f1.Body); falseCount++; return false; });
        zoneTrue.SetCollisionHandler((f1, f2, c) => { Assert.Same(zoneTrue.GetGeom(), f1.Body); trueCount++; return true; });
        zoneTrue.SetSeparateHandler((f1, f2) => separations++);

        PhysicalRepresentation a = PhysicsObjectManager.CreatePhysicalRepresentation(20, new Vector2(0, 0), Category.Cat1, true);
        PhysicalRepresentation b = PhysicsObjectManager.CreatePhysicalRepresentation(20, new Vector2(1000, 0), Category.Cat1, true);
        for (int i = 1; i <= 10; i++)
        {
            int before = falseCount;
            Run(1);
            // At 200 steps a second a 60 fps frame takes 3 or 4 steps, each reporting again.
            Assert.InRange(falseCount - before, 3, 4);
        }
        Assert.Equal(1, trueCount);
        Assert.Equal(0, separations);

        b.Position = new Vector2(1500, 0);
        Run(2);
        Assert.Equal(1, separations);
        b.Position = new Vector2(1000, 0);
        Run(2);
        Assert.Equal(2, trueCount);

        // Cleared as CoinKini does: no more reports.
        zoneFalse.SetCollisionHandler(null);
        int cleared = falseCount;
        Run(3);
        Assert.Equal(cleared, falseCount);
    }

    [Fact]
    public void HandPinnedToStaticAnchorHoldsUnderImpulses()
    {
        PhysicsObjectManager.Initialize(400, 200);
        // An arm and a hand sensor joined as PhysicsJoints type 0 does it.
        PhysicsObtuseShape armDef = Box(60, 20);
        PhysicalRepresentation arm = armDef.GenerateObject();
        arm.Position = new Vector2(-30, 0);
        PhysicalRepresentation hand = PhysicsObjectManager.CreatePhysicalRepresentation(20, new Vector2(20, 0), Category.Cat1, true);
        hand.Sensor = true;
        PhysicsJoints joints = new PhysicsJoints();
        joints.AddJoint(0, 0, 1, new Vector2(0, 0));
        List<FarseerPhysics.Dynamics.Joints.Joint> made = joints.GenerateObject(new List<PhysicalRepresentation> { arm, hand }, true);
        Assert.Single(made);
        Assert.Same(arm.GetGeom(), made[0].BodyA);

        // The grip as PlayerController.WeldJoint makes it.
        PhysicalRepresentation anchor = PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(0, 0, 10, 10), Category.Cat2, true);
        anchor.Sensor = true;
        anchor.Static = true;
        anchor.Position = hand.Position;
        JointFactory.CreateRevoluteJoint(PhysicsObjectManager.GetSimulation(), hand.GetGeom(), anchor.GetGeom(), anchor.GetGeom().GetLocalPoint(hand.GetGeom().WorldCenter));

        Vector2 grip = anchor.Position;
        for (int i = 0; i < 180; i++)
        {
            Vector2 dir = new Vector2((float)Math.Cos(i * 0.1), (float)Math.Sin(i * 0.1));
            arm.ApplyImpulse(10000 * dir * sm_frame.FractionOfSecond);
            hand.ApplyImpulse(1000 * dir * sm_frame.FractionOfSecond);
            Run(1);
            Assert.True((hand.Position - grip).Length() < 5f, "hand slipped at frame " + i);
        }
        Assert.Equal(grip, anchor.Position);
        // The arm swings about the hand but stays attached to it.
        FarseerPhysics.Dynamics.Joints.RevoluteJoint elbow = (FarseerPhysics.Dynamics.Joints.RevoluteJoint)made[0];
        Assert.True((elbow.WorldAnchorA - elbow.WorldAnchorB).Length() * PhysicsObjectManager.CONVERSION < 5f);
    }

    [Fact]
    public void TestPointFindsNothingInFreeSpace()
    {
        PhysicsObjectManager.Initialize(400, 200);
        PhysicalRepresentation ground = PhysicsObjectManager.CreatePhysicalRepresentation(new Rectangle(-500, 100, 1000, 50), Category.Cat1, true);
        ground.Static = true;
        PhysicsObjectManager.CreatePhysicalRepresentation(30, new Vector2(300, -300), Category.Cat1, true);
        World w = PhysicsObjectManager.GetSimulation();
        // As GemRoom and ClockCatcher probe a spawn point and 30 px around it.
        Vector2 free = new Vector2(0, -300) / PhysicsObjectManager.CONVERSION;
        Assert.Null(w.TestPoint(free));
        Assert.Null(w.TestPoint(free + new Vector2(30, 0) / PhysicsObjectManager.CONVERSION));
        Assert.Same(ground.GetGeom(), w.TestPoint(new Vector2(0, 120) / PhysicsObjectManager.CONVERSION).Body);
        Assert.NotNull(w.TestPoint(new Vector2(310, -300) / PhysicsObjectManager.CONVERSION));
    }

    [Fact]
    public void BoundsOfRotatedShapeHaveRightHeight()
    {
        PhysicsObjectManager.Initialize(400, 200);
        PhysicalRepresentation part = Box(100, 20).GenerateObject();
        part.Static = true;
        part.Position = new Vector2(50, -200);
        Assert.Same(part.GetGeom(), part.GetFixtures()[0].Body);
        // Only the bounds are read, so the shape is made without its renderer-bound constructor.
        PhysicsShape shape = (PhysicsShape)RuntimeHelpers.GetUninitializedObject(typeof(PhysicsShape));
        shape.m_phyObjs = new List<PhysicalRepresentation> { part };

        // Farseer's polygon skin may add up to a pixel on each side.
        Assert.InRange(shape.GetBoundMaxs().Y - shape.GetBoundMins().Y, 19.9f, 22.5f);
        part.Rotation = MathHelper.PiOver2;
        Assert.InRange(shape.GetBoundMaxs().Y - shape.GetBoundMins().Y, 99.9f, 102.5f);
        Assert.InRange(-shape.GetBoundMins().Y, 249.9f, 251.5f);
        part.Rotation = MathHelper.PiOver4;
        float diag = 120f / (float)Math.Sqrt(2);
        Assert.InRange(shape.GetBoundMaxs().Y - shape.GetBoundMins().Y, diag - 0.1f, diag + 2.5f);
    }

    /// <summary>
    /// The shape editor (StartScreen): deleting a shape takes its joints with it, moves the others'
    /// shape indices down with their shapes and forgets the earlier pick, so the model still builds.
    /// </summary>
    [Fact]
    public void EditorDeleteKeepsJointsOnTheirShapes()
    {
        m_game.Run(() =>
        {
            while (ScreenStorage.ScreenCount() > 0)
                ScreenStorage.PopScreen();
            Renderer.SceneRenderer.MoveCamera(new Vector2(), 0f, 1f);
            PhysicsShapeDefinition def = new PhysicsShapeDefinition();
            Screens.StartScreen editor = new Screens.StartScreen(def);
            for (int i = 0; i < 3; i++)
                editor.CreateRect(new Vector2(200 * i, 0), new Vector2(40, 40));
            void Pick(int column)
            {
                m_game.Frame(m_game.MouseAt(new Vector2(200 * column - 20, -20), false, true));
                m_game.Frame(m_game.MouseAt(new Vector2(200 * column - 20, -20), false));
            }
            Pick(1);
            Pick(2);
            m_game.Press(Keys.J);
            Assert.Equal(new List<int> { 2, 1 }, def.m_joints.m_bodies);

            Pick(0);
            m_game.Press(Keys.Delete);
            Assert.Equal(new List<int> { 1, 0 }, def.m_joints.m_bodies);
            Pick(1); // now shape 0, and no shape picked before it
            m_game.Press(Keys.J);
            Assert.Equal(2, def.m_joints.m_bodies.Count);

            m_game.Press(Keys.Space);
            m_game.WaitFor<Screens.TestScreen>(1);
        });
    }
}
