/*
 * A Toggle whose target graphic's Image is hidden while on and shown while off. Awake syncs it
 * once, and every value change keeps it in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class CustomToggle : Toggle
    {
        private Image m_Background;

        protected override void Awake()
        {
            base.Awake();
            // Throws if targetGraphic is unset or has no Image.
            m_Background = targetGraphic.GetComponent<Image>();
            m_Background.enabled = !isOn;
            onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(bool _Value)
        {
            m_Background.enabled = !_Value;
        }
    }
}
