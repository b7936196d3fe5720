/*
 * Shows the result after a round: a camera glides along the recorded path while the score,
 * distance, height or winner is displayed with prompts. The constructor measures the path and
 * picks button or key icons, and Draw moves the camera along it. HandleInput saves single-player
 * scores and leaves for the menu, the lobby or a restart through the string given to PopScreen.
 * For networked games, Update runs two countdowns: the host broadcasts a finished message when the
 * first ends, and every peer leaves once the message arrives and its own second countdown is
 * spent.
 */
using System;
using System.Linq;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;
using GameComponents;
using Microsoft.Xna.Framework.Input;
using Steam;
using TormeBex;

namespace Screens
{
    /// <summary>
    /// Pushed with base flags (false, true, false) after a round ends; it takes the path, the pose,
    /// the names and the lobby data in its constructor.
    /// </summary>
    public class GameOver : Screen
    {
        /// <summary>
        /// Reset to 10000 in the constructor; the first networked countdown, in milliseconds.
        /// </summary>
        int timer = 60000;
        /// <summary>
        /// Extra wait that runs after timer: 4000 for the host and 0 for everyone else.
        /// </summary>
        int timer2 = 0;
        Vector2 cam = new Vector2(0, 300);
        int Loser;
        float m_lineHeight;
        List<Vector2> m_positions;
        /// <summary>
        /// Summed once in the constructor from the segment lengths of m_positions.
        /// </summary>
        float totalLength;
        /// <summary>
        /// Distance travelled so far along the path, capped at totalLength.
        /// </summary>
        float m_pos;
        List<string> m_playerNames;
        bool m_isNetworked;
        /// <summary>
        /// Display text built from m_shownHeight with a unit suffix.
        /// </summary>
        string height;
        int m_shownHeight;
        int m_iCountUp;
        GAME_MODES m_mode;
        PhysicsShape m_finalPose;
        SpriteInstance m_endSpr;
        SpriteInstance m_endSpr2;

        RoundOptions m_options;
        bool m_host;
        int m_playerCount;
        bool m_pubServer;
        ulong m_lobbyID;
        bool m_done;

        List<ulong> m_allPlayerIds;

        public GameOver(int l, float lineHeight, List<Vector2> positions, List<string> playerNames, bool isNetworked, GAME_MODES mode, PhysicsShape finalPose, RoundOptions opt,
            bool controller, bool host, int playerCount, bool pubServer, ulong lobbyID, List<ulong> allPlayerIds) :
            base(false, true, false)
        {
            m_allPlayerIds = allPlayerIds;


            timer = 10000;
            m_host = host;
            if (host)
            {
                timer2 = 4000;
            }
            m_playerCount = playerCount;
            m_pubServer = pubServer;
            m_lobbyID = lobbyID;
            m_options = opt;
            m_finalPose = finalPose;
            m_mode = mode;

            m_done = false;

            m_iCountUp = 0;
            m_isNetworked = isNetworked;
            
            m_playerNames = playerNames;
            
            m_positions = positions;
            // Adds up the straight-line segment lengths; with fewer than two points the total
            // stays 0.
            for (int i = 1; i < positions.Count; i++)
            {
                float len = (positions[i] - positions[i - 1]).Length();
                totalLength += len;
            }
            m_pos = 0;
                        
            m_lineHeight = lineHeight;
            Loser = l;

            // Score modes show the line height truncated to whole points; other modes convert it
            // to feet with GetFeetDistance.
            if (m_options.CollectsScore)
            {
                m_shownHeight = (int)lineHeight;
                height = m_shownHeight + " points";
            }
            else
            {
                m_shownHeight = CommonComponents.GetFeetDistance(m_lineHeight, m_options.IsVerticalGoal);
                height = m_shownHeight + " feet";
            }

            // Controller players see the confirm and Back buttons; keyboard players see the
            // confirm key and Escape.
            if (controller)
            {
                m_endSpr = ButtonManager.GetButton(SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK], true);
                m_endSpr2 = ButtonManager.GetButton(Buttons.Back, true);
            }
            else
            {
                m_endSpr = ButtonManager.GetKey(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                m_endSpr2 = ButtonManager.GetKey(Keys.Escape);
            }

        }
        public override void Draw(TimeTracker gameTime)
        {
            // Short paths scroll at 200 units per second; longer ones at totalLength/30, so a
            // 9000-unit path moves at 300 per second and finishes in 30 seconds.
            if (totalLength < 6000)
                m_pos += gameTime.FractionOfSecond * 200;
            else
                m_pos += gameTime.FractionOfSecond * (totalLength / 30);
            if (m_pos > totalLength)
                m_pos = totalLength;
            float m_curr = m_pos;
            float zoom = SceneRenderer.GetCameraZoom();
            // Walks the segments, subtracting each full length until m_curr falls inside one, then
            // places the camera within that segment.
            for (int i = 1; i < m_positions.Count; i++)
            {
                float len = (m_positions[i] - m_positions[i - 1]).Length();
                if (len < m_curr)
                {
                    m_curr -= len;
                }
                else
                {
                    // X eases in and out with SmoothStep while Y moves linearly; Y is capped at
                    // 300.
                    float xx = MathHelper.SmoothStep(m_positions[i - 1].X, m_positions[i].X, m_curr / len);
                    float yy = MathHelper.Lerp(m_positions[i - 1].Y, m_positions[i].Y,
                                               m_curr / len);
                    yy = Math.Min(300, yy);
                    cam = new Vector2(xx, yy);
                    break;
                }
            }
            // With no path the camera stays at the origin at the current zoom, and the prompt
            // icons are scaled and offset by 1/zoom to keep the same screen size.
            if (m_positions.Count <= 1)
            {

                cam = new Vector2();
                SceneRenderer.MoveCamera(cam, 0, zoom);

                m_endSpr.WidthScale = 64 / zoom;
                m_endSpr.Position = SceneRenderer.GetCameraPosition() + new Vector2(-240, 120) / zoom;
                m_endSpr.Draw(gameTime);
                if (!m_isNetworked)
                {
                    m_endSpr2.WidthScale = 64 / zoom;
                    m_endSpr2.Position = SceneRenderer.GetCameraPosition() + new Vector2(-190, 180) / zoom;
                    m_endSpr2.Draw(gameTime);
                }
            }
            else
            {
               
                m_endSpr.WidthScale = 64;
                m_endSpr.Position = SceneRenderer.GetCameraPosition() + new Vector2(-240, 120);
                m_endSpr.Draw(gameTime);
                if (!m_isNetworked)
                {
                    m_endSpr2.WidthScale = 64;
                    m_endSpr2.Position = SceneRenderer.GetCameraPosition() + new Vector2(-190, 180);
                    m_endSpr2.Draw(gameTime);
                }
            }
            // The final camera move always uses zoom 1, after the icons have been placed.
            SceneRenderer.MoveCamera(cam, 0, 1);
            // Draws the text three times: default font in black, small font tinted by the flicker
            // value, and a half-transparent black shadow offset by (10, 10), at layers 101, 100
            // and 99.
            for (int i = 0; i < 3; i++)
            {
                fonts font = fonts.Default;
                Vector2 offset = new Vector2();
                float flick = TextDrawFlickerManager.GetVal();
                Color flicker = new Color(flick * i, flick * i, flick * i);
                if (i == 1)
                    font = fonts.Small;
                if (i == 2)
                {
                    font = fonts.Small;
                    offset = new Vector2(10, 10);
                    flicker = Color.Black;
                    flicker.A = 128;
                }
                // One player gets a score, distance or height line; with more players the name at
                // index Loser is printed as the winner.
                if (m_playerNames.Count == 1)
                {
                    if (m_options.CollectsScore)
                    {
                        SceneRenderer.DrawStringCentered(font, "Final Score " + height, SceneRenderer.GetCameraPosition() + offset, flicker, 100 + (1 - i));
                    }
                    else if (m_mode == GAME_MODES.FIELD_DASH || m_mode == GAME_MODES.HANGING_DASH || m_mode == GAME_MODES.HORIZ_BASIC_MIN)
                    {
                        SceneRenderer.DrawStringCentered(font, "Distance Reached " + height, SceneRenderer.GetCameraPosition() + offset, flicker, 100 + (1 - i));
                    }
                    else
                    {
                        SceneRenderer.DrawStringCentered(font, "Height Reached " + height, SceneRenderer.GetCameraPosition() + offset, flicker, 100 + (1 - i));
                    }
                    
                }
                else
                {
                    SceneRenderer.DrawStringCentered(font, m_playerNames[Loser] + " Wins", SceneRenderer.GetCameraPosition() + offset, flicker, new Vector2(.6f, .6f), 100 + (1 - i));
                }
                // The leading spaces leave room for the button icons drawn at the same offsets.
                SceneRenderer.DrawStringCentered(font, "        - Return to Menu", SceneRenderer.GetCameraPosition() + offset + new Vector2(0, 120), flicker, new Vector2(.75f, .75f), 100 + (1 - i));
                if (!m_isNetworked)
                {
                    SceneRenderer.DrawStringCentered(font, "     - Play Again", SceneRenderer.GetCameraPosition() + offset + new Vector2(0, 180), flicker, new Vector2(.75f, .75f), 100 + (1 - i));
                }
                else
                {
                    // For a non-host, timer2 starts at 0, so "Lobby not found" shows once five
                    // seconds pass after timer ends without a finished message.
                    if (timer + timer2 < -5000)
                    {
                        SceneRenderer.DrawStringCentered(font, "Lobby not found", SceneRenderer.GetCameraPosition() + offset + new Vector2(0, 180), flicker, new Vector2(.75f, .75f), 100 + (1 - i));
                    }
                    else
                    {
                        // Shows whole seconds left on both countdowns; the host starts at (10000 +
                        // 4000)/1000 = 14.
                        SceneRenderer.DrawStringCentered(font, "Returning to lobby in approx " + ((timer + timer2) / 1000), SceneRenderer.GetCameraPosition() + offset + new Vector2(0, 180), flicker, new Vector2(.75f, .75f), 100 + (1 - i));
                    }

                }
            }
        }
        /// <summary>
        /// Saves the final pose's body positions and rotations with the shown value under the
        /// mode's name.
        /// </summary>
        public void AddScore()
        {
            List<float> rots = new List<float>();
            List<Vector2> pos = new List<Vector2>();

            for (int i = 0; i < m_finalPose.m_phyObjs.Count; i++)
            {
                pos.Add(m_finalPose.m_phyObjs[i].Position);
                rots.Add(m_finalPose.m_phyObjs[i].Rotation);
            }

            string modeString = CommonComponents.GetModeString(m_mode);
            SaveManager.AddScore(modeString, m_shownHeight, rots, pos, RoundOptions.IsSpaceOrStorm);
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // m_iCountUp only accumulates here.
            m_iCountUp += gameTime.ElapsedMilli;

            // The networked exit needs the finished flag and the second countdown to be spent. It
            // pops this screen and the one below it, passing Loser + 1 as text, and opens the
            // lobby if no screen is left.
            if (m_done && m_isNetworked && timer2 <= 0)
            {
                ScreenStorage.PopScreen("");
                ScreenStorage.PopScreen((Loser + 1).ToString());
                if (ScreenStorage.ScreenCount() == 0)
                {
                    new Menus.LobbyScreen(m_host, m_playerCount, m_pubServer, m_lobbyID);
                }
            }
            else if (ControlManager.PressedButton(0, SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]) || ControlManager.PressedButton(1, SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]) || ControlManager.PressedButton(2, SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]) || ControlManager.PressedButton(3, SaveManager.ButtonsUsed[(int)MENUCONTROLMAP.CHECK_MARK]) || ControlManager.KeyPressed(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]))
            {
                // Confirm on pads 0 to 3 or the confirm key also pops twice; single-player runs
                // are saved first. A networked player who reaches an empty stack leaves the Steam
                // lobby after the menu opens.
                ScreenStorage.PopScreen("");
                ScreenStorage.PopScreen((Loser + 1).ToString());
                if (m_playerNames.Count == 1)
                {
                    AddScore();
                }
                if (ScreenStorage.ScreenCount() == 0)
                {
                    new Menus.TopMenu();
                    if (m_isNetworked)
                    {
                        Lobbies.LeaveLobby(m_lobbyID);
                    }
                }
            }
            if (!m_isNetworked)
            {
                if (ControlManager.PressedButton(0, Buttons.Back) || ControlManager.PressedButton(1, Buttons.Back) || ControlManager.PressedButton(2, Buttons.Back) || ControlManager.PressedButton(3, Buttons.Back) || ControlManager.KeyPressed(Keys.Escape))
                {
                    if (m_playerNames.Count == 1)
                    {
                        AddScore();
                    }
                    // Only local games offer Back or Escape; the "Restart" string is what
                    // CustomLevel's OnRegainFocus rebuilds the level on.
                    ScreenStorage.PopScreen("Restart");
                }
            }
        }
        /// <summary>
        /// Writes a single FINISHED_SCENE byte and sends it reliably to each listed player id.
        /// </summary>
        public void SendDoneMessage()
        {
            P2PNetworking.ReadySending();
            byte msg = (byte)NETWORK_MESSAGES.FINISHED_SCENE;
            P2PNetworking.Write(msg);
            for (int i = 0; i < m_allPlayerIds.Count; i++)
            {
                P2PNetworking.SendPacket(Steamworks.EP2PSend.k_EP2PSendReliable, m_allPlayerIds[i]);
            }
        }
        /// <summary>
        /// Only networked games count down and read packets; local games wait for input alone.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (m_isNetworked)
            {
                if (timer > 0)
                    timer -= gameTime.ElapsedMilli;
                if (timer <= 0)
                    timer2 -= gameTime.ElapsedMilli;
                // m_done guards the broadcast so the host sends it once, when its first countdown
                // ends.
                if (m_host && timer <= 0 && m_done == false)
                {
                    m_done = true;
                    SendDoneMessage();
                }

                while (P2PNetworking.GetNetworkPacket())
                {
                    byte message = P2PNetworking.GetByte();

                    // Only odd message bytes are tested for the LAST_PACKET bits; any other packet
                    // is read and dropped.
                    if (message % 2 == 1)
                    {
                        if ((message & (byte)NETWORK_MESSAGES.LAST_PACKET) == (byte)NETWORK_MESSAGES.LAST_PACKET)
                        {
                            m_done = true;
                            // Returns at once, leaving any further packets to be read next frame.
                            return;
                        }
                    }
                }
            }
        }
    }
}
