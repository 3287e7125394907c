/*
 * A persistent UI for consent popups and a settings panel that forwards button actions to
 * DalmevanGDPR. Start selects popup 0, hides every popup and the settings panel, then calls
 * DalmevanGDPR.Init; ForcePopup repeats this with another index. The static Show, Hide and
 * ShowSettings act on the last instance to awake and return silently if none exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan.Sauce.Internal.GDPR.UI
{
    public class DalmevanGDPRUI : MonoBehaviour
    {
        private static DalmevanGDPRUI _instance;

        [SerializeField]
        private GameObject[] _popups;

        [SerializeField]
        private GameObject _settings;

        [SerializeField]
        private Toggle _settingsToggle;

        [SerializeField]
        private Button _settingsCloseButton;

        private GameObject _currentPopup;

        private void Awake()
        {
            _instance = this;

            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // The popup is selected before Init, so a Show reached during DalmevanGDPR.Init has a
            // popup to activate.
            SetPopup(0);
            Init();
        }

        void Init()
        {
            foreach (GameObject popup in _popups)
                popup.SetActive(false);

            _settings.SetActive(false);

            DalmevanGDPR.Init();
        }

        public void EditPref(bool value)
        {
            DalmevanGDPR.GiveConsent(value);
        }

        public static void ForcePopup(int index)
        {
            // Unlike Show and Hide, this has no null check, and an index outside _popups throws.
            _instance.SetPopup(index);
            _instance.Init();
        }

        void SetPopup(int index)
        {
            _currentPopup = _popups[index];
        }
	
        public void Accept()
        {
            DalmevanGDPR.Accept();
        }

        public static void Show()
        {
            if (_instance == null)
                return;
            
            _instance._currentPopup.SetActive(true);
        }
        
        public static void Hide()
        {
            if (_instance == null)
                return;

            // The settings toggle is refreshed from the stored consent before the popup closes.
            _instance._settingsToggle.isOn = DalmevanGDPR.HasConsent();
            _instance._currentPopup.SetActive(false);
        }

        public void ShowPolicy()
        {
            Application.OpenURL("http://policy.example");
        }

        public static void ShowSettings()
        {
            if (_instance == null)
                return;

            _instance._settingsToggle.isOn = DalmevanGDPR.HasConsent();
            // The close button works only while the toggle is on.
            _instance._settingsCloseButton.interactable = _instance._settingsToggle.isOn;
            _instance._settings.SetActive(true);
        }

        public void CloseSettings()
        {
            DalmevanGDPR.CloseSettings();
        }
    }
}
