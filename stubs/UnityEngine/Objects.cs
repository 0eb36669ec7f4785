// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour. Engine is the stand-in's own frame loop, which the host drives as
// Unity's player loop would.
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
        /// Clones a prefab as Unity's serialisation does: each component made anew, its public
        /// fields copied, then woken on the new active object.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The clone starts active even when the original is inactive, unlike Unity, where the
            // clone keeps the original's active state. Only public fields are copied, not private
            // serialized ones, and children are not cloned.
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.tag = original.tag;
            clone.transform.position = position;
            foreach (Component c in original.components)
            {
                Component copy = clone.Attach(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(copy, f.GetValue(c));
            }
            Engine.Wake();
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake();
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Attach(typeof(T));
            Engine.Wake();
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            if (typeof(T) == typeof(Transform))
                return transform as T;
            foreach (Component c in components)
                if (c is T)
                    return c as T;
            return null;
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal bool awoken, started;

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        public Transform parent { get; private set; }
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// This is a plain field with no rotation behind it. In Unity, forward comes from the
        /// rotation, and setting it turns the transform together with its children.
        /// </summary>
        public Vector3 forward = Vector3.forward;

        public Vector3 position
        {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent = p;
            position = world;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int startFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, startFrame = Engine.frameCount };
            if (Engine.Step(routine))
                Engine.coroutines.Add(c);
            return c;
        }
    }

    /// <summary>
    /// The stand-in's player loop. Each Frame: Start for components not started yet, Update on
    /// every component of an active object, then each running coroutine resumes once.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        public static int frameCount;

        /// <summary>Empties the scene, for the host to build a new one.</summary>
        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            frameCount = 0;
        }

        public static void Frame()
        {
            frameCount++;
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (c is MonoBehaviour && !c.started && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            // The enabled flag is never checked, while Unity calls neither Start nor Update on a
            // disabled MonoBehaviour.
            for (int i = 0; i < components.Count; i++)
                if (components[i].started && components[i].gameObject.activeInHierarchy)
                    Call(components[i], "Update");
            int running = coroutines.Count;
            for (int i = 0; i < running; i++)
            {
                Coroutine c = coroutines[i];
                // A coroutine keeps running after its object is deactivated, while Unity stops it.
                if (c.startFrame < frameCount && c.routine != null && !Step(c.routine))
                    c.routine = null;
            }
            coroutines.RemoveAll(c => c.routine == null);
            Input.EndFrame();
        }

        /// <summary>The application quits, as closing the window does.</summary>
        public static void Quit()
        {
            foreach (Component c in components.ToArray())
                if (c.gameObject.activeInHierarchy)
                    Call(c, "OnApplicationQuit");
        }

        internal static void Wake()
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.awoken && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            }
        }

        static void Call(Component c, string method)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }
}
