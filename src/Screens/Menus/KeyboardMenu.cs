/*
 * Lists the key bound to each action, read from SaveManager.KeysUsed. Choosing a binding opens
 * KeyControlSetter with the cursor position so the key can be rebound; Back returns to
 * ControlMenu. Labels are fixed at construction, so a rebinding shows only when the screen is
 * built again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using menus;
using Microsoft.Xna.Framework.Input;

namespace Screens.Menus
{
    public class KeyboardMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;
        public KeyboardMenu()
            : base(false,false,false)
        {
            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer(true);
            
            // SetControl forwards the cursor index, which follows this order: entries one to four
            // read KeysUsed slots 0 to 3, the fifth reads the CHECK_MARK slot, and Back is last.
            m_menu.AddOption("Left Foot - " + UsedString(SaveManager.KeysUsed[0]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Right Foot - " + UsedString(SaveManager.KeysUsed[1]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Left Hand - " + UsedString(SaveManager.KeysUsed[2]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Right Hand - " + UsedString(SaveManager.KeysUsed[3]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("End Turn - " + UsedString(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
        }

        /// <summary>
        /// Removes the first three characters from any key name that contains "Oem", so
        /// Keys.OemComma shows as "Comma". Other keys show their enum name, for example "Space".
        /// </summary>
        public string UsedString(Keys orig)
        {
            if (orig.ToString().Contains("Oem"))
            {
                return orig.ToString().Substring(3);
            }
            else return orig.ToString();
        }

        public void SetControl()
        {
            ScreenStorage.PopScreen("");
            new KeyControlSetter(m_menu.Cursor);
        }

        public void SelectAction()
        {
        }

        public void UseAction()
        {
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new ControlMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            m_menu.HandleInput(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            m_menu.Update(gameTime);
        }
    }
}
