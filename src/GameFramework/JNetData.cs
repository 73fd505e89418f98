using System;

namespace GameFramework
{
    /// <summary>
    /// Base of the data the game exchanges with its server.
    /// </summary>
    [Serializable]
    public abstract class JNetData
    {
    }
}
