/*
 * Lists saved teams for picking and, when showAdd is set, lets the player delete them. The flag
 * decides the layout: without it a Default Team entry comes first, and with it an Add Team entry
 * comes last and Delete is honoured. Picking any entry passes the raw cursor index to the exit
 * action, and deleting rebuilds the screen from SaveManager's lists.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;
using menus;
using System;
using System.Collections.Generic;

namespace Screens.Menus
{
	public class SelectTeam : Screen
	{
		MenuContainer m_menu;

		SceneBackdrop m_backdrop;

		public delegate void IndexedAction(int i);

		IndexedAction m_exitAction;

		int m_controller;

		bool m_bCanDelete;

		SpriteInstance m_removeButton;

		public SelectTeam(IndexedAction exitAction, bool showAdd, int controller)
			: base(false, false, false)
		{
			m_bCanDelete = showAdd;
			m_controller = controller;

			if (m_bCanDelete)
			{
				m_removeButton = TormeBex.ButtonManager.GetKey(Microsoft.Xna.Framework.Input.Keys.Delete);
				m_removeButton.SurfaceScale /= 2;
			}
			else
			{
				m_removeButton = null;
			}

			m_exitAction = exitAction;

            MusicPlayer.Mp3MusicPlayer.Initialize("incompetech/Eighties Action", true, false);
            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * 0.1f;

			m_backdrop = new SceneBackdrop();
			m_menu = new MenuContainer(false);

			if (!showAdd) m_menu.AddOption("Default Team", SelectAction, UseAction, new List<string>());
			for (int i = 0; i < SaveManager.Outfits.Count; i++)
			{
				m_menu.AddOption("Load team " + SaveManager.OutfitTeamNames[i], SelectAction, UseAction, new List<string>());
			}
			// With three saved teams and showAdd false the entries are Default Team at 0 and the
			// teams at 1 to 3; with showAdd true the teams sit at 0 to 2 and Add Team is at 3.
			if (!showAdd) return;
			m_menu.AddOption("Add Team", SelectAction, UseAction, new List<string>());
		}

		public void SelectAction()
		{
		}

		public void UseAction()
		{
			m_exitAction(m_menu.FullCursorIndex);
		}

		public void DeleteTeam()
		{
			if (m_menu.FullCursorIndex != m_menu.MaxIndex && m_bCanDelete)
			{
				SaveManager.Outfits.RemoveAt(m_menu.FullCursorIndex);
				SaveManager.OutfitTeamNames.RemoveAt(m_menu.FullCursorIndex);

				// Keeps the default indices pointing at the same outfit: with DefaultTeam 4,
				// deleting index 2 makes it 3, while deleting index 4 clears it to -1.
				if (m_menu.FullCursorIndex == SaveManager.DefaultTeam) SaveManager.DefaultTeam = -1;
				else if (m_menu.FullCursorIndex < SaveManager.DefaultTeam) SaveManager.DefaultTeam--;
				if (m_menu.FullCursorIndex == SaveManager.DefaultTeam2) SaveManager.DefaultTeam2 = -1;
				else if (m_menu.FullCursorIndex < SaveManager.DefaultTeam2) SaveManager.DefaultTeam2--;

				// Replacing the screen with a fresh SelectTeam rebuilds the option list, and its
				// constructor also restarts the music.
				ScreenStorage.PopScreen("");
				new SelectTeam(m_exitAction, true, m_controller);
			}
		}

		public override void Draw(TimeTracker gameTime)
		{
			m_menu.Draw(gameTime);
			m_backdrop.Draw(gameTime);

			if (m_removeButton != null && m_menu.FullCursorIndex != m_menu.MaxIndex)
			{
				m_removeButton.Position = new Vector2(400, 200);
                m_removeButton.Draw(gameTime);
				GameComponents.CommonComponents.CleanTextDraw("Delete Team", 0.5f, m_removeButton.Position + new Vector2(0, 30), true);
			}
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			m_menu.HandleInput(gameTime);

			if (ControlManager.PressedDelete())
			{
				DeleteTeam();
			}
		}

		public override void Update(TimeTracker gameTime)
		{
			m_menu.Update(gameTime);
			m_backdrop.Update(gameTime);
		}
	}
}
