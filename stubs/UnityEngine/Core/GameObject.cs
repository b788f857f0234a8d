// Stand-in for the Unity engine: GameObjects with their components, layer and active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string sceneName;
        internal bool isAsset;
        private bool activeSelfValue = true;
        private Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            EngineLoop.RegisterGameObject(this);
            // Every new object gets a RectTransform as its transform here, whereas Unity gives a
            // plain GameObject an ordinary Transform.
            transformValue = (Transform)AddComponent(typeof(RectTransform));
            foreach (Type type in componentTypes)
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformValue;

        public GameObject gameObject => this;

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => activeSelfValue && !isDestroyed && (transformValue == null || transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                EngineLoop.RefreshActivation(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && transformValue != null)
            {
                return transformValue;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectValue = this;
            components.Add(component);
            EngineLoop.RegisterComponent(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T match && !c.isDestroyed)
                {
                    return match;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T match && !c.isDestroyed)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (Transform t in transform.EnumerateSelfAndDescendants())
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T match = t.gameObject.GetComponent<T>();
                if (match != null)
                {
                    return match;
                }
            }
            return default;
        }

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        /// <summary>
        /// The options argument is ignored, so a message that no component handles passes silently,
        /// whereas Unity logs an error for RequireReceiver when nothing picks the message up.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            (value as Collision)?.SetReceiver(GetComponent<Collider>());
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour behaviour && !c.isDestroyed)
                {
                    EngineLoop.Invoke(behaviour, methodName, value);
                }
            }
        }

        public bool CompareTag(string value) => tag == value;
    }
}
