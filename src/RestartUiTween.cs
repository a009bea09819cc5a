/*
 * Restarts every UITweener on this object from the beginning on each enable; the tweener list is
 * fetched on first use, since OnEnable runs before Start.
 */
using UnityEngine;

public class RestartUiTween : MonoBehaviour {
	private UITweener[] _uiTweener;

	// Use this for initialization
	void Start () {
		InitTween();
	}

	void InitTween(){
		_uiTweener = gameObject.GetComponents<UITweener>();

	}

	void OnEnable(){
		if(_uiTweener == null) InitTween();
		for(int i=0; i<_uiTweener.Length; i++){
			_uiTweener[i].ResetToBeginning();
			_uiTweener[i].PlayForward();
		}
	}

}
