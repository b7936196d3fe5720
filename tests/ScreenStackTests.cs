using GameComponents;

/// <summary>
/// The rules of the screen stack that every job rests on, with the game's own overlays
/// (NewPause, TitleScreen) above a screen that records what reaches it.
/// </summary>
[Collection("Game")]
public class ScreenStackTests
{
    readonly GameFixture m_game;

    public ScreenStackTests(GameFixture game)
    {
        m_game = game;
    }

    class ProbeScreen : Screen
    {
        public int Updates, Draws, Inputs;
        public string Regained;

        public ProbeScreen() : base(false, false, false) { }
        public override void Update(TimeTracker gameTime) { Updates++; }
        public override void Draw(TimeTracker gameTime) { Draws++; }
        public override void HandleInput(TimeTracker gameTime) { Inputs++; }
        public override void OnRegainFocus(string applicatorInfo) { Regained = applicatorInfo; }
    }

    static ProbeScreen FreshProbe()
    {
        while (ScreenStorage.ScreenCount() > 0)
            ScreenStorage.PopScreen();
        return new ProbeScreen();
    }

    [Fact]
    public void PopHandsItsTextToTheNewTop()
    {
        m_game.Run(() =>
        {
            ProbeScreen probe = FreshProbe();
            new ProbeScreen();
            ScreenStorage.PopScreen("Restart");
            Assert.Equal("Restart", probe.Regained);
            Assert.Same(probe, ScreenStorage.PeekScreen());
        });
    }

    [Fact]
    public void ParentFlagsDecideWhichLowerScreensUpdateDrawAndTakeInput()
    {
        m_game.Run(() =>
        {
            // An offline pause draws the frozen round beneath it, takes the input alone.
            ProbeScreen probe = FreshProbe();
            new NewPause(0, false);
            m_game.Frames(3);
            Assert.Equal((0, 3, 0), (probe.Updates, probe.Draws, probe.Inputs));

            // A networked pause keeps the match beneath it running.
            probe = FreshProbe();
            new NewPause(0, true);
            m_game.Frames(3);
            Assert.Equal((3, 3, 0), (probe.Updates, probe.Draws, probe.Inputs));

            // The title logo lets the menu beneath it update, but hides it.
            probe = FreshProbe();
            new TitleScreen();
            m_game.Frames(3);
            Assert.Equal((3, 0, 0), (probe.Updates, probe.Draws, probe.Inputs));

            // Alone on the stack, the screen gets every call.
            ScreenStorage.PopScreen();
            m_game.Frames(2);
            Assert.Equal((5, 2, 2), (probe.Updates, probe.Draws, probe.Inputs));
        });
    }

    [Fact]
    public void ScreenCanPopItselfWhileConstructedOrUpdated()
    {
        m_game.Run(() =>
        {
            // A pause opened with under a second on the round timer resumes at once.
            ProbeScreen probe = FreshProbe();
            new NewPause(0, false, new RoundTimer(500, () => { }));
            Assert.Same(probe, ScreenStorage.PeekScreen());
            Assert.Equal(1, ScreenStorage.ScreenCount());

            // The title logo pops itself from its own Update after two seconds.
            new TitleScreen();
            for (int i = 0; i < 400 && ScreenStorage.PeekScreen() != probe; i++)
                m_game.Frame();
            Assert.Same(probe, ScreenStorage.PeekScreen());
            Assert.Equal("", probe.Regained);
        });
    }

    [Fact]
    public void PoppingAnEmptyStackDoesNothing()
    {
        m_game.Run(() =>
        {
            FreshProbe();
            ScreenStorage.PopScreen();
            ScreenStorage.PopScreen("Restart");
            Assert.Equal(0, ScreenStorage.ScreenCount());
            Assert.Null(ScreenStorage.PeekScreen());
            m_game.Frame();
        });
    }
}
