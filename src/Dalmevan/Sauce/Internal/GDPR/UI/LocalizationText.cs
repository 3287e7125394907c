/*
 * In Awake, treats the Text's existing content as a format string and fills its placeholders with
 * the localized strings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    [RequireComponent(typeof(Text))]
    class LocalizationText : MonoBehaviour
    {
        [SerializeField]
        private LocalizationString[] _strings;

        [SerializeField]
        private bool _alwaysUpperCase;

        private Text _text;

        void Awake()
        {
            _text = GetComponent<Text>();

            string[] texts = new string[_strings.Length];
            for(int i = 0; i < _strings.Length; i++)
                texts[i] = _strings[i].GetText();
            // For example, "{0}: {1}" needs two strings; a placeholder index at or beyond the
            // array length throws FormatException.
            _text.text = string.Format(_text.text, texts);
            
            // Runs after formatting, so the inserted strings are uppercased too.
            if (_alwaysUpperCase)
                _text.text = _text.text.ToUpper();

            if (_strings.Length > 0)
            {
                // Only the first string's size applies; resizeTextMaxSize is also set so best fit
                // cannot exceed it.
                int fontSize = _strings[0].GetFontSize();
                if (fontSize > 0)
                {
                    _text.fontSize = fontSize;
                    _text.resizeTextMaxSize = fontSize;
                }
            }
        }
    }
}
