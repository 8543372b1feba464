using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LostThroughTime;
using RoR2;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The host's part: the game's bodies, the plugin created as BepInEx does and started as Unity does.
    /// </summary>
    public static class Game {
        /// <summary>
        /// The bodies that the plugin skins, each with as many renderers as its builders index.
        /// </summary>
        public static readonly Dictionary<string, int> RenderersByBody = new Dictionary<string, int> {
            ["VoidSurvivorBody"] = 4,
            ["MercBody"] = 5,
            ["HuntressBody"] = 12,
            ["CommandoBody"] = 7,
            ["Bandit2Body"] = 8,
            ["CaptainBody"] = 7,
            ["LoaderBody"] = 3,
            ["RailgunnerBody"] = 22,
            ["MageBody"] = 8,
            ["EngiTurretBody"] = 1,
            ["EngiWalkerTurretBody"] = 1,
            ["CrocoBody"] = 4,
            ["ToolbotBody"] = 6,
            ["EngiBody"] = 5
        };

        /// <summary>
        /// A body whose model holds a skin controller with its default skin, and renderer children.
        /// </summary>
        public static GameObject MakeBody(string bodyName, int rendererCount) {
            var body = new GameObject(bodyName);
            var model = new GameObject("mdl" + bodyName);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            model.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "Default", nameToken = "DEFAULT_SKIN_NAME" } };
            for (var i = 0; i < rendererCount; i++) {
                var part = new GameObject("part" + i);
                part.AddComponent<Renderer>();
                part.transform.SetParent(model.transform);
            }
            return body;
        }

        public static GameObject[] MakeBodies() {
            return RenderersByBody.Select(pair => MakeBody(pair.Key, pair.Value)).ToArray();
        }

        public static void StartPlugin() {
            var plugin = new GameObject("BepInEx_Manager").AddComponent<LostThroughTimePlugin>();
            typeof(LostThroughTimePlugin).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
        }

        /// <summary>
        /// A language with its own file's string for the default skins.
        /// </summary>
        public static Language LoadLanguage(string defaultSkinName) {
            var language = new Language(new Dictionary<string, string> { ["DEFAULT_SKIN_NAME"] = defaultSkinName });
            language.LoadStrings();
            return language;
        }

        public static void Main() {
            var bodies = MakeBodies();
            BodyCatalog.SetBodyPrefabs(bodies);
            StartPlugin();
            BodyCatalog.availability.MakeAvailable();
            var language = LoadLanguage("Default");
            foreach (var body in bodies) {
                Console.WriteLine(body.name);
                foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body))) {
                    Console.WriteLine($"  {skin.name}: {language.GetLocalizedStringByToken(skin.nameToken)}");
                }
            }
        }
    }
}
