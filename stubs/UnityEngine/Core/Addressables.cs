// Stand-in for the Unity engine: Addressables. Text assets are read from the data folder by key (<key>.txt),
// prefabs and labels are what the host registered, and other assets are blank placeholders named by their key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, List<Object>> labels = new Dictionary<string, List<Object>>();

        // Where the text assets are: the Data folder beside the game's assembly, unless the host sets another.
        public static string DataFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        // Frames a load takes before it is done.
        public static int LoadFrames { get; set; } = 1;

        public static int ReleaseCount { get; private set; }

        public static void Register(string key, Object asset) => registered[key] = asset;

        public static void RegisterLabel(string label, IEnumerable<Object> assets) => labels[label] = new List<Object>(assets);

        public static void ClearRegistrations()
        {
            registered.Clear();
            labels.Clear();
            ReleaseCount = 0;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string name = key?.ToString() ?? "";
            // A key nobody registered still succeeds here for concrete asset types other than
            // GameObject and TextAsset, as a blank placeholder named by the key, whereas Unity
            // fails such a load.
            object result = Find(typeof(TObject), name);
            return new AsyncOperationHandle<TObject>(new AsyncOperationBase(result, result != null, LoadFrames));
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            string name = key?.ToString() ?? "";
            List<TObject> found = new List<TObject>();
            if (labels.TryGetValue(name, out List<Object> assets))
            {
                foreach (Object asset in assets)
                {
                    if (asset is TObject match)
                    {
                        found.Add(match);
                    }
                }
            }
            AsyncOperationBase operation = new AsyncOperationBase(found, found.Count > 0, LoadFrames);
            if (callback != null)
            {
                // Unity calls back as each asset loads, but here every match is passed to the
                // callback only when IsDone is first read on or after the ready frame.
                operation.onDone = () => found.ForEach(callback);
            }
            return new AsyncOperationHandle<IList<TObject>>(operation);
        }

        private static object Find(Type type, string key)
        {
            if (registered.TryGetValue(key, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (type == typeof(TextAsset))
            {
                string path = Path.Combine(DataFolder, key + ".txt");
                return File.Exists(path) ? new TextAsset(File.ReadAllText(path)) { name = key } : null;
            }
            if (typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract)
            {
                Object blank = type == typeof(Material) ? new Material(Shader.Find(key)) : (Object)Activator.CreateInstance(type, true);
                blank.name = key;
                return blank;
            }
            return null;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            // This only marks the handle released, whereas Unity's release also drops a reference
            // count and can unload the asset.
            handle.Release();
            ReleaseCount++;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    internal sealed class AsyncOperationBase
    {
        internal readonly object result;
        internal readonly bool succeeded;
        internal readonly int readyFrame;
        internal bool released;
        internal Action onDone;

        internal AsyncOperationBase(object result, bool succeeded, int frames)
        {
            this.result = result;
            this.succeeded = succeeded;
            readyFrame = EngineLoop.FrameCount + frames;
        }

        internal bool IsDone
        {
            get
            {
                bool done = EngineLoop.FrameCount >= readyFrame;
                if (done && onDone != null)
                {
                    Action call = onDone;
                    onDone = null;
                    call();
                }
                return done;
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AsyncOperationBase operation;

        internal AsyncOperationHandle(AsyncOperationBase operation)
        {
            this.operation = operation;
        }

        public bool IsDone => operation != null && operation.IsDone;

        public bool IsValid() => operation != null && !operation.released;

        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : operation.succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;

        public TObject Result => IsDone && operation.succeeded ? (TObject)operation.result : default;

        internal void Release()
        {
            if (operation != null)
            {
                operation.released = true;
            }
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.ResourceManagement
{
    internal static class ResourceManagementNamespace
    {
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal static class ResourceProvidersNamespace
    {
    }
}
