/*
 * Tracks one item use, the item id and amount, and stores the server's reply as a result code and
 * a list of action results. The id lives in the base _id, so the inherited item properties follow
 * usedItemId.
 */
using UnityEngine;

[System.Serializable]
public class UsedItemData : ExtendItemBase {
    public int usedAmount;
    public int resultData;
    public ItemActionResult[] result;

    public UsedItemData(int id, int amount){
        usedItemId = id;
        usedAmount = amount;
    }

    public int usedItemId{
        get { return _id; }
        set { _id = value; }
    }

    public void SetResult(ReturnJSONData.UserUsedItem json){
        resultData = json.resultData;

        // A missing list becomes an empty array, so ToString and callers can loop over result
        // without a null check.
        if(json.resultItemData == null){
            result = new ItemActionResult[0];
        }
        else{
            result = new ItemActionResult[json.resultItemData.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ItemActionResult(json.resultItemData[i]);
            }
        }
    }

    public override string ToString()
    {
        string debugText = "UsedItemData:\n";

        debugText += "usedItemId: " + usedItemId + "\n";
        debugText += "usedAmount: " + usedAmount + "\n";
        debugText += "resultData: " + resultData + "\n";

        debugText += "result:\n";

        for (int i = 0; i < result.Length; i++)
        {
            debugText += result[i].ToString() + "\n";
        }

        return debugText;
    }
}
