// Stand-in for the Unity engine (UnityEngine), which can't be had here: plain objects, components and a
// hierarchy, with no rendering. Only the members that the plugin and the host's part call.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Base of every engine object.
    /// </summary>
    public class Object {
        public string name { get; set; }
    }

    /// <summary>
    /// A data object whose Awake the engine runs when it is created.
    /// </summary>
    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() {
            var instance = new T();
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, null, null);
            return instance;
        }
    }

    /// <summary>
    /// An object in a scene; it holds components, its Transform first.
    /// </summary>
    public class GameObject : Object {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// In hierarchy order: this object's own components, then each child's in turn. Nothing
        /// here is ever inactive, so includeInactive changes nothing.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    /// <summary>
    /// A part attached to a GameObject.
    /// </summary>
    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// A GameObject's place in the hierarchy.
    /// </summary>
    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parent;

        public void SetParent(Transform parent) {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component {
    }

    public class Renderer : Component {
    }

    public class Material : Object {
        public Shader shader { get; set; }
    }

    public class Shader : Object {
    }

    public class Mesh : Object {
    }

    public class Sprite : Object {
    }

    /// <summary>
    /// A bundle of assets read from a stream. The stand-in's bundle is plain text, one asset path
    /// a line; each listed asset is a blank object named by its path, made on its first load.
    /// </summary>
    public class AssetBundle : Object {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream) {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    var path = line.Trim();
                    if (path.Length > 0) {
                        bundle.assets[path] = null;
                    }
                }
            }
            return bundle;
        }

        /// <summary>
        /// The same object every time for a listed path, and null for a path the bundle lacks.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object, new() {
            if (!assets.TryGetValue(name, out var asset)) {
                return null;
            }
            if (asset == null) {
                assets[name] = asset = new T { name = name };
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering {
    public enum ShadowCastingMode {
        Off,
        On
    }
}
