/*
 * Builds and runs a two-page announcement dialog inside an NGUI menu. RefreshContent clones the
 * announcementItem template once per entry into the table and files each clone under one of the
 * two page lists in _announcementItemsByPage. It then destroys the template and schedules page 0
 * to be shown. Setting currentPage activates only that page's items, swaps the title and
 * next-button labels and resets the items, while Reposition runs CoReposition to stack the active
 * items and size the table and scroll view. The _coPosition flag blocks the close and next
 * buttons, and any non-forced repositioning, until that coroutine ends or FinishReset clears it.
 * Each frame, Update counts down the close lock and refreshes the server-time and stamina lines,
 * and DownloadBanners fills a shared image cache before one last reposition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class AnnouncementDialog : MonoBehaviour
{
    /// <summary>
    /// Set by the first dialog to wake and cleared in OnDestroy, so GetInstance returns null before
    /// any dialog wakes and after the live one is destroyed.
    /// </summary>
    private static AnnouncementDialog _instance;

    /// <summary>
    /// Last status-bar setting seen. Update compares it with YPData.setting each frame, and
    /// UpdateBackground copies the new value, so the check fires once per change.
    /// </summary>
    private bool _isShowStatusBar;

    public UILabel titleLabel;
    public UIWidget content;
    public UIWidget frame;
    public UILabel nextLabel;
    public UILabel closeLabel;
    public UISprite background;
    public UITable table;
    public UIStretch stretch;
    public UIWidget tail;

    public UIWidget btnNext;
    public UIWidget btnClose;

    /// <summary>
    /// Target opacity that HideInTutorial applies to this object's widget and that Update applies
    /// to the scroll panel. HideInTutorial clamps it to 0..1 before use.
    /// </summary>
    [Range(0f, 1f)]
    public float alpha = 1f;

    /// <summary>
    /// Seconds during which the close button stays disabled. Awake sets it to 3 on a daily first
    /// login, and Update counts it down only while the dialog is showing.
    /// </summary>
    private float _unclosableTimer;

    public AnnouncementItem announcementItem;

    /// <summary>
    /// Title label of the server-time item built in RefreshContent. Update rewrites its text every
    /// frame while it is non-null.
    /// </summary>
    private UILabel _serverTimeLbl;
    /// <summary>
    /// Stamina item built in RefreshContent. UpdateStaminaAnnoun rewrites its countdown and
    /// deactivates it once stamina is full.
    /// </summary>
    private AnnouncementItem _staminaNotice;

    private bool _isShowing;
    /// <summary>
    /// RefreshContent sets this false first and sets it true again two seconds later, after the
    /// delayed switch to page 0. In offline mode that switch is never scheduled, so the flag stays
    /// false and IsFinishSetup keeps returning false.
    /// </summary>
    private bool _isReady = true;
    private int _currentPage;

    /// <summary>
    /// One list per page, indexed by the ANNOUNCEMENTTYPE values CalculatedAnnouncement and
    /// SystemAnnouncement. Both entries are null until RefreshContent fills them, which is why
    /// Reset, the currentPage setter and IsFinishSetup check for null.
    /// </summary>
    private List<AnnouncementItem>[]
        _announcementItemsByPage = new List<AnnouncementItem>[2];
    public List<AnnouncementItem>
        itemsWithBannerToDownload = new List<AnnouncementItem>();

    /// <summary>
    /// Downloaded images keyed by URL. DownloadBanners skips any URL already present, and
    /// DownloadImage adds each texture as its download completes, so an image is fetched at most
    /// once while this dialog lives.
    /// </summary>
    public Dictionary<string, Texture2D>
        dictAnnouncementContentImages = new Dictionary<string, Texture2D>();

    public MHScrollViewSetter scrollViewSetter;
    public UIPanel scrollViewSetterPanel;

    /// <summary>
    /// True from the moment Reposition starts a layout pass until CoReposition finishes or
    /// FinishReset runs. While it is set, the close and next clicks are ignored and non-forced
    /// Reposition calls do nothing.
    /// </summary>
    private bool _coPosition;
    /// <summary>
    /// Reposition and FinishReset stop this coroutine when it is non-null, and CoReposition sets it
    /// back to null when it ends.
    /// </summary>
    private IEnumerator _coRepos;

    /// <summary>
    /// When true, Update applies alpha to the scroll panel even when the login is not the first of
    /// the day.
    /// </summary>
    public bool callPopUp;

    #region ____________Internals____________

    private static Action<List<AnnouncementItem>, int> _showItemsAction;
    private static Action<AnnouncementItem> _hideItemAction;
    private static Action<AnnouncementItem> _resetItemAction;

    #endregion

    public static AnnouncementDialog GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// True once the timer reaches zero or below. Update snaps the timer to 0 once it falls to 0.1
    /// or less, so this turns true a little before the full lock time has passed.
    /// </summary>
    public bool isClosable
    {
        get
        {
            return (_unclosableTimer > 0f ? false : true);
        }
    }

    public bool isShowing
    {
        get
        {
            return _isShowing;
        }
        // Setting false always puts the Live2D manager back to NoAction. A change of state in
        // either direction sets the title menu panel's starting render queue to 2515.
        set
        {
            if (value)
            {
                if (Live2DManager.GetInstance().dvStatus == L2DDVStatus.NoAction)
                {
                }
            }
            else
            {
                Live2DManager.GetInstance().dvStatus = L2DDVStatus.NoAction;
            }

            if (_isShowing && !value)
            {
                MenuSceneSingleton<MenuController>.GetInstance().titleMenu.GetComponent<UIPanel>().startingRenderQueue = 2515;
            }
            if (!_isShowing && value)
            {
                MenuSceneSingleton<MenuController>.GetInstance().titleMenu.GetComponent<UIPanel>().startingRenderQueue = 2515;
            }

            _isShowing = value;
        }
    }

    /// <summary>
    /// Inverse of the panel's widgetsAreStatic flag. Reset reads it to decide whether to call
    /// SetStatic.
    /// </summary>
    private bool _isItemsPosChanging
    {
        get { return !(scrollViewSetterPanel.widgetsAreStatic); }
    }

    public int currentPage
    {
        get
        {
            return _currentPage;
        }
        // Order matters here: the scroll view is stopped first, items are switched, labels are
        // swapped and the stamina line is refreshed, and only then is the page stored and Reset
        // run.
        set
        {
            // Turning off the drag effect, releasing the press and resetting the position keeps
            // the previous page's scroll offset and momentum from carrying over to the new page.
            UIScrollView sv = scrollViewSetterPanel.GetComponent<UIScrollView>();
            if (sv != null)
            {
                sv.dragEffect = UIScrollView.DragEffect.None;
                sv.Press(false);
                sv.ResetPosition();
            }

            if (_announcementItemsByPage != null && _announcementItemsByPage.Length > 0)
            {
                // Items on the chosen index are activated. Items on every other page are
                // collapsed, reset and deactivated, so a value that matches no index hides every
                // item on both pages.
                _announcementItemsByPage.ForEach((items, i) =>
                {
                    if (items != null && items.Count > 0)
                    {
                        if (i == value)
                        {
                            items.ForEach(announcementItem => { announcementItem.gameObject.SetActive(true); });
                        }
                        else
                        {
                            items.ForEach(announcementItem =>
                            {
                                announcementItem.CollapseContent();
                                announcementItem.Reset();
                                announcementItem.gameObject.SetActive(false);
                            });
                        }
                    }
                });
            }

            // Page 0 titles the dialog with the daily-update label, and the next button shows the
            // player-update label. Any other page gets the reverse, so the next button always
            // names the page it will switch to.
            if (value == 0)
            {
                titleLabel.text = LM.Text("LABEL_ANNOUNCEMENT_TITLE_DAILYUPDATE", TranslationTable.MCSV);
                nextLabel.text = LM.Text("LABEL_ANNOUNCEMENT_TITLE_PLAYERUPDATE", TranslationTable.MCSV);
            }
            else
            {
                titleLabel.text = LM.Text("LABEL_ANNOUNCEMENT_TITLE_PLAYERUPDATE", TranslationTable.MCSV);
                nextLabel.text = LM.Text("LABEL_ANNOUNCEMENT_TITLE_DAILYUPDATE", TranslationTable.MCSV);
            }
            // UpdateStaminaAnnoun acts only on an item that is active in the hierarchy. Calling it
            // after activation lets the stamina line show current text as soon as its page
            // appears.
            UpdateStaminaAnnoun();

            _currentPage = value;

            Reset(true);
        }
    }

    #region ____________Initializations____________

    /// <summary>
    /// The first instance to wake becomes the shared instance, and later instances leave it
    /// unchanged. A daily first login starts the 3-second close lock.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        if (YPData.userData.isDailyFirstLogin)
        {
            _unclosableTimer = 3f;
        }
    }

    /// <summary>
    /// Uses the parent UIRoot, or else the first root in UIRoot.list on layer 5. It sizes the first
    /// child widget to that root's manual size and resets the items. After one frame it hides that
    /// widget and closes the dialog through OnCloseButtonClicked. Half a second later it restores
    /// full opacity and applies the tutorial visibility rule.
    /// </summary>
    IEnumerator Start()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform.gameObject);

        if (root == null && UIRoot.list.Count > 0)
        {
            foreach (var item in UIRoot.list)
            {
                if (item.gameObject.layer == 5)
                {
                    root = item;
                    break;
                }
            }
        }

        //Adjust dialog's width and height
        UIWidget dialog = transform.GetChild(0).GetComponent<UIWidget>();
        if (dialog != null)
        {
            dialog.width = root.manualWidth;
            dialog.height = root.manualHeight;
        }

        Reset();

        // Yielding 0 waits one frame, so the size and Reset take effect before the dialog is
        // hidden and closed.
        yield return 0;

        dialog.alpha = 0f;
        OnCloseButtonClicked();
        yield return new WaitForSeconds(0.5f);

        alpha = 1.0f;
        dialog.alpha = alpha;

        HideInTutorial();
    }


    /// <summary>
    /// During the tutorial, a user whose totalDiamondDrawCard is 0 or less keeps this object's
    /// widget fully transparent. Everyone else gets the clamped alpha. Update calls this every
    /// frame, so any other alpha change on this widget is overwritten by the next frame.
    /// </summary>
    void HideInTutorial()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            alpha = Mathf.Clamp01(alpha);

            if (MenuSceneSingleton<MenuController>.GetInstance() != null &&
                MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
            {
                if (YPData.userData != null && YPData.userData.totalDiamondDrawCard <= 0)
                {
                    w.alpha = 0f;
                }
                else
                {
                    w.alpha = alpha;
                }
            }
            else
            {
                w.alpha = alpha;
            }
        }
    }
    #endregion


    void Update()
    {
        if (YPData.setting != null && YPData.setting.isShowStatusBar != _isShowStatusBar)
        {
            UpdateBackground();
        }

        HideInTutorial();

        if (isShowing)
        {
            // At 60 frames per second, a 3-second lock drops to 0.1 or below after about 174
            // frames (2.9 seconds of deltaTime). The timer then snaps to 0 and the button is
            // re-enabled. The button is the UIButton on the close label's parent.
            if (_unclosableTimer > 0.1f)
            {
                _unclosableTimer -= Time.deltaTime;

                closeLabel.text = LM.Text("LABEL_ANNOUNCEMENT_CLOSE", TranslationTable.MCSV);
                closeLabel.transform.parent.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                _unclosableTimer = 0;
                closeLabel.text = LM.Text("LABEL_ANNOUNCEMENT_CLOSE", TranslationTable.MCSV);
                closeLabel.transform.parent.GetComponent<UIButton>().isEnabled = true;
            }


            if (YPData.userData.isDailyFirstLogin || callPopUp)
            {
                scrollViewSetterPanel.alpha = alpha;
            }
        }

        if (_isItemsPosChanging)
        {
        }

        if (_serverTimeLbl != null)
        {
            // The offset is the raw LocalTimezone number: 8 gives "GMT+8", 0 gives "GMT+0", and -5
            // gives "GMT-5". The plus sign is added only for zero or positive values, because a
            // negative number prints its own minus.
            _serverTimeLbl.text = LM.Text("LABEL_ANNOUNCEMENT_SERVERTIME", TranslationTable.MCSV) + ": " +
                ServerTime.getCurrentDateTime().ToString("yyyy-MM-dd HH:mm:ss") +
                " GMT" + (ServerTime.LocalTimezone >= 0 ? "+" : string.Empty) + ServerTime.LocalTimezone;
        }

        // Runs every frame, so the stamina countdown ticks live, and the stamina item hides itself
        // on the frame stamina reaches its maximum.
        UpdateStaminaAnnoun();
    }
    #region methods

    public void SetStatic(bool isStatic)
    {
    }

    /// <summary>
    /// Changes widgetsAreStatic only after three frames have passed.
    /// </summary>
    IEnumerator SetStaticCoroutine(bool isStatic)
    {
        yield return 0;
        yield return 0;
        yield return 0;
        scrollViewSetterPanel.widgetsAreStatic = isStatic;
    }

    /// <summary>
    /// Rebuilds both pages from YPData.notifications. The system page gets the server-time item,
    /// the stamina item and any daily, reward and friend messages. The calculated page gets the
    /// active login events and one combined urgent-stage item. All of these are built only when
    /// online.
    /// </summary>
    public void RefreshContent()
    {
        // Both pages start empty on every call, and the dialog counts as not ready until the
        // delayed page switch at the end.
        _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.CalculatedAnnouncement] = new List<AnnouncementItem>();
        _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement] = new List<AnnouncementItem>();
        _isReady = false;

        Watchdog.Log("<color=#ff0000ff>" + "AnnouncementDialog refresh starts" + ">>" + "RefreshContent start" + "</color>");

        // Offline, no items are built, both lists stay empty and _isReady is not restored.
        if (!GlobalStatus.OFFLINEMODE)
        {
            // A "." placeholder item of type SystemTime. Its title label becomes _serverTimeLbl,
            // whose text Update replaces every frame.
            AnnouncementItemData itemData = new AnnouncementItemData(ReturnJSONData.LoginData.LoginAdsType.SystemTime,
                ".", string.Empty, string.Empty, 0, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);

            // Every item follows the same pattern: clone the template, parent it to the table,
            // copy the template's scale and assign the data. itemIndex is the page count before
            // Add, so indexes run 0, 1, 2 within each page.
            AnnouncementItem announcementItem = Instantiate(this.announcementItem) as AnnouncementItem;
            announcementItem.transform.parent = table.transform;
            announcementItem.transform.localScale = this.announcementItem.transform.localScale;
            announcementItem.AssignContent(itemData);
            announcementItem.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Count;

            _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Add(announcementItem);
            _serverTimeLbl = announcementItem.title;

            AnnouncementItemData itemData2 = new AnnouncementItemData(ReturnJSONData.LoginData.LoginAdsType.Info,
                ".", string.Empty, string.Empty, 0, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);

            AnnouncementItem announcementItem2 = Instantiate(this.announcementItem) as AnnouncementItem;
            announcementItem2.transform.parent = table.transform;
            announcementItem2.transform.localScale = this.announcementItem.transform.localScale;
            announcementItem2.AssignContent(itemData2);
            announcementItem2.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Count;
            announcementItem2.headerLabel.text = LM.Text("LABEL_ANNOUNCEMENT_STAMINATITLE", TranslationTable.MCSV);

            // If LM.Text returns the key itself, no translation was found. The header then falls
            // back to a fixed Chinese string for language codes starting with "zh" or "gb", and to
            // English for any other code.
            if (announcementItem2.headerLabel.text.Equals("LABEL_ANNOUNCEMENT_STAMINATITLE"))
            {
                var code = YPData.userData.languageInUse;
                if (code.StartsWith("zh") || code.StartsWith("gb"))
                {
                    announcementItem2.headerLabel.text = "體力回復";
                }
                else
                {
                    announcementItem2.headerLabel.text = "Stamina recover";
                }
            }

            _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Add(announcementItem2);
            _staminaNotice = announcementItem2;

            // Each of the three messages becomes an item only when it differs from string.Empty,
            // stamped with today's server date. The reward and friend items pass 23 and 33, the
            // same values GoToReward and GoToFriendRequest pass to ShiftMiddleContent.
            if (YPData.notifications.dailyMessage != string.Empty)
            {
                var loginAdsType = ReturnJSONData.LoginData.LoginAdsType.Info;
                var content = YPData.notifications.dailyMessage;
                var timeSource = ServerTime.getCurrentDateTime();

                AnnouncementItemData itemData1 = new AnnouncementItemData(loginAdsType,
                    content, timeSource.ToString("yyyy-MM-dd"), string.Empty, 0, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);
                AnnouncementItem announcementItem1 = Instantiate(this.announcementItem) as AnnouncementItem;
                announcementItem1.transform.parent = table.transform;
                announcementItem1.transform.localScale = this.announcementItem.transform.localScale;
                announcementItem1.AssignContent(itemData1);
                announcementItem1.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Count;

                _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Add(announcementItem1);
            }
            if (YPData.notifications.rewardMessage != string.Empty)
            {
                var loginAdsType = ReturnJSONData.LoginData.LoginAdsType.Reward;
                var content = YPData.notifications.rewardMessage;
                var timeSource = ServerTime.getCurrentDateTime();

                AnnouncementItemData itemData1 = new AnnouncementItemData(loginAdsType,
                    content, timeSource.ToString("yyyy-MM-dd"), string.Empty, 23, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);
                AnnouncementItem announcementItem1 = Instantiate(this.announcementItem) as AnnouncementItem;
                announcementItem1.transform.parent = table.transform;
                announcementItem1.transform.localScale = this.announcementItem.transform.localScale;
                announcementItem1.AssignContent(itemData1);
                announcementItem1.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Count;

                _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Add(announcementItem1);
            }
            if (YPData.notifications.friendRequestMessage != string.Empty)
            {
                var loginAdsType = ReturnJSONData.LoginData.LoginAdsType.Friend;
                var content = YPData.notifications.friendRequestMessage;
                var timeSource = ServerTime.getCurrentDateTime();

                AnnouncementItemData itemData1 = new AnnouncementItemData(loginAdsType,
                    content, timeSource.ToString("yyyy-MM-dd"), string.Empty, 33, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);
                AnnouncementItem announcementItem1 = Instantiate(this.announcementItem) as AnnouncementItem;
                announcementItem1.transform.parent = table.transform;
                announcementItem1.transform.localScale = this.announcementItem.transform.localScale;
                announcementItem1.AssignContent(itemData1);
                announcementItem1.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Count;

                _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.SystemAnnouncement].Add(announcementItem1);
            }

            if (YPData.notifications.loginAdsEvents != null && YPData.notifications.loginAdsEvents.Length > 0)
            {
                // MainMenu events are skipped. Any other event is shown only while the server time
                // is in the range from start (inclusive) to end (exclusive), so an event whose end
                // equals the current time is left out.
                YPData.notifications.loginAdsEvents.ForEach((loginAdsEvent, i) =>
                {
                    if (loginAdsEvent.type == ReturnJSONData.LoginData.LoginAdsType.MainMenu) return;

                    DateTime timeSource = ServerTime.getCurrentDateTime();
                    DateTime start = ServerTime.getServerTimestampLocalDateTime(loginAdsEvent.startTimestamp);
                    DateTime end = ServerTime.getServerTimestampLocalDateTime(loginAdsEvent.endTimestamp);
                    if (timeSource.CompareTo(start) >= 0 && timeSource.CompareTo(end) < 0)
                    {
                        var eventData = new AnnouncementItemData(loginAdsEvent);

                        var eventItem = Instantiate(this.announcementItem) as AnnouncementItem;
                        eventItem.transform.parent = table.transform;
                        eventItem.transform.localScale = this.announcementItem.transform.localScale;
                        eventItem.AssignContent(eventData);
                        eventItem.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.CalculatedAnnouncement].Count;

                        _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.CalculatedAnnouncement].Add(eventItem);
                    }
                });
            }

            // All urgent stages share one item on the calculated page. The stage times come from
            // the data list attached in urgents, not from the text.
            var urgentStages = YPData.notifications.urgentStages;
            if (urgentStages != null && urgentStages.Length > 0)
            {
                string content = string.Empty;
                List<AnnouncementItemData.UrgentStage> urgents = new List<AnnouncementItemData.UrgentStage>();
                for (int i = 0; i < urgentStages.Length; i++)
                {
                    var s = urgentStages[i];
                    AnnouncementItemData.UrgentStage u = new AnnouncementItemData.UrgentStage();
                    u.stageId = s.stageId;
                    string stageName = YPData.floors.GetStageName(s.stageId);
                    // The timezone is in hours, so it is converted to seconds before shifting the
                    // timestamp. A LocalTimezone of 8 adds 28800 seconds.
                    u.startTime = GameMaths.SecondsToDateTime(s.startTimestamp + (ServerTime.LocalTimezone * 60L * 60L));
                    u.endTime = GameMaths.SecondsToDateTime(s.endTimestamp + (ServerTime.LocalTimezone * 60L * 60L));

                    // Each stage contributes its name line followed by a 12-hour time-range line
                    // wrapped in an NGUI color tag. A newline is inserted before every stage after
                    // the first.
                    if (i > 0)
                    {
                        content += Environment.NewLine;
                    }
                    content += stageName + Environment.NewLine +
                        "[DFE1BC]" + u.startTime.ToString("hh:mm tt") + " - " + u.endTime.ToString("hh:mm tt") + "[-]";
                    urgents.Add(u);
                }

                var urgentData = new AnnouncementItemData(ReturnJSONData.LoginData.LoginAdsType.Urgent,
                    content, ServerTime.getCurrentDateTime().ToString("yyyy-MM-dd"), string.Empty, 0, 0, string.Empty, null, string.Empty, string.Empty, string.Empty);
                // The joined text goes into the constructor, but content is then cleared and the
                // stage list is attached before AssignContent reads the data.
                urgentData.content = string.Empty;
                urgentData.urgents = urgents;

                var urgentItem = Instantiate(this.announcementItem) as AnnouncementItem;
                urgentItem.transform.parent = table.transform;
                urgentItem.transform.localScale = this.announcementItem.transform.localScale;
                urgentItem.AssignContent(urgentData);
                urgentItem.itemIndex = _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.CalculatedAnnouncement].Count;

                _announcementItemsByPage[(int)ANNOUNCEMENTTYPE.CalculatedAnnouncement].Add(urgentItem);
            }

            // The template is destroyed once every clone has been made from it.
            Destroy(this.announcementItem.gameObject);
            // The last item on each page hides its tail widget, and every item positions its
            // content before the first layout pass.
            foreach (var itemArray in _announcementItemsByPage)
            {
                if (itemArray.Count > 0)
                {
                    for (int i = 0; i < itemArray.Count; i++)
                    {
                        if (i == itemArray.Count - 1)
                        {
                            UIWidget tail = itemArray[i].tail;
                            if (tail != null)
                            {
                                tail.gameObject.SetActive(false);
                            }
                        }

                        itemArray[i].ContentPosition();
                    }
                }
            }

            Reposition();

            // On 16:9 screens, the table starts half the clip region's height up. The w component
            // of baseClipRegion is the region's height.
            if ((StupidPositioning.StupidGetResolution() == Resolution.W16H9))
            {
                var region = scrollViewSetterPanel.baseClipRegion;
                table.transform.localPosition = new Vector3(0, region.w / 2);
            }

            // One second later the dialog switches to page 0, and after another second it is
            // marked ready. IsFinishSetup therefore reports false for at least two seconds after
            // this call.
            GameTools.DoAction(() =>
            {
                currentPage = 0;
                GameTools.DoAction(() => _isReady = true, 1F);
            }, 1F);
        }
        Watchdog.Log("<color=#ff0000ff>" + "AnnouncementDialog fresh ends" + ">>" + "RefreshContent end: " + Watchdog.ReadTimer("CheckABUpdate", true) + " ms ***" + "</color>");
    }

    /// <summary>
    /// Resets every item on both pages, skipping a page list that is still null, and puts the
    /// vertical scroll bar back to the top. Resetting all pages, not just the current one, means a
    /// later page switch never shows stale state.
    /// </summary>
    public void Reset(bool setStatic = false)
    {
        if (!_isItemsPosChanging)
        {
            SetStatic(true);
        }

        _announcementItemsByPage.ForEach((items, i) =>
        {
            if (items == null) return;

            items.ForEach(announcementItem => { announcementItem.Reset(); });
        });

        UIScrollView sv = scrollViewSetterPanel.GetComponent<UIScrollView>();
        if (sv != null && sv.verticalScrollBar != null)
        {
            sv.verticalScrollBar.value = 0;
        }
    }

    void UpdateBackground()
    {
        _isShowStatusBar = YPData.setting.isShowStatusBar;
    }

    /// <summary>
    /// Ignored while a layout pass is pending, or while the Live2D manager is both showing and
    /// loading. Otherwise it asks MenuMainController to reset its dialog. Start also calls this to
    /// close the dialog after its first frame.
    /// </summary>
    public void OnCloseButtonClicked()
    {
        if (_coPosition)
        {
            return;
        }
        Live2DManager l2dManager = Live2DManager.GetInstance();
        if (l2dManager != null && l2dManager.isShowing && l2dManager.isLoading)
        {
            return;
        }

        if (MenuSceneSingleton<MenuMainController>.GetInstance() != null)
        {
            MenuSceneSingleton<MenuMainController>.GetInstance().DialogReset(false);
        }
    }

    /// <summary>
    /// Handling the dialog's next button clicked event.
    /// </summary>
    public void OnNextButtonClicked()
    {
        // Uses the same guards as the close button, so a page switch cannot interrupt a layout
        // pass or a Live2D load.
        if (_coPosition)
        {
            return;
        }
        Live2DManager l2dManager = Live2DManager.GetInstance();
        if (l2dManager != null && l2dManager.isShowing && l2dManager.isLoading)
        {
            return;
        }

        // CalculatedAnnouncement moves to SystemAnnouncement, and any other page goes back to 0.
        // Reposition afterwards stacks the newly active items.
        if (currentPage == (int)ANNOUNCEMENTTYPE.CalculatedAnnouncement)
        {
            currentPage = (int)ANNOUNCEMENTTYPE.SystemAnnouncement;
        }
        else
        {
            currentPage = 0;
        }
        Reposition();
    }

    /// <summary>
    /// Closes the dialog through DialogReset before shifting the menu's middle content to 23, the
    /// value also stored on the reward item.
    /// </summary>
    public void GoToReward()
    {
        MenuSceneSingleton<MenuMainController>.GetInstance().DialogReset(false);
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(23);
    }

    public void GoToFriendRequest()
    {
        // Same as GoToReward, but shifts to 33, the value also stored on the friend-request item.
        MenuSceneSingleton<MenuMainController>.GetInstance().DialogReset(false);
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
    }

    public void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// check all item data setup is all done and every item is ready to display.
    /// </summary>
    /// <returns></returns>
    public bool IsFinishSetup()
    {
        // Ready only after the delayed page switch has completed and every item on both pages
        // reports isDisplayReady. A page list that is still null is skipped rather than counted as
        // not ready.
        if (!_isReady)
        {
            return false;
        }

        for (int i = 0; i < _announcementItemsByPage.Length; i++)
        {
            if (_announcementItemsByPage[i] != null)
            {
                for (int j = 0; j < _announcementItemsByPage[i].Count; j++)
                {
                    if (!_announcementItemsByPage[i][j].isDisplayReady)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public void SetCurrentItemActive(bool isActive)
    {
        // Affects only the current page's items. MarkAsChanged makes NGUI rebuild each title label
        // when it becomes visible again.
        _announcementItemsByPage[currentPage].ForEach(announcementItem =>
        {
            announcementItem.gameObject.SetActive(isActive);
            announcementItem.title.MarkAsChanged();
        });
    }

    /// <summary>
    /// Hide announcement item body to default state.
    /// </summary>
    public void HideAllItemContent()
    {
        // Collapses every item on the current page and then lays them out again. If a layout pass
        // is already pending, Reposition does nothing, so the collapsed sizes apply only once a
        // later pass runs.
        _announcementItemsByPage[currentPage].ForEach(announcementItem =>
        {
            announcementItem.CollapseContent();
        });
        Reposition();
    }

    public void FinishReset()
    {
        // Stops the stored layout coroutine and clears the pending flag, so the close and next
        // buttons and Reposition respond again straight away.
        if (_coRepos != null)
        {
            StopCoroutine(_coRepos);
            _coRepos = null;
        }
        _coPosition = false;
    }

    /// <summary>
    /// Requires RefreshContent to have filled both page lists, because every list is added to
    /// allItem. Each URL key in an item's needDown is queued once, and only if it is not cached
    /// yet. No coroutine starts when there are no items or nothing to fetch.
    /// </summary>
    public void DownloadBanners()
    {
        List<AnnouncementItem> allItem = new List<AnnouncementItem>();
        List<string> needDown = new List<string>();
        foreach (var list in _announcementItemsByPage)
        {
            allItem.AddRange(list);
        }
        foreach (var item in allItem)
        {
            foreach (var tup in item.needDown)
            {
                var url = tup.Key;
                if (dictAnnouncementContentImages.ContainsKey(url))
                {
                    continue;
                }
                if (needDown.Contains(url))
                {
                    continue;
                }

                needDown.Add(url);
            }
        }
        if (allItem.Count > 0 && needDown.Count > 0)
        {
            StartCoroutine(DownloadImage(allItem, needDown));
        }
    }

    private IEnumerator DownloadImage(List<AnnouncementItem> allItem, List<string> needDown)
    {
        // Downloads run one after another, because each API coroutine is yielded before the next
        // begins. Every completed texture is cached and offered to every item on both pages
        // through SetContentImage.
        foreach (string url in needDown)
        {
            yield return API.GetInstance().DownloadImageAsTexture2DCoroutine(url, (tex) =>
            {
                dictAnnouncementContentImages[url] = tex;
                allItem.ForEach(item => item.SetContentImage(url, tex));
            });
        }
        // One layout pass runs after all downloads finish, so image sizes are included. It is
        // skipped if another pass is still pending.
        Reposition(false);
    }

    public void ScrollToBottom(UIWidget bottomWidget, bool isForce = false)
    {
    }

    public bool isLastItemAtPage(AnnouncementItem item)
    {
        // IndexOf returns -1 for an item not on the current page. On an empty page Count - 1 is
        // also -1, so an unknown item counts as last there.
        if (_announcementItemsByPage[currentPage].IndexOf(item) == _announcementItemsByPage[currentPage].Count - 1)
        {
            return true;
        }
        return false;
    }

    public void Reposition(bool force = false)
    {
        // A pass starts only if none is pending, unless force is set. A forced call starts a new
        // pass even while one is running. Every pass lays out from item 0.
        if (!_coPosition || force)
        {
            _coPosition = true;
            if (_coRepos != null)
            {
                StopCoroutine(_coRepos);
                _coRepos = null;
            }
            StartCoroutine(CoReposition(0, force));
        }
    }

    public IEnumerator CoReposition(int pointToItem, bool force = false)
    {
        // The background is switched off and on again at the start of every layout pass.
        background.gameObject.SetActive(false);
        background.gameObject.SetActive(true);
        var list = _announcementItemsByPage[currentPage];

        // Only while the dialog is showing or the pass is forced, each item whose anchors are not
        // yet OnStart updates its anchors once. It then freezes them to OnStart along with all
        // child widgets, inactive ones included. moreClickArea is kept on OnUpdate so its size
        // keeps following the content. Since frozen items are skipped, this pass runs once per
        // item.
        if (isShowing || force)
        {
            for (int i = 0; i < list.Count; i++)
            {
                AnnouncementItem item = list[i];
                if (item.widget.updateAnchors != UIRect.AnchorUpdate.OnStart)
                {
                    int before = item.widget.width;
                    item.widget.UpdateAnchors();
                    item.widget.updateAnchors = UIRect.AnchorUpdate.OnStart;
                    foreach (UIWidget w in item.GetComponentsInChildren<UIWidget>(true))
                    {
                        w.UpdateAnchors();
                        w.updateAnchors = UIRect.AnchorUpdate.OnStart;
                    }
                    UIWidget wid = item.moreClickArea.GetComponent<UIWidget>();
                    if (wid != null)
                    {
                        wid.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
                        wid.UpdateAnchors();
                    }
                }
            }
            yield return 0;
        }

        var region = scrollViewSetterPanel.baseClipRegion;

        Vector3 spF = scrollViewSetterPanel.transform.localPosition;
        Vector2 soF = scrollViewSetterPanel.clipOffset;

        // Items stack downward from y = -35, each taking its moreClickArea height. With active
        // items of heights 100 and 80, they sit at -35 and -135, y ends at -215 and height is 180.
        // Inactive items are sized but take no space.
        float height = 0;
        float y = -35f;
        float panY = 0;

        for (int i = 0; i < list.Count; i++)
        {
            AnnouncementItem item = list[i];
            // panY records the y at index pointToItem even if that item is inactive. With
            // pointToItem 0 it is -35.
            if (i == pointToItem)
            {
                panY = y;
            }

            item.CalcSize();
            item.ContentPosition();

            if (item.gameObject.activeInHierarchy)
            {
                item.name = "a" + i;
                item.transform.localPosition = new Vector3(0f, y, 0f);
                item.moreClickArea.GetComponent<UIWidget>().UpdateAnchors();
                float areaHeight = item.moreClickArea.size.y;
                y -= areaHeight;
                height += areaHeight;
            }
        }

        // With pointToItem 0, the offset works out to 0, or 6.5 on 3:4 and 2:3 screens. When its
        // absolute value exceeds the table height minus the panel height, it is replaced by the
        // negative of that difference. A table of 180 in a panel of 400 gives a difference of
        // -220, so the offset becomes 220.
        float offset = 0;
        Resolution reso = StupidPositioning.StupidGetResolution();
        if ((reso == Resolution.W3H4) || (reso == Resolution.W2H3))
        {
            offset = 6.5f;
        }

        UIWidget tw = table.GetComponent<UIWidget>();
        tw.width = Mathf.CeilToInt(scrollViewSetterPanel.width);
        tw.height = Mathf.CeilToInt(height);

        offset = panY + 0 + 35f + offset;
        if (Mathf.Abs(offset).CompareTo(tw.height - scrollViewSetterPanel.height) > 0)
        {
            offset = -(tw.height - scrollViewSetterPanel.height);
        }
        Vector3 spT = new Vector3(0f, -offset, 0f);
        Vector2 soT = new Vector2(0f, offset);

        UIScrollView scrollView = scrollViewSetterPanel.GetComponent<UIScrollView>();

        // The offset values are computed here, but positioning is left to the scroll view: it is
        // restricted to its bounds and sent a release, press and release sequence.
        scrollView.RestrictWithinBounds(true);
        scrollView.Press(false);
        scrollView.Press(true);
        scrollView.Press(false);

        yield return 0;

        if (scrollView != null)
        {
            // One frame later, scrolling stays enabled only when the stacked extent exceeds the
            // visible height. |y| includes the 35-unit top margin, so in the example above 215
            // against a 400-tall view turns scrolling off.
            bool outfit = Mathf.Abs(y).CompareTo(scrollViewSetterPanel.GetViewSize().y) > 0;
            scrollView.enabled = outfit;
            scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
        }

        yield return 0;

        // Clearing the flag and the handle here re-enables the close and next buttons and later
        // Reposition calls.
        _coPosition = false;
        _coRepos = null;
        yield break;
    }

    /// <summary>
    /// Count down to full to show how many time should be used to regain the stamina.
    /// </summary>
    private void UpdateStaminaAnnoun()
    {
        // Works only on an existing stamina item that is active in the hierarchy. Once stamina is
        // full the item deactivates itself and this method skips it, until a page switch activates
        // that page's items again.
        if (_staminaNotice != null && _staminaNotice.gameObject.activeInHierarchy)
        {
            if (YPData.userData.stamina < YPData.userData.maxStamina)
            {
                string userCL = YPData.userData.languageInUse;
                string text = LM.Text("LABEL_ANNOUNCEMENT_STAMINATIME", TranslationTable.MCSV);
                // When LM.Text returns the key unchanged, the prefix falls back to fixed text,
                // Chinese for "zh" or "gb" codes and English otherwise.
                if (text.Equals("LABEL_ANNOUNCEMENT_STAMINATIME"))
                {
                    if (userCL.StartsWith("zh") ||
                        userCL.StartsWith("gb"))
                    {
                        text = "體力滿時間剩餘: ";
                    }
                    else
                    {
                        text = "Stamina fully recover time remain: ";
                    }
                }
                // The custom format prints the TimeSpan's Hours, Minutes and Seconds components,
                // so 3725 seconds shows as 01:02:05. Whole days are dropped, so 90000 seconds
                // shows as 01:00:00.
                var ts = TimeSpan.FromSeconds(YPData.userData.fillStaminaInSecond);
                string time = string.Format("{0:hh\\:mm\\:ss}", ts);

                // For "zh" or "gb" codes the time is rewritten with Chinese unit characters. It
                // includes hours only when the total is at least one hour: 3725 seconds gives 1, 2
                // and 5 with their units, while 125 seconds gives just 2 minutes and 5 seconds.
                if (userCL.StartsWith("zh") ||
                    userCL.StartsWith("gb"))
                {
                    if (ts.TotalHours >= 1)
                    {
                        time = string.Format("{0}小時{1}分{2}秒", ts.Hours, ts.Minutes, ts.Seconds);
                    }
                    else
                    {
                        time = string.Format("{0}分{1}秒", ts.Minutes, ts.Seconds);
                    }
                }
                _staminaNotice.title.text = text + time;
            }
            else
            {
                _staminaNotice.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
