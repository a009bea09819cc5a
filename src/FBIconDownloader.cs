// Shows a Facebook friend's profile picture on this object's UITexture once FBController has it (never on this platform: nobody is signed in to download it).
using UnityEngine;

public class FBIconDownloader : MonoBehaviour
{
	private string _fbUid;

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
		if (this == null || _ApplyIcon())
			FBController.GetInstance().downloadCompleteDelegate -= _OnDownloadComplete;
	}
}
