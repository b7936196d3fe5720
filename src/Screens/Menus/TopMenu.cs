/*
 * Main menu screen. The constructor clears the online-server flag, resets the active menu index,
 * starts the menu music and builds the options. It adds Play Online only when Steam is connected
 * and adds Customize Team only when SafeForWork is off. Each navigation handler pops this screen
 * and constructs the screen it leads to. Outfit definitions are preloaded once the menu is built.
 * The debug region's methods set, clear or upload achievement and leaderboard data through
 * Steam.Manager.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MathTools;
using Renderer;
using menus;
using Screens.Menus;
#endregion

namespace Screens.Menus
{
    public class TopMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        public TopMenu()
            : base(false, false, false)
        {
            Steam.P2PNetworking.InServer = false;
            ControlManager.ActiveMenuIndex = 0;

            MusicPlayer.Mp3MusicPlayer.Initialize("incompetech/Eighties Action", true, false);
            // The volume is a tenth of the saved music setting, e.g. a saved 7 gives 0.7.
            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;

            // Each tooltip is a list of two lines passed as the last argument of AddOption; Exit
            // Game gets an empty list instead.
            List<string> battleModeTltip = new List<string>();
            battleModeTltip.Add("Play the real deal in");
            battleModeTltip.Add("competitive mounting");

            List<string> expModeTltip = new List<string>();
            expModeTltip.Add("Get experiemental in");
            expModeTltip.Add("these alternate modes");

            List<string> onlineModeTltip = new List<string>();
            onlineModeTltip.Add("Mount friends and");
            onlineModeTltip.Add("strangers online");

            List<string> editClimberTltip = new List<string>();
            editClimberTltip.Add("Customize your mounting");
            editClimberTltip.Add("experience");

            List<string> seePlanetTltip = new List<string>();
            seePlanetTltip.Add("See how you mount");
            seePlanetTltip.Add("against the world");

            List<string> optionTltip = new List<string>();
            optionTltip.Add("Change your mounting");
            optionTltip.Add("options for better play");

            m_backdrop = new SceneBackdrop();

            m_menu = new MenuContainer(true);
            m_menu.AddOption("Basic Mounting", new Action(SelectAction), new Action(BasicClimbs), battleModeTltip);
            m_menu.AddOption("Other Mounting", new Action(SelectAction), new Action(OtherModes), expModeTltip);
            // Options appear in call order, so later options move up a place when Play Online or
            // Customize Team is left out.
            if (Steam.Manager.IsConnectedSteam)
                m_menu.AddOption("Play Online", new Action(SelectMany), new Action(PlayOnline), onlineModeTltip);
            m_menu.AddOption("Options", new Action(SelectAction), new Action(OpenOptions), optionTltip);
            if (!SaveManager.SafeForWork)
                m_menu.AddOption("Customize Team", new Action(SelectAction), new Action(Customize), editClimberTltip);
            m_menu.AddOption("Leaderboards", new Action(SelectAction), new Action(LoadLeaderboard), seePlanetTltip);


            // Game1.ExitGame is passed directly as this option's action, without popping the
            // screen first.
            m_menu.AddOption("Exit Game", new Action(SelectAction), new Action(Game1.ExitGame), new List<string>());


            // Runs the first option's select action once during construction, as
            // SurvivalSettingsMenu also does.
            SelectAction();

            TormeBex.OutfitDefinition.ReadOutfitPreLoad();
      

        }

        public void BasicClimbs()
        {
            ScreenStorage.PopScreen("");
            new BasicClimbs();
        }

        public void OtherModes()
        {
            ScreenStorage.PopScreen("");
            new OtherModes();            
        }

        #region Debug menu options

        public void QuickCheevo()
        {
            Steam.Manager.SetCheevo("NoHands");
        }

        public void ClearCheevo()
        {
            // Clears each of the eight achievement ids that AchievementTracker sets.
            Steam.Manager.ClearCheevos("NoHands");
            Steam.Manager.ClearCheevos("HoldingHands");
            Steam.Manager.ClearCheevos("DogPile");
            Steam.Manager.ClearCheevos("Somersaults");
            Steam.Manager.ClearCheevos("StraightTower");
            Steam.Manager.ClearCheevos("Forking");
            Steam.Manager.ClearCheevos("Teabag");
            Steam.Manager.ClearCheevos("AllAlone");
        }

        public void AddScore()
        {
            // Uploads a fixed score of 10 to the leaderboard named by the string.
            Steam.Manager.UploadScore(10, "0Coin Collect");
        }
        #endregion

        public void Customize()
        {
            ScreenStorage.PopScreen("");
            // Falls back to team 0 unless DefaultTeam indexes an existing team name, e.g.
            // DefaultTeam 3 with two saved names opens team 0.
            if (SaveManager.DefaultTeam >= 0 && SaveManager.OutfitTeamNames.Count > SaveManager.DefaultTeam)
                new CustomizeMenu(SaveManager.DefaultTeam);
            else
                new CustomizeMenu(0);
        }

        public void SPModes()
        {
            ScreenStorage.PopScreen("");
            new SinglePlayerModes();
        }

        public void TourneyModes()
        {
            ScreenStorage.PopScreen("");
            new Tournaments();
        }

        public void LoadLeaderboard()
        {
            ScreenStorage.PopScreen("");
            // The leaderboard screen gets a new RoundOptions with its default settings.
            new TrophyRoom(new GameComponents.RoundOptions());
        }

        public void OpenOptions()
        {
            ScreenStorage.PopScreen("");
            new OptionMenu();
        }

        public void PlayLocal()
        {
            ScreenStorage.PopScreen("");
            new LocalMenu();
        }

        public void PlayOnline()
        {
            ScreenStorage.PopScreen("");
            new OnlineMenu();
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        /// <summary>
        /// The handlers differ only in the count passed to GeneratePeople: 1 for SelectAction, 2
        /// here and 5 for SelectMany.
        /// </summary>
        public void SelectDual()
        {
            m_menu.GeneratePeople(2);
        }

        public void SelectMany()
        {
            m_menu.GeneratePeople(5);
        }

        public void UseAction()
        {
        }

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
    }
}
