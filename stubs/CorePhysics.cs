// Plain stand-in of the Unity engine: colliders as boxes, raycasts against them, the character controller, rigidbody fields and the pinhole camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }

        /// <summary>The collider's box in its own transform's space.</summary>
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

        /// <summary>Slab test of the ray against the box; a ray starting inside the box does not hit it, as in Unity.</summary>
        internal bool EngineRaycast(Ray ray, out float distance)
        {
            distance = 0f;
            LocalBox(out Vector3 c, out Vector3 size);
            Vector3 o = transform.InverseTransformPoint(ray.origin) - c;
            Vector3 d = transform.InverseTransformVector(ray.direction);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float h = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2f;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < -h || oi > h) return false; continue; }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tMin) tMin = near;
                if (far < tMax) tMax = far;
            }
            if (tMin > tMax || tMin < 0f) return false;
            distance = tMin;
            return true;
        }

        /// <summary>World-space axis-aligned bounds of the box.</summary>
        internal void WorldBounds(out Vector3 min, out Vector3 max)
        {
            LocalBox(out Vector3 c, out Vector3 s);
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -s.x / 2 : s.x / 2, (i & 2) == 0 ? -s.y / 2 : s.y / 2, (i & 4) == 0 ? -s.z / 2 : s.z / 2));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    /// <summary>Moves its transform; falling stops on the top of any other collider's box below it.</summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// These sizes are fixed and private here, while Unity exposes height, radius, stepOffset
        /// and center as settable properties.
        /// </summary>
        private float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        private Vector3 center = Vector3.zero;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(radius * 2, height, radius * 2); }

        /// <summary>
        /// Unlike Unity's controller, which sweeps its capsule and stops on walls, ceilings and
        /// slopes, this only acts when the motion has no upward part: the feet then land on the
        /// highest non-trigger box top under the target x and z that lies between the new feet and
        /// the old feet plus the step offset. Sideways and upward moves pass through everything,
        /// and the flags returned are only Below or None.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 target = start + motion;
            isGrounded = false;
            float bottomOffset = center.y - height / 2f;
            if (motion.y <= 0f)
            {
                float feet = start.y + bottomOffset, newFeet = target.y + bottomOffset;
                foreach (Collider col in Engine.FindAll<Collider>(false))
                {
                    if (col == this || !col.enabled || col.isTrigger) continue;
                    col.WorldBounds(out Vector3 min, out Vector3 max);
                    if (target.x < min.x || target.x > max.x || target.z < min.z || target.z > max.z) continue;
                    if (max.y <= feet + stepOffset && max.y >= newFeet - 1e-4f)
                    {
                        newFeet = max.y; isGrounded = true;
                    }
                }
                target.y = newFeet - bottomOffset;
            }
            transform.position = target;
            velocity = Time.deltaTime > 0f ? (target - start) / Time.deltaTime : Vector3.zero;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    /// <summary>
    /// No physics step reads these fields: the transform is never moved and gravity is never
    /// applied, so velocity only builds up through AddRelativeForce. Unity also makes mass,
    /// velocity and AddForce public, where here they are private.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        private float mass { get; set; } = 1f;
        private Vector3 velocity { get; set; }
        private void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
            else if (mode == ForceMode.Acceleration) velocity += force * Time.fixedDeltaTime;
            else velocity += force * Time.fixedDeltaTime / mass;
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        /// <summary>All enabled colliders on active objects the ray meets within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider col in Engine.FindAll<Collider>(false))
            {
                if (!col.enabled) continue;
                if (col.EngineRaycast(ray, out float dist) && dist <= maxDistance)
                    hits.Add(new RaycastHit { collider = col, distance = dist, point = ray.GetPoint(dist) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    /// <summary>A pinhole camera over Screen.width x Screen.height.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        public static Camera main => Engine.FindAll<Camera>(false).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        float aspect => (float)Screen.width / Screen.height;
        float tanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float x = (p.x / Screen.width * 2f - 1f) * tanHalf * aspect, y = (p.y / Screen.height * 2f - 1f) * tanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (Mathf.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            return new Vector3((l.x / (l.z * tanHalf * aspect) + 1f) / 2f * Screen.width, (l.y / (l.z * tanHalf) + 1f) / 2f * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float z = p.z;
            Vector3 l = new Vector3((p.x / Screen.width * 2f - 1f) * tanHalf * aspect * z, (p.y / Screen.height * 2f - 1f) * tanHalf * z, z);
            return transform.position + transform.rotation * l;
        }
    }
}
