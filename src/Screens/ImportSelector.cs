/*
 * Lists the image files in a custom head or body folder as menu options and writes the chosen
 * file's relative path into an outfit the caller passes in. The type code picks the folder and the
 * outfit field: 0 means "custom_heads" and CustomFace, 2 means "custom_bodies" and CustomBody.
 * Choosing a file or "Back" pops the screen. Typing a letter jumps the cursor to the first option
 * whose text starts with that letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using TormeBex;
using Renderer;
using GameComponents;
using MathTools;


namespace Screens
{
	public class ImportSelector : Screen
	{
		menus.MenuContainer m_menu;
		menus.SceneBackdrop m_backdrop;

		int m_type;
		OutfitDefinition m_outfit;

		public ImportSelector(int t, OutfitDefinition saveddef)
			: base(false, false, false)
		{
			m_type = t;
			// The outfit is the caller's own object, so SelectOutfit changes it in place rather
			// than returning a value.
			m_outfit = saveddef;
			m_menu = new menus.MenuContainer(false);
			{
				m_backdrop = new menus.SceneBackdrop();
				m_backdrop.Title = "Mount Your Clothing";
			}

			string[] Thingies = null;

			if (m_type == 0)
				Thingies = System.IO.Directory.GetFiles("custom_heads");
			else if (m_type == 2)
				Thingies = System.IO.Directory.GetFiles("custom_bodies");

			for (int i = 0; i < Thingies.Length; i++)
			{
                // Contains rather than EndsWith, so any name with ".png" or ".gif" anywhere in it
                // is listed. File names longer than 30 characters are
                // skipped.
                if (Thingies[i].ToLowerInvariant().Contains(".png"))
                {
                    string uh = System.IO.Path.GetFileName(Thingies[i]);
                    // Names are measured after GetFileName strips the folder, so only the bare
                    // file name counts toward the 30-character limit.
                    if (uh.Length <= 30)
                        m_menu.AddOption(System.IO.Path.GetFileName(Thingies[i]), SelectSolo, SelectOutfit, new List<string>());
                }
                else if (Thingies[i].ToLowerInvariant().Contains(".gif"))
                {
                    string uh = System.IO.Path.GetFileName(Thingies[i]);
                    if (uh.Length <= 30)
                        m_menu.AddOption(System.IO.Path.GetFileName(Thingies[i]), SelectSolo, SelectOutfit, new List<string>());
                }
			}
			// "Back" is added last, so it always sits after the file options.
			m_menu.AddOption("Back", SelectSolo, GoBack, new List<string>());

			m_backdrop.SubTitle = "A SIMULATED FASHIONLIKE EXPERIENCE";
			SceneRenderer.MoveCamera(new Vector2(0, 0), 0, 1f);
		}

		public void SelectOutfit()
		{
			// The stored path joins the folder name with the option text, for example
			// "custom_heads/" + "cat.png" gives "custom_heads/cat.png".
			if(m_type == 0)
				m_outfit.CustomFace = "custom_heads/" + m_menu.GetText();
			else if (m_type == 2)
				m_outfit.CustomBody = "custom_bodies/" + m_menu.GetText();
			ScreenStorage.PopScreen("");
		}

		/// <summary>
		/// Passed as the second callback of every option; it does nothing.
		/// </summary>
		public void SelectSolo()
		{
		}

		public void GoBack()
		{
			ScreenStorage.PopScreen("");
		}

		#region Draw and Update

		public override void Draw(TimeTracker gameTime)
		{
			m_menu.Draw(gameTime);
			m_backdrop.Draw(gameTime);
		}

		public override void Update(TimeTracker gameTime)
		{
			m_menu.Update(gameTime);
			m_backdrop.Update(gameTime);
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			m_menu.HandleInput(gameTime);

			// k runs over the character codes of 'a' to 'z', and Keys.A + (k - 97) gives the
			// matching key. The compare against the first character is case-sensitive, so only
			// options that start with a lowercase letter can be reached this way. The break ends
			// only the inner search, so if several letters are pressed in one frame, the last one
			// found sets the cursor.
			for (int k = 97; k <= 122; k++)
			{
				if (ControlManager.KeyPressed((Keys)((int)Keys.A + (k - 97))))
				{
					for (int j = 0; j <= m_menu.MaxIndex; j++)
					{
						if (m_menu.GetText(j)[0] == k)
						{
							m_menu.Cursor = j;
							break;
						}
					}
				}
			}
		}

		#endregion
	}
}
