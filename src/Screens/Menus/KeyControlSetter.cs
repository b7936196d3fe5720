/*
 * Shows a prompt screen that waits for one new key press and stores it in SaveManager.KeysUsed at
 * the slot given to the constructor. Escape leaves without a change. Any other newly pressed key
 * is bound there, and another slot already using that key is moved to a free key. Both exits pop
 * this screen, construct a KeyboardMenu and save the key set.
 */
using System;
using System.Linq;
//XNA namespaces
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PhysicsHandler;
using Microsoft.Xna.Framework.Input;
using GameComponents;
namespace Screens.Menus
{
    public class KeyControlSetter : Screen
    {
        /// <summary>
        /// Slot in SaveManager.KeysUsed that the next pressed key is written to.
        /// </summary>
        int m_indexChanging;
        menus.SceneBackdrop m_backdrop;
        public KeyControlSetter(int buttonIndex) : base(false, false, false)
        {
            m_backdrop =  new menus.SceneBackdrop();
            m_indexChanging = buttonIndex;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            // The same text is drawn twice at the same spot: black in the border font at depth 1
            // and white in the menu font at depth 0.
            Renderer.SceneRenderer.DrawStringCentered(Renderer.fonts.MenuBorder, "Press key you wish to use", new Microsoft.Xna.Framework.Vector2(), Microsoft.Xna.Framework.Color.Black, 1.0f);
            Renderer.SceneRenderer.DrawStringCentered(Renderer.fonts.Menu, "Press key you wish to use", new Microsoft.Xna.Framework.Vector2(), Microsoft.Xna.Framework.Color.White, 0.0f);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Escape is checked before the binding loop, so it can never be bound and always
            // cancels.
            if (ControlManager.KeyPressed(Keys.Escape))
            {
                ScreenStorage.PopScreen("");
                new KeyboardMenu();
                SaveManager.Save();
                return;
            }
            Keys[] keys = ControlManager.KeysDown();
            // Only keys reported as newly pressed count. The first one found is bound, and the
            // method returns straight away.
            for (int i = 0; i < keys.Length; ++i)
                if (keys[i] != Keys.None && ControlManager.KeyPressed(keys[i]))
                {
                    SaveManager.KeysUsed[m_indexChanging] = keys[i];
                    //quick and dirty, assumes all keys remain possible
                    for (int j = 0; j < SaveManager.KeysUsed.Count; ++j)
                        if (SaveManager.KeysUsed[j] == keys[i] && m_indexChanging != j)
                        {
                            // Each check overwrites slot j while its key is unused, so the last
                            // free key in the order W, A, S, D, Space wins. If all five are in
                            // use, slot j keeps the duplicate.
                            if (!SaveManager.KeysUsed.Contains(Keys.W))
                                SaveManager.KeysUsed[j] = Keys.W;
                            if (!SaveManager.KeysUsed.Contains(Keys.A))
                                SaveManager.KeysUsed[j] = Keys.A;
                            if (!SaveManager.KeysUsed.Contains(Keys.S))
                                SaveManager.KeysUsed[j] = Keys.S;
                            if (!SaveManager.KeysUsed.Contains(Keys.D))
                                SaveManager.KeysUsed[j] = Keys.D;
                            if (!SaveManager.KeysUsed.Contains(Keys.Space))
                                SaveManager.KeysUsed[j] = Keys.Space;
                        }
                    //transition out of here
                    ScreenStorage.PopScreen("");
                    new KeyboardMenu();
                    SaveManager.Save();
                    return;
                }
        }

        /// <summary>
        /// Empty because all of this screen's work happens in HandleInput.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
