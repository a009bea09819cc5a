/*
 * Lists the stage locator holders kept for one screen resolution.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResolutionStageHolder : MonoBehaviour
{
    public List<StageLocatorHolder> StageLocatorHolderList;
}
