// Stand-in for Unity's Addressables (UnityEngine.AddressableAssets), which can't be had here. It holds
// none of the game's art, so the asset for a key is a blank one named by that key.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets {
    public static class Addressables {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new() {
            return new AsyncOperationHandle<T>(new T { name = key.ToString() });
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations {
    /// <summary>
    /// A load that is already complete.
    /// </summary>
    public struct AsyncOperationHandle<TObject> {
        private readonly TObject result;

        internal AsyncOperationHandle(TObject result) {
            this.result = result;
        }

        public TObject WaitForCompletion() {
            return result;
        }
    }
}
