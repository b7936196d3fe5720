/*
 * A three-option menu that leads to keyboard setup, joystick setup or back to the option menu.
 * Every exit pops this screen first and then constructs the next one, which is never stored here;
 * highlighting an option does nothing.
 */
using System.Collections.Generic;
using menus;
using Renderer;

namespace Screens.Menus
{
    public class ControlMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        public ControlMenu()
            : base( false, false, false )
        {

            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer( true );

            m_menu.AddOption( "Configure Keyboard",
                SelectAction, OpenKeyboard, new List<string>() );
            m_menu.AddOption( "Configure Joystick",
                SelectAction, OpenJoystick, new List<string>() );
            m_menu.AddOption( "Back", SelectAction, GoBack, 
                new List<string>() );
        }

        public void OpenKeyboard()
        {
            // Pop comes before constructing the next screen, the same order every exit here uses.
            ScreenStorage.PopScreen( "" );
            new KeyboardMenu();
        }

        public void OpenJoystick()
        {
            ScreenStorage.PopScreen( "" );
            new ButtonMenu();
        }

        public void SelectAction()
        {
        }

        public void UseAction()
        {
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen( "" );
            new OptionMenu();
        }

        public override void Draw( TimeTracker gameTime )
        {
            m_backdrop.Draw( gameTime );
            m_menu.Draw( gameTime );
        }

        public override void HandleInput( TimeTracker gameTime )
        {
            m_menu.HandleInput( gameTime );
        }

        public override void Update( TimeTracker gameTime )
        {
            m_backdrop.Update( gameTime );
            m_menu.Update( gameTime );
        }
    }
}
