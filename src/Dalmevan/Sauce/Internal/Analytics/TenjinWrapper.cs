/*
 * Sends custom events, purchases, connection and consent to the Tenjin SDK through static helpers
 * that all use one fixed API key. For a purchase, the Unity IAP receipt JSON is parsed into
 * StoreReceipt, whose Payload is parsed again into GooglePayload to get the json and signature
 * passed to Tenjin.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.Analytics
{
    public class TenjinWrapper
    {
        private const string TenjinApiKey = "YOUR_TENJIN_API_KEY";
        internal static void TrackTenjinCustomEvent(string eventName)
        {
            Tenjin.getInstance(TenjinApiKey).SendEvent(eventName);
        }

        internal static void TrackTenjinPurchase(Product product)
        {
            // Send a transaction
            StoreReceipt sr = JsonUtility.FromJson<StoreReceipt>(product.receipt);
            string IAPName = product.definition.id;
            string currencyCode = product.metadata.isoCurrencyCode;
            // Each purchase is reported as a single item at the product's localized price.
            int numItems = 1;
            // localizedPrice is a decimal and is narrowed to float for the Tenjin call.
            float price = (float)product.metadata.localizedPrice;

            string premiumJSONString = sr.Payload;
            string premiumSignature = product.transactionID;
            GooglePayload gp = JsonUtility.FromJson<GooglePayload>(premiumJSONString);

            Tenjin.getInstance(TenjinApiKey).Transaction(IAPName, currencyCode, numItems, price, null, gp.json, gp.signature);
        }

        internal static void Connect()
        {
            Tenjin.getInstance(TenjinApiKey).Connect();
        }

        internal static void SetConsent(bool value)
        {
            if (value)
            {
                Tenjin.getInstance(TenjinApiKey).OptIn();
            }
            else
            {
                Tenjin.getInstance(TenjinApiKey).OptOut();
            }
        }
    }

    /// <summary>
    /// JsonUtility maps JSON keys to these public fields by exact name, so the names must match the
    /// receipt's keys.
    /// </summary>
    [System.Serializable]
    class StoreReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    /// <summary>
    /// Filled from the receipt's Payload string; json and signature must match that payload's key
    /// names for JsonUtility to fill them.
    /// </summary>
    [System.Serializable]
    class GooglePayload
    {
        public string json;
        public string signature;
    }
}
