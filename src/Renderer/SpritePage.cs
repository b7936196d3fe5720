using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// One texture page: the colour texture plus the normal and specular maps that callers attach.
    /// The maps are kept but unused, since sprites draw unlit.
    /// </summary>
    public class SpritePage
    {
        public string Name { get; private set; }
        public Texture2D DiffuseTex { get; set; }
        public Texture2D NormTex { get; set; }
        public Texture2D SpecTex { get; set; }

        public SpritePage(string name, Texture2D diffuse)
        {
            Name = name;
            DiffuseTex = diffuse;
        }
    }
}
