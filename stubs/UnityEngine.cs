// Stand-in for the Unity engine, which does not run here and is not rebuilt: only the members that
// the game's scripts call, plus EngineLoop, which does what the engine's player loop would (Awake,
// Start, Update, coroutines). There is no rendering, physics or animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
    public class Object {
        public string name;

        // Copies the object's name, active state and scale; the prefabs here are bare objects.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object {
            GameObject source = original as GameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.SetActive(source.activeSelf);
            clone.transform.parent = parent;
            clone.transform.position = position;
            clone.transform.localScale = source.transform.localScale;
            return clone as T;
        }

        public static T FindObjectOfType<T>() where T : Object {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only sets the flag. Unity also calls OnEnable or OnDisable, runs Awake on a first
        /// activation and stops the object's coroutines when it is deactivated.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent {
            get { return parentTransform; }
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        public Transform FindChild(string name) {
            // Matches a direct child by its whole name; Unity's Find also follows a path with
            // slashes.
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here; in Unity, setting enabled calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(routine);
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) {
            EngineLoop.coroutines.Remove(coroutine);
        }
    }

    public sealed class Coroutine {
        private readonly IEnumerator routine;
        internal double waitLeft;
        internal bool realtime;

        internal Coroutine(IEnumerator routine) {
            this.routine = routine;
        }

        // Runs up to the next yield, then waits as the yielded value says: null for one frame.
        internal void Resume() {
            if (!routine.MoveNext()) {
                EngineLoop.coroutines.Remove(this);
                return;
            }
            WaitForSeconds scaled = routine.Current as WaitForSeconds;
            WaitForSecondsRealtime unscaled = routine.Current as WaitForSecondsRealtime;
            // Any other yielded value waits one frame, including a Coroutine, which Unity would
            // wait on until it finishes.
            waitLeft = scaled != null ? scaled.seconds : unscaled != null ? unscaled.seconds : 0;
            realtime = unscaled != null;
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds) {
            this.seconds = seconds;
        }
    }

    // The engine's loop: the example and the tests call it in place of the engine.
    public static class EngineLoop {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Only behaviours on objects active at this call get Awake and Start. Unity also sends
        /// them to objects made or activated later.
        /// </summary>
        public static void Load() {
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours) {
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours) {
                // Start goes to disabled behaviours too, where Unity calls it only once a script
                // is enabled.
                Send(behaviour, "Start");
            }
        }

        public static void Frame(float seconds) {
            Time.deltaTime = seconds * Time.timeScale;
            // A coroutine started during this frame's Update waits for the next frame.
            Coroutine[] started = coroutines.ToArray();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
                if (behaviour.enabled) {
                    Send(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in started) {
                if (coroutines.Contains(coroutine)) {
                    coroutine.waitLeft -= coroutine.realtime ? seconds : Time.deltaTime;
                    if (coroutine.waitLeft <= 0) {
                        coroutine.Resume();
                    }
                }
            }
        }

        // For tests: drops every object, coroutine and stored preference.
        public static void Reset() {
            GameObject.all.Clear();
            coroutines.Clear();
            PlayerPrefs.file = null;
            PlayerPrefs.Clear();
            Time.timeScale = 1;
            Social.Active = null;
        }

        private static void Send(MonoBehaviour behaviour, string message) {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try {
                method?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                // The script's exception is rethrown with its own stack trace and ends the frame.
                // Unity logs it and goes on with the next script.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Keeps the Euler angles it was made from; nothing here rotates.
    public struct Quaternion {
        public float x, y, z;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z) {
            return new Quaternion { x = x, y = y, z = z };
        }
    }

    // Holds the parameters and triggers that the animation controller would read.
    public class Animator : Behaviour {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        public bool GetBool(string name) {
            return bools.TryGetValue(name, out bool value) && value;
        }

        public void SetTrigger(string name) {
            triggers.Add(name);
        }
    }

    public class AudioClip : Object {
        public AudioClip(string name) {
            this.name = name;
        }
    }

    // Plays nothing: it keeps what it would play.
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip) {
            oneShots.Add(clip);
        }
    }

    // Keeps its ints in a plain text file in the working folder, one "key=value" a line.
    public static class PlayerPrefs {
        // null keeps them in memory only.
        public static string file = "PlayerPrefs.txt";
        private static Dictionary<string, int> ints;

        private static Dictionary<string, int> Ints {
            get {
                if (ints == null) {
                    ints = new Dictionary<string, int>();
                    if (file != null && File.Exists(file)) {
                        foreach (string line in File.ReadAllLines(file)) {
                            string[] pair = line.Split('=');
                            ints[pair[0]] = int.Parse(pair[1]);
                        }
                    }
                }
                return ints;
            }
        }

        public static bool HasKey(string key) {
            return Ints.ContainsKey(key);
        }

        public static int GetInt(string key) {
            Ints.TryGetValue(key, out int value);
            return value;
        }

        public static void SetInt(string key, int value) {
            Ints[key] = value;
            if (file != null) {
                // Written at each SetInt, where Unity writes on PlayerPrefs.Save or on quit.
                File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
            }
        }

        internal static void Clear() {
            ints = new Dictionary<string, int>();
        }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) {
            // Returns a value below max, where Unity's float Range may also return max itself.
            return min + (float)random.NextDouble() * (max - min);
        }

        // The maximum is excluded.
        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    public static class Time {
        public static float timeScale = 1;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug {
        public static void LogError(object message) {
            Console.Error.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) {
        }
    }

    // Hands each call on to the active platform.
    public static class Social {
        public static ISocialPlatform Active;

        /// <summary>
        /// With no platform activated, Active is null and these calls throw, where Unity falls back
        /// to its local social platform.
        /// </summary>
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI() {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}
