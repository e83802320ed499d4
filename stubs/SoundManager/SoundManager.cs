// Stands in for DigitalRuby's SoundManager (DigitalRuby.SoundManagerNamespace): global music and
// sound volumes over the engine's AudioSource. Music loops at volumeScale * MusicVolume, sounds play
// at volumeScale * SoundVolume; changing a volume rescales the looping music and sounds it
// started. No fades: volumes are set at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DigitalRuby.SoundManagerNamespace
{
    public static class SoundManager
    {
        private static float musicVolume = 1f;
        private static float soundVolume = 1f;

        // Looping music and looping sounds started here, with the volumeScale each was asked for. Keyed
        // by reference: destroyed sources all compare equal to null.
        private static readonly Dictionary<AudioSource, float> music = new Dictionary<AudioSource, float>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<AudioSource, float> loopingSounds = new Dictionary<AudioSource, float>(ReferenceEqualityComparer.Instance);
        // Sources that played one-shots through here (StopAll silences them too).
        private static readonly HashSet<AudioSource> oneShotSources = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);

        public static float MusicVolume
        {
            get { return musicVolume; }
            set
            {
                musicVolume = value;
                Rescale(music, value);
            }
        }

        public static float SoundVolume
        {
            get { return soundVolume; }
            set
            {
                soundVolume = value;
                Rescale(loopingSounds, value);
            }
        }

        /// <summary>
        /// Plays the source's clip as the one looping music: other music started here stops. The
        /// fade is not simulated. persist (keep playing across scenes) needs nothing here: the
        /// music plays for as long as its source's object lives.
        /// </summary>
        public static void PlayLoopingMusic(AudioSource source, float volumeScale, float fadeSeconds, bool persist)
        {
            foreach (AudioSource other in music.Keys.ToList())
            {
                if (!ReferenceEquals(other, source))
                {
                    other.Stop();
                    music.Remove(other);
                }
            }
            loopingSounds.Remove(source);
            music[source] = volumeScale;
            source.loop = true;
            source.volume = volumeScale * musicVolume;
            source.Play();
        }

        public static void StopLoopingMusic(AudioSource source)
        {
            music.Remove(source);
            source.Stop();
        }

        /// <summary>Stops every music, looping sound and one-shot started here.</summary>
        public static void StopAll()
        {
            foreach (AudioSource source in music.Keys.Concat(loopingSounds.Keys).Concat(oneShotSources))
                source.Stop();
            music.Clear();
            loopingSounds.Clear();
            oneShotSources.Clear();
        }

        internal static float PlayOneShot(AudioSource source, AudioClip clip, float volumeScale)
        {
            float volume = volumeScale * soundVolume;
            oneShotSources.Add(source);
            source.PlayOneShot(clip, volume);
            return volume;
        }

        internal static void StopOneShot(AudioSource source, AudioClip clip, float volume)
        {
            // An AudioSource can only stop its one-shots all together; a source that is looping
            // its own clip through here is left playing.
            if (!music.ContainsKey(source) && !loopingSounds.ContainsKey(source))
                source.Stop();
        }

        internal static void PlayLoopingSound(AudioSource source, float volumeScale)
        {
            music.Remove(source);
            loopingSounds[source] = volumeScale;
            source.loop = true;
            source.volume = volumeScale * soundVolume;
            source.Play();
        }

        internal static void StopLoopingSound(AudioSource source)
        {
            loopingSounds.Remove(source);
            source.Stop();
        }

        private static void Rescale(Dictionary<AudioSource, float> table, float volume)
        {
            foreach (KeyValuePair<AudioSource, float> entry in table)
                entry.Key.volume = entry.Value * volume;
        }
    }

    /// <summary>The AudioSource calls of the package, played through SoundManager's volumes.</summary>
    public static class SoundManagerExtensions
    {
        /// <summary>Plays clip once at volumeScale * SoundVolume and returns that volume.</summary>
        public static float PlayOneShotSoundManaged(this AudioSource source, AudioClip clip, float volumeScale = 1f)
        {
            return SoundManager.PlayOneShot(source, clip, volumeScale);
        }

        /// <summary>Stops the one-shot of clip played at volume (as PlayOneShotSoundManaged returned it).</summary>
        public static void StopOneShotSoundManaged(this AudioSource source, AudioClip clip, float volume)
        {
            SoundManager.StopOneShot(source, clip, volume);
        }

        /// <summary>Loops the source's clip at volumeScale * SoundVolume.</summary>
        public static void PlayLoopingSoundManaged(this AudioSource source, float volumeScale = 1f)
        {
            SoundManager.PlayLoopingSound(source, volumeScale);
        }

        public static void StopLoopingSoundManaged(this AudioSource source)
        {
            SoundManager.StopLoopingSound(source);
        }

        /// <summary>Loops the source's clip as the music, at volumeScale * MusicVolume.</summary>
        public static void PlayLoopingMusicManaged(this AudioSource source, float volumeScale, float fadeSeconds, bool persist)
        {
            SoundManager.PlayLoopingMusic(source, volumeScale, fadeSeconds, persist);
        }
    }
}
