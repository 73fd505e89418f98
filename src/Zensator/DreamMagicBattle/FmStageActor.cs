/*
 * An enemy tied to one word. Every hit reported by its Corgi Health plays the word's English sound
 * and then its Korean meaning, and pops the word above the enemy as floating text. When health
 * reaches zero, the enemy adds its Score to FmNetDataCenter, drops an item labelled with the same
 * word, shows the gained score on the main game window and destroys itself. Both the floating text
 * and the item are instantiated through the level and added to its StageObj list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using MoreMountains.Tools;
using DG.Tweening;
using MoreMountains.CorgiEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmStageActor : FmStageObject
    {
        [System.Serializable]
        public class NSetting
        {
            public string EnemyName;
            public int MaxHP;
            public string HitSound;
            public string HitEffect;
            public string HitHudText;
            public string DeathEffect;
            public string DropItem;
            public string KoreanWordSound;
        }
        public NSetting Setting;

        /// <summary>
        /// These points are added to FmNetDataCenter.Score on death, and the gain-score HUD counts
        /// up to them.
        /// </summary>
        public int Score;

        private float _currentHP;

        Health _health;

        Animator _animator;

        protected CharacterPause _corgiCharacterPause;
        protected CharacterHorizontalMovement _corgiCharacterHorizontalMovement;

        const string _itemPath = "04. Item/Item";

        /// <summary>
        /// Holds every floating word this actor has spawned. Entries are never removed, so the
        /// animation coroutines skip entries they have already animated by checking scale and
        /// alpha.
        /// </summary>
        private Queue<GameObject> _alphabetFX = new Queue<GameObject>();

        //-----------------------------------------------------------------------
        public override void Awake()
        {
            base.Awake();
            _health = GetComponent<Health>();
            // Subscribing here ties hit handling to Health, so the actor needs a Health component
            // or this line throws.
            _health.OnHit += OnHit;
            _currentHP = Setting.MaxHP;

            _animator = GetComponentInChildren<Animator>();

            _corgiCharacterPause = GetComponent<CharacterPause>();
            _corgiCharacterHorizontalMovement = GetComponent<CharacterHorizontalMovement>();
        }

        public override void OnEnable()
        {
            base.OnEnable();
        }

        public virtual void OnDisable()
        {

        }
        public void OnHit()
        {
            Debug.Log("OnHit");

            PlayEnglishSound();
            // The Korean sound comes 0.5 s after the English one, so each hit plays the word first
            // and then its meaning. The level runs it, so it still plays after the killing hit.
            FmStageGameLevel.Instance.StartCoroutine(PlayKoreanSound());
            PlayHitSound();

            SpawnHitHudText();

            // The target is set before OnDeath, because ShowHUD_GainScore reads CurrentTarget.
            FmWindow_MainGame.Instance.CurrentTarget = this;
            if (_health.CurrentHealth <= 0)
            {
                OnDeath();
                return;
            }
        }

        public void OnDeath()
        {
            Debug.Log("OnDeath");

            // Destroy takes effect only at the end of the frame, so the HUD call below can still
            // read this actor's position and Score.
            FmNetDataCenter.Score += Score;

            SpawnDropItem();
            FmWindow_MainGame.Instance.ShowHUD_GainScore(true);

            Destroy(this.gameObject);
        }
       
        public void PlayHitSound()
        {
            JSoundManager.Instance.PlayEffect(Setting.HitSound, 1, 0);
        }

        public void PlayEnglishSound()
        {
            // The clip is looked up by the DropItem word, the same text shown in the floating text
            // and on the dropped item. Each enemy's sound clip therefore has to carry its word as
            // its name.
            var clipName = Setting.DropItem;
            JSoundManager.Instance.PlayEffectSync(clipName, 2f, 0);
            Debug.Log("영단어 사운드 재생");
        }

        public void SpawnHitEffect()
        {
            FmStageGameLevel.Instance.InstantiatePrefab(Setting.HitEffect, transform.position, Quaternion.identity);
        }

        //프리팹을 처리해줄 메서드
        public void SpawnHitHudText()
        {
            makeAlphabet();
            if(_alphabetFX?.Count != 0)
            {
                // StartCoroutine runs each coroutine at once up to its first yield. All tweens
                // therefore start in this frame, even when this actor is destroyed right after on
                // a killing hit.
                StartCoroutine(sizeupAlphabet(10));
                StartCoroutine(moveAlphabet(1));
                StartCoroutine(fadeAlphabet(0));
            }
        }

        public void SpawnDropItem()
        {
            // An empty DropItem means the enemy drops nothing.
            if (StringExtensions.IsEmpty(Setting.DropItem))
            {
                return;
            }

            // The item appears one unit above the enemy, and FmStageItem then pushes it upward.
            FmStageItem spawnedItem = FmStageGameLevel.Instance.InstantiatePrefab(_itemPath, transform.position + Vector3.up, Quaternion.identity).GetComponent<FmStageItem>();
            spawnedItem.Setting.ItemText.text = Setting.DropItem;
            FmStageGameLevel.Instance.StageObj.Add(spawnedItem.gameObject); // ★ Stage가 끝나면 파괴시키기
        }


        public IEnumerator PlayKoreanSound()
        {
            // 0.5초 대기
            yield return new WaitForSeconds(0.5f);

            var clipName = Setting.KoreanWordSound;
            JSoundManager.Instance.PlayEffectSync(clipName, 2f, 0);

            Debug.Log("뜻 사운드 재생");
        }
        
        private void makeAlphabet()
        {
            var dropItem = Setting.DropItem;
            // The text spawns three units above the enemy, two units above the spot where a
            // dropped item appears.
            Vector3 dropEffectPos = transform.position + new Vector3(0, 3, 0);
            GameObject spawnedItemFx = FmStageGameLevel.Instance.InstantiatePrefab("05. Effect/HitHudText", dropEffectPos, Quaternion.identity);
            var tmp = spawnedItemFx.GetComponentInChildren<TextMeshPro>();
            tmp.text = dropItem;
            _alphabetFX.Enqueue(spawnedItemFx);
            FmStageGameLevel.Instance.StageObj.Add(spawnedItemFx);
        }

        private IEnumerator sizeupAlphabet(float scale)
        {
            foreach (var fx in _alphabetFX)
            {
                var beforeScale = fx.transform.lossyScale;
                // An x scale of 0.2 or more means the entry was already enlarged, so only new
                // entries grow. A scale of 0.1 becomes 1.0 with the factor of 10.
                if (beforeScale.x >= 0.2f) continue;
                fx.transform.DOScaleX(beforeScale.x * scale, 1f).SetEase(Ease.OutElastic);
                fx.transform.DOScaleY(beforeScale.y * scale, 1f).SetEase(Ease.OutElastic);
            }
            yield return null;
        }

        private IEnumerator moveAlphabet( float value)
        {
            foreach (var fx in _alphabetFX)
            {
                var beforePos = fx.transform.position;
                if (beforePos.y < fx.transform.position.y) continue;
                fx.transform.DOMoveY(beforePos.y + value, 1f);
            }
            yield return new WaitForSeconds(2);
        }

        private IEnumerator fadeAlphabet(float value)
        {
            foreach (var fx in _alphabetFX)
            {
                // An alpha below 1 means the entry is already fading. Each word therefore fades
                // only once, to the alpha passed in (0 here), and its SpriteRenderer fades with
                // it.
                if (fx.GetComponentInChildren<TextMeshPro>().alpha < 1) continue;
                fx.GetComponentInChildren<TextMeshPro>().DOFade(value, 1f).SetEase(Ease.InQuint);
                fx.GetComponentInChildren<SpriteRenderer>().DOFade(value, 1f).SetEase(Ease.InQuint);
            }
            yield return null;
        }
    }
}
