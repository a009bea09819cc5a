/*
 * Runs a single modal dialog slot for the game's UI. Callers build a BaseDialogData, push it onto
 * _dataQueue and call ShowDialog, which instantiates the matching prefab under container (or the
 * Live2D effect panel), initialises it and marks the manager busy. Only one dialog is live at a
 * time: data queued while isShowing is true waits until CloseDialog and OnCloseCompleted destroy
 * the current instance, and OnCloseCompleted then schedules the next ShowDialog 0.1 seconds later.
 * The mask button and collider behind the dialog are switched across the show, show-complete and
 * close stages, and OnMaskButtonClicked turns a tap outside the dialog into a close plus the
 * cancel or confirm callback stored in the data. The Show and Confirm builders also run shop,
 * reward and draw flows that check user currency in YPData, call the server through API.Request
 * and chain follow-up dialogs through the same queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using static JSONData;

/// <summary>
/// Scene component that owns the dialog queue; other code reaches it through the static GetInstance
/// rather than through a scene lookup.
/// </summary>
public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Manager-wide switch read only by the small-dialog branch of OnMaskButtonClicked. When false,
	/// tapping the mask never closes those dialogs, whatever their own closeByClickAnywhere flag
	/// says.
	/// </summary>
	public bool closeByClickAnywhere = true;

	public UIPanel panel;
	/// <summary>
	/// True from the moment ShowDialog instantiates a dialog until OnCloseCompleted runs, and that
	/// includes the whole close tween. ShowDialog refuses to start another dialog while it is set,
	/// which is what makes queued dialogs wait their turn.
	/// </summary>
	public bool isShowing = false;
	/// <summary>
	/// True while a show or close is in progress. OnMaskButtonClicked ignores mask taps while it is
	/// set unless the tap comes from the dialog's own button.
	/// </summary>
	public bool isTweening = false;
	/// <summary>
	/// Raised by the reward builders before they queue a reward dialog. CloseDialog lowers it when
	/// a reward-type dialog or NewCardDialog closes; this class only writes it, so other code polls
	/// it.
	/// </summary>
	public bool isGettingReward = false;
	/// <summary>
	/// Default parent of every instantiated dialog; its alpha is forced back to 1 on each show.
	/// </summary>
	public UIWidget container;
	/// <summary>
	/// Enabled only once OnShowCompleted runs, so a mask tap cannot close a dialog during its show
	/// animation.
	/// </summary>
	public UIButton maskButton;
	/// <summary>
	/// Collider behind the dialog that swallows input. It stays enabled from show until the close
	/// completes, and stays on after the close when KeepDialogMask(true) was called.
	/// </summary>
	public BoxCollider maskCollider;
	/// <summary>
	/// Optional full-screen input blocker that BlockerToggle switches around server requests; null
	/// is tolerated.
	/// </summary>
	public BoxCollider blockerCollider;
	/// <summary>
	/// Close animation. CloseDialog plays it when animate is true and stops it for instant closes,
	/// and ShowDialog stops it so a close still running cannot play over the new dialog.
	/// </summary>
	public UIPlayTween closeTweenPlayer;

	/// <summary>
	/// Cache of prefab assets loaded from Resources, searched linearly by DialogType in
	/// GetPrefabByType. KillAllDialogs empties it, so the next show reloads each prefab.
	/// </summary>
	private List<BaseDialog> _dialogPrefabs = new List<BaseDialog>();
	/// <summary>
	/// The live instance, or null when nothing is showing. This manager owns it and destroys it in
	/// OnCloseCompleted.
	/// </summary>
	private BaseDialog _currentDialog;
	private BaseDialog _errorDialog;
	/// <summary>
	/// Data of the most recently dequeued dialog. It is not cleared on close, so any check for a
	/// live dialog must also test isShowing.
	/// </summary>
	private BaseDialogData _currentDialogData;
	/// <summary>
	/// FIFO of dialogs waiting to be shown. Every builder enqueues and then calls ShowDialog, which
	/// dequeues only when no dialog is live.
	/// </summary>
	private Queue<BaseDialogData> _dataQueue = new Queue<BaseDialogData>();

	public UIPanel tutorialPanel;
	/// <summary>
	/// When true, OnCloseCompleted leaves the mask button and collider as they are, so input stays
	/// blocked between dialogs. OnShowCompleted resets it to false for each new dialog.
	/// </summary>
	private bool _keepMask;

	#region Pattern
	private static DialogManager _instance = null;
	/// <summary>
	/// The first instance to wake becomes the singleton. Later instances leave _instance untouched
	/// and are not destroyed.
	/// </summary>
	private void Awake()
	{
		if (_instance == null)
			_instance = this;
	}
	/// <summary>
	/// Returns null until some DialogManager's Awake has run, so callers in other Awake methods can
	/// receive null.
	/// </summary>
	public static DialogManager GetInstance()
	{
		return _instance;
	}
	#endregion

	/// <summary>
	/// Returns the live dialog cast to T, or null when nothing is showing or the live dialog is of
	/// another type.
	/// </summary>
	public T GetCurrentDialog<T>() where T: BaseDialog
	{
		return _currentDialog as T;
	}

	/// <summary>
	/// Counts only waiting dialogs. The one on screen has already been dequeued and is not
	/// included.
	/// </summary>
	public bool HasDialogInQueue()
	{
		return _dataQueue.Count>0;
	}

	/// <summary>
	/// Scans a snapshot of the queue in FIFO order and returns the first entry that is a T
	/// (subclasses included) without removing it. Returns null for an empty queue or when nothing
	/// matches.
	/// </summary>
	public T GetDialogDataFromQueue<T>() where T: BaseDialogData
	{
		BaseDialogData[] queueData;
		queueData = _dataQueue.ToArray ();
		for (int i = 0; i < queueData.Length; i++) {
			if (queueData [i] as T != null)
				return queueData [i] as T;
		}
		return null;
	}

	/// <summary>
	/// Entry point for a back command. It does nothing when no dialog is live; otherwise it behaves
	/// like a tap on the mask, with the same type-specific callbacks.
	/// </summary>
	public void BackAction(bool fromDialogOwnButton = false)
	{
		if (isShowing)
		{
			OnMaskButtonClicked(fromDialogOwnButton);
		}
	}

    /// <summary>
    /// Matches only the live dialog, not queued ones. isShowing is tested first because
    /// _currentDialogData keeps its value after a close; while isShowing is true the data is never
    /// null, because ShowDialog assigns it before raising the flag.
    /// </summary>
    public bool IsShowingDialog(DialogTypeDetail type)
    {
        if (isShowing && _currentDialogData.typeDetail==type)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

	/// <summary>
	/// Takes the next queued data and builds its dialog. It returns silently when a dialog is live
	/// or the queue is empty, so it can be called after every enqueue. The order is instantiate,
	/// layer, sort, parent, Init and Show, with isShowing and isTweening raised last.
	/// </summary>
	private void ShowDialog()
	{
		if (isShowing || _dataQueue.Count <= 0)
			return;

		// Cancels any close tween still running from the previous dialog so it does not act on the
		// new one.
		closeTweenPlayer.Stop();

		// The collider blocks input behind the dialog, but the mask button stays off until
		// OnShowCompleted, so a tap during the show does nothing.
		maskButton.enabled = false;
		maskCollider.enabled = true;

		_currentDialogData = _dataQueue.Dequeue();

		// GetPrefabByType returns the cached prefab or loads it. Instantiate makes a copy, so the
		// cached asset itself is never placed in the scene.
		_currentDialog = Instantiate(GetPrefabByType(_currentDialogData.type)) as BaseDialog;
		// Puts the whole new hierarchy on this manager's layer so it is rendered together with the
		// manager's UI.
		GameTools.SetLayerRecursively(_currentDialog.transform, gameObject.layer);

		// The dialog gets this GameObject's sorting order only when a UIPanel is attached here;
		// without one the prefab keeps its own order.
		UIPanel p = gameObject.GetComponent<UIPanel> ();
		if (p != null)
			GameTools.SetSortOrderRecursively (_currentDialog.transform, p.sortingOrder);

		// For these dialog kinds the mask's sound is switched to its custom trigger instead of
		// playing on click; every other kind uses OnClick.
		MHPlaySound ps = maskCollider.GetComponent<MHPlaySound> ();
		if (_currentDialogData.type == DialogType.LoadingDialog || _currentDialogData.type == DialogType.DownloadWithBannerDialog || _currentDialogData.type==DialogType.NewCardDialog || _currentDialogData.type == DialogType.NewCardDialogSP || _currentDialogData.typeDetail== DialogTypeDetail.RegisterDialog || _currentDialogData.typeDetail == DialogTypeDetail.DirectLoginAccountSelectDialog) {
			ps.trigger = MHPlaySound.Trigger.Custom;
		} else {
			ps.trigger = MHPlaySound.Trigger.OnClick;
		}

		// set parent
		_currentDialog.transform.parent = container.transform;
		// While a Live2D view is open and not in its closing stage, the dialog is moved under that
		// view's EffectPanel and onto its layer, so it draws together with that view.
		if (Live2DManager.GetInstance ().isShowing && Live2DManager.GetInstance().intStage!= L2DIntStage.Closing) {
			_currentDialog.transform.parent = Live2DManager.GetInstance ().EffectPanel;
			_currentDialog.gameObject.layer = Live2DManager.GetInstance ().gameObject.layer;
			NGUITools.SetChildLayer (_currentDialog.transform, Live2DManager.GetInstance ().gameObject.layer);
		}
		// Reset after reparenting, because assigning transform.parent keeps the world position.
		// The dialog must sit centred at unit scale inside its new parent.
		_currentDialog.transform.localPosition = Vector3.zero;
		_currentDialog.transform.localScale = Vector3.one;

		// init
		_currentDialog.Init(_currentDialogData);

        // Applies whenever Live2D is showing, even in its closing stage. The clipping panel is
        // taken from a direct Clip child, or else from Gear/Clip, so a prefab without a direct
        // Clip child needs a Gear child. That panel is then drawn from render queue 3200 with the
        // Live2D panel's sorting order.
        if (Live2DManager.GetInstance().isShowing)
        {
            Transform clip = _currentDialog.transform.FindChild("Clip");
            if (clip == null)
            {
                clip = _currentDialog.transform.FindChild("Gear");
                clip = clip.FindChild("Clip");
            }
            if (clip != null)
            {
                clip.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
                clip.GetComponent<UIPanel>().startingRenderQueue = 3200;
                clip.GetComponent<UIPanel>().sortingOrder = Live2DManager.GetInstance().GetComponent<UIPanel>().sortingOrder;
            }
        }

		// tween and flag
		_currentDialog.Show();
		// Raised only after Show returns; isTweening stays true until OnShowCompleted runs.
		isShowing = true;
		isTweening = true;
		container.alpha = 1;
	}

	/// <summary>
	/// Ends the show stage: it clears isTweening and lets mask taps through. It also drops any
	/// keep-mask request left over from the previous dialog so it cannot affect this dialog's
	/// close.
	/// </summary>
	public void OnShowCompleted()
	{
		isTweening = false;
		maskButton.enabled = true;
		maskCollider.enabled = true;
		_keepMask = false;
	}

	/// <summary>
	/// Starts closing the live dialog. The mask button is disabled and the collider kept on, so
	/// nothing behind reacts during the close. With animate true only the tween starts and the
	/// dialog stays live (isShowing true) until OnCloseCompleted; with animate false everything
	/// finishes before return. clearQueue drops every waiting dialog first.
	/// </summary>
	public void CloseDialog(bool clearQueue, bool animate)
	{
		// Releases the back-command block raised by ShowLoadingDialog on every close, whichever
		// dialog is closing.
		if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
			MenuSceneSingleton<MenuController>.GetInstance ().SetBackCommandBlocking (false);
		}

		isTweening = true;
		maskButton.enabled = false;
		maskCollider.enabled = true;

		// With no live dialog only the flags, queue and tween are handled, so ShowQuitGameDialog
		// and the download builders can call this unconditionally.
		if (_currentDialog != null)
		{
			// Closing one of these reward kinds, compared by the prefab's DialogType, lowers the
			// reward flag that the reward builders raised.
			if (_currentDialog.type == DialogType.RewardFriendSlotDialog || _currentDialog.type == DialogType.RewardFriendDialog || _currentDialog.type == DialogType.RewardGoldDialog || _currentDialog.type == DialogType.RewardInventoryDialog ||
				_currentDialog.type == DialogType.RewardL2DItemDialog || _currentDialog.type == DialogType.RewardPresentDialog || _currentDialog.type == DialogType.RewardStaminaDialog ||
				_currentDialog.type == DialogType.RewardStoneDialog || _currentDialog.type == DialogType.NewCardDialog)
				isGettingReward = false;
			_currentDialog.Close();
		}

		// The queue is emptied before OnCloseCompleted can run, so OnCloseCompleted finds nothing
		// to schedule.
		if(clearQueue)
			_dataQueue.Clear();

		// On the animated path this method does not call OnCloseCompleted; the dialog is destroyed
		// only when something calls it after the tween.
		if(animate)
			closeTweenPlayer.Play(true);
		else
		{
			closeTweenPlayer.Stop();
			OnCloseCompleted();
		}
	}

	/// <summary>
	/// Final stage of a close: it resets the flags, runs the dialog's own close hook, destroys its
	/// GameObject and, if data is still queued, shows the next dialog after a 0.1 second delay.
	/// Invoke by method name also reaches the private ShowDialog.
	/// </summary>
	public void OnCloseCompleted()
	{
		isShowing = false;
		isTweening = false;
		if (_currentDialog != null)
		{
			_currentDialog.OnCloseCompleted();
			Destroy(_currentDialog.gameObject);
			_currentDialog = null;
		}

		// The mask stays up only when KeepDialogMask(true) was requested since the last show.
		if (!_keepMask) {
			maskButton.enabled = false;
			maskCollider.enabled = false;
		}

		// ShowDialog is deferred rather than called directly, leaving a short gap between
		// consecutive dialogs. ShowDialog checks the queue again, so if the queue is cleared in
		// the meantime the invoke does nothing.
		if (_dataQueue.Count > 0) {
			Invoke ("ShowDialog", 0.1f);
		}
	}

	/// <summary>
	/// Records whether the next close should leave the mask blocking input; OnShowCompleted resets
	/// it.
	/// </summary>
	public void KeepDialogMask(bool keepMask){
		_keepMask = keepMask;
	}
		
	// === Flow Control Related === //

	public void CloseDialog() { CloseDialog(false); }
	/// <summary>
	/// Animated close that keeps the queue. keepMask is stored first because OnCloseCompleted,
	/// which reads it, may run later when the tween ends. CloseDialog() with no argument passes
	/// false here.
	/// </summary>
	public void CloseDialog(bool keepMask) { 
		KeepDialogMask (keepMask);
		CloseDialog(false, true); 
	}
	/// <summary>
	/// Animated close that also drops all waiting dialogs.
	/// </summary>
	public void CloseDialogAndClearQueue(){	CloseDialog(true, true);}
	/// <summary>
	/// Instant close with the queue cleared, followed by dropping the prefab cache, so every dialog
	/// type is loaded again from Resources the next time it is shown.
	/// </summary>
	public void KillAllDialogs()
	{
		CloseDialog(true, false);

		// make sure there are no fake references
		for (int i = 0; i < _dialogPrefabs.Count; i++)
		{
			_dialogPrefabs[i] = null;
		}
		_dialogPrefabs.Clear();
	}

	/// <summary>
	/// Handles a tap on the mask or a back command. It is ignored while a show or close is running
	/// unless the dialog's own button sent it, when no data exists, or outside the menu scene
	/// unless the game is in battle. Each case casts _currentDialogData to the class its builder
	/// creates, closes with animation, then fires the stored callback. Because isShowing stays true
	/// during that close, any dialog the callback queues waits for the close to finish.
	/// </summary>
	public void OnMaskButtonClicked(bool fromDialogOwnButton = false)
	{
		if ((!fromDialogOwnButton && isTweening) || _currentDialogData == null || (MenuSceneSingleton<MenuController>.GetInstance () == null && YPData.gameState!=GameState.Battling))
			return;

		switch (_currentDialogData.typeDetail) {
		// The inventory purchase dialog treats a tap outside as its Cancel button.
		case DialogTypeDetail.AddInventorySlotDialog:
			ThreeButtonDialogData finvsData = (ThreeButtonDialogData)_currentDialogData;
			CloseDialog();
			if (finvsData.cancelCallback != null)
				finvsData.cancelCallback.SendCallback ();
			break;
		// These icon dialogs only close; no callback is fired.
		case DialogTypeDetail.AddFriendSlotDialog:
		case DialogTypeDetail.GetRewardDialog:
		case DialogTypeDetail.RestoreStaminaDialog:
			SmallIconDialogData fsData = (SmallIconDialogData)_currentDialogData;
			CloseDialog ();
			break;
		// Three-button messages and the soul-restore dialog treat the tap as Cancel.
		case DialogTypeDetail.MessageThreeButtonDialog:
		case DialogTypeDetail.RestoreSoulDialog:
			ThreeButtonDialogData mst3bData = (ThreeButtonDialogData)_currentDialogData;
			CloseDialog();
			if (mst3bData.cancelCallback != null)
				mst3bData.cancelCallback.SendCallback ();
			break;
        // Small dialogs close only when both the manager switch and the data's own
        // closeByClickAnywhere flag allow it.
        case DialogTypeDetail.CustomSimpleDialog:
        case DialogTypeDetail.CustomSmallDialog:
        case DialogTypeDetail.MessageSmallDialog:
        case DialogTypeDetail.QuitGameDialog:
        case DialogTypeDetail.RestoreDialog:
		case DialogTypeDetail.DirectLoginAccountSelectDialog:
		case DialogTypeDetail.LoginKickDialog:
		case DialogTypeDetail.GotKickedDialog:
		case DialogTypeDetail.GameResetDialog:
        case DialogTypeDetail.ConnectionErrorDialog:
        case DialogTypeDetail.AppRestartDialog:
		case DialogTypeDetail.NotEnoughFriendPointDialog:
		case DialogTypeDetail.NoFriendRequestDialog:
		case DialogTypeDetail.ConfirmRestoreStaminaDialog:
        case DialogTypeDetail.ConfirmRestoreMultiplayPointDialog:
        case DialogTypeDetail.ConfirmPurchaseDiamondDialog:
		case DialogTypeDetail.ConfirmDrawMagicCardDialog:
			if (!closeByClickAnywhere)
				break;
			SmallDialogData smallData = (SmallDialogData)_currentDialogData;
			if (smallData.closeByClickAnywhere) {
				CloseDialog ();
				// A one-button dialog has no Cancel, so the tap counts as its confirm; a
				// two-button dialog fires cancel.
				if (smallData.buttonType == DialogButtonType.OneButton) {
					if (smallData.confirmCallback != null)
						smallData.confirmCallback.SendCallback();
				} else {
					if (smallData.cancelCallback != null)
						smallData.cancelCallback.SendCallback ();
				}
			}
			break;
		// The bag-full dialog fires confirmCallback, not confirmAddCallback, on a tap outside.
		case DialogTypeDetail.BagFullDialog:
			BagFullDialogData bfdData = (BagFullDialogData)_currentDialogData;
			CloseDialog ();
			if (bfdData.confirmCallback != null)
				bfdData.confirmCallback.SendCallback ();
			break;
		// ConfirmFriendDrawCardDialog is also the typeDetail of the three-button draw dialogs
		// built by ConfirmDrawMagicCardDialog and ConfirmItemDrawCardDialog, so all of them cancel
		// here.
		case DialogTypeDetail.FriendApplicationDialog:
		case DialogTypeDetail.ConfirmFriendDrawCardDialog:
			ThreeButtonDialogData fadData = (ThreeButtonDialogData)_currentDialogData;
			CloseDialog();
			if (fadData.cancelCallback != null)
				fadData.cancelCallback.SendCallback ();
			break;
        // For the friend invite, cancel is scb2 from CustomFriendRequestDialog, which also
        // restores the after-battle state.
        case DialogTypeDetail.CustomFriendRequestDialog:
            FriendRequestDialogData frdData = (FriendRequestDialogData)_currentDialogData;
            CloseDialog();
            if (frdData.cancelCallback != null)
                frdData.cancelCallback.SendCallback();
            break;
        case DialogTypeDetail.DecomposeDialog:
            DecomposeDialogData ddData = (DecomposeDialogData)_currentDialogData;
            CloseDialog();
            if (ddData.cancelCallback != null)
                ddData.cancelCallback.SendCallback();
            break;
        case DialogTypeDetail.InputDialog:
            SmallInputDialogData idData = (SmallInputDialogData)_currentDialogData;
            CloseDialog();
            if (idData.cancelCallback != null)
                idData.cancelCallback.SendCallback();
            break;
        case DialogTypeDetail.RegisterDialog:
            RegisterDialogData rData = (RegisterDialogData)_currentDialogData;
            CloseDialog();
            if (rData.cancelCallback != null)
                rData.cancelCallback.SendCallback();
            break;
		// Reward dialogs close and run confirmCallback, so dismissing one by a tap continues the
		// same chain as pressing OK.
		case DialogTypeDetail.RewardFriendDialog:
			RewardFriendDialogData rfData = (RewardFriendDialogData)_currentDialogData;
			CloseDialog();
			if(rfData.confirmCallback != null)
				rfData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardFriendSlotDialog:
			RewardFriendSlotDialogData rfsData = (RewardFriendSlotDialogData)_currentDialogData;
			CloseDialog();
			if(rfsData.confirmCallback != null)
				rfsData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardGoldDialog:
			RewardGoldDialogData rgdData = (RewardGoldDialogData)_currentDialogData;
			CloseDialog();
			if(rgdData.confirmCallback != null)
				rgdData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardInventoryDialog:
			RewardInventoryDialogData rivcData = (RewardInventoryDialogData)_currentDialogData;
			CloseDialog();
			if(rivcData.confirmCallback != null)
				rivcData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardStoneDialog:
			RewardStoneDialogData rsData = (RewardStoneDialogData)_currentDialogData;
			CloseDialog();
			if(rsData.confirmCallback != null)
				rsData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardPresentDialog:
			RewardPresentDialogData rpData = (RewardPresentDialogData)_currentDialogData;
			CloseDialog();
			if(rpData.confirmCallback != null)
				rpData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardStaminaDialog:
			RewardStaminaDialogData rstData = (RewardStaminaDialogData)_currentDialogData;
			CloseDialog();
			if(rstData.confirmCallback != null)
				rstData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.RewardL2DItemDialog:
			RewardL2DItemDialogData rddData = (RewardL2DItemDialogData)_currentDialogData;
			CloseDialog();
			if(rddData.confirmCallback != null)
				rddData.confirmCallback.SendCallback();
			break;
		// The card reveal ignores mask taps; only its own controls can move it on.
		case DialogTypeDetail.NewCardDialog:
			break;
		case DialogTypeDetail.CharacterMaxDialog:
			CharacterMaxDialogData cmdData = (CharacterMaxDialogData)_currentDialogData;
			CloseDialog();
			if (cmdData.confirmCallback != null)
				cmdData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.SkillMaxDialog:
			SkillMaxDialogData smdData = (SkillMaxDialogData)_currentDialogData;
			CloseDialog();
			if (smdData.confirmCallback != null)
				smdData.confirmCallback.SendCallback();
			break;
		case DialogTypeDetail.SkillUpDialog:
			SkillUpDialogData sudData = (SkillUpDialogData)_currentDialogData;
			CloseDialog();
			if (sudData.confirmCallback != null)
				sudData.confirmCallback.SendCallback();
			break;
        case DialogTypeDetail.StageUnlockDialog:
            StageUnlockDialogData sudialogData = (StageUnlockDialogData)_currentDialogData;
            CloseDialog();
            if (sudialogData.confirmCallback != null)
                sudialogData.confirmCallback.SendCallback();
            break;
		// Closes without a callback, because ShowBattleRewardDialog sets none.
		case DialogTypeDetail.BattleRewardDialog:
			CloseDialog ();
			break;
		// Any other typeDetail leaves the dialog open. This covers loading, download, settings,
		// retry-network, character level-up, stage-complete and mission-complete dialogs.
		default:
			break;
		}
	}

	/// <summary>
	/// Linear search of the cache by DialogType, then a lazy load from Resources at Dialogs/ plus
	/// the enum name. Only successful loads are cached, so a missing prefab returns null and is
	/// looked up again on every call.
	/// </summary>
	private BaseDialog GetPrefabByType(DialogType type)
	{
		for (int i = 0; i < _dialogPrefabs.Count; i++)
		{
			if (_dialogPrefabs[i].type == type)
			{
				return _dialogPrefabs[i];
			}
		}
		BaseDialog dialog = Resources.Load<BaseDialog>("Dialogs/" + type);
		if (dialog != null) _dialogPrefabs.Add(dialog);
		return dialog;
	}

	// === Custom Dialog Areas === //

	#region CustomDialog
	public void CustomSimpleDialog(string title, string content, SimpleCallback cb=null) {
		// One-button titled message. Without cb, the OK button is wired to CloseDialog so the
		// dialog can always be dismissed.
		SmallDialogData cssData = new SmallDialogData ();
		cssData.typeDetail = DialogTypeDetail.CustomSimpleDialog;
		cssData.buttonType = DialogButtonType.OneButton;
		cssData.title = title;
		cssData.message = content;
		if (cb != null) {
			cssData.confirmCallback = cb;
		} else {
			cssData.confirmCallback = GameTools.CreateCallback (CloseDialog);
		}
		cssData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		_dataQueue.Enqueue (cssData);
		ShowDialog();
	}
	/// <summary>
	/// Message-only one-button dialog. When cb is null, confirmCallback is left unset rather than
	/// defaulting to CloseDialog.
	/// </summary>
	public void CustomSmallDialog(string content, SimpleCallback cb = null) {
		SmallDialogData csData = new SmallDialogData ();
		csData.typeDetail = DialogTypeDetail.CustomSmallDialog;
		csData.message = content;
		csData.buttonType = DialogButtonType.OneButton;
		csData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		if (cb != null) {
			csData.confirmCallback = cb;
		}
		_dataQueue.Enqueue (csData);
		ShowDialog();
	}
	/// <summary>
	/// Two-button variant under the same CustomSmallDialog typeDetail. Only confirm gets a
	/// callback; no cancel callback is set, so a mask tap that passes the click-anywhere checks
	/// only closes.
	/// </summary>
	public void CustomSmallDialogEx(string title, string content, SimpleCallback cb=null) {
		SmallDialogData csData = new SmallDialogData ();
		csData.typeDetail = DialogTypeDetail.CustomSmallDialog;
		csData.title = title;
		csData.message = content;
		csData.buttonType = DialogButtonType.TwoButtons;
		csData.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		csData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		if (cb != null) {
			csData.confirmCallback = cb;
		}
		_dataQueue.Enqueue (csData);
		ShowDialog();
	}
    /// <summary>
    /// Friend invitation card. scb handles success and scb2 handles failure and also serves as
    /// Cancel; both close the dialog, reset the friend-request panel and play a Live2D expression.
    /// With isAfterBattle the mask collider's GameObject is hidden while the dialog is up, and both
    /// callbacks show it again and move the battle result screen to its button state.
    /// </summary>
    public void CustomFriendRequestDialog(string name, string lv, string status,string loginTime, Card card,string targetUID, bool isAfterBattle=false)
    {
		if (isAfterBattle) {
			maskCollider.gameObject.SetActive (false);
		}
        FriendRequestDialogData data = new FriendRequestDialogData();
        data.typeDetail = DialogTypeDetail.CustomFriendRequestDialog;
        data.title = LM.Text("DIALOG_INVITE_FD", TranslationTable.MCSV);
        data.name = name;
        data.level = lv;
        data.status = status;
        data.login = loginTime;
        data.card = card;
        data.requestText = LM.Text("LABEL_INVITE", TranslationTable.MCSV);
        data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		SimpleCallback scb = new SimpleCallback(() => {
			GetInstance().CloseDialog();
			FriendRequestManager.GetInstance().ResetPosition(InOrOut.In);
			Live2DManager.GetInstance().PlayL2DExpression("happy",L2DExpressionColor.Pink);
			if (isAfterBattle) {
				MenuSceneSingleton<MenuController>.GetInstance().goBattleResult.GetComponent<BattleResultController> ().ChangeState (BattleResultState.ShowButton);
				maskCollider.gameObject.SetActive (true);
			}
		});
		SimpleCallback scb2 = new SimpleCallback(() => {
			GetInstance().CloseDialog();
			FriendRequestManager.GetInstance().ResetPosition(InOrOut.In);
			Live2DManager.GetInstance().PlayL2DExpression("sad",L2DExpressionColor.Blue);
			if (isAfterBattle) {
				MenuSceneSingleton<MenuController>.GetInstance().goBattleResult.GetComponent<BattleResultController> ().ChangeState (BattleResultState.ShowButton);
				maskCollider.gameObject.SetActive (true);
			}
		});
        // Sends the invite with scb and scb2 as the outcome handlers, then sets
        // data.requestCallback to null so the data no longer holds the send action.
        data.requestCallback = GameTools.CreateCallback(() =>
        {
            APIDummy.GetInstance().SendFriendRequest(YPData.userData.uid,targetUID, scb,scb2);
            data.requestCallback = null;
        });
		data.cancelCallback = scb2;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }
	/// <summary>
	/// Fully parameterised small dialog: butText1 and butCount1 set up the confirm button, and
	/// butText2 and butCount2 the cancel button. The closeByClickAnywhere argument fills the data
	/// flag that OnMaskButtonClicked reads; this is the only builder here that sets that flag.
	/// </summary>
	public void ShowMessageDialog(string title, string message, string butText1, string butText2, int butCount1,int butCount2, bool closeByClickAnywhere, SimpleCallback confirmCallback=null, SimpleCallback cancelCallback=null, DialogButtonType buttonType=DialogButtonType.TwoButtons) {
		SmallDialogData smallData = new SmallDialogData ();
		smallData.typeDetail = DialogTypeDetail.MessageSmallDialog;
		smallData.buttonType = buttonType;
		smallData.title = title;
		smallData.message = message;
		smallData.cancelText = butText2;
		smallData.confirmText = butText1;
		smallData.cancelCallback = cancelCallback;
		smallData.confirmCallback = confirmCallback;
		smallData.cancelCountDown = butCount2;
		smallData.confirmCountDown = butCount1;
		smallData.closeByClickAnywhere = closeByClickAnywhere;
		_dataQueue.Enqueue (smallData);
		ShowDialog();
	}
	/// <summary>
	/// Shorthand with localised OK and Cancel labels and no countdowns; closeByClickAnywhere keeps
	/// whatever SmallDialogData starts with.
	/// </summary>
	public void ShowMessageDialog(string title, string message, SimpleCallback confirmCallback=null, SimpleCallback cancelCallback=null, DialogButtonType buttonType=DialogButtonType.TwoButtons) {
		SmallDialogData smallData = new SmallDialogData ();
		smallData.typeDetail = DialogTypeDetail.MessageSmallDialog;
		smallData.buttonType = buttonType;
		smallData.title = title;
		smallData.message = message;
		smallData.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		smallData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		smallData.cancelCallback = cancelCallback;
		smallData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (smallData);
		ShowDialog();
	}
	/// <summary>
	/// cancelText falls back to the localised Cancel label when it is null or empty, and both
	/// function buttons are highlighted. When callers omit the labels, the "text" defaults are used
	/// as the labels.
	/// </summary>
	public void ShowMessageDialog3Btn(string title, string message, SimpleCallback confirmCallback1=null,SimpleCallback confirmCallback2=null, SimpleCallback cancelCallback=null, string buttonText1="text", string buttonText2="text", string cancelText=null){
		ThreeButtonDialogData smallData = new ThreeButtonDialogData ();
		smallData.typeDetail = DialogTypeDetail.MessageThreeButtonDialog;
		smallData.title = title;
		smallData.message = message;
		smallData.cancelText = string.IsNullOrEmpty(cancelText) ? LM.Text ("LABEL_CANCEL", TranslationTable.MCSV) : cancelText;
		smallData.function1Callback = confirmCallback1;
		smallData.function2Callback = confirmCallback2;
		smallData.cancelCallback = cancelCallback;
		smallData.function1Text = buttonText1;
		smallData.function2Text = buttonText2;
		smallData.isFunction1ButtonLight = true;
		smallData.isFunction2ButtonLight = true;
		_dataQueue.Enqueue (smallData);
		ShowDialog();
	}
	/// <summary>
	/// Blocks the back command first, on every call, even when a loading dialog is already up;
	/// CloseDialog releases that block. Only the live dialog is checked, so a loading dialog
	/// already waiting in the queue gets queued a second time.
	/// </summary>
	public void ShowLoadingDialog() {
		if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
			MenuSceneSingleton<MenuController>.GetInstance ().SetBackCommandBlocking (true);
		}
		if (IsShowingDialog (DialogTypeDetail.LoadingDialog))
			return;
		LoadingDialogData waitData = new LoadingDialogData ();
		waitData.typeDetail = DialogTypeDetail.LoadingDialog;
		waitData.title = LM.Text ("LABEL_LOADING", TranslationTable.MCSV);
		waitData.message = LM.Text ("DIALOG_NETWORK_MAINTAIN_WARN", TranslationTable.MCSV);
		_dataQueue.Enqueue (waitData);
		ShowDialog();
	}

	/// <summary>
	/// Does nothing when the quit dialog is already live. Otherwise it closes any dialog instantly
	/// and empties the queue so the quit prompt appears at once. Confirm calls Application.Quit,
	/// and no cancel callback is set.
	/// </summary>
	public void ShowQuitGameDialog(){
		if (IsShowingDialog (DialogTypeDetail.QuitGameDialog))
			return;
		CloseDialog (true, false);
		SmallDialogData sData = new SmallDialogData ();
		sData.typeDetail = DialogTypeDetail.QuitGameDialog;
		sData.title = LM.Text("LABEL_QUIT", TranslationTable.MCSV);
		sData.message = LM.Text ("DIALOG_QUIT", TranslationTable.MCSV);
		sData.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		sData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		sData.isCancelButtonLight = true;
		sData.isConfirmButtonLight = false;
		sData.confirmCallback = GameTools.CreateCallback (Application.Quit);
		_dataQueue.Enqueue (sData);
		ShowDialog();
	}

	/// <summary>
	/// Returns the live download dialog, or null when another dialog or none is live.
	/// </summary>
	public DownloadDialog GetDownloadDialog() {
		if (IsShowingDialog (DialogTypeDetail.DownloadDialog))
			return _currentDialog as DownloadDialog;
		else
			return null;
	}

	/// <summary>
	/// Closes everything instantly, so isShowing is false and the queue holds only this data.
	/// ShowDialog therefore runs before return, and the returned value is the new instance, or null
	/// when the prefab's component is not a DownloadDialog.
	/// </summary>
	public DownloadDialog ShowDownloadDialog(int totalDownload) {
		CloseDialog (true, false);
		DownloadDialogData dlData = new DownloadDialogData ();
		dlData.typeDetail = DialogTypeDetail.DownloadDialog;
		dlData.totalProgress = totalDownload;
		_dataQueue.Enqueue (dlData);
		ShowDialog();
		return (_currentDialog as DownloadDialog);
	}
	public DownloadWithBannerDialog GetDownloadWithBannerDialog() {
		if (IsShowingDialog (DialogTypeDetail.DownloadWithBannerDialog))
			return _currentDialog as DownloadWithBannerDialog;
		else
			return null;
	}

	// with event banner
	public DownloadWithBannerDialog ShowDownloadWithBannerDialog(bool useBanner, int curDownload, int totalDownload) {
		// Replaces any dialog instantly, like ShowDownloadDialog. Before showing, it toggles the
		// first two children of the cached prefab asset itself (child 0 for the banner layout,
		// child 1 without), and the instance copies that state. Both children are set on every
		// call, so nothing carries over between calls, and the prefab must have at least two
		// children.
		CloseDialog (true, false);
		DownloadWithBannerDialogData dlData = new DownloadWithBannerDialogData ();
		dlData.typeDetail = DialogTypeDetail.DownloadWithBannerDialog;
		dlData.totalProgress = totalDownload;
		dlData.useBanner = useBanner;
		_dataQueue.Enqueue (dlData);

		var dialogPerfab = GetPrefabByType(dlData.type);
		if (dialogPerfab != null)
		{
			if (useBanner) {
				dialogPerfab.transform.GetChild (0).gameObject.SetActive (true);
				dialogPerfab.transform.GetChild (1).gameObject.SetActive (false);
			} else {
				dialogPerfab.transform.GetChild (1).gameObject.SetActive (true);
				dialogPerfab.transform.GetChild (0).gameObject.SetActive (false);
			}
		}
		ShowDialog();
		// The progress is applied only when the new dialog is live and of the banner type;
		// otherwise null is returned.
		DownloadWithBannerDialog dddd = GetDownloadWithBannerDialog ();
		if (dddd == null) {
			return null;
		}
		dddd.currentProgress = curDownload;

		return (_currentDialog as DownloadWithBannerDialog);
	}

	// restoring dialog
	public void ShowRestoreDialog(SimpleCallback confirmCallback, SimpleCallback cancelCallback) {
		// Give-up or continue prompt. The cancel button gets a countdown of 10, and a mask tap
		// fires cancel when click-anywhere allows it.
		SmallDialogData rsData = new SmallDialogData ();
		rsData.typeDetail = DialogTypeDetail.RestoreDialog;
		rsData.cancelCountDown = 10;
		rsData.title = LM.Text("LABEL_RESTORE", TranslationTable.MCSV);
		rsData.message = LM.Text ("DIALOG_RESTORE", TranslationTable.MCSV);
		rsData.cancelText = LM.Text("LABEL_GIVEUP", TranslationTable.MCSV);
		rsData.confirmText = LM.Text("LABEL_CONTINUE", TranslationTable.MCSV);
		rsData.cancelCallback = cancelCallback;
		rsData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (rsData);
		ShowDialog();
	}
	/// <summary>
	/// Offers to continue with an existing account, with uid and name formatted into the message,
	/// or to create a new one; Cancel is the new-account path. ShowDialog sets this dialog's mask
	/// sound to the custom trigger.
	/// </summary>
	public void ShowDirectLoginAccountSelectDialog(string uid, string name, int lastLogin,SimpleCallback confirmCallback, SimpleCallback cancelCallback){
		SmallDialogData rsData = new SmallDialogData ();
		rsData.typeDetail = DialogTypeDetail.DirectLoginAccountSelectDialog;
		rsData.cancelCountDown = 10;
		rsData.title = LM.Text("LABEL_SELECT_AC", TranslationTable.MCSV);
		rsData.message = string.Format(LM.Text("DIALOG_ACCOUNT_CONTINUE", TranslationTable.MCSV),uid,name);
		rsData.cancelText = LM.Text("LABEL_NEW_AC", TranslationTable.MCSV);
		rsData.confirmText = LM.Text("LABEL_CONTINUE", TranslationTable.MCSV);
		rsData.cancelCallback = cancelCallback;
		rsData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (rsData);
		ShowDialog ();
	}
		
	/// <summary>
	/// Duplicate-login prompt: content is shown as given, Cancel is labelled Quit and confirm has a
	/// countdown of 5.
	/// </summary>
	public void ShowLoginKickDialog(string content, SimpleCallback confirmCallback, SimpleCallback cancelCallback) {
		SmallDialogData rsData = new SmallDialogData ();
		rsData.typeDetail = DialogTypeDetail.LoginKickDialog;
		rsData.title = LM.Text("LABEL_LOGIN_REPEAT", TranslationTable.MCSV);
		rsData.message = content;
		rsData.cancelText = LM.Text("LABEL_QUIT", TranslationTable.MCSV);
		rsData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		rsData.confirmCountDown = 5;
		rsData.cancelCallback = cancelCallback;
		rsData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (rsData);
		ShowDialog ();
	}

	/// <summary>
	/// One-button notice. If click-anywhere allows it, a mask tap also fires confirmCallback,
	/// because one-button small dialogs treat the tap as confirm.
	/// </summary>
	public void ShowGotKickedDialog(SimpleCallback confirmCallback) {
		SmallDialogData rsData = new SmallDialogData ();
		rsData.typeDetail = DialogTypeDetail.GotKickedDialog;
		rsData.buttonType = DialogButtonType.OneButton;
		rsData.title = LM.Text ("ERROR_WARNING", TranslationTable.MCSV);
		rsData.message = LM.Text ("DIALOG_LOGIN_OTHER_DEV", TranslationTable.MCSV);
		rsData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		rsData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (rsData);
		ShowDialog ();
	}
		
	/// <summary>
	/// One-button reset notice with the critical-error text; confirmCallback is the only way on.
	/// </summary>
	public void ShowGameResetDialog(SimpleCallback confirmCallback) {
		SmallDialogData rsData = new SmallDialogData ();
		rsData.typeDetail = DialogTypeDetail.GameResetDialog;
		rsData.buttonType = DialogButtonType.OneButton;
		rsData.title = LM.Text("LABEL_RESTORE", TranslationTable.MCSV);
		rsData.message = LM.Text ("ERROR_CRITERROR", TranslationTable.MCSV);
		rsData.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		rsData.confirmCallback = confirmCallback;
		_dataQueue.Enqueue (rsData);
		ShowDialog ();
	}

	/// <summary>
	/// Carries no callbacks and has no case in OnMaskButtonClicked, so a mask tap leaves it open.
	/// </summary>
	public void ShowSettingsDialog() {
		SettingsDialogData sData = new SettingsDialogData ();
		sData.typeDetail = DialogTypeDetail.SettingsDialog;
		_dataQueue.Enqueue (sData);
		ShowDialog();
	}

	/// <summary>
	/// Shows the card reveal. For LuckyDrawType.Item draws a live dialog is closed first (animated,
	/// queue kept); because isShowing stays true during that close, the reveal waits in the queue
	/// until OnCloseCompleted shows it.
	/// </summary>
	public void ShowRewardCardDialog(List<Card> cards, bool isLuckyDraw = false, LuckyDrawType type = LuckyDrawType.FriendPoint, SimpleCallback cb=null) {
		isGettingReward = true;
		MarqueeMessage.GetInstance ().Close ();
		RewardCardDialogData rcdData = new RewardCardDialogData ();
		rcdData.typeDetail = DialogTypeDetail.NewCardDialog;
		rcdData.rewardCardList = cards;
		rcdData.confirmCallback = cb;
		rcdData.isLuckyDraw = isLuckyDraw;
		rcdData.drawType = type;
		if (type == LuckyDrawType.Item) {
			CloseDialog ();
		}
		_dataQueue.Enqueue (rcdData);
		ShowDialog ();
	}

	/// <summary>
	/// Special reveal built from ready-made CardButton objects and frames. Unlike
	/// ShowRewardCardDialog it does not raise isGettingReward.
	/// </summary>
	public void ShowNewCardDialogSP(List<CardButton> cards, List<GameObject> backFrames, int monNumber, SimpleCallback confirmCB){
		MarqueeMessage.GetInstance ().Close ();
		NewCardDialogData rcdData = new NewCardDialogData ();
		rcdData.typeDetail = DialogTypeDetail.NewCardDialogSP;
		rcdData.rewardCardList = cards;
		rcdData.backFrameList = backFrames;
		rcdData.confirmCallback = confirmCB;
		rcdData.monNo = monNumber;
		_dataQueue.Enqueue (rcdData);
		ShowDialog();
	}

	/// <summary>
	/// Each reward builder raises isGettingReward and closes the marquee before queueing. This one
	/// creates RewardFriendSlotDialogData under RewardFriendSlotDialog and is used by
	/// ConfirmGetFriendPoint; ShowRewardFriendSlotDialog creates RewardFriendDialogData instead.
	/// </summary>
	public void ShowRewardFriendDialog(string title,string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardFriendSlotDialogData fData = new RewardFriendSlotDialogData ();
		fData.typeDetail = DialogTypeDetail.RewardFriendSlotDialog;
		fData.title = title;
		fData.message = message;
		fData.confirmCallback = callback;
		_dataQueue.Enqueue (fData);
		ShowDialog();
	}
	/// <summary>
	/// Gold reward; ConfirmGetMoney builds the title and message.
	/// </summary>
	public void ShowRewardGoldDialog(string title, string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardGoldDialogData gData = new RewardGoldDialogData ();
		gData.typeDetail = DialogTypeDetail.RewardGoldDialog;
		gData.title = title;
		gData.message = message;
		gData.confirmCallback = callback;
		_dataQueue.Enqueue (gData);
		ShowDialog();
	}
	public void ShowRewardInventoryDialog(string title,string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance ().Close ();
		RewardInventoryDialogData ivData = new RewardInventoryDialogData ();
		ivData.typeDetail = DialogTypeDetail.RewardInventoryDialog;
		ivData.title = title;
		ivData.message = message;
		ivData.confirmCallback = callback;
		_dataQueue.Enqueue (ivData);
		ShowDialog();
	}
	public void ShowRewardStoneDialog(string title,string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardStoneDialogData sData = new RewardStoneDialogData ();
		sData.typeDetail = DialogTypeDetail.RewardStoneDialog;
		sData.title = title;
		sData.message = message;
		sData.confirmCallback = callback;
		_dataQueue.Enqueue (sData);
		ShowDialog();
	}
    /// <summary>
    /// Creates RewardFriendDialogData under RewardFriendDialog; ConfirmAddFriendSlot reaches it
    /// after a slot purchase.
    /// </summary>
    public void ShowRewardFriendSlotDialog(string title, string message, SimpleCallback callback = null) { 
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardFriendDialogData fData = new RewardFriendDialogData ();
        fData.typeDetail = DialogTypeDetail.RewardFriendDialog;
        fData.title = title;
        fData.message = message;
        fData.confirmCallback = callback;
        _dataQueue.Enqueue(fData);
        ShowDialog();
    }
	public void ShowRewardPresentDialog(string title, string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardPresentDialogData pData = new RewardPresentDialogData ();
		pData.typeDetail = DialogTypeDetail.RewardPresentDialog;
		pData.title = title;
		pData.message = message;
		pData.confirmCallback = callback;
		_dataQueue.Enqueue (pData);
		ShowDialog();
	}
	public void ShowRewardStaminaDialog(string title,string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardStaminaDialogData stData = new RewardStaminaDialogData ();
		stData.typeDetail = DialogTypeDetail.RewardStaminaDialog;
		stData.title = title;
		stData.message = message;
		stData.confirmCallback = callback;
		_dataQueue.Enqueue (stData);
		ShowDialog();
	}
	/// <summary>
	/// Reached from ConfirmAddLive2DItem; a mask tap closes it and runs confirmCallback.
	/// </summary>
	public void ShowRewardLive2DDialog(string title,string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardL2DItemDialogData m2dData = new RewardL2DItemDialogData ();
		m2dData.typeDetail = DialogTypeDetail.RewardL2DItemDialog;
		m2dData.title = title;
		m2dData.message = message;
		m2dData.confirmCallback = callback;
		_dataQueue.Enqueue (m2dData);
		ShowDialog();
	}
	/// <summary>
	/// Builds the same data as ShowRewardPresentDialog; ConfirmMultiReward uses it for its combined
	/// list.
	/// </summary>
	public void ShowMultiRewardDialog(string title, string message, SimpleCallback callback=null){
		isGettingReward = true;
		MarqueeMessage.GetInstance().Close();
		RewardPresentDialogData pData = new RewardPresentDialogData ();
		pData.typeDetail = DialogTypeDetail.RewardPresentDialog;
		pData.title = title;
		pData.message = message;
		pData.confirmCallback = callback;
		_dataQueue.Enqueue (pData);
		ShowDialog();
	}
	/// <summary>
	/// Max-level notices close the marquee but do not raise isGettingReward. targetCard is passed
	/// on to the dialog unchanged.
	/// </summary>
	public void ShowCharacterMaxDialog(string title,string message, SimpleCallback callback=null, Card targetCard = null){
		MarqueeMessage.GetInstance().Close();
		CharacterMaxDialogData cmData = new CharacterMaxDialogData ();
		cmData.typeDetail = DialogTypeDetail.CharacterMaxDialog;
		cmData.title = title;
		cmData.message = message;
		cmData.confirmCallback = callback;
		cmData.targetCard = targetCard;
		_dataQueue.Enqueue (cmData);
		ShowDialog();
	}
	/// <summary>
	/// Confirm is labelled Share. CharacterLevelUpDialog has no case in OnMaskButtonClicked, so
	/// only its own buttons move it on.
	/// </summary>
	public void ShowCharacterLevelUpDialog(string title,string message, SimpleCallback callback=null, SimpleCallback cancelCallback=null){
		MarqueeMessage.GetInstance().Close();
		CharacterLevelUpDialogData cmData = new CharacterLevelUpDialogData ();
		cmData.typeDetail = DialogTypeDetail.CharacterLevelUpDialog;
		cmData.title = title;
		cmData.message = message;
		cmData.confirmText = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
		cmData.confirmCallback = callback;
		cmData.cancelCallback = cancelCallback;
		_dataQueue.Enqueue (cmData);
		ShowDialog();
	}
	public void ShowSkillMaxDialog(string title,string message, SimpleCallback callback=null, Card targetCard = null){
		MarqueeMessage.GetInstance().Close();
		SkillMaxDialogData smData = new SkillMaxDialogData ();
		smData.typeDetail = DialogTypeDetail.SkillMaxDialog;
		smData.title = title;
		smData.message = message;
		smData.confirmCallback = callback;
		smData.targetCard = targetCard;
		_dataQueue.Enqueue (smData);
		ShowDialog();
	}
	public void ShowSkillUpDialog(string title,string message, SimpleCallback callback=null){
		MarqueeMessage.GetInstance().Close();
		SkillUpDialogData suData = new SkillUpDialogData ();
		suData.typeDetail = DialogTypeDetail.SkillUpDialog;
		suData.title = title;
		suData.message = message;
		suData.confirmCallback = callback;
		_dataQueue.Enqueue (suData);
		ShowDialog();
	}
    /// <summary>
    /// A mask tap closes this dialog and runs confirmCallback; the mask handler does not use
    /// cancelCallback.
    /// </summary>
    public void ShowStageUnlockDialog(string title, string message, SimpleCallback callback = null, SimpleCallback cancelCallback=null)
    {
        MarqueeMessage.GetInstance().Close();
        StageUnlockDialogData data = new StageUnlockDialogData();
        data.typeDetail = DialogTypeDetail.StageUnlockDialog;
        data.title = title;
        data.message = message;
        data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
        data.confirmCallback = callback;
        data.cancelCallback = cancelCallback;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }
	/// <summary>
	/// Stage and mission completion dialogs have no mask case, so a tap outside leaves them open.
	/// </summary>
	public void ShowStageCompleteDialog(string title, string message, SimpleCallback callback = null, SimpleCallback cancelCallback = null)
	{
		MarqueeMessage.GetInstance().Close();
		StageCompleteDialogData data = new StageCompleteDialogData();
		data.typeDetail = DialogTypeDetail.StageCompleteDialog;
		data.title = title;
		data.message = message;
		data.confirmText = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
		data.confirmCallback = callback;
		data.cancelCallback = cancelCallback;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
	public void ShowMissionCompleteDialog(string title, string message, string message2, SimpleCallback callback = null, SimpleCallback cancelCallback = null)
	{
		MarqueeMessage.GetInstance().Close();
		MissionCompleteDialogData data = new MissionCompleteDialogData();
		data.typeDetail = DialogTypeDetail.MissionCompleteDialog;
		data.title = title;
		data.message = message;
		data.message2 = message2;
		data.confirmText = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
		data.confirmCallback = callback;
		data.cancelCallback = cancelCallback;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

    // friend calling modify
	public void ShowAddFriendSlotDialog(SimpleCallback thisConfirmCallback=null, SimpleCallback confirmCallback=null, SimpleCallback cancelCallback=null) {
		// Friend-slot purchase. Stone and capacity are checked before queueing and again inside
		// the confirm callback, because the values can change while the dialog is open.
		// cancelCallback is what the not-enough-stone dialog runs from either of its buttons.
		if (YPData.userData.stone < YPData.globalSettings.stoneForOneFriend) {
			ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV));
			return;
		}
        // Already at the friend cap: a one-button notice whose OK and tap both run
        // confirmCallback, shown instead of the purchase dialog.
        if (YPData.userData.friendCapacity >= YPData.globalSettings.friendsCapacity) {
            ShowMessageDialog(LM.Text("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV), LM.Text("ERROR_REACH_MAX_FD_SLOT", TranslationTable.MCSV), confirmCallback, confirmCallback, DialogButtonType.OneButton);
            return;
        }
        SmallIconDialogData data = new SmallIconDialogData();
		data.typeDetail = DialogTypeDetail.AddFriendSlotDialog;
		data.icon = "icon_frdupperlimited_full";
		data.title = LM.Text("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV);
		data.message = LM.Text("DIALOG_SHOP_FD_CONFIRM", TranslationTable.MCSV);
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
        data.confirmCallback = GameTools.CreateCallback(() =>
        {
			if (YPData.userData.stone < YPData.globalSettings.stoneForOneFriend) {
				ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV));
				return;
			}
			// Refuses when the 5 slots of one purchase would pass the cap. For example, capacity
			// 48 with a cap of 50 gives 53 > 50, so the max notice appears even though the earlier
			// check (48 < 50) passed.
			if (YPData.userData.friendCapacity + 5 > YPData.globalSettings.friendsCapacity) {
				ShowMessageDialog (LM.Text ("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV), 
					LM.Text ("ERROR_REACH_MAX_FD_SLOT", TranslationTable.MCSV), 
					confirmCallback, confirmCallback, DialogButtonType.OneButton);
				return;
			}
            isGettingReward = true;
			if (thisConfirmCallback != null)
				thisConfirmCallback.SendCallback ();
			// Input is blocked for the request, and confirmCallback is replaced with a wrapper
			// that runs the caller's callback and then disables the blocker. The handlers below
			// capture the variable, so both see the wrapper, and the blocker stays on until that
			// wrapper runs.
			BlockerToggle (true);
			confirmCallback = CreateBlockerCallback (false, confirmCallback);
			// Success applies the returned user data and refreshes the menu before
			// ConfirmAddFriendSlot builds its text, so the new friendCapacity appears in the
			// reward message.
			API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserDiamondExtendFriend, new Dictionary<string, object>(), delegate(ReturnJSONData.UserSyncData rtnData) {
				APIReturnProcessHelper.UserDetailData(rtnData.user);
				MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
				ConfirmAddFriendSlot(confirmCallback);
				AnalyticsManager.DiamondUseEventLog(1, AnalyticEvent.DiamondUseEvent.ExtendFrd);
			}, delegate(ReturnJSONData.BaseData rtnData) {
				// --------- error not enough star and friend limited ------- // 
				CloseDialog (true, false);
				// Error path: the dialog and queue are cleared instantly. Subcodes 6 and 1 get
				// their own dialogs, which receive the wrapper, and return true; any other error,
				// including a null rtnData, runs the wrapper at once and returns false.
				if (rtnData != null && rtnData.errorDetail.subcode == 6) {
					ShowNotEnoughTimeStoneDialog (confirmCallback, LM.Text ("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV));
				} else if (rtnData != null && rtnData.errorDetail.subcode == 1) { // Friend full
					ShowMessageDialog (LM.Text ("ERROR_REACH_MAX_FD", TranslationTable.MCSV), LM.Text ("ERROR_REACH_MAX_FD", TranslationTable.MCSV), confirmCallback, confirmCallback, DialogButtonType.OneButton);
				} else {
					if (confirmCallback != null)
						confirmCallback.SendCallback ();
					return false;
				}
				return true;
			});
        });
        data.cancelCallback = cancelCallback;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }

	/// <summary>
	/// The amount line shows friendCapacity as it is at call time, so this is called only after the
	/// user data has been updated.
	/// </summary>
	public void ConfirmAddFriendSlot(SimpleCallback callback=null) {
		MarqueeMessage.GetInstance().Close();
        ShowRewardFriendSlotDialog(LM.Text("LABEL_PLUSFRIENDSLOT", TranslationTable.MCSV), LM.Text("LABEL_PLUSFRIENDSLOT_SUCCESS",TranslationTable.MCSV)+"\n"+string.Format(LM.Text("LABEL_PLUSFRIENDSLOT_AMOUNT", TranslationTable.MCSV), YPData.userData.friendCapacity), callback);
    }
    
	/// <summary>
	/// Inventory purchase with two options: function1 buys qty 1 and function2 qty 10, and each
	/// unit of qty adds 5 slots. Stone and capacity are checked here and again at tap time inside
	/// action.
	/// </summary>
	public void ShowAddInventorySlotDialog(SimpleCallback thisConfirmCallback=null, SimpleCallback confirmCallback=null, SimpleCallback cancelCallback=null) {
		MarqueeMessage.GetInstance ().Close ();
		if (YPData.userData.stone < YPData.globalSettings.stoneForFiveInventroy) {
			ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV));
			return;
        }
		if (YPData.userData.maxInventorySize >= YPData.globalSettings.inventoryCapacity) {
			ShowMessageDialog (LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV), 
				LM.Text ("ERROR_REACH_MAX_INVENTORY", TranslationTable.MCSV), 
				confirmCallback, confirmCallback, DialogButtonType.OneButton);
			return;
		}
		ThreeButtonDialogData data = new ThreeButtonDialogData();
		data.typeDetail = DialogTypeDetail.AddInventorySlotDialog;
		data.title = LM.Text("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV);
		data.iconName = "icon_backpack_full";
		// The message lists both offers, formatting the same key once with "1","5" and once with
		// "10","50".
		data.message = string.Format(LM.Text("DIALOG_SHOP_INVENTORY_CONFIRM", TranslationTable.MCSV), "1", "5") + "\n" + string.Format(LM.Text("DIALOG_SHOP_INVENTORY_CONFIRM", TranslationTable.MCSV), "10", "50");
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		data.function1Text = LM.Text ("LABEL_INVENTORY_5", TranslationTable.MCSV);
		data.function2Text = LM.Text ("LABEL_INVENTORY_50", TranslationTable.MCSV);
		data.isFunction1ButtonLight = true;
		data.isFunction2ButtonLight = true;

		// Shared body for both buttons; CallbackData binds qty to 1 or 10 when the button
		// callbacks are built below.
		Action<int> action = delegate(int qty) {
			// check stone
			if (YPData.userData.stone < YPData.globalSettings.stoneForFiveInventroy) {
				ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV));
				return;
			}
			// check max size is max
			if (YPData.userData.maxInventorySize >= YPData.globalSettings.inventoryCapacity) {
				ShowMessageDialog (LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV), 
					LM.Text ("ERROR_REACH_MAX_INVENTORY", TranslationTable.MCSV), 
					confirmCallback, confirmCallback, DialogButtonType.OneButton);
				return;
			}
			// When the purchase would pass the cap, a notice is shown whose OK and tap both reopen
			// this dialog with the same callbacks. For example, size 190 with cap 200 and qty 10
			// gives 190 + 50 = 240 > 200, while qty 1 gives 195 and goes ahead.
			if (YPData.userData.maxInventorySize + qty * 5 > YPData.globalSettings.inventoryCapacity) {
				SimpleCallback scb = new SimpleCallback (() => {
					GetInstance ().ShowAddInventorySlotDialog (thisConfirmCallback, confirmCallback, cancelCallback);
				});
				ShowMessageDialog (LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV), 
					LM.Text ("ERROR_REACH_MAX_INVENTORY", TranslationTable.MCSV), 
					scb, scb, DialogButtonType.OneButton);
				return;
			}
			isGettingReward = true;
			if (thisConfirmCallback != null)
				thisConfirmCallback.SendCallback ();
			// Same blocker and wrapper pattern as the friend-slot flow. qty is sent as the request
			// parameter, and qty*5 is reported to ConfirmAddInventorySlot.
			BlockerToggle (true);
			confirmCallback = CreateBlockerCallback (false, confirmCallback);
			Dictionary<string, object> somedata = new Dictionary<string, object>();
			somedata.Add ("qty", qty);
			API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserDiamondExtendInventory, somedata, delegate(ReturnJSONData.UserSyncData rtnData) {
				APIReturnProcessHelper.UserDetailData(rtnData.user);
				MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
				ConfirmAddInventorySlot(confirmCallback, qty*5);
				AnalyticsManager.DiamondUseEventLog(qty, AnalyticEvent.DiamondUseEvent.ExtendInventory);
			}, delegate(ReturnJSONData.BaseData rtnData) {
				// --------- error not enough star and inventory limited ------- // 
				CloseDialog (true, false);
				// Subcodes 2 and 3 open the not-enough-stone and max-inventory dialogs and return
				// true; other errors run the wrapper and return false.
				if (rtnData != null && rtnData.errorDetail.subcode == 2) {
					ShowNotEnoughTimeStoneDialog (confirmCallback, LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV));
				} else if (rtnData != null && rtnData.errorDetail.subcode == 3) {
					ShowMessageDialog (LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV), 
						LM.Text ("ERROR_REACH_MAX_INVENTORY", TranslationTable.MCSV), 
						confirmCallback, confirmCallback, DialogButtonType.OneButton);
				} else {
					if (confirmCallback != null)
						confirmCallback.SendCallback ();
					return false;
				}
				return true;
			});
		};
        // function2 is wired to the ten-unit purchase only when the user holds at least ten times
        // stoneForFiveInventroy; otherwise it opens the not-enough-stone dialog directly. For
        // example, with that price at 5 and 40 stones, function1 buys and function2 reports the
        // shortage.
        data.function1Callback = new SimpleCallback(new CallbackData<int>(action, 1));
		if(YPData.userData.stone < YPData.globalSettings.stoneForFiveInventroy*10){
			data.function2Callback = GameTools.CreateCallback(() =>
				{
					ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV));
				});
		}else{
			data.function2Callback = new SimpleCallback(new CallbackData<int>(action, 10));
		}
		data.cancelCallback = cancelCallback;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

	/// <summary>
	/// number is the count of slots added; the message follows it with the new maxInventorySize.
	/// </summary>
	public void ConfirmAddInventorySlot(SimpleCallback callback=null, int number = 0) {
		ShowRewardInventoryDialog(LM.Text("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV), string.Format(LM.Text("LABEL_INVENTORYADD_SUCCESS", TranslationTable.MCSV), number)+"\n"+string.Format(LM.Text("LABEL_INVENTORYADD_AMOUNT", TranslationTable.MCSV), YPData.userData.maxInventorySize), callback);
	}

	/// <summary>
	/// The amount gained and the current gold total both go through PublicString.ToCommaString; the
	/// total is read at call time, after the server update.
	/// </summary>
	public void ConfirmGetMoney(int value, SimpleCallback callback=null){
		ShowRewardGoldDialog (LM.Text ("LABEL_COIN_REWARD", TranslationTable.MCSV), string.Format(LM.Text("DIALOG_REWARD_COIN", TranslationTable.MCSV), PublicString.ToCommaString(value), PublicString.ToCommaString(YPData.userData.gold)), callback);
	}
	public void ConfirmGetMagicStone(int value, SimpleCallback callback=null){
		ShowRewardStoneDialog (LM.Text("LABEL_STONE_REWARD", TranslationTable.MCSV), string.Format(LM.Text("DIALOG_REWARD_STONE", TranslationTable.MCSV), PublicString.ToCommaString(value), PublicString.ToCommaString(YPData.userData.stone)), callback);
	}
	/// <summary>
	/// Passes LuckyDrawType.Diamond, so ShowRewardCardDialog does not close the live dialog first.
	/// </summary>
	public void ConfirmGetCard(List<Card> cards, SimpleCallback callback=null){
		ShowRewardCardDialog(cards,false,LuckyDrawType.Diamond,callback);
	}
	public void ConfirmGetFriendPoint(int value, SimpleCallback callback=null){
		ShowRewardFriendDialog (LM.Text("LABEL_FDPOINT_REWARD", TranslationTable.MCSV), string.Format(LM.Text("DIALOG_REWARD_FDPT", TranslationTable.MCSV), PublicString.ToCommaString(value), PublicString.ToCommaString(YPData.userData.friendPoint)), callback);
	}

	/// <summary>
	/// The item name comes from the LABEL_ITEM_ key with itemID appended; value is the count.
	/// </summary>
	public void ConfirmAddLive2DItem(int itemID, int value, SimpleCallback callback=null){
		ShowRewardLive2DDialog (LM.Text("LABEL_ITEM_REWARD", TranslationTable.MCSV), string.Format(LM.Text("DIALOG_REWARD_ITEM", TranslationTable.MCSV), value, LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV)), callback);
	}

	/// <summary>
	/// Builds one multi-line message from reward entries keyed by reward kind and shows it as a
	/// present dialog. Keys without a case are skipped, and an empty dictionary still shows the
	/// dialog with an empty body.
	/// </summary>
	public void ConfirmMultiReward (Dictionary<int,string> rewardDataDict,SimpleCallback callback=null)
	{
		string dialogContent = string.Empty;
		foreach (int key in MHExtension.KeyToList(rewardDataDict)) {
			switch (key) {
			case 1:
				dialogContent += string.Format (LM.Text ("LABEL_TIMESTONES_SHOP", TranslationTable.MCSV), rewardDataDict [1]) + "\n";
				break;
			case 2:
				dialogContent += rewardDataDict [2] + " " + LM.Text ("LABEL_COIN", TranslationTable.MCSV) + "\n";
				break;
			case 3: // card
				// Card entries keep only the part before '#', split on commas, and add one monster
				// name per id; for example "101,102#x" adds the names for 101 and 102.
				string[] cards = rewardDataDict [3].Split ('#') [0].Split (',');
				for (int j = 0; j < cards.Length; j++) {
					dialogContent += LM.Text ("MonsterName_" + cards [j], TranslationTable.MCSV) + "\n";
				}
				break;
			case 6: // fp
				dialogContent += LM.Text ("LABEL_ACC_FRIENDPOINT", TranslationTable.MCSV) + " " + rewardDataDict [6] + "\n";
				break;
			case 7: // additional inventory 
				// ObjectParser.IntParse turns the stored string into the count of slots for the
				// message.
				dialogContent += string.Format (LM.Text ("LABEL_INVENTORYADD_SUCCESS", TranslationTable.MCSV), ObjectParser.IntParse(rewardDataDict [7])) + "\n";
				break;
			case 8: // additional fd 
				dialogContent += string.Format (LM.Text ("LABEL_PLUSFRIENDSLOT_SUCCESS2", TranslationTable.MCSV), ObjectParser.IntParse(rewardDataDict [8])) + "\n";
				break;
			case 10: // item reward
				// Item entries are comma-separated "id@count" pairs, and each one must contain
				// '@'; for example "5@2" formats count 2 with the name of item 5.
				string[] items = rewardDataDict [10].Split (',');
				for (int j = 0; j < items.Length; j++) {
					dialogContent += string.Format (LM.Text ("DIALOG_REWARD_ITEM", TranslationTable.MCSV), items [j].Split('@')[1], LM.Text ("LABEL_ITEM_" + items[j].Split('@')[0], TranslationTable.MCSV)) + "\n";
				}
				break;
			}
		}
		ShowMultiRewardDialog(LM.Text("LABEL_MULTI_REWARD",TranslationTable.MCSV), dialogContent, callback);
	}

	/// <summary>
	/// Reward confirmation for shop and mission rewards. The confirm callback first refuses a full
	/// stamina bar or an overloaded inventory, then claims the reward through the mission endpoint
	/// when missionRewardId is non-zero, or through the user-reward endpoint otherwise. After the
	/// callback is built, the title, icon and buttons are chosen from the reward's completion and
	/// claim state.
	/// </summary>
	public void ShowGetRewardDialog(OptionData rewardOptionData, string spriteName, string rewardDes, SimpleCallback thisConfirmCallback, Action<ReturnJSONData.RewardClaimData, OptionData, SimpleCallback> confirmCallback, SimpleCallback cancelCallback) {
		RewardData rewardData = rewardOptionData.rewardData;
        SmallIconDialogData data = new SmallIconDialogData();
		data.typeDetail = DialogTypeDetail.GetRewardDialog;
		data.icon = spriteName;
		data.message = rewardDes;
		data.rewardName = rewardData.rewardName;
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(() =>
		{
			// The shop block is turned on at tap time; only the early-exit branches below turn it
			// off, and nothing in the claim paths does.
			MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(true);
			if (YPData.userData.stamina >= YPData.userData.maxStamina && rewardData.rewardType == RewardType.Stamina) {
				ShowMessageDialog(LM.Text("LABEL_RECOVERSTAMINA", TranslationTable.MCSV), LM.Text("LABEL_STAMINA_FULL", TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
				MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
				return;
			}
			// Card rewards, and summon, series and multiple-type rewards below, are refused while
			// the inventory is overloaded and open the bag-full dialog instead.
			if (rewardData.rewardType == RewardType.Card && YPData.userData.isInventoryOverload) {
					ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(23); }));
					MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
					return;
			}
			if (rewardData.rewardType == RewardType.Summon ||
				rewardData.rewardType == RewardType.Series ||
				rewardData.rewardType == RewardType.MultipleType) {
				if (YPData.userData.isInventoryOverload) {
					ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => {
						MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1);
					}), GameTools.CreateCallback (() => {
						MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (23);
					}));
					MenuSceneSingleton<ShopController>.GetInstance ().block.gameObject.SetActive (false);
					return;
				}
			}

			// The blocker goes on before the request. tmpscb, which only turns it off, is handed
			// to confirmCallback, so the caller decides when it is released; no error handler is
			// passed.
			if (rewardData.missionRewardId != 0) {
				BlockerToggle (true);
				SimpleCallback tmpscb = CreateBlockerCallback (false);
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("missionRewardId", rewardData.missionRewardId);
				API.Request<ReturnJSONData.RewardClaimData>(APIEntry.apiUserMissionRewardClaim, parameters, delegate(ReturnJSONData.RewardClaimData rtnData) {
					APIReturnProcessHelper.UserExtendData(rtnData.user);
					if (thisConfirmCallback != null) {
						thisConfirmCallback.SendCallback();
					}
					if (confirmCallback != null) {
						confirmCallback(rtnData, rewardOptionData, tmpscb);
					}
				}, null);
			} else {
				BlockerToggle (true);
				SimpleCallback tmpscb = CreateBlockerCallback (false);
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("userRewardId", rewardData.rewardId);
				API.Request<ReturnJSONData.RewardClaimData>(APIEntry.apiUserRewardClaim, parameters, delegate(ReturnJSONData.RewardClaimData rtnData) {
					APIReturnProcessHelper.UserExtendData(rtnData.user);
					if (thisConfirmCallback != null) {
						thisConfirmCallback.SendCallback();
					}
					if (confirmCallback != null) {
						confirmCallback(rtnData, rewardOptionData, tmpscb);
					}
				}, null);
			}
		});
		data.cancelCallback = cancelCallback;
		// Uncompleted mission reward: a red title and a single button wired to the cancel
		// callback, so OK only cancels.
		if (rewardData.isCompleted == false && rewardData.category == RewardCategory.MissionReward) {
			data.title = "[FF0000FF]" + LM.Text("LABEL_NOT_COMPLETE", TranslationTable.MCSV) + "[-]";
			data.confirmCallback = data.cancelCallback;
			data.buttonType = DialogButtonType.OneButton;
		}
		else if (rewardData.isCompleted == true && rewardData.isClaimed == true && rewardData.category == RewardCategory.MissionReward) {
			// Completed and already claimed mission: a gold Complete title, no icon and a single
			// button wired to cancel.
			data.title = LM.Text("LABEL_REWARD_CONFIRM", TranslationTable.MCSV);
			data.title = "[D2B439FF]" + LM.Text("LABEL_COMPLETE", TranslationTable.MCSV) + "[-]";
			data.icon = string.Empty;
			data.confirmCallback = data.cancelCallback;
			data.buttonType = DialogButtonType.OneButton;
		}
		else {
			// Every other case uses the confirm title; an already-claimed reward switches to the
			// same Complete state as above.
			data.title = LM.Text("LABEL_REWARD_CONFIRM", TranslationTable.MCSV);
			if (rewardData.isClaimed == true) {
				data.title = "[D2B439FF]" + LM.Text("LABEL_COMPLETE", TranslationTable.MCSV) + "[-]";
				data.icon = string.Empty;
				data.confirmCallback = data.cancelCallback;
				data.buttonType = DialogButtonType.OneButton;
			}
		}
		data.cancelCallback = cancelCallback;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
    /// <summary>
    /// Stamina refill paid in stones. A full bar shows the already-full notice instead. The message
    /// formats current stamina and current plus maxStamina, so 12 with a max of 60 shows 12 and 72;
    /// isStage only swaps the title for the not-enough-stamina text.
    /// </summary>
    public void ShowRestoreStaminaDialog(SimpleCallback thisConfirmCallback=null, SimpleCallback confirmCallback=null, SimpleCallback cancelCallback=null, bool isStage=false) {
		if (YPData.userData.stamina >= YPData.userData.maxStamina) {
			ConfirmRestoreStamina (true, cancelCallback);
			return;
		}
		if (YPData.userData.stone < YPData.globalSettings.stoneForStaminaRestore) {
			ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_RECOVERSTAMINA", TranslationTable.MCSV));
			return;
		}

		SmallIconDialogData data = new SmallIconDialogData();
		data.typeDetail = DialogTypeDetail.RestoreStaminaDialog;
		data.icon = "icon_stamina_full";
		data.message = string.Format(LM.Text("DIALOG_RECOVER_STAMINA_CONFIRM", TranslationTable.MCSV), YPData.userData.stamina, (YPData.userData.stamina + YPData.userData.maxStamina));
		if(isStage)
			data.title = LM.Text ("ERROR_NT_ENOUGH_STAMINA", TranslationTable.MCSV);
		else
			data.title = LM.Text("LABEL_RECOVERSTAMINA", TranslationTable.MCSV);
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(() =>
        {
			if (thisConfirmCallback != null)
				thisConfirmCallback.SendCallback ();
			if (YPData.userData.stone < YPData.globalSettings.stoneForStaminaRestore) {
				ShowNotEnoughTimeStoneDialog (cancelCallback, LM.Text ("LABEL_RECOVERSTAMINA", TranslationTable.MCSV));
				return;
			}
			if (thisConfirmCallback != null)
				thisConfirmCallback.SendCallback ();
			BlockerToggle (true);
			// Same blocker and wrapper pattern as the slot purchases; the wrapper releases the
			// blocker after the caller's callback.
			confirmCallback = CreateBlockerCallback (false, confirmCallback);
			// Success applies the user data, runs APIDummy.RestoreStamina with the wrapper, then
			// refreshes the menu.
			API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserDiamondRestoreStamina, new Dictionary<string, object>(), delegate(ReturnJSONData.UserSyncData rtnData) {
				APIReturnProcessHelper.UserDetailData(rtnData.user);
				APIDummy.RestoreStamina(true, null, null, confirmCallback);
				MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
				AnalyticsManager.DiamondUseEventLog(1, AnalyticEvent.DiamondUseEvent.RestoreStamina);
			}, delegate(ReturnJSONData.BaseData rtnData) {
				// --------- error not enough star and non full stamina ------- // 
				CloseDialog (true, false);
				// Subcode 4 opens the not-enough-stone dialog and subcode 5 the stamina-full
				// notice, both returning true; other errors run the wrapper and return false.
				if (rtnData != null && rtnData.errorDetail.subcode == 4) {
					ShowNotEnoughTimeStoneDialog (confirmCallback, LM.Text ("LABEL_RECOVERSTAMINA", TranslationTable.MCSV));
				} else if (rtnData != null && rtnData.errorDetail.subcode == 5) {
					ConfirmRestoreStamina (true, confirmCallback);
				} else {
					if (confirmCallback != null)
						confirmCallback.SendCallback ();
					return false;
				}
				return true;
			});
        });
        data.cancelCallback = cancelCallback;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }
	/// <summary>
	/// isStaminaFull picks the branch. False shows the reward-style stamina dialog with the current
	/// stamina; true queues a one-button "full" notice and writes a log entry.
	/// </summary>
	public void ConfirmRestoreStamina(bool isStaminaFull, SimpleCallback callback){
		if (!isStaminaFull) {
			ShowRewardStaminaDialog (LM.Text ("LABEL_RECOVERSTAMINA", TranslationTable.MCSV), LM.Text ("LABEL_STAMAIN_ALREADY_FULL", TranslationTable.MCSV) + "\n" + string.Format (LM.Text ("DIALOG_NOW_OWN_STAMINA", TranslationTable.MCSV), YPData.userData.stamina), callback);
		} else {
			SmallDialogData data = new SmallDialogData();
			data.typeDetail = DialogTypeDetail.ConfirmRestoreStaminaDialog;
			data.buttonType = DialogButtonType.OneButton;
			data.title = LM.Text("LABEL_RECOVERSTAMINA", TranslationTable.MCSV);
			data.message = LM.Text("LABEL_STAMINA_FULL", TranslationTable.MCSV);
			data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
			data.confirmCallback = callback;
			_dataQueue.Enqueue(data);
			ShowDialog();
			Watchdog.Log ("Restored Stamina");
		}
	}

    /// <summary>
    /// Two-button purchase confirmation. No cancel callback is set, so a mask tap that passes the
    /// click-anywhere checks only closes.
    /// </summary>
    public void ConfirmPurchaseDiamond(int diamondCount, SimpleCallback confirmCallback)
    {
        SmallDialogData data = new SmallDialogData();
        data.typeDetail = DialogTypeDetail.ConfirmPurchaseDiamondDialog;
        data.buttonType = DialogButtonType.TwoButtons;
        data.title = LM.Text("LABEL_BUY_STONE", TranslationTable.MCSV);
        data.message = string.Format(LM.Text("DIALOG_PURCHASE_STONE_CONFIRM", TranslationTable.MCSV), diamondCount.ToString());
        data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
        data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
        data.confirmCallback = confirmCallback;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }
	/// <summary>
	/// Only writes a debug log line; no dialog is queued.
	/// </summary>
	public void ConfirmAddFriend(){
		Debug.Log ("ConfirmAddFriend");
	}
	/// <summary>
	/// Only writes a debug log line; amount is not read.
	/// </summary>
	public void ShowMagicStoneDialog(int amount){
		Debug.Log ("ShowMagicStoneDialog");
	}
	/// <summary>
	/// One-button retry notice under RetryNetworkDialog. The Action is wrapped by
	/// GameTools.CreateCallback, and a mask tap leaves the dialog open.
	/// </summary>
	public void ShowRetryDownload(System.Action callback)
	{
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.RetryNetworkDialog;
		data.buttonType = DialogButtonType.OneButton;
		data.title = LM.Text("LABEL_WRITE_ERROR", TranslationTable.MCSV);
		data.message = LM.Text ("ERROR_NOCOST", TranslationTable.MCSV);
		data.confirmText = LM.Text("LABEL_RETRY", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(callback);
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

	/// <summary>
	/// errMsg picks the message: an exact match with "NetworkReachability.NotReachable" (CompareTo
	/// returns 0) gets the server-error text, and anything else gets the generic network error.
	/// errMsg must not be null, and waitTime becomes the retry button's countdown.
	/// </summary>
	public void ShowRetryNetwork(System.Action callback, string errMsg, int waitTime) {
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.RetryNetworkDialog;
		data.buttonType = DialogButtonType.OneButton;
		data.title = LM.Text("ERROR_NETWORKERROR", TranslationTable.MCSV);
		if (errMsg.CompareTo ("NetworkReachability.NotReachable") == 0) {
			data.message = LM.Text ("ERROR_SERVERERROR", TranslationTable.MCSV);
		} else {
			data.message = LM.Text("ERROR_NETWORKERROR", TranslationTable.MCSV);
		}
		data.confirmCountDown = waitTime;
		data.confirmText = LM.Text("LABEL_RETRY", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(callback);
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
	/// <summary>
	/// A null title or buttonText falls back to the localised default, while an empty string is
	/// kept as given. keepShowingDialog and butKeepBut are copied into the data unchanged.
	/// </summary>
	public void ShowNetworkMaintance(System.Action callback, string title, string msg, int delay, string buttonText, bool keepShowingDialog, bool butKeepBut, bool msgAlignLeft) {
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.RetryNetworkDialog;
		data.buttonType = DialogButtonType.OneButton;
		data.confirmCountDown = delay;
		if (title == null) {
			data.title = LM.Text ("ERROR_NETWORKERROR", TranslationTable.MCSV);
		} else {
			data.title = title;
		}
		data.message = msg;
		data.messageAlignLeft = msgAlignLeft;
		if (buttonText == null) {
			data.confirmText = LM.Text ("LABEL_RETRY", TranslationTable.MCSV);
		} else {
			data.confirmText = buttonText;
		}
		data.confirmCallback = GameTools.CreateCallback(callback);
		data.keepShowingDialog = keepShowingDialog;
		data.confirmKeepButton = butKeepBut;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
	/// <summary>
	/// Two-button form. The first button gets the countdown and callback, and the second button's
	/// label defaults to LABEL_GO_URL; the per-button keep flags are copied into the data.
	/// </summary>
	public void ShowNetworkMaintance2(System.Action callback, System.Action callback2, string title, string msg, int delay, string buttonText, string buttonText2, bool keepShowingDialog,bool butKeepShowingDialog,bool butKeepShowingDialog2, bool butKeepBut, bool butKeepBut2, bool msgAlignLeft) {
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.RetryNetworkDialog;
		data.buttonType = DialogButtonType.TwoButtons;
		data.confirmCountDown = delay;
		if (title == null) {
			data.title = LM.Text ("ERROR_NETWORKERROR", TranslationTable.MCSV);
		} else {
			data.title = title;
		}
		data.message = msg;
		data.messageAlignLeft = msgAlignLeft;
		if (buttonText == null) {
			data.confirmText = LM.Text ("LABEL_RETRY", TranslationTable.MCSV);
		} else {
			data.confirmText = buttonText;
		}
		data.confirmCallback = GameTools.CreateCallback(callback);
		data.confirmKeepShowingDialog = butKeepShowingDialog;
		data.confirmKeepButton = butKeepBut;
		if (buttonText2 == null) {
			data.cancelText = LM.Text ("LABEL_GO_URL", TranslationTable.MCSV);
		} else {
			data.cancelText = buttonText2;
		}
		data.cancelCallback = GameTools.CreateCallback(callback2);
		data.cancelKeepShowingDialog = butKeepShowingDialog2;
		data.cancelKeepButton = butKeepBut2;
		data.keepShowingDialog = keepShowingDialog;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
	/// <summary>
	/// CallbackData binds data.inputContent as it is now, which is defaultContent, and the callback
	/// receives that bound string.
	/// </summary>
	public void ShowInputDialog(string description, string defaultContent, Action<string> callback) {
		SmallInputDialogData data = new SmallInputDialogData();
		data.typeDetail = DialogTypeDetail.InputDialog;
		data.buttonType = DialogButtonType.OneButton;
		data.message = description;
		data.inputContent = defaultContent;
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = new SimpleCallback(new CallbackData<string>(callback, data.inputContent));
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

	/// <summary>
	/// Adds a Cancel button wired to CloseDialog; a mask tap on an InputDialog also closes it and
	/// runs that cancel callback.
	/// </summary>
	public void ShowInputDialogTwoButtons(string title, string description, string defaultContent, Action<string> callback)
	{
		SmallInputDialogData data = new SmallInputDialogData();
		data.typeDetail = DialogTypeDetail.InputDialog;
		data.buttonType = DialogButtonType.TwoButtons;
		data.title = title;
		data.message = description;
		data.inputContent = defaultContent;
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = new SimpleCallback(new CallbackData<string>(callback, data.inputContent));
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		data.cancelCallback = GameTools.CreateCallback(CloseDialog);
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

	/// <summary>
	/// Stone-draw confirmation. Two dialogs are prepared: data, a three-button single or eleven
	/// draw, and data2, a two-button single draw. data is queued when stone is at least quantity*10
	/// and data2 otherwise, so with quantity 5, 60 stones shows data and 30 shows data2. quantity
	/// only prices the draws; the requests send 1 or 10.
	/// </summary>
	public void ConfirmDrawMagicCardDialog(int machine = 0, int drawGroup = 0, int quantity = 5)
	{
		ThreeButtonDialogData data = new ThreeButtonDialogData();
		data.typeDetail = DialogTypeDetail.ConfirmFriendDrawCardDialog;
		data.title = LM.Text("LABEL_TIMESUMMON", TranslationTable.MCSV);
		data.message = string.Format(LM.Text("DIALOG_TIMEDRAW_INFO", TranslationTable.MCSV), YPData.userData.stone) + "\n" + LM.Text ("DIALOG_SUMMON_CONFIRM", TranslationTable.MCSV);
        data.function1Text = LM.Text("LABEL_1DRAW", TranslationTable.MCSV);
		data.function2Text = LM.Text("LABEL_11DRAW", TranslationTable.MCSV);
		data.cancelText = LM.Text ("LABEL_CANCEL", TranslationTable.MCSV);

		SmallDialogData data2 = new SmallDialogData();
		data2.typeDetail = DialogTypeDetail.ConfirmDrawMagicCardDialog;
		data2.buttonType = DialogButtonType.TwoButtons;
		data2.title = LM.Text("LABEL_TIMESUMMON", TranslationTable.MCSV);
		data2.message = string.Format(LM.Text("DIALOG_TIMEDRAW_INFO", TranslationTable.MCSV), YPData.userData.stone)
						+"\n"+LM.Text ("DIALOG_SUMMON_CONFIRM", TranslationTable.MCSV);
		data2.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data2.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);

		// Below the price of one draw, and only when the user has drawn with stones before, a
		// notice is shown instead; a user with no earlier stone draws skips this check.
		if (YPData.userData.stone < quantity && YPData.userData.totalDiamondDrawCard > 0) {
			GetInstance().ShowMessageDialog(LM.Text("LABEL_TIMESUMMON", TranslationTable.MCSV), LM.Text("ERROR_NOT_ENOUGH_MAGICSTONE2", TranslationTable.MCSV), GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(14);
				}));
			return;
		}
		// With an overloaded inventory, every draw button opens the bag-full dialog instead of
		// calling the server.
		if (YPData.userData.isInventoryOverload) {
			data2.confirmCallback = GameTools.CreateCallback(() =>
			{
				GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26); }));
			});
			data.function1Callback = GameTools.CreateCallback(() => {
				GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => {
					MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1); }), GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
				}));
			});

			data.function2Callback = GameTools.CreateCallback(() => {
				GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1); }), GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26); }));
			});
		} else {
			// Single draw: it shows the loading dialog (which also blocks back), disables the draw
			// button and moves the tutorial mask outside before the silent request.
			data2.confirmCallback = GameTools.CreateCallback(() =>
			{
				ShowLoadingDialog ();
				MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (false);
				if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
					TutorialMask tm = MenuSceneSingleton<MenuController>.GetInstance ().tutorialHolder.GetComponent<TutorialMask> ();
					tm.SetOutside ();
				}
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("machine", machine);
				parameters.Add("drawGroup", drawGroup);
				parameters.Add("quantity", 1);
				API.Request<ReturnJSONData.DrawCardData>(APIEntry.apiUserDiamondDraw, parameters, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.DrawCardData rtnData) {
					if(MenuSceneSingleton<MenuController>.GetInstance() != null) {
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
					}
					// Only the first returned card is used, and Dictionary.Add throws if its
					// cardId is already in cardDic.
					Card _card = new Card(rtnData.newCards[0]);
					YPData.userData.newCardList.Add(_card.cardId);
					YPData.userData.SaveNewCardList();
					YPData.userData.cardDic.Add(_card.cardId, _card);
					YPData.userData.totalDiamondDrawCard++;
					APIReturnProcessHelper.UserExtendData(rtnData.user);
					MenuSceneSingleton<ShopController>.GetInstance ().OnDrawCardServerCallFinish (new Card[]{ _card }, LuckyDrawType.Diamond);
					AnalyticsManager.DiamondUseEventLog (5, AnalyticEvent.DiamondUseEvent.LuckyDraw);
					AnalyticsManager.LuckydrawDiamondLog (rtnData);
				}, delegate(ReturnJSONData.BaseData rtnData) {
					// On error, CloseDialog closes the loading dialog and the draw button is
					// enabled again. Subcodes 1 and 2 open their dialogs and return true; anything
					// else returns false.
					CloseDialog ();
					MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (true);
					if (rtnData != null) {// not enough stone, stone invalid
						if (rtnData.errorDetail.subcode == 1) {
							ShowNotEnoughTimeStoneDialog (null, string.Empty);
							return true;
						} else if (rtnData.errorDetail.subcode == 2) {
							GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => {
								MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1);
							}), GameTools.CreateCallback (() => {
								MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
							}));
							return true;
						}
					}
					return false;
				}, true, true, true);
			});
			// function1 is the same single draw, but it copies every returned card into cardDic
			// and the new-card list.
			data.function1Callback = GameTools.CreateCallback(() =>
				{
					ShowLoadingDialog ();
					MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (false);
					if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
						TutorialMask tm = MenuSceneSingleton<MenuController>.GetInstance ().tutorialHolder.GetComponent<TutorialMask> ();
						tm.SetOutside ();
					}
					Dictionary<string, object> parameters = new Dictionary<string, object> ();
					parameters.Add ("machine", machine);
					parameters.Add ("drawGroup", drawGroup);
					parameters.Add ("quantity", 1);
					API.Request<ReturnJSONData.DrawCardData> (APIEntry.apiUserDiamondDraw, parameters, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.DrawCardData rtnData) {
						if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
							MenuSceneSingleton<MenuController>.GetInstance ().psBubbleHolder.Stop ();
							MenuSceneSingleton<MenuController>.GetInstance ().psBubbleHolder.gameObject.SetActive (false);
						}
						Card[] newCards = new Card[rtnData.newCards.Length];
						rtnData.newCards.ForEach (delegate (JSONData.Card jsonCard, int i) {
							newCards [i] = new Card (jsonCard);
							YPData.userData.cardDic.Add (newCards [i].cardId, newCards [i]);
						});
						List<int> one = new List<int> ();
						for (int i = 0; i < newCards.Length; i++) {
							one.Add (newCards [i].cardId);
						}
						YPData.userData.newCardList.AddRange (one);
						YPData.userData.SaveNewCardList ();
						YPData.userData.totalDiamondDrawCard++;
						APIReturnProcessHelper.UserExtendData (rtnData.user);
						MenuSceneSingleton<ShopController>.GetInstance ().OnDrawCardServerCallFinish (newCards, LuckyDrawType.Diamond);
						AnalyticsManager.DiamondUseEventLog (5, AnalyticEvent.DiamondUseEvent.LuckyDraw);
						AnalyticsManager.LuckydrawDiamondLog (rtnData);
					}, delegate(ReturnJSONData.BaseData rtnData) {
						CloseDialog ();
						MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (true);
						if (rtnData != null) {// not enough stone, stone invalid
							if (rtnData.errorDetail.subcode == 1) {
								ShowNotEnoughTimeStoneDialog (null, string.Empty);
								return true;
							} else if (rtnData.errorDetail.subcode == 2) {
								GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => {
									MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
								}), GameTools.CreateCallback (() => {
									MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
								}));
								return true;
							}
						}
						return false;
					}, true, true, true);
				});
		}
		// Below ten times the draw price, data's function1 becomes a shortage notice. Otherwise
		// function2 is wired to the ten-quantity request, but only when the inventory is not
		// overloaded.
		if (YPData.userData.stone < quantity * 10) {
			data.function1Callback = GameTools.CreateCallback (() => {
				ShowNotEnoughTimeStoneDialog (null, string.Empty);
			});
		}else if(!YPData.userData.isInventoryOverload) {
			data.function2Callback = GameTools.CreateCallback (() => {
				ShowLoadingDialog ();
				MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (false);
				if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
					TutorialMask tm = MenuSceneSingleton<MenuController>.GetInstance ().tutorialHolder.GetComponent<TutorialMask> ();
					tm.SetOutside ();
				}
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("machine", machine);
				parameters.Add ("drawGroup", drawGroup);
				parameters.Add ("quantity", 10);
				API.Request<ReturnJSONData.DrawCardData> (APIEntry.apiUserDiamondDraw, parameters, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.DrawCardData rtnData) {
					if (MenuSceneSingleton<MenuController>.GetInstance () != null) {
						MenuSceneSingleton<MenuController>.GetInstance ().psBubbleHolder.Stop ();
						MenuSceneSingleton<MenuController>.GetInstance ().psBubbleHolder.gameObject.SetActive (false);
					}
					Card[] newCards = new Card[rtnData.newCards.Length];
					rtnData.newCards.ForEach (delegate (JSONData.Card jsonCard, int i) {
						newCards [i] = new Card (jsonCard);
						YPData.userData.cardDic.Add (newCards [i].cardId, newCards [i]);
					});
					List<int> one = new List<int> ();
					for (int i = 0; i < newCards.Length; i++) {
						one.Add (newCards [i].cardId);
					}
					YPData.userData.newCardList.AddRange (one);
					YPData.userData.SaveNewCardList ();

					// The ten-quantity request adds 11 to the draw count, matching the
					// LABEL_11DRAW button text.
					YPData.userData.totalDiamondDrawCard += 11;
					APIReturnProcessHelper.UserExtendData (rtnData.user);
					MenuSceneSingleton<ShopController>.GetInstance ().OnDrawCardServerCallFinish (newCards, LuckyDrawType.Diamond);
					AnalyticsManager.DiamondUseEventLog (5, AnalyticEvent.DiamondUseEvent.LuckyDraw);
					AnalyticsManager.LuckydrawDiamondLog (rtnData);
				}, delegate(ReturnJSONData.BaseData rtnData) {
					CloseDialog ();
					MenuSceneSingleton<ShopController>.GetInstance ().ControlDrawButton (true);
					if (rtnData != null) {// not enough stone, stone invalid
						if (rtnData.errorDetail.subcode == 1) {
							ShowNotEnoughTimeStoneDialog (null, string.Empty);
							return true;
						} else if (rtnData.errorDetail.subcode == 2) {
							GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => {
								MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
							}), GameTools.CreateCallback (() => {
								MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26);
							}));
							return true;
						}
					}
					return false;
				}, true, true, true);
			});
		}
		// The three-button dialog is queued only when the user can pay for ten draws.
		if (YPData.userData.stone >= quantity * 10) {
			_dataQueue.Enqueue (data);
		}else{
			_dataQueue.Enqueue (data2);
		}
		ShowDialog ();		// Confirm DRAW DIALOG
	}


	/// <summary>
	/// Friend-point draw confirmation, where typeCount is the point cost of one draw and ten draws
	/// cost typeCount*10. With typeCount 200, 150 points opens the not-enough dialog, 1500 queues
	/// the two-button single draw and 2500 the three-button dialog. closeCB, when given, replaces
	/// CloseDialog on Cancel in both variants.
	/// </summary>
	public void ConfirmFriendDrawCardDialog(int id, int group, int typeCount, SimpleCallback closeCB=null)
	{
		ThreeButtonDialogData data = new ThreeButtonDialogData();
		data.typeDetail = DialogTypeDetail.ConfirmFriendDrawCardDialog;
		data.title = LM.Text("LABEL_FRDSUMMON", TranslationTable.MCSV);
		data.message = string.Format(LM.Text("DIALOG_FRDDRAW_INFO", TranslationTable.MCSV), YPData.userData.friendPoint, typeCount, typeCount * 10);
		data.function1Text = LM.Text("LABEL_1DRAW", TranslationTable.MCSV);
		data.function2Text = LM.Text("LABEL_10DRAW", TranslationTable.MCSV);
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);

		SmallDialogData data2 = new SmallDialogData();
		data2.typeDetail = DialogTypeDetail.MessageSmallDialog;
		data2.title = LM.Text("LABEL_FRDSUMMON", TranslationTable.MCSV);
		data2.message = string.Format(LM.Text("DIALOG_FRDDRAW_INFO", TranslationTable.MCSV), YPData.userData.friendPoint, typeCount, typeCount * 10);
		data2.confirmText = LM.Text("LABEL_1DRAW", TranslationTable.MCSV);
		data2.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);

		if (YPData.userData.friendPoint < typeCount){
			ShowNotEnoughFriendPointDialog();
			return;
        }
		// With an overloaded inventory, all draw buttons open the bag-full dialog instead of
		// drawing.
		if (YPData.userData.isInventoryOverload) {
			data.function1Callback = GameTools.CreateCallback (() => {
				GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26); }));
			});

			data.function2Callback = GameTools.CreateCallback(() => {
				GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1); }), GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26); }));
			});
			data2.confirmCallback = GameTools.CreateCallback (() => {
				GetInstance ().ShowBagFullDialog (YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (1); }), GameTools.CreateCallback (() => { MenuSceneSingleton<MenuController>.GetInstance ().ShiftMiddleContent (26); }));
			});
		} else {
			data.function1Callback = GameTools.CreateCallback(() =>
				{

					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);

					// APICallHelper.FriendPointDraw makes the request; this callback only stops
					// the bubble effect and hands the cards to the shop.
					APICallHelper.FriendPointDraw(id, group, 1, delegate(Card[] rtnData)
            {
					if (MenuSceneSingleton<MenuController>.GetInstance() != null)
					{
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
					}
					MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.FriendPoint);
            });
				});
			data2.confirmCallback = GameTools.CreateCallback(() =>
				{

					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);

					APICallHelper.FriendPointDraw(id, group, 1, delegate(Card[] rtnData)
				{
					if (MenuSceneSingleton<MenuController>.GetInstance() != null)
					{
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
					}
					MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.FriendPoint);
				});
				});
		}
		// Ten draws need typeCount*10 points; with fewer, function2 opens the not-enough-points
		// dialog.
		if (YPData.userData.friendPoint < typeCount * 10){
			data.function2Callback = GameTools.CreateCallback(() =>
				{
					ShowNotEnoughFriendPointDialog();
				});
		}else if(!YPData.userData.isInventoryOverload) {
			data.function2Callback = GameTools.CreateCallback(() =>
				{

					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);

					APICallHelper.FriendPointDraw(id, group, 10, delegate(Card[] rtnData)
            {
					if (MenuSceneSingleton<MenuController>.GetInstance() != null)
					{
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
					}
					MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.FriendPoint);
            });
				});
		}
		if (closeCB == null) {
			data.cancelCallback = GameTools.CreateCallback (CloseDialog);
			data2.cancelCallback = GameTools.CreateCallback (CloseDialog);
		} else {
			data.cancelCallback = closeCB;
			data2.cancelCallback = closeCB;
		}

		if (YPData.userData.friendPoint >= typeCount * 10) {
			_dataQueue.Enqueue (data);
		} else {
			_dataQueue.Enqueue (data2);
		}
		ShowDialog ();
	}

	/// <summary>
	/// Item draw confirmation, built like the friend-point version but priced in item itemID. A
	/// missing item, or fewer than typeCount of it, opens a notice whose OK shifts the menu to
	/// content 26.
	/// </summary>
	public void ConfirmItemDrawCardDialog(int id, int group, int itemID, int typeCount, SimpleCallback closeCB = null) {
		ThreeButtonDialogData data = new ThreeButtonDialogData();
		data.typeDetail = DialogTypeDetail.ConfirmFriendDrawCardDialog;
		data.title = LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV);
		data.message = string.Format(LM.Text("DIALOG_RUNESUMMON_CONFIRM_CUSTOM", TranslationTable.MCSV), typeCount, LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV));
		data.function1Text = LM.Text("LABEL_1DRAW", TranslationTable.MCSV);
		data.function2Text = LM.Text("LABEL_10DRAW", TranslationTable.MCSV);
		data.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);

		SmallDialogData data2 = new SmallDialogData();
		data2.typeDetail = DialogTypeDetail.MessageSmallDialog;
		data2.title = LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV);
		data2.message = string.Format(LM.Text("DIALOG_RUNESUMMON_CONFIRM_CUSTOM", TranslationTable.MCSV), typeCount, LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV));
		data2.confirmText = LM.Text("LABEL_1DRAW", TranslationTable.MCSV);
		data2.cancelText = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);

		if (YPData.userData.itemData.GetUserItemFromId(itemID) == null) {
			GetInstance().ShowMessageDialog(LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV), string.Format(LM.Text("ERROR_NT_ENOUGH_ITEM", TranslationTable.MCSV), LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV)), GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
				}),null, DialogButtonType.OneButton);
			return;
		} 
		else if (YPData.userData.itemData.GetUserItemFromId(itemID).count < typeCount) {
			GetInstance().ShowMessageDialog(LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV), string.Format(LM.Text("ERROR_NT_ENOUGH_ITEM",TranslationTable.MCSV), LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV)), GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
				}),null, DialogButtonType.OneButton);
			return;
        }
		if (YPData.userData.isInventoryOverload) {
			data.function1Callback = GameTools.CreateCallback (() => {
				GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26); }));
			});
			data.function2Callback = GameTools.CreateCallback(() => {
				GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26); }));
			});
			data2.confirmCallback = GameTools.CreateCallback(() => {
				GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1); }), GameTools.CreateCallback(() => { MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26); }));
			});
		} else {
			data.function1Callback = GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);
					APICallHelper.ItemDraw(id, group, 1, delegate(Card[] rtnData) {
						if (MenuSceneSingleton<MenuController>.GetInstance() != null) {
							MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
							MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
						}
						MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.Item);
					});
				});
			data2.confirmCallback = GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);
					APICallHelper.ItemDraw(id, group, 1, delegate(Card[] rtnData) {
						if (MenuSceneSingleton<MenuController>.GetInstance() != null) {
							MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
							MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
						}
						MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.Item);
					});
				});
		}
		// Ten draws need typeCount*10 items; with fewer, function2 shows the shortage notice
		// instead.
		if(YPData.userData.itemData.GetUserItemFromId(itemID).count < typeCount * 10){
			data.function2Callback = GameTools.CreateCallback(() => {
				GetInstance().ShowMessageDialog(LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV), string.Format(LM.Text("ERROR_NT_ENOUGH_ITEM", TranslationTable.MCSV), LM.Text("LABEL_ITEM_" + itemID, TranslationTable.MCSV)), GameTools.CreateCallback(() =>
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
					}),null, DialogButtonType.OneButton);
				});
		}else if(!YPData.userData.isInventoryOverload) {
			data.function2Callback = GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(false);

					APICallHelper.ItemDraw(id, group, 10, delegate(Card[] rtnData)
				{
					if (MenuSceneSingleton<MenuController>.GetInstance() != null)
					{
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.Stop();
						MenuSceneSingleton<MenuController>.GetInstance().psBubbleHolder.gameObject.SetActive(false);
					}
					MenuSceneSingleton<ShopController>.GetInstance().OnDrawCardServerCallFinish(rtnData, LuckyDrawType.Item);
				});
				});
		}
		if (closeCB == null) {
			data.cancelCallback = GameTools.CreateCallback (CloseDialog);
			data2.cancelCallback = GameTools.CreateCallback (CloseDialog);
		} else {
			data.cancelCallback = closeCB;
			data2.cancelCallback = closeCB;
		}

		// The three-button dialog is queued only when ten draws can be paid.
		if (YPData.userData.itemData.GetUserItemFromId(itemID).count >= typeCount * 10) {
			_dataQueue.Enqueue (data);
		} else {
			_dataQueue.Enqueue (data2);
		}
		ShowDialog ();
	}

	public void ShowMagicCardEventInfo(string title, string content){
		CustomSimpleDialog (title, content);
	}

	public void ShowFriendCardEventInfo(string title, string content){
		CustomSimpleDialog (title, content);
	}

	/// <summary>
	/// callback fires on confirm and on a mask tap; confirmAddCallback is only stored in the data.
	/// </summary>
	public void ShowBagFullDialog(int currentSpace, int maxSpace, SimpleCallback callback =null, SimpleCallback confirmAddCallback = null)
	{
		BagFullDialogData data = new BagFullDialogData();
		data.typeDetail = DialogTypeDetail.BagFullDialog;
		data.currentSpace = currentSpace;
		data.maxSpace = maxSpace;
		data.confirmCallback = callback;
		data.confirmAddCallback = confirmAddCallback;
		_dataQueue.Enqueue(data);
		ShowDialog();
	}

    /// <summary>
    /// A mask tap closes the decompose prompt and runs cancelCallback.
    /// </summary>
    public void ShowDecomposeDialog(List<int> monsterIdList, int fromCoins, int toCoins, bool hasRare, SimpleCallback confirmCallback, SimpleCallback cancelCallback = null)
    {
        DecomposeDialogData data = new DecomposeDialogData();
        data.typeDetail = DialogTypeDetail.DecomposeDialog;
        data.fromCoins = fromCoins;
        data.toCoins = toCoins;
        data.hasRare = hasRare;
        data.monsterIdList = monsterIdList;
        data.cancelCallback = cancelCallback;
        data.confirmCallback = confirmCallback;
        _dataQueue.Enqueue(data);
        ShowDialog();
    }

    public void ShowNoFacebookSupportDialog() {
		CustomSmallDialog(LM.Text("LABEL_NO_FACEBOOK_SUPPORT", TranslationTable.MCSV));
    }

	/// <summary>
	/// A mask tap closes this list without callbacks.
	/// </summary>
	public void ShowBattleRewardDialog(List<int> cardRarityList, Dictionary<int,int> itemDic) {
		BattleRewardDialogData data = new BattleRewardDialogData ();
		data.typeDetail = DialogTypeDetail.BattleRewardDialog;
		data.cardRarityList = cardRarityList;
		data.itemDic = itemDic;
		_dataQueue.Enqueue (data);
		ShowDialog();
	}

    /// <summary>
    /// Both buttons run the same callback, and a null or empty title falls back to the shortage
    /// text.
    /// </summary>
    public void ShowNotEnoughTimeStoneDialog(SimpleCallback callback, string title)
    {
		SmallDialogData data = new SmallDialogData ();
		data.typeDetail = DialogTypeDetail.MessageSmallDialog;
		data.buttonType = DialogButtonType.OneButton;
		if (!string.IsNullOrEmpty (title)) {
			data.title = title;
		} else {
			data.title = LM.Text ("ERROR_NOT_ENOUGH_MAGICSTONE", TranslationTable.MCSV);				
		}
		data.message = LM.Text ("ERROR_NOT_ENOUGH_MAGICSTONE", TranslationTable.MCSV);
		data.cancelText = LM.Text ("LABEL_CANCEL", TranslationTable.MCSV);
		data.confirmText = LM.Text ("LABEL_OK", TranslationTable.MCSV);
		data.cancelCallback = callback;
		data.confirmCallback = callback;					
		_dataQueue.Enqueue (data);
		ShowDialog ();			
    }

    /// <summary>
    /// Confirm writes the pre-reset log and reloads the BootLoader scene. A mask tap that passes
    /// the click-anywhere checks also runs it, since this is a one-button small dialog.
    /// </summary>
    public void ShowAppRestartDialog()
    {
        SmallDialogData data = new SmallDialogData();
        data.typeDetail = DialogTypeDetail.AppRestartDialog;
        data.title = LM.Text("ERROR_NETWORKERROR", TranslationTable.MCSV);
        // try to get system out of nettwork error
        data.message = LM.Text("ERROR_CRITERROR", TranslationTable.MCSV);
        data.buttonType = DialogButtonType.OneButton;
        data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
        data.confirmCallback = GameTools.CreateCallback(() =>
            {
                LogForDontDestroy.GetInstance().CallBeforeResetApp();
                GameManager.LoadScene("BootLoader");
            });
        _dataQueue.Enqueue(data);
        ShowDialog();
    }

	/// <summary>
	/// OK shifts the menu to content 26.
	/// </summary>
	public void ShowNotEnoughFriendPointDialog()
	{
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.NotEnoughFriendPointDialog;
		data.title = LM.Text("ERROR_NT_ENOUGH_FD_PT", TranslationTable.MCSV);
		data.message = LM.Text("ERROR_NT_ENOUGH_FD_PT", TranslationTable.MCSV);
		data.buttonType = DialogButtonType.OneButton;
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(()=> 
			{
				MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
			});
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
		
	/// <summary>
	/// Accept and Decline go to SocialController with helperData and do not close the dialog here;
	/// Cancel and a mask tap close it.
	/// </summary>
	public void ShowFriendApplicationDialog(HelperButtonData helperData)
	{
		ThreeButtonDialogData data = new ThreeButtonDialogData();
		data.typeDetail = DialogTypeDetail.FriendApplicationDialog;
		data.title = LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV);
		data.message = LM.Text("DIALOG_ACCEPT_FD", TranslationTable.MCSV);
		data.function1Text = LM.Text ("LABEL_ACCEPT", TranslationTable.MCSV);
		data.function2Text = LM.Text ("LABEL_DECLINE", TranslationTable.MCSV);
		data.cancelText = LM.Text ("LABEL_CANCEL", TranslationTable.MCSV);
        data.function1Callback = GameTools.CreateCallback(()=>
			{
				MenuSceneSingleton<SocialController>.GetInstance().ConfirmFriendRequest(helperData);
			});
		data.function2Callback = GameTools.CreateCallback(()=>
			{
				MenuSceneSingleton<SocialController>.GetInstance().DeleteFriendRequest(helperData);
			});
        data.cancelCallback = GameTools.CreateCallback(CloseDialog);
        _dataQueue.Enqueue(data);
        ShowDialog();
	}

    /// <summary>
    /// Confirm runs callback; no cancel callback is set.
    /// </summary>
    public void ShowRegisterDialog(string name, int monsterId, System.Action callback)
    {
        SmallDialogData data = new SmallDialogData();
        data.typeDetail = DialogTypeDetail.RegisterDialog;
        data.title = LM.Text("LABEL_REGISTER_DIALOG_TITLE", TranslationTable.MCSV);
        data.message = string.Format(LM.Text("LABEL_REGISTER_DIALOG_CONTENT", TranslationTable.MCSV), name, LM.Text("MonsterName_" + monsterId, TranslationTable.MCSV));
		data.cancelText = LM.Text("LABEL_BACK", TranslationTable.MCSV);
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(callback);
        _dataQueue.Enqueue(data);
        ShowDialog();    
    }

	/// <summary>
	/// OK shifts the menu to content 28.
	/// </summary>
	public void NoFriendRequestDialog()
	{
		SmallDialogData data = new SmallDialogData();
		data.typeDetail = DialogTypeDetail.NoFriendRequestDialog;
		data.title = LM.Text("LABEL_NOFDREQUEST", TranslationTable.MCSV);
		data.message = LM.Text("LABEL_NOFDREQUEST", TranslationTable.MCSV);
		data.buttonType = DialogButtonType.OneButton;
		data.confirmText = LM.Text("LABEL_OK", TranslationTable.MCSV);
		data.confirmCallback = GameTools.CreateCallback(()=> 
			{
				MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(28);
			});
		_dataQueue.Enqueue(data);
		ShowDialog();
	}
	#endregion

	// === Some Controller === //
	public void SetLayer(int layer){
		// Moves this manager and all its children to layer; ShowDialog copies this layer onto each
		// new dialog.
		GameTools.SetLayerRecursively (gameObject.transform, layer);
	}

	/// <summary>
	/// Sets the blocker collider's enabled state, doing nothing when no collider is assigned.
	/// </summary>
	public void BlockerToggle(bool _true) {
		if (blockerCollider != null) {
			blockerCollider.enabled = _true;
		}
	}

	/// <summary>
	/// Wraps _scb so that, when run, it first calls _scb (if there is one) and then sets the
	/// blocker to _true. Callers pass false, so the blocker is released only after their own
	/// callback has run.
	/// </summary>
	public SimpleCallback CreateBlockerCallback(bool _true, SimpleCallback _scb = null) {
		System.Action a = delegate {
			if (_scb != null) {
				_scb.SendCallback ();
			}
			BlockerToggle (_true);
		};
		SimpleCallback scb = new SimpleCallback (a);
		return scb;
	}
}
