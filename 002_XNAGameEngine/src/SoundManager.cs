using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;



namespace XNAGameEngine
{
    /// <summary>
    /// Plays sound bank cues and keeps the ones started with StartSound by name, so they can be
    /// stopped, paused and resumed later.
    /// </summary>
    public class SoundManager
    {
        bool paused;

        /// <summary>
        /// A single emitter is shared, so every positioned call overwrites its position before use.
        /// </summary>
        AudioEmitter audioEmitter = new AudioEmitter();
        Dictionary<String, Cue> activeSounds = new Dictionary<string, Cue>();
        AudioEngine audioEngine;
        SoundBank soundBank;
        AudioListener audioListener;

        public SoundManager(AudioEngine audioEngine, SoundBank soundBank, AudioListener audioListener)
        {
            this.audioEngine = audioEngine;
            this.soundBank = soundBank;
            this.audioListener = audioListener;
        }

        public void SetCategoryVolume(string category, float volume)
        {
            // The category name must exist in the audio engine, or the lookup fails.
            audioEngine.GetCategory(category).SetVolume(volume);
        }

        /// <summary>
        /// Plays a sound from a cue name at a given vector 2 position in space 
        /// </summary>
        /// <param name="soundName">The name of the sound as defined in the sound bank</param>
        /// <param name="position">The location that the sound should play from relative to the center</param>
        public void PlaySound(String soundName, Vector2 position)
        {
            audioEmitter.Position = new Vector3(position.X, position.Y, 0);
            // Fire-and-forget: the cue is not tracked, so it cannot be stopped or paused through
            // this manager.
            soundBank.PlayCue(soundName, audioListener, audioEmitter);
        }
        /// <summary>
        /// Play a sound that has no position (not effected by 3d processing)
        /// </summary>
        /// <param name="soundName">The name of the sound as defined in the sound bank</param>
        public void PlaySound(string soundName)
        {
            soundBank.PlayCue(soundName);
        }

        /// <summary>
        /// Starts a sound that can be controlled after it has been launched
        /// </summary>
        /// <param name="soundName">The name of the sound as defined in the sound bank</param>
        /// <returns>The cue that is controlling the playback of that sound</returns>
        public Cue StartSound(String soundName)
        {

            Cue cue = soundBank.GetCue(soundName);
            // Only one tracked cue per name is kept; starting a name that is still tracked, such
            // as one whose cue has finished, tracks the new cue in its place.
            cue.Play();
            activeSounds[soundName] = cue;

            return cue;
        }

        /// <summary>
        /// Starts a 3d sound that can be controlled after it has been launched
        /// </summary>
        /// <param name="soundName">The name of the sound as defined in the sound bank</param>
        /// <param name="position">The location that the sound should play from relative to the center</param>
        /// <returns>The cue that is controlling the playback of that sound</returns>
        public Cue StartSound(String soundName, Vector2 position)
        {
            audioEmitter.Position = new Vector3(position.X, position.Y, 0);
            Cue cue = soundBank.GetCue(soundName);
            // The 3D settings are applied before Play, so the first audible frame is already
            // positioned.
            cue.Apply3D(audioListener, audioEmitter);
            cue.Play();
            activeSounds[soundName] = cue;
            return cue;
        }

        public bool IsPlaying(string soundName)
        {
            // Reports whether the name is tracked, not whether the cue is still audible; a cue
            // that finished stays listed until stopped.
            return activeSounds.ContainsKey(soundName);
        }

        /// <summary>
        /// Stops a sound that is currently playing
        /// </summary>
        /// <param name="soundName">The name of the sound as defined in the sound bank</param>
        /// <param name="stopOptions">A value that defines how the sound should end</param>
        public void StopSound(String soundName, AudioStopOptions stopOptions)
        {
            // Throws if the name is not tracked.
            activeSounds[soundName].Stop(stopOptions);
            activeSounds.Remove(soundName);
        }

        /// <summary>
        /// Changes a playing cue3d to a new position in the world
        /// </summary>
        /// <param name="cue">The cue that is playing the desired sound</param>
        /// <param name="position">The new position for the sound at a location in the world</param>
        public void PositionSound(Cue cue, Vector2 position)
        {
            audioEmitter.Position = new Vector3(position.X, position.Y, 0);
            // Re-apply this each time the emitter or the listener moves; the position does not
            // follow on its own.
            cue.Apply3D(audioListener, audioEmitter);
        }

        /// <summary>
        /// Stops all playing sounds
        /// </summary>
        public void StopAllSounds()
        {
            foreach (Cue cue in activeSounds.Values)
            {
                cue.Stop(AudioStopOptions.AsAuthored);
            }
            // The list is cleared after the loop, since changing a dictionary while enumerating it
            // throws.
            activeSounds.Clear();
        }

        /// <summary>
        /// Pauses all playing sounds
        /// </summary>
        public void PausePlayback()
        {
            foreach (Cue cue in activeSounds.Values)
            {
                cue.Pause();
            }
            paused = true;
        }

        /// <summary>
        /// Resumes all sounds that have been paused
        /// </summary>
        public void ResumePlayback()
        {
            // The flag skips resuming when nothing was paused.
            if (paused)
            {
                foreach (Cue cue in activeSounds.Values)
                {
                    cue.Resume();
                }
                paused = false;
            }
        }
    }
}
