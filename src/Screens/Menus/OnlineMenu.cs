using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Steamworks;

namespace Screens.Menus
{
    public class OnlineMenu : Screen
    {
        #region Fields
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;

        /// <summary>
        /// True while a lobby search is pending; input is ignored until the callback clears it.
        /// </summary>
        bool m_bFreeze;

        #endregion
        #region Methods
        public OnlineMenu():base(false,false,false)
        {
            m_backdrop = new menus.SceneBackdrop();
            m_menu = new menus.MenuContainer(true);
            m_menu.AddOption("Create Server", SelectAction, CreateServer, new List<string>());
            m_menu.AddOption("Find Server", SelectAction, FindServer, new List<string>());
            m_menu.AddOption("Find Server Worldwide", SelectAction, FindServerWorldwide, new List<string>());
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
            SelectAction();

            m_bFreeze = false;
        }

        /// <summary>
        /// Replaces current screen with screen that allows you to create server by choosing certain settings. 
        /// </summary>
        public void CreateServer()
        {
            ScreenStorage.PopScreen("");
            new CreateServerMenu();
        }

        /// <summary>
        /// Finds steam servers filtered by distance.     
        /// </summary>
        public void FindServer()
        {
            // Freezes input first so a second search cannot start before the first returns.
            m_bFreeze = true;
            Steam.Lobbies.FindLobbies(FindLobbyReturn, ELobbyDistanceFilter.Far);
        }

        /// <summary>
        /// Finds steam servers with the default distance filter.     
        /// </summary>
        public void FindServerClose()
        {
            m_bFreeze = true;
            Steam.Lobbies.FindLobbies(FindLobbyReturn, ELobbyDistanceFilter.Default);
        }
        /// <summary>
        /// Finds steam servers worldwide.     
        /// </summary>
        public void FindServerWorldwide()
        {
            m_bFreeze = true;
            Steam.Lobbies.FindLobbies(FindLobbyReturn, ELobbyDistanceFilter.Worldwide);
        }

        /// <summary>
        /// Executed upon finding Steam Servers     
        /// </summary>
        /// <param name="returned">variable returned by steamworks.NET </param>
        /// <param name="bIOFailure">variable returned by steamworks.NET </param>
        public void FindLobbyReturn(LobbyMatchList_t returned, bool bIOFailure)
        {
            // On an IO failure no list is opened, but input is still unfrozen below.
            if (!bIOFailure)
            {
                uint count = returned.m_nLobbiesMatching;
                // The match count is all the new list receives from this result.
                new LobbyList(count);
            }

            // Cleared on every return, success or failure, so the menu never stays locked after a
            // callback.
            m_bFreeze = false;

        }

        /// <summary>
        /// Generates people on the current option.
        /// </summary>
        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }

        /// <summary>
        /// Doesn't Do anything.
        /// </summary>
        public void UseAction()
        {
        }

        /// <summary>
        /// Goes back to top menu.
        /// </summary>
        public void GoBack()
        {            
            ScreenStorage.PopScreen("");
            new TopMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw(gameTime);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // While a search is pending, input is dropped but drawing and updates go on.
            if (!m_bFreeze)
                m_menu.HandleInput(gameTime);

        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            m_menu.Update(gameTime);
        }
        #endregion
    }
}
