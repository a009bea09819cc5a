/*
 * Wraps one catalog Item, found by the protected _id, and forwards its fields so subclasses
 * holding per-user or per-action data can expose item properties directly. The item getter fetches
 * from YPData.itemData lazily and fetches again whenever _id no longer matches the cached item, so
 * a subclass changes its target only by writing _id.
 */
using UnityEngine;

[System.Serializable]
public abstract class ExtendItemBase {
    protected int _id;
    private Item _item;
    private string _description;

    protected ExtendItemBase() { }

    public Item item{
        get{
            // Fetches again when nothing is cached or _id has moved; a failed lookup leaves _item
            // null and the next access tries again, so the forwarding properties need _id to exist
            // in the item data.
            if(_item != null && _item.id == _id ) return _item;

            _item = YPData.itemData.GetItemFromId(_id);

            return _item; 
        }
    }

    public string name{
        get{ return item.name; }
    }

    public string description
    {
        get
        {
            // Kept after the first read; Item.description depends on the current weekday, so call
            // UpdateDescription to refresh it.
            if (_description != null)
                return _description;

            UpdateDescription();
            return _description;
        }
    }

    public string notEnoughDescription{
        get { return item.notEnoughDescription; }
    }

    public ItemType type{
        get{ return item.type; }
    }

    public ItemCategory category{
        get { return item.category; }
    }

    public int maxStack{
        get { return item.maxStack; }
    }

    public int rank{
        get { return item.rank; }
    }

    public int useResultEffect{
        get { return item.useResultEffect; }
    }

    public int[][] mergeMaterial{
        get { return item.mergeMaterial; }
    }

    public RegularRewardType mergeResultType{
        get { return item.mergeResultType; }
    }

    public int[] mergeResultValues{
        get{ return item.mergeResultValues; }
    }

    public int extraData{
        get { return item.extraData; }
    }

    public void UpdateDescription()
    {
        this._description = item.description;
    }

    public string GetTargetTimeDescription(System.DateTime time)
    {
        return item.GetTargetTimeDescription(time);
    }

    public int GetTargetTimeResultId(System.DateTime time)
    {
        return item.GetTargetTimeResultId(time);
    }
}
