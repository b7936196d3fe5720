// Online jobs (J19-J23) through the game's own menus and Steam code. The test process is one
// peer; the other is the real game (TormeBex.dll) started as a child process under its own Xvfb,
// with its own identity and working folder, both meeting in a private Steam stand-in folder. The
// child is steered by StartupHook below: lines on its stdin are key presses, and it reports its
// top screen and lobby chat on stdout.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens.Menus;
using Steamworks;
using static GameFixture;

[Collection("Game")]
public class OnlineJobTests : IDisposable
{
    readonly GameFixture m_game;
    readonly string m_dir;
    readonly bool m_wasConnected;
    Process m_peer;
    readonly List<string> m_peerOut = new List<string>();

    public OnlineJobTests(GameFixture game)
    {
        m_game = game;
        m_dir = Path.Combine(Path.GetTempPath(), "onlinejobs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        m_wasConnected = Steam.Manager.IsConnectedSteam;
        Environment.SetEnvironmentVariable("STEAMSTUB_DIR", Path.Combine(m_dir, "shared"));
        Environment.SetEnvironmentVariable("STEAMSTUB_ID", "5001");
        Environment.SetEnvironmentVariable("STEAMSTUB_NAME", "Tester");
        m_game.Run(() =>
        {
            Steam.Manager.ShutDown();
            Steam.Manager.Init();
        });
        Assert.True(Steam.Manager.IsConnectedSteam);
    }

    public void Dispose()
    {
        if (m_peer != null)
        {
            try { m_peer.Kill(true); } catch (InvalidOperationException) { }
            m_peer.WaitForExit(5000);
            m_peer.Dispose();
        }
        m_game.Run(() =>
        {
            while (ScreenStorage.ScreenCount() > 0)
                ScreenStorage.PopScreen("");
            Steam.Manager.ShutDown();
            Environment.SetEnvironmentVariable("STEAMSTUB_DIR", null);
            Environment.SetEnvironmentVariable("STEAMSTUB_ID", null);
            Environment.SetEnvironmentVariable("STEAMSTUB_NAME", null);
            if (m_wasConnected)
                Steam.Manager.Init();
        });
        try { Directory.Delete(m_dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }

    /// <summary>
    /// Starts the other peer: the game in its own folder (with the data files it reads), its
    /// own display and Steam identity 5002 "Peer", at its main menu.
    /// </summary>
    void StartPeer()
    {
        string bin = AppContext.BaseDirectory;
        string cwd = Path.Combine(m_dir, "peer");
        Directory.CreateDirectory(cwd);
        foreach (string f in Directory.GetFiles(bin, "*.txt").Concat(Directory.GetFiles(bin, "*.mod")))
            File.Copy(f, Path.Combine(cwd, Path.GetFileName(f)));
        foreach (string d in new[] { "custom_heads", "custom_bodies" })
            Directory.CreateDirectory(Path.Combine(cwd, d));
        ProcessStartInfo psi = new ProcessStartInfo("xvfb-run", "-a dotnet \"" + Path.Combine(bin, "TormeBex.dll") + "\"");
        psi.WorkingDirectory = cwd;
        psi.UseShellExecute = false;
        psi.RedirectStandardInput = true;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location;
        psi.Environment["ONLINE_PEER"] = "1";
        psi.Environment["ALSOFT_DRIVERS"] = "null";
        psi.Environment["STEAMSTUB_DIR"] = Path.Combine(m_dir, "shared");
        psi.Environment["STEAMSTUB_ID"] = "5002";
        psi.Environment["STEAMSTUB_NAME"] = "Peer";
        m_peer = new Process();
        m_peer.StartInfo = psi;
        m_peer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_peerOut) m_peerOut.Add(e.Data); };
        m_peer.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_peerOut) m_peerOut.Add("err " + e.Data); };
        m_peer.Start();
        m_peer.BeginOutputReadLine();
        m_peer.BeginErrorReadLine();
        WaitPeer("screen TopMenu", 900);
    }

    /// <summary>Sends the peer key presses, one after the other.</summary>
    void PeerPress(params Keys[] keys)
    {
        foreach (Keys k in keys)
            m_peer.StandardInput.WriteLine("press " + k);
        m_peer.StandardInput.Flush();
    }

    void PeerSay(string line)
    {
        m_peer.StandardInput.WriteLine(line);
        m_peer.StandardInput.Flush();
    }

    /// <summary>Whether the peer said the line; for "screen X", whether X is its top screen now.</summary>
    bool PeerSaid(string line)
    {
        if (line.StartsWith("screen "))
            return PeerLast("screen ") == line;
        lock (m_peerOut)
            return m_peerOut.Contains(line);
    }

    string PeerLast(string prefix)
    {
        lock (m_peerOut)
            return m_peerOut.LastOrDefault(l => l.StartsWith(prefix));
    }

    /// <summary>Runs this game's frames (it is a peer too) until the peer says the line.</summary>
    void WaitPeer(string line, int maxFrames = 600)
    {
        Until(() => PeerSaid(line), maxFrames, "peer to say '" + line + "'");
    }

    void Until(Func<bool> cond, int maxFrames, string what)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (cond())
                return;
            m_game.Frame();
        }
        string log;
        lock (m_peerOut)
            log = string.Join("\n", m_peerOut);
        Assert.Fail("timed out waiting for " + what + "; top screen " + ScreenStorage.PeekScreen()?.GetType().Name + "; peer output:\n" + log);
    }

    /// <summary>TopMenu > "Play Online" (the third option while Steam is up).</summary>
    OnlineMenu ToOnlineMenu()
    {
        m_game.ToTopMenu();
        m_game.Press(Keys.Down);
        m_game.Press(Keys.Down);
        m_game.Press(Keys.Enter);
        return m_game.WaitFor<OnlineMenu>(60);
    }

    /// <summary>Peer: TopMenu > "Play Online" > "Create Server" > "Create Server".</summary>
    void PeerHosts()
    {
        PeerPress(Keys.Down, Keys.Down, Keys.Enter);
        WaitPeer("screen OnlineMenu");
        PeerPress(Keys.Enter);
        WaitPeer("screen CreateServerMenu");
        PeerPress(Keys.Down, Keys.Down, Keys.Enter);
        WaitPeer("screen LobbyScreen");
    }

    static List<string> Players(LobbyScreen lobby)
    {
        return (List<string>)Field<object>(lobby, "m_playerNames");
    }

    static List<string> Chat(LobbyScreen lobby)
    {
        return (List<string>)Field<object>(Field<object>(Field<object>(lobby, "m_lobbyMenu"), "m_chatMenu"), "m_chatList");
    }

    static ulong LobbyId(LobbyScreen lobby)
    {
        return (ulong)Field<object>(lobby, "m_lobbyID");
    }

    /// <summary>
    /// J19: "Create Server" with 3 players and a private server makes a Steam lobby carrying
    /// the game's metadata and opens the lobby screen as host; a player who joins shows in it.
    /// </summary>
    [Fact]
    public void J19_CreateServerMakesLobbyWithMetadataAndHostLobbyScreen()
    {
        m_game.Run(() =>
        {
            ToOnlineMenu();
            m_game.Press(Keys.Enter);
            m_game.WaitFor<CreateServerMenu>(60);
            m_game.Press(Keys.Enter);               // Players - 3
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);               // Server Type - private
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);               // Create Server
            LobbyScreen lobby = m_game.WaitFor<LobbyScreen>(120);
            Assert.True((bool)Field<object>(lobby, "m_host"));
            CSteamID id = new CSteamID(LobbyId(lobby));
            Assert.Equal(SteamUser.GetSteamID(), SteamMatchmaking.GetLobbyOwner(id));
            Dictionary<string, string> data = new Dictionary<string, string>();
            foreach (string key in new[] { "name", "privacy", "players", "mode", "locale", "timerType", "spawn", "version", "netVersion" })
                data[key] = SteamMatchmaking.GetLobbyData(id, key);
            Assert.Equal("Tester", data["name"]);
            Assert.Equal("private", data["privacy"]);
            Assert.Equal("3", data["players"]);
            Assert.Equal("0", data["mode"]);
            Assert.Equal("0", data["locale"]);
            Assert.Equal("0", data["timerType"]);
            Assert.Equal("0", data["spawn"]);
            Assert.Equal("" + SaveManager.version, data["version"]);
            Assert.Equal("11", data["netVersion"]);
            Assert.Equal(new[] { "Tester" }, Players(lobby));

            // The host's "Env" row: the lobby's locale becomes 1 (Space).
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            Assert.Equal("1", SteamMatchmaking.GetLobbyData(id, "locale"));
        });
    }

    /// <summary>
    /// J20: with no server the search lists none; then another player's server is listed by
    /// "Find Server" under the host's name, and picking it joins the lobby as a client.
    /// </summary>
    [Fact]
    public void J20_FindServerListsPeerLobbyAndJoinsAsClient()
    {
        m_game.Run(() =>
        {
            // No server yet: "Find Server Worldwide" lists none, and that entry goes back.
            ToOnlineMenu();
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            LobbyList none = m_game.WaitFor<LobbyList>(120);
            Assert.Equal("No Servers Found", ((menus.MenuContainer)Field<object>(none, "m_menu")).GetText(0));
            m_game.Press(Keys.Enter);
            m_game.WaitFor<OnlineMenu>(30);

            StartPeer();
            PeerHosts();
            ToOnlineMenu();
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);               // Find Server
            LobbyList list = m_game.WaitFor<LobbyList>(120);
            Assert.Equal("Peer", ((menus.MenuContainer)Field<object>(list, "m_menu")).GetText(0));
            m_game.Press(Keys.Enter);
            LobbyScreen lobby = m_game.WaitFor<LobbyScreen>(120);
            Assert.False((bool)Field<object>(lobby, "m_host"));
            Until(() => Players(lobby).Count == 2, 120, "both players listed");
            Assert.Equal(new[] { "Peer", "Tester" }, Players(lobby).OrderBy(n => n));
            Assert.Equal(1, ScreenStorage.ScreenCount());
        });
    }

    /// <summary>
    /// J21: a friend's "Invite Friend" takes this player, from any menu, to a new main menu
    /// and straight into the friend's lobby.
    /// </summary>
    [Fact]
    public void J21_FriendInviteJoinsFriendsLobby()
    {
        m_game.Run(() =>
        {
            StartPeer();
            PeerHosts();
            ToOnlineMenu();
            m_game.Press(Keys.Enter);
            m_game.WaitFor<CreateServerMenu>(60);
            PeerPress(Keys.Right, Keys.Right, Keys.Enter);   // Invite Friend
            LobbyScreen lobby = m_game.WaitFor<LobbyScreen>(300);
            Assert.False((bool)Field<object>(lobby, "m_host"));
            Assert.Equal("Peer", SteamMatchmaking.GetLobbyData(new CSteamID(LobbyId(lobby)), "name"));
            Until(() => Players(lobby).Count == 2, 120, "both players listed");
            Assert.Equal(1, ScreenStorage.ScreenCount());
        });
    }

    /// <summary>Test hosts through the menus; the peer finds and joins the lobby.</summary>
    LobbyScreen HostWithPeerJoined()
    {
        StartPeer();
        ToOnlineMenu();
        m_game.Press(Keys.Enter);
        m_game.WaitFor<CreateServerMenu>(60);
        m_game.Press(Keys.Down);
        m_game.Press(Keys.Down);
        m_game.Press(Keys.Enter);
        LobbyScreen lobby = m_game.WaitFor<LobbyScreen>(120);
        PeerPress(Keys.Down, Keys.Down, Keys.Enter);
        WaitPeer("screen OnlineMenu");
        PeerPress(Keys.Down, Keys.Enter);
        WaitPeer("screen LobbyList");
        PeerPress(Keys.Enter);
        WaitPeer("screen LobbyScreen");
        Until(() => Players(lobby).Count == 2, 120, "the peer listed in the lobby");
        return lobby;
    }

    /// <summary>A left click at this world point (menus: camera at the origin).</summary>
    void ClickAt(Vector2 world)
    {
        Vector2 dim = SceneRenderer.GetScreenDim();
        Vector2 res = (Vector2)typeof(ControlManager).GetField("sm_screenRes", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Vector2 px = (world + dim / 2 - SceneRenderer.GetCameraPosition() * SceneRenderer.GetCameraZoom()) * res / dim;
        MouseState up = new MouseState((int)Math.Round(px.X), (int)Math.Round(px.Y), 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        MouseState down = new MouseState(up.X, up.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        m_game.Frame(up);
        m_game.Frame(down);
        m_game.Frame(up);
    }

    /// <summary>
    /// J22: a canned chat phrase reaches every member of the lobby; the host's "Kick Player"
    /// sends the kicked client to the kick notice and out of the lobby.
    /// </summary>
    [Fact]
    public void J22_LobbyChatReachesPeerAndKickedPeerSeesKickMessage()
    {
        m_game.Run(() =>
        {
            LobbyScreen lobby = HostWithPeerJoined();
            ClickAt(new Vector2(30, -100));         // "Converse"
            ClickAt(new Vector2(90, -50));          // "Hello!"
            Until(() => Chat(lobby).Contains("Tester: Hello!"), 120, "own chat line");
            for (int i = 0; i < 120 && !PeerSaid("chat Tester: Hello!"); i += 10)
            {
                PeerSay("chat");
                m_game.Frames(10);
            }
            Assert.True(PeerSaid("chat Tester: Hello!"), "the peer did not get the chat line");

            m_game.Press(Keys.Down);
            m_game.Press(Keys.Right);
            m_game.Press(Keys.Right);
            m_game.Press(Keys.Enter);               // Kick Player
            LobbyKickScreen kick = m_game.WaitFor<LobbyKickScreen>(30);
            Assert.Equal("Peer", ((menus.MenuContainer)Field<object>(kick, "m_menu")).GetText(0));
            m_game.Press(Keys.Enter);
            m_game.WaitFor<LobbyScreen>(30);
            WaitPeer("screen KickMessage");
            Until(() => Players(lobby).Count == 1, 180, "the kicked peer gone from the lobby");
            Until(() => Chat(lobby).Contains("Tester: Kicking Peer"), 60, "the kick in the chat");
        });
    }

    /// <summary>
    /// J22: joining (here by invite) a lobby made by a build with another network version
    /// leaves it again and shows the "different version" notice.
    /// </summary>
    [Fact]
    public void J22_LobbyOfOtherNetworkVersionShowsMixedVersions()
    {
        m_game.Run(() =>
        {
            StartPeer();
            PeerSay("netver " + (LobbyScreen.NETWORK_VER + 1));
            PeerHosts();
            ToOnlineMenu();
            PeerPress(Keys.Right, Keys.Right, Keys.Enter);   // Invite Friend
            m_game.WaitFor<MixedVersions>(300);
            Assert.Equal(2, ScreenStorage.ScreenCount());
        });
    }

    /// <summary>
    /// J23: the host's "Start Match" takes both peers through the ready wait into the
    /// networked climb; the player with the first turn lets it run out holding nothing, so
    /// the other wins, both see the result and both come back to the lobby.
    /// </summary>
    [Fact]
    public void J23_NetworkedMatchEndsInGameOverAndReturnsToLobby()
    {
        m_game.Run(() =>
        {
            HostWithPeerJoined();
            for (int i = 0; i < 5; i++)
                m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);               // Start Match
            m_game.WaitFor<GameController>(300);
            WaitPeer("screen GameController", 300);
            FieldScreen field = (Stack()).OfType<FieldScreen>().Single();
            Assert.True(field.IsNetworked());
            // Whoever has the first turn takes it (the card ignores input for its first second)
            // and lets it run out holding nothing: the turn clock (a minute) is wound on to its
            // last 0.2 s. That player is eliminated and the other wins.
            bool mine = field.IsLocal();
            m_game.Frames(65);
            if (mine)
            {
                m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                m_game.WaitFor<FieldScreen>(30);
                object clock = Field<object>(field, "m_timer");
                clock.GetType().GetProperty("Time").SetValue(clock, 200);
            }
            else
            {
                PeerPress(Keys.Space);
                WaitPeer("screen FieldScreen");
                PeerSay("wind");
            }
            GameOver over = m_game.WaitFor<GameOver>(300);
            // GameOver's "Loser" is the index whose name it shows as "<name> Wins".
            Assert.Equal(mine ? "Peer" : "Tester", ((List<string>)Field<object>(over, "m_playerNames"))[(int)Field<object>(over, "Loser")].Trim());
            WaitPeer("screen GameOver", 300);
            // The host shows the result 10 s (+4 s) before it sends everyone back; wound on too.
            typeof(GameOver).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(over, 500);
            typeof(GameOver).GetField("timer2", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(over, 500);
            LobbyScreen lobby = m_game.WaitFor<LobbyScreen>(1200);
            WaitPeer("screen LobbyScreen", 300);
            Assert.True((bool)Field<object>(lobby, "m_host"));
        });
    }
}

/// <summary>
/// The other peer's driver, run by the .NET runtime before the game's Main in the child process
/// (DOTNET_STARTUP_HOOKS) when ONLINE_PEER is set: the real Game1, one frame at a time, input fed
/// as the tests' fixture does. Stdin: "press Key", "netver N", "chat", "wind" (the turn clock to
/// its last 0.2 s). Stdout: "screen Name" each
/// time the top screen changes, "chat line" for each lobby chat line on "chat".
/// </summary>
internal class StartupHook
{
    public static void Initialize()
    {
        if (Environment.GetEnvironmentVariable("ONLINE_PEER") != "1")
            return;
        try
        {
            RunPeer();
        }
        catch (Exception e)
        {
            Console.WriteLine("error " + e);
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }

    static void RunPeer()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();
        Console.Out.Flush();
        ControlManager.FedKeys = new KeyboardState();
        ControlManager.FedMouse = new MouseState();
        using (Game1 game = new Game1())
        {
            game.RunOneFrame();
            while (!(ScreenStorage.PeekScreen() is TopMenu))
                ScreenStorage.PopScreen("");
            string shown = null;
            while (true)
            {
                Keys[] keys = new Keys[0];
                string cmd;
                if (commands.TryTake(out cmd))
                {
                    string[] parts = cmd.Split(' ');
                    if (parts[0] == "quit")
                        return;
                    if (parts[0] == "press")
                        keys = new[] { Enum.Parse<Keys>(parts[1]) };
                    if (parts[0] == "wind")
                    {
                        foreach (Screen f in (Stack()).OfType<FieldScreen>())
                        {
                            object clock = Field<object>(f, "m_timer");
                            clock.GetType().GetProperty("Time").SetValue(clock, 200);
                        }
                    }
                    if (parts[0] == "netver")
                        LobbyScreen.NETWORK_VER = int.Parse(parts[1]);
                    if (parts[0] == "chat" && ScreenStorage.PeekScreen() is LobbyScreen)
                    {
                        object menu = Field<object>(ScreenStorage.PeekScreen(), "m_lobbyMenu");
                        object chat = Field<object>(menu, "m_chatMenu");
                        foreach (string l in Field<List<string>>(chat, "m_chatList"))
                            Console.WriteLine("chat " + l);
                    }
                }
                ControlManager.FedKeys = new KeyboardState(keys);
                game.RunOneFrame();
                if (keys.Length > 0)
                {
                    ControlManager.FedKeys = new KeyboardState();
                    game.RunOneFrame();
                }
                string top = ScreenStorage.PeekScreen() == null ? "none" : ScreenStorage.PeekScreen().GetType().Name;
                if (top != shown)
                {
                    shown = top;
                    Console.WriteLine("screen " + top);
                    Console.Out.Flush();
                }
            }
        }
    }
}
