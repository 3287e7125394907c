using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.GDPR.UI;

namespace Dalmevan.Sauce.Internal.GDPR
{
    internal static class DalmevanGDPR
    {
        private const string TAG = "DalmevanGDPR";
        private const string ConsentKey = "DalmevanGDPRConsent";

        /// <summary>
        /// The EU's members, the rest of the EEA (Iceland, Liechtenstein, Norway) and the UK.
        /// </summary>
        private static readonly HashSet<string> GdprRegions = new HashSet<string>
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
            "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE",
            "IS", "LI", "NO",
            "GB"
        };

        /// <summary>
        /// Shows the popup when GDPR applies and the user has not answered yet.
        /// </summary>
        public static void Init()
        {
            if (IsGdprApplicable() && !PlayerPrefs.HasKey(ConsentKey))
            {
                DalmevanLog.Log(TAG, "GDPR applies and no consent was given yet, showing the popup");
                DalmevanGDPRUI.Show();
            }
        }

        /// <summary>
        /// Whether the region of the current culture is in the EU, the EEA or the UK. A culture
        /// with no region (invariant or neutral) is not.
        /// </summary>
        public static bool IsGdprApplicable()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture.IsNeutralCulture || string.IsNullOrEmpty(culture.Name))
                return false;

            return GdprRegions.Contains(new RegionInfo(culture.Name).TwoLetterISORegionName);
        }

        public static bool HasConsent()
        {
            return PlayerPrefs.GetInt(ConsentKey, 0) == 1;
        }

        public static void GiveConsent(bool value)
        {
            DalmevanLog.Log(TAG, "Consent given: " + value);
            PlayerPrefs.SetInt(ConsentKey, value ? 1 : 0);
            PlayerPrefs.Save();
            TenjinWrapper.SetConsent(value);
            // As DalmevanAds.Start does at start, the ad SDK gets the answer where GDPR applies.
            if (IsGdprApplicable() && MoPubAndroid.IsSdkInitialized)
            {
                if (value)
                    MoPubAndroid.PartnerApi.GrantConsent();
                else
                    MoPubAndroid.PartnerApi.RevokeConsent();
            }
        }

        public static void Accept()
        {
            GiveConsent(true);
            DalmevanGDPRUI.Hide();
        }

        /// <summary>
        /// The consent was kept on each change of the settings toggle; closing the screen keeps
        /// the answer on disk.
        /// </summary>
        public static void CloseSettings()
        {
            DalmevanLog.Log(TAG, "Closing settings - consent: " + HasConsent());
            PlayerPrefs.Save();
        }
    }
}
