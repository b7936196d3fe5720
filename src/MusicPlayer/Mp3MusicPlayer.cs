using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using GameComponents;

namespace MusicPlayer
{
    /// <summary>
    /// Plays one track or a playlist through MonoGame's MediaPlayer. Song names are paths under
    /// Content/music without the ".ogg", e.g. "incompetech/Eighties Action".
    /// </summary>
    public static class Mp3MusicPlayer
    {
        /// <summary>
        /// Set when the music can't be started. Without an audio device SoundManager has already
        /// said so, and the music just stays off.
        /// </summary>
        public static bool m_wmpMissing;

        static List<string> sm_songs = new List<string>();
        static int sm_track;
        static bool sm_replay;
        static bool sm_playing;
        static float sm_volume = 1f;
        static Song sm_song;
        static Random sm_random = new Random();

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public static float Volume
        {
            get { return sm_volume; }
            set
            {
                sm_volume = MathHelper.Clamp(value, 0, 1);
                MediaPlayer.Volume = sm_volume;
            }
        }

        /// <summary>
        /// Plays one track, looped if shouldReplay. Unless forceReplay, a track already playing
        /// goes on undisturbed.
        /// </summary>
        public static void Initialize(string song, bool shouldReplay, bool forceReplay)
        {
            Start(new List<string> { song }, shouldReplay, forceReplay, 0);
        }

        /// <summary>
        /// Plays the songs in turn, from the first when fieldInit (a networked round) and from a
        /// random one otherwise, going round again if shouldReplay.
        /// </summary>
        public static void Initialize(List<string> songs, bool shouldReplay, bool forceReplay, bool fieldInit)
        {
            Start(songs, shouldReplay, forceReplay, fieldInit ? 0 : sm_random.Next(songs.Count));
        }

        static void Start(List<string> songs, bool shouldReplay, bool forceReplay, int track)
        {
            sm_replay = shouldReplay;
            if (!forceReplay && sm_playing && songs.SequenceEqual(sm_songs))
                return;
            sm_songs = new List<string>(songs);
            sm_track = track;
            Play();
        }

        /// <summary>
        /// Moves the playlist on when a track ends.
        /// </summary>
        public static void Update(TimeTracker gameTime)
        {
            if (!sm_playing || MediaPlayer.State != MediaState.Stopped)
                return;
            sm_track++;
            if (sm_track >= sm_songs.Count)
            {
                if (!sm_replay)
                {
                    sm_playing = false;
                    return;
                }
                sm_track = 0;
            }
            Play();
        }

        static void Play()
        {
            sm_playing = false;
            if (m_wmpMissing || SoundManager.FailedSound || sm_songs.Count == 0)
                return;
            try
            {
                string name = sm_songs[sm_track];
                string path = Path.Combine(AppContext.BaseDirectory, "Content", "music", name + ".ogg");
                Song old = sm_song;
                sm_song = Song.FromUri(name, new Uri(path));
                MediaPlayer.Play(sm_song);
                MediaPlayer.Volume = sm_volume;
                old?.Dispose();
                sm_playing = true;
            }
            catch (Exception e)
            {
                Logger.Log("Music can't start: " + e.Message);
                m_wmpMissing = true;
            }
        }
    }
}
