// Stand-in for Master Audio (DarkTonic.MasterAudio), the sound device: it keeps which named sounds
// are playing and each sound group's volume. Nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlayingSound
    {
        internal PlayingSound(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        /// <summary>Ends this one sound.</summary>
        public void Stop()
        {
            MasterAudio.Playing.Remove(this);
        }
    }

    public class PlaySoundResult
    {
        public PlayingSound ActingVariation { get; internal set; }
    }

    public static class MasterAudio
    {
        /// <summary>The sounds playing now, oldest first.</summary>
        public static readonly List<PlayingSound> Playing = new List<PlayingSound>();
        /// <summary>Each sound group's volume, once one was set.</summary>
        public static readonly Dictionary<string, float> GroupVolumes = new Dictionary<string, float>();

        public static bool PlaySoundAndForget(string sType)
        {
            Playing.Add(new PlayingSound(sType));
            return true;
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans)
        {
            PlayingSound sound = new PlayingSound(sType);
            Playing.Add(sound);
            return new PlaySoundResult { ActingVariation = sound };
        }

        public static void StopAllOfSound(string sType)
        {
            Playing.RemoveAll(s => s.name == sType);
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
            StopAllOfSound(sType);
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            GroupVolumes[sType] = newVolume;
        }
    }
}
