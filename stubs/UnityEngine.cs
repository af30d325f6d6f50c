// Stand-in for the engine's UnityEngine namespace: a plain replacement that lets the game's scripts
// run without the engine. It holds only what the scripts, the game's own classes and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with its children and components, points references among the copy's
        /// own objects at the copies, parents it and calls Awake on the copied behaviours.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            // Names stay as they were; Unity's Instantiate adds (Clone) to the new object's name.
            GameObject copy = original.Copy(copies);
            foreach (Object made in copies.Values)
            {
                if (!(made is Component)) continue;
                for (Type type = made.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(made) is Object target && copies.TryGetValue(target, out Object moved))
                        {
                            field.SetValue(made, moved);
                        }
                    }
                }
            }
            copy.transform.parent = parent;
            // Awake goes to every copied behaviour, active or not; Unity waits to call Awake until
            // the object is active.
            foreach (Object made in copies.Values)
            {
                (made as MonoBehaviour)?.Send("Awake");
            }
            return copy;
        }

        /// <summary>
        /// Takes a GameObject out of the scene, off its parent.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).transform.parent = null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            owner.components.Add(copy);
            return copy;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            // Runs the routine to its end inside this call and ignores what it yields; Unity
            // resumes it over later frames.
            while (routine.MoveNext())
            {
            }
        }

        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
            }
        }

        /// <summary>
        /// For the host: one frame over the behaviours whose object and parents are active, under
        /// the given roots. Start runs once, then FixedUpdate and Update.
        /// </summary>
        public static void RunFrame(IEnumerable<GameObject> roots)
        {
            var active = new List<MonoBehaviour>();
            foreach (GameObject root in roots)
            {
                root.CollectActive(active);
            }
            foreach (MonoBehaviour behaviour in active)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            // Exactly one FixedUpdate runs per frame here; Unity runs as many as the fixed
            // timestep needs, including none.
            active.ForEach(behaviour => behaviour.Send("FixedUpdate"));
            active.ForEach(behaviour => behaviour.Send("Update"));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            // Every object starts with a RectTransform here, so casting transform to RectTransform
            // succeeds; Unity's new GameObject gets a plain Transform.
            components.Add(new RectTransform { gameObject = this });
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.components.Clear();
            copies[this] = copy;
            foreach (Component component in components)
            {
                copies[component] = component.CopyTo(copy);
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies).transform.parent = copy.transform;
            }
            return copy;
        }

        internal void CollectActive(List<MonoBehaviour> active)
        {
            if (!activeSelf) return;
            foreach (Component component in components)
            {
                // Every MonoBehaviour is collected because there is no enabled flag; Unity skips
                // disabled behaviours.
                if (component is MonoBehaviour behaviour) active.Add(behaviour);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectActive(active);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position;
        /// <summary>
        /// rotation and localRotation are independent fields here, neither derived from the other
        /// or from the parent as they are in Unity.
        /// </summary>
        public Quaternion rotation;
        public Quaternion localRotation;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect size always equals sizeDelta here; in Unity they agree only when the anchors
        /// meet at one point.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }

    /// <summary>
    /// Made with new here; Unity expects ScriptableObject.CreateInstance and warns when new is
    /// used.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x:F0}, {y:F0})";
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
    }

    public struct Rect
    {
        public float width, height;
    }

    /// <summary>
    /// Keeps the Euler angles it was made from, as they were given.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        /// <summary>
        /// Unity normalises eulerAngles to the range 0 to 360, so Euler(0, 0, -30) reads back 330
        /// there but -30 here.
        /// </summary>
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;

        /// <summary>
        /// Linear between the keys around time; the first or last key outside them.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color color = default;
            color.r = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.r, time);
            color.g = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.g, time);
            color.b = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.b, time);
            color.a = Sample(alphaKeys.Length, i => alphaKeys[i].time, i => alphaKeys[i].alpha, time);
            return color;
        }

        static float Sample(int count, Func<int, float> timeAt, Func<int, float> valueAt, float time)
        {
            if (time <= timeAt(0)) return valueAt(0);
            for (int i = 1; i < count; i++)
            {
                if (time <= timeAt(i))
                {
                    float step = (time - timeAt(i - 1)) / (timeAt(i) - timeAt(i - 1));
                    return valueAt(i - 1) + (valueAt(i) - valueAt(i - 1)) * step;
                }
            }
            return valueAt(count - 1);
        }
    }

    public static class Mathf
    {
        public static float Abs(float value) => Math.Abs(value);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) => generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always the fixed 0.02 here, where Unity's is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Application
    {
        public static bool isPlaying => true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class Light : Behaviour
    {
        public Color color;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class ParticleSystem : Component
    {
    }

    public static class RenderSettings
    {
        public static Light sun;
        public static Material skybox;
        public static Color ambientLight;
        public static Color fogColor;
        public static float fogDensity;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound played: " + clip.name);
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class ExecuteAlways : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
