using UnityEngine;

namespace Zensator
{
    public enum eLogColor { RED, CYAN }

    /// <summary>
    /// Writes the framework's log lines to Unity's console.
    /// </summary>
    public static class JLogger
    {
        public static void Write(string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Without args the text is logged as it is, so braces in it need no escaping.
        /// </summary>
        public static void WriteError(string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                Debug.LogError(format);
                return;
            }
            Debug.LogError(string.Format(format, args));
        }

        /// <summary>
        /// Wraps the text in a rich-text colour tag, e.g. RED gives "<color=red>text</color>".
        /// </summary>
        public static void ColorWrite(eLogColor color, string message)
        {
            Debug.Log(string.Format("<color={0}>{1}</color>", color.ToString().ToLowerInvariant(), message));
        }
    }
}
