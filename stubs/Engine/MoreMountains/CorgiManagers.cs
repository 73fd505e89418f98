// Stand-in for Corgi Engine (MoreMountains.CorgiEngine): level, game and input managers and the engine event, all plain.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
    public enum CorgiEngineEventTypes { LevelStart }

    public struct CorgiEngineEvent
    {
        public CorgiEngineEventTypes EventType;

        public CorgiEngineEvent(CorgiEngineEventTypes eventType)
        {
            EventType = eventType;
        }

        public static void Trigger(CorgiEngineEventTypes eventType) => MMEventManager.TriggerEvent(new CorgiEngineEvent(eventType));
    }

    public enum PauseMethods { PauseMenu, NoPauseMenu }

    public class CheckPoint : MonoBehaviour
    {
    }

    public class LevelManager : MMSingleton<LevelManager>
    {
        public List<Character> Players = new List<Character>();
        public List<CheckPoint> Checkpoints = new List<CheckPoint>();

        // Players are the characters under the manager; they film through the camera under it.
        protected virtual void Start()
        {
            Players.Clear();
            Players.AddRange(GetComponentsInChildren<Character>());
            var sceneCamera = GetComponentInChildren<CameraController>();
            foreach (var player in Players)
                player.SceneCamera = sceneCamera;
            CorgiEngineEvent.Trigger(CorgiEngineEventTypes.LevelStart);
        }
    }

    public class GameManager : MMSingleton<GameManager>
    {
        /// <summary>
        /// The pause method is ignored: no pause menu appears and only Time.timeScale changes,
        /// while Corgi Engine's GameManager also shows its pause screen.
        /// </summary>
        public virtual void Pause(PauseMethods pauseMethod = PauseMethods.PauseMenu) => Time.timeScale = 0f;

        public virtual void UnPause(PauseMethods pauseMethod = PauseMethods.PauseMenu) => Time.timeScale = 1f;
    }

    public class InputManager : MMSingleton<InputManager>
    {
        Coroutine _landing;

        // The first player jumps for half a second, then stands again.
        public virtual void JumpButtonDown()
        {
            // Corgi Engine's InputManager only records the button press for the abilities to read;
            // here the first player's state is set directly, then reset to Idle after 0.5 s of
            // scaled time.
            var player = FirstPlayer();
            if (player == null)
                return;
            player.MovementState.ChangeState(CharacterStates.MovementStates.Jumping);
            if (_landing != null)
                StopCoroutine(_landing);
            _landing = StartCoroutine(Land(player));
        }

        IEnumerator Land(Character player)
        {
            yield return new WaitForSeconds(0.5f);
            _landing = null;
            if (player != null)
                player.MovementState.ChangeState(CharacterStates.MovementStates.Idle);
        }

        // The first player's weapon hits the nearest other live Health for 1.
        public virtual void ShootButtonDown()
        {
            var player = FirstPlayer();
            if (player == null)
                return;
            var own = player.GetComponent<Health>();
            Health target = null;
            float best = float.MaxValue;
            foreach (var health in FindObjectsOfType<Health>())
            {
                float distance = Vector3.Distance(health.transform.position, player.transform.position);
                if (health != own && health.CurrentHealth > 0 && distance < best)
                {
                    target = health;
                    best = distance;
                }
            }
            if (target != null)
                target.Damage(1, player.gameObject, 0f, 0f);
        }

        static Character FirstPlayer()
        {
            var levelManager = FindObjectOfType<LevelManager>();
            return levelManager != null && levelManager.Players.Count > 0 ? levelManager.Players[0] : null;
        }
    }

    public class SoundManager : MMSingleton<SoundManager>
    {
    }

    public class UIManager : MMSingleton<UIManager>
    {
    }
}
