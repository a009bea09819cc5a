/*
 * Holds a floor's revive, turn and time limits in anti-cheat protected types, and writes them to
 * or reads them from the Restore store under three entries built from a caller key. SaveData and
 * LoadData must get the same key to round-trip.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;

[System.Serializable]
public class FloorLimitData {

    public intProtected reviveTimes;
    public intProtected turnLimit;
    public floatProtected timeLimit;

    public FloorLimitData(){

        // All three start at -1 until they are assigned or loaded.
        reviveTimes = -1;
        turnLimit = -1;
        timeLimit = -1f;
        
    }

    public void SaveData(string key){
        Restore restore = Restore.GetInstance();

        restore.AddData("Parse5",key+"eak#",(int)reviveTimes);
        restore.AddData("Parse5",key+"eal#",(int)turnLimit);
        restore.AddData("Parse5",key+"eam#",(float)timeLimit);
    }

    public void LoadData(string key){
        Restore restore = Restore.GetInstance();
                
        reviveTimes = restore.LoadData<int>("Parse5",key+"eak#");
        turnLimit = restore.LoadData<int>("Parse5",key+"eal#");
        timeLimit = restore.LoadData<float>("Parse5",key+"eam#");
    }
}
