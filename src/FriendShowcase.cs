/*
 * Shows another player's profile: account details plus up to five most-used heroes, leaders and
 * allies, each with a use count. moveInAPI fetches the data for uid, fills the panel and then asks
 * MenuController to show it. moveInAction and moveOutAction fade viewPanel in and out. GetInstance
 * finds the component under the menu's middle holder and caches it in a static field.
 */
using UnityEngine;
using static ReturnJSONData;

public class FriendShowcase : MonoBehaviour
{
    [Header("Viewer")]
    public UIPanel viewPanel;
    public UITable viewGrid;

    /// <summary>
    /// Player id that moveInAPI requests data for. It must be set before that call, and it is also
    /// shown as the displayed UID.
    /// </summary>
    [Header("Data")]
    public string uid = string.Empty;

    [Header("Components Transform")]
    public Transform viewer;
    public Transform viewAccount;
    public Transform viewLeader;
    public Transform viewHeroes;
    public Transform viewFriend;
    public Transform touchArea;
    public Transform scrollbar;
    public Transform headerHeroes;

    public UILabel accTitle;
    public UILabel accNameCapture;
    public UILabel accName;
    public UILabel accStatusCapture;
    public UILabel accStatus;
    public UILabel accUIDCapture;
    public UILabel accUID;
    public UILabel accLevelCapture;
    public UILabel accLevel;

    public UILabel UseHeroesTitle;
    public UILabel heroTitle5;
    public UILabel heroTitle;
    /// <summary>
    /// Whenever a section has data, its holder array is indexed 0 to 4, so it needs five slots.
    /// Each slot needs a CardButton child and a UILabel at NameTag/txt name.
    /// </summary>
    public Transform[] heroHolder;
    public UILabel leadTitle5;
    public UILabel leadTitle;
    public Transform[] leadHolder;
    public UILabel friendTitle5;
    public UILabel friendTitle;
    public Transform[] friendHolder;

    private static FriendShowcase _Instance = null;
    public static FriendShowcase GetInstance()
    {
        // The search passes true, so an inactive showcase is still found. Later calls reuse the
        // cached reference until the cached object is destroyed and compares equal to null.
        if (_Instance == null)
            _Instance = MenuSceneSingleton<MenuController>.GetInstance().goMiddleHolder.GetComponentInChildren<FriendShowcase>(true);
        return _Instance;
    }

    void Start()
    {

    }

    void Update()
    {
    }

    bool HasNetwork()
    {
        return true;
    }


    public void moveInAPI()
    {
        // The success callback fills the panel. The failure callback goes back through
        // BackAction(false) and returns false.
        if (HasNetwork())
            APICallHelper.GetFriendPortfolioData(
                   uid,
                   rtnData =>
                   {
                       // Caption labels are skipped when unassigned, unlike the data labels below,
                       // which are written without a check.
                       if (accTitle)
                           accTitle.text = LM.Text("LABEL_FRIENDINFO", "Friend Info", "好友資訊", null, TranslationTable.MCSV);
                       if (accNameCapture)
                           accNameCapture.text = LM.Text("LABEL_FDACC_NAME", "Name", "好友名稱", null, TranslationTable.MCSV);
                       if (accStatusCapture)
                           accStatusCapture.text = LM.Text("LABEL_FDACC_STATUS", "Status", "好友狀態", null, TranslationTable.MCSV);
                       if (accLevelCapture)
                           accLevelCapture.text = LM.Text("LABEL_FDACC_LEVEL", "Level", "好友等級", null, TranslationTable.MCSV);

                       if (UseHeroesTitle)
                           UseHeroesTitle.text = LM.Text("LABEL_ACC_CARDUSAGE", "Hero Deployment Record", "使用記錄", null, TranslationTable.MCSV);
                       if (heroTitle)
                           heroTitle.text = LM.Text("LABEL_MOSTHERO", "Most Frequently Used Heroes", "位最常使用英雄", null, TranslationTable.MCSV);
                       if (leadTitle)
                           leadTitle.text = LM.Text("LABEL_MOSTLEADER", "Most Frequently Used Leaders", "位最常使用隊長", null, TranslationTable.MCSV);
                       if (friendTitle)
                           friendTitle.text = LM.Text("LABEL_MOSTFRIENDLEADER", "Frequently Used Allies", "位最常使用戰友代表", null, TranslationTable.MCSV);





                       // A section is shown only when its array is present. An empty but non-null
                       // array still shows the section, with all five holders hidden.
                       bool isValidHeroes = rtnData.top5UsedMonster != null;
                       bool isValidLeader = rtnData.top5LeaderMonster != null;
                       bool isValidUsedHelper = rtnData.top5UsedHelperMonster != null;

                       accName.text = rtnData.name;
                       accStatus.text = rtnData.statusCaption;
                       accUID.text = uid;
                       accLevel.text = rtnData.level.ToString();
                       viewHeroes.SetActive(isValidHeroes);
                       viewLeader.SetActive(isValidLeader);
                       viewFriend.SetActive(isValidUsedHelper);
                       // Each entry is a pair: element 0 is the monster id looked up in MonsterDB
                       // to build the card, and element 1 is the use count formatted by
                       // ToCommaString and followed by the localized times label. Entries past the
                       // fifth are ignored, and holders past the array length are hidden, so three
                       // entries fill holders 0–2 and hide 3 and 4.
                       if (isValidHeroes)
                           for (int i = 0; i < 5; i++)
                           {
                               if (i < rtnData.top5UsedMonster.Length)
                               {
                                   Transform trans = heroHolder[i];
                                   trans.gameObject.SetActive(true);
                                   CardButton button = trans.GetComponentInChildren<CardButton>();
                                   CardButtonData cardData = new CardButtonData(new Card(MonsterDB.GetMonsterDataDic(rtnData.top5UsedMonster[i][0])), false);
                                   button.Init(cardData, null, true, false, true);
                                   UILabel label = trans.PathComponent<UILabel>(new string[] { "NameTag", "txt name" });
                                   label.text = PublicString.ToCommaString(rtnData.top5UsedMonster[i][1]) + " " + LM.Text("LABEL_TIMES");
                               }
                               else
                               {
                                   heroHolder[i].gameObject.SetActive(false);
                               }
                           }
                       // Leaders follow the same fill-or-hide pattern as heroes, using their own
                       // array and holders.
                       if (isValidLeader)
                           for (int i = 0; i < 5; i++)
                           {
                               if (i < rtnData.top5LeaderMonster.Length)
                               {
                                   Transform trans = leadHolder[i];
                                   trans.gameObject.SetActive(true);
                                   CardButton button = trans.GetComponentInChildren<CardButton>();
                                   CardButtonData cardData = new CardButtonData(new Card(MonsterDB.GetMonsterDataDic(rtnData.top5LeaderMonster[i][0])), false);
                                   button.Init(cardData, null, true, false, true);
                                   UILabel label = trans.PathComponent<UILabel>(new string[] { "NameTag", "txt name" });
                                   label.text = PublicString.ToCommaString(rtnData.top5LeaderMonster[i][1]) + " " + LM.Text("LABEL_TIMES");
                               }
                               else
                               {
                                   leadHolder[i].gameObject.SetActive(false);
                               }
                           }
                       // Allies follow the same pattern again, with the helper array and
                       // friendHolder.
                       if (isValidUsedHelper)
                           for (int i = 0; i < 5; i++)
                           {
                               if (i < rtnData.top5UsedHelperMonster.Length)
                               {
                                   Transform trans = friendHolder[i];
                                   trans.gameObject.SetActive(true);
                                   CardButton button = trans.GetComponentInChildren<CardButton>();
                                   CardButtonData cardData = new CardButtonData(new Card(MonsterDB.GetMonsterDataDic(rtnData.top5UsedHelperMonster[i][0])), false);
                                   button.Init(cardData, null, true, false, true);
                                   UILabel label = trans.PathComponent<UILabel>(new string[] { "NameTag", "txt name" });
                                   label.text = PublicString.ToCommaString(rtnData.top5UsedHelperMonster[i][1]) + " " + LM.Text("LABEL_TIMES");
                               }
                               else
                               {
                                   friendHolder[i].gameObject.SetActive(false);
                               }
                           }
                       // The shared heading stays visible if any of the three sections has data.
                       headerHeroes.gameObject.SetActive(isValidUsedHelper || isValidHeroes || isValidLeader);

                       // The table is repositioned after every activation change so that hidden
                       // holders and sections are laid out again, and only then is the view moved
                       // in.
                       viewGrid.Reposition();
                       MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();

                   },
                   failData =>
                   {
                       // A failed request leaves the panel unfilled and returns to the previous
                       // view.
                       MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
                       return false;
                   }
               );
    }


    public void moveInAction()
    {
        gameObject.SetActive(true);

        // Anchors and table layout are refreshed right after activation, so the panel is laid out
        // before it fades in.
        viewPanel.UpdateAnchors();
        viewGrid.Reposition();

        // Earlier fades on viewPanel are stopped first so a running fade-out does not compete with
        // this one. Alpha rises from 0 to 1 over 0.2 s and reaches 0.25 at a quarter of the
        // duration.
        EasyCoroutine.StopAllCoroutine(viewPanel.gameObject, false, false);
        EasyTimer.External(viewPanel.gameObject, false)
            .SetDuration(0.2f)
            .SetOnProcess((s) =>
            {
                viewPanel.alpha = Mathf.Lerp(0, 1, s.percentage);
            })
            .Call();
    }

    public void moveOutAction()
    {
        // The fade-out only lowers alpha to 0; the game object stays active, unlike the request
        // buttons' exit, which deactivates its object.
        EasyCoroutine.StopAllCoroutine(viewPanel.gameObject, false, false);
        EasyTimer.External(viewPanel.gameObject, false)
            .SetDuration(0.2f)
            .SetOnProcess((s) =>
            {
                viewPanel.alpha = Mathf.Lerp(1, 0, s.percentage);
            })
            .Call();
    }
}
