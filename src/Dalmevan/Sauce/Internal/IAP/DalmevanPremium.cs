using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    internal static class DalmevanPremium
    {
        /// <summary>The premium (no ads) product.</summary>
        internal const string PremiumProductId = "premium";

        /// <summary>
        /// Premium once the store holds a receipt for the premium product.
        /// </summary>
        public static bool IsPremium()
        {
            return Store.WithID(PremiumProductId).hasReceipt;
        }
    }
}
