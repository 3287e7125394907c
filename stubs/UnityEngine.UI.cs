// Stand-in for the engine's UI and event system (a plain stand-in): UnityEvent, the UI behaviours
// the scripts use, and an EventSystem that answers which UI elements lie under a screen position and
// clicks the one under a touch. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners;

        public void AddListener(UnityAction call) => (_listeners ??= new List<UnityAction>()).Add(call);
        public void Invoke() { foreach (UnityAction a in _listeners?.ToArray() ?? new UnityAction[0]) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners;

        public void AddListener(UnityAction<T0> call) => (_listeners ??= new List<UnityAction<T0>>()).Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners?.ToArray() ?? new UnityAction<T0>[0]) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>
    /// The scene's event system: the active UI selectables under a screen position, and on a touch
    /// the click on the one under it.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        protected override void Awake() => current = this;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Only active Selectables whose box holds the point are hit, in scene order with no
            // depth sort. Unity differs: its raycasters hit any raycast-target Graphic and sort
            // the results front to back.
            foreach (UI.Selectable s in FindObjectsOfType<UI.Selectable>())
                if (s.isActiveAndEnabled && s.transform is RectTransform r && r.Contains(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = s.gameObject });
        }

        private UI.Selectable _pressed;

        /// <summary>A click is a touch lifted over the selectable that it went down on.</summary>
        private void Update()
        {
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0)) return;
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            // The last hit in the list is taken. Unity's input module differs: it acts on the
            // first, frontmost raycast result.
            UI.Selectable hit = hits.Select(h => h.gameObject.GetComponent<UI.Selectable>()).LastOrDefault();
            if (Input.GetMouseButtonDown(0))
                _pressed = hit;
            else if (hit && hit == _pressed && hit.interactable)
                hit.Press();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public int resizeTextMaxSize = 40;
    }

    public class Selectable : UIBehaviour
    {
        public Graphic targetGraphic;
        public bool interactable = true;

        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Press() => onClick.Invoke();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : Events.UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override void Press() => isOn = !isOn;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }
}
