using System.Collections;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Closes windows and fades the whole screen through its own CanvasGroup. Fades run on
    /// unscaled time, because the game pauses by Time.timeScale.
    /// </summary>
    public class JWindowManager : JSingleton<JWindowManager>
    {
        [SerializeField]
        protected CanvasGroup _fadeCanvasGroup;

        /// <summary>
        /// Fades the overlay to opaque, then runs the action.
        /// </summary>
        public void FadeOut(System.Action action, float seconds)
        {
            StartCoroutine(fade_coroutine(1f, seconds, action));
        }

        /// <summary>
        /// Fades the overlay to clear, then runs the action.
        /// </summary>
        public void FadeIn(System.Action action, float seconds)
        {
            StartCoroutine(fade_coroutine(0f, seconds, action));
        }

        /// <summary>
        /// Fades out, runs the action while the screen is covered, then fades in; each fade takes
        /// the given seconds.
        /// </summary>
        public void FadeOutIn(float seconds, System.Action action)
        {
            FadeOut(() =>
            {
                action?.Invoke();
                FadeIn(null, seconds);
            }, seconds);
        }

        public void CloseWindow(JWindow_base window, bool destroy)
        {
            if (window == null)
            {
                return;
            }

            window.gameObject.SetActive(false);
            if (destroy)
            {
                window.Destroy();
            }
        }

        private IEnumerator fade_coroutine(float target_alpha, float seconds, System.Action action)
        {
            var canvas_group = _fadeCanvasGroup;
            float start_alpha = canvas_group.alpha;
            float elapsed = 0f;
            while (elapsed < seconds)
            {
                set_alpha(canvas_group, Mathf.Lerp(start_alpha, target_alpha, elapsed / seconds));
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
            set_alpha(canvas_group, target_alpha);

            action?.Invoke();
        }

        private void set_alpha(CanvasGroup canvas_group, float alpha)
        {
            canvas_group.alpha = alpha;
            // The overlay swallows clicks as long as it covers anything.
            canvas_group.blocksRaycasts = alpha > 0f;
        }
    }
}
