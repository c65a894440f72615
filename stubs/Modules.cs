// Stand-in for Unity's UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement and UnityEngine.Audio:
// the types and members that the scripts and the host use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Setting value here neither clamps it to a range nor fires an onValueChanged event,
        /// unlike Unity's Slider, which does both.
        /// </summary>
        public float value;
    }

    public class InputField : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A listener set in the inspector: a method of a scene object or asset, with an optional argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> calls = new List<PersistentCall>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction action) => listeners.Add(action);
        public void AddPersistentListener(Object target, string method, object argument = null) => calls.Add(new PersistentCall { target = target, method = method, argument = argument });

        public void Invoke()
        {
            foreach (PersistentCall c in calls.ToList()) if (c.target) Engine.Send(c.target, c.method, c.argument);
            foreach (UnityAction a in listeners.ToList()) a();
        }

        public override string ToString() => string.Join(", ", calls.Select(c => c.target?.name + "." + c.method));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    // The host registers each scene by name with the code that builds it; build indexes follow that order.
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static AsyncOperation pending;
        static string pendingScene;
        static int pendingFrames;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' is not in the build"); return; }
            Engine.Unload();
            active = new Scene { name = name, buildIndex = index };
            Engine.Build(scenes[index].build);
            Engine.SendAll("OnLevelWasLoaded", index);
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (pending is not null) pending.isDone = true;
            pending = new AsyncOperation();
            pendingScene = name;
            pendingFrames = 0;
            return pending;
        }

        internal static void Tick()
        {
            if (pending is null) return;
            pendingFrames++;
            pending.progress = Mathf.Min(0.9f, pendingFrames * 0.3f);
            if (pendingFrames < 4) return;
            AsyncOperation op = pending;
            pending = null;
            LoadScene(pendingScene);
            op.progress = 1;
            op.isDone = true;
        }

        internal static void Reset() { scenes.Clear(); pending = null; active = default; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerSnapshot currentSnapshot;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// The time to reach is ignored and the snapshot takes over at once, while Unity blends
        /// toward it over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }
}
