using System.Globalization;
using System.Threading;
using System.Web;
using UnityEngine;

namespace Zensator
{
    public static class JUtil
    {
        private static long _lastUniqueId = 0;

        /// <summary>
        /// Unique within the process and safe from any thread.
        /// </summary>
        public static long CreateUniqueId()
        {
            return Interlocked.Increment(ref _lastUniqueId);
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame; immediate uses DestroyImmediate.
        /// </summary>
        public static void DestroyAllChildren(Transform parentTM, bool immediate)
        {
            if (parentTM == null)
            {
                return;
            }

            for (int i = parentTM.childCount - 1; i >= 0; --i)
            {
                var child = parentTM.GetChild(i).gameObject;
                if (immediate)
                {
                    GameObject.DestroyImmediate(child);
                }
                else
                {
                    GameObject.Destroy(child);
                }
            }
        }

        /// <summary>
        /// Reads exactly three invariant-culture floats, e.g. "1 2.5 3" with ' '. On any failure
        /// it returns false and leaves the vector untouched.
        /// </summary>
        public static bool TryParse(string text, ref Vector3 result, char separator)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var parts = text.Split(separator);
            if (parts.Length != 3)
            {
                return false;
            }

            float x, y, z;
            if (float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                result = new Vector3(x, y, z);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The stage value in the query of the page address, e.g. "https://host/game?stage=3"
        /// gives 3; 0 when it is absent or not a number.
        /// </summary>
        public static int GetStageInUrl()
        {
            string url = Application.absoluteURL;
            if (string.IsNullOrEmpty(url))
            {
                return 0;
            }

            int query_start = url.IndexOf('?');
            if (query_start < 0)
            {
                return 0;
            }

            string query = url.Substring(query_start + 1);
            int fragment_start = query.IndexOf('#');
            if (fragment_start >= 0)
            {
                query = query.Substring(0, fragment_start);
            }

            int stage;
            if (int.TryParse(HttpUtility.ParseQueryString(query)["stage"], NumberStyles.Integer, CultureInfo.InvariantCulture, out stage))
            {
                return stage;
            }
            return 0;
        }
    }
}
