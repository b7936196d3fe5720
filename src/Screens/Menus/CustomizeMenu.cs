/*
 * Edits the outfits of one team stored in SaveManager.Outfits. The editor shows a ragdoll wearing
 * the current outfit, picked by m_teamIndex and m_climberIndex. Prev, Next, Add and Delete
 * controls move through the team's outfit list or change it. Menu options open clothing or import
 * screens that change m_curDef in place. Each change goes through OnRegainFocus, which saves and
 * then rebuilds the ragdoll through LoadBase, ClearPeople and GeneratePeople. Update makes the
 * figure sway by moving the anchor of a mouse joint every 500 ms.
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


namespace Screens.Menus
{
	public class CustomizeMenu : Screen
	{
		menus.MenuContainer m_menu;
		menus.SceneBackdrop m_backdrop;

		PhysicsShapeDefinition m_playerDef;
		/// <summary>
		/// m_player, m_Sensors, m_hold and m_personOffs are lists indexed the same way, one entry
		/// per person shown.
		/// </summary>
		List<PhysicsShape> m_player;
		List<List<PhysicalRepresentation>> m_Sensors;
		List<FarseerPhysics.Dynamics.Joints.FixedMouseJoint> m_hold;
		List<Vector2> m_personOffs;
		/// <summary>
		/// Refers to an entry inside SaveManager.Outfits, so any change made through it changes the
		/// saved data directly.
		/// </summary>
		OutfitDefinition m_curDef;

		int m_climberIndex = 0;
		int m_teamIndex = 0;

		SpriteInstance m_prevButton, m_nextButton, m_addButton, m_removeButton;

		/// <summary>
		/// Disables and removes each joint listed in a shape's jointObjs, then removes its physics
		/// objects. The extra joints that GeneratePeople adds are not in jointObjs, so this loop
		/// does not remove them. It does nothing before the first GeneratePeople, while m_player is
		/// still null.
		/// </summary>
		public void ClearPeople()
		{
			if (m_player != null)
			{
				for (int i = 0; i < m_player.Count; i++)
				{
					for (int j = 0; j < m_player[i].jointObjs.Count; j++)
					{
						m_player[i].jointObjs[j].Enabled = false;
						PhysicsObjectManager.GetSimulation().RemoveJoint(m_player[i].jointObjs[j]);
					}
					for (int j = 0; j < m_player[i].m_phyObjs.Count; j++)
					{
						PhysicsObjectManager.RemoveObject(m_player[i].m_phyObjs[j]);
					}
				}
			}
		}

		public void GeneratePeople()
		{
			// Replaces the three lists rather than clearing them, so earlier entries are dropped.
			m_player = new List<PhysicsShape>();
			m_Sensors = new List<List<PhysicalRepresentation>>();
			m_hold = new List<FarseerPhysics.Dynamics.Joints.FixedMouseJoint>();

			for (int i = 0; i < m_personOffs.Count; i++)
			{
				m_player.Add(new PhysicsShape(m_playerDef, false));

				// Skin tone weight is 1 - r², with r random in [0, 1], so values lean toward 1 and
				// toward colour f. For example, r = 0.5 gives 0.75, so the colour is 0.75·f +
				// 0.25·b.
				float percentage = RandomGenIncon.GetRand(0f, 1f);
				percentage = percentage * percentage;
				percentage = 1 - percentage;

				Vector3 f = new Vector3(.99215686f, .78431374f, .61960787f);
				Vector3 b = new Vector3(0.26666668f, 0.13333334f, 0.023529412f);

				m_Sensors.Add(new List<PhysicalRepresentation>());

				for (int j = 0; j < m_player.Last().sprites.Count; j++)
				{
					// Shifts every sprite's depth by the person's Y offset minus 100, so the
					// single person at Y = 50 gets -50.
					m_player.Last().sprites[j].Depth += (m_personOffs[i].Y - 100);
				}

				for (int j = 0; j < m_player.Last().m_phyObjs.Count; j++)
				{
					// Every pass of the inner loop writes the same value. The outcome is that
					// every part gets CollidesWith = 0 whenever the shape has two or more parts.
					for (int k = 0; k < m_player.Last().m_phyObjs.Count; k++)
					{
						if (j != k)
							m_player.Last().m_phyObjs[j].CollidesWith = 0;
					}
					// Offset (300, 50) moves every part by (300, 250). Update centres the sway
					// anchor on this same point.
					m_player.Last().m_phyObjs[j].Position += new Vector2(0, 200) + m_personOffs[i];
					m_player.Last().sprites[j].Color = new Color(f * percentage + b * (1 - percentage));

					// Sensor parts are made invisible and collected per person. The two static
					// assignments below need at least two sensor parts.
					if (m_player.Last().m_phyObjs[j].Sensor)
					{
						m_Sensors.Last().Add(m_player.Last().m_phyObjs[j]);
						m_player.Last().sprites[j].Alpha = 0;
					}
				}

				for (int j = 0; j < m_player.Last().jointObjs.Count; j++)
				{
					if (m_player.Last().jointObjs[j] is FarseerPhysics.Dynamics.Joints.RevoluteJoint)
					{
						// Every revolute joint except the last in the list gets a friction joint
						// on the same bodies and anchors, with MaxTorque 10. If the last joint is
						// revolute, it instead gets limits of ±0.5 rad.
						if (j < m_player.Last().jointObjs.Count - 1)
						{
							FarseerPhysics.Dynamics.Joints.FrictionJoint f_joint = new FarseerPhysics.Dynamics.Joints.FrictionJoint(
								m_player.Last().jointObjs[j].BodyA, m_player.Last().jointObjs[j].BodyB,
								((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LocalAnchorA,
								((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LocalAnchorB);


							f_joint.MaxTorque = 10;
							PhysicsObjectManager.GetSimulation().AddJoint(f_joint);
						}
						else
						{
							((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).LowerLimit = -.5f;
							((FarseerPhysics.Dynamics.Joints.RevoluteJoint)m_player.Last().jointObjs[j]).UpperLimit = .5f;
						}
					}
				}

				m_Sensors.Last()[1].Static = true;
				m_Sensors.Last()[0].Static = true;

				// The fixed-angle joint keeps part 0 upright. The mouse joint pulls part 0 toward
				// WorldAnchorB with a force of at most 400, and Update later moves that anchor.
				FarseerPhysics.Dynamics.Joints.FixedAngleJoint f_angle = new FarseerPhysics.Dynamics.Joints.FixedAngleJoint(m_player.Last().m_phyObjs[0].GetGeom());
				PhysicsObjectManager.GetSimulation().AddJoint(f_angle);
				m_hold.Add(new FarseerPhysics.Dynamics.Joints.FixedMouseJoint(m_player.Last().m_phyObjs[0].GetGeom(), m_player.Last().m_phyObjs[0].GetGeom().Position));
				m_hold.Last().MaxForce = 400;
				PhysicsObjectManager.GetSimulation().AddJoint(m_hold.Last());
				m_hold.Last().WorldAnchorB = new Vector2(0, 0);

				// A random colour, passed to ApplyToModel as its second colour.
				var color2 = new Color(RandomGenIncon.GetRand(0f, 1f), RandomGenIncon.GetRand(0f, 1f), RandomGenIncon.GetRand(0f, 1f));

				// With no teams at all, LoadAgain(0) creates team 0 and opens a new editor in
				// place of this one, so this build stops here.
				if (SaveManager.Outfits.Count == 0)
				{
					LoadAgain(0);
					return;
				}

				// Adds a default outfit to an empty team so that the index below can find one.
				if (SaveManager.Outfits[m_teamIndex].Count == 0)
				{
					SaveManager.Outfits[m_teamIndex].Add(new OutfitDefinition(false));
				}
				m_curDef = SaveManager.Outfits[m_teamIndex][m_climberIndex];
				m_curDef.ApplyToModel(m_player.Last(), m_player.Last().sprites[0].Color, color2, false);
			}
		}

		#region Constructors and Static Help Methods

		string[] m_DefaultContents;

		public CustomizeMenu(int team)
			: base(false, false, false)
		{
			m_teamIndex = team;

			bool couldBeKeyboard = true;
			// Keyboard prompts are shown only when none of the four controller slots is connected.
			for (int i = 0; i < 4; i++)
			{
				if (ControlManager.ControlConn(i))
					couldBeKeyboard = false;
			}

			if (couldBeKeyboard)
			{
				m_prevButton = ButtonManager.GetKey(Keys.Left);
				m_nextButton = ButtonManager.GetKey(Keys.Right);
				m_addButton = ButtonManager.GetKey(Keys.A);
				m_removeButton = ButtonManager.GetKey(Keys.Delete);
				// Scales the keyboard icons to width 64.
				m_prevButton.WidthScale = 64;
				m_nextButton.WidthScale = 64;
				m_addButton.WidthScale = 64;
				m_removeButton.WidthScale = 64;
			}
			else
			{
				// These gamepad buttons are the same ones HandleInput reads: X, B, Y and Back.
				m_prevButton = ButtonManager.GetButton(BUTTON_TYPES.X, true);
				m_nextButton = ButtonManager.GetButton(BUTTON_TYPES.B, true);
				m_addButton = ButtonManager.GetButton(BUTTON_TYPES.Y, true);
				m_removeButton = ButtonManager.GetButton(BUTTON_TYPES.BACK, true);
			}
			// HandleInput also treats a left click within 40 units of these positions as a press.
			m_prevButton.Position = new Vector2(190, -40);
			m_nextButton.Position = new Vector2(390, -40);
			m_addButton.Position = new Vector2(290, -100);
			m_removeButton.Position = new Vector2(400, 200);

			SceneRenderer.MoveCamera(new Vector2(0, 0), 0, 1f);
			TextureContainer.GetPage("images/humanClean").NormTex = TextureContainer.GetTexture("images/humanCleanNorm");

			{
				m_playerDef = PhysicsShapeDefinition.Generate(1);

				SceneRenderer.MoveCamera(new Vector2(0, 0), 0, 1f);

				// Runs before BaseMenu, because BaseMenu calls LoadBase, which creates the ragdoll
				// and adds its joints to the simulation.
				PhysicsHandler.PhysicsObjectManager.Initialize(400, 200);
			}
			BaseMenu();
		}



		#endregion

		/// <summary>
		/// HandleInput also calls this directly after any change to the outfit list or index. It
		/// saves first and then rebuilds the ragdoll, so the figure always shows the current
		/// outfit.
		/// </summary>
		public override void OnRegainFocus(string applicatorInfo)
		{
			SaveManager.Save();

			LoadBase();
		}


		public void BaseMenu()
		{
			m_menu = new menus.MenuContainer(false);
			m_menu.AddOption("Change Face", SelectSolo, ChangeFace, new List<string>());
			m_menu.AddOption("Change Hat", SelectSolo, ChangeHat, new List<string>());
			m_menu.AddOption("Change Body", SelectSolo, ChangeBody, new List<string>());
			m_menu.AddOption("Body Paint", SelectSolo, ChangePaint, new List<string>());

			m_menu.AddOption("Import Head", SelectSolo, ImportHead, new List<string>());
			m_menu.AddOption("Import Body", SelectSolo, ImportBody, new List<string>());

			m_menu.AddOption("Change Team", SelectSolo, ChangeTeam, new List<string>());

			m_menu.AddOption("Back", SelectSolo, GoBack, new List<string>());
			{
				m_backdrop = new menus.SceneBackdrop();
				m_backdrop.Title = "Mount Your Clothing";
			}

			m_backdrop.SubTitle = "A SIMULATED FASHIONLIKE EXPERIENCE";
			LoadBase();
		}

		public void Unlock()
		{
			new CodeEntry();
		}

		public void ChangeTeam()
		{
			ScreenStorage.PopScreen("");
			// LoadAgain is passed as the callback and will receive the chosen team index.
			new SelectTeam(LoadAgain, true, ControlManager.ActiveMenuIndex);
		}

		/// <summary>
		/// Static, because this editor is already gone by the time it runs. Each call pops the top
		/// screen and opens a new editor. For example, with two teams, index 2 adds a third team
		/// holding one default outfit, named "team X", and opens RenameTeam above the editor. Any
		/// existing index reopens that team and saves.
		/// </summary>
		static void LoadAgain(int index)
		{
			if (index >= SaveManager.Outfits.Count) // so there's no team there, so make 1
			{
				SaveManager.Outfits.Add(new List<OutfitDefinition>());
				SaveManager.Outfits.Last().Add(new OutfitDefinition(false));
				SaveManager.OutfitTeamNames.Add("team X");
				ScreenStorage.PopScreen("");
				new CustomizeMenu(index);
				new RenameTeam();
			}
			else
			{
				ScreenStorage.PopScreen("");
				new CustomizeMenu(index);
				SaveManager.Save();
			}
		}

		public void GoBack()
		{
			ScreenStorage.PopScreen("");
			// Leaving the editor on a team other than the default asks whether to make it the
			// default; otherwise it returns to the top menu.
			if (SaveManager.DefaultTeam != m_teamIndex)
				new ConfirmDefaultTeam(m_teamIndex);
			else
				new TopMenu();
		}

		public void ChangeHat()
		{
			// The type codes are 0 face, 1 hat, 2 body and 3 paint. ImportSelector uses the same
			// codes 0 and 2, each given m_curDef to edit in place.
			new ClothingSelector(1, m_curDef);
		}

		public void ChangeFace()
		{
			new ClothingSelector(0, m_curDef);
		}

		public void ChangeBody()
		{
			new ClothingSelector(2, m_curDef);
		}

		public void ChangePaint() // body paint
		{
			new ClothingSelector(3, m_curDef);
		}

		public void ImportHead()
		{
			new ImportSelector(0, m_curDef);
		}

		public void ImportBody()
		{
			new ImportSelector(2, m_curDef);
		}

		public void LoadBase()
		{
			ClearPeople();

			// Only one person is shown, at offset (300, 50).
			m_personOffs = new List<Vector2>();
			m_personOffs.Add(new Vector2(300, 50));
			GeneratePeople();
		}

		public void SelectSolo()
		{
		}

		#region Draw and Update

		public override void Draw(TimeTracker gameTime)
		{
			m_menu.Draw(gameTime);
			m_backdrop.Draw(gameTime);
			m_prevButton.Draw(gameTime);
			m_nextButton.Draw(gameTime);
			// Add is shown only below 20 outfits and Delete only above one, the same limits
			// HandleInput enforces.
			if (SaveManager.Outfits[m_teamIndex].Count < 20)
				m_addButton.Draw(gameTime);
			if (SaveManager.Outfits[m_teamIndex].Count > 1)
				m_removeButton.Draw(gameTime);

			for (int i = 0; i < m_player.Count; i++)
			{
				m_player[i].Draw(gameTime);
			}

			float val = TextDrawFlickerManager.GetVal();

			// Three passes draw the labels. Pass 0 is a black shadow at half alpha, offset by (6,
			// 6). Pass 1 uses Pericles32 in the flickering grey val. Pass 2 uses black
			// Arial12Bold.
			for (int i = 0; i < 3; i++)
			{
				Vector2 offset = new Vector2(0, 0);
				var textcolor = Color.White;
				var shadcolor = new Color(val, val, val);

				fonts font = fonts.Pericles32;
				if (i == 2)
				{
					textcolor = Color.Black;
					shadcolor = textcolor;
					font = fonts.Arial12Bold;
				}
				else if (i == 0)
				{
					textcolor = Color.Black;
					textcolor.A = 128;
					shadcolor = textcolor;
					offset = new Vector2(6, 6);
				}

				SceneRenderer.DrawStringCentered(font, "Prev", m_prevButton.Position + new Vector2(0, 30) + offset, shadcolor, new Vector2(.5f, .5f), 1500 + i);
				SceneRenderer.DrawStringCentered(font, "Next", m_nextButton.Position + new Vector2(0, 30) + offset, shadcolor, new Vector2(.5f, .5f), 1500 + i);
				if (SaveManager.Outfits[m_teamIndex].Count < 20)
					SceneRenderer.DrawStringCentered(font, "Add", m_addButton.Position + new Vector2(0, 30) + offset, shadcolor, new Vector2(.5f, .5f), 1500 + i);
				if (SaveManager.Outfits[m_teamIndex].Count > 1)
				{
					SceneRenderer.DrawStringCentered(font, "Delete", m_removeButton.Position + new Vector2(0, 30) + offset, shadcolor, new Vector2(.5f, .5f), 1500 + i);
					m_removeButton.Draw(gameTime);
				}
				// The counter is one-based, for example "1 of 3". It sits 260 units left of the
				// Delete button.
				SceneRenderer.DrawStringCentered(font, (m_climberIndex + 1) + " of " + SaveManager.Outfits[m_teamIndex].Count, m_removeButton.Position + new Vector2(-260, 30) + offset, shadcolor, new Vector2(.5f, .5f), 100 + i);
			}
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			m_menu.HandleInput(gameTime);

			// & binds tighter than ||, so a click counts only when it is inside the 40-unit
			// radius. Prev stops at 0.
			if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X) || ControlManager.KeyPressed(Keys.Left) ||
				(ControlManager.CursorPositionCamera() - m_prevButton.Position).Length() < 40 & ControlManager.PressedLeftClick())
			{
				m_climberIndex--;
				if (m_climberIndex < 0)
					m_climberIndex = 0;
				OnRegainFocus("");
			}
			if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) || ControlManager.KeyPressed(Keys.Right) ||
				(ControlManager.CursorPositionCamera() - m_nextButton.Position).Length() < 40 & ControlManager.PressedLeftClick())
			{
				m_climberIndex++;
				// Next undoes the step at the last outfit, so the index never passes the end.
				if (m_climberIndex >= SaveManager.Outfits[m_teamIndex].Count)
					m_climberIndex--;
				OnRegainFocus("");
			}

			if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Y) || ControlManager.KeyPressed(Keys.A) ||
				(ControlManager.CursorPositionCamera() - m_addButton.Position).Length() < 40 & ControlManager.PressedLeftClick())
			{
				if (SaveManager.Outfits[m_teamIndex].Count < 20)
				{
					SaveManager.Outfits[m_teamIndex].Add(new OutfitDefinition(false));
					// A newly added outfit becomes the current one.
					m_climberIndex = SaveManager.Outfits[m_teamIndex].Count - 1;
					OnRegainFocus("");
				}
			}

			if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Back) || ControlManager.KeyPressed(Keys.Delete) ||
				(ControlManager.CursorPositionCamera() - m_removeButton.Position).Length() < 40 & ControlManager.PressedLeftClick())
			{
				if (SaveManager.Outfits[m_teamIndex].Count > 1)
				{
					// Deletes the current outfit and steps back one place. For example, with three
					// outfits, deleting index 0 goes to index -1, which is clamped to 0 and shows
					// the outfit that was second. Deleting index 2 shows index 1.
					SaveManager.Outfits[m_teamIndex].RemoveAt(m_climberIndex);
					m_climberIndex--;
					if (m_climberIndex < 0)
						m_climberIndex = 0;
					OnRegainFocus("");
				}
			}
		}

		int m_timer;

		public override void Update(TimeTracker gameTime)
		{
			m_menu.Update(gameTime);
			m_backdrop.Update(gameTime);

			// Subtracting 500 instead of resetting keeps the leftover time, so on average a new
			// anchor is chosen every 500 ms.
			m_timer += gameTime.ElapsedMilli;
			bool leanForward = false;
			if (m_timer > 500)
			{
				m_timer = m_timer - 500;
				leanForward = true;
			}

			for (int i = 0; i < m_personOffs.Count; i++)
			{
				if (leanForward)
				{
					// Rotates (0.5, 0) by a random angle in [0, 2π), which is what 4·PiOver2
					// equals, then halves Y. The anchor lands on an ellipse 0.5 wide and 0.25 tall
					// around the body's start point. That point is converted to physics units by
					// dividing by CONVERSION.
					var rot = MathTools.VectorTools.Rotate(new Vector2(.5f, 0), RandomGenIncon.GetRand(0f, 4 * MathHelper.PiOver2));
					rot.Y = rot.Y / 2;
					m_hold[i].WorldAnchorB = rot + ((m_personOffs[i] + new Vector2(0, 200)) / PhysicsObjectManager.CONVERSION);
				}
				m_player[i].Update(gameTime);
			}
		}

		#endregion
	}
}
