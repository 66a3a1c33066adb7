// Stands in for Unity's engine: objects, components, Instantiate and Destroy, and the frame loop
// that Engine runs for the host. No rendering, physics, audio or editor. Positions are world
// positions: a parent does not move its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object equals null and converts to false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) ? !b : ReferenceEquals(b, null) ? !a : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.OfType<T>().Where(c => (c as Component).gameObject.activeInHierarchy).ToArray();

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
                Engine.destroys.Add((obj, Time.time + t));
        }

        // Copies the whole hierarchy; references into it, root included, point at the copy.
        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            // Only public fields are carried over here; private fields, even ones Unity would
            // serialize, keep the values a new instance starts with. The copies get Awake but no
            // OnEnable, which Unity also calls.
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            foreach (Object part in map.Values.ToList())
                if (part is MonoBehaviour b && b.gameObject.activeInHierarchy)
                    Engine.Call(b, "Awake");
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component part in original.parts.Skip(1))
                map[part] = copy.Attach((Component)Activator.CreateInstance(part.GetType(), true));
            foreach (Transform child in original.transform.children.ToList())
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
#pragma warning restore 660, 661

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> parts = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = Attach(new Transform());
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => parts.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T part = Attach(new T());
            // Unity would call OnEnable after Awake here as well; this stub calls only Awake.
            if (part is MonoBehaviour && activeInHierarchy)
                Engine.Call(part, "Awake");
            return part;
        }

        internal T Attach<T>(T part) where T : Component
        {
            part.gameObject = this;
            parts.Add(part);
            Engine.components.Add(part);
            return part;
        }

        /// <summary>
        /// A message that no component handles passes silently here, whereas Unity's SendMessage
        /// logs an error by default.
        /// </summary>
        public void SendMessage(string method)
        {
            foreach (Component part in parts.ToList())
                Engine.Call(part, method);
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found)
                    return found;
            return default;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored; in Unity, false keeps the local position, which moves the
        /// object in the world.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Translate(Vector3 translation) => position += translation;

        public void Rotate(float x, float y, float z) => rotation.eulerAngles += new Vector3(x, y, z);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Timer timer = new Engine.Timer { owner = this, routine = routine };
            Engine.timers.Add(timer);
            Engine.Step(timer);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.Stop(t => t.routine == routine);

        public void StopAllCoroutines() => Engine.Stop(t => t.owner == this && t.routine != null);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });

        public void CancelInvoke() => Engine.Stop(t => t.owner == this && t.method != null);

        public void CancelInvoke(string methodName) => Engine.Stop(t => t.owner == this && t.method == methodName);
    }

    /// <summary>
    /// The host's side of the engine: one Frame call runs one frame of Time.deltaTime.
    /// </summary>
    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string method;
            public float due;
            public float rate;
            public bool dead;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Timer> timers = new List<Timer>();
        internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            objects.Clear();
            components.Clear();
            timers.Clear();
            destroys.Clear();
            Input.down.Clear();
            Time.time = 0f;
            Application.Reset();
        }

        public static void Press(KeyCode key) => Input.down.Add(key);

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = Running().ToList();
            StartAll(behaviours);
            foreach (MonoBehaviour b in behaviours)
                if (b && b.started && b.gameObject.activeInHierarchy)
                    Call(b, "Update");
            // Whatever this frame created starts now and gets its first Update in the next frame.
            while (StartAll(Running().ToList()))
            {
            }
            // Coroutines keep stepping after their object is deactivated, whereas Unity stops them
            // then.
            foreach (Timer timer in timers.ToList())
                if (!timer.dead && timer.due <= Time.time)
                {
                    if (timer.routine != null)
                        Step(timer);
                    else
                    {
                        timer.due += timer.rate;
                        if (!Call(timer.owner, timer.method, true))
                            Debug.Log("Trying to Invoke method: " + timer.owner.GetType().Name + "." + timer.method + " couldn't be called.");
                    }
                }
            timers.RemoveAll(t => t.dead);
            foreach ((Object obj, float time) in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove((obj, time));
                Kill(obj);
            }
            Input.down.Clear();
        }

        static IEnumerable<MonoBehaviour> Running() => components.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy);

        // Returns whether it started any, since a Start may create more to start.
        static bool StartAll(List<MonoBehaviour> behaviours)
        {
            bool any = false;
            foreach (MonoBehaviour b in behaviours)
                if (b && !b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = any = true;
                    Call(b, "Start");
                }
            return any;
        }

        internal static void Step(Timer timer)
        {
            try
            {
                if (!timer.routine.MoveNext())
                    timer.dead = true;
                else
                    timer.due = Time.time + (timer.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                timer.dead = true;
            }
        }

        internal static void Stop(Predicate<Timer> match)
        {
            foreach (Timer timer in timers.Where(t => match(t)))
                timer.dead = true;
        }

        // Calls a method by name, of any access, as Unity calls Start, Update, invokes and messages;
        // an exception is logged and the caller goes on.
        internal static bool Call(object target, string method, bool parameterless = false, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
                methods[(type, method)] = info = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == method);
            if (info == null || (parameterless && info.GetParameters().Length > 0))
                return false;
            try
            {
                info.Invoke(target, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed)
                return;
            obj.destroyed = true;
            if (!(obj is GameObject g))
            {
                Component part = (Component)obj;
                part.gameObject.parts.Remove(part);
                Forget(part);
                return;
            }
            foreach (Transform child in g.transform.children.ToList())
                Kill(child.gameObject);
            foreach (Component part in g.parts)
            {
                part.destroyed = true;
                Forget(part);
            }
            g.transform.SetParent(null);
            objects.Remove(g);
        }

        static void Forget(Component part)
        {
            components.Remove(part);
            Stop(t => t.owner == part);
        }
    }
}
