/*
 * Holds two menu screens. OtherModes offers single-player modes, multiplayer modes and back. Each
 * choice pops this screen and constructs the next menu, and the select actions set how many
 * figures the menu generates. ButtonControlSetter waits for a gamepad button on any of four pads
 * and stores it in one slot of the saved button mapping. It then reassigns any other slot that
 * held that button, saves, and opens ButtonMenu. The back button also saves and opens ButtonMenu,
 * but leaves the mapping unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input; 
namespace Screens.Menus
{
    public class OtherModes: Screen
    {
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;
        public OtherModes()
            :base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();
            // Each option takes a select action and a use action. The select actions set the
            // figure count: 1 for single player and back, 5 for multiplayer.
            m_menu = new menus.MenuContainer(true);
            m_menu.AddOption("Single Player Modes", new Action(SelectAction), new Action(PlaySingle), new List<string>());
            m_menu.AddOption("Multiplayer Modes", new Action(SelectMany), new Action(PlayMulti), new List<string>());
            m_menu.AddOption("Back", new Action(SelectAction), new Action(GoBack), new List<string>());
            // Called directly so the menu starts with one figure before any option is selected.
            SelectAction();

        }
        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }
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
        public void GoBack()
        {
            // Pops this screen first, then constructs TopMenu. The new instance is not stored
            // here.
            ScreenStorage.PopScreen("");
            new Screens.Menus.TopMenu();
        }
        public override void Draw(TimeTracker gameTime)
        {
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
        public void PlaySingle()
        {
            ScreenStorage.PopScreen("");
            new Screens.Menus.SinglePlayerModes();
        }
        public void PlayMulti()
        {
            ScreenStorage.PopScreen("");
            new Screens.Menus.Tournaments();
        }
    }

    public class ButtonControlSetter : Screen
    {
        /// <summary>
        /// Index into SaveManager.ButtonsUsed that this screen reassigns.
        /// </summary>
        int m_indexChanging;
        menus.SceneBackdrop m_backdrop;
        public ButtonControlSetter(int buttonIndex): base(false, false, false)
        {
            m_backdrop = new menus.SceneBackdrop();
            m_indexChanging = buttonIndex;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            // The outline text is drawn at depth 1 and the white fill at depth 0, both centred on
            // the origin.
            SceneRenderer.DrawStringCentered(fonts.TitleOutline, "Press button you wish to use", Vector2.Zero, Color.Black, 1);
            SceneRenderer.DrawStringCentered(fonts.Title, "Press button you wish to use", Vector2.Zero, Color.White, 0);

        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // Only these nine buttons can be bound. Pads 0 to 3 are scanned in order, and the
            // first match wins because the method returns right after handling it.
            List<Microsoft.Xna.Framework.Input.Buttons> motions = new List<Microsoft.Xna.Framework.Input.Buttons>();
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.A);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.B);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.X);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.Y);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.Start);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.LeftTrigger);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.RightTrigger);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder);
            motions.Add(Microsoft.Xna.Framework.Input.Buttons.RightShoulder);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < motions.Count; j++)
                {
                    if (ControlManager.PressedButton(i, motions[j]))
                    {
                        SaveManager.ButtonsUsed[m_indexChanging] = motions[j];
                        // For each other slot holding the chosen button, the ifs run in the order
                        // Y, B, X, A, Start. Each one overwrites slot k when that button is absent
                        // at check time, so the last absent one wins. For example, with A and
                        // Start both unused, slot k ends as Start. If all five are in use, slot k
                        // keeps the duplicate.
                        for (int k = 0; k < SaveManager.KeysUsed.Count; k++)
                        {
                            if (SaveManager.ButtonsUsed[k] == motions[j] && m_indexChanging != k)
                            {
                                if (!SaveManager.ButtonsUsed.Contains(Microsoft.Xna.Framework.Input.Buttons.Y))
                                    SaveManager.ButtonsUsed[k] = Microsoft.Xna.Framework.Input.Buttons.Y;
                                if (!SaveManager.ButtonsUsed.Contains(Microsoft.Xna.Framework.Input.Buttons.B))
                                    SaveManager.ButtonsUsed[k] = Microsoft.Xna.Framework.Input.Buttons.B;
                                if (!SaveManager.ButtonsUsed.Contains(Microsoft.Xna.Framework.Input.Buttons.X))
                                    SaveManager.ButtonsUsed[k] = Microsoft.Xna.Framework.Input.Buttons.X;
                                if (!SaveManager.ButtonsUsed.Contains(Microsoft.Xna.Framework.Input.Buttons.A))
                                    SaveManager.ButtonsUsed[k] = Microsoft.Xna.Framework.Input.Buttons.A;
                                if (!SaveManager.ButtonsUsed.Contains(Microsoft.Xna.Framework.Input.Buttons.Start))
                                    SaveManager.ButtonsUsed[k] = Microsoft.Xna.Framework.Input.Buttons.Start;
                            }
                        }
                        // Pops this screen, constructs ButtonMenu, saves, and returns, so no later
                        // pad or button is examined.
                        ScreenStorage.PopScreen("");
                        new Screens.Menus.ButtonMenu();
                        SaveManager.Save();
                        return;
                    }
                }
                // Back is checked after each pad's buttons, so a binding press on the same pad in
                // the same frame takes precedence.
                if (ControlManager.PressedBackButton(i))
                {
                    ScreenStorage.PopScreen("");
                    new Screens.Menus.ButtonMenu();
                    SaveManager.Save();
                    return;
                }
            }
        }
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
