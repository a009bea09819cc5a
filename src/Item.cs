/*
 * Describes one catalog item built from JSON and resolves its localized name and description
 * through LM. For items whose merge result type is MONSTER_RANDOM, both the description key and
 * the merge result value depend on the weekday of a given time. The instance properties pass the
 * current server time, and the static overloads accept either an Item or an id looked up in
 * YPData.itemData.
 */
using UnityEngine;

[System.Serializable]
public class Item {
    /// <summary>
    /// The numbers match the weekday suffixes used below, where Thursday is 4, Saturday 6 and
    /// Sunday 7.
    /// </summary>
    public static int[] DESCRIPTION_SAT_SUN_NUMBER = new int[] { 6, 7 };
    public static int[] DESCRIPTION_THUR_SAT_SUN_NUMBER = new int[] { 4, 6, 7 };

    public int id;
    public ItemDescriptionType descriptionType;
    public ItemType type;
    public ItemCategory category;
    public int maxStack;
    public int rank;
    public int useResultEffect;
    public int extraData;
    public int[][] mergeMaterial;
    public RegularRewardType mergeResultType;
    public int[] mergeResultValues;

    public Item(JSONData.ItemData json){
        this.id = json.id;
        this.type = json.type;
        this.category = json.category;
        this.descriptionType = json.descriptionType;
        this.maxStack = json.maxStack;
        this.rank = json.rank;
        this.mergeMaterial = json.mergeMaterial;
        this.mergeResultType = json.mergeResultType;
        this.mergeResultValues = json.mergeResultValues;
        this.useResultEffect = json.useResultEffect;
        this.extraData = json.extraData;
    }

    public string name{
        get{ return Item.GetNameFromId(this.id); }
    }

    public string description{
        get{
            // Evaluated again on every read, so the text can change when the server date moves
            // into another weekday.
            return GetTargetTimeDescription(ServerTime.getCurrentDateTime(0L));
        }
    }

    public string notEnoughDescription{
        get{ return LM.Text("LABEL_ITEM_NOT_ENOUGH", TranslationTable.MCSV); }
    }

    public int mergeResultValue{
        get{
            return GetTargetTimeResultId(ServerTime.getCurrentDateTime(0L));
        }
    }

    public string GetTargetTimeDescription(System.DateTime time)
    {
        return Item.GetTargetTimeDescription(this, time);
    }

    public int GetTargetTimeResultId(System.DateTime time)
    {
        return Item.GetTargetTimeMergeResultId(this, time);
    }

    public static string GetNameFromId(int id)
    {
        return LM.Text("LABEL_ITEM_" + id, TranslationTable.MCSV);
    }

    public static string GetTargetTimeDescription(int id, System.DateTime time)
    {
        // The id must exist in YPData.itemData, because the lookup result goes straight to the
        // Item overload, which reads its fields.
        return Item.GetTargetTimeDescription(YPData.itemData.GetItemFromId(id), time);
    }

    public static string GetTargetTimeDescription(Item item, System.DateTime time)
    {
        string key = "LABEL_ITEM_DESCRIPTION_" + item.id;
        // Monster-random items get a weekday suffix from 1 on Monday to 7 on Sunday; for example,
        // id 501 on a Wednesday gives LABEL_ITEM_DESCRIPTION_501_3.
        if (item.mergeResultType == RegularRewardType.MONSTER_RANDOM)
        {
            switch (time.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    key += "_1";
                    break;
                case System.DayOfWeek.Tuesday:
                    key += "_2";
                    break;
                case System.DayOfWeek.Wednesday:
                    key += "_3";
                    break;
                case System.DayOfWeek.Thursday:
                    key += "_4";
                    break;
                case System.DayOfWeek.Friday:
                    key += "_5";
                    break;
                case System.DayOfWeek.Saturday:
                    key += "_6";
                    break;
                case System.DayOfWeek.Sunday:
                    key += "_7";
                    break;
            }
        }
        else if (item.type == ItemType.STAMINA_POTION_LIMITED)
        { 
            //有這個Special Key的就會使用這個描述
            string nonEventKey = key + "_2";
            // The key itself coming back from LM.Text counts as no text, so the _2 variant is used
            // only when it has its own translation; otherwise the plain key stays.
            if(LM.Text(nonEventKey, TranslationTable.MCSV) != nonEventKey){
                key = nonEventKey;
            }
        }

        return LM.Text(key, TranslationTable.MCSV);
    }

    public static int GetTargetTimeMergeResultId(int id, System.DateTime time)
    {
        return Item.GetTargetTimeMergeResultId(YPData.itemData.GetItemFromId(id), time);
    }

    public static int GetTargetTimeMergeResultId(Item item, System.DateTime time)
    {
        //需要特別計算怪物週間要判斷是不是今天的資料
        if (item.mergeResultType == RegularRewardType.MONSTER_RANDOM)
        {
            // Monday to Friday read mergeResultValues[0] to [4], so monster-random items need at
            // least five entries. Saturday and Sunday give 0, and so does Thursday when
            // descriptionType is THUR_SAT_SUN. For example, a Friday time returns
            // mergeResultValues[4].
            switch (time.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    return item.mergeResultValues[0];
                case System.DayOfWeek.Tuesday:
                    return item.mergeResultValues[1];
                case System.DayOfWeek.Wednesday:
                    return item.mergeResultValues[2];
                case System.DayOfWeek.Thursday:
                    if (item.descriptionType == ItemDescriptionType.THUR_SAT_SUN)
                    {
                        return 0;
                    }
                    return item.mergeResultValues[3]; 
                case System.DayOfWeek.Friday:
                    return item.mergeResultValues[4];
                case System.DayOfWeek.Saturday:
                case System.DayOfWeek.Sunday:
                    return 0;
            }
        }

        // All other items return their first value, or 0 when the array is empty.
        if (item.mergeResultValues.Length > 0)
        {
            return item.mergeResultValues[0];
        }


        return 0;
    }
}
