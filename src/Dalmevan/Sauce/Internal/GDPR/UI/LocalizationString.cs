/*
 * An asset holding French and English text, picked by the system language; every language other
 * than French gets English.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    [CreateAssetMenu(menuName = "DalmevanSauce/Localization String")]
    class LocalizationString : ScriptableObject
    {
        [SerializeField]
        [Multiline]
        string _french;

        [SerializeField]
        public int FrenchFontSize;

        [SerializeField]
        [Multiline]
        string _english;

        public string GetText()
        {
            return Application.systemLanguage == SystemLanguage.French ? _french : _english;
        }

        public int GetFontSize()
        {
            // A result of 0 means no override; for example, French with FrenchFontSize 0 returns
            // 0.
            return Application.systemLanguage == SystemLanguage.French && FrenchFontSize > 0 ? FrenchFontSize : 0; 
        }
    }
}
