using System.Collections.Generic;

namespace Pelsara.Galaga.Extensions
{
    /// <summary>
    /// Helpers for lists and arrays.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Puts the items in a random order in place (Fisher-Yates, with UnityEngine.Random).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
