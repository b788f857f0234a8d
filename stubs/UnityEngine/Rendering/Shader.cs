// Stand-in for the Unity engine: shaders as named lists of declared properties, and shader property ids.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> foundShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private List<(string name, ShaderPropertyType type)> properties = new List<(string, ShaderPropertyType)>();

        internal Shader()
        {
        }

        internal Shader(string shaderName)
        {
            name = shaderName;
        }

        // One shader per name, made on first use.
        public static Shader Find(string name)
        {
            if (!foundShaders.TryGetValue(name ?? "", out Shader shader))
            {
                shader = new Shader(name ?? "");
                foundShaders[name ?? ""] = shader;
            }
            return shader;
        }

        // A stable id per property name for the whole run (ids start at 1).
        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }

        // Host only: declares a property as the shader source would (a second declaration changes its type).
        public void DeclareProperty(string name, ShaderPropertyType type)
        {
            int index = properties.FindIndex(p => p.name == name);
            if (index >= 0)
            {
                properties[index] = (name, type);
            }
            else
            {
                properties.Add((name, type));
            }
        }

        public int GetPropertyCount() => properties.Count;

        public string GetPropertyName(int propertyIndex) => properties[propertyIndex].name;

        public int GetPropertyNameId(int propertyIndex) => PropertyToID(properties[propertyIndex].name);

        public ShaderPropertyType GetPropertyType(int propertyIndex) => properties[propertyIndex].type;

        internal bool Declares(int nameId) => properties.Exists(p => PropertyToID(p.name) == nameId);

        internal override void OnCloned(System.Func<object, object> remap)
        {
            properties = new List<(string, ShaderPropertyType)>(properties);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType
    {
        Vector,
        Float
    }
}
