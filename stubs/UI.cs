// Part of the plain stand-in of the Unity engine: UnityEngine.UI, plus Canvas and CanvasGroup.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>On an overlay canvas an element's world position is in screen pixels; on a world-space
    /// canvas the elements sit in the room (their rect is sizeDelta times scale in their own plane) and
    /// the UI hit test reaches them through the main camera's ray.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        /// <summary>False when an enabled group on t or above it blocks raycasts (or, with forInteraction, interaction).</summary>
        internal static bool EngineAllows(Transform t, bool forInteraction)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (forInteraction ? !g.interactable : !g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) return true;
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        Color m_color = Color.white;
        public virtual Color color { get => m_color; set => m_color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        bool m_interactable = true;
        public bool interactable
        {
            get => m_interactable;
            set
            {
                if (m_interactable == value) return;
                m_interactable = value;
                // As in Unity: a selectable that stops being interactable loses the selection.
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public bool IsInteractable() => m_interactable && CanvasGroup.EngineAllows(transform, true);
        public bool IsActive() => isActiveAndEnabled;

        /// <summary>Called by the EventSystem when this object gains (true) or loses (false) the selection.</summary>
        internal virtual void EngineSelectionChanged(bool selected) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_onClick; set => m_onClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        float m_min = 0f, m_max = 1f, m_value;
        private float normalizedValue
        {
            get => Mathf.Approximately(m_min, m_max) ? 0f : Mathf.InverseLerp(m_min, m_max, m_value);
            set => this.value = Mathf.Lerp(m_min, m_max, value);
        }
        public float value
        {
            get => m_value;
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(m_min, m_max), Mathf.Max(m_min, m_max));
                if (v == m_value) return;
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) => SetFromPointer(eventData);
        public virtual void OnDrag(PointerEventData eventData) => SetFromPointer(eventData);

        void SetFromPointer(PointerEventData eventData)
        {
            if (eventData == null || eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            float w = rt.sizeDelta.x * rt.lossyScale.x;
            if (w <= 0f) return;
            float x0 = rt.position.x - rt.pivot.x * w;
            normalizedValue = Mathf.Clamp01((eventData.position.x - x0) / w);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
        public void StopMovement() => velocity = Vector2.zero;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : MonoBehaviour { }

    /// <summary>Lays its active children out in a row from its origin, each after the previous one's width and the spacing (no padding, alignment or child sizing).</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        void LateUpdate()
        {
            float x = 0f;
            foreach (Transform child in transform)
            {
                if (!(child is RectTransform rt) || !rt.gameObject.activeSelf) continue;
                rt.localPosition = new Vector3(x + rt.pivot.x * rt.sizeDelta.x, 0f, 0f);
                x += rt.sizeDelta.x + spacing;
            }
        }
    }

    public class InputField : Selectable
    {
    }
}
