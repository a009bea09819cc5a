/*
 * Lays out and animates a scrolling grid menu against the shared MenuController layout. SetHeight
 * places the grid and its scrollbar vertically. Move slides the grid in from x = -100 or out to it
 * while fading the panel, toggling the scrollbar and the gridViewCover. On the way out it stores
 * the panel position in currentMCO.lastGridPos, and a later move-in of a CardGrid view restores
 * it. For other view types it adds gridView.SetFBPicture to the FBController download delegate on
 * entry and removes it on exit.
 */
using System.Collections;

using UnityEngine;

public class GridControllerBase : MonoBehaviour 
{
	public MHGridView gridView;
	public UIScrollView scrollView;
	public MHScrollViewSetter scrollViewSetter;
	public UIPanel panel;
	public SimpleButton[] sbBtnArr;

	public bool isAlwaysSB
	{
		get
		{
			return _isAlwaysSB;
		}
		set
		{
			_isAlwaysSB = value;
			scrollViewSetter.isAlwaysSB = value;
			
			// A HelperOption grid shown in the whole view never keeps its scrollbar, whatever
			// value is set.
			if(gridView.menuButtonType == MenuButtonType.HelperOption && gridView.isShowInWholeView)
			{
				scrollViewSetter.isAlwaysSB = false;
			}
		}
	}
	private bool _isAlwaysSB = false;

	public float leftMargin = 20f;
	public float rightMargin = 30f;

	public float posOffset = 0f;
	public float sbPosOffsetX = 0f;
	public float sbPosOffsetY = 0f;
	
	protected virtual void Start()
	{
		// The margins scale from 20 and 30 by this product; a ratio of 0.5 gives 10 and 15.
		float ratio = GameMaths.GetRatioOfTerence() * MenuSceneSingleton<MenuController>.GetInstance().container.width /  GameMaths.GetMainGameViewSize().x;
		leftMargin = 20f * ratio;
		rightMargin = 30f * ratio;
	}
	
	public void ChangeScrollBarColor(Color color)
	{
		scrollViewSetter.mhScrollBar.background.color = color;
	}
	
	public virtual void SetHeight(int index)
	{
		if(gridView != null)
			gridView.SetSize();

		// Example: manualHeight 1136, topBoundHeight 100 and remainHeight 900 give 568 - 100 - 450
		// = 18.
		float locPosY = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2f - MenuSceneSingleton<MenuController>.GetInstance().topBoundHeight - MenuSceneSingleton<MenuController>.GetInstance().remainHeight/2f;

		gameObject.transform.localPosition = GameTools.V3(gameObject.transform.localPosition.x,  locPosY + posOffset, 0f);
		
		// Puts the scrollbar centre half the right margin in from the right edge of the root.
		float locPosX = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth/2f - rightMargin*0.5f;
		
		scrollViewSetter.SetHeight(index);
		
		// The scrollbar shares the grid's Y, plus its own offsets, and is placed after
		// scrollViewSetter.SetHeight has run.
		scrollViewSetter.mhScrollBar.transform.localPosition = new Vector3(locPosX + sbPosOffsetX, locPosY + posOffset + sbPosOffsetY, 0f);
		
	}
	
	/*--------Move--------*/
	public virtual void Move(InOrOut inOrOut, SimpleCallback callback = null, int mode = 0)
	{
		float movBuffer = -100f;
		Vector3 newLocalPos = gameObject.transform.localPosition;
		GoEaseType goEaseType = GoEaseType.BackOut;
		float duration = 0f;
		
		// Clears leftover drag momentum so it cannot carry the content during the transition.
		scrollView.currentMomentum = Vector3.zero;

		if (inOrOut == InOrOut.In)
		{
			if(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
			{
				scrollView.MoveRelative(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.lastGridPos);
				// The grid is restricted only when a nonzero vertical position was restored.
				if(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.lastGridPos.y != 0f)
				{
					gridView.RestrictGridView();
				}
			}else
			{
				if(FBController.GetInstance() != null)
				{
					// The move-out removes this handler again under the same view-type check.
					FBController.GetInstance().downloadCompleteDelegate += gridView.SetFBPicture;
				}
			}

			scrollViewSetter.mhScrollBar.gameObject.SetActive(true);
			
		    // Modes 0 and 2 run the scrollbar setup and the slide; on the way in, mode 1 skips
		    // both.
		    if(mode == 2 || mode == 0)
			{
				// The scrollbar stays visible only with isAlwaysSB and either a HelperOption grid
				// not in the whole view or a Card grid whose bound is active; otherwise it is made
				// transparent.
				if((isAlwaysSB && gridView.menuButtonType == MenuButtonType.HelperOption && !gridView.isShowInWholeView) || (isAlwaysSB && gridView.menuButtonType == MenuButtonType.Card && gridView.bound.gameObject.activeSelf))
				{
					scrollViewSetter.ShowScrollBar(true);
					scrollViewSetter.mhScrollBar.collider.enabled = true;
				}
				else
				{
					scrollViewSetter.scrollBar.alpha = 0f;
				}
			}
			
			// With no active bound, the content and clip offset reset to the top.
			if(!gridView.bound.gameObject.activeSelf)
			{
				scrollViewSetter.scrollView.transform.localPosition = Vector3.zero;
				scrollViewSetter.scrollView.panel.clipOffset = Vector2.zero;
			}
			
			scrollViewSetter.scrollView.DisableSpring();
			MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(true);
			
			if(mode == 2 || mode == 0)
			{
				goEaseType = GoEaseType.BackOut;
				duration = AnimationTime.MenuTransitionMoveIn;
				newLocalPos = GameTools.V3(0f, newLocalPos.y, newLocalPos.z);
				// Snaps to x = -100 first so the tween slides in to x = 0.
				gameObject.transform.localPosition = GameTools.V3(movBuffer, newLocalPos.y, newLocalPos.z);
				AnimationHelper.FadeUIPanel(panel, 0f, 1f, 
						AnimationTime.MenuTransitionFadeIn, 0f,
								EaseType.Default, null);
				
				Hashtable ht05 = MHTween.TableSet5(newLocalPos, duration, true, goEaseType, null);
				MHTween.Do(gameObject, TweenAction.MoveTo, ht05, null, GameTools.CreateCallback(delegate() {
					callback.SendCallback();
					
					// Re-applies the visibility rule to the collider once the slide ends.
					if((isAlwaysSB && gridView.menuButtonType == MenuButtonType.HelperOption && !gridView.isShowInWholeView) || (isAlwaysSB && gridView.menuButtonType == MenuButtonType.Card && gridView.bound.gameObject.activeSelf))
					{
						scrollViewSetter.mhScrollBar.collider.enabled = true;
					}
					else
					{
						scrollViewSetter.mhScrollBar.collider.enabled = false;
					}
				}));
			}
			
		}else{
			
			if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type !=  ViewType.CardGrid && FBController.GetInstance() != null)
			{
				FBController.GetInstance().downloadCompleteDelegate -= gridView.SetFBPicture;
			}
			
            // Modes 0 and 1 hide the scrollbar on the way out.
            if(mode == 1 || mode == 0)
			{
				if((isAlwaysSB && gridView.menuButtonType == MenuButtonType.HelperOption && !gridView.isShowInWholeView) || (isAlwaysSB && gridView.menuButtonType == MenuButtonType.Card && gridView.bound.gameObject.activeSelf))
				{
					scrollViewSetter.mhScrollBar.collider.enabled = false;
				}
				scrollViewSetter.ShowScrollBar(false);
			}
			
			
			if(mode == 2 || mode == 0)
			{
				goEaseType = GoEaseType.BackIn;
				duration = AnimationTime.MenuTransitionMoveOut;
				newLocalPos = GameTools.V3(movBuffer, newLocalPos.y, newLocalPos.z);
				AnimationHelper.FadeUIPanel(panel, 1f, 0f, 
						AnimationTime.MenuTransitionFadeOut, 0f,
						EaseType.Default, null);
				Hashtable ht05 = MHTween.TableSet5(newLocalPos, duration, true, goEaseType, null);
				MHTween.Do(gameObject, TweenAction.MoveTo, ht05, null, GameTools.CreateCallback(delegate() {
					
					gridView.ReturnObject();
					MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(false);
					// Stored for every view type but read back only for CardGrid views on move-in.
					MenuSceneSingleton<MenuController>.GetInstance().currentMCO.lastGridPos = panel.transform.localPosition;
					
					callback.SendCallback();
					scrollViewSetter.mhScrollBar.gameObject.SetActive(false);
				}));
			}
		}
	}
	
	public void Refresh()
	{
        gridView.Refresh(true);
	}

}
