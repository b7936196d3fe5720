using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace ControlHandler
{
    /// <summary>
    /// Four game pads, the keyboard and the mouse, each kept for this frame and the last, so a
    /// press is told from a hold. The menu calls (PressedActivate, PressedUp, HoldingLeft, ...)
    /// read the pad at the index and, for any index, the keyboard: Enter or Space activates,
    /// Escape goes back, the arrows move. So menus and pauses work by keyboard whichever pad
    /// owns them, and a negative index reads the keyboard alone.
    /// </summary>
    public static class ControlManager
    {
        const int PAD_COUNT = 4;

        static KeyboardState sm_keys;
        static KeyboardState sm_oldKeys;
        static MouseState sm_mouse;
        static MouseState sm_oldMouse;
        static GamePadState[] sm_pads = new GamePadState[PAD_COUNT];
        static GamePadState[] sm_oldPads = new GamePadState[PAD_COUNT];
        static float[] sm_rumble = new float[PAD_COUNT];
        static Vector2 sm_screenRes;

        /// <summary>
        /// The pad that drives the menus. Negative means keyboard and mouse.
        /// </summary>
        public static int ActiveMenuIndex { get; set; }

        /// <summary>
        /// Reads the devices once, so keys held at start-up don't count as pressed. The back
        /// buffer stands for the window size until SetScreenRes is called.
        /// </summary>
        public static void Initialize(GraphicsDevice device)
        {
            if (sm_screenRes == Vector2.Zero)
                sm_screenRes = new Vector2(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
            UpdateInput(new GameTime());
            SetState(sm_keys, sm_mouse, sm_pads);
        }

        /// <summary>
        /// The window's size in pixels, which the mouse position is scaled from.
        /// </summary>
        public static void SetScreenRes(int width, int height)
        {
            sm_screenRes = new Vector2(width, height);
        }

        /// <summary>
        /// Polls the devices, once a frame, and runs down any vibration.
        /// </summary>
        public static void UpdateInput(GameTime gameTime)
        {
            GamePadState[] pads = new GamePadState[PAD_COUNT];
            for (int i = 0; i < PAD_COUNT; i++)
            {
                pads[i] = GamePad.GetState(i);
                if (sm_rumble[i] > 0)
                {
                    sm_rumble[i] = Math.Max(0, sm_rumble[i] - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    GamePad.SetVibration(i, sm_rumble[i], sm_rumble[i]);
                }
            }
            SetState(FedKeys ?? Keyboard.GetState(), FedMouse ?? Mouse.GetState(), pads);
        }

        /// <summary>
        /// Tests set these to stand in for the keyboard and mouse that UpdateInput polls.
        /// </summary>
        internal static KeyboardState? FedKeys;
        internal static MouseState? FedMouse;

        /// <summary>
        /// Makes the given states this frame's, and this frame's the last. UpdateInput feeds it
        /// the devices; tests feed it made-up states. Missing pads are disconnected.
        /// </summary>
        public static void SetState(KeyboardState keys, MouseState mouse, params GamePadState[] pads)
        {
            sm_oldKeys = sm_keys;
            sm_keys = keys;
            sm_oldMouse = sm_mouse;
            sm_mouse = mouse;
            for (int i = 0; i < PAD_COUNT; i++)
            {
                sm_oldPads[i] = sm_pads[i];
                sm_pads[i] = i < pads.Length ? pads[i] : GamePadState.Default;
            }
        }

        static bool IsPad(int index)
        {
            return index >= 0 && index < PAD_COUNT;
        }

        public static bool PressedButton(int index, Buttons button)
        {
            return IsPad(index) && sm_pads[index].IsButtonDown(button) && sm_oldPads[index].IsButtonUp(button);
        }

        public static bool HoldingButton(int index, Buttons button)
        {
            return IsPad(index) && sm_pads[index].IsButtonDown(button);
        }

        public static bool PressedActivate(int index)
        {
            return PressedButton(index, Buttons.A) || KeyPressed(Keys.Enter) || KeyPressed(Keys.Space);
        }

        public static bool PressedBackButton(int index)
        {
            return PressedButton(index, Buttons.Back) || KeyPressed(Keys.Escape);
        }

        /// <summary>
        /// The pad's Start only: callers that take Enter as start check it themselves.
        /// </summary>
        public static bool PressedStart(int index)
        {
            return PressedButton(index, Buttons.Start);
        }

        public static bool PressedUp(int index)
        {
            return PressedButton(index, Buttons.DPadUp) || PressedButton(index, Buttons.LeftThumbstickUp) || KeyPressed(Keys.Up);
        }

        public static bool PressedDown(int index)
        {
            return PressedButton(index, Buttons.DPadDown) || PressedButton(index, Buttons.LeftThumbstickDown) || KeyPressed(Keys.Down);
        }

        public static bool PressedLeft(int index)
        {
            return PressedButton(index, Buttons.DPadLeft) || PressedButton(index, Buttons.LeftThumbstickLeft) || KeyPressed(Keys.Left);
        }

        public static bool PressedRight(int index)
        {
            return PressedButton(index, Buttons.DPadRight) || PressedButton(index, Buttons.LeftThumbstickRight) || KeyPressed(Keys.Right);
        }

        /// <summary>
        /// How far up is held: 1 for the d-pad or arrow key, else the left stick's push, else 0.
        /// </summary>
        public static float HoldingUp(int index)
        {
            return Holding(index, Buttons.DPadUp, Keys.Up, LeftStick(index).Y);
        }

        public static float HoldingDown(int index)
        {
            return Holding(index, Buttons.DPadDown, Keys.Down, -LeftStick(index).Y);
        }

        public static float HoldingLeft(int index)
        {
            return Holding(index, Buttons.DPadLeft, Keys.Left, -LeftStick(index).X);
        }

        public static float HoldingRight(int index)
        {
            return Holding(index, Buttons.DPadRight, Keys.Right, LeftStick(index).X);
        }

        static float Holding(int index, Buttons pad, Keys key, float stick)
        {
            if (HoldingButton(index, pad) || KeyHeld(key))
                return 1;
            return Math.Max(0, stick);
        }

        /// <summary>
        /// The left stick, Y up. Zero for a negative index.
        /// </summary>
        public static Vector2 LeftStick(int index)
        {
            return IsPad(index) ? sm_pads[index].ThumbSticks.Left : Vector2.Zero;
        }

        public static Vector2 RightStick(int index)
        {
            return IsPad(index) ? sm_pads[index].ThumbSticks.Right : Vector2.Zero;
        }

        public static bool ControlConn(int index)
        {
            return IsPad(index) && sm_pads[index].IsConnected;
        }

        /// <summary>
        /// A pulse on both motors, which runs down to nothing over as many seconds as its
        /// strength.
        /// </summary>
        public static void SetVibration(int index, float amount)
        {
            if (!IsPad(index))
                return;
            sm_rumble[index] = MathHelper.Clamp(amount, 0, 1);
            GamePad.SetVibration(index, sm_rumble[index], sm_rumble[index]);
        }

        public static PlayerIndex GetPlayerIndex(int index)
        {
            return (PlayerIndex)MathHelper.Clamp(index, 0, PAD_COUNT - 1);
        }

        public static int GetControllerIndex(PlayerIndex player)
        {
            return (int)player;
        }

        /// <summary>
        /// The first pad to press a button this frame, else 0 when a key or mouse button was
        /// pressed (the keyboard answers every index), else -1.
        /// </summary>
        public static int DetectInput()
        {
            foreach (Buttons b in Enum.GetValues<Buttons>())
                for (int i = 0; i < PAD_COUNT; i++)
                    if (PressedButton(i, b))
                        return i;
            foreach (Keys k in sm_keys.GetPressedKeys())
                if (KeyPressed(k))
                    return 0;
            if (PressedLeftClick() || PressedRightClick())
                return 0;
            return -1;
        }

        public static bool KeyPressed(Keys key)
        {
            return sm_keys.IsKeyDown(key) && sm_oldKeys.IsKeyUp(key);
        }

        public static bool KeyHeld(Keys key)
        {
            return sm_keys.IsKeyDown(key);
        }

        public static Keys[] KeysDown()
        {
            return sm_keys.GetPressedKeys();
        }

        public static bool PressedDelete()
        {
            return KeyPressed(Keys.Delete);
        }

        public static bool PressedLeftClick()
        {
            return sm_mouse.LeftButton == ButtonState.Pressed && sm_oldMouse.LeftButton == ButtonState.Released;
        }

        public static bool PressedRightClick()
        {
            return sm_mouse.RightButton == ButtonState.Pressed && sm_oldMouse.RightButton == ButtonState.Released;
        }

        /// <summary>
        /// The cursor on the renderer's virtual screen, (0, 0) at the top left.
        /// </summary>
        public static Vector2 CursorPosition()
        {
            return ToScreen(sm_mouse);
        }

        /// <summary>
        /// The cursor's move since last frame, on the virtual screen.
        /// </summary>
        public static Vector2 CursorOffset()
        {
            return ToScreen(sm_mouse) - ToScreen(sm_oldMouse);
        }

        /// <summary>
        /// The world point under the cursor, times the camera zoom: at zoom 1 the world point
        /// itself, and callers divide by GetCameraZoom() where the zoom isn't 1.
        /// </summary>
        public static Vector2 CursorPositionCamera()
        {
            return CursorPosition() - SceneRenderer.GetScreenDim() / 2 + SceneRenderer.GetCameraPosition() * SceneRenderer.GetCameraZoom();
        }

        /// <summary>
        /// Scales window pixels to the virtual screen; pixels stay as they are while either size
        /// is unknown.
        /// </summary>
        static Vector2 ToScreen(MouseState mouse)
        {
            Vector2 pixels = new Vector2(mouse.X, mouse.Y);
            Vector2 dim = SceneRenderer.GetScreenDim();
            if (sm_screenRes.X <= 0 || sm_screenRes.Y <= 0 || dim.X <= 0 || dim.Y <= 0)
                return pixels;
            return pixels * dim / sm_screenRes;
        }
    }
}
