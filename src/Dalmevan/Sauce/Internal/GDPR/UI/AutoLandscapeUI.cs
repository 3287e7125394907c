/*
 * Adapts a UI element on start when the screen is landscape. If the object has a CanvasScaler, the
 * scaler is set to match mostly by height; otherwise its RectTransform is inset by fixed offsets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class AutoLandscapeUI : MonoBehaviour
    {
        void Start()
        {
            // Either a reported landscape orientation or a screen wider than tall counts, so a
            // device lying flat on a 1920x1080 screen still qualifies.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
                || Input.deviceOrientation == DeviceOrientation.LandscapeRight
                || Screen.width > Screen.height)
            {
                CanvasScaler scaler = GetComponent<CanvasScaler>();
                if (scaler)
                {
                    scaler.matchWidthOrHeight = 0.82f;
                }
                else
                {
                    RectTransform rect = GetComponent<RectTransform>();
                    if (rect)
                    {
                        // Offsets are in parent units: 400 in from left and right, 200 up from the
                        // bottom, and 120 down from the top.
                        rect.offsetMin = new Vector2(400, 200);
                        rect.offsetMax = new Vector2(-400, -120);
                    }
                }
            }
        }
    }
}
