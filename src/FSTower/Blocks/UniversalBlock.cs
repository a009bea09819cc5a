/*
 * After the base init, moves the primary UVs half a texture to the right. For example, u 0.2
 * becomes 0.7.
 */
using UnityEngine;

namespace FSTower.Blocks
{
    public class UniversalBlock : BasicBlock
    {
        internal override void Init()
        {
            base.Init();
            Vector2[] uvs = modelMeshFilter.mesh.uv;
            for (int i=0; i < uvs.Length; i++)
            {
                uvs[i].x += 0.5f;
            }
            modelMeshFilter.mesh.uv = uvs;
        }


    }
}
