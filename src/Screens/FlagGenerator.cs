/*
 * Builds a three-by-three grid of random flags out of tinted, scaled white-square sprites, and
 * rebuilds the grid whenever activate is pressed. The constructor fills a colour palette and then
 * calls Generate, which needs that palette because every colour is picked by random index into it.
 * Generate picks one design per cell and builds that flag around the origin inside a 300-by-200
 * area. It then shifts all of the flag's sprites to the cell's place in the grid. Draw walks the
 * stored cell lists in order, and Update does nothing, so the flags stay fixed until the next
 * rebuild.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Screens
{
    public class FlagGenerator : Screen
    {
        /// <summary>
        /// The designs a cell can take. MAX is not a design but the upper bound handed to
        /// GetRandInt, so it must stay last; the switch in Generate has no case for it, and a cell
        /// that got MAX would stay empty.
        /// </summary>
        enum DESIGNS
        {
            VERT_LINES, HORIZ_LINES, DOT, CROSS, PLAIN, DIAGONAL,CORNER, DIAMOND, SIDE_DIAMOND, MAX
        };
        /// <summary>
        /// One sprite list per cell, appended with X as the outer loop, so cell (X, Y) sits at
        /// index X*3+Y; Generate replaces the whole list each time.
        /// </summary>
        List<List<SpriteInstance>> m_allSprites;
        /// <summary>
        /// The cell being built; after Generate it still refers to the last cell's list, which
        /// m_allSprites also holds.
        /// </summary>
        List<SpriteInstance> m_sprites;
        /// <summary>
        /// Palette that every flag colour is drawn from, by random index from 0 up to Count, so the
        /// order of entries carries no meaning; the list must not be empty.
        /// </summary>
        List<Color> m_Colors;
        public FlagGenerator() 
            : base(false, false, false)
        {
            m_Colors = new List<Color>();
            m_Colors.Add(Color.AliceBlue);
            m_Colors.Add(Color.AntiqueWhite);
            m_Colors.Add(Color.Aqua);
            m_Colors.Add(Color.Aquamarine);
            m_Colors.Add(Color.Azure);
            m_Colors.Add(Color.Beige);
            m_Colors.Add(Color.Bisque);
            m_Colors.Add(Color.Black);
            m_Colors.Add(Color.BlanchedAlmond);
            m_Colors.Add(Color.Blue);
            m_Colors.Add(Color.BlueViolet);
            m_Colors.Add(Color.Brown);
            m_Colors.Add(Color.BurlyWood);
            m_Colors.Add(Color.CadetBlue);
            m_Colors.Add(Color.Chartreuse);
            m_Colors.Add(Color.Chocolate);
            m_Colors.Add(Color.Coral);
            m_Colors.Add(Color.CornflowerBlue);
            m_Colors.Add(Color.Cornsilk);
            m_Colors.Add(Color.Crimson);
            m_Colors.Add(Color.Cyan);
            m_Colors.Add(Color.DarkBlue);
            m_Colors.Add(Color.DarkCyan);
            m_Colors.Add(Color.DarkGoldenrod);
            m_Colors.Add(Color.DarkGray);
            m_Colors.Add(Color.DarkGreen);
            m_Colors.Add(Color.DarkKhaki);
            m_Colors.Add(Color.DarkMagenta);
            m_Colors.Add(Color.DarkOliveGreen);
            m_Colors.Add(Color.DarkOrange);
            m_Colors.Add(Color.DarkOrchid);
            m_Colors.Add(Color.DarkRed);
            m_Colors.Add(Color.DarkSalmon);
            m_Colors.Add(Color.DarkSeaGreen);
            m_Colors.Add(Color.DarkSlateBlue);
            m_Colors.Add(Color.DarkSlateGray);
            m_Colors.Add(Color.DarkTurquoise);
            m_Colors.Add(Color.DarkViolet);
            m_Colors.Add(Color.DeepPink);
            m_Colors.Add(Color.DeepSkyBlue);
            m_Colors.Add(Color.DimGray);
            m_Colors.Add(Color.DodgerBlue);
            m_Colors.Add(Color.Firebrick);
            m_Colors.Add(Color.FloralWhite);
            m_Colors.Add(Color.ForestGreen);
            m_Colors.Add(Color.Fuchsia);
            m_Colors.Add(Color.Gainsboro);
            m_Colors.Add(Color.GhostWhite);
            m_Colors.Add(Color.Gold);
            m_Colors.Add(Color.Goldenrod);
            m_Colors.Add(Color.Gray);
            m_Colors.Add(Color.Green);
            m_Colors.Add(Color.GreenYellow);
            m_Colors.Add(Color.Honeydew);
            m_Colors.Add(Color.HotPink);
            m_Colors.Add(Color.IndianRed);
            m_Colors.Add(Color.Indigo);
            m_Colors.Add(Color.Ivory);
            m_Colors.Add(Color.Khaki);
            m_Colors.Add(Color.Lavender);
            m_Colors.Add(Color.LavenderBlush);
            m_Colors.Add(Color.LawnGreen);
            m_Colors.Add(Color.LemonChiffon);
            m_Colors.Add(Color.LightBlue);
            m_Colors.Add(Color.LightCoral);
            m_Colors.Add(Color.LightCyan);
            m_Colors.Add(Color.LightGoldenrodYellow);
            m_Colors.Add(Color.LightGray);
            m_Colors.Add(Color.LightGreen);
            m_Colors.Add(Color.LightPink);
            m_Colors.Add(Color.LightSalmon);
            m_Colors.Add(Color.LightSeaGreen);
            m_Colors.Add(Color.LightSkyBlue);
            m_Colors.Add(Color.LightSlateGray);
            m_Colors.Add(Color.LightSteelBlue);
            m_Colors.Add(Color.LightYellow);
            m_Colors.Add(Color.Lime);
            m_Colors.Add(Color.LimeGreen);
            m_Colors.Add(Color.Linen);
            m_Colors.Add(Color.Magenta);
            m_Colors.Add(Color.Maroon);
            m_Colors.Add(Color.MediumAquamarine);
            m_Colors.Add(Color.MediumBlue);
            m_Colors.Add(Color.MediumOrchid);
            m_Colors.Add(Color.MediumPurple);
            m_Colors.Add(Color.MediumSeaGreen);
            m_Colors.Add(Color.MediumSlateBlue);
            m_Colors.Add(Color.MediumSpringGreen);
            m_Colors.Add(Color.MediumTurquoise);
            m_Colors.Add(Color.MediumVioletRed);
            m_Colors.Add(Color.MidnightBlue);
            m_Colors.Add(Color.MintCream);
            m_Colors.Add(Color.MistyRose);
            m_Colors.Add(Color.Moccasin);
            m_Colors.Add(Color.NavajoWhite);
            m_Colors.Add(Color.Navy);
            m_Colors.Add(Color.OldLace);
            m_Colors.Add(Color.Olive);
            m_Colors.Add(Color.OliveDrab);
            m_Colors.Add(Color.Orange);
            m_Colors.Add(Color.OrangeRed);
            m_Colors.Add(Color.Orchid);
            m_Colors.Add(Color.PaleGoldenrod);
            m_Colors.Add(Color.PaleGreen);
            m_Colors.Add(Color.PaleTurquoise);
            m_Colors.Add(Color.PaleVioletRed);
            m_Colors.Add(Color.PapayaWhip);
            m_Colors.Add(Color.PeachPuff);
            m_Colors.Add(Color.Peru);
            m_Colors.Add(Color.Pink);
            m_Colors.Add(Color.Plum);
            m_Colors.Add(Color.PowderBlue);
            m_Colors.Add(Color.Purple);
            m_Colors.Add(Color.Red);
            m_Colors.Add(Color.RosyBrown);
            m_Colors.Add(Color.RoyalBlue);
            m_Colors.Add(Color.SaddleBrown);
            m_Colors.Add(Color.Salmon);
            m_Colors.Add(Color.SandyBrown);
            m_Colors.Add(Color.SeaGreen);
            m_Colors.Add(Color.SeaShell);
            m_Colors.Add(Color.Sienna);
            m_Colors.Add(Color.Silver);
            m_Colors.Add(Color.SkyBlue);
            m_Colors.Add(Color.SlateBlue);
            m_Colors.Add(Color.SlateGray);
            m_Colors.Add(Color.Snow);
            m_Colors.Add(Color.SpringGreen);
            m_Colors.Add(Color.SteelBlue);
            m_Colors.Add(Color.Tan);
            m_Colors.Add(Color.Teal);
            m_Colors.Add(Color.Thistle);
            m_Colors.Add(Color.Tomato);
            m_Colors.Add(Color.Turquoise);
            m_Colors.Add(Color.Violet);
            m_Colors.Add(Color.Wheat);
            m_Colors.Add(Color.White);
            m_Colors.Add(Color.WhiteSmoke);
            m_Colors.Add(Color.Yellow);
            m_Colors.Add(Color.YellowGreen);
            // Must come after the palette is filled, since every design indexes into m_Colors.
            Generate();
        }
        /// <summary>
        /// Turns a rectangle given by its top-left corner and size into a white-square sprite
        /// tinted with c. The sprite is placed at the rectangle's centre, with SurfaceScale set to
        /// its width and height, e.g. Rectangle(-150, -100, 300, 200) gives position (0, 0) and
        /// scale (300, 200). Positions are local to one flag; Generate adds the cell offset
        /// afterwards.
        /// </summary>
        public SpriteInstance GetRect(Color c, Rectangle r, float depth)
        {
            SpriteInstance s = TextureContainer.GetSprite("images/whitesquare", new Vector2(r.Center.X, r.Center.Y), depth);
            s.Color = c;
            s.SurfaceScale = new Vector2(r.Width, r.Height);
            return s;
        }
        public void Generate()
        {
            m_allSprites = new List<List<SpriteInstance>>();
            // Three columns by three rows; each pass builds one complete flag.
            for (int X = 0; X < 3; X++)
            {
                for (int Y = 0; Y < 3; Y++)
                {
                    DESIGNS design;
                    // Picks one design at random, with MAX as the bound.
                    design = (DESIGNS)RandomGenConst.GetRandInt(0, (int)DESIGNS.MAX);
                    
                    m_sprites = new List<SpriteInstance>();
                    switch (design)
                    {
                        case DESIGNS.VERT_LINES:
                            {
                                // Two or more stripes; a draw of 4 is replaced by a second draw
                                // between 4 and 10, so larger counts can occur.
                                int stripes = RandomGenConst.GetRandInt(2, 5);
                                if (stripes == 4)
                                    stripes = RandomGenConst.GetRandInt(4, 10);
                                int horiz = RandomGenConst.GetRand() < 0.5f ? (300 / 2) : 300;
                                // Width is the 300-unit flag width divided by the count and
                                // truncated, e.g. 7 stripes give 42 units each, 294 in all.
                                int stripeWidth = (int)(300.0f * (1.0f / stripes));
                                // Flags span x from -150 to 150 and y from -100 to 100 around the
                                // origin; stripes start at the left edge and step right.
                                int left = -300 / 2;
                                for (int i = 0; i < stripes; i++)
                                {
                                    m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(left, -100, stripeWidth, 200), 0));
                                    left += stripeWidth;
                                }
                                // With more than three stripes, or with three stripes half the
                                // time, every stripe from index 2 on copies stripe i % 2. Only the
                                // first two colours then alternate, e.g. five stripes become A B A
                                // B A; otherwise each stripe keeps its own random colour.
                                if (stripes > 3 || (stripes == 3 && RandomGenConst.GetRand() < 0.5f))
                                {
                                    for (int i = 2; i < stripes; i++)
                                        m_sprites[i].Color = m_sprites[i % 2].Color;
                                }
                            }
                            break;
                        case DESIGNS.HORIZ_LINES:
                            {
                                int stripes = RandomGenConst.GetRandInt(2, 5);
                                if (stripes == 4)
                                    stripes = RandomGenConst.GetRandInt(4, 10);
                                int vert = RandomGenConst.GetRand() < 0.5f ? (200 / 2) : 200;
                                // Same as the vertical case but across the 200-unit height, e.g. 6
                                // stripes give 33 units each; each stripe spans the full 300 width
                                // from x = -150.
                                int stripeWidth = (int)(200.0f * (1.0f / stripes));
                                int top = -200 / 2;
                                for (int i = 0; i < stripes; i++)
                                {
                                    m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, top, 300, stripeWidth), 0));
                                    top += stripeWidth;
                                }
                                if (stripes > 3 || (stripes == 3 && RandomGenConst.GetRand() < 0.5f))
                                {
                                    for (int i = 2; i < stripes; i++)
                                        m_sprites[i].Color = m_sprites[i % 2].Color;
                                }

                            }
                            break;
                        case DESIGNS.DOT:
                            {
                                // A single full-flag rectangle, built the same way as PLAIN.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 300, 200), 0));

                            }
                            break;
                        case DESIGNS.CROSS:
                            {
                                // Background first, then a 30-wide vertical bar at x -50 to -20
                                // and a 30-tall horizontal bar across the middle, given depths 0,
                                // 1 and 2 and added in that order.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 300, 200), 0));
                                Color cross = m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)];
                                m_sprites.Add(GetRect(cross, new Rectangle(-50, -100, 30, 200), 1));
                                // Half the time the vertical bar is moved to (0, 0) so the cross
                                // is centred; otherwise it stays centred at x = -35, left of the
                                // middle.
                                if (RandomGenConst.GetRand() < 0.5f)
                                    m_sprites.Last().Position = new Vector2(0, 0);
                                m_sprites.Add(GetRect(cross, new Rectangle(-150, -15, 300, 30),2));
                                
                            }
                            break;
                        case DESIGNS.PLAIN:
                            {
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 300, 200), 0));
                            }
                            break;
                        case DESIGNS.DIAGONAL:
                            {
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 300, 200), 0));
                                // A band 400 long, longer than the 300-unit flag width, rotated by
                                // pi/2 + 0.9 radians so it runs corner-wise across the flag.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-200, -25, 400, 50), 1));
                                m_sprites.Last().Rotation = (float)Math.PI/2 + .9f;
                                // Half the time a second band in the same colour is rotated by
                                // pi/2 - 0.9, crossing the first to form an X.
                                if (RandomGenConst.GetRand() < 0.5f)
                                {
                                    m_sprites.Add(GetRect(m_sprites.Last().Color, new Rectangle(-200, -25, 400, 50), 1));
                                    m_sprites.Last().Rotation = (float)Math.PI/2 - .9f;
                                }
                            }
                            break;
                        case DESIGNS.CORNER:
                            {
                                // Horizontal stripes as in HORIZ_LINES, except the lower bound is
                                // 1, so a single 200-tall stripe can fill the whole flag.
                                int stripes = RandomGenConst.GetRandInt(1, 5);
                                if (stripes == 4)
                                    stripes = RandomGenConst.GetRandInt(4, 10);
                                int vert = RandomGenConst.GetRand() < 0.5f ? (200 / 2) : 200;
                                int stripeWidth = (int)(200.0f * (1.0f / stripes));
                                int top = -200 / 2;
                                for (int i = 0; i < stripes; i++)
                                {
                                    m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, top, 300, stripeWidth), 0));
                                    top += stripeWidth;
                                }
                                if (stripes > 3 || (stripes == 3 && RandomGenConst.GetRand() < 0.5f))
                                {
                                    for (int i = 2; i < stripes; i++)
                                        m_sprites[i].Color = m_sprites[i % 2].Color;
                                }
                                // A 100-by-100 square over the top-left corner, covering x -150 to
                                // -50 and y -100 to 0, added after the stripes.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 100, 100), 1));


                            }
                            break;
                        case DESIGNS.DIAMOND:
                            {
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, -100, 300, 200), 0));
                                // A centred 100-by-100 square turned by pi/4 so it shows as a
                                // diamond.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-50, -50, 100, 100), 1));
                                m_sprites.Last().Rotation = (float)Math.PI/4;
                            }
                            break;
                        case DESIGNS.SIDE_DIAMOND:
                            {
                                // The stripe count is drawn between 1 and 3; the recolour step
                                // below only acts on a count of 3 or more.
                                int stripes = RandomGenConst.GetRandInt(1, 3);
                                int vert = RandomGenConst.GetRand() < 0.5f ? (200 / 2) : 200;
                                int stripeWidth = (int)(200.0f * (1.0f / stripes));
                                int top = -200 / 2;
                                for (int i = 0; i < stripes; i++)
                                {
                                    m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-150, top, 300, stripeWidth), 0));
                                    top += stripeWidth;
                                }
                                if (stripes > 3 || (stripes == 3 && RandomGenConst.GetRand() < 0.5f))
                                {
                                    for (int i = 2; i < stripes; i++)
                                        m_sprites[i].Color = m_sprites[i % 2].Color;
                                }
                                // A 150-by-150 square centred at (-150, 0), on the flag's left
                                // edge at mid-height, turned by pi/4 into a diamond.
                                m_sprites.Add(GetRect(m_Colors[RandomGenConst.GetRandInt(0, m_Colors.Count)], new Rectangle(-225, -75, 150, 150), 1));
                                m_sprites.Last().Rotation = (float)Math.PI / 4;
                            }
                            break;
                    }
                    // The list is stored before the offset loop; both names refer to the same
                    // list, so the shift below still shows in m_allSprites.
                    m_allSprites.Add(m_sprites);
                    // Moves each sprite from flag-local coordinates to its cell, with cells 450
                    // units apart in x and 250 in y around the centre, e.g. X = 2, Y = 0 shifts by
                    // (450, -250).
                    for (int i = 0; i < m_sprites.Count; i++)
                        m_sprites[i].Position += new Vector2(-450+X*450, -250+Y*250);
                }
            }

        }
        /// <summary>
        /// Here X indexes cells in m_allSprites and Y indexes sprites within a cell, so each cell
        /// is drawn in the order Generate added its sprites, background first.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            for(int X = 0; X < m_allSprites.Count; X ++)
            {
                for (int Y = 0; Y < m_allSprites[X].Count; Y++)
                {
                    m_allSprites[X][Y].Draw(gameTime);
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Each press of activate on the active menu index discards the grid and builds nine
            // new flags.
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                Generate();
            }
        }

        /// <summary>
        /// Left empty because the flags do not change between presses.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
