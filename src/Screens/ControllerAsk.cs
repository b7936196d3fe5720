/*
 * Shows a timed splash saying the game is best played with a controller, then removes itself.
 * Update counts a 3000 ms timer down, fades a full-screen black overlay in during the last 800 ms,
 * and pops the screen once the timer runs out. Draw uses the same timer to swing the dongle
 * sprite. Input is ignored, so the screen can't be skipped.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Renderer;
using GameComponents;
using menus;
namespace Screens
{
    public class ControllerAsk : Screen
    {
        SpriteInstance m_bg;
        SpriteInstance m_bg2;
        public ControllerAsk()
            : base(false, false, false)
        {
            m_backdrop = new SceneBackdrop();
            m_backdrop.SubTitle = "";
            m_backdrop.Corner = "";
            m_bg = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 0);
            m_bg.Color = new Color(.3f, .3f, .3f);
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg3 = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 100003);
            m_bg3.Color = new Color(0, 0, 0);
            m_bg3.Alpha = 0;
            m_bg3.SurfaceScale = SceneRenderer.GetScreenDim();
            m_bg2 = TextureContainer.GetSprite("images/controller",new Rectangle(0,0,336,202), new Vector2(), 1);
            m_bg2.WidthScale *= 1.5f;
            m_dangle = TextureContainer.GetSprite("images/dongle", new Vector2(0, 60), .5f);
            m_dangle.Origin = new Vector2(0, -50);
        }
        SceneBackdrop m_backdrop;
        /// <summary>
        /// Milliseconds left before the screen pops; it drives both Update's fade and Draw's swing.
        /// </summary>
        int timer = 3000;
        SpriteInstance m_bg3;
        SpriteInstance m_dangle;

        public override void Draw(TimeTracker gameTime)
        {
            m_backdrop.Draw(gameTime);
            m_bg2.Draw(gameTime);
            // The dongle swings between -0.7 and 0.7 radians, with one full swing every 2π·200 ≈
            // 1257 ms of timer.
            m_dangle.Rotation = ((float)Math.Sin(timer/200f)) * .7f;
            m_dangle.Draw(gameTime);
            m_bg3.Draw(gameTime);
            CommonComponents.CleanTextDraw("is  best  Played  using  a", 1, new Vector2(0,230),true);
            CommonComponents.CleanTextDraw("Controller", 1, new Vector2(0, 280),true);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
        }

        public override void Update(TimeTracker gameTime)
        {
            m_backdrop.Update(gameTime);
            timer -= gameTime.ElapsedMilli;
            if (timer < 800)
            {
                // Alpha climbs from 0 to 1 over the last 800 ms: a timer of 400 gives 1 - 400/800
                // = 0.5. Max keeps a negative timer at full black.
                m_bg3.Alpha = 1 - (Math.Max(0, timer) / 800f);
            }
            if (timer <= 0)
            {
                ScreenStorage.PopScreen("");
            }
        }
    }
}
