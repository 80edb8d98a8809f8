// Part of the plain stand-in of the Unity engine: rendering (lights, renderers, materials, the animator, post-processing volumes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Material : Object
    {
        /// <summary>A blank placeholder material (Unity needs a shader; the host does not).</summary>
        public Material() { }
        /// <summary>A copy of source (name, color, mainTexture).</summary>
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) return;
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        Material m_shared;
        bool m_instanced;

        public bool enabled { get; set; } = true;

        /// <summary>The material as assigned, shared with everything else using it.</summary>
        public Material sharedMaterial
        {
            get => m_shared;
            set { m_shared = value; m_instanced = false; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material
        /// (a new blank one if none is set); after that it returns that copy. Setting it uses the given material.</summary>
        public Material material
        {
            get
            {
                if (!m_instanced || m_shared == null)
                {
                    Material copy = m_shared != null ? new Material(m_shared) : new Material();
                    copy.name = (m_shared != null ? m_shared.name : "Default-Material") + " (Instance)";
                    m_shared = copy;
                    m_instanced = true;
                }
                return m_shared;
            }
            set { m_shared = value; m_instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_bools[name] = value;
        /// <summary>The value last set (false if never set).</summary>
        public bool GetBool(string name) => m_bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => m_floats[name] = value;
        /// <summary>The value last set (0 if never set).</summary>
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float v) ? v : 0f;
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        protected T m_value;

        public VolumeParameter(T value, bool overrideState = false) { m_value = value; this.overrideState = overrideState; }

        public bool overrideState { get; set; }
        public virtual T value { get => m_value; set => m_value = value; }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class MinFloatParameter : FloatParameter
    {
        private float min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            m_value = Math.Max(min, value);
        }
        public override float value { get => m_value; set => m_value = Math.Max(min, value); }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        private float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            m_value = Mathf.Clamp(value, min, max);
        }
        public override float value { get => m_value; set => m_value = Mathf.Clamp(value, min, max); }
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        private List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Finds the component of exactly type T.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
                if (c != null && c.GetType() == typeof(T)) { component = (T)c; return true; }
            component = null;
            return false;
        }

        /// <summary>Adds an override of type T to the profile, as the editor's Add Override does.</summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            T component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }
    }

    public class Volume : MonoBehaviour
    {
        VolumeProfile m_shared;

        public float weight = 1f;

        /// <summary>A new empty one is made on first read if none is set.</summary>
        public VolumeProfile profile
        {
            get { if (m_shared == null) m_shared = new VolumeProfile { name = name + " Profile" }; return m_shared; }
            set => m_shared = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
    }

    public class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
