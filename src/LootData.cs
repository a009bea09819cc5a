/*
 * Maps a stage number and an enemy number to a Loot entry through a nested dictionary, and returns
 * a placeholder Loot when either key is missing. SaveData flattens the nesting into indexed
 * Restore entries and LoadData rebuilds it from the same key layout, so both must receive the same
 * key. Loot keeps Id and Amount in intProtected fields behind plain int properties.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

[System.Serializable]
public class LootData
{
    private Dictionary<int, Dictionary<int, Loot>> _lootDic;

    public LootData()
    {
        _lootDic = new Dictionary<int, Dictionary<int, Loot>>();
    }

    public LootData( Dictionary<int, Dictionary<int, Loot>> dic)
    {
        _lootDic = dic;
    }

    public Dictionary<int, Dictionary<int, Loot>> lootDic {
        get { return _lootDic; }
        set { _lootDic = value; }
    }

    /// <summary>
    /// A missing or null outer or inner map yields Default rather than throwing.
    /// </summary>
    public Loot this[ int stage ,int enemy ]
    {
        get{
            if(_lootDic == null || !_lootDic.ContainsKey(stage)){
                return Default;
            }

            if(_lootDic[stage] == null || !_lootDic[stage].ContainsKey(enemy)){
                return Default;
            }

            return _lootDic[stage][enemy];
        }
    }

    /// <summary>
    /// Builds a new instance on each read, with Type set to LootType.Count and zero id and amount,
    /// so changing a returned default never touches stored data.
    /// </summary>
    private Loot Default{
        get{
            return new Loot(){
                Type = LootType.Count,
                Id = 0,
                Amount = 0
            };
        }
    }

    public void SaveData(string key){
        Restore restore = Restore.GetInstance();

        // Layout: key+da# holds the stage count. For stage slot i, [i]de# holds the stage number
        // and [i]da# its enemy count. For enemy slot j, [i]de#[j] holds the enemy number, and
        // [i]fa#[j], [i]ja#[j] and [i]la#[j] hold type, id and amount. Slots follow dictionary
        // enumeration order, not key values.
        int dic11i = 0;

        foreach(var v11d in lootDic){
            int k11d = v11d.Key;
            restore.AddData("Parse5",key+"[" + dic11i.ToString() + "]de#",k11d);
            
            int dic21i = 0;
            foreach(var v21d in lootDic[k11d]){
                int k21d = v21d.Key;
                restore.AddData("Parse5",key + "[" + dic11i.ToString() + "]de#[" +dic21i.ToString() + "]",k21d);
                restore.AddData("Parse5",key + "[" + dic11i.ToString() + "]fa#[" +dic21i.ToString() + "]",v21d.Value.Type);
                restore.AddData("Parse5",key + "[" + dic11i.ToString() + "]ja#[" +dic21i.ToString() + "]",v21d.Value.Id);
                restore.AddData("Parse5",key + "[" + dic11i.ToString() + "]la#[" +dic21i.ToString() + "]",v21d.Value.Amount);

                dic21i ++;
            }

            // Counts are written after their entries, since they are known only once each loop
            // finishes.
            restore.AddData("Parse5",key+"[" + dic11i.ToString() + "]da#",dic21i);

            dic11i ++;
        }
                
        restore.AddData("Parse5",key+"da#",dic11i);
    }

    public void LoadData(string key){
        Restore restore = Restore.GetInstance();

        int lootDicCount = restore.LoadData<int>("Parse5",key+"da#");
        for(int i = 0 ; i < lootDicCount ; i++){
            int dic1key = restore.LoadData<int>("Parse5",key + "[" + i.ToString() + "]de#");

            // Entries are added to the existing dictionary, so it must not already contain these
            // stage numbers, or Dictionary.Add throws.
            lootDic.Add(dic1key,new Dictionary<int, Loot>());

            int dic2key_len = restore.LoadData<int>("Parse5",key + "[" + i.ToString() + "]da#");
            for(int j = 0 ; j < dic2key_len ; j++){
                int dic2key = restore.LoadData<int>("Parse5",key + "[" + i.ToString() + "]de#[" + j.ToString() + "]");
                
                // The Loot is inserted first and then filled through the dictionary; because Loot
                // is a class, the stored instance receives the values.
                lootDic[dic1key].Add(dic2key,new Loot());
                lootDic[dic1key][dic2key].Type = restore.LoadData<LootType>("Parse5",key + "[" + i.ToString() + "]fa#[" + j.ToString() + "]");
                lootDic[dic1key][dic2key].Id = restore.LoadData<int>("Parse5",key + "[" + i.ToString() + "]ja#[" + j.ToString() + "]");
                lootDic[dic1key][dic2key].Amount = restore.LoadData<int>("Parse5",key + "[" + i.ToString() + "]la#[" + j.ToString() + "]");
            }
        }
    }

    [System.Serializable]
    public class Loot
    {
        public Loot(){ }

        private LootType _type;
        public LootType Type{
            get{ return _type; }
            set{ _type = value; }
        }
        
        private intProtected _id;
        public int Id{
            get{ return _id; }
            set{ _id = value; }
        }

        private intProtected _amount;
        public int Amount{
            get{ return _amount; }
            set{ _amount = value; }
        }
    }
}
