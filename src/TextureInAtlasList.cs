/*
 * Keeps parallel lists of atlas names and materials set in the Inspector; on destroy it nulls
 * every material entry and both lists.
 */
using System.Collections.Generic;

using UnityEngine;

public class TextureInAtlasList : MonoBehaviour
{
    public List<string> orgAtlasName;
    public List<Material> orgAtlasMaterial;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnDestroy()
    {
        for(int index=0; index < orgAtlasMaterial.Count; ++index)
        {
            orgAtlasMaterial[index] = null;
        }

        orgAtlasName = null;
        orgAtlasMaterial = null;
    }
}
