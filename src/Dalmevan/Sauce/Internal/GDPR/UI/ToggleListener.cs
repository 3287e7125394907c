/*
 * Makes a set of buttons interactable only while every listed toggle is on, by counting value
 * changes rather than reading the toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class ToggleListener : MonoBehaviour
    {
        [SerializeField]
        private Toggle[] _toggles;

        [SerializeField]
        private Button[] _buttonsToActivate;

        /// <summary>
        /// Starts at zero whatever the toggles' initial state. With three toggles, switching all on
        /// gives 3 and enables the buttons; turning one off drops the count to 2.
        /// </summary>
        private int _toggleOn;

        void Start()
        {
            foreach (Toggle toggle in _toggles)
            {
                toggle.onValueChanged.AddListener(OnValueChanged);
            }
        }

        void OnValueChanged(bool value)
        {
            if (value)
                _toggleOn++;
            else
                _toggleOn--;

            SetObjectsInteractable(_toggleOn >= _toggles.Length);
        }

        void SetObjectsInteractable(bool value)
        {
            foreach (Button button in _buttonsToActivate)
                button.interactable = value;
        }
    }
}
