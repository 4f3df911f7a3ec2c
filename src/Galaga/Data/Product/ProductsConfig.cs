using System.Collections.Generic;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;

namespace Pelsara.Galaga.Data.Product
{
    /// <summary>
    /// The gacha items each paid product hands out when bought or restored.
    /// </summary>
    [CreateAssetMenu(fileName = "ProductsConfig", menuName = "ScriptableObject/Galaga/Config/ProductsConfig")]
    public class ProductsConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private List<ProductConfig> productConfigs = new List<ProductConfig>();
        #endregion

        #region Methods
        /// <summary>
        /// Returns null, with an error, when the product has no entry.
        /// </summary>
        public ProductConfig GetProductConfig(Products.NonConsumables productID)
        {
            for (int i = 0; i < productConfigs.Count; i++)
            {
                if (productConfigs[i].ProductID == productID)
                {
                    return productConfigs[i];
                }
            }

            Debug.LogError(string.Format("No product config for {0}", productID));
            return null;
        }
        #endregion
    }
}
