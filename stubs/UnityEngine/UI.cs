// Stand-in for the Unity engine's UI (UnityEngine.UI and RectTransform): widgets keep their values and
// raise their events as Unity's do; nothing is drawn or laid out beyond the rectangles' sizes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

    /// <summary>
    /// Widgets keep their values and raise events but draw nothing. rect follows Unity's rule: for
    /// example, anchors 0 to 1 across a 1080-wide screen with a sizeDelta.x of -40 give a width of
    /// 1040.
    /// </summary>
    public class RectTransform : Transform {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Rect rect {
            get {
                Rect p = m_Parent is RectTransform rt ? rt.rect : new Rect(0, 0, Screen.width, Screen.height);
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * p.width;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * p.height;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }
}

namespace UnityEngine.EventSystems {

    public class UIBehaviour : MonoBehaviour {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData {
        public Vector2 position;
        public bool useDragThreshold = true;
    }
}

namespace UnityEngine.UI {

    public class Graphic : UIBehaviour {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        public string text = "";
        public int fontSize = 14;
        /// <summary>One line of the font's size for each line of the text; nothing is laid out.</summary>
        public float preferredHeight { get { return text.Split('\n').Length * fontSize; } }
    }

    public class Image : MaskableGraphic {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic {
        public Texture texture;
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
        /// <summary>
        /// Only the flag counts here; Unity also asks any parent CanvasGroup.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;
        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn != value) {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : Selectable {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>
        /// A plain field, so setting it raises no onValueChanged, unlike Unity's text setter.
        /// </summary>
        public string text = "";
    }

    public class Slider : Selectable {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1;
        [SerializeField] private float m_Value;
        public float value {
            get { return m_Value; }
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != m_Value) {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour {
        public RectTransform content;
        /// <summary>
        /// The value is only stored; content does not move as it would in Unity.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class RectOffset {
        public int left, right, top, bottom;
    }

    public class LayoutGroup : UIBehaviour {
        public RectOffset padding = new RectOffset();
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        public float spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public class CanvasScaler : UIBehaviour {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine {

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component {
        public float alpha = 1;
    }
}
