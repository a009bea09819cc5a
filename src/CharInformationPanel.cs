/*
 * Fills and shows a pop-up with one teammate's name, level, attribute, stats, active skills with
 * cooldowns and leader skill, and fades it in or out. Init loads the data; a missing teammate
 * makes it return early and leaves the previous contents. All fading goes through one alpha tween
 * on PanelAlpha.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class CharInformationPanel : MonoBehaviour
{
    public UIWidget widgetPanel;
    public UILabel textName;
    public UILabel textLevel;
    public UISprite spriteAttribute;
    public UILabel textHp;
    public UILabel textAtk;
    public UILabel textRec;
    public UILabel[] textSkillName;
    public UILabel[] textSkillDescription;
    public UILabel[] textSkillCd;
    public GameObject goLeaderSkill;
    public UILabel textLeaderSkillName;
    public UILabel textLeaderSkillDescription;

    GoTween _alphaTween;

    public void Init(int charIdx)
    {
        TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(charIdx);
        if (teammate == null)
        {
            return;
        }
        Card card = teammate.Card;
        textName.text = card.name;
        textLevel.text = "Lv." + card.level;
        spriteAttribute.spriteName = PublicString.elementIconBallString[(int)teammate.Attribute];
        textHp.text = PublicString.ToCommaString(teammate.Hp);
        textAtk.text = PublicString.ToCommaString(teammate.Atk);
        textRec.text = PublicString.ToCommaString(teammate.Recovery);
        for (int i = 0; i < textSkillName.Length; i++)
        {
            // A row shows only for an index below the teammate's skill count that also has a
            // nonzero skill id; the other rows are hidden.
            bool hasSkill = i < teammate.NumOfActiveSkill && teammate.ActiveSkillId(i) != 0;
            textSkillName[i].gameObject.SetActive(hasSkill);
            textSkillDescription[i].gameObject.SetActive(hasSkill);
            textSkillCd[i].gameObject.SetActive(hasSkill);
            if (hasSkill)
            {
                textSkillName[i].text = card.activeSkillList[i].name;
                textSkillDescription[i].text = card.ActiveSkillDescription(i);
                // Shows the remaining cooldown over the total: a cooldown of 8 with a current
                // value of 3 gives "5/8". The remainder never drops below 0.
                textSkillCd[i].text = Mathf.Max(0, teammate.SkillCD(i) - teammate.CurrentSkillCD) + "/" + teammate.SkillCD(i);
            }
        }
        // Leaders and allies show their leader skill when its id is nonzero. activeSelf reads the
        // state that was just set, so the text is filled only when the section is shown.
        bool isLeader = teammate.Type == TeamMemberType.Leader || teammate.Type == TeamMemberType.Ally;
        goLeaderSkill.SetActive(isLeader && teammate.LeaderSkillId != 0);
        if (goLeaderSkill.activeSelf)
        {
            textLeaderSkillName.text = card.leaderSkill.name;
            textLeaderSkillDescription.text = card.leaderSkill.description;
        }
    }

    public void Show()
    {
        PanelAlpha = 0f;
        gameObject.SetActive(true);
        _Fade(1f);
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        // The panel is deactivated only after the fade-out tween completes.
        _Fade(0f).setOnCompleteHandler(c =>
        {
            gameObject.SetActive(false);
        });
    }

    GoTween _Fade(float alpha)
    {
        // Destroying any running tween keeps a fade-in and a fade-out from both writing the alpha.
        if (_alphaTween != null)
        {
            _alphaTween.destroy();
        }
        _alphaTween = Go.to(this, 0.15f, new GoTweenConfig().floatProp("PanelAlpha", alpha).setEaseType(GoEase.CubicOut));
        return _alphaTween;
    }

    //Tween Property//
    public float PanelAlpha
    {
        get { return widgetPanel.alpha; }
        set { widgetPanel.alpha = value; }
    }
}
