using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Texture pages by name, and the sprite factory. A content name such as "images/gem" loads
    /// Content/images/gem.png on first use; pages made at run time come in through SetSpecialPage.
    /// </summary>
    public static class TextureContainer
    {
        static GraphicsDevice sm_device;
        static string sm_root;
        static Dictionary<string, SpritePage> sm_pages = new Dictionary<string, SpritePage>();

        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            sm_device = device;
            sm_root = Path.Combine(AppContext.BaseDirectory, content.RootDirectory);
            sm_pages.Clear();
        }

        public static SpritePage GetPage(string name)
        {
            SpritePage page;
            if (!sm_pages.TryGetValue(name, out page))
            {
                Texture2D tex = Texture2D.FromFile(sm_device, Path.Combine(sm_root, name + ".png"), DefaultColorProcessors.PremultiplyAlpha);
                page = new SpritePage(name, tex);
                sm_pages[name] = page;
            }
            return page;
        }

        public static Texture2D GetTexture(string name)
        {
            return GetPage(name).DiffuseTex;
        }

        /// <summary>
        /// Registers a texture made at run time under a name. An existing page is only replaced
        /// when overwrite is set.
        /// </summary>
        public static void SetSpecialPage(Texture2D tex, string name, bool overwrite)
        {
            if (overwrite || !sm_pages.ContainsKey(name))
                sm_pages[name] = new SpritePage(name, tex);
        }

        public static bool HasPage(string name)
        {
            return sm_pages.ContainsKey(name);
        }

        public static SpriteImage GetImage(string name, Rectangle source)
        {
            return new SpriteImage(GetPage(name), source);
        }

        /// <summary>
        /// A sprite showing the whole page. Its callers use it for backdrops, so by default it sits
        /// behind the fields.
        /// </summary>
        public static SpriteInstance GetSprite(string name, Vector2 position = default(Vector2), float depth = -100f)
        {
            Texture2D tex = GetTexture(name);
            return GetSprite(name, new Rectangle(0, 0, tex.Width, tex.Height), position, depth);
        }

        public static SpriteInstance GetSprite(string name, Rectangle source, Vector2 position = default(Vector2), float depth = 0f)
        {
            return new SpriteInstance(GetImage(name, source), position, depth);
        }
    }
}
