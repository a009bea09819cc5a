/*
 * Loads a wave's monster prefabs into a cache, builds one enemy per wave entry at the current
 * stage's locators, plays their entrance, death and spawn effects, and removes them when the wave
 * ends. The expected order is LoadWaveEnemyBundle, then SpawnWaveEnemy, then EndWave and
 * ResetEnemyCount before the next wave. Spawning waits while _isLoadingBundle is set, then starts
 * every _SpawnEnemy coroutine at once. Each spawn polls the prefab cache and registers its enemy
 * in waveEnemyDic and waveEnemyDicKeyList. The entrance loop polls waveEnemyDic by position index,
 * and the wave callback fires only once _waveEnemyCount reaches the number of wave entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MH;
using Spine;
using UnityEngine;

public class BattleEnemyController : BaseStageController<BattleEnemyController> {

    public GameObject goEnemyHolder;

    public List<GameObject> spawnEnemyEffectList;

    /// <summary>
    /// Keys in the order _SpawnEnemy finished registering, not position order; GetBattleEnemyList
    /// and EndWave walk this list to read waveEnemyDic.
    /// </summary>
    public List<int> waveEnemyDicKeyList = new List<int>();
    public Dictionary<int, BattleEnemy> waveEnemyDic = new Dictionary<int, BattleEnemy>();
    /// <summary>
    /// Looked up by PowEffId when attaching a power effect; an id absent from it means the enemy
    /// gets no power effect.
    /// </summary>
    private Dictionary<int, GameObject> _effectPrefabsDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Prefabs keyed by enemy Id, filled by ResourcesManager during loading; _SpawnEnemy waits
    /// until its Id appears here.
    /// </summary>
    private Dictionary<int, GameObject> _monsterPrefabsDic = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> _monsterPrefabsDicDebug = new Dictionary<int, GameObject>();

    /// <summary>
    /// Indexed by spawn effect type: 0 default, 1 for Size4x4 enemies, 2 on the last wave. OnInit
    /// fills one slot per spawnEnemyEffectList entry, so that list can hold at most three prefabs,
    /// and CreateSpawnEffect needs all three.
    /// </summary>
    private MGameObjectPool[] _spawnEffectPool = new MGameObjectPool[3];
    public GameObject[] deadEnemyEffect;
    public GameObject deadBossEffect;

    private MGameObjectPool smallDeadEnemyEffectList;
    private MGameObjectPool normalDeadEnemyEffectList;
    private MGameObjectPool bigDeadEnemyEffectList;
    private MGameObjectPool deadBossEffectList;

    public int currentStage;
    private int _waveEnemyCount;
    private int _enemyPerfabCount;
    float _ipadScalling = 1.15f;
    /// <summary>
    /// True from the start of StartLoadWaveEnemyBundle until its warm-up pass ends;
    /// StartSpawnWavaEnemy polls it every frame.
    /// </summary>
    private bool _isLoadingBundle;

    private SimpleCallback _spawnWaveCallback;

    /// <summary>
    /// Spawn effect pools hold one object each; the death pools hold 4 small, 2 normal, 1 big and 1
    /// boss. deadEnemyEffect must have at least three entries.
    /// </summary>
    public override void OnInit(){
        for (int i = 0; i < spawnEnemyEffectList.Count; ++i){
            _spawnEffectPool[i] = new MGameObjectPool(1, spawnEnemyEffectList[i], transform);
        }

        smallDeadEnemyEffectList = new MGameObjectPool(4, deadEnemyEffect[0], transform);
        normalDeadEnemyEffectList = new MGameObjectPool(2, deadEnemyEffect[1], transform);
        bigDeadEnemyEffectList = new MGameObjectPool(1, deadEnemyEffect[2], transform);
        deadBossEffectList = new MGameObjectPool(1, deadBossEffect, transform);
    }

    /// <summary>
    /// load monster prefabs of the wave to Dictionary
    /// </summary>
    public void LoadWaveEnemyBundle(BattleData.WaveData waveData, SimpleCallback callback = null) {
        StartCoroutine(StartLoadWaveEnemyBundle(waveData, callback));
    }

    /// <summary>
    /// Collects the wave's enemy Ids and removes duplicates, so Ids 5, 5, 7 give two prefabs to
    /// load. Each missing Id is loaded one after another, because every load coroutine finishes
    /// before the next one starts.
    /// </summary>
    public IEnumerator StartLoadWaveEnemyBundle(BattleData.WaveData waveData, SimpleCallback callback = null) {
        _isLoadingBundle = true;

        List<int> listPrefab = new List<int>();
        List<int> listEffectPrefab = new List<int>();
        int length = waveData.enemyDataList.Count;
        for (int i = 0; i < length; ++i){
            listPrefab.Add(waveData.enemyDataList[i].Id);
            listEffectPrefab.Add(waveData.enemyDataList[i].PowEffId);
        }

        listPrefab = listPrefab.Distinct().ToList();
        listEffectPrefab = listEffectPrefab.Distinct().ToList();

        _enemyPerfabCount = listPrefab.Count;

        // use to preload prefab
        for (int i = 0; i < _enemyPerfabCount; ++i){
            if (!_monsterPrefabsDic.ContainsKey(listPrefab[i])){
                yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(listPrefab[i], _monsterPrefabsDic));
            }
        }
        yield return CoroutineReturnHelper.shortWaitEF;

        // Instantiates every cached prefab once, including prefabs kept from earlier waves, at a
        // far-off position and destroys it again. This way each prefab has been instantiated
        // before the real spawn.
        foreach (var monster in _monsterPrefabsDic){
            var mt = GameTools.AddChild(gameObject, monster.Value);
            mt.transform.position = new Vector3(10000, 10000, -100000);
            Destroy(mt);
        }
		
        foreach (var monster in _monsterPrefabsDicDebug){
            var mt = GameTools.AddChild(gameObject, monster.Value);
            mt.transform.position = new Vector3(10000, 10000, -100000);
            Destroy(mt);
        }
		
        foreach (var effect in _effectPrefabsDic){
            var eff = GameTools.AddChild(gameObject, effect.Value);
            eff.transform.position = new Vector3(10000, 10000, -100000);
            Destroy(eff);
        }
		
        // The flag is cleared before the callback, so a waiting spawn coroutine resumes on its
        // next poll.
        _isLoadingBundle = false;

        if (callback != null) {
            callback.SendCallback();
        }
    }

    /// <summary>
    /// Performs the same off-screen instantiate-and-destroy for a single prefab under the given
    /// parent, logging both names first.
    /// </summary>
    public void PreloadEnemy(GameObject parent, GameObject goMonsterPrefab){
		Debug.Log("TEST Preload");
		Debug.Log("goMonsterPrefab == " + goMonsterPrefab.name);
		Debug.Log("parent == " + parent.name);
		var mt = GameTools.AddChild(parent, goMonsterPrefab);
		mt.transform.position = new Vector3(10000, 10000, -100000);
        Destroy(mt);
    }

    public void UnloadEnemy(){
        ResourcesManager.GetInstance().ClearAllMonsterPrefabFromDic(_monsterPrefabsDic);
    }

    /// <summary>
    /// Shadow lists are per stage, read at currentStage - 1, so stage 1 uses list 0. A null list,
    /// an out-of-range posIndex or a null entry is silently ignored. Otherwise the entry must carry
    /// a StageSceneShadow component.
    /// </summary>
    public void EnableShadow(int posIndex, bool enable, Vector2 offset, Vector2 scale){
        List<GameObject> locatorList = StageSceneController.GetInstance().currentScene.GetShadowList(currentStage-1); 
        if(locatorList != null && locatorList.Count > posIndex && locatorList[posIndex] != null){
            if (enable){
                locatorList[posIndex].GetComponent<StageSceneShadow>().ShowShadow(offset,scale);
            } else{
                locatorList[posIndex].GetComponent<StageSceneShadow>().HideShadow();
            }
        }
    }

    /// <summary>
    /// Uses the same currentStage - 1 index as EnableShadow. The three locator getters below index
    /// this list without a bounds check, so a bad posIndex throws ArgumentOutOfRangeException.
    /// </summary>
    public List<GameObject> GetLocatorList(){
        List<GameObject> locatorList = StageSceneController.GetInstance().currentScene.GetLocatorList(currentStage-1); 
        
        return locatorList;
    }

    public Vector3 GetLocatorPosition(int posIndex){
        List<GameObject> locatorList = GetLocatorList();
        return locatorList[posIndex].transform.position;
    }

    public Quaternion GetLocatorRotation(int posIndex){
        List<GameObject> locatorList = GetLocatorList();
        return locatorList[posIndex].transform.rotation;
    }

    public Vector3 GetLocatorScale(int posIndex){
        List<GameObject> locatorList = GetLocatorList();
        return locatorList[posIndex].transform.localScale;
    }

    /// <summary>
    /// Throws KeyNotFoundException if no enemy is registered under posIndex.
    /// </summary>
    public Vector3 GetEnemyPosition(int posIndex){
        return waveEnemyDic[posIndex].gameObject.transform.position;
    }

    /// <summary>
    /// Clears the caller's list and refills it in spawn-completion order from waveEnemyDicKeyList.
    /// </summary>
    public void GetBattleEnemyList(ref List<BattleEnemy> enemy){
        enemy.Clear();
        for (int i = 0; i < waveEnemyDicKeyList.Count; i++){
            enemy.Add(waveEnemyDic[waveEnemyDicKeyList[i]]);
        }
    }

    /// <summary>
    /// Set by each spawn call and shared by the whole entrance loop. When true, effects, sounds,
    /// shadows and fade-in are skipped, and each enemy is only briefly activated to start its idle
    /// animation.
    /// </summary>
    private bool _needPreloadMonster = false;

    public void SpawnWaveEnemy(BattleData.WaveData waveData, List<List<int>> restoreEnemyInfo, SimpleCallback callback = null, bool preloadMonster = false){
        StartCoroutine(StartSpawnWavaEnemy(waveData, restoreEnemyInfo, callback, preloadMonster));
    }

    /// <summary>
    /// Waiting here keeps the spawn from running while StartLoadWaveEnemyBundle is still filling
    /// the prefab cache.
    /// </summary>
    public IEnumerator StartSpawnWavaEnemy(BattleData.WaveData waveData, List<List<int>> restoreEnemyInfo, SimpleCallback callback = null, bool preloadMonster = false) {
        _needPreloadMonster = preloadMonster;
        while(_isLoadingBundle){
            yield return 1;
        }

        yield return StartCoroutine(StartSpawnEnemies(waveData, restoreEnemyInfo, callback));
    }

    /// <summary>
    /// All spawn coroutines are started without waiting, so enemies can register in any order.
    /// Entries 0 and 2 pass false for isRandomOffset and every other entry passes true.
    /// </summary>
    public IEnumerator StartSpawnEnemies(BattleData.WaveData waveData, List<List<int>> restoreEnemyInfo, SimpleCallback callback = null) {
        BattleEnemy enemy = null;
        int length = waveData.enemyDataList.Count;

        for (int i = 0; i < length; ++i){
            if (i == 0 || i == 2){
                StartCoroutine(_SpawnEnemy(waveData.enemyDataList[i], false, restoreEnemyInfo));
            } else{
                StartCoroutine(_SpawnEnemy(waveData.enemyDataList[i], true, restoreEnemyInfo));
            }
        }

        yield return new WaitForSeconds(AnimationTime.EnemyPreloadTime);

        // During a restore of a battle being initialised, enemy skill parameters are reloaded
        // after the preload delay.
        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle) {
            BaseSingleton<EnemySkillManager>.GetInstance().LoadParameter();
        }

        //spawn animation
        int animationCount = 0;
        // Entrances run in wave-list order; each iteration polls until that entry's position index
        // is registered, then waits one EnemiesFadeInInerval.
        for (int i = 0; i < length; ++i){
            enemy = null;
            while (!waveEnemyDic.ContainsKey(waveData.enemyDataList[i].PositionIndex)){
                yield return 1;
            }

            enemy = waveEnemyDic[waveData.enemyDataList[i].PositionIndex];

            // An enemy restored with no HP is hidden and gets no entrance.
            if(enemy.IsDead){
                enemy.gameObject.SetActive(false);
            }
            else{
                if(!_needPreloadMonster) {
                    CreateSpawnEffect(enemy);

                    MonsterPrefabData prefab = enemy.gameObject.GetComponent<MonsterPrefabData>();
                    if (waveData.enemyDataList[i].Type == EnemyType.Parent || waveData.enemyDataList[i].Type == EnemyType.Child) {
                        // Rewrites the wave entry in place to 1000*(P+1)+P+SubEnemyIndex. For
                        // example, P=2 with SubEnemyIndex 1 gives 3003, and with SubEnemyIndex 0
                        // gives 3002, the key _SpawnEnemy uses to find a child's parent. Parent
                        // and child entries get no shadow.
                        waveData.enemyDataList[i].PositionIndex = 1000*(waveData.enemyDataList[i].PositionIndex + 1) + waveData.enemyDataList[i].PositionIndex+ waveData.enemyDataList[i].SubEnemyIndex;
                    } else {
                        EnableShadow(waveData.enemyDataList[i].PositionIndex, true, prefab.shadowPosOffset, prefab.shadowScale);
                    }

                    // The last wave plays the boss sound and shakes the camera; every other wave
                    // plays the normal spawn sound.
                    if (BaseSingleton<BattleController>.GetInstance().IsLastWave()) {
                        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.SpawnBoss);
                        CameraTweenAnimation.GetInstance().Shake(5f, 0.4f);
                    } else if (!_needPreloadMonster) {
                        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.SpawnEnemy);
                    }

                    // Children are not activated or faded here; their object is the parent's
                    // goMainMonster, handled through the parent entry.
                    if (waveData.enemyDataList[i].Type != EnemyType.Child) {
                        enemy.gameObject.SetActive(true);
                        SkeletonAnimation _sklAnimation = prefab.skeletonAnimation;
                        if (_sklAnimation != null){
                            _sklAnimation.AnimationName = "idle_A";
                            _sklAnimation.Reset();
                        }

                        enemy.FadeIn();
                    }

                    if (enemy.SkillId != 0) {
                        // The subtitle delay starts at 0.55 for the first enemy with a skill and
                        // drops by one EnemiesFadeInInerval for each later one, since
                        // animationCount only counts enemies that showed a subtitle.
                        BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(enemy, -1 * AnimationTime.EnemiesFadeInInerval * animationCount + 0.55f);
                        animationCount++;
                    }
                }
                if (_needPreloadMonster) {
                    enemy.gameObject.SetActive(true);
                }
                enemy.StartPlayIdle();
                if (_needPreloadMonster) {
                    enemy.gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(AnimationTime.EnemiesFadeInInerval);
        }

        // Stat sums include every wave entry, dead restored enemies too.
        for (int i = 0; i < length; ++i){
            BattleStatController.RecordEnemyHpSum(waveData.enemyDataList[i].Hp);
            BattleStatController.RecordEnemyAtkSum(waveData.enemyDataList[i].Atk);
            BattleStatController.RecordEnemyDefSum(waveData.enemyDataList[i].Def);
            BattleStatController.RecordEnemyCdSum(waveData.enemyDataList[i].NormalCd);
            BattleStatController.RecordEnemyInitCdSum(waveData.enemyDataList[i].InitCd);
        }

        // _waveEnemyCount is zeroed only by ResetEnemyCount. Without that call between waves, the
        // previous wave's count carries over and this wait can end before the new enemies exist.
        while (_waveEnemyCount < length){
            yield return 1;
        }

        if (callback != null){
            callback.SendCallback();
        }
    }

    /// <summary>
    /// Children get no effect. The last wave uses pool 2 with its scale set to hitPoint x / 25, so
    /// 50 gives 2. Size4x4 enemies use pool 1 and all others pool 0.
    /// </summary>
    public GameObject CreateSpawnEffect(BattleEnemy enemy) {
        if (enemy.enemyData.Type == EnemyType.Child) {
            return null;
        }

        int type = 0;

        GameObject effect = null;
        if (BaseSingleton<BattleController>.GetInstance().IsLastWave()) {
            type = 2;

            effect = _spawnEffectPool[type].AcquireObject();
            effect.transform.localScale = Vector3.one * enemy.hitPoint.localScale.x/25f;
        } else if (enemy.size == MonsterSize.Size4x4) {
            type = 1;
            effect = _spawnEffectPool[type].AcquireObject();
        } else {
            type = 0;
            effect = _spawnEffectPool[type].AcquireObject();
        }

        effect.SetActive(true);
        effect.transform.parent = enemy.transform;
        effect.name = "EnemySpawnEffect";
        Vector3 pos = Vector3.zero;
        // Outside the last wave the effect is lowered along the enemy's up axis by hitPoint y *
        // transform y / 1.5. For example, 30 and 1 place it 20 units below the hit point, before
        // conversion to the perspective camera.
        if (BaseSingleton<BattleController>.GetInstance().IsLastWave()) {
            pos = BaseSingleton<Battle2DGui>.GetInstance().ConvertToPerspCameraPos(enemy.hitPoint.position);
        } else {
            pos = BaseSingleton<Battle2DGui>.GetInstance().ConvertToPerspCameraPos(enemy.hitPoint.position - enemy.transform.up * enemy.hitPoint.localScale.y * enemy.transform.localScale.y / 1.5f);
        }

        effect.transform.position = pos;
        effect.transform.localEulerAngles = new Vector3(270f, 0f, 0f);

        // The captured type selects the pool the effect is returned to after 3 seconds.
        GameTools.DoAction(() => {
            _ReleaseSpawnEffect(type, effect);
        }, 3f);
        return effect;
    }

    private void _ReleaseSpawnEffect(int i, GameObject eff){
        _spawnEffectPool[i].ReleaseObject(eff);
    }

    /// <summary>
    /// use Dictionary to load monster instead of Load every time
    /// </summary>
    public IEnumerator _SpawnEnemy(EnemyData enemyData, bool isRandomOffset = false, List<List<int>> restoreEnemyInfo = null, SimpleCallback callback = null){
        float scale = enemyData.TransformScale;

        yield return 1;

        GameObject monster = null;

        // if enemy is child , not use spawn monster
        if (enemyData.Type != EnemyType.Child){
            while (!_monsterPrefabsDic.ContainsKey(enemyData.Id)){
                yield return CoroutineReturnHelper.shortWaitEF;
            }
            
            monster = (GameObject) Instantiate(_monsterPrefabsDic[enemyData.Id]);
            monster.transform.parent = goEnemyHolder.transform;
            monster.transform.position = new Vector3(10000, 10000, 10000);
            monster.transform.rotation = GetLocatorRotation(enemyData.PositionIndex);
            monster.transform.localScale *= GetLocatorScale(enemyData.PositionIndex).x;
            
            if (YPData.resolutionSet == Resolution.W3H4) {
                scale *= _ipadScalling;
            }
        } else{
            // A child reuses its parent's main monster and looks the parent up with no wait, so
            // the parent must already be registered. Otherwise this throws KeyNotFoundException.
            var mainEnemyScr =
                waveEnemyDic[1000*(enemyData.PositionIndex+1) + enemyData.PositionIndex].gameObject.GetComponent<BattleEnemy>();
            monster = mainEnemyScr.goMainMonster;
        }
        // Kept inactive until the entrance loop in StartSpawnEnemies shows it.
        monster.SetActive(false);
        yield return 1;

        BattleEnemy enemyScr = null;
        MonsterPrefabData prefab = monster.GetComponent<MonsterPrefabData>();
        // Normal enemies carry BattleEnemy on the monster root. Parents and children put it on the
        // sub hit point selected by SubEnemyIndex, so several BattleEnemy components can share one
        // monster.
        if (enemyData.Type == EnemyType.Normal) {
            enemyScr = monster.AddComponent<BattleEnemy>();
        } else{
            enemyScr = prefab.subHitPointList[enemyData.SubEnemyIndex].AddComponent<BattleEnemy>();
        }
        enemyScr.InitWithData(enemyData, prefab);

        GameObject powEff;

        // The reference returned by EnemySkillManager is the one used from here on.
        enemyScr = BaseSingleton<EnemySkillManager>.GetInstance().UpdateEnemyData(enemyScr);

        yield return 1;

        if (_effectPrefabsDic.ContainsKey(enemyData.PowEffId)){
            powEff = GameTools.AddChild(monster, _effectPrefabsDic[enemyData.PowEffId]);
            
            powEff.transform.rotation = monster.transform.rotation;
            powEff.transform.localScale = monster.transform.localScale;
            // Ids below 1100 sit at the hit point with local z 1, and their particles are resized
            // by hitPoint y / 30, so 45 gives 1.5. Ids from 1100 to 1199 sit at the monster origin
            // with x and z scaled by the same ratio. Higher ids keep the monster's rotation and
            // scale.
            if (enemyData.PowEffId < 1100){
                powEff.transform.position = enemyScr.hitPoint.position;
                powEff.transform.localPosition = new Vector3(powEff.transform.localPosition.x,
                    powEff.transform.localPosition.y, 1f);
                ParticleResizeScript ps = powEff.GetComponent<ParticleResizeScript>();
                if (ps) {
                    ps.reSize = enemyScr.hitPoint.localScale.y / 30;
                }
            } else if (enemyData.PowEffId < 1200){
                powEff.transform.position = monster.transform.position;
                powEff.transform.localPosition = new Vector3(0, 0, 0);
                powEff.transform.localScale = new Vector3(enemyScr.hitPoint.localScale.y / 30,1,
                    enemyScr.hitPoint.localScale.y / 30);
            }
            enemyScr.goEffect = powEff;
        }
        yield return 1;

        // A zero StagePosition means the enemy uses its locator position.
        if (enemyScr.StagePosition == Vector3.zero){
            monster.transform.position = GetLocatorPosition(enemyData.PositionIndex);
        } else{
            monster.transform.position = enemyScr.StagePosition;
        }

        enemyScr.orgPos = enemyScr.goMainMonster.transform.localPosition;

        monster = null;

        // Dictionary.Add throws ArgumentException on a duplicate key, so two entries with the same
        // PositionIndex, or a new spawn before EndWave clears the dictionary, fail here.
        waveEnemyDicKeyList.Add(enemyScr.PositionIndex);
        LogManager.Log(LogChannel.Report, "[Debug] SpawnEnemy " + (enemyScr.PositionIndex));
        waveEnemyDic.Add(enemyScr.PositionIndex, enemyScr);
        _waveEnemyCount++;

        // Restore rows are read as [position index, hp, cooldown], and the first row with a
        // matching index is used. HP at or below zero marks the enemy dead, which makes the
        // entrance loop hide it.
        if (restoreEnemyInfo != null) {
            var restoreInfo = restoreEnemyInfo.Where(list => list[0] == enemyScr.PositionIndex).FirstOrDefault();
            if (restoreInfo != null) {
                enemyScr.Hp = restoreInfo[1];
                enemyScr.currentCd = restoreInfo[2];

                if (enemyScr.Hp <= 0) {
                    enemyScr.IsDead = true;
                }
            }
        }
		
        enemyScr = null;
		
        if (callback != null){
            callback.SendCallback();
        }
    }
    
    // Debug purpose use only
    public IEnumerator _SpawnEnemy2(EnemyData enemyData, bool isRamdomOffset = false, List<List<int>> restoreEnemyInfo = null, SimpleCallback callback = null){
        float scale = enemyData.TransformScale;

        yield return 1;

        var monster = new GameObject[4];
        
        for (int i = 0; i < 4; ++i)
        {
            // if enemy is child , not use spawn monster
            if (enemyData.Type != EnemyType.Child)
            {
                monster[i] = (GameObject)Instantiate(_monsterPrefabsDicDebug[enemyData.Id]);
                monster[i].transform.parent = goEnemyHolder.transform;
                monster[i].transform.position = new Vector3(10000, 10000, 10000);
                monster[i].transform.rotation = GetLocatorRotation(i);
                monster[i].transform.localScale *= GetLocatorScale(i).x;
            
                enemyData.PositionIndex = i;

                if (YPData.resolutionSet == Resolution.W3H4) {
                    scale *= _ipadScalling;
                }
            }
            else
            {
                var mainEnemyScr = waveEnemyDic[1000*(enemyData.PositionIndex+1) + enemyData.PositionIndex].gameObject.GetComponent<BattleEnemy>();
                monster[0] = mainEnemyScr.goMainMonster;
            }

            yield return 1;

            BattleEnemy enemyScr = null;
            MonsterPrefabData prefab = monster[i].GetComponent<MonsterPrefabData>();
            if (enemyData.Type == EnemyType.Normal)
            {
                enemyScr = monster[i].AddComponent<BattleEnemy>();
            }
            else
            {
                enemyScr = prefab.subHitPointList[enemyData.SubEnemyIndex].AddComponent<BattleEnemy>();
            }
            enemyScr.InitWithData(enemyData, prefab);
            enemyScr.StartPlayIdle();

            // On the last wave, battle music starts after shortWait0100, following the boss sound
            // and camera shake.
            if (BaseSingleton<BattleController>.GetInstance().IsLastWave()) {
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.SpawnBoss);
                CameraTweenAnimation.GetInstance().Shake(5f, 0.4f);

                GameTools.DelayAction(this, () => {
                    BaseSingleton<BattleController>.GetInstance().PlayBgMusic();
                }, CoroutineReturnHelper.shortWait0100);
            } else {
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.SpawnEnemy);
            }

            yield return 1;

            GameObject powEff;

            if (_effectPrefabsDic.ContainsKey(enemyData.PowEffId))
            {
                powEff = GameTools.AddChild(monster[i], _effectPrefabsDic[enemyData.PowEffId]);
                powEff.transform.rotation = monster[i].transform.rotation;
                powEff.transform.localScale = monster[i].transform.localScale;
                if (enemyData.PowEffId < 1100)
                {
                    powEff.transform.position = enemyScr.hitPoint.position;
                    powEff.transform.localPosition = new Vector3(powEff.transform.localPosition.x,
                        powEff.transform.localPosition.y, 1f);
                    ParticleResizeScript ps = powEff.GetComponent<ParticleResizeScript>();
                    if (ps) {
                        ps.reSize = enemyScr.hitPoint.localScale.y / 30;
                    }
                }
                else if (enemyData.PowEffId < 1200)
                {
                    powEff.transform.position = monster[i].transform.position;
                    powEff.transform.localPosition = new Vector3(0, 0, 0);
                    powEff.transform.localScale = new Vector3(enemyScr.hitPoint.localScale.y / 30, 1,
                        enemyScr.hitPoint.localScale.y / 30);
                }
                enemyScr.goEffect = powEff;
            }
            yield return 1;

            if (enemyScr.StagePosition == Vector3.zero)
            {
                monster[i].transform.position = GetLocatorPosition(i);
            }

            enemyScr.orgPos = enemyScr.goMainMonster.transform.localPosition;

            waveEnemyDicKeyList.Add(i);
            waveEnemyDic.Add(i, enemyScr);
            _waveEnemyCount++;

            if (restoreEnemyInfo != null)
            {
                var restoreInfo = restoreEnemyInfo.Where(list => list[0] == enemyScr.PositionIndex).FirstOrDefault();
                if (restoreInfo != null)
                {
                    enemyScr.Hp = restoreInfo[1];
                    enemyScr.currentCd = restoreInfo[2];
                }
            }

            if (enemyScr.IsDead)
            {
                monster[i].SetActive(false);
            }
            else
            {
                GameObject effect = null;
                // Children and PowEffId 2000 get no spawn effect. Otherwise the effect prefab
                // depends on hitPoint x * transform x: 30 * 1 = 30 is below 40 and picks entry 0,
                // while 40 or more picks entry 1.
                if (enemyData.Type != EnemyType.Child && enemyData.PowEffId != 2000)
                {
                    if (enemyScr.hitPoint.localScale.x * enemyScr.transform.localScale.x < 40)
                    {
                        effect = GameTools.AddChild(goEnemyHolder, spawnEnemyEffectList[0]);
                    }
                    else
                    {
                        effect = GameTools.AddChild(goEnemyHolder, spawnEnemyEffectList[1]);
                    }
                    effect.transform.position = monster[i].transform.position;
                    effect.transform.localEulerAngles = new Vector3(270f, 0f, 0f);
                }

                if (enemyData.Type != EnemyType.Child)
                {
                    enemyScr.FadeIn();
                }
            }
        }


        yield return 1;

        if (callback != null){
            callback.SendCallback();
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException if no enemy is registered under posIndex.
    /// </summary>
    public void EnemyAttack(int posIndex, SimpleCallback callback = null){
        waveEnemyDic[posIndex].StartPlayAttack(callback);
    }

    public void EnemyDeadEffect(BattleEnemy enemy){
        StartCoroutine(EnemyDeadEffectCo(enemy));
    }

    /// <summary>
    /// Picks a death pool and records it in size so the effect can be returned to the same pool.
    /// The last wave uses the boss effect (-1) with scale hitPoint x / 25. Size4x4 uses big (0), a
    /// hitPoint x of at least 27 uses normal (1), and anything smaller, such as 26.9, uses small
    /// (2).
    /// </summary>
    private IEnumerator EnemyDeadEffectCo(BattleEnemy enemy)
    {
        GameObject effect = null;

        int size = 0;
        if (BaseSingleton<BattleController>.GetInstance().IsLastWave())
        {
            effect = deadBossEffectList.AcquireObject();
            effect.transform.forward = -BaseSingleton<Battle2DGui>.GetInstance().GetPerspCamera().transform.forward;
            effect.transform.localScale = Vector3.one * enemy.hitPoint.localScale.x/25f;
            size = -1;
        }
        else if (enemy.size == MonsterSize.Size4x4)
        {
            effect = bigDeadEnemyEffectList.AcquireObject();
            size = 0;
        }
        else if(enemy.hitPoint.localScale.x >= 27f)
        {
            effect = normalDeadEnemyEffectList.AcquireObject();
            size = 1;
        }
        else
        {
            effect = smallDeadEnemyEffectList.AcquireObject();
            size = 2;
        }

        Vector3 pos = BaseSingleton<Battle2DGui>.GetInstance().ConvertToPerspCameraPos(enemy.hitPoint.position);

        effect.transform.position = pos;
        effect.transform.localEulerAngles = enemy.transform.localEulerAngles;

        effect.SetActive(true);

        // The boss effect stays active for shortWait0400 and the others for shortWait0200, before
        // it is deactivated and released.
        if (size == -1)
        {
            yield return CoroutineReturnHelper.shortWait0400;
        }
        else
        {
            yield return CoroutineReturnHelper.shortWait0200;
        }

        effect.SetActive(false);
        switch (size){
            case -1:
                deadBossEffectList.ReleaseObject(effect);
                break;
            case 0:
                bigDeadEnemyEffectList.ReleaseObject(effect);
                break;
            case 1:
                normalDeadEnemyEffectList.ReleaseObject(effect);
                break;
            case 2:
                smallDeadEnemyEffectList.ReleaseObject(effect);
                break;
        }
    }

    /// <summary>
    /// Normal enemies lose their own object and parents lose their main monster. Child entries are
    /// not destroyed on their own. The count is left unchanged, so ResetEnemyCount must follow
    /// before the next spawn.
    /// </summary>
    public void EndWave(){
        BattleEnemy enemy = null;
        for(int i = 0; i < waveEnemyDicKeyList.Count; i++){
            enemy = waveEnemyDic[waveEnemyDicKeyList[i]];
            if(enemy.enemyData.Type == EnemyType.Normal){
                DestroyObject(enemy.gameObject);
            } else if(enemy.enemyData.Type == EnemyType.Parent){
                DestroyObject(enemy.goMainMonster);
            }
        }
        
        waveEnemyDicKeyList.Clear();
        waveEnemyDic.Clear();
    }

    public void ResetEnemyCount(){
        _waveEnemyCount = 0;
    }
}
