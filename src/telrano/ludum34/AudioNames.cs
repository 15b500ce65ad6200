/*
 * Holds sound and playlist names set in the inspector and plays sounds through MasterAudio,
 * refusing a repeat of the same name inside a time window. Awake registers the instance in
 * Reference.audioNames so other code can reach it. Both play methods pass through shouldPlaySound,
 * which keeps one timestamp per sound name in a shared dictionary and updates it whenever a sound
 * is allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace telrano.ludum34
{
    public class AudioNames : MonoBehaviour {

        public string jumpSFX;
        public string femaleJumpSFX;
        public string walkSFX;

        public string regularDeathSFX;
        public string lavaDeathSFX;
        public string poisonDeathSFX;
        public string spikesDeathSFX;

        public string peasantSpawnSFX;
        public string peasantSlideSFX;

        public string uiButtonSFX;
        public string dashSFX;
        public string dashSFXSolo;
        public string dashSFXSoloFemale;
        public string breakTrap;

        public string untieSFX;
        public string peasantLostSFX;

        public string heavyDoor;
        public string heavyDoorClose;
        public string lightDoor;
        public string typeWriteSFX;
        public string ohSFX;
        public string menuMusicPlaylist;
        public string ingameMusicPlaylist;
        public string ambientRain;
        public string finalPoster;
        public string finalIgor;
        public string igorPointing;

		public string lowIntensityName;
		public string mediumIntensityName;
		public string highIntensityName;
		public string introName;
		public string splashMusicName;
		public string outroName;
		public string gameOver;

        /// <summary>
        /// Maps a sound name to the Time.time at which it last passed the repeat check; an entry
        /// stays until a later call finds it expired.
        /// </summary>
        private Dictionary<string, float> soundsAndTimes = new Dictionary<string, float>();

        void Awake()
        {
            Reference.audioNames = this;
        }

        private bool shouldPlaySound(string sName, float repeatTime)
        {
            bool shouldPlay = true;
            if (soundsAndTimes.ContainsKey(sName))
            {
                // Elapsed time must be strictly greater than repeatTime: with repeatTime 0.2 and a
                // last play at 10.0, calls at 10.1 or 10.2 are refused and the old timestamp is
                // kept, while 10.3 passes.
                if(soundsAndTimes[sName] + repeatTime < Time.time)
                {
                    shouldPlay = true;
                    // The old entry must be removed first because Dictionary.Add below throws on a
                    // key that already exists.
                    soundsAndTimes.Remove(sName);
                }
                else
                {
                    shouldPlay = false;
                }
            }
            if(shouldPlay)
            {
                soundsAndTimes.Add(sName, Time.time);
                return true;
            }
            return false;
        }

        public PlaySoundResult PlaySound3DFollowTransform(string sName, Transform trans, float repeatTime=0.2f)
        {
            if(shouldPlaySound(sName, repeatTime))
                return MasterAudio.PlaySound3DFollowTransform(sName, trans);
            // Null means the sound was throttled, so callers have to check the result before using
            // it.
            return null;
        }

        public void PlaySound2D(string sName, float repeatTime = 0.2f)
        {
            if (shouldPlaySound(sName, repeatTime))
                MasterAudio.PlaySoundAndForget(sName);
        }
    }
}
