/*
 * Shows a fading info panel for the enemy at a given position. Init fills in name, attribute icon,
 * cooldown and, when the enemy has a skill, its name and description. Show moves the panel to the
 * enemy's hit-point height and fades it in, while Hide fades it out and then deactivates it. Each
 * fade destroys the previous tween, so a Show during a Hide cancels the pending deactivation.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class EnemyInformationPanel : MonoBehaviour
{
    public GameObject goPanel;
    public UIWidget widgetPanel;
    public UILabel textName;
    public UISprite spriteAttribute;
    public UILabel textCd;
    public GameObject goSkill;
    public UILabel textSkillName;
    public UILabel textSkillDescription;

    GoTween _alphaTween;

    public void Init(int posPt)
    {
        BattleEnemy enemy;
        // An unknown position leaves the panel's previous contents in place.
        if (!BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.TryGetValue(posPt, out enemy))
        {
            return;
        }
        textName.text = LM.Text("MonsterName_" + enemy.enemyData.Id, TranslationTable.MCSV);
        spriteAttribute.spriteName = PublicString.elementIconBallString[(int)enemy.Attribute];
        textCd.text = enemy.currentCd.ToString();
        goSkill.SetActive(enemy.SkillId > 0);
        if (enemy.SkillId > 0)
        {
            textSkillName.text = enemy.enemyData.SkillName;
            textSkillDescription.text = enemy.enemyData.Skill;
        }
    }

    public void Show(int posPt)
    {
        BattleEnemy enemy;
        if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.TryGetValue(posPt, out enemy))
        {
            // Projects the 3D hit point through the scene camera to screen space, then into the 2D
            // UI camera's world; only y is kept, so the panel stays centred at x 0.
            Vector3 screenPos = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToScreenPoint(enemy.hitPoint.position);
            Vector3 pos = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(screenPos);
            goPanel.transform.position = GameTools.V3(0f, pos.y, 0f);
        }
        if (!goPanel.activeSelf)
        {
            // Starting from alpha 0 makes the first fade run from invisible and not from a stale
            // alpha.
            PanelAlpha = 0f;
            goPanel.SetActive(true);
        }
        _Fade(1f);
    }

    public void Hide()
    {
        _Fade(0f).setOnCompleteHandler(c =>
        {
            goPanel.SetActive(false);
        });
    }

    GoTween _Fade(float alpha)
    {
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
