/*
 * Each frame, fades a text label while its button is not interactable, using a copy of the text's
 * starting color with alpha set to AlphaPower.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class ButtonTextAlpha : MonoBehaviour
    {
        public Button TargetButton;
        public Text TextAplha;
        public float AlphaPower = 0.3f;
        Color _baseColor;
        Color _alphaColor;

        void Awake()
        {
            // Colors are captured once, so any later change to the text color is overwritten on
            // the next frame.
            _baseColor = TextAplha.color;
            _alphaColor = _baseColor;
            _alphaColor.a = AlphaPower;
        }
	
        void Update()
        {
			CheckInteractable();
        }

        void CheckInteractable()
        {
            TextAplha.color = TargetButton.interactable ? _baseColor : _alphaColor;
        }
    }
}
