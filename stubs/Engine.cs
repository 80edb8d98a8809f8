// Plain stand-in of the Unity engine: the host's handle (frames, lifecycle, coroutines, scenes, cloning) and what it drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine stand-in: builds and loads scenes, steps frames, feeds input
    /// and reads what the game asked of the platform (quit, opened links, log).
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static string s_pendingScene;
        static int s_building;
        static bool s_inFrame;
        static GameObject s_mouseOver, s_mouseDownOn;

        internal static string s_activeScene = "";
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Lets the host see each log line as it is written (the default writes it to standard output).</summary>
        public static Action<string> LogWriter = Console.WriteLine;

        /// <summary>Keeps the saved preferences in this file (read now, written by PlayerPrefs.Save, which the host calls when the program ends, as Unity writes them on quit); null keeps them in memory.</summary>
        public static string PrefsFile { get => PlayerPrefs.File; set => PlayerPrefs.File = value; }

        /// <summary>Forgets every object, scene, time, input, saved preference and record, as at process start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
            s_scenes.Clear(); s_resources.Clear(); s_pendingScene = null; s_building = 0; s_inFrame = false;
            s_mouseOver = s_mouseDownOn = null; s_activeScene = "";
            QuitRequested = false; OpenedUrls.Clear(); Log.Clear(); Errors.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); PlayerPrefs.File = null; Cursor.Reset(); Screen.Reset();
            AudioListener.volume = 1f;
            AudioSource.clipsPlayedAtPoint.Clear(); AudioSource.pointsPlayedAt.Clear(); AudioSource.volumesPlayedAtPoint.Clear();
        }

        // ---------- scenes and building ----------
        public static void RegisterScene(string name, Action builder) => s_scenes[name] = builder;

        /// <summary>Loads a registered scene now (between frames), as SceneManager.LoadScene does at the end of a frame.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroy) DestroyNow(go);
            s_activeScene = name;
            Time.s_levelLoadTime = Time.time;
            if (s_scenes.TryGetValue(name, out Action builder)) Build(builder);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }
        internal static void RequestScene(string name) { if (s_inFrame) s_pendingScene = name; else LoadScene(name); }

        /// <summary>Runs a builder the way a scene is deserialized: objects and fields first, then Awake and OnEnable for all of them.</summary>
        public static void Build(Action builder)
        {
            s_building++;
            var before = new HashSet<GameObject>(s_objects);
            try { builder(); }
            finally { s_building--; }
            if (s_building == 0)
                foreach (GameObject go in s_objects.ToArray())
                    if (!before.Contains(go) && (go.m_transform.m_parent == null || before.Contains(go.m_transform.m_parent.m_gameObject))) Activate(go);
        }

        // ---------- frames ----------
        public static void Step(float dt = 1f / 60f)
        {
            s_inFrame = true;
            Time.Advance(dt);
            Input.BeginFrame();
            SendMouseMessages();
            EventSystems.EventSystem.EngineProcessInput();

            foreach (MonoBehaviour mb in Components().OfType<MonoBehaviour>())
                if (!mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed) { mb.m_started = true; CallMessage(mb, "Start"); }
            // Behaviours added from here on wait for their Start next frame, so one snapshot serves the rest of the frame.
            Component[] components = Components();
            MonoBehaviour[] behaviours = components.OfType<MonoBehaviour>().ToArray();
            foreach (Component c in components)
                if (!c.m_destroyed && c.m_gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled) && !(c is MonoBehaviour)) c.EngineUpdate();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed) { mb.EngineUpdate(); CallMessage(mb, "Update"); }
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed) CallMessage(mb, "LateUpdate");
            ResumeCoroutines(true);

            FlushDestroyQueue();
            Input.EndFrame();
            s_inFrame = false;
            if (s_pendingScene != null) { string s = s_pendingScene; s_pendingScene = null; LoadScene(s); }
        }

        /// <summary>Steps frames of dt until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / dt - 1e-4f));
            for (int i = 0; i < frames; i++) Step(dt);
        }

        /// <summary>Steps frames until the condition holds or maxSeconds have passed; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = 1f / 60f)
        {
            for (float t = 0; t <= maxSeconds; t += dt)
            {
                if (condition()) return true;
                Step(dt);
            }
            return condition();
        }

        static Component[] Components() => s_objects.ToArray().SelectMany(go => go.m_components.ToArray()).ToArray();

        // ---------- input for the next frame ----------
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void HoldKey(KeyCode key) => Input.Hold(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        public static void TypeText(string text) => Input.s_pendingText += text;
        public static void MoveMouse(float dx, float dy) => Input.s_pendingDelta += new Vector2(dx, dy);
        public static void MoveMouseTo(Vector2 screenPoint) => Input.s_pendingDelta = screenPoint - Input.s_mousePosition;

        /// <summary>Presses and releases a mouse button over two frames at the current mouse position.</summary>
        public static void Click(int button = 0)
        {
            Input.Press(KeyCode.Mouse0 + button);
            Step();
            Step();
        }
        public static void ClickAt(Vector2 screenPoint) { MoveMouseTo(screenPoint); Step(); Click(); }
        /// <summary>Moves the mouse onto a UI element's centre and clicks it.</summary>
        public static void ClickUI(GameObject element) => ClickAt(((RectTransform)element.transform).ScreenCenter());

        /// <summary>Turns the main camera to look at the target.</summary>
        public static void AimAt(GameObject target)
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            cam.transform.LookAt(target.transform.position);
        }

        // ---------- registration and lookup ----------
        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (typeof(T) == typeof(GameObject)) { yield return (T)(Object)go; continue; }
                foreach (Component c in go.m_components.ToArray())
                    if (c is T t && !c.m_destroyed) yield return t;
            }
        }

        // ---------- components and lifecycle ----------
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_transform is RectTransform)) ReplaceWithRect(go);
                return go.m_transform;
            }
            for (Type t = type; t != null; t = t.BaseType)
                foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), false))
                    foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            FillSerializedFields(c);
            go.m_components.Add(c);
            if (c is MonoBehaviour mb && s_building == 0 && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void ReplaceWithRect(GameObject go)
        {
            Transform old = go.m_transform;
            var rt = new RectTransform { m_gameObject = go, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale, m_parent = old.m_parent };
            rt.m_children.AddRange(old.m_children);
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            go.m_components[go.m_components.IndexOf(old)] = rt;
            go.m_transform = rt;
            old.m_destroyed = true;
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.m_transform.m_children.ToArray())
                foreach (GameObject g in Hierarchy(c.m_gameObject)) yield return g;
        }

        /// <summary>Awake (once) and OnEnable for every behaviour under go that is active in the hierarchy.</summary>
        static void Activate(GameObject root)
        {
            if (s_building > 0) return;
            foreach (GameObject go in Hierarchy(root).ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.m_destroyed && go.activeInHierarchy) Wake(mb);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled and not yet told, for a behaviour on an active object.</summary>
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; CallMessage(mb, "Awake"); }
            if (mb.enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) { mb.m_enabledCalled = true; CallMessage(mb, "OnEnable"); }
        }

        static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToArray())
                foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    mb.StopAllCoroutines();
                    if (mb.m_enabledCalled) { mb.m_enabledCalled = false; CallMessage(mb, "OnDisable"); }
                }
        }

        internal static void ApplyActiveChange(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!(b is MonoBehaviour mb) || s_building > 0) return;
            if (value) Wake(mb);
            else if (mb.m_enabledCalled) { mb.m_enabledCalled = false; CallMessage(mb, "OnDisable"); }
        }

        /// <summary>Calls a parameterless message method by name, as Unity does; returns whether one existed.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name)
        {
            Type type = mb.GetType();
            if (!s_methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(type, name)] = m;
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, null);
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { ReportException(ex.InnerException ?? ex); }
            return true;
        }

        internal static void ReportException(Exception ex) => Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_owner = owner };
            c.m_stack.Push(routine);
            owner.m_coroutines.Add(c);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                IEnumerator top = c.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { ReportException(ex); c.Stop(); return; }
                if (c.m_done) return;
                if (!moved)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_waitFrame = Time.frameCount;
                c.m_wait = y;
                switch (y)
                {
                    case IEnumerator nested: c.m_stack.Push(nested); continue;
                    case Coroutine other: if (other.m_done) continue; other.m_waiters.Add(c); return;
                    case WaitForSeconds ws: c.m_resumeAt = Time.time + ws.m_seconds; return;
                    // A yielded object of any other type, null included, only waits for the next
                    // frame's Update pass. In Unity the yielded object decides the wait: a
                    // WaitForFixedUpdate resumes after the physics step, and an AsyncOperation
                    // resumes once the operation is done.
                    default: return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_owner.m_coroutines.Remove(c);
            s_coroutines.Remove(c);
            foreach (Coroutine w in c.m_waiters.ToArray()) if (!w.m_done && w.m_wait == c) Advance(w);
        }

        internal static void Remove(Coroutine c) { c.m_owner.m_coroutines.Remove(c); s_coroutines.Remove(c); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done || c.m_owner.m_destroyed) continue;
                object w = c.m_wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (c.m_waitFrame >= Time.frameCount) ready = false;
                else if (w is Coroutine) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= c.m_resumeAt;
                else ready = true;
                if (ready) Advance(c);
            }
        }

        // ---------- mouse messages to colliders ----------
        static void SendMouseMessages()
        {
            // Every enabled camera, in Unity's default depth order (the main camera -1 first, others 0 after it):
            // the last camera whose ray hits a collider decides, as Unity's mouse events do.
            Camera main = Camera.main;
            GameObject over = null;
            foreach (Camera cam in FindAll<Camera>(false).Where(c => c.enabled).OrderBy(c => c == main ? 0 : 1))
                if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, cam.farClipPlane))
                    over = hit.collider.gameObject;
            if (over != s_mouseOver)
            {
                if (s_mouseOver != null) SendToEnabled(s_mouseOver, "OnMouseExit");
                s_mouseOver = over;
                if (over != null) SendToEnabled(over, "OnMouseEnter");
            }
            if (Input.GetMouseButtonDown(0) && over != null) { s_mouseDownOn = over; SendToEnabled(over, "OnMouseDown"); }
            else if (Input.GetMouseButton(0) && s_mouseDownOn != null) SendToEnabled(s_mouseDownOn, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && s_mouseDownOn != null)
            {
                GameObject down = s_mouseDownOn;
                s_mouseDownOn = null;
                SendToEnabled(down, "OnMouseUp");
                if (down == over) SendToEnabled(down, "OnMouseUpAsButton");
            }
        }

        static void SendToEnabled(GameObject go, string message)
        {
            foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                if (mb.isActiveAndEnabled && !mb.m_destroyed) CallMessage(mb, message);
        }

        // ---------- destroying ----------
        internal static void ScheduleDestroy(Object obj) { if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj); }

        static void FlushDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                if (!o.m_destroyed) DestroyNow(o);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (GameObject g in Hierarchy(go).Reverse().ToArray())
                {
                    foreach (Component c in g.m_components.ToArray()) DestroyComponent(c, false);
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component comp) { DestroyComponent(comp, true); comp.m_gameObject.m_components.Remove(comp); }
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c, bool single)
        {
            if (c is MonoBehaviour mb)
            {
                if (single && mb.m_enabledCalled) { mb.m_enabledCalled = false; CallMessage(mb, "OnDisable"); }
                if (mb.m_awoken) CallMessage(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.m_destroyed = true;
        }

        // ---------- the serializer's part ----------
        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>Fills null serialized fields as Unity's serializer leaves them: "", empty lists and arrays, new serializable classes and events.</summary>
        internal static void FillSerializedFields(object obj, int depth = 0)
        {
            // Nested serializable classes are filled down to depth 6, counting the component
            // itself as depth 0. Unity's serializer goes on to its depth limit of 10.
            if (IsEngineType(obj.GetType()) || depth > 6) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(obj) != null) continue;
                object v = DefaultFor(f.FieldType, depth);
                if (v != null) f.SetValue(obj, v);
            }
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsValueType) return null;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false))
            {
                if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                object o = Activator.CreateInstance(t, true);
                FillSerializedFields(o, depth + 1);
                return o;
            }
            return null;
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject || original is Component)
            {
                GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject copy = CloneTree(srcRoot, map);
                copy.name = srcRoot.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src) CopyFields(src, pair.Value, map);
                Transform ct = copy.m_transform;
                if (parent != null)
                {
                    ct.m_parent = parent; parent.m_children.Add(ct);
                    if (worldPositionStays) { ct.position = srcRoot.transform.position; ct.rotation = srcRoot.transform.rotation; }
                }
                if (position.HasValue) { ct.position = position.Value; ct.rotation = rotation.Value; }
                copy.m_activeSelf = srcRoot.m_activeSelf;
                if (copy.activeInHierarchy) Activate(copy);
                return map[original];
            }
            var asset = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, asset, new Dictionary<Object, Object>());
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = src.m_transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.m_activeSelf = false;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src.m_transform] = go.m_transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                go.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                if (child.m_gameObject.m_destroyed) continue;
                GameObject cc = CloneTree(child.m_gameObject, map);
                cc.m_activeSelf = child.m_gameObject.m_activeSelf;
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static readonly HashSet<string> s_bookkeeping = new HashSet<string> { "m_parent", "m_children", "m_awoken", "m_started", "m_enabledCalled", "m_coroutines" };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(src.GetType());
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                if (f.IsInitOnly || s_bookkeeping.Contains(f.Name) || !engine && !IsSerialized(f)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, engine));
            }
            if (src is Behaviour sb) typeof(Behaviour).GetField("m_enabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dst, sb.enabled);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
                case Events.UnityEventBase ev:
                    var copy = (Events.UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                    // Listeners bound to an object's method stand for the inspector's persistent calls: copied, aimed at the copy.
                    foreach (Delegate d in ev.EngineSnapshot())
                        if (d.Target is Object target)
                            copy.EngineAdd(Delegate.CreateDelegate(d.GetType(), map.TryGetValue(target, out Object mt) ? mt : target, d.Method));
                    return copy;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, engine), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CloneValue(e, map, engine));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is ICollection))
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            if (engine && v is ICollection && t.GetConstructor(new[] { t }) != null) return Activator.CreateInstance(t, v);
            return v;
        }
    }
}
