// Stand-in for UnityEngine.Material: keeps its shader, render queue and named properties.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();
        private int _renderQueue = -1;

        internal object owner;

        public Shader shader { get; set; }

        public int renderQueue
        {
            // When no queue is set, Unity reports the shader's own queue, but this stub always
            // gives 2000.
            get { return _renderQueue >= 0 ? _renderQueue : 2000; }
            set { _renderQueue = value; }
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _renderQueue = source._renderQueue;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? (T)value : fallback;
        }

        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { _properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { _properties[name + "_ST.offset"] = value; }
        public void SetTextureScale(string name, Vector2 value) { _properties[name + "_ST.scale"] = value; }
    }
}
