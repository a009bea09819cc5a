// Stand-in for UnityEngine.Mesh: keeps its vertex data (arrays are copied in and out, as in Unity).
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector2[] _uv2 = new Vector2[0];
        private Color32[] _colors32 = new Color32[0];
        private int[] _triangles = new int[0];

        internal object owner;

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = (Vector2[])value.Clone(); } }
        public Color32[] colors32 { get { return (Color32[])_colors32.Clone(); } set { _colors32 = (Color32[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }
        /// <summary>
        /// This is fixed at one, and GetTriangles and GetTopology ignore the submesh index, while
        /// Unity tracks real submeshes and their topologies.
        /// </summary>
        public int subMeshCount { get { return 1; } }

        public int[] GetTriangles(int submesh) { return triangles; }

        public MeshTopology GetTopology(int submesh) { return MeshTopology.Triangles; }

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = _vertices[0], max = _vertices[0];
                foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", _vertices = _vertices, _uv = _uv, _uv2 = _uv2, _colors32 = _colors32, _triangles = _triangles };
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
}
