using Microsoft.Xna.Framework;

namespace GameComponents
{
    /// <summary>
    /// The length of the last frame, in the two forms the screens use.
    /// </summary>
    public class TimeTracker
    {
        public int ElapsedMilli;
        public float FractionOfSecond;

        public void Update(GameTime gameTime)
        {
            ElapsedMilli = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            FractionOfSecond = (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
