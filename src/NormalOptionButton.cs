/*
 * Drives one list-row button. Init takes an OptionData and sets up the labels, sprites, frames,
 * progress bar, icons and badges for it, with later blocks in Init overriding sprites and
 * positions chosen by earlier ones. Update then animates the row each frame from AnimationHelper's
 * shared globalAlpha and globalBool, blinking the new badge and fading the lower-right label. For
 * timed rewards in the Social5 view, ChangeNameLabel is hooked onto
 * AnimationHelper.globalAlphaDelegate to switch the lower-right text between a countdown and
 * lowerRowRightText; Init, OnDisable or OnDestroy remove that hook again. OnClick forwards to the
 * data's callback unless DisableTouch was called after the last Init.
 */
using UnityEngine;
using System;

public class NormalOptionButton : MonoBehaviour
{
    /// <summary>
    /// Data from the last Init; OnClick reads its callback from here.
    /// </summary>
    public OptionData optionData;
    public UILabel lblEventText = null ;
    [SerializeField]
    public UILabel label = null;
    public UILabel groupLabel;
    public UISprite mainPart;
    public UISprite leftIcon = null;
    public UISprite timeStoneIcon;
    public UISprite specialIcon;
    public Color labelColor;
    public UISprite lowerBarRight = null;
    [SerializeField]
    public UILabel lowerBarLabelRight = null;
    public UISprite leftFrame = null;
    public UISprite rightFrame = null;
    public UILabel rightFrameLabel = null;
    public UISprite newIcon= null;
    public UISprite progressBarFull;
    public UISprite progressBarLeftBound;
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    public TweenAlpha lowerRightAlpha;
    public UILabel remindLabel;
    public UISprite remindMark;

    /// <summary>
    /// Assigned only for rewards with an end timestamp; SwapText and ChangeNameLabel read it, so
    /// they depend on that Init branch having run first.
    /// </summary>
    private OptionData _optData;
    private bool _isResized = false;
    /// <summary>
    /// Init resets this to true; DisableTouch clears it so OnClick skips the callback.
    /// </summary>
    private bool _isClickable = true;
    private bool _hasMultipleIcons = false;
    /// <summary>
    /// True while ChangeNameLabel is subscribed to globalAlphaDelegate; it blocks a second
    /// subscription and makes Update fade lowerBarLabelRight.
    /// </summary>
    private bool _isAddedDelegate = false;
    /// <summary>
    /// Set only for OptionDataType.Special rows, which makes OnPress swap mainPart between its _on
    /// and _off sprites.
    /// </summary>
    private bool _isSpecialButton;
    /// <summary>
    /// Recomputed at the end of each Init; it turns on the blinking new badge in Update.
    /// </summary>
    public bool showNew = false;


    void Update() {
        // While the countdown is subscribed, the lower-right label fades with the shared alpha,
        // clamped to 0..1 so any globalAlpha gives a valid widget alpha.
        if(_isAddedDelegate) {
			float alpha = Mathf.Clamp01(AnimationHelper.globalAlpha);
            lowerBarLabelRight.alpha = alpha;
        }
        if(showNew){
            float alpha = Mathf.Clamp01(AnimationHelper.globalAlpha);
    
            // globalBool picks which of the two overlapping widgets is visible, so the right frame
            // alternates between its label and the new icon while both share one fading alpha.
            if(AnimationHelper.globalBool) {
                rightFrameLabel.gameObject.SetActive(true);
                newIcon.gameObject.SetActive(false);
            }
            else {
                rightFrameLabel.gameObject.SetActive(false);
                newIcon.gameObject.SetActive(true);
            }
            rightFrameLabel.alpha = alpha;
            newIcon.alpha = alpha;
        }
    }

    public void OnEnable() {
        // mainPart is sized from the menu root's manual width, or from the battle GUI container's
        // width when no menu controller exists. The icon slot scales by width/640: a width of 720
        // gives ratio 1.125, iconWidth 56 and mainPart.width 720-56-5=659.
        int manualWidth = 0;
        if(MenuSceneSingleton<MenuController>.GetInstance() != null) {
            manualWidth = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth;
        } else {
            manualWidth = BaseSingleton<Battle2DGui>.GetInstance().uiContainer.width;
        }
        float ratio = manualWidth/640.0f;
        int iconWidth = (int)(ratio * 50);
        mainPart.width = manualWidth - iconWidth - 5;
    }

    /// <summary>
    /// Restyles the row for data. Order matters here: the lower-right row, function button, mission
    /// state and shop view sections overwrite sprites and label positions chosen earlier.
    /// </summary>
    public void Init(OptionData data) {
        optionData = data;
        _isClickable = true;
        _isSpecialButton = false;
        mainPart.alpha = 1.0f;
        leftFrame.spriteName = "listview_Fframe_type1";
        // Label y is reset to 0 first; the progress bar and lower-right branches later lift it to
        // 15.
        label.transform.localPosition = GameTools.V3 ( label.transform.localPosition.x , 0f ,0f );

        // Clears any event text left from an earlier Init.
        SetEventText(string.Empty);

        // Progress rows show the group title and a caption of current over target, for example 3 /
        // 12.
        if ( data.isHasProgressBar )
        {
            groupLabel.text = data.rewardData.groupTitle;
            groupLabel.gameObject.SetActive( true );

            // Hides the bar's left bound when nothing has been earned yet.
            if ( data.rewardData.currentRewardValue == 0 )
            {
                progressBarLeftBound.gameObject.SetActive( false );
            }
            // The full overlay shows when the reward is flagged completed or the count has reached
            // the target, for example 10 / 10 or 12 / 10.
            if ( data.rewardData.isCompleted ||
                    ( data.rewardData.currentRewardValue >= data.rewardData.targetRewardValue ) )
            {
                 progressBarFull.gameObject.SetActive( true );
            }
            else
            {
                 progressBarFull.gameObject.SetActive( false );
            }
            progressBar.gameObject.SetActive( true );
            progressLabel.text= data.rewardData.currentRewardValue + " / " + data.rewardData.targetRewardValue;

            // A zero target would divide by zero, so the bar is set empty instead. Otherwise value
            // is current/target, so 3 of 12 gives 0.25.
            if ( data.rewardData.targetRewardValue == 0 )
            {
                progressBar.value = 0;
            }
            else
            {
                progressBar.value = ( float )data.rewardData.currentRewardValue/( float )data.rewardData.targetRewardValue;
            }
            label.transform.localPosition = GameTools.V3 ( label.transform.localPosition.x , 15f , 0f );
        }
        else
        {
            progressBar.gameObject.SetActive( false );
            groupLabel.gameObject.SetActive( false );
        }

        // New zone levels get the wide right frame (140x101) with the new icon. Other rows get the
        // narrow frame (62x102) with both right-side widgets hidden.
        if(data.zoneLevelData != null && data.zoneLevelData.isNew) {
            newIcon.gameObject.SetActive( true );
            rightFrameLabel.gameObject.SetActive( false );

            rightFrame.spriteName = "listview_Bframe_type3";
            rightFrame.SetDimensions(140, 101);
        } else {
            newIcon.gameObject.SetActive( false );

            rightFrame.spriteName = "listview_Bframe_type2";
            rightFrame.SetDimensions(62, 102);

            rightFrameLabel.gameObject.SetActive( false );
        }

        // Without an icon the label is centered on listview_type1; with one it is left-pivoted
        // beside leftIcon.
        if(!data.isWithIcon)
        {
            label.fontSize = 34;
            label.pivot = UIWidget.Pivot.Center;
            label.UpdateAnchors();
            label.effectStyle = UILabel.Effect.Outline8;
            label.effectDistance = GameTools.V2 ( 1f ,1f );
            label.color = new Color(1.0f, 1.0f, 1.0f);
            mainPart.spriteName = "listview_type1";
            leftIcon.gameObject.SetActive(false);

            // The screenRatio test holds for any ratio up to 0.5725 (for example 0.56 or 0.50) and
            // fails for 0.60; either way the label ends at (0,-3).
            if(YPData.resolutionSet == Resolution.W3H5)
            {
                if((YPData.screenRatio >= 0.5525f && YPData.screenRatio <= 0.5725f) ||
                   YPData.screenRatio < 0.5525f)
                {
                    label.transform.localPosition = GameTools.V3 ( 0 , -3f , 0f );
                }
                else
                {
                    if(_isResized == false)
                    {
                        _isResized = true;
                    }        

                    label.transform.localPosition = GameTools.V3 ( 0 , -3f , 0f );
                }
            }
            else if(YPData.resolutionSet == Resolution.W3H4)
            {
                label.transform.localPosition = GameTools.V3 ( 0 , -3f , 0f );
            }
        }
        else
        {
            // updateAnchors is set to OnEnable so NGUI recalculates this label's anchors when it
            // is enabled, not every frame.
            label.pivot = UIWidget.Pivot.Left;
            label.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            label.UpdateAnchors();
            label.effectStyle = UILabel.Effect.Outline8;
            label.effectDistance = GameTools.V2 ( 1f ,1f );
            label.fontSize = 34;
            label.color = new Color(1.0f, 1.0f, 1.0f);
            label.transform.localPosition = GameTools.V3 ( -115f , -3f , 0f );
            leftFrame.transform.localPosition = GameTools.V3 ( leftFrame.transform.localPosition.x , 2f , leftFrame.transform.localPosition.z );
            // Reward rows with an icon keep mainPart's sprite and use a 22pt font, leaving the
            // sprite to the reward blocks below.
            if(data.rewardData != null) {
                label.fontSize = 22;
            }
            else {
                mainPart.spriteName = "listview_type2";
                lowerBarRight.spriteName = "listview_frame_info_type2";
            }
            leftIcon.gameObject.SetActive(true);
            leftIcon.spriteName = data.iconSpriteName;

            // For W3H5 ratios up to 0.5725 the (-115,-3) position set above is kept; wider ratios
            // place the label 143 units right of leftIcon's x.
            if(YPData.resolutionSet == Resolution.W3H5)
            {
                if((YPData.screenRatio >= 0.5525f && YPData.screenRatio <= 0.5725f) ||
                   YPData.screenRatio < 0.5525f)
                {
                }
                else
                {
                    if(_isResized == true)
                    {
                        _isResized = false;
                    }   

                    label.transform.localPosition = GameTools.V3 ( leftIcon.transform.localPosition.x + 143f , -3f ,0f );
                }
            }
            else if(YPData.resolutionSet == Resolution.W3H4)
            {
                // W3H4 moves only x and keeps the y already set.
                label.transform.localPosition = GameTools.V3 ( -175f , label.transform.localPosition.y ,0f );
            }

        }

        // The reminder badge starts hidden, and only the Special case below can show it.
        remindLabel.gameObject.SetActive(false);
        remindMark.gameObject.SetActive(false);

        // Each case sets the frame alphas and mainPart height explicitly. Special sets the frames
        // to 0, so the other cases restore 1 on a later Init.
        switch(data.optionDataType) {
            default:
                leftFrame.alpha = 1.0f;
                leftFrame.height = 102;
                rightFrame.alpha = 1.0f;
                mainPart.height = 92;
                label.text = data.text;
                label.overflowMethod = UILabel.Overflow.ShrinkContent;
                break;
            case OptionDataType.Reward:
                leftFrame.alpha = 1.0f;
                leftFrame.height = 102;
                rightFrame.alpha = 1.0f;
                mainPart.height = 92;
                // Reward names are limited to mainPart width minus 320 and cut with an ellipsis
                // when they overflow. If CalculateOffsetToFit reports 5 for a 20-character name, 7
                // characters are dropped, leaving 13 plus "..." The Clamp keeps the cut within the
                // string length.
                label.width = mainPart.width - 320;
                label.text = data.rewardData.rewardName;
                label.overflowMethod = UILabel.Overflow.ClampContent;
                // Loads this label's width and font settings into NGUIText so the fit calculation
                // measures against them.
                label.UpdateNGUIText();
                if(NGUIText.CalculateOffsetToFit(label.text) > 0) {
                    label.text = label.text.Substring( 0, label.text.Length - Mathf.Clamp((NGUIText.CalculateOffsetToFit(label.text) + 2), 0, label.text.Length)) + "...";
                }
                label.height = 30;
            break;
            case OptionDataType.IAPProduct:
                leftFrame.alpha = 1.0f;
                leftFrame.height = 102;
                rightFrame.alpha = 1.0f;
                mainPart.height = 92;
                label.width = 380;
                label.height = 40;
                label.text = data.productData.productTilte;
                label.overflowMethod = UILabel.Overflow.ShrinkContent;
            break;
            case OptionDataType.Special:
				label.text = data.text;
				leftFrame.alpha = 0;
				rightFrame.alpha = 0;
				mainPart.height = 104;
				label.width = 380;
				label.height = 40;
				label.overflowMethod = UILabel.Overflow.ShrinkContent;
				mainPart.spriteName = "listview_frame_info_type10_off";
                _isSpecialButton = true;

                // Pending friend requests or new friends show as a count badge, shown as 99+ above
                // 99. If both flags are set, the new-friend block runs last and decides the badge.
                if(data.isFdRequest) {
                    if(YPData.userData.newFdRequest > 99) {
                        remindLabel.gameObject.SetActive(true);
                        remindLabel.text = "99+";
                    }
                    else if(YPData.userData.newFdRequest > 0) {
                        remindLabel.gameObject.SetActive(true);
                        remindLabel.text = YPData.userData.newFdRequest.ToString();
                    }
                    else {
                        remindLabel.gameObject.SetActive(false);
                    }
                }

                if(data.isNewFd) {
                    if(YPData.userData.newFriend > 99) {
                        remindLabel.gameObject.SetActive(true);
                        remindLabel.text = "99+";
                    }
                    else if(YPData.userData.newFriend > 0) {
                        remindLabel.gameObject.SetActive(true);
                        remindLabel.text = YPData.userData.newFriend.ToString();
                    }
                    else {
                        remindLabel.gameObject.SetActive(false);
                    }
                }
            break;
        }

        // A lower-right row switches to the wide on-state frame and lifts the label to y 15. The
        // info bar is 455 wide on W3H5 and 630 on other resolutions.
        if(data.isHasLowerRowRight)
        {
            rightFrame.spriteName = "listview_Bframe_type4_on";
            rightFrame.SetDimensions(140, 101);
            rightFrameLabel.gameObject.SetActive( true );
            rightFrameLabel.MakePixelPerfect();
            
            if (YPData.resolutionSet == Resolution.W3H5)
            {
                label.transform.localPosition = GameTools.V3 ( label.transform.localPosition.x , 15f ,0f );
                lowerBarRight.width = 455;
            }
            else
            {
                lowerBarRight.width = 630;
                
                label.transform.localPosition = GameTools.V3 ( label.transform.localPosition.x , 15f ,0f );
            }

            lowerBarRight.gameObject.SetActive( true );
            lowerBarLabelRight.text= data.lowerRowRightText;

            // Only rewards with an end timestamp get the countdown, and ChangeNameLabel is
            // subscribed once, only while the menu shows Social5. Any other row drops the
            // subscription and restores a static, fully opaque label with the alpha tween off.
            if(data.rewardData != null && data.rewardData.endTimestamp != 0) {
                _optData = data;
                if(MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Social5 && (!_isAddedDelegate)) {
                    _isAddedDelegate = true;
                    AnimationHelper.globalAlphaDelegate += ChangeNameLabel;
                }
            }
            else {
                _isAddedDelegate = false;
                lowerBarLabelRight.alpha = 1;
                lowerRightAlpha.enabled = false;
                AnimationHelper.globalAlphaDelegate -= ChangeNameLabel;
            }
        }
        else
        {
            lowerBarRight.gameObject.SetActive( false );
        }

        // FunctionButton takes precedence over the reward styling below and shows the localized
        // buy label in the wide frame.
        if(data.optEventType == OptEventType.FunctionButton) {
            rightFrame.spriteName = "listview_Bframe_type4_on";
            rightFrame.SetDimensions(140, 101);
            rightFrameLabel.gameObject.SetActive( true );
            rightFrameLabel.text = LM.Text("LABEL_BUY");
            rightFrameLabel.MakePixelPerfect();
            rightFrameLabel.color = Color.white;
            rightFrameLabel.effectStyle = UILabel.Effect.Outline8;
        }
        else if(data.rewardData != null && data.rewardData.category == RewardCategory.MissionReward) {
            if(data.rewardData.isClaimed == true) {
                rightFrameLabel.text = "[FFED00FF]" + LM.Text("LABEL_OBTAINED") + "[-]";
                mainPart.spriteName = "listview_type11";
                lowerBarRight.spriteName = "listview_frame_info_type2";
                rightFrame.spriteName = "listview_Bframe_type4_on";
            }
            else if (data.rewardData.isCompleted == true ) {
                rightFrameLabel.text = LM.Text("LABEL_OBTAIN");
                mainPart.spriteName = "listview_type8";
                lowerBarRight.spriteName = "listview_frame_info_type8";
                rightFrame.spriteName = "listview_Bframe_type4_on";
            }
            else {
                rightFrameLabel.text = LM.Text("LABEL_NOT_COMPLETE");
                mainPart.spriteName = "listview_type13";
                lowerBarRight.spriteName = "listview_frame_info_type13";
                rightFrame.spriteName = "listview_Bframe_type4_off";
            }
            rightFrameLabel.color = Color.white;
            rightFrameLabel.effectStyle = UILabel.Effect.Outline8;
        }
        else if(data.rewardData != null) {
            rightFrameLabel.text = LM.Text("LABEL_OBTAIN");
            rightFrameLabel.color = Color.white;
            rightFrameLabel.effectStyle = UILabel.Effect.Outline8;
            mainPart.spriteName = "listview_type8";
            lowerBarRight.spriteName = "listview_frame_info_type8";
        }

        // Shop rows pick the gem sprite by exact productCount; counts other than 1, 6, 15, 30, 60,
        // 90 and 150 keep whatever sprite timeStoneIcon already had. The event text is aligned to
        // the label's x, and the gem takes leftIcon's place.
        if(data.isShopView)
        {
            if(data.productData.productCount == 1)
            {
                timeStoneIcon.spriteName = "diamond1";
            }
            else if(data.productData.productCount == 6)
            {
                timeStoneIcon.spriteName = "diamond2";
            }
            else if(data.productData.productCount == 15)
            {
                timeStoneIcon.spriteName = "diamond3";
            }
            else if(data.productData.productCount == 30)
            {
                timeStoneIcon.spriteName = "diamond4";
            }
            else if(data.productData.productCount == 60)
            {
                timeStoneIcon.spriteName = "diamond5";
            }
            else if(data.productData.productCount == 90)
            {
                timeStoneIcon.spriteName = "diamond6";
            }
            else if(data.productData.productCount == 150)
            {
                timeStoneIcon.spriteName = "diamond7";
            }
            mainPart.spriteName = "listview_shop_type_3";
            label.fontSize = 22;
            lowerBarLabelRight.text = data.lowerRowRightText;
            Vector3 temp = lblEventText.transform.localPosition;
            temp.x = label.transform.localPosition.x;
            lblEventText.transform.localPosition = temp;
            leftIcon.gameObject.SetActive(false);
            timeStoneIcon.gameObject.SetActive(true);
        } else
            timeStoneIcon.gameObject.SetActive(false);

        if(data.isSpecialView)
        {
            // An empty specialSpriteName keeps the current specialIcon sprite.
            if(!string.IsNullOrEmpty(data.specialSpriteName))
                specialIcon.spriteName = data.specialSpriteName;

            specialIcon.gameObject.SetActive(true);
        }
        else
            specialIcon.gameObject.SetActive(false);

        // Reward rows with a positive rewardTimestamp show the new badge for 1800 seconds. A row
        // stamped at 1000 shows it while now is below 2800.
        newIcon.MakePixelPerfect();
        showNew = false;
        if(data.optionDataType == OptionDataType.Reward) {
            long timestamp = data.rewardData.rewardTimestamp;
            if(timestamp > 0) {
                long now = ServerTime.getCurrentTimeStamp();
                long limit = (long)TimeSpan.FromMinutes(30).TotalSeconds;
                if(now < timestamp + limit) {
                    showNew = true;
                }
            }
        }
    }

    /// <summary>
    /// Starts an endless loop. Each time the lowerRightAlpha tween finishes, the handler calls
    /// SwapText again and flips lowerBarLabelRight between _optData.timeLimit and
    /// lowerRowRightText; any text other than timeLimit becomes timeLimit. EventDelegate.Set
    /// replaces earlier onFinished handlers, so the restarts do not stack.
    /// </summary>
    public void SwapText()
    {
        lowerRightAlpha.ResetToBeginning();
        lowerRightAlpha.PlayForward();
        EventDelegate.Set(lowerRightAlpha.onFinished, delegate() {
            SwapText();

            if(lowerBarLabelRight.text == _optData.lowerRowRightText || lowerBarLabelRight.text != _optData.timeLimit) {
                lowerBarLabelRight.text = _optData.timeLimit;
            }
            else if(lowerBarLabelRight.text == _optData.timeLimit) {
                lowerBarLabelRight.text = _optData.lowerRowRightText;
            }
        });
    }

    /// <summary>
    /// Called through globalAlphaDelegate. When globalBool is set the label shows the time left,
    /// endTimestamp minus current server time; otherwise it shows lowerRowRightText. _optData must
    /// hold rewardData from Init.
    /// </summary>
    public void ChangeNameLabel()
    {
		if(AnimationHelper.globalBool) {
            lowerBarLabelRight.text = ServerTime.getRemainingEventTimeInString(_optData.rewardData.endTimestamp - (int)ServerTime.getCurrentTimeStamp());
		}
		else {
			lowerBarLabelRight.text = _optData.lowerRowRightText;
        }
    }

    /// <summary>
    /// The click sound plays even when the callback is blocked or absent.
    /// </summary>
    public void OnClick()
    {
        if(_isClickable && optionData.callback!= null)
            optionData.callback.SendCallback();

        Debug.Log(_isSpecialButton);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
    }

    /// <summary>
    /// Shows the Special row's pressed sprite while it is held; other rows ignore presses.
    /// </summary>
    void OnPress(bool isPress)
    {
        if(isPress)
        {
            if(_isSpecialButton)
            {
                mainPart.spriteName = "listview_frame_info_type10_on";
            }
        }
        else {
            if(_isSpecialButton)
            {
                mainPart.spriteName = "listview_frame_info_type10_off";
            }
        }
    }

    /// <summary>
    /// Unsubscribes only when the menu is still on Social5. OnDestroy removes the handler in every
    /// case, and removing a handler that is not subscribed has no effect on a C# delegate.
    /// </summary>
    public void OnDisable() {
        if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Social5 && _isAddedDelegate) {
            _isAddedDelegate = false;
            AnimationHelper.globalAlphaDelegate -= ChangeNameLabel;
        }
    }

    public void OnDestroy() {
        AnimationHelper.globalAlphaDelegate -= ChangeNameLabel;
    }

    public void DisableTouch()
    {
        _isClickable = false;
    }

    /// <summary>
    /// Shows lblEventText only for non-empty text, and does nothing when the label is unassigned.
    /// </summary>
    public void SetEventText(  string  _text  )
    {
        if ( lblEventText == null )
        {
            return;
        }

        bool _visible = _text == string.Empty || string.IsNullOrEmpty( _text ) ? false : true;

        lblEventText.text = _text;
        lblEventText.gameObject.SetActive( _visible );
    }
}
