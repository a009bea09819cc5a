/*
 * Coroutine that opens the Live2D chat screen over whatever is showing. It loads atlases, builds a
 * still background image and fades in a dark cover, then enters the page chosen by the intStage
 * field. Outside battle, the background comes from rendering the free cameras into a shared render
 * texture. In battle, it reuses the pause menu's screenshot and slides the pause panel away.
 * isLoading stays true until the page is set up, and the other cameras are turned off only at the
 * very end.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class Live2DManager : MonoBehaviour
{
	private IEnumerator _StartProcess(L2DIntStage targetStage)
	{
		isLoading = true;
		// Each yield return 0 pauses for one frame between steps.
		yield return 0;

        #region 将其他模块的图片放入缓存
		ResourcesManager.GetInstance().LoadChatBotTexture();
        #endregion

        #region  字體圖集
		// Atlas 11 is skipped in battle. Both loads run as nested coroutines, so this coroutine
		// waits until each one finishes.
		if (YPData.gameState != GameState.Battling)
			yield return StartCoroutine(	ResourcesManager.GetInstance().LoadTextureInAtlasToDic(	11,
																									isNgui : true,
																									immediate : false)	);
        yield return StartCoroutine(	ResourcesManager.GetInstance().LoadTextureInAtlasToDic(	20,
																								isNgui : true,
																								immediate : false)	);
        #endregion

        #region 暗幕
		// The cover is 100 units larger than the container in each direction; for example, a
		// 1280x720 container gives 1380x820.
		blackBackGroud.width = container.width + 100;
		blackBackGroud.height = container.height + 100;

        // The tutorial mask is created only on the first tutorial run and is reused afterwards. It
        // starts at alpha 0, and the fade loop below raises it.
        if(intStage == L2DIntStage.Tutorial && tutorialMaskPage == null)
        {
            GameObject go = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Live2D/Tutorial/Live2DTutorialMask"));
            go.transform.parent = blackBackGroud.transform.parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            tutorialMaskPage = go.GetComponent<UIWidget>();
            tutorialMask = go.GetComponent<TutorialMask>();
            tutorialSelection = ExtendTransform.PathComponent<UISprite>(tutorialMask.transform, "Selection", "Hole");
            tutorialMask.SetOutside();
            tutorialMaskPage.alpha = 0f;
            go.SetActive(true);
        }
        #endregion
        yield return 0;

        #region  測試 RenderTexture
        if (YPData.gameState != GameState.Battling)
        {
            if (renderTexture.mainTexture == null)
            {
                // Cameras that already draw into a texture are left out. Each remaining camera
                // renders once into RenderTextureHolder.Current and is then pointed back at the
                // screen.
                List<Camera> allCams = new List<Camera>(Camera.allCameras);
                allCams.RemoveAll(cam => cam.targetTexture != null );

                foreach (Camera cam in allCams)
                {
                    cam.targetTexture = RenderTextureHolder.Current;
                    cam.Render();
                }

                foreach (Camera cam in allCams)
                {
                    cam.targetTexture = null;
                }

                if(renderTexture != null)
                {
                    renderTexture.mainTexture = RenderTextureHolder.Current;
                }
            }
        }
        else if (renderTexture.mainTexture == null)
        {
            // In battle, the pause menu's screenshot texture serves as the background.
            renderTexture.mainTexture = PauseMenuController.GetInstance().screenShot.mainTexture;
        }
        #endregion
        yield return 0;

		// The cover's alpha is reset to 0 while it is inactive, so the fade-in starts from
		// transparent.
		blackBackGroud.gameObject.SetActive(false);
		blackBackGroud.alpha = 0f;
		blackBackGroud.gameObject.SetActive(true);
        if (MenuMainController.GetInstance() != null)
            MenuMainController.GetInstance().l2DEffectContainer.SetActive(false);
        _ActiveLoadingIcon(true);

		content.gameObject.SetActive(true);
		if (YPData.gameState != GameState.Battling)
		{
			// The loop runs fourteen steps with a short wait each. The tutorial mask alpha is
			// i/13, reaching exactly 1 at i = 13. The cover gains 0.05 per step and ends at 14 ×
			// 0.05 = 0.7, the same value the battle branch sets directly.
			for (int i = 0;
				 i < 14;
				 ++i)
			{	
				if (intStage == L2DIntStage.Tutorial)
					tutorialMaskPage.alpha = Mathf.Lerp(0f, 1f, Mathf.Clamp01(i / 13f));
				else
					blackBackGroud.alpha += 0.05f;
	            yield return CoroutineReturnHelper.shortWaitEF;
			}
			menuBlocker.SetActive(false);
		}
		else
		{	
			blackBackGroud.alpha = 0.7f;
	        // Slides the pause panel over 0.5 s to an x equal to the battle GUI container's width.
	        // The time-scale-independent update keeps it moving when Time.timeScale is 0. The 14
	        // waits below give the slide time to finish before the pause parts are hidden.
	        closePauseTween = Go.to(	PauseMenuController.GetInstance().pauseContainer.transform,
	                                	0.5f,
	                                	new GoTweenConfig().localPosition(
	                                		new Vector2(
	                                            BaseSingleton<Battle2DGui>.GetInstance().uiContainer.localSize.x,
	                                            0f
	                                        ), isRelative: false
	                                	).setEaseType(GoEaseType.CubicOut)
	                                	.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)	);
        
			for (int i = 0;
				 i < 14;
				 ++i)
			{
				yield return CoroutineReturnHelper.shortWaitEF;
			}


			PauseMenuController.GetInstance().spriteMaskH.gameObject.SetActive(false);
			PauseMenuController.GetInstance().screenShot.gameObject.SetActive(false);
			PauseMenuController.GetInstance().pauseContainer.gameObject.SetActive(false);
			pauseBlocker.SetActive(false);
		}

		// Zeroing all four absolute anchor offsets makes the container match its anchor targets
		// exactly.
		container.GetComponent<UIWidget>().bottomAnchor.absolute = 0;
		container.GetComponent<UIWidget>().topAnchor.absolute = 0;
		container.GetComponent<UIWidget>().leftAnchor.absolute = 0;
		container.GetComponent<UIWidget>().rightAnchor.absolute = 0;

		chatBot.gameObject.SetActive(true);
		ResetUI();
			
		pauseBlocker.SetActive(false);
		menuBlocker.SetActive(false);
		ButtonsBlocker(false);
        yield return 0;

		#region 开始进行chatting过程
		Debug.Log("intStage == " + intStage);
		// The top text board is looked up by path once and then cached in topTextScript.
		if (topTextScript == null )
			topTextScript = ExtendTransform.PathComponent<L2DTopText>(transform, "Content", "UI", "Front", "CommonPage", "TopTextBoard");

		// Tutorial and DailyVoice have their own flows. Every other stage shows the common page
		// with the confused expression and pointing motion, then a sub-page; stages not listed
		// fall back to QnA.
		if (intStage == L2DIntStage.Tutorial)
			_GoTutorial();
		else if (intStage == L2DIntStage.DailyVoice)
			_GoDailyVoice();
		else
			{
				_GoCommonPage();
				chatBot.PlayExpression(L2DExpression.Angel_confused);
				ChatbotPlayMotion(L2DMotion.Finger_Pointing);
				topTextScript.PageIn();
				switch(intStage)
				{
				case L2DIntStage.ItemSystem:
					_GoInventoryPage();
					break;
				case L2DIntStage.QnA:
					_GoQnAPage();
					break;
				case L2DIntStage.RegularReward:
					_GoRegularRewardPage();
					break;
				default:
					_GoQnAPage();
					break;
				}
			}
		#endregion

        #region 中下方物件關閉
		if (MenuController.GetInstance() != null)
		{
			// Slots 0 and 2 record whether the middle and bottom holders were active; only the
			// bottom holder is hidden here.
			_bkDisableRecord[0] = MenuController.GetInstance().goMiddleHolder.activeSelf;
			_bkDisableRecord[2] = MenuController.GetInstance().goBottomHolder.activeSelf;
            if (MenuController.GetInstance().goBottomHolder.activeSelf)
                MenuController.GetInstance().goBottomHolder.SetActive(false);
		}
        #endregion

		// pageinTime is set to half a second after setup finishes.
		pageinTime = Time.time + 0.5f;
		isLoading = false;

		TurnOffOtherCameras();
	}
}
