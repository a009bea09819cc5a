/*
 * Runs a gate close-and-open transition: StartAni plays the close animation, a sound and a camera
 * shake, then shows the loading object and runs its callbacks. EndAni later hides the loading
 * object and plays an open animation chosen by YPData.gameState. It may show a loading dialog,
 * then drops its scene references and runs its own callback. GameUtils.isGateMoving stays true
 * from the start of each sequence until its final steps. _EndAni nulls camera, goLoading and
 * loadingParticle and destroys the animator, which StartAni uses, so StartAni must come before
 * EndAni on a given instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DoorOperation : MonoBehaviour
{
	public UIRoot uiRoot;
	public Camera camera;
	public Animator animator;
	public GameObject goLoading;
	public ParticleSystem loadingParticle;

	private SimpleCallback _startAniCompletedPreCallback;
	private SimpleCallback _startAniCompletedPostCallback;
	private SimpleCallback _endAniCompletedCallback;
	
	/// <summary>
	/// Both callbacks are stored and run after the close sequence, the first before the second;
	/// either may be null and is then skipped.
	/// </summary>
	public void StartAni(SimpleCallback callback = null, SimpleCallback callback2 = null)
	{
		_startAniCompletedPreCallback = null;
		_startAniCompletedPostCallback = null;
		
		GameUtils.isGateMoving = true;
		_startAniCompletedPreCallback = callback;
		_startAniCompletedPostCallback = callback2;
		
		StartCoroutine(_StartAni());
    }

    private IEnumerator _StartAni()
    {
		if (MenuSceneSingleton<MenuController>.GetInstance() != null)
		{
			MenuSceneSingleton<MenuController>.GetInstance().goWorldMapCardButton.SetActive(false);
		}
	    
		// The staged waits that follow space out the sound, the shake and the loading display
		// after the close animation starts.
		animator.Play("DoorToBattle_Close");
		
		yield return CoroutineReturnHelper.shortWait0030;
		
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.CloseGate);
		
		yield return CoroutineReturnHelper.shortWait0070;
		
		Go.to(camera.transform, 0.4f, new GoTweenConfig().shake(Vector3.one * 0.08f, GoShakeType.Position));
	
		yield return CoroutineReturnHelper.shortWait0100;
		
		// The particle size scales inversely with the UI root's manual height, so doubling
		// manualHeight halves startSize.
		loadingParticle.startSize = (743.9096f/uiRoot.manualHeight);
		goLoading.SetActive(true);
		camera.enabled = true;
		
		if (_startAniCompletedPreCallback != null)
		{
			_startAniCompletedPreCallback.SendCallback();
		}
		
		if (_startAniCompletedPostCallback != null)
		{
			_startAniCompletedPostCallback.SendCallback();
		}
		
		GameUtils.isGateMoving = false;
		
		// Cleared so that a later StartAni cannot run the same callbacks again.
		_startAniCompletedPreCallback = null;
		_startAniCompletedPostCallback = null;
    }
    
    public void PostStartAni()
    {
    }
    
    public void EndAni(SimpleCallback callback = null)
    {
        GameUtils.isGateMoving = true;

		_endAniCompletedCallback = callback;

		StartCoroutine(_EndAni());
    }
    
    public void StopLoading() 
    {
	    goLoading.SetActive(false);
    }
    
    public void PreEndAni()
    {
    }
    
    private IEnumerator _EndAni()
    {
	    if (BaseSingleton<Battle2DGui>.GetInstance() != null)
	    {
		    BaseSingleton<Battle2DGui>.GetInstance().uiContainer.alpha = 1.0f;
	    }
	    
	    goLoading.SetActive(false);
	    
	    // During battle, the vertical open variant plays and its shake is delayed by 1.3 seconds.
	    // Any other state uses the second variant with an immediate shake.
	    if (YPData.gameState == GameState.Battling)
	    {
		    animator.Play("DoorToBattle_Open");
		    Go.to(camera.transform, 0.4f, new GoTweenConfig().shake(Vector3.one * 0.05f, GoShakeType.Position).setDelay(1.3f));
		    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.OpenGateVertical);
	    }
	    else
	    {
		    animator.Play("DoorToBattle_Open2");
	    	Go.to(camera.transform, 0.4f, new GoTweenConfig().shake(Vector3.one * 0.05f, GoShakeType.Position));
		    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.OpenGate);
	    }
	    
	    yield return CoroutineReturnHelper.shortWait0100;
	       
	    // A loading dialog appears only after a lost or quit battle, and only on a floor that is
	    // not a cycle floor.
	    if (YPData.gameState == GameState.LoseBattle || YPData.gameState == GameState.QuitBattle)
	    {
	    	if (!YPData.IsCycleFloor())
	    	{
	    		DialogManager.GetInstance().ShowLoadingDialog();
	    	}
	    }
	    
	    yield return CoroutineReturnHelper.shortWait0120;
	    
	    GameUtils.isGateMoving = false;

	    // The callback below runs after these references are released, so it must not rely on this
	    // component's camera, animator or loading objects.
	    uiRoot = null;
	    camera = null;
	    DestroyObject(animator);
	    goLoading = null;
	    loadingParticle = null;
	        
	    if (_endAniCompletedCallback != null)
	    {
	    	_endAniCompletedCallback.SendCallback();
	    }
	    
	    if (BaseSingleton<Battle2DGui>.GetInstance() != null)
	    {
		    BaseSingleton<Battle2DGui>.GetInstance().uiContainer.alpha = 1.0f;
	    }

	    _startAniCompletedPostCallback = null;
    }
}
