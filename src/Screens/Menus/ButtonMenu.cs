/*
 * Lists the gamepad button bound to each action, read from SaveManager.ButtonsUsed, and lets the
 * player pick one to rebind or go back. Choosing a binding pops this screen and passes the cursor
 * position to ButtonControlSetter. Back pops the screen and builds ControlMenu. Labels are built
 * once in the constructor, so they show the bindings as they stood when the screen was created.
 */
using System.Collections.Generic;
using menus;
using Microsoft.Xna.Framework.Input;

namespace Screens.Menus
{
    public class ButtonMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;
        public ButtonMenu()
            : base(false, false, false)
        {
            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer(true);
            
            // Option order matters because SetControl passes the cursor position on. The first
            // four entries match ButtonsUsed slots 0 to 3, and the fifth reads the CHECK_MARK
            // slot.
            m_menu.AddOption("Left Foot - " + UsedString(SaveManager.ButtonsUsed[0]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Right Foot - " + UsedString(SaveManager.ButtonsUsed[1]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Left Hand - " + UsedString(SaveManager.ButtonsUsed[2]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Right Hand - " + UsedString(SaveManager.ButtonsUsed[3]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("End Turn - " + UsedString(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]), SelectAction, SetControl, new List<string>());
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
        }

        /// <summary>
        /// Uses the enum name as the label, so Buttons.A shows as "A".
        /// </summary>
        public string UsedString(Buttons orig)
        {
            return orig.ToString();
        }

        public void SetControl()
        {
            ScreenStorage.PopScreen("");
            new ButtonControlSetter(m_menu.Cursor);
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
