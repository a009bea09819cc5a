// Nobody is signed in to Facebook here, so no picture comes.
using UnityEngine;

public class FBIconDownloader : MonoBehaviour
{
	private string _fbUid;

	/// <summary>
	/// Shows the cached picture for fbUid if there is one. Otherwise it subscribes to the
	/// download-complete callback, removing any earlier subscription first so the handler is never
	/// added twice.
	/// </summary>
	public void SetFBIcon(string fbUid)
	{
		_fbUid = fbUid;
		FBController.GetInstance().downloadCompleteDelegate -= _OnDownloadComplete;
		if (!_ApplyIcon())
			FBController.GetInstance().downloadCompleteDelegate += _OnDownloadComplete;
	}

	private bool _ApplyIcon()
	{
		Texture2D picture;
		if (!FBController.GetInstance().profilePicDic.TryGetValue(_fbUid, out picture))
			return false;
		GetComponent<UITexture>().mainTexture = picture;
		return true;
	}

	private void _OnDownloadComplete()
	{
		// Unsubscribes once the picture is applied or this component has been destroyed.
		if (this == null || _ApplyIcon())
			FBController.GetInstance().downloadCompleteDelegate -= _OnDownloadComplete;
	}
}
