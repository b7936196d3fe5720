using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Screens.Menus;
using TormeBex;
using static GameFixture;

/// <summary>
/// Jobs of the main menu, the options and the save file, done through Game1 by keyboard. Each
/// test starts from the default settings and leaves them so (the save file is in the working
/// folder).
/// </summary>
[Collection("Game")]
public class MenuJobTests
{
    readonly GameFixture m_game;

    public MenuJobTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>
    /// Back to a new player's settings: with no save file, Load gives the defaults.
    /// </summary>
    static void Defaults()
    {
        File.Delete("MountSave.sav");
        SaveManager.Load();
    }

    /// <summary>
    /// The settings as the save file holds them.
    /// </summary>
    static void Reload()
    {
        SaveManager.Load();
        Assert.False(SaveManager.SaveErr);
    }

    /// <summary>
    /// The top screen's option list.
    /// </summary>
    static menus.MenuContainer Menu()
    {
        object screen = ScreenStorage.PeekScreen();
        return Field<menus.MenuContainer>(screen, "m_menu");
    }

    static List<string> Options()
    {
        menus.MenuContainer menu = Menu();
        return Enumerable.Range(0, menu.MaxIndex + 1).Select(menu.GetText).ToList();
    }

    /// <summary>
    /// Goes down the top screen's menu to the option that starts with text and activates it.
    /// </summary>
    void Choose(string text)
    {
        menus.MenuContainer menu = Menu();
        for (int i = 0; i <= menu.MaxIndex && !menu.GetText().StartsWith(text); i++)
            m_game.Press(Keys.Down);
        Assert.StartsWith(text, menu.GetText());
        m_game.Press(Keys.Enter);
    }

    void ToOptions()
    {
        m_game.ToTopMenu();
        Choose("Options");
        m_game.WaitFor<OptionMenu>();
    }

    void WritePng(string path, int width, int height)
    {
        using (Texture2D tex = new Texture2D(m_game.Device, width, height))
        using (FileStream file = File.Create(path))
            tex.SaveAsPng(file, width, height);
    }

    /// <summary>J03: the main menu leads to its categories, and back.</summary>
    [Fact]
    public void J03_MainMenuOpensItsCategoriesAndBack()
    {
        m_game.Run(() =>
        {
            m_game.ToTopMenu();
            m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            m_game.WaitFor<OtherModes>();
            m_game.Press(Keys.Escape);
            m_game.WaitFor<TopMenu>();
        });
    }

    /// <summary>
    /// J01: a save whose key list is cut short is reset to the defaults; at start-up its notice
    /// lies on top of the others, above the controller hint, the logo and the main menu; the logo
    /// closes by itself, and the main menu writes a sound save again.
    /// </summary>
    [Fact]
    public void J01_CorruptSaveIsResetAndItsNoticeComesFirst()
    {
        bool wmpMissing = MusicPlayer.Mp3MusicPlayer.m_wmpMissing;
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                SaveManager.SFXVolume = 3;
                SaveManager.OutfitTeamNames.Add("Lost");
                SaveManager.Outfits.Add(new List<OutfitDefinition> { new OutfitDefinition(false) });
                SaveManager.KeysUsed.RemoveAt(4);
                SaveManager.Save();

                SaveManager.Load();
                Assert.True(SaveManager.SaveErr);
                Assert.Equal(7, SaveManager.SFXVolume);
                Assert.Empty(SaveManager.Outfits);
                Assert.Equal(new[] { Keys.W, Keys.S, Keys.A, Keys.D, Keys.Space }, SaveManager.KeysUsed);

                // Game1's start: no music player either, so that notice shows too.
                MusicPlayer.Mp3MusicPlayer.m_wmpMissing = true;
                while (ScreenStorage.ScreenCount() > 0)
                    ScreenStorage.PopScreen();
                m_game.Game.ReInit();
                List<Type> expected = new List<Type> { typeof(TopMenu), typeof(TitleScreen) };
                if (!Enumerable.Range(0, 4).Any(ControlManager.ControlConn))
                    expected.Add(typeof(ControllerAsk));
                expected.Add(typeof(WMPError));
                if (SoundManager.FailedSound)
                    expected.Add(typeof(SoundError));
                expected.Add(typeof(SaveFileError));
                List<Screen> stack = Stack();
                Assert.Equal(expected, stack.Select(screen => screen.GetType()));

                // The logo closes by itself after 2 s, as the notices above it do.
                while (!(ScreenStorage.PeekScreen() is TitleScreen))
                    ScreenStorage.PopScreen();
                m_game.WaitFor<TopMenu>(200);
                // The main menu wrote a sound save.
                Reload();
            }
            finally
            {
                MusicPlayer.Mp3MusicPlayer.m_wmpMissing = wmpMissing;
                SaveManager.SaveErr = false;
                Defaults();
            }
        });
    }

    /// <summary>
    /// J02: a team pack dropped in the game folder becomes a saved team when the main menu is
    /// built; its images move into the custom folders (replacing one of the same name) and
    /// TeamInfo.txt is gone.
    /// </summary>
    [Fact]
    public void J02_TeamPackIsImportedWhenTheMainMenuIsBuilt()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                WritePng("packface.png", 128, 128);
                WritePng("packbody.png", 300, 400);
                File.WriteAllText("custom_bodies/packbody.png", "older");
                File.WriteAllLines("TeamInfo.txt", new[]
                {
                    "Team Pack", "2",
                    "FaceImg", "packface.png", "FaceNum", "3", "Color", "10", "20", "30", "!",
                    "BodyImg", "packbody.png", "HatNum", "4", "BodyNum", "5", "!",
                });

                m_game.ToTopMenu();

                Assert.False(File.Exists("TeamInfo.txt"));
                Assert.False(File.Exists("packface.png"));
                Assert.False(File.Exists("packbody.png"));
                Reload();
                Assert.Equal(new[] { "Pack" }, SaveManager.OutfitTeamNames);
                Assert.Equal(0, SaveManager.DefaultTeam);
                OutfitDefinition first = SaveManager.Outfits[0][0], second = SaveManager.Outfits[0][1];
                Assert.Equal(2, SaveManager.Outfits[0].Count);
                Assert.Equal((3, new Color(10, 20, 30), ""), (first.Face, first.SkinTone, first.CustomBody));
                Assert.Equal((4, 5, ""), (second.Hat, second.Body, second.CustomFace));
                Assert.Equal("custom_heads/packface.png", first.CustomFace);
                Assert.Equal("custom_bodies/packbody.png", second.CustomBody);
                Assert.True(new FileInfo(first.CustomFace).Length > 0);
                Assert.True(new FileInfo(second.CustomBody).Length > "older".Length);
            }
            finally
            {
                foreach (string f in new[] { "TeamInfo.txt", "packface.png", "packbody.png", "custom_heads/packface.png", "custom_bodies/packbody.png" })
                    File.Delete(f);
                Defaults();
            }
        });
    }

    /// <summary>
    /// J24: Options > Set Controls > Configure Keyboard: Left Foot takes D, and Right Hand, which
    /// had D, gets the free W; the keys are saved.
    /// </summary>
    [Fact]
    public void J24_RebindingAKeyMovesTheClashingSlotAndSaves()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                ToOptions();
                Choose("Set Controls");
                m_game.WaitFor<ControlMenu>();
                Choose("Configure Keyboard");
                m_game.WaitFor<KeyboardMenu>();
                Choose("Left Foot - W");
                m_game.WaitFor<KeyControlSetter>();
                m_game.Press(Keys.D);
                m_game.WaitFor<KeyboardMenu>();

                Assert.Equal("Left Foot - D", Options()[0]);
                Assert.Equal("Right Hand - W", Options()[3]);
                Reload();
                Assert.Equal(new[] { Keys.D, Keys.S, Keys.A, Keys.W, Keys.Space }, SaveManager.KeysUsed);
            }
            finally
            {
                Defaults();
            }
        });
    }

    /// <summary>
    /// J25: Options > Settings: the volumes step up and vibration goes off, saved at once; full
    /// screen off and the 4x3 size restart the game in a 1024x768 window, saved.
    /// </summary>
    [Fact]
    public void J25_SettingsAreAppliedAndSaved()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                ToOptions();
                Choose("Settings");
                m_game.WaitFor<SettingsMenu>();
                Choose("SFX Volume: 7");
                Choose("Music Volume: 7");
                Choose("Controller Vibration: on");
                Assert.Equal(0.8f, SoundManager.volumeMod, 3);
                Assert.Equal(0.8f, MusicPlayer.Mp3MusicPlayer.Volume, 3);
                Assert.Equal(new[] { "SFX Volume: 8", "Music Volume: 8" }, Options().Take(2));
                Assert.Equal("Controller Vibration: off", Options()[5]);
                Reload();
                Assert.Equal((8, 8, false), (SaveManager.SFXVolume, SaveManager.MusicVolume, SaveManager.Vibration));

                Choose("FullScreen: On");
                m_game.WaitFor<SettingsMenu>();
                Choose("Aspect Ratio: 16x9");
                m_game.WaitFor<SettingsMenu>();
                Assert.Equal(1, ScreenStorage.ScreenCount());
                Assert.Equal(new[] { "FullScreen: Off", "Aspect Ratio: 4x3" }, Options().Skip(2).Take(2));
                Assert.False(m_game.Game.graphics.IsFullScreen);
                Assert.Equal(1024, m_game.Device.PresentationParameters.BackBufferWidth);
                Assert.Equal(768, m_game.Device.PresentationParameters.BackBufferHeight);

                Reload();
                Assert.Equal((false, 0), (SaveManager.FullScreen, SaveManager.ResolutionIndex));
            }
            finally
            {
                Defaults();
            }
        });
    }

    /// <summary>
    /// J26: Settings > Safe For Work: saved; the main menu drops "Customize Team" and its climber
    /// wears the suit.
    /// </summary>
    [Fact]
    public void J26_SafeForWorkHidesCustomizingAndDressesClimbersInTheSuit()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                m_game.ToTopMenu();
                Assert.Contains("Customize Team", Options());
                Choose("Options");
                m_game.WaitFor<OptionMenu>();
                Choose("Settings");
                m_game.WaitFor<SettingsMenu>();
                Choose("Safe For Work: no");
                Assert.Equal("Safe For Work: yes", Menu().GetText());
                Assert.False(TextureContainer.HasPage("images/suit"));
                Reload();
                Assert.True(SaveManager.SafeForWork);

                m_game.Press(Keys.Escape);
                m_game.WaitFor<OptionMenu>();
                m_game.Press(Keys.Escape);
                m_game.WaitFor<TopMenu>();
                Assert.DoesNotContain("Customize Team", Options());
                Assert.True(TextureContainer.HasPage("images/suit"));
            }
            finally
            {
                Defaults();
            }
        });
    }

    /// <summary>
    /// J27: Options > Environment cycles Normal, Space, Storm and round again; the choice holds
    /// while the game runs but is not written to the save.
    /// </summary>
    [Fact]
    public void J27_EnvironmentCyclesAndIsNotSaved()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                ToOptions();
                byte[] saved = File.ReadAllBytes("MountSave.sav");
                Choose("Environment: Normal");
                Assert.Equal(("Environment: Space", 1), (Menu().GetText(), GameComponents.RoundOptions.IsSpaceOrStorm));
                Assert.Equal(0.5f, new GameComponents.RoundOptions().Gravity);
                m_game.Press(Keys.Escape);
                m_game.WaitFor<TopMenu>();
                Assert.Equal(saved, File.ReadAllBytes("MountSave.sav"));
                Choose("Options");
                m_game.WaitFor<OptionMenu>();
                Choose("Environment: Space");
                Assert.Equal(("Environment: Storm", 2), (Menu().GetText(), GameComponents.RoundOptions.IsSpaceOrStorm));
                Assert.Equal(400f, new GameComponents.RoundOptions().MaxWind);
                m_game.Press(Keys.Enter);
                Assert.Equal(("Environment: Normal", 0), (Menu().GetText(), GameComponents.RoundOptions.IsSpaceOrStorm));
            }
            finally
            {
                GameComponents.RoundOptions.IsSpaceOrStorm = 0;
                Defaults();
            }
        });
    }

    /// <summary>
    /// J28: Options > Change Default Team 1 / 2 pick a saved team or "Default Team" (none); the
    /// choice is saved and the options menu comes back.
    /// </summary>
    [Fact]
    public void J28_DefaultTeamsArePickedAndSaved()
    {
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                foreach (string name in new[] { "Reds", "Blues" })
                {
                    SaveManager.OutfitTeamNames.Add(name);
                    SaveManager.Outfits.Add(new List<OutfitDefinition> { new OutfitDefinition(false) });
                }
                ToOptions();
                Choose("Change Default Team 1");
                m_game.WaitFor<SelectTeam>();
                Assert.Equal(new[] { "Default Team", "Load team Reds", "Load team Blues" }, Options());
                Choose("Load team Blues");
                m_game.WaitFor<OptionMenu>();
                Choose("Change Default Team 2");
                m_game.WaitFor<SelectTeam>();
                Choose("Load team Reds");
                m_game.WaitFor<OptionMenu>();
                Reload();
                Assert.Equal((1, 0), (SaveManager.DefaultTeam, SaveManager.DefaultTeam2));

                Choose("Change Default Team 2");
                m_game.WaitFor<SelectTeam>();
                Choose("Default Team");
                m_game.WaitFor<OptionMenu>();
                Reload();
                Assert.Equal((1, -1), (SaveManager.DefaultTeam, SaveManager.DefaultTeam2));
            }
            finally
            {
                Defaults();
            }
        });
    }

    /// <summary>J35: Options > Credits opens over the options menu; Escape closes it.</summary>
    [Fact]
    public void J35_CreditsOpenAndClose()
    {
        m_game.Run(() =>
        {
            ToOptions();
            Choose("Credits");
            m_game.WaitFor<CreditsScreen>();
            m_game.Press(Keys.Escape);
            m_game.WaitFor<OptionMenu>();
            Assert.StartsWith("Credits", Menu().GetText());
        });
    }

    /// <summary>
    /// J36: everything the save holds comes back from Save then Load, the scores as the top three
    /// with their poses; a save older than version 6 has no vibration flag and loads with the
    /// default. Key and button art in the game folder replaces the built-in sheets.
    /// </summary>
    [Fact]
    public void J36_SaveAndLoadRoundTripAndCustomArt()
    {
        bool steam = Steam.Manager.IsConnectedSteam;
        m_game.Run(() =>
        {
            try
            {
                Defaults();
                Steam.Manager.IsConnectedSteam = false;
                SaveManager.ResolutionIndex = 0;
                SaveManager.FullScreen = false;
                SaveManager.SFXVolume = 2;
                SaveManager.MusicVolume = 9;
                SaveManager.SafeForWork = true;
                SaveManager.Vibration = false;
                OutfitDefinition outfit = new OutfitDefinition(false) { Face = 5, Hat = 6, Body = 7, SkinTone = new Color(1, 2, 3, 4), CustomFace = "custom_heads/a.png", CustomBody = "custom_bodies/b.png" };
                SaveManager.OutfitTeamNames.AddRange(new[] { "Alpha", "Beta" });
                SaveManager.Outfits.Add(new List<OutfitDefinition> { outfit, new OutfitDefinition(false) });
                SaveManager.Outfits.Add(new List<OutfitDefinition>());
                SaveManager.DefaultTeam = 1;
                SaveManager.DefaultTeam2 = 0;
                SaveManager.KeysUsed = new List<Keys> { Keys.K, Keys.L, Keys.M, Keys.N, Keys.Enter };
                SaveManager.ButtonsUsed = new List<Buttons> { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back };
                foreach (float score in new[] { 5f, 9f, 3f, 7f })
                    SaveManager.AddScore("Basic Climb", score, new List<float> { score }, new List<Vector2> { new Vector2(score, -score) }, 2);

                Reload();
                Assert.Equal((0, false, 2, 9, true, false), (SaveManager.ResolutionIndex, SaveManager.FullScreen, SaveManager.SFXVolume, SaveManager.MusicVolume, SaveManager.SafeForWork, SaveManager.Vibration));
                Assert.Equal(new[] { "Alpha", "Beta" }, SaveManager.OutfitTeamNames);
                Assert.Equal(new[] { 2, 0 }, SaveManager.Outfits.Select(t => t.Count));
                OutfitDefinition back = SaveManager.Outfits[0][0];
                Assert.Equal((5, 6, 7, new Color(1, 2, 3, 4), "custom_heads/a.png", "custom_bodies/b.png"), (back.Face, back.Hat, back.Body, back.SkinTone, back.CustomFace, back.CustomBody));
                Assert.True(SaveManager.Outfits[0][1].IsNil);
                Assert.Equal((1, 0), (SaveManager.DefaultTeam, SaveManager.DefaultTeam2));
                Assert.Equal(new[] { "2Basic Climb" }, SaveManager.Scores.Keys);
                Assert.Equal(new[] { 9f, 7f, 5f }, SaveManager.Scores["2Basic Climb"]);
                Assert.Equal(new[] { 9f, 7f, 5f }, SaveManager.ScorePoseRotations["2Basic Climb"].Select(r => r.Single()));
                Assert.Equal(new[] { 9f, 7f, 5f }, SaveManager.ScorePosePositions["2Basic Climb"].Select(p => p.Single().X));
                Assert.Equal(new[] { Keys.K, Keys.L, Keys.M, Keys.N, Keys.Enter }, SaveManager.KeysUsed);
                Assert.Equal(new[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back }, SaveManager.ButtonsUsed);

                // Version 5: the same file without the closing vibration flag.
                byte[] file = File.ReadAllBytes("MountSave.sav");
                BitConverter.GetBytes(5).CopyTo(file, 0);
                File.WriteAllBytes("MountSave.sav", file.Take(file.Length - 1).ToArray());
                Reload();
                Assert.Equal((true, 9, 1), (SaveManager.Vibration, SaveManager.MusicVolume, SaveManager.DefaultTeam));

                Defaults();
                m_game.ToTopMenu();
                Assert.Equal("images/keySheet", ButtonManager.GetKey(Keys.W).GetSpriteImage().GetSpritePage().Name);
                Assert.Equal("images/BP3_SSTRIP_64", ButtonManager.GetButton(Buttons.A, true).GetSpriteImage().GetSpritePage().Name);
                WritePng(ButtonManager.KEY_SHEET_PATH_1, 1024, 1024);
                WritePng(ButtonManager.BUTTON_SHEET_PATH_BIG, 640, 64);
                Assert.Equal("customkeysheet1", ButtonManager.GetKey(Keys.W).GetSpriteImage().GetSpritePage().Name);
                Assert.Equal("custombuttonsbig", ButtonManager.GetButton(Buttons.A, true).GetSpriteImage().GetSpritePage().Name);
            }
            finally
            {
                File.Delete(ButtonManager.KEY_SHEET_PATH_1);
                File.Delete(ButtonManager.BUTTON_SHEET_PATH_BIG);
                Steam.Manager.IsConnectedSteam = steam;
                Defaults();
            }
        });
    }
}
