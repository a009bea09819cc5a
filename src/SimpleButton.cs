/*
 * Provides a button whose handlers fire callbacks from two parallel lists inherited from
 * ButtonBase, callback and triggerType: each input event runs only the entries whose trigger
 * matches, so both lists must grow and shrink together. Each entry is a SimpleCallback, which
 * wraps one typed CallbackData or CallbackDataObj holding an action and a stored parameter, and
 * dispatches on the paramType chosen by its last SetCallback. OnClick is rate-limited by isClicked
 * and a timer advanced in Update. isEnable blocks the click, press and drag start, move and end
 * handlers, and press visuals swap sprite names from per-index arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SimpleButton : ButtonBase 
{
	public UILabel uiLabel;
	public bool isHover;
	public UnityEngine.Color32 normalColor = new UnityEngine.Color32(255,255,255,255);
	public UnityEngine.Color32 disabledColor = new UnityEngine.Color32(70,70,70,255);

	public UISprite[] uiSpriteArr;
	public string[] onPressSpriteArr;
	public string[] onUpSpriteArr;
	public bool isSnapSize;

	public bool isPlaySFX;
	public SFXUI sfxUI;

	public bool isDragScrollView;

	private bool _isPress = false;
	private bool _isEnable = true;

	/// <summary>
	/// _timer and isClicked form the click cooldown: OnClick sets isClicked, and Update counts
	/// _timer up and clears both once it reaches onClickTimeLimit.
	/// </summary>
	private float _timer;
	private bool isClicked;
	public float onClickTimeLimit = 0.5f;

	public UISprite eventBadge;

	/// <summary>
	/// With the default 0.5 seconds at 60 frames per second, _timer reaches 0.5 after about 30
	/// frames and the next frame resets it, so a second click is accepted roughly 31 frames after
	/// the first.
	/// </summary>
	protected virtual void Update()
	{
		if(isClicked){
			if(_timer < onClickTimeLimit){
				_timer += Time.deltaTime;
			}else{
				_timer = 0;
				isClicked = false;
			}
		}

		// While the event badge is active, its alpha follows the shared
		// AnimationHelper.globalAlpha each frame.
		if(eventBadge != null && eventBadge.gameObject.activeSelf){
			eventBadge.alpha = AnimationHelper.globalAlpha;
		}
	}

	/// <summary>
	/// Passing string.Empty clears the label when uiLabel is set; image from the base class is then
	/// filled from this object if it is still null.
	/// </summary>
	public void Init(SimpleCallback cb, EventTriggerType trigger = EventTriggerType.PointerClick)
	{
		Init(cb, string.Empty, trigger);

		if(image == null){
			image = gameObject.GetComponent<Image>();
		}
	}
	
	public void Init(SimpleCallback cb, string text, EventTriggerType trigger = EventTriggerType.PointerClick)
	{
		// Clearing both lists makes cb the only callback; they are cleared and filled together so
		// that index i of callback stays paired with index i of triggerType.
		callback.Clear();
		triggerType.Clear();

		callback.Add(cb);
		triggerType.Add(trigger);




		if(uiLabel != null){
			uiLabel.text = text;
		}
	}

	public void AddCallback(SimpleCallback cb, EventTriggerType trigger)
	{
		// Appends without clearing, so one trigger can hold several callbacks, each run in
		// registration order.
		callback.Add(cb);
		triggerType.Add(trigger);
	}

	public void SetLabel(string text)
	{
		if(uiLabel != null){
			uiLabel.text = text;
		}
	}

	public bool isEnable 
	{
		get{
			return _isEnable;
		}
		set{
			_isEnable = value;
		}

	}

	#region mouse

	/// <summary>
	/// Calls the base handler once per PointerClick entry, so two click registrations run it twice
	/// and none runs it zero times.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
	{
		for(int i=0; i<triggerType.Count; i++){
			if(triggerType[i] == EventTriggerType.PointerClick){
				if(_isEnable == true){
					base.OnPointerClick(eventData);
				}
			}
		}
	}

	public void OnClick()
	{
		// isClicked is set before the callbacks run, so a callback that calls OnClick again
		// returns here at once.
		if(!_isEnable || isClicked)
            return;

        isClicked = true;

		for(int i=0; i<triggerType.Count; i++)
		{
			if(triggerType[i] == EventTriggerType.PointerClick)
            {
				if(callback[i] != null){
					callback[i].SendCallback();
				}
			}
		}

		// The sound plays after the callbacks, whether or not any PointerClick entry exists.
		if(isPlaySFX)
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(sfxUI);
	}

	public void OnPress(bool isPress)
	{
		if(!_isEnable)
            return;

		// _isPress records the held state that OnDragOver and OnDragOut require.
		_isPress = isPress;

		if (isPress){
			SetSpritePress(true);

			for (int i = 0; i < triggerType.Count; i++)
			{
				if (triggerType[i] == EventTriggerType.PointerDown)
				{
					callback[i].SendCallback();
				}
			}

		}else{
			SetSpritePress(false);

			for (int i = 0; i < triggerType.Count; i++){
				if (triggerType[i] == EventTriggerType.PointerUp){
					callback[i].SendCallback();
				}
			}
		}
		
	}

	public void OnDragStart() 
	{ 
		if(!_isEnable)
            return;
	
		for (int i = 0; i < triggerType.Count; i++)
		{
			if (triggerType[i] == EventTriggerType.BeginDrag)
			{
				callback[i].SendCallback();
			}
		}
	}
	
	public void OnDrag(Vector2 delta) { 
		if(!_isEnable)
            return;

		for (int i=0; i<triggerType.Count; i++){
			if (triggerType[i] == EventTriggerType.Drag){
				callback[i].SendCallback();
			}
		}
	}

	public void OnDragEnd() { 
		if(!_isEnable)
            return;

		for (int i = 0; i < triggerType.Count; i++){
			if (triggerType[i] == EventTriggerType.EndDrag){
				callback[i].SendCallback();
			}
		}
	}

	/// <summary>
	/// Runs only while the press recorded by OnPress is held; with isDragScrollView set, the
	/// pressed sprites stay unchanged and only the PointerEnter callbacks run.
	/// </summary>
	public void OnDragOver() { 
		if(!_isPress)
            return;

		if(!isDragScrollView){
			SetSpritePress(true);
		}

		for (int i = 0; i < triggerType.Count; i++){
			if (triggerType[i] == EventTriggerType.PointerEnter){
				callback[i].SendCallback();
			}
		}
	}

	public void OnDragOut() { 
		if(!_isPress)
            return;


		if(!isDragScrollView){
			SetSpritePress(false);
		}

		
		for (int i = 0; i < triggerType.Count; i++){
			if (triggerType[i] == EventTriggerType.PointerExit){
				callback[i].SendCallback();
			}
		}
	}

	#endregion

	#region PRIVATE
	/// <summary>
	/// Each uiSpriteArr[i] takes the name at index i of onPressSpriteArr or onUpSpriteArr, so a
	/// non-empty name array needs at least as many entries as uiSpriteArr. An empty array leaves
	/// the sprites as they are; for example, two sprites with an empty onUpSpriteArr keep their
	/// pressed look after release.
	/// </summary>
	public void SetSpritePress(bool isPress){

		if(isPress == true){
			if(onPressSpriteArr.Length > 0){
				for(int i=0; i<uiSpriteArr.Length; i++){
					uiSpriteArr[i].spriteName = onPressSpriteArr[i];
				
					if(isSnapSize){
						uiSpriteArr[i].MakePixelPerfect();
					}
				}
			}
		}else{
			if(onUpSpriteArr.Length > 0){
				for(int i=0; i<uiSpriteArr.Length; i++){
					uiSpriteArr[i].spriteName = onUpSpriteArr[i];
					if(isSnapSize){
						uiSpriteArr[i].MakePixelPerfect();
					}
				}
			}
		}
	}
	#endregion
}

/// <summary>
/// Holds one slot per parameter type, but only the slot named by paramType is invoked; a later
/// SetCallback of another type switches paramType and leaves the earlier slot set but unused.
/// </summary>
public class SimpleCallback 
{
	public enum ParamType { None, INT, FLOAT, BOOL, STRING, VECTOR3, GAMEOBJECT, TRANSFORM, SIMPLECALLBACK, OBJECT }
	public CallbackData<int> CallbackDataInt;
	public CallbackData<float> CallbackDataFloat;
	public CallbackData<bool> CallbackDataBool;
	public CallbackData<string> CallbackDataString;
	public CallbackData<Vector3> CallbackDataVector3;
	public CallbackData<GameObject> CallbackDataGameObject;
	public CallbackData<Transform> CallbackDataTransform;
	public CallbackData<SimpleCallback> CallbackDataSimpleCallback;
	public CallbackDataNoParm CallbackDataNoParm;
	public CallbackDataObj CallbackDataObj;
	
	public ParamType paramType = ParamType.None;

	public SimpleCallback(CallbackData<int> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<float> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<bool> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<string> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<Vector3> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<GameObject> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<Transform> cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackDataNoParm cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackDataObj cbData)
	{
		SetCallback (cbData);
	}

	public SimpleCallback(CallbackData<SimpleCallback> cbData)
	{
		SetCallback (cbData);
	}

	/// <summary>
	/// Wraps a plain action as a no-parameter callback, leaving paramType at None.
	/// </summary>
	public SimpleCallback(System.Action action)
	{
		CallbackDataNoParm callbackData = new CallbackDataNoParm(action);
        SetCallback(callbackData);
	}

	public void SetCallback(CallbackData<int> cbData)
	{
		paramType = ParamType.INT;
		CallbackDataInt = cbData;
	}

	public void SetCallback(CallbackData<float> cbData)
	{
		paramType = ParamType.FLOAT;
		CallbackDataFloat = cbData;
	}

	public void SetCallback(CallbackData<bool> cbData)
	{
		paramType = ParamType.BOOL;
		CallbackDataBool = cbData;
	}

	public void SetCallback(CallbackData<string> cbData)
	{
		paramType = ParamType.STRING;
		CallbackDataString = cbData;
	}

	public void SetCallback(CallbackData<Vector3> cbData)
	{
		paramType = ParamType.VECTOR3;
		CallbackDataVector3 = cbData;
	}

	public void SetCallback(CallbackData<GameObject> cbData)
	{
		paramType = ParamType.GAMEOBJECT;
		CallbackDataGameObject = cbData;
	}

	public void SetCallback(CallbackData<Transform> cbData)
	{
		paramType = ParamType.TRANSFORM;
		CallbackDataTransform = cbData;
	}

	public void SetCallback(CallbackData<SimpleCallback> cbData)
	{
		paramType = ParamType.SIMPLECALLBACK;
		CallbackDataSimpleCallback = cbData;
	}

	public void SetCallback(CallbackDataNoParm cbData)
	{
		paramType = ParamType.None;
		this.CallbackDataNoParm = cbData;
	}

	public void SetCallback(CallbackDataObj cbData)
	{
		paramType = ParamType.OBJECT;
		this.CallbackDataObj = cbData;
	}

	/// <summary>
	/// Example: new SimpleCallback(new CallbackData&lt;int&gt;(f, 5)) sets paramType to INT, and
	/// this call then runs f(5).
	/// </summary>
	public void SendCallback()
	{
		switch(paramType){
			case ParamType.INT :
			CallbackDataInt.SendCallback();
			break;

			case ParamType.FLOAT :
			CallbackDataFloat.SendCallback();
			break;
			
			case ParamType.BOOL :
			CallbackDataBool.SendCallback();
			break;
			
			case ParamType.STRING :
				CallbackDataString.SendCallback();
			break;
			
			case ParamType.VECTOR3 :
			CallbackDataVector3.SendCallback();
			break;
			
			case ParamType.GAMEOBJECT :
			CallbackDataGameObject.SendCallback();
			break;
			
			case ParamType.TRANSFORM :
			CallbackDataTransform.SendCallback();
			break;
            case ParamType.SIMPLECALLBACK:
                CallbackDataSimpleCallback.SendCallback();
            break;
			case ParamType.None :
				this.CallbackDataNoParm.SendCallback();
				break;
			case ParamType.OBJECT :
				this.CallbackDataObj.SendCallback();
				break;
		}
	}

	public void OnPointerClick()
	{
		SendCallback();
	}



}

/// <summary>
/// Stores an action and an object parameter; SendCallback passes whatever parameter is stored at
/// call time, so SetParm after registration changes what the action receives.
/// </summary>
public class CallbackDataObj
{
    private System.Action<object> _action;
	private object _param;

	public CallbackDataObj(System.Action<object> action, object param)
    {
        _action = action;
        _param = param;
    }

    

	public void SetAction(System.Action<object> action)
	{
		_action = action;
	}

	public void SetParm(object param)
	{
		_param = param;
	}

    public void SendCallback()
    {
        _action(_param);
    }
}


/// <summary>
/// Typed form of CallbackDataObj; the parameterless constructor leaves the action unset, so
/// SetAction must be called before SendCallback.
/// </summary>
public class CallbackData<T> 
{
	private System.Action<T> _action;
	private T _param;
	

	public CallbackData(){
	}
	
	public CallbackData(System.Action<T> action, T param){
		_action = action;
		_param = param;
	}

	public void SetAction(System.Action<T> action){
		_action = action;
	}

	public void SetParm(T param){
		_param = param;
	}

	public void SendCallback(){
		_action(_param);
	}
}
