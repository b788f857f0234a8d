// Stand-in for the Unity engine: materials that keep the property values set on them, keyed by property id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Ints are kept as floats, and colours as vectors, as Unity does.
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();

        // A blank material (for a scene's empty material field), with its own unnamed shader.
        internal Material() : this(new Shader(""))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyProperties(source);
        }

        public Shader shader { get; set; }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        /// <summary>
        /// Unity's HasProperty asks only the shader; in this stub, a value that was set also makes
        /// the property count as present.
        /// </summary>
        public bool HasProperty(int nameID) => (shader != null && shader.Declares(nameID)) || floats.ContainsKey(nameID)
            || vectors.ContainsKey(nameID) || textures.ContainsKey(nameID) || textureOffsets.ContainsKey(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0f;

        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetColor(string name, Color value) => SetVector(name, value);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;

        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out Vector4 value) ? value : Vector4.zero;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(Shader.PropertyToID(name), out Texture value) ? value : null;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);

        public void SetTextureOffset(int nameID, Vector2 value) => textureOffsets[nameID] = value;

        internal override void OnCloned(Func<object, object> remap) => CopyProperties(this);

        private void CopyProperties(Material source)
        {
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            textureOffsets = new Dictionary<int, Vector2>(source.textureOffsets);
        }
    }
}
