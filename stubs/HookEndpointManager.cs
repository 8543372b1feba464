// Stand-in for MonoMod's hook manager (MonoMod.RuntimeDetour.HookGen), which can't be had here. The
// detours are real: Lib.Harmony patches the hooked method, and every Harmony call stays in this file.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen {
    /// <summary>
    /// Hooks an instance method that takes no arguments with a delegate of the form
    /// Action&lt;Action&lt;T&gt;, T&gt;: every call of the method runs the newest hook instead, and
    /// the hook's first argument runs the hook before it, or the method itself.
    /// </summary>
    public static class HookEndpointManager {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
        /// <summary>
        /// The method that a hook's orig is calling, so that its prefix lets that one call through.
        /// </summary>
        [ThreadStatic]
        private static MethodBase callingOriginal;

        public static void Add(MethodBase method, Delegate hookDelegate) {
            if (!hooks.TryGetValue(method, out var methodHooks)) {
                hooks[method] = methodHooks = new List<Delegate>();
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(RunHooks), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            methodHooks.Add(hookDelegate);
        }

        /// <summary>
        /// Takes off the hook equal to the given delegate, and the detour with the last hook.
        /// </summary>
        public static void Remove(MethodBase method, Delegate hookDelegate) {
            if (!hooks.TryGetValue(method, out var methodHooks) || !methodHooks.Remove(hookDelegate)) {
                return;
            }
            if (methodHooks.Count == 0) {
                hooks.Remove(method);
                harmony.Unpatch(method, HarmonyPatchType.Prefix, harmony.Id);
            }
        }

        /// <summary>
        /// Harmony's prefix on every hooked method: false skips the method's own body.
        /// </summary>
        private static bool RunHooks(object __instance, MethodBase __originalMethod) {
            if (callingOriginal == __originalMethod) {
                callingOriginal = null;
                return true;
            }
            RunHook(__originalMethod, hooks[__originalMethod].Count - 1, __instance);
            return false;
        }

        /// <summary>
        /// Runs the hook at index, or the method itself below the first hook.
        /// </summary>
        private static void RunHook(MethodBase method, int index, object self) {
            if (index < 0) {
                callingOriginal = method;
                method.Invoke(self, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
            hooks[method][index].DynamicInvoke(new Action<object>(instance => RunHook(method, index - 1, instance)), self);
        }
    }
}
