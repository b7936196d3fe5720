/*
 * Shows a pause menu over the game, using matching lists of labels and actions, where the same
 * index gives an entry's text and its handler. Restart appears only when the game is not
 * networked. HandleInput moves m_iCursor with up and down (wrapping at both ends) or by mouse row
 * hit-testing, then runs the selected action when confirmed. Draw lays the labels out in 55-unit
 * rows around the camera, and Update keeps the camera still. Both the constructor and Update close
 * the menu at once when a round timer is given and reads under 1000.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using GameComponents;

namespace Screens
{
    public class NewPause : Screen
    {
        /// <summary>
        /// Must stay the same length as m_actions, with matching order, because the cursor indexes
        /// both.
        /// </summary>
        List<string> m_text;
        List<System.Action> m_actions;
        int m_iCursor;
        int m_controller;
        RoundTimer m_roundTimer;
        SpriteInstance m_cursor;
        bool m_networked;
        ulong m_lobbyID;

        public NewPause(int controller, bool networked, GameComponents.RoundTimer roundTimer = null, System.UInt64 lobbyID = 0)
            : base(networked, true, false)
        {
            m_networked = networked;
            m_lobbyID = lobbyID;

            m_cursor = Renderer.TextureContainer.GetSprite(@"images/cursorhand");
            // The origin is set to minus half the surface scale and later halved again, and the
            // width is halved. One pixel is cut from the top of the source image by lowering its
            // height and moving its Y down.
            m_cursor.Origin = -m_cursor.SurfaceScale / 2.0f;
            m_cursor.WidthScale /= 2.0f;
            m_cursor.GetSpriteImage().Height -= 1;
            m_cursor.GetSpriteImage().Y += 1;
            m_cursor.Origin /= 2.0f;

            m_controller = controller;

            m_text = new List<string>();
            m_actions = new List<System.Action>();

            m_text.Add("Resume");          m_actions.Add(Resume);
            if (!m_networked)
            {
                m_text.Add("Restart"); m_actions.Add(Restart);
            }
            m_text.Add("Exit to Main Menu"); m_actions.Add(Exit);

            m_roundTimer = roundTimer;

            // When the timer is already under 1000, the screen pops itself as soon as it is built.
            if (m_roundTimer != null && m_roundTimer.Time < 1000)
            {
                this.Resume();
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {            
            base.OnRegainFocus(applicatorInfo);
            // Only when the game is not a trial does an "ErrorOccured" result from a child screen
            // make this screen pop itself, passing the same string on.
            if (!Game1.IsTrial() && applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("ErrorOccured");
            }
        }

        public void Purchase()
        {            
            Game1.ShowPurchaseScreen(m_controller);
        }

        public void Resume()
        {
            ScreenStorage.PopScreen("");
        }

        public void Restart()
        {
            ScreenStorage.PopScreen("Restart");
        }

        public void Exit()
        {
            // Clears the whole screen stack. A FieldScreen on top is asked to Leave, and any other
            // screen is popped with an empty result, until ScreenCount reaches zero.
            do
            {
                if (ScreenStorage.PeekScreen() is FieldScreen)
                {
                    ((FieldScreen)ScreenStorage.PeekScreen()).Leave();
                }
                else
                {
                    ScreenStorage.PopScreen("");
                }
            } while (ScreenStorage.ScreenCount() > 0);
            // With the stack empty, the camera goes back to the origin at zoom 1 before the top
            // menu is created.
            Renderer.SceneRenderer.MoveCamera(new Vector2(0, 0), 0.0f, 1.0f);

            new Screens.Menus.TopMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_cursor.Position = ControlManager.CursorPositionCamera();
            m_cursor.Draw(gameTime);

            if (m_roundTimer != null)
            {
                m_roundTimer.Draw(gameTime);
            }

            // Pass 0 sets up a half-transparent black colour with a (6,6) offset. Pass 1 draws
            // plain ComicSans20 and pass 2 draws the outlined font in black. Each pass is drawn at
            // layer 100 + i.
            for (int i = 0; i < 3; i++)
            {
                Vector2 offset = new Vector2(0, 0);
                Color color = Color.White;
                float val = TextDrawFlickerManager.GetVal();
                Color highL = new Color(val, val, val);
                fonts flicker_given = fonts.ComicSans20;
                if (i == 2)
                {
                    color = Color.Black;
                    highL = color;
                    flicker_given = fonts.ComicSans20Outlined;
                }
                if (i == 0)
                {
                    color = Color.Black;
                    color.A = 128;
                    highL = color;
                    offset = new Vector2(6, 6);
                }

                for (int k = 0; k < m_text.Count; k++)
                {
                    if (i != 0)
                    {
                        Color c = color;
                        // In pass 1, the selected row takes the flicker grey from
                        // TextDrawFlickerManager and other rows take 0.6 grey. In pass 2 every row
                        // is black.
                        if (k == m_iCursor)
                        {
                            c = highL;
                        }
                        else if (i == 1)
                        {
                            c = new Color(0.6f, 0.6f, 0.6f);
                        }

                        // Row k is placed at -100 + 55k from the camera position, so three entries
                        // sit at -100, -45 and 10.
                        Renderer.SceneRenderer.DrawStringCentered(flicker_given, m_text[k],
                            Renderer.SceneRenderer.GetCameraPosition() + new Vector2(0, -100 + k * 55) + offset,
                            c, new Vector2(0.85f, 0.85f), 100 + i);
                    }
                }
            }
        }


        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedBackButton(m_controller) || ControlManager.PressedStart(m_controller) ||
                ControlManager.PressedButton(m_controller, Buttons.B))
            {
                this.Resume();
            }

            if (ControlManager.PressedUp(m_controller))
            {
                m_iCursor--;
                // Moving up from the first entry wraps to the last.
                if (m_iCursor < 0)
                {
                    m_iCursor = m_text.Count - 1;
                }
            }

            if (ControlManager.PressedDown(m_controller))
            {
                m_iCursor++;
                if (m_iCursor >= m_text.Count)
                {
                    m_iCursor = 0;
                }
            }

            bool hovering = false;
            // Hit-testing runs only when the mouse moved or was clicked, so a still cursor does
            // not override a gamepad choice.
            if (ControlManager.CursorOffset().LengthSquared() > 0 || ControlManager.PressedLeftClick())
            {
                for (int i = 0; i < m_text.Count; i++)
                {
                    // The cursor's Y is measured from mid-screen and compared with each row's
                    // offset, with a 25-unit half-height. For example, on a 720-high screen, Y 325
                    // gives -35, which is 10 from row 1 at -45, so row 1 is chosen. Rows are 55
                    // apart, so at most one row matches.
                    if (Math.Abs(ControlManager.CursorPosition().Y - Renderer.SceneRenderer.GetScreenDim().Y / 2.0f -
                        new Vector2(0, -100 + i * 55).Y) < 25)
                    {
                        hovering = true;
                        m_iCursor = i;
                    }
                }
            }

            if (ControlManager.PressedActivate(m_controller) ||
                (ControlManager.PressedLeftClick() && hovering == true))
            {
                m_actions[m_iCursor].Invoke();
            }
        }


        public override void Update(TimeTracker gameTime)
        {
            Renderer.SceneRenderer.MoveCamera(Renderer.SceneRenderer.GetCameraPosition(), 0.0f, 1.0f);

            // If a Purchase entry is present after the game stops being a trial, it is removed
            // from both lists at the same index to keep them aligned. The cursor then goes back to
            // 0 so it stays in range.
            if (m_actions.Contains(Purchase) && !Game1.IsTrial())
            {
                int index = m_actions.IndexOf(Purchase);
                m_actions.RemoveAt(index);
                m_text.RemoveAt(index);

                m_iCursor = 0;
            }

            // Update only resumes while the timer is between -5000 and 1000.
            if (m_roundTimer != null && m_roundTimer.Time < 1000 && m_roundTimer.Time > -5000)
            {
                this.Resume();
            }
        }

    }
}
