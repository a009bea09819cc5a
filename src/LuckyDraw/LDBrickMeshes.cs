/*
 * Builds the brick meshes, one per type. InstantiateMeshes copies each asset mesh so later edits
 * leave the asset untouched. PrepareMeshes then treats list index i as brick type i, moves that
 * mesh's UVs into a region of a shared texture, and paints all its vertices opaque black.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LuckyDraw
{
    public class LDBrickMeshes : ScriptableObject
    {
        public List<Mesh> meshes = new List<Mesh>();

        public List<Mesh> InstantiateMeshes()
        {
            List<Mesh> returnList = new List<Mesh>();

            for (int i = 0; i < meshes.Count; i++)
            {
                returnList.Add(Instantiate(meshes[i]));
            }

            return returnList;
        }

        public List<Mesh> PrepareMeshes(List<Mesh> list)
        {
            LuckyDrawBrickType type = LuckyDrawBrickType.Bronze;
            for (int i = 0, l = list.Count; i < l; i++)
            {
                type = (LuckyDrawBrickType)i;
                // The list position decides the type, so the asset list must be ordered like the
                // enum.
                list[i] = setupMesh(list[i], type);
            }

            return list;
        }

        Mesh setupMesh(Mesh mesh, LuckyDrawBrickType brickType)
        {
            var uv = mesh.uv;
            var colors = new Color32[mesh.vertexCount];

            // Types not listed here keep their UVs unchanged.
            switch (brickType)
            {
                case LuckyDrawBrickType.Gray:
                case LuckyDrawBrickType.Water:
                case LuckyDrawBrickType.Fire:
                case LuckyDrawBrickType.Wind:
                case LuckyDrawBrickType.Thunder:
                    // setupUV scales and then offsets: corner (0,0) goes to (0, 0.75) and corner
                    // (1,1) goes to (0.25, 1), which is the top-left quarter-by-quarter cell.
                    uv = setupUV(uv, 0.25f, 0.25f, 0f, 0.75f);
                    break;
                case LuckyDrawBrickType.Bronze:
                case LuckyDrawBrickType.Silver:
                case LuckyDrawBrickType.Gold:
                case LuckyDrawBrickType.Diamond:
                    uv = setupUV(uv, 0.25f, 0.25f, 0.25f, 0.75f);
                    break;
                case LuckyDrawBrickType.Cat:
                    uv = setupUV(uv, 0.125f, 0.125f, 0.5f, 0.875f);
                    break;

            }

            // Opaque black matches shineLevel 0, and LDBrick's shine later rewrites these colours.
            for (var i = 0; i < colors.Length; ++i)
            {
                colors[i].r = 0;
                colors[i].g = 0;
                colors[i].b = 0;
                colors[i].a = 255;
            }

            mesh.uv = uv;
            mesh.colors32 = colors;

            return mesh;
        }

        Vector2[] setupUV(Vector2[] uvs, float scaleX, float scaleY, float offsetX, float offsetY)
        {
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i].x *= scaleX;
                uvs[i].y *= scaleY;

                uvs[i].x += offsetX;
                uvs[i].y += offsetY;
            }

            return uvs;
        }
    }
}
