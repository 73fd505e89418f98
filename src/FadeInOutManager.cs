/*
 * Runs a splash sequence on the canvas group. It fades from transparent to opaque over duration
 * seconds, waits showImageTIme seconds, then fades back to transparent and loads nextSceneName.
 * StartFade orders these steps through the isCompleteFade flag, which the fade-in sets when it
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeInOutManager : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField] 
    private float duration;
    [SerializeField]
    private float showImageTIme;
    private bool isCompleteFade = false;

    [SerializeField]
    string nextSceneName;
    // Start is called before the first frame update

    void Start()
    {
        StartCoroutine(StartFade());
    }

    IEnumerator StartFade()
    {
        StartCoroutine(FadeInOut(true));

        yield return new WaitUntil(()=> isCompleteFade);

        yield return new WaitForSeconds(showImageTIme);

        StartCoroutine(FadeInOut(false));

    }

    void FadeIn()
    {
        StartCoroutine(FadeInOut(true));
    }

    void FadeOut()
    {
        StartCoroutine(FadeInOut(false));
    }

    IEnumerator FadeInOut(bool isFadein)
    {
        // With duration 0 this is infinity, but the loops are skipped, so alpha jumps straight to
        // its final value.
        var inverseDuration = 1/duration;
        var timer = 0.0f;
        if (isFadein)
        {
            canvasGroup.alpha = 0;
            while (timer < duration)
            {
                // With duration 2 and timer 0.5, alpha is 0.25. The assignment after the loop
                // removes any overshoot from the last frame.
                canvasGroup.alpha = timer * inverseDuration;
                yield return null;
                timer += Time.deltaTime;
            }
            canvasGroup.alpha = 1;
            isCompleteFade = true;
        }
        else
        {
            canvasGroup.alpha = 1;
            while (timer < duration)
            {
                canvasGroup.alpha = 1 - timer * inverseDuration;
                yield return null;
                timer += Time.deltaTime;
            }
            canvasGroup.alpha = 0;
            SceneManager.LoadScene(nextSceneName);
        }
    }


}
