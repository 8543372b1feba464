/*
 * Adds extra skins to several Risk of Rain 2 survivors and turrets, with every mesh, material and
 * icon taken from an asset bundle embedded in the plugin assembly. Start loads that bundle, puts
 * the game's HGStandard shader on the bundle's materials, hooks Language.LoadStrings to add the
 * skins' display names, and defers skin building until the body catalog is available.
 * BodyCatalogInit then turns off SkinDef.Awake for the duration and calls each Add…Skin method in
 * turn. Each of those methods finds a body prefab, builds a SkinDef from meshes and materials
 * assigned to fixed renderer indices, and appends it to both the model's ModelSkinController and
 * BodyCatalog.skins. Every field assignment runs through TryCatchThrow, so a failure carries the
 * name of the field for the log. The Engi skin looks up the two turret skins by name, so the
 * turret methods have to run before it.
 */
using BepInEx;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Reflection;
using MonoMod.RuntimeDetour.HookGen;
using System.Collections.Generic;
using System;
using System.Linq;

namespace LostThroughTime {
    /// <summary>
    /// Registers the component with BepInEx under this GUID, display name and version. BepInEx then
    /// creates the component and Unity calls Start on it.
    /// </summary>
    [BepInPlugin("com.dralevel.LostThroughTime", "LostThroughTime", "1.0.7")]
    public class LostThroughTimePlugin : BaseUnityPlugin {
        /// <summary>
        /// Does no work; all setup waits for Start, so nothing here can rely on Instance or the
        /// asset bundle.
        /// </summary>
        public LostThroughTimePlugin() {

        }
        /// <summary>
        /// Set once, at the top of Start. It stays null until then, and the static helpers below
        /// only reach it through InstanceLogger.
        /// </summary>
        internal static LostThroughTimePlugin Instance { get; private set; }
        /// <summary>
        /// The null-conditional gives a null logger if Instance is not yet set. Every caller is an
        /// Add…Skin catch block, and those run from BodyCatalogInit, which Start registers only
        /// after assigning Instance.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => LostThroughTimePlugin.Instance?.Logger;
        /// <summary>
        /// Shared by every method in the class and loaded once in Start. ReplaceShaders and all the
        /// skin builders read meshes, materials and sprites from it by path, so it must be loaded
        /// before either of them runs.
        /// </summary>
        private static AssetBundle assetBundle;
        /// <summary>
        /// Collects each bundle material whose shader LoadMaterialsWithReplacedShader has swapped,
        /// one entry per material path passed in, in the same order.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Setup runs in this order: publish Instance, load the bundle, schedule skin creation,
        /// hook string loading, then swap shaders. The bundle has to be loaded before
        /// ReplaceShaders and before any skin builder runs, because both read assetBundle directly.
        /// </summary>
        private void Start() {
            // Assigned first so that InstanceLogger gives a usable logger to every skin method
            // that might log a failure later.
            Instance = this;

            // Reads the bundle from a resource embedded in this assembly. The resource name here
            // has to match the name given to the embedded file at build time, or no stream comes
            // back and loading the bundle fails.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LostThroughTime.dralevellostthroughtime")) {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Defers BodyCatalogInit until the game's body catalog is ready. The skin methods need
            // FindBodyPrefab, FindBodyIndex and a writable BodyCatalog.skins array, none of which
            // are usable before then.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Installs a MonoMod hook on Language.LoadStrings. The handler receives the original
            // method as orig and the Language instance as self, and decides when the original
            // runs.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), new Action<Action<Language>, Language>(LanguageLoadStrings));
            // Runs after the bundle is loaded because it reads materials from assetBundle. The
            // shader is set on the material objects themselves, so skins that load the same paths
            // from the bundle get materials that already carry the game shader.
            ReplaceShaders();
        }

        /// <summary>
        /// Holds the full list of bundle materials that must render with the game's HGStandard
        /// shader. A new skin material must be added here as well as in its skin method, or it
        /// keeps whatever shader the bundle gave it.
        /// </summary>
        private static void ReplaceShaders() {
            // Fifteen material paths share one shader. They use forward slashes, exactly as the
            // rendererInfos below load them, so both places name the same bundle assets. For
            // example, the PCap skin uses two of them: PCapBody.mat and PCapGun.mat.
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                "Assets/Resources/DViend/DViend.mat",
                "Assets/Resources/ArMerc/ArMerc.mat",
                "Assets/Resources/MHuntress/MHuntress.mat",
                "Assets/Resources/MobsterMando/MobsterMando.mat",
                "Assets/Resources/PBandit/PBandit.mat",
                "Assets/Resources/PCap/PCapBody.mat",
                "Assets/Resources/PCap/PCapGun.mat",
                "Assets/Resources/SPLodr/SPLodr.mat",
                "Assets/Resources/SRailer/SRailer.mat",
                "Assets/Resources/VHuntress/VHuntress.mat",
                "Assets/Resources/Vtificer/Vtificer.mat",
                "Assets/Resources/WEngi/WEngi.mat",
                "Assets/Resources/WEngi/WTurret.mat",
                "Assets/Resources/DAcrid/DAcrid.mat",
                "Assets/Resources/GMulT/GMulT.mat"
            );
        }

        /// <summary>
        /// Loads the shader once, then for each path in order loads the bundle material, assigns
        /// the shader and records the material. If a path is not in the bundle, LoadAsset returns
        /// null and setting its shader throws. That exception is not caught here, so the remaining
        /// materials in the list keep their bundle shader.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths) {
            // WaitForCompletion turns the Addressables request into a blocking call, so the shader
            // is fully loaded before any material is touched. This stalls the calling frame until
            // the load finishes.
            var shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            // The params array keeps the caller's order, so materialsWithRoRShader ends up in the
            // same order as the paths listed in ReplaceShaders.
            foreach (var path in materialPaths) {
                // Repeated LoadAsset calls for the same name return the bundle's loaded material.
                // That is why the shader set here shows up on the materials the skin builders load
                // later.
                var material = assetBundle.LoadAsset<Material>(path);
                material.shader = shader;
                materialsWithRoRShader.Add(material);
            }
        }

        /// <summary>
        /// Detour body for Language.LoadStrings. It calls the original first, then writes one
        /// display string per skin token. Because it runs on every LoadStrings call, the names are
        /// reapplied whenever a language's strings are loaded again. Each token string must match
        /// the nameToken of a SkinDef built below, character for character, or that skin shows the
        /// raw token instead of a name.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self) {
            // Runs the game's own string loading first, so the tokens set below are added after
            // the language's strings are already in place.
            orig.Invoke(self);
            // Matches the nameToken given to the DViend skin on VoidSurvivorBody.
            self.SetStringByToken("DRALEVEL_SKIN_DVIEND_NAME", "Demon from The Deep");
            self.SetStringByToken("DRALEVEL_SKIN_ARMERC_NAME", "Sandswept Shaitan");
            self.SetStringByToken("DRALEVEL_SKIN_MHUNTRESS_NAME", "Sherwood Rogue");
            self.SetStringByToken("DRALEVEL_SKIN_MOBSTERMANDO_NAME", "Dressed To Kill");
            // Matches the nameToken in AddBandit2BodyPBanditSkin. The tokens here follow no
            // particular order; only the exact string has to agree with its SkinDef.
            self.SetStringByToken("DRALEVEL_SKIN_PBANDIT_NAME", "Pinkerton");
            self.SetStringByToken("DRALEVEL_SKIN_PCAP_NAME", "Steelbeard");
            self.SetStringByToken("DRALEVEL_SKIN_SPLODR_NAME", "Lady Clockwork");
            self.SetStringByToken("DRALEVEL_SKIN_SRAILER_NAME", "White Death");
            self.SetStringByToken("DRALEVEL_SKIN_VHUNTRESS_NAME", "Ghost Shikari");
            self.SetStringByToken("DRALEVEL_SKIN_VTIFICER_NAME", "Noble");
            self.SetStringByToken("DRALEVEL_SKIN_DACRID_NAME", "Prehistoric");
            self.SetStringByToken("DRALEVEL_SKIN_GMULT_NAME", "Grad");
            // Token for the Engi skin. It is the last one written, and only Engi's own SkinDef
            // uses this token, not the turret skins.
            self.SetStringByToken("DRALEVEL_SKIN_WENGI_NAME", "Moloch");
        }

        private static void Nothing(Action<SkinDef> orig, SkinDef self) { }

        /// <summary>
        /// Runs once the body catalog is available. It wraps all skin creation in a window where
        /// SkinDef.Awake does nothing, and builds the skins in an order that lets later skins find
        /// earlier ones by name. Each Add…Skin method catches its own exceptions, so one failed
        /// skin does not stop the rest.
        /// </summary>
        private static void BodyCatalogInit() {
            // Awake is non-public on SkinDef, so it is found by reflection with Instance and
            // NonPublic binding flags rather than by nameof.
            var orig = typeof(SkinDef).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            // ScriptableObject.CreateInstance<SkinDef> runs Awake straight away, before any field
            // below has been filled in. With this hook in place, each CreateInstance call in the
            // skin methods runs Nothing instead.
            HookEndpointManager.Add(orig, new Action<Action<SkinDef>, SkinDef>(Nothing)); //THIS IS TO PREVENT SKINS FOR CERTAIN CHARACTERS FROM CRASHING

            // Each call is independent and adds at most one skin. A method that fails logs a
            // warning and an error and leaves its body's skin list unchanged.
            AddVoidSurvivorBodyDViendSkin();
            AddMercBodyArMercSkin();
            // HuntressBody gets two skins. MHuntress runs first, so it lands before VHuntress in
            // the controller's array.
            AddHuntressBodyMHuntressSkin();
            AddCommandoBodyMobsterMandoSkin();
            AddBandit2BodyPBanditSkin();
            AddCaptainBodyPCapSkin();
            AddLoaderBodySPLodrSkin();
            AddRailgunnerBodySRailerSkin();
            AddHuntressBodyVHuntressSkin();
            AddMageBodyVtificerSkin();
            // The two turret skins must be in BodyCatalog.skins before AddEngiBodyWEngiSkin runs,
            // because that method finds them by the names WTurret and WWalker.
            AddEngiTurretBodyWTurretSkin();
            AddEngiWalkerTurretBodyWWalkerSkin();

            AddCrocoBodyDAcridSkin();
            AddToolbotBodyGMulTSkin();

            // Runs last, after both turret skins have been registered in the catalog, so its
            // minion skin lookups can find them.
            AddEngiBodyWEngiSkin();

            // Removes the no-op hook. MonoMod matches a hook by method and delegate, and two
            // delegates built from the same static method compare equal, so this undoes the Add
            // above. SkinDefs created after this point run their normal Awake.
            HookEndpointManager.Remove(orig, new Action<Action<SkinDef>, SkinDef>(Nothing));
        }

        /// <summary>
        /// Builds the VoidSurvivorBody skin. It sets four renderers to the DViend material and
        /// replaces their meshes with four bundle meshes. This method also shows the pattern every
        /// skin method follows: find the model, fill each SkinDef field inside a labelled
        /// TryCatchThrow, then append the skin and publish the array to the catalog.
        /// </summary>
        private static void AddVoidSurvivorBodyDViendSkin() {
            var bodyName = "VoidSurvivorBody";
            var skinName = "DViend";

            try {
                // If no body with this name is registered, the prefab is null and the GetComponent
                // call below throws. That exception goes straight to the catch below without a
                // TryCatchThrow label.
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                // Skins apply to the model object that ModelLocator points at, not to the body
                // prefab, so both the renderers and the skin controller are taken from here.
                var modelGameObject = modelLocator.modelTransform.gameObject;
                // The controller's skins array is the list that gets extended below. Its first
                // entry, skins[0], is what some skin methods use as a base skin.
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                // The true argument includes inactive children. The fixed indices used throughout
                // this method depend on the order in which the model's hierarchy yields its
                // renderers. An index beyond the array throws, and TryCatchThrow reports it under
                // the field being built.
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                // The label is the only context the log gets. If the sprite assignment throws, the
                // catch below prints "Icon" as the field causing the issue.
                TryCatchThrow("Icon", delegate {
                    // Icon and mesh paths use backslashes, while material paths use forward
                    // slashes. Each string has to match the asset name stored in the bundle
                    // exactly.
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\DViendIcon.png");
                });
                // This name is what later lookups compare against. The Engi skin, for example,
                // finds turret skins with s.name == "WTurret", so changing a name here breaks
                // those lookups.
                skin.name = skinName;
                // Resolved through the strings that LanguageLoadStrings writes. The token must
                // stay identical in both places.
                skin.nameToken = "DRALEVEL_SKIN_DVIEND_NAME";
                // Points the skin at the same model object whose renderers are indexed below.
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    // An empty array rather than null, so the skin has no base skin.
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    // Leaves the skin with no unlockable.
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    // No child objects are switched on or off for this skin. Compare the
                    // Railgunner skin, which turns many of them off.
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    // Four entries, one for each of renderers 0 to 3, all using the same DViend
                    // material with shadows on and overlays allowed. Loading the same path four
                    // times returns the material whose shader ReplaceShaders already swapped.
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo 
                        {
                            // If this path is missing from the bundle, LoadAsset returns null and
                            // the renderer info simply holds no material; no exception is thrown
                            // here.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DViend/DViend.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo 
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DViend/DViend.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[1]
                        },
                        new CharacterModel.RendererInfo 
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DViend/DViend.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        },
                        new CharacterModel.RendererInfo 
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DViend/DViend.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        }
                    };
                });
                // Each entry pairs one renderer with one bundle mesh. The renderer indices here
                // are the same four used for rendererInfos, so every renderer that gets the new
                // material also gets a new mesh.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // Mesh 0 goes to renderer 0. The other three bundle meshes go to
                            // renderers 1, 2 and 3 in the same order they are listed.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlVoidSurvivorBody.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlVoidSurvivorHead.mesh"),
                            renderer = renderers[1]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlVoidSurvivorMetal.mesh"),
                            renderer = renderers[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\metalcollar.001.mesh"),
                            renderer = renderers[3]
                        }
                    };
                });
                // No minion skins are swapped. Only the Engi skin fills this field.
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                // Projectiles keep their usual ghosts under this skin.
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                // Array.Resize has just swapped in a new array one slot longer that keeps the old
                // entries. The new skin goes into the last slot, whose index equals the old
                // length. For example, with 3 existing skins the array grows to 4 and the skin
                // lands at index 3. If any TryCatchThrow above threw, this point is never reached
                // and the skin list stays unchanged.
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                // Looked up from the prefab already found, so it names the same body whose
                // controller was just extended.
                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Stores the controller's new array in the catalog slot, so the catalog and the
                // model's controller refer to the same array, now including this skin. Lookups
                // through BodyCatalog.GetBodySkins, such as Engi's minion lookup, read this slot.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                // Reports which skin on which body could not be added. Processing then goes on
                // with the next Add…Skin call in BodyCatalogInit.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                // For a TryCatchThrow failure, e.Message is the label passed to it, such as
                // "Renderer Infos". For an exception thrown outside those wrappers, it is that
                // exception's own message.
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                // For a TryCatchThrow failure, the inner exception is the original error with its
                // own type and stack trace.
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the MercBody skin. It changes only renderers 3 and 4, each getting the ArMerc
        /// material and its own bundle mesh, and leaves the model's other renderers as the default
        /// skin has them.
        /// </summary>
        private static void AddMercBodyArMercSkin() {
            var bodyName = "MercBody";
            var skinName = "ArMerc";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                // Renderers 0 to 2 are read but not referenced below. The skin depends on the
                // hierarchy placing the body and sword renderers at indices 3 and 4.
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\ArMercIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_ARMERC_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Both entries use the same ArMerc material with shadows on. The first
                            // covers renderer 3, the second renderer 4.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/ArMerc/ArMerc.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/ArMerc/ArMerc.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[4]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // MercMesh goes to renderer 3 and MercSwordMesh to renderer 4,
                            // matching the renderers given the ArMerc material above.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\MercMesh.mesh"),
                            renderer = renderers[3]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\MercSwordMesh.mesh"),
                            renderer = renderers[4]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Same publish step as the other skins: the catalog slot for MercBody now holds
                // the controller's enlarged array.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the first of two extra HuntressBody skins. It uses the controller's existing
        /// first skin as its base and overrides renderers 1, 10 and 11. Because VHuntress is added
        /// later, this skin sits one slot earlier in the array.
        /// </summary>
        private static void AddHuntressBodyMHuntressSkin() {
            var bodyName = "HuntressBody";
            var skinName = "MHuntress";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\MHuntressIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_MHUNTRESS_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    // Read before the resize below, so skins[0] is whichever skin was already
                    // first on the controller. If the array were empty this would throw
                    // IndexOutOfRange, reported under "Base Skins".
                    skin.baseSkins = new SkinDef[] { characterModelSkinController.skins[0] };
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // The MHuntress material is applied to renderer 1 and then to
                            // renderers 10 and 11, in that order, all with shadows on.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MHuntress/MHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[1]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MHuntress/MHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[10]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MHuntress/MHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[11]
                        }
                    };
                });
                // Renderer 10 gets HuntressMesh, renderer 1 gets BowMesh, and renderer 11 is
                // listed with a null mesh. The entries are ordered 10, 11, 1, unlike the
                // rendererInfos above.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\HuntressMesh.mesh"),
                            renderer = renderers[10]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = null,
                            renderer = renderers[11]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\BowMesh.mesh"),
                            renderer = renderers[1]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // HuntressBody's catalog slot now holds the array with MHuntress appended.
                // VHuntress later extends the same controller array again.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the CommandoBody skin across renderers 0, 3 and 6. It pairs two gun meshes and
        /// one body mesh with the MobsterMando material.
        /// </summary>
        private static void AddCommandoBodyMobsterMandoSkin() {
            var bodyName = "CommandoBody";
            var skinName = "MobsterMando";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\MobsterMandoIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_MOBSTERMANDO_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Renderer 0 has shadow casting turned off. Renderers 3 and 6, set
                            // next, cast shadows.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MobsterMando/MobsterMando.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MobsterMando/MobsterMando.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/MobsterMando/MobsterMando.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[6]
                        }
                    };
                });
                // GunMesh goes to renderer 0, GunMesh.001 to renderer 3 and CommandoMesh to
                // renderer 6. The indices match the rendererInfos above one for one.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\GunMesh.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\GunMesh.001.mesh"),
                            renderer = renderers[3]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CommandoMesh.mesh"),
                            renderer = renderers[6]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes CommandoBody's extended array to the catalog, as in every other skin
                // method.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the Bandit2Body skin. Renderers 0 to 4, 6 and 7 all get the PBandit material and
        /// a bundle mesh. Index 5 is skipped in both arrays, so that renderer keeps the default
        /// skin's look.
        /// </summary>
        private static void AddBandit2BodyPBanditSkin() {
            var bodyName = "Bandit2Body";
            var skinName = "PBandit";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\PBanditIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_PBANDIT_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Seven entries using one material with shadows on. Their renderer
                            // indices run 0, 1, 2, 3, 4, 6, 7.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[1]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[4]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[6]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PBandit/PBandit.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[7]
                        }
                    };
                });
                // Accessories, arms, body, coat, shotgun, hat and pistol meshes, assigned to
                // renderers in the same index order as the rendererInfos above.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\Accessories.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\ArmsMesh.mesh"),
                            renderer = renderers[1]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\Bandit2BodyMesh.mesh"),
                            renderer = renderers[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\Bandit2CoatMesh.mesh"),
                            renderer = renderers[3]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\BanditShotgunMesh.mesh"),
                            renderer = renderers[4]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\Bandit2HatMesh.mesh"),
                            renderer = renderers[6]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\BanditPistolMesh.mesh"),
                            renderer = renderers[7]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes Bandit2Body's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the CaptainBody skin. It uses two materials, PCapBody for most renderers and
        /// PCapGun for renderer 4, and five bundle meshes. Renderers 1 and 5 are left out.
        /// </summary>
        private static void AddCaptainBodyPCapSkin() {
            var bodyName = "CaptainBody";
            var skinName = "PCap";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\PCapIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_PCAP_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Renderer 0 gets PCapBody with shadows off. Renderers 2, 3 and 6 get
                            // PCapBody with shadows on. Both materials used here are in the
                            // ReplaceShaders list.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PCap/PCapBody.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PCap/PCapBody.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PCap/PCapBody.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PCap/PCapGun.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[4]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/PCap/PCapBody.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[6]
                        }
                    };
                });
                // Five meshes for renderers 0, 2, 3, 4 and 6, the same set that received materials
                // above.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\Captain.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CaptainChestArmor.mesh"),
                            renderer = renderers[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CaptainCoat.mesh"),
                            renderer = renderers[3]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CaptainGunArm.mesh"),
                            renderer = renderers[4]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CaptainUndercoat.mesh"),
                            renderer = renderers[6]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes CaptainBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            }
            catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the LoaderBody skin. It gives renderers 0 to 2 the SPLodr material and three
        /// bundle meshes, with shadows off for renderer 2.
        /// </summary>
        private static void AddLoaderBodySPLodrSkin() {
            var bodyName = "LoaderBody";
            var skinName = "SPLodr";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\SPLodrIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_SPLODR_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Renderers 0 and 1 cast shadows. The third entry turns shadow casting
                            // off for renderer 2.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SPLodr/SPLodr.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SPLodr/SPLodr.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[1]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SPLodr/SPLodr.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        }
                    };
                });
                // LoaderMechMesh goes to renderer 0, the jumpsuit overlay mesh to renderer 1 and
                // the pilot mesh to renderer 2.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\LoaderMechMesh.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\PilotFemaleFolderOverJumpsuit.mesh"),
                            renderer = renderers[1]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\PilotFemaleMesh.mesh"),
                            renderer = renderers[2]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes LoaderBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the RailgunnerBody skin. It is the only skin here that switches model objects
        /// off: the objects of renderers 5 through 21 are deactivated, while renderers 0 and 2 to 4
        /// get the SRailer material and new meshes.
        /// </summary>
        private static void AddRailgunnerBodySRailerSkin() {
            var bodyName = "RailgunnerBody";
            var skinName = "SRailer";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\SRailerIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_SRAILER_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    // Seventeen entries, one for each renderer index from 5 to 21 inclusive. If
                    // the model yields fewer than 22 renderers, building this array throws and the
                    // log names "Game Object Activations".
                    skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                    {
                        new SkinDef.GameObjectActivation
                        {
                            // Each activation targets the GameObject that owns the renderer, so
                            // shouldActivate = false hides that whole object under this skin, not
                            // just its renderer.
                            gameObject = renderers[5].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[6].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[7].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[8].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[9].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[10].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[11].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[12].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[13].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[14].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[15].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[16].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[17].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[18].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[19].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[20].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = renderers[21].gameObject,
                            shouldActivate = false
                        }
                    };
                });
                // Renderer 0 gets the SRailer material with shadows off. Renderers 2, 3 and 4 cast
                // shadows. Renderer 1 is not given a material here.
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SRailer/SRailer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SRailer/SRailer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SRailer/SRailer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/SRailer/SRailer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[4]
                        }
                    };
                });
                // Five entries for renderers 0 to 4. Renderer 1 is paired with a null mesh and has
                // no rendererInfo above, so its material stays whatever the model already uses.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // The backpack mesh goes on renderer 0, the same renderer that gets
                            // the shadowless material entry above.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlRailgunBackpackMesh.mesh"),
                            renderer = renderers[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = null,
                            renderer = renderers[1]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlRailGunnerBase.mesh"),
                            renderer = renderers[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlRailGunnerMetal.mesh"),
                            renderer = renderers[3]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\mdlRailgunProto.mesh"),
                            renderer = renderers[4]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes RailgunnerBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            }
            catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the second extra HuntressBody skin. It uses the same renderer indices, base skin
        /// and null-mesh entry as MHuntress, with the VHuntress material and meshes. It runs after
        /// MHuntress, so it is appended to an array that already holds that skin.
        /// </summary>
        private static void AddHuntressBodyVHuntressSkin() {
            var bodyName = "HuntressBody";
            var skinName = "VHuntress";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\VHuntressIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_VHUNTRESS_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    // skins[0] is still the controller's original first entry, because MHuntress
                    // was appended at the end rather than inserted at the front. Both Huntress
                    // skins therefore share the same base.
                    skin.baseSkins = new SkinDef[] { characterModelSkinController.skins[0] };
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // The VHuntress material for renderers 1, 10 and 11, mirroring the
                            // MHuntress layout.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/VHuntress/VHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[1]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/VHuntress/VHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[10]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/VHuntress/VHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[11]
                        }
                    };
                });
                // VHuntressMesh goes to renderer 10, VBowMesh to renderer 1, and renderer 11 is
                // listed with a null mesh, as in MHuntress.
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\VHuntressMesh.mesh"),
                            renderer = renderers[10]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = null,
                            renderer = renderers[11]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\VBowMesh.mesh"),
                            renderer = renderers[1]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                // The Huntress array now has two more entries than the original. For example, an
                // array of 3 grows to 4 with MHuntress and then to 5, with VHuntress at index 4.
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the MageBody skin. Only renderers 6 and 7 change, getting the Vtificer material
        /// and a cape mesh and a body mesh.
        /// </summary>
        private static void AddMageBodyVtificerSkin() {
            var bodyName = "MageBody";
            var skinName = "Vtificer";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\VtificerIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_VTIFICER_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Two entries with shadows on, for renderers 6 and 7.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/Vtificer/Vtificer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[6]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/Vtificer/Vtificer.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[7]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // MageCapeMesh goes to renderer 6 and MageMesh to renderer 7, matching
                            // the materials above.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\MageCapeMesh.mesh"),
                            renderer = renderers[6]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\MageMesh.mesh"),
                            renderer = renderers[7]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes MageBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the skin for the stationary Engi turret. Renderer 0 gets the WTurret material and
        /// a bundle mesh. The Engi skin later assigns this skin to its turret minions by looking up
        /// the name "WTurret".
        /// </summary>
        private static void AddEngiTurretBodyWTurretSkin() {
            var bodyName = "EngiTurretBody";
            var skinName = "WTurret";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    // No icon is loaded for this skin.
                    skin.icon = null;
                });
                // The Engi skin's minion lookup compares against this exact string, so renaming it
                // breaks that lookup.
                skin.name = skinName;
                // This token belongs only to this skin and is not among the ones
                // LanguageLoadStrings writes.
                skin.nameToken = "DRALEVEL_SKIN_WTURRET_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // The turret uses the WTurret material, which the walker turret skin
                            // below also uses.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/WEngi/WTurret.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // EngiTurretMesh replaces the mesh on renderer 0, the only renderer
                            // this skin touches.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\EngiTurretMesh.mesh"),
                            renderer = renderers[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishing to the catalog here is what lets BodyCatalog.GetBodySkins find this
                // skin when the Engi skin is built.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            }
            catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the skin for the walking Engi turret, with the same layout as the stationary
        /// turret: one renderer, the shared WTurret material and its own walker mesh. It is
        /// registered under the name "WWalker" for the Engi skin's lookup.
        /// </summary>
        private static void AddEngiWalkerTurretBodyWWalkerSkin() {
            var bodyName = "EngiWalkerTurretBody";
            var skinName = "WWalker";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    // No icon is loaded for this skin.
                    skin.icon = null;
                });
                // Must stay "WWalker" to match the First() lookup in AddEngiBodyWEngiSkin.
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_WWALKER_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Uses the same WTurret material as the stationary turret.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/WEngi/WTurret.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[0]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // The walker turret gets its own mesh on renderer 0, separate from the
                            // stationary turret's mesh.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\EngiTurretWalkerMesh.mesh"),
                            renderer = renderers[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // After this, the walker turret's catalog slot contains WWalker, ready for the
                // Engi skin's minion replacement lookup.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the CrocoBody skin. Renderers 2 and 3 get the DAcrid material plus a body mesh
        /// and a spine mesh.
        /// </summary>
        private static void AddCrocoBodyDAcridSkin() {
            var bodyName = "CrocoBody";
            var skinName = "DAcrid";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\DAcridIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_DACRID_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Two entries with shadows on, for renderers 2 and 3.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DAcrid/DAcrid.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/DAcrid/DAcrid.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[3]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // CrocoMesh goes to renderer 2 and CrocoSpineMesh.001 to renderer 3.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CrocoMesh.mesh"),
                            renderer = renderers[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\CrocoSpineMesh.001.mesh"),
                            renderer = renderers[3]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes CrocoBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the ToolbotBody skin. It changes a single renderer, index 5, giving it the GMulT
        /// material and ToolbotMesh.
        /// </summary>
        private static void AddToolbotBodyGMulTSkin() {
            var bodyName = "ToolbotBody";
            var skinName = "GMulT";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\GMulTIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_GMULT_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // One entry for renderer 5, with shadows on.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/GMulT/GMulT.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[5]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // The only mesh replacement, on the same renderer 5 that gets the
                            // material above.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\ToolbotMesh.mesh"),
                            renderer = renderers[5]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes ToolbotBody's extended array to the catalog.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Builds the EngiBody skin. Renderer 4 gets the WEngi material and mesh, and the skin also
        /// swaps both turret minions to the WTurret and WWalker skins built earlier. If either
        /// turret skin failed to register, this whole Engi skin fails under "Minion Skin
        /// Replacements" and is not added.
        /// </summary>
        private static void AddEngiBodyWEngiSkin() {
            var bodyName = "EngiBody";
            var skinName = "WEngi";

            try {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                var modelGameObject = modelLocator.modelTransform.gameObject;
                var characterModelSkinController = modelGameObject.GetComponent<ModelSkinController>();
                var renderers = modelGameObject.GetComponentsInChildren<Renderer>(true);

                //-----------------------------------
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\LostThroughTime\\Icons\\WEngiIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "DRALEVEL_SKIN_WENGI_NAME";
                skin.rootObject = modelGameObject;
                TryCatchThrow("Base Skins", delegate {
                    skin.baseSkins = Array.Empty<SkinDef>();
                });
                TryCatchThrow("Unlockable Name", delegate {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // One entry for renderer 4, using the WEngi material with shadows on.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/WEngi/WEngi.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[4]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // EngiMesh replaces the mesh on renderer 4.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\LostThroughTime\\Meshes\\EngiMesh.mesh"),
                            renderer = renderers[4]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate {
                    // Two entries, one for each turret body. Each pairs a minion prefab with the
                    // skin found by name in that body's catalog skin list.
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                        new SkinDef.MinionSkinReplacement
                        {
                            // GetBodySkins reads the array the turret methods stored in
                            // BodyCatalog.skins. First throws InvalidOperationException if no skin
                            // there has the name WTurret, which TryCatchThrow reports under
                            // "Minion Skin Replacements". The walker entry works the same way with
                            // WWalker.
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First(s => s.name == "WTurret")
                        },
                        new SkinDef.MinionSkinReplacement
                        {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First(s => s.name == "WWalker")
                        }
                    };
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate {
                    // Projectiles keep their usual ghosts under this skin.
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                //-----------------------------------
                Array.Resize(ref characterModelSkinController.skins, characterModelSkinController.skins.Length + 1);
                characterModelSkinController.skins[characterModelSkinController.skins.Length - 1] = skin;

                var bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
                // Publishes EngiBody's extended array, the last catalog update made during
                // BodyCatalogInit.
                BodyCatalog.skins[(int)bodyIndex] = characterModelSkinController.skins;
            } catch (Exception e) {
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Runs one field assignment and, if it throws, rethrows a new Exception whose Message is
        /// the label and whose InnerException is the original error. The outer catch in each skin
        /// method unpacks exactly these two parts. Because the rethrow escapes to that catch, any
        /// later fields are never assigned and the skin is never appended.
        /// </summary>
        private static void TryCatchThrow(string message, Action action) {
            try {
                // A null action does nothing and throws nothing, so the label is only used when an
                // assignment actually fails.
                action?.Invoke();
            } catch (Exception e) {
                // Wrapping instead of rethrowing keeps the original exception reachable through
                // InnerException, while Message carries the field label shown in the warning log.
                throw new Exception(message, e);
            }
        }
    }
}
