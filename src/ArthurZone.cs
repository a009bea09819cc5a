/*
 * Builds the mirror's stage tiles for one zone, places them in eight ring slots 45 degrees apart,
 * and rotates the ring to the chosen tile. Set filters and sorts the levels and makes one tile per
 * level. SetRing parents a tile into a slot. SelectStage eases the ring to the chosen slot and
 * tells the parent MirrorArthur. With more than eight levels the slots act as a window over the
 * list: tiles not in a slot wait under hiddenRing, and SelectStage refills the slots around the
 * new selection.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ArthurZone : MonoBehaviour
{
    #region variables

    [Header("Prefabs")]
    public GameObject pfStage;                      // 魔境阶段预制

    [Header("Component")]
    public MirrorArthur arthur;                     // 魔境

    public UIWidget ring;                           // 魔境齿轮

    public Transform hiddenRing;                    // 隐藏外圈

    public Transform[] showRing;                    // 可视外圈

    public ArthurStage[] stages;                    // 全部阶段

    [Header("Stage")]
    public int stageID = 0;                         // 起始阶段ID

    public int selected = 0;                        // 选中阶段

    public bool isRotate;                           // 旋转开关

    public List<ZoneLevelData> floors;              // 全部楼层

    public bool moreThan8;                          // 是否大于8个楼层
    #endregion

    #region methods
    public void Reset()
    {
        this.stageID = 0;
        this.selected = 0;
        this.isRotate = false;
        this.moreThan8 = false;
        for(int i=0; i<this.stages.Length; i++)
        {
            UnityEngine.Object.Destroy(this.stages[i].gameObject);
        }
        this.stages = new ArthurStage[0];
        this.floors.Clear();
    }

    public void Set(ZoneData zoneData)
    {
        this.floors = new List<ZoneLevelData>();
        if(zoneData != null){
            for(int i=0; i<zoneData.levelList.Count; i++){
                ZoneLevelData level = zoneData.levelList[i];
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
                    this.floors.Add(level);
                    continue;
                }
                if(level.isInTimeRange()){
                    this.floors.Add(level);
                    continue;
                }
            }
        }
        // List.Sort is not stable, so levels with equal displayOrder may come out in either order.
        this.floors.Sort((x, y) => { return x.displayOrder.CompareTo(y.displayOrder); });
        int floorNum = this.floors.Count;
        this.moreThan8 = floorNum > 8;
        this.stages = new ArthurStage[floorNum];
        if(floorNum > 0){
            ExtendTransform.SetActive(this.ring.transform, true);
            if(this.moreThan8)
            {
                // All tiles start under hiddenRing. Slots 0-4 then take the first five levels and
                // slots 5-7 take the last three, so the list wraps around slot 0. For example,
                // with 10 levels, slots 0..7 hold levels 0, 1, 2, 3, 4, 7, 8 and 9.
                for(int i=0; i<floorNum; i++)
                {
                    GameObject pf = GameObject.Instantiate(this.pfStage);
                    pf.name = "ring" + i;
                    pf.transform.SetParent(this.hiddenRing);
                    ArthurStage stage = pf.GetComponent<ArthurStage>();
                    stage.Set(this.floors[i]);
                    stage.arthur = this.arthur;
                    stage.Select(false);
                    stage.listIndex = i;
                    this.stages[i] = stage;
                }
                this.SetRing(0, this.stages[0]);
                this.SetRing(1, this.stages[1]);
                this.SetRing(2, this.stages[2]);
                this.SetRing(3, this.stages[3]);
                this.SetRing(4, this.stages[4]);
                this.SetRing(5, this.stages[floorNum - 3]);
                this.SetRing(6, this.stages[floorNum - 2]);
                this.SetRing(7, this.stages[floorNum - 1]);
                // SetRing deselects each tile it places, so the first tile is highlighted only
                // after all slots are filled.
                this.stages[0].Select(true);
            }
            else
            {
                // Levels spread out on both sides of slot 0: level 2 goes to slot 7, level 3 to
                // slot 2, and so on. For example, 3 levels use slots 0, 1 and 7.
                int[] ringConvert = new int[]{ 0, 1, 7, 2, 6, 3, 5, 4 };
                for(int i=0; i<floorNum; i++)
                {
                    GameObject pf = GameObject.Instantiate(this.pfStage);
                    pf.name = "ring" + i;
                    ArthurStage stage = pf.GetComponent<ArthurStage>();
                    stage.Set(this.floors[i]);
                    stage.arthur = this.arthur;
                    stage.Select(i == 0);
                    stage.listIndex = i;
                    this.stages[i] = stage;
                    this.SetRing(ringConvert[i], stage);
                }
                // This is needed because SetRing cleared the highlight that Select(i == 0) set.
                this.stages[0].Select(true);
            }
            this.stageID = floors[0].zoneLevelId;
        }
        // The rotation returns to identity, the angle SelectStage uses for slot 0, even when no
        // levels were found.
        this.ring.transform.localRotation = Quaternion.identity;
    }

    public void SelectStage(ArthurStage stage)
    {
        // The call is ignored while a rotation is running and when the tile already sits in the
        // selected slot.
        if(!this.isRotate && this.ring != null && stage != null && this.selected != stage.ringIndex)
        {
            for(int i=0; i<this.stages.Length; i++)
            {
                this.stages[i].Select(false);
            }
        
            if (this.moreThan8)
            {
                int num = stage.ringIndex;
                int num2 = stage.listIndex;
                int num3 = this.floors.Count;
                // Choosing the slot two ahead refills the two slots beyond it with the next
                // levels, wrapping by the level count. Choosing the slot two back refills the two
                // slots behind it. For example, with 10 levels at slot 0, choosing slot 2 puts
                // levels 3 and 4 into slots 3 and 4.
                if ((this.selected + 2) % 8 == num)
                {
                    this.SetRing((num + 1) % 8, this.stages[(num2 + 1) % num3]);
                    this.SetRing((num + 2) % 8, this.stages[(num2 + 2) % num3]);
                }
                else if ((this.selected + 6) % 8 == num)
                {
                    this.SetRing((8 + num - 1) % 8, this.stages[(num3 + num2 - 1) % num3]);
                    this.SetRing((8 + num - 2) % 8, this.stages[(num3 + num2 - 2) % num3]);
                }
            }
            this.selected = stage.ringIndex;
            float t = 0f;
            // Slot k is turned by -45·k degrees, written within -135..180: slot 1 gives -45 and
            // slot 4 gives 180.
            switch (this.selected)
            {
                case 0:
                    t = 0f;
                    break;
                case 1:
                    t = -45f;
                    break;
                case 2:
                    t = -90f;
                    break;
                case 3:
                    t = -135f;
                    break;
                case 4:
                    t = 180f;
                    break;
                case 5:
                    t = 135f;
                    break;
                case 6:
                    t = 90f;
                    break;
                case 7:
                    t = 45f;
                    break;
            }
            Quaternion from = this.ring.transform.localRotation;
            Quaternion to = Quaternion.AngleAxis(t, Vector3.forward);
            // Eases from the current rotation to the target over 0.15 seconds. isRotate blocks
            // further selection until the finish callback clears it.
            EasyTimer.External(ring.gameObject, false).SetDuration(0.15f)
                .SetOnProcess((EasyTimer caller) => { 
                    this.ring.transform.localRotation = Quaternion.Lerp(from, to, caller.percentage);
                })
                .SetOnFinish(() => {
                    this.isRotate = false;
                    if (this.moreThan8)
                    {
                        int num = stage.ringIndex;
                        int num2 = stage.listIndex;
                        int num3 = this.floors.Count;
                        // After the turn, the three slots on the far side are refilled. Slots +3
                        // and +4 take the next levels, and slot +5 takes the level three before.
                        // For example, with 10 levels and level 1 in slot 1, slots 4, 5 and 6
                        // receive levels 4, 5 and 8.
                        this.SetRing((num + 3) % 8, this.stages[(num2 + 3) % num3]);
                        this.SetRing((num + 4) % 8, this.stages[(num2 + 4) % num3]);
                        this.SetRing((num + 5) % 8, this.stages[(num3 + num2 - 3) % num3]);
                    }
                    // The highlight is applied last because each SetRing call above deselects its
                    // tile.
                    stage.Select(true);
                })
                .Call();
            this.isRotate = true;
            MirrorArthur parentOf = base.GetComponentInParent<MirrorArthur>();
            if (parentOf != null)
            {
                parentOf.SelectStage(stage);
            }
        }
    }

    public void SetRing(int idx, ArthurStage stage)
    {
        if (idx >= 0 && idx < this.showRing.Length && stage != null)
        {
            Transform targetRing = this.showRing[idx];
            // The slot's current occupant is moved to hiddenRing. In the usual case of one tile
            // per slot, this leaves only the new tile in the slot.
            for (int i = 0; i < targetRing.childCount; i++)
            {
                targetRing.GetChild(i).SetParent(this.hiddenRing);
            }
            // Reparenting also takes the tile out of any slot it held before. The local transform
            // is reset so the tile sits at the slot's origin.
            stage.transform.SetParent(targetRing);
            stage.transform.localPosition = Vector3.zero;
            stage.transform.localScale = Vector3.one;
            stage.transform.localRotation = Quaternion.identity;
            stage.gameObject.SetActive(true);
            stage.ringIndex = idx;
            stage.Select(false);
        }
    }
    #endregion
}
