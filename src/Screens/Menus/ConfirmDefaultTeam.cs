/*
 * Asks whether to make the given outfit team the default, naming it through
 * SaveManager.OutfitTeamNames. Yes stores the index in DefaultTeam and saves, then takes the same
 * exit as No: pop this screen and open a new TopMenu.
 */
using System.Collections.Generic;
using menus;
using Renderer;
using Microsoft.Xna.Framework;

namespace Screens.Menus
{
    public class ConfirmDefaultTeam : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        int m_team;

        public ConfirmDefaultTeam( int team )
            : base( false, false, false )
        {
            // team indexes SaveManager.OutfitTeamNames directly in the subtitle, so it must be in
            // range.
            m_team = team;

            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer( true );
        

            List<string> description = new List<string>();

            m_backdrop.Title = "Change default team?";
            m_backdrop.SubTitle = "Change to - " + 
                SaveManager.OutfitTeamNames[ team ] + "?";

            m_menu.AddOption( "Yes", SelectAction, SetYes, description );
            m_menu.AddOption( "No", SelectAction, GoBack, description );

            // Runs SelectAction once, so the menu starts in the same state it has after an option
            // is highlighted.
            SelectAction();
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople( 0 );
        }

        public void SetYes()
        {
            SaveManager.DefaultTeam = m_team;
            // The save happens before leaving, so the choice persists.
            SaveManager.Save();
            GoBack();
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen( "" );
            new TopMenu();
        }

        public override void Draw( TimeTracker gameTime )
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw( gameTime );
        }

        public override void HandleInput( TimeTracker gameTime )
        {
            m_menu.HandleInput( gameTime );
        }

        public override void Update( TimeTracker gameTime )
        {
            m_backdrop.Update(gameTime);
            m_menu.Update( gameTime );
        }
    }
}
