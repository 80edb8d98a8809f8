// Part of the plain stand-in of the Unity engine: UnityEngine.EventSystems (pointer events, UI hit test, selection).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored and not stored, while Unity keeps it so the event
        /// data can refer back to it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public int depth;
        public int sortingOrder;
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_current;
        public static EventSystem current
        {
            get
            {
                if (s_current != null && s_current.isActiveAndEnabled) return s_current;
                s_current = null;
                foreach (EventSystem es in FindObjectsByType<EventSystem>(FindObjectsSortMode.None))
                    if (es.isActiveAndEnabled) { s_current = es; break; }
                return s_current;
            }
            set => s_current = value;
        }

        GameObject m_selected;
        bool m_selecting;
        PointerEventData m_pointer;
        Vector2 m_lastPosition;
        bool m_hasLastPosition;

        protected virtual void OnEnable() { if (s_current == null) s_current = this; }
        protected virtual void OnDisable() { if (s_current == this) s_current = null; }
        protected virtual void OnDestroy() { if (ReferenceEquals(s_current, this)) s_current = null; }

        public GameObject currentSelectedGameObject => m_selected != null ? m_selected : null;

        public void SetSelectedGameObject(GameObject selected)
        {
            // A nested call made while a selection change is under way is dropped silently here,
            // where Unity logs an error before returning.
            if (m_selecting) return;
            GameObject old = currentSelectedGameObject;
            if (old == selected) { m_selected = selected; return; }
            m_selecting = true;
            try
            {
                m_selected = selected;
                if (old != null) foreach (Selectable s in old.GetComponents<Selectable>()) s.EngineSelectionChanged(false);
                if (selected != null) foreach (Selectable s in selected.GetComponents<Selectable>()) s.EngineSelectionChanged(true);
            }
            finally { m_selecting = false; }
        }

        /// <summary>
        /// Empty in this stub; in Unity it refreshes the list of input modules attached to the
        /// event system.
        /// </summary>
        public void UpdateModules() { }

        public bool IsPointerOverGameObject() => HitTest(PointerPosition()).Count > 0;

        /// <summary>
        /// Only Graphic components on canvases are tested here, while Unity gathers results from
        /// every registered raycaster, physics raycasters included.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(HitTest(eventData.position));
        }

        static Vector2 PointerPosition() =>
            Cursor.lockState == CursorLockMode.Locked ? new Vector2(-1f, -1f) : (Vector2)Input.mousePosition;

        /// <summary>The UI hit test: raycast-target Graphics under the point on a canvas, topmost first.</summary>
        static List<RaycastResult> HitTest(Vector2 point)
        {
            var hits = new List<RaycastResult>();
            List<Transform> order = GameObject.EngineDrawOrder();
            Camera main = null;   // looked up once, for the first element on a world-space canvas
            for (int i = 0; i < order.Count; i++)
            {
                Transform t = order[i];
                if (t == null || !t.gameObject.activeInHierarchy) continue;
                foreach (Graphic g in t.GetComponents<Graphic>())
                {
                    if (!g.raycastTarget || !g.enabled) continue;
                    RectTransform rt = g.rectTransform;
                    if (rt == null) continue;
                    Canvas canvas = g.GetComponentInParent<Canvas>();
                    if (canvas == null || !canvas.enabled) continue;
                    if (!CanvasGroup.EngineAllows(t, false)) continue;
                    Camera world = canvas.renderMode == RenderMode.WorldSpace ? main ?? (main = Camera.main) : null;
                    if (!rt.EngineContainsScreenPoint(point, world)) continue;
                    hits.Add(new RaycastResult { gameObject = g.gameObject, depth = i, sortingOrder = canvas.sortingOrder });
                    break;
                }
            }
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            return hits;
        }

        /// <summary>The input module's work, called by the host once per frame after time and input are set.</summary>
        internal static void EngineProcessInput()
        {
            EventSystem es = current;
            if (es != null) es.Process();
        }

        void Process()
        {
            if (m_pointer == null) m_pointer = new PointerEventData(this);
            PointerEventData data = m_pointer;
            Vector2 pos = PointerPosition();
            bool moved = m_hasLastPosition && (pos - m_lastPosition).sqrMagnitude > 0f;
            data.position = pos;
            data.button = PointerEventData.InputButton.Left;
            m_lastPosition = pos;
            m_hasLastPosition = true;

            List<RaycastResult> hits = HitTest(pos);
            GameObject over = hits.Count > 0 ? hits[0].gameObject : null;
            UpdateHover(data, over);

            if (Input.GetMouseButtonDown(0))
            {
                // Clicking a non-selectable (or a non-interactable selectable) clears the selection, as in Unity.
                Selectable sel = FindSelectable(over);
                SetSelectedGameObject(sel != null && sel.IsInteractable() ? sel.gameObject : null);

                GameObject down = FindHandler<IPointerDownHandler>(over);
                Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
                GameObject press = FindHandler<IPointerClickHandler>(over);
                if (press == null) press = down;
                data.pointerPress = press;
                data.pointerDrag = FindHandler<IDragHandler>(over);
            }
            else if (Input.GetMouseButton(0) && moved && data.pointerDrag != null)
            {
                Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }

            if (Input.GetMouseButtonUp(0))
            {
                GameObject click = FindHandler<IPointerClickHandler>(over);
                if (click != null && click == data.pointerPress)
                    Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
                data.pointerPress = null;
                data.pointerDrag = null;
            }
        }

        static void UpdateHover(PointerEventData data, GameObject over)
        {
            GameObject old = data.pointerEnter;
            if (ReferenceEquals(old, over)) return;
            List<GameObject> oldChain = Chain(old), newChain = Chain(over);
            data.pointerEnter = over;
            foreach (GameObject g in oldChain)
                if (!newChain.Contains(g)) Send<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            foreach (GameObject g in newChain)
                if (!oldChain.Contains(g)) Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            if (go == null) return list;
            for (Transform t = go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        static Selectable FindSelectable(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (Selectable s in t.GetComponents<Selectable>())
                    if (s.isActiveAndEnabled) return s;
            return null;
        }

        static bool CanReceive(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        static GameObject FindHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            if (go == null) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c is T && CanReceive(c)) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null) return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T handler) || !CanReceive(c)) continue;
                try { call(handler); }
                catch (Exception e) { Engine.ReportException(e); }
            }
        }
    }
}
