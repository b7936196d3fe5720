/*
 * A sandbox for one physics shape. It initializes the physics manager and builds the shape from
 * the given definition. Pad 0 pushes the shape's first body, and each update steps the simulation.
 * Escape closes the screen.
 */
using TormeBex;
using Renderer;
using VisualMods;
using Microsoft.Xna.Framework; 
namespace Screens
{
    public class TestScreen : Screen
    {
        PhysicsShape m_shape;
        SpriteInstance m_originMarker;
        public TestScreen(PhysicsShapeDefinition def)
            :base(false, false, false)
        {
            m_originMarker = TextureContainer.GetSprite("images/whitesquare", Vector2.Zero, 0f);
            PhysicsHandler.PhysicsObjectManager.Initialize(200, 200);
            m_shape = new PhysicsShape(def, true);
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_originMarker.Draw(gameTime);
            m_shape.Draw(gameTime);
            
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.HoldingLeft(0) > 0)
            {
                // Each held direction adds 1000 per second to the velocity of body 0, scaled by
                // frame time. At 1/60 s that is about 16.7 per frame. Directions add up, so
                // diagonals combine.
                m_shape.m_phyObjs[0].Velocity += new Vector2(-1000, 0) * gameTime.FractionOfSecond;
            }
            if (ControlManager.HoldingRight(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(1000, 0)*gameTime.FractionOfSecond;
            }
            if (ControlManager.HoldingUp(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(0, -1000)*gameTime.FractionOfSecond;
            }
            if (ControlManager.HoldingDown(0) > 0)
            {
                m_shape.m_phyObjs[0].Velocity += new Vector2(0, 1000) * gameTime.FractionOfSecond;
            }
            if (ControlManager.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                ScreenStorage.PopScreen("");
            }
        }
        public override void Update(TimeTracker gameTime)
        {
            // The simulation is stepped before the shape's own update.
            PhysicsHandler.PhysicsObjectManager.Update(gameTime, 1);
            m_shape.Update(gameTime);
        }
    }
}
