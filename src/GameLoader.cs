/*
 * Carries the game into battle once the loading scene is up. It frees memory and logs the floor;
 * on a restore, it first rebuilds cards, floor, team and battle statistics from saved data. It
 * then preloads the battle's asset bundles and music, loads the battle scenes additively, and
 * polls until every registered stage controller reports it is initialised. Finally the battle
 * controller's OnEnter runs and the loader destroys both cameras and itself, which clears the
 * static instance. Each stage is a coroutine awaited in order, so later stages can rely on data
 * loaded by earlier ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameLoader : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetInstance returns null once loading has
    /// finished.
    /// </summary>
    private static GameLoader _instance;

    /// <summary>
    /// Starts empty in Start; WaitForReady waits on whatever controllers have been added to it.
    /// </summary>
    public List<IStageController> stageControllers;

    public Camera orthCam;
   
    public Camera cam;

    public bool isRestoreFlow;

    public static GameLoader GetInstance() {
        return _instance;
    }

    void Awake() {
        _instance = this;
    }

    // Use this for initialization
    void Start () {
        // Unused assets are released, and the collector runs twice around the finalizer wait so
        // objects freed by finalizers are reclaimed in the second pass.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Watchdog.Log("<color=#00ff00ff>------- End LoadLevel('LoadingScene') -------</color>");

        YPData.gameState = GameState.Battling;

        Watchdog.SetTimer("LogManager");
        LogManager.SaveReportLog();
        Debug.Log( "LogManager EnterFloorSaveTime: " + Watchdog.ReadTimer("LogManager") + " ms ***");

        stageControllers = new List<IStageController>();

        // Read once here; both the logging below and _LoadGameData branch on this copy.
        isRestoreFlow = Restore.GetInstance().isRunRestore;

        if (isRestoreFlow == false) {
            if (YPData.curFloorData != null) {
                LogManager.Log(LogChannel.Report,
                    string.Format( "[Battle] Enter Floor, Floor ID = {0}, Scene ID = {1}, Number of Wave = {2}, Fever Mode = {3}, Fever Bonus = {4}, Normal BGM = {5}, Boss BGM = {6}",
                        YPData.curFloorData.floorId, YPData.curFloorData.battleData.SceneId, YPData.curFloorData.battleData.WaveDataList.Count, 
                        YPData.curFloorData.battleData.FeverMode, YPData.curFloorData.battleData.FeverBonus,
                        YPData.curFloorData.battleData.BgmName, YPData.curFloorData.battleData.BossBgmName ) );
            }
        } else {
            LogManager.Log(LogChannel.Report, "[Battle] Restore" );

            YPData.LoadData();
        }

        Watchdog.Log("<color=#8181FEff>loading.scene load ends: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        // LoadFinish runs only after every loading stage has completed.
        StartCoroutine(_LoadGameData(LoadFinish));
    }

    void LoadFinish () {
        // Destroying this object triggers OnDestroy, which resets the static instance.
        BaseSingleton<BattleController>.GetInstance().OnEnter();

        if (cam != null) {
            Destroy(cam.gameObject);
        }
        if (orthCam != null) {
            Destroy(orthCam.gameObject);
        }
        Destroy(this.gameObject);
    }

    IEnumerator _LoadGameData (System.Action action = null) {
        Watchdog.SetTimer("Restore._LoadGameData");

        // Restore
        if (isRestoreFlow == true) {
            LogManager.Log(LogChannel.Report, "LoadCard");

            // The flag is raised before loading and polled below, so the coroutine holds until it
            // is cleared elsewhere, after MonsterDB's loading flag has dropped.
            Restore.GetInstance().isCardLoading = true;

            yield return StartCoroutine(YPData.userData.LoadCard("aa#an#"));

            // card load      
            while (MonsterDB.isLoadingData == true) {
                yield return CoroutineReturnHelper.shortWaitEF;
            }

            while (Restore.GetInstance().isCardLoading == true) {
                yield return CoroutineReturnHelper.shortWaitEF;
            }

            Debug.Log("LoadCard: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***");

            // floorData load
            YPData.curFloorData = new FloorData();
            YPData.curFloorData.LoadData("ce#");

            Debug.Log("curFloorData: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            // Yielding a plain value waits one frame before the team is rebuilt.
            yield return 1;

            // team load
            Dictionary<int, TeammateData> cTeamData = new Dictionary<int, TeammateData>();
            string sTeamCard = Restore.GetInstance().LoadData<string>("Parse5", "ci#", string.Empty);

            // load card from cache
            YPData.userData.LoadTeamToCache("ci#na#");
            // Each entry holds member type, team index and current skill CD, in that order; fields
            // (1, 3, 2) give type 1 in team slot 3 with CD 2. The card is read from the cache by
            // entry position i, not by team index, and an empty string leaves the team empty.
            if (sTeamCard != string.Empty) {
                string[] ss = sTeamCard.Split(Restore.MONSTER_SEPARATOR);
                int length = ss.Length;
                for (int i = 0; i < length; i++) {
                    string[] cards = ss[i].Split(Restore.SHARP_SEPARATOR);
                    int teamIndex = int.Parse(cards[1]);
                    Card teamCard = new Card();
                    teamCard.LoadData("Parse3", "ci#na#", i);

                    TeammateData teammate = new TeammateData(teamCard, (TeamMemberType)int.Parse(cards[0]), teamIndex);
                    teammate.CurrentSkillCD = int.Parse(cards[2]);
                
                    // Dictionary.Add throws on a repeated key, so each entry needs a distinct team
                    // index.
                    cTeamData.Add(teammate.TeamIndex, teammate);

                    // assume that index 5 have someone help
                    if (i == 5) {
                        YPData.curFriendData.friendCard = teamCard;
                    }
                }
            }

            Debug.Log("sTeamCard: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***</color>");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            // The rebuilt team replaces the current one before _LoadAssetBundle reads it for icon
            // atlases.
            YPData.curTeamData = cTeamData;

            BattleStatController.LoadBattleStat("cw#");

            BattleStatController.LoadBattleTurnStat("cp#");

            Debug.Log("LoadBattleTurnStat: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***</color>");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            BattleStatController.LoadBattleWaveStat("cq#");

            Debug.Log("LoadBattleWaveStat: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***</color>");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            BattleStatController.LoadDamageRecord("cr#");

            Debug.Log("LoadDamageRecord: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***</color>");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            BattleStatController.LoadTeamStat("caf#");
            BattleStatController.LoadKilledMonster("cz#");

            Debug.Log("LoadKilledMonster: " + Watchdog.ReadTimer("Restore._LoadGameData") + " ms ***</color>");
            Watchdog.ReadTimer("Restore._LoadGameData", 0);

            yield return 1;
        }

        Watchdog.ReadTimer("Restore._LoadGameData", 0);

        Watchdog.Log("<color=#8181FEff>end of restore: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        DebugConsole.startLogTime = Watchdog.ReadTimer("GoToBattle");
        DebugConsole.startLogTime2 = Watchdog.ReadTimer("GoToResult");

        // Asset bundles, scenes and readiness run strictly in order, each followed by one extra
        // frame.
        yield return StartCoroutine(_LoadAssetBundle());
        yield return 1;
        Watchdog.Log("<color=#8181FEff>end of _LoadAssetBundle(): " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");


        yield return StartCoroutine(LoadScenes());
        yield return 1;
        Watchdog.Log("<color=#8181FEff>end of LoadScenes(): " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        yield return StartCoroutine(WaitForReady());
        yield return 1;
        Watchdog.Log("<color=#8181FEff>end of WaitForReady(): " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        if (action != null) {
            action();
        }
        Watchdog.Log("<color=#8181FEff>end of _LoadGameData() : " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
    }

    IEnumerator _LoadAssetBundle () {
        ResourcesManager.GetInstance().PreloadTower();

        Watchdog.SetTimer("_LoadAssetBundle");

        yield return 1;

        Watchdog.SetTimer("_LoadAssetBundle - Scene");
       
        if (YPData.curFloorData != null) {
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(YPData.curFloorData.battleData.SceneId));
        }
        Watchdog.ReadTimer("_LoadAssetBundle - Scene", 0);

        // LoadMonsterIconAtlasToDic
        List<int> altasNeedToLoad = new List<int>();

        // Atlas ids are collected in a list and checked against the loaded dictionary, so a sheet
        // shared by several teammates, or one already loaded, is fetched only once.
        foreach (KeyValuePair<int, TeammateData> kvp in YPData.curTeamData) {
            int altasId = GameMaths.GetMonsterSpriteSheetId(kvp.Value.Card.monsterId);

            if (altasNeedToLoad.Contains(altasId) == false && ResourcesManager.GetInstance().monsterAtlasDic.ContainsKey(altasId) == false) {
                altasNeedToLoad.Add(altasId);
                yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterIconAtlasToDic(altasId));
            }
        }

        // clear audio file and temp
        ResourcesManager.GetInstance().ClearAllBgmFromDic();
        // Old BGM is cleared first, then the floor's normal and boss tracks are preloaded.
        BaseSingleton<AudioManager>.GetInstance().PreloadBattleMusic(YPData.curFloorData.battleData.BgmName, YPData.curFloorData.battleData.BossBgmName);

        // [YPART-104][怪物Fever] 戰鬥中的BGM播放期間會有延遲現象
        if (YPData.curFloorData.battleData.IsFever == true) {
            BaseSingleton<AudioManager>.GetInstance().PreloadBGMusic(BGMusic.BATTLE_FEVER);
        }

        Watchdog.ReadTimer("_LoadAssetBundle", 0);
        Debug.Log("<color=#00ffff>GoToBattle _LoadAssetBundle: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
    }

    IEnumerator LoadScenes () {
        List<AsyncOperation> loadSceneList = new List<AsyncOperation>();

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        Watchdog.SetTimer("LoadScenes");
        Watchdog.Log("<color=#00ff00ff>------- Start LoadLevel('Battles') -------</color>");
        // Both scenes load additively, one frame apart, so the loader's own scene stays alive
        // while they load.
        loadSceneList.Add(GameManager.LoadSceneAdditiveAsync("BattleInitScene"));
        yield return 1;

        loadSceneList.Add(GameManager.LoadSceneAdditiveAsync("BattleAll"));
        yield return 1;
        bool isLoaded = false;


        // Polls once per frame until every operation reports done; isLoaded is reset on each pass,
        // so one unfinished load keeps the loop going.
        while (isLoaded == false) {
            isLoaded = true;

            foreach (AsyncOperation con in loadSceneList) {
                if (con.isDone == false) {
                    isLoaded = false;
                }
            }

            yield return 1;
        }

        Watchdog.ReadTimer("LoadScenes", 0);
    }

    IEnumerator WaitForReady () {
        bool isReady = false;

        BaseSingleton<AudioManager>.GetInstance().StopMusic(2);

        // If no controller was registered, the loop passes on its first check after one frame.
        while (isReady == false) {
            isReady = true;

            foreach (IStageController con in stageControllers) {
                if (con.IsInited() == false) {
                    isReady = false;
                }
            }

            yield return 1;
        }

        Watchdog.Log("<color=#8181FEff>GoToBattle WaitForReady: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        yield return 0;
    }

    public void OnDestroy() {
        _instance = null;
        Debug.Log("GameLoader is NULL");
    }
}
