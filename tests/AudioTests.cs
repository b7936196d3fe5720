using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using MusicPlayer;

/// <summary>
/// With no sound card, OpenAL Soft opens only with ALSOFT_DRIVERS=null. It is set here, before
/// anything touches OpenAL, unless the environment sets it already.
/// </summary>
static class NoSoundCard
{
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    [ModuleInitializer]
    internal static void Init()
    {
        if (OperatingSystem.IsLinux())
            setenv("ALSOFT_DRIVERS", "null", 0);
    }
}

/// <summary>
/// SoundManager and Mp3MusicPlayer on the silent placeholder content, as the game calls them. In
/// the renderer's collection: disposing its Game shuts OpenAL down, so these must run before.
/// </summary>
[Collection("Game")]
public class AudioTests
{
    static ContentManager GameContent()
    {
        return new ContentManager(new GameServiceContainer(), "Content");
    }

    [Fact]
    public void QueuedSoundPlaysOnceOnNextUpdateAtSettingsVolume()
    {
        List<(SoundEffect sound, float volume, float pitch)> played = new List<(SoundEffect, float, float)>();
        Func<SoundEffect, float, float, bool> play = SoundManager.PlaySound;
        SoundManager.PlaySound = (s, v, p) => { played.Add((s, v, p)); return play(s, v, p); };
        try
        {
            SoundManager.Initialize(GameContent());
            Assert.False(SoundManager.FailedSound);
            SaveManager.Load();
            SoundEffect slap = SoundManager.GetSoundEffect("sfx/slap3");
            Assert.Same(slap, SoundManager.GetSoundEffect("sfx/slap3"));

            // As MenuContainer queues a slap when the cursor moves down.
            SoundManager.AddSoundToPlay(slap, 1f, -.2f);
            Assert.Empty(played);
            SoundManager.Update(new TimeTracker());
            Assert.Single(played);
            Assert.Same(slap, played[0].sound);
            Assert.Equal(SaveManager.SFXVolume / 10f, played[0].volume, 5);
            Assert.Equal(-.2f, played[0].pitch, 5);
            SoundManager.Update(new TimeTracker());
            Assert.Single(played);
        }
        finally
        {
            SoundManager.PlaySound = play;
        }
    }

    [Fact]
    public void PlaylistMovesToItsNextTrack()
    {
        SoundManager.Initialize(GameContent());
        CommonComponents.PlaySong(true);
        Assert.False(Mp3MusicPlayer.m_wmpMissing);
        Assert.Equal("incompetech/Hero Down", MediaPlayer.Queue.ActiveSong.Name);

        // The placeholder tracks last a second.
        Stopwatch watch = Stopwatch.StartNew();
        while (MediaPlayer.Queue.ActiveSong.Name == "incompetech/Hero Down" && watch.Elapsed.TotalSeconds < 10)
        {
            Thread.Sleep(20);
            Mp3MusicPlayer.Update(new TimeTracker());
        }
        Assert.Equal("incompetech/Majestic Hills", MediaPlayer.Queue.ActiveSong.Name);
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
    }

    [Fact]
    public void FailedDeviceSetsFailedSoundAndDoesNotThrow()
    {
        Action open = SoundManager.OpenDevice;
        SoundManager.OpenDevice = () => throw new NoAudioHardwareException("no device");
        try
        {
            SoundManager.Initialize(GameContent());
            Assert.True(SoundManager.FailedSound);
            SoundEffect slap = SoundManager.GetSoundEffect("sfx/slap1");
            SoundManager.AddSoundToPlay(slap, 1f, 0f, 0);
            SoundManager.Update(new TimeTracker());

            // TopMenu starts its music; the sound notice covers it, so no music notice too.
            Mp3MusicPlayer.Initialize("incompetech/Eighties Action", true, false);
            Assert.False(Mp3MusicPlayer.m_wmpMissing);
        }
        finally
        {
            SoundManager.OpenDevice = open;
            SoundManager.Initialize(GameContent());
        }
    }
}
