/*
 * Builds decorative boxes. WoodGrainBox gathers eight grain regions from one texture, can remap
 * them onto a vertical-grain page, and passes them to PatternedBox. PatternedBox draws a
 * BevelledBox and scatters randomly chosen, randomly placed shard sprites over it, with a count
 * set by the box area. It crops each shard to the box edges, then rotates and moves the shards
 * with the box. Shards use the pattern colour and alpha, which WoodGrainBox sets to black and 0.3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using MathTools;
using Microsoft.Xna.Framework;

namespace VisualMods
{
    public class WoodGrainBox
    {
        PatternedBox m_box;

        public WoodGrainBox(Vector2 pos, Vector2 scale, float edgeScale, float rotation, float depth, Color c, float border, bool verticalGrain = false,
            float areaFrequency = 20000, float shardScale = 1)
        {
            List<SpriteImage> imageLib = new List<SpriteImage>();

            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(11, 12, 126, 27)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(157, 14, 74, 15)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(9, 35, 68, 20)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(101, 37, 127, 19)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(5, 75, 93, 12)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(117, 71, 96, 20)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(3, 95, 129, 23)));
            imageLib.Add(TextureContainer.GetImage("images/grain", new Rectangle(147, 106, 87, 16)));

            if (verticalGrain)
            {
                // Each rectangle is remapped as a quarter turn within a 256-pixel extent: X
                // becomes the old Y, Y becomes 256 minus the old right edge, and width and height
                // swap. E.g. (11, 12, 126, 27) becomes (12, 119, 27, 126).
                for (int i = 0; i < imageLib.Count; i++)
                {
                    //Swap image dimensions
                    imageLib[i].SetSpritePage(TextureContainer.GetPage("images/grainVert"));
                    int x = imageLib[i].X;
                    int y = imageLib[i].Y;
                    int w = imageLib[i].Width;
                    int h = imageLib[i].Height;

                    imageLib[i].X = y;
                    imageLib[i].Y = 256 - x - w;
                    imageLib[i].Width = h;
                    imageLib[i].Height = w;

                   
                }
            }

            m_box = new PatternedBox(pos, scale, edgeScale, rotation, depth, c, border, areaFrequency, shardScale, imageLib, Color.Black, .3f);
        }

        public void Draw(TimeTracker gameTime)
        {
            m_box.Draw(gameTime);
        }
    }

    public class PatternedBox
    {
        BevelledBox m_box;
        List<SpriteInstance> m_sprites;

        public PatternedBox(Vector2 pos, Vector2 scale, float edgeScale, float rotation, float depth, Color c, float border, float areaFrequency, float shardScale,
            List<SpriteImage> imageLib, Color patternColor, float patternAlpha)
        {
            m_box = new BevelledBox(pos, scale, edgeScale, rotation, depth, c, border);

            
            m_sprites = new List<SpriteInstance>();

            float prodScale = scale.X * scale.Y;

            // The shard count is the area divided by areaFrequency, truncated. E.g. a 400 by 200
            // box with the default 20000 gets 80000 / 20000 = 4 shards, and a box smaller than
            // 20000 in area gets none.
            int numSprites = (int)(prodScale / areaFrequency);

            for (int i = 0; i < numSprites; i++)
            {
                // Positions are chosen in the box's unrotated local space, within half the scale
                // on each axis, so the cropping below can test against axis-aligned edges before
                // rotation is applied.
                Vector2 shardPosition = new Vector2(RandomGenConst.GetRand(-scale.X, scale.X), RandomGenConst.GetRand(-scale.Y, scale.Y)) / 2f;
                int iIndex = RandomGenConst.GetRandInt(0, imageLib.Count);
                // Shards sit at depth + .01, just above the box they decorate.
                SpriteInstance shardInstance = TextureContainer.GetSprite(imageLib[iIndex].GetSpritePage().Name, imageLib[iIndex].GetPageRect(), shardPosition, depth + .01f);
                shardInstance.SurfaceScale *= shardScale;

                //left
                int left = (int)((-scale.X / 2 - (shardInstance.Position.X - shardInstance.SurfaceScale.X / 2)) / shardScale);
                // The overflow past the left edge is converted to texture pixels by dividing by
                // shardScale. Cropping removes that many pixels from the image's left, narrows the
                // sprite and moves its centre right by half the cut, so the right edge stays where
                // it was. E.g. with scale 1, a box 400 wide and a 40-wide shard at X -190, the
                // left edge is -210 and left is 10. The shard becomes 30 wide, centred at -185,
                // and starts exactly at -200.
                if (left > 0)
                {
                    shardInstance.GetSpriteImage().X += left;
                    shardInstance.GetSpriteImage().Width -= left;
                    shardInstance.SurfaceScale = new Vector2(shardInstance.SurfaceScale.X - left * shardScale, shardInstance.SurfaceScale.Y);
                    shardInstance.Position += new Vector2(left * shardScale / 2f, 0);

                }
                // The right, top and bottom crops follow the same pattern, each keeping the
                // opposite edge fixed. The int casts truncate, so overflow smaller than one
                // texture pixel is not cropped.
                int right = (int)((shardInstance.Position.X + shardInstance.SurfaceScale.X / 2 - scale.X / 2) / shardScale);
                if (right > 0)
                {
                    shardInstance.GetSpriteImage().Width -= right;
                    shardInstance.SurfaceScale = new Vector2(shardInstance.SurfaceScale.X - right * shardScale, shardInstance.SurfaceScale.Y);
                    shardInstance.Position += new Vector2(-right * shardScale / 2f, 0);

                }
                int top = (int)((-scale.Y/2 - (shardInstance.Position.Y - shardInstance.SurfaceScale.Y / 2)) / shardScale);
                if (top > 0)
                {
                    shardInstance.GetSpriteImage().Y += top;
                    shardInstance.GetSpriteImage().Height -= top;
                    shardInstance.SurfaceScale = new Vector2(shardInstance.SurfaceScale.X, shardInstance.SurfaceScale.Y - top * shardScale);
                    shardInstance.Position += new Vector2(0, top * shardScale / 2f);

                }
                int bottom = (int)((shardInstance.Position.Y + shardInstance.SurfaceScale.Y / 2 - scale.Y / 2) / shardScale);
                if (bottom > 0)
                {
                    shardInstance.GetSpriteImage().Height -= bottom;
                    shardInstance.SurfaceScale = new Vector2(shardInstance.SurfaceScale.X, shardInstance.SurfaceScale.Y - bottom * shardScale);
                    shardInstance.Position += new Vector2(0, -bottom * shardScale / 2f);
                }
                // Runs after all four crops, so the texture coordinates come from the final image
                // rectangle.
                shardInstance.RecalcTexCoordinates();
                shardInstance.Alpha = patternAlpha;
                shardInstance.Color = patternColor;
                m_sprites.Add(shardInstance);
            }

            for (int i = 0; i < m_sprites.Count; i++)
            {
                // Rotation about the box centre is applied only after cropping, and pos then
                // places each shard to match the box's own position and rotation.
                m_sprites[i].Position = MathTools.VectorTools.Rotate(m_sprites[i].Position, rotation);
                m_sprites[i].Position += pos;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            m_box.Draw(gameTime);
            for (int i = 0; i < m_sprites.Count; i++)
            {
                m_sprites[i].Draw(gameTime);
            }
        }
    }
}
