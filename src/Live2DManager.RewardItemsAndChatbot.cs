/*
 * Runs the inventory merge-reward flow and the on-screen chatbot for Live2DManager. Merge results
 * held in _invMergedItemData are grouped, sorted and split into display rows, built into a grid of
 * boxes, and then revealed with tweens, a sound and a chatbot line chosen by reward type. Short
 * effect coroutines each create a prefab, wait, and destroy it. The chatbot is scheduled through
 * Invoke and CancelInvoke by method name, so the idle loop, the keep-waiting loop and the
 * _isWaitChatBotForAWhile flag all affect one another. Helper methods map the current screen,
 * stage and zone to chat enums.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;

public partial class Live2DManager : MonoBehaviour {
    /// <summary>
    /// Restores the reward scroll panel's clip region to the value stored in
    /// _invRewardScrollPanelClipRegion and hides the monster warning label.
    /// </summary>
    private void _invRewardItemsHideMonsterWarning() {
        invRewardScrollPanel.baseClipRegion = _invRewardScrollPanelClipRegion;
        invRewardItemMonsterWarning.gameObject.SetActive(false);
    }
    /// <summary>
    /// Combine effect: after a short wait it plays the combine sound and shows a prefab whose first
    /// three children display the two source items and the result. The sprite names are the decimal
    /// ids, so itemIdF left at its default asks for sprite "0". The prefab is destroyed after
    /// shortWait0350.
    /// </summary>
    private IEnumerator _ItemCombineEffect(int itemId1, int itemId2, int itemIdF = 0) {
        yield return CoroutineReturnHelper.shortWait0040;
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.CombineItem);
        var effObj = Instantiate(life2DCombinePrefab) as GameObject;
        // If a CardView is open, its scene holder and all of its children are moved to the Default
        // layer before the effect appears. The same step runs again after the reward boxes are
        // built.
        if(MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing) {
            GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
        }
        effObj.transform.position = Vector3.zero;
        effObj.transform.GetChild(0).GetComponent<UISprite>().spriteName = itemId1.ToString();
        effObj.transform.GetChild(1).GetComponent<UISprite>().spriteName = itemId2.ToString();
        effObj.transform.GetChild(2).GetComponent<UISprite>().spriteName = itemIdF.ToString();
        // The world position is set to the origin before parenting. Assigning transform.parent
        // keeps the world position, so the effect stays at the origin under EffectPanel, and only
        // its scale is then reset.
        effObj.transform.parent = EffectPanel;
        effObj.transform.localScale = Vector3.one;
        yield return CoroutineReturnHelper.shortWait0350;
        DestroyObject(effObj);
    }
    /// <summary>
    /// Only a positive delay causes a wait. A delay of zero or less starts the sound and effect in
    /// the same frame.
    /// </summary>
    private IEnumerator _NewItemEffect(float delay) {
        if(delay.CompareTo(0) > 0) {
            yield return new WaitForSeconds(delay);
        }
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.Stamina_Recovery);
        var effObj = Instantiate(life2DNewItemPrefab) as GameObject;
        effObj.transform.parent = invBottomItemContainer.transform;
        // The localPosition is first copied from the container's own localPosition, then offset.
        // For example, a container at (100, 0, 0) puts the effect at (-180, 30, 0) in the
        // container's space.
        effObj.transform.localPosition = invBottomItemContainer.transform.localPosition;
        effObj.transform.localPosition = new Vector3(effObj.transform.localPosition.x - 280, effObj.transform.localPosition.y + 30, effObj.transform.localPosition.z);
        effObj.transform.localScale = Vector3.one;
        yield return CoroutineReturnHelper.shortWait0400;
        DestroyObject(effObj);
    }
    /// <summary>
    /// Scrolls the inventory item strip toward its end when there are enough items, then starts the
    /// new-item box coroutine with a delay that depends on whether scrolling happened.
    /// </summary>
    private IEnumerator _CoScrollToTheEnd(float delay) {
        //Scroll to the end
        if(delay.CompareTo(0) > 0) {
            yield return new WaitForSeconds(delay);
        }

        #region ScrollBar to Max
        // The strip is scrolled only when the item count is greater than _invMinBoxesShowCount -
        // 2. For example, with a minimum of 8, seven or more items trigger the scroll.
        if(YPData.userData.itemData.Count > _invMinBoxesShowCount - 2) {
            #region Tweening the item box.
            // The current scrollbar value is saved so the view can be put back after the end
            // position has been measured.
            var tempVal = invItemDummyScrollBar.value;
            invItemDummyScrollBar.value = 1; // Cause tweening to display an effect of "from end to start".
            // Waiting to the end of the frame lets the scroll view move to the scrollbar's end, so
            // the x read on the next line is the end position.
            yield return CoroutineReturnHelper.shortWaitEF;
            var tempPositionX = invItemScrollView.gameObject.transform.localPosition.x;
            invItemDummyScrollBar.value = tempVal;

            // After the scrollbar value is restored, SpringPanel animates the view from its
            // restored position toward the recorded end x with strength 1.
            SpringPanel.Begin(invItemScrollView.gameObject, new Vector3(tempPositionX, 0, 0), 1);
            #endregion
            // When the strip scrolls, the new-item boxes appear after 1.0 s. Otherwise they appear
            // after 0.2 s.
            StartCoroutine(_CoInvShowNewItemBoxes(1.0f));
        } else {
            StartCoroutine(_CoInvShowNewItemBoxes(0.2f));
        }
        #endregion
    }
    /// <summary>
    /// Plays the item-icon sound and briefly attaches an effect prefab to the inventory button,
    /// centred and at unit scale, then destroys it after shortWait0300.
    /// </summary>
    private IEnumerator _InvButtonEffect() {
        yield return CoroutineReturnHelper.shortWait0180;
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ItemIcon);
        var effObj = Instantiate(life2DCombInvButtonPrefab) as GameObject;
        effObj.transform.parent = commInventoryButton.transform;
        effObj.transform.localPosition = Vector3.zero;
        effObj.transform.localScale = Vector3.one;
        yield return CoroutineReturnHelper.shortWait0300;
        DestroyObject(effObj);
    }
    /// <summary>
    /// Final step of the merge reveal. The chatbot reacts based on the highest rank among the
    /// results and types out a line based on the reward type, then the selection is cleared and the
    /// buttons are unblocked.
    /// </summary>
    private IEnumerator _CoInvRewardItemsShowExpDescription() {
        // The wait before the chatbot reacts depends only on the type of the first result: one
        // wait for ITEM and another for everything else.
        if(_invMergedItemData.result[0].type == RegularRewardType.ITEM) {
            yield return CoroutineReturnHelper.shortWait0200;
        } else {
            yield return CoroutineReturnHelper.shortWait0300;
        }

        #region Play Motion and Expression ( By MergeItemData with highest rank )
        var tempRank = _invMergedItemData.FindHighestRank();
        var l2dInfo = YPData.live2dBehaviourData.GetRandomlyByRank(tempRank);
        // ChatbotPlay returns without doing anything while _isWaitChatBotForAWhile is set, so this
        // reaction can be skipped if another chatbot call started just before.
        ChatbotPlay(l2dInfo.motionBody, l2dInfo.expression, true);
        #endregion

        topCommonText.gameObject.SetActive(true);
        #region Text
        string text;
        // Only FRAGMENT_CORE merges name a specific reward. Every other merge type uses a generic
        // gift line.
        if(_invMergedItemData.type == ItemType.FRAGMENT_CORE) {
            if(_invMergedItemData.result[0].type == RegularRewardType.ITEM) { // Talk about the reward item.
                // UnityEngine.Random.Range with int arguments excludes the upper bound, so the key
                // suffix is 1 to 5, giving five line variants.
                text = string.Format(LM.Text("LABEL_L2D_FRAGMENT_MERGE_REGULT_" + UnityEngine.Random.Range(1, 6), TranslationTable.MCSV), Item.GetNameFromId(_invMergedItemData.result[0].value));
            } else if(_invMergedItemData.result[0].type == RegularRewardType.DIAMOND) {
                text = string.Format(LM.Text("LABEL_L2D_FRAGMENT_MERGE_REGULT_" + UnityEngine.Random.Range(1, 6), TranslationTable.MCSV), LM.Text("LABEL_MAGICSTONES", TranslationTable.MCSV));
            } else {
                // For results that are neither ITEM nor DIAMOND, the code checks whether every
                // result has the same value as the first one. Only value is compared, not type. A
                // single result counts as all the same.
                bool isAllSame = true;
                var monsterId = _invMergedItemData.result[0].value;
                if(_invMergedItemData.result.Length > 1) {
                    for(int i = 1; i < _invMergedItemData.result.Length; i++) {
                        if(monsterId != _invMergedItemData.result[i].value) {
                            isAllSame = false;
                            break;
                        }
                    }
                }

                if(!isAllSame) {
                    text = LM.Text("LABEL_L2D_GIFT_MERGE_REGULT_" + UnityEngine.Random.Range(1, 6), TranslationTable.MCSV);
                } else {
                    var m = MonsterDB.GetMonsterDataDic(monsterId);
                    // When all results share one value, that value is used as a monster id, and
                    // its localized name is inserted into a randomly chosen fragment line.
                    text = string.Format(LM.Text("LABEL_L2D_FRAGMENT_MERGE_REGULT_" + UnityEngine.Random.Range(1, 6), TranslationTable.MCSV), LM.Text("MonsterName_" + monsterId, TranslationTable.MCSV));
                }
            }

            EasyTypeEffect.ByFadeIn(topCommonText, text);
        } else {
            // Non-fragment merges pick one of five generic gift lines without inserting any
            // argument.
            text = LM.Text("LABEL_L2D_GIFT_MERGE_REGULT_" + UnityEngine.Random.Range(1, 6), TranslationTable.MCSV);
            EasyTypeEffect.ByFadeIn(topCommonText, text);
        }
        #endregion
        // Clearing the selection and unblocking the buttons happens only here, at the end of the
        // reveal. The buttons stay blocked until this coroutine finishes, unless _MergeItem_Fail
        // runs.
        invSelectedItem = null;
        ButtonsBlocker(false);
    }
    /// <summary>
    /// Reveals the reward box. It hides the combine preview, restarts the box's alpha tween, resets
    /// the scroll view, and fades the frame container in after a delay. The result sound runs as a
    /// separate coroutine.
    /// </summary>
    private IEnumerator _CoInvRewardItemsShowResultBox() {
        if(_invMergedItemData.result[0].type == RegularRewardType.ITEM) {
            yield return CoroutineReturnHelper.shortWait0150;
        } else {
            yield return CoroutineReturnHelper.shortWait0100;
        }

        // The sound is started as its own coroutine, so its shortWait0075 delay does not hold up
        // the visual steps below.
        StartCoroutine(_CoInvRewardItemsShowResultSound());

        invCombPreview.gameObject.SetActive(false);
        invRewardItem.gameObject.SetActive(true);
        // ResetToBeginning before PlayForward makes the fade start from its first value every
        // time, even if the tween already ran.
        invRewardItem.GetComponent<TweenAlpha>().ResetToBeginning();
        invRewardItem.GetComponent<TweenAlpha>().PlayForward();
        invRewardScrollView.ResetPosition();

        #region Fade Effect
        // After 0.8 s the frame container's alpha goes from 0 to 1 with the timer's percentage.
        // Mathf.Lerp clamps that percentage, so alpha stays within 0 to 1.
        EasyTimer.External(invFrameContainer.gameObject, false).SetDelay(0.8f)
        .SetOnProcess((EasyTimer caller) => {
            var percent = caller.percentage;
            invFrameContainer.alpha = Mathf.Lerp(0f, 1f, percent);
        }).Call();
        #endregion
    }
    private IEnumerator _CoInvRewardItemsShowResultSound() {
        yield return CoroutineReturnHelper.shortWait0075;
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.CoinIcon);
    }
    /// <summary>
    /// Builds the display rows. Results with the same type and value are merged by summing amount
    /// and overLimitCount, the groups are sorted, and each partly over-limit group is split into a
    /// normal row and an over-limit row.
    /// </summary>
    private ItemActionResult[] invRewardItemsGrouping() {
        // Grouping
        List<ItemActionResult> myList = new List<ItemActionResult>();
        bool addNewItemResult;
        // The first result of each type/value pair is added as its Clone(). Later matches are
        // summed into that list entry, so the list is O(n²) in the number of results.
        for(int i = 0; i < _invMergedItemData.result.Length; i++) {
            addNewItemResult = true;
            for(int j = 0; j < myList.Count; j++) {
                if(_invMergedItemData.result[i].type == myList[j].type &&
                   _invMergedItemData.result[i].value == myList[j].value) {
                    myList[j].overLimitCount += _invMergedItemData.result[i].overLimitCount;
                    myList[j].amount += _invMergedItemData.result[i].amount;
                    addNewItemResult = false;
                    break;
                }
            }

            if(addNewItemResult) {
                ItemActionResult newItemResult = new ItemActionResult();
                newItemResult = _invMergedItemData.result[i].Clone();
                myList.Add(newItemResult);
            }
        }

        // The "(x N)" label counts distinct groups before any splitting. For example, five results
        // covering three type/value pairs show "(x 3)".
        int gridQuality = myList.Count;
        invRewardItemQuality.text = "(x " + gridQuality + ")";

        InvSortRewardItem<ItemActionResult>(myList);
        for(int i = 0; i < myList.Count; i++) {
            // A group is split only when part of it is over the limit. If overLimitCount equals
            // amount, the whole group stays as one over-limit row, and if it is 0, nothing
            // changes.
            if(myList[i].overLimitCount > 0 && myList[i].overLimitCount != myList[i].amount) {
                ItemActionResult newItemResult = new ItemActionResult();
                newItemResult = myList[i].Clone();
                // Worked split: a group with amount 10 and overLimitCount 3 becomes a row with
                // amount 7 and overLimitCount 0, followed by an inserted clone that keeps amount
                // 10 and overLimitCount 3. For ITEM rows, the box builder shows the clone's count
                // as 3 and masks it.
                myList.Insert(i + 1, newItemResult);
                myList[i].amount -= myList[i].overLimitCount;
                myList[i].overLimitCount = 0;
                // Skips the inserted clone so it is not examined and split again.
                i++;
            }
        }
        ItemActionResult[] result = myList.ToArray();
        return result;
    }
    /// <summary>
    /// Sorts in place and returns the same list. Rank is descending and value ascending when ranks
    /// tie. When each CompareTo gives -1, 0 or 1, as for integers, the rank term (±2) outweighs the
    /// value term (±1). For example, with a.rank 3 and b.rank 5, the sum is positive, so a sorts
    /// after b.
    /// </summary>
    public List<T> InvSortRewardItem<T>(List<T> list) where T : ItemActionResult {
        list.Sort(delegate(T a, T b) {
            return (a.rank.CompareTo(b.rank) * -1 * 2 + a.value.CompareTo(b.value) * 1);
        });
        return list;
    }

    /// <summary>
    /// Rebuilds the reward grid from invRewardItemsGrouping. Old boxes are removed, one prefab per
    /// row is created, placed and filled according to its reward type, and over-limit rows are
    /// masked. Clamping is switched off during the rebuild and back on afterwards.
    /// </summary>
    private IEnumerator _CoInvRewardItemsCreateResultBox() {
        float gridHeight = invRewardItemGrid.cellHeight;
        float gridWidth = invRewardItemGrid.cellWidth;
        float viewHeight = invRewardScrollPanel.height;
        // A single UserItem is reused for every ITEM row. Its id and count are overwritten before
        // each SetFromUserItem call.
        UserItem tempUserItem = new UserItem();

        // Restricting within the panel is turned off while children change and turned back on only
        // after ResetPosition at the end.
        invRewardScrollView.restrictWithinPanel = false;
        yield return CoroutineReturnHelper.shortWaitEF;
        if(invRewardItemGrid.GetChildList().Count > 0) {
            NGUITools.DestroyChildren(invRewardItemGrid.transform);
        }
        int shownGridCount = (int)(viewHeight / gridHeight);
        ItemActionResult[] groupedResult = invRewardItemsGrouping();
        // The array is sized from the grouped and split result, so each over-limit split adds one
        // box.
        _invInstRewardItemBoxes = new GameObject[groupedResult.Length];
        for(int i = 0; i < _invInstRewardItemBoxes.Length; i++) {
            _invInstRewardItemBoxes[i] = Instantiate(invRewardItemBoxPrefab, invRewardItemGrid.gameObject.transform.localPosition, invRewardItemGrid.gameObject.transform.localRotation) as GameObject;
            invRewardItemGrid.AddChild(_invInstRewardItemBoxes[i].transform);
            // Rows stack downward by cell height. With cellHeight 100, rows land at y = 0, -100,
            // -200, and so on.
            float positionY = -(i * gridHeight);

            // GetChild(i) is expected to return the box just added, so the grid's child order must
            // match the creation order.
            invRewardItemGrid.GetChild(i).transform.localPosition = new Vector3(0, positionY, 0);
            invRewardItemGrid.GetChild(i).transform.localRotation = Quaternion.identity;
            invRewardItemGrid.GetChild(i).transform.localScale = Vector3.one;
            L2DInvSmallItemContainer itemBox = invRewardItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>();
            // A box without an L2DInvSmallItemContainer is placed in the grid but left unfilled
            // and unmasked.
            if(itemBox != null) {
                ItemActionResult itemData = groupedResult[i];
                switch(itemData.type) {
                    case RegularRewardType.ITEM:
                        tempUserItem.id = itemData.value;
                        // A row with overLimitCount shows only the over-limit quantity. Otherwise
                        // it shows the full amount.
                        if(itemData.overLimitCount > 0) {
                            tempUserItem.count = itemData.overLimitCount;
                        } else {
                            tempUserItem.count = itemData.amount;
                        }
                        itemBox.monsterPart.SetActive(false);
                        itemBox.itemPart.SetActive(true);
                        itemBox.SetFromUserItem(tempUserItem, -1, true);
                        itemBox.itemName = tempUserItem.name;
                        break;
                    case RegularRewardType.MONEY:
                        itemBox.monsterPart.SetActive(false);
                        itemBox.itemPart.SetActive(true);
                        itemBox.itemCount = itemData.amount;
                        itemBox.smallItemIcon.spriteName = "Money";
                        itemBox.itemName = string.Format("[FFFF00]{0}[-]", LM.Text("LABEL_COIN", TranslationTable.MCSV));
                        break;
                    case RegularRewardType.FRIEND_POINT:
                        itemBox.monsterPart.SetActive(false);
                        itemBox.itemPart.SetActive(true);
                        itemBox.itemCount = itemData.amount;
                        itemBox.smallItemIcon.spriteName = "friend";
                        itemBox.itemName = string.Format("[FFFF00]{0}[-]", LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV));
                        break;
                    case RegularRewardType.MONSTER:
                        int monsterId = itemData.value;
                        var monsterFullData = MonsterDB.GetMonsterDataDic(monsterId);
                        // The monster's sprite sheet id selects which atlas in monsterAtlasDic
                        // holds its icon. The monster id is the sprite name inside it.
                        int spriteSheetId = GameMaths.GetMonsterSpriteSheetId(monsterFullData.id);
                        itemBox.monsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[spriteSheetId];
                        itemBox.monsterIcon.spriteName = monsterId.ToString();
                        // The monster's attribute, cast to int, indexes both the frame array and
                        // the ball array, so those arrays must cover every attribute value.
                        itemBox.monsterFrame.spriteName = PublicString.elementIconFrameString[(int)monsterFullData.attribute];
                        itemBox.monsterBall.spriteName = PublicString.elementIconBallString[(int)monsterFullData.attribute];
                        itemBox.monsterPart.SetActive(true);
                        itemBox.itemPart.SetActive(false);
                        itemBox.monsterCount.text = itemData.amount.ToString();
                        itemBox.smallItemIcon.spriteName = string.Empty; // Clear the diamond icon
                        itemBox.itemName = string.Format("[FFFF00]{0}[-]", LM.Text("MonsterName_" + monsterId, TranslationTable.MCSV));
                        break;
                    case RegularRewardType.DIAMOND:
                        itemBox.monsterPart.SetActive(false);
                        itemBox.itemPart.SetActive(true);
                        itemBox.itemCount = itemData.amount;
                        itemBox.smallItemIcon.spriteName = "TimeStone";
                        itemBox.itemName = string.Format("[FFFF00]{0}[-]", LM.Text("LABEL_MAGICSTONES", TranslationTable.MCSV));
                        // Diamond rows are given item rank 4 directly.
                        itemBox.GetComponent<L2DInvSmallItemContainer>().itemRank = 4;
                        break;
                    default:
                        break;
                }
                // Any row with a nonzero overLimitCount gets the drop mask, whatever its reward
                // type.
                if(itemData.overLimitCount != 0) {
                    itemBox.EnableDropMask(true);
                }
            }
        }

        if(MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing) {
            GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
        }
        // ResetPosition runs after all boxes exist so the scroll view measures the full list
        // before clamping is turned back on.
        invRewardScrollView.ResetPosition();
        invRewardScrollView.restrictWithinPanel = true;
    }
    /// <summary>
    /// After a short wait, shows the new-item indicator and clears _invIsItemUpdated so the update
    /// is not handled again.
    /// </summary>
    private IEnumerator _CoInvRewardItemsShowNewIndicator() {
        yield return CoroutineReturnHelper.shortWait0200;
        _InvShowNewIndicator();
        _invIsItemUpdated = false;
    }
    private IEnumerator _CoInvRewardItemsCreateItemBoxes() {
        yield return CoroutineReturnHelper.shortWait0190;
        // Passing (true, false) to _IInvSetTheItemSprite resets the item scroll box, after the
        // shortWait0190 delay.
        StartCoroutine(_IInvSetTheItemSprite(true, false)); // Reset ItemScrollBox
    }
    /// <summary>
    /// Failure callback for the merge request. It hides the loading icon, logs, unblocks the
    /// buttons and returns false.
    /// </summary>
    private bool _MergeItem_Fail(ReturnJSONData.BaseData data) {
        _ActiveLoadingIcon(false);
        Debug.Log("Live2DManager.MergeItem: Fail");
        ButtonsBlocker(false);
        return false;
    }
    /// <summary> Get the UserItem id list with IsNew properity. </summary>
    private void _InvScanForNewAddedItem() {
        // Only when the user item data is marked dirty, walks every user item and logs the index
        // and id of each one flagged isNew.
        int tempId;
        List<int> list = new List<int>();
        list.Clear();
        if(YPData.userData.itemData.isDirty) {
            for(int i = 0; i < YPData.userData.itemData.Count; i++) {
                if(YPData.userData.itemData.userItems[i].isNew) {
                    tempId = YPData.userData.itemData.userItems[i].id;
                    list.Add(tempId);
                    Debug.Log("Scan, userItems [" + i + "].id = " + tempId);
                }
            }
        }
    }
    /// <summary>
    /// Dims each arrow near its end of the scrollbar range: the left arrow below 0.05 and the right
    /// arrow above 0.95. Otherwise the arrow is restored to full alpha. Each alpha is written only
    /// when it needs to change.
    /// </summary>
    public void InvArrowUpdate() {
        if(invItemDummyScrollBar.value < 0.05) {
            if(invLeftArrow.alpha == 1f) {
                invLeftArrow.alpha = invArrowAlphaFactor;
            }
        } else {
            if(invLeftArrow.alpha != 1f) {
                invLeftArrow.alpha = 1f;
            }
        }
        if(invItemDummyScrollBar.value > 0.95) {
            if(invRightArrow.alpha == 1f) {
                invRightArrow.alpha = invArrowAlphaFactor;
            }
        } else {
            if(invRightArrow.alpha != 1f) {
                invRightArrow.alpha = 1f;
            }
        }
    }
    /// <summary>
    /// Starting always replaces any pending loading-icon coroutine. Stopping cancels the pending
    /// coroutine before hiding the glass, so a request that ends within the shortWait0050 delay
    /// never shows the icon and it cannot appear after being hidden.
    /// </summary>
    private void _ActiveLoadingIcon(bool active) {
        if(active) {
            if(_coLoadingIcon != null) {
                StopCoroutine(_coLoadingIcon);
                _coLoadingIcon = null;
            }
            _coLoadingIcon = _CoStartLoadingIcon();
            StartCoroutine(_coLoadingIcon);
        } else {
            if(_coLoadingIcon != null) {
                StopCoroutine(_coLoadingIcon);
                _coLoadingIcon = null;
            }
            loadingGlass.SetActive(false);
        }
    }
    private IEnumerator _CoStartLoadingIcon() {
        yield return CoroutineReturnHelper.shortWait0050;
        loadingGlass.SetActive(true);
    }
    /// <summary>
    /// Builds a bracketed, comma-separated list of the monster ids of the first five team slots,
    /// for example "[12,7,33,7,1]". currentTeam needs at least five entries, each a key in cardDic,
    /// or the lookup throws.
    /// </summary>
    private string GetTeamMonsterIds() {
        int teamSize = 5;
        string teamMonsterIds = "[";
        for(int i = 0; i < teamSize; i++) {
            teamMonsterIds += YPData.userData.cardDic[YPData.userData.currentTeam[i]].monsterId;
            if(i < teamSize - 1) {
                teamMonsterIds += ",";
            }
        }
        teamMonsterIds += "]";
        return teamMonsterIds;
    }
    private ChatPath GetSuggestedChatPath() {
        ChatType.View view = GetCurrentView();
        int[] teamMonsterIds = null;

        // The team ids are passed as null, so the suggested path depends only on the current view.
        ChatPath path = ChatPath.GetSuggestPath(view, teamMonsterIds);
        return path;
    }
    /// <summary>
    /// Maps the selected stage's type to the chat stage type. Some names differ: CHALLENGE maps to
    /// DAILY, DAILY to WEEKDAY, MAIN_STORY to NORMAL, SIDE_STORY to STORY and ENDLESS_CYCLE to
    /// UNLIMITED.
    /// </summary>
    private ChatType.StageType GetStageType() {
        if(MenuSceneSingleton<WorldMapController>.GetInstance() != null) {
            var stage = YPData.GetZoneLevelDataByStageId(MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId);
            switch(stage.stageType) {
                case StageType.BIWEEKLY:
                    return ChatType.StageType.BIWEEKLY;
                case StageType.CLOSED:
                    return ChatType.StageType.CLOSED;
                case StageType.CHALLENGE:
                    return ChatType.StageType.DAILY;
                case StageType.HIDDEN:
                    return ChatType.StageType.HIDDEN;
                case StageType.LOCKED_ONEOFF:
                    return ChatType.StageType.LOCKED_ONEOFF;
                case StageType.LOCKED_WEEKLY:
                    return ChatType.StageType.LOCKED_WEEKLY;
                case StageType.MAIN_STORY:
                    return ChatType.StageType.NORMAL;
                case StageType.ONE_OFF:
                    return ChatType.StageType.ONE_OFF;
                case StageType.RANGE:
                    return ChatType.StageType.RANGE;
                case StageType.SPECIFIC_ONEOFF:
                    return ChatType.StageType.SPECIFIC_ONEOFF;
                case StageType.SIDE_STORY:
                    return ChatType.StageType.STORY;
                case StageType.TESTING:
                    return ChatType.StageType.TESTING;
                case StageType.TUTORIAL:
                    return ChatType.StageType.TUTORIAL;
                case StageType.ENDLESS_CYCLE:
                    return ChatType.StageType.UNLIMITED;
                case StageType.UNLOCK_BY_CONDITION:
                    return ChatType.StageType.UNLOCK_BY_CONDITION;
                case StageType.UNLOCK_PER_DAY:
                    return ChatType.StageType.UNLOCK_PER_DAY;
                case StageType.URGENT:
                    return ChatType.StageType.URGENT;
                case StageType.DAILY:
                    return ChatType.StageType.WEEKDAY;
                case StageType.WEEKEND:
                    return ChatType.StageType.WEEKEND;
                case StageType.WEEKLY:
                    return ChatType.StageType.WEEKLY;
                case StageType.DAILY_LIMIT:
                    return ChatType.StageType.DAILY_LIMIT;
            }
        }
        // Reached when there is no WorldMapController or when the stage type has no case above, so
        // CLOSED is the fallback.
        return ChatType.StageType.CLOSED;
    }
    /// <summary>
    /// Zone ids 0 to 6 map in order to FIRE, WATER, WIND, THUNDER, DOOR, STORY and URGENT. Any
    /// other id, or a missing WorldMapController, gives FIRE.
    /// </summary>
    private ChatType.ZoneType GetZoneType() {
        if(MenuSceneSingleton<WorldMapController>.GetInstance() != null) {
            switch(MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId) {
                case 0:
                    return ChatType.ZoneType.FIRE;
                case 1:
                    return ChatType.ZoneType.WATER;
                case 2:
                    return ChatType.ZoneType.WIND;
                case 3:
                    return ChatType.ZoneType.THUNDER;
                case 4:
                    return ChatType.ZoneType.DOOR;
                case 5:
                    return ChatType.ZoneType.STORY;
                case 6:
                    return ChatType.ZoneType.URGENT;
                default:
                    return ChatType.ZoneType.FIRE;
            }
        }
        return ChatType.ZoneType.FIRE;
    }
    /// <summary>
    /// Checks run in priority order: an open announcement dialog, then battle state, then an open
    /// CardView, and only then the current menu screen. Any screen not listed falls back to Main.
    /// </summary>
    private ChatType.View GetCurrentView() {
        if(AnnouncementDialog.GetInstance() != null && AnnouncementDialog.GetInstance().isShowing) {
            return ChatType.View.Advertising;
        }
        var tempScreenName = _currentView;
        if(YPData.gameState == GameState.Battling) {
            return ChatType.View.Battle;
        }
        if(MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing) {
            return ChatType.View.CardView;
        }

        switch(tempScreenName) {
            case MenuContent.Social1:
            case MenuContent.Social2:
            case MenuContent.Social6:
            case MenuContent.Social11:
            case MenuContent.Social12:
            case MenuContent.Social13:
            case MenuContent.SettingMenu1:
            case MenuContent.SettingMenu2:
            case MenuContent.Credits:
            case MenuContent.ContactUs:
            case MenuContent.ContactUs2:
            case MenuContent.GameInfo:
            case MenuContent._subInfoDepth1:
            case MenuContent._subInfoDepth2:
                return ChatType.View.Community;
            case MenuContent.Social3:
            case MenuContent.MailBox:
            case MenuContent.MailContent:
                return ChatType.View.CommunityMailBox;
            case MenuContent.Social4:
            case MenuContent.Social7:
            case MenuContent.Social8:
            case MenuContent.Social9:
            case MenuContent.FriendRequest:
                return ChatType.View.CommunityFriend;
            case MenuContent.Social5:
            case MenuContent.RewardPage:
            case MenuContent.Social10:
                return ChatType.View.CommunityReward;
            case MenuContent.Shop1:
            case MenuContent.Shop3:
            case MenuContent.Shop4:
            case MenuContent.Shop5:
                return ChatType.View.Shop;
            case MenuContent.Shop2:
                return ChatType.View.Stone;
            //##########SummonCard UI Interface v2##################
            case MenuContent.DrawCard1:
            case MenuContent.DrawCard2:
                return ChatType.View.Summon;
            // The draw-card result screen is reported as CardView, the same as an open CardView
            // overlay.
            case MenuContent.DrawCardEndResult:
                return ChatType.View.CardView;
            case MenuContent.Inventory1:
            case MenuContent.Inventory2:
            case MenuContent.Inventory3:
            case MenuContent.Inventory4:
            case MenuContent.Inventory5:
            case MenuContent.Inventory6:
            case MenuContent.Inventory8:
                return ChatType.View.Inventory;
            case MenuContent.Inventory7:
                return ChatType.View.Sell;
            case MenuContent.Team1:
            case MenuContent.Team2:
            case MenuContent.Team3:
                return ChatType.View.Team;
            case MenuContent.Quest1:
                return ChatType.View.Main;
            case MenuContent.Quest2:
            case MenuContent.Quest3:
            case MenuContent.Quest7:
            case MenuContent.Result1:
            case MenuContent.Result2:
                return ChatType.View.Stage;
            case MenuContent.ChangeHelper:
            case MenuContent.Quest4:
                return ChatType.View.ChooseHelper;
            case MenuContent.Quest5:
            case MenuContent.Quest6:
                return ChatType.View.BattlePreview;
            default:
                return ChatType.View.Main;
        }
    }
    private string ReplaceSymbols(string str) {
        return str.Replace("@name", YPData.userData.displayName) ;
    }
    /// <summary>
    /// Waits to the end of the frame so new or changed children exist, then tells everything under
    /// go to reposition, re-anchor and reset scroll positions, in that order. Objects without a
    /// matching method are ignored instead of raising errors.
    /// </summary>
    private IEnumerator UIReposition(GameObject go) {
        yield return CoroutineReturnHelper.shortWaitEF;
        go.BroadcastMessage("Reposition", SendMessageOptions.DontRequireReceiver);
        go.BroadcastMessage("ResetAndUpdateAnchors", SendMessageOptions.DontRequireReceiver);
        go.BroadcastMessage("ResetPosition", SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Any pending idle or keep-waiting invoke is cancelled first so only the schedule set here
    /// remains. Idle motions are routed to ChatbotPlayIdle, which chooses its own random idle.
    /// Other motions play, then schedule either the repeating keep-waiting prompt after 3.2 s or a
    /// return to idle after 5 s, unless _InvokeChatBotControl is already pending. If the chatbot is
    /// inactive, the cancels still happen but nothing plays.
    /// </summary>
    private void ChatbotPlayMotion(L2DMotion motion, bool immediate = false, bool keepWaiting = false) {
        CancelInvoke("ChatbotPlayIdle");
        CancelInvoke("_InvokeChatBotKeepWaiting");
        if(chatBot.gameObject.activeSelf) {
            switch(motion) {
                case L2DMotion.Idle_B:
                case L2DMotion.Idle_C:
                case L2DMotion.Idle_A: {
                    ChatbotPlayIdle();
                    break;
                }
                default: {
                    chatBot.PlayMotion(motion, immediate);
                    if(keepWaiting) {
                        if(!IsInvoking("_InvokeChatBotControl")) {
                            Invoke("_InvokeChatBotKeepWaiting", 3.2f);
                        }
                    } else {
                        if(!IsInvoking("_InvokeChatBotControl")) {
                            Invoke("ChatbotPlayIdle", 5);
                        }
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// The voice clip is delivered through the _l2dClip callback, which assigns it to
    /// chatBot.audioClip. The expression starts at once without waiting for the clip.
    /// </summary>
    private void ChatbotPlayExpressionWithSound(L2DExpression exp, bool playVoice = true) {
        if(playVoice) {
            BaseSingleton<AudioManager>.GetInstance().GetLive2DSfxAudioClip(exp, _l2dClip);
        }
        chatBot.PlayExpression(exp);
    }
    private void _l2dClip(AudioClip audioClip) { chatBot.audioClip = audioClip; }
    /// <summary>
    /// Performs motion on the onscreen Live2D, and express sayings to the player,
    /// possibly leave it completed process and immediately to the next thing.
    /// </summary>
    /// <param name="mot">motion</param>
    /// <param name="exp">expression</param>
    /// <param name="playVoice">play voice</param>
    private void ChatbotPlay(L2DMotion mot, L2DExpression exp, bool playVoice = true) {
        // While the short wait window from _WaitChatBotForAWhile is open, further ChatbotPlay
        // calls are dropped completely.
        if(_isWaitChatBotForAWhile) {
            return;
        }

        // The expression and voice are set before the motion.
        ChatbotPlayExpressionWithSound(exp, playVoice);
        ChatbotPlayMotion(mot);
        // In the item system, QnA and regular reward stages, each reaction opens a short window
        // that blocks the next ChatbotPlay call.
        if(intStage == L2DIntStage.ItemSystem || intStage == L2DIntStage.QnA || intStage == L2DIntStage.RegularReward) {
            StartCoroutine(_WaitChatBotForAWhile());
        }
    }

    /// <summary>
    /// Holds the block flag for shortWait0200, then queues an idle after 1 s only if neither
    /// control nor idle is pending. For example, after a non-idle, non-waiting motion,
    /// ChatbotPlayMotion has already queued an idle at 5 s, so no extra 1-s idle is added.
    /// </summary>
    private IEnumerator _WaitChatBotForAWhile() {
        _isWaitChatBotForAWhile = true;
        yield return CoroutineReturnHelper.shortWait0200;
        _isWaitChatBotForAWhile = false;
        if(!IsInvoking("_InvokeChatBotControl") && !IsInvoking("ChatbotPlayIdle")) {
            Invoke("ChatbotPlayIdle", 1f);
        }
    }

    /// <summary>
    /// Performs motion on the onscreen Live2D 
    /// randomly waiting for another playing process.
    /// </summary>
    private void ChatbotPlayIdle() {
        // Idle starts only when the screen is not being touched. Otherwise it retries after 3, 4
        // or 5 s, since the int Random.Range excludes 6.
        if(Input.touchCount == 0) {
            chatBot.StopExpression();
            chatBot.ResetExpressionParam();
            // Cancelling before rescheduling keeps a single idle loop even if ChatbotPlayIdle was
            // called directly while an invoke was pending.
            CancelInvoke("ChatbotPlayIdle");
            // Picks one of the three idle motions with equal chance.
            int i = UnityEngine.Random.Range(0, 3);
            if(i == 0) {
                chatBot.PlayMotion(L2DMotion.Idle_A);
            } else if(i == 1) {
                chatBot.PlayMotion(L2DMotion.Idle_B);
            } else {
                chatBot.PlayMotion(L2DMotion.Idle_C);
            }
            // Keeps the idle loop going, with one random idle every 9 s until ChatbotPlayMotion
            // cancels it.
            Invoke("ChatbotPlayIdle", 9);
        } else {
            Invoke("ChatbotPlayIdle", UnityEngine.Random.Range(3, 6));
        }
    }
    /// <summary>
    /// Repeats a confused expression and a pointing motion every 3.2 s. The loop ends when the
    /// chatbot is inactive at a tick or when ChatbotPlayMotion cancels it.
    /// </summary>
    private void _InvokeChatBotKeepWaiting() {
        if(chatBot.gameObject.activeSelf) {
            chatBot.PlayExpression(L2DExpression.Angel_confused);
            chatBot.PlayMotion(L2DMotion.Finger_Pointing);
            Invoke("_InvokeChatBotKeepWaiting", 3.2f);
        }
    }

    /// <summary>
    /// Performs expression on the onscreen Live2D
    /// 
    /// </summary>
    /// <param name="aniName">expression animation name</param>
    /// <param name="colorType">mask color</param>
    public void PlayL2DExpression(string aniName, L2DExpressionColor colorType = L2DExpressionColor.White) {
        // Public entry that always passes overwrite as true and starts the expression coroutine.
        StartCoroutine(PlayFacicalExpression(aniName, true, colorType));
    }
    /// <summary>
    /// Plays a Spine expression on the angel icon with a coloured mask. A call made while
    /// _isPlayingAni is true is ignored, and a null name does nothing. The flag becomes true only
    /// if the named animation exists, and it is cleared after the animation's duration.
    /// </summary>
    private IEnumerator PlayFacicalExpression(string expressionName, bool isOverWrite = true, L2DExpressionColor colorType = L2DExpressionColor.White) {
        if(!_isPlayingAni) {
            if(expressionName != null) {
                Spine.Animation expressionAni = angelIcon.skeleton.Data.FindAnimation(expressionName);
                _isPlayingAni = expressionAni != null;
                // White is the default colour. Original uses transparent black, and the other
                // entries choose opaque tints.
                Color color = new Color(1, 1, 1);
                switch(colorType) {
                    case L2DExpressionColor.Original:
                        color = new Color(0, 0, 0, 0);
                        break;
                    case L2DExpressionColor.Orange:
                        color = new Color(1f, 0.241F, 0f);
                        break;
                    case L2DExpressionColor.PurpleGrey:
                        color = new Color(0.886f, 0.666f, 1f);
                        break;
                    case L2DExpressionColor.Blue:
                        color = new Color(0f, 0.682f, 1f);
                        break;
                    case L2DExpressionColor.Yellow:
                        color = new Color(0.898f, 1f, 0f);
                        break;
                    case L2DExpressionColor.Pink:
                        color = new Color(1f, 0f, 0.964f);
                        break;
                    case L2DExpressionColor.Green:
                        color = new Color(0f, 1f, 0.305f);
                        break;
                    case L2DExpressionColor.DarkRed:
                        color = new Color(0.972f, 0.521f, 0.372f);
                        break;
                }
                angelIconMask.color = color;
                // The alpha is set after the colour, because the colour assignment also carries an
                // alpha. This makes the mask start hidden whichever colour was chosen.
                angelIconMask.alpha = 0;
                TweenAlpha tweenColorMask;

                // Only non-white masks fade in, to full alpha over 3 s. A white mask stays at
                // alpha 0.
                if(colorType != L2DExpressionColor.White) {
                    // If type is not white, play the "tween" animation.
                    tweenColorMask = TweenAlpha.Begin(angelIconMask.gameObject, 3f, 1f);
                }

                if(expressionAni != null) {
                    angelIcon.state.SetAnimation(0, expressionAni, false);
                    // Between 01:00 and 05:59 local time, the loop queued after the expression is
                    // "tired". At other times it is "idle_A".
                    if(DateTime.Now.Hour >= 1 && DateTime.Now.Hour < 6) {
                        angelIcon.state.AddAnimation(0, "tired", true, 0f);
                    } else {
                        angelIcon.state.AddAnimation(0, "idle_A", true, 0f);
                    }

                    if(angelIconMask != null) {
                        // After the expression's duration, the mask fades out over 2 s and the
                        // playing flag is cleared. This runs separately from the coroutine wait
                        // below.
                        GameTools.DoAction(() => {
                            tweenColorMask = TweenAlpha.Begin(angelIconMask.gameObject, 2f, 0f);
                            _isPlayingAni = false;
                        }, expressionAni.duration);
                    }
                    // The coroutine also waits for the expression's duration before clearing the
                    // flag, so both paths end playback at about the same time.
                    if(_isPlayingAni) {
                        yield return new WaitForSeconds(expressionAni.Duration);
                        _isPlayingAni = false;
                    }

                    // These two fields are reset only when the expression animation was found and
                    // started.
                    timeCount = 0;
                    _isOverWrite = true;
                }
            }
        }
    }
}
