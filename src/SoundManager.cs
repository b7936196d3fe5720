using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using GameComponents;

/// <summary>
/// Loads sound effects from WAV files under the content folder and plays the sounds queued in a
/// frame on the next Update, at the settings volume. With no audio device FailedSound is set and
/// every call does nothing.
/// </summary>
public static class SoundManager
{
    public enum SOUND_TYPE
    {
        NON_POSITIONAL
    }

    struct QueuedSound
    {
        public SoundEffect Sound;
        public float Volume;
        public float Pitch;
    }

    /// <summary>
    /// The SFX volume setting, 0 to 1, that every sound's volume is multiplied by.
    /// </summary>
    public static float volumeMod = 1f;

    /// <summary>
    /// Set when no audio device could be opened.
    /// </summary>
    public static bool FailedSound;

    /// <summary>
    /// Plays one sound at a volume and pitch. Tests swap it to see what is played.
    /// </summary>
    public static Func<SoundEffect, float, float, bool> PlaySound = (sound, volume, pitch) => sound.Play(volume, pitch, 0f);

    /// <summary>
    /// Opens the audio device with a tiny silent sound; MonoGame throws NoAudioHardwareException
    /// when it can't. Tests swap it to act out a machine with no sound card.
    /// </summary>
    public static Action OpenDevice = () => new SoundEffect(new byte[2], 11025, AudioChannels.Mono).Dispose();

    static string sm_root;
    static Dictionary<string, SoundEffect> sm_sounds = new Dictionary<string, SoundEffect>();
    static List<QueuedSound> sm_queue = new List<QueuedSound>();

    /// <summary>
    /// Sounds load from the content manager's folder. FailedSound is set if the device won't
    /// open.
    /// </summary>
    public static void Initialize(ContentManager content)
    {
        sm_root = Path.Combine(AppContext.BaseDirectory, content.RootDirectory);
        sm_queue.Clear();
        try
        {
            OpenDevice();
            FailedSound = false;
        }
        catch (Exception e)
        {
            Logger.Log("No audio device: " + e.Message);
            FailedSound = true;
        }
    }

    /// <summary>
    /// Loads name + ".wav" from the content folder once; later calls get the same sound. Null
    /// without an audio device.
    /// </summary>
    public static SoundEffect GetSoundEffect(string name)
    {
        if (FailedSound)
            return null;
        SoundEffect sound;
        if (!sm_sounds.TryGetValue(name, out sound))
        {
            sound = SoundEffect.FromFile(Path.Combine(sm_root, name + ".wav"));
            sound.Name = name;
            sm_sounds[name] = sound;
        }
        return sound;
    }

    /// <summary>
    /// Queues a sound for the next Update. Pitch runs from -1 (an octave down) to 1.
    /// </summary>
    public static void AddSoundToPlay(SoundEffect sound, float volume = 1f, float pitch = 0f, SOUND_TYPE type = 0)
    {
        if (sound == null || FailedSound)
            return;
        sm_queue.Add(new QueuedSound { Sound = sound, Volume = volume, Pitch = pitch });
    }

    /// <summary>
    /// Plays the queued sounds at volume × volumeMod, and empties the queue.
    /// </summary>
    public static void Update(TimeTracker gameTime)
    {
        foreach (QueuedSound q in sm_queue)
            PlaySound(q.Sound, MathHelper.Clamp(q.Volume * volumeMod, 0, 1), MathHelper.Clamp(q.Pitch, -1, 1));
        sm_queue.Clear();
    }
}
