/*
 * Caches the Corgi Engine character components of the player actor once in Awake, so subclasses
 * can read them through the protected fields. FmStageItem treats whatever carries this component
 * as the player. OnEnable and OnDisable are empty virtual hooks for subclasses.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmMainActor : FmBaseObject
    {
        [System.Serializable]
        public class NSetting
        {
        }
        public NSetting Setting;

        protected Character _corgiCharacter;
        protected CorgiController _corgiController;
        protected CharacterPause _corgiCharacterPause;
        protected CharacterHorizontalMovement _corgiCharacterHorizontalMovement;

        Animator _animator;

       
        //-----------------------------------------------------------------------
        public virtual void Awake()
        {
            // GetComponentInChildren checks this object first and then its children, and keeps the
            // first Animator it finds.
            _animator = GetComponentInChildren<Animator>();
            _corgiCharacter = GetComponent<Character>();
            _corgiController = GetComponent<CorgiController>();
            _corgiCharacterPause = GetComponent<CharacterPause>();
            _corgiCharacterHorizontalMovement = GetComponent<CharacterHorizontalMovement>();
        }

        public virtual void OnEnable()
        {

        }
        public virtual void OnDisable()
        {

        }
    }
}
