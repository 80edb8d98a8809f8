// Plain stand-in of the Unity engine: Transform hierarchy and RectTransform (an overlay canvas: world position in screen pixels).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.normalized; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null) gameObject.m_dontDestroy = false;
            Engine.ApplyActiveChange(gameObject, wasActive);
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // For a root transform, GetSiblingIndex gives 0 and this call leaves the order alone.
            // Unity instead orders root objects among the scene's roots.
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_children) if (c.name == part && !c.m_gameObject.m_destroyed) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 s = lossyScale, r = Quaternion.Inverse(rotation) * v;
            return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        /// <summary>
        /// This overload is private here, while Unity makes LookAt with a world-up vector public.
        /// </summary>
        private void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Below, sizeDelta is taken as the rect's full width and height. In Unity that holds only
        /// when anchorMin equals anchorMax; with stretched anchors, Unity adds sizeDelta to the
        /// anchors' span.
        /// </summary>
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>Anchors are kept but not laid out: the anchored position is the local position.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }

        /// <summary>True when the screen point falls in this rect: on an overlay canvas directly, on a world-space canvas (worldCamera given) through that camera's ray.</summary>
        internal bool EngineContainsScreenPoint(Vector2 p, Camera worldCamera)
        {
            if (worldCamera != null)
            {
                // The camera's ray through the point meets the element's plane inside its rect.
                Ray ray = worldCamera.ScreenPointToRay(p);
                Vector3 n = rotation * Vector3.forward;
                float d = Vector3.Dot(ray.direction, n);
                if (Mathf.Abs(d) < 1e-6f) return false;
                float t = Vector3.Dot(position - ray.origin, n) / d;
                if (t <= 0f) return false;
                Vector3 l = InverseTransformPoint(ray.GetPoint(t));
                return l.x >= -pivot.x * sizeDelta.x && l.x <= (1f - pivot.x) * sizeDelta.x && l.y >= -pivot.y * sizeDelta.y && l.y <= (1f - pivot.y) * sizeDelta.y;
            }
            Vector3 pos = position, s = lossyScale;
            float w = sizeDelta.x * s.x, h = sizeDelta.y * s.y;
            float x0 = pos.x - pivot.x * w, y0 = pos.y - pivot.y * h;
            return p.x >= x0 && p.x <= x0 + w && p.y >= y0 && p.y <= y0 + h;
        }
        /// <summary>The screen point at the centre of this rect (for the host to aim the mouse).</summary>
        public Vector2 ScreenCenter()
        {
            Vector3 pos = position, s = lossyScale;
            if (EngineInWorld(out Camera cam)) return (Vector2)cam.WorldToScreenPoint(TransformPoint(new Vector3((0.5f - pivot.x) * sizeDelta.x, (0.5f - pivot.y) * sizeDelta.y, 0f)));
            return new Vector2(pos.x + (0.5f - pivot.x) * sizeDelta.x * s.x, pos.y + (0.5f - pivot.y) * sizeDelta.y * s.y);
        }
        /// <summary>True when the element sits on a world-space canvas and a main camera looks at the room.</summary>
        bool EngineInWorld(out Camera cam)
        {
            Canvas c = GetComponentInParent<Canvas>(true);
            cam = c != null && c.renderMode == RenderMode.WorldSpace ? Camera.main : null;
            return cam != null;
        }
    }
}
