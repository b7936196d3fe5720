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

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>Every string a screen queues for drawing in one Draw.</summary>
    static List<string> DrawnTexts(Screen screen)
    {
        FieldInfo queue = typeof(SceneRenderer).GetField("sm_queue", BindingFlags.NonPublic | BindingFlags.Static);
        SceneRenderer.EndRendering();
        screen.Draw(new TimeTracker { ElapsedMilli = 16, FractionOfSecond = 1f / 60f });
        List<string> texts = new List<string>();
        foreach (object item in (IList)queue.GetValue(null))
        {
            string text = (string)item.GetType().GetField("Text").GetValue(item);
            if (text != null)
                texts.Add(text);
        }
        SceneRenderer.EndRendering();
        return texts;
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
        m_game.Press(SaveManager.KeysUsed[4]);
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
        m_game.Press(SaveManager.KeysUsed[4]);
        m_game.WaitFor<TopMenu>(5);
        Assert.Equal(new List<float> { shown }, SaveManager.Scores[key]);
        return line;
    }

    /// <summary>J08: Long Distance Climb and 5 Minute Dash, to "Height Reached" and a saved score.</summary>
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
            ConfirmResult(RunOutClock(climb), "Height Reached", "feet", "0Long Distance Climb");

            FieldScreen dash = StartSolo(3);
            Assert.IsType<Enviroment.DefaultField>(Field<object>(dash, "m_env"));
            Assert.InRange(Clock(dash).Time, 295000, 300000);
            ConfirmResult(RunOutClock(dash), "Height Reached", "feet", "0" + "5 min Dash");
        });
    }
}
