// Stand-in for UnityEngine.Shader: a named shader; Find gives one shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader) || shader == null)
                _shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}
