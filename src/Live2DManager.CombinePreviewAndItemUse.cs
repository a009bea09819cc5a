/*
 * Runs the inventory's merge preview and the item-use and merge server calls inside the Live2D
 * manager. _goInvCombPreview reads the selected item's two merge materials and the user's counts,
 * sizes a slider to at most ten merges, and then hands off to InvOnCombPreviewBarUpdate. That
 * method turns the slider position into a merge count, the material amounts and the combine button
 * state, and the plus, minus and long-press handlers move the slider one step at a time. UseItem
 * and MergeItem store a request object, call APICallHelper, and on success start timed coroutines
 * for effects, messages and the inventory refresh. The expiry scan compares item timestamps with a
 * field kept between calls so each expiry is reported once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ReturnJSONData;

public partial class Live2DManager : MonoBehaviour {

    #region "Merge item"

    /// <summary>
    /// Builds the merge preview for invSelectedItem, which must be set and must have two
    /// mergeMaterial entries of the form [id, amount]. The selected item is shown in the upper box
    /// and its partner material in the lower box. Each box's count is divided by its per-merge
    /// amount, and the smaller quotient, capped at 10, becomes the slider's step count. If either
    /// side cannot afford one merge, or the item has expired, callZeroResult switches the panel to
    /// the not-enough state instead of running the slider update.
    /// </summary>
    private void _goInvCombPreview() {
        UserItem origItem = new UserItem();
        UserItem tempItem = new UserItem();
        UserItem tempItem2 = new UserItem();
        int capUpper, capLower;
        int amountUpper = 0;
        int amountLower = 0;
        bool callZeroResult = false;

        // The clone is shown in the upper box and its count is read, so the preview panel does not
        // hold the inventory's own object.
        origItem = invSelectedItem.Clone();
        // Only these two types get per-merge amounts here, and they are also the only types the
        // switch below previews. If another type reaches the final update, the factors left over
        // from an earlier call are used.
        if (origItem.type == ItemType.FRAGMENT_CORE || origItem.type == ItemType.GUIDANCE_GIFT) {
            int[][] tempMaterial = invSelectedItem.mergeMaterial;
            // Whichever material entry carries the selected item's id supplies the upper factor,
            // and the other entry supplies the lower factor. For example, with materials [[501,
            // 3], [502, 5]] and a selected id of 502, the upper factor is 5 and the lower factor
            // is 3.
            if (tempMaterial[0][0] == invSelectedItem.id) {
                _invCombPreviewUpperFactor = tempMaterial[0][1];
                _invCombPreviewLowerFactor = tempMaterial[1][1];
            } else {
                _invCombPreviewUpperFactor = tempMaterial[1][1];
                _invCombPreviewLowerFactor = tempMaterial[0][1];
            }
        }

        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterPart.SetActive(false);
        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemPart.SetActive(true);
        invCombPreviewScrollnConfirm.gameObject.SetActive(true);
        invCombPreviewNotEnoughButton.gameObject.SetActive(false);
        invCombPreviewUpperLink.spriteName = "combar_highlight";
        invCombPreviewLowerLink.spriteName = "combar_highlight";
        invCombPreviewTitleText.gameObject.SetActive(true);
        _isInvCombinePreviewResultCountShow = true;

        // The partner is the material whose id differs from the selected item's. This lookup reads
        // invSelectedItem.item.mergeMaterial, while the factor lookup above reads
        // invSelectedItem.mergeMaterial.
        int partnerId = (invSelectedItem.item.mergeMaterial[1][0] == invSelectedItem.id) ?
            invSelectedItem.item.mergeMaterial[0][0] : invSelectedItem.item.mergeMaterial[1][0];
        switch (invSelectedItem.type) {
            case ItemType.FRAGMENT_CORE:
                // If the user owns none of the partner item, a bare UserItem carrying only the id
                // stands in, so the lower box can still show which material is needed.
                if (YPData.userData.itemData.GetUserItemFromId(partnerId) == null) {
                    tempItem2.id = partnerId;
                } else {
                    tempItem2 = YPData.userData.itemData.GetUserItemFromId(partnerId).Clone();
                }
                amountUpper = tempItem2.count;
                // Integer division gives the number of whole merges this material allows. For
                // example, 7 owned with a per-merge amount of 3 gives 2, and 2 owned with an
                // amount of 3 gives 0, which triggers the shortage branch.
                capUpper = amountUpper/_invCombPreviewLowerFactor;
                invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(tempItem2, amountUpper, false);
                if (capUpper <= 0) {
                    callZeroResult = true;
                    invCombPreviewLowerLink.spriteName = "combar_normal_2";
                    // The text uses NGUI color markup, so the owned count is drawn in red and
                    // followed by the required amount, as in "2/3".
                    invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().smallItemQuantityCount.text = "[FF0000]" +
                        amountUpper + "[-]/" + _invCombPreviewLowerFactor;
                } else {
                    // When there is enough, the box first shows the cost of a single merge.
                    // InvOnCombPreviewBarUpdate later multiplies this by the chosen count.
                    invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombPreviewLowerFactor;
                    invCombPreviewLowerBoxItemCount.color = Color.white;
                }

                _invSelectedItem2 = tempItem2;
                
                amountLower = origItem.count;
                capLower = amountLower/_invCombPreviewUpperFactor;
                invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(origItem, amountLower, false);
                if (capLower <= 0) {
                    callZeroResult = true;
                    invCombPreviewUpperLink.spriteName = "combar_normal_2";
                    invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().smallItemQuantityCount.text = "[FF0000]" +
                        amountLower + "[-]/" + _invCombPreviewUpperFactor;
                } else {
                    invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombPreviewUpperFactor;
                    invCombPreviewUpperBoxItemCount.color = Color.white;
                }
                
                // scroll bar init
                invCombPreviewSliderBar.numberOfSteps = (capLower > capUpper) ? capUpper : capLower;
                var extraSteps = 10;
                if (invCombPreviewSliderBar.numberOfSteps > extraSteps) {
                    invCombPreviewSliderBar.numberOfSteps = extraSteps;
                }
                if (invCombPreviewSliderBar.numberOfSteps <= 0) {
                    invCombPreviewMiddleBoxItemCount.color = Color.red;
                } else {
                    invCombPreviewMiddleBoxItemCount.color = Color.white;
                }

                // What the merge produces decides the icon in the middle box and the value of
                // _invCombPreviewMaxCalCount, the upper limit InvOnCombPreviewBarUpdate enforces
                // on the chosen count.
                var typeForFragment = origItem.mergeResultType;
                var valuesForFragment = origItem.mergeResultValues;
                switch (typeForFragment) {
                    case RegularRewardType.NO_PREVIEW:
                        break;
                    case RegularRewardType.ITEM:
                        if (YPData.userData.itemData.GetUserItemFromId(valuesForFragment[0]) == null) {
                            tempItem.id = valuesForFragment[0];
                        } else {
                            tempItem = YPData.userData.itemData.GetUserItemFromId(valuesForFragment[0]).Clone();
                        }

                        // For an item reward, the limit is the room left in its stack. For
                        // example, a maxStack of 99 with 95 already owned allows at most 4 merges.
                        _invCombPreviewMaxCalCount = tempItem.maxStack - tempItem.count;
                        // The helper is skipped in the shortage case because the slider is hidden
                        // then, and it would otherwise set slider values for a step count of zero
                        // or less.
                        if (!callZeroResult) {
                            _InvCombPreviewSliderBarMaxCalHandle();
                        }
                        // The middle box shows the stack room, or, once the helper has run, that
                        // room clipped to the step count.
                        tempItem.count = _invCombPreviewMaxCalCount;
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(tempItem, -1, false);
                        break;
                    case RegularRewardType.MONEY:
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().smallItemIcon.spriteName = "Money";
                        break;
                    case RegularRewardType.FRIEND_POINT:
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().smallItemIcon.spriteName = "friend";
                        break;
                    case RegularRewardType.DIAMOND:
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().smallItemIcon.spriteName = "TimeStone";
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemRank = 4;
                        // Diamond rewards are limited only to 10, which matches the step cap, so
                        // the slider count is the binding limit here.
                        _invCombPreviewMaxCalCount = 10;
                        if (!callZeroResult) {
                            _InvCombPreviewSliderBarMaxCalHandle();
                        }
                        tempItem.count = _invCombPreviewMaxCalCount;
                        break;
                    case RegularRewardType.MONSTER:
                        int monId = valuesForFragment[0];
                        Monster tempMonster = MonsterDB.GetMonsterDataDic(monId);
                        // The monster's atlas is looked up by sprite sheet index, and the sprite
                        // inside it is named by the monster id.
                        int spriteSheetIndex = GameMaths.GetMonsterSpriteSheetId(tempMonster.id);
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[spriteSheetIndex];
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterIcon.spriteName = monId.ToString();
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterFrame.spriteName =
                            PublicString.elementIconFrameString[(int)tempMonster.attribute];
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterBall.spriteName =
                            PublicString.elementIconBallString[(int)tempMonster.attribute];
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterPart.SetActive(true);
                        invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemPart.SetActive(false);
                        // Monster rewards need card inventory room. When the card count is at or
                        // below maxInventorySize the limit is 10, otherwise it is 0, and a limit
                        // of 0 disables the combine button in InvOnCombPreviewBarUpdate.
                        if (YPData.userData.maxInventorySize - YPData.userData.cardCount >= 0) {
                            _invCombPreviewMaxCalCount = 10;
                        } else {
                            _invCombPreviewMaxCalCount = 0;
                        }
                        if (!callZeroResult) {
                            _InvCombPreviewSliderBarMaxCalHandle();
                        }
                        // This sets a starting count. InvOnCombPreviewBarUpdate recomputes it from
                        // the slider if the preview is not in the shortage state.
                        _invCombinePreviewResultCount = _invCombPreviewMaxCalCount;
                        if (invCombPreviewSliderBar.numberOfSteps <= 0) {
                            invCombPreviewMiddleBoxMonsterCount.color = Color.red;
                        } else {
                            invCombPreviewMiddleBoxMonsterCount.color = Color.white;
                        }
                        break;
                    case RegularRewardType.MONSTER_RANDOM:
                        // The random-monster result depends on the current local time. A return of
                        // 0 means no monster can be shown, and the else branch then clears the
                        // item rank and skips the monster sprites.
                        int tmp_monIdRandom0 = Item.GetTargetTimeMergeResultId(invSelectedItem.id, ServerTime.getLocalTimeZoneCurrentDateTime());
                        if (tmp_monIdRandom0 != 0) {
                            Monster monInfo = MonsterDB.GetMonsterDataDic(tmp_monIdRandom0);
                            int spriteNo = GameMaths.GetMonsterSpriteSheetId(monInfo.id);
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[spriteNo];
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterIcon.spriteName = tmp_monIdRandom0.ToString();
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterFrame.spriteName =
                                PublicString.elementIconFrameString[(int)monInfo.attribute];
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterBall.spriteName =
                                PublicString.elementIconBallString[(int)monInfo.attribute];
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().monsterPart.SetActive(true);
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemPart.SetActive(false);
                            if (YPData.userData.maxInventorySize - YPData.userData.cardCount >= 0) {
                                _invCombPreviewMaxCalCount = 10;
                            } else {
                                _invCombPreviewMaxCalCount = 0;
                            }
                            if (!callZeroResult) {
                                _InvCombPreviewSliderBarMaxCalHandle();
                            }
                            _invCombinePreviewResultCount = _invCombPreviewMaxCalCount;
                        } else {
                            _isInvCombinePreviewResultCountShow = true;
                            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemRank = 0;
                            if (YPData.userData.maxInventorySize - YPData.userData.cardCount >= 0) {
                                _invCombPreviewMaxCalCount = 10;
                            } else {
                                _invCombPreviewMaxCalCount = 0;
                            }
                            if (!callZeroResult) {
                                // This branch positions the slider without first clipping the
                                // limit to the step count.
                                _InvCombPreviewSliderBarStepsToValue();
                            }
                            _invCombinePreviewResultCount = _invCombPreviewMaxCalCount;
                        }
                        if (invCombPreviewSliderBar.numberOfSteps <= 0) {
                            invCombPreviewMiddleBoxMonsterCount.color = Color.red;
                        } else {
                            invCombPreviewMiddleBoxMonsterCount.color = Color.white;
                        }
                        break;
                    default:
                        break;
                }
                break;
            case ItemType.GUIDANCE_GIFT:
                // This mirrors the fragment branch with the two boxes filled in the opposite
                // order. The upper box still holds the selected item and the lower box its
                // partner.
                amountLower = origItem.count;
                capLower = amountLower/_invCombPreviewUpperFactor;
                invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(origItem, amountLower, false);
                if (capLower <= 0) {
                    callZeroResult = true;
                    invCombPreviewUpperLink.spriteName = "combar_normal_2";
                    invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().smallItemQuantityCount.text = "[FF0000]" +
                        amountLower + "[-]/" + _invCombPreviewUpperFactor;
                } else {
                    invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombPreviewUpperFactor;
                    invCombPreviewUpperBoxItemCount.color = Color.white;
                }

                if (YPData.userData.itemData.GetUserItemFromId(partnerId) == null) {
                    tempItem2.id = partnerId;
                } else {
                    tempItem2 = YPData.userData.itemData.GetUserItemFromId(partnerId).Clone();
                }
                amountUpper = tempItem2.count;
                capUpper = amountUpper/_invCombPreviewLowerFactor;
                invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().SetFromUserItem(tempItem2, amountUpper, false);
                if (capUpper <= 0) {
                    callZeroResult = true;
                    invCombPreviewLowerLink.spriteName = "combar_normal_2";
                    invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().smallItemQuantityCount.text = "[FF0000]" +
                        amountUpper + "[-]/" + _invCombPreviewLowerFactor;
                } else {
                    invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombPreviewLowerFactor;
                    invCombPreviewLowerBoxItemCount.color = Color.white;
                }

                // scroll bar init
                invCombPreviewSliderBar.numberOfSteps = (capLower > capUpper) ? capUpper : capLower;
                extraSteps = 10;
                if (invCombPreviewSliderBar.numberOfSteps > extraSteps) {
                    invCombPreviewSliderBar.numberOfSteps = extraSteps;
                }
                if (invCombPreviewSliderBar.numberOfSteps <= 0) {
                    invCombPreviewMiddleBoxItemCount.color = Color.red;
                } else {
                    invCombPreviewMiddleBoxItemCount.color = Color.white;
                }

                _invSelectedItem2 = tempItem2;

                // reward item
                _isInvCombinePreviewResultCountShow = false;
                invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemRank = -1;
                // For gifts the limit is the step count itself, so only the materials restrict how
                // many merges can be made.
                _invCombPreviewMaxCalCount = invCombPreviewSliderBar.numberOfSteps;
                if (!callZeroResult) {
                    _InvCombPreviewSliderBarStepsToValue();
                }
                _invCombinePreviewResultCount = _invCombPreviewMaxCalCount;
                break;
            default:
                break;
        }

        // This runs after the per-type helpers, so with more than one step the slider always opens
        // at its left end, which means one merge. What the helpers leave behind is the collider
        // and plus/minus enablement.
        if (invCombPreviewSliderBar.numberOfSteps > 1) {
            invCombPreviewSliderBar.value = 0f;
        }

        // An expired item is forced into the not-enough state even when the materials would allow
        // a merge.
        if (invSelectedItem.isExpired) {
            callZeroResult = true;
        }

        if (callZeroResult) {
            invCombPreviewScrollnConfirm.gameObject.SetActive(false);
            invCombPreviewNotEnoughButton.gameObject.SetActive(true);
            // Gift previews keep their middle box count untouched, just as the update method does
            // when the count is hidden.
            if (invSelectedItem.type != ItemType.GUIDANCE_GIFT) {
                invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemCount = 0;
            }
            invCombPreviewMiddleBoxItemCount.color = Color.red;
            invCombPreviewMiddleBoxMonsterCount.color = Color.red;
            invCombPreviewMiddleBoxMonsterCount.text = "0";
        } else {
            // This applies the slider's opening position to the material counts and the button
            // state.
            InvOnCombPreviewBarUpdate();
        }
    }

    /// <summary>
    /// Clips the limit to the slider's step count before positioning the slider. For example, a
    /// stack room of 40 with 10 steps becomes 10.
    /// </summary>
    private void _InvCombPreviewSliderBarMaxCalHandle() { //滿利用
        if (_invCombPreviewMaxCalCount > invCombPreviewSliderBar.numberOfSteps) {
            _invCombPreviewMaxCalCount = invCombPreviewSliderBar.numberOfSteps;
        } _InvCombPreviewSliderBarStepsToValue();
    }

    /// <summary>
    /// Maps a merge count onto the slider's 0-to-1 range, where step k of n sits at (k-1)/(n-1).
    /// For example, a limit of 4 with 10 steps gives 3/9. With one step or fewer there is nothing
    /// to slide, so the value is pinned to 1 and the slider collider and plus/minus buttons are
    /// turned off.
    /// </summary>
    private void _InvCombPreviewSliderBarStepsToValue() {
        if (invCombPreviewSliderBar.numberOfSteps > 1) {
            invCombPreviewSliderBar.value = (float)(_invCombPreviewMaxCalCount - 1) / (float)(invCombPreviewSliderBar.numberOfSteps - 1);
            _invCombPreviewSliderBarColliderEnable(true);
        } else {
            invCombPreviewSliderBar.value = 1;
            _invCombPreviewSliderBarColliderEnable(false);
        }
    }

    /// <summary>
    /// Converts the slider position into the merge count shown in every box and checks it against
    /// _invCombPreviewMaxCalCount. This method can be called directly, and it is also called at the
    /// end of _goInvCombPreview.
    /// </summary>
    public void InvOnCombPreviewBarUpdate() {
        // The slider is forced to refresh so the value read on the next line is current.
        invCombPreviewSliderBar.ForceUpdate();
        double ratio = (double)invCombPreviewSliderBar.value * (invCombPreviewSliderBar.numberOfSteps - 1);
        // Rounds a ratio that lands just under 5 because of float error up to exactly 5, so the
        // truncation below does not drop a step at that point.
        if (ratio > 4.99f && ratio <= 5) {
            ratio = 5;
        }
        // Slider position 0 means one merge. For example, a value of 0.5 with 9 steps gives a
        // ratio of 4 and a count of 5.
        _invCombinePreviewResultCount = (int)ratio + 1;
        // The materials consumed grow with the count. For example, 3 merges with factors of 2 and
        // 5 show 6 in the upper box and 10 in the lower box.
        invCombPreviewUpperBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombinePreviewResultCount * _invCombPreviewUpperFactor;
        invCombPreviewLowerBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombinePreviewResultCount * _invCombPreviewLowerFactor;
        if (_isInvCombinePreviewResultCountShow) {
            invCombPreviewMiddleBox.GetComponent<L2DInvSmallItemContainer>().itemCount = _invCombinePreviewResultCount;
        }
        invCombPreviewMiddleBoxMonsterCount.text = _invCombinePreviewResultCount.ToString();

        // A limit of zero or less, such as a full card inventory for a monster reward, greys out
        // the combine button and hides the slider controls.
        if (_invCombPreviewMaxCalCount <= 0) {
            _InvCombinePreviewExcessLimit();
            invCombPreviewScrollSet.gameObject.SetActive(false);
        } else {
            invCombPreviewScrollSet.gameObject.SetActive(true);
        }

        // If the chosen count exceeds the limit, the slider is moved back one step. When the count
        // is at least one, a limit of zero always takes this branch, so the resume call below
        // never re-enables a button that was just disabled.
        if (_invCombinePreviewResultCount > _invCombPreviewMaxCalCount) {
            InvOnCombPreviewBarMinusClicked();
        } else {
            _InvCombinePreviewExcessLimitResume();
        }
    }

    /// <summary>
    /// Greys the combine button and turns off its collider so it cannot be pressed.
    /// _InvCombinePreviewExcessLimitResume reverses every one of these settings.
    /// </summary>
    private void _InvCombinePreviewExcessLimit() {
        invCombPreviewCombineButton.alpha = 0.5f;
        invCombPreviewCombineButtonText.color = new Color(1, 1, 1, 0.5f);
        invCombPreviewCombineButtonBG.spriteName = "btn_back_cancel";
        invCombPreviewCombineButton.GetComponent<UIButton>().normalSprite = "btn_back_cancel";
        invCombPreviewBoxColliderCombine.enabled = false;
    }

    private void _InvCombinePreviewExcessLimitResume() {
        invCombPreviewCombineButton.alpha = 1;
        invCombPreviewCombineButtonText.color = new Color(1, 1, 1, 1);
        invCombPreviewCombineButtonBG.spriteName = "touchbtn_highlight";
        invCombPreviewCombineButton.GetComponent<UIButton>().normalSprite = "touchbtn_highlight";
        invCombPreviewBoxColliderCombine.enabled = true;
    }

    /// <summary>
    /// Moves the slider one step left and lowers the count by one, using the same
    /// (count-1)/(steps-1) mapping as _InvCombPreviewSliderBarStepsToValue. For example, a count of
    /// 4 with 10 steps becomes 3 at 2/9. It does nothing when the slider is disabled or already at
    /// 0.
    /// </summary>
    public void InvOnCombPreviewBarMinusClicked() {
        if (_invCombPreviewSliderBarMinusEnable) {
            if (invCombPreviewSliderBar.value > 0) {
                _invCombinePreviewResultCount = _invCombinePreviewResultCount - 1;
                invCombPreviewSliderBar.value = (float)(_invCombinePreviewResultCount - 1) / (float)(invCombPreviewSliderBar.numberOfSteps - 1);
            }
        }
    }

    /// <summary>
    /// Any running repeat is cancelled first so a second long press does not stack another timer.
    /// InvokeRepeating finds the method by its name string, so renaming
    /// InvOnCombPreviewBarMinusClicked requires changing these strings too.
    /// </summary>
    public void InvOnCombPreviewBarMinusLongPressed() {
        InvOnCombPreviewBarMinusReleased();
        InvokeRepeating("InvOnCombPreviewBarMinusClicked", _invLongPressDelay, _invLongPressRate);
    }

    public void InvOnCombPreviewBarMinusReleased() {
        CancelInvoke("InvOnCombPreviewBarMinusClicked");
    }

    /// <summary>
    /// The mirror of the minus handler. It raises the count by one and stops at slider value 1.
    /// </summary>
    public void InvOnCombPreviewBarPlusClicked() {
        if (_invCombPreviewSliderBarPlusEnable) {
            if (invCombPreviewSliderBar.value < 1) {
                _invCombinePreviewResultCount = _invCombinePreviewResultCount + 1;
                invCombPreviewSliderBar.value = (float)(_invCombinePreviewResultCount - 1) / (float)(invCombPreviewSliderBar.numberOfSteps - 1);
            }
        }
    }

    /// <summary>
    /// Cancels before starting so only one repeat runs. The string must match
    /// InvOnCombPreviewBarPlusClicked.
    /// </summary>
    public void InvOnCombPreviewBarPlusLongPressed() {
        InvOnCombPreviewBarPlusReleased();
        InvokeRepeating("InvOnCombPreviewBarPlusClicked", _invLongPressDelay, _invLongPressRate);
    }

    public void InvOnCombPreviewBarPlusReleased() {
        CancelInvoke("InvOnCombPreviewBarPlusClicked");
    }

    /// <summary>
    /// Turns dragging, the plus and minus handlers, and their click sounds on or off together. When
    /// off, pressing plus or minus plays the cancel sound and changes nothing.
    /// </summary>
    private void _invCombPreviewSliderBarColliderEnable(bool enable) {
        invCombPreviewSliderBar.gameObject.GetComponent<BoxCollider>().enabled = enable;
        _invCombPreviewSliderBarPlusEnable = enable;
        _invCombPreviewSliderBarMinusEnable = enable;
        if (enable) {
            invCombPreviewMinus.GetComponent<MHPlaySound>().sfxId = SFXUI.Click;
            invCombPreviewPlus.GetComponent<MHPlaySound>().sfxId = SFXUI.Click;
        } else {
            invCombPreviewMinus.GetComponent<MHPlaySound>().sfxId = SFXUI.Cancel;
            invCombPreviewPlus.GetComponent<MHPlaySound>().sfxId = SFXUI.Cancel;
        }
    }

    #endregion

    #region "Item Inventory"
    // 調用 YPData.userData.itemData
    // list 及 grid 的刷新
    // item inventory info 的控制
    private void _InvClearBoxesSelection() {
        // The grid's boxes are deselected only when inventory data exists.
        if (YPData.userData.itemData != null) {
            for (int i = 0; i < invItemGrid.GetChildList().Count; i++) {
                invItemGrid.GetChild(i).GetComponent<L2DInvSmallItemContainer>().itemSelected = false;
            }
        }
    }
    /// <summary>
    /// Clears both the selected item and the grid highlight, then closes every sub page.
    /// </summary>
    public void InvClearSelection() {
        invSelectedItem = null;
        _InvClearBoxesSelection();
        _InvRemoveAllSubPage();
    }
    #endregion

    #region "Item used domain"

    // Call API
    public void UseItem(int itemId, int amount) {
        // The loading icon stays on until one of the two callbacks turns it off.
        _ActiveLoadingIcon(true);

        _InvClearNewGetItem();

        // The request is kept in a field because the success callback and the message coroutine
        // read its id and result after the server replies.
        _invUsedItemData = new UsedItemData(itemId, amount);
        APICallHelper.UseItem(itemId, amount, _UseItem_Success, _UseItem_Fail);
    }

    // Callback Domain
    private void _UseItem_Success(UserUsedItem data) {
        // The four coroutines below run at the same time, and their waits set the order of the
        // gift effect, the stamina effect, the chatbot and refresh, and the closing message.
        _ActiveLoadingIcon(false);
        _invUsedItemData.SetResult(data);
        _InvClearBoxesSelection();

        // The gift effect is passed the used item's id, which it also uses as a sprite name.
        StartCoroutine(_SendGiftEffect(_invUsedItemData.usedItemId));
        StartCoroutine(_StaminaRecoverEffect());
        StartCoroutine(_goInvItemUsedMsg());
        StartCoroutine(_goInvItemUsedMsgText());
    }

    /// <summary>
    /// Shows the item flying as a gift for a short time and then destroys it. The child sprite is
    /// named by the item id, so the atlas must contain a sprite with that name.
    /// </summary>
    private IEnumerator _SendGiftEffect(int itemId) {
        yield return CoroutineReturnHelper.shortWait0050;

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.SendGift);
        GameObject effObj = Instantiate(life2DGiftPrefab);
        // The position is set before parenting. Assigning transform.parent keeps the world
        // position, so the effect still sits at the world origin under EffectPanel.
        effObj.transform.position = Vector3.zero;
        effObj.transform.GetChild(0).GetComponent<UISprite>().spriteName = itemId.ToString();
        effObj.transform.parent = EffectPanel;
        effObj.transform.localScale = Vector3.one;
        yield return CoroutineReturnHelper.shortWait0200;
        DestroyObject(effObj);
    }

    /// <summary>
    /// Plays the stamina recovery sound and shows the recovery effect at the world origin, then
    /// destroys it after a short wait.
    /// </summary>
    private IEnumerator _StaminaRecoverEffect() {
        yield return CoroutineReturnHelper.shortWait0200;

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.Stamina_Recovery);
        GameObject effObj = Instantiate(life2DRecoverPrefab);
        effObj.transform.parent = EffectPanel;
        effObj.transform.position = Vector3.zero;
        effObj.transform.localScale = Vector3.one;
        yield return CoroutineReturnHelper.shortWait0200;
        DestroyObject(effObj);
    }

    /// <summary>
    /// After the chatbot reacts, the items are re-sorted and the item sprites refreshed, then the
    /// use panel and frame container are hidden.
    /// </summary>
    private IEnumerator _goInvItemUsedMsg() {
        yield return CoroutineReturnHelper.shortWait0050;

        // 更新角色話框
        _InvItemUsedMsgPlayChatBot();

        if (YPData.userData.itemData.userItems != null) {
            YPData.userData.itemData.userItems.SortItem();
        }

        StartCoroutine(_IInvSetTheItemSprite(true));

        invItemUseAdj.gameObject.SetActive(false);
        invFrameContainer.gameObject.SetActive(false);  //without any action, during use the item show blank space
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so one of three message keys,
    /// numbered 1 to 3, is chosen. The format slots take the item name, the server result, the
    /// current stamina and the maximum stamina.
    /// </summary>
    private IEnumerator _goInvItemUsedMsgText() {
        yield return CoroutineReturnHelper.shortWait0300;
        topCommonText.gameObject.SetActive(true);
        var itemUsed = LM.Text("LABEL_L2D_USE_POTION_" + UnityEngine.Random.Range(1, 4), TranslationTable.MCSV);
        itemUsed = string.Format(itemUsed, invSelectedItem.name, _invUsedItemData.resultData, YPData.userData.stamina, YPData.userData.maxStamina);
        EasyTypeEffect.ByFadeIn(topCommonText, itemUsed, float.NaN, null);
        // The selection is cleared only after its name has been read. Anything else that reads
        // invSelectedItem after a use must run before this point, and this is also where the
        // button block is lifted.
        invSelectedItem = null;
        ButtonsBlocker(false);
    }

    /// <summary>
    /// The two arrays are indexed in parallel, so each motion is played with the expression at the
    /// same position. They must stay the same length because the index range comes from
    /// tapBodyMotion alone.
    /// </summary>
    private void _InvItemUsedMsgPlayChatBot() {
        L2DExpression[] chatBotExp = new L2DExpression[] {
            L2DExpression.Angel_smile, L2DExpression.Angel_happy,
            L2DExpression.Angel_ecstatic, L2DExpression.Angel_surprised
        };
        L2DMotion[] tapBodyMotion = new L2DMotion[] {
            L2DMotion.Nod, L2DMotion.Head_Right,
            L2DMotion.Hand_front_Breast, L2DMotion.Suprised
        };
        var i = UnityEngine.Random.Range(0, tapBodyMotion.Length);
        ChatbotPlay(tapBodyMotion[i], chatBotExp[i], true);
    }

    /// <summary>
    /// Only undoes the loading icon and the button block. The selection and the stored request are
    /// left as they were.
    /// </summary>
    private bool _UseItem_Fail(BaseData data) {
        _ActiveLoadingIcon(false);
        Debug.Log("Live2DManager.UseItem: Fail");
        ButtonsBlocker(false);
        return false;
    }

    /// <summary>
    /// Finds the newest update time in the list, then records the first item whose creation time
    /// equals it, meaning an item created in that latest update, as the start of the new items. If
    /// no item matches, _invNewItemStartPos and _invNewItemAtTheEnd keep their earlier values.
    /// </summary>
    private void _InvScanForNewNewItem2(List<UserItem> tempUserItem) {
        var time = 0;
        // Find the item got the latest date created
        for (int i = 0; i < tempUserItem.Count; i++) {
            if (tempUserItem[i].updated > time) {
                time = tempUserItem[i].updated;
            }
        }
        // Use the same time stamp to find the item
        for (int i = 0; i < tempUserItem.Count; i++) {
            if (tempUserItem[i].created == time) {
                _invNewItemStartPos = i;
                _invNewItemAtTheEnd = true;
                break;
            }
        }
        Debug.Log("_invNewItemAtTheEnd = " + _invNewItemAtTheEnd + ", _invNewItemStartPos = " + _invNewItemStartPos);
    }

    /// <summary>
    /// The same scan as _InvScanForNewNewItem2, but over the user's inventory. _MergeItem_Success
    /// resets both fields before calling it, so after the call they show either the match or "none
    /// found".
    /// </summary>
    private void _InvScanForNewNewItem() {
        var time = 0;
        // Find the item got the latest date created
        for (int i = 0; i < YPData.userData.itemData.Count; i++) {
            if (YPData.userData.itemData.userItems[i].updated > time) {
                time = YPData.userData.itemData.userItems[i].updated;
            }
        }
        // Use the same time stamp to find the item
        for (int i = 0; i < YPData.userData.itemData.Count; i++) {
            if (YPData.userData.itemData.userItems[i].created == time) {
                _invNewItemStartPos = i;
                _invNewItemAtTheEnd = true;
                break;
            }
        }
        Debug.Log("_invNewItemAtTheEnd = " + _invNewItemAtTheEnd + ", _invNewItemStartPos = " + _invNewItemStartPos);
    }
    #endregion

    #region "Expiry domain"
    /// <summary>
    /// Collects the names of items that have expired since the last recorded expiry time and
    /// reports them in a dialog. It does nothing outside the item system stage, when the grid is
    /// empty, or when there is no item data.
    /// </summary>
    private void _InvScanForExpiry() {
        var currLatestTimeStamp = 0;

        if (invItemGrid.GetChildList().Count <= 0) {
            return;
        }

        if (YPData.userData.itemData == null || intStage != L2DIntStage.ItemSystem) {
            return;
        }

        // Check for any expired item in this data,  this data due to user refreshed the inventory page
        for (int i = 0; i < YPData.userData.itemData.Count; i++) {
            // Only expiries newer than _invLastItemExpiryTimeStamp are taken, so an item that
            // expired earlier is not reported again on later scans.
            if (YPData.userData.itemData.userItems[i].isExpired && YPData.userData.itemData.userItems[i].expire > _invLastItemExpiryTimeStamp) {
                _invExpiryItemList.Add(YPData.userData.itemData.userItems[i].name);
                // record the timestamp
                if (YPData.userData.itemData.userItems[i].expire > currLatestTimeStamp) {
                    currLatestTimeStamp = YPData.userData.itemData.userItems[i].expire;
                }
            }
        }
        // The stored time only moves forward, to the newest expiry found in this pass.
        if (_invLastItemExpiryTimeStamp < currLatestTimeStamp) {
            _invLastItemExpiryTimeStamp = currLatestTimeStamp;
        }

        // If another dialog is already open, the collected names stay in _invExpiryItemList and
        // are shown by a later scan.
        if (!DialogManager.GetInstance().isShowing) {
            var mTitle = "Item Expired!!!";
            var messageExpiredItem = string.Empty;
            ButtonsBlocker(true);
            for (int i = 0; i < _invExpiryItemList.Count; i++) {
                // Names are joined with no separator between them.
                messageExpiredItem += _invExpiryItemList[i];
            }
            _invExpiryItemList.Clear();
            DialogManager.GetInstance().ShowMessageDialog(mTitle, messageExpiredItem,
                GameTools.CreateCallback(() => {
                    GameTools.DoAction(() => {
                        _ResetInventoryPage();
                        _GoInventoryPage();
                        ButtonsBlocker(false);
                        isInvItemReach00s = true;
                    }, 0.5f);
                })
            );
        }

        // This runs straight away, before the dialog callback, so the flag stays false until the
        // delayed rebuild sets it to true.
        isInvItemReach00s = false;
        for (int i = 0; i < _invExpiryItemList.Count; i++) {
            Debug.Log("Item Expired: " + i + " = " + _invExpiryItemList[i]);
        }
        Debug.Log("||||||||||||||||||||||||||||||||||||||||||||||||||||");
    }
    #endregion

    #region "Merge item"
    // Call API
    public void MergeItem(int itemId, int amount) {
        // The same pattern as UseItem: a loading icon, cleared new-item marks, the stored request
        // and the API call.
        _ActiveLoadingIcon(true);

        _InvClearNewGetItem();

        _invMergedItemData = new MergeItemData(itemId, amount);
        APICallHelper.MergeItem(itemId, amount, _MergeItem_Success, _MergeItem_Fail);
    }

    // Callback Domain
    private void _MergeItem_Success(UserMergeItemData data) { //fragment merged or combine into item
        _ActiveLoadingIcon(false);

        _invMergedItemData.SetResult(data);

        _InvClearBoxesSelection();
        // The second material's id is passed to the combine effect together with the merged item's
        // id.
        var materialId = _invMergedItemData.item.mergeMaterial[1][0];

        // The new-item flags are reset so the scan below starts from "no new item found".
        _invIsItemUpdated = false;
        _invNewItemAtTheEnd = false;
        _invNewItemStartPos = -1;

        _invRewardItemsHideMonsterWarning();

        // Only the first result entry decides how the result is presented.
        var mergeResult = _invMergedItemData.result[0];

        switch (mergeResult.type) {
            case RegularRewardType.ITEM:
                _invIsItemUpdated = true;
                _invIsItemNewUpdated = true;

                // Sets _invNewItemAtTheEnd and _invNewItemStartPos when a newly created item is
                // found, and the scroll step below depends on them.
                _InvScanForNewNewItem();
                break;
            case RegularRewardType.MONSTER:
            case RegularRewardType.MONSTER_RANDOM: //lucky stone 
                _invRewardItemsShowMonsterWarning();
                break;
            default:
                break;
        }

        StartCoroutine(_CoInvRewardItemsCreateResultBox());
        StartCoroutine(_ItemCombineEffect(_invMergedItemData.mergeItemId, materialId));
        if (_invMergedItemData.result[0].type == RegularRewardType.ITEM) {
            StartCoroutine(_InvButtonEffect());
            StartCoroutine(_CoInvRewardItemsShowNewIndicator());
        }
        StartCoroutine(_CoInvRewardItemsCreateItemBoxes());

        // The list scrolls to the end only for item results where the scan found the new item, and
        // the flag is cleared first so the scroll is started once.
        if (_invMergedItemData.result[0].type == RegularRewardType.ITEM && _invNewItemAtTheEnd) {
            _invNewItemAtTheEnd = false;
            StartCoroutine(_CoScrollToTheEnd(2.5f));
        }

        StartCoroutine(_CoInvRewardItemsShowResultBox());
        StartCoroutine(_CoInvRewardItemsShowExpDescription());

        Debug.Log("MergeItem: \n" + _invMergedItemData.ToString());
    }

    /// <summary>
    /// Makes room for the warning label by shrinking the reward panel's clip region by the label's
    /// height and moving its center up by half that height. NGUI's Vector4 holds the center x and
    /// y, then the width and height. For example, a label height of 40 turns (0, 0, 600, 400) into
    /// (0, 20, 600, 360). The values are taken from the stored _invRewardScrollPanelClipRegion, so
    /// repeated calls do not shrink the region again.
    /// </summary>
    private void _invRewardItemsShowMonsterWarning() {
        float height = invRewardItemMonsterWarning.GetComponent<UILabel>().height;
        var panelW = _invRewardScrollPanelClipRegion.w;
        var panelX = _invRewardScrollPanelClipRegion.x;
        var panelY = _invRewardScrollPanelClipRegion.y;
        var panelZ = _invRewardScrollPanelClipRegion.z;
        invRewardScrollPanel.baseClipRegion = new Vector4(panelX, panelY + height / 2,
                                                         panelZ, panelW - height);
        invRewardItemMonsterWarning.text = LM.Text("LABEL_L2D_MERGE_HERO_DIALOG", TranslationTable.MCSV);
        invRewardItemMonsterWarning.gameObject.SetActive(true);
    }

    #endregion
}
