// Tests of the Steamworks stand-in (stubs/Steamworks) through the game's own Steam code
// (Steam.Manager, Steam.Lobbies, Steam.P2PNetworking) and the screens that use it. Each test runs
// one instance with its own shared folder, set through the stand-in's environment variables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Screens.Menus;
using Steamworks;

[Collection("Game")]
public class SteamTests : IDisposable
{
    readonly string m_dir;
    readonly string m_oldCwd;
    readonly GameFixture m_game;

    public SteamTests(GameFixture game)
    {
        m_game = game;
        m_dir = Path.Combine(Path.GetTempPath(), "steamtests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        m_oldCwd = Directory.GetCurrentDirectory();
        Environment.SetEnvironmentVariable("STEAMSTUB_DIR", Path.Combine(m_dir, "shared"));
        Environment.SetEnvironmentVariable("STEAMSTUB_ID", "4242");
        Environment.SetEnvironmentVariable("STEAMSTUB_NAME", "Tester");
        Steam.Manager.ShutDown();
        Steam.Manager.Init();
        Assert.True(Steam.Manager.IsConnectedSteam);
    }

    public void Dispose()
    {
        // A screen the game opened (e.g. the lobby screen after creating a server) is dropped.
        while (Screens.ScreenStorage.ScreenCount() > 0)
        {
            Screens.ScreenStorage.PopScreen("");
        }
        Steam.Manager.ShutDown();
        Directory.SetCurrentDirectory(m_oldCwd);
        Environment.SetEnvironmentVariable("STEAMSTUB_DIR", null);
        Environment.SetEnvironmentVariable("STEAMSTUB_ID", null);
        Environment.SetEnvironmentVariable("STEAMSTUB_NAME", null);
        try
        {
            Directory.Delete(m_dir, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// Runs the game's Steam pump until cond holds. Exceptions thrown by the game's handlers (a
    /// screen that needs a graphics device) are kept, not rethrown.
    /// </summary>
    static List<Exception> PumpUntil(Func<bool> cond)
    {
        List<Exception> thrown = new List<Exception>();
        for (int i = 0; i < 500; i++)
        {
            try
            {
                Steam.Manager.RunCallBacks();
            }
            catch (Exception e)
            {
                thrown.Add(e);
            }
            if (cond())
            {
                return thrown;
            }
            Thread.Sleep(10);
        }
        Assert.Fail("the stand-in did not deliver in time");
        return thrown;
    }

    static void SetField(object o, string name, object value)
    {
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    static object GetField(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    [Fact]
    public void P2PPacketWrittenIsReadBackTheSame()
    {
        m_game.Run(() =>
        {
            Steam.P2PNetworking.Init();
            ulong me = SteamUser.GetSteamID().m_SteamID;
            Steam.P2PNetworking.ReadySending();
            Steam.P2PNetworking.Write((byte)3);
            Steam.P2PNetworking.Write(true);
            Steam.P2PNetworking.Write(-1.25f);
            Steam.P2PNetworking.Write(new Vector2(3.5f, -7f));
            Steam.P2PNetworking.Write(123456789);
            Steam.P2PNetworking.Write(-42);
            Steam.P2PNetworking.Write(ulong.MaxValue - 5);
            Steam.P2PNetworking.Write("h\u00e9llo");
            Steam.P2PNetworking.Write((string)null);
            Steam.P2PNetworking.Write("");
            // The packet goes out through the stand-in's UDP socket (to this instance's own SteamID,
            // as the lobby host does with its own start packet) and comes back on the read side.
            Steam.P2PNetworking.SendPacket(EP2PSend.k_EP2PSendReliable, me);
            Array.Clear(Steam.P2PNetworking.DataBuffer);

            PumpUntil(() => Steam.P2PNetworking.GetNetworkPacket());

            Assert.Equal(me, Steam.P2PNetworking.Sender.m_SteamID);
            Assert.Equal((byte)3, Steam.P2PNetworking.GetByte());
            Assert.True(Steam.P2PNetworking.GetBool());
            Assert.Equal(-1.25f, Steam.P2PNetworking.GetSingle());
            Assert.Equal(new Vector2(3.5f, -7f), Steam.P2PNetworking.GetVector2());
            Assert.Equal(123456789, Steam.P2PNetworking.GetInt32());
            Assert.Equal(-42, Steam.P2PNetworking.GetInt32());
            Assert.Equal(ulong.MaxValue - 5, Steam.P2PNetworking.GetUInt64());
            Assert.Equal("h\u00e9llo", Steam.P2PNetworking.GetString(200));
            Assert.Null(Steam.P2PNetworking.GetString(200));
            Assert.Equal("", Steam.P2PNetworking.GetString(200));
            // Exactly what was written arrived: the next read runs past the packet's end.
            Assert.Throws<Exception>(() => Steam.P2PNetworking.GetByte());
            Assert.False(Steam.P2PNetworking.GetNetworkPacket());
        });
    }

    [Fact]
    public void LobbyFromCreateServerIsListedOnlyWhenNetVersionMatches()
    {
        m_game.Run(() =>
        {
            // "Create Server" with the default choices (2 players, public): the menu's own Create and
            // CreateComplete, which writes the lobby data and then opens the lobby screen.
            CreateServerMenu menu = (CreateServerMenu)RuntimeHelpers.GetUninitializedObject(typeof(CreateServerMenu));
            SetField(menu, "m_playerCount", 2);
            SetField(menu, "m_bPublic", true);
            menu.Create();
            PumpUntil(() => !(bool)GetField(menu, "m_bFreeze"));

            uint count = uint.MaxValue;
            Steam.Lobbies.FindLobbies((r, io) => count = io ? 0 : r.m_nLobbiesMatching, ELobbyDistanceFilter.Far);
            PumpUntil(() => count != uint.MaxValue);
            Assert.Equal(1u, count);
            CSteamID lobby = SteamMatchmaking.GetLobbyByIndex(0);
            Assert.Equal("Tester", SteamMatchmaking.GetLobbyData(lobby, "name"));
            Assert.Equal("2", SteamMatchmaking.GetLobbyData(lobby, "players"));
            Assert.Equal("public", SteamMatchmaking.GetLobbyData(lobby, "privacy"));
            Assert.Equal(SteamUser.GetSteamID().m_SteamID, SteamMatchmaking.GetLobbyOwner(lobby).m_SteamID);

            // A build with another network version does not see it.
            int netVersion = LobbyScreen.NETWORK_VER;
            try
            {
                LobbyScreen.NETWORK_VER = netVersion + 1;
                count = uint.MaxValue;
                Steam.Lobbies.FindLobbies((r, io) => count = io ? 0 : r.m_nLobbiesMatching, ELobbyDistanceFilter.Worldwide);
                PumpUntil(() => count != uint.MaxValue);
                Assert.Equal(0u, count);
            }
            finally
            {
                LobbyScreen.NETWORK_VER = netVersion;
            }

            // Nor does this build once the lobby says another version.
            Assert.True(SteamMatchmaking.SetLobbyData(lobby, "netVersion", "" + (netVersion + 1)));
            count = uint.MaxValue;
            Steam.Lobbies.FindLobbies((r, io) => count = io ? 0 : r.m_nLobbiesMatching, ELobbyDistanceFilter.Default);
            PumpUntil(() => count != uint.MaxValue);
            Assert.Equal(0u, count);
        });
    }

    [Fact]
    public void ScoreSavedIsListedByLeaderboardScreen()
    {
        m_game.Run(() =>
        {
            Directory.SetCurrentDirectory(m_dir);
            SaveManager.Load();
            // GameOver.AddScore's call for a height of 123.7 in environment 0: board "0Tower".
            SaveManager.AddScore("Tower", 123.7f, new List<float>(), new List<Vector2>(), 0);
            PumpUntil(() => Steam.Manager.HasLeaderboard);
            // A lower score later does not replace it (KeepBest).
            SaveManager.AddScore("Tower", 50f, new List<float>(), new List<Vector2>(), 0);
            PumpUntil(() => Steam.Manager.HasLeaderboard);

            Assert.Equal(new[] { "1 - Tester - 123" }, LeaderboardRows("0Tower", ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal));
            Assert.Equal(new[] { "1 - Tester - 123" }, LeaderboardRows("0Tower", ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends));
            Assert.Equal(new[] { "1 - Tester - 123" }, LeaderboardRows("0Tower", ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser));
            Assert.Empty(LeaderboardRows("1Tower", ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal));
        });
    }

    /// <summary>
    /// The Leaderboard screen's download without its graphics: its constructor's FindLeaderboard,
    /// then what its Update does once the board is found, into its own OnLeaderboardDownloaded.
    /// </summary>
    static List<string> LeaderboardRows(string board, ELeaderboardDataRequest type)
    {
        Leaderboard screen = (Leaderboard)RuntimeHelpers.GetUninitializedObject(typeof(Leaderboard));
        SetField(screen, "m_board", board);
        SetField(screen, "m_offset", 0);
        SetField(screen, "m_leaderType", type);
        SetField(screen, "m_text", new List<string>());
        var onDownloaded = (CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate)typeof(Leaderboard)
            .GetMethod("OnLeaderboardDownloaded", BindingFlags.Instance | BindingFlags.NonPublic)
            .CreateDelegate(typeof(CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate), screen);
        bool done = false;
        Steam.Manager.FindLeaderboard(board);
        PumpUntil(() => Steam.Manager.HasLeaderboard);
        if (type == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal)
        {
            Steam.Manager.DownloadLeaderboard(type, 0, 20, (r, io) => { onDownloaded(r, io); done = true; });
        }
        else
        {
            Steam.Manager.DownloadLeaderboard(type, -10, 9, (r, io) => { onDownloaded(r, io); done = true; });
        }
        Steam.Manager.HasLeaderboard = false;
        PumpUntil(() => done);
        return (List<string>)GetField(screen, "m_text");
    }
}
