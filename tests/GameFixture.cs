using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// The game itself, Game1, running under Xvfb for the tests of the "Game" collection, with a
/// fresh save in the test's output folder. GL calls must come from the thread that made the
/// context, so tests hand their work to Run, which executes it on that thread; Frame runs one
/// real frame of the game with the given keys down and mouse state.
/// </summary>
public sealed class GameFixture : IDisposable
{
    readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();
    Game1 m_game;

    public GameFixture()
    {
        Thread thread = new Thread(() =>
        {
            foreach (Action a in m_work.GetConsumingEnumerable())
                a();
        });
        thread.IsBackground = true;
        thread.Start();
        Run(() =>
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            File.Delete("MountSave.sav");
            ControlManager.FedKeys = new KeyboardState();
            ControlManager.FedMouse = new MouseState();
            m_game = new Game1();
            m_game.RunOneFrame();
        });
    }

    public Game1 Game { get { return m_game; } }

    public GraphicsDevice Device { get { return m_game.GraphicsDevice; } }

    /// <summary>
    /// Runs one frame of the game (Update then Draw) with these keys held and this mouse.
    /// </summary>
    public void Frame(MouseState mouse, params Keys[] keys)
    {
        ControlManager.FedKeys = new KeyboardState(keys);
        ControlManager.FedMouse = mouse;
        m_game.RunOneFrame();
    }

    public void Frame(params Keys[] keys)
    {
        Frame(new MouseState(), keys);
    }

    /// <summary>
    /// The mouse over a world point while the camera is at the origin, zoom 1, with the left or
    /// right button down.
    /// </summary>
    public MouseState MouseAt(Vector2 world, bool down, bool rightDown = false)
    {
        Vector2 dim = Renderer.SceneRenderer.GetScreenDim();
        PresentationParameters pp = Device.PresentationParameters;
        Vector2 pixel = (world + dim / 2) * new Vector2(pp.BackBufferWidth, pp.BackBufferHeight) / dim;
        return new MouseState((int)pixel.X, (int)pixel.Y, 0, down ? ButtonState.Pressed : ButtonState.Released,
            ButtonState.Released, rightDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released);
    }

    /// <summary>
    /// Runs frames with nothing pressed.
    /// </summary>
    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Frame();
    }

    /// <summary>
    /// Presses and lets go of a key, a frame each.
    /// </summary>
    public void Press(Keys key)
    {
        Frame(key);
        Frame();
    }

    /// <summary>
    /// Runs frames until the top screen is of type T, or fails after the given number of frames.
    /// </summary>
    public T WaitFor<T>(int maxFrames = 600) where T : Screen
    {
        for (int i = 0; i < maxFrames && !(ScreenStorage.PeekScreen() is T); i++)
            Frame();
        return Assert.IsType<T>(ScreenStorage.PeekScreen());
    }

    /// <summary>
    /// Renders the queued frame into a width x height target cleared to black and returns its
    /// pixels.
    /// </summary>
    public Color[] Render(int width, int height)
    {
        Color[] pixels = new Color[width * height];
        using (RenderTarget2D target = new RenderTarget2D(Device, width, height))
        {
            Device.SetRenderTarget(target);
            Device.Clear(Color.Black);
            Renderer.SceneRenderer.RenderScene();
            Renderer.SceneRenderer.EndRendering();
            Device.SetRenderTarget(null);
            target.GetData(pixels);
        }
        return pixels;
    }

    /// <summary>
    /// Leaves a round through its pause menu: Esc, then "Exit to Main Menu".
    /// </summary>
    public void ExitThroughPause()
    {
        Press(Keys.Escape);
        WaitFor<Screens.NewPause>(1);
        Press(Keys.Down);
        Press(Keys.Down);
        Press(Keys.Enter);
    }

    /// <summary>
    /// Starts the game over as the settings menu does (Game1.ReInit), then closes the start-up
    /// notices above the main menu.
    /// </summary>
    public Screens.Menus.TopMenu ToTopMenu()
    {
        while (ScreenStorage.ScreenCount() > 0)
            ScreenStorage.PopScreen();
        m_game.ReInit();
        while (!(ScreenStorage.PeekScreen() is Screens.Menus.TopMenu))
            ScreenStorage.PopScreen();
        Frames(2);
        return (Screens.Menus.TopMenu)ScreenStorage.PeekScreen();
    }

    /// <summary>
    /// A private field of a game object, declared on its class or a base class.
    /// </summary>
    public static T Field<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null)
                return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>
    /// The screens on the stack, bottom first.
    /// </summary>
    public static List<Screen> Stack()
    {
        return (List<Screen>)typeof(ScreenStorage).GetField("sm_screens", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    public void Run(Action action)
    {
        Exception error = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            m_work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
        }
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    public void Dispose()
    {
        Run(() => m_game.Dispose());
        m_work.CompleteAdding();
    }
}

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
