/*
 * Shows one named sprite at the origin until any input arrives, then pops itself off the screen
 * stack.
 */
using Renderer; 
namespace Screens
{
    public class ImageScreen : Screen
    {
        SpriteInstance spr;
        public ImageScreen(string name)
            :base(false, false, false)
        {
            spr = TextureContainer.GetSprite(name, Microsoft.Xna.Framework.Vector2.Zero, 0f);
        }
        public override void Draw(TimeTracker gameTime)
        {
            spr.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Any result of zero or more from DetectInput closes the screen.
            if (ControlManager.DetectInput() >= 0)
            {
                ScreenStorage.PopScreen("");
            }
        }
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
