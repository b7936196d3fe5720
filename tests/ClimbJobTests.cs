using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GameComponents;
using Microsoft.Xna.Framework.Input;
using Screens;
using Screens.Menus;
using TormeBex;
using static GameFixture;

/// <summary>
/// The climbing jobs through the game's own menus: the solo Basic Climb (J04), the local 1 vs 1
/// climb (J05), the pre-turn card (J16), the pause (J17) and playing again from the result (J18).
/// The rounds' state is private, so a few reads (and, for the one-minute turn clock, one write)
/// go through reflection.
/// </summary>
[Collection("Game")]
public class ClimbJobTests
{
    readonly GameFixture m_game;

    public ClimbJobTests(GameFixture game)
    {
        m_game = game;
    }

    static MouseState Cursor(int x, int y)
    {
        return new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
    }

    /// <summary>Main menu > Basic Mounting > the option at row, up to the first turn's card.</summary>
    GameController StartClimb(int row)
    {
        RoundOptions.IsSpaceOrStorm = 0;
        m_game.ToTopMenu();
        m_game.Press(Keys.Enter);
        m_game.WaitFor<BasicClimbs>();
        for (int i = 0; i < row; i++)
            m_game.Press(Keys.Down);
        m_game.Press(Keys.Enter);
        return m_game.WaitFor<GameController>(5);
    }

    /// <summary>Waits out the card's one-second guard and starts the turn with End Turn.</summary>
    FieldScreen TakeCard()
    {
        m_game.WaitFor<GameController>(5);
        m_game.Frames(62);
        m_game.Press(Keys.Space);
        return m_game.WaitFor<FieldScreen>(2);
    }

    /// <summary>
    /// Crawls the climber rightwards out of the left spawn zone: each limb in turn is held for
    /// 40 frames with the cursor far to the right, then let go to grip where it lands.
    /// </summary>
    void CrawlOutOfSpawn(FieldScreen f)
    {
        Keys[] limbs = { Keys.D, Keys.S, Keys.A, Keys.W };
        for (int i = 0; i < 900 && (i < 60 || Field<bool>(f, "m_inBadArea")); i++)
            m_game.Frame(Cursor(1200, 400), i % 50 < 40 ? new[] { limbs[(i / 50) % 4] } : new Keys[0]);
        Assert.False(Field<bool>(f, "m_inBadArea"));
    }

    static void ForgetScores(string key)
    {
        SaveManager.Scores.Remove(key);
        SaveManager.ScorePosePositions.Remove(key);
        SaveManager.ScorePoseRotations.Remove(key);
    }

    /// <summary>
    /// J04: a solo Basic Climb has no clock and no end. End Turn inside the spawn zone does
    /// nothing; out of it, the climber becomes a statue and the next one spawns. The player
    /// leaves through the pause menu, and no score is saved.
    /// </summary>
    [Fact]
    public void J04_SoloBasicClimbStacksStatuesUntilLeftThroughThePause()
    {
        m_game.Run(() =>
        {
            ForgetScores("0Basic Climb");
            StartClimb(0);
            FieldScreen field = TakeCard();
            Assert.False(field.TimerCondition);
            IList statues = Field<IList>(field, "m_statues");
            Assert.Single(statues); // the goat
            PhysicsShape climber = Field<PhysicsShape>(field, "m_playerShape");

            m_game.Press(Keys.Space);
            Assert.Single(statues);
            Assert.Same(climber, Field<PhysicsShape>(field, "m_playerShape"));

            CrawlOutOfSpawn(field);
            m_game.Press(Keys.Space);
            Assert.Equal(2, statues.Count);
            Assert.NotSame(climber, Field<PhysicsShape>(field, "m_playerShape"));
            Assert.Same(field, ScreenStorage.PeekScreen()); // no card after the first turn

            m_game.ExitThroughPause();
            m_game.WaitFor<TopMenu>(2);
            Assert.False(SaveManager.Scores.ContainsKey("0Basic Climb"));
        });
    }

    /// <summary>
    /// J05 + J16 + J18: a 1 vs 1 climb shows each turn's card, which ignores End Turn for its
    /// first second and then binds the keyboard to that player; a turn that runs out in the spawn
    /// zone eliminates its player and the other one wins. Esc on the result plays again without
    /// saving anything, and Esc on the new card leaves to the main menu.
    /// </summary>
    [Fact]
    public void J05_OneVsOneEliminationNamesTheOtherPlayerAndPlaysAgain()
    {
        m_game.Run(() =>
        {
            ForgetScores("0Basic Climb");
            GameController card = StartClimb(1);
            string first = Field<TournamentName>(card, "m_name").GetFullName();
            m_game.Press(Keys.Space);
            Assert.Same(card, ScreenStorage.PeekScreen());

            FieldScreen field = TakeCard();
            Assert.Equal(new List<int> { -1, -2 }, Field<List<int>>(field, "m_playerControls"));

            // Stands for the turn's minute running out, which the test can't wait for.
            Field<RoundTimer>(field, "m_timer").Time = 0;
            GameOver over = m_game.WaitFor<GameOver>(2);
            List<string> names = Field<List<string>>(over, "m_playerNames");
            Assert.Equal(2, names.Count);
            Assert.NotEqual(first, names[Field<int>(over, "Loser")]);
            Assert.Contains(first, names);

            m_game.Press(Keys.Escape);
            m_game.WaitFor<GameController>(2);
            Assert.False(SaveManager.Scores.ContainsKey("0Basic Climb"));
            m_game.Frames(62);
            m_game.Press(Keys.Escape);
            m_game.WaitFor<TopMenu>(2);
            Assert.Equal(1, ScreenStorage.ScreenCount());
        });
    }

    /// <summary>
    /// J17: Esc in a round opens the pause; Resume returns to the same round, Restart rebuilds it
    /// (with a fresh first-turn card), and Exit to Main Menu leaves for the main menu alone.
    /// </summary>
    [Fact]
    public void J17_PauseResumesRestartsAndExits()
    {
        m_game.Run(() =>
        {
            StartClimb(0);
            FieldScreen field = TakeCard();
            m_game.Press(Keys.Escape);
            m_game.WaitFor<NewPause>(1);
            m_game.Press(Keys.Enter);
            Assert.Same(field, ScreenStorage.PeekScreen());

            m_game.Press(Keys.Escape);
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            FieldScreen again = TakeCard();
            Assert.NotSame(field, again);
            Assert.Equal(1, ScreenStorage.ScreenCount());

            m_game.ExitThroughPause();
            m_game.WaitFor<TopMenu>(1);
            Assert.Equal(1, ScreenStorage.ScreenCount());
        });
    }
}
