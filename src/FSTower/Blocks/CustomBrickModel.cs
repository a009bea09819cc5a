/*
 * Brick model whose primary UVs are scaled and offset by values set in the inspector, and whose
 * per-vertex colors carry shine and alpha. Init remaps the UVs, then gives every vertex opaque
 * black. SetShine changes only rgb and SetAlpha changes only alpha. Both edit the same cached
 * color array, so each keeps the other's last value.
 */
using UnityEngine;

namespace FSTower.Blocks
{
    public class CustomBrickModel : MonoBehaviour
    {
        public MeshFilter modelMeshFilter;
        public MeshRenderer modelMeshRenderer;
        public float uvScaleX;
        public float uvScaleY;
        public float uvOffsetX;
        public float uvOffsetY;

        private Color32[] _modelColorList;

        public void Init()
        {
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                // The scale is applied before the offset. With scale 0.5 and offset 0.5, a u of 0
                // becomes 0.5 and a u of 1 becomes 1.0.
                uvs[i].x *= uvScaleX;
                uvs[i].y *= uvScaleY;
                uvs[i].x += uvOffsetX;
                uvs[i].y += uvOffsetY;
            }
            modelMeshFilter.mesh.uv = uvs;
            // One color per vertex. The array is kept so later calls can change it and write it
            // back without reading the colors from the mesh again.
            _modelColorList = new Color32[modelMeshFilter.mesh.vertexCount];
            for (int i = 0; i < _modelColorList.Length; i++)
            {
                _modelColorList[i].r = 0;
                _modelColorList[i].g = 0;
                _modelColorList[i].b = 0;
                _modelColorList[i].a = 255;
            }
            modelMeshFilter.mesh.colors32 = _modelColorList;

        }


        public void SetShine(Color32 shineColor)
        {
            // This does nothing until Init has created the color array.
            if (_modelColorList != null)
            {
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
            }
        }

        public void SetAlpha(byte a)
        {
            // Unlike SetShine, this has no null check, so Init must have run first.
            for (int i = 0; i < _modelColorList.Length; i++)
            {
                _modelColorList[i].a = a;
            }
            modelMeshFilter.mesh.colors32 = _modelColorList;
        }

        public void ChangeMaterial(Material mat, Material mat2)
        {
            // Only the first material is used; mat2 is ignored.
            modelMeshRenderer.sharedMaterial = mat;
        }

    }
}
