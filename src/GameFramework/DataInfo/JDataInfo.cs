using System;

namespace GameFramework.DataInfo
{
    /// <summary>
    /// Base of a table row.
    /// </summary>
    [Serializable]
    public abstract class JDataInfo
    {
        /// <summary>
        /// Called on each row once its table is loaded.
        /// </summary>
        public virtual void OnDeserialized()
        {
        }
    }
}
