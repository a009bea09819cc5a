/*
 * Shows or hides a world-map entrance for one zone and sends a click to the mirror event view.
 * CheckAvail runs on each enable and keeps the object active only if the zone is enabled, unlocked
 * and has a level that passes the filter. OnClick gives zoneID to the map controller's eventArthur
 * before it switches the middle content.
 */
using UnityEngine;

public class ArthurEntrance : MonoBehaviour
{
    #region variables
    public bool clickFlag;
    public int zoneID = 8;
    #endregion

    void OnEnable()
    {
        this.clickFlag = false;
        CheckAvail();
    }

    [ContextMenu("Check Event")]
    public void CheckAvail()
    {
        // This applies the same per-level filter as ArthurZone.Set, so the entrance stays visible
        // only when that filter keeps at least one level.
        ZoneData data = YPData.floors.zoneList.Find(it => it.zoneId == zoneID);
        bool flag = data != null && data.isEnable && data.isUnlock && data.levelList.Count > 0;
        if(flag){
            int num = 0;
            for(int i=0; i<data.levelList.Count; i++){
                ZoneLevelData level = data.levelList[i];
                if(level.stageType == StageType.NONE || level.stageType == StageType.HIDDEN){
                    continue;
                }
                if(!level.isEnable || level.isLocked){
                    continue;
                }
                if(level.stageType == StageType.TESTING){
                    continue;
                }
                if(level.stageType == StageType.MAIN_STORY){
                    num++;
                    continue;
                }
                if(level.isInTimeRange()){
                    num++;
                    continue;
                }
            }
            if(num <= 0){
                flag = false;
            }
        }
        this.gameObject.SetActive(flag);
    }

    [ContextMenu("Go Arthur Event")]
    private void OnClick()
    {
        // clickFlag is cleared only in OnEnable. After one click, later clicks do nothing until
        // the object is enabled again, even when eventArthur was null.
        if (!this.clickFlag)
        {
            this.clickFlag = true;
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
            MirrorArthur eventArthur = MenuSceneSingleton<WorldMapController>.GetInstance().eventArthur;
            if (eventArthur != null)
            {
                eventArthur.zoneID = zoneID;
                MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId = zoneID;
                MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(56);
            }
        }
    }
}
