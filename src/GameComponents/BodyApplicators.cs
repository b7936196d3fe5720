/*
 * Dresses a PhysicsShape as a character. ApplyBody needs at least eleven body sprites (indices 0
 * to 10) and points each one at a region of the "images/humanClean" sheet. OldApplyStickers then
 * draws random face and outfit values, sometimes picks one rare accessory, and calls the Apply
 * helpers to attach StickerSprites to chosen piece indices. ApplySkinTone runs last so the final
 * skin color reaches every non-sensor piece. body.sprites and body.m_phyObjs are read with the
 * same index, so the two lists must line up. StickFromFile and QuickStick return the attached
 * sticker so callers can change its depth or color afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TormeBex;
using Renderer;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;

namespace GameComponents
{
    /// <summary>
    /// The class holds no fields. Every sticker goes through body.AddSticker with a piece index
    /// that names the body sprite it is attached to, so the same index numbering runs through all
    /// methods here.
    /// </summary>
    public static class BodyApplicators
    {

        /// <summary>
        /// Adds two copies of the same 14x9 region, each tinted (227,122,101), to piece 0. They sit
        /// at ±nippleDist horizontally. For example, nippleDist 30 and nippleDistUp 20 give offsets
        /// (-30,-20) and (30,-20). Each side builds its own SpriteInstance so that each sticker
        /// holds a separate sprite.
        /// </summary>
        public static void ApplyNipples(PhysicsShape body, int nippleDist, int nippleDistUp)
        {
            SpriteInstance nippleLeft = TextureContainer.GetSprite("images/humanClean", new Rectangle(959, 115, 14, 9));
            nippleLeft.Color = new Color(227, 122, 101);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(nippleLeft), new Vector2(-nippleDist, -nippleDistUp)), 0);
            SpriteInstance nippleRight = TextureContainer.GetSprite("images/humanClean", new Rectangle(959, 115, 14, 9));
            nippleRight.Color = new Color(227, 122, 101);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(nippleRight), new Vector2(nippleDist, -nippleDistUp)), 0);
        }

        /// <summary>
        /// Scales the 23x23 mouth region to mouthSizeX by mouthSizeY and attaches it to piece 9 at
        /// (mouthDistHoriz, mouthDist).
        /// </summary>
        public static void ApplyMouth(PhysicsShape body, int mouthSizeX, int mouthSizeY, int mouthDistHoriz, int mouthDist)
        {
            SpriteInstance mouth = TextureContainer.GetSprite("images/humanClean", new Rectangle(285, 31, 23, 23));
            mouth.SurfaceScale = new Vector2(mouthSizeX, mouthSizeY);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(mouth), new Vector2(mouthDistHoriz, mouthDist)), 9);
        }

        /// <summary>
        /// Builds two straps from the same 128x18 region, tinted c and given a 10x25 surface, and
        /// attaches them to pieces 7 and 8. The Position that GetSprite assigns, (-20,0) or (20,0),
        /// is reused as the sticker offset. Each GetSprite call takes 5 plus a fresh random
        /// fraction from 0 to 1 as its fourth argument.
        /// </summary>
        public static void ApplyArmBands(PhysicsShape body, Color c)
        {
            SpriteInstance armStrap = TextureContainer.GetSprite("images/humanClean", new Rectangle(416, 108, 128, 18), new Vector2(-20, 0), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            armStrap.Color = c;
            armStrap.SurfaceScale = new Vector2(10, 25);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(armStrap), armStrap.Position), 7);
            SpriteInstance armStrap2 = TextureContainer.GetSprite("images/humanClean", new Rectangle(416, 108, 128, 18), new Vector2(20, 0), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            armStrap2.Color = c;
            armStrap2.SurfaceScale = new Vector2(10, 25);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(armStrap2), armStrap2.Position), 8);
        }

        /// <summary>
        /// Follows the arm-band pattern with a 128x28 region scaled to 25x10 on pieces 3 and 4.
        /// Both straps use offset (0,10), so unlike the arm straps they are not spread apart
        /// horizontally.
        /// </summary>
        public static void ApplyLegBands(PhysicsShape body, Color c)
        {
            SpriteInstance legLeft = TextureContainer.GetSprite("images/humanClean", new Rectangle(416, 103, 128, 28), new Vector2(0, 10), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            legLeft.Color = c;
            legLeft.SurfaceScale = new Vector2(25, 10);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(legLeft), legLeft.Position), 3);
            SpriteInstance legRight = TextureContainer.GetSprite("images/humanClean", new Rectangle(416, 103, 128, 28), new Vector2(0, 10), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            legRight.Color = c;
            legRight.SurfaceScale = new Vector2(25, 10);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(legRight), legRight.Position), 4);
        }

        /// <summary>
        /// Attaches one band, a 120x28 region scaled to 50x10 and tinted c, to piece 9 at (0,-20).
        /// </summary>
        public static void ApplyHeadBand(PhysicsShape body, Color c)
        {
            SpriteInstance head = TextureContainer.GetSprite("images/humanClean", new Rectangle(420, 103, 120, 28), new Vector2(0, -20), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            head.Color = c;
            head.SurfaceScale = new Vector2(50, 10);
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(head), head.Position), 9);
        }

        /// <summary>
        /// The top must be created and attached first because its Depth is read at 69 and passed to
        /// ApplyBikiniBottom. The bottom's black layer is then placed relative to that depth.
        /// </summary>
        public static void ApplyBikini(PhysicsShape body, Color c)
        {
            SpriteInstance biniTop = TextureContainer.GetSprite("images/humanClean", new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            biniTop.Color = c;
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(biniTop), biniTop.Position), 0);
            float topDepth = biniTop.Depth;
            ApplyBikiniBottom(body, new Rectangle(407, 21, 46, 40), topDepth, c);
        }

        /// <summary>
        /// Layers two copies of region r on piece 10. The first is black, flat-colored and 1.2
        /// times wider; the second is tinted c. Only the black copy's Depth is changed, to
        /// bikiDepth - 0.01, so a top at depth 5.4 puts it at 5.39. Callers pass the depth of
        /// whatever top they attached to piece 0, which keeps the bottom's black layer tied to that
        /// top.
        /// </summary>
        public static void ApplyBikiniBottom(PhysicsShape body, Rectangle r, float bikiDepth, Color c)
        {
            SpriteInstance biniBot = TextureContainer.GetSprite("images/humanClean", r, new Vector2(0), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            biniBot.Color = Color.Black;
            biniBot.FlatColor = true;
            biniBot.WidthScale *= 1.2f;
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(biniBot), biniBot.Position), 10);
            biniBot.Depth = bikiDepth - 0.01f;

            biniBot = TextureContainer.GetSprite("images/humanClean", r, new Vector2(0), 5 + RandomGenConst.GetRand(0.0f, 1.0f));
            biniBot.Color = c;
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(biniBot), biniBot.Position), 10);
            // Piece 10's own body sprite stays at zero alpha, the same value ApplyBody sets, so
            // only the stickers added to it carry art.
            body.sprites[10].Alpha = 0;
        }

        /// <summary>
        /// Rewrites each piece's source rectangle in place through GetSpriteImage, then calls
        /// RecalcTexCoordinates after the X, Y, Width and Height edits. Pieces 1, 3, 5 and 7 reuse
        /// the regions of 2, 4, 6 and 8 with Mirrored set, so each left/right pair comes from one
        /// image. Indexing runs up to 10, so a body with fewer than eleven sprites throws.
        /// </summary>
        public static void ApplyBody(PhysicsShape body)
        {
            //body
            body.sprites[0].GetSpriteImage().X = 771;
            body.sprites[0].GetSpriteImage().Y = 14;
            body.sprites[0].GetSpriteImage().Width = 98;
            body.sprites[0].GetSpriteImage().Height = 103;
            // FlatColor is set true here for every piece, but the loop at the end turns it off
            // again for non-sensor pieces. Only sensor pieces end up keeping it.
            body.sprites[0].FlatColor = true;
            body.sprites[0].RecalcTexCoordinates();
            //full left arm
            body.sprites[1].GetSpriteImage().X = 896;
            body.sprites[1].GetSpriteImage().Y = 16;
            body.sprites[1].GetSpriteImage().Width = 34;
            body.sprites[1].GetSpriteImage().Height = 74;
            body.sprites[1].FlatColor = true;
            body.sprites[1].Mirrored = true;
            body.sprites[1].RecalcTexCoordinates();
            //full right arm
            body.sprites[2].GetSpriteImage().X = 896;
            body.sprites[2].GetSpriteImage().Y = 16;
            body.sprites[2].GetSpriteImage().Width = 34;
            body.sprites[2].GetSpriteImage().Height = 74;
            body.sprites[2].FlatColor = true;
            body.sprites[2].RecalcTexCoordinates();
            //left arm
            body.sprites[3].GetSpriteImage().X = 898;
            body.sprites[3].GetSpriteImage().Y = 102;
            body.sprites[3].GetSpriteImage().Width = 30;
            body.sprites[3].GetSpriteImage().Height = 67;
            body.sprites[3].FlatColor = true;
            body.sprites[3].Mirrored = true;
            body.sprites[3].RecalcTexCoordinates();
            //right arm
            body.sprites[4].GetSpriteImage().X = 898;
            body.sprites[4].GetSpriteImage().Y = 102;
            body.sprites[4].GetSpriteImage().Width = 30;
            body.sprites[4].GetSpriteImage().Height = 67;
            body.sprites[4].FlatColor = true;
            body.sprites[4].RecalcTexCoordinates();
            //butt
            body.sprites[5].GetSpriteImage().X = 770;
            body.sprites[5].GetSpriteImage().Y = 133;
            body.sprites[5].GetSpriteImage().Width = 94;
            body.sprites[5].GetSpriteImage().Height = 34;
            body.sprites[5].FlatColor = true;
            body.sprites[5].Mirrored = true;
            body.sprites[5].RecalcTexCoordinates();
            // Swaps depths so piece 5 ends with the larger of its own depth and piece 7's. For
            // example, 5 at 0.3 and 7 at 0.5 become 0.5 and 0.3; if 5 is already larger, nothing
            // changes. This runs before piece 7's rectangle is set, which is fine because only
            // depths are touched.
            float temp = body.sprites[5].Depth;
            if (body.sprites[5].Depth < body.sprites[7].Depth)
            {
                body.sprites[5].Depth = body.sprites[7].Depth;
                body.sprites[7].Depth = temp;
            }
            //right leg
            body.sprites[6].GetSpriteImage().X = 770;
            body.sprites[6].GetSpriteImage().Y = 133;
            body.sprites[6].GetSpriteImage().Width = 94;
            body.sprites[6].GetSpriteImage().Height = 34;
            body.sprites[6].FlatColor = true;
            body.sprites[6].RecalcTexCoordinates();
            // Applies the same depth swap to pieces 6 and 8, leaving piece 6 with the larger
            // value.
            temp = body.sprites[6].Depth;
            if (body.sprites[6].Depth < body.sprites[8].Depth)
            {
                body.sprites[6].Depth = body.sprites[8].Depth;
                body.sprites[8].Depth = temp;
            }
            //left leg
            body.sprites[7].GetSpriteImage().X = 773;
            body.sprites[7].GetSpriteImage().Y = 180;
            body.sprites[7].GetSpriteImage().Width = 85;
            body.sprites[7].GetSpriteImage().Height = 29;
            body.sprites[7].FlatColor = true;
            body.sprites[7].Mirrored = true;
            body.sprites[7].RecalcTexCoordinates();
            //right leg
            body.sprites[8].GetSpriteImage().X = 773;
            body.sprites[8].GetSpriteImage().Y = 180;
            body.sprites[8].GetSpriteImage().Width = 85;
            body.sprites[8].GetSpriteImage().Height = 29;
            body.sprites[8].FlatColor = true;
            body.sprites[8].RecalcTexCoordinates();
            //head
            body.sprites[9].GetSpriteImage().X = 953;
            body.sprites[9].GetSpriteImage().Y = 19;
            body.sprites[9].GetSpriteImage().Width = 48;
            body.sprites[9].GetSpriteImage().Height = 73;
            body.sprites[9].FlatColor = true;
            body.sprites[9].RecalcTexCoordinates();
            //invisible body
            body.sprites[10].GetSpriteImage().X = 500;
            body.sprites[10].GetSpriteImage().Y = 500;
            body.sprites[10].GetSpriteImage().Width = 2;
            body.sprites[10].GetSpriteImage().Height = 2;
            body.sprites[10].FlatColor = true;
            body.sprites[10].RecalcTexCoordinates();
            body.sprites[10].Alpha = 0;

            // The loop runs to body.sprites.Count but also indexes m_phyObjs, so m_phyObjs needs
            // at least as many entries. Each non-sensor piece gets its source size as SurfaceScale
            // (for example, 48x73 for piece 9 and 2x2 for piece 10) and has FlatColor turned off.
            // Sensor pieces keep their earlier scale and FlatColor true.
            for (int i = 0; i < body.sprites.Count; i++)
            {
                if (!body.m_phyObjs[i].Sensor)
                {
                    body.sprites[i].SurfaceScale = new Vector2(body.sprites[i].GetSpriteImage().Width, body.sprites[i].GetSpriteImage().Height);
                    body.sprites[i].FlatColor = false;
                }
            }
        }

        /// <summary>
        /// Creates a sticker from region r of either a sheet already known to TextureContainer or
        /// an image file, attaches it to piece and returns it. An image file is loaded only once
        /// and cached under "custom_" + filename. Later calls with the same name reuse that page
        /// instead of reading the file again.
        /// </summary>
        public static StickerSprite StickFromFile(string filename, PhysicsShape body, Rectangle r, Vector2 off, int piece)
        {
            // isFile is true when the name lacks "images/". Such names are treated as paths on
            // disk; all other names are used directly as TextureContainer page names.
            bool isFile = filename.Contains("images/") == false;
            StickerSprite stick = null;
            if (isFile == false)
            {
                stick = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite(filename, r)), off);
            }
            else
            {
                // On a cache hit, an earlier call has already registered the page, so the disk is
                // not touched.
                if (TextureContainer.HasPage("custom_" + filename))
                {
                    stick = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("custom_" + filename, r)), off);
                }
                else
                {
                    // Reads the file through the reader's BaseStream into a Texture2D on the
                    // renderer's graphics device. A missing path makes the StreamReader
                    // constructor throw FileNotFoundException before anything is attached. The
                    // reader is closed once the texture is built.
                    System.IO.StreamReader reader = new System.IO.StreamReader(filename);
                    Microsoft.Xna.Framework.Graphics.Texture2D tex = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), reader.BaseStream);
                    reader.Close();
                    // Registers the texture under the cache key before building the sprite,
                    // because GetSprite on the next line looks the page up by that same key.
                    TextureContainer.SetSpecialPage(tex, "custom_" + filename, true);
                    stick = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("custom_" + filename, r)), off);
                }
            }

            body.AddSticker(stick, piece);
            // FlatColor is set after attaching, on the render sprite inside the sticker, whichever
            // branch built it.
            stick.m_spr.GetRenderSprite().FlatColor = true;
            return stick;
        }

        /// <summary>
        /// Shorthand for a flat-colored sticker from the "images/humanClean" sheet. It returns the
        /// sticker so callers can chain .m_spr.Depth or .m_spr.Color changes, as many
        /// rare-accessory cases do.
        /// </summary>
        public static StickerSprite QuickStick(PhysicsShape body, Rectangle r, Vector2 off, int piece)
        {
            StickerSprite stick = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", r)), off);
            body.AddSticker(stick, piece);
            stick.m_spr.GetRenderSprite().FlatColor = true;
            return stick;
        }    

        /// <summary>
        /// Builds one randomized character. newColor is the skin tone applied at the end; c is the
        /// accent color for bands, bikini pieces and some accessories. ApplyBody runs first to set
        /// up the pieces. All feature flags start true. The rare-accessory switch may clear some
        /// flags or replace newColor before the helpers and ApplySkinTone run in a fixed order at
        /// the end.
        /// </summary>
        public static void OldApplyStickers(PhysicsShape body, Color newColor, Color c)
        {
            ApplyBody(body);

            int eyeSize = RandomGenConst.GetRandInt(4, 8);
            int eyeDist = RandomGenConst.GetRandInt(9, 17);
            int eyeDistVert = RandomGenConst.GetRandInt(4, 9);
            int eyeOffVert = RandomGenConst.GetRandInt(-5, 6);

            int mouthSize = RandomGenConst.GetRandInt(5, 20);
            int mouthDistY = RandomGenConst.GetRandInt(-8, 8);
            int mouthDistX = RandomGenConst.GetRandInt(6, 16);
            // Uses mouthDistX as the lower bound, so mouthSizeX never falls below it. For example,
            // mouthDistX 12 limits the draw to between 12 and 18.
            int mouthSizeX = RandomGenConst.GetRandInt(mouthDistX, 18);
            
            // When the draw is above 0.33, both offsets are zeroed. A zero eyeOffVert puts both
            // eyes at the same height, and because mouthDistY ends up as the mouth's horizontal
            // offset, zeroing it centres the mouth.
            if (RandomGenConst.GetRand(0, 1) > 0.33f)
            {
                eyeOffVert = 0;
                mouthDistY = 0;
            }

            // Nipple spacing is drawn before the switch because case 55 reuses both values.
            int nippleDist = RandomGenConst.GetRandInt(24, 35);
            int nippleDistUp = RandomGenConst.GetRandInt(15, 25);

            // No case clears useArms, useLegs or useHead, so arm, leg and head bands are attached
            // on every call.
            bool useEyes = true;
            bool useMouth = true;
            bool useNipples = true;
            bool useBikini = true;
            bool useArms = true;
            bool useLegs = true;
            bool useHead = true;

            //assign random sticker here for rarity
            if (RandomGenConst.GetRandInt(0, 5) == 0)
            {
                if (RandomGenConst.GetRand(0, 1) < 0.1f)
                {
                    newColor = new Color(RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1), RandomGenConst.GetRand(0, 1));
                }
                else
                {
                    // Each case attaches its stickers immediately and may clear flags so that the
                    // matching default feature is skipped later. For example, case 2 clears
                    // useMouth, so ApplyMouth does not run. Most face and limb cases use piece 9;
                    // the outfit cases from 58 on mostly use piece 0.
                    switch (RandomGenConst.GetRandInt(0, 69))
                    {
                        case 0: //sleepy pirate
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(281, 67, 29, 18))),
                                new Vector2(0, -30)), 0);
                            break;
                        case 1: //moustache
                            StickerSprite stick = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(277, 104, 44, 14))),
                             new Vector2(0, -8));
                            body.AddSticker(stick, 9);
                            // Raises the sticker's depth by 0.02 from the value it was created
                            // with. This is done after attaching, through the same m_spr
                            // reference.
                            stick.m_spr.Depth += 0.02f;
                            break;
                        case 2: //beard
                            useMouth = false;
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(269, 160, 50, 17))),
                             new Vector2(0, 10)), 9);
                            break;
                        case 3: //eyebrows
                            // Uses the same offset that ApplyEyes gives the second eye, (eyeDist,
                            // -eyeDistVert + eyeOffVert), since the values are drawn before the
                            // switch.
                            StickerSprite stick1 = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(299, 139, 14, 14))),
                             new Vector2(eyeDist, -eyeDistVert + eyeOffVert));
                            body.AddSticker(stick1, 9);
                            break;
                        case 4: //buck tooth
                            SpriteInstance tooth = TextureContainer.GetSprite("images/humanClean", new Rectangle(323, 34, 21, 21));
                            // Tinted with the incoming newColor, because this case leaves the skin
                            // tone unchanged.
                            tooth.Color = newColor;
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(tooth), new Vector2(30, 30)), 0);
                            break;
                        case 5: //side stripe
                            SpriteInstance tooth1 = TextureContainer.GetSprite("images/humanClean", new Rectangle(339, 68, 30, 23));
                            tooth1.Color = newColor;
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(tooth1), new Vector2(-20, 0)), 6);
                            break;
                        case 6: //mustache
                            StickerSprite stick2 = new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(337, 117, 44, 15))),
                             new Vector2(0, -8));
                            body.AddSticker(stick2, 9);
                            stick2.m_spr.Depth += 0.02f;
                            break;
                        case 7: //black eye
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(337, 138, 41, 20))),
                             new Vector2(0, 10)), 9);
                            useMouth = false;
                            break;
                        case 8: //mask
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(TextureContainer.GetSprite("images/humanClean", new Rectangle(339, 169, 36, 15))),
                             new Vector2(0, 10)), 9);
                            useMouth = false;
                            break;
                        case 9: //right arm patch
                            QuickStick(body, new Rectangle(301, 198, 24, 43), new Vector2(10, 0), 9);
                            break;
                        case 10: //left arm patch
                            QuickStick(body, new Rectangle(272, 250, 65, 60), new Vector2(0, -10), 9);
                            break;
                        case 11: //bracelet
                            QuickStick(body, new Rectangle(277, 316, 53, 39), new Vector2(0, 10), 9);
                            useMouth = false;
                            break;
                        case 12: //wristband
                            QuickStick(body, new Rectangle(275, 363, 59, 25), new Vector2(0, -30), 9);
                            break;
                        case 13: //right leg patch
                            // Adding 0.1 shifts the sticker from its created depth. Cases 14, 15,
                            // 16, 23, 32 and 46 instead pin the depth to body.sprites[9].Depth +
                            // 0.0001, just above piece 9's value.
                            QuickStick(body, new Rectangle(268, 395, 81, 76), new Vector2(0, 0), 9).m_spr.Depth += 0.1f;
                            break;
                        case 14: //left leg patch
                            QuickStick(body, new Rectangle(269, 473, 78, 64), new Vector2(-2, -30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 15: //leg brace
                            QuickStick(body, new Rectangle(278, 542, 58, 52), new Vector2(0, -15), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            useEyes = false;
                            break;
                        case 16: //right leg ribbon
                            QuickStick(body, new Rectangle(278, 598, 52, 29), new Vector2(0, -26), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 17: //gun aim
                            QuickStick(body, new Rectangle(364, 306, 21, 17), new Vector2(0, 26), 9);
                            break;
                        case 18: //belt
                            QuickStick(body, new Rectangle(366, 348, 18, 18), new Vector2(0, 26), 9);
                            break;
                        case 19: //dress
                            useEyes = false;
                            QuickStick(body, new Rectangle(354, 385, 53, 32), new Vector2(0, -10), 9).m_spr.Depth += 0.1f;
                            break;
                        case 20: //top
                            useEyes = false;
                            QuickStick(body, new Rectangle(357, 427, 50, 27), new Vector2(0, -10), 9).m_spr.Depth += 0.1f;
                            break;
                        case 21: //jacket
                            useMouth = false;
                            QuickStick(body, new Rectangle(359, 463, 43, 31), new Vector2(0, 15), 9);
                            break;
                        case 22: //shirt
                            QuickStick(body, new Rectangle(357, 501, 49, 38), new Vector2(0, 20), 9);
                            break;
                        case 23: //s
                            QuickStick(body, new Rectangle(352, 544, 59, 66), new Vector2(0, 30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 24://legs
                            QuickStick(body, new Rectangle(425, 309, 41, 21), new Vector2(0, 23), 9);
                            break;
                        case 25: //legs ribbon
                            QuickStick(body, new Rectangle(437, 350, 23, 15), new Vector2(0, 23), 9);
                            break;
                        case 26: //legs big
                            QuickStick(body, new Rectangle(420, 378, 68, 53), new Vector2(0, 20), 9);
                            break;
                        case 27: //legs belt
                            QuickStick(body, new Rectangle(431, 441, 40, 14), new Vector2(0, -12), 9).m_spr.Depth += 0.1f;
                            break;
                        case 28: //legs random
                            QuickStick(body, new Rectangle(428, 465, 44, 55), new Vector2(0, 25), 9);
                            break;
                        case 29: //legs backpack
                            useMouth = false;
                            QuickStick(body, new Rectangle(432, 530, 26, 27), new Vector2(0, 10), 9);
                            break;
                        case 30: //legs undies
                            useMouth = false;
                            QuickStick(body, new Rectangle(423, 569, 29, 20), new Vector2(0, 10), 9);
                            break;
                        case 31: //whole head
                            QuickStick(body, new Rectangle(209, 407, 50, 44), new Vector2(0, 0), 9);
                            useMouth = false;
                            useEyes = false;
                            break;
                        case 32: //eyepatch
                            QuickStick(body, new Rectangle(197, 458, 65, 36), new Vector2(-8, -30), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 33: //long face
                            QuickStick(body, new Rectangle(208, 502, 55, 53), new Vector2(0, 0), 9);
                            useEyes = false;
                            useMouth = false;
                            newColor = Color.White;
                            break;
                        case 34: //bracelet and band
                            QuickStick(body, new Rectangle(201, 567, 64, 47), new Vector2(0, -14), 9);
                            break;
                        case 35: //side soft
                            // Tinted with the accent color c rather than the skin tone.
                            QuickStick(body, new Rectangle(143, 405, 58, 47), new Vector2(2, 26), 9).m_spr.Color = c;
                            useMouth = false;
                            break;
                        case 36: //frame
                            QuickStick(body, new Rectangle(131, 460, 58, 26), new Vector2(0, -6), 9);
                            break;
                        case 37: //thick eyebrows
                            QuickStick(body, new Rectangle(144, 493, 43, 16), new Vector2(0, 0), 9);
                            break;
                        case 38: //eyebrows
                            QuickStick(body, new Rectangle(152, 513, 35, 26), new Vector2(0, 10), 9);
                            useMouth = false;
                            newColor = new Color(254, 117, 117);
                            break;
                        case 39: //eyebrows
                            QuickStick(body, new Rectangle(144, 546, 48, 22), new Vector2(0, -6), 9).m_spr.Depth += 0.1f;
                            break;
                        case 40: //eyebrows arched
                            useEyes = false;
                            QuickStick(body, new Rectangle(148, 575, 42, 18), new Vector2(0, -8), 9);
                            break;
                        case 41: //pimp mouth
                            QuickStick(body, new Rectangle(57, 419, 39, 23), new Vector2(0, 20), 9);
                            newColor = Color.White;
                            useMouth = false;
                            break;
                        case 42: //cyclops eye
                            QuickStick(body, new Rectangle(99, 418, 35, 27), new Vector2(15, -20), 9).m_spr.Depth += 0.1f;
                            break;
                        case 43: //legs ribbon
                            QuickStick(body, new Rectangle(76, 452, 48, 32), new Vector2(0, 16), 9);
                            useMouth = false;
                            break;
                        case 44: //chin strap
                            // Uses newColor as passed in, since this case does not change it
                            // before ApplySkinTone.
                            QuickStick(body, new Rectangle(69, 492, 68, 28), new Vector2(0, 0), 9).m_spr.Color = newColor;
                            break;
                        case 45: //ribbon
                            QuickStick(body, new Rectangle(105, 521, 31, 39), new Vector2(0, -46), 9);
                            break;
                        case 46: //strap
                            QuickStick(body, new Rectangle(76, 564, 63, 39), new Vector2(0, -28), 9).m_spr.Depth = body.sprites[9].Depth + 0.0001f;
                            break;
                        case 47: //dumpy fingers
                            QuickStick(body, new Rectangle(16, 417, 34, 27), new Vector2(15, -20), 9).m_spr.Depth += 0.1f;
                            break;
                        case 48://wrappings
                            QuickStick(body, new Rectangle(10, 455, 52, 28), new Vector2(0, -10), 9);
                            useEyes = false;
                            break;
                        case 49: //glasses
                            QuickStick(body, new Rectangle(15, 502, 37, 25), new Vector2(0, 20), 9);
                            useMouth = false;
                            break;
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                            // tieCol picks one of five colors for values 0 to 4; any other value
                            // leaves newColor as passed in. Five case values (50 to 54) lead here.
                            // The chosen newColor tints the first sticker and, through
                            // ApplySkinTone at the end, the body too: tieCol 1 makes both gray.
                            int tieCol = RandomGenConst.GetRandInt(0, 5);
                            if (tieCol == 0)
                            {
                                newColor = Color.Orange;
                            }
                            else if (tieCol == 1)
                            {
                                newColor = Color.Gray;
                            }
                            else if (tieCol == 2)
                            {
                                newColor = Color.LightYellow;
                            }
                            else if (tieCol == 3)
                            {
                                newColor = new Color(144, 107, 27);
                            }
                            else if (tieCol == 4)
                            {
                                newColor = Color.Lime;
                            }
                            useMouth = false;
                            QuickStick(body, new Rectangle(11, 548, 56, 24), new Vector2(0, -30), 9).m_spr.Color = newColor;
                            QuickStick(body, new Rectangle(6, 580, 67, 40), new Vector2(0, 10), 9);
                            break;
                        case 55: //hey there beautiful
                            // Adds a single sticker at (nippleDist - 10, -nippleDistUp - 5); with
                            // 30 and 20 that is (20,-25). useNipples stays true, so ApplyNipples
                            // still adds the usual pair.
                            SpriteInstance nippleLeft = TextureContainer.GetSprite("images/humanClean", new Rectangle(959, 115, 14, 9));
                            nippleLeft.Color = new Color(227, 122, 101);
                            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(nippleLeft), new Vector2(nippleDist - 10, -nippleDistUp - 5)), 0);
                            break;
                        case 56: //bikini
                            // This case only clears useNipples; useBikini stays true, so
                            // ApplyBikini still attaches a top and bottom.
                            useNipples = false;
                            break;
                        case 57: //white head
                            newColor = Color.White;
                            break;
                        case 58: //boob trim
                            useBikini = false;
                            useNipples = false;
                            // Attaches its own top and bottom through ApplyBikiniBottom, passing
                            // the top's depth. It clears useBikini so that ApplyBikini does not
                            // add a second set.
                            StickerSprite halterNeckTop = QuickStick(body, new Rectangle(790, 226, 93, 107), new Vector2(0, 0), 0);
                            halterNeckTop.m_spr.Color = c;
                            ApplyBikiniBottom(body, new Rectangle(407, 21, 46, 40), halterNeckTop.m_spr.Depth, c);
                            break;
                        case 59: //boob trim v2
                            useBikini = false;
                            StickerSprite halterNeckTopTop = QuickStick(body, new Rectangle(772, 347, 101, 28), new Vector2(0, 34), 0);
                            halterNeckTopTop.m_spr.Color = c;
                            ApplyBikiniBottom(body, new Rectangle(811, 385, 23, 43), halterNeckTopTop.m_spr.Depth, c);
                            break;
                        case 60: //boob trim v3
                            useBikini = false;
                            // Uses the same region and offset as ApplyBikini's top, but turns
                            // FlatColor back off. The second sticker on piece 10 takes the top's
                            // depth plus 0.01.
                            StickerSprite triangleHalter = QuickStick(body, new Rectangle(903, 181, 100, 25), new Vector2(0, 34), 0);
                            triangleHalter.m_spr.Color = c;
                            triangleHalter.m_spr.GetRenderSprite().FlatColor = false;
                            QuickStick(body, new Rectangle(754, 388, 41, 43), new Vector2(0, 0), 10).m_spr.Depth = triangleHalter.m_spr.Depth + 0.01f;
                            break;
                        case 61: //off the shoulder
                            QuickStick(body, new Rectangle(808, 443, 48, 45), new Vector2(0, -30), 0);
                            break;
                        case 62: //off the shoulder v2
                            // The depth is pinned relative to body.sprites[0] rather than piece 9,
                            // matching the piece the sticker is attached to.
                            QuickStick(body, new Rectangle(867, 445, 31, 30), new Vector2(0, 15), 0).m_spr.Depth = body.sprites[0].Depth + 0.0001f;
                            break;
                        case 63: //backpack
                            QuickStick(body, new Rectangle(794, 498, 96, 65), new Vector2(0, -10), 0);
                            break;
                        case 64: //boob trim v3
                            useBikini = false;
                            StickerSprite fandanger = QuickStick(body, new Rectangle(905, 221, 103, 35), new Vector2(0, 34), 0);
                            fandanger.m_spr.Color = c;
                            ApplyBikiniBottom(body, new Rectangle(850, 385, 22, 42), fandanger.m_spr.Depth, c);
                            break;
                        case 65://monokini
                            useBikini = false;
                            QuickStick(body, new Rectangle(888, 260, 130, 127), new Vector2(0, 10), 0).m_spr.Color = c;
                            break;
                        case 66://open bonzer
                            useNipples = false;
                            QuickStick(body, new Rectangle(910, 389, 101, 54), new Vector2(0, -25), 0).m_spr.Color = c;
                            break;
                        case 67://cardigan
                            useNipples = false;
                            QuickStick(body, new Rectangle(906, 454, 106, 55), new Vector2(0, -22), 0);
                            break;
                        case 68://long sleeve
                            useNipples = false;
                            QuickStick(body, new Rectangle(908, 515, 105, 85), new Vector2(0, -10), 0);
                            break;
                        // Combines the stickers of cases 29, 40, 37, 42 and 66, with the last one
                        // tinted c, and clears useNipples, useMouth and useEyes.
                        case 69: //p j
                            useNipples = false;
                            useMouth = false;

                            useEyes = false;
                            QuickStick(body, new Rectangle(432, 530, 26, 27), new Vector2(0, 10), 9);
                            QuickStick(body, new Rectangle(148, 575, 42, 18), new Vector2(0, -8), 9);
                            QuickStick(body, new Rectangle(144, 493, 43, 16), new Vector2(0, 0), 9);
                            //cyclops eye
                            QuickStick(body, new Rectangle(99, 418, 35, 27), new Vector2(15, -20), 9).m_spr.Depth += 0.1f;

                            QuickStick(body, new Rectangle(910, 389, 101, 54), new Vector2(0, -25), 0).m_spr.Color = c;
                            
                            useMouth = false;
                            break;
                    }
                }
            }

            //eyes
            if (useEyes)
            {
                // Only the second eye receives eyeOffVert; the first uses eyeDistVert alone.
                ApplyEyes(body, eyeSize, eyeDist, eyeDistVert, eyeOffVert);
            }
            if (useNipples)
            {
                ApplyNipples(body, nippleDist, nippleDistUp);
            }
            if (useMouth)
            {
                // Arguments map by position. The mouth's scale becomes (mouthDistX, mouthSizeX)
                // and its offset becomes (mouthDistY, mouthSize). So with mouthDistX 10,
                // mouthSizeX 14, mouthDistY 0 and mouthSize 12, the mouth is 10x14 at (0,12).
                ApplyMouth(body, mouthDistX, mouthSizeX, mouthDistY, mouthSize);
            }
            if (useBikini)
            {
                ApplyBikini(body, c);
            }
            if (useArms)
            {
                ApplyArmBands(body, c);
            }
            if (useLegs)
            {
                ApplyLegBands(body, c);
            }
            if (useHead)
            {
                ApplyHeadBand(body, c);
            }
            // Runs last so that a newColor replaced inside the switch reaches every non-sensor
            // piece.
            ApplySkinTone(body, newColor);
        }
        static void ApplySpecialOutfit()
        {
        }

        /// <summary>
        /// Tints every piece whose matching m_phyObjs entry is not a sensor; sensor pieces keep
        /// their color. It depends on sprites and m_phyObjs sharing indices. An empty sprites list
        /// leaves the body unchanged.
        /// </summary>
        public static void ApplySkinTone(PhysicsShape body, Color c)
        {
            for (int i = 0; i < body.sprites.Count; i++)
            {
                if (!body.m_phyObjs[i].Sensor)
                {
                    body.sprites[i].Color = c;
                }
            }
        }

        /// <summary>
        /// Builds two animated stickers on piece 9, each from ten pairs of frames: a 7x7 region
        /// scaled to eyeSize, then a 6x2 region scaled to 8x3. timing holds cumulative times, one
        /// entry per frame. Both stickers share the same timing list, so they switch frames
        /// together.
        /// </summary>
        public static void ApplyEyes(PhysicsShape body, int eyeSize, int eyeDist, int eyeDistVert, int eyeOffVert)
        {
            List<SpriteInstance> sprites = new List<SpriteInstance>();
            List<float> timing = new List<float>();

            float prev = 0;
            for (int i = 0; i < 10; i++)
            {
                sprites.Add(TextureContainer.GetSprite("images/humanClean", new Rectangle(300, 16, 7, 7), new Vector2(), 1110f));
                sprites.Last().SurfaceScale = new Vector2(eyeSize, eyeSize);
                sprites.Add(TextureContainer.GetSprite("images/humanClean", new Rectangle(290, 18, 6, 2), new Vector2(), 1110f));
                sprites.Last().SurfaceScale = new Vector2(8, 3);
                // Each pair's first time is the previous pair's end plus a random 0.5 to 3; the
                // second time follows 0.3 later. For example, draws of 1.2 and then 2.0 give 1.2,
                // 1.5, 3.5, 3.8.
                timing.Add(prev + RandomGenConst.GetRand(0.5f, 3f));
                prev = timing.Last() + 0.3f;
                timing.Add(prev);
            }
            // The first eye sits at (-eyeDist, -eyeDistVert). The second adds eyeOffVert, so
            // eyeDistVert 6 with eyeOffVert 3 places the eyes at heights -6 and -3.
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(sprites, timing, true), new Vector2(-eyeDist, -eyeDistVert)), 9);

            // A fresh sprite list is built for the second eye because the first list went to the
            // first AnimatedRenderSprite; the timing list is reused as is.
            sprites = new List<SpriteInstance>();
            for (int i = 0; i < 10; i++)
            {
                sprites.Add(TextureContainer.GetSprite("images/humanClean", new Rectangle(300, 16, 7, 7), new Vector2(), 1110f));
                sprites.Last().SurfaceScale = new Vector2(eyeSize, eyeSize);
                sprites.Add(TextureContainer.GetSprite("images/humanClean", new Rectangle(290, 18, 6, 2), new Vector2(), 1110f));
                sprites.Last().SurfaceScale = new Vector2(8, 3);
            }
            body.AddSticker(new StickerSprite(new AnimatedRenderSprite(sprites, timing, true),
                new Vector2(eyeDist, -eyeDistVert + eyeOffVert)), 9);
        }
    }
}
