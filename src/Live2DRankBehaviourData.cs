/*
 * Holds every behaviour configured for one rank and hands back a random one.
 */
using UnityEngine;

[System.Serializable]
public class Live2DRankBehaviourData {

    public int rank;

    public Live2DBehaviour[] behaviours;

    public Live2DRankBehaviourData(JSONData.Live2DData json)
    {
        rank = json.rank;

        behaviours = new Live2DBehaviour[json.behaviour.Length];

        for (int i = 0; i < behaviours.Length; i++)
        {
            behaviours[i] = new Live2DBehaviour(json.behaviour[i]);
        }
    }

    public Live2DBehaviour GetRandomly()
    {
        // The index comes from Rand.Range over 0 and the array length, with the NORMAL mode.
        return behaviours[Rand.Range(0, behaviours.Length, Rand.NORMAL)];
    }
}
