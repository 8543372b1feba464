// Stand-in for the game's own classes (RoR2), which can't be had here: the body catalog, the skin
// definitions and the language strings, with no game behind them. The host's part fills the catalog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2 {
    public enum BodyIndex {
        None = -1
    }

    /// <summary>
    /// Runs callbacks once a resource is available: at once when it already is.
    /// </summary>
    public class ResourceAvailability {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback) {
            if (available) {
                callback();
            } else {
                onAvailable += callback;
            }
        }

        public void MakeAvailable() {
            available = true;
            var callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    /// <summary>
    /// Every character body; a body's index is its place in the prefabs that the host set.
    /// </summary>
    public static class BodyCatalog {
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();
        public static ResourceAvailability availability = new ResourceAvailability();
        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        /// <summary>
        /// Each body's skins are its model's ModelSkinController.skins.
        /// </summary>
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs) {
            bodyPrefabs = newBodyPrefabs;
            skins = bodyPrefabs.Select(prefab => prefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins).ToArray();
        }

        public static GameObject FindBodyPrefab(string bodyName) {
            return bodyPrefabs.FirstOrDefault(prefab => prefab.name == bodyName);
        }

        public static BodyIndex FindBodyIndex(GameObject bodyObject) {
            return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyObject);
        }

        public static BodyIndex FindBodyIndex(string bodyName) {
            return FindBodyIndex(FindBodyPrefab(bodyName));
        }

        public static SkinDef[] GetBodySkins(BodyIndex bodyIndex) {
            return skins[(int)bodyIndex];
        }
    }

    public class ModelLocator : MonoBehaviour {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour {
        public struct RendererInfo {
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    public class UnlockableDef : ScriptableObject {
    }

    /// <summary>
    /// A skin: what it changes on the model under rootObject.
    /// </summary>
    public class SkinDef : ScriptableObject {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        /// <summary>
        /// The game prepares the skin for its model here, so rootObject and rendererInfos must be
        /// set already: each renderer must belong to the model.
        /// </summary>
        private void Awake() {
            var modelRenderers = rootObject.GetComponentsInChildren<Renderer>(true);
            if (rendererInfos.Any(info => !modelRenderers.Contains(info.renderer))) {
                throw new InvalidOperationException($"Skin \"{name}\" names a renderer outside its model");
            }
        }

        public struct GameObjectActivation {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MeshReplacement {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement {
        }
    }

    /// <summary>
    /// One language's strings by token: its own file's strings once loaded, and those set on top.
    /// </summary>
    public class Language {
        private readonly Dictionary<string, string> fileStrings;
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(Dictionary<string, string> fileStrings) {
            this.fileStrings = fileStrings;
        }

        /// <summary>
        /// Kept from inlining, so that a detour of it reaches every caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() {
            foreach (var pair in fileStrings) {
                stringsByToken[pair.Key] = pair.Value;
            }
        }

        public void SetStringByToken(string token, string localizedString) {
            stringsByToken[token] = localizedString;
        }

        /// <summary>
        /// The token itself where the language has no string for it.
        /// </summary>
        public string GetLocalizedStringByToken(string token) {
            return stringsByToken.TryGetValue(token, out var localizedString) ? localizedString : token;
        }
    }
}
