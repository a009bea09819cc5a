/*
 * Keeps the player's owned items as a list of UserItem, merges server item snapshots into it and
 * persists it through Restore. UpdateData reconciles server data against the catalog in
 * YPData.itemData, and isDirty is raised whenever the list may have changed. SaveData and LoadData
 * use the same count-then-entries key layout and must get the same file and key.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UserItemData{
    public List<UserItem> userItems;
    public bool isDirty;

    public UserItemData(){
        // Left null here; UpdateData, or LoadData with entries, creates the list, and Count needs
        // it.
        userItems = null;
        this.isDirty = true;
    }

    public UserItemData(ReturnJSONData.UserItemData json) : this(json.user.userItem){}

    public UserItemData(JSONData.UserItem[] items){
        this.UpdateData(items);
    }

    public static void CreateEmpty() {
        if (YPData.userData.itemData == null)
        {
            // Passing null makes UpdateData create an empty list and return early, so isDirty
            // stays false here.
            YPData.userData.itemData = new UserItemData((JSONData.UserItem[])null);
        }
    } 

    public int Count{
        get{ return this.userItems.Count; }
    }

    public void UpdateData(ReturnJSONData.UserItemData json){
        this.UpdateData(json.user.userItem);
    }

    public void UpdateData(JSONData.UserItem[] items){
        if (this.userItems == null)
        {
            this.userItems = new List<UserItem>();
        }

        //JSON資料為空，表示不影響現有資料
        if(items == null){
            // Returns before isDirty is set, so a null snapshot leaves the flag unchanged.
            return;
        }

        this.isDirty = true;
        
        int i;

        //目前沒有資料，全部一股腦塞進去啊
        if(this.userItems.Count == 0){
            // An empty list takes every snapshot entry as it is, including ids missing from the
            // catalog.
            for(i = 0 ; i < items.Length ; i++){
                this.userItems.Add(new UserItem(items[i]));
            }
        }
        //有資料就牽扯到很多事情了
        //1. 現有資料有對應JSON資料則更新，沒有則新增
        //2. 現有資料有無法對應JSON資料則刪除
        else
        {
            int j;
            JSONData.UserItem nowUserItem;
            UserItem itemInMyItems;
            List<Item> target = YPData.itemData.items;

            // Driven by catalog ids, so owned or incoming entries whose id is not in the catalog
            // are never touched. Example: owned 1 and 2, snapshot 2 and 3, catalog 1 to 3 gives 1
            // removed, 2 updated and 3 added. An empty snapshot removes every catalog-listed item.
            for(i = 0 ; i < target.Count ; i++){
                //找符合ID的JSONData資料
                nowUserItem = null;
                for(j = 0 ; j < items.Length ; j++){
                    if(items[j].id == target[i].id){
                        nowUserItem = items[j];
                        break;
                    }
                }

                //找MyInventory資料
                itemInMyItems = null;
                for(j = 0 ; j < this.userItems.Count ; j++){
                    if(this.userItems[j].id == target[i].id){
                        itemInMyItems = this.userItems[j];
                        break;
                    }
                }

                //兩邊都有，更新
                if(nowUserItem != null && itemInMyItems != null){
                    itemInMyItems.UpdateData(nowUserItem);
                }
                //原本無新JSON有，增加
                else if(itemInMyItems == null && nowUserItem != null){
                    itemInMyItems = new UserItem(nowUserItem);
                    itemInMyItems.isNew = true;
                    this.userItems.Add(itemInMyItems);
                }
                //原本有JSON無，刪掉
                else if(itemInMyItems != null && nowUserItem == null){
                    // Removing here does not disturb iteration, since the outer loop walks the
                    // catalog list rather than userItems.
                    this.userItems.Remove(itemInMyItems);
                }
            }
        }
    }

    public UserItem GetUserItemFromId(int id){
        UserItem returnItem = null; 

        for(int i = 0 ;i < userItems.Count ; i++){
            if(userItems[i].id == id){
                returnItem = userItems[i];
                break;
            }
        }

        return returnItem;
    }

    public void SaveData(string file, string key)
    {
        Restore restore = Restore.GetInstance();
        if (this.userItems == null)
        {
            // A null list is saved as count 0, which LoadData reads back as the empty state.
            restore.AddData(file,key + "[0]nx#", 0);
            return;
        }

        int count = this.userItems.Count;
        // Slot [0] holds the count, and slots 1 to count hold each item serialized by
        // UserItem.ToSaveData.
        restore.AddData(file,key + "[0]nx#", count);
        for (int i = 0; i < count; i++)
        {
            restore.AddData(file,key + "[" + (i + 1) + "]nx#", UserItem.ToSaveData(this.userItems[i]));
        }
    }

    public void LoadData(string file, string key)
    {
        Restore restore = Restore.GetInstance();
        int count = restore.LoadData<int>(file,key + "[0]nx#");
        if (count == 0)
        {
            // A list that was null stays null; an existing one is cleared.
            if(this.userItems != null) this.userItems.Clear();
            this.isDirty = true;
            return;
        }

        // Replaces the list, so earlier UserItem references no longer belong to this data.
        this.userItems = new List<UserItem>();
        for (int i = 0; i < count; i++)
        {
            this.userItems.Add(ObjectSerializer.DeserializeObject<UserItem>(restore.LoadData<string>(file,key + "[" + (i + 1) + "]nx#")));
        }
        this.isDirty = true;
    }
}
