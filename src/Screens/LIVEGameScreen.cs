/*
 * Drives the online menu: a four-item list for finding, creating or leaving games, and a browse
 * mode that lists found sessions. Input switches between these modes through isBrowsingServers and
 * isCreatingServer, and Draw renders whichever is active. Finding a session, creating one, or
 * accepting an invitation all go through NetworkHandler and, on success, replace this screen with
 * a lobby screen. Update pumps the network every frame, which is also where an accepted invitation
 * is noticed.
 */
namespace Screens
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    using Renderer;

    using System;
    using System.Linq;


    using GameComponents;
    using GameplayComponents;

    public class LIVEGameScreen: Screen
    {
        SpriteInstance bg;

        /// <summary>
        /// Set by FindGame when at least one session was found; switches both input and drawing to
        /// the session list.
        /// </summary>
        bool isBrowsingServers;
        /// <summary>
        /// Set while a session is being created, which blocks all input handling here.
        /// </summary>
        bool isCreatingServer;

        int index1, index2;
        List<String> text;
        /// <summary>
        /// Parallel lists with text: entry n of each belongs to menu item n, so AddMenuItem must be
        /// the only way items are added.
        /// </summary>
        List<Action> actions, highlightActions;
        List<SpriteInstance> menuMarker;
        /// <summary>
        /// Index of the highlighted menu item; it wraps around at both ends.
        /// </summary>
        int cursor;
        /// <summary>
        /// One row sprite and one connection-quality marker per found session, indexed like the
        /// session list in NetworkHandler.
        /// </summary>
        List<SpriteInstance> joinSprites, connectionSprites;
        List<String> joinTexts;
        /// <summary>
        /// Extra lines drawn beside the menu; FindGame fills it when no session is found.
        /// </summary>
        List<String> descriptions;

        public void AddMenuItem(String title, Action doAction, Action highlightAction) {
            text.Add(title);
            actions.Add(doAction);
            highlightActions.Add(highlightAction);
        }

        public LIVEGameScreen()
            : base(false, false, false)
        {
            text = new List<string>();
            actions = new List<Action>();
            highlightActions = new List<Action>();
            isBrowsingServers = false;
            isCreatingServer = false;

            bg = TextureContainer.GetSprite("images/menuBg", SceneRenderer.GetCameraPosition(), 0);
            bg.FlatColor = true;

            AddMenuItem("Find Game", FindGame, null);
            AddMenuItem("Create Game", CreateGame, null);
            AddMenuItem("Create Invite-Only Game", CreatePrivateGame, null);
            AddMenuItem("Return to Menu", Cancel, null);

            menuMarker = new List<SpriteInstance>();
            for (int i = 0; i < text.Count; i++)
            {
                // One sliding marker per menu item, spaced 55 units apart like the item text.
                menuMarker.Add(TextureContainer.GetSprite("images/menuMarker", new Vector2(0), 1));
                menuMarker[i].Position = -SceneRenderer.GetScreenDim() / 2 + new Vector2(-1000, 300 + i * 55);
            }

            index1 = 0;
            index2 = 0;
            descriptions = new List<string>();
        }

        public override void Draw(TimeTracker gameTime)
        {
            bg.Draw(gameTime);


            // Three passes over the same text: pass 0 is a half-transparent black shadow offset by
            // 6,6, pass 1 the normal text, pass 2 a bold black outline layer; the layer rises with
            // the pass.
            for (int i = 0; i < 3; i++)
            {
                Vector2 offset = new Vector2(0, 0);

                Color textColor = Color.White;
                float flickerVal = TextDrawFlickerManager.GetVal();
                Color selectedColor = new Color(flickerVal, flickerVal, flickerVal);
                fonts font = fonts.Menu;
                if (i == 2)
                {
                    textColor = Color.Black;
                    selectedColor = textColor;
                    font = fonts.MenuBold;
                }
                if (i == 0)
                {
                    textColor = Color.Black;
                    textColor.A = 128;
                    selectedColor = textColor;
                    offset = new Vector2(6, 6);
                }

                SceneRenderer.DrawStringCentered(font, "MOUNT YOUR FRIENDS", new Vector2(0, -220) + offset, selectedColor, new Vector2(1.25f, 1.25f), 100 + i);
                SceneRenderer.DrawStringCentered(font, "A SIMULATED SPORTSLIKE EXPERIENCE", new Vector2(180, -160) + offset, selectedColor, new Vector2(.5f, .5f), 100 + i);

                if (!isBrowsingServers)
                {
                    for (int a = 0; a < text.Count; a++)
                    {
                        // Menu items get no shadow pass; in pass 1 unselected items are grey and
                        // the selected one flickers.
                        if (i != 0)
                        {
                            Color c = textColor;
                            if (a == cursor)
                            {
                                c = selectedColor;
                            }
                            else if (i == 1)
                            {
                                c = new Color(.6f, .6f, .6f);
                            }
                            SceneRenderer.DrawString(font, text[a], new Vector2(-560, -90 + a * 55) + offset, c, new Vector2(.85f, .85f), 100 + i);
                        }
                    }
                    for (int a = 0; a < descriptions.Count; a++)
                    {
                        if (i != 0)
                        {
                            SceneRenderer.DrawStringCentered(font, descriptions[a], new Vector2(280, -70 + a * 30) + offset, selectedColor, new Vector2(.5f, .5f), 100 + i);
                        }
                    }
                }

            }

            if (!isBrowsingServers)
            {
                for (int i = 0; i < menuMarker.Count; i++)
                {
                    // The selected marker slides right at 3000 units per second until it stops at
                    // X = -270, provided a menu controller is active; the others slide back to
                    // -1000.
                    if (i == cursor)
                    {
                        if (ControlManager.ActiveMenuIndex >= 0)
                        {
                            menuMarker[i].Position += new Vector2(3000f * gameTime.FractionOfSecond, 0);
                            if (menuMarker[i].Position.X > -270)
                            {
                                menuMarker[i].Position = new Vector2(-270, menuMarker[i].Position.Y);
                            }
                        }
                    }
                    else
                    {
                        menuMarker[i].Position -= new Vector2(3000f * gameTime.FractionOfSecond, 0);
                        if (menuMarker[i].Position.X < -1000)
                        {
                            menuMarker[i].Position = new Vector2(-1000, menuMarker[i].Position.Y);
                        }
                    }
                    menuMarker[i].Draw(gameTime);
                }
            }

            if (isBrowsingServers)
            {
                // Scrolls so the selected row always sits at Y = 30, e.g. index2 = 3 puts row 0 at
                // -120 and row 3 at 30; rows outside -150..250 are not drawn.
                float posY = -index2 * 50 + 30;
                for (int i = 0; i < joinSprites.Count; i++)
                {
                    joinSprites[i].Position = new Vector2(0, posY + i * 50);
                    if (joinSprites[i].Position.Y > -150 && joinSprites[i].Position.Y < 250)
                    {
                        float scale = .5f;
                        if (i == index2)
                        {
                            scale = .8f;
                        }
                        joinSprites[i].WidthScale = joinSprites[i].GetSpriteImage().Width * scale;
                        joinSprites[i].Draw(gameTime);

                        // Each host name is drawn twice: black bold at layer 100, then grey
                        // regular at layer 99; only the selected row flickers.
                        for (int a = 0; a < 2; a++)
                        {
                            Color textColor = new Color(.6f * a, .6f * a, .6f * a);
                            fonts font = fonts.MenuBold;
                            if (i == index2)
                            {
                                textColor = new Color(TextDrawFlickerManager.GetVal() * a * Vector3.One);
                            }
                            if (a == 1)
                            {
                                font = fonts.Menu;
                            }
                            SceneRenderer.DrawStringCentered(font, joinTexts[i], joinSprites[i].Position, textColor, new Vector2(scale, scale), 100 - a);
                        }
                    }

                    connectionSprites[i].WidthScale = 35;
                    connectionSprites[i].Position = joinSprites[i].Position + new Vector2(-300, 0);

                    Vector3 min = Color.Red.ToVector3();
                    Vector3 max = Color.Lime.ToVector3();
                    // Round trip scaled so 500 ms or more gives 1; the colour mixes from lime at 0
                    // ms to red at 500 ms, e.g. 250 ms gives an even mix, and -1 (no data) shows
                    // grey.
                    float incr = Math.Min(1.0f, GameplayComponents.NetworkHandler.SessionSpeed(i) / 500.0f);

                    if (incr < 0)
                    {
                        connectionSprites[i].Color = Color.Gray;
                    }
                    else
                        connectionSprites[i].Color = new Color(min * incr + max * (1.0f - incr));
                    connectionSprites[i].Draw(gameTime);
                }
            }
        }


        public override void HandleInput(TimeTracker gameTime)
        {
            // Menu input only applies while neither creating nor browsing.
            if (!isCreatingServer && !isBrowsingServers)
            {
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
                {
                    cursor++;
                    if (cursor >= text.Count)
                    {
                        cursor = 0;
                    }
                    // Optional callback run when the cursor lands on an item; all items here pass
                    // null.
                    if (highlightActions[cursor] != null)
                    {
                        highlightActions[cursor]();
                    }

                }
                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
                {
                    cursor--;
                    if (cursor < 0)
                    {
                        cursor = text.Count - 1;
                    }
                    if (highlightActions[cursor] != null)
                    {
                        highlightActions[cursor]();
                    }

                }

                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    actions[cursor]();
                }
            }

            else if (isBrowsingServers)
            {
                // B leaves browse mode back to the menu without touching the found sessions.
                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    isBrowsingServers = false;
                    return;
                }

                // Browse mode is only entered with at least one session, so the wrap below never
                // sets index2 to -1.
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
                {
                    index2++;
                    if (index2 >= joinSprites.Count)
                    {
                        index2 = 0;
                    }
                }
                else if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
                {
                    index2--;
                    if (index2 < 0)
                    {
                        index2 = joinSprites.Count - 1;
                    }
                }

                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    // Joining uses the same index as the row, since both lists come from the same
                    // poll.
                    if (NetworkHandler.JoinSession(index2))
                    {
                        ScreenStorage.PopScreen("");
                        new LIVELobby(-1);
                        return;

                    }
                    else
                    {
                        new GenericErrScreen(ControlManager.ActiveMenuIndex, "Unable to join server");
                        return;
                    }
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Sign-in is forced while this screen is up; an accepted invitation goes straight to
            // the lobby from any mode.
            NetworkHandler.Update(gameTime, true);
            if (NetworkHandler.IsInvited() && NetworkHandler.JoinInvitedSession())
            {
                ScreenStorage.PopScreen("");
                new LIVELobby(-1);
            }
        }

        /// <summary>
        /// Polls synchronously and rebuilds the row lists; with no sessions it shows a message and
        /// stays in menu mode.
        /// </summary>
        public void FindGame()
        {
            NetworkHandler.PollAvailableSessions();
            int numSessions = NetworkHandler.NumAvailableSessions();

            joinSprites = new List<SpriteInstance>();
            connectionSprites = new List<SpriteInstance>();
            joinTexts = new List<String>();
            for (int i = 0; i < numSessions; i++)
            {
                joinSprites.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(0), 100));
                joinSprites.Last().FlatColor = true;
                // Row backgrounds are invisible, so only the host name text shows.
                joinSprites.Last().Alpha = 0;

                connectionSprites.Add(TextureContainer.GetSprite("images/whitesquare", new Vector2(0), 140));
                connectionSprites.Last().FlatColor = true;
                connectionSprites.Last().Color = Color.Gray;

                joinTexts.Add(NetworkHandler.GetServerHostName(i));
            }

            if (numSessions == 0)
            {
                descriptions = new List<string>();
                descriptions.Add("No Servers Found");
                return;
            }
            index2 = 0;
            isBrowsingServers = true;
        }
        public void CreateGame()
        {
            CreateGameInner(false);
        }
        public void CreatePrivateGame()
        {
            CreateGameInner(true);
        }

        /// <summary>
        /// On success this screen is replaced and the flag is left set; on failure an error screen
        /// is opened and menu input is re-enabled.
        /// </summary>
        public void CreateGameInner(bool isPrivate)
        {
            isCreatingServer = true;

            bool success = false;
            if (isPrivate)
                success = NetworkHandler.CreatePrivateSession();
            else
                success = NetworkHandler.CreateSession();

            if (success)
            {
                ScreenStorage.PopScreen("");
                new LIVELobby(-1);
                return;
            }
            else
                new GenericErrScreen(ControlManager.ActiveMenuIndex, "Unable to create server");

            isCreatingServer = false;
        }
        public void Cancel()
        {
            ScreenStorage.PopScreen("");
            new IntroScreen();
        }
    }
}
