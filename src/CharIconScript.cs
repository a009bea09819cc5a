/*
 * Drives one character icon on the battle screen. Press and click are forwarded to the battle GUI
 * with the icon's index. Attack values pop up as multiplier and damage labels that count toward
 * their targets while the icon lifts. Go tweens set the labels by name through the MultiplierValue
 * and DamageValue properties. The fade and move-down methods return enumerators that the caller
 * must run. Bound effect objects are owned here and destroyed when replaced or removed.
 */
using System.Collections;
using UnityEngine;

using GoEase = GoEaseType;

public class CharIconScript : MonoBehaviour
{
    const float _moveUpOffset = 20f;

    public Transform tIcon;
    public UIWidget widgetMultiplier;
    public UILabel textMultiplier;
    public UIWidget widgetDamage;
    public UILabel textDamage;
    public GameObject goSkillReady;
    public GameObject[] goCastSkillEffect;

    private int _index = -1;
    private float _iconY;
    private bool _isMoveUp;
    private float _multiplier;
    private int _damage;
    private GoTween _multiplierTween;
    private GoTween _damageTween;
    private GameObject _goBind;
    private GameObject _goBindActiveSkill;

    private void Awake()
    {
        // The object's name is the character index: a name of "3" gives 3, and a non-numeric name
        // gives 0, since TryParse writes 0 on failure.
        int.TryParse(gameObject.name, out _index);
        _iconY = tIcon.localPosition.y;
        widgetMultiplier.gameObject.SetActive(false);
        widgetDamage.gameObject.SetActive(false);
        goSkillReady.SetActive(false);
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowCharInformation(_index);
        }
        else
        {
            BaseSingleton<Battle2DGui>.GetInstance().HideCharInformation();
        }
    }

    private void OnClick()
    {
        BaseSingleton<Battle2DGui>.GetInstance().ActivateCharSkill(gameObject);
    }

    public void ShowCharAttackUi(int orgAttack, float finalAttack, AttributeType attribute, AttackType attackType, AttackAmount attackAmount, bool isFinal)
    {
        Color color = BaseSingleton<Battle2DGui>.GetInstance().GetAttributeColor(attribute, attackType);
        if (isFinal)
        {
            textDamage.color = color;
            _ShowWidget(widgetDamage);
            // Only one tween may write a label at a time, so the older tween is destroyed before
            // the new one starts.
            if (_damageTween != null)
            {
                _damageTween.destroy();
            }
            DamageValue = orgAttack;
            _damageTween = Go.to(this, AnimationTime.ChargeTime, new GoTweenConfig().intProp("DamageValue", (int)finalAttack).setEaseType(GoEase.CubicOut));
        }
        else
        {
            textMultiplier.color = color;
            // The count restarts from orgAttack only while the label is hidden. While it is
            // showing, the new tween continues from the value already on screen.
            if (!widgetMultiplier.gameObject.activeSelf)
            {
                MultiplierValue = orgAttack;
            }
            _ShowWidget(widgetMultiplier);
            if (_multiplierTween != null)
            {
                _multiplierTween.destroy();
            }
            _multiplierTween = Go.to(this, AnimationTime.ChargeTime, new GoTweenConfig().floatProp("MultiplierValue", finalAttack).setEaseType(GoEase.CubicOut));
        }
        // The lift runs only while _isMoveUp is false. It raises the icon 20 units above its
        // resting height and stays there until DisableCharMultiplier or MoveDownCharIcon clears
        // the flag.
        if (!_isMoveUp)
        {
            _isMoveUp = true;
            Go.to(tIcon, AnimationTime.ChargeTime, new GoTweenConfig().localPosition(GameTools.V3(tIcon.localPosition.x, _iconY + _moveUpOffset, tIcon.localPosition.z)).setEaseType(GoEase.BackOut));
        }
    }

    private void _ShowWidget(UIWidget widget)
    {
        widget.alpha = 1f;
        widget.gameObject.SetActive(true);
        // Pops the widget from 1.3 times its size back to normal over 0.15 seconds.
        widget.cachedTransform.localScale = Vector3.one * 1.3f;
        Go.to(widget.cachedTransform, 0.15f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.CubicOut));
    }

    public IEnumerator HideCharMultiplier()
    {
        return _FadeOut(widgetMultiplier);
    }

    public IEnumerator HideCharDamage()
    {
        return _FadeOut(widgetDamage);
    }

    IEnumerator _FadeOut(UIWidget widget)
    {
        while (widget.alpha > 0f)
        {
            // Alpha falls by 1 every 0.2 seconds, so a full fade takes about 0.2 seconds before
            // the widget is switched off.
            widget.alpha -= Time.deltaTime / 0.2f;
            yield return 1;
        }
        widget.gameObject.SetActive(false);
    }

    public void DisableCharMultiplier()
    {
        if (_multiplierTween != null)
        {
            _multiplierTween.destroy();
            _multiplierTween = null;
        }
        widgetMultiplier.gameObject.SetActive(false);
        _isMoveUp = false;
        tIcon.localPosition = GameTools.V3(tIcon.localPosition.x, _iconY, tIcon.localPosition.z);
    }

    public IEnumerator MoveDownCharIcon()
    {
        _isMoveUp = false;
        float startY = tIcon.localPosition.y;
        float progress = 0f;
        while (progress < 1f)
        {
            tIcon.localPosition = GameTools.V3(tIcon.localPosition.x, GameMaths.EaseInCubic(startY, _iconY, progress), tIcon.localPosition.z);
            yield return 1;
            progress += Time.deltaTime / 0.1f;
        }
        // The loop's last frame uses a progress below 1, so the icon is set exactly to its resting
        // height here.
        tIcon.localPosition = GameTools.V3(tIcon.localPosition.x, _iconY, tIcon.localPosition.z);
    }

    public void PlayCastSkillEffect(int idx)
    {
        // An index past the end of the array uses the last effect. Turning the effect off and then
        // on restarts it even when it is already showing.
        GameObject go = goCastSkillEffect[Mathf.Min(idx, goCastSkillEffect.Length - 1)];
        go.SetActive(false);
        go.SetActive(true);
    }

    public void SkillCdComplete(float delay)
    {
        GameTools.DelayAction(this, () =>
        {
            goSkillReady.SetActive(true);
        }, delay);
    }

    public void ResetSkillCd()
    {
        goSkillReady.SetActive(false);
    }

    public void AddBind(GameObject go)
    {
        // Binding a new object destroys the old one first, so each slot holds at most one bound
        // object.
        RemoveBind();
        _goBind = go;
    }

    public void RemoveBind()
    {
        if (_goBind != null)
        {
            Destroy(_goBind);
            _goBind = null;
        }
    }

    public void AddBindActiveSkill(GameObject go)
    {
        RemoveBindActiveSkill();
        _goBindActiveSkill = go;
    }

    public void RemoveBindActiveSkill()
    {
        if (_goBindActiveSkill != null)
        {
            Destroy(_goBindActiveSkill);
            _goBindActiveSkill = null;
        }
    }

    public bool ContainBindActiveSkill()
    {
        return _goBindActiveSkill != null;
    }

    //Tween Property//
    public float MultiplierValue
    {
        // The tweens find this property by the string "MultiplierValue", so renaming it breaks the
        // count-up.
        get { return _multiplier; }
        set
        {
            _multiplier = value;
            // Shows one decimal place, for example 1.5 as "x1.5" and 3 as "x3.0".
            textMultiplier.text = "x" + value.ToString("0.0");
        }
    }

    public int DamageValue
    {
        get { return _damage; }
        set
        {
            _damage = value;
            textDamage.text = PublicString.ToCommaString(value);
        }
    }
}
