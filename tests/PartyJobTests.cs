// Job tests for the two-player modes (J12-J15), team customising (J29-J31), the trophy room and
// leaderboards (J32-J33) and achievements (J34), each reached from the main menu as a user would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using menus;
using Screens;
using Screens.Menus;
using TormeBex;
using static GameFixture;

[Collection("Game")]
public class PartyJobTests
{
    readonly GameFixture m_game;

    public PartyJobTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>Moves the cursor of the top screen's menu to the option starting with label, by
    /// the Down key, and activates it with Enter.</summary>
    void Choose(string label, string menuField = "m_menu")
    {
        MenuContainer menu = Field<MenuContainer>(ScreenStorage.PeekScreen(), menuField);
        List<string> texts = Field<List<string>>(menu, "m_text");
        int index = texts.FindIndex(t => t.StartsWith(label));
        Assert.True(index >= 0, "no option " + label + " in " + string.Join("|", texts));
        for (int i = 0; i < texts.Count && menu.FullCursorIndex != index; i++)
            m_game.Press(Keys.Down);
        Assert.Equal(index, menu.FullCursorIndex);
        m_game.Press(Keys.Enter);
    }

    /// <summary>The topmost screen of type T on the stack, waiting up to the given frames.</summary>
    T InStack<T>(int maxFrames = 10) where T : Screen
    {
        List<Screen> stack = Stack();
        for (int i = 0; i < maxFrames && !stack.OfType<T>().Any(); i++)
            m_game.Frame();
        T found = stack.OfType<T>().LastOrDefault();
        Assert.NotNull(found);
        return found;
    }

    /// <summary>TopMenu > Other Mounting > Multiplayer Modes > the given mode.</summary>
    void ToPartyMode(string mode)
    {
        m_game.ToTopMenu();
        Choose("Other Mounting");
        m_game.WaitFor<OtherModes>();
        Choose("Multiplayer Modes");
        m_game.WaitFor<Tournaments>();
        Choose(mode);
    }

    /// <summary>Both players take their controller on the pre-turn cards: player 1 the keyboard
    /// (End Turn key), player 2 pad 1, whose Start press the card turns into "1".</summary>
    void TakeControllers()
    {
        Screen first = m_game.WaitFor<GameController>(10);
        // The card takes End Turn only after its first second.
        for (int i = 0; i < 60 && ScreenStorage.PeekScreen() == first; i++)
            m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
        for (int i = 0; i < 10 && (ScreenStorage.PeekScreen() == first || !(ScreenStorage.PeekScreen() is GameController)); i++)
            m_game.Frame();
        Assert.NotSame(first, m_game.WaitFor<GameController>(1));
        ScreenStorage.PopScreen("1");
        m_game.Frame();
    }

    /// <summary>Puts a whole ragdoll, unmoved in shape, with its first solid part centred on the point.</summary>
    static void MoveShape(PhysicsShape shape, Vector2 to)
    {
        Vector2 by = to - shape.m_phyObjs.First(p => !p.Sensor).GetGeom().WorldCenter * PhysicsHandler.PhysicsObjectManager.CONVERSION;
        foreach (PhysicsHandler.PhysicalRepresentation p in shape.m_phyObjs)
        {
            p.Position += by;
            p.Velocity = Vector2.Zero;
        }
    }

    /// <summary>J12: Coin Race. Each gem a player's body touches is a point and respawns the gem;
    /// ten points win, and then Escape returns to the main menu.</summary>
    [Fact]
    public void J12_CoinRaceFirstToTenGemsWins()
    {
        m_game.Run(() =>
        {
            // Gem places come from these streams; seeded, the race plays the same in any test order.
            RandomGenConst.Init(12);
            RandomGenOther.Init(12);
            ToPartyMode("Coin Race");
            ClockCatcher race = InStack<ClockCatcher>();
            Assert.IsType<Enviroment.ClockField>(Field<Enviroment.Enviroment>(race, "m_env"));
            TakeControllers();
            Assert.Equal(new List<int> { -1, 1 }, Field<List<int>>(race, "m_playerControlSettings"));
            List<int> scores = Field<List<int>>(race, "m_scores");
            List<PhysicsShape> players = Field<List<PhysicsShape>>(race, "m_playerShape");
            // The gem may also land on player 2, who then scores it: every catch is one point, and
            // a gem that respawns onto player 2 can be caught in the same frame.
            for (int gems = 0; gems < 20 && scores[0] < 10; gems++)
            {
                Clock gem = Field<Clock>(race, "m_clock");
                int caught = scores[0] + scores[1];
                for (int i = 0; i < 60 && scores[0] + scores[1] == caught; i++)
                {
                    MoveShape(players[0], gem.Obj.Position);
                    m_game.Frame();
                }
                Assert.InRange(scores[0] + scores[1], caught + 1, caught + 2);
                Assert.NotSame(gem, Field<Clock>(race, "m_clock"));
            }
            Assert.Equal(10, scores[0]);
            Assert.True(scores[1] < 10);
            m_game.Press(Keys.Escape);
            m_game.WaitFor<TopMenu>(5);
        });
    }

    /// <summary>J13: Fencing. A 30 s round; a sword touching the other player's body kills that
    /// player and scores for the sword's owner; End Turn starts the next round with the tally
    /// kept, and Escape then returns to the main menu.</summary>
    [Fact]
    public void J13_FencingSwordTouchScoresAndTallyCarries()
    {
        m_game.Run(() =>
        {
            ToPartyMode("Fencing");
            FencingGame duel = InStack<FencingGame>();
            Assert.IsType<Enviroment.FencingField>(Field<Enviroment.Enviroment>(duel, "m_env"));
            Assert.InRange(Field<GameComponents.RoundTimer>(duel, "m_timer").Time, 29000, 30000);
            TakeControllers();
            List<PhysicsShape> swords = Field<List<PhysicsShape>>(duel, "m_sword");
            List<PhysicsShape> players = Field<List<PhysicsShape>>(duel, "m_playerShape");
            List<int> scores = Field<List<int>>(duel, "m_scores");
            for (int i = 0; i < 5 && scores[0] == 0; i++)
            {
                MoveShape(players[1], swords[0].m_phyObjs[0].Position);
                m_game.Frame();
            }
            Assert.Equal(new List<int> { 1, 0 }, scores);
            Assert.Equal(1, Field<int>(duel, "m_deadPlayer"));
            Assert.True(Field<List<GameComponents.PlayerController>>(duel, "m_player")[1].IsDead);

            m_game.Press(Keys.Space);
            FencingGame next = InStack<FencingGame>();
            Assert.NotSame(duel, next);
            Assert.Same(scores, Field<List<int>>(next, "m_scores"));
            Assert.Equal(-1, Field<int>(next, "m_deadPlayer"));
            Assert.Same(next, ScreenStorage.PeekScreen());
            m_game.Press(Keys.Escape);
            m_game.WaitFor<NewPause>(5);
        });
    }

    /// <summary>J14: King of the Goat. Touching the goat crowns that player, whose crown time
    /// builds; ramming the king passes the crown; 50,000 ms of crown time wins and Escape then
    /// returns to the main menu.</summary>
    [Fact]
    public void J14_KingOfTheGoatCrownTimeWins()
    {
        m_game.Run(() =>
        {
            ToPartyMode("King of the Goat");
            KingGoat king = InStack<KingGoat>();
            Enviroment.Enviroment field = Field<Enviroment.Enviroment>(king, "m_env");
            Assert.IsType<Enviroment.GoatField>(field);
            TakeControllers();
            List<PhysicsShape> players = Field<List<PhysicsShape>>(king, "m_playerShape");
            List<int> scores = Field<List<int>>(king, "m_scores");
            Assert.Equal(-1, Field<int>(king, "m_goatPlayer"));
            Vector2 goat = Field<PhysicsShape>(field, "m_goatModel").m_phyObjs[0].Position;
            for (int i = 0; i < 5 && Field<int>(king, "m_goatPlayer") < 0; i++)
            {
                MoveShape(players[0], goat);
                m_game.Frame();
            }
            Assert.Equal(0, Field<int>(king, "m_goatPlayer"));
            int held = scores[0];
            m_game.Frames(10);
            Assert.True(scores[0] > held);
            Assert.Equal(0, scores[1]);

            for (int i = 0; i < 5 && Field<int>(king, "m_goatPlayer") == 0; i++)
            {
                MoveShape(players[1], players[0].m_phyObjs[0].Position);
                m_game.Frame();
            }
            Assert.Equal(1, Field<int>(king, "m_goatPlayer"));

            scores[1] = 50000 - 100;
            m_game.Frames(10);
            Assert.True(scores[1] >= 50000);
            m_game.Press(Keys.Escape);
            m_game.WaitFor<TopMenu>(5);
        });
    }

    /// <summary>J15: 1 vs 1 Horizontal Climb. Two local players on the sideways tower; a climber
    /// who falls in the lava ends the turn and loses, and the other player wins.</summary>
    [Fact]
    public void J15_HorizontalDuelLavaLosesToTheOther()
    {
        m_game.Run(() =>
        {
            ToPartyMode("1 vs 1 Horizontal Climb");
            FieldScreen climb = InStack<FieldScreen>();
            Assert.IsType<Enviroment.SidewaysTower>(Field<Enviroment.Enviroment>(climb, "m_env"));
            Assert.Null(Field<object>(climb, "m_tracker"));
            List<string> names = Field<List<string>>(climb, "m_playerNames");
            Assert.Equal(new[] { "Player 1", "Player 2" }, names.Select(n => n.Trim()).OrderBy(n => n));
            m_game.WaitFor<GameController>(10);
            m_game.Frames(61);
            m_game.Press(Keys.Space);
            Assert.Same(climb, ScreenStorage.PeekScreen());
            int first = Field<int>(climb, "m_playerNum");
            MoveShape(Field<PhysicsShape>(climb, "m_playerShape"), new Vector2(400, 900));
            GameOver over = m_game.WaitFor<GameOver>(10);
            Assert.Equal(1 - first, Field<int>(over, "Loser"));
            m_game.Press(Keys.Space);
            m_game.WaitFor<TopMenu>(5);
        });
    }

    /// <summary>Runs the test body with the saved teams set to the given ones (none if null),
    /// and puts the teams and default teams back, saved, afterwards.</summary>
    void WithTeams(List<List<OutfitDefinition>> teams, List<string> names, int defaultTeam, Action body)
    {
        var outfits = SaveManager.Outfits;
        var teamNames = SaveManager.OutfitTeamNames;
        int default1 = SaveManager.DefaultTeam, default2 = SaveManager.DefaultTeam2;
        bool sfw = SaveManager.SafeForWork;
        SaveManager.Outfits = teams ?? new List<List<OutfitDefinition>>();
        SaveManager.OutfitTeamNames = names ?? new List<string>();
        SaveManager.DefaultTeam = defaultTeam;
        SaveManager.DefaultTeam2 = -1;
        SaveManager.SafeForWork = false;
        try
        {
            m_game.Run(body);
        }
        finally
        {
            m_game.Run(() =>
            {
                while (ScreenStorage.ScreenCount() > 0)
                    ScreenStorage.PopScreen("");
                SaveManager.Outfits = outfits;
                SaveManager.OutfitTeamNames = teamNames;
                SaveManager.DefaultTeam = default1;
                SaveManager.DefaultTeam2 = default2;
                SaveManager.SafeForWork = sfw;
                SaveManager.Save();
            });
        }
    }

    /// <summary>Picks the grid entry index steps to the right in a ClothingSelector.</summary>
    void PickClothing(string option, int steps)
    {
        Choose(option);
        m_game.WaitFor<ClothingSelector>(5);
        for (int i = 0; i < steps; i++)
            m_game.Press(Keys.Right);
        m_game.Press(Keys.Enter);
        m_game.WaitFor<CustomizeMenu>(5);
    }

    /// <summary>J29: Customize Team. Face, hat, body and paint are picked on the clothing grids
    /// for the first climber, a second climber is added with A, and all of it is in the save
    /// file.</summary>
    [Fact]
    public void J29_DressClimberOutfitIsSaved()
    {
        var team = new List<OutfitDefinition> { new OutfitDefinition(false) };
        WithTeams(new List<List<OutfitDefinition>> { team }, new List<string> { "DRESS" }, 0, () =>
        {
            m_game.ToTopMenu();
            Choose("Customize Team");
            m_game.WaitFor<CustomizeMenu>(5);
            PickClothing("Change Face", 3);
            PickClothing("Change Hat", 4);
            PickClothing("Change Body", 2);
            PickClothing("Body Paint", 5);
            m_game.Press(Keys.A);
            Assert.Equal(2, team.Count);
            Choose("Back");
            m_game.WaitFor<TopMenu>(5);

            SaveManager.Load();
            OutfitDefinition saved = SaveManager.Outfits[0][0];
            Assert.Equal(SaveManager.UnlockedFaces[3], saved.Face);
            Assert.Equal(SaveManager.UnlockedHats[4], saved.Hat);
            Assert.Equal(SaveManager.UnlockedBodies[2], saved.Body);
            Assert.Equal(SaveManager.UnlockedSkinTones[5], saved.SkinTone);
            Assert.Equal(2, SaveManager.Outfits[0].Count);
        });
    }

    /// <summary>J30: Import Head / Import Body list the pictures in custom_heads/ and
    /// custom_bodies/ (the initial letter jumps to a file); the picked path is stored in the outfit
    /// and saved, and the picture shows in its own colours on the preview climber.</summary>
    [Fact]
    public void J30_ImportHeadAndBodyPictures()
    {
        string head = System.IO.Path.Combine("custom_heads", "zhead.png");
        string body = System.IO.Path.Combine("custom_bodies", "zbody.png");
        var team = new List<OutfitDefinition> { new OutfitDefinition(false) };
        WithTeams(new List<List<OutfitDefinition>> { team }, new List<string> { "IMPORT" }, 0, () =>
        {
            Color picture = new Color(201, 13, 157);
            foreach (string file in new[] { head, body })
            {
                using (var tex = new Microsoft.Xna.Framework.Graphics.Texture2D(m_game.Device, 8, 8))
                using (var stream = System.IO.File.Create(file))
                {
                    tex.SetData(Enumerable.Repeat(picture, 64).ToArray());
                    tex.SaveAsPng(stream, 8, 8);
                }
            }
            try
            {
                m_game.ToTopMenu();
                Choose("Customize Team");
                m_game.WaitFor<CustomizeMenu>(5);
                foreach (string option in new[] { "Import Head", "Import Body" })
                {
                    Choose(option);
                    ImportSelector picker = m_game.WaitFor<ImportSelector>(5);
                    MenuContainer list = Field<MenuContainer>(picker, "m_menu");
                    m_game.Press(Keys.Z);
                    Assert.StartsWith("z", list.GetText());
                    m_game.Press(Keys.Enter);
                    m_game.WaitFor<CustomizeMenu>(5);
                }
                Assert.True(System.IO.File.Exists(team[0].CustomFace), team[0].CustomFace);
                Assert.True(System.IO.File.Exists(team[0].CustomBody), team[0].CustomBody);
                Assert.True(Renderer.TextureContainer.HasPage("custom_" + team[0].CustomFace));
                Assert.True(Renderer.TextureContainer.HasPage("custom_" + team[0].CustomBody));
                Vector2 dim = SceneRenderer.GetScreenDim();
                ScreenStorage.Draw(new TimeTracker());
                Assert.Contains(picture, m_game.Render((int)dim.X, (int)dim.Y));

                SaveManager.Load();
                Assert.Equal(team[0].CustomFace, SaveManager.Outfits[0][0].CustomFace);
                Assert.Equal(team[0].CustomBody, SaveManager.Outfits[0][0].CustomBody);
            }
            finally
            {
                System.IO.File.Delete(head);
                System.IO.File.Delete(body);
            }
        });
    }

    /// <summary>Types a team name on the RenameTeam screen and confirms it.</summary>
    void NameTeam(string name)
    {
        m_game.WaitFor<RenameTeam>(5);
        foreach (char c in name)
            m_game.Press(Keys.A + (c - 'A'));
        m_game.Press(Keys.Enter);
        m_game.WaitFor<CustomizeMenu>(5);
    }

    /// <summary>J31: teams. With no team saved, Customize Team makes one and asks its name; Add
    /// Team makes and names another; Delete in Change Team removes one; Back offers to make the
    /// edited team the default. All of it is in the save file.</summary>
    [Fact]
    public void J31_AddRenameDeleteTeamsAndSetDefault()
    {
        WithTeams(null, null, -1, () =>
        {
            m_game.ToTopMenu();
            Choose("Customize Team");
            NameTeam("REDS");
            Assert.Equal(new[] { "REDS" }, SaveManager.OutfitTeamNames);
            Choose("Change Team");
            m_game.WaitFor<SelectTeam>(5);
            Choose("Add Team");
            NameTeam("BLUE");
            Assert.Equal(new[] { "REDS", "BLUE" }, SaveManager.OutfitTeamNames);
            Choose("Change Team");
            m_game.WaitFor<SelectTeam>(5);
            m_game.Press(Keys.Delete);
            m_game.WaitFor<SelectTeam>(5);
            Assert.Equal(new[] { "BLUE" }, SaveManager.OutfitTeamNames);
            Choose("Load team BLUE");
            m_game.WaitFor<CustomizeMenu>(5);
            Choose("Back");
            m_game.WaitFor<ConfirmDefaultTeam>(5);
            Choose("Yes");
            m_game.WaitFor<TopMenu>(5);

            SaveManager.Load();
            Assert.Equal(new[] { "BLUE" }, SaveManager.OutfitTeamNames);
            Assert.Equal(0, SaveManager.DefaultTeam);
        });
    }

    /// <summary>J31 rule: deleting the default team from a scrolled team list (more teams than
    /// the seven rows shown) clears the default rather than leaving it past the end.</summary>
    [Fact]
    public void J31_DeletingTheDefaultTeamInAScrolledListClearsIt()
    {
        var teams = Enumerable.Range(0, 9).Select(i => new List<OutfitDefinition> { new OutfitDefinition(false) }).ToList();
        var names = Enumerable.Range(0, 9).Select(i => "T" + i).ToList();
        WithTeams(teams, names, 8, () =>
        {
            m_game.ToTopMenu();
            Choose("Customize Team");
            m_game.WaitFor<CustomizeMenu>(5);
            Choose("Change Team");
            SelectTeam select = m_game.WaitFor<SelectTeam>(5);
            MenuContainer menu = Field<MenuContainer>(select, "m_menu");
            for (int i = 0; i < 8; i++)
                m_game.Press(Keys.Down);
            Assert.Equal("Load team T8", menu.GetText());
            m_game.Press(Keys.Delete);
            m_game.WaitFor<SelectTeam>(5);
            Assert.Equal(8, SaveManager.Outfits.Count);
            Assert.Equal(-1, SaveManager.DefaultTeam);
        });
    }

    /// <summary>Runs the body (on the game thread) with the Steam stand-in started afresh on a
    /// folder of its own, and puts Steam back as it was afterwards.</summary>
    void WithSteam(Action body)
    {
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "partyjobs-" + Guid.NewGuid().ToString("N"));
        string[] vars = { "STEAMSTUB_DIR", "STEAMSTUB_ID", "STEAMSTUB_NAME" };
        string[] old = vars.Select(Environment.GetEnvironmentVariable).ToArray();
        string[] mine = { dir, "4343", "Partier" };
        bool wasConnected = Steam.Manager.IsConnectedSteam;
        m_game.Run(() =>
        {
            Steam.Manager.ShutDown();
            for (int i = 0; i < vars.Length; i++)
                Environment.SetEnvironmentVariable(vars[i], mine[i]);
            Steam.Manager.Init();
            Assert.True(Steam.Manager.IsConnectedSteam);
        });
        try
        {
            m_game.Run(body);
        }
        finally
        {
            m_game.Run(() =>
            {
                while (ScreenStorage.ScreenCount() > 0)
                    ScreenStorage.PopScreen("");
                Steam.Manager.ShutDown();
                for (int i = 0; i < vars.Length; i++)
                    Environment.SetEnvironmentVariable(vars[i], old[i]);
                if (wasConnected)
                    Steam.Manager.Init();
            });
            try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
        }
    }

    /// <summary>Runs the body (already on the game thread) with no saved scores, and puts the
    /// scores back, saved, after.</summary>
    void WithScores(Action body)
    {
        var scores = SaveManager.Scores;
        var positions = SaveManager.ScorePosePositions;
        var rotations = SaveManager.ScorePoseRotations;
        SaveManager.Scores = new Dictionary<string, List<float>>();
        SaveManager.ScorePosePositions = new Dictionary<string, List<List<Vector2>>>();
        SaveManager.ScorePoseRotations = new Dictionary<string, List<List<float>>>();
        try
        {
            body();
        }
        finally
        {
            SaveManager.Scores = scores;
            SaveManager.ScorePosePositions = positions;
            SaveManager.ScorePoseRotations = rotations;
            SaveManager.Save();
        }
    }

    /// <summary>Saves a score as a finished round does, with the pose of a fresh climber.</summary>
    static void AddScore(string mode, int score, int environment)
    {
        PhysicsShape pose = new PhysicsShape(PhysicsShapeDefinition.Generate(1), false);
        SaveManager.AddScore(mode, score, pose.m_phyObjs.Select(p => p.Rotation).ToList(),
            pose.m_phyObjs.Select(p => p.Position).ToList(), environment);
    }

    /// <summary>J32: the trophy room (Leaderboards) says there are no scores when none is saved;
    /// Esc opens the pause, whose Restart rebuilds the room with a statue per saved score of the
    /// current environment only.</summary>
    [Fact]
    public void J32_TrophyRoomShowsStatuesOfThisEnvironment()
    {
        int env = GameComponents.RoundOptions.IsSpaceOrStorm;
        WithSteam(() => WithScores(() =>
        {
            GameComponents.RoundOptions.IsSpaceOrStorm = 0;
            try
            {
                m_game.ToTopMenu();
                Choose("Leaderboards");
                TrophyRoom room = m_game.WaitFor<TrophyRoom>(5);
                Assert.Empty(Field<List<PhysicsShape>>(room, "m_statues"));
                m_game.Press(Keys.Escape);
                m_game.WaitFor<NewPause>(5);

                AddScore("Basic Climb", 42, 0);
                AddScore("Coin Collect", 7, 1);
                m_game.Press(Keys.Down);
                m_game.Press(Keys.Enter);
                room = m_game.WaitFor<TrophyRoom>(5);
                Assert.Single(Field<List<PhysicsShape>>(room, "m_statues"));
                Assert.Equal(new[] { "Basic Climb", " 42" }, Field<List<string>>(room, "m_text"));
                m_game.Press(Keys.Escape);
                m_game.WaitFor<NewPause>(5);
            }
            finally
            {
                GameComponents.RoundOptions.IsSpaceOrStorm = env;
            }
        }));
    }

    /// <summary>J33: by a statue in the trophy room, End Turn opens that mode's leaderboard from
    /// Steam, around the user; Next 20 past the end falls back to the top players; Esc goes back
    /// to the room.</summary>
    [Fact]
    public void J33_StatueOpensItsSteamLeaderboard()
    {
        int env = GameComponents.RoundOptions.IsSpaceOrStorm;
        WithSteam(() => WithScores(() =>
        {
            GameComponents.RoundOptions.IsSpaceOrStorm = 0;
            try
            {
                AddScore("Basic Climb", 42, 0);
                m_game.ToTopMenu();
                Choose("Leaderboards");
                TrophyRoom room = m_game.WaitFor<TrophyRoom>(5);
                PhysicsShape climber = Field<List<PhysicsShape>>(room, "m_playerShape")[0];
                MoveShape(climber, new Vector2(Field<List<Vector2>>(room, "m_basePositions")[0].X, 200));
                m_game.Frame();
                m_game.Press(Keys.Space);
                Leaderboard board = m_game.WaitFor<Leaderboard>(5);
                Assert.Equal("0Basic Climb", Field<string>(board, "m_board"));
                List<string> rows = Field<List<string>>(board, "m_text");
                for (int i = 0; i < 120 && rows.Count == 0; i++)
                    m_game.Frame();
                Assert.Equal(new[] { "1 - Partier - 42" }, rows);

                m_game.Frame(m_game.MouseAt(new Vector2(-380, 300), false));
                m_game.Frame(m_game.MouseAt(new Vector2(-380, 300), true));
                m_game.Frame(m_game.MouseAt(new Vector2(-380, 300), false));
                board = m_game.WaitFor<Leaderboard>(1);
                Assert.Equal(20, Field<int>(board, "m_offset"));
                for (int i = 0; i < 120 && Field<Steamworks.ELeaderboardDataRequest>(ScreenStorage.PeekScreen(), "m_leaderType") != Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal; i++)
                    m_game.Frame();
                board = m_game.WaitFor<Leaderboard>(1);
                Assert.Equal(Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, Field<Steamworks.ELeaderboardDataRequest>(board, "m_leaderType"));
                rows = Field<List<string>>(board, "m_text");
                for (int i = 0; i < 120 && rows.Count == 0; i++)
                    m_game.Frame();
                Assert.Equal(new[] { "1 - Partier - 42" }, rows);
                m_game.Press(Keys.Escape);
                Assert.Same(room, m_game.WaitFor<TrophyRoom>(5));
            }
            finally
            {
                GameComponents.RoundOptions.IsSpaceOrStorm = env;
            }
        }));
    }

    /// <summary>J34: achievements in a solo round. In Man Crafting, a climber locked in at least
    /// 40 ft from every other statue (the goat and one climber) earns AllAlone, which the Steam
    /// stand-in stores; the first lock-in, with only two statues, earns nothing.</summary>
    [Fact]
    public void J34_LoneClimberEarnsAllAlone()
    {
        WithSteam(() =>
        {
            m_game.ToTopMenu();
            Choose("Other Mounting");
            m_game.WaitFor<OtherModes>();
            Choose("Single Player Modes");
            m_game.WaitFor<SinglePlayerModes>();
            Choose("Man Crafting");
            FieldScreen field = InStack<FieldScreen>();
            Assert.NotNull(Field<object>(field, "m_tracker"));
            m_game.WaitFor<GameController>(5);
            m_game.Frames(61);
            m_game.Press(Keys.Space);
            Assert.Same(field, ScreenStorage.PeekScreen());
            List<PhysicsShape> statues = Field<List<PhysicsShape>>(field, "m_statues");
            foreach (float height in new[] { -1500f, -3500f })
            {
                int count = statues.Count;
                MoveShape(Field<PhysicsShape>(field, "m_playerShape"), new Vector2(0, height));
                m_game.Frame();
                m_game.Press(Keys.Space);
                Assert.Equal(count + 1, statues.Count);
                bool achieved;
                Steamworks.SteamUserStats.GetAchievement("AllAlone", out achieved);
                Assert.Equal(statues.Count >= 3, achieved);
            }
            string stats = System.IO.Path.Combine(Environment.GetEnvironmentVariable("STEAMSTUB_DIR"), "stats");
            Assert.Contains("AllAlone", string.Concat(System.IO.Directory.GetFiles(stats, "achievements-*.json").Select(System.IO.File.ReadAllText)));
        });
    }
}
