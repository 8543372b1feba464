using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

// The tests share one host set-up, so they never run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LostThroughTime.Tests {
    /// <summary>
    /// The host set-up that every test shares, since the plugin, its detours and the catalog are
    /// process-wide: the game's bodies, the plugin started, then the catalog made available.
    /// </summary>
    public class HostFixture {
        public HostFixture() {
            Bodies = Game.MakeBodies();
            BodyCatalog.SetBodyPrefabs(Bodies);
            StartLog = CaptureConsole(delegate {
                Game.StartPlugin();
                SkinCountsBeforeAvailable = Bodies.Select(body => Skins(body).Length).ToArray();
                BodyCatalog.availability.MakeAvailable();
            });
        }

        public GameObject[] Bodies { get; }
        public string StartLog { get; }
        public int[] SkinCountsBeforeAvailable { get; private set; }

        public static GameObject Model(GameObject body) {
            return body.GetComponent<ModelLocator>().modelTransform.gameObject;
        }

        public static SkinDef[] Skins(GameObject body) {
            return Model(body).GetComponent<ModelSkinController>().skins;
        }

        /// <summary>
        /// A renderer's place among its model's parts, from the name the host gave its object.
        /// </summary>
        public static int PartIndex(Renderer renderer) {
            return int.Parse(renderer.gameObject.name.Substring("part".Length));
        }

        /// <summary>
        /// What the stand-in logger wrote while the action ran.
        /// </summary>
        public static string CaptureConsole(Action action) {
            var output = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try {
                action();
            } finally {
                Console.SetOut(output);
            }
            return writer.ToString();
        }

        public static object PluginStatic(string name) {
            return typeof(LostThroughTimePlugin).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }
    }
}
