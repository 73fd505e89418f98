// Stand-in for Corgi Engine (MoreMountains.CorgiEngine): the character, its abilities and health, all plain.
using System;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
    public class CharacterStates
    {
        public enum MovementStates { Idle, Walking, Jumping }
    }

    public class Character : MonoBehaviour
    {
        [NonSerialized] public MMStateMachine<CharacterStates.MovementStates> MovementState = new MMStateMachine<CharacterStates.MovementStates>();
        public CameraController SceneCamera;
    }

    public class CorgiController : MonoBehaviour
    {
    }

    public class CharacterPause : MonoBehaviour
    {
    }

    public class CharacterHorizontalMovement : MonoBehaviour
    {
    }

    public class MovingPlatform : MonoBehaviour
    {
    }

    public class CameraController : MonoBehaviour
    {
    }

    public class Health : MonoBehaviour
    {
        public int InitialHealth = 10;
        public int MaximumHealth = 10;
        public int CurrentHealth;

        public delegate void OnHitDelegate();
        public OnHitDelegate OnHit;

        protected virtual void Awake()
        {
            CurrentHealth = InitialHealth;
        }

        // Health goes down (not below 0), then OnHit; an already dead Health takes no more damage.
        public virtual void Damage(int damage, GameObject instigator, float flickerDuration, float invincibilityDuration)
        {
            // Instigator, flicker and invincibility are ignored and reaching 0 triggers no death,
            // unlike Corgi Engine's Health, which grants brief invulnerability and kills at 0.
            if (CurrentHealth <= 0)
                return;
            CurrentHealth = Math.Max(0, CurrentHealth - damage);
            OnHit?.Invoke();
        }
    }
}
