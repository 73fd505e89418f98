/*
 * A word item dropped by a defeated enemy. It launches upward when enabled and can be collected
 * half a second later. When the player actor touches it, it reports its displayed word to the
 * level and removes itself.
 */
using UnityEngine;
using TMPro;
using MoreMountains.CorgiEngine;
using System.Collections;

namespace Zensator.DreamMagicBattle
{
    public class FmStageItem : FmStageObject
    {
        [System.Serializable]
        public class NSetting
        {
            internal string ItemName;
            public TextMeshPro ItemText;
            public int MaxFontSize = 240;
        }
        public NSetting Setting;

        BoxCollider2D _boxCollider2D;
        Rigidbody2D _rigidbody2D;

        //-----------------------------------------------------------------------
        public override void Awake()
        {
            base.Awake();

            _boxCollider2D = GetComponent<BoxCollider2D>();
            // The collider starts disabled so the player, who may be standing on the spawn spot,
            // cannot collect the item at once. ActiveCollision turns it on after 0.5 s.
            _boxCollider2D.enabled = false;
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
        public override void OnEnable()
        {
            _rigidbody2D.AddForce(Vector2.up * 400f);
            StartCoroutine(ActiveCollision());
        }

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            FmMainActor mainActor = collider.GetComponent<FmMainActor>();
            if (null == mainActor)
            {
                return;
            }
            // Destroy is deferred to the end of the frame, so ItemText can still be read on the
            // next line.
            Destroy(this.gameObject);
            FmStageGameLevel.Instance.OnPickupItem(Setting.ItemText.text);
        }

        public IEnumerator ActiveCollision()
        {
            yield return new WaitForSeconds(0.5f);
            _boxCollider2D.enabled = true;
        }

    }
}
