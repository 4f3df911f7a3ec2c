using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data.Gacha
{
    /// <summary>
    /// How each gacha item type is revealed; the gacha screen needs an entry for every type.
    /// </summary>
    [CreateAssetMenu(fileName = "GachaItemsConfig", menuName = "ScriptableObject/Galaga/Config/GachaItemsConfig")]
    public class GachaItemsConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private List<GachaItemConfig> gachaItemConfigs = new List<GachaItemConfig>();
        #endregion

        #region Methods
        /// <summary>
        /// Returns null, with an error, when the type has no entry.
        /// </summary>
        public GachaItemConfig GetGachaConfig(GachaItemType gachaType)
        {
            for (int i = 0; i < gachaItemConfigs.Count; i++)
            {
                if (gachaItemConfigs[i].GachaType == gachaType)
                {
                    return gachaItemConfigs[i];
                }
            }

            Debug.LogError(string.Format("No gacha config for {0}", gachaType));
            return null;
        }
        #endregion
    }
}
