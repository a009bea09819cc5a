/*
 * Owns the battle scene instance for the current floor and forwards battle and camera events to
 * it. OnInit subscribes to the player-attack events and instantiates the scene prefab chosen by
 * the floor's SceneId, and OnEnter runs EnterScene through a delayed action. lastPosition and
 * currentPosition hold the stage positions of the latest move and are passed to the scene's
 * camera-path callbacks. Camera start and end poses come from the StageScene lists at the index of
 * the clip the scene picks.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

public class StageSceneController : BaseStageController<StageSceneController>
{
    private Transform selfTransform;

    public intProtected lastPosition = 0;

    public intProtected currentPosition = 0;

    public StageSceneBase currentScene;

    private BattleData _battleData
    {
        get { return YPData.curFloorData.battleData; }
    }

    public static StageScene testThisScene = null; //測試關卡用

    /// <summary>
    /// These static event subscriptions are removed in OnDestroy; otherwise the events would keep
    /// calling into a destroyed controller.
    /// </summary>
    public override void OnInit()
    {
        selfTransform = transform;
        BattleController.StartPlayerAttackEvent += PlayerAttackStart;
        BattleController.EndPlayerAttackEvent += PlayerAttackEnd;
        SpawnCurrentScene();
    }

    public override void OnEnter()
    {
        GameTools.DelayAction(this, EnterScene, 1f);
    }

    public void OnDestroy()
    {
        BattleController.StartPlayerAttackEvent -= PlayerAttackStart;
        BattleController.EndPlayerAttackEvent -= PlayerAttackEnd;
        if (currentScene != null)
        {
            GameObject.Destroy(currentScene.gameObject);
        }

        currentScene = null;
        Debug.Log("StageSceneController is NULL");
    }

    public void SpawnCurrentScene()
    {
        GameObject SceneObject = null;

        // The scene prefab is looked up by the current floor's battle SceneId in the
        // ResourcesManager dictionary.
        SceneObject = ResourcesManager.GetInstance().battleSceneDic[YPData.curFloorData.battleData.SceneId];

        SpawnCurrentScene(SceneObject);
    }

    private void SpawnCurrentScene(StageScene ss)
    {
        SpawnCurrentScene(ss.gameObject);
    }

    /// <summary>
    /// Destroys any previous scene first so only one instance is parented here. It then resets the
    /// new instance's local transform so it sits at this controller's origin. currentScene is
    /// whatever StageSceneBase the prefab root carries.
    /// </summary>
    private void SpawnCurrentScene(GameObject ss)
    {
        if (currentScene != null)
        {
            GameObject.Destroy(currentScene.gameObject);
            currentScene = null;
        }

        var tGo = GameObject.Instantiate(ss) as GameObject;
        var tTransform = tGo.transform;
        tTransform.parent = selfTransform;
        tTransform.localScale = Vector3.one;
        tTransform.localPosition = Vector3.zero;
        tTransform.localRotation = Quaternion.identity;

        currentScene = tGo.GetComponent<StageSceneBase>();
    }

    public void GetCamPathStartPoint(string fromStage, string toStage, out Vector3 position, out Vector3 rotation)
    {
        var animationClip = currentScene.GetStartPointCamPath(fromStage, toStage);
        GetCamPathStartPoint(animationClip, out position, out rotation);
    }

    public void GetCamPathEndPoint(string fromStage, string toStage, out Vector3 position, out Vector3 rotation)
    {
        var animationClip = currentScene.GetEndPointCamPath(fromStage, toStage);
        GetCamPathEndPoint(animationClip, out position, out rotation);
    }

    /// <summary>
    /// An unknown clip is logged and both outputs become zero vectors, so callers get the origin
    /// instead of an exception.
    /// </summary>
    private void GetCamPathStartPoint(AnimationClip clip, out Vector3 position, out Vector3 rotation)
    {
        var index = currentScene.FindCamPathIndex(clip);

        if (index == -1)
        {
            Debug.Log("used animation clip is not in the list");
            position = Vector3.zero;
            rotation = Vector3.zero;
            return;
        }

        GetCamPathStartPoint(index, out position, out rotation);
    }

    private void GetCamPathEndPoint(AnimationClip clip, out Vector3 position, out Vector3 rotation)
    {
        var index = currentScene.FindCamPathIndex(clip);

        if (index == -1)
        {
            Debug.Log("used animation clip is not in the list");
            position = Vector3.zero;
            rotation = Vector3.zero;
            return;
        }

        GetCamPathEndPoint(index, out position, out rotation);
    }

    /// <summary>
    /// The index is used on startPositionList and startRotationList as well, so those lists must
    /// stay aligned with camPathList.
    /// </summary>
    private void GetCamPathStartPoint(int index, out Vector3 position, out Vector3 rotation)
    {
        position = currentScene.startPositionList[index];
        rotation = currentScene.startRotationList[index];
    }

    private void GetCamPathEndPoint(int index, out Vector3 position, out Vector3 rotation)
    {
        position = currentScene.endPositionList[index];
        rotation = currentScene.endRotationList[index];
    }

    public void CalculateFromToPosition(string fromString, string toString, out int fromPosition, out int toPosition)
    {
        currentScene.CalculateFromToPosition(fromString, toString, out fromPosition, out toPosition);
    }

    /// <summary>
    /// Sets both positions directly, without asking the scene.
    /// </summary>
    public void SetFromToPosition(int fp, int tp)
    {
        lastPosition = fp;
        currentPosition = tp;
    }

    /// <summary>
    /// The scene returns the cam path options and reports the numeric positions through out
    /// parameters; these become the last and current positions that the cam path callbacks use.
    /// </summary>
    public List<CamPathOption> GoToNextPosition(string fromString, string toString)
    {
        int fp, tp;
        var result =
            currentScene.GetPlayCamPathName(fromString, toString, out fp, out tp);
        lastPosition = fp;
        currentPosition = tp;
        return result;
    }

    /// <summary>
    /// Uses the first wave's previous and target stage position strings. When a restore runs during
    /// battle initialization, the scene restores its state instead of entering at currentPosition.
    /// </summary>
    public void EnterScene()
    {
        var fromPosition = _battleData.WaveDataList[0].prevStagePosition;
        var toPosition = _battleData.WaveDataList[0].stagePosition;
        int intFromPosition, intToPosition;
        CalculateFromToPosition(fromPosition, toPosition, out intFromPosition, out intToPosition);
        SetFromToPosition(intFromPosition, intToPosition);

        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
            currentScene.OnRestore();
        else
            currentScene.EnterScene(currentPosition);

        Watchdog.LogWarning("YPData.vrRecord:" + YPData.vrRecord);
        // Video recording is set up and started only when YPData.vrRecord is on and a
        // VideoRecording instance exists.
        if (YPData.vrRecord)
        {
            var vr = VideoRecording.GetInstance();
            Watchdog.LogWarning("mono:" + (vr != null));
            if (vr != null)
            {
                vr.Setup();
                Watchdog.LogWarning("StartRecording");
                vr.StartRecording();
            }
        }
    }

    public void PlayCamPathStart()
    {
        currentScene.OnPlayCamPathStart(lastPosition, currentPosition);
    }

    public void OnPlayCamPathEvent()
    {
        currentScene.OnPlayCamPathEvent(lastPosition, currentPosition);
    }

    /// <summary>
    /// The scene saves before it is told that the cam path ended.
    /// </summary>
    public void PlayCamPathEnd()
    {
        currentScene.Save();
        currentScene.OnPlayCamPathEnd();
    }

    public void PlayerAttackStart()
    {
        currentScene.OnPlayerAttackStart();
    }

    public void PlayerAttackEnd()
    {
        currentScene.OnPlayerAttackEnd();
    }

    public void PlayerAttackHit(int enemyPosition)
    {
        currentScene.OnPlayerAttackHit(enemyPosition);
    }

    public void OnEndGame()
    {
        currentScene.OnEndGame();
    }
}
