// Stand-in for Unity: the frame loop and scenes that the host (example/) drives, time, the log and
// the editor's drawing calls, which do nothing here (no renderer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>The host's handle on the stand-in: starts a play session and runs frames of 1/60 s.</summary>
    public static class Engine
    {
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        internal static int activeScene, pendingScene = -1;

        /// <summary>A fresh play session: an empty world, the scenes by build index, scene 0 built.</summary>
        public static void Start(params (string name, Action build)[] buildScenes)
        {
            GameObject.all.Clear();
            coroutines.Clear();
            Physics.touching.Clear();
            Time.frameCount = 0;
            pendingScene = -1;
            scenes.Clear();
            scenes.AddRange(buildScenes);
            Load(0);
        }

        /// <summary>One frame with these keys held, named as Keyboard's keys without "Key".</summary>
        public static void Frame(params string[] heldKeys)
        {
            Keyboard.current.Hold(heldKeys);
            Time.frameCount++;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in Behaviours()) b.Send("FixedUpdate");
            Physics.Step();
            foreach (MonoBehaviour b in Behaviours()) b.Send("Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.frame == Time.frameCount) continue;
                if (!c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext()) coroutines.Remove(c);
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Load(index);
            }
        }

        /// <summary>Enabled behaviours on active objects, checked again as each message is sent.</summary>
        static IEnumerable<MonoBehaviour> Behaviours() =>
            GameObject.all.ToList().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy);

        static void Load(int index)
        {
            foreach (GameObject g in GameObject.all.Where(g => !g.IsKept).ToList()) Object.Destroy(g);
            activeScene = index;
            scenes[index].build();
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float deltaTime => 1f / 60f;
        public static float time => frameCount / 60f;
    }

    /// <summary>Resumes a coroutine after the next physics step; here each frame has one, so after a frame.</summary>
    public class WaitForFixedUpdate { }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public static bool isPlaying => true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public struct Color
    {
        public static Color red => default;
        public static Color green => default;
        public static Color yellow => default;
    }

    public struct Matrix4x4
    {
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => default;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.activeScene].name, buildIndex = Engine.activeScene };
    }

    public struct Scene
    {
        public string name;
        public int buildIndex;
    }
}

// The scripts only name these namespaces.
namespace UnityEngine.UI { class Placeholder { } }
namespace UnityEngine.Rendering { class Placeholder { } }
