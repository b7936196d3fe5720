using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PhysicsHandler;
using Renderer;
using Screens;
using Screens.Menus;
using TormeBex;
using static GameFixture;

/// <summary>
/// The round jobs as a user reaches them from the main menu: the Custom Climb party setup and
/// its name entry (J06, J07), and the single-player modes (J08-J11), each played to its end.
/// Rounds are ended by the game's own rules; where the only end is a two- or five-minute clock,
/// the clock is wound down to its last moments instead of waited out, and where the job is to
/// reach a spot (a coin, a gem, the lava) the climber is carried there.
/// </summary>
[Collection("Game")]
public class ModeJobTests
{
    readonly GameFixture m_game;

    public ModeJobTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>Every string a screen queues for drawing in one Draw.</summary>
    static List<string> DrawnTexts(Screen screen)
    {
        return Drawn<string>(screen, "Text").Where(t => t != null).ToList();
    }

    /// <summary>The named field (Text, Position...) of each item a screen queues in one Draw.</summary>
    static List<T> Drawn<T>(Screen screen, string field)
    {
        FieldInfo queue = typeof(SceneRenderer).GetField("sm_queue", BindingFlags.NonPublic | BindingFlags.Static);
        SceneRenderer.EndRendering();
        screen.Draw(new TimeTracker { ElapsedMilli = 16, FractionOfSecond = 1f / 60f });
        List<T> values = new List<T>();
        foreach (object item in (IList)queue.GetValue(null))
            values.Add((T)item.GetType().GetField(field).GetValue(item));
        SceneRenderer.EndRendering();
        return values;
    }

    void PressAll(params Keys[] keys)
    {
        foreach (Keys k in keys)
            m_game.Press(k);
    }

    /// <summary>
    /// TopMenu > Other Mounting > Single Player Modes > the option `downs` rows down, then the
    /// pre-turn card's End-Turn key: the round, running.
    /// </summary>
    FieldScreen StartSolo(int downs)
    {
        m_game.ToTopMenu();
        PressAll(Keys.Down, Keys.Enter);
        m_game.WaitFor<OtherModes>();
        m_game.Press(Keys.Enter);
        m_game.WaitFor<SinglePlayerModes>();
        for (int i = 0; i < downs; i++)
            m_game.Press(Keys.Down);
        m_game.Press(Keys.Enter);
        m_game.WaitFor<GameController>(5);
        m_game.Frames(62);
        m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
        return m_game.WaitFor<FieldScreen>(5);
    }

    static RoundTimer Clock(FieldScreen field)
    {
        return Field<RoundTimer>(field, "m_timer");
    }

    /// <summary>Winds the round's clock down to its last frame and lets it run out.</summary>
    GameOver RunOutClock(FieldScreen field)
    {
        Clock(field).Time = 10;
        return m_game.WaitFor<GameOver>(10);
    }

    /// <summary>Moves the whole climber, as it is, so that its first part sits at `to`.</summary>
    static void CarryClimber(FieldScreen field, Vector2 to)
    {
        PhysicsShape shape = Field<PhysicsShape>(field, "m_playerShape");
        Vector2 by = to - shape.m_phyObjs[0].Position;
        foreach (PhysicalRepresentation p in shape.m_phyObjs)
        {
            p.Position += by;
            p.Velocity = Vector2.Zero;
        }
    }

    /// <summary>
    /// Reads the result line of the GameOver screen, confirms it with the End-Turn key and
    /// checks the score saved under `key`. Returns the result line.
    /// </summary>
    string ConfirmResult(GameOver over, string prefix, string unit, string key)
    {
        string line = DrawnTexts(over).First(t => t.StartsWith(prefix));
        int shown = int.Parse(line.Substring(prefix.Length).Replace(unit, "").Trim());
        SaveManager.Scores.Remove(key);
        m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
        m_game.WaitFor<TopMenu>(5);
        Assert.Equal(new List<float> { shown }, SaveManager.Scores[key]);
        return line;
    }

    /// <summary>
    /// J08: Long Distance Climb and 5 Minute Dash, to "Height Reached" and a saved score. J18: the
    /// result is saved only on confirm, with the climber's pose, into the save file.
    /// </summary>
    [Fact]
    public void J08_HeightChallengesEndWithHeightReachedAndSaveTheScore()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;

            FieldScreen climb = StartSolo(0);
            Assert.IsType<Enviroment.InfiniteTower>(Field<object>(climb, "m_env"));
            Assert.Equal(GAME_MODES.LONG_CLIMB, Field<GAME_MODES>(climb, "m_mode"));
            int before = Clock(climb).Time;
            m_game.Frames(5);
            Assert.InRange(Clock(climb).Time, 110000, before - 1);
            SaveManager.Scores.Remove("0Long Distance Climb");
            GameOver over = RunOutClock(climb);
            Assert.False(SaveManager.Scores.ContainsKey("0Long Distance Climb"));
            ConfirmResult(over, "Height Reached", "feet", "0Long Distance Climb");
            Assert.NotEmpty(SaveManager.ScorePosePositions["0Long Distance Climb"][0]);
            Assert.True(System.IO.File.Exists("MountSave.sav"));

            FieldScreen dash = StartSolo(3);
            Assert.IsType<Enviroment.DefaultField>(Field<object>(dash, "m_env"));
            Assert.InRange(Clock(dash).Time, 295000, 300000);
            ConfirmResult(RunOutClock(dash), "Height Reached", "feet", "0" + "5 min Dash");
        });
    }

    /// <summary>
    /// J09: Horizontal Climb and Hanging Dash end when the climber falls in the lava, Long
    /// Distance Run when its clock runs out; each shows "Distance Reached" and saves it.
    /// </summary>
    [Fact]
    public void J09_DistanceChallengesEndWithDistanceReachedAndSaveTheScore()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;

            FieldScreen horizontal = StartSolo(4);
            Assert.IsType<Enviroment.SidewaysTower>(Field<object>(horizontal, "m_env"));
            Assert.False(Field<RoundOptions>(horizontal, "m_roundOptions").IsVerticalGoal);
            CarryClimber(horizontal, new Vector2(800, 400));
            ConfirmResult(m_game.WaitFor<GameOver>(120), "Distance Reached", "feet", "0Horizontal Climb");

            FieldScreen hanging = StartSolo(5);
            Assert.IsType<Enviroment.InfiniteCavern>(Field<object>(hanging, "m_env"));
            Assert.InRange(Clock(hanging).Time, 110000, 120000);
            CarryClimber(hanging, new Vector2(800, 400));
            string line = ConfirmResult(m_game.WaitFor<GameOver>(120), "Distance Reached", "feet", "0Hanging Dash");
            // The climber locked in where it fell, past x = 800: (800 + 500) / 41 feet at least.
            Assert.True(SaveManager.Scores["0Hanging Dash"][0] >= 31, line);

            FieldScreen run = StartSolo(6);
            Assert.IsType<Enviroment.RunField>(Field<object>(run, "m_env"));
            ConfirmResult(RunOutClock(run), "Distance Reached", "feet", "0Long Distance Run");
        });
    }

    /// <summary>The first collectible of a coin or gem environment, by its physics body.</summary>
    static Vector2 FirstPrize(FieldScreen field, string list)
    {
        object prize = Field<IList>(Field<object>(field, "m_env"), list)[0];
        return ((PhysicalRepresentation)prize.GetType().GetProperty("Obj").GetValue(prize)).Position;
    }

    /// <summary>
    /// J10: Coin Collect and Gem Collection: touching the coin or gem raises the score, which the
    /// round ends with as "Final Score" and saves.
    /// </summary>
    [Fact]
    public void J10_CollectionChallengesCountWhatIsGrabbedAndSaveTheScore()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;

            FieldScreen coins = StartSolo(1);
            Enviroment.Enviroment course = Field<Enviroment.Enviroment>(coins, "m_env");
            Assert.IsType<Enviroment.ObstacleCourse>(course);
            Assert.Equal(0, course.GetScore());
            CarryClimber(coins, FirstPrize(coins, "m_coinKinis"));
            for (int i = 0; i < 120 && course.GetScore() == 0; i++)
                m_game.Frame();
            Assert.Equal(1, course.GetScore());
            Assert.Equal("Final Score 1 points", ConfirmResult(RunOutClock(coins), "Final Score", "points", "0Coin Collect"));

            FieldScreen gems = StartSolo(2);
            Enviroment.Enviroment room = Field<Enviroment.Enviroment>(gems, "m_env");
            Assert.IsType<Enviroment.GemRoom>(room);
            Assert.False(Field<RoundOptions>(gems, "m_roundOptions").HasGoat);
            CarryClimber(gems, FirstPrize(gems, "m_gems"));
            for (int i = 0; i < 120 && room.GetScore() == 0; i++)
                m_game.Frame();
            Assert.Equal(1, room.GetScore());
            GameOver over = RunOutClock(gems);
            // The round's end sets the climber down; with no goat it is statue 0, and it is drawn.
            PhysicsShape statue = Assert.Single(Field<List<PhysicsShape>>(gems, "m_statues"));
            Assert.Contains(statue.sprites[0].Position, Drawn<Vector2>(gems, "Position"));
            Assert.Equal("Final Score 1 points", ConfirmResult(over, "Final Score", "points", "0Gem Field"));
        });
    }

    /// <summary>
    /// J11: Man Crafting has no clock and no end; End Turn sets the climber down as a statue
    /// wherever it is (no grip or line to beat, only outside the spawn zones) and hands over a
    /// fresh climber, and does nothing in a spawn zone. The player leaves through the pause menu,
    /// and nothing is saved.
    /// </summary>
    [Fact]
    public void J11_ManCraftingBuildsFreelyWithoutAClock()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;
            SaveManager.Scores.Remove("0");

            FieldScreen craft = StartSolo(7);
            Assert.Equal(GAME_MODES.TUTORIAL, Field<GAME_MODES>(craft, "m_mode"));
            Assert.IsType<Enviroment.DefaultField>(Field<object>(craft, "m_env"));
            Assert.False(craft.TimerCondition);
            int clock = Clock(craft).Time;
            List<PhysicsShape> statues = Field<List<PhysicsShape>>(craft, "m_statues");
            Assert.Single(statues); // the goat

            // Out in the open, high in the air and holding nothing, it sets the climber down.
            CarryClimber(craft, new Vector2(0, -300));
            m_game.Frames(2);
            PhysicsShape first = Field<PhysicsShape>(craft, "m_playerShape");
            m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
            Assert.Equal(2, statues.Count);
            Assert.NotSame(first, Field<PhysicsShape>(craft, "m_playerShape"));
            Assert.Same(craft, ScreenStorage.PeekScreen());
            Assert.Equal(clock, Clock(craft).Time);

            // The fresh climber stands in the spawn zone: End Turn there does nothing.
            PhysicsShape second = Field<PhysicsShape>(craft, "m_playerShape");
            m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
            Assert.Equal(2, statues.Count);
            Assert.Same(second, Field<PhysicsShape>(craft, "m_playerShape"));

            m_game.ExitThroughPause();
            m_game.WaitFor<TopMenu>(5);
            Assert.False(SaveManager.Scores.ContainsKey("0"));
        });
    }

    /// <summary>TopMenu > Basic Mounting > Custom Climb.</summary>
    void ToCustomClimb()
    {
        m_game.ToTopMenu();
        PressAll(Keys.Enter);
        m_game.WaitFor<BasicClimbs>();
        PressAll(Keys.Down, Keys.Down, Keys.Enter);
        m_game.WaitFor<SurvivalSettingsMenu>();
    }

    /// <summary>On a NameEntry: starts it with Enter, types the letters, accepts with Enter.</summary>
    void EnterName(string letters)
    {
        m_game.WaitFor<NameEntry>(5);
        m_game.Press(Keys.Enter);
        foreach (char c in letters)
            m_game.Press((Keys)c);
        m_game.Press(Keys.Enter);
    }

    /// <summary>
    /// J06: a Custom Climb with every option cycled once (Horizontal, Space, Short, Random) and
    /// two players, played until the first player falls in the lava: the other one wins, and
    /// nothing is saved.
    /// </summary>
    [Fact]
    public void J06_CustomClimbStartsWithItsOptionsAndEndsWithAWinner()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;
            int savedKeys = SaveManager.Scores.Count;
            try
            {
                ToCustomClimb();
                PressAll(Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter);
                EnterName("AB");
                if (ScreenStorage.PeekScreen() is SelectTeam)
                    m_game.Press(Keys.Enter);
                m_game.Press(Keys.Enter); // Add Player
                EnterName("CD");
                if (ScreenStorage.PeekScreen() is SelectTeam)
                    m_game.Press(Keys.Enter);
                PressAll(Keys.Down, Keys.Enter); // Begin Match

                m_game.WaitFor<GameController>(5);
                FieldScreen field = Field<FieldScreen>(ScreenStorage.PeekScreen(), "m_field");
                Assert.Equal(GAME_MODES.HORIZ_BASIC_MIN, Field<GAME_MODES>(field, "m_mode"));
                Assert.IsType<Enviroment.SidewaysTower>(Field<object>(field, "m_env"));
                RoundOptions options = Field<RoundOptions>(field, "m_roundOptions");
                Assert.Equal((false, 0.5f, 40000, 1), (options.IsVerticalGoal, options.Gravity, options.TurnTime, options.SpawnRules));
                List<string> names = Field<List<string>>(field, "m_playerNames");
                Assert.Equal(new[] { "AB", "CD" }, names.Select(n => n.Trim()).OrderBy(n => n));

                m_game.Frames(62);
                m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                m_game.WaitFor<FieldScreen>(5);
                CarryClimber(field, new Vector2(800, 400));
                GameOver over = m_game.WaitFor<GameOver>(120);
                Assert.Contains(names[1] + " Wins", DrawnTexts(over));
                m_game.Press(SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
                m_game.WaitFor<TopMenu>(5);
                Assert.Equal(savedKeys, SaveManager.Scores.Count);
            }
            finally
            {
                RoundOptions.IsSpaceOrStorm = 0;
            }
        });
    }

    /// <summary>
    /// J07: each player types a name by keyboard or mouse (Backspace deletes, an empty name is
    /// refused, ten letters at most), gets a flag and picks a saved team or the default one; the
    /// match starts with that list, each name keeping its flag and team.
    /// </summary>
    [Fact]
    public void J07_NameEntryBuildsThePlayerListWithFlagsAndTeams()
    {
        m_game.Run(() =>
        {
            RoundOptions.IsSpaceOrStorm = 0;
            List<OutfitDefinition> reds = new List<OutfitDefinition> { new OutfitDefinition(true) };
            SaveManager.Outfits.Add(reds);
            SaveManager.OutfitTeamNames.Add("Reds");
            try
            {
                ToCustomClimb();
                PressAll(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                NameEntry first = m_game.WaitFor<NameEntry>(5);
                PressAll(Keys.Enter, Keys.Enter); // start, then an empty name
                Assert.False(Field<bool>(first, "m_bChoseName"));
                PressAll(Keys.Z, Keys.O, Keys.E, Keys.Back, Keys.Enter);
                m_game.WaitFor<SelectTeam>(5);
                for (int i = 0; i < SaveManager.Outfits.Count; i++)
                    m_game.Press(Keys.Down); // past "Default Team" to "Load team Reds"
                m_game.Press(Keys.Enter);
                Assert.Same(first, ScreenStorage.PeekScreen());
                m_game.Press(Keys.Enter); // Add Player

                // The second player clicks the M cell of the letter grid, then types the rest.
                m_game.WaitFor<NameEntry>(5);
                m_game.Press(Keys.Enter);
                Vector2 m = (new Vector2(-200, -100 + 2 * 50) + SceneRenderer.GetScreenDim() / 2) * new Vector2(m_game.Device.PresentationParameters.BackBufferWidth, m_game.Device.PresentationParameters.BackBufferHeight) / SceneRenderer.GetScreenDim();
                m_game.Frame(new MouseState((int)m.X, (int)m.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                m_game.Frame(new MouseState((int)m.X, (int)m.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                foreach (char c in "AXIMILIANS")
                    m_game.Press((Keys)c);
                m_game.Press(Keys.Enter);
                m_game.WaitFor<SelectTeam>(5);
                m_game.Press(Keys.Enter); // Default Team
                PressAll(Keys.Down, Keys.Enter); // Begin Match

                m_game.WaitFor<GameController>(5);
                FieldScreen field = Field<FieldScreen>(ScreenStorage.PeekScreen(), "m_field");
                Assert.Equal(GAME_MODES.BASIC_MIN, Field<GAME_MODES>(field, "m_mode"));
                List<TournamentName> names = Field<List<TournamentName>>(field, "m_tourneyNames");
                List<List<OutfitDefinition>> outfits = Field<List<List<OutfitDefinition>>>(field, "m_outfits");
                List<SpriteInstance> flags = Field<List<SpriteInstance>>(field, "m_flags");
                Assert.Equal(new[] { "MAXIMILIAN", "ZO" }, names.Select(n => n.FirstName).OrderBy(n => n));
                int zo = names.FindIndex(n => n.FirstName == "ZO");
                Assert.Same(reds, outfits[zo]);
                Assert.Empty(outfits[1 - zo]);
                Assert.All(flags, Assert.NotNull);
            }
            finally
            {
                int team = SaveManager.Outfits.IndexOf(reds);
                SaveManager.Outfits.RemoveAt(team);
                SaveManager.OutfitTeamNames.RemoveAt(team);
            }
        });
    }
}
