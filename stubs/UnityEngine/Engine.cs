/*
 * Stand-in for the Unity engine: objects, components and the engine's part of running scripts.
 * AddComponent calls Awake at once, StartCoroutine runs the routine up to its first yield, and
 * Engine.Step runs one frame in Unity's order. A destroyed object compares equal to null, as in
 * Unity, and no longer runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public class SerializeField : Attribute { }

    public class SpaceAttribute : Attribute {
        public SpaceAttribute(float height) { }
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class Object {
        internal bool destroyed;

        public static void Destroy(Object obj) { obj.destroyed = true; }
        public static void DestroyImmediate(Object obj) { obj.destroyed = true; }

        public static bool operator ==(Object a, Object b) {
            return a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o && this == o; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class Component : Object {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component {
        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) { Engine.routines.Add(routine); }
        }
    }

    public class GameObject : Object {
        public string name;
        public Transform transform { get; }

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            Engine.components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Camera : Component {
        public RenderTexture targetTexture;

        // The renderer is not rebuilt: it draws nothing, so a capture is a black picture.
        public void Render() { }
    }

    public class MeshRenderer : Component {
        public Material sharedMaterial;
    }

    public class Light : Component {
        public Color color;
    }

    /// <summary>
    /// Stand-in only: Unity's frame loop has no public call.
    /// </summary>
    public static class Engine {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<IEnumerator> routines = new List<IEnumerator>();

        /// <summary>
        /// One frame: Start of each new component, then the coroutines that yielded in an earlier
        /// frame go on to their next yield, then LateUpdate, then Time.time moves on by 1/30 s.
        /// </summary>
        public static void Step() {
            var waiting = routines.ToArray();
            foreach (var c in components.ToArray()) {
                if (!c.started) {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (var routine in waiting) {
                if (!routine.MoveNext()) { routines.Remove(routine); }
            }
            foreach (var c in components.ToArray()) { Call(c, "LateUpdate"); }
            Time.time += 1.0f / 30;
        }

        /// <summary>
        /// Unloads the scene: every component is destroyed and every coroutine stopped.
        /// </summary>
        public static void Reset() {
            components.ForEach(c => c.destroyed = true);
            components.Clear();
            routines.Clear();
        }

        internal static void Call(Component c, string method) {
            if (!c.destroyed) {
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            }
        }
    }

    public static class Time {
        public static float time { get; internal set; }
    }

    public static class Application {
        public static string dataPath { get; set; } = Path.GetFullPath("Assets");
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
