/*
 * Shows the lobbies from a Steam matchmaking lobby list as menu entries and joins the one the
 * player activates. The constructor reads each lobby's id, owner and "name" data in list order, so
 * m_lobbies lines up with the menu's option indices. JoinServer starts an asynchronous join and
 * freezes input until JoinServerResult runs, which on success replaces the menus with a
 * LobbyScreen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;


namespace Screens.Menus
{
    public class LobbyList : Screen
    {
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;
        bool m_bFreeze;
        List<CSteamID> m_lobbies;
        List<CSteamID> m_lobbyOwners;
        public LobbyList(uint numLobbies)
            : base(false, false, false)
        {
            m_bFreeze = false;
            m_backdrop = new menus.SceneBackdrop();
            m_menu = new menus.MenuContainer(false);
            m_lobbies = new List<CSteamID>();
            m_lobbyOwners = new List<CSteamID>();
            // With no lobbies the only option goes back, and no separate Back entry is added.
            if (numLobbies == 0)
            {
                m_menu.AddOption("No Servers Found", SelectAction, GoBack, new List<string>());
            }
            else
            {
                for (int i = 0; i < numLobbies; i++)
                {
                    CSteamID lobby = SteamMatchmaking.GetLobbyByIndex(i);
                    CSteamID owner = SteamMatchmaking.GetLobbyOwner(lobby);
                    string name = SteamMatchmaking.GetLobbyData(lobby, "name");

                    m_lobbies.Add(lobby);
                    m_lobbyOwners.Add(owner);
                    m_menu.AddOption(name, SelectAction, JoinServer, new List<string>());
                }
                // Back is added after every lobby, so its index equals numLobbies and it never
                // reaches m_lobbies.
                m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
            }

            SelectAction();
        }

        public void JoinServer()
        {
            Logger.Log("Entering lobby " + m_menu.GetText());
            m_bFreeze = true;
            // FullCursorIndex indexes m_lobbies directly, which holds because the lobby options
            // were added first and in the same order.
            Steam.Lobbies.JoinLobby(m_lobbies[m_menu.FullCursorIndex], JoinServerResult);
        }
        public void JoinServerResult(LobbyEnter_t lobbyEntered, bool bIOFailure)
        {
            if (!bIOFailure)
            {
                Logger.Log("Joined Lobby");
                // On success two screens are popped, this list and the one beneath it, before the
                // lobby's "privacy" and "players" data are read; int.Parse throws if "players" is
                // not a number.
                ScreenStorage.PopScreen();
                ScreenStorage.PopScreen();
                bool publicFlag = SteamMatchmaking.GetLobbyData(new CSteamID(lobbyEntered.m_ulSteamIDLobby), "privacy") == "public";
                int players = int.Parse(SteamMatchmaking.GetLobbyData(new CSteamID(lobbyEntered.m_ulSteamIDLobby), "players"));
                
                new LobbyScreen(false, players, publicFlag, lobbyEntered.m_ulSteamIDLobby);
            }
            else
            {
                Logger.Log("Failed to join lobby");
                // On failure only this list is popped.
                ScreenStorage.PopScreen();
            }
            // Input is unfrozen whatever the outcome.
            m_bFreeze = false;
        }

        public void SelectAction()
        {

        }

        public void GoBack()
        {
            ScreenStorage.PopScreen();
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
