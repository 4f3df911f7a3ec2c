using UnityEngine;

namespace Pelsara.Framework.Utilities
{
    /// <summary>
    /// Stores booleans in PlayerPrefs as the ints 1 and 0.
    /// </summary>
    public static class PlayerPrefsUtility
    {
        /// <summary>
        /// The stored value, or defaultValue when the key was never set.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
