/*
 * Heal brick model with three mesh parts: the body, the heart, and an optional heart side. Init
 * maps every part's UVs into the upper-right quarter of the texture and starts every vertex at
 * opaque black. SetShine recolors all parts, while SetHeartShine recolors only the heart parts, so
 * the heart can glow differently from the body. Both write the same heart color arrays, so for the
 * heart, the later call wins. SetAlpha changes transparency on all parts and keeps their rgb.
 */
using UnityEngine;

namespace FSTower.Blocks
{
    public class HealBrickModel : MonoBehaviour
    {
        public MeshFilter modelMeshFilter;
        public MeshRenderer modelMeshRenderer;
        public MeshFilter heartMeshFilter;
        public MeshRenderer heartMeshRenderer;
        public MeshFilter heartSideMeshFilter;
        public MeshRenderer heartSideMeshRenderer;

        private Color32[] _modelColorList;
        private Color32[] _heartColorList;
        private Color32[] _heartSideColorList;

        public void Init()
        {
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                // Halving and then adding 0.5 maps 0 to 1 onto 0.5 to 1 on both axes, which places
                // this part in the top-right quarter of the texture.
                uvs[i].x *= 0.5f;
                uvs[i].y *= 0.5f;
                uvs[i].x += 0.5f;
                uvs[i].y += 0.5f;
            }
            modelMeshFilter.mesh.uv = uvs;

            uvs = heartMeshFilter.mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i].x *= 0.5f;
                uvs[i].y *= 0.5f;
                uvs[i].x += 0.5f;
                uvs[i].y += 0.5f;
            }
            heartMeshFilter.mesh.uv = uvs;
            // The heart side is optional. Every method that touches it first checks this filter.
            if (heartSideMeshFilter != null)
            {
                uvs = heartSideMeshFilter.mesh.uv;
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i].x *= 0.5f;
                    uvs[i].y *= 0.5f;
                        uvs[i].x += 0.5f;
                    uvs[i].y += 0.5f;
                }
                heartSideMeshFilter.mesh.uv = uvs;
            }


            // A color array is cached per part so later calls can change rgb or alpha alone and
            // write the array straight back.
            _modelColorList = new Color32[modelMeshFilter.mesh.vertexCount];
            for (int i = 0; i < _modelColorList.Length; i++)
            {
                _modelColorList[i].r = 0;
                _modelColorList[i].g = 0;
                _modelColorList[i].b = 0;
                _modelColorList[i].a = 255;
            }
            modelMeshFilter.mesh.colors32 = _modelColorList;

            _heartColorList = new Color32[heartMeshFilter.mesh.vertexCount];
            for (int i = 0; i < _heartColorList.Length; i++)
            {
                _heartColorList[i].r = 0;
                _heartColorList[i].g = 0;
                _heartColorList[i].b = 0;
                _heartColorList[i].a = 255;
            }
            heartMeshFilter.mesh.colors32 = _heartColorList;

            if (heartSideMeshFilter != null)
            {
                // This list exists only when heartSideMeshFilter was set at Init. The later
                // methods rely on that when they check the filter instead of the list.
                _heartSideColorList = new Color32[heartSideMeshFilter.mesh.vertexCount];
                for (int i = 0; i < _heartSideColorList.Length; i++)
                {
                    _heartSideColorList[i].r = 0;
                    _heartSideColorList[i].g = 0;
                    _heartSideColorList[i].b = 0;
                    _heartSideColorList[i].a = 255;
                }
                heartSideMeshFilter.mesh.colors32 = _heartSideColorList;
            }

        }

        public void SetShine(Color32 shineColor)
        {
            // Before Init, the body and heart arrays do not exist yet, so the call does nothing.
            if (_modelColorList == null || _heartColorList == null)
            {
                return;
            }

            for (int i = 0; i < _modelColorList.Length; i++)
            {
                _modelColorList[i].r = (byte)shineColor.r;
                _modelColorList[i].g = (byte)shineColor.g;
                _modelColorList[i].b = (byte)shineColor.b;
            }
            if (modelMeshFilter != null && modelMeshFilter.mesh != null)
            {
                modelMeshFilter.mesh.colors32 = _modelColorList;
            }

            for (int i = 0; i < _heartColorList.Length; i++)
            {
                _heartColorList[i].r = (byte)shineColor.r;
                _heartColorList[i].g = (byte)shineColor.g;
                _heartColorList[i].b = (byte)shineColor.b;
            }
            if (heartMeshFilter != null && heartMeshFilter.mesh != null)
            {
                heartMeshFilter.mesh.colors32 = _heartColorList;
            }
            // The heart side is recolored only if it has a mesh filter and the mesh is not null.
            if (heartSideMeshFilter != null && heartSideMeshFilter.mesh != null)
            {
                for (int i = 0; i < _heartSideColorList.Length; i++)
                {
                    _heartSideColorList[i].r = (byte)shineColor.r;
                    _heartSideColorList[i].g = (byte)shineColor.g;
                    _heartSideColorList[i].b = (byte)shineColor.b;
                }
                heartSideMeshFilter.mesh.colors32 = _heartSideColorList;
            }
        }

        /// <summary>
        /// The body is left untouched, so a shine already set on it stays in place.
        /// </summary>
        public void SetHeartShine(Color32 shineColor)
        {
            for (int i = 0; i < _heartColorList.Length; i++)
            {
                _heartColorList[i].r = (byte)shineColor.r;
                _heartColorList[i].g = (byte)shineColor.g;
                _heartColorList[i].b = (byte)shineColor.b;
            }
            heartMeshFilter.mesh.colors32 = _heartColorList;
            if (heartSideMeshFilter != null)
            {
                for (int i = 0; i < _heartSideColorList.Length; i++)
                {
                    _heartSideColorList[i].r = (byte)shineColor.r;
                    _heartSideColorList[i].g = (byte)shineColor.g;
                    _heartSideColorList[i].b = (byte)shineColor.b;
                }
                heartSideMeshFilter.mesh.colors32 = _heartSideColorList;
            }
        }

        /// <summary>
        /// Only alpha is written, so the shine colors survive a fade.
        /// </summary>
        public void SetAlpha(byte a)
        {
            for (int i = 0; i < _modelColorList.Length; i++)
            {
                _modelColorList[i].a = a;
            }
            modelMeshFilter.mesh.colors32 = _modelColorList;
            for (int i = 0; i < _heartColorList.Length; i++)
            {
                _heartColorList[i].a = a;
            }
            heartMeshFilter.mesh.colors32 = _heartColorList;
            if (heartSideMeshFilter != null)
            {
                for (int i = 0; i < _heartSideColorList.Length; i++)
                {
                    _heartSideColorList[i].a = a;
                }
                heartSideMeshFilter.mesh.colors32 = _heartSideColorList;
            }
        }

        public void ChangeMaterial(Material mat, Material mat2)
        {
            // Every renderer gets the first material; mat2 is ignored.
            modelMeshRenderer.sharedMaterial = mat;
            heartMeshRenderer.sharedMaterial = mat;
            if (heartSideMeshRenderer != null)
            {
                heartSideMeshRenderer.sharedMaterial = mat;
            }
        }
    }
}
