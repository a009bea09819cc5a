/*
 * Shows a per-floor leaderboard panel: GetLeaderBoard either fetches ranking data through
 * APICallHelper or reuses the list cached for the same floor. A fetched result goes through
 * SetupLeaderBoard into the OnSetupLeaderBoard coroutine, which builds userRankDataList and
 * myRankData, fills the rank boxes and the self box, sizes the wrap content, then fades the panel
 * in. isSetupFlow blocks new requests while a fetch or setup is in progress.
 * ResetLeaderboardPostion restores the scroll position captured in Awake, so Awake must run before
 * any reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using static ReturnJSONData;

public class FloorLeaderboard : MonoBehaviour
{
    [SerializeField]
    private UIPanel panel;
    [SerializeField]
    private UIWidget mainContainer;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIPanel scrollViewPanel;
    [SerializeField]
    private UIScrollBar scrollBar;
    [SerializeField]
    private MHUIWrapContent wrapContent;
    [SerializeField]
    private UILabel lblTitle;
    [SerializeField]
    private UILabel lblUpdateTime;
    [SerializeField]
    private SelfDataBox selfDataBox;

    [SerializeField]
    private List<UserRankBox> userRankBoxList = new List<UserRankBox>();
 
    public bool isShowed;
 

    /// <summary>
    /// Built from topUsers with null entries skipped, so its indices follow list order rather than
    /// raw array positions.
    /// </summary>
    private List<UserRankData> userRankDataList = new List<UserRankData>();
    private UserRankData myRankData;

    /// <summary>
    /// Set from the start of a fetch until setup finishes or the no-data dialog appears;
    /// GetLeaderBoard returns at once while it is true.
    /// </summary>
    private bool isSetupFlow;
    private Vector3 defaultScrollViewPosition = Vector3.zero;
    private Vector2 defaultScrollViewOffset = Vector2.zero;
    /// <summary>
    /// Starts at a sentinel so the first call with any real floor id takes the fetch branch.
    /// </summary>
    private int lastFloorId = -10000;
    private string updateTimeFotmat = string.Empty;

    void Awake()
    {
        // Only the first instance registers as the shared one, but every instance still captures
        // its own scroll defaults below.
        if (_instance == null) 
        {
            _instance = this;
        }

        // ResetLeaderboardPostion restores these captured values, so they must be read before any
        // scrolling moves the view.
        this.defaultScrollViewPosition = scrollView.transform.localPosition;
        this.defaultScrollViewOffset = this.scrollViewPanel.clipOffset;
    }

    private static FloorLeaderboard _instance = null;
    public static FloorLeaderboard GetInstance ()
    {
        return _instance;
    }

    void Start ()
    {
        scrollView.isUIGridViewSetting = false;
        // Hides at once without a fade and leaves isShowed false, so the first Show still fades
        // in.
        ForceHide();
        
        lblTitle.text = LM.Text("LABEL_LEADERBOARD_TITLE", TranslationTable.MCSV);
        updateTimeFotmat = LM.Text("LABEL_LEADERBOARD_UPDATETIME", TranslationTable.MCSV);

        // Tapping the player's own row scrolls the list back to its starting position.
        selfDataBox.onClick += () =>
        {
            this.ResetLeaderboardPostion();
        };
    }

    void Update ()
    {

    }

    public void GetLeaderBoard(int _floorId)
    {
        if (this.isSetupFlow) return;

        // There are three cases: a new floor fetches from the server, the same floor with cached
        // entries only resets the scroll and shows, and the same floor with no entries shows the
        // no-data dialog without refetching.
        if(this.lastFloorId != _floorId)
        {
            this.isSetupFlow = true;
            // Recorded before the request completes, so a repeat call for this floor takes one of
            // the cached branches.
            this.lastFloorId = _floorId;
            System.Action<ReturnJSONData.LeaderBoardData> successFunc = (_data) =>
            {
                SetupLeaderBoard(_data);
            };

            System.Func<BaseData, bool> failFunc = (_data) =>
            {
                return false;
            };

            APICallHelper.GetLeaderBoard(_floorId, successFunc, failFunc);
            
        }
        else if (this.userRankDataList.Count > 0)
        {
            this.isSetupFlow = true;

            ResetLeaderboardPostion();

            this.isSetupFlow = false;
            Show();
        }
        else
        {
            DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_LEADERBOARD_TITLE", TranslationTable.MCSV), LM.Text("LABEL_LEADERBOARD_NODATA", TranslationTable.MCSV));
        }
    }

    private void SetupLeaderBoard(LeaderBoardData _leaderBoardData)
    {
        // Clearing first means an empty response leaves no stale entries, so a later call for the
        // same floor shows the no-data dialog.
        this.userRankDataList.Clear();

        if (_leaderBoardData.topUsers != null && _leaderBoardData.topUsers.Length > 0)
        {
            StartCoroutine(OnSetupLeaderBoard(_leaderBoardData));
        }
        else
        {
            this.isSetupFlow = false;
            DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_LEADERBOARD_TITLE", TranslationTable.MCSV), LM.Text("LABEL_LEADERBOARD_NODATA", TranslationTable.MCSV));
        }
    }

    private IEnumerator OnSetupLeaderBoard(LeaderBoardData _leaderBoardData)
    {
        this.ResetLeaderboardPostion();
 
        // The server's next update time is turned into a local DateTime, then shown in short time
        // form through the localized template.
        DateTime nextUpdateTime = ServerTime.addLocalTimeZone(ServerTime.getRelativeDateTime(_leaderBoardData.nextUpdateTime));
        SetUpdateTime(nextUpdateTime.ToShortTimeString());

        for (int i = 0; i < _leaderBoardData.topUsers.Length; ++i)
        {
            if (_leaderBoardData.topUsers[i] != null)
            {
                UserRankData userRankData = new UserRankData(_leaderBoardData.topUsers[i]);
                this.userRankDataList.Add(userRankData);

            }
        }

        if (_leaderBoardData.selfRecord != null)
        {
            this.myRankData = new UserRankData(_leaderBoardData.selfRecord);
        }
        else
        {
            this.myRankData = new UserRankData();
            this.myRankData.GenerateMyDefaultData();
        }

        // Every rank box is activated, but only boxes with a matching entry are set up here.
        for (int i = 0; i < this.userRankBoxList.Count; ++i)
        {
            this.userRankBoxList[i].gameObject.SetActive(true);

            if (this.userRankDataList.Count > i)
            {
                this.userRankBoxList[i].Setup(this.userRankDataList[i]);
            }
        }

        this.selfDataBox.Setup(this.myRankData);

        // For 20 entries, Init(19) gives the wrap content an index range of -19 to 0, because
        // downward positions produce negative indices; UpdateItem maps them back with Math.Abs.
        this.wrapContent.Init(this.userRankDataList.Count - 1);
        this.wrapContent.onInitializeItem = this.UpdateItem;

        // Yielding a plain value resumes on the next frame, so the panel is shown one frame after
        // setup and the scroll bar check runs one frame after that.
        yield return 1.0f;

        this.isSetupFlow = false;
        Show();

        yield return 2.0f;
        CheckNeedScrollBar();
    }

    protected void UpdateItem(GameObject go, int wrapIndex, int realIndex) 
    {
        // An item at real index -3 shows entry 3; an index past the end of the list leaves the box
        // unchanged.
        if(this.userRankDataList.Count > System.Math.Abs(realIndex))
            go.GetComponent<UserRankBox>().Setup(this.userRankDataList[System.Math.Abs(realIndex)]);
    }

    public void Show()
    {
        if (this.isShowed) return;

        this.isShowed = true;
        // Moving the panel back to the origin and activating it undoes the off-screen placement
        // that Hide and ForceHide apply.
        this.panel.transform.localPosition = Vector3.zero;
        this.panel.gameObject.SetActive(true);

        FadeInOut(this.isShowed);
    }

    public void Hide()
    {
        if (!this.isShowed) return;

        this.isShowed = false;
        // The panel is moved off-screen and deactivated only after the fade-out ends, so the fade
        // stays visible.
        Action callback = () =>
        {
            this.panel.transform.localPosition = new Vector3(-3000f, 0f, 0f);
            this.panel.gameObject.SetActive(false);
        };

        FadeInOut(this.isShowed, callback);
    }

    public void ForceHide()
    {
        this.panel.transform.localPosition = new Vector3(-3000f, 0f, 0f);
        this.panel.gameObject.SetActive(false);
    }

    private void FadeInOut(bool _show, Action _callback = null)
    {
        // Showing tweens alpha from 0 to 1 with the fade-in time and EaseIn; hiding tweens from 1
        // to 0 with the fade-out time and EaseOut.
        float _from = _show ? 0f : 1f;
        float _to = _show ? 1f : 0f;
        float _time = _show ? AnimationTime.MenuTransitionFadeIn : AnimationTime.MenuTransitionFadeOut;
        UITweener.Method _method = _show ? UITweener.Method.EaseIn : UITweener.Method.EaseOut;

        GameTools.TweenAlpha(this.panel.gameObject, _from, _to, _time, _method, _callback);
    }

    private void SetUpdateTime(string _hour)
    {
        // The localized template receives the time string as argument {0}.
        this.lblUpdateTime.text = string.Format(this.updateTimeFotmat, _hour);
    }

    private void CheckNeedScrollBar()
    {
        Bounds _bound = NGUIMath.CalculateRelativeWidgetBounds(this.scrollViewPanel.transform);
        float _contentHeight = Mathf.Abs(_bound.size.y);
 
        // Snaps the scroll view's parent back to x 0, then enables dragging and hides the scroll
        // bar.
        Vector3 _pos = this.scrollView.transform.parent.localPosition;
        _pos.x = 0f;
        this.scrollView.transform.parent.localPosition = _pos;

        this.scrollView.enabled = true;
        this.scrollBar.gameObject.SetActive(false);
    }


    private void ResetLeaderboardPostion()
    {
        // A running SpringPanel would keep moving the view after the reset, so it is destroyed
        // immediately before the position is restored.
        SpringPanel _springPanel = this.scrollView.GetComponent<SpringPanel>();

        if (_springPanel != null)
        {
            DestroyImmediate(_springPanel as SpringPanel);
        }

        // Position and clip offset are restored together because NGUI scrolling shifts one against
        // the other; restoring only one would misalign the clipped content.
        this.scrollView.transform.localPosition = defaultScrollViewPosition;
        this.scrollViewPanel.clipOffset = defaultScrollViewOffset;
        this.scrollView.UpdateScrollbars();
    }

    private int FindSelfRank()
    {
        // Finds the current user by comparing each entry's uid as a string, and returns the
        // zero-based list index, or -1 when the user is not in the list.
        UserRankData _selfData = this.userRankDataList.Find(x=> { return x.uid.ToString() == YPData.userData.uid; });

        if (_selfData != null)
        {
            return this.userRankDataList.IndexOf(_selfData);
        }
        return -1;
    }
}
