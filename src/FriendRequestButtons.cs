/*
 * Drives a slide-in panel that offers bulk actions on pending friend requests and queues the
 * matching server call. MoveIn resets the select group to outX, sets the localized button captions
 * and tweens the group toward inX. MoveOut stops running tweens and slides out whichever group its
 * flags mark as shown. The click handlers never call the server directly: each stores a callback
 * in SocialController._nextApiCall and then calls ShiftMiddleContent. On their success paths those
 * callbacks rebuild the grid from the request list, reset _nextApiCall and move the view back in.
 */
using UnityEngine;
public class FriendRequestButtons : MonoBehaviour
{
    public UIWidget groupSelect;
    public UIWidget groupAccept;
    public UIWidget groupReject;
    /// <summary>
    /// X positions of the select group: outX is the hidden position and inX the shown one. Tweens
    /// interpolate between them along x only.
    /// </summary>
    public float outX;
    public float inX = -330;
    /// <summary>
    /// Every label in each array receives the same localized caption in MoveIn; an empty array
    /// leaves nothing to update.
    /// </summary>
    public UILabel[] labelAccept = new UILabel[0];
    public UILabel[] labelReject = new UILabel[0];
    /// <summary>
    /// isTween is raised when a slide starts and lowered by the tween's finish callback. isSelect,
    /// isAccept and isReject record which group is shown, so MoveOut knows what to slide out.
    /// </summary>
    public bool isTween;
    public bool isSelect;
    public bool isAccept;
    public bool isReject;

    void MoveIn()
    {
        isTween = true;
        groupSelect.gameObject.SetActive(true);
        // Snapping to outX before SelectIn means the entrance starts from fully hidden, whatever
        // position an earlier tween left behind.
        groupSelect.transform.localPosition = new Vector3(outX, 0f, 0f);
        groupAccept.gameObject.SetActive(false);
        groupReject.gameObject.SetActive(false);
        isSelect = true;
        isAccept = false;
        isReject = false;

        string txtAccept = LM.Text("LABEL_ACCEPTALL", "Accept All", "全部接受", null, TranslationTable.MCSV);
        string txtReject = LM.Text("LABEL_REJECTALL", "Reject All", "全部拒絶", null, TranslationTable.MCSV);
        foreach (var item in this.labelAccept)
            item.text = txtAccept;
        foreach (var item in this.labelReject)
            item.text = txtReject;
        // Tweens already running on this object are stopped before the new slide-in starts, so an
        // unfinished slide-out does not keep writing the group's position against it.
        EasyCoroutine.StopAllCoroutine(gameObject, true, true);
        SelectIn();
    }

    void MoveOut()
    {

        isTween = true;
        // Running tweens are stopped before any slide-out begins, so each exit starts from
        // wherever the group currently stands.
        EasyCoroutine.StopAllCoroutine(gameObject, true, true);
        if (isSelect)
            SelectOut();
        if (isAccept)
            AcceptOut();
        if (isReject)
            RejectOut();
    }


    public void SelectIn(float delay = 0)
    {
        // The current x is turned into a 0–1 progress value and passed to SetPercent. For example,
        // with outX 0, inX -330 and x at -165, InverseLerp gives 0.5. Mathf.InverseLerp clamps, so
        // a position beyond either end gives 0 or 1.
        float x = groupSelect.transform.localPosition.x;
        float y = groupSelect.transform.localPosition.y;
        EasyTimer.External(gameObject, true)
            .SetDuration(0.2f)
            .SetDelay(delay)
            .SetPercent(Mathf.InverseLerp(outX, inX, x))
            .SetOnProcess(((s) =>
            {
                // Only x is animated; y is read once before the tween and reused on every step.
                groupSelect.transform.localPosition = new Vector3(Mathf.Lerp(outX, inX, s.percentage), y, 0f);
            }))
            .SetOnStart(() =>
            {
                // The group is activated when the tween starts rather than at once, which matters
                // when a delay is given.
                groupSelect.gameObject.SetActive(true);
            })
            .SetOnFinish(() =>
            {
                isTween = false;
            })
            .Call();
        // isSelect is set as soon as the tween is scheduled, not when it finishes, so a MoveOut
        // during the slide still slides this group out.
        isSelect = true;
    }

    public void SelectOut()
    {
        float x = groupSelect.transform.localPosition.x;
        float y = groupSelect.transform.localPosition.y;
        // Progress here is measured from inX toward outX, the reverse of SelectIn. A group at -165
        // therefore resumes at 0.5 of the exit.
        EasyTimer.External(gameObject, true)
            .SetDuration(0.2f)
            .SetPercent(Mathf.InverseLerp(inX, outX, x))
            .SetOnProcess(((s) =>
            {
                groupSelect.transform.localPosition = new Vector3(Mathf.Lerp(inX, outX, s.percentage), y, 0f);
            }))
            .SetOnFinish(() =>
            {
                isTween = false;
                // When the exit finishes, the whole button object is deactivated, not just the
                // select group.
                this.gameObject.SetActive(false);
            })
            .Call();
        isSelect = false;
    }


    public void AcceptIn(float delay = 0)
    {

    }
    public void AcceptOut()
    {

    }


    public void RejectIn(float delay = 0)
    {

    }

    public void RejectOut()
    {

    }
    public void OnClickLeft()
    {
        // Reject-all is queued in _nextApiCall rather than called here, and ShiftMiddleContent
        // follows right after the callback is stored.
        MenuSceneSingleton<SocialController>.GetInstance()
       ._nextApiCall = new SimpleCallback(() =>
       {
           // The failure handler only returns false; it does not touch the list, the grid or
           // _nextApiCall.
           APICallHelper.FriendRequestRejectAll(rtnData =>
           {
               // On success the local request list is emptied and the grid is re-initialized from
               // that same list, so the view shows no requests without fetching again.
               MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList.Clear();
               VerticalGridController.GetInstance()
                   .gridView
                   .Init(MenuButtonType.HelperOption,
                       null,
                       MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList,
                       null,
                       null,
                       null);
               MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = null;
               MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
               Live2DManager.GetInstance().PlayL2DExpression("stare", L2DExpressionColor.DarkRed);
           }, rtnData => false);
       });
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
    }

    public void OnClickRight()
    {
        // Accept-all is only attempted when every pending request fits. With 48 friends, capacity
        // 50 and 2 requests, 48 + 2 = 50 passes; with 3 requests, 51 takes the else branch.
        int currentNumber = MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList.Count;
        if (YPData.userData.friendCount + currentNumber <= YPData.userData.friendCapacity)
        {
            MenuSceneSingleton<SocialController>.GetInstance()
         ._nextApiCall = new SimpleCallback(() =>
         {
             APICallHelper.FriendRequestAcceptAll(rtnData =>
             {
                 MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList.Clear();
                 VerticalGridController.GetInstance()
                     .gridView
                     .Init(MenuButtonType.HelperOption,
                         null,
                         MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList,
                         null,
                         null,
                         null);
                 MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = null;
                 MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
                 Live2DManager.GetInstance().PlayL2DExpression("stare", L2DExpressionColor.DarkRed);
             }, rtnData =>
             {
                 // After any error dialog is dismissed, this follow-up runs: it closes the dialog,
                 // rebuilds the grid from the list (which is not cleared on this path), resets
                 // _nextApiCall and moves the view back in.
                 SimpleCallback callback = new SimpleCallback(() =>
                 {
                     DialogManager.GetInstance().CloseDialog();
                     VerticalGridController.GetInstance()
                         .gridView
                         .Init(MenuButtonType.HelperOption,
                             null,
                             MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList,
                             null,
                             null,
                             null);
                     MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = null;
                     MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
                 });
                 // Subcodes 1 to 4 each show a different message through the shared callback and
                 // return true. A null rtnData or any other subcode returns false and shows no
                 // dialog here.
                 if (rtnData != null)
                     if (rtnData.errorDetail.subcode == 1)
                     {
                         DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST"), LM.Text("LABEL_SEARCH_ID_NOT_EXIST"), callback);
                         return true;
                     }
                     else
                         if (rtnData.errorDetail.subcode == 2)
                     {
                         DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST"), LM.Text("LABEL_SEARCH_ID_SLOT_FULL"), callback);
                         return true;
                     }
                     else
                             if (rtnData.errorDetail.subcode == 3)
                     {
                         DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST"), LM.Text("LABEL_SEARCH_ID_ALREADY_SENT"), callback);
                         return true;
                     }
                     else
                                 if (rtnData.errorDetail.subcode == 4)
                     {
                         DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST"), LM.Text("LABEL_SEARCH_ID_SLOT_FULL2"), callback);
                         return true;
                     }
                 return false;
             });
         });
        }
        else
        {
            // When the requests would exceed capacity, no server call is queued. The queued
            // callback only shows the slot-full dialog, and dismissing it rebuilds the grid with
            // the requests still pending.
            MenuSceneSingleton<SocialController>.GetInstance()
             ._nextApiCall = new SimpleCallback(() =>
             {
                 SimpleCallback callback = new SimpleCallback(() =>
                 {
                     DialogManager.GetInstance().CloseDialog();
                     VerticalGridController.GetInstance()
                         .gridView
                         .Init(MenuButtonType.HelperOption,
                             null,
                             MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList,
                             null,
                             null,
                             null);
                     MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = null;
                     MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
                 });
                 DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST"), LM.Text("LABEL_SEARCH_ID_SLOT_FULL"), callback);
             });
        }
        // Both branches store a callback before ShiftMiddleContent, so the shift happens whether
        // or not accept-all can go ahead.
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
    }
}
