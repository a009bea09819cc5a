/*
 * A button that shows or hides goGroupHolder on each pointer click instead of running click
 * callbacks, and whose Init sets up the child buttons in buttonList by index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SimplePopupButton : SimpleButton {
	public GameObject goGroupHolder;
	public List<SimpleButton> buttonList;
	private bool _isOpen;

	public void Init(string text = "", List<SimpleCallback> callbackList = null, List<string> textList = null){

		if(!string.IsNullOrEmpty(text)){
			SetLabel(text);
		}

		if(callbackList != null){
			for(int i=buttonList.Count, j=0; j<i; j++){
				buttonList[j].Init(callbackList[j]);
			}
		}

		// Labels are applied after callbacks because each child's Init(cb) resets its label to
		// empty.
		if(textList != null){
			for(int i=buttonList.Count, j=0; j<i; j++){
				buttonList[j].SetLabel(textList[j]);
			}
		}
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		if(!_isOpen){
			goGroupHolder.SetActive(true);
			_isOpen = true;
		}else{
			goGroupHolder.SetActive(false);
			_isOpen = false;
		}
	}

	
}
