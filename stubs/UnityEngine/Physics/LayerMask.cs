// Stand-in for UnityEngine.LayerMask: the built-in layer names; other names get the next free user layer (8-31).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            int layer = _names.IndexOf(layerName);
            if (layer >= 0 || string.IsNullOrEmpty(layerName)) return layer;
            if (_names.Count == 32) return -1;
            // Unity returns -1 for unknown names; this stub registers them as the next layer.
            _names.Add(layerName);
            return _names.Count - 1;
        }
    }
}
