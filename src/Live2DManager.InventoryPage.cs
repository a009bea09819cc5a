/*
 * Drives the Live2D manager's inventory page. It builds the item grid, opens a detail frame for a
 * clicked item and routes that item to either a merge preview or a use-count panel. A click on a
 * small box stores invSelectedItem, which the later handlers read; panels fade the shared
 * invFrameContainer in, and the confirm handlers fade it out before calling MergeItem or UseItem.
 * In the use panel, the slider, plus/minus buttons and long-press repeats stay in step with
 * _invItemUseAdjCount, which is capped by _invItemUseAdjMaxCalCount, derived from missing stamina.
 * Each selection also triggers a chatbot pose and a delayed top message, and reset helpers return
 * panels and colliders to their opening state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class Live2DManager : MonoBehaviour
{
	public void InvOnRightArrowClicked()
	{
	}
	
    public void InvOnLeftArrowClicked()
	{

    }

	/// <summary>
	/// Plays the preview tween forward toward the confirm view and turns off the three preview
	/// colliders so nothing else is clicked mid-tween. It then types a warning naming the selected
	/// item and the merge result. The result id comes from mergeMaterial[1][0], so mergeMaterial
	/// needs a second row with at least one entry.
	/// </summary>
	public void InvOnCombPreviewMergeClicked()
	{
		UIPlayTween uiPlayTween = invCombPreviewScrollnConfirm.GetComponent<UIPlayTween>();
        uiPlayTween.Play(true);
		_InvCombPreviewBoxColliderController(false);

		int rewardItemID = invSelectedItem.item.mergeMaterial[1][0];
		string msg = string.Format(LM.Text("LABEL_L2D_MERGE_WARNING_1",TranslationTable.MCSV),invSelectedItem.name,Item.GetNameFromId(rewardItemID));
		EasyTypeEffect.ByFadeIn( topCommonText,msg );
    }

    /// <summary>
    /// One random index is used for both arrays, so motions and expressions stay paired, e.g. index
    /// 2 plays RHand_on_Mouth with Angel_yawn. The range is taken from the motions array, so both
    /// arrays must keep the same length.
    /// </summary>
    void _InvCombPreviewMergeClickedPlayChatBot()
    {
		L2DExpression[]
			invCombMergeExpressions	=
            new L2DExpression[]
			{
                L2DExpression.Angel_sad,
                L2DExpression.Angel_worry,
                L2DExpression.Angel_yawn,
                L2DExpression.Angel_confused
            };
        L2DMotion[]
			invCombMergeMotions		=
            new L2DMotion[]
			{
                L2DMotion.Idle_A,
                L2DMotion.Hand_on_Breast_A,
				L2DMotion.RHand_on_Mouth,
                L2DMotion.Finger_Pointing
            };
        int rand = UnityEngine.Random.Range(0, invCombMergeMotions.Length);
        ChatbotPlay(invCombMergeMotions[rand], invCombMergeExpressions[rand], true);
    }

    /// <summary>
    /// Blocks all buttons, hides the scroll/confirm set and starts a 0.2 s fade of
    /// invFrameContainer from alpha 1 to 0. MergeItem is called right after the fade is started,
    /// with the selected id and _invCombinePreviewResultCount.
    /// </summary>
    public void InvOnCombPreviewConfirmClicked()
	{
		ButtonsBlocker(true);
		invCombPreviewScrollnConfirm		.gameObject.SetActive(false);
		
		float duration		=0.2f;
		
		EasyTimer
		.External(invFrameContainer.gameObject,false)
		.SetDuration(duration)
		.SetOnProcess(caller=>{
			float f=caller.percentage;
			invFrameContainer.alpha							= Mathf.Lerp(1 , 0	,f);
		}).Call();
		
		MergeItem(invSelectedItem.id, _invCombinePreviewResultCount);
    }

    /// <summary>
    /// Reverses the preview tween back to the combine view, turns the colliders off and replays the
    /// item-click chatbot reaction and top message.
    /// </summary>
    public void InvOnCombPreviewCancelClicked()
    {
		UIPlayTween uiPlayTween	=invCombPreviewScrollnConfirm.GetComponent<UIPlayTween>();
		uiPlayTween.Play(false);
		_InvCombPreviewBoxColliderController(false);
		_InvItemClickedPlayChatBot();
    }

	public void InvOnCombCompletedConfirmClicked()
	{
		InvClearSelection();
	}

	//===========================

	void _goInvItemUseAdj()
	{
		// Chooses one of three layouts. Fragment components and the two coin types get the big
		// icon box with no slider; every other item gets the small icon plus the count slider.
		// Fragment components show the box with both buttons hidden, so nothing can be used from
		// here.
		if( invSelectedItem.type == ItemType.FRAGMENT_COMPONENT )
		{
			invItemUseAdjScrollnConfirm						.gameObject.SetActive(false);
			invItemUseAdjTitleText							.gameObject.SetActive(false);
			invItemUseAdjIcon								.gameObject.SetActive(false);

			invItemUseAdjBigIconBoxSprite					.spriteName			=invSelectedItem.id.ToString();
			invItemUseAdjBigIconBoxSprite					.transform.localPosition=new Vector3(0,10,0);
			invItemUseAdjBigIconBoxText						.text				=string.Format("[FFFF00]{0}[-] x {1}" , Item.GetNameFromId(invSelectedItem.id) , invSelectedItem.count);
			invItemUseAdjBigIconBoxText						.transform.localPosition=new Vector3(-2f,-139f,0);
			invItemUseAdjBigIconBox							.gameObject.SetActive(true);
			invItemUseAdjBigIconBoxConfirmButton			.SetActive(false);
			invItemUseAdjBigIconBoxGrayButton				.SetActive(false);
		}
		else if( invSelectedItem.type == ItemType.C_COIN || invSelectedItem.type == ItemType.DRAW_COIN )
		{
			invItemUseAdjScrollnConfirm						.gameObject.SetActive(false);
			invItemUseAdjTitleText							.gameObject.SetActive(false);
			invItemUseAdjIcon								.gameObject.SetActive(false);

			invItemUseAdjBigIconBoxSprite					.spriteName			=invSelectedItem.id.ToString();
			invItemUseAdjBigIconBoxSprite					.transform.localPosition=new Vector3(0,41,0);
			invItemUseAdjBigIconBoxText						.text				=string.Format("[FFFF00]{0}[-] x {1}" , Item.GetNameFromId(invSelectedItem.id) , invSelectedItem.count);
			invItemUseAdjBigIconBoxText						.transform.localPosition=new Vector3(0,-78,0);
			invItemUseAdjBigIconBox							.gameObject.SetActive(true);
            Debug.Log("invSelectedItem.count = " + invSelectedItem.count + "invSelectedItem.useResultEffect = " + invSelectedItem.useResultEffect);
			// For C_COIN, a user item whose extraData is 0 hides both buttons. The value is read
			// from the user's item data by id, not from the selected copy.
			if ( invSelectedItem.type == ItemType.C_COIN && YPData.userData.itemData.GetUserItemFromId(invSelectedItem.id).extraData == 0
				)
			{
				invItemUseAdjBigIconBoxConfirmButton.SetActive(false);
				invItemUseAdjBigIconBoxGrayButton.SetActive(false);
			}
            else if ( invSelectedItem.isExpired
			         || invSelectedItem.count	<	invSelectedItem.useResultEffect
					){
				invItemUseAdjBigIconBoxConfirmButton.SetActive(false);
				invItemUseAdjBigIconBoxGrayButton.SetActive(true);	
			}
			else
			{
				invItemUseAdjBigIconBoxConfirmButton.SetActive(true);
				invItemUseAdjBigIconBoxGrayButton.SetActive(false);			
			}
		}
		else
		{
			invItemUseAdjBigIconBox				.gameObject.SetActive(false);
			
			invItemUseAdjTitleText				.gameObject.SetActive(true);
			
			invItemUseAdjIconSprite				.spriteName							=invSelectedItem.id.ToString();	
			invItemUseAdjIconText				.text								=string.Format("[FFFF00]{0}[-] x {1}" , Item.GetNameFromId(invSelectedItem.id) , invSelectedItem.count);
			invItemUseAdjIcon					.gameObject.SetActive(true);
			
			// An expired item's cap is forced to 0, which later greys out Send and hides the
			// slider set in InvOnItemUseAdjBarUpdate. Otherwise the cap is worked out from missing
			// stamina.
			if( invSelectedItem.isExpired )
			{
				_invItemUseAdjMaxCalCount		=0;
			}
			else
			{		
				_InvOnItemUseAdjUseCountCheck();
			}
			
			// The slider has at most 10 steps. A count of 25 gives 10 steps, so choices run from 1
			// to 10; a count of 4 gives 4 steps.
			if( invSelectedItem.count > 10 )
			{
				invItemUseAdjSliderBar.numberOfSteps = 10;
			}
			else
			{
				invItemUseAdjSliderBar.numberOfSteps = invSelectedItem.count;
			}
			
			// With a single step the slider is pinned at 1 and locked, and the update then
			// resolves 1 × (1−1) = 0 to a count of 1.
			if ( invItemUseAdjSliderBar.numberOfSteps > 1 )
			{
				invItemUseAdjSliderBar.value		=0;
				_invItemUseAdjSliderBarColliderEnable(true);
			}
			else
			{
				invItemUseAdjSliderBar.value		=1;
				_invItemUseAdjSliderBarColliderEnable(false);	
			}
			
			// Derives the count, label and Send state from the slider value just set.
			InvOnItemUseAdjBarUpdate();
		}		
	}
	
	/// <summary>
	/// Switches slider dragging and the plus/minus flags together. When locked, the buttons play
	/// the Cancel sound, so presses still give feedback while the click handlers refuse to step.
	/// </summary>
	void _invItemUseAdjSliderBarColliderEnable( bool enable )
	{
		invItemUseAdjSliderBar		.gameObject.GetComponent<BoxCollider>().enabled=enable;
		_invItemUseAdjSliderBarPlusEnable 		=enable;
		_invItemUseAdjSliderBarMinusEnable 		=enable;
		if( enable )
		{
			invItemUseAdjMinus		.GetComponent<MHPlaySound>().sfxId	=SFXUI.Click;
			invItemUseAdjPlus		.GetComponent<MHPlaySound>().sfxId	=SFXUI.Click;
		}
		else
		{
			invItemUseAdjMinus		.GetComponent<MHPlaySound>().sfxId	=SFXUI.Cancel;
			invItemUseAdjPlus		.GetComponent<MHPlaySound>().sfxId	=SFXUI.Cancel;
		}
	}
	
	public void InvOnItemUsedMsgConfirmClicked()
	{
		InvClearSelection();
	}

	/// <summary>
	/// Recomputes the stamina cap at confirm time so that a cap changed since the panel opened is
	/// caught. If the chosen count is now too high, the slider is moved to the cap and the panel
	/// cancels instead of using. E.g. cap 3 with 10 steps sets value 2/9 ≈ 0.222, which maps back
	/// to count 3.
	/// </summary>
	public void InvOnItemUseAdjConfirmClicked()
	{
		_InvOnItemUseAdjUseCountCheck();
		
		if( _invItemUseAdjCount > _invItemUseAdjMaxCalCount )
		{
			Debug.Log("Renbezo, _invItemUseAdjCount > _invItemUseAdjMaxCalCount!");
			if ( invItemUseAdjSliderBar.numberOfSteps > 1 )
			{
				invItemUseAdjSliderBar.value		=(float)(_invItemUseAdjMaxCalCount-1) / (float)(invItemUseAdjSliderBar.numberOfSteps-1);
				_invItemUseAdjSliderBarColliderEnable(true);
			}
			else
			{
				invItemUseAdjSliderBar.value		=1;
				_invItemUseAdjSliderBarColliderEnable(false);	
			}
			InvOnItemUseAdjCancelClicked();
			return;
		}
		
		// An expired item cancels the panel without using anything.
		if( invSelectedItem.isExpired )
		{
			InvOnItemUseAdjCancelClicked();
			return;
		}

		// Same 0.2 s fade-out as the merge confirm, then UseItem with the chosen count.
		ButtonsBlocker(true);
		
		float duration		=0.2f;
		
		EasyTimer
		.External(invFrameContainer.gameObject,false)
		.SetDuration(duration)
		.SetOnProcess(caller=>{
			float f=caller.percentage;
			invFrameContainer.alpha							= Mathf.Lerp(1 , 0	,f);
		}).Call();
		
		UseItem(invSelectedItem.id , _invItemUseAdjCount);
	}
	
	/// <summary>
	/// Reverses the use-panel tween back to the send view, turns its colliders off and replays the
	/// click reaction.
	/// </summary>
	public void InvOnItemUseAdjCancelClicked()
	{
		UIPlayTween uiPlayTween	=invItemUseAdjScrollnConfirm.GetComponent<UIPlayTween>();
		uiPlayTween.Play(false);
		_InvItemUseAdjBoxColliderController(false);
		_InvItemClickedPlayChatBot();
	}


    /// <summary>
    /// Plays the tween forward to the confirm view, turns the colliders off and types the
    /// give-potion warning with the item's name.
    /// </summary>
    public void InvOnItemUseAdjSendClicked()
    {
		UIPlayTween uiPlayTween	=invItemUseAdjScrollnConfirm.GetComponent<UIPlayTween>();
		uiPlayTween.Play(true);
		_InvItemUseAdjBoxColliderController(false);

		string msg = string.Format(LM.Text("LABEL_L2D_GIVE_POTION_WARNING_1",TranslationTable.MCSV),invSelectedItem.name);
		EasyTypeEffect.ByFadeIn( topCommonText,msg );
    }

	void _InvItemUseAdjBoxColliderController( bool isEnable )
	{
		invItemUseAdjBoxColliderCancel					.enabled=isEnable;
		invItemUseAdjBoxColliderConfirm					.enabled=isEnable;
		invItemUseAdjBoxColliderSend					.enabled=isEnable;
	}
	
	/// <summary>
	/// Puts the use panel back in its send view: confirm container transparent, send container
	/// opaque, colliders on.
	/// </summary>
	void _InvItemUseAdjReset()
	{
		invItemUseAdjScrollnConfirm						.gameObject.SetActive(true);
		invItemUseAdjConfirmContainer					.alpha=0;
		invItemUseAdjSendContainer						.alpha=1;
		InvItemUseAdjBoxColliderEnable();
	}
	
	public void InvItemUseAdjBoxColliderEnable()
	{
		_InvItemUseAdjBoxColliderController (true);
	}

	/// <summary>
	/// Steps the count down by one and writes back the matching slider value, (count−1)/(steps−1);
	/// e.g. count 5 of 10 steps becomes 4 with value 3/9 ≈ 0.333. The value &gt; 0 check stops
	/// stepping at the left end.
	/// </summary>
	public void InvOnItemUseAdjBarMinusClicked()
	{
        if ( _invItemUseAdjSliderBarMinusEnable && invItemUseAdjSliderBar.value > 0 )
        {
			_invItemUseAdjCount--;
			
			invItemUseAdjSliderBar.value	=(float)(_invItemUseAdjCount-1) / (float)(invItemUseAdjSliderBar.numberOfSteps-1);
        }
	}

	/// <summary>
	/// Cancels any earlier repeat so repeats don't stack, then calls the minus handler by name
	/// after _invLongPressDelay and every _invLongPressRate seconds until release. The string must
	/// match the method name exactly.
	/// </summary>
	public void InvOnItemUseAdjBarMinusLongPressed()
	{
		InvOnItemUseAdjBarMinusReleased ();
		InvokeRepeating("InvOnItemUseAdjBarMinusClicked", _invLongPressDelay, _invLongPressRate);
	}

	public void InvOnItemUseAdjBarMinusReleased()
	{
		CancelInvoke("InvOnItemUseAdjBarMinusClicked");
	}
	
	/// <summary>
	/// Mirror of the minus handler. The value &lt; 1 check stops stepping at the right end, where
	/// the count equals the step count.
	/// </summary>
	public void InvOnItemUseAdjBarPlusClicked()
	{		
		if ( _invItemUseAdjSliderBarPlusEnable && invItemUseAdjSliderBar.value < 1)
		{
			_invItemUseAdjCount++;
			
			invItemUseAdjSliderBar.value=(float)(_invItemUseAdjCount-1) / (float)(invItemUseAdjSliderBar.numberOfSteps-1);
		}		
	}

	/// <summary>
	/// Same restart-then-repeat pattern as the minus long press, calling the plus handler by name.
	/// </summary>
	public void InvOnItemUseAdjBarPlusLongPressed()
	{
		InvOnItemUseAdjBarPlusReleased ();
		InvokeRepeating("InvOnItemUseAdjBarPlusClicked", _invLongPressDelay, _invLongPressRate);
	}
	
	public void InvOnItemUseAdjBarPlusReleased()
	{
		CancelInvoke("InvOnItemUseAdjBarPlusClicked");
	}

	/// <summary>
	/// Turns the slider value into a count: value × (steps−1), truncated, plus one. E.g. value
	/// 0.444 with 10 steps gives 3.996, truncated to 3, so count 4.
	/// </summary>
	public void InvOnItemUseAdjBarUpdate()
	{
		invItemUseAdjSliderBar.ForceUpdate();
		double tmpDouble	=(double)invItemUseAdjSliderBar.value * (double)(invItemUseAdjSliderBar.numberOfSteps-1);
		// A product in (4.99, 5.0] is snapped to exactly 5 before truncation, so a float result
		// such as 4.9999 gives count 6 rather than 5.
		if( tmpDouble > 4.99f && tmpDouble <= 5.0 )		tmpDouble=5.0;
		int rawValue		=(int)(tmpDouble);

		_invItemUseAdjCount	=rawValue+1;
			
		// While use is blocked (expired or zero cap) the label keeps the owned count; otherwise it
		// shows the chosen count.
		if ( invSelectedItem.isExpired || _invItemUseAdjMaxCalCount <= 0 )
		{
			invItemUseAdjIconText.text = string.Format("[FFFF00]{0}[-] x {1}" , Item.GetNameFromId(invSelectedItem.id) , invSelectedItem.count);
		}
		else
		{
			invItemUseAdjIconText.text = string.Format("[FFFF00]{0}[-] x {1}" , Item.GetNameFromId(invSelectedItem.id) , _invItemUseAdjCount);
		}
		
		// A zero cap greys out Send and hides the slider set.
		if( _invItemUseAdjMaxCalCount <= 0 )
		{
			_InvOnItemUseAdjExcessLimit();
			invItemUseAdjScrollSet		.gameObject.SetActive(false);
		}
		else
		{
			invItemUseAdjScrollSet		.gameObject.SetActive(true);
		}
		
		// A count above the cap is pulled back one step through the minus handler; otherwise Send
		// is restored.
		if( _invItemUseAdjCount > _invItemUseAdjMaxCalCount )
		{
			InvOnItemUseAdjBarMinusClicked();
		}
		else
		{
			_InvOnItemUseAdjExcessLimitResume();

			// Item id 4004 hides the slider set even when use is allowed.
			if ( invSelectedItem.id == 4004 )
			{
				invItemUseAdjScrollSet		.gameObject.SetActive(false);	
			}
		}
			
	}
	
	/// <summary>
	/// Greys out Send with half alpha, the cancel sprite as both current and normal sprite, and its
	/// collider off.
	/// </summary>
	void _InvOnItemUseAdjExcessLimit()
	{
		invItemUseAdjSendButton			.alpha						=0.5f;
		invItemUseAdjSendButtonText		.color						=new Color(1,1,1,0.5f);
		invItemUseAdjSendButtonBG		.spriteName					="btn_back_cancel";
		invItemUseAdjSendButton			.GetComponent<UIButton>()	.normalSprite	="btn_back_cancel";
		invItemUseAdjBoxColliderSend	.enabled					=false;
	}
	
	/// <summary>
	/// Restores Send to full alpha with the highlight sprite and its collider on.
	/// </summary>
	void _InvOnItemUseAdjExcessLimitResume()
	{
		invItemUseAdjSendButton			.alpha						=1;
		invItemUseAdjSendButtonText		.color						=new Color(1,1,1,1);
		invItemUseAdjSendButtonBG		.spriteName					="touchbtn_highlight";
		invItemUseAdjSendButton			.GetComponent<UIButton>()	.normalSprite	="touchbtn_highlight";
		invItemUseAdjBoxColliderSend	.enabled					=true;
	}
	
	/// <summary>
	/// Cap = ceil(missing stamina / useResultEffect), computed as (missing−1)/effect+1 in integer
	/// math. E.g. max 100, stamina 75, effect 10 gives 24/10+1 = 3 uses; full stamina gives 0.
	/// useResultEffect must be nonzero whenever stamina is below max.
	/// </summary>
	void _InvOnItemUseAdjUseCountCheck()
	{
		if( YPData.userData.maxStamina <= YPData.userData.stamina )
		{
			_invItemUseAdjMaxCalCount		=0;
		}
		else
		{
			_invItemUseAdjMaxCalCount		=((YPData.userData.maxStamina - YPData.userData.stamina)-1) / invSelectedItem.useResultEffect + 1;
		}
	}

	/// <summary>
	/// Destroys the reward icons, if any, before clearing the selection.
	/// </summary>
	public void InvOnRewardItemConfirmClicked()
	{
        if (invRewardItemGrid.GetChildList().Count > 0)
        {
            NGUITools.DestroyChildren(invRewardItemGrid.transform);
        }
		InvClearSelection();
	}


    //-------------------------------------------------綜合-----------------------------------------------

	void _InvRemoveAllSubPage()
    {
        // Hides the sub-pages and the frame, then resets both panels so the next open starts in
        // the combine/send view with colliders on.
        invCombPreview          .gameObject.SetActive(false);
        invItemUseAdj           .gameObject.SetActive(false);
        invRewardItem           .gameObject.SetActive(false);
        invFrameContainer       .gameObject.SetActive(false);
        _InvCombinePreviewReset  ();
        _InvItemUseAdjReset      ();
	}


    //===========================
    void _InvCombinePreviewReset()
    {
        // Shows the combine container, hides the confirm container and turns the preview colliders
        // back on.
        invCombPreviewConfirmContainer	    .alpha=0;
        invCombPreviewCombineContainer      .alpha=1;
        InvCombPreviewBoxColliderEnable		 ();
    }

    public void InvCombPreviewBoxColliderEnable()
    {
        _InvCombPreviewBoxColliderController(true);
    }

    void _InvCombPreviewBoxColliderController(bool isEnable)
    {
        invCombPreviewBoxColliderCancel.enabled     = isEnable;
        invCombPreviewBoxColliderConfirm.enabled    = isEnable;
        invCombPreviewBoxColliderCombine.enabled    = isEnable;
    }



    //--------------------------------------------處理顯示

    public void InvOnSmallItemBoxClicked(UserItem selectedItem)
	{
		// A null item is ignored, leaving the current selection untouched.
		if(selectedItem == null) return;

        _InvItemClickTime = Time.time;
        invSelectedItem		                                            =selectedItem;

        invFrameContainer			.gameObject.SetActive(true);
        invRewardItem               .gameObject.SetActive(false);

        // Fragments that are not components go to the merge preview. Fragment components and props
        // go to the use panel. Other categories leave both sub-pages as they were.
        if (selectedItem.category == ItemCategory.FRAGMENT)
		{
            if ( selectedItem.type != ItemType.FRAGMENT_COMPONENT )
            {
                invCombPreview					.gameObject.SetActive(true);
                invItemUseAdj					.gameObject.SetActive(false);
				_goInvCombPreview				();
			}
            else
            {
                invCombPreview					.gameObject.SetActive(false);
                invItemUseAdj					.gameObject.SetActive(true);
				_goInvItemUseAdj				();
            }
        }
        else if (selectedItem.category == ItemCategory.PROPS)
		{
                invCombPreview					.gameObject.SetActive(false);
                invItemUseAdj					.gameObject.SetActive(true);
				_goInvItemUseAdj				();
        }

		// Runs after the panel setup so _invItemUseAdjMaxCalCount, set by _goInvItemUseAdj, is
		// current when the top message checks it.
		_InvItemClickedPlayChatBot			();


		// Anchors the frame to inventoryPage with fixed offsets and forces one layout pass.
		// Anchors then update only on enable, so per-frame anchoring doesn't undo the slide below.
		invFrameContainer.SetAnchor( inventoryPage.transform );
		invFrameContainer.leftAnchor.Set	(0f,17);
		invFrameContainer.rightAnchor.Set	(0f,353);	
		invFrameContainer.bottomAnchor.Set	(0f,421);
		invFrameContainer.topAnchor.Set		(0f,739);
		
		invFrameContainer.UpdateAnchors();
		invFrameContainer.Update();
		
		invFrameContainer.updateAnchors		= UIRect.AnchorUpdate.OnEnable;
		
		
        float duration		=0.2f;
        
		// Slides the frame in from 100 units to the left while fading from 0 to 1 over 0.2 s.
		Vector3 posTo			= invFrameContainer.transform.localPosition;
		Vector3 posFrom			= posTo + new Vector3(-100,0,0);
		
		EasyTimer
		.External(invFrameContainer.gameObject,false)
		.SetDuration(duration)
		.SetOnProcess(caller=>{
			float f=caller.percentage;
			invFrameContainer.alpha							= Mathf.Lerp(0 , 1	,f);
			invFrameContainer.transform.localPosition		= Vector3.Lerp(posFrom,posTo,f);
		}).Call();

    }

	void _InvItemClickedPlayChatBot()
	{
		DateTime timeNow					=ServerTime.getLocalTimeZoneCurrentDateTime(0);
		
		// If the selection has been cleared, the whole view closes instead of reacting.
		if( invSelectedItem == null )//避免其他原因clear了invSelectedItem
		{	
			Close();
			return;
		}
		
		// Picks a random behaviour for the item's rank. A null result skips the chatbot, but the
		// top message still shows. Expired items override the pose with Hand_on_Head and
		// Angel_cry.
		Live2DBehaviour typeToSpecificDate	=YPData.live2dBehaviourData.GetRandomlyByRank( invSelectedItem.rank );
		
		//---------Normal overwrite-----------
		if ( typeToSpecificDate != null )
		{
			if( invSelectedItem.isExpired )
			{
				ChatbotPlay					( L2DMotion.Hand_on_Head	,L2DExpression.Angel_cry	,false);
			}
			else
			{
				ChatbotPlay					(typeToSpecificDate.motionBody	,typeToSpecificDate.expression	,false);
			}
			
			Debug.Log("Renbezo, Rank = " + invSelectedItem.rank + ", Mot = " + typeToSpecificDate.motionBody + ", Exp = " + typeToSpecificDate.expression);
		}

		_InvItemClickedTopMsg				(timeNow);

	}

	void _InvItemClickedTopMsg(DateTime time)
	{
        // Builds the message in order, each later match replacing the earlier text: the item's
        // time description, then can't-use for stamina potions with a zero cap, then can't-merge,
        // and finally the expired text.
        string msg							=invSelectedItem.GetTargetTimeDescription(time);

		if( invSelectedItem.type == ItemType.STAMINA_POTION || invSelectedItem.type == ItemType.STAMINA_POTION_LIMITED )
		{
			// The description is used as a format string taking useResultEffect and timeToExpire.
			msg	=string.Format(msg,invSelectedItem.useResultEffect,invSelectedItem.timeToExpire);
			
			
			if ( _invItemUseAdjMaxCalCount == 0 )
			{
				msg = string.Format(LM.Text("LABEL_L2D_CANT_USE_POTION",TranslationTable.MCSV) , invSelectedItem.name);
			}
		}

		// 檢查合成次數
		if ( invSelectedItem.category == ItemCategory.FRAGMENT
			&& _invCombPreviewMaxCalCount <= 0
			&& !invCombPreviewNotEnoughButton.gameObject.activeSelf
			)
		{
			// 限定碎片
			if ( invSelectedItem.mergeResultType == RegularRewardType.ITEM )
			{
				// The name comes from the user item matching the first merge result value.
				string name		= YPData.userData.itemData.GetUserItemFromId(invSelectedItem.mergeResultValues[0]).name;
				msg				= string.Format(LM.Text("LABEL_L2D_CANT_MERGE_01",TranslationTable.MCSV),name);
			}
			else if ( invSelectedItem.mergeResultType == RegularRewardType.MONSTER 
					 || invSelectedItem.mergeResultType == RegularRewardType.MONSTER_RANDOM
					)
			{
				msg				= LM.Text("LABEL_L2D_CANT_MERGE_02",TranslationTable.MCSV);
			}
		}

		
		if( invSelectedItem.isExpired )
		{
			// Random.Range(1,3) on ints returns 1 or 2, choosing between two expired-text keys.
			msg = string.Format(LM.Text("LABEL_L2D_ITEM_EXPIRED_"+UnityEngine.Random.Range(1,3),TranslationTable.MCSV) , invSelectedItem.name);
		}
		
		// Stops any pending delayed message so rapid clicks show only the latest text.
		if (_coShowTopText != null)
        {
            StopCoroutine(_coShowTopText);
            _coShowTopText = null;
        }

        _coShowTopText                       = _L2DShowTopMessageWithDelay(msg, 0.5f);
        StartCoroutine(_coShowTopText);
	}

    /// <summary>
    /// Hides the top text, waits the delay, then shows it with the new text.
    /// </summary>
    IEnumerator _L2DShowTopMessageWithDelay(string text, float delay)
    {
        topCommonText.gameObject.SetActive(false);
        var timeDelay                      = new WaitForSeconds(delay);
        yield return timeDelay;
        topCommonText.gameObject.SetActive(true);
        topTextScript.SetText(text);
    }

	#region INV PAGE SETTING	
	
	/// <summary>
	/// Clears the selection and new-item indicator only when the grid has boxes. It then hides
	/// every sub-page, restores the slider sets and Send, drops the selection and resets expiry
	/// tracking.
	/// </summary>
	void _ResetInventoryPage()
	{
		if (invItemGrid.GetChildList().Count > 0)
		{
			InvClearSelection();
            _InvClearNewGetItem();
		}
		
		commInventoryHL				.gameObject.SetActive(false);
		inventoryPage				.SetActive(false);
		invFrameContainer			.gameObject.SetActive(false);
		invCombPreview				.gameObject.SetActive(false);
		invItemUseAdj				.gameObject.SetActive(false);
		invRewardItem				.gameObject.SetActive(false);
        invCombPreviewScrollSet     .gameObject.SetActive(true);
        invItemUseAdjScrollSet      .gameObject.SetActive(true);
        _InvOnItemUseAdjExcessLimitResume();

        invSelectedItem				=null;
		
		_invExpiryItemList          .Clear();
		_invLastItemExpiryTimeStamp =0;
		isInvItemReach00s			=false;
	}

	IEnumerator _IInvSetTheItemSprite( bool ignoreSelected = false , bool resetPosition = false)
	{	
		// Panel restriction is off while boxes are destroyed and rebuilt, and is turned back on at
		// the end.
		invItemScrollView.restrictWithinPanel		=false;
		yield return CoroutineReturnHelper.shortWaitEF;
        if (invItemGrid.GetChildList().Count > 0)
        {
            NGUITools.DestroyChildren(invItemGrid.transform);
        }
		float gridHeight							=invItemGrid.cellHeight;
		float gridWidth								=invItemGrid.cellWidth;

		List<UserItem> _cloneData = new List<UserItem> ();


		// Only non-expired items are shown, and each is cloned so the grid holds copies.
		if (YPData.userData.itemData != null)
		{
			for(int i=0 ; i<YPData.userData.itemData.userItems.Count ; i++)
			{
				if (!YPData.userData.itemData.userItems[i].isExpired)
				{
					_cloneData.Add( YPData.userData.itemData.userItems[i].Clone() );
					
					Debug.Log( "id = " + YPData.userData.itemData.userItems[i].id + " is not expired." );
				}
				else
				{
					Debug.Log( "id = " + YPData.userData.itemData.userItems[i].id + " is EXPIRED." );
				}

			}
		}
		
		_InvScanForNewNewItem2 (_cloneData);



		if( YPData.userData.itemData != null )
		{
			int createBoxCount = _cloneData.Count;
			// At least _invMinBoxesShowCount boxes, otherwise rounded up to an even count; e.g. 7
			// items makes 8 boxes if 7 is above the minimum.
			if( createBoxCount < _invMinBoxesShowCount )	createBoxCount		=_invMinBoxesShowCount;
			else if( createBoxCount %2 == 1	)createBoxCount++;
			
			_instItemObject                         =new GameObject[createBoxCount];
            for (int i = 0; i < createBoxCount; i++)
            {
                _instItemObject[i] = (GameObject)Instantiate(l2DRRSmallItemContainer, invItemGrid.gameObject.transform.localPosition, invItemGrid.gameObject.transform.localRotation);
                invItemGrid.AddChild(_instItemObject[i].transform);
			
				// Fills column by column: i/_invRowCount is the column and i%_invRowCount the row
				// going down. E.g. with 2 rows, index 5 is column 2, row 1.
				float x													=(i/_invRowCount)*gridWidth;
				float y                 								=-(i%_invRowCount)*gridHeight;
                invItemGrid.GetChild(i).transform.localPosition			=new Vector3(x, y, 0);
                invItemGrid.GetChild(i).transform.localRotation			=Quaternion.identity;
                invItemGrid.GetChild(i).transform.localScale			=Vector3.one;

				if(i < _cloneData.Count)
				{
					UserItem _userItem = _cloneData[i];

					invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(_userItem);	
					
					// Re-marks the box whose id matches the current selection unless
					// ignoreSelected is set.
					if( !ignoreSelected && invSelectedItem != null && _userItem.id == invSelectedItem.id )	
					{
						invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().itemSelected = true;
					}
					
					Debug.Log("UserItem = " + Item.GetNameFromId(_userItem.id) + ", isNew = " + _userItem.isNew + ", isAdded = " + _userItem.isIncreaseUpdate );
					
					// New items at or after _invNewItemStartPos start invisible so
					// _CoInvShowNewItemBoxes can fade them in.
					if( _userItem.isNew && _invNewItemStartPos != -1 && i >= _invNewItemStartPos && _invIsItemNewUpdated)	
						invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().smallItem.GetComponent<UIWidget>().alpha=0;
					
				}else
				{
					invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().ContainerInit();
				}
			}
			// Item data is marked clean once the grid reflects it.
			YPData.userData.itemData.isDirty	=false;
		}
		else
		{
			// Without item data the grid is only the minimum number of empty boxes.
			int createBoxCount							=_invMinBoxesShowCount;
			_instItemObject                         	=new GameObject[createBoxCount];
            for (int i = 0; i < createBoxCount; i++)
            {
                _instItemObject[i]                                      = (GameObject)Instantiate(l2DRRSmallItemContainer, invItemGrid.gameObject.transform.localPosition, invItemGrid.gameObject.transform.localRotation);
                invItemGrid.AddChild(_instItemObject[i].transform);
			
				float x													=(i/_invRowCount)*gridWidth;
				float y													=-(i%_invRowCount)*gridHeight;
                invItemGrid.GetChild(i).transform.localPosition			=new Vector3(x, y, 0);
                invItemGrid.GetChild(i).transform.localRotation			=Quaternion.identity;
                invItemGrid.GetChild(i).transform.localScale			=Vector3.one;
				invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().ContainerInit();
            }
		}

		_invIsItemNewUpdated				=false;

        if( resetPosition )
        {
            invItemScrollView.ResetPosition();
        }
        invItemScrollView.restrictWithinPanel       =true;

	}
	
	void _InvHideNewItemBoxes()
	{
		// A start position of -1 means there are no new items to hide.
		if( _invNewItemStartPos == -1 )
		{
			return;
		}
		
		for(int i=_invNewItemStartPos ; i<invItemGrid.GetChildList().Count ; i++)
		{
			// Within the minimum box count only the ItemSprite child is hidden; beyond it the
			// whole box widget is hidden.
			if ( i < _invMinBoxesShowCount )
			{
				invItemGrid.GetChild(i).FindChild("ItemSprite").GetComponent<UISprite>().alpha=0;
			}
			else
			{
				invItemGrid.GetChild(i).GetComponent<UIWidget>().alpha=0;
			}
			
		}
	}

	IEnumerator _CoInvShowNewItemBoxes(float delay)
	{
		if( _invNewItemStartPos == -1 )
		{
			yield return 0;
			yield break;
		}		
		
		if( delay > 0 )
			yield return new WaitForSeconds(delay);

		// 一個一個依序展現 ps. 因為刷新重新建立一個新的物件所以還是用這種方法
		for(int i=_invNewItemStartPos ; i<invItemGrid.GetChildList().Count ; i++)
		{
			invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().smallItem.GetComponent<TweenAlpha>().PlayForward();
	        yield return CoroutineReturnHelper.shortWait0025;
		}
		yield return 0;
    }

    /// <summary>
    /// Clears both the new and increased flags on every user item, while _InvClearYPNewOnly clears
    /// only the new flag.
    /// </summary>
    void _InvClearYPNewGetItem()
	{
			if (YPData.userData.itemData != null)
			{
				for(int a=0;a<YPData.userData.itemData.userItems.Count;a++)
				{
					YPData.userData.itemData.userItems[a].isNew				=false;
					YPData.userData.itemData.userItems[a].isIncreaseUpdate	=false;
				}
			}
	}
	
	void _InvClearYPNewOnly()
	{
        if (YPData.userData.itemData != null)
        {
            for (int a = 0; a < YPData.userData.itemData.userItems.Count; a++)
            {
                YPData.userData.itemData.userItems[a].isNew				=false;
            }
        }
	}
	
	void _InvShowNewIndicator()
	{
		// Shows the new-item indicator exactly when _invIsItemUpdated is set.
		commInvNewIndicator.gameObject.SetActive(_invIsItemUpdated);
	}
	
	/// <summary>
	/// Hides the indicator and clears the flag together, so _InvShowNewIndicator won't bring it
	/// back.
	/// </summary>
	void _InvClearNewGetItem()
	{
		commInvNewIndicator.gameObject.SetActive(false);
		_invIsItemUpdated			=false;
	}


	void _InvClearItemSprite()
	{
		// Empties every box's contents, but only when user and item data exist.
		if( YPData.userData				!= null
			&& YPData.userData.itemData != null )
		{
			for(int a=0;a<invItemGrid.GetChildList().Count;a++)
			{
				invItemGrid.GetChild(a).GetComponent<L2DInvSmallItemContainer>().ContainerInit();
			}
		}
	}

	void _InvClearTimeUpLabel()
	{
		// Hides the time-up label on every box when item data exists.
		if( YPData.userData.itemData != null )
		{
			for( int a=0;a<invItemGrid.GetChildList().Count;a++ )
			{
				invItemGrid.GetChild(a).GetComponent<L2DInvSmallItemContainer>().HideTimeUp();
			}
		}
	}
    #endregion
}
