using GameComponents;

namespace Renderer
{
    /// <summary>
    /// Something that queues itself into the scene at a depth; a higher depth draws in front.
    /// </summary>
    public abstract class DrawableComponent
    {
        public float Depth { get; set; }

        public abstract void Draw(TimeTracker gameTime);
    }
}
