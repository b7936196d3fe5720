/*
 * Shows the Steam IDs of a lobby's members, accepts incoming P2P sessions, sends a 10-byte test
 * packet to every member when A is pressed, and shows the bytes of one received packet per frame.
 * Status messages and received bytes share one text line drawn above the ID list.
 */
using System.Collections.Generic;
using Steamworks;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
    public class ChatSample : Screen
    {
        /// <summary>
        /// Snapshot of the lobby's members taken in the constructor; members who join or leave
        /// later are not picked up.
        /// </summary>
        List<CSteamID> m_players;

        /// <summary>
        /// Held in a field so the P2P session callback stays registered while the screen exists.
        /// </summary>
        Callback<P2PSessionRequest_t> m_sessionReq;
        string m_text;

        public ChatSample(ulong lobby) : base(false, false, false) 
        {
            m_text = "";


            m_players = new List<CSteamID>();
            
            int numLob = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(lobby));
            for (int i = 0; i < numLob; i++)
            {
                CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(lobby), i);
                m_players.Add(id);
            }
            m_sessionReq = new Callback<P2PSessionRequest_t>(SessionRequestResponse);
        }

        /// <summary>
        /// Accepts a session from any user who asks and only reports the result in the status text.
        /// </summary>
        void SessionRequestResponse(P2PSessionRequest_t req)
        {
            if (SteamNetworking.AcceptP2PSessionWithUser(req.m_steamIDRemote))
            {
                m_text = "accepted session";
            }
            else
            {
                m_text = "session failed";
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_players.Count; i++)
            {
                SceneRenderer.DrawString(fonts.DefaultFont, m_players[i].m_SteamID.ToString(), new Vector2(-200, -200 + i * 40), Color.Black, 100f);
            }
            SceneRenderer.DrawString(fonts.DefaultFont, m_text, new Vector2(-200, -300), Color.Black, 100f);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.KeyPressed(Keys.Escape))
            {
                ScreenStorage.PopScreen("");
            }

            if (ControlManager.KeyPressed(Keys.A))
            {
                // Each byte is its index plus times, so with times at 3 the packet is 3, 4, …, 12;
                // the byte cast wraps values past 255.
                byte[] packet = new byte[10];

                for (int i = 0; i < 10; i++)
                {
                    packet[i] = (byte)(i + times);
                }
                times++;
                for (int i = 0; i < m_players.Count; i++)
                {
                    // The same packet goes to every lobby member in the list, sent reliably.
                    SteamNetworking.SendP2PPacket(m_players[i], packet, 10, EP2PSend.k_EP2PSendReliable);
                }
            }
        }

        /// <summary>
        /// Reads at most one packet per frame; the 1000-byte buffer is replaced by a larger one
        /// when the waiting packet needs more room.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            uint size;
            uint size2;

            byte[] bytes = new byte[1000];
            if (SteamNetworking.IsP2PPacketAvailable(out size))
            {
                if (size > bytes.Length)
                {
                    bytes = new byte[size];
                }
                m_text = "bbb";
                CSteamID id;
                bool gotPacket = SteamNetworking.ReadP2PPacket(bytes, (uint)bytes.Length, out size2, out id);
                if (gotPacket)
                {
                    m_text = "aaa";
                    // The text is reset to "aaa" and then each received byte is appended after a
                    // comma, up to size2 or the buffer's length, whichever is smaller.
                    for (int i = 0; i < size2 && i < bytes.Length; i++)
                    {
                        m_text += ", " + bytes[i];
                    }
                }
            }
        }

        /// <summary>
        /// Static, so the packet pattern keeps moving forward across ChatSample instances.
        /// </summary>
        static int times = 0;
    }
}
