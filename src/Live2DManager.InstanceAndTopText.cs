/*
 * Registers the Live2D manager instance and drives page swaps, the top common text with its fades
 * and sizing, and the tutorial. Awake sets the instance and OnDestroy clears it. The HowHeight
 * methods measure, in the block's parent space, how far the top text block's top edge stands above
 * a page's content, a height SetTopCommeTextHeight applies after resetting the block to its stored
 * position.
 */
using System.Collections;
using UnityEngine;

public partial class Live2DManager : MonoBehaviour
{
    public static Live2DManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        // Only clears when this is still the registered instance, so destroying an older object
        // does not unregister a newer one that already ran Awake.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void AnimateIn()
    {
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXLive2D.GoToL2D);
        if (MenuSceneSingleton<MenuMainController>.GetInstance() != null && angelIcon != null)
        {
            PlayL2DExpression("happy", L2DExpressionColor.Pink);
        }
    }

    void SwapPage()
    {
        // Only these three stages are saved under LIVE2DINTSTAGE; others start without touching
        // the saved value.
        if (intStage == L2DIntStage.QnA || intStage == L2DIntStage.ItemSystem || intStage == L2DIntStage.RegularReward)
        {
            PlayerPrefs.SetString("LIVE2DINTSTAGE", intStage.ToString());
        }
        StartCoroutine(_StartProcess(intStage));
    }

    void ThinkingOff()
    {
        if (_coBubble != null)
        {
            StopCoroutine(_coBubble);
            _coBubble = null;
        }
        _runBubble = false;
        showBubble = false;
        thinkBubble.Stop();
        thinkBubble.Clear();
    }

    void TryTopText()
    {
        YPData.LiveZ live = YPData.getLiveZ();
        if (live.LiveState != Live2DState.CommonPage || string.IsNullOrEmpty(live.LiveMessage))
        {
            return;
        }
        if (string.IsNullOrEmpty(topCommonText.text))
        {
            topCommonText.gameObject.SetActive(true);
            EasyTypeEffect.ByFadeIn(topCommonText, live.LiveMessage);
        }
        // The message is cleared even when the text was already showing, so a message arriving
        // then is dropped, not queued.
        live.LiveMessage = string.Empty;
    }

    void FadeWidget(UIWidget widget, Vector3 offset, float delay, SimpleCallback callback)
    {
        Vector3 posTo = widget.transform.localPosition;
        Vector3 posFrom = posTo + offset;
        widget.alpha = 0f;
        // Starts fully transparent at posTo plus offset, then after delay slides back and fades in
        // over topTextBlockFadeTime; with offset (0,50,0) it drops 50 units into place.
        widget.transform.localPosition = posFrom;
        EasyTimer.External(widget.gameObject).SetDelay(delay).SetDuration(topTextBlockFadeTime).SetOnProcess((caller) =>
        {
            widget.alpha = caller.percentage;
            widget.transform.localPosition = Vector3.Lerp(posFrom, posTo, caller.percentage);
            if (caller.isFinish && callback != null)
            {
                callback.SendCallback();
            }
        }).Call();
    }

    public IEnumerator _coTopCommeTextFadeIn()
    {
        return _CoFadeTopTextBlock(1f);
    }

    public IEnumerator _coTopCommeTextFadeOut()
    {
        return _CoFadeTopTextBlock(0f);
    }

    IEnumerator _CoFadeTopTextBlock(float alphaTo)
    {
        float alphaFrom = topCommonTextBlock.alpha;
        for (float t = 0f; t < topTextBlockFadeTime; t += Time.deltaTime)
        {
            topCommonTextBlock.alpha = Mathf.Lerp(alphaFrom, alphaTo, t / topTextBlockFadeTime);
            yield return null;
        }
        // The loop exits before reaching the target, so this sets the exact end alpha; e.g. with
        // fade time 0.25 and 0.1 frames it lerps at t 0, 0.1, 0.2 and lands here.
        topCommonTextBlock.alpha = alphaTo;
    }

    void SetTopCommeTextHeight(float height)
    {
        topCommonTextBlock.transform.localPosition = topTextBlockPosition;
        topCommonTextBlock.height = Mathf.RoundToInt(height);
    }

    float HowHeightRRText()
    {
        return _TopTextRoomAbove(RegularRewardPage.transform.PathComponent<UIWidget>("BoardContainer"));
    }

    float HowHeightQAText()
    {
        return _TopTextRoomAbove(qnAScrollView.panel);
    }

    float HowHeightInvText()
    {
        return _TopTextRoomAbove(inventoryPage.transform.PathComponent<UIWidget>("BottomItemContainer"));
    }

    float _TopTextRoomAbove(UIRect content)
    {
        Transform board = topCommonTextBlock.transform;
        // Uses the stored position, not the current one, plus the top-left corner scaled into
        // parent space; e.g. top 300 and content top 120 leave 180 units.
        float top = topTextBlockPosition.y + topCommonTextBlock.localCorners[1].y * board.localScale.y;
        float contentTop = board.parent.InverseTransformPoint(content.worldCorners[1]).y;
        return top - contentTop;
    }

    void _GoTutorial()
    {
        _ActiveLoadingIcon(false);
        commonPage.SetActive(true);
        topCommonText.gameObject.SetActive(true);
        EasyTypeEffect.ByFadeIn(topCommonText, LM.Text("L2DTRAINING_WELCOME"));
        chatBot.PlayExpression(L2DExpression.Angel_happy);
        ChatbotPlayMotion(L2DMotion.Wave, true);
        tutorialMask.selection.position = tutorialSelectionButton.transform.position;
        tutorialClickHere.transform.position = tutorialSelectionButton.transform.position;
        tutorialClickHere.SetActive(true);
        // The selection button's callback ends the tutorial.
        tutorialSelectionButton.Init(new SimpleCallback(_EndTutorial));
    }

    void _EndTutorial()
    {
        tutorialClickHere.SetActive(false);
        // Fields are nulled after Destroy so nothing later reaches the destroyed mask.
        Destroy(tutorialMaskPage.gameObject);
        tutorialMaskPage = null;
        tutorialMask = null;
        Close();
    }
}
