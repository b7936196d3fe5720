/*
 * Builds a rotated, tinted nine-slice box from one texture. The texture has 128-pixel corner
 * regions separated by a 64-pixel middle band. The four corners are drawn at a fixed edge size,
 * the four edges are one-pixel strips stretched along the sides, and the centre is a single
 * stretched pixel. All pieces are created and positioned once in the constructor, so Draw only
 * replays them. An optional black square behind them adds a border.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace VisualMods
{
    public class BevelledBox
    {
        /// <summary>
        /// Pixel sizes in the source texture: a 128-pixel corner region, then a 64-pixel middle
        /// band, giving 320 pixels per side.
        /// </summary>
        private const int CORNERS_SCALE = 128, MID_SCALE = 64;
        List<Renderer.SpriteInstance> m_sprites; 

        public BevelledBox(Vector2 pos, Vector2 scale, float edgeScale, float rotation, float depth, Color c, float border)
        {
            // Attaches the normal-map texture to the bevel page before the sprites are cut from
            // it.
            Renderer.TextureContainer.GetPage("images/bevelBox").NormTex = Renderer.TextureContainer.GetTexture("images/bevelBoxNorm");
            Renderer.SpriteInstance topLeft = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(0, 0, CORNERS_SCALE, CORNERS_SCALE), pos, depth);
            // Each piece is offset from the centre by half of (scale - edgeScale) per axis, then
            // rotated with the box. For a scale of (200,100) and an edgeScale of 20, the top-left
            // corner sits at (-90,-40) before rotation.
            topLeft.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(-edgeScale / 2f + scale.X / 2f, -edgeScale / 2f + scale.Y / 2f), rotation);

            Renderer.SpriteInstance topRight = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE, 0, CORNERS_SCALE, CORNERS_SCALE), pos, depth);
            topRight.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(edgeScale / 2f - scale.X / 2f, -edgeScale / 2f + scale.Y / 2f), rotation);

            Renderer.SpriteInstance botLeft = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(0, CORNERS_SCALE + MID_SCALE, CORNERS_SCALE, CORNERS_SCALE), pos, depth);
            botLeft.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(-edgeScale / 2f + scale.X / 2f, edgeScale / 2f - scale.Y / 2f), rotation);

            Renderer.SpriteInstance botRight = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE, CORNERS_SCALE + MID_SCALE, CORNERS_SCALE, CORNERS_SCALE), pos, depth);
            botRight.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(edgeScale / 2f - scale.X / 2f, edgeScale / 2f - scale.Y / 2f), rotation);

            // Edge pieces sample a one-pixel-wide strip at the middle of the 64-pixel band (pixel
            // 160), so stretching it repeats a uniform edge profile.
            Renderer.SpriteInstance topMid = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE / 2, 0, 1, CORNERS_SCALE), pos, depth);
            topMid.Position = pos + MathTools.VectorTools.Rotate(-new Vector2( 0, -edgeScale / 2f + scale.Y / 2f), rotation);
            topMid.SurfaceScale = new Vector2(scale.X - 2f * edgeScale, edgeScale);

            Renderer.SpriteInstance leftMid = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(0, CORNERS_SCALE + MID_SCALE / 2, CORNERS_SCALE, 1), pos, depth);
            leftMid.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(-edgeScale / 2f + scale.X / 2f,0), rotation);
            leftMid.SurfaceScale = new Vector2(edgeScale, scale.X - 2f * edgeScale);

            Renderer.SpriteInstance rightMid = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE, CORNERS_SCALE + MID_SCALE / 2, CORNERS_SCALE, 1), pos, depth);
            rightMid.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(edgeScale / 2f - scale.X / 2f, 0), rotation);
            rightMid.SurfaceScale = new Vector2(edgeScale, scale.X - 2f * edgeScale);

            Renderer.SpriteInstance botMid = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE / 2, CORNERS_SCALE + MID_SCALE, 1, CORNERS_SCALE), pos, depth);
            botMid.Position = pos + MathTools.VectorTools.Rotate(-new Vector2(0, edgeScale / 2f - scale.Y / 2f), rotation);
            botMid.SurfaceScale = new Vector2(scale.X - 2f * edgeScale, edgeScale);

            Renderer.SpriteInstance centerSprite = Renderer.TextureContainer.GetSprite("images/bevelBox", new Rectangle(CORNERS_SCALE + MID_SCALE / 2, CORNERS_SCALE + MID_SCALE / 2, 1, 1), pos, depth);
            // These assignments set the final sizes. Corners are edgeScale square. Edges span the
            // box minus two edge widths along their side. The centre fills scale minus
            // 2*edgeScale, e.g. (160,60) for the example above.
            centerSprite.SurfaceScale = scale - new Vector2(2 * edgeScale);
            botRight.SurfaceScale = new Vector2(edgeScale);
            botLeft.SurfaceScale = new Vector2(edgeScale); 
            topRight.SurfaceScale = new Vector2(edgeScale); 
            topLeft.SurfaceScale = new Vector2(edgeScale);
            topMid.SurfaceScale = new Vector2(scale.X - 2*edgeScale, edgeScale); 
            botMid.SurfaceScale = new Vector2(scale.X - 2 * edgeScale, edgeScale); 
            leftMid.SurfaceScale = new Vector2(edgeScale, scale.Y - 2 * edgeScale); 
            rightMid.SurfaceScale = new Vector2(edgeScale, scale.Y - 2 * edgeScale);

            m_sprites = new List<Renderer.SpriteInstance>();
            m_sprites.Add(centerSprite);
            m_sprites.Add(botLeft);
            m_sprites.Add(botRight);
            m_sprites.Add(topLeft);
            m_sprites.Add(topRight);
            m_sprites.Add(topMid);
            m_sprites.Add(botMid);
            m_sprites.Add(leftMid);
            m_sprites.Add(rightMid);

            // Frame pieces sit slightly behind the centre (a higher depth is in front), with a small
            // random jitter so overlapping panels do not z-fight on equal depths.
            for (int spriteLoop = 0; spriteLoop < m_sprites.Count; spriteLoop++)
            {
                m_sprites[spriteLoop].Color = c;
                if (m_sprites[spriteLoop] != centerSprite)
                    m_sprites[spriteLoop].Depth -= 0.0001f + RandomGenConst.GetRand(0f, 0.00004f);
            }

            if (border > 0)
            {
                // The border square is centred on the box, drawn behind every other piece, and
                // larger by border in each dimension, which shows border/2 of black on each side.
                m_sprites.Add(Renderer.TextureContainer.GetSprite("images/whitesquare", centerSprite.Position, centerSprite.Depth - 0.001f));
                m_sprites.Last().SurfaceScale = scale + new Vector2(border);
                m_sprites.Last().Color = Color.Black;
            }

            // Rotation and texture coordinates are applied last so they also cover the border
            // sprite added above.
            for (int spriteLoop = 0; spriteLoop < m_sprites.Count; spriteLoop++)
            {
                m_sprites[spriteLoop].Rotation = rotation;
                m_sprites[spriteLoop].RecalcTexCoordinates();
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int spriteLoop = 0; spriteLoop < m_sprites.Count; spriteLoop++)
                m_sprites[spriteLoop].Draw(gameTime);
        }
    }
}
