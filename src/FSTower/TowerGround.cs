/*
 * Drives the tower's ground: a static physics floor that reacts to blocks landing on it, plus a
 * rotating model, a color mask and a spot light whose spin, scale and color follow the
 * controller's drag chain and fever state. Update advances the rotation from rotateSpeed unless a
 * combo-chain charge coroutine is turning the ground itself. It also keeps the spot light's length
 * and color tied to the chain stats. Skill and fever effects open and close by easing their X
 * scale in coroutines. Per-effect coroutine handles let a new open or close cancel the previous
 * one. Update depends on the controller that Init fetches.
 */
using UnityEngine;
using System.Collections;

namespace FSTower
{
public class TowerGround : MonoBehaviour
{
    public const float IdleRotateSpeed         = 0f;
    public const float OnDragRotateSpeed       = 6f;
    public const float NormalRotateSpeed       = 40f;
    /// <summary>
    /// Also used as the 360-degree wrap in rotateDegree.
    /// </summary>
    public const float InitDragRotateSpeed     = 360f;
    public const float FeverRotateSpeed        = -180f;
    
    private FSTowerController _tower;
    public TowerGroundModel modelRenderer;
    public TowerGroundGlow groundColorMask;
    public TowerGroundSpotLight groundSpotLight;
    public GameObject[]			eliminateSkillEffect;
	public GameObject feverModeEffect;
    /// <summary>
    /// Per-type handles for the open and close coroutines, indexed the same way as
    /// eliminateSkillEffect.
    /// </summary>
    private Coroutine[] _eliminateSkillEffectStartCo;
    private Coroutine[] _eliminateSkillEffectStopCo;

    internal B2Body body;
    private GoTweenChain _towerTween;
    /// <summary>
    /// Counts the drag-effect callbacks that have run.
    /// </summary>
    private int _dragCount;

    /// <summary>
    /// Degrees per second that Update adds to rotateDegree.
    /// </summary>
    public float rotateSpeed;

    /// <summary>
    /// Non-null while ChargeComboChainCo is turning the ground; Update skips its own rotation
    /// during that time.
    /// </summary>
    private Coroutine _chargeComboChainCoroutine;
    private Coroutine rotateAccelerationCoroutine;
    /// <summary>
    /// Non-null while a spot light fade runs; Update leaves ScaleY alone during that time.
    /// </summary>
    private Coroutine _openSpotLightCoroutine;

    public void Init()
    {
        _tower = BaseSingleton<FSTowerController>.GetInstance();
        B2Shape s = new B2Shape(0, 0.3f, 0);
        // A single box fixture, centred 5 units below the body origin, forms the floor.
        s.AddShape(BoxShape.Create(0, new Vector2(100, 10), new Vector2(0, -5)));
        body = B2Body.Create(s);
        body.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
        body.Position = new Vector2(0f, 0f);
        body.Angle = 0;
        
        // Every contact start on the floor is routed to OnCollision.
        body.AddOnCollisionStartHandler(OnCollision);

        _eliminateSkillEffectStartCo = new Coroutine[eliminateSkillEffect.Length];
        _eliminateSkillEffectStopCo = new Coroutine[eliminateSkillEffect.Length];
        
        _dragCount = 0;

		// 預先啟動一次，作為早期Lazy Storage
        _PreloadEff();
    }
    
    void OnDestroy()
    {
    	modelRenderer = null;
    	groundColorMask = null;
    	groundSpotLight = null;
    	for(int i = 0; i < eliminateSkillEffect.Length; ++i){
    		eliminateSkillEffect[i] = null;
    	}
    	eliminateSkillEffect = null;
    	feverModeEffect = null;
    	body = null;
    	_towerTween = null;
    }
    
    void _PreloadEff()
    {
        StartCoroutine(_PreloadEffCo());
    }
    
    IEnumerator _PreloadEffCo()
    {
		var preloadRT = RenderTextureHolder.Current;
        _tower.Preload();
    
    	Vector3 pos = new Vector3(105.6f, 169.5f, 7.8f);

        // Each UI effect is shown once here and hidden again further down.
        BaseSingleton<Battle2DGui>.GetInstance().ShowChargeEffect(AttributeType.Fire, pos, 0, false);
        
        pos.x = 0.5f;
        pos.y = 0.3f;
        var uiComboWording   	 = BaseSingleton<Battle2DGui>.GetInstance().ShowComboWordingUi(1, 0, pos);
        var uiHealUpgrade    	 = BaseSingleton<Battle2DGui>.GetInstance().ShowHealUpgradeUi(pos);
	   	PlayDragEffect();
	   	PlayFeverModeEffect();
		// The fever effect stays open for this short wait before it is closed.
		yield return CoroutineReturnHelper.shortWait0070;
	   	StopFeverModeEffect();



	    BaseSingleton<Battle2DGui>.GetInstance().DisableComboWordingUi(uiComboWording);
	    BaseSingleton<Battle2DGui>.GetInstance().DisableHealUpgradeUi(uiHealUpgrade);


        yield return 1;
    }
  
  public void PlayDragEffect(System.Action callback = null)
  {
    // Without a callback nothing is scheduled and the counter is left unchanged.
    if(callback != null){
      StartCoroutine(_playDragEffect_Co(callback));
    }
  }
  
  IEnumerator _playDragEffect_Co(System.Action calback)
  {
    // The counter update and the callback happen 0.7 seconds after the call.
    yield return new WaitForSeconds(0.7f);
    _dragCount++;
    calback();
  }

	public void PlayEliminateSkillEffect(int type)
	{
        // Skill effects are shown only while drag time remains.
        if (RoundTimeController.GetInstance().CurrentDragTime <= 0)
        {
            return;
        }
        
        // Valid types are 1 to Length-1; slot 0 is never used.
        if(type < 1 || type >= eliminateSkillEffect.Length){
			return;
		}

        // If the effect is already open and no close has been started for it, only the sound plays
        // again.
        if (_eliminateSkillEffectStopCo[type] == null && eliminateSkillEffect[type] != null && eliminateSkillEffect[type].activeInHierarchy)
        {
            PlayEliminateSkillSFX(type);
            return;
        }
        
        // Hiding all the others keeps one skill effect visible at a time.
        for(int i = 0; i < eliminateSkillEffect.Length;++i){
			if(eliminateSkillEffect[i] != null && eliminateSkillEffect[i].activeInHierarchy){
				eliminateSkillEffect[i].SetActive(false);
			}
		}
		
        System.Action callback = delegate()
        {
            TowerEliminateBGColor.OnOffFinish(true);
        };
        
        // A pending close for this type is cancelled so it cannot shrink the effect while it
        // reopens.
        if (_eliminateSkillEffectStopCo[type] != null)
        {
            StopCoroutine(_eliminateSkillEffectStopCo[type]);
            _eliminateSkillEffectStopCo[type] = null;
            // Opens by easing X scale from 0 to 1.5 over 0.3 s, then settling to 1 over 0.3 s, and
            // then reports the finished opening to TowerEliminateBGColor.
            _eliminateSkillEffectStartCo[type] = StartCoroutine(OnEffectCo(eliminateSkillEffect[type], 0.3f, 1.5f, 0.3f, 1f, callback));
            PlayEliminateSkillSFX(type);
            return;
        }
        _eliminateSkillEffectStartCo[type] = StartCoroutine(OnEffectCo(eliminateSkillEffect[type], 0.3f, 1.5f, 0.3f, 1f, callback));
        PlayEliminateSkillSFX(type);
	}
	
	public void StopEliminateSkillEffect(int type)
	{
		if(type < 1 || type >= eliminateSkillEffect.Length){
			return;
		}
		
		// An effect that is already inactive needs no closing.
		if(!eliminateSkillEffect[type].activeSelf)
			return;

		// A running open is stopped so it cannot grow the effect again, and its finish callback
		// then never fires.
		if(_eliminateSkillEffectStartCo[type] != null){
			StopCoroutine(_eliminateSkillEffectStartCo[type]);
			_eliminateSkillEffectStartCo[type] = null;
		}
		
        TowerEliminateBGColor.OnOffFinish(false);
		// Shrinks X scale from 1 to 0 over 0.4 s and deactivates the object once it reaches 0.
		_eliminateSkillEffectStopCo[type] 	= StartCoroutine(OnOffEffectCo(eliminateSkillEffect[type], 0.4f, 1, 0, false));
	}

    void PlayEliminateSkillSFX(int type)
    {
        // Types 1 to 7 each have their own sound; any other type plays nothing.
        switch (type)
        {
            case 1:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill1);
                break;
            case 2:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill2);
                break;
            case 3:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill3);
                break;
            case 4:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill4);
                break;
            case 5:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill5);
                break;
            case 6:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill6);
                break;
            case 7:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EliminateSkill7);
                break;
        }
    }
    
    public void StopAllEffect()
    {
        // Starts at 1 to match the valid type range.
        for (int i = 1; i < eliminateSkillEffect.Length; ++i)
        {
            StopEliminateSkillEffect(i);
        }
        StopFeverModeEffect();
    }
    
    public void StartFever()
    {
    	for(int i = 1; i < eliminateSkillEffect.Length; ++i){
			StopEliminateSkillEffect(i);
		}
    	// The fade runs under the shared spot light handle, so Update does not override the
    	// light's length meanwhile.
    	_openSpotLightCoroutine = StartCoroutine(OpenSpotLightByFever());
    }
    
    
    public void EndFever()
    {
    	// Fades the spot light out and then restores color 0.
    	ResetSpotLight();
    }
    
	public void PlayFeverModeEffect()
	{
		// Guards against a second start; the subscription below is paired with the unsubscription
		// in StopFeverModeEffect.
		if(feverModeEffect.activeInHierarchy)
			return;
		
		StartCoroutine(OnOffEffectCo(feverModeEffect, 0.2f, 0, 1, true));
		// While the fever effect is on, each finished merge plays a one-shot on its FeverEffect
		// component.
		_tower.MergeFinishEvent += FeverModeEffectOnMergeEnd;
	}
	
	public void StopFeverModeEffect()
	{
		if(!feverModeEffect.activeInHierarchy)
			return;
		
		StartCoroutine(OnOffEffectCo(feverModeEffect, 0.2f, 1, 0, false));
		_tower.MergeFinishEvent -= FeverModeEffectOnMergeEnd;
	}
	
	private void FeverModeEffectOnMergeEnd(System.Object sender, MergeFinishEventArgs mergeEvent)
	{
		FeverEffect comp = feverModeEffect.GetComponent<FeverEffect>();
		if(comp == null)
			return;
			
		comp.PlayOneShot();
	}
    
	IEnumerator OnEffectCo
	(
		GameObject go,		//动画物件
		float duration1,	//动画1的时间
		float target1, 		//动画1的目标值 
		float duration2, 	//动画2的时间
		float target2,		//动画2的目标值
		System.Action callback = null
	)
	{
		go.SetActive(true);
		float progress 						= 0.0f;
		
		Transform trans 					= go.transform;
		Vector3 s 							= trans.localScale;
		
		// Progress grows by deltaTime/duration each frame; at 60 fps a 0.3 s phase advances about
		// 0.056 per frame and takes about 18 frames.
		while (progress < 1.0f)
		{
			s.x = GameMaths.EaseOutSine(0, target1, progress);

			trans.localScale = s;

			yield return 1;

			progress += Time.deltaTime / duration1;
		}
		// The last frame drawn in the loop had progress below 1, so the exact target is set here.
		s.x = target1;
		trans.localScale = s;
		
		progress 							= 0.0f;
		while (progress < 1.0f)
		{
			s.x = GameMaths.EaseOutSine(target1, target2, progress);

			trans.localScale = s;

			yield return 1;

			progress += Time.deltaTime / duration2;
		}
		s.x = target2;
		trans.localScale = s;
		
		if (callback != null)
		{
			callback();
		}
	}
	
	IEnumerator OnOffEffectCo
	(
		GameObject go,	//动画物件
		float duration,	//动画1的时间
		float startX, 		//物件的起始X值
        float targetX, 		//物件的目标X值
        bool isOn,			//要开启or关闭动画
        System.Action callback = null
	)
	{
		float progress 						= 0.0f;

		Transform trans 					= go.transform;
		Vector3 s 							= trans.localScale;
		
		while (progress < 1.0f)
		{
			s.x = GameMaths.EaseOutQuad(startX, targetX, progress);
			trans.localScale = s;
			
			// Opening only ever activates the object and closing only ever deactivates it, so an
			// open never hides the effect, and a close hides it only once X is 0 or below.
			if(s.x > 0){
				if(isOn)
					go.SetActive(true);
			}else{
				if(!isOn)
					go.SetActive(false);
			}

			yield return 1;
			
			progress += Time.deltaTime / duration;
		}
		s.x = targetX;
		trans.localScale = s;
		
		if(s.x > 0){
			if(isOn)
				go.SetActive(true);
		}else{
			if(!isOn)
				go.SetActive(false);
		}
		
		if (callback != null)
		{
			callback();
		}
	}
    
    public bool OnCollision(FarseerPhysics.Dynamics.Fixture a, FarseerPhysics.Dynamics.Fixture b, FarseerPhysics.Dynamics.Contacts.Contact contact)
    {
		// Ground contacts are ignored while building; returning true keeps the contact active.
		if(_tower.building){
			return true;
		}
		
		FSTowerBlock block = null;
        // The block can be on either fixture: b is checked when a's body carries none, and block
        // stays null if neither body carries one.
        if (a.Body.UserData != null 
			&& a.Body.UserData is FSTowerBlock)
        { 
			block = a.Body.UserData as FSTowerBlock; 
		}
        else
        { 
			block = b.Body.UserData as FSTowerBlock; 
		}
		
		_tower.blockOpHelper.PlayBrickOnGroundSFX();
		
		// During the initial drop, a landing also winds the ground rotation down to 0 over 1.2 s.
		if(_tower.ContainsTowerEvent(TowerEventType.InitDrop)){
			_tower.SetGroundRotate();
			StartRotate(0, false, 1.2f);
		}
  		
  		if(block != null){
      	// A block with index 0 touching the ground does not count as a collapse.
      	if(block.Index == 0)	return true;
  		}
  		
		// The first other block to touch the ground marks the tower collapsed and records one
		// collapse; later contacts find the event already present.
		if (block != null && !_tower.ContainsTowerEvent(TowerEventType.Collapsed))
		{
		      	_tower.AddTowerEvent(TowerEventType.Collapsed, block);
		    	BattleStatController.RecordTowerCollapseTimes();
		}
		
		return true;
    }
         
    
    public float alpha {
  	    get { return modelRenderer.Alpha; }
  	    set { 
  	    	modelRenderer.Alpha = value;
    		groundColorMask.Alpha	= value;
		}
    }
  
	public void FadeIn() {
	  // The tween looks up the property by the name "alpha", so renaming that property would break
	  // both fades.
	  Go.to(this, AnimationTime.TowerBlockFadingTime, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.CubicOut));
	}
	
	public void FadeOut() {
	  Go.to(this, AnimationTime.TowerBlockFadingTime, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.CubicIn));
	}

    private void Update()
    {
		if (_tower.isPause)
        {
            return;
        }
        
        if (_chargeComboChainCoroutine == null)
        {
            // Example: at a speed of 40, the ground turns 40 degrees per second, and the setter
            // wraps the sum.
            rotateDegree += rotateSpeed * Time.deltaTime;
        }

        if (_openSpotLightCoroutine == null && _tower.state == TowerState.Dragging){
	        // Example: a 2 s chain gives a length of 0.3.
	        groundSpotLight.ScaleY = _tower.stat.chainDuration * 0.15f;
        }

        // A chain count beyond the table's last index uses the last entry, and that entry is
        // itself an index into the spot light colors.
        int speotLightColorIndex = Mathf.Clamp(_tower.stat.chainCount, 0, FSTowerSettings.SPOT_LIGHT_COMBO_CHAIN_COLOR.Length - 1);
        speotLightColorIndex = FSTowerSettings.SPOT_LIGHT_COMBO_CHAIN_COLOR[speotLightColorIndex];
        groundSpotLight.SetColor(PublicColor.towerGroundSpotLightColor[speotLightColorIndex]);
    }

    public float rotateDegree
    {
        set
        {
            // Wraps the angle into [0, 360): 370 becomes 10, and -30 becomes 330.
            while (value >= InitDragRotateSpeed){
                value -= InitDragRotateSpeed;
            }
            while (value < 0){
                value += InitDragRotateSpeed;
            }

            Vector3 ro = modelRenderer.tf.localEulerAngles;
            ro.y = value;
            modelRenderer.tf.localEulerAngles = ro;
            
            ro = groundColorMask.tf.localEulerAngles;
            ro.y = value;
            groundColorMask.tf.localEulerAngles = ro;

            groundSpotLight.Rotation = value;
        }
        get
        {
            // Read back from the model, whose local Euler angles Unity reports in the range 0 to
            // 360.
            return modelRenderer.tf.localEulerAngles.y;
        }
    }

    public void ChargeComboChain(float comboChain, float chainDuration)
    {
        // A charge is ignored while the rotation speed is still being ramped.
        if (rotateAccelerationCoroutine != null)
        {
            return;
        }

        _chargeComboChainCoroutine = StartCoroutine(ChargeComboChainCo(comboChain, chainDuration));

        if (_openSpotLightCoroutine != null)
        {
            StopCoroutine(_openSpotLightCoroutine);
            _openSpotLightCoroutine = null;
        }
        _openSpotLightCoroutine = StartCoroutine(OpenSpotLightByComboChainCo());
    }

    IEnumerator ChargeComboChainCo(float comboChain, float chainDuration)
    {
        float animationSpeed = 1;

        float progress = 0;
        float start = rotateDegree;
        // Turns backwards by NormalRotateSpeed for each second of chain time beyond the charge
        // duration; with a 3 s chain and a 1 s charge duration, the target is 80 degrees behind
        // the start.
        float target = rotateDegree - (chainDuration - AnimationTime.TowerGroundChargeComboChainDuration) * NormalRotateSpeed;
        float delta = 0;
        while (progress < 1.0f)
        {
			// Delta overshoots to 1.1 during the first 90% of the run and settles back to 1 in the
			// last 10%.
			if (progress < 0.9f)
			{
				delta = GameMaths.EaseOutCirc(0f, 1.1f, progress / 0.9f);
			}
			else
			{
				delta = GameMaths.EaseOutExpo(1.1f, 1f, (progress - 0.9f) / 0.1f);
			}

            // Start and target are unwrapped and the setter wraps each result; with start 10,
            // target -70 and delta 1.1, the angle is -78, stored as 282.
            rotateDegree = start + delta * (target - start);

            yield return 1;

            // With animationSpeed at 1, the run lasts exactly TowerGroundChargeComboChainDuration.
            progress += Time.deltaTime / ( AnimationTime.TowerGroundChargeComboChainDuration / animationSpeed );
        }
        rotateDegree = target;

        _chargeComboChainCoroutine = null;
    }

    public void StartRotate(float speed = 30, bool immediate = false, float duration = 0.2f)
    {
        if (immediate)
        {
            rotateSpeed = speed;
            // The immediate path resets the controller's ground rotate priority to -1 right away;
            // the ramped path does so only once the ramp finishes.
            _tower._groundRotateSpeedPriority = -1;
            return;
        }

        if (rotateAccelerationCoroutine != null)
        {
            StopCoroutine(rotateAccelerationCoroutine);
        }
        // A running ramp is replaced, and the new ramp starts from whatever speed the old one had
        // reached.
        rotateAccelerationCoroutine = StartCoroutine(RotateAccelerationCo(speed, duration));
    }
    IEnumerator RotateAccelerationCo(float speed = 40, float duration = 0.2f)
    {
        float progress = 0.0f; 
        float start = rotateSpeed;
        float target = speed;
        while (progress < 1)
        {
            rotateSpeed = GameMaths.Linear(start, target, progress);
            // Progress is advanced before the yield, so the loop can end short of the target; the
            // target is set after the loop.
            progress += (Time.deltaTime / duration);
            yield return 1;
        }
        rotateSpeed = target;
        
        // Clearing the handle lets ChargeComboChain run again.
        rotateAccelerationCoroutine = null;
        _tower._groundRotateSpeedPriority = -1;
    }

    public void OpenSpotLightByComboChain()
    {
        if (_openSpotLightCoroutine != null)
        {
            StopCoroutine(_openSpotLightCoroutine);
            _openSpotLightCoroutine = null;
        }
        _openSpotLightCoroutine = StartCoroutine(OpenSpotLightByComboChainCo());
    }
    IEnumerator OpenSpotLightByComboChainCo()
    {
        yield return StartCoroutine(groundSpotLight.FadeInTo(_tower.stat.chainDuration * 0.15f, 0.5f));
        // Clearing the handle lets Update drive the light's length again.
        _openSpotLightCoroutine = null;
    }
    IEnumerator OpenSpotLightByFever()
    {
        yield return StartCoroutine(groundSpotLight.FadeInTo(0.3f, 0.5f));
        _openSpotLightCoroutine = null;
    }
    
    public void ResetSpotLight()
    {
        _openSpotLightCoroutine = StartCoroutine(ResetSpotLightCo());
    }
    IEnumerator ResetSpotLightCo()
    {
        yield return StartCoroutine(groundSpotLight.FadeOutFromCurrent(0.5f));
        groundSpotLight.SetColor(PublicColor.towerGroundSpotLightColor[0]);
        _openSpotLightCoroutine = null;
    }

}
}
