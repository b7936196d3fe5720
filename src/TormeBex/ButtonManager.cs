/*
 * Maps keyboard keys and gamepad buttons to sprites cut from sheet textures. A key resolves to a
 * cell on an eight-column grid of 128-pixel cells. Rows 0 to 7 are read from the first key sheet
 * and rows from 8 on from the second. Each sheet lookup prefers a page already registered under a
 * custom name. Failing that, it loads a PNG from the working directory and registers it, and
 * otherwise it falls back to a built-in image name. Buttons pass through BUTTON_TYPES to a strip
 * index in a large or small strip, and every sprite gets a small random depth above 1000.
 */
using System;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
namespace TormeBex
{
    public class ButtonManager
    {
        /// <summary>
        /// These are relative file names checked with File.Exists, so they resolve against the
        /// process working directory.
        /// </summary>
        public const string KEY_SHEET_PATH_1 = "custom_keys_1.png";
        public const string KEY_SHEET_PATH_2 = "custom_keys_2.png";
        public const string BUTTON_SHEET_PATH_BIG = "custom_buttons_64.png";
        public const string BUTTON_SHEET_PATH_SM = "custom_buttons_32.png";
        /// <summary>
        /// Ranges are checked before the switch. Letters, digits, numpad digits and function keys
        /// are mapped arithmetically to a linear cell index.
        /// </summary>
        public static SpriteInstance GetKey(Keys k)
        {
            //The keys A-Z
            if ((int)k >= (int)Keys.A && (int)k <= (int)Keys.Z)
            {
                // A to Z become cells 0 to 25, filling rows 0 to 3; for example, Keys.C gives 2,
                // which is column 2, row 0.
                return GetKey((int)k - (int)Keys.A);
            }
            //The keys for the number
            if ((int)k >= (int)Keys.D0 && (int)k <= (int)Keys.D9)
            {
                // Digits take cells 26 to 35; for example, D5 gives 31, which is column 7, row 3.
                // Numpad digits below reuse the same cells.
                return GetKey(26 + (int)k - (int)Keys.D0);
            }
            //The keys for the numpad
            if ((int)k >= (int)Keys.NumPad0 && (int)k <= (int)Keys.NumPad9)
            {
                return GetKey(26 + (int)k - (int)Keys.NumPad0);
            }
            //f1-f24
            if ((int)k >= (int)Keys.F1 && (int)k <= (int)Keys.F24)
            {
                // Function keys start at cell 72, which is column 0 of row 9, so they come from
                // the second sheet. F1 gives (0,9) and F24 gives 95, which is (7,11).
                return GetKey(64 +8 + (int)k - (int)Keys.F1);
            }

            // The remaining keys use explicit column and row pairs. Several keys share one cell,
            // such as Add and OemPlus.
            switch (k)
            {
                case Keys.Back :
                case Keys.BrowserBack :
                    return GetKey(4,4);
                case Keys.Tab :
                    return GetKey(5,4);
                case Keys.Enter :
                    return GetKey(6,4);
                case Keys.Pause :
                    return GetKey(7,4);
                case Keys.CapsLock :
                    return GetKey(0,5);
                case Keys.Escape :
                    return GetKey(3,5);
                case Keys.OemClear :
                    return GetKey(5,5);
                case Keys.Space :
                    return GetKey(6,5);
                case Keys.PageUp :
                    return GetKey(7,5);
                case Keys.PageDown :
                    return GetKey(0,6);
                case Keys.End :
                    return GetKey(1,6);
                case Keys.Home :
                    return GetKey(2,6);
                case Keys.Left :
                    return GetKey(3,6);
                case Keys.Up :
                    return GetKey(4,6);
                case Keys.Right :
                    return GetKey(5,6);
                case Keys.Down :
                    return GetKey(6,6);
                case Keys.Select :
                    return GetKey(7,6);
                case Keys.Print :
                    return GetKey(0,7);
                case Keys.Execute :
                    return GetKey(1,7);
                case Keys.PrintScreen :
                    return GetKey(2,7);
                case Keys.Insert :
                    return GetKey(3,7);
                case Keys.Delete :
                    return GetKey(4,7);
                case Keys.Help :
                    return GetKey(5,7);
                case Keys.LeftWindows :
                    return GetKey(6,7);
                case Keys.RightWindows :
                    return GetKey(7,7);
                case Keys.Multiply :
                    return GetKey(0,8);
                case Keys.Add :
                case Keys.OemPlus :
                    return GetKey(1,8);
                case Keys.Separator :
                case Keys.Divide :
                    return GetKey(2,8);
                case Keys.Subtract :
                case Keys.OemMinus :
                    return GetKey(3,8);
                case Keys.Decimal :
                case Keys.OemPeriod :
                    return GetKey(4,8);
                case Keys.OemQuestion :
                    return GetKey(5,8);
                case Keys.OemTilde:
                case Keys.OemQuotes:
                    return GetKey(7,8);
                case Keys.NumLock :
                    return GetKey(0,12);
                case Keys.Scroll :
                    return GetKey(1,12);
                case Keys.LeftShift :
                    return GetKey(2,12);
                case Keys.RightShift :
                    return GetKey(3,12);
                case Keys.LeftControl :
                    return GetKey(4,12);
                case Keys.RightControl :
                    return GetKey(5,12);
                case Keys.LeftAlt :
                    return GetKey(6,12);
                case Keys.RightAlt :
                    return GetKey(7,12);
                case Keys.BrowserForward :
                    return GetKey(1,13);
                case Keys.BrowserRefresh :
                    return GetKey(2,13);
                case Keys.BrowserStop :
                case Keys.MediaStop :
                    return GetKey(3,13);
                case Keys.BrowserSearch :
                    return GetKey(4,13);
                case Keys.BrowserFavorites :
                    return GetKey(5,13);
                case Keys.BrowserHome :
                    return GetKey(6,13);
                case Keys.VolumeMute :
                    return GetKey(7,13);
                case Keys.VolumeDown :
                    return GetKey(1,14);
                case Keys.VolumeUp :
                    return GetKey(2,14);
                case Keys.MediaNextTrack :
                    return GetKey(3,14);
                case Keys.MediaPreviousTrack :
                    return GetKey(4,14);
                case Keys.Zoom :
                    return GetKey(5,14);
                case Keys.MediaPlayPause :
                case Keys.Play :
                    return GetKey(6,14);
                case Keys.LaunchMail :
                    return GetKey(7,14);
                case Keys.SelectMedia :
                    return GetKey(0,15);
                case Keys.LaunchApplication1 :
                    return GetKey(1,15);
                case Keys.LaunchApplication2 :
                    return GetKey(2,15);
                case Keys.OemSemicolon:
                case Keys.OemComma :
                    return GetKey(3,15);
                case Keys.OemOpenBrackets:
                    return GetKey(4,15);
                case Keys.OemCloseBrackets:
                    return GetKey(5,15);
                case Keys.OemBackslash:
                    return GetKey(6,15);
                case Keys.OemPipe :
                    return GetKey(7,15);
                case Keys.Attn :
                    return GetKey(4,5);
                // Any key not listed above, including unknown values, gets cell (1,5) rather than
                // null.
                default :
                    return GetKey(1,5);
            }
        }
        /// <summary>
        /// Splits a linear index into column x % 8 and row x / 8; for example, 72 gives (0,9).
        /// </summary>
        public static SpriteInstance GetKey(int x)
        {
            return GetKey(x % 8, x / 8);
        }
        /// <summary>
        /// Picks the sheet by row, loading a custom sheet the first time it is needed. It then cuts
        /// a 128 by 126 cell from it.
        /// </summary>
        public static SpriteInstance GetKey(int x, int y)
        {
            string n = "images/keySheet";
            if (y < 8)
            {
                // Once a custom page is registered, later calls take this branch and the PNG is
                // not read again.
                if (TextureContainer.HasPage("customkeysheet1"))
                {
                    n = "customkeysheet1";
                }
                else
                {
                    // If the file is missing, n stays images/keySheet.
                    if (File.Exists(KEY_SHEET_PATH_1))
                    {
                        StreamReader sr = new StreamReader(KEY_SHEET_PATH_1);
                        Texture2D tex = Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), sr.BaseStream);
                        // The stream is closed once the texture has been created from it.
                        sr.Close();
                        TextureContainer.SetSpecialPage(tex, "customkeysheet1",true);
                        n = "customkeysheet1";
                    }
                }
                // The source rectangle starts one pixel below the cell top and is two pixels
                // shorter. Cell (2,0) gives x 256 and y 1. The depth is 1000 plus up to 0.01.
                return TextureContainer.GetSprite(n, new Microsoft.Xna.Framework.Rectangle(x * 128, y * 128 + 1, 128, 126), new Microsoft.Xna.Framework.Vector2(), 1000 + RandomGenIncon.GetRand(0, 0.01f));
            }
            else
            {
                // The second sheet falls back to images/keySheet2 when no custom page or file
                // exists.
                if (TextureContainer.HasPage("customkeysheet2"))
                {
                    n = "customkeysheet2";
                }
                else
                {
                    if (File.Exists(KEY_SHEET_PATH_2))
                    {
                        StreamReader sr = new StreamReader(KEY_SHEET_PATH_2);
                        Texture2D tex = Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), sr.BaseStream);
                        sr.Close();
                        TextureContainer.SetSpecialPage(tex, "customkeysheet2", true);
                        n = "customkeysheet2";
                    }
                    else
                    {
                        n += "2";
                    }
                }
                // Subtracting 8 makes row 8 the top of the second sheet; for example, row 9 starts
                // at y 129.
                return TextureContainer.GetSprite(n, new Microsoft.Xna.Framework.Rectangle(x * 128, (y - 8) * 128 + 1, 128, 126), new Microsoft.Xna.Framework.Vector2(), 1000 + RandomGenIncon.GetRand(0, 0.01f));
            }
        }
        /// <summary>
        /// Only the ten listed buttons are mapped, and any other button returns null, so callers
        /// must expect null.
        /// </summary>
        public static SpriteInstance GetButton(Buttons b, bool large)
        {
            switch (b)
            {
                case Buttons.A:
                    return GetButton(BUTTON_TYPES.A, large);
                case Buttons.B:
                    return GetButton(BUTTON_TYPES.B, large);
                case Buttons.X:
                    return GetButton(BUTTON_TYPES.X, large);
                case Buttons.Y:
                    return GetButton(BUTTON_TYPES.Y, large);
                case Buttons.Start:
                    return GetButton(BUTTON_TYPES.START, large);
                case Buttons.Back:
                    return GetButton(BUTTON_TYPES.BACK, large);
                case Buttons.LeftShoulder:
                    return GetButton(BUTTON_TYPES.LB, large);
                case Buttons.LeftTrigger:
                    return GetButton(BUTTON_TYPES.LT, large);
                case Buttons.RightShoulder:
                    return GetButton(BUTTON_TYPES.RB, large);
                case Buttons.RightTrigger:
                    return GetButton(BUTTON_TYPES.RT, large);
            }
            return null;
        }
        /// <summary>
        /// Returns the strip index for each type. LS maps to 5 and RS to 4, and both D-pad types
        /// share index 6. An unlisted type returns null.
        /// </summary>
        public static SpriteInstance GetButton(BUTTON_TYPES t,bool large)
        {
            switch (t)
            {
                case BUTTON_TYPES.A:
                    return GetIt(0,large);
                case BUTTON_TYPES.B:
                    return GetIt(1, large);
                case BUTTON_TYPES.X:
                    return GetIt(2, large);
                case BUTTON_TYPES.Y:
                    return GetIt(3, large);
                case BUTTON_TYPES.LS:
                    return GetIt(5, large);
                case BUTTON_TYPES.RS:
                    return GetIt(4, large);
                case BUTTON_TYPES.DPAD_LR:
                    return GetIt(6, large);
                case BUTTON_TYPES.DPAD_UD:
                    return GetIt(6, large);
                case BUTTON_TYPES.RB:
                    return GetIt(7, large);
                case BUTTON_TYPES.LB:
                    return GetIt(8, large);
                case BUTTON_TYPES.RT:
                    return GetIt(9, large);
                case BUTTON_TYPES.LT:
                    return GetIt(10, large);
                case BUTTON_TYPES.BACK:
                    return GetIt(11, large);
                case BUTTON_TYPES.START:
                    return GetIt(12, large);
            }
            return null;
        }
        /// <summary>
        /// Cuts button i from a strip that is 31 pixels per step for the small size or 63 for the
        /// large one. The custom strip is loaded once under its own page name.
        /// </summary>
        private static SpriteInstance GetIt(int i,bool large)
        {
            // For the small strip, i = 2 gives x 63 with a 30 by 30 cell starting one pixel in.
            Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle(31 * i + 1, 1, 30, 30);
            string n = "images/BP3_SSTRIP_";
            SpriteInstance tmp;
            if (large)
            {
                if (TextureContainer.HasPage("custombuttonsbig"))
                {
                    n = "custombuttonsbig";
                }
                else
                {
                    if (File.Exists(BUTTON_SHEET_PATH_BIG))
                    {
                        StreamReader sr = new StreamReader(BUTTON_SHEET_PATH_BIG);
                        Texture2D tex = Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), sr.BaseStream);
                        sr.Close();
                        TextureContainer.SetSpecialPage(tex, "custombuttonsbig", true);
                        n = "custombuttonsbig";
                    }
                    else
                    {
                        // With no custom large strip, the name becomes images/BP3_SSTRIP_64.
                        n += "64";
                    }
                }
                // The large strip overrides the small rectangle; for example, i = 2 gives x 127
                // with a 62 by 62 cell.
                rect = new Microsoft.Xna.Framework.Rectangle(63 * i + 1, 1, 62, 62);
                tmp = TextureContainer.GetSprite(n, rect , new Microsoft.Xna.Framework.Vector2(), 1000);
            }
            else
            {
                if (TextureContainer.HasPage("custombuttonssm"))
                {
                    n = "custombuttonssm";
                }
                else
                {
                    if (File.Exists(BUTTON_SHEET_PATH_SM))
                    {
                        StreamReader sr = new StreamReader(BUTTON_SHEET_PATH_SM);
                        Texture2D tex = Texture2D.FromStream(SceneRenderer.GetGraphicsDevice(), sr.BaseStream);
                        sr.Close();
                        TextureContainer.SetSpecialPage(tex, "custombuttonssm", true);
                        n = "custombuttonssm";
                    }
                    else
                    {
                        // With no custom small strip, the name becomes images/BP3_SSTRIP_32.
                        n += "32";
                    }
                }
                tmp = TextureContainer.GetSprite(n, rect, new Microsoft.Xna.Framework.Vector2(), 1000);
            }
            // Both branches assign tmp, so these two lines apply to large and small sprites alike.
            tmp.FlatColor = true;
            // A random offset of up to 0.01 is added to the base depth of 1000 from GetSprite.
            tmp.Depth += RandomGenIncon.GetRand(0, 0.01f);
            return tmp;
        }
    }
}
