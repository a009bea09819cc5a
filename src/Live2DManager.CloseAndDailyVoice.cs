/*
 * Runs the close, re-entry and daily-voice flows of the Live2D chat-bot screen. Close marks the
 * stage as Closing and stops every coroutine and invoke. It then starts _Close, which fades or
 * slides the view out, unloads atlases and chains into CloseCompleted for the final cleanup. The
 * daily-voice path starts in _DV_Success, which stores the server response. _GoDailyVoice then
 * starts two parallel downloads plus waiters that poll shared flags (_finishDVPicLoading,
 * _finishDVVOLoading, _isTextBoardTweenScaleCompleted, _isDownloadIncomplete). When those flags
 * are set, the board is shown, the voice plays, and a 0.1 s invoke steps expressions and motions
 * along the timed list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Live2DManager : MonoBehaviour
{
	/// <summary>
	/// Restores a page the user returns to: it resets the page for the current stage, then opens
	/// the page stored in _nextIntStage and plays a random greeting.
	/// </summary>
	private void _ReEnterThePage()
	{
		pageinTime = Time.time;
		(this.topCommonText).gameObject.SetActive(false);
		(this.commRewardEnButtonEffect).gameObject.SetActive(true);

		// A running bubble coroutine would later re-enable topCommonText, so it is stopped and its
		// flags cleared before the page is rebuilt.
		if (_coBubble != null)
		{
			StopCoroutine(_coBubble);
			_coBubble = null;
			_runBubble = false;
			showBubble = false;
		}
		switch (intStage)
		{
			case L2DIntStage.RegularReward:
				{
					_ResetRegularRewardPage();
				}
				break;
			case L2DIntStage.QnA:
				{
					_ResetQnAPage();
				}
				break;
			case L2DIntStage.ItemSystem:
				{
					_ResetInventoryPage();
				}
				break;
			// Any stage without its own page, such as daily voice, resets every page, so no
			// leftover state survives.
			default:
				{
					_ResetDailyVoice();
					_ResetRegularRewardPage();
					_ResetInventoryPage();
					_ResetQnAPage();
				}
				break;
		}

		switch (_nextIntStage)
		{

			case L2DIntStage.RegularReward:
				intStage = _nextIntStage;
				_GoRegularRewardPage(false);
				break;
			// A next stage with no case of its own falls through to the QnA page, so an unexpected
			// value still lands on a valid page.
			case L2DIntStage.QnA:
			default:
				intStage = _nextIntStage;
				_GoQnAPage(false);
				break;
			case L2DIntStage.ItemSystem:
				intStage = _nextIntStage;
				_GoInventoryPage(false);
				break;
		}

		_ReEnterPagePlayChatBot();
	}

	private void _ReEnterPagePlayChatBot()
	{
		// The two arrays are read in parallel: the same index picks an expression and a motion
		// together, so both must keep the same length.
		L2DExpression[] exps = new L2DExpression[] 
		{
				L2DExpression.Angel_ecstatic,
				L2DExpression.Angel_ecstatic,
				L2DExpression.Angel_happy,
				L2DExpression.Angel_happy,
				L2DExpression.Angel_smile,
				L2DExpression.Angel_smile,
		};
		L2DMotion[] mots = new L2DMotion[] 
		{
				L2DMotion.Hand_front_Breast,
				L2DMotion.Wave,
				L2DMotion.LHand_on_Waist,
				L2DMotion.Head_Right,
				L2DMotion.Hand_front_Waist,
				L2DMotion.Head_Right,
		};
		// The int overload of Random.Range excludes the upper bound, giving an index from 0 to 5.
		int index = UnityEngine.Random.Range(0, mots.Length);
		ChatbotPlay(mots[index], exps[index], true);
	}

	/// <summary>
	/// Ends the close after Close has stopped everything else. It removes the view visually,
	/// releases resources, then starts CloseCompleted and waits a frame between the heavy steps.
	/// </summary>
	public IEnumerator _Close()
	{
		if (YPData.gameState != GameState.Battling)
		{
			renderTexture.enabled = false;
		}

		if (YPData.gameState != GameState.Battling)
		{
			// Lowers the black backdrop by 28 × 0.025 = 0.7 alpha, the same amount _FadeBlack
			// adds.
			for (int i = 0; i < 28; i++)
			{
				blackBackGroud.alpha -= 0.025f;
				yield return CoroutineReturnHelper.shortWaitEF;
			}
		}
		else
		{
			// During battle the pause menu is brought back instead of fading. Its container starts
			// one UI width to the right and slides to zero.
			var pauseMenuController = PauseMenuController.GetInstance();

			pauseMenuController.spriteMaskH.gameObject.SetActive(true);
			pauseMenuController.pauseContainer.gameObject.SetActive(true);
			pauseMenuController.screenShot.gameObject.SetActive(true);

			blackBackGroud.alpha = 0f;
			blackBackGroud.gameObject.SetActive(true);

			pauseMenuController.pauseContainer.transform.localPosition = GameTools.V3(BaseSingleton<Battle2DGui>.GetInstance().uiContainer.localSize.x, 0f, 0f);

			// The tween uses time-scale-independent updates, so it still moves while battle time
			// is paused.
			openPauseTween = Go.to(pauseMenuController.pauseContainer.transform, 0.5f, new GoTweenConfig()
					.localPosition(Vector2.zero, false)
					.setEaseType(GoEaseType.CubicOut)
					.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				);

			renderTexture.enabled = false;

			// Waits the same 28 steps as the non-battle fade, keeping both branches the same
			// length.
			for (int i = 0; i < 28; i++)
			{
				yield return CoroutineReturnHelper.shortWaitEF;
			}
		}

		renderTexture.mainTexture = null;
		renderTexture.enabled = true;

		content.gameObject.SetActive(false);
		QAClear();

		if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
		}

		if (intStage == L2DIntStage.ItemSystem)
			_InvClearNewGetItem();

		yield return CoroutineReturnHelper.shortWaitEF;

		if (MenuSceneSingleton<MenuController>.GetInstance() != null)
		{
			MenuSceneSingleton<MenuController>.GetInstance().guiderButton.isEnable = true;
		}

		if (YPData.gameState == GameState.Battling)
		{
			PauseMenuController.GetInstance().HideLive2D();
		}
		if (MenuSceneSingleton<MenuMainController>.GetInstance() != null)
		{
			MenuSceneSingleton<MenuMainController>.GetInstance().l2DEffectContainer.SetActive(true);
		}

		yield return CoroutineReturnHelper.shortWaitEF;

		if (invItemGrid.GetChildList().Count > 0)
			NGUITools.DestroyChildren(invItemGrid.transform);

		// Atlas 20 is always unloaded; atlas 11 is kept during battle.
		StartCoroutine(ResourcesManager.GetInstance().UnLoadTextureInAtlasFromDic(20, true));

		if (YPData.gameState != GameState.Battling)
		StartCoroutine(ResourcesManager.GetInstance().UnLoadTextureInAtlasFromDic(11, true));

		_curView = null;

		yield return CoroutineReturnHelper.shortWaitEF;
		// Cleanup continues in a separate coroutine, so this one ends without waiting for it.
		StartCoroutine(CloseCompleted());

		if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
		}

		if (intStage == L2DIntStage.Tutorial && MenuSceneSingleton<MenuMainController>.GetInstance() != null && !MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
		{
		}

		yield break;
	}

	/// <summary>
	/// Starts closing. The stage is set to Closing first, so BackAction ignores further presses.
	/// StopAllCoroutines must come before StartCoroutine(_Close) at the end, or the close coroutine
	/// would be stopped too.
	/// </summary>
	public void Close()
	{
		intStage = L2DIntStage.Closing;
		GC.Collect();

		// Stops bubbles, downloads and waiters that could otherwise write into the view after it
		// is gone; the named invokes are cancelled separately because StopAllCoroutines does not
		// affect them.
		StopAllCoroutines();
		CancelInvoke("ChatbotPlayIdle");
		CancelInvoke("_InvokeChatBotKeepWaiting");
		CancelInvoke("_InvokeChatBotControl");

		qaScript.firstIn = true;

		_curView = null;

		ResetUI();

		if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
		}
		chatBot.StopAudio();

		chatBot.gameObject.SetActive(false);

		if (MenuSceneSingleton<MenuController>.GetInstance() != null)
		{
			// Index 2 of _bkDisableRecord decides whether the bottom holder is shown again.
			if (_bkDisableRecord[2])
				MenuSceneSingleton<MenuController>.GetInstance().goBottomHolder.SetActive(true);

			// Refresh card grid after closing
			if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
			{
				MenuSceneSingleton<MenuController>.GetInstance().currentMCO.moveInAction.SendCallback();
				CardGridController.GetInstance().Refresh();
			}
		}
		TurnOnOtherCameras();

		StartCoroutine(_Close());
		qaScript.firstIn = true;
		// Also stops the expression schedule and restores the BGM volume that PlayDailyVoiceVO
		// lowered.
		StopDailyVoiceVO();
	}

	/// <summary>
	/// Final cleanup started by _Close. It unloads the chat-bot texture, refreshes user data and
	/// removes QnA entries. isShowing is cleared only at the end, so the screen still counts as
	/// shown until cleanup finishes.
	/// </summary>
	public IEnumerator CloseCompleted()
	{
		yield return CoroutineReturnHelper.shortWaitEF;
		
		ResourcesManager.GetInstance().UnloadChatBotTexture();

		if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
		}

		yield return CoroutineReturnHelper.shortWaitEF;

		_curView = GetCurrentView();

		if (_curView == ChatType.View.Advertising)
		{
		}

		yield return CoroutineReturnHelper.shortWaitEF;

		if (MenuSceneSingleton<MenuMainController>.GetInstance() != null)
		{
			MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		}



		QAClear();

		// Destroys every child of the QnA "Group" node, so the next opening starts with an empty
		// list.
		Transform transGrp = qnAScrollView.transform.FindChild("Group");
		for (int i = 0; i < transGrp.childCount; ++i)
			GameObject.Destroy(transGrp.GetChild(i).gameObject);

		isShowing = false;
	}

	/// <summary>
	/// Handles the back key. It returns early while hidden, loading, closing, under a dialog or
	/// behind either blocker; otherwise it steps back one level in the current page or closes the
	/// screen.
	/// </summary>
	public void BackAction()
	{
		if (!isShowing || isLoading)
			return;
		if (intStage == L2DIntStage.Closing)
			return;
		if (DialogManager.GetInstance() != null && DialogManager.GetInstance().isShowing)
			return;

		if (_isButtonBlocker)
		{
			Debug.Log("Back button blocked by buttonBlocker");
			return;
		}
		if (_isMenuBlocker)
		{
			Debug.Log("Back button blocked by menuBlocker");
			return;
		}

		// Regular Reward
		if (intStage == L2DIntStage.RegularReward)
		{
			RR_OnCancelButtonClicked();
		}
		// Inventory
		else if (intStage == L2DIntStage.ItemSystem)
		{
			// With the inventory frame open, the top-most layer is dismissed first: a shown reward
			// item, then a fully opaque use-adjust confirm, then a fully opaque combine preview.
			// If none of these is up, OnInventoryButtonClicked handles it.
			if (invFrameContainer.gameObject.activeSelf)
			{
				if (invRewardItem.gameObject.activeSelf)
				{
					OnInventoryButtonClicked();
				}
				else if (invItemUseAdjConfirmContainer.alpha == 1.0f)
				{
					InvOnItemUseAdjCancelClicked();
				}
				else if (invCombPreviewConfirmContainer.alpha == 1.0f)
				{
					InvOnCombPreviewCancelClicked();
				}
				else
				{
					OnInventoryButtonClicked();
				}
			}
			else
				Close();
		}
		// QnA
		else if (intStage == L2DIntStage.QnA)
		{
			Close();
		}
		else
		{
			Close();
		}
	}

	public void OnCloseButtonClicked()
	{
		if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{

		}

		Close();
	}

	/// <summary>
	/// Downloads the daily picture from urlPic, polling isDone once per frame. Success stores the
	/// same texture in both texture fields and sets _finishDVPicLoading. On failure or an empty URL
	/// the textures are null and the flag stays false.
	/// </summary>
	private IEnumerator DownloadTexture()
	{
		// Disposes a request left over from an earlier run before starting a new one.
		if (_textureWWW != null)
		{
			_textureWWW.Dispose();
			_textureWWW = null;
		}
		
		if (!string.IsNullOrEmpty(urlPic))
		{
			_textureWWW = new WWW (urlPic);
			while (!_textureWWW.isDone) {
				yield return 0;
			}
		}
		yield return 0;
		// A null request means urlPic was empty, which is handled like a failed download.
		if (_textureWWW != null && string.IsNullOrEmpty(_textureWWW.error))
		{
			_downloadedTexture = _textureWWW.texture;
			_downloadedTextureDV = _textureWWW.texture;
			_finishDVPicLoading = true;
		}
		else
		{
			_downloadedTexture = null;
			_downloadedTextureDV = null;
			Debug.Log("Rowan MESSAGE, get texture fail!");
		}
		
		// The texture was already read out, so the request can be disposed here.
		if (_textureWWW != null)
		{
			_textureWWW.Dispose();
			_textureWWW = null;
		}
		Debug.Log("Rowan MESSAGE, after download the Picture and setup.");
	}
	
	/// <summary>
	/// Same pattern as DownloadTexture, for urlVO. If the URL is empty or the download fails,
	/// _finishDVVOLoading stays false, and _CoWaitForAllData then waits for its 8 s timeout.
	/// </summary>
	private IEnumerator DownloadAudio()
	{
		if (_audioWWW != null)
		{
			_audioWWW.Dispose();
			_audioWWW = null;
		}
		if (!string.IsNullOrEmpty(urlVO))
		{
			Debug.Log("urlVO = " + urlVO);
			_audioWWW = new WWW (urlVO);
			while (!_audioWWW.isDone) {
				yield return 0;
			}
		}
		yield return 0;

		if (_audioWWW != null && string.IsNullOrEmpty(_audioWWW.error))
		{
			_downloadedAudioDV = _audioWWW.GetAudioClipCompressed();
			_finishDVVOLoading = true;
		}
		else
		{
			_downloadedAudioDV = null;
			Debug.Log("Rowan MESSAGE, urlVO = " + urlVO + " Get Fail!!");
		}

		if (_audioWWW != null)
		{
			_audioWWW.Dispose();
			_audioWWW = null;
		}
		Debug.Log("Rowan MESSAGE, after download the Audio and setup.");
	}

	/// <summary>
	/// Yielding on StartCoroutine makes the caller wait until the download finishes.
	/// </summary>
	private IEnumerator RetryTexture()
	{
		yield return StartCoroutine(DownloadTexture());
	}
	
	private IEnumerator RetryAudio()
	{
		yield return StartCoroutine(DownloadAudio());
	}
	
	//-------------------------------------------------------------------------------------------------------
	
	
	private void _InvokeFlashSoundIcon()
	{
		// Called every 0.3 s, it shows one of three icons in turn (0→1→2→0), one full cycle per
		// 0.9 s. A state outside 0–2 changes nothing.
		switch (soundIconState)
		{
		case 0:
			soundIcon1.gameObject.SetActive(true);
			soundIcon2.gameObject.SetActive(false);
			soundIcon3.gameObject.SetActive(false);
			soundIconState ++;
			break;
		case 1:
			soundIcon1.gameObject.SetActive(false);
			soundIcon2.gameObject.SetActive(true);
			soundIcon3.gameObject.SetActive(false);
			soundIconState ++;
			break;
		case 2:
			soundIcon1.gameObject.SetActive(false);
			soundIcon2.gameObject.SetActive(false);
			soundIcon3.gameObject.SetActive(true);
			soundIconState = 0;
			break;
		}
	}
	
	//-------------------------------------------------------------------------------------------------------
	

	private void _InvokeChatBotControl()
	{
		// Runs every 0.1 s while the voice plays. It advances _expMotCurrentStep when the elapsed
		// real time reaches the next entry's second. Example with 4 entries: entries 0, 1 and 2
		// are played in turn; when the time of entry 3 is reached, 3 + 2 < 4 fails, and the
		// schedule stops and returns to idle.
		if (chatBot.gameObject.activeSelf)
		{
			int motionMaxCount = System.Enum.GetValues(typeof(L2DMotion)).Length;
			int exprMaxCount = System.Enum.GetValues(typeof(L2DExpression)).Length;

			float remainTime = Time.realtimeSinceStartup - _expMotTime;

			if (_expMotCurrentStep < _expMotChangeCount - 1
			    && remainTime >= _expMotDataList[_expMotCurrentStep + 1].second)
			{
				if (_expMotCurrentStep + 2 < _expMotChangeCount)
				{
					_expMotCurrentStep++;
					// Expression indexes outside the enum's value count are replaced by 0. They
					// are written back into the list, so later ticks read the corrected value.
					if (_expMotDataList[_expMotCurrentStep].facialExpression >= exprMaxCount
							|| _expMotDataList[_expMotCurrentStep].facialExpression < 0)
					{
						_expMotDataList[_expMotCurrentStep].facialExpression = 0;
					}
					chatBot.PlayExpression((L2DExpression)_expMotDataList[_expMotCurrentStep].facialExpression);
					// Motion indexes below 1 or beyond the enum's value count are replaced by 1.
					if (_expMotDataList[_expMotCurrentStep].bodyMotion >= motionMaxCount
							|| _expMotDataList[_expMotCurrentStep].bodyMotion < 1)
					{
						_expMotDataList[_expMotCurrentStep].bodyMotion = 1;
					}
					ChatbotPlayMotion((L2DMotion)_expMotDataList[_expMotCurrentStep].bodyMotion, false, false);
				}
				else
				{
					// The schedule has ended, so the sound toggle goes off and the icon stops
					// flashing.
					soundButtonToggle.value = false;
					DVSoundIconValueInput(soundButtonToggle.value);
					CancelInvoke("_InvokeChatBotControl");
					ChatbotPlayIdle();
				}
			}
		}
	}

	//--------------------------------------------------------------------------------------------------

	private void _goDailyVoiceUIOnly()
	{
		MenuBlocker(false);
		_expMotCurrentStep = -1;
		_expMotTime = 0f;
		
		_startDownloadTime = Time.time;
		
		if (_hasTodayEvent)
		{
			StartCoroutine(DownloadTexture());
		}
		else
		{
			// With no event there is no picture, so its flag is set directly and only the audio is
			// awaited.
			_finishDVPicLoading = true;
			urlPic = string.Empty;
		}
		
		//DOWNLOAD AUDIO
		StartCoroutine(DownloadAudio());
		StartCoroutine(_CoWaitForDVTextReady());
		StartCoroutine(_CoWaitForAllData());
	}

	/// <summary>
	/// Raises the black backdrop by 14 × 0.05 = 0.7 alpha, then removes the menu blocker.
	/// </summary>
	private IEnumerator _FadeBlack()
	{
		for (int i = 0; i < 14; i ++)
		{
			blackBackGroud.alpha += 0.05f;
			yield return CoroutineReturnHelper.shortWaitEF;
		}
		menuBlocker.SetActive(false);
	}

	/// <summary>
	/// Server callback for the daily voice. The response is dropped (NoAction) unless the
	/// announcement dialog is showing and this screen is not. A null responseText means no data,
	/// and the UI is unblocked.
	/// </summary>
	public void _DV_Success(ReturnJSONData.GuidanceDailyUpdateData data)
	{
		ButtonsBlocker(false);

		if (AnnouncementDialog.GetInstance() == null || !AnnouncementDialog.GetInstance().isShowing || isShowing)
		{
			dvStatus = L2DDVStatus.NoAction;
			return;
		}

		MenuBlocker(false);

		if (data.responseText != null)
		{
			StartCoroutine(_FadeBlack());

			chatBot.gameObject.SetActive(true);

			dvStatus = L2DDVStatus.HasData;

			_hasTodayEvent = data.hasEvent > 0 ? true : false;

			dailyVoiceMessage.text = data.responseText;

			urlVO = data.responseAudio;
			// Each entry of data.audio is one timed step for _InvokeChatBotControl, and its length
			// caps the steps.
			_expMotChangeCount = data.audio.Length;
			_expMotDataList = data.audio;

			if (_hasTodayEvent)
			{
				urlPic = data.responseImage;
			}
			else
			{
				urlPic = string.Empty;
			}
		}
		else
		{
			MenuSceneSingleton<MenuController>.GetInstance().guiderButton.isEnable = true;
			ButtonsBlocker(false);
			isShowing = false;
			MenuBlocker(false);
			dvStatus = L2DDVStatus.NoData;
		}

		// Opens the screen automatically only on the first login that returned data; the flag is
		// cleared so this happens once.
		if (isfirstLogin && dvStatus == L2DDVStatus.HasData)
		{
			isfirstLogin = false;
			Show();
		}
	}

	/// <summary>
	/// Failure callback, with the same NoAction guard as _DV_Success; otherwise it records NoData
	/// and closes. It returns false on every path.
	/// </summary>
	public bool _DV_Fail(ReturnJSONData.BaseData data)
	{
		MenuSceneSingleton<MenuController>.GetInstance().guiderButton.isEnable = true;
		ButtonsBlocker(false);

		if (AnnouncementDialog.GetInstance() == null || !AnnouncementDialog.GetInstance().isShowing || isShowing)
		{
			dvStatus = L2DDVStatus.NoAction;
			return false;
		}

		dvStatus = L2DDVStatus.NoData;
		isShowing = false;
		MenuBlocker(false);
		Close();
		return false;
	}

	/// <summary>
	/// Prepares the waiting pose, the bubble and the flashing sound icon. It clears both loading
	/// flags before _goDailyVoiceUIOnly, so only the new downloads can set them again.
	/// </summary>
	private void _GoDailyVoice()
	{		
		MenuBlocker(true);

		_ActiveLoadingIcon(false);
		this.chatBot.GetComponent<Transform>().position = new Vector3(0f, -0.01f, 0f);
		chatBot.PlayExpression(L2DExpression.Angel_confused);
		ChatbotPlayMotion(L2DMotion.Finger_Pointing, true, true);

		thinkBubble.Play();

		dailyVoice.SetActive(true);
		topDVAnchor.GetComponent<UIPlayTween>().Play(true);

		CancelInvoke("_InvokeFlashSoundIcon");
		InvokeRepeating("_InvokeFlashSoundIcon", 0.0f, 0.3f);

		_finishDVVOLoading = false;
		_finishDVPicLoading = false;

		_goDailyVoiceUIOnly();
	}

	public void OnTopDVAnchorDown()
	{
	}
	
	//---------------------------------------------------------------------------------------------------------
	
	
	public void PlayBubbleLoading(float bubbleDelay = .0f, float atLeast = .0f)
	{
		// showBubble stops a second bubble from starting while one runs. The particle system is
		// looked up once by path, and if it is missing _runBubble stays false.
		if (!showBubble)
		{
			showBubble = true;
			if (thinkBubble == null)
			{
				thinkBubble = this.transform.PathComponent<ParticleSystem>(new string[] {"Content", "Chat Bot", "Live2D_bubble"});
			}
			_runBubble = thinkBubble != null;
			_coBubble = _CoBubbleOnly(bubbleDelay, atLeast);
			StartCoroutine(_coBubble);
		}
	}

	/// <summary>
	/// Like the overload above, but also fades the given widgets out during the bubble and back in
	/// afterwards.
	/// </summary>
	public void PlayBubbleLoading(IEnumerable<UIWidget> fadeWidgets = null, float fadeDur = .25f, float delay = .0f, float atLeast = .0f)
	{
		if (!showBubble)
		{
			showBubble = true;
			if (thinkBubble == null)
			{
				thinkBubble = this.transform.PathComponent<ParticleSystem>(new string[] {"Content", "Chat Bot", "Live2D_bubble"});
			}
			_runBubble = thinkBubble != null;
			_coBubble = _CoBubbleLoading(fadeWidgets, fadeDur, delay, atLeast);
			StartCoroutine(_coBubble);
		}
	}

	/// <summary>
	/// Clearing _runBubble lets the waiting bubble coroutine finish once the particles stop
	/// playing.
	/// </summary>
	public void FinishBubbleLoading()
	{
		_runBubble = false;
		if (thinkBubble != null && thinkBubble.isPlaying)
		{
			thinkBubble.Stop();
		}
	}

	private IEnumerator _CoBubbleOnly(float delay, float atLeast)
	{
		if (delay.CompareTo(.0f) > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		// The short Simulate restarts the particle system from a fresh state before Play.
		thinkBubble.Simulate(0.001f);
		thinkBubble.Play();
		if (atLeast.CompareTo(.0f) > 0)
		{
			yield return new WaitForSeconds(atLeast);
		}
		// Holds until FinishBubbleLoading is called and the particles have stopped, then shows the
		// top text hidden by _ReEnterThePage.
		while (_runBubble || thinkBubble.isPlaying)
		{
			yield return new WaitForSeconds(0.05f);
		}

		topCommonTextBlock.gameObject.SetActive(true);
		topCommonText.gameObject.SetActive(true);
	}

	private IEnumerator _CoBubbleLoading(IEnumerable<UIWidget> fadeWidgets, float dur, float delay, float atLeast)
	{
		showBubble = true;
		if (delay.CompareTo(.0f) > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		thinkBubble.Play();
		
		List<UIWidget> fadeWidgetsList = new List<UIWidget>();
		if (fadeWidgets != null)
		{
			fadeWidgetsList.AddRange(fadeWidgets);
		}
		// Original alphas are keyed by instance ID, so a widget listed twice is stored once and
		// restored to its first value.
		Dictionary<int, float> originalAlpha = new Dictionary<int, float>();

		if (fadeWidgetsList.Count > 0)
		{
			foreach (var fw in fadeWidgetsList)
			{
				originalAlpha[fw.GetInstanceID()] = fw.alpha;
			}
			if (dur.CompareTo(.0f) > 0)
			{
				float tm = .0f;
				float t = .0f;
				while (tm.CompareTo(dur) < 0)
				{
					t = Mathf.Clamp01(tm / dur);
					foreach (var fw in fadeWidgetsList)
					{
						fw.alpha = Mathf.Lerp(originalAlpha[fw.GetInstanceID()], .0f, t);
					}
					tm += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
				// Time spent fading counts toward the minimum. With dur 0.25 and atLeast 1, only
				// about 0.75 s more is waited.
				atLeast -= tm;
			}
			// The fade ends on the frame where tm reaches dur, so alpha is set to exactly 0
			// afterwards; the same is done with the original alpha after the fade-in.
			foreach (var fw in fadeWidgetsList)
			{
				fw.alpha = .0f;
			}
		}
		
		if (atLeast.CompareTo(.0f) > 0)
		{
			yield return new WaitForSeconds(atLeast);
		}
		while (_runBubble || thinkBubble.isPlaying)
		{
			yield return new WaitForSeconds(0.05f);
		}

		topCommonTextBlock.gameObject.SetActive(true);
		topCommonText.gameObject.SetActive(true);

		if (fadeWidgetsList.Count > 0)
		{
			if (dur.CompareTo(.0f) > 0)
			{
				float tm = .0f;
				float t = .0f;
				while (tm.CompareTo(dur) < 0)
				{
					t = Mathf.Clamp01(tm / dur);
					foreach (var fw in fadeWidgetsList)
					{
						fw.alpha = Mathf.Lerp(.0f, originalAlpha[fw.GetInstanceID()], t);
					}
					tm += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
			}
			foreach (var fw in fadeWidgetsList)
			{
				fw.alpha = originalAlpha[fw.GetInstanceID()];
			}
		}
		_coBubble = null;
		showBubble = false;
	}

	/// <summary>
	/// Polls each frame until both downloads report done. After 8 s of Time.time it shows the
	/// network-failure text, drops the picture and the audio and sets _isDownloadIncomplete. Either
	/// way it then starts the board animation.
	/// </summary>
	private IEnumerator _CoWaitForAllData()
	{
		while (!_finishDVPicLoading || !_finishDVVOLoading)
		{
			float tm = Time.time;
			if (tm - _startDownloadTime > 8f)
			{
				dailyVoiceMessage.text = LM.Text("LABEL_L2D_NETWORKFAIL", TranslationTable.MCSV);
				_hasTodayEvent = false;
				StopCoroutine(DownloadTexture());
				_downloadedTexture = null;
				_downloadedTextureDV = null;
				StopCoroutine(DownloadAudio());
				_downloadedAudioDV = null;
				_isDownloadIncomplete = true;
				break;
			}
			yield return 0;
		}
		_StartPlayDVAni();
	}

	/// <summary>
	/// With an event the picture fades in, and the text board waits until the bubble particles are
	/// gone; without one the text board appears at once.
	/// </summary>
	private void _StartPlayDVAni()
	{
		thinkBubble.Stop();

		if (_hasTodayEvent)
		{
			dailyBoardImage.mainTexture = _downloadedTextureDV;
			dailyBoardImage.gameObject.SetActive(true);
			dailyBoardImage.GetComponent<TweenAlpha>().PlayForward();

			StartCoroutine(_CoWaitForBubbleGone());
		}
		else
		{
			DV_ShowLowerMSGBoardOnly();
		}
	}
	private IEnumerator _CoWaitForBubbleGone()
	{
		while (thinkBubble.IsAlive())
		{
			yield return 0;
		}
		topDailyBoardTween.Play(true);
		DV_ShowLowerMSGBoardOnly();
	}
	/// <summary>
	/// When the download was incomplete the sound icon is set to off for good, because
	/// PlayDailyVoiceVO will refuse to play.
	/// </summary>
	public void DV_ShowLowerMSGBoardOnly()
	{
		if (_isDownloadIncomplete)
		{
			CancelInvoke("_InvokeFlashSoundIcon");
			
			soundButtonToggle.value = false;
			DVSoundIconValueInput(soundButtonToggle.value);
		}
		textBoardTween.Play(true);
	}
	/// <summary>
	/// Sets the flag that _CoWaitForDVTextReady polls before it starts the message and the voice.
	/// </summary>
	public void DV_LowerMSGBoardShown()
	{
		_isTextBoardTweenScaleCompleted = true;
	}

	private IEnumerator _CoWaitForDVTextReady()
	{
		while (!_isTextBoardTweenScaleCompleted)
		{
			yield return 0;
		}
		_StartDispDailyMsg();
		dvLoadingTimerBottom.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Puts the daily-voice UI back to its starting state: tweens rewound, message hidden, sound
	/// toggle on, flags cleared, and the invokes and bubble stopped.
	/// </summary>
	private void _ResetDailyVoice()
	{
		_finishDVVOLoading = false;
		_finishDVPicLoading = false;
		_isDownloadIncomplete = false;
		topDailyBoardTweenAlpha.ResetToBeginning();
		textBoardTweenPosition.ResetToBeginning();
		dailyBoardImage.GetComponent<TweenAlpha>().ResetToBeginning();
		topDVAnchor.GetComponent<TweenAlpha>().ResetToBeginning();
		dailyVoice.SetActive(false);
		
		soundButtonToggle.value = true;
		DVSoundIconValueInput(soundButtonToggle.value);
		
		dailyVoiceMessage.GetComponent<TypewriterEffect>().enabled = false;
		dailyVoiceMessage.alpha = .0f;
		dailyVoiceScrollBar.gameObject.SetActive(false);

		_isTextBoardTweenScaleCompleted = false;
		chatBot.SetArmToDefault();

		CancelInvoke("_InvokeChatBotControl");
		CancelInvoke("_InvokeFlashSoundIcon");

		thinkBubble.Stop();
		thinkBubble.Clear();
	}
	
	/// <summary>
	/// The toggle only takes effect once the audio is loaded and the board is shown. Before that it
	/// is forced back on; after a failed download it is forced off.
	/// </summary>
	public void OnSoundButtonToggle() 
	{
		if (_isDownloadIncomplete)
		{
			soundButtonToggle.value = false;
			DVSoundIconValueInput(soundButtonToggle.value);
		}
		else
		{
			if (_finishDVVOLoading && _isTextBoardTweenScaleCompleted)
			{
				// When nothing is playing and no schedule runs, any press replays the voice from
				// the start.
				if (!chatBot.audioSource.isPlaying && !IsInvoking("_InvokeChatBotControl"))
				{
					soundButtonToggle.value = true;
					DVSoundIconValueInput(soundButtonToggle.value);
					PlayDailyVoiceVO();
				}
				else if (soundButtonToggle.value)
				{
					DVSoundIconValueInput(soundButtonToggle.value);
					PlayDailyVoiceVO();
				}
				else
				{
					DVSoundIconValueInput(soundButtonToggle.value);
					StopDailyVoiceVO();
					ChatbotPlayIdle();
				}
			}
			else
			{
				soundButtonToggle.value = true;
				DVSoundIconValueInput(soundButtonToggle.value);
			}
		}
	}
	
	/// <summary>
	/// On shows the flashing animation from its first frame; off shows the static full icon.
	/// </summary>
	private void DVSoundIconValueInput(bool value)
	{
		if (value)
		{
			soundIconFull.gameObject.SetActive(false);
			soundIconState = 0;
			CancelInvoke("_InvokeFlashSoundIcon");
			InvokeRepeating("_InvokeFlashSoundIcon", 0.0f, 0.3f);
		}
		else
		{
			soundIconFull.gameObject.SetActive(true);
			CancelInvoke("_InvokeFlashSoundIcon");
		}
	}

	//--------------------------------------------------------------------------------------------------

	public void PlayDailyVoiceVO()
	{
		// Nothing plays after a failed download, so the chat-bot and BGM stay as they are.
		if (_isDownloadIncomplete)
		{
			return;
		}
		// The first call assigns the downloaded clip; later calls replay the assigned source.
		if (chatBot.audioClip == null)
		{
			chatBot.audioClip = _downloadedAudioDV;
		}
		else
		{
			chatBot.audioSource.Play();
		}
		_StartChatBotExpMot();

		AudioManager audioManager = BaseSingleton<AudioManager>.GetInstance();
		if (audioManager != null)
		{
			audioManager.LowerBGMVolume(.3f, .5f);
		}
	}

	public void StopDailyVoiceVO()
	{
		chatBot.StopAudio();
		_StopChatBotExpMot();

		AudioManager audioManager = BaseSingleton<AudioManager>.GetInstance();
		if (audioManager != null)
		{
			audioManager.RestoreBGMVolume(.5f);
		}
	}

	/// <summary>
	/// Uses realtimeSinceStartup, so the timing is not affected by Time.timeScale.
	/// </summary>
	private void _StartChatBotExpMot()
	{
		_expMotCurrentStep = -1;
		_expMotTime = Time.realtimeSinceStartup;
		InvokeRepeating("_InvokeChatBotControl", 0f, 0.1f);
	}

	private void _StopChatBotExpMot()
	{
		CancelInvoke("_InvokeChatBotControl");
	}

	/// <summary>
	/// Starts the typewriter text and the voice together. The scroll bar is shown only when the
	/// message is at least as tall as the scroll panel.
	/// </summary>
	private void _StartDispDailyMsg()
	{
		dailyVoiceMessage.alpha = 1.0f;
		dailyVoiceMessage.GetComponent<TypewriterEffect>().enabled = true;
		dailyVoiceMessage.GetComponent<TypewriterEffect>().ResetToBeginning();
		PlayDailyVoiceVO();
		
		Debug.Log("dailyVoiceMessage.height == " + dailyVoiceMessage.height);
		Debug.Log("dailyVoiceScrollView.panel.height == " + dailyVoiceScrollView.panel.height);
		if (dailyVoiceMessage.height >= dailyVoiceScrollView.panel.height)
		{
			Debug.Log("TEST1");
			dailyVoiceScrollBar.gameObject.SetActive(true);
			dailyVoiceScrollBar.Reinit();
			dailyVoiceScrollBar.isSmaller = true;
		}
		
		dailyVoiceScrollView.ResetPosition();
		
		dailyVoiceMessage.GetComponent<TypewriterEffect>().ResetToBeginning();
	}
}
