/*
 * Builds physics bodies, joints and matching sprites from a shape definition, and keeps the
 * sprites and the animated stickers attached to them following the bodies. The constructor creates
 * one body, sprite and offset per shape with more than two points, packs the sprites into one
 * 1024-square page with ReconfigSprites, and generates the joints. m_phyObjs, sprites, offsets and
 * m_stickers are parallel lists that share one index. Each Update copies body rotation and
 * position onto the sprites and then moves the stickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using MathTools;
using Screens;

namespace TormeBex
{
    /// <summary>
    /// Animated sprite pinned to a host sprite at a fixed offset in the host's rotated frame.
    /// </summary>
    public class StickerSprite
    {
        public AnimatedRenderSprite m_spr;
        public Vector2 m_offset;
        public StickerSprite(AnimatedRenderSprite spr, Vector2 offset)
        {
            m_offset = offset;
            m_spr = spr;
        }
        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }
        /// <summary>
        /// Advances the animation, then places the sticker at the host position plus the offset
        /// rotated by the host rotation and copies that rotation, so it turns with the host.
        /// </summary>
        public void Update(TimeTracker gameTime, SpriteInstance spr)
        {
            UpdateSpriteTimer(gameTime);
            m_spr.Position = spr.Position + VectorTools.Rotate(m_offset, spr.Rotation);
            m_spr.Rotation = spr.Rotation;
        }
        /// <summary>
        /// Advances only the animation and leaves the position untouched.
        /// </summary>
        public void UpdateSpriteTimer(TimeTracker gameTime)
        {
            m_spr.Update(gameTime);
        }
    }
    public class PhysicsShape
    {
        public List<PhysicalRepresentation> m_phyObjs;
        public List<Joint> jointObjs;
        public List<SpriteInstance> sprites;
        public List<Vector2> offsets;
        List<List<StickerSprite>> m_stickers;
        /// <summary>
        /// Packs the sprites into a 1024 by 1024 page, then replaces each list entry with a sprite
        /// cut from that page. With no page name the page is built from the sprites' own textures;
        /// otherwise the named page is expected to match the same packing.
        /// </summary>
        public void ReconfigSprites(List<SpriteInstance> sprites, String spritePage)
        {
            // Candidate corners for placement: each rectangle is tried at every candidate in order
            // and placed at the first one that fits inside the page without overlapping a placed
            // rectangle. Candidates are never removed, and a sprite that fits nowhere is skipped.
            List<Vector2> openPositions = new List<Vector2>();
            openPositions.Add(new Vector2(0, 0));
            Rectangle pageBounds = new Rectangle(0, 0, 1024, 1024);
            List<Rectangle> placed = new List<Rectangle>();
            for (int i = 0; i < sprites.Count; i++)
            {
                Rectangle r = new Rectangle(0, 0, (int)sprites[i].SurfaceScale.X, (int)sprites[i].SurfaceScale.Y);
                for (int j = 0; j < openPositions.Count; j++)
                {
                    // Rectangles go 2 pixels right of and below the candidate. A 100x50 sprite
                    // lands at (2, 2) and adds candidates (2, 52) and (102, 2); a following 30x30
                    // sprite overlaps at (2, 2) and so lands at (4, 54).
                    r.X = (int)openPositions[j].X + 2;
                    r.Y = (int)openPositions[j].Y + 2;
                    if (pageBounds.Contains(r))
                    {
                        bool canPlace = true;
                        for (int k = 0; k < placed.Count; k++)
                        {
                            if (r.Intersects(placed[k]))
                            {
                                canPlace = false;
                                break;
                            }
                        }
                        if (canPlace)
                        {
                            placed.Add(r);
                            // The bottom-left and top-right corners of the new rectangle become
                            // candidates.
                            openPositions.Add(new Vector2(r.Left, r.Bottom));
                            openPositions.Add(new Vector2(r.Right, r.Top));
                            break;
                        }
                    }
                }
            }
            String pageName = "specialsheet";
            if (spritePage == null)
            {
                Color[] pageColor = new Color[1024 * 1024];
                for (int i = 0; i < placed.Count; i++)
                {
                    Microsoft.Xna.Framework.Graphics.Texture2D tex = sprites[i].GetSpriteImage().GetSpritePage().DiffuseTex;
                    // The source texture is copied, clipped to the placed rect, starting
                    // one pixel inside the placed rect.
                    Color[] texData = new Color[tex.Width * tex.Height];
                    tex.GetData(texData);
                    int copyW = Math.Min(tex.Width, placed[i].Width - 1);
                    int copyH = Math.Min(tex.Height, placed[i].Height - 1);
                    for (int k = 0; k < copyW; k++)
                    {
                        for (int l = 0; l < copyH; l++)
                        {
                            // The page is row-major with a 1024-pixel stride: a rect at (4, 54)
                            // starts writing at 5 + 1024 * 55, and pixel (k, l) goes k columns
                            // right and l rows down from there.
                            int outId = (placed[i].Left + 1) + 1024 * (placed[i].Top + 1);
                            pageColor[outId + k + 1024 * l] = texData[k + l * tex.Width];
                        }
                    }

                }

                Microsoft.Xna.Framework.Graphics.Texture2D page = new Microsoft.Xna.Framework.Graphics.Texture2D(SceneRenderer.GetGraphicsDevice(), 1024, 1024);
                page.SetData(pageColor);
                // The page is saved to SpriteSheet.png in the working directory and read back with
                // Texture2D.FromStream, and that reloaded texture is registered as "specialsheet";
                // the file is overwritten on each call.
                System.IO.StreamWriter wr = new System.IO.StreamWriter("SpriteSheet.png");
                page.SaveAsPng(wr.BaseStream, page.Width, page.Height);

                wr.Close();
                System.IO.StreamReader rd = new System.IO.StreamReader("SpriteSheet.png");
                Microsoft.Xna.Framework.Graphics.Texture2D createdImage = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), rd.BaseStream);
                rd.Close();

                TextureContainer.SetSpecialPage(createdImage, "specialsheet", true);
            }
            else
            {
                pageName = spritePage;
            }

            for (int i = 0; i < placed.Count; i++)
            {
                // Each new sprite spans the whole placed rectangle, including the unwritten first
                // row and column, and takes origin, position and depth from the sprite it
                // replaces.
                SpriteInstance sprite = TextureContainer.GetSprite(pageName, new Rectangle(placed[i].X, placed[i].Y, placed[i].Width, placed[i].Height), new Vector2(), 0);
                sprite.Origin = sprites[i].Origin;
                sprite.Position = sprites[i].Position;
                sprite.Depth = sprites[i].Depth;
                sprites[i] = sprite;
            }
        }
        public PhysicsShape(PhysicsShapeDefinition shape, bool genSprites = false)
        {
            List<PhysicsObtuseShape> array = shape.m_shapes;
            PhysicsJoints joints = shape.m_joints;
            m_phyObjs = new List<PhysicalRepresentation>();
            sprites = new List<SpriteInstance>();
            offsets = new List<Vector2>();
            for (int i = 0; i < array.Count; i++)
            {
                // Shapes with two or fewer points produce nothing, so list indices can fall behind
                // the shape index, while the "special" page name keeps the shape index.
                if (array[i].m_points.Count > 2)
                {
                    // The last point is removed while the body is generated, and a copy of the
                    // first point is appended afterwards, so the list returns to its earlier
                    // length.
                    array[i].m_points.RemoveAt(array[i].m_points.Count-1);
                    m_phyObjs.Add(array[i].GenerateObject());
                    m_phyObjs.Last().CollidesWith = Category.All;
                    if (genSprites)
                    {
                        GeneratedSprite gen = array[i].GenerateSprite();
                        TextureContainer.SetSpecialPage(gen.Texture, "special"+i, false);
                        sprites.Add(TextureContainer.GetSprite("special" + i, new Vector2(), i));
                    }
                    else
                    {
                        sprites.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(), i));
                        sprites.Last().SurfaceScale = array[i].Scale;
                    }
                    // This offset from the shape centre to the body position lets Update put the
                    // sprite back on the centre however the body turns.
                    offsets.Add(m_phyObjs.Last().Position - array[i].Center);
                    array[i].m_points.Add(array[i].m_points[0]);
                    // The depth passed to GetSprite is replaced by the shape's own depth.
                    sprites.Last().Depth = array[i].Depth;
                }
            }
            // A null shape name makes ReconfigSprites build and register a new sheet.
            ReconfigSprites(sprites, shape.m_shapeName);
            jointObjs = joints.GenerateObject(m_phyObjs, true);
            m_stickers = new List<List<StickerSprite>>();
            for (int i = 0; i < sprites.Count; i++)
            {
                m_stickers.Add(new List<StickerSprite>());
            }
        }

        /// <summary>
        /// Union of the axis-aligned boxes of each non-sensor body's first fixture, scaled from
        /// physics units by PhysicsObjectManager.CONVERSION. The first box is recognised by bmin ==
        /// bmax, which holds while both are still zero; with no non-sensor bodies the result is
        /// zero.
        /// </summary>
        public Vector2 GetBoundMins()
        {
            Vector2 bmin = new Vector2();
            Vector2 bmax = new Vector2();
            FarseerPhysics.Common.Transform tmp;
            FarseerPhysics.Collision.AABB boundBox;
            for (int i = 0; i < m_phyObjs.Count; i++)
            {
                if (!m_phyObjs[i].Sensor)
                {
                    m_phyObjs[i].GetGeom().GetTransform(out tmp);
                    m_phyObjs[i].GetFixtures()[0].Shape.ComputeAABB(out boundBox, ref tmp, 0);
                    if (bmin == bmax)
                    {
                        bmin = boundBox.LowerBound;
                        bmax = boundBox.UpperBound;
                    }
                    else
                    {
                        bmin.X = Math.Min(bmin.X, boundBox.LowerBound.X);
                        bmin.Y = Math.Min(bmin.Y, boundBox.LowerBound.Y);
                        bmax.X = Math.Max(bmax.X, boundBox.UpperBound.X);
                        bmax.Y = Math.Max(bmax.Y, boundBox.UpperBound.Y);
                    }
                }
            }
            return bmin * PhysicsObjectManager.CONVERSION;
        }
        /// <summary>
        /// Same union as GetBoundMins, returning the upper corner instead.
        /// </summary>
        public Vector2 GetBoundMaxs()
        {
            Vector2 bmin = new Vector2();
            Vector2 bmax = new Vector2();
            FarseerPhysics.Common.Transform tmp;
            FarseerPhysics.Collision.AABB boundBox;
            for (int i = 0; i < m_phyObjs.Count; i++)
            {
                if (!m_phyObjs[i].Sensor)
                {
                    m_phyObjs[i].GetGeom().GetTransform(out tmp);
                    m_phyObjs[i].GetFixtures()[0].Shape.ComputeAABB(out boundBox, ref tmp, 0);
                    if (bmin == bmax)
                    {
                        bmin = boundBox.LowerBound;
                        bmax = boundBox.UpperBound;
                    }
                    else
                    {
                        bmin.X = Math.Min(bmin.X, boundBox.LowerBound.X);
                        bmin.Y = Math.Min(bmin.Y, boundBox.LowerBound.Y);
                        bmax.X = Math.Max(bmax.X, boundBox.UpperBound.X);
                        bmax.Y = Math.Max(bmax.Y, boundBox.UpperBound.Y);
                    }
                }
            }
            return bmax * PhysicsObjectManager.CONVERSION;
        }
        public void MoveStickers(PhysicsShape shape)
        {
            // Assigns the other shape's list object itself, so both shapes then share the same
            // sticker lists and changes through either show in both.
            m_stickers = shape.m_stickers;
        }
        public void ClearStickers()
        {
            // Empties each inner list but keeps one list per sprite, so AddSticker indices stay
            // valid.
            for (int i = 0; i < m_stickers.Count; i++)
            {
                m_stickers[i].Clear();
            }
        }
        public List<List<StickerSprite>> Stickers
        {
            get
            {
                return m_stickers;
            }
        }
        public void AddSticker(StickerSprite sprite, int index)
        {
            // Each sticker gets a depth just above its sprite, raised by RandomGenConst.GetRand(0,
            // 0.02).
            sprite.m_spr.Depth = sprites[index].Depth + RandomGenConst.GetRand(0.0f, 0.02f);
            m_stickers[index].Add(sprite);
        }

        public void Draw(TimeTracker gameTime)
        {
            // Sensor bodies' sprites are drawn only when the top screen is a BodiesGame; this
            // relies on sprites and m_phyObjs sharing indices.
            bool InEditor = ScreenStorage.PeekScreen() is BodiesGame;
            for (int k = 0; k < sprites.Count; k++)
            {
                if (!InEditor && m_phyObjs[k].Sensor)
                    continue;
                sprites[k].Draw(gameTime);
            }
            // Stickers are drawn after every body sprite.
            for (int i = 0; i < m_stickers.Count; i++)
            {
                for (int j = 0; j < m_stickers[i].Count; j++)
                {
                    m_stickers[i][j].Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Advances sticker animations without repositioning them.
        /// </summary>
        public void UpdateStickerState(TimeTracker gameTime)
        {
            for (int i = 0; i < m_stickers.Count; i++)
            {
                for (int j = 0; j < m_stickers[i].Count; j++)
                {
                    m_stickers[i][j].UpdateSpriteTimer(gameTime);
                }
            }
        }

        public void UpdateStickers(TimeTracker gameTime)
        {
            for (int i = 0; i < m_stickers.Count; i++)
            {
                for (int j = 0; j < m_stickers[i].Count; j++)
                {
                    m_stickers[i][j].Update(gameTime, sprites[i]);
                }
            }
        }
        public void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].Rotation = m_phyObjs[i].Rotation;
                // Subtracting the rotated offset puts the sprite on the point the shape centre had
                // relative to the body, turned with it; at rotation zero that is exactly the
                // original centre.
                sprites[i].Position = m_phyObjs[i].Position - VectorTools.Rotate(offsets[i], m_phyObjs[i].Rotation);
                // Rotation is wrapped into (0, 2π]: zero becomes 2π and -0.5 becomes about 5.78.
                while (sprites[i].Rotation >= Math.PI * 2)
                {
                    sprites[i].Rotation -= (float)(Math.PI * 2);
                }
                while (sprites[i].Rotation <= 0)
                {
                    sprites[i].Rotation += (float)(Math.PI * 2);
                }
            }
            // Stickers move after the sprites so they use this frame's sprite positions.
            UpdateStickers(gameTime);
        }
    }
}
