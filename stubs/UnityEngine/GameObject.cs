// Stand-in for Unity: objects, components and behaviours, with messages found by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Removes the object and its children from the world at once.</summary>
        public static void Destroy(GameObject obj)
        {
            foreach (GameObject g in GameObject.all.Where(g => g.IsUnder(obj)).ToList())
            {
                g.destroyed = true;
                GameObject.all.Remove(g);
            }
        }

        /// <summary>The object and its children outlive SceneManager.LoadScene.</summary>
        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

        /// <summary>The first component of type T on an active object.</summary>
        public static T FindAnyObjectByType<T>() where T : Object => GameObject.Active<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, destroyed;

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        /// <summary>The components of type T on active objects, in the order the objects were made.</summary>
        internal static List<T> Active<T>() => all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        internal bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool IsUnder(GameObject root) => this == root || (transform.parent != null && transform.parent.gameObject.IsUnder(root));

        internal bool IsKept => kept || (transform.parent != null && transform.parent.gameObject.IsKept);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Awake runs here when the object is active.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new Quaternion { forward = new Vector3(0, 0, 1) };
        public Transform parent;

        /// <summary>Facing is kept as the forward direction itself.</summary>
        public Vector3 forward
        {
            get => rotation.forward;
            set => rotation.forward = value.normalized;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield now; Engine.Frame resumes it once a frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine, Time.frameCount));
        }

        /// <summary>Calls the message by name, private ones too; an exception is logged and the frame goes on.</summary>
        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
