using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using menus;
using ControlHandler;
using Renderer;

/// <summary>
/// ControlManager fed made-up device states, read as the game's own classes read it. In the
/// renderer's collection, since the tests move the shared camera.
/// </summary>
[Collection("Game")]
public class InputTests
{
    readonly GameFixture m_gfx;

    public InputTests(GameFixture gfx)
    {
        m_gfx = gfx;
    }

    /// <summary>
    /// A frame with these keys down and the mouse far off every menu row.
    /// </summary>
    static void Frame(params Keys[] keys)
    {
        // Placed at 100000, 100000 so the cursor cannot highlight a menu row.
        MouseState mouse = new MouseState(100000, 100000, 0, ButtonState.Released, ButtonState.Released,
            ButtonState.Released, ButtonState.Released, ButtonState.Released);
        ControlManager.SetState(new KeyboardState(keys), mouse);
    }

    static void PadFrame(int pad, Buttons buttons)
    {
        // The other three pads stay at default states with nothing pressed.
        GamePadState[] pads = new GamePadState[4];
        pads[pad] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        ControlManager.SetState(new KeyboardState(), new MouseState(), pads);
    }

    static void MouseFrame(Vector2 pixels)
    {
        MouseState mouse = new MouseState((int)pixels.X, (int)pixels.Y, 0, ButtonState.Released, ButtonState.Released,
            ButtonState.Released, ButtonState.Released, ButtonState.Released);
        ControlManager.SetState(new KeyboardState(), mouse);
    }

    /// <summary>
    /// A keyboard player as PlayerController.SetControls builds one.
    /// </summary>
    static PlayerInput KeyboardPlayer(int controlIndex)
    {
        SaveManager.Load();
        return new PlayerInput(controlIndex, new List<Buttons>(), new List<Keys>(SaveManager.KeysUsed), null, SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
    }

    [Fact]
    public void KeyPressIsSeenOnceThenNotWhileHeld()
    {
        ControlManager.ActiveMenuIndex = 0;
        // An empty frame first, so Enter on the next one is a new press.
        Frame();
        Frame(Keys.Enter);
        Assert.True(ControlManager.KeyPressed(Keys.Enter));
        Assert.True(ControlManager.PressedActivate(ControlManager.ActiveMenuIndex));
        // The same key on a second frame counts as held, not pressed.
        Frame(Keys.Enter);
        Assert.True(ControlManager.KeyHeld(Keys.Enter));
        Assert.False(ControlManager.KeyPressed(Keys.Enter));
        Assert.False(ControlManager.PressedActivate(ControlManager.ActiveMenuIndex));
    }

    [Fact]
    public void PadPressIsSeenOnceOnItsOwnPad()
    {
        Frame();
        PadFrame(1, Buttons.A);
        Assert.True(ControlManager.PressedActivate(1));
        Assert.False(ControlManager.PressedActivate(0));
        // DetectInput names the pad that newly pressed; it is negative once the press is only
        // held.
        Assert.Equal(1, ControlManager.DetectInput());
        PadFrame(1, Buttons.A);
        Assert.True(ControlManager.HoldingButton(1, Buttons.A));
        Assert.False(ControlManager.PressedActivate(1));
        Assert.True(ControlManager.DetectInput() < 0);
    }

    [Fact]
    public void NegativeMenuIndexRoutesPlayerToKeyboardBindings()
    {
        ControlManager.ActiveMenuIndex = -1;
        PlayerInput player = KeyboardPlayer(ControlManager.ActiveMenuIndex);
        // A negative index makes the player mouse-controlled.
        Assert.True(player.IsMouseControlled);
        Frame();
        // Pad 0's buttons do not reach a keyboard player.
        PadFrame(0, Buttons.A | Buttons.Start);
        Assert.False(player.IsPressed(0));
        Frame(SaveManager.KeysUsed[0], SaveManager.KeysUsed[(int)MENUCONTROLMAP.CHECK_MARK]);
        Assert.True(player.IsPressed(0));
        Assert.False(player.IsPressed(1));
        // The CHECK_MARK key, held along with action 0's key, completes the hit.
        Assert.True(player.HitComplete());
        Frame(SaveManager.KeysUsed[0]);
        Assert.False(player.IsPressed(0));
        Assert.True(player.IsHolding(0));
    }

    [Fact]
    public void CursorMapsToWorldPointUnderMovedCamera()
    {
        Vector2 dim = SceneRenderer.GetScreenDim();
        // Matches ControlManager's resolution to the renderer's, so cursor pixels map onto the
        // same screen.
        ControlManager.SetScreenRes((int)dim.X, (int)dim.Y);
        PlayerInput player = KeyboardPlayer(-1);

        // Camera moved, zoom 1: 50 units right of the screen centre is 50 right of the camera.
        SceneRenderer.MoveCamera(new Vector2(300, -200), 0, 1);
        MouseFrame(dim / 2 + new Vector2(50, 0));
        Assert.Equal(new Vector2(350, -200), ControlManager.CursorPositionCamera());
        // Cursor 50 units right of (300, -200) gives a direction of (0.5, 0); the second case has
        // the same 50-unit offset and the same result.
        Assert.Equal(new Vector2(0.5f, 0), player.Direction(new Vector2(300, -200)));

        // Zoomed in 2x: 100 pixels right of the centre is 50 world units right of the camera.
        SceneRenderer.MoveCamera(new Vector2(100, 0), 0, 2);
        MouseFrame(dim / 2 + new Vector2(100, 0));
        Assert.Equal(new Vector2(0.5f, 0), player.Direction(new Vector2(100, 0)));
        // Puts the shared camera back for other tests.
        SceneRenderer.MoveCamera(Vector2.Zero, 0, 1);
    }

    [Fact]
    public void MenuMovesOncePerKeyPressAndRunsTheRowOnce()
    {
        MenuContainer menu = null;
        List<string> ran = new List<string>();
        // The textures need the GL thread, so the menu is built there.
        m_gfx.Run(() =>
        {
            RandomGenConst.Init();
            RandomGenIncon.Init();
            RandomGenOther.Init();
            TextureContainer.Initialize(m_gfx.Device, m_gfx.Game.Content);
            SoundManager.Initialize(m_gfx.Game.Content);
            menu = new MenuContainer(false);
            foreach (string option in new[] { "Play", "Options", "Back" })
                menu.AddOption(option, () => ran.Add("highlight " + option), () => ran.Add(option), new List<string>());
        });
        TimeTracker frame = new TimeTracker { ElapsedMilli = 16, FractionOfSecond = 0.016f };

        // TopMenu gives the menu to pad 0; the keyboard drives it all the same.
        ControlManager.ActiveMenuIndex = 0;
        // The second Down is held, so it doesn't move the highlight; the held Enter doesn't run
        // Options twice; Escape runs Back without highlighting it.
        foreach (Keys[] keys in new[] { new Keys[0], new[] { Keys.Down }, new[] { Keys.Down }, new[] { Keys.Enter },
            new[] { Keys.Enter }, new Keys[0], new[] { Keys.Escape } })
        {
            Frame(keys);
            menu.HandleInput(frame);
        }
        Assert.Equal(new[] { "highlight Options", "Options", "Back" }, ran);
    }
}
