/*
 * The base for stage objects; it gives subclasses empty virtual Awake and OnEnable hooks to
 * override.
 */
using Zensator.DreamMagicBattle;
using UnityEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmStageObject : FmBaseObject
    {
        public virtual void Awake()
        {
        }

        public virtual void OnEnable()
        {

        }
    }
}
