/*
 * Shows a prompt screen for one tournament entrant. A local entrant gets their name, or a full
 * controls tutorial if the first name is empty, and the screen waits for a check-mark press; a
 * remote entrant gets "Waiting for" plus the name. The constructor fills parallel text, position
 * and scale lists and a sprite list, all fixed at the camera position of that moment, and Draw
 * renders them every frame. Update counts down a one-second guard that HandleInput checks before
 * accepting any press; in networked mode Update also closes the screen once the awaited peer
 * leaves the player list or sends a packet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TormeBex;
using Renderer;
using Screens.Menus;
using Steam;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens
{
    public class GameController : Screen
    {

        GameComponents.TournamentName m_name;
        bool m_isLocal;
        SpriteInstance m_spr;

        /// <summary>
        /// Pad index that may not dismiss this screen; -1 instead excludes the keyboard, which
        /// skips the keyboard check and leaves every pad allowed.
        /// </summary>
        int m_bannedController;

        /// <summary>
        /// Entry i of the text, position and scale lists describes one string, so every Add to one
        /// list must be matched in the other two or Draw indexes past the end.
        /// </summary>
        List<string> m_text;
        List<Vector2> m_textPositions;
        List<float> m_textScales;
        List<SpriteInstance> m_sprites;

        /// <summary>
        /// Steam ID of the remote player being waited on, read only when m_networked is set.
        /// </summary>
        ulong m_waitID;
        bool m_networked;
        /// <summary>
        /// Must be non-null whenever m_networked is true, because Update reads its player list and
        /// flag.
        /// </summary>
        FieldScreen m_field;


        /// <summary>
        /// Milliseconds left before input is accepted. Update subtracts the elapsed time, and
        /// HandleInput acts only once the value is below zero.
        /// </summary>
        int m_timer = 1000;

        public GameController(GameComponents.TournamentName name, bool isLocal, int bannedController, ulong idToWaitOn = 0, bool networked = false, FieldScreen s = null)
            : base(false, true, false)
        {
            m_field = s;
            m_networked = networked;
            m_waitID = idToWaitOn;
            m_text = new List<string>();
            m_textPositions = new List<Vector2>();
            m_textScales = new List<float>();
            m_sprites = new List<SpriteInstance>();

            m_bannedController = bannedController;

            m_spr = TextureContainer.GetSprite("images/controls", new Vector2(), 100000f);

            m_isLocal = isLocal;
            m_name = name;
            if (m_isLocal)
            {


                m_text.Add(m_name.FirstName);
                m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 0));
                m_textScales.Add(1);

                m_text.Add(m_name.LastName);
                m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 100));
                m_textScales.Add(1);

                // An empty first name selects the controls tutorial instead of a name card.
                if (m_name.FirstName == "")
                {
                    bool controlsConn = false;
                    // If any of the four pad slots is connected, the tutorial shows gamepad icons;
                    // otherwise it shows keyboard keys and mouse wording.
                    for (int i = 0; i < 4; i++)
                    {
                        if (ControlManager.ControlConn(i))
                        {
                            controlsConn = true;
                        }
                    }

                    m_text.Add("CONTROLS");
                    m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, -250));
                    m_textScales.Add(1.5f);

                    if (controlsConn)
                    {
                        m_text.Add("Hold               to drag appendage");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, -100));
                        m_textScales.Add(1);
                        m_text.Add("Use      to control appendage");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 0));
                        m_textScales.Add(1);
                        m_text.Add("       Sticks to surfaces automatically");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 70));
                        m_textScales.Add(.5f);
                        m_text.Add("Press              to begin");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 210));
                        m_textScales.Add(1.2f);

                        // The first four sprites form a 2x2 grid of the buttons in slots 0-3 of
                        // ButtonsUsed, 62 apart: i=0 at (-290,-132), i=1 at (-228,-132), i=2 at
                        // (-290,-70) and i=3 at (-228,-70). Indexing with m_sprites[i] works only
                        // because the list is empty before this loop.
                        for (int i = 0; i < 4; i++)
                        {
                            m_sprites.Add(ButtonManager.GetButton(SaveManager.ButtonsUsed[i], true));
                            m_sprites[i].Position = SceneRenderer.GetCameraPosition() + new Vector2(-290 + (i % 2) * 62, -132 + (i / 2) * 62);
                        }
                        // The same four buttons again at half width, in a tighter 30-unit grid
                        // near the small "Sticks to surfaces" line at y 70.
                        for (int i = 0; i < 4; i++)
                        {
                            m_sprites.Add(ButtonManager.GetButton(SaveManager.ButtonsUsed[i], true));
                            m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-360 + (i % 2) * 30, 50 + (i / 2) * 30);
                            m_sprites.Last().WidthScale *= 0.5f;
                        }
                        // The left-stick icon sits at y 0 with the "Use ... to control" line. The
                        // check-mark button sits at y 210 with the "Press to begin" line and is
                        // drawn at double width.
                        m_sprites.Add(ButtonManager.GetButton(BUTTON_TYPES.LS, true));
                        m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-345, 0);
                        m_sprites.Add(ButtonManager.GetButton(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], true));
                        m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-40, 210);
                        m_sprites.Last().WidthScale *= 2;
                    }
                    else
                    {
                        m_text.Add("Hold               to drag appendage");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, -100));
                        m_textScales.Add(1);
                        m_text.Add("Use Mouse to control appendage");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 0));
                        m_textScales.Add(1);
                        m_text.Add("       Sticks to surfaces automatically");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 70));
                        m_textScales.Add(.5f);
                        m_text.Add("Press              to begin");
                        m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 210));
                        m_textScales.Add(1.2f);

                        // The keyboard variant mirrors the pad layout, with key icons at half
                        // width in the grid and quarter width in the small group.
                        for (int i = 0; i < 4; i++)
                        {
                            m_sprites.Add(ButtonManager.GetKey(SaveManager.KeysUsed[i]));
                            m_sprites[i].Position = SceneRenderer.GetCameraPosition() + new Vector2(-290 + (i % 2) * 62, -132 + (i / 2) * 62);
                            m_sprites[i].WidthScale *= 0.5f;
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            m_sprites.Add(ButtonManager.GetKey(SaveManager.KeysUsed[i]));
                            m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-360 + (i % 2) * 30, 50 + (i / 2) * 30);
                            m_sprites.Last().WidthScale *= 0.25f;
                        }
                        m_sprites.Add(ButtonManager.GetKey(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]));
                        m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-40, 210);
                    }

                    // Resolution index 0 shrinks the whole tutorial by 0.8, scaling sprite
                    // positions and widths as well as text positions and scales.
                    if (SaveManager.ResolutionIndex == 0)
                    {
                        for (int i = 0; i < m_sprites.Count; i++)
                        {
                            m_sprites[i].Position *= 0.8f;
                            m_sprites[i].WidthScale *= 0.8f;
                        }
                        for (int i = 0; i < m_textPositions.Count; i++)
                        {
                            m_textPositions[i] *= 0.8f;
                            m_textScales[i] *= 0.8f;
                        }
                    }
                }
                else
                {
                    // A named player's prompt shows the pad check-mark icon if some pad other than
                    // the banned one is connected, or if the banned input is the keyboard (-1);
                    // otherwise it shows the keyboard key.
                    bool aiControllerConn = false;
                    for (int i = 0; i < 4; i++)
                    {
                        if (ControlManager.ControlConn(i) && m_bannedController != i)
                        {
                            aiControllerConn = true;
                        }
                    }

                    m_text.Add("Press              to begin");
                    m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 210));
                    m_textScales.Add(1.2f);

                    if (aiControllerConn || m_bannedController == -1)
                    {
                        m_sprites.Add(ButtonManager.GetButton(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], true));
                        m_sprites.Last().Position = new Vector2(-40f, 210) + SceneRenderer.GetCameraPosition();
                        m_sprites.Last().WidthScale *= 2;
                    }
                    else
                    {
                        m_sprites.Add(ButtonManager.GetKey(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]));
                        m_sprites.Last().Position = SceneRenderer.GetCameraPosition() + new Vector2(-40, 210);
                    }
                }
            }
            else
            {
                // A remote player gets three lines at 0, 80 and 180 below the camera position. The
                // scale Adds are interleaved differently here, but each list still receives three
                // entries.
                m_text.Add("Waiting for");
                m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 0));
                m_text.Add(m_name.FirstName);
                m_textScales.Add(1);
                m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 80));
                m_text.Add(m_name.LastName);
                m_textScales.Add(1);
                m_textPositions.Add(SceneRenderer.GetCameraPosition() + new Vector2(0, 180));
                m_textScales.Add(1);
            }

        }

        public override void Draw(TimeTracker gameTime)
        {
            // Sprites are drawn first, then the text in three passes over the same strings.
            for (int i = 0; i < m_sprites.Count; i++)
            {
                m_sprites[i].Draw(gameTime);
            }
            // Pass 0 draws Arial12 in black (flicker value times 0), and pass 1 draws Miramonte24
            // in a gray set by the flicker value. Pass 2 draws Miramonte24 shifted by (10,10) in
            // half-transparent black. The depths are 100, 99 and 98.
            for (int layer = 0; layer < 3; layer++)
            {
                fonts font = fonts.Arial12;
                Vector2 offset = new Vector2(0, 0);
                float val = GameComponents.TextDrawFlickerManager.GetVal();
                Color c = new Color(val * layer, val * layer, val * layer);
                if (layer == 1)
                {
                    font = fonts.Miramonte24;
                }
                if (layer == 2)
                {
                    font = fonts.Miramonte24;
                    offset = new Vector2(10, 10);
                    c = Color.Black;
                    c.A = 128;
                }
                for (int i = 0; i < m_text.Count; i++)
                {
                    SceneRenderer.DrawStringCentered(font, m_text[i], m_textPositions[i] + offset, c, new Vector2(m_textScales[i], m_textScales[i]), 100 - layer);
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Applies only to local prompts once the timer has run out. The keyboard check mark
            // passes "-1" to the screen below; otherwise the first pad from 0 to 3 that presses
            // its check mark passes its index, and the banned pad is skipped. After a pad pop, the
            // Escape check below still runs in the same call.
            if (m_isLocal && m_timer < 0)
            {
                if (ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]) && m_bannedController != -1)
                {
                    ScreenStorage.PopScreen("-1");
                    return;
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (ControlManager.PressedButton(i, SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]) && m_bannedController != i)
                        {
                            ScreenStorage.PopScreen("" + i);
                            break;
                        }
                    }
                }
            }
            // Escape works for local and remote prompts alike: it empties the screen stack,
            // recenters the camera and opens the top menu.
            if (m_timer < 0 && ControlManager.KeyPressed(Keys.Escape))
            {
                while (ScreenStorage.ScreenCount() > 0)
                {
                    // A field screen is closed through Leave rather than popped, so the loop ends
                    // only if Leave takes it off the stack.
                    if (ScreenStorage.PeekScreen() is FieldScreen)
                    {
                        ((FieldScreen)ScreenStorage.PeekScreen()).Leave();
                    }
                    else
                    {
                        ScreenStorage.PopScreen("");
                    }
                }
                SceneRenderer.MoveCamera(new Vector2(), 0, 1);
                new TopMenu();
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // When the screen above reports "ErrorOccured", two screens are popped from the top
            // before the top menu is opened.
            if (applicatorInfo == "ErrorOccured")
            {
                ScreenStorage.PopScreen("");
                ScreenStorage.PopScreen("");
                new TopMenu();
            }
            base.OnRegainFocus(applicatorInfo);
        }

        public override void Update(TimeTracker gameTime)
        {
            if (m_networked)
            {
                // Carries out a pending player-state refresh on the field's behalf, clearing the
                // flag before the call.
                if (m_field.m_bUpdatePlayerState)
                {
                    m_field.m_bUpdatePlayerState = false;
                    m_field.UpdatePlayerState();
                }
                // If the awaited player is no longer in the field's player list, the wait ends at
                // once.
                if (!m_field.m_allPlayerIDs.Contains(m_waitID))
                {
                    ScreenStorage.PopScreen("");
                    return;
                }
                else
                {
                    // Reads packets until none remain or one arrives from the awaited Steam ID,
                    // and that packet closes the screen.
                    while (P2PNetworking.GetNetworkPacket())
                    {
                        if (P2PNetworking.Sender.m_SteamID == m_waitID)
                        {
                            ScreenStorage.PopScreen("");
                            return;
                        }
                    }
                }
            }


            // Reached only while the screen stays open. It counts the input guard down, and the
            // value goes negative once 1000 ms have elapsed.
            m_timer -= gameTime.ElapsedMilli;
        }
    }
}
