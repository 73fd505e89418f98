/*
 * Loading window that publishes itself as a static instance on Awake and shows a progress value
 * from 0 to 1 on a slider and as a rounded percentage.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;

namespace Zensator
{
    public class JWindow_Loading : JWindow_base
    {
        public static JWindow_Loading Instance;

        public Slider LoadingSlider;
        public Text LoadingPercent;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void SetProgress(float progress)
        {
            LoadingSlider.value = progress;
            // The 0 format rounds to a whole number; 0.456 becomes 45.6 and displays as "46 %".
            LoadingPercent.text = string.Format("{0:0} %", progress * 100);
        }

    } // class
} // namespace
