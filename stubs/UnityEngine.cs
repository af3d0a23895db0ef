// A plain stand-in for the Unity engine, which these machines lack: only the members the game's
// scripts call. One Engine.Frame() call is one frame with a fixed Time.deltaTime; animation and
// sound do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI { }

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Unity's bool conversion also gives false for a destroyed object, but this stub only
        /// checks for null, so a unit that Unity would treat as destroyed still tests true here.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return (object)obj != null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return GetComponent<Transform>(); } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components first, then each child's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            IEnumerable<T> found = gameObject.components.OfType<T>();
            foreach (Transform child in transform.children) found = found.Concat(child.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        /// <summary>
        /// Runs Awake at once and queues Start for the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.Call("Awake");
                Engine.starting.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            // This stub only appends to the new parent's children. Unity also removes the
            // transform from its old parent and records the new parent on the child.
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Calls a message method by name, private or declared in a base class, as the engine does.
        /// </summary>
        internal void Call(string message)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Step();
            if (!coroutine.done) Engine.running.Add(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public sealed class Coroutine
    {
        IEnumerator routine;
        Coroutine waitingFor;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Runs to the next `yield return null`, or waits while a yielded coroutine runs.
        /// </summary>
        internal void Step()
        {
            while (waitingFor == null || waitingFor.done)
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                waitingFor = routine.Current as Coroutine;
                if (waitingFor == null) return;
            }
        }
    }

    /// <summary>
    /// The frame loop: not part of Unity, it is what the example and the tests drive.
    /// </summary>
    public static class Engine
    {
        internal static List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static List<Coroutine> running = new List<Coroutine>();

        public static bool Idle { get { return starting.Count == 0 && running.Count == 0; } }

        public static void Frame()
        {
            List<Coroutine> resumed = new List<Coroutine>(running);
            List<MonoBehaviour> started = new List<MonoBehaviour>(starting);
            starting.Clear();
            // Each frame runs only the queued Start calls and then the coroutine steps. Unity also
            // calls Update and LateUpdate on every enabled behaviour each frame, which this stub
            // never does, so only Start and coroutines can drive the game here.
            foreach (MonoBehaviour behaviour in started) behaviour.Call("Start");
            foreach (Coroutine coroutine in resumed) coroutine.Step();
            running.RemoveAll(x => x.done);
        }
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

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 offset = target - current;
            float length = offset.magnitude;
            if (length <= maxDistanceDelta) return target;
            float step = maxDistanceDelta / length;
            return current + new Vector3(offset.x * step, offset.y * step, offset.z * step);
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }
    }

    public static class Time
    {
        public static float deltaTime = 1f / 60f;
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
    }

    public class Material : Object
    {
        public Color color;
    }

    public class SpriteRenderer : Component
    {
        public Material material = new Material();
    }

    public class Animator : Component
    {
        public void SetTrigger(string name) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
