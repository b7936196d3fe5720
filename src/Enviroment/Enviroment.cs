/*
 * Abstract base for a level's scenery. Subclasses draw it, update it against the camera position,
 * take a team color and report their bounds, and the score defaults to zero.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;

namespace Enviroment
{
    public abstract class Enviroment
    {
        public abstract void Draw(TimeTracker gameTime);
        public abstract void Update(TimeTracker gameTime, Vector2 camPos);
        public abstract void SetTeamColor(Color c);
        public abstract Rectangle GetEnvDim();
        public virtual int GetScore()
        {
            return 0;
        }
    }
}
