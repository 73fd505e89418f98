/*
 * Plays named effect clips through one AudioSource. PlayEffect loads the clip asynchronously and
 * PlayEffectSync loads it in place. Both hand the clip to play, which plays it at once or, for a
 * positive delay, from a coroutine. Empty names, load exceptions and missing clips are logged and
 * drop the request.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Plays sound effects by asset name on its AudioSource.
    /// </summary>
    public class JSoundManager : JSingleton<JSoundManager>
    {
        /// <summary>
        /// Set in the Inspector; both immediate and delayed playback use this source.
        /// </summary>
        [SerializeField]
        protected AudioSource _audioSource;

        /// <summary>
        /// Loads the clip asynchronously, then plays it at the volume after the delay. A name
        /// without a clip is logged and skipped.
        /// </summary>
        public async void PlayEffect(string name, float volume, float delay)
        {
            if (string.IsNullOrEmpty(name))
            {
                JLogger.WriteError("[JSoundManager] no sound name");
                return;
            }

            AudioClip clip = null;
            try
            {
                clip = await JAssetManager.LoadAsync<AudioClip>(name);
            }
            catch (Exception ex)
            {
                JLogger.WriteError("[JSoundManager][{0}]{1}", name, ex.Message);
                return;
            }

            // The manager may have been destroyed while the clip was loading.
            if (this == null)
            {
                return;
            }
            play(name, clip, volume, delay);
        }

        public void PlayEffectSync(string name, float volume, float delay)
        {
            if (string.IsNullOrEmpty(name))
            {
                JLogger.WriteError("[JSoundManager] no sound name");
                return;
            }

            AudioClip clip = null;
            try
            {
                clip = JAssetManager.Load<AudioClip>(name);
            }
            catch (Exception ex)
            {
                JLogger.WriteError("[JSoundManager][{0}]{1}", name, ex.Message);
                return;
            }
            play(name, clip, volume, delay);
        }

        private void play(string name, AudioClip clip, float volume, float delay)
        {
            // Covers a loader that returns null instead of throwing.
            if (clip == null)
            {
                JLogger.WriteError("[JSoundManager] no sound clip : {0}", name);
                return;
            }

            if (delay <= 0f)
            {
                // PlayOneShot lets several effects overlap on the one source.
                _audioSource.PlayOneShot(clip, volume);
            }
            else
            {
                StartCoroutine(play_delayed(clip, volume, delay));
            }
        }

        private IEnumerator play_delayed(AudioClip clip, float volume, float delay)
        {
            // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the delayed sound
            // waits until the game resumes.
            yield return new WaitForSeconds(delay);
            _audioSource.PlayOneShot(clip, volume);
        }
    }
}
