/*
 * Shows a card whose mesh is chosen by rarity and tinted through vertex colors. Init must run
 * first: it turns star into a brick type, clones the matching mesh from cardMeshes, fills every
 * vertex with opaque white and assigns the clone to the filter. Alpha and Color then rewrite the
 * cached color array on that clone. The clone is destroyed when it is replaced or when the
 * component is destroyed.
 */
using UnityEngine;


namespace LuckyDraw
{
    public class LDCard : MonoBehaviour
    {

        /// <summary>
        /// Indexed 0 for any other type, then 1 Bronze, 2 Silver, 3 Gold and 4 Diamond, so at least
        /// five entries are needed.
        /// </summary>
        public Mesh[] cardMeshes;

        public MeshRenderer meshRenderer;
        public MeshFilter meshFilter;
        Mesh _mesh;
        Color32[] _colors;
        Color32 _color;
        float _alpha = 1f;

        public float Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                // Clamped to 0..1 before use; for example, 1.5 becomes 1, which writes an alpha
                // byte of 255.
                value = Mathf.Clamp01(value);
                if (_colors == null)
                    _colors = new Color32[_mesh.vertexCount];
                for (int i = 0; i < _colors.Length; i++)
                {
                    // Only alpha is written, so the tint set through Color is kept.
                    _colors[i].a = (byte)(255 * value);
                }
                _mesh.colors32 = _colors;
                _alpha = value;
            }
        }

        public Color32 Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_colors == null)
                    _colors = new Color32[_mesh.vertexCount];
                for (int i = 0; i < _colors.Length; i++)
                {
                    _colors[i].r = value.r;
                    _colors[i].g = value.g;
                    _colors[i].b = value.b;
                }
                _mesh.colors32 = _colors;
                _color = value;
            }
        }

        public void Init(int star)
        {
            ChangeCardBackground(star);
            // Rebuilt here because the new clone may have a different vertex count than the
            // previous one.
            _colors = new Color32[_mesh.vertexCount];
            for (int i = 0; i < _colors.Length; i++)
            {
                _colors[i].r = 255;
                _colors[i].g = 255;
                _colors[i].b = 255;
                _colors[i].a = 255;
            }
            _mesh.colors32 = _colors;
            meshFilter.mesh = _mesh;
        }

        void ChangeCardBackground(int star)
        {
            ChangeCardBackground(LDBrickRandomTable.GetBrickTypeFromStar(star));
        }

        void ChangeCardBackground(LuckyDrawBrickType type)
        {

            Mesh m = null;

            switch (type)
            {
                case LuckyDrawBrickType.Bronze:
                    m = cardMeshes[1];
                    break;
                case LuckyDrawBrickType.Silver:
                    m = cardMeshes[2];
                    break;
                case LuckyDrawBrickType.Gold:
                    m = cardMeshes[3];
                    break;
                case LuckyDrawBrickType.Diamond:
                    m = cardMeshes[4];
                    break;
                default:
                    m = cardMeshes[0];
                    break;
            }
            // Destroys the clone from an earlier Init so that calling Init again does not leave
            // orphaned meshes.
            if (_mesh != null)
                Destroy(_mesh);
            // A copy, so vertex color edits never change the shared mesh asset.
            _mesh = Instantiate(m);
        }

        void OnDestroy()
        {
            if (_mesh != null)
                Destroy(_mesh);
        }
    }
}
