/*
 * Boots and drives the game loop: the constructor publishes the instance through a static field,
 * seeds three random generators, loads saved settings and picks a back buffer size from either the
 * desktop display mode or the saved resolution entry. XNA's base Initialize calls LoadContent, so
 * the first LoadContent runs while firstInit is true. ReInit calls it again later with the flag
 * false, which reapplies the buffer settings and skips the once-only Manager setup. Each frame,
 * Update refreshes input before the screens use it, and Draw lets the screen stack issue its
 * drawing before SceneRenderer renders the scene, each phase wrapped in Profilehelper timers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using TormeBex;
using MathTools;
using GameComponents;
using Renderer;
using Screens;
using Screens.Menus;
using Steam;

/// <summary>
/// This is the main type for your game
/// </summary>
public class Game1 : Microsoft.Xna.Framework.Game
{
    /// <summary>
    /// Reached through the static game field, which the constructor sets before this manager is
    /// created.
    /// </summary>
    public GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;
    /// <summary>
    /// Separate trackers for Update and Draw, created in LoadContent; each is advanced from the
    /// frame's GameTime before being handed to the subsystems.
    /// </summary>
    TimeTracker m_updateTime;
    TimeTracker m_drawTime;
    /// <summary>
    /// Set to the newest instance in the constructor; ExitGame and the buffer setup below read
    /// through it.
    /// </summary>
    public static Game1 game;

    /// <summary>
    /// True only while Initialize runs, which is when the first LoadContent call happens;
    /// LoadContent uses it to tell the startup pass from a ReInit.
    /// </summary>
    bool firstInit;

    public Game1()
    {
        Logger.Log("Creating Game1");
        // Assigned first so the buffer code below can already go through Game1.game.
        game = this;
        graphics = new GraphicsDeviceManager(this);
        Logger.Log("Created GraphicsDeviceManager");
        Content.RootDirectory = "Content";
        Logger.Log("Set RootDirectory");
        RandomGenConst.Init();
        RandomGenIncon.Init();
        RandomGenOther.Init();
        Logger.Log("Initiated Rand Generators");
        // Settings must be loaded here because the fullscreen flag and resolution index read just
        // below come from them.
        SaveManager.Load();
        Logger.Log("Initiated Settings Data");


        // Fullscreen takes the desktop's current display mode size; windowed takes the saved
        // resolution entry, whose X is the width and Y the height, truncated to int.
        if (SaveManager.FullScreen)
        {
            Logger.Log("setting fullscreen buffers");
            Game1.game.graphics.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            Game1.game.graphics.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            Logger.Log("set fullscreen buffers");
        }
        else
        {
            Logger.Log("setting windowed buffers");
            Game1.game.graphics.PreferredBackBufferHeight = (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).Y;
            Game1.game.graphics.PreferredBackBufferWidth = (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).X;
            Logger.Log("set windowed buffers");
        }

        // Only preferences are set here; the device is created later from them, so no ApplyChanges
        // call is needed yet.
        Game1.game.graphics.IsFullScreen = SaveManager.FullScreen;
        Logger.Log("set Windowed/Fullscreen");           
    }


    /// <summary>
    /// Allows the game to perform any initialization it needs to before starting to run.
    /// This is where it can query for any required services and load any non-graphic
    /// related content.  Calling base.Initialize will enumerate through any components
    /// and initialize them as well.
    /// </summary>
    protected override void Initialize()
    {
        // Raised around base.Initialize so the LoadContent it triggers knows it is the first pass;
        // cleared afterwards so ReInit calls take the reconfigure branch.
        firstInit = true;

        Logger.Log("Initializing");
        base.Initialize();
        Logger.Log("Initialized Base");
        // Runs after base.Initialize because it reads GraphicsDevice, which exists only once the
        // device has been created.
        InitWindow();
        firstInit = false;
    }

    public void InitWindow()
    {

        // Gives ControlManager the same width and height that were chosen for the back buffer.
        if (SaveManager.FullScreen)
            ControlManager.SetScreenRes(GraphicsDevice.Adapter.CurrentDisplayMode.Width,GraphicsDevice.Adapter.CurrentDisplayMode.Height);
        else
            ControlManager.SetScreenRes((int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).X, (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).Y);
    }


    /// <summary>
    /// LoadContent will be called once per game and is the place to load
    /// all of your content.
    /// </summary>
    protected override void LoadContent()
    {
        // New trackers on every call, so a ReInit restarts the frame timing.
        m_updateTime = new TimeTracker();
        m_drawTime = new TimeTracker();

        // Skipped on the first pass because the constructor already set these preferences; on a
        // ReInit the saved settings may have changed, so they are reapplied, committed with
        // ApplyChanges, and InitWindow then refreshes the ControlManager size.
        if (!firstInit)
        {
            if (SaveManager.FullScreen)
            {
                Logger.Log("setting fullscreen buffers in LoadContent");
                Game1.game.graphics.PreferredBackBufferWidth = GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                Game1.game.graphics.PreferredBackBufferHeight = GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                Logger.Log("set fullscreen buffers in LoadContent");
            }
            else
            {
                Logger.Log("setting windowed buffers in LoadContent");
                Game1.game.graphics.PreferredBackBufferHeight = (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).Y;
                Game1.game.graphics.PreferredBackBufferWidth = (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).X;
                Logger.Log("set windowed buffers in LoadContent");
            }
            Game1.game.graphics.IsFullScreen = SaveManager.FullScreen;
            Logger.Log("applying graphics changes");
            Game1.game.graphics.ApplyChanges();
            Logger.Log("applied graphics changes");
            InitWindow();




        }

        Logger.Log("Initializing Texture Container");
        // These subsystems are initialized on both passes, so every ReInit calls their Initialize
        // again with the current device and content.
        TextureContainer.Initialize(GraphicsDevice, Content);
        Logger.Log("Initializing Control Manager");
        ControlManager.Initialize(GraphicsDevice);
        Logger.Log("Initializing Scene Renderer");
        // The renderer is sized from the saved resolution entry in both windowed and fullscreen
        // mode.
        SceneRenderer.Initialize(GraphicsDevice, Content, (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).X, (int)SettingsMenu.GetRes(SaveManager.ResolutionIndex).Y);
        Logger.Log("Initializing Sound Manager");
        SoundManager.Initialize(Content);
        Logger.Log("Initializing Screen Storage");
        ScreenStorage.Initialize(this);
        Logger.Log("Initializing Name Generation");
        NameGenerator.Init();

        Logger.Log("Initializing Particles");
        ParticleManager.Initialize();
        LayeredParticleManager.Init();

        // Manager is set up only on the startup pass; a ReInit does not call Init again.
        if (firstInit)
        {
            Logger.Log("Initializing Steam Manager");
            Manager.Init();
        }



        Logger.Log("Initializing Startup Menu");
        // The screens are constructed in this order and the references are not kept, so whatever
        // they do happens in their constructors.
        new TopMenu();
        new TitleScreen();
        bool foundController = false;
        Logger.Log("Checking for Controllers");
        // Checks the four controller slots 0 to 3; only when none is connected is the controller
        // prompt screen created.
        for (int i = 0; i < 4; i++)
        {
            if (ControlManager.ControlConn(i))
            {
                Logger.Log("Found Controller " + i);
                foundController = true;
            }
        }
        if (!foundController)
        {
            Logger.Log("Adding Controller Ask Screen");
            new ControllerAsk();
        }

        // Each failure flag raised by an earlier step adds its own error screen after the startup
        // menus.
        if (MusicPlayer.Mp3MusicPlayer.m_wmpMissing)
        {
            Logger.Log("WMP not found");
            new WMPError();
        }
        if (SoundManager.FailedSound)
        {
            Logger.Log("Sound Effect Failure");
            new SoundError();
        }
        if (SaveManager.SaveErr)
        {
            Logger.Log("Save File Error");
            new SaveFileError();
        }

        // Profiling is set up but switched off, and the Entire timer is started once here.
        Profilehelper.Init();
        Profilehelper.Enabled = false;
        Profilehelper.StartTimer(ProfileTypes.Entire);


    }

    /// <summary>
    /// Starts false; ShowPurchaseScreen sets it to false and IsTrial reports it.
    /// </summary>
    static bool isTrial = false;

    /// <summary>
    /// Re-runs LoadContent with firstInit false, which reapplies the saved graphics settings and
    /// rebuilds the subsystems and startup screens.
    /// </summary>
    public void ReInit()
    {
        Logger.Log("Re-Initializing");
        LoadContent();
    }


    /// <summary>
    /// UnloadContent will be called once per game and is the place to unload
    /// all content.
    /// </summary>
    protected override void UnloadContent()
    {
    }




    /// <summary>
    /// Allows the game to run logic such as updating the world,
    /// checking for collisions, gathering input, and playing audio.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Update(GameTime gameTime)
    {
        // The Update timer is started first and ended last so it covers the whole frame's logic.
        Profilehelper.StartTimer(ProfileTypes.Update);
        m_updateTime.Update(gameTime);
        TextDrawFlickerManager.Update(m_updateTime);
        MusicPlayer.Mp3MusicPlayer.Update(m_updateTime);

        SceneRenderer.Update(m_updateTime);
        // Input is refreshed before the screens read it below.
        ControlManager.UpdateInput(gameTime);

        // Screen input is handled only while the window is active, but the screens still update
        // every frame.
        if (this.IsActive)
        {
            ScreenStorage.HandleInput(m_updateTime);
        }

        Manager.Update();
        
        ScreenStorage.Update(m_updateTime);
        SoundManager.Update(m_updateTime);
        base.Update(gameTime);
        Profilehelper.EndTimer(ProfileTypes.Update);
    }

    /// <summary>
    /// Logging is ended first, then Manager is shut down and Exit is requested on the static
    /// instance.
    /// </summary>
    public static void ExitGame()
    {
        Logger.Log("Ending Logging");
        Logger.EndLogging();
        
        Manager.ShutDown();
        game.Exit();
    }

    public static void ShowPurchaseScreen(int controlIndex)
    {
        isTrial = false;
    }

    /// <summary>
    /// The Xbox LIVE sign-in prompt. No sign-in service runs here (stubs/XnaNet), so there is
    /// nothing to show.
    /// </summary>
    public static void CheckSignIn()
    {
    }

    public static bool IsTrial()
    {
        return isTrial;
    }
    public void DrawComponentsStart(TimeTracker gameTime)
    {
        // Lets the screen stack issue its draw calls; the scene itself is rendered afterwards in
        // DrawComponentsEnd.
        Profilehelper.StartTimer(ProfileTypes.DrawPartial);
        
        ScreenStorage.Draw(gameTime);
        Profilehelper.EndTimer(ProfileTypes.DrawPartial);
    }

    public void DrawComponentsEnd(TimeTracker gameTime)
    {
        // Reads the renderer's current effect mode and sets it back before RenderScene and
        // EndRendering.
        int effecto = SceneRenderer.GetEffectMode();
        SceneRenderer.SetEffect(effecto);
        SceneRenderer.RenderScene();
        SceneRenderer.EndRendering();
        // Once the frame is rendered, re-issues the camera with its current position and zoom and
        // 0 as the middle argument.
        SceneRenderer.MoveCamera(SceneRenderer.GetCameraPosition(), 0f, SceneRenderer.GetCameraZoom());
        
    }

    /// <summary>
    /// This is called when the game should draw itself.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Draw(GameTime gameTime)
    {
        Profilehelper.StartTimer(ProfileTypes.Draw);
        m_drawTime.Update(gameTime);
        // Anything the scene leaves uncovered shows as sky blue.
        GraphicsDevice.Clear(Color.SkyBlue);

        // Screens draw first, then the scene is rendered; DrawPartial2 times only the rendering
        // half.
        DrawComponentsStart(m_drawTime);
        Profilehelper.StartTimer(ProfileTypes.DrawPartial2);
        DrawComponentsEnd(m_drawTime);
        Profilehelper.EndTimer(ProfileTypes.DrawPartial2);
        
        base.Draw(gameTime);
        Profilehelper.EndTimer(ProfileTypes.Draw);
    }
}
