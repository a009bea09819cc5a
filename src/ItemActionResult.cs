/*
 * Records one result of an item action as read from JSON: the reward type, value, amount, rank and
 * over-limit count. Clone produces a separate copy of all five fields, and ToString gives a
 * one-line debug form.
 */
using UnityEngine;

[System.Serializable]
public class ItemActionResult {
    public RegularRewardType type;
    public int value;
    public int amount;
    public int rank;
    public int overLimitCount;

    public ItemActionResult() { }

    public ItemActionResult(JSONData.ResultItemData json) {
        type = json.type;
        value = json.value;
        amount = json.amount;
        rank = json.rank;
        overLimitCount = json.overLimitCount;
    }

    public ItemActionResult Clone()
    {
        return new ItemActionResult()
        {
            type = type,
            value = value,
            amount = amount,
            rank = rank,
            overLimitCount = overLimitCount
        };
    }

    public override string ToString()
    {
        return "{ type: " + type.ToString() + ", value: " + value + ", amount: " + amount + ", rank: " + rank + ", over: " + overLimitCount + " }";
    }
}
