/*
 * Per-enemy overhead UI. Each frame it follows the enemy's HP anchor, projected from the scene
 * camera into the 2D UI camera, and it shows attribute, cooldown with an alert, and a two-layer HP
 * bar. The damage layer trails the real bar, easing down after a short delay so recent loss stays
 * visible. Init resets everything for reuse at a new position.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class EnemyUiScript : MonoBehaviour
{
    public UIWidget widget;
    public UISprite spriteAttribute;
    public UIProgressBar barHp;
    public UIProgressBar barHpDamage;
    public UILabel textCd;
    public GameObject goAlert;
    public UISprite spriteEnemySkillIcon;

    private int _posIdx = -1;
    private GoTween _hpDamageTween;
    private GoTween _alphaTween;

    private void Update()
    {
        BattleEnemy enemy;
        if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.TryGetValue(_posIdx, out enemy))
        {
            Vector3 screenPos = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToScreenPoint(enemy.hpUIPoint.position);
            Vector3 pos = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(screenPos);
            // Zeroing z keeps the widget on the UI plane.
            pos.z = 0f;
            transform.position = pos;
        }
    }

    public void Init(int posIdx, AttributeType attribute)
    {
        _posIdx = posIdx;
        if (_alphaTween != null)
        {
            _alphaTween.destroy();
            _alphaTween = null;
        }
        widget.alpha = 1f;
        spriteAttribute.spriteName = PublicString.elementIconBallString[(int)attribute];
        barHp.value = 1f;
        barHpDamage.value = 1f;
        goAlert.SetActive(false);
    }

    public void UpdateCD(int cd)
    {
        textCd.text = Mathf.Max(0, cd).ToString();
        // The alert shows at cooldown 1 or less, negatives included, while the label never shows
        // below 0.
        goAlert.SetActive(cd <= 1);
    }

    public void UpdateAlert()
    {
        BattleEnemy enemy;
        if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.TryGetValue(_posIdx, out enemy))
        {
            goAlert.SetActive(enemy.currentCd <= 1);
        }
    }

    public void UpdateEnemyHP(float hp, bool isAnimate)
    {
        hp = Mathf.Clamp01(hp);
        // Cancels any trailing animation so it cannot overwrite the new value.
        if (_hpDamageTween != null)
        {
            _hpDamageTween.destroy();
            _hpDamageTween = null;
        }
        barHp.value = hp;
        // Only a drop animates: going from 0.8 to 0.5, the front bar jumps to 0.5 and the damage
        // bar eases down from 0.8 over 0.4 s after a 0.2 s delay; a rise snaps both bars.
        if (isAnimate && hp < barHpDamage.value)
        {
            _hpDamageTween = Go.to(this, 0.4f, new GoTweenConfig().floatProp("HpDamageValue", hp).setEaseType(GoEase.CubicIn).setDelay(0.2f));
        }
        else
        {
            barHpDamage.value = hp;
        }
    }

    public void FadeOut(float duration)
    {
        if (_alphaTween != null)
        {
            _alphaTween.destroy();
        }
        _alphaTween = Go.to(this, duration, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEase.Linear));
    }

    //Tween Property//
    public float HpDamageValue
    {
        get { return barHpDamage.value; }
        set { barHpDamage.value = value; }
    }

    public float Alpha
    {
        get { return widget.alpha; }
        set { widget.alpha = value; }
    }
}
