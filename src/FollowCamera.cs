/*
 * Copies the scene camera's position and rotation onto this object every frame while following is
 * on. The camera is fetched from CamPathController on first need and cached; StopFollow freezes
 * the copy and ResumeFollow restarts it with an immediate sync.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	private void Awake()
	{
		this._isFollow = true;
	}

	private void Update()
	{
		if (this._isFollow)
		{
			this.UpdateFollowCamera();
		}
	}

	public void UpdateFollowCamera()
	{
		// Retried on each call until the singleton supplies a camera.
		if (this._targetCamera == null)
		{
			CamPathController instance = BaseSingleton<CamPathController>.GetInstance();
			if (instance != null)
			{
				this._targetCamera = instance.sceneCamera;
			}
		}
		if (this._targetCamera != null)
		{
			base.transform.position = this._targetCamera.transform.position;
			base.transform.eulerAngles = this._targetCamera.transform.eulerAngles;
		}
	}

	public void StopFollow()
	{
		this._isFollow = false;
	}

	public void ResumeFollow()
	{
		this._isFollow = true;
		this.UpdateFollowCamera();
	}

	private Camera _targetCamera;

	private bool _isFollow;
}
