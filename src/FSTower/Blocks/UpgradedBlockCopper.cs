/*
 * Copper upgraded block that moves its primary UVs half a texture up, packs uv2 into the top
 * third, and scrolls uv2 x from saved originals. Which offset it uses depends on a global mode
 * flag. In normal mode, the shared UV_OFFSET is applied while it is below 2. In ching mode,
 * CHING_UV_OFFSET is always applied. Ching switches that mode on through the global status on
 * BlockModel, so every copper block reads the same flag. ResetUV, which runs on OnReset, restores
 * the saved uv2.
 */
using UnityEngine;

namespace FSTower.Blocks
{
    public class UpgradedBlockCopper : BasicBlock
    {
        /// <summary>
        /// Both offsets are static, so every copper block moves together. The starting value of -1
        /// shifts uv2 one full unit to the left.
        /// </summary>
        internal static float UV_OFFSET = -1.0f;
        internal static float CHING_UV_OFFSET = 0.0f;

        private bool isChingMode
        {
            get { 
                // This flag lives on shared global status rather than on the block, so switching
                // it affects every copper block.
                return BlockModel.globalStatus.isCopperChingMode; 
            }
        }

        internal override void Init()
        {
            base.Init();

            // UV offset
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for(int i=0;i < uvs.Length;i++)
            {
                uvs[i].y += 0.5f;
            }
            modelMeshFilter.mesh.uv = uvs;

            _orgData = new Vector2[uvs.Length];

            _mesh = modelMeshFilter.mesh;
            _uvs = modelMeshFilter.mesh.uv2;

            for (int i = 0; i < _uvs.Length; i++)
            {
                // y 0 to 1 maps to 2/3 to 1, which is the top third of the texture. x is moved 0.7
                // to the left.
                _uvs[i].y /= 3.0f;
                _uvs[i].x -= 0.7f;
                _uvs[i].y += 2.0f/3.0f;

                // These saved values are the base for both offsets and the values ResetUV writes
                // back.
                _orgData[i].x = _uvs[i].x;
                _orgData[i].y = _uvs[i].y;
            }

            modelMeshFilter.mesh.uv2 = _uvs;

        }

        Vector2[] _orgData;

        Vector2[] _uvs;
        Mesh _mesh;

        public override void ChangeMaterial(Material mat, Material mat2)
        {
            modelMeshRenderer.sharedMaterial = mat2;
        }

        internal override void OnUpdate()
        {
            if (!this.isChingMode){

                if(UV_OFFSET < 2.0)
                {
                    for (int i = 0; i < _uvs.Length; i++)
                    {
                        _uvs[i].x = _orgData[i].x + UV_OFFSET;
                    }
                    _mesh.uv2 = _uvs;
                }
            }else{
                // In ching mode there is no upper limit on the offset, unlike the normal path,
                // which stops updating once UV_OFFSET reaches 2.
                for (int i = 0; i < _uvs.Length; i++)
                {
                    _uvs[i].x = _orgData[i].x + CHING_UV_OFFSET;
                }
                _mesh.uv2 = _uvs;
            }


            base.OnUpdate();
        }

        public void ResetUV()
        {
            for (int i = 0; i < _uvs.Length; i++)
            {
                _uvs[i].x = _orgData[i].x;
                _uvs[i].y = _orgData[i].y;
            }
            _mesh.uv2 = _uvs;
        }

        public override void OnReset()
        {
            ResetUV();
            base.OnReset();
        }

        public void Ching()
        {
            BlockModel.globalStatus.StartChingMode();
        }

    }
}
