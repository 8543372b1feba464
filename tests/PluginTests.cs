/*
 * Tests of what the started plugin has done to the shared host: shaders on bundle materials, skins
 * on each body with their assets, turret minion skins, base skins and hidden parts, the hold-off
 * of SkinDef.Awake, failures logged per skin, and skin names in every language. Each test reads
 * the one HostFixture, which xUnit builds once for the class, so any test that changes
 * process-wide state must put it back before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

namespace LostThroughTime.Tests {
    public class PluginTests : IClassFixture<HostFixture> {
        /// <summary>
        /// The name that every listed material and every skin's material must report as its shader
        /// once Start has run.
        /// </summary>
        private const string GameShader = "RoR2/Base/Shaders/HGStandard.shader";

        /// <summary>
        /// Each skin: its body, its material folder and the renderers that its builder names.
        /// </summary>
        private static readonly (string Skin, string Body, string Folder, int[] Renderers)[] Skins = {
            ("DViend", "VoidSurvivorBody", "DViend", new[] { 0, 1, 2, 3 }),
            ("ArMerc", "MercBody", "ArMerc", new[] { 3, 4 }),
            ("MHuntress", "HuntressBody", "MHuntress", new[] { 1, 10, 11 }),
            ("MobsterMando", "CommandoBody", "MobsterMando", new[] { 0, 3, 6 }),
            ("PBandit", "Bandit2Body", "PBandit", new[] { 0, 1, 2, 3, 4, 6, 7 }),
            ("PCap", "CaptainBody", "PCap", new[] { 0, 2, 3, 4, 6 }),
            ("SPLodr", "LoaderBody", "SPLodr", new[] { 0, 1, 2 }),
            ("SRailer", "RailgunnerBody", "SRailer", new[] { 0, 2, 3, 4 }),
            ("VHuntress", "HuntressBody", "VHuntress", new[] { 1, 10, 11 }),
            ("Vtificer", "MageBody", "Vtificer", new[] { 6, 7 }),
            ("WTurret", "EngiTurretBody", "WEngi", new[] { 0 }),
            ("WWalker", "EngiWalkerTurretBody", "WEngi", new[] { 0 }),
            ("DAcrid", "CrocoBody", "DAcrid", new[] { 2, 3 }),
            ("GMulT", "ToolbotBody", "GMulT", new[] { 5 }),
            ("WEngi", "EngiBody", "WEngi", new[] { 4 })
        };

        private readonly HostFixture host;

        public PluginTests(HostFixture host) {
            this.host = host;
        }

        /// <summary>
        /// Single fails when a name is missing or repeated; the host's names are the unique keys of
        /// Game.RenderersByBody.
        /// </summary>
        private GameObject Body(string bodyName) {
            return host.Bodies.Single(body => body.name == bodyName);
        }

        /// <summary>
        /// Single also proves that the plugin added the skin exactly once.
        /// </summary>
        private SkinDef Skin(string bodyName, string skinName) {
            return HostFixture.Skins(Body(bodyName)).Single(skin => skin.name == skinName);
        }

        /// <summary>
        /// The skin names that each body holds once its skins are added, but for those left out.
        /// </summary>
        private static string[] SkinNames(string bodyName, params string[] leftOut) {
            // Order counts, since the result is compared in sequence: HuntressBody gives Default,
            // MHuntress, VHuntress, and EngiBody with WEngi left out gives only Default.
            return new[] { "Default" }.Concat(Skins.Where(skin => skin.Body == bodyName && !leftOut.Contains(skin.Skin)).Select(skin => skin.Skin)).ToArray();
        }

        [Fact]
        public void StartGivesTheGameShaderToEveryListedMaterialAndWaitsForTheCatalog() {
            // The bundle returns the same object for a path on every load, so a shader that the
            // plugin set at start is seen here; an unlisted path gives null and fails with a
            // NullReferenceException.
            var bundle = (AssetBundle)HostFixture.PluginStatic("assetBundle");
            var materialPaths = new[] {
                "DViend/DViend", "ArMerc/ArMerc", "MHuntress/MHuntress", "MobsterMando/MobsterMando", "PBandit/PBandit",
                "PCap/PCapBody", "PCap/PCapGun", "SPLodr/SPLodr", "SRailer/SRailer", "VHuntress/VHuntress",
                "Vtificer/Vtificer", "WEngi/WEngi", "WEngi/WTurret", "DAcrid/DAcrid", "GMulT/GMulT"
            };
            Assert.All(materialPaths, path => Assert.Equal(GameShader, bundle.LoadAsset<Material>($"Assets/Resources/{path}.mat").shader?.name));
            // The counts were taken after Start but before the catalog was made available, so 1
            // (the Default skin alone) means no skin is added until the catalog's callback runs.
            Assert.All(host.SkinCountsBeforeAvailable, count => Assert.Equal(1, count));
        }

        [Fact]
        public void EverySkinIsAddedToItsBodyWithItsAssetsOnItsRenderers() {
            foreach (var body in host.Bodies) {
                Assert.Equal(SkinNames(body.name), HostFixture.Skins(body).Select(skin => skin.name));
                // SetBodyPrefabs took the controllers' arrays before any skin was added, so this
                // holds only if the catalog's entry and the controller's skins are the same array.
                Assert.Same(HostFixture.Skins(body), BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)));
            }
            foreach (var (skinName, bodyName, folder, renderers) in Skins) {
                var skin = Skin(bodyName, skinName);
                // Turret skins carry no icon; the icon paths use backslashes while material paths
                // use forward slashes.
                var isTurret = bodyName.Contains("Turret");
                Assert.Equal(isTurret ? null : $"Assets\\SkinMods\\LostThroughTime\\Icons\\{skinName}Icon.png", skin.icon?.name);
                Assert.Equal($"DRALEVEL_SKIN_{skinName.ToUpperInvariant()}_NAME", skin.nameToken);
                Assert.Same(HostFixture.Model(Body(bodyName)), skin.rootObject);
                // Compared in sequence, so the renderers must appear in the table's order.
                Assert.Equal(renderers, skin.rendererInfos.Select(info => HostFixture.PartIndex(info.renderer)));
                Assert.All(skin.rendererInfos, info => Assert.StartsWith($"Assets/Resources/{folder}/", info.defaultMaterial.name));
                Assert.All(skin.rendererInfos, info => Assert.Equal(GameShader, info.defaultMaterial.shader.name));
                // Every mesh replacement targets one of the skin's own renderers; repeats collapse
                // in the sets.
                Assert.Superset(renderers.ToHashSet(), skin.meshReplacements.Select(replacement => HostFixture.PartIndex(replacement.renderer)).ToHashSet());
                // Replacements with a null mesh are skipped here and checked by part in the
                // Huntress and Railgunner test.
                Assert.All(skin.meshReplacements.Where(replacement => replacement.mesh != null), replacement => Assert.StartsWith("Assets\\SkinMods\\LostThroughTime\\Meshes\\", replacement.mesh.name));
            }
        }

        [Fact]
        public void EngiTurretsWearTheCatalogsTurretSkins() {
            var replacements = Skin("EngiBody", "WEngi").minionSkinReplacements;
            Assert.Equal(2, replacements.Length);
            Assert.Same(BodyCatalog.FindBodyPrefab("EngiTurretBody"), replacements[0].minionBodyPrefab);
            // Last is the skin the plugin added to the turret body, not its Default.
            Assert.Same(BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).Last(), replacements[0].minionSkin);
            Assert.Same(BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"), replacements[1].minionBodyPrefab);
            Assert.Same(BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).Last(), replacements[1].minionSkin);
        }

        [Fact]
        public void HuntressSkinsBuildOnTheFirstSkinAndRailerHidesItsExtraParts() {
            // Index 0 is the Default skin that Game.MakeBody gave the body.
            var huntressDefault = HostFixture.Skins(Body("HuntressBody"))[0];
            foreach (var skinName in new[] { "MHuntress", "VHuntress" }) {
                var skin = Skin("HuntressBody", skinName);
                Assert.Equal(new[] { huntressDefault }, skin.baseSkins);
                Assert.Equal(new[] { 11 }, skin.meshReplacements.Where(replacement => replacement.mesh == null).Select(replacement => HostFixture.PartIndex(replacement.renderer)));
            }
            var railer = Skin("RailgunnerBody", "SRailer");
            Assert.Empty(railer.baseSkins);
            // Range(5, 17) gives part5 to part21: every RailgunnerBody part after the first five,
            // all of them switched off.
            Assert.Equal(Enumerable.Range(5, 17).Select(index => "part" + index), railer.gameObjectActivations.Select(activation => activation.gameObject.name));
            Assert.All(railer.gameObjectActivations, activation => Assert.False(activation.shouldActivate));
            Assert.Equal(new[] { 1 }, railer.meshReplacements.Where(replacement => replacement.mesh == null).Select(replacement => HostFixture.PartIndex(replacement.renderer)));
        }

        [Fact]
        public void SkinAwakeIsHeldOffWhileTheSkinsAreBuiltAndRunsAgainAfter() {
            // No failure in the start log means SkinDef.Awake's renderer check did not reject any
            // skin while the skins were built.
            Assert.DoesNotContain("Failed to add", host.StartLog);
            // Awake runs again once the build is over: a new skin has no rootObject, so its check
            // throws.
            Assert.Throws<NullReferenceException>(() => ScriptableObject.CreateInstance<SkinDef>());
        }

        [Fact]
        public void AFlawedBodyIsLoggedAndSkippedWhileTheOtherSkinsAreAdded() {
            // Fresh bodies, so the host's own bodies keep their skins; EngiTurretBody is dropped
            // and RailgunnerBody has only 10 parts, fewer than the 22 that the host gives it.
            var flawedBodies = Game.MakeBodies()
                .Where(body => body.name != "EngiTurretBody")
                .Select(body => body.name == "RailgunnerBody" ? Game.MakeBody("RailgunnerBody", 10) : body)
                .ToArray();
            BodyCatalog.SetBodyPrefabs(flawedBodies);
            string log;
            try {
                log = HostFixture.CaptureConsole(delegate {
                    // Called directly because the catalog's availability has already fired; it
                    // rebuilds every skin against the swapped catalog.
                    typeof(LostThroughTimePlugin).GetMethod("BodyCatalogInit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                });
            } finally {
                // Restored in a finally so that later tests read the host's catalog even if the
                // build throws.
                BodyCatalog.SetBodyPrefabs(host.Bodies);
            }

            var lines = log.Split(Environment.NewLine);
            Assert.Equal(new[] {
                "[Warning:LostThroughTime] Failed to add \"SRailer\" skin to \"RailgunnerBody\"",
                "[Warning:LostThroughTime] Field causing issue: Game Object Activations"
            }, lines.Take(2));
            // With only 10 parts, the Railgunner skin's part activations index past the end, and
            // the exception itself is logged as an error.
            Assert.StartsWith("[Error:LostThroughTime] System.IndexOutOfRangeException", lines[2]);
            Assert.Contains("[Warning:LostThroughTime] Failed to add \"WTurret\" skin to \"EngiTurretBody\"", lines);
            // The turret failure names no field but the message of a NullReferenceException, as
            // the turret body is not in the catalog.
            Assert.Contains($"[Warning:LostThroughTime] Field causing issue: {new NullReferenceException().Message}", lines);
            Assert.Contains("[Warning:LostThroughTime] Failed to add \"WEngi\" skin to \"EngiBody\"", lines);
            Assert.Contains("[Warning:LostThroughTime] Field causing issue: Minion Skin Replacements", lines);
            // Exactly three failures: WWalker and the skins of all other bodies still go in, and
            // EngiBody's skin fails on its minion skins once the turret skin is missing.
            Assert.Equal(3, lines.Count(line => line.Contains("Failed to add")));
            foreach (var body in flawedBodies) {
                Assert.Equal(SkinNames(body.name, "SRailer", "WEngi"), HostFixture.Skins(body).Select(skin => skin.name));
            }
        }

        [Fact]
        public void EveryLanguageLoadedReadsTheSkinNames() {
            // Each token is DRALEVEL_SKIN_, the skin name in capitals, then _NAME, as the
            // nameToken check above expects.
            var names = new Dictionary<string, string> {
                ["DRALEVEL_SKIN_DVIEND_NAME"] = "Demon from The Deep",
                ["DRALEVEL_SKIN_ARMERC_NAME"] = "Sandswept Shaitan",
                ["DRALEVEL_SKIN_MHUNTRESS_NAME"] = "Sherwood Rogue",
                ["DRALEVEL_SKIN_MOBSTERMANDO_NAME"] = "Dressed To Kill",
                ["DRALEVEL_SKIN_PBANDIT_NAME"] = "Pinkerton",
                ["DRALEVEL_SKIN_PCAP_NAME"] = "Steelbeard",
                ["DRALEVEL_SKIN_SPLODR_NAME"] = "Lady Clockwork",
                ["DRALEVEL_SKIN_SRAILER_NAME"] = "White Death",
                ["DRALEVEL_SKIN_VHUNTRESS_NAME"] = "Ghost Shikari",
                ["DRALEVEL_SKIN_VTIFICER_NAME"] = "Noble",
                ["DRALEVEL_SKIN_DACRID_NAME"] = "Prehistoric",
                ["DRALEVEL_SKIN_GMULT_NAME"] = "Grad",
                ["DRALEVEL_SKIN_WENGI_NAME"] = "Moloch"
            };
            // Two languages with different own strings show that the skin names are added on every
            // LoadStrings call, beside the language's own strings.
            foreach (var defaultSkinName in new[] { "Default", "Standard" }) {
                var language = Game.LoadLanguage(defaultSkinName);
                Assert.All(names, pair => Assert.Equal(pair.Value, language.GetLocalizedStringByToken(pair.Key)));
                // The game's own strings are loaded too, and the turret tokens get no name.
                Assert.Equal(defaultSkinName, language.GetLocalizedStringByToken("DEFAULT_SKIN_NAME"));
                // The token comes back unchanged because no string was set for it.
                Assert.Equal("DRALEVEL_SKIN_WTURRET_NAME", language.GetLocalizedStringByToken("DRALEVEL_SKIN_WTURRET_NAME"));
            }
        }
    }
}
