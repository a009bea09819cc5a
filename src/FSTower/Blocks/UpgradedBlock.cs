/*
 * Upgraded block that moves its primary UVs half a texture up and scrolls its second UV set (uv2)
 * to the right by the frame time every frame. It tracks the total in _accVal and pulls it back
 * once that total passes 4. The random starting value of _accVal varies, from block to block, when
 * that first pull-back happens.
 */
using UnityEngine;

namespace FSTower.Blocks
{
    public class UpgradedBlock : BasicBlock
    {
        internal override void Init()
        {
            base.Init();
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i].y += 0.5f;
            }
            modelMeshFilter.mesh.uv = uvs;

            _accVal = Rand.Range(0.3f, 1.7f,2);
        }

        float _accVal;

        public override void ChangeMaterial(Material mat, Material mat2)
        {
            modelMeshRenderer.sharedMaterial = mat2;
        }

        internal override void OnUpdate()
        {
            // Once more than 4 has built up, uv2 x is moved back by the whole accumulated amount
            // in one frame and the counter restarts at 0. Below that limit, it advances by
            // Time.deltaTime.
            if (_accVal > 4f)
            {
                var uv = modelMeshFilter.mesh.uv2;
                for (int i = 0; i < uv.Length; i++)
                {
                    uv[i].x -= _accVal;
                }
                modelMeshFilter.mesh.uv2 = uv;
                _accVal = 0;
            }
            else
            {
                float dt = Time.deltaTime;
                var uv = modelMeshFilter.mesh.uv2;
                for (int i = 0; i < uv.Length; i++)
                {
                    uv[i].x += dt;
                }
                modelMeshFilter.mesh.uv2 = uv;
                _accVal += dt;
            }

            base.OnUpdate();
        }
    }
}
