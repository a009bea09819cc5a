/*
 * Holds the full item catalog built from a JSON array, with lookup by id and string round-tripping
 * through ObjectSerializer.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemData {
    public List<Item> items;

    public ItemData(JSONData.ItemData[] json){
        items = new List<Item>();
        for(int i = 0 ; i < json.Length ; i ++){
            items.Add(new Item(json[i]));
        }
    }

    public int Count{
        get{ return this.items.Count; }
    }

    public Item GetItemFromId(int id){
        Item returnItem = null;

        // A linear scan returns the first item with the id, so with duplicate ids the earlier one
        // wins; an unknown id yields null.
        for(int i = 0 ;i < items.Count ; i++){
            if(items[i].id == id){
                returnItem = items[i];
                break;
            }
        }

        return returnItem;
    }

    public static string ToSaveData(ItemData data)
    {
        return ObjectSerializer.SerializeObject(data);
    }

    public static ItemData LoadData(string data)
    {
        return ObjectSerializer.DeserializeObject<ItemData>(data);
    }
}
