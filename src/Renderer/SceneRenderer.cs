using System;
using System.Collections.Generic;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Queues sprites and text during a frame and draws them in RenderScene, back to front by
    /// depth (a higher depth is in front). World units map to a virtual screen of GetScreenDim(),
    /// centred on the camera: screen = (world - camera) * zoom + screenDim / 2, and the virtual
    /// screen is stretched over the viewport. Sprites draw unlit.
    /// </summary>
    public static class SceneRenderer
    {
        /// <summary>
        /// One entry type serves both text and sprites. A non-null Font marks text.
        /// </summary>
        struct QueuedItem
        {
            public Texture2D Texture;
            public Rectangle Source;
            public SpriteFont Font;
            public string Text;
            public Vector2 Position, Scale, Origin;
            public float Rotation, Depth;
            public Color Color;
            public SpriteEffects Effects;
            public bool Additive, ScreenSpace;
            /// <summary>
            /// This is the queue index. List.Sort is not stable, so this keeps equal depths in
            /// queued order.
            /// </summary>
            public int Order;
        }

        static GraphicsDevice sm_device;
        static SpriteBatch sm_batch;
        static Vector2 sm_screenDim;
        static Vector2 sm_camPos;
        static float sm_camRotation;
        static float sm_camZoom = 1f;
        static int sm_effectMode;
        static List<QueuedItem> sm_queue = new List<QueuedItem>();
        static Dictionary<fonts, SpriteFont> sm_fonts = new Dictionary<fonts, SpriteFont>();
        /// <summary>Additive blending for premultiplied colours.</summary>
        static readonly BlendState sm_additive = new BlendState
        {
            ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One, ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One
        };

        /// <summary>
        /// width and height set the virtual screen, which RenderScene stretches to whatever
        /// viewport the device has.
        /// </summary>
        public static void Initialize(GraphicsDevice device, ContentManager content, int width, int height)
        {
            sm_device = device;
            sm_batch = new SpriteBatch(device);
            sm_screenDim = new Vector2(width, height);
            sm_queue.Clear();
            sm_fonts.Clear();
            // Every name loads here, so a missing asset fails at start rather than mid-frame.
            // Shared assets come back from the content cache.
            foreach (fonts f in Enum.GetValues(typeof(fonts)))
                sm_fonts[f] = content.Load<SpriteFont>(FontAsset(f));
        }

        /// <summary>
        /// The built font that stands in for each name.
        /// </summary>
        static string FontAsset(fonts f)
        {
            switch (f)
            {
                case fonts.Small: case fonts.Arial12: case fonts.Arial12Bold: case fonts.MenuFontSmall: case fonts.menuFontSmall:
                case fonts.DetailFont: case fonts.TextFont: case fonts.system: case fonts.DefaultFont: case fonts.font:
                    return "fonts/Small";
                case fonts.PressStart: case fonts.MonoBigger: case fonts.MonoBiggerS: case fonts.Blocks_35: case fonts.Blocks_35Black:
                case fonts.xnaFont: case fonts.geramFont:
                    return "fonts/Mono";
                case fonts.Title: case fonts.TitleOutline: case fonts.ImprintMT64: case fonts.BigMenuFont: case fonts.HeaderFont:
                case fonts.CheeryBig: case fonts.File300_Big: case fonts.File300_Outline:
                    return "fonts/Large";
                case fonts.Menu: case fonts.MenuBorder: case fonts.MenuBold: case fonts.veraBd32: case fonts.vera32: case fonts.Arial32:
                case fonts.Pericles32: case fonts.main30: case fonts.Border:
                    return "fonts/Bold";
                // Names not listed, such as TimesNewRoman, use the regular font.
                default:
                    return "fonts/Regular";
            }
        }

        /// <summary>
        /// Steps the particles, which nothing else updates.
        /// </summary>
        public static void Update(TimeTracker gameTime)
        {
            ParticleManager.Update(gameTime);
        }

        /// <summary>
        /// Omitted rotation and zoom reset to 0 and 1 rather than keeping their old values.
        /// </summary>
        public static void MoveCamera(Vector2 position, float rotation = 0f, float zoom = 1f)
        {
            sm_camPos = position;
            sm_camRotation = rotation;
            sm_camZoom = zoom;
        }

        /// <summary>
        /// Only the position moves; rotation and zoom are kept.
        /// </summary>
        public static void PushCamera(Vector2 offset)
        {
            sm_camPos += offset;
        }

        public static Vector2 GetCameraPosition()
        {
            return sm_camPos;
        }

        public static float GetCameraZoom()
        {
            return sm_camZoom;
        }

        public static Vector2 GetScreenDim()
        {
            return sm_screenDim;
        }

        public static GraphicsDevice GetGraphicsDevice()
        {
            return sm_device;
        }

        public static Vector2 GetStringWidth(fonts font, string text)
        {
            return sm_fonts[font].MeasureString(text);
        }

        /// <summary>Queues text with its top-left corner at pos, in world units.</summary>
        public static void DrawString(fonts font, string text, Vector2 pos, Color color, float depth)
        {
            QueueText(font, text, pos, color, Vector2.One, depth, false);
        }

        public static void DrawString(fonts font, string text, Vector2 pos, Color color, float scale, float depth)
        {
            QueueText(font, text, pos, color, new Vector2(scale), depth, false);
        }

        public static void DrawString(fonts font, string text, Vector2 pos, Color color, Vector2 scale, float depth)
        {
            QueueText(font, text, pos, color, scale, depth, false);
        }

        /// <summary>Queues text centred on pos, in world units.</summary>
        public static void DrawStringCentered(fonts font, string text, Vector2 pos, Color color, float depth)
        {
            QueueText(font, text, pos, color, Vector2.One, depth, true);
        }

        public static void DrawStringCentered(fonts font, string text, Vector2 pos, Color color, float scale, float depth)
        {
            QueueText(font, text, pos, color, new Vector2(scale), depth, true);
        }

        public static void DrawStringCentered(fonts font, string text, Vector2 pos, Color color, Vector2 scale, float depth)
        {
            QueueText(font, text, pos, color, scale, depth, true);
        }

        static void QueueText(fonts font, string text, Vector2 pos, Color color, Vector2 scale, float depth, bool centred)
        {
            if (string.IsNullOrEmpty(text))
                return;
            SpriteFont f = sm_fonts[font];
            QueuedItem item = new QueuedItem();
            item.Font = f;
            item.Text = text;
            item.Position = pos;
            item.Scale = scale;
            // SpriteBatch applies the origin before scaling, so centring uses the unscaled size,
            // e.g. text measuring 40 by 12 gets origin (20, 6).
            item.Origin = centred ? f.MeasureString(text) / 2f : Vector2.Zero;
            item.Color = color;
            item.Depth = depth;
            Enqueue(item);
        }

        /// <summary>
        /// Queues part of a texture. size is the drawn size and origin the pivot's offset from the
        /// centre, both in world units; the pivot is placed at pos.
        /// </summary>
        internal static void QueueSprite(Texture2D tex, Rectangle source, Vector2 pos, Vector2 size, Vector2 origin, float rotation,
            Color color, bool mirrored, bool additive, bool screenSpace, float depth)
        {
            // A zero source or size would divide by zero in the scale and origin below.
            if (tex == null || source.Width == 0 || source.Height == 0 || size.X == 0 || size.Y == 0)
                return;
            QueuedItem item = new QueuedItem();
            item.Texture = tex;
            item.Source = source;
            item.Position = pos;
            // This is world units per source pixel, e.g. a 32-pixel source drawn 64 wide gives 2.
            item.Scale = size / new Vector2(source.Width, source.Height);
            // SpriteBatch takes the origin in source pixels, so the world offset is divided by the
            // scale. With scale 2, offset (10, 0) on a 32-pixel source gives 16 + 5 = 21.
            item.Origin = new Vector2(source.Width, source.Height) / 2f + origin / item.Scale;
            item.Rotation = rotation;
            item.Color = color;
            item.Effects = mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            item.Additive = additive;
            item.ScreenSpace = screenSpace;
            item.Depth = depth;
            Enqueue(item);
        }

        static void Enqueue(QueuedItem item)
        {
            item.Order = sm_queue.Count;
            sm_queue.Add(item);
        }

        /// <summary>Kept for the frame loop; there is one unlit effect.</summary>
        public static int GetEffectMode()
        {
            return sm_effectMode;
        }

        /// <summary>
        /// The mode is only stored; RenderScene draws the same way for any mode.
        /// </summary>
        public static void SetEffect(int mode)
        {
            sm_effectMode = mode;
        }

        /// <summary>
        /// Draws the queued frame, particles included, sorted by depth into the current render
        /// target.
        /// </summary>
        public static void RenderScene()
        {
            // This is called before the sort, so anything it queues is ordered with the rest.
            ParticleManager.Draw();
            // Ascending depth puts higher depths last, so they draw on top.
            sm_queue.Sort((a, b) => a.Depth != b.Depth ? a.Depth.CompareTo(b.Depth) : a.Order.CompareTo(b.Order));
            Viewport vp = sm_device.Viewport;
            // Moves the virtual origin to the screen centre, then stretches, e.g. a 1280-wide
            // virtual screen on a 1920-wide viewport scales by 1.5.
            Matrix toViewport = Matrix.CreateTranslation(sm_screenDim.X / 2f, sm_screenDim.Y / 2f, 0f)
                * Matrix.CreateScale(vp.Width / sm_screenDim.X, vp.Height / sm_screenDim.Y, 1f);
            // Applied left to right: camera offset, inverse camera rotation, zoom, then the
            // viewport mapping. With the camera at (100, 0) and zoom 2, world (110, 0) lands 20
            // right of centre before stretching.
            Matrix world = Matrix.CreateTranslation(-sm_camPos.X, -sm_camPos.Y, 0f) * Matrix.CreateRotationZ(-sm_camRotation)
                * Matrix.CreateScale(sm_camZoom, sm_camZoom, 1f) * toViewport;
            // A batch is restarted only when the blend mode or space changes, so runs of alike
            // items share one batch.
            bool begun = false, additive = false, screenSpace = false;
            foreach (QueuedItem item in sm_queue)
            {
                if (!begun || item.Additive != additive || item.ScreenSpace != screenSpace)
                {
                    if (begun)
                        sm_batch.End();
                    additive = item.Additive;
                    screenSpace = item.ScreenSpace;
                    // Deferred keeps the sorted order within a batch. The layer depth passed below
                    // plays no part in ordering.
                    sm_batch.Begin(SpriteSortMode.Deferred, additive ? sm_additive : BlendState.AlphaBlend, SamplerState.LinearClamp,
                        DepthStencilState.None, RasterizerState.CullNone, null, screenSpace ? toViewport : world);
                    begun = true;
                }
                if (item.Font != null)
                    sm_batch.DrawString(item.Font, item.Text, item.Position, item.Color, 0f, item.Origin, item.Scale, SpriteEffects.None, 0f);
                else
                    sm_batch.Draw(item.Texture, item.Position, item.Source, item.Color, item.Rotation, item.Origin, item.Scale, item.Effects, 0f);
            }
            if (begun)
                sm_batch.End();
        }

        /// <summary>
        /// Ends the frame: the queue starts empty for the next one.
        /// </summary>
        public static void EndRendering()
        {
            // Without this, the next frame also draws everything queued in this one.
            sm_queue.Clear();
        }
    }
}
