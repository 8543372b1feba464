// Stand-in for the mod loader BepInEx, which can't be had here: the plugin attribute, the plugin base
// class and a log source that writes to the console.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute {
        public BepInPlugin(string GUID, string Name, string Version) {
            this.Name = Name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// A plugin; its Logger is named after its BepInPlugin name.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour {
        protected BaseUnityPlugin() {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging {
    /// <summary>
    /// Writes a line to the console for each entry, such as "[Warning:LostThroughTime] text".
    /// </summary>
    public class ManualLogSource {
        public ManualLogSource(string sourceName) {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogWarning(object data) {
            Console.WriteLine($"[Warning:{SourceName}] {data}");
        }

        public void LogError(object data) {
            Console.WriteLine($"[Error:{SourceName}] {data}");
        }
    }
}
