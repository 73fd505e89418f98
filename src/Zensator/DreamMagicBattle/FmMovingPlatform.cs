/*
 * A stage object that caches the Corgi MovingPlatform component on its own GameObject after the
 * base Awake has run. Its enable and disable handlers only call into the base class.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using DG.Tweening;

namespace Zensator.DreamMagicBattle
{
    public class FmMovingPlatform : FmStageObject
    {
        MovingPlatform _movingPlatform;

        //-----------------------------------------------------------------------
        public override void Awake()
        {
            base.Awake();

            _movingPlatform = GetComponent<MovingPlatform>();
        }
        public override void OnEnable()
        {
            base.OnEnable();

        }
        public void OnDisable()
        {
            base.OnEnable();
        }
    }
}
