/*
 * Moves this object's transform along stage-to-stage camera paths stored in StageSceneController's
 * current scene. The SetCamPath methods snap to a path's start or end pose. StartPlayCamPath runs
 * a coroutine over the options from GoToNextPosition, waiting each option's delay and then easing
 * from the matched path's start pose to its end pose over the path length. The stage is notified
 * at the start, halfway through each path and at the end, after which the optional callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CamPathController : BaseStageController<CamPathController>
{
	public Camera sceneCamera;

	private Vector3 _position;
	private Vector3 _rotation;

	public override void OnEnter()
	{
		sceneCamera.fieldOfView = BaseSingleton<StageSceneController>.GetInstance().currentScene.fov;
	}

	public void SetCamPathStartPoint(string fromStage, string toStage)
	{
		BaseSingleton<StageSceneController>.GetInstance().GetCamPathStartPoint(fromStage, toStage, out _position, out _rotation);
		SetCameraFocusNow();
	}

	public void SetCamPathEndPoint(string fromStage, string toStage)
	{
		BaseSingleton<StageSceneController>.GetInstance().GetCamPathEndPoint(fromStage, toStage, out _position, out _rotation);
		SetCameraFocusNow();
	}

	public void SetCameraFocusNow()
	{
		transform.position = _position;
		transform.eulerAngles = _rotation;
	}

	public void StartPlayCamPath(string fromStage, string toStage, SimpleCallback callback)
	{
		StartCoroutine(_PlayCamPath(fromStage, toStage, callback));
	}

	IEnumerator _PlayCamPath(string fromStage, string toStage, SimpleCallback callback)
	{
		StageSceneController stage = BaseSingleton<StageSceneController>.GetInstance();
		List<CamPathOption> options = stage.GoToNextPosition(fromStage, toStage);
		stage.PlayCamPathStart();
		for (int i = 0; i < options.Count; i++)
		{
			if (options[i].delay > 0f)
				yield return new WaitForSeconds(options[i].delay);
			int index = _FindCamPath(stage.currentScene, options[i].fromStage, options[i].toStage);
			// An option with no matching path is skipped after its delay, and the pose stays as it
			// was.
			if (index == -1)
				continue;
			Vector3 fromPos = stage.currentScene.startPositionList[index];
			Quaternion fromRot = Quaternion.Euler(stage.currentScene.startRotationList[index]);
			_position = stage.currentScene.endPositionList[index];
			_rotation = stage.currentScene.endRotationList[index];
			Quaternion toRot = Quaternion.Euler(_rotation);
			// The floor of 0.01 s means a zero-length path still runs one frame and never divides
			// by zero.
			float duration = Mathf.Max(0.01f, stage.currentScene.camPathList[index].length);
			bool isEventSent = false;
			for (float time = 0f; time < duration; time += Time.deltaTime)
			{
				float t = GameMaths.EaseInOutSine(0f, 1f, time / duration);
				transform.position = Vector3.Lerp(fromPos, _position, t);
				transform.rotation = Quaternion.Slerp(fromRot, toRot, t);
				if (!isEventSent && time >= duration / 2f)
				{
					isEventSent = true;
					stage.OnPlayCamPathEvent();
				}
				yield return null;
			}
			// Snaps to the exact end pose, since the last eased frame stops short of t=1.
			SetCameraFocusNow();
		}
		stage.PlayCamPathEnd();
		if (callback != null)
			callback.SendCallback();
	}

	int _FindCamPath(StageSceneBase scene, string fromStage, string toStage)
	{
		// Returns the first path whose name contains "ST"+fromStage and "-"+toStage anywhere, so
		// fromStage "1" also matches a name containing "ST12".
		Regex fromReg = new Regex(".*ST" + fromStage + ".*");
		Regex toReg = new Regex(".*-" + toStage + ".*");
		for (int i = 0; i < scene.camPathList.Count; i++)
		{
			if (fromReg.IsMatch(scene.camPathList[i].name) && toReg.IsMatch(scene.camPathList[i].name))
				return i;
		}
		return -1;
	}
}
