/*
 * Wraps a UI Toggle so that switching on runs one SimpleCallback and switching off runs another,
 * optionally showing matching on or off text in label. The listener is added in Start, so changes
 * made before Start reach no callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleToggle : MonoBehaviour {
	public Toggle toggle;
	public Text label;

	private SimpleCallback _onCallback;
	private SimpleCallback _offCallback;

	private bool _isChangeLabel;
	private string _onText;
	private string _offText;

	void Start(){
		toggle.onValueChanged.AddListener(OnValueChange);
	}

	public bool IsOn{
		get{
			return toggle.isOn;
		}
		set{
			// Toggle.isOn raises onValueChanged only when the value changes, so the label is also
			// set here to cover the unchanged case.
			toggle.isOn = value;

			if(_isChangeLabel){
				if(value){
					label.text = _onText;
				}else{
					label.text = _offText;
				}
			}
		}
	}

	public void Init(SimpleCallback onCb, SimpleCallback offCb){
		_onCallback = onCb;
		_offCallback = offCb;
	}

	public void SetChangeLabel(bool isChange, string onText = "", string offText = ""){
		_isChangeLabel = isChange;
		_onText = onText;
		_offText = offText;
	}

	void OnValueChange(bool isOn) {
		if(isOn){
			if(_onCallback != null){
				_onCallback.SendCallback();
			}

			if(_isChangeLabel){
				label.text = _onText;
			}
		}else{
			if(_offCallback != null){
				_offCallback.SendCallback();
			}

			if(_isChangeLabel){
				label.text = _offText;
			}
		}
	}
}
