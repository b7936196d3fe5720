using System;
using System.Collections.Generic;
using System.Linq;
using Enviroment;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using VisualMods;

namespace Screens.Menus
{
    public class OptionMenu : Screen
    {
        #region Fields
        //the list of options on this menu
        menus.MenuContainer m_menu;
        //the sprite that sits behind the menu
        menus.SceneBackdrop m_backdrop;

        #endregion
        #region Methods
        public OptionMenu() :base(false,false,false)
        {
            m_backdrop = new menus.SceneBackdrop();
            
            


            List<string> controlNotes = new List<string>();
            controlNotes.Add("Change your controller or");
            controlNotes.Add("keyboard buttons");
            List<string> weatherNotes = new List<string>();
            weatherNotes.Add("Change what environment");
            weatherNotes.Add("you climb in locally");

            List<string> teamNotes = new List<string>();
            teamNotes.Add("Change your default set");
            teamNotes.Add("team outfits");

            List<string> team2Notes = new List<string>();
            team2Notes.Add("Change the default second");
            team2Notes.Add("player team for local play");
            List<string> settingNotes = new List<string>();
            settingNotes.Add("Change sound and");
            settingNotes.Add("visual options");

            List<string> creditNotes = new List<string>();
            creditNotes.Add("Find out who wrote this");
            creditNotes.Add("menu text");

            m_menu = new menus.MenuContainer(true);
            m_menu.AddOption("Set Controls", SelectAction, OpenControls, controlNotes);
            // 0 is Normal, 1 Space and anything else Storm.
            m_menu.AddOption("Environment: " + (GameComponents.RoundOptions.IsSpaceOrStorm == 0 ? "Normal" : 
                GameComponents.RoundOptions.IsSpaceOrStorm == 1 ? "Space" : "Storm"), SelectAction, ChangeWeather, weatherNotes);
            m_menu.AddOption("Change Default Team 1", SelectAction, ChangeTeam, teamNotes);            
            m_menu.AddOption("Change Default Team 2", SelectAction, ChangeTeam2, team2Notes);
            m_menu.AddOption("Settings", SelectAction, OpenSettings, settingNotes);
            m_menu.AddOption("Credits", SelectAction, Credits, creditNotes);
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
        }

        /// <summary>
        /// Changes what level is loaded when going into a match
        /// </summary>
        public void ChangeWeather()
        {
            // Cycles 0, 1, 2 and back to 0, so the value stays in the three labels above.
            GameComponents.RoundOptions.IsSpaceOrStorm = (GameComponents.RoundOptions.IsSpaceOrStorm + 1) % 3;
            m_menu.ChangeText("Environment: " + (GameComponents.RoundOptions.IsSpaceOrStorm == 0 ? "Normal" :
                GameComponents.RoundOptions.IsSpaceOrStorm == 1 ? "Space" : "Storm"));
        }

        /// <summary>
        /// sets the default climber the player will have
        /// </summary>
        public void ChangeTeam()
        {
            // The team picker is pushed over this menu and ReturnChangeTeam pops it after the
            // choice.
            new SelectTeam(ReturnChangeTeam1, false, ControlManager.ActiveMenuIndex);
        }

        /// <summary>
        /// sets the default climber the second local player will have
        /// </summary>
        public void ChangeTeam2()
        {
            new SelectTeam(ReturnChangeTeam2, false, ControlManager.ActiveMenuIndex);
        }

        /// <summary>
        /// sets the default climber the first local player will have
        /// </summary>
        public void ReturnChangeTeam1(int index)
        {
            ReturnChangeTeam(index, 0);
        }

        /// <summary>
        /// sets the default climber the second local player will have
        /// </summary>
        public void ReturnChangeTeam2(int index)
        {
            ReturnChangeTeam(index, 1);
        }

        /// <summary>
        /// sets the default climber the index-player will have
        /// </summary>
        /// <param name="index"></param>
        /// <param name="player"></param>
        public static void ReturnChangeTeam(int index, int player)
        {            
            // The picker's index is one above the outfit index, so 1 maps to outfit 0 and 0 maps
            // to -1.
            index--;
            if(player == 0)
                SaveManager.DefaultTeam = index;
            else if(player == 1)
                SaveManager.DefaultTeam2 = index;            

            // Both defaults are checked, not only the one changed, so an out-of-range value on
            // either becomes -1 before saving.
            if (SaveManager.DefaultTeam >= SaveManager.Outfits.Count)
                SaveManager.DefaultTeam = -1;
            if (SaveManager.DefaultTeam2 >= SaveManager.Outfits.Count)
                SaveManager.DefaultTeam2 = -1;

            SaveManager.Save();            
            // Pops the team picker screen, leaving this options menu on top.
            ScreenStorage.PopScreen("");
        }
        /// <summary>
        /// Load Control Screen
        /// </summary>
        public void OpenControls()
        {
            // Options menus replace themselves rather than stack, so the current one is popped
            // before the next is created.
            ScreenStorage.PopScreen("");
            new ControlMenu();
        }

        /// <summary>
        /// Loads Credit Screen.
        /// </summary>        
        public void Credits()
        {
            // Credits are pushed without popping, so closing them returns here.
            new CreditsScreen();
        }

        /// <summary>
        /// Opens settings screen
        /// </summary>        
        public void OpenSettings()
        {
            ScreenStorage.PopScreen("");
            new SettingsMenu();
        }

        /// <summary>
        /// Generates people on the selected option
        /// </summary>        
        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        /// <summary>
        /// Doesnt use it
        /// </summary>        
        public void UseAction()
        {
        }

        /// <summary>
        /// Go back to the previus menu
        /// </summary>        
        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new TopMenu();
        }

        /// <summary>
        /// The menu is drawn before the backdrop here, the opposite order of the other menus.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            m_menu.Draw(gameTime);
            m_backdrop.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            m_menu.HandleInput(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            m_menu.Update(gameTime);
            m_backdrop.Update(gameTime);
        }
        #endregion
    }
}
