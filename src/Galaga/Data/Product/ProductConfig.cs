using System;
using System.Collections.Generic;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;

namespace Pelsara.Galaga.Data.Product
{
    /// <summary>
    /// One paid product and the gacha items revealed, in order, when it is granted.
    /// </summary>
    [Serializable]
    public class ProductConfig
    {
        #region Serialized Fields
        [SerializeField]
        private Products.NonConsumables productID;
        [SerializeField]
        private List<GachaItemType> gachaItems = new List<GachaItemType>();
        #endregion

        public Products.NonConsumables ProductID
        {
            get { return productID; }
        }

        public List<GachaItemType> GachaItems
        {
            get { return gachaItems; }
        }
    }
}
