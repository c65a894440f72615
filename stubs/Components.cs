// Stand-in for Unity's rendering, audio, animation and camera components and assets: they store what the
// scripts set, and do the plain work that the game's results come from.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly List<Shader> known = new List<Shader>();
        static readonly List<string> properties = new List<string>();

        // Declares a shader that Shader.Find then knows.
        public Shader(string name) { this.name = name; known.Add(this); }
        /// <summary>
        /// Only shaders constructed earlier by name are found, unlike Unity, which looks up its own
        /// shaders and has no public Shader constructor.
        /// </summary>
        public static Shader Find(string name) => known.FirstOrDefault(s => s.name == name);

        internal static string PropertyName(int id) => properties[id];

        public static int PropertyToID(string name)
        {
            if (!properties.Contains(name)) properties.Add(name);
            // Ids here are list positions counted from 0 in first-use order, unlike Unity's opaque
            // ids.
            return properties.IndexOf(name);
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name + " (Instance)";
            foreach (var f in source.floats) floats[f.Key] = f.Value;
            foreach (var o in source.offsets) offsets[o.Key] = o.Value;
            foreach (var s in source.scales) scales[s.Key] = s.Value;
        }

        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out Vector2 v) ? v : new Vector2(1, 1);

        public override string ToString() => name + string.Concat(offsets.Select(o => $" {o.Key} offset={o.Value}"))
            + string.Concat(scales.Select(s => $" {s.Key} scale={s.Value}")) + string.Concat(floats.Select(f => $" {Shader.PropertyName(f.Key)}={f.Value:0.###}"));
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        Material instance;

        public Material material
        {
            get
            {
                if (instance is null && sharedMaterial is not null) instance = new Material(sharedMaterial);
                return instance;
            }
            set => instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
        public string sortingLayerName = "Default";
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };

        public int positionCount
        {
            get => points.Count;
            set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); }
        }

        public List<Vector3> positions => points;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Channels and stream are ignored and no sample data is kept; length is lengthSamples /
        /// frequency, as in Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        float startedAt = float.NegativeInfinity;

        /// <summary>
        /// No sound is output in this stub; a clip counts as playing for its length divided by
        /// pitch, in unscaled time, after Play.
        /// </summary>
        public bool isPlaying => clip is not null && Time.unscaledTime < startedAt + clip.length / Mathf.Max(pitch, 0.01f);
        public void Play() => startedAt = Time.unscaledTime;
        public void Stop() => startedAt = float.NegativeInfinity;
    }

    // A method that an animation clip calls, as the scene's clips would: once when the parameter
    // (a trigger, or a bool) turns true, or once per clip length while the float parameter is above zero.
    [Serializable]
    public class ClipCall
    {
        public string parameter, method;
        public float length;
        public bool deactivates;
    }

    public class Animator : Behaviour
    {
        public List<ClipCall> clipCalls;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, float> timers = new Dictionary<string, float>();

        public Dictionary<string, object> parameters => values;

        public void Bind(string parameter, string method, float length = 0) => clipCalls.Add(new ClipCall { parameter = parameter, method = method, length = length });
        // A clip that keys its object's active flag off, as a die clip does.
        public void BindDeactivate(string parameter) => clipCalls.Add(new ClipCall { parameter = parameter, deactivates = true });

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            values[name] = value;
            if (value && !was) Play(name);
        }

        /// <summary>
        /// The trigger stays true here, unlike Unity, where a transition that uses a trigger resets
        /// it.
        /// </summary>
        public void SetTrigger(string name) { values[name] = true; Play(name); }
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) && v is float f ? f : 0;

        void Play(string parameter)
        {
            foreach (ClipCall c in clipCalls.Where(c => c.parameter == parameter).ToList())
                if (c.deactivates) gameObject.SetActive(false);
                else foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) Engine.Send(m, c.method);
        }

        void Update()
        {
            foreach (ClipCall c in clipCalls.Where(c => c.length > 0).ToList())
            {
                if (GetFloat(c.parameter) <= 0) { timers[c.parameter] = 0; continue; }
                timers.TryGetValue(c.parameter, out float t);
                t += Time.deltaTime;
                if (t >= c.length) { t -= c.length; foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) Engine.Send(m, c.method); }
                timers[c.parameter] = t;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.Where(o => !o.prefab && o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, (p.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class ScriptableObject : Object { }
}
