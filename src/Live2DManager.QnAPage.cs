/*
 * Drives two pages of the Live2D assistant panel: the question-and-answer browser and the item
 * inventory. Entering the QnA page resets the top text and starts _coQAPageIn, which loads the
 * question list for the current view through _CoQACallAPI. That call either reuses a cached reply
 * from questionDic or requests one from the server, then hands it to _QnAMainQuestionCallback,
 * which builds buttons with AddQuestion or shows an answer. Clicks come back through SendQuestion
 * and _ShowPrevQuestion, which share _questionRefId, _questionTopId, the button and sub-list
 * dictionaries, and a stack of saved scroll offsets. The inventory half shows the page, refreshes
 * item sprites and slides the bottom container in.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class Live2DManager : MonoBehaviour
{
    #region QnA
    void _GoQnAPage(bool firstIn = false)
    {
        // Records QnA as the last stage left, so the next page entered can tell where the user
        // came from.
        _lastExitStage = L2DIntStage.QnA;
        
        if(!topCommonText.hasBoxCollider)
        {
            topCommonText.gameObject.AddComponent<BoxCollider>();
        }
        
        topCommonText.autoResizeBoxCollider = true;

        // Removes the TypewriterEffect component from the top text.
        Destroy(topCommonText.gameObject.GetComponent<TypewriterEffect>());
        UIEventTrigger et = topCommonText.GetComponent<UIEventTrigger>();
        if (et == null)
        {
            et = topCommonText.gameObject.AddComponent<UIEventTrigger>();
        }
        // Clearing first keeps repeated visits from stacking several click handlers on the same
        // label.
        et.onClick.Clear();
        et.onClick.Add(new EventDelegate(this, "OnClickTopCommonText"));
        
        commQnAHL.gameObject.SetActive(true);
        
        // The bottom QnA button is hidden during battle or in the card view; _ResetQnAPage shows
        // it again under the same condition.
        if(YPData.gameState == GameState.Battling || inCardView)
        {
            qnABottomButton.SetActive(false);
        }
        
        // The page is made invisible before it is activated, so it does not appear at full opacity
        // before the page-in coroutine runs.
        qnAPage.GetComponent<UIWidget>().alpha = 0;
        qnAPage.SetActive(true);
        qaScript = qnAPage.GetComponent<L2DQnARoot>();

        qaScript.SetAnswerImage((Texture2D)null);

        // Both ids start as the current view's name; _questionTopId is where the back button
        // returns to.
        _questionRefId = GetCurrentView().name;
        _questionTopId = _questionRefId;
        SetQATitle(_questionTopId);
        // Stopping earlier coroutines on qaScript keeps an older page-in or question request from
        // running alongside the new one. The flag passed is qaScript.firstIn, which _coQAPageIn
        // clears, so the top-back fade only plays on the first entry.
        qaScript.StopAllCoroutines();
        qaScript.StartCoroutine(_coQAPageIn(qaScript, qaScript.firstIn));

        // The back button reloads the top-level question list through _ShowPrevQuestion.
        backButton.Init(new SimpleCallback(delegate() { _ShowPrevQuestion(); }), EventTriggerType.PointerClick);
        
        topCommonTextBlock.StopAllCoroutines();
        topCommonTextBlock.alpha = 0;
    }

    /// <summary>
    /// Sets the localized heading for a view key. Any key not listed, including "Main", gets the
    /// map title. Some keys map to differently named labels: "BattlePreview" uses the PREBATTLE
    /// label and "ChooseHelper" uses the HELPER label.
    /// </summary>
    void SetQATitle(string key)
    {
        switch(key)
        {
            case "Main":
            default:
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_MAP_TITLE", TranslationTable.MCSV);
                break;
            case "CardView":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_CARD_TITLE", TranslationTable.MCSV);
                break;
            case "Stage":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_STAGE_TITLE", TranslationTable.MCSV);
                break;
            case "Team":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_TEAM_TITLE", TranslationTable.MCSV);
                break;
            case "Inventory":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_INVENTORY_TITLE", TranslationTable.MCSV);
                break;
            case "Sell":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_SELL_TITLE", TranslationTable.MCSV);
                break;
            case "Shop":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_SHOP_TITLE", TranslationTable.MCSV);
                break;
            case "Stone":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_STONE_TITLE", TranslationTable.MCSV);
                break;
            case "Summon":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_SUMMON_TITLE", TranslationTable.MCSV);
                break;
            case "Network":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_NETWORK_TITLE", TranslationTable.MCSV);
                break;
            case "Reward":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_REWARD_TITLE", TranslationTable.MCSV);
                break;
            case "Mailbox":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_MAILBOX_TITLE", TranslationTable.MCSV);
                break;
            case "Friend":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_FRIEND_TITLE", TranslationTable.MCSV);
                break;
            case "Battle":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_BATTLE_TITLE", TranslationTable.MCSV);
                break;
            case "BattlePreview":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_PREBATTLE_TITLE", TranslationTable.MCSV);
                break;
            case "ChooseHelper":
                topQuestionLabel.text = LM.Text("LABEL_L2D_QUESTION_HELPER_TITLE", TranslationTable.MCSV);
                break;
        }
    }

    /// <summary>
    /// Page-in sequence: clear the top text, optionally fade in the top background, load the view's
    /// questions, fade the buttons in, then tell qaScript the page is in.
    /// </summary>
    IEnumerator _coQAPageIn(MonoBehaviour mono, bool firstIn)
    {
        topCommonTextBlock.alpha = 0;
        qnAPage.GetComponent<UIWidget>().alpha = 0;
        topCommonText.text = string.Empty;
        topCommonText.overflowMethod = UILabel.Overflow.ResizeHeight;

        if(firstIn)
        {
            yield return mono.StartCoroutine(_CoTopBackFadeIn());
        }

        // The view name keys both the question request and qaScript.pageKey, which
        // _QnAMainQuestionCallback reads to filter view-specific questions.
        string key = GetCurrentView().name;
        qaScript.pageKey = key;
        
        SetTopCommeTextHeight(HowHeightQAText());
        topTextScript.forcePivotMiddle = firstIn;
        // Waits for the whole load, including its up-to-30-second timeout, before the buttons are
        // faded in.
        yield return StartCoroutine(_CoQACallAPI(key, 0, 0));
        _QAFadeQuestions(qaScript.qGroup);
        
        // On later entries, the welcome line is shown only if the top text is still hidden. On the
        // first entry, _CoQACallAPI has already faded it in.
        if(!firstIn)
        {
            if(topCommonTextBlock.alpha < 1)
            {
                topTextScript.RandomWelcomeText(L2DIntStage.QnA);
                yield return topCommonTextBlock.SaftyCoroutine(_coTopCommeTextFadeIn);
            }
        }

        qaScript.PageIn(key);
        qaScript.firstIn = false;
        qaScript.callingAPI = false;
        // pageinTime marks when the page became usable. The first entry adds 0.5 s, so a page
        // entered at time 10.0 records 10.5.
        pageinTime = Time.time;
        if(firstIn)
        {
            pageinTime += 0.5f;
        }
    }

    /// <summary>
    /// Clears the top text and loads another view's question list, without the page-in fades.
    /// </summary>
    public IEnumerator _CoQAChangeMainQ(string key)
    {
        topCommonText.text = string.Empty;
        topCommonText.overflowMethod = UILabel.Overflow.ResizeHeight;
        yield return StartCoroutine(_CoQACallAPI(key, 0, 0));
        yield return 0;
    }

    /// <summary>
    /// Loads the question data for key and lays out the result. isStatus and isParent are forwarded
    /// to the server only on a cache miss.
    /// </summary>
    public IEnumerator _CoQACallAPI(string key, int isStatus, int isParent)
    {
        // The deadline is 30 seconds from now. error starts as true, so a request that never calls
        // back within that time is treated as a failure.
        float waitTime = Time.time + 30f;
        bool wait = true;
        bool error = true;
        qaAPIerror = false;

        // A cache miss goes to the server. A cache hit in questionDic is replayed below without a
        // request.
        if(!questionDic.ContainsKey(key))
        {
            // Menus stay blocked and the think bubble plays until one of the two request callbacks
            // runs.
            MenuBlocker(true);
            thinkBubble.Simulate(0.001f);
            thinkBubble.Play();

            int mID = 0;
            // Every field is sent, with zero as the default, and is overwritten below when the
            // matching controller exists.
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "view", key },
                { "isStatus", isStatus },
                { "isParent", isParent },
                { "rank", 0 },
                { "mID", 0 },
                { "zoneID", 0 },
                { "stageID", 0 },
                { "floorID", 0 },
                { "currentHP", 0 },
                { "totalHP", 0 }
            };

            //Monster Card System
            ChatType.View view = GetCurrentView();
            // In the card view, the shown card's id is sent as mID. It is also kept in the local
            // mID so the team fallback below is skipped.
            if(view == ChatType.View.CardView && MenuSceneSingleton<CardView>.GetInstance() != null)
            {
                data["mID"] = mID = MenuSceneSingleton<CardView>.GetInstance().id;
            }

            //Stage System
            if(MenuSceneSingleton<WorldMapController>.GetInstance() != null)
            {
                WorldMapController wmc = MenuSceneSingleton<WorldMapController>.GetInstance();
                data["zoneID"] = wmc.currentZoneId;
                data["stageID"] = wmc.currentStageId;
                data["floorID"] = wmc.currentFloorId;
            }

            //Battle Data
            if(BaseSingleton<BattleController>.GetInstance() != null && BaseSingleton<TeamController>.GetInstance() != null && YPData.gameState == GameState.Battling)
            {
                BattleController bc = BaseSingleton<BattleController>.GetInstance();
                TeamController tc = BaseSingleton<TeamController>.GetInstance();
                data["zoneID"] = YPData.curFloorData.zoneId;
                data["stageID"] = YPData.curFloorData.stageId;
                data["floorID"] = YPData.curFloorData.floorId;
                data["currentHP"] = tc.Hp;
                data["totalHP"] = tc.TeamMaxHp;
            }

            Dictionary<int, int> team = YPData.userData.currentTeam;
            data["rank"] = TeamRanking.CalculateTeam(team);

            // With no card id, mID falls back to team[0], which is the value stored under key 0 in
            // the current team dictionary.
            if(mID == 0 && team.Count > 0)
            {
                mID = team[0];
                data["mID"] = mID;
            }
            
            // Set before the request because _QnAMainQuestionCallback stores its result under
            // _questionRefId.
            _questionRefId = key;
            
            APICallHelper.Live2DQuestionAnswer(
                data,
                delegate(ReturnJSONData.Live2DQuestion dat)
                {
                    MenuBlocker(false);
                    // A success callback with null data still counts as an error.
                    if(dat != null)
                    {
                        _QnAMainQuestionCallback(dat, false);
                        wait = false;
                        error = false;
                    }
                    else
                    {
                        wait = false;
                        error = true;
                    }
                },
                delegate(ReturnJSONData.BaseData fail)
                {
                    MenuBlocker(false);
                    wait = false;
                    error = true;
                    return true;
                }
            );
        }
        else
        {
            // Cached replies are replayed at once with isBack set to true, so the wait loop below
            // ends immediately.
            MenuBlocker(false);
            _QnAMainQuestionCallback(questionDic[key], true);
            wait = false;
            error = false;
        }
        
        // Polls until a callback clears wait or the 30-second deadline passes, whichever comes
        // first.
        while(wait && Time.time < waitTime)
        {
            yield return CoroutineReturnHelper.shortWaitEF;   
        }

        qaAPIerror = error;

        // The bubble is stopped and the coroutine waits until it has fully died out before any
        // text or layout changes.
        thinkBubble.Stop();
        while(thinkBubble.IsAlive())
        {
            yield return CoroutineReturnHelper.shortWaitEF;   
        }
        
        // On failure, the network-failure message is shown, and hadAsk is cleared on the current
        // question so asking it again is not blocked.
        if(error)
        {
            if(qaScript.firstIn)
            {
                yield return StartCoroutine(_coTopCommeTextFadeIn());
            }
            EasyTypeEffect.ByFadeIn(topCommonText, LM.Text("LABEL_L2D_NETWORKFAIL", TranslationTable.MCSV));
            if(qaScript.CurrentQ != null)
            {
                qaScript.CurrentQ.hadAsk = false;
            }
        }
        else
        {
            // An answer was already displayed inside _QnAMainQuestionCallback, so there is no list
            // to lay out.
            if(_qnaCurrType == "answer")
            {
                yield break;
            }
            Transform transGrp = qaScript.qGroup;
            int showQ = 0;

            // A top-level list marks every group as closed and positions the list from index 0.
            if(_qnaCurrType == "question")
            {
                qaScript.isAllClose = true;
                qaScript.pageKey = key;
                transGrp.SetActive(true);
                qaScript.gameObject.SetActive(true);
                yield return StartCoroutine(qaScript.positioning(0));
                showQ = 0;
            }
            else
            {
                Transform holdQs = null;

                // When everything was closed, the sub-question's parent button is opened and
                // marked as the main selection. qnABtnDict is indexed directly here, so
                // _questionRefId must already have a button.
                if(qaScript.isAllClose)
                {
                    qaScript.isAllClose = false;
                    L2DQnAButton btn = qnABtnDict[_questionRefId];
                    holdQs = btn.transform.PathChild("SubQ");
                    
                    if(holdQs != null)
                    {
                        btn.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
                    }
                   
                    btn.isMainSelect = true;
                    qaScript.openedQIdx = btn.qIndex;
                    showQ = btn.qIndex;
                }
                else
                {
                    L2DQnAButton target = null;
                    
                    if(qnABtnDict.ContainsKey(_questionRefId))
                    {
                        target = qnABtnDict[_questionRefId];
                    }
                
                    UIWidget wid;
                    UIPanel panel = qnAScrollView.GetComponent<UIPanel>();
                    // top is half of the clip height left after removing the clip's offset from
                    // the clip offset and the soft edge. Example: w=600, y=-50, clipOffset.y=-50,
                    // softness.y=10 gives (600-0-10)/2 = 295.
                    float top = (panel.finalClipRegion.w - (panel.finalClipRegion.y - panel.clipOffset.y) - panel.clipSoftness.y) / 2;
                    qaScript.panelTopY = top;
                    
                    if(target != null)
                    {
                        // Adds the heights of the group's first qIndex children, which include the
                        // 25-unit margin object. For qIndex 2, with a margin of 25 and a 60-high
                        // first button, top becomes 295+25+60 = 380.
                        for(int j = 0; j < target.qIndex; ++j)
                        {
                            wid = transGrp.GetChild(j).GetComponent<UIWidget>();
                            if(wid != null)
                            {
                                top += wid.height;
                            }
                        }
                    }

                    // qaScript receives both the panel top and the target scroll position for the
                    // selected button.
                    qaScript.panelTarY = top;

                    if(qnABtnDict.ContainsKey(_questionRefId))
                    {
                        target = qnABtnDict[_questionRefId];
                        qaScript.targetQIdx = target.qIndex;
                        holdQs = target.transform.PathChild("SubQ");
                        if(holdQs != null)
                        {
                            target.SendMessage("SubQOpen", SendMessageOptions.DontRequireReceiver);
                        }
                    }

                    // Every object under the group gets UpdateSelf, so buttons refresh their
                    // layout after the sub-list opens.
                    qaScript.qGroup.BroadcastMessage("UpdateSelf", SendMessageOptions.DontRequireReceiver);
                    
                    if(target != null)
                    {
                        qaScript.openedQIdx = target.qIndex;
                        showQ = target.qIndex;
                    }
                }
            }

            // On the first entry, the top text is faded in here, after the list is ready, and then
            // gets a random welcome line.
            if(qaScript.firstIn)
            {
                yield return StartCoroutine(_coTopCommeTextFadeIn());
                topTextScript.RandomWelcomeText(L2DIntStage.QnA);
            }
        }
    }

    /// <summary>
    /// Makes each child of trans active and fades the QnA buttons in with a staggered start,
    /// returning the estimated total duration. A null transform returns 0.
    /// </summary>
    float _QAFadeQuestions(Transform trans, bool fadeIn = true)
    {
        if(trans == null)
        {
            return 0;
        }

        float alphaFrom = fadeIn ? 0 : 1;
        float alphaTo = fadeIn ? 1 : 0;
        
        for(int i = 0; i < trans.childCount; ++i)
        {
            L2DQnAButton btn = trans.GetChild(i).GetComponent<L2DQnAButton>();

            // Children without a button, such as the margin object, are only activated.
            if(btn == null)
            {
                trans.GetChild(i).SetActive(true);
                continue;
            }

            btn.gameObject.SetActive(true);

            // When fading in, each child starts 0.03 s after the previous one, so child 4 starts
            // after 0.12 s.
            float delay = fadeIn ? i * 0.03f : (trans.childCount - 1 - btn.qIndex) * 0.03f;
            if(fadeIn == true)
            {
                EasyTimer.External(btn.gameObject)
                .SetDelay(delay)
                .SetDuration(0.2f)
                .SetOnProcess(
                    delegate(EasyTimer caller)
                    {
                        L2DQnAButton pBtn = caller.GetComponent<L2DQnAButton>();
                        pBtn.widget.alpha = Mathf.Lerp(alphaFrom, alphaTo, caller.percentage);
                        if(caller.isFinish && fadeIn == false)
                        {
                            UIWidget wid = pBtn.transform.parent.GetComponent<UIWidget>();
                            wid.height -= pBtn.widget.height;
                            pBtn.gameObject.SetActive(false);
                        }
                    }
                )
                .Call();
            }
        }

        // Estimated length: for 10 children, 10*0.03+0.2 = 0.5 s.
        return trans.childCount * 0.03f + 0.2f;
    }

    void _QACollaspeMainQ(int qIdx, float dur)
    {
        Transform trans = qnAScrollView.transform.FindChild("Group");
        int num = trans.childCount;
        float[] posArray = new float[num];
        float preH = 0;

        for(int i = 0; i < num; ++i)
        {
        
        }
    }

    /// <summary>
    /// Asks the question key. Uncached keys go to the server between a fade-out and a fade-in of
    /// the top text. Cached keys are replayed from questionDic first and then from
    /// questionAnswerDic.
    /// </summary>
    public IEnumerator _CoQAAskQuestion(string key, int isStatus = 0, int isParent = 0)
    {
        if(!questionDic.ContainsKey(key) && !questionAnswerDic.ContainsKey(key))
        {
            yield return StartCoroutine(_coTopCommeTextFadeOut());
            topCommonText.text = string.Empty;
            yield return StartCoroutine(_CoQACallAPI(key, isStatus, isParent));
            yield return StartCoroutine(_coTopCommeTextFadeIn());
        }
        else
        {
            // Replay paths must set _questionRefId themselves, because _CoQACallAPI, which
            // normally sets it, is not called.
            _questionRefId = key;
            if(questionDic.ContainsKey(key))
            {
                ReturnJSONData.Live2DQuestion q = questionDic[key];
                _QnAMainQuestionCallback(q, false);
                // A cached question with no response text shows a random line from the empty-QA
                // set instead.
                if(string.IsNullOrEmpty(q.answerDetails.responseText))
                {
                    topTextScript.RandomWelcomeText(topTextScript.emptyQA);
                }
                else
                {
                    qaScript.SetAnswerText(q.answerDetails.responseText);
                }
            }
            else if(questionAnswerDic.ContainsKey(key))
            {
                ReturnJSONData.Live2DQuestion.AnswerDetails a = questionAnswerDic[key];
                _DisplayAnswer(a);
            }
        }
    }

    /// <summary>
    /// Applies a question-list or answer reply: it manages the scroll-offset stack, records the
    /// reply type, rebuilds buttons for lists and shows answers.
    /// </summary>
    void _QnAMainQuestionCallback(ReturnJSONData.Live2DQuestion data, bool isBack)
    {
        if(qnATexture != null)
        {
            qnATexture.gameObject.SetActive(false);
        }

        float posy= float.NaN;
        // A back navigation pops the scroll offset saved when the list was left, or NaN if none
        // was saved. Any other reply pushes the current offset, so pushes and pops pair up across
        // forward and back steps.
        if(_qnaIsBack == true)
        {
            posy = _qnaLastPos.Count > 0 ? _qnaLastPos.Pop() : float.NaN;            
            _qnaIsBack = false;
        }
        else
        {
            _qnaLastPos.Push(qnAScrollView.panel.clipOffset.y);
        }

        _qnaCouldBack = data.backBtn;
        qaScript.BackButton(data.backBtn);
        // SendQuestion ignores clicks for qaBackDelay seconds after this time.
        qaBackTime = Time.time;
        // _CoQACallAPI reads _qnaCurrType after this callback to choose its layout path.
        _qnaCurrType = data.type;

        switch(data.type)
        {
            case "question":
            case "sub-question":
            {
                bool main = (data.type == "question");
                
                // Caches the reply, so returning to this key later needs no request.
                questionDic[_questionRefId] = data;
                if(main)
                {
                    // A top-level list replaces everything: button and sub-list maps are cleared,
                    // the group's children are destroyed, and this key becomes the back target.
                    qnABtnDict.Clear();
                    qaSubDict.Clear();
                    _questionTopId = _questionRefId;

                    Transform groupTransform = qnAScrollView.transform.FindChild("Group");
                    for(int i = groupTransform.childCount - 1; i >= 0; --i)
                    {
                        Destroy(groupTransform.GetChild(i).gameObject);
                    }

                    //Manual Margin Top
                    GameObject marginObj = new GameObject();
                    marginObj.name = "(Margin)";
                    marginObj.transform.parent = groupTransform;
                    marginObj.transform.localPosition = Vector3.zero;
                    marginObj.transform.localScale = Vector3.one;
                    
                    // An invisible top margin, 25 high with its pivot at the top. Its collider is
                    // centered at -12.5 and sized 100 by 25 to cover it, and UIDragScrollView lets
                    // drags on it scroll the list.
                    UIWidget obWid = marginObj.AddComponent<UIWidget>();
                    obWid.height = 25;
                    obWid.alpha = 0;
                    obWid.pivot = UIWidget.Pivot.Top;
                    obWid.ResizeCollider();
                    obWid.autoResizeBoxCollider = true;

                    BoxCollider obb = marginObj.AddComponent<BoxCollider>();
                    obb.center = new Vector3(0, -(float)obWid.height / 2, 0);
                    obb.size = new Vector3(100, (float)obWid.height, 0);

                    marginObj.AddComponent<UIDragScrollView>();


                    qaScript.scrollView.panel.UpdateAnchors();
                }

                // Sub-lists are built only once per key; qaSubDict remembers the container built
                // for each key.
                if(main || !qaSubDict.ContainsKey(_questionRefId))
                {
                    GameObject father = null;
                    // A sub-list gets its own "SubQ" container under the button it expands, with
                    // the same width as that button, and the button keeps it in subQ.
                    if(!main && qnABtnDict.ContainsKey(_questionRefId))
                    {
                        father = new GameObject();
                        father.name = "SubQ";
                        father.transform.parent = qnABtnDict[_questionRefId].transform;
                        L2DQnAButton sbb = qnABtnDict[_questionRefId];
                        sbb.subQ = father;
                        UIWidget wid= father.AddComponent<UIWidget>();

                        wid.pivot = UIWidget.Pivot.Top;
                        wid.width = sbb.widget.width;
                        father.transform.localPosition = Vector3.zero;
                        father.transform.localRotation = Quaternion.identity;
                        father.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        father = qnAScrollView.transform.FindChild("Group").gameObject;
                        if(father == null)
                        {
                            father = qnAScrollView.gameObject;
                        }
                    }
                    
                    List<string> ignore = new List<string>();
                    // View-specific question ids are dropped unless the page is that view. The
                    // CardView ids are also dropped when the shown card's id is 0 or less.
                    if(!qaScript.pageKey.Equals("CardView") || (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().id <= 0))
                    {
                        ignore.Add("CardView_zh_BG");
                        ignore.Add("CardView_zh_Use");
                        ignore.Add("CardView_en_BG");
                        ignore.Add("CardView_en_Use");
                    }
                    
                    if(!qaScript.pageKey.Equals("Stage"))
                    {
                        ignore.Add("Stage_zh_Story");
                        ignore.Add("Stage_en_Story");
                    }

                    if(!qaScript.pageKey.Equals("Team"))
                    {
                        ignore.Add("Team_zh_14");
                        ignore.Add("Team_zh_15");
                        ignore.Add("Team_en_1");
                        ignore.Add("Team_en_2");
                    }
                    
                    if(!qaScript.pageKey.Equals("ChooseHelper"))
                    {
                        ignore.Add("ChooseHelper_zh_5");
                        ignore.Add("ChooseHelper_en_1");
                    }
                    
                    // j is a running index across both passes, so indices stay contiguous once
                    // ignored ids are skipped.
                    int j = 0;

                    // Questions with isStatus above 0 are added first and the rest after, keeping
                    // reply order within each group. Statuses [0,1,0] become indices 1,0,2.
                    for(int i = 0; i < data.quesitonDetails.Length; ++i)
                    {
                        ReturnJSONData.Live2DQuestion.QuestionDetails qdet = data.quesitonDetails[i];
                        if(qdet.isStatus > 0 && !ignore.Contains(qdet.refId))
                        {
                            AddQuestion(j, qdet, father, main);
                            ++j;
                        }
                    }

                    for(int i = 0; i < data.quesitonDetails.Length; ++i)
                    {
                        ReturnJSONData.Live2DQuestion.QuestionDetails qdet = data.quesitonDetails[i];
                        if(qdet.isStatus <= 0 && !ignore.Contains(qdet.refId))
                        {
                            AddQuestion(j, qdet, father, main);
                            ++j;
                        }
                    }

                    // The new container is recorded, and the reply's subSentence, if present,
                    // becomes the answer text.
                    if(!main)
                    {
                        qaSubDict[_questionRefId] = father;
                        
                        if(!string.IsNullOrEmpty(data.subSentence))
                        {
                            qaScript.SetAnswerText(data.subSentence, false);
                        }
                    }
                }
                
                // Among buttons that have a sub-list, only the one for _questionRefId is marked as
                // selected and open. The others lose their selection.
                foreach(KeyValuePair<string, L2DQnAButton> pb in qnABtnDict)
                {
                    if(pb.Key.Equals(_questionRefId))
                    {
                        if(pb.Value.subQ != null)
                        {
                            pb.Value.isMainSelect = true;
                            pb.Value.isOpen = true;
                        }
                    }
                    else
                    {
                        if(pb.Value.subQ != null)
                        {
                            pb.Value.isMainSelect = false;
                        }
                    }
                }
            }
            break;

            case "answer":
            {
                // An answer is applied only when qaScript has a current question. Otherwise the
                // network-failure message is shown.
                if(qaScript.CurrentQ != null)
                {
                    if(!string.IsNullOrEmpty(data.answerDetails.responseImage))
                    {
                        qaScript.answerImage(data.answerDetails.responseImage);
                    }
                    else
                    {
                        qaScript.SetAnswerImage((Texture2D)null);
                    }
                    qaScript.CurrentQ.isAns = true;
                    qaScript.CurrentQ.Selection(true);
                    
                    // Caches the answer, so _CoQAAskQuestion can replay it without a request.
                    questionAnswerDic[_questionRefId] = data.answerDetails;
                    
                    _DisplayAnswer(data.answerDetails);
                }
                else
                {
                    if(qaScript.firstIn)
                    {
                        StartCoroutine(_coTopCommeTextFadeIn());
                    }
                    EasyTypeEffect.ByFadeIn(topCommonText, LM.Text("LABEL_L2D_NETWORKFAIL", TranslationTable.MCSV));
                }
			}
            break;
        }
    }

    /// <summary>
    /// Instantiates one question button under parent, configures both its button and L2DQnAQ
    /// components, and registers it in qnABtnDict by refId, where a repeated refId replaces the
    /// earlier entry.
    /// </summary>
    void AddQuestion(int i, ReturnJSONData.Live2DQuestion.QuestionDetails data, GameObject parent, bool main = true)
    {
        GameObject obj = NGUITools.AddChild(parent, qnAButtonPrefab.gameObject);
        L2DQnAButton btn = obj.GetComponent<L2DQnAButton>();
        btn.isMain = main;
        // Main buttons are named "button"+i with the label inset 42 on the left; sub buttons are
        // named "sub"+i with a 65 inset. Both have a -10 right inset.
        if(main)
        {
            obj.name = "button" + i;
            btn.uiLabel.leftAnchor.Set(0, 42);
            btn.uiLabel.rightAnchor.Set(1, -10);
        }   
        else
        {
            obj.name = "sub" + i;
            btn.uiLabel.leftAnchor.Set(0, 65);
            btn.uiLabel.rightAnchor.Set(1, -10);
        }
        btn.InitQuestion(data);
        btn.SetQuestionType(data.isStatus);
        btn.SetQuestionIndex(i, !main);
        // Starts transparent so _QAFadeQuestions can fade it in. The number background is shown
        // only on sub-questions.
        btn.widget.alpha = 0;
        btn.numBG.gameObject.SetActive(!main);
        
        L2DQnAQ q = obj.GetComponent<L2DQnAQ>();
        q.isMain = main;
        // GetComponentInParent also checks the parent object itself, so a sub-question links to
        // the L2DQnAQ of the button holding its SubQ container.
        q.parentQ = parent.GetComponentInParent<L2DQnAQ>();
        q.qKey = data.refId;
        q.isStatus = data.isStatus;
        q.isParent = data.isParent;

        qnABtnDict[data.refId] = btn;
        
        btn.SetSelect(false);
    }

    /// <summary>
    /// Handles a question button click: updates main or sub selection, then asks the clicked
    /// question on qaScript.
    /// </summary>
    public void SendQuestion(bool isMain, int qIdx, ReturnJSONData.Live2DQuestion.QuestionDetails data)
    {
        // Clicks within qaBackDelay seconds of the last reply are dropped.
        if((Time.time - qaBackTime) < qaBackDelay)
        {
            return;
        }
        
        if(isMain)
        {
            // Clicking the already selected main index returns without sending any request.
            if(qIdx == qaMainSel)
            {
                _QACollaspeMainQ(qIdx, 0.2f);
                return;
            }
            qaMainSel = qIdx;
        }
        else
        {
            //parent button
            L2DQnAButton parentBtn = null;
            
            parentBtn = qaScript.qGroup.GetChild(qaMainSel).GetComponent<L2DQnAButton>();
            
            if(parentBtn != null && parentBtn.subQ != null)
            {
                L2DQnAButton holdBtn = null;

                // The previous sub selection is cleared only when its index is within the open
                // sub-list.
                if(qaSubSel >= 0 && qaSubSel < parentBtn.subQ.transform.childCount)
                {
                    holdBtn = parentBtn.subQ.transform.GetChild(qaSubSel).GetComponent<L2DQnAButton>();
                    if(holdBtn != null)
                    {
                        holdBtn.SetSelect(false);
                    }
                }

                holdBtn = parentBtn.subQ.transform.GetChild(qIdx).GetComponent<L2DQnAButton>();
                if(holdBtn != null)
                {
                    holdBtn.SetSelect(true);
                }
            }

            qaSubSel = qIdx;
        }

        // The old id is kept in _questionPrevId before the new one is set, and any running
        // question coroutine on qaScript is replaced.
        _questionPrevId = _questionRefId;
        _questionRefId = data.refId;

        thinkBubble.Stop();
        qaScript.StopAllCoroutines();
        qaScript.StartCoroutine(_CoQAAskQuestion(data.refId, data.isStatus, data.isParent));
    }

    /// <summary>
    /// Shows the texture in the QnA image widget.
    /// </summary>
    void _DisplayQnAImage(Texture2D texture)
    {
        qnATexture.mainTexture = texture;
        qnATexture.gameObject.SetActive(true);
    }

    /// <summary>
    /// Goes back to the top-level list when the last reply allowed it. _qnaIsBack makes the next
    /// reply restore the saved scroll offset instead of saving a new one.
    /// </summary>
    void _ShowPrevQuestion()
    {
        if(_qnaCouldBack)
        {
            _qnaIsBack = true;
        
            thinkBubble.Stop();
            string key = _questionTopId;

            qaScript.StopAllCoroutines();
            // The top key is usually already in questionDic, so this is typically replayed without
            // a request.
            qaScript.StartCoroutine(_CoQAAskQuestion(key));
            _questionRefId = _questionTopId;
        }
    }

    /// <summary>
    /// Reloads the QnA prefab, shows the bottom button again where _GoQnAPage hid it, and hides the
    /// highlight and the page.
    /// </summary>
    void _ResetQnAPage()
    {
        LoadQnAPrefab();
        if(YPData.gameState == GameState.Battling || inCardView)
        {
            qnABottomButton.SetActive(true);
        }
        
        commQnAHL.gameObject.SetActive(false);
        qnAPage.SetActive(false);
    }

    /// <summary>
    /// Shows an answer's text, or a random empty-QA line, along with its image and share link, then
    /// plays a random Live2D behaviour picked for the answer's rank if one exists.
    /// </summary>
    void _DisplayAnswer(ReturnJSONData.Live2DQuestion.AnswerDetails answer)
    {
        if(string.IsNullOrEmpty(answer.responseText))
        {
            topTextScript.RandomWelcomeText(topTextScript.emptyQA);
        }
        else
        {
            qaScript.SetAnswerText(answer.responseText);
        }

        qaScript.answerImage(answer.responseImage);
        
        ShowFBShare(answer.shareLink);

        Live2DBehaviour beh = YPData.live2dBehaviourData.GetRandomlyByRank(answer.rank);
        if(beh != null)
        {
            ChatbotPlay(beh.motionBody, beh.expression, true);
        }
    }
    #endregion Question

    #region Inventory
	/// <summary>
	/// Enters the inventory page. Coming back from the regular reward stage with a new item at the
	/// end skips item sorting, so that item stays last.
	/// </summary>
	void _GoInventoryPage(bool firstIn = false)
    {
        bool backsReward = false;
        if(_lastExitStage == L2DIntStage.RegularReward)
        {
            backsReward = true;
        }
        _lastExitStage = L2DIntStage.ItemSystem;

        commInventoryHL.gameObject.SetActive(true);
        inventoryPage.SetActive(true);

        _InvShowNewIndicator();
        thinkBubble.Stop();
        if(inventoryPage.activeSelf)
        {
            UIWidget wg = inventoryPage.GetComponent<UIWidget>();
            wg.StopAllCoroutines();
            wg.StartCoroutine(_CoInvPageIn(wg, firstIn));
            if(YPData.userData.itemData != null)
            {
                if(backsReward && _invNewItemAtTheEnd)
                {
                    // Without sorting, the new item stays at the end of the list, where the scroll
                    // below takes the view.
                    StartCoroutine(_IInvSetTheItemSprite(true, true));
                }
                else
                {
                    if(YPData.userData.itemData.userItems != null)
                    {
                        YPData.userData.itemData.userItems.SortItem();
                    }
                    StartCoroutine(_IInvSetTheItemSprite(true, true));
                }
            }
        }

        // After an item update with a new item at the end, the view scrolls to the end after 1 s
        // on the first entry or 0.5 s otherwise. Both flags are cleared afterwards.
        if(_invIsItemUpdated)
        {
            float itemSpriteWait;
            float scrollWait;
            if(firstIn)
            {
                itemSpriteWait = 1f;
                scrollWait = 1f;
            }
            else
            {
                itemSpriteWait = 0.5f;
                scrollWait = 0.5f;
            }
            if(_invNewItemAtTheEnd)
            {
                _invNewItemAtTheEnd = false;
                StartCoroutine(_CoScrollToTheEnd(scrollWait));
            }
        }
        _invIsItemUpdated = false;
    }

    /// <summary>
    /// Inventory page-in: hides the bottom container, the reward dialog and the top text, waits a
    /// frame, then slides the container in and fades the top text in with a welcome line.
    /// </summary>
    IEnumerator _CoInvPageIn(MonoBehaviour mono, bool firstIn)
    {
        float alphaFrom = 0;
        float alphaTo = 1;

        UIWidget btmContainer = inventoryPage.transform.PathComponent<UIWidget>("BottomItemContainer");
        btmContainer.alpha = 0;

        UIWidget dialog = RegularRewardPage.transform.PathComponent<UIWidget>("BoardContainer");
        dialog.alpha = 0;

        topCommonText.text = string.Empty;
        topCommonTextBlock.alpha = 0;
        topCommonText.overflowMethod = UILabel.Overflow.ResizeHeight;
        btmContainer.Update();
        dialog.Update();
        topCommonText.Update();
        topCommonTextBlock.Update();
        
        // Waits one frame before any fade starts.
        yield return 0;

        if(firstIn)
        {
            yield return mono.StartCoroutine(_CoTopBackFadeIn());
        }

        // The container slides 100 units in from the left to its current position over 0.2 s while
        // fading in. A rest position of (50,0,0) starts from (-50,0,0).
        Vector3 posTo = btmContainer.transform.localPosition;
        Vector3 posFrom = posTo + new Vector3(-100, 0, 0);
        
        EasyTimer.External(btmContainer.gameObject)
        .SetDuration(0.2f)
        .SetOnProcess(
            delegate(EasyTimer caller)
            {
                float delta = caller.percentage;
                btmContainer.alpha = Mathf.Lerp(alphaFrom, alphaTo, delta);
                btmContainer.transform.localPosition = Vector3.Lerp(posFrom, posTo, delta);
            }
        )
        .Call();
        
        SetTopCommeTextHeight(HowHeightInvText());
        yield return mono.SaftyCoroutine(_coTopCommeTextFadeIn);
        topTextScript.forcePivotMiddle = firstIn;
        topTextScript.RandomWelcomeText(L2DIntStage.ItemSystem);
        invItemScrollView.ResetPosition();
        // As in the QnA page, pageinTime gets an extra 0.5 s on the first entry.
        pageinTime = Time.time;
        if(firstIn)
        {
            pageinTime += 0.5f;
        }
    }
    #endregion
}
