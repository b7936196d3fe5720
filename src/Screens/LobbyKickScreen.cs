/*
 * Lists the lobby's players by their Steam persona names so one can be picked to kick, followed by
 * a Cancel entry. Picking a player sends a kick message through the lobby chat and closes the
 * screen, while Cancel only closes it. Menu options are added in the same order as the ID list.
 * That lets the menu's cursor index be used directly as an index into that list.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Steamworks;
using System.Text;

namespace Screens
{
    namespace Menus
    {
        public class LobbyKickScreen : Screen
        {
            menus.MenuContainer m_menu;
            menus.SceneBackdrop m_backdrop;
            /// <summary>
            /// Kept in the same order as the player options in m_menu, because Kick indexes it by
            /// cursor position.
            /// </summary>
            List<UInt64> m_playerIDs;
            UInt64 m_lobbyID;
            public LobbyKickScreen(List<UInt64> playerIDs, UInt64 lobbyID) :
                base(false, false, false)
            {
                m_lobbyID = lobbyID;
                m_playerIDs = playerIDs;
                m_backdrop = new menus.SceneBackdrop();
                m_menu = new menus.MenuContainer(true);
                for (int i = 0; i < playerIDs.Count; i++)
                {
                    m_menu.AddOption(SteamFriends.GetFriendPersonaName(new CSteamID(playerIDs[i])),
                        SelectAction, Kick, new List<string>());
                    
                }
                // Cancel is added after the players, so its index equals playerIDs.Count. It is
                // bound to GoBack rather than Kick, so that index is never used on m_playerIDs.
                m_menu.AddOption("Cancel", SelectAction, GoBack, new List<string>());
                SelectAction();
            }

            public void Kick()
            {
                SendKick(m_playerIDs[m_menu.FullCursorIndex]);
                GoBack();
            }

            public void SelectAction()
            {
            }

            public void UseAction()
            {

            }

            public void GoBack()
            {
                ScreenStorage.PopScreen("");
            }

            public override void Draw(GameComponents.TimeTracker gameTime)
            {
                m_backdrop.Draw(gameTime);
                m_menu.Draw(gameTime);
            }

            public override void HandleInput(GameComponents.TimeTracker gameTime)
            {
                m_menu.HandleInput(gameTime);
            }

            public override void Update(GameComponents.TimeTracker gameTime)
            {
                m_backdrop.Update(gameTime);
                m_menu.Update(gameTime);
            }
            public void SendKick(UInt64 playerToKick)
            {
                string message = "kick";
                // Layout is one length byte, two bytes per character, then the 8-byte player ID.
                // For "kick" that is 1 + 8 + 8 = 17 bytes, the same count passed to
                // SendLobbyChatMsg.
                byte[] arrayToSend = new byte[message.Length * 2 + 1 + 8];
                arrayToSend[0] = (byte)message.Length;
                for (int i = 0; i < message.Length; i++)
                {
                    // GetBytes on a char yields two bytes in the machine's byte order.
                    byte[] bytes = BitConverter.GetBytes(message[i]);
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        arrayToSend[1 + i * 2 + j] = bytes[j];
                    }
                }
                byte[] bytes2 = BitConverter.GetBytes(playerToKick);
                for (int j = 0; j < 8; j++)
                {
                    arrayToSend[1 + message.Length * 2 + j] = bytes2[j];
                }

                SteamMatchmaking.SendLobbyChatMsg(new CSteamID(m_lobbyID),arrayToSend,1 + message.Length * 2 + 8);
            }
        }
    }
}
