/*
 * Asks whether to join a friend's lobby, but the constructor starts the join right away through
 * Join, which hands the lobby ID to Lobbies.JoinLobby with JoinServerResult as the callback. On
 * success the callback reads the lobby's privacy and player data, empties the screen stack and
 * builds a LobbyScreen; on an IO failure it pops one screen. Draw is empty, so only Update
 * advances the backdrop and menu.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;
using menus;
using Steamworks;
using Steam;
using GameComponents;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TormeBex;

namespace Screens.Menus
{
	public class JoinRequestResponse : Screen
	{
		MenuContainer m_menu;

		SceneBackdrop m_backdrop;

		ulong m_lobbyID;

		bool m_bFreeze;

		public JoinRequestResponse(ulong friendID, ulong lobbyID)
			: base(false, true, false)
		{
			m_lobbyID = lobbyID;

			m_backdrop = new SceneBackdrop();
			m_menu = new MenuContainer(true);
			string lobbyName = SteamMatchmaking.GetLobbyData(new CSteamID(m_lobbyID), "name");

			m_backdrop.Title = "Join Friend's Lobby?";

			m_menu.AddOption("Join Friend " + lobbyName, SelectAction, Join, new List<string>());
			m_menu.AddOption("Decline", SelectAction, GoBack, new List<string>());

			// The join request goes out as soon as the screen is built, before either menu option
			// can be picked.
			Join();
		}

		public void SelectAction()
		{
		}

		public void UseAction()
		{
		}

		public void Join()
		{
			m_bFreeze = true;
			Lobbies.JoinLobby(new CSteamID(m_lobbyID), JoinServerResult);
		}
		//Triggered after JoinLobby is called and the response is back
		public void JoinServerResult(LobbyEnter_t lobbyEntered, bool bIOFailure)
		{
			if (!bIOFailure)
			{
				bool bPublic = SteamMatchmaking.GetLobbyData(new CSteamID(lobbyEntered.m_ulSteamIDLobby), "privacy") == "public";
				// int.Parse throws if the lobby has no numeric "players" value.
				int teams = int.Parse(SteamMatchmaking.GetLobbyData(new CSteamID(lobbyEntered.m_ulSteamIDLobby), "players"));
				while (ScreenStorage.StackCount() > 0)
				{
					ScreenStorage.PopScreen("");
				}

				new LobbyScreen(false,
					teams,
					bPublic,
					lobbyEntered.m_ulSteamIDLobby
				);
			}
			else
			{
				ScreenStorage.PopScreen("");
			}
			m_bFreeze = false;
		}

		public void GoBack()
		{
			ScreenStorage.PopScreen("");
		}
		public override void Draw(TimeTracker gameTime)
		{

		}

		public override void HandleInput(TimeTracker gameTime)
		{
		}

		public override void Update(TimeTracker gameTime)
		{
			m_backdrop.Update(gameTime);
			m_menu.Update(gameTime);
		}
	}
}
