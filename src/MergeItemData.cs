/*
 * Tracks one merge request, the item id and amount, and later receives the server's merge results
 * and description. The id lives in the base _id, so the inherited item properties follow
 * mergeItemId.
 */
using UnityEngine;

[System.Serializable]
public class MergeItemData : ExtendItemBase {
    public int mergeAmount;
    public ItemActionResult[] result;
    /// <summary>
    /// This field is separate from the base description property, which reads item text; code typed
    /// as MergeItemData reads this field.
    /// </summary>
    public string description;

    public MergeItemData(int id, int amount)
    {
        mergeItemId = id;
        mergeAmount = amount;
    }

    public int mergeItemId
    {
        get { return _id; }
        set { _id = value; }
    }

    public void SetResult(ReturnJSONData.UserMergeItemData json)
    {
        // Null fields in the reply leave the previous result and description in place.
        if (json.resultItemData != null)
        {
            result = new ItemActionResult[json.resultItemData.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ItemActionResult(json.resultItemData[i]);
            }
        }

        if (json.description != null)
        {
            this.description = json.description;
        }
    }

    public int FindHighestRank()
    {
        // Starts at 1, so results whose ranks are all 1 or lower report 1, and ranks 2, 4 and 3
        // report 4.
        int highestRank = 1;
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i].rank > highestRank)
            {
                highestRank = result[i].rank;
            }
        }

        return highestRank;
    }

    public override string ToString()
    {
        string debugText = "UsedItemData:\n";

        debugText += "mergeItemId: " + mergeItemId + "\n";
        debugText += "mergeAmount: " + mergeAmount + "\n";

        debugText += "result:\n";

        for (int i = 0; i < result.Length; i++)
        {
            debugText += result[i].ToString() + "\n";
        }

        debugText += "description: " + description;

        return debugText;
    }
}
