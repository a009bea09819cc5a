/*
 * Drives a floor-selection screen that shows one zone's floors as a scrolling list beside a
 * preview of the chosen floor's monster. LoadZone fills the list through LoadFloors and picks the
 * first open floor. coLoadMonster then spawns that floor's monster under monsterHolder and renders
 * it through monsterCamera into a temporary render texture shown by uiMonster. MoveIn and MoveOut
 * run fade and slide coroutines, SelectStage rebuilds the list for another stage, and floor-info
 * show events swap the monster through coReloadMonster. floorID, monsterID and isFloorClear are
 * shared state written by several of these paths and read by the reveal animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using System.Globalization;

public class MirrorArthur : MonoBehaviour {
    [Header("Components")]
    public ArthurZone zone;
    public ArthurRing ring;
    public UIPanel ui;
    public UIPanel uiTop;
    public UIWidget uiViewer;
    public UITexture uiMonster;
    public UIScrollView viewer;
    public UITable table;
    public UIWidget clickArea;
    public UIScrollBar scroll;

    public FloorInfoRoot floorInfo;
    public UIWidget floorItem;
    public UISprite ItemTag;
    public UILabel ItemLabel;

    [Header("Monster")]
    public Camera monsterCamera;
    public GameObject monsterHolder;
    public GameObject monster;
    public int monsterID = 1;
    public TextAsset monsterJson;
    /// <summary>
    /// Per-monster local position and scale overrides filled in Start, looked up by coLoadMonster
    /// with monsterID.ToString() as the key; ids not present fall back to the prefab's own values.
    /// </summary>
    public Dictionary<string, Vector3> monsterPosition;
    public Dictionary<string, Vector3> monsterScale;
    public SkeletonAnimation monsterSkeleton;
    public RenderTexture monsterTexture;

    [Header("Floor")]
    public int zoneID = 4;
    public int stageID = 1;
    public int floorID = 1;
    /// <summary>
    /// Cleared when a load starts and set only at the end of coLoadMonster; coReloadMonster waits
    /// on it together with monster and monsterSkeleton.
    /// </summary>
    public bool isMonsterCreated = false;
    /// <summary>
    /// Buttons created by LoadFloors; coMoveIn and coSelectStage walk this list to fix label sizes
    /// and mask anchors once layout has run.
    /// </summary>
    List<NewFloorButton> _Floors = new List<NewFloorButton>();
    /// <summary>
    /// Clear state of the current floor: picks attack or idle_A and a white or black tint for the
    /// preview.
    /// </summary>
    public bool isFloorClear = false;

    /// <summary>
    /// Makes SelectStage ignore new picks until coSelectStage finishes and resets it.
    /// </summary>
    public bool isChangeStage = false;
    //-----
    public bool showInfo {
        get { return floorInfo.isShow; }
    }
    // Use this for initialization
    void Start() {

        // The show and hide events drive the viewer fades and monster swap handled at the end of
        // the class.
        floorInfo.onShow += FloorInfo_onShow;
        floorInfo.onHide += FloorInfo_onHide;
        floorInfo.delayOnFade = 0.2f;

        // 讀取怪獸內裝設置
        monsterPosition = new Dictionary<string, Vector3>();
        monsterScale = new Dictionary<string, Vector3>();
        if (monsterJson != null && !string.IsNullOrEmpty(monsterJson.text)) {
            var json = LitJson.JsonMapper.ToObject(monsterJson.text);
            for (int i = 0, max = json.Count; i < max; i ++) {
                string monsterName = json.GetKey(i);

                string p = (string)json[monsterName]["P"];
                string s = (string)json[monsterName]["S"];
                monsterPosition[monsterName] = Parse(p);
                monsterScale[monsterName] = Parse(s);
            }
        }
    }

    void Update() {
    }
    /// <summary>
    /// Strips surrounding parentheses, splits on commas and parses each part with the invariant
    /// culture, so "." is the decimal mark. Missing or unparsable parts become 0: "(1.5, 2, x)"
    /// gives (1.5, 2, 0), "(4)" gives (4, 0, 0), and null or empty gives Vector3.zero.
    /// </summary>
    Vector3 Parse(string s) {
        if (string.IsNullOrEmpty(s))
            return Vector3.zero;
        s = s.Trim(new char[] { '(', ')' });
        string[] st = s.Split(',');
        float x = 0;
        float y = 0;
        float z = 0;
        if (st.Length <= 0 || !float.TryParse(st[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
            x = 0;
        if (st.Length <= 1 || !float.TryParse(st[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            y = 0;
        if (st.Length <= 2 || !float.TryParse(st[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            z = 0;
        return new Vector3(x, y, z);
    }

    //== LoadMonster ==================
    [ContextMenu("Load Monster")]
    public void LoadMonster() {
        // Starts the load and returns at once; callers that need the result poll monster,
        // monsterSkeleton or isMonsterCreated.
        StartCoroutine(coLoadMonster());
    }
    IEnumerator coLoadMonster() {
        isMonsterCreated = false;
        // First readiness pass for this id; the branch below depends on whether the asset-bundle
        // loader still reports pending work afterwards.
        yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(monsterID, true, true));

        if (!ABLoader.GetInstance().IsAnythingNeedToLoad()) {
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(monsterID));
            while (true) {
                // Retries AddChildRect every frame until it returns an instance; until then the
                // coroutine keeps running and isMonsterCreated stays false.
                monster = GameTools.AddChildRect(monsterHolder, ResourcesManager.GetInstance().monsterPrefabDic[monsterID]);
                if (monster != null)
                    break;
                yield return null;
            }
        } else {
            // With loads still pending, a second readiness pass with id -1 runs before the prefab
            // is put into the dictionary.
            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(-1, false));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(monsterID));
            while (true) {
                monster = GameTools.AddChildRect(monsterHolder, ResourcesManager.GetInstance().monsterPrefabDic[monsterID]);
                if (monster != null)
                    break;
                yield return null;
            }
        }
        var prefabData = monster.GetComponent<MonsterPrefabData>();
        monsterSkeleton = prefabData.skeletonAnimation;
        if (monsterSkeleton != null) {
            // 設定位置
            string monsterPosKey = monsterID.ToString();
            // JSON overrides win; otherwise the prefab's battle-result pose and uniform scaling
            // are used, e.g. a scaling of 0.8 gives (0.8, 0.8, 0.8).
            if (monsterPosition.ContainsKey(monsterPosKey)) {
                monster.transform.localPosition = monsterPosition[monsterPosKey];
            } else {
                monster.transform.localPosition = prefabData.battleResultPos;
            }

            if (monsterScale.ContainsKey(monsterPosKey)) {
                monster.transform.localScale = monsterScale[monsterPosKey];
            } else {
                monster.transform.localScale = Vector3.one * prefabData.battleResultScaling;
            }

            // 設定Layer
            var renderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
            // Puts the skeleton's mesh back on the default sorting layer at order 0.
            renderer.sortingLayerName = "Default";
            renderer.sortingOrder = 0;

            // 設定動畫
            monsterSkeleton.transform.localScale = Vector3.one;
            monsterSkeleton.transform.localPosition = Vector3.zero;
            monsterSkeleton.timeScale = 1f;
            monsterSkeleton.AnimationName = "idle_A";
            monsterSkeleton.Reset();
            monsterSkeleton.enabled = false;

            // Every child goes onto the Live2D layer; monsterCamera's output becomes uiMonster's
            // texture.
            NGUITools.SetChildLayer(monster.transform, LayerMask.NameToLayer("Live2D"));
            // A 1024x1024 temporary texture that must be returned with ReleaseTemporary, as
            // UnloadMonster does; Save reads exactly this size.
            monsterTexture = RenderTexture.GetTemporary(1024, 1024, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
            monsterCamera.targetTexture = monsterTexture;
            uiMonster.mainTexture = monsterTexture;

            monsterCamera.enabled = true;
            uiMonster.gameObject.SetActive(true);

            // After the delay the skeleton is re-enabled on a single non-looping idle_A with
            // timeScale 0, frozen on that pose until coMoveIn or coReloadMonster sets timeScale to
            // 1.
            yield return new WaitForSeconds(0.15f);

            if (monsterSkeleton != null) {
                monsterSkeleton.enabled = true;
                monsterSkeleton.state.SetAnimation(0, "idle_A", false);
                monsterSkeleton.timeScale = 0;
            }
        }

        // Set whether or not a skeleton was found; waiters also check monsterSkeleton.
        isMonsterCreated = true;
    }
    [ContextMenu("Unload Monster")]
    void UnloadMonster() {
        // Reverses coLoadMonster: hides the preview, detaches and releases the texture, destroys
        // the instance and has ResourcesManager drop the prefab for the current monsterID, so
        // monsterID must still hold the id that was loaded.
        uiMonster.gameObject.SetActive(false);
        monsterCamera.enabled = false;
        monsterCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(monsterTexture);
        monsterTexture = null;

        Destroy(monster);
        monster = null;
        monsterSkeleton = null;

        ResourcesManager.GetInstance().SaftyCoroutine(ResourcesManager.GetInstance().UnLoadMonsterPrefabFromDic(monsterID));
        isMonsterCreated = false;
    }

    [ContextMenu("Save")]
    public void Save() {
        // Copies the active render texture into a 1024x1024 CPU texture and writes it as PNG to a
        // fixed folder, named by monsterID padded to three digits, e.g. 7 becomes 007.png.
        // RenderTexture.active is left pointing at monsterTexture.
        var texture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
        RenderTexture.active = monsterTexture;
        texture.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        texture.Apply();

        var bytes = texture.EncodeToPNG();
        File.WriteAllBytes(string.Format("C:\\Users\\devuser\\Pictures\\Live2D\\{0}.png", monsterID.ToString("000")), bytes);
    }

    [ContextMenu("Go")]
    public void Seria() {
        StartCoroutine(OneByOne());
    }
    public IEnumerator OneByOne() {
        // Steps monsterID from 300 through 369, 70 ids, starting each load and waiting until a
        // monster and skeleton exist, plus 0.3 s, before the next.
        for (int i = 300; i < 370; i++) {
            monsterID = i;
            LoadMonster();
            while (monster == null || monsterSkeleton == null) {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    [ContextMenu("Save Position")]
    public void SavePosition() {
        // Rounds each child of monsterHolder with Fit, then writes one JSON object keyed by child
        // name with "P", "R" and "S" vector strings, printing it and saving it to monpos.txt in
        // the working directory. Start reads back only "P" and "S", and coLoadMonster matches keys
        // to the monster id string, so children must be named by id.
        int childCount = monsterHolder.transform.childCount;
        Dictionary<string, Dictionary<string, Vector3>> sheetDic = new Dictionary<string, Dictionary<string, Vector3>>();

        StringBuilder sb = new StringBuilder();
        LitJson.JsonWriter writer = new LitJson.JsonWriter(sb);
        writer.WriteObjectStart();
        for (int i = 0; i < childCount; ++i) {
            var trans = monsterHolder.transform.GetChild(i);
            Fit(trans);
            writer.WritePropertyName(trans.name);
            writer.WriteObjectStart();
            writer.WritePropertyName("P");
            writer.Write(trans.localPosition.ToString());
            writer.WritePropertyName("R");
            writer.Write(trans.localRotation.eulerAngles.ToString());
            writer.WritePropertyName("S");
            writer.Write(trans.localScale.ToString());
            writer.WriteObjectEnd();
        }
        writer.WriteObjectEnd();
        print(sb.ToString());
        File.WriteAllText("monpos.txt", sb.ToString());
    }

    public void Fit(Transform trans) {
        // Rounds position, Euler rotation and scale to whole numbers in place, e.g. position
        // (12.6, -3.2, 0) becomes (13, -3, 0) and a scale of 1.4 becomes 1.
        var pos = trans.localPosition;
        var euler = trans.localRotation.eulerAngles;
        var scale = trans.localScale;

        trans.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        trans.localRotation = Quaternion.Euler(new Vector3(Mathf.Round(euler.x), Mathf.Round(euler.y), Mathf.Round(euler.z)));
        trans.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), Mathf.Round(scale.z));
    }

    public void MoveIn() {
        // Stops this component's coroutines and its EasyCoroutine work first so an entrance, exit
        // or stage change already running cannot interleave with the new entrance.
        StopAllCoroutines();
        EasyCoroutine.StopAllCoroutine(gameObject, true);
        LoadZone();
        StartCoroutine(coMoveIn());
    }
    public void MoveOut() {
        // Same stop as MoveIn, so an unfinished entrance cannot keep animating during the exit.
        StopAllCoroutines();
        EasyCoroutine.StopAllCoroutine(gameObject, true);
        StartCoroutine(coMoveOut());
    }
    [ContextMenu("Load Zone")]
    public void LoadZone() {
        // Applies the zone data, enables the ring only when the zone has stages, and builds the
        // list for the zone's current stage. It then scans stages in order for the first open
        // floor and loads its monster, which FindFristFloor has already made current. The preview
        // starts as transparent black so coMoveIn can fade it in; with no open floor nothing is
        // loaded.
        var zoneData = YPData.floors.zoneList[zoneID];
        zone.Set(zoneData);
        ring.enabled = zone.stages.Length > 0;

        stageID = zone.stageID;
        LoadFloors();

        foreach (var stage in zone.floors) {
            var floor = FindFristFloor(stage.floorList);
            if (floor != null) {
                floorID = floor.floorId;
                monsterID = floor.monsterIconId;
                isFloorClear = floor.isClear;
                LoadMonster();
                uiMonster.color = new Color32(0, 0, 0, 0);
                break;
            }
        }
    }
    [ContextMenu("Load Floors")]
    public void LoadFloors() {
        // Sorts a copy of the stage's floors by DisplayOrder from high to low (orders 1, 3, 2
        // become 3, 2, 1) and adds a button under the scroll view for each floor that passes the
        // filters. Buttons are appended to _Floors; the table positions them later.
        var data = YPData.floors.GetFloorData(zoneID, stageID, 0);
        var monsData = data.zoneLevelData;
        List<FloorData> fs = new List<FloorData>(monsData.floorList);
        fs.Sort(delegate (FloorData x, FloorData y) {
            return y.DisplayOrder.CompareTo(x.DisplayOrder);
        });
        data = fs[0];
        monsData = data.zoneLevelData;

        for (int i = 0; i < fs.Count; ++i) {
            var floorData = fs[i];
            var monsFloor = floorData.zoneLevelData;
            // Skips floors with no type, hidden floors and floors outside their time window.
            if (monsFloor.stageType == StageType.None || monsFloor.stageType == StageType.HIDDEN || !fs[i].isInTimeRange()) {
                continue;
            }
            // In zone 1 before passStart is set, weekly, biweekly, challenge and one-off floors
            // stay off the list.
            if (MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId == 1 &&
                !MenuSceneSingleton<WorldMapController>.GetInstance().passStart &&
                (monsFloor.stageType == StageType.WEEKLY || monsFloor.stageType == StageType.BIWEEKLY || monsFloor.stageType == StageType.CHALLENGE || monsFloor.stageType == StageType.ONE_OFF)) {
                continue;
            }
            // Only enabled, unlocked floors get a button; it is stretched to the viewer's width,
            // inset 15 units on the left and 25 on the right.
            if (floorData.isEnable && !floorData.isLock) {
                GameObject obj = NGUITools.AddChild(viewer.gameObject, MenuSceneSingleton<WorldMapController>.GetInstance().newFloorBtnPrefab);
                NewFloorButton script = obj.GetComponent<NewFloorButton>();
                script.floorInfo = floorInfo;
                script.Init(fs[i], monsFloor);

                script.mainSprite.leftAnchor.target = viewer.transform;
                script.mainSprite.leftAnchor.Set(0, 15);
                script.mainSprite.rightAnchor.target = viewer.transform;
                script.mainSprite.rightAnchor.Set(1, -25);

                // Uncleared floors show their monster icon as a black silhouette.
                if (!fs[i].isClear) {
                    script.monsterIcon.color = Color.black;
                }

                script.GetComponent<UIDragScrollView>().scrollView = viewer;
                _Floors.Add(script);
            }
        }
    }

    IEnumerator coMoveIn() {
        // Hides every part, waits a frame for layout, fixes the buttons, waits for the FLOOR_MAP
        // state, then fades in the top bar and ring, slides the list up and finally reveals the
        // monster.
        ui.alpha = 0;
        uiTop.alpha = 0;
        uiViewer.alpha = 0;
        uiMonster.alpha = 0;
        zone.ring.alpha = 0;
        floorItem.alpha = 0;
        yield return new WaitForEndOfFrame();

        // 修正Label渲染出現問題
        foreach (var item in _Floors) {
            if (item != null) {
                item.floorNameLabel.ProcessText();
                item.floorNameLabel.UpdateAnchors();
                item.floorNameLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

                UISprite mask = item.btnMask.GetComponent<UISprite>();
                mask.SetAnchor(item.mainSprite.transform);
                mask.leftAnchor.Set(0, 0);
                mask.rightAnchor.Set(1, 0);
                mask.bottomAnchor.Set(0, 0);
                mask.topAnchor.Set(1, 0);
            }
        }
        var menu = MenuSceneSingleton<MenuController>.GetInstance();
        // Nothing else appears until the menu controller reports the floor map state, however long
        // that takes.
        while (menu.currrentState != MenuController.State.FLOOR_MAP) {
            yield return new WaitForEndOfFrame();
        }
        // Clicks are blocked while the panel, scroll bar and table are laid out again.
        clickArea.gameObject.SetActive(false);
        viewer.panel.UpdateAnchors();
        viewer.verticalScrollBar.backgroundWidget.UpdateAnchors();
        viewer.verticalScrollBar.foregroundWidget.UpdateAnchors();
        table.Reposition();
        table.repositionNow = true;
        viewer.verticalScrollBar.value = 0;
        yield return new WaitForEndOfFrame();
        viewer.verticalScrollBar.value = 0.01f;
        yield return new WaitForEndOfFrame();
        clickArea.gameObject.SetActive(true);
        viewer.verticalScrollBar.value = 0;
        scroll.value = 0;

        ui.alpha = 1;
        EasyTimer.External(uiTop.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
            uiTop.alpha = caller.percentage;
            zone.ring.alpha = caller.percentage;
        }).Call();

        yield return new WaitForSeconds(0.1f);

        // Anchors go to per-frame updates once the entrance is under way; coMoveOut and
        // coSelectStage set them back to OnStart before moving the viewer by hand, as NGUI would
        // otherwise re-apply the anchors every frame over the manual position.
        uiViewer.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        floorInfo.frame.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        floorItem.alpha = 1;
        floorItem.UpdateAnchors();
        // The floor item starts 100 units below its anchored spot and rises into place over 0.2 s
        // while the viewer fades in.
        Vector3 pt = floorItem.transform.localPosition;
        Vector3 pf = pt + new Vector3(0, -100, 0);
        floorItem.transform.localPosition = pf;
        EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
            uiViewer.alpha = caller.percentage;
            floorItem.transform.localPosition = Vector3.Lerp(pf, pt, caller.percentage);
        }).Call();

        yield return new WaitForSeconds(0.1f);
        // Waits for the load started in LoadZone.
        while (monster == null || monsterSkeleton == null) {
            yield return new WaitForEndOfFrame();
        }
        monsterSkeleton.enabled = true;

        // Cleared floors play attack once; others play one idle_A pass.
        if (isFloorClear) {
            monsterSkeleton.state.SetAnimation(0, "attack", false);
        } else {
            monsterSkeleton.state.SetAnimation(0, "idle_A", false);
        }
        monsterSkeleton.timeScale = 1;
        uiMonster.UpdateAnchors();

        // The preview slides to x = -128 and fades from transparent black to white when cleared,
        // or to opaque black, a silhouette, when not.
        Vector3 posFrom = uiMonster.transform.localPosition;
        Vector3 posTo = new Vector3(-128, posFrom.y);
        Color transBlack = new Color32(0, 0, 0, 0);
        Color colorTo = isFloorClear ? Color.white : Color.black;
        EasyTimer.External(uiMonster.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
            uiMonster.transform.localPosition = Vector3.Lerp(posFrom, posTo, caller.percentage);
            uiMonster.color = Color.Lerp(transBlack, colorTo, caller.percentage);
        }).Call();

        // 怪物掉落只會播一次
        if (isFloorClear) {
            // Loops until the skeleton's AnimationName reads null, then switches to a looping
            // idle_A.
            while (monsterSkeleton != null && monsterSkeleton.AnimationName != null) {
                yield return new WaitForEndOfFrame();
            }
            if (monsterSkeleton != null) {
                monsterSkeleton.state.SetAnimation(0, "idle_A", true);
            }
        }
    }
    IEnumerator coMoveOut() {
        // Fades the top bar and viewer together, then the monster from its current colour. percent
        // = 1 - alpha starts a half-visible monster half-way: alpha 0.5 gives percent 0.5 and a
        // wait of 0.2 × 0.5 = 0.1 s. Then it unloads the monster, destroys the list buttons and
        // resets the zone.
        if (floorInfo != null) {
            uiViewer.updateAnchors = UIRect.AnchorUpdate.OnStart;
            floorInfo.frame.updateAnchors = UIRect.AnchorUpdate.OnStart;
            EasyTimer.External(uiTop.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiTop.alpha = 1 - caller.percentage;
            }).Call();
            EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiViewer.alpha = 1 - caller.percentage;
            }).Call();

            yield return new WaitForSeconds(0.1f);

            Color transBlack = new Color32(0, 0, 0, 0);
            Color colorFrom = uiMonster.color;
            float percent = 1 - colorFrom.a;
            EasyTimer.External(uiMonster.gameObject).SetDuration(0.2f).SetPercent(percent).SetOnProcess(delegate (EasyTimer caller) {
                uiMonster.alpha = 1 - caller.percentage;
                uiMonster.color = Color.Lerp(colorFrom, transBlack, caller.percentage);
            }).Call();

            yield return new WaitForSeconds(0.2f * (1 - percent));

            ui.alpha = 0;
            UnloadMonster();
            NGUITools.DestroyChildren(viewer.transform);
            zone.Reset();
        }
    }
    public void SelectStage(ArthurStage stage) {
        // Acts only when no change is running, the stage differs from the current one and it has
        // an open floor; FindFristFloor also updates floorID and isFloorClear. Running coroutines
        // stop, then the list rebuild and the monster swap run side by side.
        if (!isChangeStage && stage != null && stage.data.zoneLevelId != stageID) {
            var floor = FindFristFloor(stage.data.floorList);
            if (floor != null) {
                isChangeStage = true;
                stageID = stage.data.zoneLevelId;
                StopAllCoroutines();
                StartCoroutine(coSelectStage(stage));
                StartCoroutine(coReloadMonster(floor));
            }
        }
    }
    public FloorData FindFristFloor(List<FloorData> list) {
        // Returns the first non-null floor in list order that is enabled, unlocked and in its time
        // window, or null. It also writes that floor's id and clear state into floorID and
        // isFloorClear, which later reveals read.
        FloorData floor = null;
        foreach (var item in list) {
            if (item != null) {
                if (item.isEnable && !item.isLock && item.isInTimeRange()) {
                    floorID = item.floorId;
                    isFloorClear = item.isClear;
                    floor = item;
                    break;
                }
            }
        }

        return floor;
    }
    IEnumerator coSelectStage(ArthurStage stage) {
        // Slides the viewer 100 units right while fading it out, rebuilds the list for the new
        // stageID with the same button fixes as coMoveIn, then slides and fades it back.
        // isChangeStage clears only at the very end, so picks are refused for the whole 0.4 s plus
        // the layout frames.
        if (stage != null) {

            Vector3 from = uiViewer.transform.localPosition;
            Vector3 to = from + new Vector3(100.0f, 0);
            uiViewer.updateAnchors = UIRect.AnchorUpdate.OnStart;
            EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiViewer.transform.localPosition = Vector3.Lerp(from, to, caller.percentage);
                uiViewer.alpha = 1 - caller.percentage;
            }).Call();

            yield return new WaitForSeconds(0.2f);
            viewer.verticalScrollBar.value = 0;
            yield return new WaitForEndOfFrame();
            // Unity destroys objects at frame end, so the following frame wait lets the table lay
            // out without the old buttons.
            NGUITools.DestroyChildren(viewer.transform);
            yield return new WaitForEndOfFrame();
            clickArea.gameObject.SetActive(false);
            table.Reposition();
            viewer.panel.UpdateAnchors();
            viewer.verticalScrollBar.backgroundWidget.UpdateAnchors();
            viewer.verticalScrollBar.foregroundWidget.UpdateAnchors();
            viewer.verticalScrollBar.value = 0;
            yield return new WaitForEndOfFrame();
            LoadFloors();
            viewer.verticalScrollBar.value = 0;
            yield return new WaitForEndOfFrame();
            viewer.verticalScrollBar.value = 0;

            foreach (var item in _Floors) {
                if (item != null) {
                    item.floorNameLabel.ProcessText();
                    item.floorNameLabel.UpdateAnchors();
                    item.floorNameLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

                    UISprite mask = item.btnMask.GetComponent<UISprite>();
                    mask.SetAnchor(item.mainSprite.transform);
                    mask.leftAnchor.Set(0, 0);
                    mask.rightAnchor.Set(1, 0);
                    mask.bottomAnchor.Set(0, 0);
                    mask.topAnchor.Set(1, 0);
                }
            }
            table.Reposition();
            table.repositionNow = true;
            scroll.value = 0;
            yield return new WaitForEndOfFrame();
            scroll.value = 0.01f;
            yield return new WaitForEndOfFrame();
            scroll.value = 0;

            clickArea.gameObject.SetActive(true);

            EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiViewer.transform.localPosition = Vector3.Lerp(to, from, caller.percentage);
                uiViewer.alpha = caller.percentage;
            }).Call();

            yield return new WaitForSeconds(0.2f);
            uiViewer.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
            isChangeStage = false;
        }
    }
    IEnumerator coReloadMonster(FloorData floor) {
        // Runs only when the floor's monster differs from the current one. It fades out from the
        // current colour, starting part-way by 1 - alpha, unloads, waits a frame, loads the new id
        // and waits for the load, then plays the same reveal as coMoveIn.
        if (floor != null) {
            int nextMonster = floor.monsterIconId;
            if (nextMonster != monsterID) {

                Color transBlack = new Color32(0, 0, 0, 0);
                Color colorTo = uiMonster.color;
                float percent = 1 - colorTo.a;
                yield return EasyTimer.External(uiMonster.gameObject).SetDuration(0.2f).SetPercent(percent).SetOnProcess(delegate (EasyTimer caller) {
                    uiMonster.color = Color.Lerp(colorTo, transBlack, caller.percentage);
                }).Call();

                yield return new WaitForSeconds(0.1f);

                // Unload runs while monsterID still holds the old id, so the old prefab is the one
                // released.
                UnloadMonster();
                yield return 0;
                monsterID = nextMonster;
                LoadMonster();

                while (!isMonsterCreated || monster == null || monsterSkeleton == null) {
                    yield return new WaitForEndOfFrame();
                }
                monsterSkeleton.enabled = true;
                if (isFloorClear) {
                    monsterSkeleton.state.SetAnimation(0, "attack", false);
                } else {
                    monsterSkeleton.state.SetAnimation(0, "idle_A", false);
                }
                monsterSkeleton.timeScale = 1;
                uiMonster.UpdateAnchors();

                colorTo = isFloorClear ? Color.white : Color.black;
                Vector3 posFrom = uiMonster.transform.localPosition;
                Vector3 posTo = new Vector3(-128, posFrom.y);
                EasyTimer.External(uiMonster.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                    uiMonster.transform.localPosition = Vector3.Lerp(posFrom, posTo, caller.percentage);
                    uiMonster.color = Color.Lerp(transBlack, colorTo, caller.percentage);
                }).Call();

                // 怪物掉落只會播一次
                if (isFloorClear) {
                    while (monsterSkeleton != null && monsterSkeleton.AnimationName != null) {
                        yield return new WaitForEndOfFrame();
                    }
                    if (monsterSkeleton != null) {
                        monsterSkeleton.state.SetAnimation(0, "idle_A", true);
                    }
                }
            }
        }
    }

    void FloorInfo_onShow(object sender, EventArgs e) {
        // When the info panel opens, the list fades out, the panel's floor becomes current, and
        // the preview is swapped if that floor shows another monster.
        if (floorInfo != null) {
            uiViewer.alpha = 1;
            EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiViewer.alpha = 1 - caller.percentage;
            }).Call();
            floorInfo.delayOnFade = 0.2f;

            var floor = floorInfo.floorData;
            floorID = floor.floorId;
            isFloorClear = floor.isClear;

            if (floor.monsterIconId != monsterID) {
                StartCoroutine(coReloadMonster(floorInfo.floorData));
            }
        }
    }

    void FloorInfo_onHide(object sender, EventArgs e) {
        // When the panel closes without entering the floor, the list fades back in and the table
        // repositions once the fade ends.
        if (floorInfo != null && !floorInfo.enterFloor) {
            uiViewer.alpha = 0;
            EasyTimer.External(uiViewer.gameObject).SetDuration(0.2f).SetOnProcess(delegate (EasyTimer caller) {
                uiViewer.alpha = caller.percentage;
            }).SetOnFinish(delegate () {
                table.Reposition();
            }).Call();
        }
    }
}
