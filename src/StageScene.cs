/*
 * Holds per-scene camera data and per-resolution stage locators; each camPathList entry lines up
 * by index with the start and end position and rotation lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageScene : MonoBehaviour
{
    public float vfa;

    public float focalLength;

    public float fov;

    public List<AnimationClip> camPathList;

    public List<Vector3> startPositionList;

    public List<Vector3> endPositionList;

    public List<Vector3> startRotationList;

    public List<Vector3> endRotationList;
    public List<ResolutionStageHolder> resolutionStageList;

    private int resoIndex = 0;
    /// <summary>
    /// resoIndex stays 0 unless the resolution setting is W3H4, which selects the second
    /// ResolutionStageHolder.
    /// </summary>
    void Start()
    {
        if (YPData.resolutionSet == Resolution.W3H4)
        {
            resoIndex = 1;
        }
    }

    public List<GameObject> GetLocatorList(int stage)
    {
        return resolutionStageList[resoIndex].StageLocatorHolderList[stage].locatorList;
    }

    public List<GameObject> GetShadowList(int stage)
    {
        return resolutionStageList[resoIndex].StageLocatorHolderList[stage].shadowList;
    }

    /// <summary>
    /// Returns the first index holding the same clip reference, or -1.
    /// </summary>
    public int FindCamPathIndex(AnimationClip clip)
    {
        for (var i = 0; i < camPathList.Count; i++)
            if (camPathList[i] == clip)
                return i;

        return -1;
    }
}
