/*
 * Fills one leaderboard row from a UserRankData: rank styling, level, score, name, rank text, the
 * helper card's cooldown, level, icon and element, and a six-slot team view. The row holds two
 * views, textContent and teamContent; Setup always returns to the text view without animation, and
 * OnClick crossfades between them. isSwitching blocks further toggles until the team fade
 * finishes. SetScoreFormat and Setup are virtual, so a subclass can change the score template or
 * extend the fill.
 */
using UnityEngine;
using System.Collections.Generic;
using static ReturnJSONData;

public class UserRankBox : MonoBehaviour
{


    [SerializeField]
    protected UILabel lblScore;
    [SerializeField]
    protected UILabel lblRank;
    [SerializeField]
    protected UILabel lblName;
    [SerializeField]
    protected UILabel lblCoolDown;
    [SerializeField]
    protected UILabel lblLevel;
    [SerializeField]
    protected UILabel lblTeam;

    [SerializeField]
    protected UISprite sptIcon;
    [SerializeField]
    protected UISprite sptElementBall;

    [SerializeField]
    protected UISprite sptHighLight;
    [SerializeField]
    protected UISprite sptHighLightBig;
    [SerializeField]
    protected UISprite sptRank;
    [SerializeField]
    protected UISprite sptCrown;
    [SerializeField]
    protected UISprite sptBackground;

    [SerializeField]
    protected UISprite sptEmptyIcon;

    [SerializeField]
    protected UISprite sptMonsterIconFrame;
    [SerializeField]
    protected UISprite sptMonsterIcon;
    [SerializeField]
    protected UISprite[] sptMonsterIconFrames;
    [SerializeField]
    protected UISprite[] sptMonsterIcons;
    [SerializeField]
    protected UISprite[] sptEmptyIcons;

    [SerializeField]
    protected UILabel lblFriend;
    [SerializeField]
    protected UIWidget textContent;
    [SerializeField]
    protected UIWidget teamContent;

    protected string formatScore = string.Empty;
    /// <summary>
    /// Rank sprite names are built by appending the rank number, giving crown_2 and ranking_2 for
    /// second place.
    /// </summary>
    protected string spriteCrown = "crown_";
    protected string spriteRank = "ranking_";
    /// <summary>
    /// Indices 0 to 2 serve ranks 1 to 3, and index 3 serves every rank from 4 to 200; colorTop and
    /// colorBottom cover only the first three ranks.
    /// </summary>
    protected string[] spriteBackgrounds = new string[] { "bg_gold", "bg_silver", "bg_copper", "listview_type8" };
    protected string[] spriteHighlights = new string[] { "hl_gold", "hl_silver", "hl_copper", "listview_frame_info_type8" };
    protected string[] spriteBigHighlights = new string[] { "hl_gold_big", "hl_silver_big", "hl_copper_big", "hl_normal_big" };
    protected string[] colorTop = new string[] { "#ffff58", "#f0f0f0", "#ffca9b" };
    protected string[] colorBottom = new string[] { "#dba13a", "#939393", "#bc5e27" };

    protected UserRankData userRankData;

    protected bool isTextContent;
    protected bool isSwitching;
    protected bool isSelfData;


    protected virtual void Start ()
    {
    }

    void Update ()
    {
	
	}

    public virtual void Setup(UserRankData _userRankData)
    {
        this.lblFriend.text = LM.Text("LABEL_ALLY", TranslationTable.MCSV);
        // The score template is read here because SetScore formats with it a few lines later.
        this.SetScoreFormat();

        this.userRankData = _userRankData;
        this.SetStyle(_userRankData.rank);
        this.SetLevel(_userRankData.level);
        this.SetScore(_userRankData.score);
        this.SetName(_userRankData.name);
        this.SetRank(_userRankData.RankToString());
        this.SetCoolDown(_userRankData.helperCard.activeSkillCount, _userRankData.helperCard.level);
        this.SetMonsterIcon(_userRankData.helperCard.monsterId);
        this.SetElementBall((int)_userRankData.helperCard.attribute);
        this.SetTeamMember(_userRankData.teamMembers);

        this.isTextContent = true;
        this.SwitchContent(this.isTextContent, true);
    }

    protected virtual void SetScoreFormat()
    {
        this.formatScore = LM.Text("LABEL_LEADERBOARD_SCORE", TranslationTable.MCSV);
    }

    private void SetStyle(int _rank)
    {
        // Ranks of 0 or below, or above 200, leave the styling from the previous setup unchanged.
        if (_rank <= 0) return;

        // Rank 2 gives crown_2, ranking_2, bg_silver and hl_silver, plus a gradient from #f0f0f0
        // to #939393 on the rank label.
        if (_rank>0 && _rank <= 3)
        {
            this.sptCrown.gameObject.SetActive(true);
            this.sptCrown.spriteName = this.spriteCrown + _rank.ToString();
            this.sptRank.spriteName = this.spriteRank + _rank.ToString();
            this.sptBackground.spriteName = this.spriteBackgrounds[_rank-1];
            this.sptHighLight.spriteName = this.spriteHighlights[_rank - 1];
            this.sptHighLightBig.spriteName = this.spriteBigHighlights[_rank - 1];
            this.lblRank.applyGradient = true;
            this.lblRank.gradientTop = GameTools.ColorFromHex(this.colorTop[_rank - 1]);
            this.lblRank.gradientBottom = GameTools.ColorFromHex(this.colorBottom[_rank - 1]);
        }
        else if(_rank>=4 && _rank <= 200)
        {
            this.sptCrown.gameObject.SetActive(false);
            this.sptRank.spriteName = this.spriteRank + 4.ToString();
            this.sptBackground.spriteName = this.spriteBackgrounds[3];
            this.sptHighLight.spriteName = this.spriteHighlights[3];
            this.sptHighLightBig.spriteName = this.spriteBigHighlights[3];
            this.lblRank.applyGradient = false;
        }
    }

    private void SetLevel(int _level)
    {
        this.lblLevel.text = string.Format("Lv {0}", _level);
    }

    private void SetScore(int _score)
    {
        this.lblScore.text = string.Format(this.formatScore, _score);
    }

    private void SetName(string _name)
    {
        this.lblName.text = _name;
        // Refreshes the label's anchors right after the text change instead of waiting for NGUI's
        // own update.
        this.lblName.UpdateAnchors();

    }

    public void SetRank(string _rank)
    {
        this.lblRank.text = _rank;
    }

    private void SetCoolDown(int _coolDown, int _level)
    {
        // Produces two lines, such as "CD: 5" followed by "Lv.10".
        this.lblCoolDown.text = string.Format("CD: {0}\nLv.{1}", _coolDown, _level);
    }

    private void SetMonsterIcon(int _id)
    {
        this.SetIconSprite(_id, this.sptIcon);
    }

    private void SetElementBall(int _attribute)
    {
        // The helper card's attribute value indexes the element ball sprite table directly.
        this.sptElementBall.spriteName = PublicString.elementIconBallString2[_attribute];
    }

    private void SetTeamMember(List<UserRankData.TeamMember> _teamMembers)
    {
        // With no team, every slot, including the single leader slot, shows its empty placeholder,
        // and the label switches to the no-team text.
        if (_teamMembers == null || _teamMembers.Count == 0)
        {
            this.lblTeam.text = LM.Text("LABEL_LEADERBOARD_NOTEAM", TranslationTable.MCSV);

            for (int i = 0; i < 6; ++i)
            {
                this.sptMonsterIcons[i].gameObject.SetActive(false);
                this.sptMonsterIconFrames[i].gameObject.SetActive(false);
                this.sptEmptyIcons[i].gameObject.SetActive(true);
            }

            this.sptMonsterIcon.gameObject.SetActive(false);
            this.sptMonsterIconFrame.gameObject.SetActive(false);
            this.sptEmptyIcon.gameObject.SetActive(true);

            return;
        }

        this.lblTeam.text = LM.Text("LABEL_LEADERBOARD_TEAM", TranslationTable.MCSV);

        // The single slot shows the first member, then all six slots are filled from indices 0 to
        // 5, so a non-empty list must hold at least six entries; a slot whose monsterId is 0 shows
        // its placeholder.
        this.SetIconSprite(_teamMembers[0].monsterId, this.sptMonsterIcon, this.sptMonsterIconFrame, this.sptEmptyIcon);

        for (int i = 0; i < 6; ++i)
        {
            this.SetIconSprite(_teamMembers[i].monsterId, this.sptMonsterIcons[i], this.sptMonsterIconFrames[i], this.sptEmptyIcons[i]);
        }
    }

    private void SetIconSprite(int _id, UISprite _sptIcon, UISprite _sptFrame = null, UISprite _sptEmpty = null)
    {
        // Id 0 marks an empty slot: the icon and frame are hidden and the placeholder is shown.
        if(_id == 0)
        {
            _sptIcon.gameObject.SetActive(false);

            if (_sptFrame != null)
            {
                _sptFrame.gameObject.SetActive(false);
            }

            if (_sptEmpty != null)
            {
                _sptEmpty.gameObject.SetActive(true);
            }

            return;
        }

        Monster _monster = Monster.CreateWithId(_id);

        // An id that yields no monster returns early and leaves the sprites as they were.
        if (_monster == null || _monster.id == 0) 
            return;

        int atlasIndex;
        // The sprite sheet id picks which monster atlas holds the icon and also becomes the icon's
        // depth.
        atlasIndex = GameMaths.GetMonsterSpriteSheetId(_monster.id);

        if (ResourcesManager.GetInstance() != null)
        {
            _sptIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[atlasIndex];
        }

        _sptIcon.spriteName = _monster.id.ToString();
        _sptIcon.height = 85;
        _sptIcon.gameObject.SetActive(true);
        _sptIcon.setDepth(atlasIndex);

        if (_sptFrame != null)
        {
            _sptFrame.gameObject.SetActive(true);
            // The frame sprite is chosen by the monster's attribute.
            _sptFrame.spriteName = PublicString.elementIconFrameString[(int)_monster.attribute];
        }

        if (_sptEmpty != null)
        {
            _sptEmpty.gameObject.SetActive(false);
        }
    }

    private void SwitchContent(bool _isTextContent, bool _isForceSwitch = false)
    {
        // While a crossfade runs, every switch request is ignored, forced ones included.
        if (this.isSwitching) return;

        if (!_isForceSwitch)
        {
            // Only the team fade carries the callback, so isSwitching clears when that fade ends.
            this.isSwitching = true;

            System.Action callback = () =>
            {
                this.isSwitching = false;
            };
            this.FadeInOut(this.textContent.gameObject, _isTextContent);
            this.FadeInOut(this.teamContent.gameObject, !_isTextContent, callback);
        }
        else
        {
            // A forced switch sets alpha directly, with no tween, and never sets isSwitching.
            this.textContent.alpha = _isTextContent ? 1f : 0f;
            this.teamContent.alpha = _isTextContent ? 0f : 1f;
        }
    }

    private void FadeInOut(GameObject _go, bool _show, System.Action _callback=null)
    {
        float _from = _show ? 0f : 1f;
        float _to = _show ? 1f : 0f;
        float _time = _show ? AnimationTime.MenuTransitionFadeIn : AnimationTime.MenuTransitionFadeOut;
        UITweener.Method _method = _show ? UITweener.Method.EaseIn : UITweener.Method.EaseOut;

        GameTools.TweenAlpha(_go, _from, _to, _time, _method, _callback);
    }

    public virtual void OnClick()
    {
        // Clicks during a fade are dropped so isTextContent stays in step with the view that is
        // shown.
        if (this.isSwitching) return;
       
        this.isTextContent = !this.isTextContent;
        this.SwitchContent(this.isTextContent);
    }

}
