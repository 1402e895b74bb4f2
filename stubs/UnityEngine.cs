// Stand-in for the Unity engine, which is not on these machines and is not rebuilt: the plain types and
// members that src/ calls, and the player loop that the start drives one frame at a time. Nothing is
// drawn and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Takes the object out at once, with its children.</summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.Remove();
        }

        /// <summary>An active copy of the object and its components, at the given position.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            var copy = new GameObject(source.name + "(Clone)");
            foreach (var component in source.components)
            {
                if (!(component is Transform)) copy.Add((Component)component.MemberwiseClone());
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        /// <summary>Keeps the object when another scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, destroyed;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        /// <summary>A MonoBehaviour added to an active object gets its Awake at once.</summary>
        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Attach(behaviour);
            return component;
        }

        internal void Remove()
        {
            destroyed = true;
            PlayerLoop.objects.Remove(this);
            foreach (var child in transform.children.ToArray()) child.gameObject.Remove();
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield; the frames resume it.</summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
    }

    /// <summary>Positions add up along the parents; no scaling or turning is passed on.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>Keeps the world position, as Unity's does by default.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent.children.Add(this);
            position = world;
        }

        public Transform Find(string childName) => children.Find(child => child.gameObject.name == childName);

        public Transform GetChild(int index) => children[index];
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    /// <summary>Plain stand-in: holds the Euler angles in degrees, which is all that is turned here.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color HSVToRGB(float H, float S, float V)
        {
            float h = (H - MathF.Floor(H)) * 6, f = h - (int)h;
            float p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            switch ((int)h)
            {
                case 0: return new Color(V, t, p);
                case 1: return new Color(q, V, p);
                case 2: return new Color(p, V, t);
                case 3: return new Color(p, q, V);
                case 4: return new Color(t, p, V);
                default: return new Color(V, p, q);
            }
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    /// <summary>The start presses buttons and the mouse; each press holds for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();
        internal static bool mouseDown;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
    }

    public class Camera : Component
    {
        /// <summary>The first camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in PlayerLoop.objects)
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        /// <summary>A plain orthographic view: a 1920 x 1080 screen shows 10 units of height around the camera,
        /// and z is the distance in front of it.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3(eye.x + (position.x - 960) / 108, eye.y + (position.y - 540) / 108, eye.z + position.z);
        }
    }

    public static class Debug
    {
        /// <summary>Goes to the trace log, as Unity's goes to the player log, not to the screen.</summary>
        public static void Log(object message) => System.Diagnostics.Trace.WriteLine(message);
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;

        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var value) ? value : 0;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class AudioClip : Object { }

    /// <summary>There is no sound device: the source keeps its state, and what PlayOneShot was given.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// The frame loop of Unity's player, on a fixed simulated clock: Start once before the first Update,
    /// Update for each behaviour on an active object, then the coroutines and tweens that are due, and a
    /// scene load asked for during the frame at its end.
    /// </summary>
    public static class PlayerLoop
    {
        public const float deltaTime = 0.01f;
        static long frames;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double resumeAt)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();

        public static double time => frames * (double)deltaTime;

        internal static void Attach(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy) Call(behaviour, "Awake");
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static void Frame()
        {
            frames++;
            behaviours.RemoveAll(behaviour => behaviour.gameObject.destroyed);
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.gameObject.destroyed) coroutines.Remove(coroutine);
                else if (time + 1e-5 >= coroutine.resumeAt)
                {
                    coroutines.Remove(coroutine);
                    Resume(coroutine.owner, coroutine.routine);
                }
            }
            DG.Tweening.DOTween.Step(deltaTime);
            Input.buttonsDown.Clear();
            Input.mouseDown = false;
            SceneManagement.SceneManager.Apply();
        }

        /// <summary>A fresh player: no objects, no tweens, the clock at zero.</summary>
        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) go.Remove();
            behaviours.Clear();
            coroutines.Clear();
            frames = 0;
            DG.Tweening.DOTween.KillAll();
        }
    }
}
