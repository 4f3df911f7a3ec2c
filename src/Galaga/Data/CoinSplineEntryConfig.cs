/*
 * Serializable, read-only settings for one coin spline entry. It holds a coin spline string, a
 * duration in whole seconds (default 3) and the number of coins spawned (default 10), and exposes
 * each through a getter only.
 */
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    [System.Serializable]
    public class CoinSplineEntryConfig
    {
        #region Serialized Fields
        [SerializeField]
        private int durationInSeconds = 3;
        [SerializeField]
        private string coinSpline = string.Empty;
        [SerializeField]
        private int amountOfCoinsSpawned = 10;
        #endregion

        public int DurationInSeconds
        {
            get { return durationInSeconds; }
        }

        public string CoinSpline
        {
            get { return coinSpline; }
        }

        public int AmountOfCoinsSpawned
        {
            get { return amountOfCoinsSpawned; }
        }
    }
}
