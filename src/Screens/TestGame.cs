using System.IO;

using PhysicsHandler;
using TormeBex;

using Microsoft.Xna.Framework;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace Screens
{
    public class TestGame : Screen
    {
        private PhysicsShapeDefinition m_wizrd;
        private PhysicsShape m_shape;
        private FixedAngleJoint m_limbAngle;

        public TestGame() : base(false, false, false)
        {
            PhysicsObjectManager.Initialize(0, 200);

            // The reader is closed as soon as the definition is built, so the model file is open
            // only during construction.
            BinaryReader input = new BinaryReader(new StreamReader("wizrad.mod").BaseStream);
            m_wizrd = new PhysicsShapeDefinition(input, null, 1, 0);
            input.Close();

            m_shape = new PhysicsShape(m_wizrd, true);
            // Only the body at jointObjs[2] gets this angle joint, so the right stick turns just
            // that one limb.
            m_limbAngle = new FixedAngleJoint(m_shape.jointObjs[2].BodyB);
            m_limbAngle.TargetAngle = 0;
            // A much smaller impulse cap lets the joint pull the limb only gently toward its
            // target.
            m_limbAngle.MaxImpulse /= 10000;
            m_limbAngle.Softness = 0.4f;

            PhysicsObjectManager.GetSimulation().AddJoint(m_limbAngle);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_shape.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.HoldingLeft(0) > 0)
            {
                // Scaled by frame time so the push is per second: at 60 fps each frame adds about
                // 16.7.
                m_shape.m_phyObjs[0].Velocity += new Vector2(-1000 * gameTime.FractionOfSecond, 0);
            }
            if (ControlManager.HoldingRight(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(1000 * gameTime.FractionOfSecond, 0);
            }
            if (ControlManager.HoldingUp(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(0, -1000 * gameTime.FractionOfSecond);
            }
            if (ControlManager.HoldingDown(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(0, 1000 * gameTime.FractionOfSecond);
            }

            // The target changes only while the stick is off centre, so a released stick leaves
            // the limb at its last angle.
            if (ControlManager.RightStick(0).Length() > 0)
            {
                m_limbAngle.TargetAngle = MathTools.VectorTools.GetAngleFromVector(ControlManager.RightStick(0));
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            PhysicsHandler.PhysicsObjectManager.Update(gameTime, 1);
            m_shape.Update(gameTime);
        }
    }
}
