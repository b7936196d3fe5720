/*
 * Lets the player choose a lobby size and visibility, then asks Steam to create the lobby through
 * Lobbies. Create sets a freeze flag that blocks menu input until the asynchronous CreateComplete
 * callback runs. On a successful result the menu pops itself, writes the host's persona name,
 * privacy, player count, version fields and zeroed settings into the lobby's metadata, and opens a
 * LobbyScreen as host. Cancel returns to OnlineMenu.
 */
using System;
using System.Collections.Generic;
using Renderer;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using menus;
using Steamworks;
using Steam;

namespace Screens.Menus
{
    public class CreateServerMenu : Screen
    {
        MenuContainer m_menu;
        SceneBackdrop m_backdrop;
        bool m_bPublic;
        int m_playerCount;
        /// <summary>
        /// True while a lobby creation request is outstanding; HandleInput ignores the menu until
        /// CreateComplete clears it.
        /// </summary>
        bool m_bFreeze;

        public CreateServerMenu()
            : base(false, false, false)
        {
            m_bFreeze = false;
            m_playerCount = 2;
            m_bPublic = true;
            m_backdrop = new SceneBackdrop();
            m_menu = new MenuContainer(true);
            // The labels of the first two options are rewritten by their change handlers.
            m_menu.AddOption("Players - " + m_playerCount, SelectAction, ChangePlayerCount, new List<string>());
            m_menu.AddOption("Server Type - public", SelectAction, ChangeServerType, new List<string>());
            m_menu.AddOption("Create Server", SelectAction, Create, new List<string>());
            m_menu.AddOption("Cancel", SelectAction, GoBack, new List<string>());
            SelectAction();
        }

        /// <summary>
        /// Cycles the count 2 → 3 → 4 → 2 and relabels the option with the new value.
        /// </summary>
        public void ChangePlayerCount()
        {
            m_playerCount += 1;
            if (m_playerCount > 4)
            {
                m_playerCount = 2;
            }
            m_menu.ChangeText("Players - " + m_playerCount);
        }

        public void ChangeServerType()
        {
            m_bPublic = !m_bPublic;
            m_menu.ChangeText("Server Type - " + (m_bPublic ? "public" : "private"));
        }

        public void Create()
        {
            // Set before the request so no second Create or other menu input is handled while
            // Steam works.
            m_bFreeze = true;
            if (m_bPublic)
            {
                // CreateComplete is registered as the result handler and later reads m_bPublic and
                // m_playerCount; the freeze keeps both from changing in the meantime.
                Lobbies.CreatePublicLobby(m_playerCount, CreateComplete);
            }
            else
            {
                Lobbies.CreatePrivateLobby(m_playerCount, CreateComplete);
            }
        }

        public void CreateComplete(LobbyCreated_t retVal, bool bIOFailure)
        {
            // Cleared on every outcome so the menu becomes usable again.
            m_bFreeze = false;
            if (!bIOFailure)
            {
                // A result that arrives without an IO failure but is not OK only unfreezes the
                // menu; the screen stays open.
                if (retVal.m_eResult == EResult.k_EResultOK)
                {
                    ScreenStorage.PopScreen("");
                    string personaName = SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID());
                    // These key/value pairs are lobby metadata. Lobbies.FindLobbies keeps only
                    // lobbies whose "players" is at least 1 and whose "netVersion" equals
                    // LobbyScreen.NETWORK_VER, so both keys must be written here.
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "name", personaName);
                    if (m_bPublic)
                    {
                        SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "privacy", "public");
                    }
                    else
                    {
                        SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "privacy", "private");
                    }
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "players", "" + m_playerCount);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "mode", "" + 0);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "locale", "" + 0);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "timerType", "" + 0);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "spawn", "" + 0);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "version", "" + SaveManager.version);
                    SteamMatchmaking.SetLobbyData(new CSteamID(retVal.m_ulSteamIDLobby), "netVersion", "" + LobbyScreen.NETWORK_VER);

                    Logger.Log("Created lobby");
                    // The lobby ID from the result identifies the lobby for the new host screen.
                    new LobbyScreen(true, m_playerCount, m_bPublic, retVal.m_ulSteamIDLobby);
                }
            }
            else
            {
                Logger.Log("Failed to create lobby");
            }
        }

        public void SelectAction()
        {
            // Used as the select callback of every option and called once from the constructor.
            m_menu.GeneratePeople(1);
        }

        public void UseAction()
        {

        }

        public void GoBack()
        {
            ScreenStorage.PopScreen("");
            new OnlineMenu();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_menu.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bFreeze)
            {
                m_menu.HandleInput(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            m_menu.Update(gameTime);
        }
    }
}
