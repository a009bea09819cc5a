// Stand-in for UnityEngine.Renderer: keeps its materials and sorting; reading .material(s) gives this
// renderer its own copies, as in Unity. Draws nothing. The material array is never changed in place
// (a cloned renderer starts with the same array).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { var list = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1]; list[0] = value; _materials = list; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return _materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; if (value != null) value.owner = this; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) Own(i); return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); foreach (Material m in _materials) if (m != null) m.owner = this; }
        }

        private Material Own(int i)
        {
            Material m = _materials[i];
            if (m != null && !ReferenceEquals(m.owner, this))
            {
                m = new Material(m) { name = m.name + " (Instance)", owner = this };
                var list = (Material[])_materials.Clone();
                list[i] = m;
                _materials = list;
            }
            return m;
        }

        // The world box of the mesh on this object (its MeshFilter's), or an empty box at the position.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = transform.TransformPoint(new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z));
                    min = Vector3.Min(min, corner);
                    max = Vector3.Max(max, corner);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
