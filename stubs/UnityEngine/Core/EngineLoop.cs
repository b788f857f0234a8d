// Stand-in for the Unity engine: the host side. The start program and the tests register scene set-ups,
// load the first scene and call Step() for each frame; the life cycle, coroutines and fixed steps run from here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
        private static readonly Dictionary<string, Action> sceneSetups = new Dictionary<string, Action>();
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Component> liveComponents = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static readonly List<(AsyncOperation operation, string scene, LoadSceneMode mode)> pendingLoads = new List<(AsyncOperation, string, LoadSceneMode)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static List<Object> createdDuringLoad;
        private static int loadDepth;
        private static FrameContext context = new FrameContext();

        internal static readonly List<string> loadedScenes = new List<string>();
        internal static string activeScene = "";

        // Exceptions that the game's messages and coroutines threw (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Length of one frame in seconds (the host's clock).
        public static float FrameDeltaTime { get; set; } = 1f / 60f;

        public static int FrameCount { get; private set; }

        public static bool QuitRequested { get; internal set; }

        // Called at the end of every frame (the host uses it to send what Unity's animator would send).
        public static event Action FrameEnded;

        public static void RegisterScene(string sceneName, Action setup) => sceneSetups[sceneName] = setup;

        // Clears the world: every object, scene, coroutine, the clock and the input state.
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                go.isDestroyed = true;
            }
            foreach (Component c in liveComponents)
            {
                c.isDestroyed = true;
            }
            gameObjects.Clear();
            liveComponents.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingLoads.Clear();
            emptyFields.Clear();
            loadedScenes.Clear();
            activeScene = "";
            createdDuringLoad = null;
            loadDepth = 0;
            Exceptions.Clear();
            FrameCount = 0;
            QuitRequested = false;
            FrameEnded = null;
            Time.ResetClock();
            Input.ResetInput();
            PlayerPrefs.Reload();
            UIStandInState.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Screen.fullScreen = true;
            QualitySettings.vSyncCount = 1;
            Rendering.Universal.UniversalRenderPipeline.asset.msaaSampleCount = 4;
            Rendering.Universal.UniversalRenderPipeline.asset.renderScale = 1f;
            Application.LastOpenedURL = null;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Physics.autoSimulation = true;
            FrameDeltaTime = 1f / 60f;
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Loads the first scene at once, as the engine does at start.
        public static void LoadFirstScene(string sceneName)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            LoadSceneNow(sceneName, LoadSceneMode.Single);
        }

        // Builds an asset (a prefab): its objects get no life cycle until instantiated.
        public static GameObject CreatePrefab(string prefabName, Action<GameObject> build)
        {
            List<Object> outer = createdDuringLoad;
            createdDuringLoad = new List<Object>();
            loadDepth++;
            GameObject root = new GameObject(prefabName);
            root.isAsset = true;
            root.sceneName = null;
            try
            {
                build?.Invoke(root);
                FillSerializedFields(createdDuringLoad, root.transform);
            }
            finally
            {
                loadDepth--;
                foreach (Transform t in root.transform.EnumerateSelfAndDescendants())
                {
                    t.gameObject.isAsset = true;
                    t.gameObject.sceneName = null;
                }
                createdDuringLoad = outer;
            }
            return root;
        }

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            FrameCount++;
            Time.BeginFrame(FrameDeltaTime);
            ProcessSceneLoads();
            RunStarts();
            // Every fixed step that the elapsed time covers runs in this frame, however many there
            // are; Unity caps the catch-up at Time.maximumDeltaTime, so after a long frame it runs
            // fewer.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.fixedDeltaTime > 0f)
            {
                Time.BeginFixedStep();
                foreach (MonoBehaviour b in ActiveBehaviours())
                {
                    Invoke(b, "FixedUpdate", null);
                }
                if (Physics.autoSimulation)
                {
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                Time.EndFixedStep();
            }
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                Invoke(b, "Update", null);
            }
            RunCoroutines();
            context.RunPending();
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                Invoke(b, "LateUpdate", null);
            }
            foreach (Animations.PositionConstraint constraint in LiveObjects<Animations.PositionConstraint>())
            {
                constraint.Apply();
            }
            FrameEnded?.Invoke();
            ProcessDestroys();
            Input.EndFrame();
            FrameTimingManager.RecordFrame(FrameDeltaTime);
        }

        // Runs frames until the condition holds or the frame budget is spent; answers whether it held.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition() || QuitRequested)
                {
                    return condition();
                }
                Step();
            }
            return condition();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / FrameDeltaTime));

        // Every live object of a type, in creation order (assets left out).
        public static IEnumerable<T> LiveObjects<T>() where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
            {
                return gameObjects.Where(g => !g.isDestroyed && !g.isAsset).Cast<T>().ToList();
            }
            return liveComponents.Where(c => c is T && !c.isDestroyed && !c.gameObject.isAsset).Cast<T>().ToList();
        }

        public static T FindInScene<T>() where T : Object => LiveObjects<T>().FirstOrDefault();

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
            go.sceneName = activeScene;
            createdDuringLoad?.Add(go);
        }

        internal static void RegisterComponent(Component component)
        {
            liveComponents.Add(component);
            createdDuringLoad?.Add(component);
            if (loadDepth == 0 && component is Behaviour behaviour)
            {
                RefreshBehaviour(behaviour);
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in liveComponents)
            {
                if (c is MonoBehaviour b && !c.isDestroyed && b.started && b.wasActive && !c.gameObject.isAsset)
                {
                    list.Add(b);
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            foreach (Component c in liveComponents.ToArray())
            {
                if (c is MonoBehaviour b && !b.started && b.wasActive && !c.isDestroyed)
                {
                    b.started = true;
                    object result = Invoke(b, "Start", null);
                    if (result is IEnumerator routine)
                    {
                        StartCoroutine(b, routine);
                    }
                }
            }
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (loadDepth > 0 || go.isAsset)
            {
                return;
            }
            foreach (Transform t in go.transform.EnumerateSelfAndDescendants())
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is Behaviour b)
                    {
                        RefreshBehaviour(b);
                    }
                }
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (loadDepth > 0 || b.isDestroyed || b.gameObject == null || b.gameObject.isAsset)
            {
                return;
            }
            bool hierarchyActive = b.gameObject.activeInHierarchy;
            if (hierarchyActive && !b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour mb)
                {
                    Invoke(mb, "Awake", null);
                }
            }
            bool shouldBeActive = hierarchyActive && b.enabled && !b.isDestroyed;
            if (shouldBeActive != b.wasActive)
            {
                b.wasActive = shouldBeActive;
                if (b is MonoBehaviour mb)
                {
                    Invoke(mb, shouldBeActive ? "OnEnable" : "OnDisable", null);
                }
            }
            if (!hierarchyActive)
            {
                coroutines.RemoveAll(co => co.owner == b);
            }
        }

        // Calls a message method by name on a behaviour (public or private, with no or one argument).
        public static object Invoke(MonoBehaviour target, string methodName, object argument)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            try
            {
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            if (!methodCache.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                    if (method != null)
                    {
                        break;
                    }
                }
                methodCache[(type, methodName)] = method;
            }
            return method;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Advance(Coroutine co)
        {
            if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
            {
                co.done = true;
                return;
            }
            if (co.waitingFor is WaitForSeconds && Time.time < co.waitUntil
                || co.waitingFor is AsyncOperation op && !op.isDone || co.waitingFor is Coroutine inner && !inner.done)
            {
                return;
            }
            co.waitingFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                switch (yielded)
                {
                    case null:
                        return;
                    case WaitForSeconds wait:
                        co.waitingFor = wait;
                        co.waitUntil = Time.time + wait.seconds;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    // Any other value, including a YieldInstruction of another kind, is stored and
                    // then passes the wait check at once, so the routine resumes in the next
                    // frame's coroutine pass, whatever wait Unity would give that value.
                    default:
                        co.waitingFor = yielded;
                        return;
                }
            }
            co.done = true;
        }

        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        private static void ProcessDestroys()
        {
            foreach ((Object target, float time) in pendingDestroys.ToArray())
            {
                if (time <= Time.time)
                {
                    pendingDestroys.Remove((target, time));
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (!Object.IsAlive(target))
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (Transform t in go.transform.EnumerateSelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    t.gameObject.isDestroyed = true;
                    gameObjects.Remove(t.gameObject);
                }
                go.transform.DetachForDestroy();
            }
            else if (target is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                target.isDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && !c.gameObject.isAsset)
            {
                if (b.wasActive)
                {
                    b.wasActive = false;
                    Invoke(b, "OnDisable", null);
                }
                if (b.awoken)
                {
                    Invoke(b, "OnDestroy", null);
                }
            }
            coroutines.RemoveAll(co => co.owner == c);
            c.isDestroyed = true;
            liveComponents.Remove(c);
        }

        // Instantiate: a copy of the hierarchy with its components and their field values; references into the copied hierarchy point at the copies.
        internal static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<Object> created = new List<Object>();
            loadDepth++;
            GameObject copy;
            try
            {
                copy = CloneObject(original, map, created);
                copy.name = original.name + "(Clone)";
                foreach (Object o in created)
                {
                    RemapFields(o, map);
                }
                foreach (Object o in created)
                {
                    o.OnCloned(x => x != null && map.TryGetValue(x, out object m) ? m : x);
                }
                copy.transform.SetParent(parent, worldPositionStays);
                if (parent == null)
                {
                    copy.transform.localPosition = original.transform.localPosition;
                    copy.transform.localRotation = original.transform.localRotation;
                    copy.transform.localScale = original.transform.localScale;
                }
            }
            finally
            {
                loadDepth--;
            }
            if (createdDuringLoad != null)
            {
                createdDuringLoad.AddRange(created);
            }
            else
            {
                foreach (Transform t in copy.transform.EnumerateSelfAndDescendants())
                {
                    if (t.gameObject.isAsset)
                    {
                        t.gameObject.isAsset = false;
                    }
                }
                RefreshActivation(copy);
            }
            return copy;
        }

        private static GameObject CloneObject(GameObject original, Dictionary<object, object> map, List<Object> created)
        {
            loadDepth++;
            GameObject copy = new GameObject(original.name);
            loadDepth--;
            created.Remove(copy);
            createdDuringLoad?.Remove(copy);
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.isAsset = false;
            copy.sceneName = activeScene;
            if (!original.activeSelf)
            {
                copy.SetActive(false);
            }
            map[original] = copy;
            map[original.transform] = copy.transform;
            created.Add(copy);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            if (original.transform is RectTransform from && copy.transform is RectTransform to)
            {
                to.sizeDelta = from.sizeDelta;
                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;
                to.pivot = from.pivot;
            }
            foreach (Component c in original.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component cc = (Component)c.CloneShallow();
                cc.gameObjectValue = copy;
                if (cc is Behaviour b)
                {
                    b.awoken = false;
                    b.started = false;
                    b.wasActive = false;
                }
                copy.components.Add(cc);
                liveComponents.Add(cc);
                map[c] = cc;
                created.Add(cc);
            }
            foreach (Transform child in original.transform.children.ToArray())
            {
                GameObject childCopy = CloneObject(child.gameObject, map, created);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
            }
            return copy;
        }

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            if (target is GameObject || target is Transform)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is remapped and its collections copied, private and
                    // NonSerialized ones included, while Unity's Instantiate carries over
                    // serialized fields only.
                    if (field.IsInitOnly || field.Name == nameof(Component.gameObjectValue))
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    object copied = CopyValue(value, map, field.FieldType, 0);
                    if (!ReferenceEquals(copied, value))
                    {
                        field.SetValue(target, copied);
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, Type declared, int depth)
        {
            // Values more than four levels deep are shared with the original rather than copied;
            // Unity serializes nested data down to ten levels.
            if (value == null || depth > 4)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : value;
            }
            if (value is UnityEventBase unityEvent)
            {
                return unityEvent.CloneEvent();
            }
            Type type = value.GetType();
            if (value is Array array && !type.GetElementType().IsPrimitive)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map, type.GetElementType(), depth + 1), i);
                }
                return copy;
            }
            if (value is Array primitives)
            {
                return primitives.Clone();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    copy.Add(CopyValue(item, map, type.GetGenericArguments()[0], depth + 1));
                }
                return copy;
            }
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(value is Delegate))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(copy), map, field.FieldType, depth + 1));
                }
                return copy;
            }
            return value;
        }

        internal static void StartSceneLoad(AsyncOperation operation, string sceneName, LoadSceneMode mode) => pendingLoads.Add((operation, sceneName, mode));

        private static void ProcessSceneLoads()
        {
            foreach ((AsyncOperation operation, string scene, LoadSceneMode mode) in pendingLoads.ToArray())
            {
                // A held operation blocks nothing here: loads queued after it still go ahead,
                // while in Unity an operation with allowSceneActivation false also holds back the
                // ones queued after it. A released load always finishes in the next Step rather
                // than over several frames.
                if (!operation.allowSceneActivation)
                {
                    operation.progress = 0.9f;
                    continue;
                }
                pendingLoads.Remove((operation, scene, mode));
                LoadSceneNow(scene, mode);
                operation.Finish();
            }
        }

        private static void LoadSceneNow(string sceneName, LoadSceneMode mode)
        {
            if (!sceneSetups.TryGetValue(sceneName, out Action setup))
            {
                // An unregistered scene throws here, while Unity's LoadScene logs an error and
                // loads nothing.
                throw new ArgumentException("Scene '" + sceneName + "' has no registered set-up in the stand-in.");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (!go.isDestroyed && !go.isAsset && go.sceneName != DontDestroyOnLoadScene && go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
                loadedScenes.Clear();
            }
            loadedScenes.Add(sceneName);
            string previousActive = activeScene;
            List<Object> outer = createdDuringLoad;
            createdDuringLoad = new List<Object>();
            activeScene = sceneName;
            loadDepth++;
            List<Object> created;
            try
            {
                setup();
                FillSerializedFields(createdDuringLoad, null);
            }
            finally
            {
                loadDepth--;
                created = createdDuringLoad;
                createdDuringLoad = outer;
                activeScene = mode == LoadSceneMode.Single || string.IsNullOrEmpty(previousActive) ? sceneName : previousActive;
            }
            foreach (Object o in created)
            {
                if (o is Behaviour b)
                {
                    RefreshBehaviour(b);
                }
            }
        }

        internal static void MergeScenes(string source, string destination)
        {
            foreach (GameObject go in gameObjects)
            {
                if (go.sceneName == source)
                {
                    go.sceneName = destination;
                }
            }
            loadedScenes.Remove(source);
            if (activeScene == source)
            {
                activeScene = destination;
            }
        }

        // A scene file fills every serialized reference: a null public field of a component that a set-up made
        // gets a component of that type on the same object, or a new object carrying one; lists, arrays, strings and
        // events start empty.
        private static void FillSerializedFields(List<Object> created, Transform prefabRoot)
        {
            Queue<Component> queue = new Queue<Component>(created.OfType<Component>());
            while (queue.Count > 0)
            {
                Component component = queue.Dequeue();
                if (component.GetType().Assembly == typeof(EngineLoop).Assembly)
                {
                    continue;
                }
                // Only public fields are filled, so a private field marked SerializeField stays
                // null here, though Unity's scene loading gives such a string, list or array an
                // empty value and builds such a serializable class.
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(component) != null || emptyFields.Contains((component, field.Name)))
                    {
                        continue;
                    }
                    object value = DefaultFor(field.FieldType, field.Name, component, prefabRoot, queue, 0);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }

        private static readonly HashSet<(Component, string)> emptyFields = new HashSet<(Component, string)>();

        // A set-up marks a reference that its scene file leaves empty, so the filling passes it by.
        public static void LeaveEmpty(Component owner, string fieldName) => emptyFields.Add((owner, fieldName));

        private static readonly Dictionary<Type, Type> concreteTypes = new Dictionary<Type, Type>
        {
            { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(Collider), typeof(SphereCollider) },
            { typeof(UI.Graphic), typeof(UI.Image) },
            { typeof(Behaviour), typeof(MonoBehaviour) },
            { typeof(Component), typeof(MonoBehaviour) }
        };

        private static object DefaultFor(Type type, string fieldName, Component owner, Transform prefabRoot, Queue<Component> queue, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
            {
                GameObject made = NewFilledObject(fieldName, owner, prefabRoot);
                return type == typeof(GameObject) ? (object)made : made.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                foreach (Component c in liveComponents)
                {
                    if (type.IsInstanceOfType(c) && c != owner && !c.isDestroyed && c.gameObject == owner.gameObject)
                    {
                        return c;
                    }
                }
                Type concrete = concreteTypes.TryGetValue(type, out Type mapped) ? mapped : type;
                if (concrete.IsAbstract)
                {
                    return null;
                }
                GameObject holder = NewFilledObject(fieldName, owner, prefabRoot);
                Component made = holder.AddComponent(concrete);
                queue.Enqueue(made);
                return made;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    return null;
                }
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = fieldName;
                return asset;
            }
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly && depth < 3
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object instance = Activator.CreateInstance(type);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (field.GetValue(instance) == null && !typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(instance, DefaultFor(field.FieldType, field.Name, owner, prefabRoot, queue, depth + 1));
                    }
                }
                return instance;
            }
            return null;
        }

        private static GameObject NewFilledObject(string fieldName, Component owner, Transform prefabRoot)
        {
            GameObject made = new GameObject(fieldName);
            if (prefabRoot != null)
            {
                made.transform.SetParent(prefabRoot, false);
            }
            else
            {
                made.sceneName = owner.gameObject.sceneName;
            }
            return made;
        }

        // Runs the continuations that async code posts to the main thread, as Unity's synchronization context does.
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> pending = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (pending)
                {
                    pending.Enqueue((d, state));
                }
            }

            /// <summary>
            /// Send runs the callback at once on whichever thread calls it; Unity's context, when
            /// called from another thread, queues the callback and waits for the main thread to run
            /// it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void RunPending()
            {
                while (true)
                {
                    (SendOrPostCallback, object) item;
                    lock (pending)
                    {
                        if (pending.Count == 0)
                        {
                            return;
                        }
                        item = pending.Dequeue();
                    }
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        ReportException(e);
                    }
                }
            }
        }
    }
}
