/*
 * Turns one player's bindings into input queries, reading the keyboard and mouse when the
 * controller index is negative and that gamepad otherwise. The caller supplies matching lists of
 * keys and buttons, and the same slot index picks the binding on whichever device is active. Each
 * query goes straight to ControlManager, so only the cursor vector is kept between calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PhysicsHandler;

namespace GameComponents
{
    public class PlayerInput
    {
        /// <summary>
        /// A negative value selects keyboard and mouse; zero or above is passed to ControlManager
        /// as the gamepad index.
        /// </summary>
        int m_ControllerIndex;

        /// <summary>
        /// Slot i here and slot i in m_keyHooks are the same action, so both lists need an entry at
        /// every index that callers use.
        /// </summary>
        List<Buttons> m_buttonHooks;
        List<Keys> m_keyHooks;

        /// <summary>
        /// Only the value for the active device is read; a null on that device makes the cast in
        /// HitComplete throw.
        /// </summary>
        Buttons? m_turnEndButton;
        Keys? m_turnEndKey;

        Vector2 m_cursorDir;

        public PlayerInput(int controlInd, List<Buttons> buttons, List<Keys> keys,
            Buttons? turnEndButton, Keys? turnEndKey)
        {
            m_cursorDir = new Vector2(0, 0);

            m_turnEndButton = turnEndButton;
            m_turnEndKey = turnEndKey;

            m_ControllerIndex = controlInd;
            m_buttonHooks = buttons;
            m_keyHooks = keys;
        }

        public int ControlIndex { get { return m_ControllerIndex; } }

        public bool IsMouseControlled { get { return (m_ControllerIndex < 0); } }

        public bool IsPressed(int index)
        {
            if (m_ControllerIndex < 0)
            {
                // The index must be inside the list, or the lookup throws.
                return ControlManager.KeyPressed(m_keyHooks[index]);
            }
            else
            {
                return ControlManager.PressedButton(m_ControllerIndex, m_buttonHooks[index]);
            }
        }

        public bool HitComplete()
        {
            if (m_ControllerIndex < 0)
            {
                // Casting the nullable to Keys throws when it is null, so keyboard players need a
                // turn-end key.
                return ControlManager.KeyPressed((Keys)m_turnEndKey);
            }
            else
            {
                return ControlManager.PressedButton(m_ControllerIndex, (Buttons)m_turnEndButton);
            }
        }

        public bool IsHolding(int index)
        {
            if (m_ControllerIndex < 0)
            {
                return ControlManager.KeyHeld(m_keyHooks[index]);
            }
            else
            {
                return ControlManager.HoldingButton(m_ControllerIndex, m_buttonHooks[index]);
            }
        }

        public void ResetCursor()
        {
            m_cursorDir = new Vector2(0, 0);
        }

        public Vector2 Direction(Vector2 highlightedJoint)
        {
            if (m_ControllerIndex < 0)
            {
                // For the mouse, the cursor's camera position is divided by the zoom to put it in
                // scene units, and the joint position is then subtracted.
                Vector2 direction = ControlManager.CursorPositionCamera() / Renderer.SceneRenderer.GetCameraZoom() - highlightedJoint;
                // Dividing by 100 and capping the length at 1 lets 100 units of distance give full
                // strength: a cursor 50 units away gives length 0.5, and one 150 units away gives
                // 1.5, which is cut back to 1.
                direction /= 100.0f;
                if (direction.Length() > 1.0f)
                {
                    direction.Normalize();
                }
                return direction;
            }
            else
            {
                Vector2 dir = ControlManager.LeftStick(m_ControllerIndex);
                // The stick's Y is negated here but the mouse result is not.
                dir.Y = -dir.Y;
                return dir;
            }
        }

        /// <summary>
        /// Returns the string identifier of the player
        /// </summary>
        public string Indicator(int i)
        {
            // Gives the name of the key or button bound to slot i on the active device.
            if (m_ControllerIndex < 0)
            {
                return m_keyHooks[i].ToString();
            }
            else
            {
                return m_buttonHooks[i].ToString();
            }
        }
    }
}
