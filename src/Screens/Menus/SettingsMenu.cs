/*
 * Builds a settings menu whose options toggle or cycle saved values: sound volumes, fullscreen,
 * resolution, a safe-for-work flag and vibration. Each change is written through SaveManager, and
 * the option's label is rewritten in place. Volume, safe-for-work and vibration changes take
 * effect at once. Fullscreen and resolution changes go through ChangeRes, which saves,
 * reinitialises the game, clears every screen and builds a fresh SettingsMenu, so all labels are
 * read again from the saved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Screens.Menus
{
    public class SettingsMenu : Screen
    {
        #region Fields
        /// <summary>
        /// Holds only GetRes(0) and GetRes(1). The 800x600 fallback is never in this list.
        /// </summary>
        List<Vector2> m_resolutions;
        /// <summary>
        /// Current position in m_resolutions. It is read directly as an index, so it is expected to
        /// be 0 or 1.
        /// </summary>
        int m_resIndex;
        menus.MenuContainer m_menu;
        menus.SceneBackdrop m_backdrop;
        #endregion

        #region Methods

        #region static

        /// <summary>
        /// Maps 0 to 1024x768 and 1 to 1280x720. Any other value, for example 5 or -1, falls
        /// through to 800x600.
        /// </summary>
        public static Vector2 GetRes(int i)
        {
            switch (i)
            {
                case (0):
                {
                    return new Vector2(1024, 768);
                }
                case (1):
                {
                    return new Vector2(1280, 720);
                }
            }
            return new Vector2(800, 600);
        }
        #endregion

        public SettingsMenu():base(false,false,false)
        {
            m_backdrop = new menus.SceneBackdrop();
            m_resolutions = new List<Vector2>();
            for (int i = 0; i < 2; ++i)
            {
                m_resolutions.Add(GetRes(i));
            }

            // Taken from the saved settings, so a menu rebuilt by ChangeRes starts on the index
            // just saved.
            m_resIndex = SaveManager.ResolutionIndex;

            m_menu = new menus.MenuContainer(true);
            m_menu.AddOption("SFX Volume: " + SaveManager.SFXVolume, SelectAction, UpSFX, new List<string>());
            m_menu.AddOption("Music Volume: " + SaveManager.MusicVolume, SelectAction, UpMusic, new List<string>());
            // This label reads the live graphics state rather than SaveManager.FullScreen.
            m_menu.AddOption("FullScreen: " + (Game1.game.graphics.IsFullScreen ? "On" : "Off"), SelectAction, ChangeFullScreen, new List<string>());
            // Only the width is checked. A width of 1280 shows "16x9", and anything else shows
            // "4x3".
            m_menu.AddOption("Aspect Ratio: " + ((int)m_resolutions[m_resIndex].X == 1280 ? "16x9" : "4x3"), SelectAction, NextRes, new List<string>());
            m_menu.AddOption("Safe For Work: " + (SaveManager.SafeForWork ? "yes" : "no"), SelectAction, SetSafe, new List<string>());
            m_menu.AddOption("Controller Vibration: " + (SaveManager.Vibration ? "on" : "off"), SelectAction, SetVibration, new List<string>());
            m_menu.AddOption("Back", SelectAction, GoBack, new List<string>());
            // SelectAction is passed as the selection callback for every option, and it is also
            // called once here after the menu is built.
            SelectAction();
        }

        /// <summary>
        /// Sets the value of fullScreen and restarts the game with a new screen size
        /// </summary>
        public void ChangeFullScreen()
        {
            SaveManager.FullScreen = !SaveManager.FullScreen;
            ChangeRes();
        }

        /// <summary>
        /// Turns on and off vibration in controllers
        /// </summary>
        public void SetVibration()
        {
            SaveManager.Vibration = !SaveManager.Vibration;
            SaveManager.Save();
            m_menu.ChangeText("Controller Vibration: " + (SaveManager.Vibration ? "on" : "off"));
        }

        /// <summary>
        /// Changes whether the game is safe for work
        /// </summary>
        public void SetSafe()
        {
            SaveManager.SafeForWork = !SaveManager.SafeForWork;
            SaveManager.Save();
            m_menu.ChangeText("Safe For Work: " + (SaveManager.SafeForWork ? "yes" : "no"));
        }

        /// <summary>
        /// The order matters. The index is saved first, so that both ReInit and the new menu's
        /// constructor can see it. The loop then pops until ScreenCount is 0, and a new
        /// SettingsMenu is created so its labels reflect the reinitialised state.
        /// </summary>
        public void ChangeRes()
        {
            SaveManager.ResolutionIndex = m_resIndex;            

            SaveManager.Save();

            Game1.game.ReInit();

            while (ScreenStorage.ScreenCount() > 0)
            {
                ScreenStorage.PopScreen("");
            }            

            new SettingsMenu();
        }

        public void SelectAction()
        {
            m_menu.GeneratePeople(1);
        }
        /// <summary>
        /// Does nothing
        /// </summary>
        public void UseAction()
        {
        }
        /// <summary>
        /// Increases the s fx volume
        /// </summary>
        public void UpSFX()
        {
            // The value cycles from 0 to 10. Pressing at 10 gives 11, which wraps to 0.
            SaveManager.SFXVolume++;
            if (SaveManager.SFXVolume > 10)
                SaveManager.SFXVolume = 0;

            // Each step is a tenth, so level 7 gives a modifier of 0.7 and level 0 gives silence.
            SoundManager.volumeMod = SaveManager.SFXVolume * .1f;

            m_menu.ChangeText("SFX Volume: " + SaveManager.SFXVolume);
            SaveManager.Save();
        }

        /// <summary>
        /// decreases the volume of the sfx
        /// </summary>
        public void DownSFX()
        {
            // This is the reverse cycle. Pressing at 0 gives -1, which wraps to 10.
            SaveManager.SFXVolume--;
            if (SaveManager.SFXVolume < 0)
                SaveManager.SFXVolume = 10;

            SoundManager.volumeMod = SaveManager.SFXVolume * .1f;

            m_menu.ChangeText("SFX Volume: " + SaveManager.SFXVolume);
            SaveManager.Save();
        }

        /// <summary>
        /// Raise Music volume
        /// </summary>        
        public void UpMusic()
        {
            // Same 0 to 10 wrap as SFX. The player volume is set to a tenth per step, so level 4
            // gives 0.4.
            SaveManager.MusicVolume++;
            if (SaveManager.MusicVolume > 10)
                SaveManager.MusicVolume = 0;

            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;

            m_menu.ChangeText("Music Volume: " + SaveManager.MusicVolume);
            SaveManager.Save();
        }

        /// <summary>
        /// Reduce music volume
        /// </summary>
        public void DownMusic()
        {
            // Pressing at 0 gives -1, which wraps to 10, so the volume becomes 1.0.
            SaveManager.MusicVolume--;
            if (SaveManager.MusicVolume < 0)
                SaveManager.MusicVolume = 10;

            MusicPlayer.Mp3MusicPlayer.Volume = SaveManager.MusicVolume * .1f;

            m_menu.ChangeText("Music Volume: " + SaveManager.MusicVolume);
            SaveManager.Save();
        }

        /// <summary>
        /// Changes the resolution to the next one
        /// </summary>
        public void NextRes()
        {
            // Steps forward with wraparound and keeps stepping while the entry is wider or taller
            // than the current display mode. For example, on a 1024x768 display starting at 0:
            // step to 1 (1280x720, 1280 is greater than 1024, so skip), then step to 0, which fits
            // and stops the loop.
            do
            {
                m_resIndex++;
                if (m_resIndex >= m_resolutions.Count)
                    m_resIndex = 0;

                //this is so you dont select a res that is bigger than your screen
            } while (m_resolutions[m_resIndex].X > Game1.game.GraphicsDevice.Adapter.CurrentDisplayMode.Width
                || m_resolutions[m_resIndex].Y > Game1.game.GraphicsDevice.Adapter.CurrentDisplayMode.Height);

            // Even when the loop lands back on the same index, the game is still reinitialised.
            ChangeRes();
        }

        /// <summary>
        /// changes the resolution to the previous one
        /// </summary>
        public void PrevRes()
        {
            // This is the mirror of NextRes. Stepping below 0 wraps to the last entry, and
            // oversized entries are skipped.
            do
            {
                m_resIndex--;
                if (m_resIndex < 0)
                    m_resIndex = m_resolutions.Count - 1;
                
            } while (m_resolutions[m_resIndex].X > Game1.game.GraphicsDevice.Adapter.CurrentDisplayMode.Width
                || m_resolutions[m_resIndex].Y > Game1.game.GraphicsDevice.Adapter.CurrentDisplayMode.Height);

            ChangeRes();
        }
        /// <summary>
        /// Unload screen and load previous screen
        /// </summary>
        public void GoBack()
        {
            // Returns to the options screen by popping this screen and creating a new OptionMenu.
            ScreenStorage.PopScreen("");
            new OptionMenu();
        }

        /// <summary>
        /// The backdrop is drawn before the menu so the menu appears over it.
        /// </summary>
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
        #endregion
    }
}
