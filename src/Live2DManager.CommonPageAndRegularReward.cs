/*
 * Drives the shared page that carries the inventory, regular reward and QnA tabs, plus the timed
 * regular reward claim shown inside it. _ResetCommonPage hides everything, and _GoCommonPage then
 * shows the page with the highlight for the current intStage and slides the chat bot and QnA
 * button in. A tab click is ignored until pageSwapDelay has passed since pageinTime; after that it
 * either sets _nextIntStage and calls _ReEnterThePage, or just refreshes the welcome text.
 * _RR_CompareTargetTime turns the next reward time into countdown strings and into
 * regulareRewardStatus, which decides whether claiming is offered. A claim runs
 * RR_OnGetButtonClicked, then the ClaimRegularReward request, then _RR_Success or _RR_Fail, then
 * the box-opening wait and the spoken result text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Live2DManager : MonoBehaviour
{
    /// <summary>
    /// Puts the common page back in its hidden state, with every highlight and reward button off
    /// and the remaining-time label shown instead of the can't-take label. Inventory grid children
    /// are destroyed, and the item data is marked dirty so it is rebuilt on the next entry. The FB
    /// share widget and the top text script are looked up by hierarchy path only when they are not
    /// already cached.
    /// </summary>
    void _ResetCommonPage()
    {
        commonPage.SetActive(false);
        topCommonText.gameObject.SetActive(false);
        commInventoryHL.gameObject.SetActive(false);
        commRewardEn.gameObject.SetActive(false);
        commRewardDis.gameObject.SetActive(false);
        commRewardHL.gameObject.SetActive(false);
        commQnAHL.gameObject.SetActive(false);

        commRewardRemainTimeText.gameObject.SetActive(true);
        commRewardCantTake.gameObject.SetActive(false);

        if (invItemGrid.GetChildList().Count > 0)
        {
            NGUITools.DestroyChildren(invItemGrid.transform);
        }

        if (YPData.userData.itemData != null)
        {
            YPData.userData.itemData.isDirty = true;
        }

        _invDailyCleared = false;

        if (fbShare == null)
        {
            // The lookup walks a fixed child path under this object; when the path is not found,
            // the null check below skips hiding the widget.
            fbShare = transform.PathComponent<UIWidget>(
                        "Content",
                        "UI",
                        "Front",
                        "CommonPage",
                        "TopTextBoard",
                        "FB Share"
                    );
        }

        if (fbShare != null)
        {
            fbShare.gameObject.SetActive(false);
        }

        if (topTextScript == null)
        {
            topTextScript = transform.PathComponent<L2DTopText>(
                      "Content",
                      "UI",
                      "Front",
                      "CommonPage",
                       "TopTextBoard"
                );
        }

        // Clears the chat bot wait flag, so a new page entry does not carry over the wait from an
        // earlier visit.
        _isWaitChatBotForAWhile = false;
    }


    /// <summary>
    /// Shows the common page for the current intStage. Resolution-specific settings and the reward
    /// button state are applied before the page is activated, so its first frame is already
    /// correct. Entry motion comes from moving objects away from their resting places and tweening
    /// them back.
    /// </summary>
    void _GoCommonPage()
    {
        _ActiveLoadingIcon(false);
        chatBot.GetComponent<Transform>().position = new Vector3(0.31f, 0.0f, 0.0f);

        var resReso = StupidPositioning.StupidGetResolution();
        if (resReso == Resolution.W3H4)
        {
            // On 3:4 screens the minimum number of inventory boxes shown comes from the
            // 3:4-specific count instead.
            _invMinBoxesShowCount = _invMinBoxesShowCount34;
        }

        // Picks the enabled or the disabled reward button from the last known status; the time
        // comparison just below may swap them again if the reward has since become ready.
        if (regulareRewardStatus == L2DRegularRewardStatus.TimeToGet)
        {
            commRewardEn.gameObject.SetActive(true);
            commRewardDis.gameObject.SetActive(false);
        }
        else
        {
            commRewardEn.gameObject.SetActive(false);
            commRewardDis.gameObject.SetActive(true);
        }

        _RR_CompareTargetTime();

        // Only the tab matching intStage gets its highlight; _ResetCommonPage has already turned
        // all three off, so at most one stays lit.
        switch (intStage)
        {
            case L2DIntStage.RegularReward:
                commRewardHL.gameObject.SetActive(true);
                break;

            case L2DIntStage.QnA:
                commQnAHL.gameObject.SetActive(true);
                break;

            case L2DIntStage.ItemSystem:
                commInventoryHL.gameObject.SetActive(true);
                break;
        }

        commonPage.SetActive(true);

        // Special effect for chat bot and qna move in
        if (qnABottomButton.activeSelf)
        {
            // The QnA button is placed at the bottom edge of the container (half its height below
            // the centre) and then pushed 100 units lower. The 0.4 s quartic ease-out tween then
            // brings it back up to that edge, for example from y = -740 to y = -640 when the
            // container height is 1280.
            qnABottomButton.transform.localPosition = new Vector3(0.0f, -container.height / 2.0f, 0f);
            var pos = qnABottomButton.transform.localPosition;
            qnABottomButton.transform.localPosition = new Vector3(pos.x, pos.y - 100f, pos.z);
            Hashtable tableTween = MHTween.TableSet5(pos, 0.4f, true, GoEaseType.QuarticEaseOut);
            MHTween.Do(qnABottomButton, TweenAction.MoveTo, tableTween);
        }

        // The chat bot gets the same treatment: it is moved 0.1 units right of its position, then
        // tweened back to the position saved in chatPos.
        var chatPos = chatBot.transform.localPosition;
        chatBot.transform.localPosition = new Vector3(chatPos.x + 0.1f, chatPos.y, chatPos.z);
        Hashtable table = MHTween.TableSet5(chatPos, 0.4f, true, GoEaseType.QuarticEaseOut);
        MHTween.Do(chatBot.gameObject, TweenAction.MoveTo, table);
        // The top anchor and text block start fully transparent and Update is called at once, so
        // they don't flash at full alpha before their fade-in runs.
        topCommonAnchor.alpha = 0.0f;
        topCommonAnchor.Update();
        topCommonTextBlock.alpha = 0.0f;
        topCommonTextBlock.Update();
    }

    /// <summary>
    /// Refreshes the clock label with the local date on one line and the time on the next, followed
    /// by a GMT offset. A zero or positive offset gets an explicit plus, for example "GMT+8". A
    /// negative offset already carries its minus sign, as in "GMT-5". The reward countdown is then
    /// recomputed on the same tick.
    /// </summary>
    void _UpdateCountDown()
    {
        DateTime dateTime = ServerTime.getLocalTimeZoneCurrentDateTime();
        dateTimeLabel.text = dateTime.ToString("yyyy-MM-dd\nHH:mm") + " GMT" + (ServerTime.LocalTimezone >= 0 ? "+" : string.Empty) + ServerTime.LocalTimezone;
        dvDateTime.text = dateTimeLabel.text;

        _RR_CompareTargetTime();
    }


    public void Comm_StartDispTopMsg()
    {
        FinishBubbleLoading();
    }


    public void OnInventoryButtonClicked()
    {
        // Debounce: clicks that arrive within pageSwapDelay seconds of the last page entry or
        // welcome-text refresh are dropped.
        float delta = Time.time - pageinTime;
        if (delta.CompareTo(pageSwapDelay) < 0)
        {
            return;
        }

        // From another tab, the click switches to the inventory. On the inventory tab itself, it
        // only clears the selection and picks a new welcome line, and only once welcomeTextDelay
        // has also passed.
        if (intStage != L2DIntStage.ItemSystem)
        {
            _nextIntStage = L2DIntStage.ItemSystem;

            _ReEnterThePage();
            pageinTime = Time.time;
        }
        else if (delta.CompareTo(welcomeTextDelay) >= 0)
        {
            InvClearSelection();
            topTextScript.RandomWelcomeText(L2DIntStage.ItemSystem);
            pageinTime = Time.time;
        }
    }


    public void OnRewardButtonClicked()
    {
        float delta = Time.time - pageinTime;
        if (delta.CompareTo(pageSwapDelay) < 0)
        {
            return;
        }

        // Claiming is offered only when the countdown has reached TimeToGet. When the tab is
        // already open and confirmOption is visible (a claim has just finished), the page is
        // entered again so the gift box is reset.
        if (regulareRewardStatus == L2DRegularRewardStatus.TimeToGet)
        {
            if (intStage != L2DIntStage.RegularReward || confirmOption.gameObject.activeSelf)
            {
                _nextIntStage = L2DIntStage.RegularReward;

                _ReEnterThePage();

                pageinTime = Time.time;
            }
            else if (delta.CompareTo(welcomeTextDelay) >= 0)
            {
                // Set before the welcome text is chosen, so the ordinal reward count can be put
                // into the chosen line.
                topTextScript.formatParams = _GetRRTopTextFormat();
                topTextScript.RandomWelcomeText(L2DIntStage.RegularReward);
                pageinTime = Time.time;
            }
        }
        else
        {
            // While the reward isn't ready, a click briefly swaps the countdown for the can't-take
            // label. Any running restore coroutine is stopped first, so rapid clicks each get the
            // full display time before the countdown comes back.
            commRewardRemainTimeText.gameObject.SetActive(false);
            commRewardCantTake.gameObject.SetActive(true);

            if (_coShowText != null)
            {
                StopCoroutine(_coShowText);
                _coShowText = null;
            }
            _coShowText = _CoRRGoBackToShowTimeRemain();
            StartCoroutine(_coShowText);
        }
    }

    /// <summary>
    /// Waits a short fixed delay, then shows the countdown label again in place of the can't-take
    /// label.
    /// </summary>
    IEnumerator _CoRRGoBackToShowTimeRemain()
    {
        yield return CoroutineReturnHelper.shortWait0200;

        commRewardRemainTimeText.gameObject.SetActive(true);
        commRewardCantTake.gameObject.SetActive(false);
    }


    public void OnHelpButtonClicked()
    {
        float delta = Time.time - pageinTime;
        if (delta.CompareTo(pageSwapDelay) < 0)
        {
            return;
        }

        // Three cases: switch to QnA from another tab; leave an open question and go back to the
        // question list; or, on the list already, refresh the welcome text after welcomeTextDelay.
        // Leaving a question skips the welcomeTextDelay check.
        if (intStage != L2DIntStage.QnA)
        {
            _nextIntStage = L2DIntStage.QnA;

            _ReEnterThePage();
            pageinTime = Time.time;
        }
        else if (qaScript != null && qaScript.CurrentM != null)
        {
            // The open question is deselected and its sub-questions are closed before CurrentM and
            // CurrentQ are cleared, because those calls need the current entry.
            qaScript.CurrentM.Selection(false, true);
            qaScript.CurrentM.SubQClose();

            qaScript.CurrentM = null;
            qaScript.CurrentQ = null;

            topTextScript.RandomWelcomeText(L2DIntStage.QnA);
            pageinTime = Time.time;
        }
        else if (delta.CompareTo(welcomeTextDelay) >= 0)
        {
            topTextScript.RandomWelcomeText(L2DIntStage.QnA);
            pageinTime = Time.time;
        }
    }


    // ============================================================
    // [m] Handling FB Share event system
    // ============================================================

    /// <summary>
    /// To handle the mesage sent from Native Layer.
    /// </summary>
    /// <param name="url">String url</param>
    public void ShowFBShare(string url)
    {
        if (string.IsNullOrEmpty(url)) url = "www.zentatix.com";

        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
        {
            url = "http://" + url;
        }

        shareLink = url;

        // The link is stored on the current question as well as in shareLink, so qaScript.CurrentQ
        // has to be set when this runs.
        qaScript.CurrentQ.ansFB = url;
        qaScript.ShowFBShare(true);
    }


    /// <summary>
    /// Exactly ShareLink.
    /// </summary>
    public void FBShareLink()
    {
        // With no stored link, the click does nothing at all, with no click sound and no share
        // request.
        if (!string.IsNullOrEmpty(shareLink))
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);

            ShareManager.GetInstance().ShareLink(shareLink, ShareLocation.FacebookSDK);
        }
    }



    public void MenuBlocker(bool enable)
    {
        // The _isMenuBlocker flag mirrors the blocker object's active state, so other code can
        // test the flag instead of the object.
        menuBlocker.SetActive(enable);
        _isMenuBlocker = enable;
    }


    public void ButtonsBlocker(bool enable)
    {
        // The common-page and inventory button blockers are switched together, and
        // _isButtonBlocker records the result. The claim flow turns them on when the request
        // starts and off on failure or after the box-opening wait.
        commButtonsBlocker.gameObject.SetActive(enable);
        invButtonsBlocker.gameObject.SetActive(enable);
        _isButtonBlocker = enable;
    }


    public void OnClickTopCommonText()
    {
        // Top-text clicks go to the QnA root only while its object is active; otherwise they are
        // ignored.
        if (qaScript.gameObject.activeSelf)
        {
            qaScript.OnClickTopCommonText();
        }
    }

    /// <summary>
    /// Starts a fade on the top anchor widget and keeps the coroutine alive until FadeWidget's
    /// completion callback clears the flag. A caller that yields on this coroutine therefore waits
    /// for the whole fade.
    /// </summary>
    IEnumerator _CoTopBackFadeIn()
    {
        bool waitTopAnchor = true;
        UIWidget widget = topCommonAnchor.GetComponent<UIWidget>();
        FadeWidget(
            widget,
            new Vector3(0f, 100f, 0f),
            0f,
            new SimpleCallback(
                new CallbackDataNoParm(() =>
                {
                    waitTopAnchor = false;
                })
            )
        );
        while (waitTopAnchor)
        {
            yield return CoroutineReturnHelper.shortWaitEF;
        }
    }



    /// <summary>
    /// Reads and writes the next reward time kept in the user data. Without user data, the getter
    /// returns 0 and the setter discards the value.
    /// </summary>
    public double rrNextRegularRewardTime
    {
        get
        {
            if (YPData.userData == null)
            {
                return 0f;
            }

            return YPData.userData.nextRegularRewardTime;
        }
        set
        {
            if (YPData.userData == null)
            {
                return;
            }

            YPData.userData.nextRegularRewardTime = value;
        }
    }


    /// <summary>
    /// Could say the main flow of this page
    /// </summary>
    public void RR_OnGetButtonClicked()
    {
        // The buttons are blocked before the request starts, so the reward can't be claimed twice
        // while it is pending. The blocker is lifted in _RR_Fail, in the null-reward branch of
        // _RR_Success, or after the box-opening wait.
        ButtonsBlocker(true);

        // v2.1.4
        // For the web service interface update, don't need to send the non-taken reward time to server now.
        StartCoroutine(_CoGetTheRegularReward());

        // The get buttons and idle box effect are hidden at once; _ResetRegularRewardPage shows
        // them again on the next entry.
        rrGetOptionButtons.SetActive(false);
        rrPboxIdleEffect.SetActive(false);
    }


    public void RR_OnCancelButtonClicked()
    {
        // Cancel also scrolls the inventory list back to its start position before switching to
        // the inventory tab; confirm below switches without that reset.
        invItemScrollView.ResetPosition();
        _nextIntStage = L2DIntStage.ItemSystem;
        _ReEnterThePage();
    }


    public void RR_OnConfirmButtonClicked()
    {
        _nextIntStage = L2DIntStage.ItemSystem;
        _ReEnterThePage();
    }


    /// <summary>
    /// Restores the reward page to its pre-claim state: the get option and gift box are shown, and
    /// the confirm option and opening effect are hidden.
    /// </summary>
    void _ResetRegularRewardPage()
    {
        commRewardHL.gameObject.SetActive(false);
        // Deactivating the page also stops any page-in coroutine still running on its widget,
        // because Unity halts coroutines on inactive objects.
        RegularRewardPage.SetActive(false);
        getOption.gameObject.SetActive(true);
        commRewardEnButtonEffect.gameObject.SetActive(true);
        confirmOption.gameObject.SetActive(false);
        rrGetOptionGiftBox.gameObject.SetActive(true);
        rrGetRewardEffect.gameObject.SetActive(false);

        rrPboxIdleEffect.SetActive(false);
        rrGetOptionButtons.SetActive(true);
    }


    /// <summary>
    /// Opens the reward tab. When the previous tab was the inventory, the user's items are sorted
    /// first. _lastExitStage is then set to RegularReward for the next switch.
    /// </summary>
    void _GoRegularRewardPage(bool firstIn = false)
    {
        if (_lastExitStage == L2DIntStage.ItemSystem)
        {
            if (YPData.userData.itemData.userItems != null)
            {
                YPData.userData.itemData.userItems.SortItem();
            }
        }

        commRewardEnButtonEffect.gameObject.SetActive(false);
        _lastExitStage = L2DIntStage.RegularReward;

        rrLoadingIcon.gameObject.SetActive(false);
        commRewardHL.gameObject.SetActive(true);
        RegularRewardPage.SetActive(true);

        thinkBubble.Stop();

        UIWidget regularRewardWidget = RegularRewardPage.GetComponent<UIWidget>();
        // The page-in coroutine runs on the page's own widget, and older coroutines there are
        // stopped first so two entry animations never overlap.
        regularRewardWidget.StopAllCoroutines();
        regularRewardWidget.StartCoroutine(_CoRRPageIn(regularRewardWidget, firstIn));
    }


    /// <summary>
    /// Animates the reward dialog in. It clears and hides the top text, fades the top back in on
    /// the first entry, and anchors the dialog to the inventory's bottom container for the current
    /// resolution. It then slides and fades the dialog in over 0.2 s, fades in the top text and
    /// finally picks the welcome line.
    /// </summary>
    IEnumerator _CoRRPageIn(MonoBehaviour mono, bool firstIn)
    {
        float alphaFrom = 0f;
        float alphaTo = 1f;

        UIWidget dialog = RegularRewardPage.transform.PathComponent<UIWidget>("BoardContainer");

        // Initial alpha if need to tween in
        dialog.alpha = alphaFrom;

        // For init top text alpha
        topCommonText.text = string.Empty;
        topCommonTextBlock.alpha = 0.0f;
        topCommonText.overflowMethod = UILabel.Overflow.ResizeHeight;

        // Seems that, the anchor will not update real time, so this method could be useless
        yield return (0);

        // Top text
        if (firstIn)
        {
            yield return mono.StartCoroutine(_CoTopBackFadeIn());
        }

        // Bottom items
        Transform transBottom = inventoryPage.transform.PathChild("BottomItemContainer");
        UIWidget btmContainer = transBottom.GetComponent<UIWidget>();

        // The bottom container's anchors are refreshed and two more frames are yielded before the
        // dialog is anchored to it, so its layout is settled first.
        btmContainer.UpdateAnchors();
        btmContainer.Update();

        yield return (0);
        yield return (0);

        dialog.SetAnchor(transBottom);
        
        // [m] v2.2.A
        switch (StupidPositioning.StupidGetResolution())
        {
            // 9:16 and any unlisted resolution use a box that runs from -196 to 224 above the
            // container's top edge. The other three ratios use -226 to 194. Both are 420 units
            // high and 336 wide (17 to 353), so those ratios only move the box 30 units down.
            case Resolution.W9H16:
            default:
                dialog.leftAnchor.Set(0f, 17f);
                dialog.rightAnchor.Set(0f, 353f);
                dialog.bottomAnchor.Set(1f, -196f);
                dialog.topAnchor.Set(1f, 224f);
                break;

            case Resolution.W10H16:
                dialog.leftAnchor.Set(0f, 17f);
                dialog.rightAnchor.Set(0f, 353f);
                dialog.bottomAnchor.Set(1f, -226f);
                dialog.topAnchor.Set(1f, 194f);
                break;

            case Resolution.W3H4:
                dialog.leftAnchor.Set(0f, 17f);
                dialog.rightAnchor.Set(0f, 353f);
                dialog.bottomAnchor.Set(1f, -226f);
                dialog.topAnchor.Set(1f, 194f);
                break;

            case Resolution.W2H3:
                dialog.leftAnchor.Set(0f, 17f);
                dialog.rightAnchor.Set(0f, 353f);
                dialog.bottomAnchor.Set(1f, -226f);
                dialog.topAnchor.Set(1f, 194f);
                break;
        }

        dialog.UpdateAnchors();

         
        // The anchored position is the end point of the slide, and the start point is
        // tweenInOffset units to the left. For example, a resting x of 0 with an offset of 50
        // starts the slide at x = -50.
        Vector3 posTo = dialog.transform.localPosition;
        Vector3 posFrom = posTo + new Vector3(- tweenInOffset, 0f, 0f);            
        dialog.transform.localPosition = posFrom;
        
        rrPboxIdleEffect.SetActive(true);

        EasyTimer.External(
            dialog.gameObject
        )
        .SetDuration(
            0.2f 
        )
        .SetOnProcess(
            (caller) =>
            {
                // The timer gives a percentage from 0 to 1, which drives both alpha and position.
                // Anchors are applied again on the last step, so the dialog ends on its anchored
                // place.
                float p = caller.percentage;

                dialog.alpha = Mathf.Lerp(
                    alphaFrom,
                    alphaTo,
                    p
                );

                dialog.transform.localPosition = Vector3.Lerp(
                    posFrom,
                    posTo,
                    p
                );

                if (caller.isFinish) { dialog.UpdateAnchors(); }
            }
        ).Call();

        // The top text height is set for the reward text before the fade-in coroutine starts.
        SetTopCommeTextHeight(HowHeightRRText());

        yield return ExtendMonoBehaviour.SaftyCoroutine(
            mono,
            _coTopCommeTextFadeIn
        );

        if (regulareRewardStatus == L2DRegularRewardStatus.TimeToGet)
        {
            topTextScript.formatParams = _GetRRTopTextFormat();
            topTextScript.RandomWelcomeText(L2DIntStage.RegularReward);
            // On the first entry, the welcome bubble is forced to a middle pivot.
            topTextScript.forcePivotMiddle = firstIn;
            pageinTime = Time.time;

            // ref to TimerCountDown()
            // To keep this bubble
            if (firstIn)
            {
                // Moving pageinTime 0.5 s later means the delta checks against pageinTime count
                // from a later start, so tab clicks and welcome refreshes are held off longer
                // after the first entry.
                pageinTime += 0.5f;
            }
        }
    }



    /// <summary>
    /// Formats the next reward count for the welcome text. English gets an ordinal suffix, and
    /// every other language gets the plain number.
    /// </summary>
    string _GetRRTopTextFormat()
    {
        string ret = string.Empty;

        if (LanguageManager.currentLanguage == UserLanguage.en_US)
        {
            string suffix = "th";
            // 11, 12 and 13 are checked by the last two digits, so 1 gives "1st", 11 gives "11th",
            // 21 gives "21st", 112 gives "112th" and 23 gives "23rd".
            if (YPData.userData.nextRegularRewardCount % 10 == 1 && YPData.userData.nextRegularRewardCount % 100 != 11)
            {
                suffix = "st";
            }
            else if (YPData.userData.nextRegularRewardCount % 10 == 2 && YPData.userData.nextRegularRewardCount % 100 != 12)
            {
                suffix = "nd";
            }
            else if (YPData.userData.nextRegularRewardCount % 10 == 3 && YPData.userData.nextRegularRewardCount % 100 != 13)
            {
                suffix = "rd";
            }
            else
            {
                suffix = "th";
            }

            ret = string.Format("{0}{1}", YPData.userData.nextRegularRewardCount, suffix);
        }
        else
        {
            ret =  string.Format("{0}", YPData.userData.nextRegularRewardCount);
        }

        return ret;
    }


    /// <summary>
    /// Shows the loading icon, replaces the stored result with an empty one and clears the new-item
    /// markers. It then sends the claim request; the outcome arrives through the success or failure
    /// callback, not through this coroutine.
    /// </summary>
    IEnumerator _CoGetTheRegularReward()
    {
        _ActiveLoadingIcon(true);

        _rrResultItem = new ReturnJSONData.RegularRewardData();

        _InvClearNewGetItem();

        // v2.1.4
        // With new interface - claimRegularReward
        APICallHelper.ClaimRegularReward(_RR_Success, _RR_Fail);

        yield return (0);
    }


    void _RR_Success(ReturnJSONData.RegularRewardData data)
    {
        // When the response has no reward, the loading state is dropped, the buttons are unblocked
        // and the user is sent back to the inventory tab. The stored next reward time is updated
        // only when the server's value is later, so the countdown never moves backward.
        if (data.regularReward == null)
        {
            _ActiveLoadingIcon(false);
            Debug.Log("Corvin, data.regularReward == null");

            // Just a guess, something wrong with this page.
            // Manual reset to Inventory Page
            if (YPData.userData.nextRegularRewardCount == data.rewardCount)
            {
                Debug.Log("Corvin, rr no update. Exit to Item.");
            }

            if (YPData.userData.nextRegularRewardTime < data.nextRegularRewardTime)
            {
                YPData.userData.nextRegularRewardTime = data.nextRegularRewardTime;
            }


            ButtonsBlocker(false);

            _nextIntStage = L2DIntStage.ItemSystem;
            _ReEnterThePage();

            return;
        }

        _ActiveLoadingIcon(false);

        int resultCount = 0;
        _rrResultItem = data;

        // v2.1.4
        rrNextRegularRewardTime = _rrResultItem.nextRegularRewardTime;
        YPData.userData.nextRegularRewardCount = _rrResultItem.rewardCount;

        // The inventory update flags and the new-item start position (-1 for none) are reset. Only
        // an item reward sets them again.
        _invIsItemUpdated = false;
        _invNewItemAtTheEnd = false;
        _invNewItemStartPos = -1;

        switch (_rrResultItem.regularReward.regularRewardtype)
        {
            // ITEM
            case (int)RegularRewardType.ITEM:
                // For items, regularRewardValue is the item id; it serves as the sprite name and
                // for the name lookup. The shown count is the amount alone, and the inventory is
                // scanned for the new item.
                rrPboxItem.spriteName = _rrResultItem.regularReward.regularRewardValue.ToString();
                _rrItemName = Item.GetNameFromId(_rrResultItem.regularReward.regularRewardValue);
                rrPboxMonster.gameObject.SetActive(false);
                rrPboxItem.gameObject.SetActive(true);
                resultCount = _rrResultItem.regularReward.amount;
                _invIsItemUpdated = true;
                _invIsItemNewUpdated = true;

                _InvScanForNewNewItem();
                break;

            // GOLD
            case (int)RegularRewardType.MONEY:
                rrPboxItem.spriteName = "Money";
                _rrItemName = LM.Text("LABEL_COIN", TranslationTable.MCSV);
                rrPboxMonster.gameObject.SetActive(false);
                rrPboxItem.gameObject.SetActive(true);
                // For coins, the total is amount times regularRewardValue, so an amount of 3 with
                // a value of 100 shows "x 300".
                resultCount = _rrResultItem.regularReward.amount * _rrResultItem.regularReward.regularRewardValue;
                break;

            // FRIEND_POINT
            case (int)RegularRewardType.FRIEND_POINT:
                rrPboxItem.spriteName = "friend";
                _rrItemName = LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV);
                rrPboxMonster.gameObject.SetActive(false);
                rrPboxItem.gameObject.SetActive(true);
                resultCount = _rrResultItem.regularReward.amount * _rrResultItem.regularReward.regularRewardValue;
                break;
        }

        // Math.Pow(1000, 0) is 1, so the count is shown unchanged. "N0" adds group separators with
        // no decimals, as in 12,500. The tags around the name colour it for the label.
        rrRewardItemNameText.text = string.Format(
            "[FFFF00]{0}[-] x {1}",
            _rrItemName,
            (resultCount * Math.Pow(1000d, 0d)).ToString("N0")
        );

        switch (_rrResultItem.regularReward.regularRewardtype)
        {
            // GOLD
            case (int)RegularRewardType.MONEY:
                // Coin and friend-point rewards get a second line with the user's current total,
                // formatted by MenuMainController; item rewards do not.
                double gold = YPData.userData.gold;
                string s1 = MenuMainController.GetInstance().FormatNumber(gold, true);
                rrRewardItemNameText.text += "\n" + string.Format(
                    LM.Text(
                        "LABEL_L2D_COIN_NOTICE",
                        "You now have [FFED00FF]{0}[-]",
                        "現時累積 [FFED00FF]{0}[-]",
                        "現時累積 [FFED00FF]{0}[-]",
                        TranslationTable.MCSV),
                    s1
                );
                break;

            // FRIEND_POINT
            case (int)RegularRewardType.FRIEND_POINT:
                double friendPoint = YPData.userData.friendPoint;
                string s2 = MenuMainController.GetInstance().FormatNumber(friendPoint, true);
                rrRewardItemNameText.text += "\n" + string.Format(
                    LM.Text(
                        "LABEL_L2D_FRDPOINT_NOTICE",
                        "You now have [FFED00FF]{0}[-]",
                        "現時累積 [FFED00FF]{0}[-]",
                        "現時累積 [FFED00FF]{0}[-]",
                        TranslationTable.MCSV),
                    s2
                );
                break;
        }

        // The gift box and loading icon are hidden and the opening effect is started. The confirm
        // step waits for _CoRRWaitOpenBoxEffectEnd.
        rrGetOptionGiftBox.gameObject.SetActive(false);
        rrLoadingIcon.gameObject.SetActive(false);
        rrGetRewardEffect.gameObject.SetActive(true);

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.ClaimReward);

        StartCoroutine(_CoRRWaitOpenBoxEffectEnd());
    }


    /// <summary>
    /// On failure, the loading icon goes off and the buttons are unblocked so the user can try
    /// again. The reward page stays as it is. False is returned to the request helper.
    /// </summary>
    bool _RR_Fail(ReturnJSONData.BaseData data)
    {
        _ActiveLoadingIcon(false);
        Debug.Log("Corvin MESSAGE, _RR_Fail");
        ButtonsBlocker(false);
        return false;
    }


    IEnumerator _CoRRWaitOpenBoxEffectEnd()
    {
        // After a short wait for the box to open, the get option is swapped for the confirm
        // option, whose alpha tween is rewound and played forward. The countdown text is cleared,
        // new-item markers are shown, the buttons are unblocked and the voice line is played.
        yield return CoroutineReturnHelper.shortWait0200;

        getOption.gameObject.SetActive(false);
        commRewardEnButtonEffect.gameObject.SetActive(true);
        confirmOption.gameObject.SetActive(true);
        confirmOption.GetComponent<TweenAlpha>().ResetToBeginning();
        confirmOption.GetComponent<UIPlayTween>().Play(true);

        regularRewardRemainTime = string.Empty;

        _InvShowNewIndicator();
        ButtonsBlocker(false);

        RR_PlayVoiceVO();
    }


    public void RR_PlayVoiceVO()
    {
        string s1, s2;
        // A chat bot motion and expression are chosen at random from the behaviours for the
        // reward's rank. If none match, only the text below is shown.
        Live2DBehaviour rl = YPData.live2dBehaviourData.GetRandomlyByRank(_rrResultItem.regularReward.rank);
        if (rl != null)
        {
            Debug.Log("Corvin, Expression = " + rl.expression + ", motion = " + rl.motionBody);
            ChatbotPlay(rl.motionBody, rl.expression, true);
        }

        switch ((RegularRewardType)_rrResultItem.regularReward.regularRewardtype)
        {
            // GOLD
            case RegularRewardType.MONEY:
                s2 = LM.Text("LABEL_COIN", TranslationTable.MCSV);
                break;

            // FRIEND_POINT
            case RegularRewardType.FRIEND_POINT:
                s2 = LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV);
                break;

            case RegularRewardType.ITEM:
                s2 = Item.GetNameFromId(_rrResultItem.regularReward.regularRewardValue);
                break;

            default:
                s2 = string.Empty;
                break;
        }


        // When overLimit is nonzero, the over-max line is used with the reward name and the
        // overLimit value. Otherwise a rank line is used: Random.Range with ints excludes the
        // upper bound, so rank 2 picks "…RANK2_1" or "…RANK2_2", filled with the name and the
        // countdown.
        if (_rrResultItem.regularReward.overLimit != 0)
        {
            s1 = string.Format(
                LM.Text("LABEL_L2D_RR_OVER_MAX", TranslationTable.MCSV),
                s2,
                _rrResultItem.regularReward.overLimit
            );
        }
        else
        {
            s1 = string.Format(
                LM.Text(
                    "LABEL_L2D_REDEEM_REWARD_RANK" + _rrResultItem.regularReward.rank + "_" + UnityEngine.Random.Range(1, 3),
                    TranslationTable.MCSV
                ),
                s2,
                _rrRemainTimeHMS
            );
        }

        // The chosen line is typed into the top text with a fade-in effect.
        EasyTypeEffect.ByFadeIn(
            topCommonText,
            s1,
            float.NaN
        );
    }


    public void RR_StopVoiceVO()
    {
        chatBot.StopAudio();
    }


    void _RR_CompareTargetTime()
    {
        // timeNow is used as the seconds left until rrNextRegularRewardTime; a value of zero or
        // less means the reward is ready.
        double timeNow = -ServerTime.getCurrentTimeStampDouble(-rrNextRegularRewardTime);
        if (timeNow > 0)
        {
            rrRemainingTime = TimeSpan.FromSeconds(timeNow);

            // Language codes starting with "zh" or "gb" get Chinese unit suffixes. All others get
            // English units with a plural "s" for hours and minutes above 1; seconds are never
            // pluralised.
            bool chinese = YPData.userData.languageInUse.StartsWith("zh") || YPData.userData.languageInUse.StartsWith("gb");

            Func<int, string> formatHour = (hr) =>
            {
                if (chinese) { return hr.ToString("00") + "小時"; }

                return hr.ToString("00") + "hr" + (hr > 1 ? "s" : string.Empty);
            };

            Func<int, string> formatMinute = (min) =>
            {
                if (chinese) { return min.ToString("00") + "分鐘"; }

                return min.ToString("00") + "min" + (min > 1 ? "s" : string.Empty);
            };

            Func<int, string> formatSecond = (sec) =>
            {
                if (chinese) { return sec.ToString("00") + "秒"; }

                return sec.ToString("00") + "sec";
            };

            // v2.2.A L2D Redesign
            if (rrRemainingTime.Days > 0)
            {
                // Should be over max value
                regularRewardRemainTime = "23h";
                _rrRemainTimeHMS = "23h59m";    // Use for popup text
                _rrRemainTimeBottom = "23h59m"; // Use of the bottom text.
                regulareRewardStatus = L2DRegularRewardStatus.Hours;
            }
            else if (rrRemainingTime.Hours > 0)
            {
                regularRewardRemainTime = string.Format("{0}h", rrRemainingTime.Hours);
                _rrRemainTimeHMS = formatHour(rrRemainingTime.Hours) + " " + formatMinute(rrRemainingTime.Minutes);
                _rrRemainTimeBottom = string.Format("{0:D2}h{1:D2}m", rrRemainingTime.Hours, rrRemainingTime.Minutes);
                regulareRewardStatus = L2DRegularRewardStatus.Hours;
            }
            else if (rrRemainingTime.Minutes > 0)
            {
                regularRewardRemainTime = string.Format("{0}m", rrRemainingTime.Minutes);
                _rrRemainTimeHMS = formatMinute(rrRemainingTime.Minutes) + " " + formatSecond(rrRemainingTime.Seconds);
                _rrRemainTimeBottom = string.Format("{0:D2}m{1:D2}s", rrRemainingTime.Minutes, rrRemainingTime.Seconds);
                regulareRewardStatus = L2DRegularRewardStatus.Minutes;
            }
            else if (rrRemainingTime.Seconds > 0)
            {
                regularRewardRemainTime = string.Format("{0}s", rrRemainingTime.Seconds);
                _rrRemainTimeHMS = formatSecond(rrRemainingTime.Seconds);
                _rrRemainTimeBottom = string.Format("00m{0:D2}s", rrRemainingTime.Seconds);
                regulareRewardStatus = L2DRegularRewardStatus.Seconds;
                // Once fewer than 60 seconds remain, the ready sound is armed again, so it can
                // play once when the count reaches zero.
                _rrReadySFXPlayed = false;
            }
            else
            {
                // This branch is reached when less than one second remains. The status becomes
                // TimeToGet, and the ready sound plays once, only while the page isn't showing.
                regularRewardRemainTime = "00";
                _rrRemainTimeHMS = formatSecond(0);
                _rrRemainTimeBottom = "00m00s";
                regulareRewardStatus = L2DRegularRewardStatus.TimeToGet;

                if (!isShowing && !_rrReadySFXPlayed)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.GoToL2D);
                    _rrReadySFXPlayed = true;
                }
            }
        }
        else if (regulareRewardStatus != L2DRegularRewardStatus.TimeToGet)
        {
            _rrRemainTimeHMS = "00m00s";    // Use for popup text
            _rrRemainTimeBottom = "00m00s"; // Use of the bottom text.
            regularRewardRemainTime = "00";
            regulareRewardStatus = L2DRegularRewardStatus.TimeToGet;
        }

        commRewardRemainTimeText.text = _rrRemainTimeBottom;

        // The reward buttons are swapped only on a change of state, so the time-up sound plays
        // once, at the moment the enabled button replaces the disabled one while the page is
        // showing.
        if (regulareRewardStatus == L2DRegularRewardStatus.TimeToGet)
        {
            if (commRewardDis.gameObject.activeSelf)
            {
                commRewardEn.gameObject.SetActive(true);
                commRewardDis.gameObject.SetActive(false);
                
                if (isShowing)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.TimeUpForReward);
                }
            }
        }
        else if (commRewardEn.gameObject.activeSelf)
        {
            commRewardEn.gameObject.SetActive(false);
            commRewardDis.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Creates the QnA page from its resource only on the first call. It parents the page under the
    /// front UI, binds its root script to this manager and caches the child controls that are
    /// looked up by path.
    /// </summary>
    void LoadQnAPrefab()
    {
        if (qnAPage == null)
        {
            GameObject qnAPageRes = (GameObject)Resources.Load("Live2D/Live2DQnA");
            qnAPage = (GameObject)GameObject.Instantiate(qnAPageRes);
            qnAPage.transform.parent = uIFront.transform;
            // Setting transform.parent keeps the world transform, so the local position and scale
            // are reset to place the page at its parent's origin and size.
            qnAPage.transform.localPosition = Vector3.zero;
            qnAPage.transform.localScale = Vector3.one;

            Transform qnaPageTransform = qnAPage.transform.PathChild(
                        "MiddleDialogueContainer",
                        "DialogueContainer"
                    );

            qaScript = qnAPage.GetComponent<L2DQnARoot>();
            qaScript.live2DManager = this;

            qaScript.uiRoot = transform.PathComponent<UIRoot>(
                        "Content",
                        "UI"
                    );

            topQuestionLabel = qnaPageTransform.PathComponent<UILabel>(
                        "Layer 2",
                        "TopQuestionLabel"
                    );

            backButton = qnaPageTransform.PathComponent<SimpleButton>(
                        "Layer 2",
                        "BackButton"
                    );

            qnAButtonPrefab = qnaPageTransform.PathComponent<L2DQnAButton>(
                        "QnAButtonPrefab",
                        "QnAButton"
                    );

            qnAScrollView = qnaPageTransform.PathComponent<UIScrollView>(
                        "Layer 1",
                        "Scroll View"
                    );
        }

    }

    /// <summary>
    /// Clears all QnA state. Question textures and button objects are destroyed before their
    /// dictionaries are emptied, so nothing is left without an owner. The navigation ids and flags
    /// are reset, and both selection indices go back to -1, meaning nothing is selected.
    /// </summary>
    public void QAClear()
    {
        questionAnswerDic.Clear();
        questionDic.Clear();

        foreach (KeyValuePair<string, Texture2D> k in questionImageDic)
        {
            if (k.Value != null)
            {
                UnityEngine.Texture2D.Destroy(k.Value);
            }
        }
        questionImageDic.Clear();

        foreach (KeyValuePair<string, L2DQnAButton> k in qnABtnDict)
        {
            if (k.Value != null)
            {
                UnityEngine.GameObject.Destroy(k.Value.gameObject);
            }
        }

        qaSubDict.Clear();
        qnABtnDict.Clear();

        _questionPrevId = string.Empty;
        _questionTopId = string.Empty;
        _questionRefId = string.Empty;
        _qnaCurrType = string.Empty;
        _qnaCouldBack = false;
        _qnaIsBack = false;

        qaMainSel = -1;
        qaSubSel = -1;
    }

}
