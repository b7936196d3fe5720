using System;
using System.Collections.Generic;
using menus;
using MathTools;

namespace Screens.Menus
{
    public class LocalMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;

        public LocalMenu() : base(false, false, false)
        {
            m_backdrop = new SceneBackdrop();

            m_menu = new MenuContainer(true);
            // All options share SelectAction; only the third argument differs between them.
            m_menu.AddOption("Single Player Modes", SelectAction, SPModes, new List<string>());
            m_menu.AddOption("Story Mode", SelectAction, UseAction, new List<string>());
            m_menu.AddOption("Multiplayer Modes", SelectAction, TourneyModes, new List<string>());
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
            // Called once here so the menu already shows its people before any option is selected.
            SelectAction();
        }

        public void SPModes()
        {
            // This screen is popped before the next one is created, as in TourneyModes and GoBack.
            ScreenStorage.PopScreen("");
            new SinglePlayerModes();
        }

        public void TourneyModes()
        {
            ScreenStorage.PopScreen("");
            new Tournaments();
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        public void UseAction()
        {
        }

        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new TopMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            // The backdrop is drawn first so the menu appears over it.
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
