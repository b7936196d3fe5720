/*
 * Shows a pause overlay whose options live in two parallel lists, m_text for labels and m_actions
 * for what each does, both indexed by the cursor. Up and down wrap the cursor, activate invokes
 * the matching action, and back, start or B resume by popping a screen. Exit pops until no screens
 * remain and then opens the top menu. The pause closes itself whenever game.TimeLeft falls below
 * 1000, checked once on construction and again on every Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerPhysics;
using GameComponents;
using Renderer;
using Screens;

namespace Screens
{
    public class PauseMenu : Screen
    {
        List<string> m_text;
        List<Action> m_actions;
        int m_iCursor;
        int m_controller;
        BodiesGame game;

        public PauseMenu(int controller, bool isNetworked, BodiesGame g)
            : base(isNetworked, true, false)
        {
            game = g;
            m_controller = controller;
            m_text = new List<string>();
            m_actions = new List<Action>();
            

            m_text.Add("Resume");
            m_actions.Add(Resume);

            m_text.Add("Exit to Main Menu");
            m_actions.Add(Exit);

            if (game.TimeLeft < 1000)
            {
                Resume();
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            base.OnRegainFocus(applicatorInfo);

            if (Game1.IsTrial() == false)
            {
                // When the game is not a trial and the screen regains focus with "ErrorOccured",
                // it pops one more screen and passes the same string on.
                if (applicatorInfo == "ErrorOccured")
                {
                    ScreenStorage.PopScreen("ErrorOccured");
                }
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

        public void GiveUp()
        {
            ScreenStorage.PopScreen("FAIL");
        }

        public void Exit()
        {
            // The do-while pops at least once, even if ScreenCount is already zero.
            do
            {
                ScreenStorage.PopScreen("");
            } while (ScreenStorage.ScreenCount() > 0);

            new Screens.Menus.TopMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            game.DrawTimer(gameTime);


            //draw text
            for (int j = 0; j < 3; j++)
            {
                // Pass 1 uses the smaller font, a flickering gray for the selected item and 0.6
                // gray for the rest; pass 2 redraws every label in black with MonoBigger. The draw
                // layer is 100 plus the pass number.
                Vector2 shadOfst = new Vector2(0, 0);
                Color col = Color.White;
				float val = TextDrawFlickerManager.GetVal();
				Color col2 = new Color(val, val, val);
                fonts font = fonts.MonoBiggerS;
                if (j == 2)
                {
                    col = Color.Black;
                    col2 = col;
                    font = fonts.MonoBigger;
                }
                if (j == 0)
                {
                    col = Color.Black;
                    col.A = 128;
                    col2 = col;
                    shadOfst = new Vector2(6, 6);
                }

                for (int i = 0; i < m_text.Count; i++)
                {
                    if (j != 0)
                    {
                        Color colUse = col;
                        if (i == m_iCursor)
                        {
                            colUse = col2;
                        }
                        else
                        {
                            if (j == 1)
                            {
                                //half gray (if text is white)
                                colUse = new Color(0.6f, 0.6f, 0.6f);
                            }
                        }
                        // Items stack 55 units apart starting 100 above the camera position, so
                        // Resume is at -100 and Exit at -45.
                        SceneRenderer.DrawStringCentered(font, m_text[i], SceneRenderer.GetCameraPosition() + new Vector2(0, -100 + i * 55) + shadOfst, colUse, new Vector2(0.85f, 0.85f), 100 + j);
                    }
                }
            }
        }

		public override void HandleInput(TimeTracker gameTime)
		{
			// Resume does not end the method, so the cursor and activate checks below still run
			// this frame.
			if( ControlManager.PressedBackButton( m_controller ) || ControlManager.PressedStart( m_controller ) || ControlManager.PressedButton( m_controller, Buttons.B ) )
			{
				Resume();
			}

			if( ControlManager.PressedUp( m_controller ) )
			{
				m_iCursor--;

				if( m_iCursor < 0 )
				{
					m_iCursor = m_text.Count - 1;
				}
			}

			if( ControlManager.PressedDown( m_controller ) )
			{
				m_iCursor++;

				if( m_iCursor >= m_text.Count )
				{
					m_iCursor = 0;
				}
			}

			if( ControlManager.PressedActivate( m_controller ) )
			{
				m_actions[m_iCursor].Invoke();
			}
		}

        public override void Update(TimeTracker gameTime)
        {
            // Delegates made from the same method on the same instance compare equal, so Contains
            // and IndexOf find a Purchase entry. It is removed from both lists at one index to
            // keep them aligned, and the cursor resets so it cannot point past the end.
            if (m_actions.Contains(Purchase) && Game1.IsTrial() == false)
            {
                int iIndex = m_actions.IndexOf(Purchase);
                m_actions.RemoveAt(iIndex);
                m_text.RemoveAt(iIndex);
                m_iCursor = 0;
            }

            if (game.TimeLeft < 1000)
            {
                Resume();
            }
        }
    }
}
