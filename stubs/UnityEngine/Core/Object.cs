// Stand-in for the Unity engine: the base object with Unity's null rule, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool isDestroyed;
        private static int nextInstanceId = 1;
        private int instanceId = nextInstanceId++;

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool IsAlive(Object o) => !(o is null) && !o.isDestroyed;

        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = !IsAlive(a), bDead = !IsAlive(b);
            if (aDead || bDead)
            {
                return aDead && bDead;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && !IsAlive(this));

        public override int GetHashCode() => instanceId;

        public override string ToString() => name + " (" + GetType().Name + ")";

        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextInstanceId++;
            copy.isDestroyed = false;
            return copy;
        }

        // Called on a copy made by Instantiate, so that a stand-in component can take its own copy of inner state.
        internal virtual void OnCloned(Func<object, object> remap)
        {
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float delay)
        {
            if (IsAlive(obj))
            {
                EngineLoop.ScheduleDestroy(obj, delay);
            }
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject target = obj is Component c ? c.gameObject : obj as GameObject;
            if (target != null)
            {
                // Given a child, this stub moves its whole root hierarchy to the kept scene,
                // whereas Unity only keeps root objects and leaves a child where it is, with a
                // warning.
                target.transform.root.gameObject.sceneName = EngineLoop.DontDestroyOnLoadScene;
                foreach (Transform t in target.transform.root.EnumerateSelfAndDescendants())
                {
                    t.gameObject.sceneName = EngineLoop.DontDestroyOnLoadScene;
                }
            }
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (original is GameObject go)
            {
                return (T)(Object)EngineLoop.CloneHierarchy(go, parent, instantiateInWorldSpace);
            }
            if (original is Component comp)
            {
                GameObject copy = EngineLoop.CloneHierarchy(comp.gameObject, parent, instantiateInWorldSpace);
                int index = comp.gameObject.components.IndexOf(comp);
                return (T)(Object)copy.components[index];
            }
            Object asset = original.CloneShallow();
            asset.name = original.name + "(Clone)";
            asset.OnCloned(o => o);
            return (T)asset;
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class ColorUsageAttribute : Attribute
    {
        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
        }
    }
}
