// Stand-in for UnityEngine.UI (Unity UI): graphics and controls that keep their state and fire their events; nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer {
            get { var c = GetComponent<CanvasRenderer>(); return c ? c : gameObject.AddComponent<CanvasRenderer>(); }
        }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            canvasRenderer.Fade(alpha, duration, ignoreTimeScale);
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic {
        public Texture texture;
    }

    public class Text : MaskableGraphic {
        public string text = "";
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
        // Unity registers the selectable for navigation here; nothing navigates in the stand-in.
        protected virtual void OnEnable() { }
    }

    public class Button : Selectable, IPointerClickHandler {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Unlike Unity, which ignores clicks by any pointer button but the left one, this invokes
        /// onClick for any eventData and reads nothing from it.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public virtual void OnPointerClick(PointerEventData eventData) {
            // As in Button, the pointer button is not checked here, where Unity only toggles on a
            // left click.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Plain fields: changing minValue or maxValue does not re-clamp the current value here,
        /// while Unity's setters for them call Set again.
        /// </summary>
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => Set(value, true); }
        protected virtual void Set(float input, bool sendCallback) {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    // A drag moves the content vertically by the pointer's delta (no inertia, no bounds).
    public class ScrollRect : UIBehaviour, IDragHandler {
        public RectTransform content;
        public void OnDrag(PointerEventData e) {
            if (content) SetContentAnchoredPosition((Vector2)content.localPosition + new Vector2(0, e.delta.y));
        }
        protected virtual void SetContentAnchoredPosition(Vector2 p) => content.localPosition = new Vector3(p.x, p.y, content.localPosition.z);
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        public float spacing;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { }
}

namespace UnityEngine {
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour {
        float a = 1;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
    }

    // Keeps the alpha a Graphic's CrossFadeAlpha fades to, computed lazily from the clock.
    public sealed class CanvasRenderer : Component {
        float from = 1, to = 1, start, length;
        bool unscaled;
        float Now => unscaled ? Time.unscaledTime : Time.time;
        public float GetAlpha() => length <= 0 ? to : Mathf.Lerp(from, to, (Now - start) / length);
        internal void Fade(float alpha, float duration, bool ignoreTimeScale) {
            from = GetAlpha(); to = alpha; length = duration; unscaled = ignoreTimeScale; start = Now;
        }
    }
}
