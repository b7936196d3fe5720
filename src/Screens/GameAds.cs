/*
 * Shows a full-screen black backdrop with one of four advert images on top, and lets the player
 * page through the ads in a loop until a back, start or B press pops the screen. The constructor
 * builds the sprite list. HandleInput moves the shared index with wrap-around. Draw paints the
 * backdrop first and then the ad at that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class GameAds : Screen
    {
        List<SpriteInstance> m_otherGames;
        /// <summary>
        /// Static, so every instance shares the index; the constructor resets it to 0, so each new
        /// screen starts at the first ad.
        /// </summary>
        static int m_iOtherGame;
        SpriteInstance m_bg;

        public GameAds()
            : base(false, false, false)
        {
            m_otherGames = new List<SpriteInstance>();
            Vector2 zero = new Vector2();

            m_bg = TextureContainer.GetSprite("images/whitesquare");
            // Stretched to the screen size so the black fill covers everything behind the ad.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg.Color = Color.Black;

            m_otherGames.Add(TextureContainer.GetSprite("images/adverts/bmx2Ad", zero, 100f));
            m_otherGames.Add(TextureContainer.GetSprite("images/adverts/tankAd", zero, 100f));
            m_otherGames.Add(TextureContainer.GetSprite("images/adverts/hardAd", zero, 100f));
            m_otherGames.Add(TextureContainer.GetSprite("images/adverts/MMMAd", zero, 100f));
            for (int i = 0; i < m_otherGames.Count; i++)
            {
                m_otherGames[i].WidthScale = 1080;
            }

            m_iOtherGame = 0;

            
        }
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            m_otherGames[m_iOtherGame].Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex) || ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_iOtherGame--;
                // Wraps backward: at index 0 a left or up press lands on the last ad, which is
                // index 3 with four ads.
                if (m_iOtherGame < 0)
                    m_iOtherGame = m_otherGames.Count - 1;
            }
            if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex) || ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_iOtherGame++;
                // Wraps forward: from index 3 a right, activate or down press returns to 0.
                if (m_iOtherGame >= m_otherGames.Count)
                    m_iOtherGame = 0;
            }

            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex,Buttons.B))
            {
                ScreenStorage.PopScreen();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
