using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

using Dalmevan.Sauce.Internal;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.GDPR.UI;

/// <summary>
/// The SDK's part of the scene: the sauce behaviour with its ad units, the request runner and the
/// GDPR canvas (popup with accept and policy buttons, settings with a toggle and a close button).
/// </summary>
public static class SdkScene
{
    public static void Build(Transform root)
    {
        var sauce = Child(root, "sauce").AddComponent<DalmevanSauceBehaviour>();
        sauce.adUnits = new AdUnits { BannerAdUnit = "banner", InterstitialAdUnit = "interstitial", RewardedVideoAdUnit = "rewarded" };
        Child(root, "requests").AddComponent<Requests>();

        GameObject canvas = Child(root, "gdpr");
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<AutoLandscapeUI>();
        var ui = canvas.AddComponent<DalmevanGDPRUI>();

        GameObject popup = Child(canvas.transform, "popup");
        var text = popup.AddComponent<Text>();
        text.text = "{0}";
        var privacy = ScriptableObject.CreateInstance<LocalizationString>();
        Set(privacy, "_french", "Nous respectons votre vie privée");
        Set(privacy, "_english", "We respect your privacy");
        privacy.FrenchFontSize = 30;
        Set(popup.AddComponent<LocalizationText>(), "_strings", new[] { privacy });
        Button(popup, "accept", 180).onClick.AddListener(ui.Accept);
        Button(popup, "policy", 450).onClick.AddListener(ui.ShowPolicy);

        GameObject settings = Child(canvas.transform, "settings");
        var toggle = Child(settings.transform, "settings-toggle", 720).AddComponent<CustomToggle>();
        toggle.targetGraphic = Child(toggle.transform, "background").AddComponent<Image>();
        toggle.onValueChanged.AddListener(ui.EditPref);
        Button close = Button(settings, "close", 960);
        close.onClick.AddListener(ui.CloseSettings);
        close.onClick.AddListener(() => settings.SetActive(false));
        var label = Child(close.transform, "label").AddComponent<Text>();
        label.text = "OK";
        var dim = label.gameObject.AddComponent<ButtonTextAlpha>();
        dim.TargetButton = close;
        dim.TextAplha = label;

        var listener = canvas.AddComponent<ToggleListener>();
        Set(listener, "_toggles", new Toggle[] { toggle });
        Set(listener, "_buttonsToActivate", new[] { close });

        Set(ui, "_popups", new[] { popup });
        Set(ui, "_settings", settings);
        Set(ui, "_settingsToggle", toggle);
        Set(ui, "_settingsCloseButton", close);
    }

    /// <summary>
    /// A child object, made before its components so that they wake with the root; with x, a
    /// 200x120 touch area centred at (x, 1100) on screen, where no game button is.
    /// </summary>
    private static GameObject Child(Transform parent, string name, float? x = null)
    {
        GameObject child = Scene.Make(name, parent);
        if (x.HasValue)
        {
            child.transform.position = new Vector3(x.Value, 1100, 0);
            ((RectTransform)child.transform).sizeDelta = new Vector2(200, 120);
        }
        return child;
    }

    private static Button Button(GameObject parent, string name, float x)
    {
        return Child(parent.transform, name, x).AddComponent<Button>();
    }

    /// <summary>Sets a serialized field, as the scene file would.</summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
