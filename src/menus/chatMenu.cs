/*
 * Shows a two-level menu of canned chat phrases and sends the chosen phrase to a Steam lobby,
 * while keeping the last nine received messages for display. ChatOption forms a tree: the root
 * holds three categories, each with its phrases. HandleInput highlights items under the cursor and
 * runs their actions on left click; SelTopLevel opens or closes a category's phrase items, and
 * SelSecondLevel encodes the highlighted phrase and sends it. Received text arrives through
 * GetMessage and is drawn newest-first by Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using System.Text;
using MusicPlayer;
using MathTools;
using Renderer;

namespace menus
{
    /// <summary>
    /// Node of the phrase tree: a label plus any number of child options.
    /// </summary>
    public class ChatOption
    {
        string m_Text;
        List<ChatOption> m_subOptions;
        public ChatOption(string opt)
        {
            m_Text = opt;
            m_subOptions = new List<ChatOption>();
        }
        public void AddOption(ChatOption o)
        {
            m_subOptions.Add(o);
        }
        public string Text
        {
            get { return m_Text; }
        }
        public List<ChatOption> SubOptions
        {
            get { return m_subOptions; }
        }
    }

    public class ChatMenu
    {
        ChatOption m_chat;
        /// <summary>
        /// Index of the open category, or -1 when no phrase list is shown.
        /// </summary>
        int m_selectedOption;
        List<TextMenuItem> m_menuItems;
        /// <summary>
        /// Phrase items for the open category; empty when none is open.
        /// </summary>
        List<TextMenuItem> m_menuItems2;
        ulong m_lobbyID;
        List<string> m_chatList;

        public ChatMenu(ulong lobbyID)
        {
            m_chatList = new List<string>();

            m_lobbyID = lobbyID;
            m_selectedOption = -1;

            ChatOption respond = new ChatOption("Respond");
            respond.AddOption(new ChatOption("Yes"));
            respond.AddOption(new ChatOption("No"));
            respond.AddOption(new ChatOption("Thanks"));
            respond.AddOption(new ChatOption("Congratulations"));
            respond.AddOption(new ChatOption("Dongle!"));

            ChatOption request = new ChatOption("Request");
            request.AddOption(new ChatOption("Space"));
            request.AddOption(new ChatOption("Normal Gravity"));
            request.AddOption(new ChatOption("Storm"));
            request.AddOption(new ChatOption("Change Level"));
            request.AddOption(new ChatOption("Change Timer"));
            request.AddOption(new ChatOption("Change Spawn"));

            ChatOption converse = new ChatOption("Converse");
            converse.AddOption(new ChatOption("Hello!"));
            converse.AddOption(new ChatOption("Ready!"));
            converse.AddOption(new ChatOption("Not Ready"));
            converse.AddOption(new ChatOption("Waiting for Player"));
            converse.AddOption(new ChatOption("Hello?"));
            converse.AddOption(new ChatOption("Ready?"));
           

            m_chat = new ChatOption("Chat:");
            m_chat.AddOption(converse);
            m_chat.AddOption(request);
            m_chat.AddOption(respond);

            m_menuItems = new List<TextMenuItem>();
            m_menuItems2 = new List<TextMenuItem>();
            for (int i = 0; i < m_chat.SubOptions.Count; ++i)
            {
                // Category items sit in a row at x = 30, 190 and 350, y = -100.
                m_menuItems.Add(new TextMenuItem(m_chat.SubOptions[i].Text, new Vector2(30 + i*160, -100), true, .4f, SelTopLevel, false));
            }

        }

        /// <summary>
        /// Acts on the highlighted category under the cursor. Clicking a new category rebuilds the
        /// phrase list, and clicking the open one again closes it.
        /// </summary>
        public void SelTopLevel()
        {
            for (int i = 0; i < m_menuItems.Count; ++i )
            {
                if (m_menuItems[i].Highlight && m_menuItems[i].IsTouching(ControlManager.CursorPositionCamera()))
                {
                    if (m_selectedOption != i)
                    {
                        m_selectedOption = i;
                        m_menuItems2 = new List<TextMenuItem>();
                        for(int j = 0; j < m_chat.SubOptions[m_selectedOption].SubOptions.Count; ++j)
                        {
                            // Phrases fill two columns at x = 90 and 340 with rows 40 apart; the
                            // fourth phrase (j = 3) lands at (340, -10).
                            m_menuItems2.Add(new TextMenuItem(m_chat.SubOptions[m_selectedOption].SubOptions[j].Text, new Vector2(90 + j%2 * 250, -50 + j/2 * 40), true, .4f, SelSecondLevel, false));
                        }
                    }
                    else
                    {
                        m_selectedOption = -1;
                        m_menuItems2.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text of the highlighted phrase, or an empty string if none is highlighted. If
        /// several were highlighted, the last one wins.
        /// </summary>
        public void SelSecondLevel()
        {
            string message = "";
            for (int i = 0; i < m_menuItems2.Count; ++i)
            {
                if (m_menuItems2[i].Highlight)
                {
                    message = m_chat.SubOptions[m_selectedOption].SubOptions[i].Text;
                }
            }

            // Message layout: one length byte, then each char as its two bytes in the machine's
            // byte order. On a little-endian machine "Yes" becomes 7 bytes: 3, 'Y', 0, 'e', 0,
            // 's', 0.
            byte[] bytes = new byte[message.Length*2 + 1];
            bytes[0] = (byte)message.Length;
            for (int i = 0; i < message.Length; ++i)
            {
                byte[] c = BitConverter.GetBytes(message[i]);
                for (int j = 0; j < c.Length; ++j)
                {
                    bytes[1 + i*2 + j] = c[j];
                }
            }

            // The menu is closed before sending, so the phrase list disappears whatever the send
            // returns.
            m_selectedOption = -1;
            m_menuItems2.Clear();
            SteamMatchmaking.SendLobbyChatMsg(new CSteamID(m_lobbyID), bytes, 1 + message.Length * 2);
        }

        /// <summary>
        /// Keeps at most nine messages; the tenth pushes out the oldest.
        /// </summary>
        public void GetMessage(string s)
        {
            m_chatList.Add(s);
            if (m_chatList.Count > 9)
            {
                m_chatList.RemoveAt(0);
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_menuItems.Count; ++i)
            {
                m_menuItems[i].Draw(gameTime);
            }

            for (int i = 0; i < m_menuItems2.Count; ++i)
            {
                m_menuItems2[i].Draw(gameTime);
            }

            int offset = 0;
            // Newest message is drawn at y = 220 and each older one 20 units higher, so the ninth
            // sits at y = 60.
            for (int i = m_chatList.Count - 1; i >= 0; --i )
            {
                SceneRenderer.DrawString(fonts.gameFont, m_chatList[i], new Vector2(60, 220 - 20*offset), Color.Black, new Vector2(.5f), 10000);
                offset++;
            }
            
        }

        public void Update(TimeTracker gameTime)
        {
            
        }

        /// <summary>
        /// Highlight must be set before Action runs, because SelTopLevel and SelSecondLevel pick
        /// their item by its Highlight flag.
        /// </summary>
        public void HandleInput(TimeTracker gameTime)
        {
            Vector2 cursorPos = ControlManager.CursorPositionCamera();
            for (int i = 0; i < m_menuItems.Count; ++i )
            {
                if (m_menuItems[i].IsTouching(cursorPos))
                {
                    m_menuItems[i].Highlight = true;
                    if (ControlManager.PressedLeftClick())
                    {
                        m_menuItems[i].Action();
                    }
                }
                else if (m_selectedOption != i)
                {
                    m_menuItems[i].Highlight = false;
                }
            }
            for (int i = 0; i < m_menuItems2.Count; ++i)
            {
                if (m_menuItems2[i].IsTouching(cursorPos))
                {
                    m_menuItems2[i].Highlight = true;
                    if (ControlManager.PressedLeftClick())
                    {
                        // The action clears the phrase list, so the loop ends at once instead of
                        // continuing over it.
                        m_menuItems2[i].Action();
                        return;
                    }
                }
                else
                {
                    m_menuItems2[i].Highlight = false;
                }
            }
            
        }
    }

    
}
