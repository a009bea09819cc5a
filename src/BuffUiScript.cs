/*
 * Drives one buff icon. SetBuff fills the sprite, duration text and description from a BaseBuff.
 * AddBuff flashes a new-buff label that then fades out, and DisableBuff clears the icon. The fade
 * tweens the NewBuffAlpha property, which forwards to widgetNewBuff's alpha, and at most one fade
 * tween is held at a time.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class BuffUiScript : MonoBehaviour
{
    public UIWidget widget;
    public UISprite spriteIcon;
    public UILabel textDuration;
    public UIWidget widgetNewBuff;
    public UILabel textNewBuff;

    public string description { get; private set; }

    private GoTween _newBuffTween;

    // teammateIndex -1: the team's buffs
    public void SetBuff(int teammateIndex, BaseBuff buff)
    {
        spriteIcon.spriteName = (buff.isFromEnemy ? "enemyskillicon" : "bufficon") + buff.iconId;
        // Permanent buffs and durations of 100 or more show no number. Otherwise the duration
        // rounds up, so 2.3 shows "3R" for round-based buffs and "3s" for time-based ones.
        if (buff.timeType == BuffTime.Permanent || buff.duration >= 100f)
        {
            textDuration.text = string.Empty;
        }
        else
        {
            textDuration.text = Mathf.CeilToInt(buff.duration).ToString() + (buff.timeType == BuffTime.Round ? "R" : "s");
        }
        description = buff.description;
    }

    public void AddBuff(string description)
    {
        this.description = description;
        textNewBuff.text = description;
        widgetNewBuff.alpha = 1f;
        widgetNewBuff.gameObject.SetActive(true);
        // The earlier fade is destroyed first so its completion handler cannot hide the label this
        // call just showed.
        _StopNewBuff();
        // After 1.5 s the label fades to 0 over 0.3 s, and then its object is deactivated.
        _newBuffTween = Go.to(this, 0.3f, new GoTweenConfig().floatProp("NewBuffAlpha", 0f).setEaseType(GoEase.CubicIn).setDelay(1.5f));
        _newBuffTween.setOnCompleteHandler(c =>
        {
            widgetNewBuff.gameObject.SetActive(false);
        });
    }

    public void ShowBuff()
    {
        widget.alpha = 1f;
        gameObject.SetActive(true);
    }

    public void DisableBuff()
    {
        _StopNewBuff();
        widgetNewBuff.gameObject.SetActive(false);
        textDuration.text = string.Empty;
        description = string.Empty;
    }

    private void _StopNewBuff()
    {
        if (_newBuffTween != null)
        {
            _newBuffTween.destroy();
            _newBuffTween = null;
        }
    }

    //Tween Property//
    public float NewBuffAlpha
    {
        get { return widgetNewBuff.alpha; }
        set { widgetNewBuff.alpha = value; }
    }
}
