using GameComponents;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// Stand-in for a point light. The lighting pass (normal and specular pages lit by these
    /// lights) is not rebuilt: sprites draw unlit, so this only keeps its fields, intensity is
    /// dropped and Draw does nothing.
    /// </summary>
    public class RenderLight
    {
        public Vector3 pos;
        public float range;
        public Color color;

        public RenderLight(Vector3 pos, float intensity, float range, Color color)
        {
            this.pos = pos;
            this.range = range;
            this.color = color;
        }

        public void Draw(TimeTracker gameTime)
        {
        }
    }
}
