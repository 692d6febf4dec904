// Stand-in for Unity (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Events): time, input,
// application, screen, log, PlayerPrefs, scenes, events, assets, renderers, audio and cameras.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static bool inFixed;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        internal static void Advance(float dt) { unscaledDeltaTime = dt; unscaledTime += dt; frameDelta = dt * timeScale; time += frameDelta; }
        internal static void Reset() { timeScale = 1; fixedDeltaTime = 0.02f; time = unscaledTime = unscaledDeltaTime = frameDelta = 0; inFixed = false; }
    }

    public enum KeyCode { A, D, W, Escape }
    public enum TouchPhase { Began, Moved, Ended }
    public struct Touch { public TouchPhase phase; public Vector2 position, deltaPosition; }
    public class Gyroscope { public bool enabled; public Quaternion attitude = Quaternion.identity; }

    /// <summary>Input as a host sets it between frames: Press/Release keys, touches, mouse.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseDown;
        public static List<Touch> touches = new List<Touch>();
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool multiTouchEnabled;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        /// <summary>
        /// The button number is ignored: after Click, GetMouseButtonDown is true for every button
        /// until the frame ends.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => mouseDown;
        public static void Press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        public static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        public static void Click() => mouseDown = true;
        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDown = false; }
        internal static void Reset() { held.Clear(); EndFrame(); touches.Clear(); gyro = new Gyroscope(); multiTouchEnabled = false; }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        /// <summary>A Linux player: the real platform of this machine.</summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>True for this unmodified build; a host may set it false to try the game's check.</summary>
        public static bool genuine = true;
        public static readonly List<string> openedUrls = new List<string>();
        public static void Quit() { PlayerPrefs.Save(); StandIn.quit = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// No browser opens: the URL is only recorded.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);
        internal static void Reset() { targetFrameRate = -1; runInBackground = false; genuine = true; openedUrls.Clear(); }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen = true;
    }

    public static class Handheld { public static int vibrations; public static void Vibrate() => vibrations++; }
    public static class Caching { public static bool ready => true; }

    public static class Debug
    {
        static void Write(string kind, object m)
        {
            string line = kind + m;
            lock (StandIn.log) StandIn.log.Add(line);
        }
        public static void Log(object m) => Write("", m);
        public static void LogWarning(object m) => Write("warning: ", m);
        public static void LogError(object m) => Write("error: ", m);
        public static void LogException(Exception e) { lock (StandIn.log) StandIn.exceptions.Add(e); Write("exception: ", e); }
    }

    /// <summary>
    /// Kept in memory and read at the start of the player from the file named by UNITY_PREFS_FILE;
    /// Save, quitting and a restart (a reset of the engine) write them back to that file. With no
    /// file named they live in memory only.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string File;
        public static int GetInt(string key, int d = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : d;
        public static float GetFloat(string key, float d = 0) => prefs.TryGetValue(key, out object v) && v is float f ? f : d;
        public static string GetString(string key, string d = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : d;
        public static void SetInt(string key, int v) => prefs[key] = v;
        public static void SetFloat(string key, float v) => prefs[key] = v;
        public static void SetString(string key, string v) => prefs[key] = v;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        public static void Save()
        {
            if (string.IsNullOrEmpty(File)) return;
            System.IO.File.WriteAllLines(File, prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t" +
                (p.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n"))));
        }
        internal static void Load()
        {
            File = Environment.GetEnvironmentVariable("UNITY_PREFS_FILE");
            prefs = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(File) || !System.IO.File.Exists(File)) return;
            foreach (string line in System.IO.File.ReadAllLines(File))
            {
                string[] p = line.Split('\t', 3);
                if (p.Length < 3) continue;
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                prefs[p[1]] = p[0] == "i" ? int.Parse(p[2], inv) : p[0] == "f" ? float.Parse(p[2], inv) : (object)p[2].Replace("\\n", "\n").Replace("\\\\", "\\");
            }
        }
    }

    // ---- assets ----
    public class Sprite : Object { }
    public class Texture : Object { }
    public class RenderTexture : Texture { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class Material : Object
    {
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var t in source.textures) textures[t.Key] = t.Value; }
        public void SetTexture(string prop, Texture t) => textures[prop] = t;
        public Texture mainTexture => textures.TryGetValue("_MainTex", out var t) ? t : null;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        public Material material
        {
            // Unity's material getter makes and returns a per-renderer copy of the first material.
            // This one returns the shared Material itself, so a change reaches every renderer
            // holding it.
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        /// <summary>The getter returns a copy of the array, as Unity's does.</summary>
        public Material[] materials { get => (Material[])sharedMaterials.Clone(); set => sharedMaterials = (Material[])value.Clone(); }
        /// <summary>
        /// Does nothing here.
        /// </summary>
        public void UpdateGIMaterials() { }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
    public class TextMesh : Component { public string text = ""; }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string n, bool v) => bools[n] = v;
        public bool GetBool(string n) => bools.TryGetValue(n, out bool v) && v;
        public void SetTrigger(string n) => triggers.Add(n);
    }
    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();
        /// <summary>
        /// Only records the clip; no sound plays.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }
    public class AudioListener : Behaviour { }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; public int buildIndex; }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => StandIn.active;
        /// <summary>Takes effect at the end of the frame, or before the next one when asked between frames.</summary>
        public static void LoadScene(string name) => StandIn.pendingScene = name;
        internal static void FireChanged(Scene a, Scene b) { foreach (var d in activeSceneChanged?.GetInvocationList() ?? new Delegate[0]) StandIn.Guard(() => ((Events.UnityAction<Scene, Scene>)d)(a, b)); }
        internal static void activeSceneChangedReset() => activeSceneChanged = null;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();
        /// <summary>A copied event calls the copies of the objects inside the copied hierarchy, as Unity's persistent calls do.</summary>
        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var c = (UnityEventBase)MemberwiseClone();
            // Listeners added with AddListener are copied too, retargeted when their target lies
            // in the copied hierarchy. Unity copies only persistent calls, so its clone drops
            // listeners added at run time.
            c.calls = calls.Select(d => d.Target is Object o && map.TryGetValue(o, out Object n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d).ToList();
            return c;
        }
        protected void Fire(params object[] args)
        {
            foreach (Delegate d in calls.ToList())
            {
                if (d.Target is Object o && o.destroyed) continue;
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void Invoke() => Fire();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
        public void Invoke(T0 a) => Fire(a);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => calls.Remove(a);
        public void Invoke(T0 a, T1 b) => Fire(a, b);
    }
}
