/*
 * Serializable subclass of JNetData that adds no fields or behavior.
 */
using GameFramework;
using Newtonsoft.Json;
using System;

namespace Zensator.DreamMagicBattle
{
    [Serializable]
    public class FmNetData : JNetData
    {
    }

}
