/*
 * Waits for the other players in a networked field session to report ready, then tells them to
 * start and closes itself. Each Update drops players who have left the field, takes the host role
 * if this client now owns the field, and drains incoming packets. It then sends the start signal
 * once every remaining player has replied or the countdown runs out. m_players and
 * m_playerResponses are parallel lists and must keep the same length and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steam;
using Steamworks;
using Renderer;
using Microsoft.Xna.Framework;

namespace Screens
{
    public class FieldPrepScreen : Screen
    {
        /// <summary>
        /// One flag per entry in m_players at the same index; it is set true when that player's
        /// ready reply reaches the host.
        /// </summary>
        private List<bool> m_playerResponses;
        private List<ulong> m_players;
        private bool m_bHost;
        private ulong m_selfID;

        private FieldScreen m_field;
        private int m_timeOut;

        public FieldPrepScreen(bool host, List<ulong> playersToWaitFor, ulong myID, FieldScreen field)
            : base(false, true, false)
        {
            m_timeOut = 60000;
            m_field = field;
            m_selfID = myID;
            m_bHost = host;
            m_players = playersToWaitFor;
            m_playerResponses = new List<bool>();
            for (int i = 0; i < playersToWaitFor.Count; i++)
            {
                m_playerResponses.Add(false);
            }
        }
        public override void Draw(TimeTracker gameTime)
        {
        }
        public override void HandleInput(TimeTracker gameTime)
        {

        }
        public override void Update(TimeTracker gameTime)
        {
            // Walks backwards so RemoveAt does not shift entries not yet checked, and removes from
            // both lists together to keep their indices aligned.
            for (int j = m_players.Count - 1; j >= 0; j--)
            {
                if (!m_field.m_allPlayerIDs.Contains(m_players[j]))
                {
                    m_players.RemoveAt(j);
                    m_playerResponses.RemoveAt(j);
                }
            }
            // A client that inherits ownership becomes host with at most 5000 ms left: 42000
            // remaining drops to 5000, while 3000 stays 3000.
            if (m_field.m_ownerID == m_selfID && !m_bHost)
            {
                if (m_timeOut > 5000)
                {
                    m_timeOut = 5000;
                }
                m_bHost = true; // give the player control if they are left with control
            }
            m_timeOut -= gameTime.ElapsedMilli;
            while (P2PNetworking.GetNetworkPacket())
            {
                if (m_players.Contains(P2PNetworking.Sender.m_SteamID))
                {
                    byte status = P2PNetworking.GetByte();
                    // Bit 1 marks a status byte; bit 32 is a ready reply, counted only by the
                    // host, and bit 64 means start, which closes this screen at once.
                    if ((status & 1) == 1)
                    {
                        if ((status & 32) == 32 && m_bHost)
                        {
                            m_playerResponses[m_players.IndexOf(P2PNetworking.Sender.m_SteamID)] = true;
                        }
                        else if ((status & 64) == 64)
                        {
                            ScreenStorage.PopScreen("");
                            return;
                        }
                    }
                }
            }
            // With no players left the loop never runs, doPlay stays true and the start signal
            // goes out immediately.
            bool doPlay = true;
            for (int i = 0; i < m_playerResponses.Count; i++)
            {
                if (!m_playerResponses[i])
                {
                    doPlay = false;
                }
            }
            if (doPlay || m_timeOut <= 0)
            {
                P2PNetworking.ReadySending();
                // 65 is bits 1 and 64, the combination the receive loop above treats as start.
                byte status = 65;
                P2PNetworking.Write(status);
                for (int i = 0; i < m_players.Count; i++)
                {
                    if (m_players[i] != m_selfID)
                    {
                        P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, m_players[i]);
                    }
                }
                ScreenStorage.PopScreen("");
            }
        }
    }
}
