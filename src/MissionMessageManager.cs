/*
 * Keeps a queue of mission-complete messages, stores it in PlayerPrefs and shows the messages one
 * dialog at a time. Awake registers the singleton and reloads any saved queue. Every enqueue and
 * dequeue rewrites the saved copy. ShowMessage starts a chain: each dialog's Cancel button moves
 * straight to the next message, and its Ok button shares to Facebook and then moves on. When the
 * queue empties, the stored callback fires once and the showing flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MH;


#region MissionMessageManager
public class MissionMessageManager : MonoBehaviour
{
    #region Constants. Definitions.
    private const string PLAYER_PREFS_KEY = "MissionMessageManager._messageQueue";
    #endregion Constants. Definitions.


    #region Fields
    /// <summary>
    /// Queue order is display order, and the saved string keeps that order.
    /// </summary>
    private Queue<MissionMessage> _messageQueue;
    /// <summary>
    /// Set from the start of a chain until the queue drains, so CanShowMessage rejects a second
    /// chain.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Held for the length of one chain, invoked when the queue empties, then cleared.
    /// </summary>
    private SimpleCallback _showCallback;
    #endregion Fields


    #region Constructors
    #region Public Constructors

    public MissionMessageManager() { }
    #endregion Public Constructors
    #endregion Constructors


    #region Instance and Singleton
    private static MissionMessageManager _instance = null;
    public static MissionMessageManager GetInstance()
    {
        return _instance;
    }


    void Awake()
    {
        // Singleton init
        _instance = this;

        _isShowing = false;
        _messageQueue = new Queue<MissionMessage>();
        _showCallback = null;

        // Runs after the queue is created, so saved messages are appended to an empty queue.
        _LoadMessages();
    }
    #endregion Instance and Singleton


    #region Methods
    #region Public Methods
    /// <summary>
    /// Every condition must pass, and a non-empty queue is checked last.
    /// </summary>
    public bool CanShowMessage()
    {
        // Already showing message
        if (_isShowing)
            return false;

        // Tutorial
        if (MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
            return false;

        // DailyLogin page and other login items page not shown yet.
        if (YPData.userData.isDailyFirstLogin)
            return false;

        // Other logins to be shown.
        if (YPData.relogin)
            return false;

        if (_messageQueue.Count <= 0)
            return false;

        return true;
    }

    /// <summary>
    /// Only the listed menu pages may show messages; any other content returns false without
    /// checking state.
    /// </summary>
    public bool CanShowMessage(MenuContent contentType)
    {
        switch (contentType)
        {
            case MenuContent.Team1:
            case MenuContent.Inventory1:
            case MenuContent.Quest1:
            case MenuContent.Shop1:
            case MenuContent.Social1:
            case MenuContent.RewardPage:
                return CanShowMessage();
            default:
                return false;
        }
    }

    /// <summary>
    /// Add msg to queue.
    /// </summary>
    /// <param name="m"></param>
    public void AddMessage(MissionMessage m)
    {
        _messageQueue.Enqueue(m);
        _SaveMessages();
    }

    /// <summary>
    /// Start clearing the message queue.
    /// </summary>
    void _ShowMessage()
    {
        _isShowing = true;
        _ContinueShowMessage();
    }

    void _ContinueShowMessage()
    {
        // Finished showing all messages.
        if (_messageQueue.Count <= 0)
        {
            if (_showCallback != null)
            {
                _showCallback.SendCallback();
                _showCallback = null;
            }

            _isShowing = false;
            return;
        }

        // Show next message (regardless of if _Ok() or _Cancel() is called).
        var m = _messageQueue.Dequeue();
        AnalyticsManager.AchievementMissionMessageLog(m); // Analytics

        // Both callbacks end in _ContinueShowMessage, so each button press advances the chain by
        // exactly one message.
        SimpleCallback scOk = new SimpleCallback(new CallbackData<int>(OnClickShareFacebook, m.missionId));
        SimpleCallback scCancel = new SimpleCallback(new Action(_ContinueShowMessage));

        var missionCompleteTitle = LM.Text("LABEL_MISSION_COMPLETE_TITLE", TranslationTable.MCSV);
        var congratulations = LM.Text("LABEL_MISSION_COMPLETE_CONTENT", TranslationTable.MCSV);
        DialogManager.GetInstance().ShowMissionCompleteDialog(missionCompleteTitle, m.missionName, congratulations, scOk, scCancel);
        // Saving after the dequeue removes the shown message from storage, so it is not shown
        // again after a restart.
        _SaveMessages();
    }

    /// <summary>
    /// Start showing messages.
    /// </summary>
    /// <param name="callback"></param>
    public void ShowMessage(SimpleCallback callback = null)
    {
        // This does not check CanShowMessage, and a call made during a chain replaces the pending
        // callback.
        _showCallback = callback;
        _ShowMessage();
    }
    #endregion Public Methods

    #region Save/Load Methods
    /// <summary>
    /// Save msgs to PlayerPrefs.
    /// </summary>
    void _SaveMessages()
    {
        // Each message is serialized with MissionMessage.ToSave and joined with '|'. An empty
        // queue produces an empty string, which _LoadMessages skips.
        var ms = String.Join("|", _messageQueue.ToArray().SelectArray(mm => MissionMessage.ToSave(mm)));

        MPlayerPrefs.SavePref<string>(PLAYER_PREFS_KEY, ms);
    }

    /// <summary>
    /// Load msgs from PlayerPrefs.
    /// </summary>
    void _LoadMessages()
    {
        var ms = MPlayerPrefs.LoadPref<string>(PLAYER_PREFS_KEY, String.Empty);

        if (String.IsNullOrEmpty(ms))
            return;

        // Each segment becomes one message in its saved order; for example, "a|b" yields two
        // messages, with a first.
        var mms = ms.Split('|');
        for (var i = 0; i < mms.Length; i++)
            _messageQueue.Enqueue(MissionMessage.LoadFrom(mms[i]));
    }
    #endregion Save/Load Methods


    #region Facebook Methods
    private void OnClickShareFacebook(int id)
    {
        StartCoroutine(ShareFacebook(id));
    }

    private System.Collections.IEnumerator ShareFacebook(int id)
    {
        ShareManager.GetInstance().ShareMissionComplete(id, ShareLocation.FacebookSDK);
        // Waits briefly after starting the share, then opens the next dialog.
        yield return CoroutineReturnHelper.shortWait0100;
        _ContinueShowMessage();
    }
    #endregion Facebook Methods
    #endregion Methods
}
#endregion MissionMessageManager
