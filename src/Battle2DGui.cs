/*
 * Runs the 2D battle overlay: the HP bar, damage and heal numbers, enemy labels and target
 * markers, attack and charge effects, drops, fades, and the game-over and victory screens. OnInit
 * sizes the UI to the content resolution, builds the object pools and subscribes to
 * BattleController's static round and drag events; OnDestroy unsubscribes and cleans the pools.
 * Update does nothing until FadeOutCo sets isStarted. After that it keeps target markers on their
 * enemies, pulses the low-HP glow and runs the idle enemy-hint finger. Positions move between the
 * scene camera, the perspective UI camera and the orthographic UI camera through viewport or
 * screen space. Many Go.to tweens name properties as strings, so renaming a property such as
 * PlayerHpBar breaks its tween without a compile error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using FSTower;

/// <summary>
/// A stage controller typed on itself, so other code reaches the one instance through GetInstance,
/// as ShowBuffEffect's callback does. Most state lives in serialized fields wired in the scene,
/// plus pools and dictionaries keyed by enemy position.
/// </summary>
public class Battle2DGui : BaseStageController<Battle2DGui>
{
    const int _intTowerOffset = 130;
    const int _intUIMargin = 60;
    const int _intBottomMargin = 230;

    #region Basic
    /// <summary>
    /// Cameras and root widgets. _sceneCam is not serialized; it comes from CamPathController in
    /// OnEnter, so any projection of enemy positions must wait until OnEnter has run.
    /// </summary>
    [Header("Basic")]
    public UIRoot uiRoot;
    UnityEngine.Camera _sceneCam;
    public UnityEngine.Camera uiPerspCamera;
    public FollowCamera uiPerspCameraFollowScript;
    public UnityEngine.Camera uiOrthoCamera;
    public UICamera gameUiCamera;
    public UIWidget uiContainer;
    public UnityEngine.Camera enemyUiCam;
    /// <summary>
    /// Gates all work in Update. FadeOutCo sets it once the opening fade finishes, so target
    /// markers, HP flashing and hints stay idle during the fade-in transition.
    /// </summary>
    [HideInInspector]
    public bool isStarted;
    [Header("Top")]
    public UIWidget uiTop;

    /// <summary>
    /// Fire-and-forget; the warm-up takes about two shortWait0200 intervals, and callers do not
    /// wait for it.
    /// </summary>
    public void PreloadEffect()
    {
        StartCoroutine(_PreloadEffect());
    }

    /// <summary>
    /// Switches the heavy effects on once while they sit on layer 31, which the coroutine's own
    /// comment says keeps them off the UI, then puts them back in two steps. oldLayer is read from
    /// goHealEff before any change and is reused for every object restored, except goHpBarHealEff,
    /// which keeps its own saved layer in oldLayer2.
    /// </summary>
    IEnumerator _PreloadEffect()
    {
        // Avoid display the ui
        int oldLayer = goHealEff.layer;
        // The layer is set recursively so child particle systems and sprites are covered as well
        // as the root.
        GameTools.SetLayerRecursively(goSkillBase.transform, 31);
        GameTools.SetLayerRecursively(goHealEff.transform, 31);
        GameTools.SetLayerRecursively(goChain.transform, 31);
        // The victory object is moved far off to (1000, 1000) while active, then returned to its
        // rest position (0, -50) before it is switched off.
        goVictory.transform.localPosition = GameTools.V3(1000f, 1000f, 0f);
        goVictory.SetActive(true);
        // ShowChain activates goChain, and DisableChain in the second restore step switches it off
        // again.
        ShowChain(0);
        GameTools.SetLayerRecursively(cardDropAnimation.transform, 31);
        GameTools.SetLayerRecursively(coinDropAnimation.transform, 31);
        int oldLayer2 = goHpBarHealEff.gameObject.layer;
        goHpBarHealEff.gameObject.layer = 31;
        goHpBarHealEff.SetActive(true);
        // Should not be very short
        yield return CoroutineReturnHelper.shortWait0200;
        // Restore layer
        GameTools.SetLayerRecursively(goSkillBase.transform, oldLayer);
        // goVictory is restored together with the skill base, and it is switched off again 0.2
        // seconds before the rest.
        GameTools.SetLayerRecursively(goVictory.transform, oldLayer);
        goVictory.SetActive(false);
        goVictory.transform.localPosition = GameTools.V3(0f, -50f, 0f);
        // The second wait gives the chain, heal and drop animations another 0.2 seconds of active
        // time before their layers go back.
        yield return CoroutineReturnHelper.shortWait0200;
        GameTools.SetLayerRecursively(goHealEff.transform, oldLayer);
        GameTools.SetLayerRecursively(goChain.transform, oldLayer);
        DisableChain();
        GameTools.SetLayerRecursively(cardDropAnimation.transform, oldLayer);
        GameTools.SetLayerRecursively(coinDropAnimation.transform, oldLayer);
        goHpBarHealEff.gameObject.layer = oldLayer2;
    }
    #endregion

    #region Register and Destroy
    /// <summary>
    /// Runs once when the stage starts, before OnEnter. Order matters: the UI root is sized first,
    /// the pools are built before anything can request pooled UI, and the event subscriptions come
    /// last, after the pools exist.
    /// </summary>
    public override void OnInit()
    {
        GameManager.GetInstance().SetStatusBar(false);
        
        // Scene object
        // set base UI size
        Vector3 resolution = GameMaths.GetContentWidthAndHeight();
        // The resolution vector holds width in x and height in y. The pause menu root and
        // container get the same size so both UIs share one virtual canvas.
        uiRoot.manualWidth = (int)resolution.x;
        uiRoot.manualHeight = (int)resolution.y;
        uiContainer.SetDimensions(uiRoot.manualWidth, uiRoot.manualHeight);
        if (PauseMenuController.GetInstance() != null)
        {
            PauseMenuController.GetInstance().pauseRoot.manualWidth = (int)resolution.x;
            PauseMenuController.GetInstance().pauseRoot.manualHeight = (int)resolution.y;
            PauseMenuController.GetInstance().pauseContainer.SetDimensions(uiRoot.manualWidth, uiRoot.manualHeight);
        }

        // Outside a restore the container starts fully transparent, and something else must raise
        // its alpha. A restored battle keeps the container's existing alpha.
        if (!Restore.GetInstance().isRunRestore)
        {
            uiContainer.alpha = 0f;
        }

        // A tall screen hides the goBase decorations. For example, 1080x1920 gives 1.78, above
        // 1.4667, so they are hidden; 768x1024 gives 1.33, so they stay.
        if (resolution.y / resolution.x > 1.4667f)
        {
            for (int i = 0; i < goBase.Length; i++)
            {
                goBase[i].SetActive(false);
            }
        }

        // The fade-out mask is switched on now so FadeOutCo can later reveal the battle from it.
        _SetFadeOutEnable(true);

        // init pool
        _enemyUiPool = new MH.MGameObjectPool(4, goEnemyUi, rtEnemyScreen);
        _enemyDamagePool = new MH.MGameObjectPool(24, goEnemyDamage, rtScreen);
        _enemyTargetPool = new MH.MGameObjectPool(4, goEnemyTargetUi, rtEnemyScreen);
        // _chargeEffectPool has 7 slots from its field initializer, so goChargeEffect needs at
        // least 7 prefabs. Slots 0 to 4 are attributes, 5 is heal and 6 is buff, as used below.
        for (int i = 0; i < _chargeEffectPool.Length; i++)
        {
            _chargeEffectPool[i] = new MH.MGameObjectPool(3, goChargeEffect[i], tChargeEffectHolder);
        }
        // Ten single-object pools, one per source/target distance computed in
        // ShowMultitudeAttackCharge. goFullAttackChargeEffect therefore needs at least 10 prefabs.
        for (int i = 0; i < _multitudeAttackChargeEffectPool.Length; i++)
        {
            _multitudeAttackChargeEffectPool[i] = new MH.MGameObjectPool(1, goFullAttackChargeEffect[i], tChargeEffectHolder);
        }
        _comboWordingUiPool = new MH.MGameObjectPool(3, goComboWordingUi, rtScreen);
        _healUpgradeUiPool = new MH.MGameObjectPool(2, goHealUpgradeUi, rtScreen);
        _timeBonusUiPool = new MH.MGameObjectPool(3, goTimeBonusUi, rtScreen);
        _bombBlockTimerUiPool = new MH.MGameObjectPool(13, goBombBlockTimerUi, rtScreen);
        _eliminateSkillUiPool = new MH.MGameObjectPool(2, goEliminateSkillUi, rtScreen);
        // There is one pool per card prefab, indexed by the grade that ShowDropCard computes (0 to
        // 4), so goDropCard needs at least five entries.
        _dropCardPool = new MH.MGameObjectPool[goDropCard.Length];
        for (int i = 0; i < goDropCard.Length; i++)
        {
            _dropCardPool[i] = new MH.MGameObjectPool(1, goDropCard[i], rtScreen);
        }
        _dropCoinPool = new MH.MGameObjectPool(1, goDropCoin, rtScreen);
        _dropItemPool = new MH.MGameObjectPool(1, goDropItem, rtScreen);

        // check healnum
        rtHeal.gameObject.SetActive(false);

        // Temp value
        _targetDamage = 0;
        // These totals build up across hits while the damage or heal numbers are shown, so they
        // start each stage at zero.
        _targetHeal = 0;

        // Keeps the rest positions of the wave labels. ShowStageUi always offsets from these
        // cached values, so repeated wave intros do not drift. textStageUi needs at least as many
        // entries as this two-slot array.
        for (int i = 0; i < textStageInitPos.Length; i++)
        {
            textStageInitPos[i] = textStageUi[i].gameObject.transform.localPosition;
        }
        
        APIDummy.ShowStoneCount();
        
        PreloadEffect();

        // These are static events, so they outlive this object. OnDestroy must remove the same
        // four handlers, or the events would keep calling a destroyed instance.
        BattleController.StartRoundEvent += _StartRound;
        BattleController.StartPlayerAttackEvent += _StartPlayerAttack;
        BattleController.StartDragEvent += OpenStopDragButton;
        BattleController.EndDragEventWithoutFever += CloseStopDragButton;
    }

    /// <summary>
    /// Runs when the stage becomes active. It takes the scene camera, warms the Nihility charge
    /// pool with three cached, inactive particles placed far off at -1000 (which also adds them to
    /// _chargeList and bumps _chargeEffectId), then initializes the timer and pause menu and shows
    /// the floor limits.
    /// </summary>
    public override void OnEnter()
    {
        if (BaseSingleton<CamPathController>.GetInstance() != null)
        {
            _sceneCam = BaseSingleton<CamPathController>.GetInstance().sceneCamera;
        }
        // Graphic Optimization
        ShowChargeEffect(AttributeType.Nihility, -1000f * Vector3.one, 1, true);
        if (UiTimer.GetInstance() != null)
        {
            UiTimer.GetInstance().Init();
        }
        if (PauseMenuController.GetInstance() != null)
        {
            PauseMenuController.GetInstance().Init();
        }
        // The turn label text must be set before ShowTurnLimit fades it in.
        _SetTurnLimit();
        ShowTurnLimit();
        ShowTimeLimit();
    }

    /// <summary>
    /// Runs only after isStarted is set.
    /// </summary>
    void Update()
    {
        if (isStarted)
        {
            // Markers are not moved while the player drags blocks or during fever; they keep their
            // last screen position then.
            if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Dragging && BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
            {
                _UpdateEnemyTargetUi();
            }
            // hp icon flash
            if (_isHpFlash)
            {
                // _isHpFlash is set by UpdatePlayerHp while HP is at or below 20%.
                _UpdateHpBarGlow();
                _UpdateHpTextColor();
            }
            if (BaseSingleton<BattleController>.GetInstance().state == BattleState.WaitDrag)
            {
                // The idle timer for the hint finger only advances while the battle waits for a
                // drag.
                _UpdateShowEnemyInfoFinger();
            }
        }
    }

    /// <summary>
    /// Every pool is null-checked because destruction can happen before OnInit built them. The two
    /// large objects are destroyed explicitly rather than left to the scene.
    /// </summary>
    protected override void OnDestroy()
    {
        BattleController.StartDragEvent -= OpenStopDragButton;
        BattleController.EndDragEventWithoutFever -= CloseStopDragButton;
        BattleController.StartRoundEvent -= _StartRound;
        BattleController.StartPlayerAttackEvent -= _StartPlayerAttack;
        textCoinLoot = null;
        textItemLoot = null;
        if (_enemyUiPool != null)
        {
            _enemyUiPool.CleanUp();
        }
        if (_enemyDamagePool != null)
        {
            _enemyDamagePool.CleanUp();
        }
        if (_enemyTargetPool != null)
        {
            _enemyTargetPool.CleanUp();
        }
        if (_chargeEffectPool != null)
        {
            for (int i = 0; i < _chargeEffectPool.Length; i++)
            {
                if (_chargeEffectPool[i] != null)
                {
                    _chargeEffectPool[i].CleanUp();
                }
            }
        }
        if (_multitudeAttackChargeEffectPool != null)
        {
            for (int i = 0; i < _multitudeAttackChargeEffectPool.Length; i++)
            {
                if (_multitudeAttackChargeEffectPool[i] != null)
                {
                    _multitudeAttackChargeEffectPool[i].CleanUp();
                }
            }
        }
        if (_comboWordingUiPool != null)
        {
            _comboWordingUiPool.CleanUp();
        }
        if (_timeBonusUiPool != null)
        {
            _timeBonusUiPool.CleanUp();
        }
        if (_bombBlockTimerUiPool != null)
        {
            _bombBlockTimerUiPool.CleanUp();
        }
        if (_eliminateSkillUiPool != null)
        {
            _eliminateSkillUiPool.CleanUp();
        }
        // goFinalEncounter and goVictory are destroyed and their fields cleared, so later calls on
        // them would meet null.
        if (goFinalEncounter != null)
        {
            DestroyObject(goFinalEncounter);
            goFinalEncounter = null;
        }
        if (goVictory != null)
        {
            DestroyObject(goVictory);
            goVictory = null;
        }
        base.OnDestroy();
    }

    void OnApplicationPause(bool isPause)
    {
        // On resume the status bar is hidden again 0.5 seconds later, after the system has had
        // time to show it.
        if (!isPause)
        {
            GameTools.DoAction(() =>
            {
                GameManager.GetInstance().SetStatusBar(false);
            }, 0.5f);
        }
        // The web view is hidden on pause, but on resume it comes back only if the root still
        // reports isShowing. A page closed in the meantime therefore stays closed.
        if (webViewRoot != null && webViewRoot.webView != null)
        {
            if (isPause)
            {
                webViewRoot.webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
            else if (webViewRoot.isShowing)
            {
                webViewRoot.webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
        }
    }
    #endregion

    #region UI State
    /* Fade in */
    public void FadeIn(System.Action callback = null)
    {
        // Starts FadeInCo; the callback runs once the mask is fully opaque, about one second
        // later.
        StartCoroutine(FadeInCo(callback));
    }

    public IEnumerator FadeInCo(System.Action callback = null) //淡出畫面
    {
        // Picks the same mask that the loop below animates, using the same pause-panel test. Index
        // 0 is used while the pause panel is open, index 1 otherwise.
        _SetFadeInEnable(false);

        int idx;
        if (PauseMenuController.GetInstance().goPausePanel.activeInHierarchy)
        {
             idx = 0;
        } else {
            idx = 1;
        }
        // Alpha rises by Time.deltaTime each frame, so going from 0 to 1 takes about one second of
        // scaled time.
        Color _c = spriteFadeIn[idx].color;
        _c.a = 0f;
        spriteFadeIn[idx].color = _c;

        while (_c.a < 1f)
        {
            _c.a += Time.deltaTime;
            spriteFadeIn[idx].color = _c;
            yield return 1;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Raises the dark-water overlay from local y -1136 to 0 by a fixed 5 units per frame, so its
    /// duration depends on frame rate and on the transform's scale.
    /// </summary>
    public IEnumerator GoInCo()
    {
        goDarkWater.transform.localPosition = new Vector3(0f, -1136, 0);
        // The loop ends on the first frame at or above 0, so the final position can overshoot 0 by
        // up to one step.
        while (goDarkWater.transform.localPosition.y < 0f)
        {
            goDarkWater.transform.Translate(new Vector3(0f, 5f, 0f));
            yield return 0;
        }
        yield return CoroutineReturnHelper.shortWait0050;
    }

    /// <summary>
    /// Continues the dark water upward from 0 until local y reaches 1436, at the same fixed step
    /// per frame.
    /// </summary>
    public IEnumerator GoOutCo()
    {
        goDarkWater.transform.localPosition = new Vector3(0f, 0f, 0f);
        while (goDarkWater.transform.localPosition.y < 1436)
        {
            goDarkWater.transform.Translate(new Vector3(0f, 5f, 0f));
            yield return 0;
        }
    }

    /* Fade out */
    public void FadeOut()
    {
        // The two timers are read into DebugConsole before any dialog closes, so the recorded
        // times exclude the fade itself.
        DebugConsole.endLogTime = Watchdog.ReadTimer("GoToBattle", true);
        DebugConsole.endLogTime2 = Watchdog.ReadTimer("GoToResult", true);
        DialogManager.GetInstance().CloseDialog();
        StartCoroutine(FadeOutCo());
        Watchdog.Log("<color=#8181FEff>Battle2DGui.FadeOut: " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");
    }

    /// <summary>
    /// The opening reveal. It waits for dialogs to close, ends the transition, fades the mask from
    /// opaque to clear over about one second, then marks the GUI started and moves the battle on.
    /// </summary>
    public IEnumerator FadeOutCo()
    {
        // Polls every shortWait0005 until no dialog is showing, so the battle never reveals under
        // an open dialog.
        while (DialogManager.GetInstance().isShowing)
        {
            yield return CoroutineReturnHelper.shortWait0005;
        }
        GameManager.GetInstance().EndGoToBattleTransition();
        yield return CoroutineReturnHelper.shortWait0050;
        // Outside a restore the mask is switched off before the loop, so the fade runs on a hidden
        // sprite and only adds about a second of delay. During a restore the mask stays visible
        // and the player sees it fade.
        if (!Restore.GetInstance().isRunRestore)
        {
            _SetFadeOutEnable(false);
        }
        Color _c = spriteFadeOut.color;
        _c.a = 1f;
        spriteFadeOut.color = _c;
        while (_c.a > 0f)
        {
            _c.a -= Time.deltaTime;
            spriteFadeOut.color = _c;
            yield return 1;
        }
        // The mask is switched off in both cases once alpha reaches 0.
        _SetFadeOutEnable(false);
        isStarted = true;
        yield return CoroutineReturnHelper.shortWait0100;
        // The wave flow is moved on only if the controller is still in PrepareBattle. A state
        // already changed elsewhere, as in a restore, is left alone.
        if (BaseSingleton<BattleController>.GetInstance().state ==  BattleState.PrepareBattle)
        {
            BaseSingleton<BattleController>.GetInstance().state = BattleState.NextWave;
        }
    }

    /// <summary>
    /// Null-safe toggle for the fade-out mask, used by OnInit and FadeOutCo.
    /// </summary>
    void _SetFadeOutEnable(bool enable)
    {
        if (spriteFadeOut != null)
        {
            spriteFadeOut.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Uses the same pause-panel rule as FadeInCo to pick the fade-in mask: index 0 while the pause
    /// panel is open, index 1 otherwise.
    /// </summary>
    void _SetFadeInEnable(bool enable)
    {
        int idx;
        if (PauseMenuController.GetInstance().goPausePanel.activeInHierarchy)
        {
             idx = 0;
        } else {
            idx = 1;
        }
        if (spriteFadeIn[idx] != null)
        {
            spriteFadeIn[idx].gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Handler for BattleController.StartRoundEvent. It resets the per-round state and refreshes
    /// the limit labels at the start of every round.
    /// </summary>
    void _StartRound()
    {
        // Clearing this restarts the damage-number fan pattern, so each enemy's first hit in a
        // round lands at offset 0 again.
        _randomIdx.Clear();
        _targetHeal = 0;
        _SetTurnLimit();
        ShowTurnLimit();
        ShowTimeLimit();
        // Drop animations from the last round count as settled, so the in-flight drop counter
        // starts again from zero.
        rewardObjectCount = 0;
        // The fever buff description is told about the new round only while it is shown.
        if (BaseSingleton<PlayerBuffManager>.GetInstance().ContainFeverBuff() && widgetFeverBuffUi.gameObject.activeSelf)
        {
            widgetFeverBuffUi.gameObject.GetComponent<FeverBuffDescriptionScript>().OnStartRound();
        }
    }

    void _StartPlayerAttack()
    {
    }

    /// <summary>
    /// Scales a point on the UI canvas to pixels. For example, with a 720x1280 canvas on a
    /// 1080x1920 screen, (360, 640) becomes (540, 960). ScreenPointToCanvas does the inverse.
    /// </summary>
    public Vector2 CanvasToScreenPoint(Vector2 v)
    {
        return new Vector2(v.x * Screen.width / uiContainer.localSize.x, v.y * Screen.height / uiContainer.localSize.y);
    }

    public Vector2 ScreenPointToCanvas(Vector2 v)
    {
        return new Vector2(v.x * uiContainer.localSize.x / Screen.width, v.y * uiContainer.localSize.y / Screen.height);
    }
    #endregion

    #region Simple object status
    [Header("Bottom")]
    public UIWidget hpWidget;
    public CharIconScript[] charIcon;
    Material[] charElementMaterial;
    public UILabel textHp;
    public GameObject goHpIcon;
    public GameObject goHp;
    public GameObject[] goHpShakeParts;
    /// <summary>
    /// True while HP is at or below 20%. Update then pulses the glow and the HP text color.
    /// </summary>
    bool _isHpFlash = false;
    public GameObject goHealEff;
    public GameObject goHpBarHealEff;
    public UISprite spriteHp;
    public UIProgressBar barHp;
    public UISprite spriteHpAlpha;
    public UIProgressBar barHpDamage;
    public UISprite spriteHpHealAlpha;
    public UIProgressBar barHpHeal;
    public UIProgressBar barHpHit;
    /// <summary>
    /// The HP bar tweens are stored so a new HP change can destroy the old tween first. Otherwise
    /// two tweens would fight over the same bar value.
    /// </summary>
    GoTween _hpBarTween;
    GoTween _hpBarDamageTween;
    GoTween _hpDamageAlphaTween;
    GoTween _hpBarHealTween;
    public UILabel textPlayerDamageText;
    public UILabel textPlayerHealText;
    public UIWidget playerHealWidget;
    GoTween _playerHpDamageTween;
    /// <summary>
    /// Running total of damage shown in the player damage label. It is kept negative, so -3000 then
    /// -2000 gives -5000, and it goes back to 0 when the label has faded.
    /// </summary>
    int _targetDamage;
    /// <summary>
    /// Running total of healing shown in the heal label. Non-animated heals add to it; an animated
    /// heal replaces it.
    /// </summary>
    int _targetHeal;
    public GameObject[] goChargeEffect;
    public GameObject[] goFullAttackChargeEffect;
    public Transform tChargeEffectHolder;
    /// <summary>
    /// Counts charge effects started. ShowBuffEffect uses it modulo 3 to vary the launch direction.
    /// </summary>
    int _chargeEffectId;
    GoTween _cameraShakeTween;
    GoTween _hpHealTween;
    /// <summary>
    /// One tween slot for each of the two goHpShakeParts.
    /// </summary>
    GoTween[] _hpShakeTween = new GoTween[2];
    public UISprite hpBarGlow;
    public EffectLevelEnabler goPlayerHpBarHitEffect;
    public EffectLevelEnabler goPlayerHpIconHitEffect;
    public GameObject goKamikazeEffect;
    public GameObject goPoisonEffect;
    public GameObject goSkillBase;
    public GameObject[] goBase;
    public UIWidget floorLimit;
    public UILabel turnLimitLabel;
    public UILabel timeLimitLabel;
    public UILabel textDeathCount;
    /// <summary>
    /// Handle of the running scale animation, so ShowDeathCount can stop it before starting a new
    /// one.
    /// </summary>
    Coroutine textDeathCountSizeCo;
    float _textDeathCountSize = 1f;
    /// <summary>
    /// Setting this scales the death-count label evenly in x and y and leaves z at 1.
    /// </summary>
    float textDeathCountSize
    {
        get
        {
            return _textDeathCountSize;
        }
        set
        {
            _textDeathCountSize = value;
            textDeathCount.cachedTransform.localScale = new Vector3(value, value, 1f);
        }
    }

    /// <summary>
    /// Eases the label from 1.8 times size down to 1 over 0.4 seconds. Progress advances after the
    /// yield, so the first frame shows the full 1.8, and the end snaps to exactly 1.
    /// </summary>
    IEnumerator AnimateDeathCountDownTextCo()
    {
        float startValue = 1.8f;
        float endValue = 1f;
        float duration = 0.4f;
        float progress = 0;

        while (progress < 1f)
        {
            textDeathCountSize = GameMaths.EaseOutCubic(startValue, endValue, progress);

            yield return 1;

            progress += Time.deltaTime / duration;
        }

        textDeathCountSize = endValue;
    }
    #endregion

    #region Chain
    [Header("Bottom_right")]
    public UISprite[] spriteChain;
    public GameObject goChain;
    public Animator chainAnimator;
    public GameObject goChainParticle;
    public ChainGearScript[] chainGear;
    #endregion

    public void HideDeathCount()
    {
        goDeathCount.SetActive(false);
    }

    #region Attack Bonus & Combo
    public GameObject goPhaseEnd;
    public Transform rtBonus;
    public UIWidget widgetAttackBonus;
    public UILabel textBonus;
    public UILabel textTotalCombo;
    public UILabel textTotalChain;
    public Animator attackBonusAnimator;
    public UISprite[] spriteAttackStrength;
    public UISprite spriteAttackStrengthAlpha;
    public ParticleSystem[] attackStrengthColor;
    public ParticleSystem[] attackStrengthParticle;
    public ParticleSystem attackBonusSlashLight;

    /// <summary>
    /// Bridges the bonus label and a tween. The getter drops the first and last character, so
    /// "+35%" reads as 35. The label must hold the "+N%" form that the setter writes, or int.Parse
    /// throws.
    /// </summary>
    public int FinalBonusValue
    {
        get
        {
            return int.Parse(textBonus.text.Substring(1, textBonus.text.Length - 2));
        }
        set
        {
            textBonus.text = "+" + value + "%";
        }
    }

    public float AttackStrengthAlpha
    {
        get
        {
            return spriteAttackStrengthAlpha.alpha;
        }
        set
        {
            spriteAttackStrengthAlpha.alpha = value;
        }
    }

    /// <summary>
    /// True only when the attack includes a multitude attack and any of the first five
    /// fullAttackChargeTarget entries is 4 or 5. Callers then use the same raised layout as a Heavy
    /// attack.
    /// </summary>
    public bool _AttackBonusAdjustForMultitude()
    {
        bool isAdjust = false;
        if (BaseSingleton<AttackController>.GetInstance().containMultitudeAttack)
        {
            for (int i = 0; i < 5; i++)
            {
                if (BaseSingleton<AttackController>.GetInstance().fullAttackChargeTarget[i] == 4 || BaseSingleton<AttackController>.GetInstance().fullAttackChargeTarget[i] == 5)
                {
                    isAdjust = true;
                    break;
                }
            }
        }
        return isAdjust;
    }

    // Show Attackbonus
    public void ShowAttackBonus(int bonus, int combo, int chain)
    {
        // Styles the bonus banner by attack strength (particle colors, particle counts, sprites
        // and slash size), places it by layout, then starts the count-up animation.
        Debug.Log("Attack Bonus: " + bonus);
        DisableChain();
        // Particle counts per strength: Weak 10, Normal 15, Heavy 30. Each strength also has its
        // own start color.
        switch (BaseSingleton<AttackController>.GetInstance().AttackStrength)
        {
            case PlayerAttackStrength.Weak:
                for (int i = 0; i < attackStrengthColor.Length; i++)
                {
                    attackStrengthColor[i].startColor = new Color(205f / 255f, 123f / 255f, 123f / 255f);
                }
                for (int i = 0; i < attackStrengthParticle.Length; i++)
                {
                    attackStrengthParticle[i].maxParticles = 10;
                }
                break;
            case PlayerAttackStrength.Normal:
                for (int i = 0; i < attackStrengthColor.Length; i++)
                {
                    attackStrengthColor[i].startColor = new Color(9f / 255f, 191f / 255f, 155f / 255f);
                }
                for (int i = 0; i < attackStrengthParticle.Length; i++)
                {
                    attackStrengthParticle[i].maxParticles = 15;
                }
                break;
            case PlayerAttackStrength.Heavy:
                for (int i = 0; i < attackStrengthColor.Length; i++)
                {
                    attackStrengthColor[i].startColor = new Color(53f / 255f, 154f / 255f, 1f);
                }
                for (int i = 0; i < attackStrengthParticle.Length; i++)
                {
                    attackStrengthParticle[i].maxParticles = 30;
                }
                break;
        }

        // Four heights: Heavy or multitude gives 235 without combo chains and 290 with them;
        // otherwise it is 195 or 220.
        if (BaseSingleton<AttackController>.GetInstance().AttackStrength == PlayerAttackStrength.Heavy || _AttackBonusAdjustForMultitude())
        {
            if (AddressProtectedManager.GetInstance().GetData().MaxComboChainCount == 0)
            {
                rtBonus.localPosition = GameTools.V3(rtBonus.localPosition.x, 235f, rtBonus.localPosition.z);
            }
            else
            {
                rtBonus.localPosition = GameTools.V3(rtBonus.localPosition.x, 290f, rtBonus.localPosition.z);
            }
        }
        else
        {
            if (AddressProtectedManager.GetInstance().GetData().MaxComboChainCount == 0)
            {
                rtBonus.localPosition = GameTools.V3(rtBonus.localPosition.x, 195f, rtBonus.localPosition.z);
            }
            else
            {
                rtBonus.localPosition = GameTools.V3(rtBonus.localPosition.x, 220f, rtBonus.localPosition.z);
            }
        }
        rtBonus.gameObject.SetActive(true);
        widgetAttackBonus.alpha = 1f;
        textTotalCombo.text = combo.ToString();
        textTotalChain.text = chain.ToString();
        // The banner sprite names follow the strength; MakePixelPerfect resizes each sprite to its
        // new image.
        for (int i = 0; i < spriteAttackStrength.Length; i++)
        {
            switch (BaseSingleton<AttackController>.GetInstance().AttackStrength)
            {
                case PlayerAttackStrength.Weak:
                    spriteAttackStrength[i].spriteName = "text_good_b";
                    break;
                case PlayerAttackStrength.Normal:
                    spriteAttackStrength[i].spriteName = "text_great_b";
                    break;
                case PlayerAttackStrength.Heavy:
                    spriteAttackStrength[i].spriteName = "text_perfect_b";
                    break;
            }
            spriteAttackStrength[i].MakePixelPerfect();
        }
        switch (BaseSingleton<AttackController>.GetInstance().AttackStrength)
        {
            case PlayerAttackStrength.Weak:
                spriteAttackStrengthAlpha.spriteName = "text_good_glow";
                break;
            case PlayerAttackStrength.Normal:
                spriteAttackStrengthAlpha.spriteName = "text_great_glow";
                break;
            case PlayerAttackStrength.Heavy:
                spriteAttackStrengthAlpha.spriteName = "text_perfect_glow";
                break;
        }
        spriteAttackStrengthAlpha.MakePixelPerfect();
        // The glow scale is reset because the bonus animation may have left it scaled from a
        // previous showing.
        spriteAttackStrengthAlpha.transform.localScale = Vector3.one;
        switch (BaseSingleton<AttackController>.GetInstance().AttackStrength)
        {
            case PlayerAttackStrength.Weak:
                attackBonusSlashLight.startSize = 0.5f;
                break;
            case PlayerAttackStrength.Normal:
                attackBonusSlashLight.startSize = 0.75f;
                break;
            case PlayerAttackStrength.Heavy:
                attackBonusSlashLight.startSize = 1.0f;
                break;
        }
        // The bonus number itself is animated in AttackBonusAnimation; until then the label keeps
        // its previous value.
        StartCoroutine(AttackBonusAnimation(bonus));
    }

    /// <summary>
    /// Plays the animator state that matches whether combo chains exist, then tweens the label to
    /// the bonus over 0.3 seconds through FinalBonusValue.
    /// </summary>
    IEnumerator AttackBonusAnimation(int bonus)
    {
        if (AddressProtectedManager.GetInstance().GetData().MaxComboChainCount > 0)
        {
            attackBonusAnimator.Play("AttackBonus");
        }
        else
        {
            attackBonusAnimator.Play("AttackBonus_nochain");
        }
        yield return CoroutineReturnHelper.shortWait0070;
        // The tween reads and writes FinalBonusValue by name, so the count starts from whatever
        // the label currently shows.
        Go.to(this, 0.3f, new GoTweenConfig().intProp("FinalBonusValue", bonus, false));
    }

    /// <summary>
    /// Fades the banner at one unit of alpha per second, so from 1 it takes about a second. Then it
    /// stops the animator, hides the banner and resets the timer's skill icon.
    /// </summary>
    public IEnumerator HideBonus()
    {
        while(widgetAttackBonus.alpha > 0f)
        {
            widgetAttackBonus.alpha -= Time.deltaTime;
            yield return 0;
        }
        attackBonusAnimator.StopPlayback();
        rtBonus.gameObject.SetActive(false);
        UiTimer.GetInstance().SetSkillIconActive(-1, false, 0, true);
    }
    
    // Call from AttackController
    public void ShowSpecialSkillEffect(AttackEffectInfo attackInfo, SimpleCallback callback)
    {
        // A special skill is shown as one normal attack effect.
        _ShowCharAttackEffect(1, attackInfo, callback);
    }
    #endregion

    #region Fever
    public UITexture feverTexture;
    public UIPanel feverPanel;
    public UIWidget roundEndFeverPanel;
    public UITexture roundEndFeverBG;

    public void ShowFever()
    {
        // Shows the fever panel briefly, for shortWait0100.
        StartCoroutine(ShowFeverCo());
    }

    public IEnumerator ShowFeverCo()
    {
        feverPanel.gameObject.SetActive(true);
        // Started and stopped by string name, because Unity's StopCoroutine(string) only stops
        // coroutines that were started by name.
        StartCoroutine("UpdateFever");
        yield return CoroutineReturnHelper.shortWait0100;
        StopCoroutine("UpdateFever");
        feverPanel.gameObject.SetActive(false);
    }

    public IEnumerator UpdateFever()
    {
        while(true)
        {
            Rect rect = feverTexture.uvRect;
            // Scrolls the texture 0.04 UV per frame. The speed is tied to frame rate, not time.
            rect.y -= 0.04f;
            feverTexture.uvRect = rect;
            yield return 0;
        }
    }

    /// <summary>
    /// Places the round-end fever panel at y 310 for Heavy or multitude layouts and 258 otherwise,
    /// starts the show sequence, and returns a wait of the same first hold length for the caller to
    /// yield on.
    /// </summary>
    public YieldInstruction ShowRoundEndFever()
    {
        Transform trans = roundEndFeverPanel.transform;
        if (BaseSingleton<AttackController>.GetInstance().AttackStrength == PlayerAttackStrength.Heavy || _AttackBonusAdjustForMultitude())
        {
            trans.localPosition = GameTools.V3(trans.localPosition.x, 310f, trans.localPosition.z);
        }
        else
        {
            trans.localPosition = GameTools.V3(trans.localPosition.x, 258f, trans.localPosition.z);
        }

        StartCoroutine(ShowRoundEndFeverCo());

        return CoroutineReturnHelper.shortWait0150;
    }

    /// <summary>
    /// The sequence is: show and scroll, hold for shortWait0150, start the 0.5-second fade, wait
    /// shortWait0050, then stop scrolling and switch the panel off. Switching off follows that
    /// second wait, whatever stage the fade coroutine has reached.
    /// </summary>
    IEnumerator ShowRoundEndFeverCo()
    {
        roundEndFeverPanel.gameObject.SetActive(true);
        roundEndFeverPanel.alpha = 1f;
        StartCoroutine("UpdateRoundEndFever");
        yield return CoroutineReturnHelper.shortWait0150;
        StartCoroutine("FadeOutRoundEndFeverCo");
        yield return CoroutineReturnHelper.shortWait0050;
        StopCoroutine("UpdateRoundEndFever");
        roundEndFeverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Cubic ease from alpha 1 to 0 over 0.5 seconds, snapping to exactly 0 at the end.
    /// </summary>
    IEnumerator FadeOutRoundEndFeverCo()
    {
        float progress = 0f;
        float duration = 0.5f;

        while (progress < 1f)
        {
            roundEndFeverPanel.alpha = GameMaths.EaseInOutCubic(1f, 0f, progress);
            yield return 1;
            progress += Time.deltaTime / duration;
        }

        roundEndFeverPanel.alpha = 0f;
    }

    public IEnumerator UpdateRoundEndFever()
    {
        while (true)
        {
            Rect rect = roundEndFeverBG.uvRect;
            rect.y -= 0.04f;
            roundEndFeverBG.uvRect = rect;
            yield return 0;
        }
    }
    #endregion

    #region Center
    [Header("Center")]
    public UISprite spriteMaskH;
    public UISprite spriteMaskL;
    public UI2DSprite sceneMask;

    public UnityEngine.Camera GetPerspCamera()
    {
        return uiPerspCamera;
    }
    public void SetPerspCameraActive(bool active)
    {
        uiPerspCamera.gameObject.SetActive(active);
    }

    public UnityEngine.Camera GetOrthoCamera()
    {
        return uiOrthoCamera;
    }

    public UnityEngine.Camera GetEnemyUiCamera()
    {
        return enemyUiCam;
    }

    /// <summary>
    /// Maps a point in the 3D scene onto the perspective UI camera. The point is projected to the
    /// scene camera's screen, its depth is replaced by its distance from the scene camera, and it
    /// is unprojected through the UI camera.
    /// </summary>
    public Vector3 ConvertToPerspCameraPos(Vector3 pos)
    {
        Vector3 retVec;
        Vector3 screenPoint = _sceneCam.WorldToScreenPoint(pos);
        screenPoint.z = (pos - _sceneCam.transform.position).magnitude;
        // The depth is floored at 350, so a target 200 units away is placed as if it were 350
        // away, while one at 500 keeps 500. Near targets are never pulled up against the UI
        // camera.
        if (screenPoint.z < 350f)
        {
            screenPoint.z = 350f;
        }
        retVec = uiPerspCamera.ScreenToWorldPoint(screenPoint);

        return retVec;
    }

    public GameObject goGameoverPanel;
    public GameObject goGameover;
    /// <summary>
    /// Game-over sequence. The save is started but not waited on; music stops and the dark mask
    /// rises; then one of three endings is chosen.
    /// </summary>
    public IEnumerator ShowGameOver()
    {
        StartCoroutine(BaseSingleton<BattleController>.GetInstance().SaveGameData(false));
        goGameoverPanel.SetActive(true);
        BaseSingleton<AudioManager>.GetInstance().StopMusic(0f);
        spriteMaskL.alpha = 0f;
        spriteMaskL.gameObject.SetActive(true);
        // Alpha rises 0.04 per frame, so the 0.78 threshold is crossed on the 20th frame, at 0.80.
        while (spriteMaskL.alpha < 0.78f)
        {
            spriteMaskL.alpha += 0.04f;
            yield return 1;
        }
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Gameover);
        yield return CoroutineReturnHelper.shortWait0180;

        // Cycle floors always end with the wave-count dialog. Other floors offer a revive when the
        // controller allows one, and end the game directly otherwise.
        if (YPData.IsCycleFloor())
        {
            _ShowCycleGameOverDialog();
        }
        else if (BaseSingleton<BattleController>.GetInstance().IsAllowRevive())
        {
            ShowReviveDialog();
        }
        else
        {
            BaseSingleton<BattleController>.GetInstance().GameOver();
        }
    }

    /// <summary>
    /// Button 0 tries to revive and button 1 asks to quit; both go through _GameOverButtonClick.
    /// </summary>
    public void ShowReviveDialog()
    {
        goGameover.gameObject.SetActive(true);
        DialogManager.GetInstance().ShowMessageDialog(
            LM.Text("DIALOG_REVIVE_TITLE", TranslationTable.MCSV),
            LM.Text("DIALOG_REVIVE_CONTENT", TranslationTable.MCSV),
            new SimpleCallback(() =>
            {
                _GameOverButtonClick(0);
            }),
            new SimpleCallback(() =>
            {
                _GameOverButtonClick(1);
            }),
            DialogButtonType.TwoButtons
            );
    }

    void _ShowCycleGameOverDialog()
    {
        // The content text gets the current wave number through string.Format, and closing the
        // dialog ends the game.
        DialogManager.GetInstance().CustomSimpleDialog(
            LM.Text("DIALOG_CYCLE_GAMEOVER_TITLE", TranslationTable.MCSV),
            string.Format(LM.Text("DIALOG_CYCLE_GAMEOVER_CONTENT", TranslationTable.MCSV), BaseSingleton<BattleController>.GetInstance().CurrentWave),
            new SimpleCallback(() =>
            {
                BaseSingleton<BattleController>.GetInstance().GameOver();
            })
        );
    }

    /// <summary>
    /// Undoes ShowGameOver's mask at the same 0.04 per frame, then switches the mask off.
    /// </summary>
    public IEnumerator HideGameOver()
    {
        goGameoverPanel.SetActive(false);
        while (spriteMaskL.alpha > 0f)
        {
            spriteMaskL.alpha -= 0.04f;
            yield return 1;
        }
        spriteMaskL.gameObject.SetActive(false);
    }

    /// <summary>
    /// Case 0 tries a paid revive and case 1 opens the quit confirmation.
    /// </summary>
    void _GameOverButtonClick(int i)
    {
        switch (i)
        {
            case 0:
                UserData data = YPData.userData;
                // When the local stone count is below the retry cost, the balance is synced from
                // the server first, since the local value may be stale.
                if (data.stone < YPData.globalSettings.stoneRetryBattle)
                {
                    APICallHelper.UserSync((ReturnJSONData.UserSyncData rtnData) =>
                    {
                        YPData.userData.stone = rtnData.user.diamond;
                        // Only a synced balance of zero or less stops here. A positive balance
                        // that is still below the cost goes on to the retry call, where the
                        // server's error subcode 1 shows the same dialog.
                        if (rtnData.user.diamond <= 0)
                        {
                            DialogManager.GetInstance().ShowMessageDialog(
                                LM.Text("ERROR_WARNING", TranslationTable.MCSV),
                                LM.Text("ERROR_NOT_ENOUGH_MAGICSTONE2", TranslationTable.MCSV),
                                new SimpleCallback(() =>
                               {
                                   GameTools.DoAction(() =>
                                   {
                                       goGameover.gameObject.SetActive(false);
                                       BattleShopController.GetInstance().GetProductListFromAPI();
                                   }, 0.5f);
                               }),
                                new SimpleCallback(() =>
                               {
                                   GameTools.DoAction(() =>
                                   {
                                       ShowReviveDialog();
                                   }, 0.5f);
                               }),
                               DialogButtonType.TwoButtons);
                        }
                        else {
                            // The synced balance is above zero, so the revive request is sent.
                            RestoreGameFromDieAPICall();
                        }
                    });
                }
                else
                {
                    RestoreGameFromDieAPICall();
                }
                break;
            // The "false" string is handed to the pause controller's quit dialog unchanged.
            case 1:
                PauseMenuController.GetInstance().OpenConfirmQuitDialog("false");
                break;
        }
    }

    /// <summary>
    /// Asks the server to revive on this floor, sending floor id and hash, the retry count and the
    /// total turns so far. On success it logs the diamonds spent and revives the battle.
    /// </summary>
    public void RestoreGameFromDieAPICall()
    {
        Dictionary<string, System.Object> postData = new Dictionary<string, System.Object>();
        postData.Add("floorId", YPData.curFloorData.floorId);
        postData.Add("floorHash", YPData.curFloorData.floorHash);
        postData.Add("retryCount", BattleStatController.TotalRetryTimes());
        postData.Add("totalRounds", BattleStatController.GetTotalTurns());

        API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFloorRetry, postData,
                                                 new System.Action<ReturnJSONData.UserSyncData>((ReturnJSONData.UserSyncData rtnData) =>
                                                                                                {
                                                                                                    // The diamonds spent are the local stone count minus
                                                                                                    // the returned balance. This must be computed before
                                                                                                    // UserExtendData processes the returned user, since
                                                                                                    // that value is read here.
                                                                                                    AnalyticsManager.DiamondUseEventLog(YPData.userData.stone - rtnData.user.diamond, AnalyticEvent.DiamondUseEvent.Retrieve);
                                                                                                    APIReturnProcessHelper.UserExtendData(rtnData.user);
                                                                                                    BaseSingleton<BattleController>.GetInstance().RestoreGameFromDie();
                                                                                                }),
                                                 new System.Func<ReturnJSONData.BaseData, bool>((ReturnJSONData.BaseData rtnData) =>
                                                                                                {
                                                                                                    // The handler returns true only when the error
                                                                                                    // subcode is 1 and the not-enough dialog was shown.
                                                                                                    // Any other error, or a null rtnData, returns false.
                                                                                                    if (rtnData != null && rtnData.errorDetail.subcode == 1)
                                                                                                    {
                                                                                                        DialogManager.GetInstance().ShowMessageDialog(
                                                                                                            LM.Text("ERROR_WARNING", TranslationTable.MCSV),
                                                                                                            LM.Text("ERROR_NOT_ENOUGH_MAGICSTONE2", TranslationTable.MCSV),
                                                                                                            new SimpleCallback(() =>
                                                                                                        {
                                                                                                            GameTools.DoAction(() =>
                                                                                                            {
                                                                                                                goGameover.gameObject.SetActive(false);
                                                                                                                BattleShopController.GetInstance().GetProductListFromAPI();
                                                                                                            }, 0.5f);
                                                                                                        }),
                                                                                                            new SimpleCallback(() =>
                                                                                                        {
                                                                                                            GameTools.DoAction(() =>
                                                                                                            {
                                                                                                                ShowReviveDialog();
                                                                                                            }, 0.5f);
                                                                                                        }),
                                                                                                            DialogButtonType.TwoButtons);
                                                                                                        return true;
                                                                                                    }
                                                                                                    return false;
                                                                                                }));
    }

    public GameObject goVictory;
    public Animator victoryAnimator;
    /// <summary>
    /// Everything runs after a one-second delay: the mask is set straight to 0.78, the door
    /// animation plays, and the battle music is replaced by the victory track.
    /// </summary>
    public void ShowVictory()
    {
        GameTools.DoAction(() =>
        {
            spriteMaskL.alpha = 0.78f;
            spriteMaskL.gameObject.SetActive(true);
            goVictory.SetActive(true);
            victoryAnimator.Play("Victory_door");
            BaseSingleton<AudioManager>.GetInstance().StopMusic(0f);
            BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.BATTLE_VICTORY, false, 0f);
        }, 1f);
    }

    void _HideVictory()
    {
        goVictory.SetActive(false);
        spriteMaskL.gameObject.SetActive(false);
    }
    #endregion

    #region Character
    public SkillConfirmDialog skillConfirmDialog;
    int _skillSelected;
    int _intSelectedCharIdx;
    public GameObject goCharInformationPanel;
    CharInformationPanel _charInformationPanel;

    /// <summary>
    /// Cancels a pending hide first, so tapping a new character while the panel closes keeps it
    /// open. The panel component is looked up lazily once and cached.
    /// </summary>
    public void ShowCharInformation(int charIdx)
    {
        StopCoroutine("_HideCharInformationCoroutine");
        if(_charInformationPanel == null)
        {
            _charInformationPanel = goCharInformationPanel.GetComponent<CharInformationPanel>();
        }
        // Started by name so _HideCharInformationCoroutine can stop it.
        StartCoroutine("ShowCharInformationCoroutine", charIdx);
    }

    /// <summary>
    /// When the panel is already open it only switches content, with no delay and no Show call.
    /// When it is closed it waits shortWait0040, fills the panel, then shows it.
    /// </summary>
    IEnumerator ShowCharInformationCoroutine(int charIdx)
    {
        bool skipFadeIn = true;
        if (!goCharInformationPanel.activeInHierarchy)
        {
            skipFadeIn = false;
            yield return CoroutineReturnHelper.shortWait0040;
        }
        _charInformationPanel.Init(charIdx);
        if (!skipFadeIn)
        {
            _charInformationPanel.Show();
        }
    }

    /// <summary>
    /// Hiding goes through a short delay, so a show request that arrives in that gap can cancel it.
    /// </summary>
    public void HideCharInformation()
    {
        StartCoroutine("_HideCharInformationCoroutine");
    }

    IEnumerator _HideCharInformationCoroutine()
    {
        // After shortWait0010 any pending show is stopped before Hide is called.
        yield return CoroutineReturnHelper.shortWait0010;
        StopCoroutine("ShowCharInformationCoroutine");
        if (_charInformationPanel == null)
        {
            _charInformationPanel = goCharInformationPanel.GetComponent<CharInformationPanel>();
        }
        _charInformationPanel.Hide();
    }

    /// <summary>
    /// Opens the skill confirmation only when the game is unpaused, both the battle and the tower
    /// wait for a drag, and the info panel is closed.
    /// </summary>
    public void ActivateCharSkill(GameObject go)
    {
        if (!BaseSingleton<BattleController>.GetInstance().isGamePause && BaseSingleton<BattleController>.GetInstance().state == BattleState.WaitDrag && BaseSingleton<FSTowerController>.GetInstance().state == TowerState.WaitDrag)
        {
            if (_charInformationPanel == null)
            {
                _charInformationPanel = goCharInformationPanel.GetComponent<CharInformationPanel>();
            }
            if (!goCharInformationPanel.activeInHierarchy)
            {
                // The character index comes from the tapped object's name, so skill buttons must
                // be named by their team index, such as "2". Any other name makes int.Parse throw.
                int charIdx = int.Parse(go.name);
                // A teammate under Bind or BindActiveSkill cannot open the dialog.
                if (!BaseSingleton<TeamController>.GetInstance().GetTeammate(charIdx).ContainState(CharState.BindActiveSkill) && !BaseSingleton<TeamController>.GetInstance().GetTeammate(charIdx).ContainState(CharState.Bind))
                {
                    skillConfirmDialog.ActivateDialog(charIdx);
                }
            }
        }
    }

    public void CharSkillCdComplete(int charIdx, float delay)
    {
        charIcon[charIdx].SkillCdComplete(delay);
    }

    public void ResetSkillCd(int charIdx)
    {
        charIcon[charIdx].ResetSkillCd();
    }
    #endregion

    #region Enemy
    public GameObject goEnemyInformationPanel;
    EnemyInformationPanel _enemyInformationPanel;
    
    /// <summary>
    /// Shows the panel after shortWait0040, giving HideEnemyInformationPanel a window to cancel it.
    /// </summary>
    public void ShowEnemyInformationPanel(int posPt)
    {
        StartCoroutine("ShowEnemyInformationPanelCoroutine", posPt);
    }
    
    public IEnumerator ShowEnemyInformationPanelCoroutine(int posPt)
    {
        yield return CoroutineReturnHelper.shortWait0040;

        if (_enemyInformationPanel == null)
        {
            _enemyInformationPanel = goEnemyInformationPanel.GetComponent<EnemyInformationPanel>();
        }
        _enemyInformationPanel.Init(posPt);
        _enemyInformationPanel.Show(posPt);
        
        // The tower controller is told a monster was touched only once the panel is actually
        // shown.
        BaseSingleton<FSTowerController>.GetInstance().isMonsterTouched = true;        
    }

    /// <summary>
    /// Stops a pending show before hiding. Hide is called only if the panel is open.
    /// </summary>
    public void HideEnemyInformationPanel()
    {
        StopCoroutine("ShowEnemyInformationPanelCoroutine");
        if (_enemyInformationPanel == null)
        {
            _enemyInformationPanel = goEnemyInformationPanel.GetComponent<EnemyInformationPanel>();
        }
        if(_enemyInformationPanel.goPanel.activeInHierarchy)
        {
            _enemyInformationPanel.Hide();
        }
    }

    /// <summary>
    /// The panel component is fetched lazily, as in the show and hide paths.
    /// </summary>
    public bool IsEnemyInformationActive()
    {
        if (_enemyInformationPanel == null)
        {
            _enemyInformationPanel = goEnemyInformationPanel.GetComponent<EnemyInformationPanel>();
        }
        return _enemyInformationPanel.goPanel.activeInHierarchy;
    }

    /// <summary>
    /// Seconds the player has been idle while waiting to drag. It drives the hint finger.
    /// </summary>
    float timeCount;

    /// <summary>
    /// After 5 idle seconds it tries to point at an enemy. A success takes 8 off, so from about
    /// 5.02 the counter drops to -2.98 and the next hint comes about 8 seconds later. A failure
    /// takes 5 off, so it retries after another 5 seconds.
    /// </summary>
    void _UpdateShowEnemyInfoFinger()
    {
        timeCount += Time.deltaTime;
        if (timeCount > 5f)
        {
            if (ShowEnemyInfoFinger())
            {
                timeCount -= 8f;
            }
            else
            {
                timeCount -= 5f;
            }
        }
        // Any touch with two or more fingers, or a held mouse button 0, resets the idle time to
        // zero.
        if (Input.touchCount > 1)
        {
            timeCount = 0f;
        }
        if (Input.GetMouseButton(0))
        {
            timeCount = 0f;
        }
    }

    /// <summary>
    /// Picks a random position for the hint. It returns false when there are no enemy labels or no
    /// suitable enemy was found.
    /// </summary>
    public bool ShowEnemyInfoFinger()
    {
        if (_enemyUiList.Count == 0)
        {
            return false;
        }
        int enemyPosition = -1;
        int tryCount = 0;
        // Up to Count + 1 draws are made; with 3 enemy labels that is 4 draws. A draw stops the
        // search at once if that position has no label, and draws again if the enemy's SkillId is
        // 0 or below.
        while (enemyPosition == -1)
        {
            if (tryCount > _enemyUiList.Count)
            {
                break;
            }
            tryCount++;
            // Random.Range with int arguments excludes the upper bound, so positions 0 to 4 are
            // drawn.
            enemyPosition = UnityEngine.Random.Range(0, 5);
            if (!_enemyUiList.ContainsKey(enemyPosition))
            {
                enemyPosition = -1;
                break;
            }
            if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[enemyPosition].SkillId <= 0)
            {
                enemyPosition = -1;
            }
        }
        if (enemyPosition != -1)
        {
            ShowEnemyInfoFinger(enemyPosition);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignores positions with no enemy in the current wave, then animates a finger at that enemy's
    /// hit point.
    /// </summary>
    public void ShowEnemyInfoFinger(int enemyPosition)
    {
        if (!BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ContainsKey(enemyPosition))
        {
            return;
        }
        BattleEnemy enemy = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[enemyPosition];
        StartCoroutine(ShowSkillFingerCo(enemy.hitPoint.position));
    }

    /// <summary>
    /// Loads and instantiates a new finger each call; nothing here keeps or destroys the instance.
    /// The one-frame wait lets the new object run Start before StartAnimation is called.
    /// </summary>
    IEnumerator ShowSkillFingerCo(Vector3 position)
    {
        GameObject fingerPrefab = Resources.Load<GameObject>("Prefabs/Battle/ShowSkillFinger");
        ShowEnemyInfoFingerScript finger = Instantiate<GameObject>(fingerPrefab).GetComponent<ShowEnemyInfoFingerScript>();
        yield return 1;
        finger.StartAnimation(rtEnemyScreen, position);
        fingerPrefab = null;
    }

    [Header("Screen")]
    public GameObject goEnemyUi;
    /// <summary>
    /// Enemy labels keyed by enemy position index. They are created in InitEnemyUi and returned to
    /// the pool in DestroyEnemyUi.
    /// </summary>
    MH.MGameObjectPool _enemyUiPool;
    Dictionary<int, GameObject> _enemyUiList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Per-position damage-number record. ShowEnemyDamage only shows numbers for positions present
    /// here.
    /// </summary>
    Dictionary<int, EnemyDamageValue> _enemyDamageValue = new Dictionary<int, EnemyDamageValue>();
    /// <summary>
    /// Per-position step from 0 to 5 that picks the offset of the next damage number. It is cleared
    /// every round.
    /// </summary>
    Dictionary<int, int> _randomIdx = new Dictionary<int, int>();
    public Transform rtScreen;
    public Transform rtEnemyScreen;
    public GameObject goEnemyDamage;
    MH.MGameObjectPool _enemyDamagePool;
    public GameObject goEnemyTargetUi;
    MH.MGameObjectPool _enemyTargetPool;
    /// <summary>
    /// Target markers keyed by enemy position. Update moves each one onto its enemy's lock point.
    /// </summary>
    Dictionary<int, GameObject> _enemyTargetList = new Dictionary<int, GameObject>();
    public GameObject goComboWordingUi;
    MH.MGameObjectPool _comboWordingUiPool;
    /// <summary>
    /// The combo, heal-upgrade and time-bonus lists hold the floating labels now on screen, which
    /// their show methods scan for vertical overlap.
    /// </summary>
    List<GameObject> _comboUiList = new List<GameObject>();
    public GameObject goHealUpgradeUi;
    MH.MGameObjectPool _healUpgradeUiPool;
    List<GameObject> _healUpgradeUiList = new List<GameObject>();
    public GameObject goTimeBonusUi;
    public GameObject goBombBlockTimerUi;
    MH.MGameObjectPool _timeBonusUiPool;
    List<GameObject> _timeBonusUiList = new List<GameObject>();
    int _numOfTimeBonus = 0;
    MH.MGameObjectPool _bombBlockTimerUiPool;
    public GameObject goEliminateSkillUi;
    MH.MGameObjectPool _eliminateSkillUiPool;
    GameObject _goSpecialSkillEffect;
    public GameObject[] goDropCard;
    MH.MGameObjectPool[] _dropCardPool;
    public GameObject goDropCoin;
    MH.MGameObjectPool _dropCoinPool;
    public GameObject goDropItem;
    MH.MGameObjectPool _dropItemPool;
    /// <summary>
    /// Drop objects now animating. Each Show*Drop adds one and takes it back off 2 seconds after
    /// the drop appears; _StartRound zeroes it.
    /// </summary>
    public int rewardObjectCount;
    public WebViewRoot webViewRoot;
    

    /// <summary>
    /// Always replaces the position's damage record, so stacking restarts. The label is created
    /// only if the position has none, so calling this again for the same position keeps the
    /// existing label.
    /// </summary>
    public void InitEnemyUi(BattleEnemy enemy)
    {
        // Clear target first
        if (_enemyDamageValue.ContainsKey(enemy.PositionIndex))
        {
            _enemyDamageValue.Remove(enemy.PositionIndex);
        }
        EnemyDamageValue value = new EnemyDamageValue();
        value.Init();
        _enemyDamageValue.Add(enemy.PositionIndex, value);

        if (!_enemyUiList.ContainsKey(enemy.PositionIndex))
        {
            GameObject go = _enemyUiPool.AcquireObject();
            // New labels are parked at (1000, 1000, 1000) when acquired.
            go.transform.position = 1000f * Vector3.one;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            _enemyUiList.Add(enemy.PositionIndex, go);
            EnemySkillUiManager.GetInstance().InitEnemySkillUi(enemy.PositionIndex, go);
            EnemyUiScript script = go.GetComponent<EnemyUiScript>();
            script.Init(enemy.PositionIndex, enemy.Attribute);
            script.UpdateCD(enemy.currentCd);
            // Seeds the bar without animation from the enemy's current HP, for example 750 of 1000
            // gives 0.75.
            UpdateEnemyHP(enemy.PositionIndex, (float)enemy.Hp / (float)enemy.MaxHp, false);
        }
    }

    public void HideEnemySkillIcon(int posIdx)
    {
        if(_enemyUiList.ContainsKey(posIdx))
        {
            _enemyUiList[posIdx].GetComponent<EnemyUiScript>().spriteEnemySkillIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every enemy label and every target marker, but keeps them in their dictionaries so
    /// ShowEnemyUi can bring them back.
    /// </summary>
    public void HideEnemyUi()
    {
        foreach (int key in _enemyUiList.Keys)
        {
            _enemyUiList[key].SetActive(false);
        }
        foreach(var i in _enemyTargetList)
        {
            i.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Labels all come back. A marker comes back only if its enemy in the current wave is still
    /// targeted and still has one.
    /// </summary>
    public void ShowEnemyUi()
    {
        foreach (int key in _enemyUiList.Keys)
        {
            _enemyUiList[key].SetActive(true);
        }
        foreach (var i in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic)
        {
            if(i.Value.isTargeted)
            {
                if (_enemyTargetList.ContainsKey(i.Key))
                {
                    _enemyTargetList[i.Key].SetActive(true);
                }
            }
        }
        
    }

    public void EnemyUiFadeOut(int posPt, float duration)
    {
        if (_enemyUiList.ContainsKey(posPt))
        {
            _enemyUiList[posPt].GetComponent<EnemyUiScript>().FadeOut(duration);
        }
    }

    public EnemyUiScript GetEnemyUi(int posPt)
    {
        if (_enemyUiList.ContainsKey(posPt))
        {
            return _enemyUiList[posPt].GetComponent<EnemyUiScript>();
        }
        return null;
    }

    /// <summary>
    /// Returns the label to the pool and starts the target marker's end animation, which does
    /// nothing when that enemy has no marker.
    /// </summary>
    public void DestroyEnemyUi(int posPt)
    {
        if (_enemyUiList.ContainsKey(posPt))
        {
            _enemyUiPool.ReleaseObject(_enemyUiList[posPt]);
            _enemyUiList.Remove(posPt);
            StartCoroutine(ToggleEnemyTargetUi(posPt, false));
        }
    }

    public void UpdateWarningIcons()
    {
        foreach (int key in _enemyUiList.Keys)
        {
            _enemyUiList[key].GetComponent<EnemyUiScript>().UpdateAlert();
        }
    }

    public void UpdateEnemyHP(int posPt, float hp, bool isAnimate)
    {
        if (_enemyUiList.ContainsKey(posPt))
        {
            _enemyUiList[posPt].GetComponent<EnemyUiScript>().UpdateEnemyHP(hp, isAnimate);
        }
    }

    public void UpdateEnemyCd(int posPt, int currentCD)
    {
        if (_enemyUiList.ContainsKey(posPt))
        {
            _enemyUiList[posPt].GetComponent<EnemyUiScript>().UpdateCD(currentCD);
        }
    }

    /// <summary>
    /// Spawns a pooled damage number at the enemy's hit point, projected from the scene camera's
    /// viewport onto the orthographic UI camera. It plays a hit sound, then fans successive numbers
    /// around the enemy.
    /// </summary>
    public void ShowEnemyDamage(int posPt, int orgDamage, int damage, AttributeType attribute, AttackType attackType, AttackAmount attackAmount)
    {
        if (_enemyDamageValue.ContainsKey(posPt))
        {
            GameObject go = _enemyDamagePool.AcquireObject();
            Vector3 viewportPos = _sceneCam.WorldToViewportPoint(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[posPt].hitPoint.position);
            GetOrthoCamera();
            Vector2 posInScene = uiOrthoCamera.ViewportToWorldPoint(viewportPos);
            go.transform.position = posInScene;
            go.transform.localScale = Vector3.one;

            // Single attacks choose the sound by the player's attack strength and the attribute.
            // Anything not Weak or Normal falls through to the Heavy set.
            switch (attackAmount)
            {
                default:
                    if (PlayerAttackStrength.Weak == BaseSingleton<AttackController>.GetInstance().AttackStrength)
                    {
                        switch (attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWaterDamageWeak);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyFireDamageWeak);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWindDamageWeak);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyThunderDamageWeak);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyNihilityDamageWeak);
                                break;
                        }
                    }
                    else if (PlayerAttackStrength.Normal == BaseSingleton<AttackController>.GetInstance().AttackStrength)
                    {
                        switch (attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWaterDamageNormal);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyFireDamageNormal);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWindDamageNormal);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyThunderDamageNormal);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyNihilityDamageNormal);
                                break;
                        }
                    }
                    else
                    {
                        switch (attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWaterDamageHeavy);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyFireDamageHeavy);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWindDamageHeavy);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyThunderDamageHeavy);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyNihilityDamageHeavy);
                                break;
                        }
                    }
                    break;
                // Multitude attacks have their own short sound table.
                case AttackAmount.Multitude:
                    switch (attribute)
                    {
                        case AttributeType.Water:
                            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWaterDamageHeavy);
                            break;
                        case AttributeType.Wind:
                            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyWindDamageWeak);
                            break;
                    }
                    break;
            }

            // The x and y terms reduce to minDis for any non-zero scale, so offsets are multiples
            // of 90 and 45. Step 0 gives (0, 0), 1 gives (-45, -45), 2 gives (45, 45), 3 gives
            // (45, -90), 4 gives (-45, 90) and 5 gives (-45, -135).
            Vector3 scale = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[posPt].hitPoint.localScale;
            Vector3 offset = Vector3.zero;
            int minDis = 90;
            if (!_randomIdx.ContainsKey(posPt))
            {
                _randomIdx.Add(posPt, 0);
            }
            // The current step picks the offset, and afterwards the step moves on modulo 6. Six
            // quick hits on one enemy therefore each land in a different spot.
            switch (_randomIdx[posPt])
            {
                case 0:
                    offset = new Vector3(0, 0, 0);
                    break;
                case 1:
                    offset = new Vector3(-scale.x / (scale.x / minDis) / 2f, -scale.y / (scale.y / minDis) * 0.5f, 0f);
                    break;
                case 2:
                    offset = new Vector3(scale.x / (scale.x / minDis) / 2f, scale.y / (scale.y / minDis) * 0.5f, 0f);
                    break;
                case 3:
                    offset = new Vector3(scale.x / (scale.x / minDis) / 2f, -scale.y / (scale.y / minDis), 0f);
                    break;
                case 4:
                    offset = new Vector3(-scale.x / (scale.x / minDis) / 2f, scale.y / (scale.y / minDis), 0f);
                    break;
                case 5:
                    offset = new Vector3(-scale.x / (scale.x / minDis) / 2f, -scale.y / (scale.y / minDis) * 1.5f, 0);
                    break;
            }
            go.SetActive(true);
            // The hit point's y scale is passed on, so the number's placement scales with enemy
            // size.
            go.GetComponent<EnemyDamageUiScript>().ShowDamage(posPt, orgDamage, damage, attribute, attackType, offset, scale.y);
            _randomIdx[posPt] = (_randomIdx[posPt] + 1) % 6;
        }
    }

    /// <summary>
    /// Throws if the position has no damage record, because the indexer is used directly.
    /// </summary>
    public void PopEnemyDamageHeightList(int idx)
    {
        _enemyDamageValue[idx].PopHeight();
    }

    public void DestroyEnemyDamage(GameObject go)
    {
        _enemyDamagePool.ReleaseObject(go);
    }

    /// <summary>
    /// Returns every pooled damage number at once, including ones still animating.
    /// </summary>
    public void DestroyAllEnemyDamage()
    {
        _enemyDamagePool.ReleaseAllObjects();
    }

    /// <summary>
    /// Launches a player attack effect from a team icon to an enemy and plays the hit sound. The
    /// start gets a horizontal nudge by slot: index 0 gets 0.08, 1 gets 0.04, 4 gets -0.04, 5 gets
    /// -0.08, and others none.
    /// </summary>
    void _ShowCharAttackEffect(int numOfAttack, AttackEffectInfo attackInfo, SimpleCallback callback = null) // 生成攻擊特效
    {
        float xOffset = 0f;
        switch (attackInfo.charIdx)
        {
            case 0:
                xOffset = 0.08f;
                break;
            case 1:
                xOffset = 0.04f;
                break;
            case 4:
                xOffset = -0.04f;
                break;
            case 5:
                xOffset = -0.08f;
                break;
        }
        Vector3 posInTower;
        // Index 6 launches from the HP icon instead of a character icon.
        if (attackInfo.charIdx == 6)
        {
            posInTower = uiOrthoCamera.WorldToViewportPoint(goHpIcon.transform.position);
        }
        else
        {
            posInTower = uiOrthoCamera.WorldToViewportPoint(charIcon[attackInfo.charIdx].transform.position);
        }
        // The start icon's orthographic viewport point gets the nudge and a depth of 100, then is
        // unprojected through the perspective camera. The effect therefore starts 100 units in
        // front of that camera.
        Vector3 startPosInScene = uiPerspCamera.ViewportToWorldPoint(posInTower + GameTools.V3(xOffset, 0f, 100f));
        Vector3 scale = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[attackInfo.monsterIdx].hitPoint.localScale;
        // The end point goes through ConvertToPerspCameraPos, so its depth is floored at 350.
        Vector3 endPosInScene = ConvertToPerspCameraPos(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[attackInfo.monsterIdx].hitPoint.position);

        // Multitude attacks skip this sound.
        if (attackInfo.attackAmount != AttackAmount.Multitude)
        {
                switch (BaseSingleton<AttackController>.GetInstance().AttackStrength)
                {
                    case PlayerAttackStrength.Weak:
                        switch (attackInfo.attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WaterAttackWeak);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FireAttackWeak);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WindAttackWeak);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ThunderAttackWeak);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.NihilityAttackWeak);
                                break;
                        }
                        break;
                    case PlayerAttackStrength.Normal:
                        switch (attackInfo.attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WaterAttackNormal);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FireAttackNormal);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WindAttackNormal);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ThunderAttackNormal);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.NihilityAttackNormal);
                                break;
                        }
                        break;
                    case PlayerAttackStrength.Heavy:
                        switch (attackInfo.attribute)
                        {
                            case AttributeType.Water:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WaterAttackHeavy);
                                break;
                            case AttributeType.Fire:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FireAttackHeavy);
                                break;
                            case AttributeType.Wind:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WindAttackHeavy);
                                break;
                            case AttributeType.Thunder:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ThunderAttackHeavy);
                                break;
                            case AttributeType.Nihility:
                                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.NihilityAttackHeavy);
                                break;
                        }
                        break;
                }
        }
        
        // The enemy hit point's y scale is passed along so the effect can size itself to the
        // target.
        AttackEffectManager.GetInstance().CreateAttackEffect(numOfAttack, attackInfo, scale.y, startPosInScene, endPosInScene, callback);
    }

    /// <summary>
    /// Same positioning as _ShowCharAttackEffect. The sound always comes from the Weak set whatever
    /// the attack strength, and the manager's multitude fields are reset before a single effect is
    /// created.
    /// </summary>
    void _ShowCharActiveSkillEffect(AttackEffectInfo attackInfo, AttackAmount attackType, SimpleCallback callback = null) // 生成攻擊特效
    {
        float xOffset = 0f;
        switch (attackInfo.charIdx)
        {
            case 0:
                xOffset = 0.08f;
                break;
            case 1:
                xOffset = 0.04f;
                break;
            case 4:
                xOffset = -0.04f;
                break;
            case 5:
                xOffset = -0.08f;
                break;
        }
        Vector3 posInTower;
        if (attackInfo.charIdx == 6)
        {
            posInTower = uiOrthoCamera.WorldToViewportPoint(goHpIcon.transform.position);
        }
        else
        {
            posInTower = uiOrthoCamera.WorldToViewportPoint(charIcon[attackInfo.charIdx].transform.position);
        }
        Vector3 startPosInScene = uiPerspCamera.ViewportToWorldPoint(posInTower + GameTools.V3(xOffset, 0f, 100f));
        Vector3 scale = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[attackInfo.monsterIdx].hitPoint.localScale;
        Vector3 endPosInScene = ConvertToPerspCameraPos(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[attackInfo.monsterIdx].hitPoint.position);

        switch (attackInfo.attribute)
        {
            case AttributeType.Water:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WaterAttackWeak);
                break;
            case AttributeType.Fire:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FireAttackWeak);
                break;
            case AttributeType.Wind:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WindAttackWeak);
                break;
            case AttributeType.Thunder:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ThunderAttackWeak);
                break;
            case AttributeType.Nihility:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.NihilityAttackWeak);
                break;
        }
        // Resets the manager's multitude state, part 0 and owner -1, before a single active-skill
        // effect is created.
        AttackEffectManager.GetInstance().showMultitudePart = 0;
        AttackEffectManager.GetInstance().showMultitudeOwner = -1;
        AttackEffectManager.GetInstance().CreateAttackEffect(1, attackInfo, scale.y, startPosInScene, endPosInScene, callback);
    }

    /// <summary>
    /// Creates the impact effect, then gives the camera a punch.
    /// </summary>
    public void ShowEnemyDamageEffect(int posPt, Vector3 pos, AttributeType attribute, AttackType attackType, AttackAmount attackAmount, int damge)
    {
        DamageEffectManager.GetInstance().CreateDamageEffect(posPt, attribute, attackType, attackAmount, pos, damge);
        CameraTweenAnimation.GetInstance().PunchAnimation();
    }

    /// <summary>
    /// Sends an effect from an enemy to the player's HP bar. The start is pulled 5 units toward the
    /// screen centre: an enemy at x 700 on a 1080-wide screen is right of 540, so it moves -5.
    /// </summary>
    public void ShowEnemyAttackEffect(int monsterIdx, AttributeType attribute, MonsterSize monsterSize, SimpleCallback callback = null)
    {
        Vector3 endPosInScene = ConvertToPerspCameraPos(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[monsterIdx].hitPoint.position);
        Vector3 screenPos = _sceneCam.WorldToScreenPoint(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[monsterIdx].hitPoint.position);
        if (screenPos.x >= Screen.width / 2f)
        {
            endPosInScene.x -= 5f;
        }
        else
        {
            endPosInScene.x += 5f;
        }
        AttackEffectInfo attackInfo = new AttackEffectInfo();
        // charIdx -1 marks an enemy-origin attack. CharAttackHit skips the enemy HP and
        // damage-number updates for it.
        attackInfo.charIdx = -1;
        attackInfo.attribute = attribute;
        attackInfo.monsterIdx = monsterIdx;
        attackInfo.monsterSize = monsterSize;
        switch (attribute)
        {
            case AttributeType.Water:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WaterAttackWeak);
                break;
            case AttributeType.Fire:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.FireAttackWeak);
                break;
            case AttributeType.Wind:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.WindAttackWeak);
                break;
            case AttributeType.Thunder:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ThunderAttackWeak);
                break;
            case AttributeType.Nihility:
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.NihilityAttackWeak);
                break;
        }
        Vector3 scale = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[attackInfo.monsterIdx].hitPoint.localScale;
        // The end point comes from GetHpPosition, which jitters randomly.
        AttackEffectManager.GetInstance().CreateAttackEffect(1, attackInfo, scale.y, endPosInScene, GetHpPosition(), callback);
    }

    /// <summary>
    /// The HP bar position in perspective space, with a random horizontal shift of ±0.1 viewport
    /// and a 0.03 lift. Each call returns a slightly different point.
    /// </summary>
    public Vector3 GetHpPosition()
    {
        Vector3 posInTower = uiOrthoCamera.WorldToViewportPoint(goHp.transform.position);
        Vector3 startPosInScene = uiPerspCamera.ViewportToWorldPoint(posInTower + GameTools.V3(UnityEngine.Random.Range(-0.1f, 0.1f), 0.03f, 100f));

        return startPosInScene;
    }

    /// <summary>
    /// With on true it adds a marker for posPt if there is none, tells every other marked enemy in
    /// the wave to toggle its marker, then activates the new marker one frame after its animation
    /// starts. With on false it only starts the existing marker's end animation; releasing it is
    /// DestroyEnemyTargetUi's job.
    /// </summary>
    public IEnumerator ToggleEnemyTargetUi(int posPt, bool on)
    {
        GameObject targetUi = null;
        if (on)
        {
            if (!_enemyTargetList.ContainsKey(posPt))
            {
                targetUi = _enemyTargetPool.AcquireObject();
                var enume = _enemyTargetList.GetEnumerator();
                // Clear ui target first
                while (enume.MoveNext())
                {
                    if (enume.Current.Key != posPt)
                    {
                        BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[enume.Current.Key].ToggleEnemyTargetUi();
                    }
                }
                _enemyTargetList.Add(posPt, targetUi);
                targetUi.GetComponent<EnemyLockTargetScript>().StartAnimation();
                // The one-frame wait lets the start animation set up before the marker becomes
                // visible.
                yield return 1;
                targetUi.SetActive(true);
            }
            else
            {
                // posPt already has a marker, so nothing changes.
                targetUi = _enemyTargetList[posPt];
            }
        }
        else
        {
            if (_enemyTargetList.ContainsKey(posPt))
            {
                _enemyTargetList[posPt].GetComponent<EnemyLockTargetScript>().EndAnimation(posPt);
            }
        }
    }

    /// <summary>
    /// Throws if posPt has no marker, because the indexer is used directly.
    /// </summary>
    public void DestroyEnemyTargetUi(int posPt)
    {
        _enemyTargetPool.ReleaseObject(_enemyTargetList[posPt]);
        _enemyTargetList.Remove(posPt);
    }

    /// <summary>
    /// Each marker follows its enemy's lock point: scene world to screen through the scene camera,
    /// then screen to orthographic world, with z flattened to 0. Markers whose enemy has left the
    /// wave are not moved.
    /// </summary>
    void _UpdateEnemyTargetUi()
    {
        var enume = _enemyTargetList.GetEnumerator();
        while (enume.MoveNext())
        {
            if (BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ContainsKey(enume.Current.Key))
            {
                Vector3 posInScene = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[enume.Current.Key].lockPoint.position;
                Vector3 posOnScreen = _sceneCam.WorldToScreenPoint(posInScene);
                Vector3 posInUi = uiOrthoCamera.ScreenToWorldPoint(posOnScreen);
                posInUi.z = 0f;
                enume.Current.Value.transform.position = posInUi;
            }
        }
    }

    public void PlayCastSkillEffect(TeammateData teammate, int idx)
    {
        charIcon[teammate.TeamIndex].PlayCastSkillEffect(idx);
    }

    /// <summary>
    /// Shows a pooled combo label near a viewport point and tracks it until its tween ends.
    /// </summary>
    public GameObject ShowComboWordingUi(int combo, float percent, Vector3 startPos)
    {
        // The incoming point is in viewport space and is turned into orthographic world space
        // here.
        startPos = GetOrthoCamera().ViewportToWorldPoint(startPos);
        // Only y values between -0.65 and -0.38 are raised to -0.38; for example -0.5 becomes
        // -0.38, while -0.7 is left alone.
        if (startPos.y < -0.38f && startPos.y > -0.65f)
        {
            startPos.y = -0.38f;
        }
        GameObject go = _comboWordingUiPool.AcquireObject();
        go.transform.position = startPos;
        // After being placed at the world point, the label is shifted 140 local units to the
        // right.
        go.transform.localPosition = GameTools.V3(go.transform.localPosition.x + 140f, go.transform.localPosition.y, 0f);
        go.transform.localScale = Vector3.one;
        UILabel comboLabel = go.transform.GetChild(0).GetComponent<UILabel>();
        comboLabel.text = combo.ToString();
        bool isOverlapped = true;
        int tryCount = 0;
        // Compares startPos with every active combo label and adds 0.16 for each one within 0.16
        // in y. Once 50 bumps are counted, the current pass is the last.
        while (isOverlapped)
        {
            isOverlapped = false;
            for (int i = 0; i < _comboUiList.Count; i++)
            {
                if (Mathf.Abs(startPos.y - _comboUiList[i].transform.position.y) < 0.16f)
                {
                    startPos.y += 0.16f;
                    isOverlapped = true;
                    tryCount++;
                    if (tryCount >= 50)
                    {
                        isOverlapped = false;
                    }
                }
            }
        }
        // The label waits 1 second, rises 50 local units over 0.4 seconds, then goes back to the
        // pool through DisableComboWordingUi.
        Go.to(go.transform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(go.transform.localPosition.x, go.transform.localPosition.y + 50f, go.transform.localPosition.z)).setEaseType(GoEaseType.CubicOut).setDelay(1f)).setOnCompleteHandler((AbstractGoTween c) =>
        {
            DisableComboWordingUi(go);
        });
        go.SetActive(true);
        _comboUiList.Add(go);
        return go;
    }

    public void DisableComboWordingUi(GameObject go)
    {
        _comboUiList.Remove(go);
        _comboWordingUiPool.ReleaseObject(go);
    }

    /// <summary>
    /// Same placement and overlap scan as the combo label, with no y floor. The label waits 1.5
    /// seconds before it rises and returns to the pool.
    /// </summary>
    public GameObject ShowHealUpgradeUi(Vector3 startPos)
    {
        startPos = GetOrthoCamera().ViewportToWorldPoint(startPos);
        GameObject go = _healUpgradeUiPool.AcquireObject();
        go.transform.position = startPos;
        go.transform.localPosition = GameTools.V3(go.transform.localPosition.x + 140f, go.transform.localPosition.y, 0f);
        go.transform.localScale = Vector3.one;
        bool isOverlapped = true;
        int tryCount = 0;
        while (isOverlapped)
        {
            isOverlapped = false;
            for (int i = 0; i < _healUpgradeUiList.Count; i++)
            {
                if (Mathf.Abs(startPos.y - _healUpgradeUiList[i].transform.position.y) < 0.16f)
                {
                    startPos.y += 0.16f;
                    isOverlapped = true;
                    tryCount++;
                    if (tryCount >= 50)
                    {
                        isOverlapped = false;
                    }
                }
            }
        }
        Go.to(go.transform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(go.transform.localPosition.x, go.transform.localPosition.y + 50f, go.transform.localPosition.z)).setEaseType(GoEaseType.CubicOut).setDelay(1.5f)).setOnCompleteHandler((AbstractGoTween c) =>
        {
            DisableHealUpgradeUi(go);
        });
        go.SetActive(true);
        _healUpgradeUiList.Add(go);
        return go;
    }

    public void DisableHealUpgradeUi(GameObject go)
    {
        _healUpgradeUiList.Remove(go);
        _healUpgradeUiPool.ReleaseObject(go);
    }

    /// <summary>
    /// Returns null when the pool yields nothing, so callers must check the result.
    /// </summary>
    public TimeBonusUiScript ShowTimeBonusUi(float time, Vector3 startPos)
    {
        GameObject eff = _timeBonusUiPool.AcquireObject();
        if (eff != null)
        {
            TimeBonusUiScript script = eff.GetComponent<TimeBonusUiScript>();
            Vector3 timerPos = UiTimer.GetInstance().GetPosition();
            startPos = uiOrthoCamera.ViewportToWorldPoint(startPos);
            // The start shifts 0.32 left in orthographic space. Both points get z 0 so the flight
            // stays flat.
            startPos.x -= 0.32f;
            startPos.z = timerPos.z = 0f;
            bool isOverlapped = true;
            int tryCount = 0;
            // Overlap here is 0.1 with a 0.12 bump per hit. Unlike the combo labels, the adjusted
            // startPos is passed to Init and used.
            while (isOverlapped)
            {
                isOverlapped = false;
                for (int i = 0; i < _timeBonusUiList.Count; i++)
                {
                    if (Mathf.Abs(startPos.y - _timeBonusUiList[i].transform.position.y) < 0.1f)
                    {
                        startPos.y += 0.12f;
                        isOverlapped = true;
                        tryCount++;
                        if (tryCount >= 50)
                        {
                            isOverlapped = false;
                        }
                    }
                }
            }
            // When the script finishes, DestroyTimeBonus runs.
            script.Init(time, startPos, timerPos, new SimpleCallback(() =>
            {
                DestroyTimeBonus(eff);
            }));
            _timeBonusUiList.Add(eff);
            return script;
        }
        return null;
    }

    /// <summary>
    /// Fires the timer's bonus effect, then frees the label.
    /// </summary>
    public void DestroyTimeBonus(GameObject go)
    {
        UiTimer.GetInstance().TimeBonusEffect();
        _timeBonusUiList.Remove(go);
        _timeBonusUiPool.ReleaseObject(go);
    }

    /// <summary>
    /// Returns null when the pool yields nothing; UpdateBombBlockTimerUi accepts that null and does
    /// nothing.
    /// </summary>
    public BombBlockTimerUIScript ShowBombBlockTimerUi(float time, Vector3 startPos)
    {
        GameObject go = _bombBlockTimerUiPool.AcquireObject();
        if (go != null)
        {
            BombBlockTimerUIScript script = go.GetComponent<BombBlockTimerUIScript>();
            startPos = uiOrthoCamera.ViewportToWorldPoint(startPos);
            startPos.z = 0f;
            script.Init(time, startPos);
            return script;
        }
        return null;
    }

    public void UpdateBombBlockTimerUi(BombBlockTimerUIScript script, float time, Vector3 pos)
    {
        if (script == null)
        {
            return;
        }
        pos = uiOrthoCamera.ViewportToWorldPoint(pos);
        pos.z = 0f;
        script.UpdateValues(pos, time);
    }

    public void ReturnBombBlockTimerUi(GameObject go)
    {
        _bombBlockTimerUiPool.ReleaseObject(go);
    }

    /// <summary>
    /// Places a pooled skill label beside a block, 0.28 viewport to the left or right before
    /// conversion, with y floored at -0.3. Its scale follows the block tier: Bronze 0.8, Silver 1,
    /// Gold 1.2, Diamond 1.4. Other block types keep whatever scale the pooled object last had.
    /// </summary>
    public void ShowEliminateSkillUi(int icon, bool isLeft, Vector3 pos, BlockType block, bool isBind)
    {
        GameObject go = _eliminateSkillUiPool.AcquireObject();
        if (isLeft)
        {
            pos.x -= 0.28f;
        }
        else
        {
            pos.x += 0.28f;
        }
        pos = GetOrthoCamera().ViewportToWorldPoint(pos);
        if (pos.y < -0.3f)
        {
            pos.y = -0.3f;
        }
        pos.z = 0f;
        switch (block)
        {
            case BlockType.Bronze:
                go.transform.localScale = Vector3.one * 0.8f;
                break;
            case BlockType.Silver:
                go.transform.localScale = Vector3.one;
                break;
            case BlockType.Gold:
                go.transform.localScale = Vector3.one * 1.2f;
                break;
            case BlockType.Diamond:
                go.transform.localScale = Vector3.one * 1.4f;
                break;
        }
        go.GetComponent<EliminateSkillUiScript>().Init(icon, isLeft, pos, isBind);
        go.SetActive(true);
    }

    public void DestroyEliminateSkillUi(GameObject go)
    {
        _eliminateSkillUiPool.ReleaseObject(go);
    }

    public void DestroyAllEliminateSkillUi()
    {
        _eliminateSkillUiPool.ReleaseAllObjects();
    }
    #endregion

    #region Stage
    public UIWidget stageUiWidget;
    public GameObject goStageUi;
    public UILabel[] textStageUi;
    /// <summary>
    /// The two wave-label rest positions, cached in OnInit.
    /// </summary>
    Vector3[] textStageInitPos = new Vector3[2];

    /// <summary>
    /// Tween target for the wave banner's alpha.
    /// </summary>
    public float StageUiAlpha
    {
        get
        {
            return stageUiWidget.alpha;
        }
        set
        {
            stageUiWidget.alpha = value;
        }
    }

    /// <summary>
    /// On the last wave it shows only the final-encounter banner, and only while
    /// isShowFinalEncounter is set. Other waves get the wave counter animation.
    /// </summary>
    public void ShowStageUi()
    {
        if (BaseSingleton<BattleController>.GetInstance().IsLastWave())
        {
            if (isShowFinalEncounter)
            {
                _ShowFinalEncounter();
            }
        }
        else
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Walk);
            // Waves are shown from 1, so CurrentWave 0 reads "1".
            textStageUi[0].text = (BaseSingleton<BattleController>.GetInstance().CurrentWave + 1).ToString();
            textStageUi[1].text = BaseSingleton<BattleController>.GetInstance().TotalWaves.ToString();
            // A two-digit wave moves the banner to x -100 instead of -55; CurrentWave 9 shows "10"
            // and uses -100.
            if (BaseSingleton<BattleController>.GetInstance().CurrentWave + 1 >= 10)
            {
                goStageUi.transform.localPosition = GameTools.V3(-100f, goStageUi.transform.localPosition.y, goStageUi.transform.localPosition.z);
            }
            else
            {
                goStageUi.transform.localPosition = GameTools.V3(-55f, goStageUi.transform.localPosition.y, goStageUi.transform.localPosition.z);
            }
            Transform waveTransform = textStageUi[0].transform;
            Transform totalTransform = textStageUi[1].transform;
            // The labels start 20 and 50 units off their rest positions in opposite directions,
            // ease to rest in 0.4 seconds, and at 1.4 seconds move on past rest by the same
            // amount.
            waveTransform.localPosition = textStageInitPos[0] + GameTools.V3(20f, 50f, 0f);
            totalTransform.localPosition = textStageInitPos[1] + GameTools.V3(-20f, -50f, 0f);
            StageUiAlpha = 0f;
            // The exit targets are taken from the start offsets when the flow is built, so the
            // labels end at rest minus (20, 50) and rest plus (20, 50).
            GoTweenFlow flow = new GoTweenFlow();
            flow.insert(0f, Go.to(this, 0.3f, new GoTweenConfig().floatProp("StageUiAlpha", 1f).setEaseType(GoEaseType.CubicOut)))
                .insert(0f, Go.to(waveTransform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(waveTransform.localPosition.x - 20f, waveTransform.localPosition.y - 50f, 0f)).setEaseType(GoEaseType.ExpoOut)))
                .insert(0f, Go.to(totalTransform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(totalTransform.localPosition.x + 20f, totalTransform.localPosition.y + 50f, 0f)).setEaseType(GoEaseType.ExpoOut)))
                .insert(1.5f, Go.to(this, 0.3f, new GoTweenConfig().floatProp("StageUiAlpha", 0f).setEaseType(GoEaseType.CubicIn)))
                .insert(1.4f, Go.to(waveTransform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(waveTransform.localPosition.x - 40f, waveTransform.localPosition.y - 100f, 0f)).setEaseType(GoEaseType.ExpoIn)))
                .insert(1.4f, Go.to(totalTransform, 0.4f, new GoTweenConfig().localPosition(GameTools.V3(totalTransform.localPosition.x + 40f, totalTransform.localPosition.y + 100f, 0f)).setEaseType(GoEaseType.ExpoIn)));
            // When the flow completes, about 1.8 seconds in, the widget is switched off.
            flow.setOnCompleteHandler(delegate (AbstractGoTween c)
            {
                stageUiWidget.gameObject.SetActive(false);
            });
            flow.play();
            stageUiWidget.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Special Attack
    public GameObject goFinalEncounter;
    /// <summary>
    /// Number of heal-upgrade charges still in flight. Starting one adds one; only
    /// ShowHealUpgradeEffect's completion takes one off.
    /// </summary>
    int _healUpgradeEffectCount;
    /// <summary>
    /// Cleared elsewhere to skip the final-encounter banner on the last wave.
    /// </summary>
    [HideInInspector]
    public bool isShowFinalEncounter = true;

    /// <summary>
    /// The banner stays up for 3.5 seconds.
    /// </summary>
    public void _ShowFinalEncounter()
    {
        goFinalEncounter.SetActive(true);
        GameTools.DoAction(() =>
        {
            goFinalEncounter.SetActive(false);
        }, 3.5f);
    }

    void _ShowHealUpgradeEffect()
    {
        _healUpgradeEffectCount++;
    }

    /// <summary>
    /// The level argument is not read. Finishing only lowers the counter and refreshes the heal
    /// icon.
    /// </summary>
    void _EndHealUpgradeEffect(int level)
    {
        _healUpgradeEffectCount--;
        UpdateHealIcon();
    }
    
    #endregion

    #region Heal
    /// <summary>
    /// Always passes 0, which hides the icon unless it is already at 0.
    /// </summary>
    public void UpdateHealIcon()
    {
        _SetShowHealIcon(0);
    }

    /// <summary>
    /// Last count shown on the heal icon. It starts at 0, so a first call with 0 changes nothing.
    /// </summary>
    int _oldHealCount;
    [Header("Top-left")]
    public GameObject goHeal;
    public Transform rtHeal;
    public UILabel healAmount;
    public GameObject goAddHealEffect;
    /// <summary>
    /// Negative counts clamp to 0, and nothing happens unless the count changed. 0 hides the icon
    /// and cancels a pending show. A rise such as 2 to 3 plays the add effect, while a drop such as
    /// 3 to 2 only updates the text.
    /// </summary>
    void _SetShowHealIcon(int num)
    {
        num = Mathf.Max(0, num);

        if (num != _oldHealCount)
        {
            if(num == 0)
            {
                StopCoroutine("_ShowHealCo");
                rtHeal.gameObject.SetActive(false);
            }
            else
            {
                // Started by name so that a later 0 can stop it.
                StartCoroutine("_ShowHealCo", (num > _oldHealCount));
                healAmount.text = "x" + num;
            }
            _oldHealCount = num;
        }
    }

    /// <summary>
    /// Shows the icon after shortWait0030.
    /// </summary>
    IEnumerator _ShowHealCo(bool isShowEffect)
    {
        yield return CoroutineReturnHelper.shortWait0030;
        rtHeal.gameObject.SetActive(true);
        if (isShowEffect)
        {
            // Switching the effect off then on again restarts it even if it was still playing.
            goAddHealEffect.SetActive(false);
            goAddHealEffect.SetActive(true);
        }
    }
    #endregion

    #region Ui
    public UISprite spriteFadeOut;
    public UISprite[] spriteFadeIn;
    public GameObject goDarkWater;
    public UI2DSprite spriteFlashMask;
    public UISprite spriteHitFlashMask;
    public UIBigDamage goBigDamage;
    public GameObject goDeathCount;
    GoTweenChain _enemySubtitleChain;

    public UITexture backgroundRenderToTexture;
    public UITexture backgroundRenderToTextureShare;

    /// <summary>
    /// The flash properties change only one part of the sprite color. The alpha setters keep RGB,
    /// and the color setters keep alpha, so color and fade can be tweened separately.
    /// </summary>
    public float FlashAlpha
    {
        get
        {
            return spriteFlashMask.color.a;
        }
        set
        {
            Color c = spriteFlashMask.color;
            c.a = value;
            spriteFlashMask.color = c;
        }
    }

    public Color FlashColor
    {
        get
        {
            return spriteFlashMask.color;
        }
        set
        {
            Color c = spriteFlashMask.color;
            c.r = value.r;
            c.g = value.g;
            c.b = value.b;
            spriteFlashMask.color = c;
        }
    }

    public float HitFlashAlpha
    {
        get
        {
            return spriteHitFlashMask.color.a;
        }
        set
        {
            Color c = spriteHitFlashMask.color;
            c.a = value;
            spriteHitFlashMask.color = c;
        }
    }

    public Color HitFlashColor
    {
        get
        {
            return spriteHitFlashMask.color;
        }
        set
        {
            Color c = spriteHitFlashMask.color;
            c.r = value.r;
            c.g = value.g;
            c.b = value.b;
            spriteHitFlashMask.color = c;
        }
    }

    /// <summary>
    /// Sets only the z rotation of the hit-flash mask.
    /// </summary>
    public float HitFlashRotation
    {
        get
        {
            return spriteHitFlashMask.transform.localEulerAngles.z;
        }
        set
        {
            Transform t = spriteHitFlashMask.transform;
            Vector3 v = t.localEulerAngles;
            v.z = value;
            t.localEulerAngles = v;
        }
    }

    /// <summary>
    /// Raises cut-in mask 1 at 5 alpha per second (1 / 0.2) until it passes 0.78, about 0.16
    /// seconds, then fixes it at 0.8.
    /// </summary>
    public IEnumerator CutInMaskFadeIn()
    {
        spriteFadeIn[1].gameObject.SetActive(true);
        spriteFadeIn[1].alpha = 0f;
        while (spriteFadeIn[1].alpha < 0.78f)
        {
            spriteFadeIn[1].alpha += (Time.deltaTime / 0.2f);
            yield return 1;
        }
        spriteFadeIn[1].alpha = 0.8f;
    }

    /// <summary>
    /// Starts from 0.8 and falls at the same 5 per second, about 0.16 seconds, then switches the
    /// mask off.
    /// </summary>
    public IEnumerator CutInMaskFadeOut()
    {
        spriteFadeIn[1].alpha = 0.8f;
        while (spriteFadeIn[1].alpha > 0f)
        {
            spriteFadeIn[1].alpha -= (Time.deltaTime / 0.2f);
            yield return 1;
        }
        spriteFadeIn[1].alpha = 0f;
        spriteFadeIn[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Two quick pulses of the enemy-hit color. Each starts at 0.2 alpha and falls at 1 / 0.15 per
    /// second, so 0.2 lasts about 0.03 seconds. The two pulses are separated by shortWait0010.
    /// </summary>
    public IEnumerator _Flash()
    {
        spriteFlashMask.gameObject.SetActive(true);

        FlashColor = PublicColor.hitByEnemyFlashColor;

        FlashAlpha = 0.2f;
        while (FlashAlpha > 0f)
        {
            FlashAlpha -= Time.deltaTime / 0.15f;
            yield return 1;
        }
        FlashAlpha = 0.2f;
        yield return CoroutineReturnHelper.shortWait0010;
        while (FlashAlpha > 0f)
        {
            FlashAlpha -= Time.deltaTime / 0.15f;
            yield return 1;
        }
        spriteFlashMask.gameObject.SetActive(false);
    }

    public IEnumerator _HitFlash()
    {
        // The general flash runs in parallel while this coroutine drives the hit mask.
        StartCoroutine(_Flash());

        spriteHitFlashMask.gameObject.SetActive(true);

        HitFlashColor = PublicColor.hitByEnemyFlashColor;

        // Hit pulses are stronger: 0.6 fades in about 0.09 seconds, then 0.4 fades in about 0.06
        // seconds.
        HitFlashAlpha = 0.6f;
        while (HitFlashAlpha > 0f)
        {
            HitFlashAlpha -= Time.deltaTime / 0.15f;
            yield return 1;
        }
        HitFlashAlpha = 0.4f;
        yield return CoroutineReturnHelper.shortWait0010;
        while (HitFlashAlpha > 0f)
        {
            HitFlashAlpha -= Time.deltaTime / 0.15f;
            yield return 1;
        }
        spriteHitFlashMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// White flash: up to full over inDuration seconds, then down over outDuration seconds, ending
    /// clamped to 0 and switched off.
    /// </summary>
    public IEnumerator _FeverFlash(float inDuration, float outDuration)
    {
        spriteFlashMask.gameObject.SetActive(true);

        FlashColor = Color.white;

        FlashAlpha = 0f;
        while (FlashAlpha < 1f)
        {
            FlashAlpha += Time.deltaTime / inDuration;
            yield return 1;
        }
        FlashAlpha = 1f;
        while (FlashAlpha > 0f)
        {
            FlashAlpha -= Time.deltaTime / outDuration;
            yield return 1;
        }
        FlashAlpha = 0f;
        spriteFlashMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Integer division by one million: 2,500,000 passes 2, and anything under a million passes 0.
    /// The result of Open is returned.
    /// </summary>
    public bool ShowBigDamage(int damage)
    {
        return goBigDamage.Open(damage / 1000000);
    }

    /// <summary>
    /// Sets the number, shows the counter and restarts the scale pop.
    /// </summary>
    public void ShowDeathCount(int countDown)
    {
        textDeathCount.text = countDown.ToString();
        if (!goDeathCount.activeSelf)
        {
            goDeathCount.SetActive(true);
        }
        
        // The previous pop is stopped first, so two coroutines never fight over the label's scale.
        if(textDeathCountSizeCo != null)
        {
            StopCoroutine(textDeathCountSizeCo);
            textDeathCountSizeCo = null;
        }
        textDeathCountSizeCo = StartCoroutine(AnimateDeathCountDownTextCo());

        // The warning sound plays only when the count reaches 1.
        if (countDown == 1)
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Warning);
        }
    }

    /// <summary>
    /// Loads and instantiates the web view prefab under the UI root with a reset transform. If the
    /// prefab fails to load, nothing happens.
    /// </summary>
    public void OpenWebView(string url, string title)
    {
        GameObject prefab = Resources.Load<GameObject>("WebView/Web");
        if (prefab != null)
        {
            GameObject go = Instantiate<GameObject>(prefab);
            go.transform.parent = uiRoot.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            WebViewRoot root = go.GetComponent<WebViewRoot>();
            // Without a WebViewRoot component the instance is destroyed. Otherwise it becomes
            // webViewRoot, which OnApplicationPause hides and restores.
            if (root == null)
            {
                Watchdog.Log("<color=#ff0000ff>Fail create webview</color>");
                Destroy(go);
            }
            else
            {
                webViewRoot = root;
                root.Show(url, title, null);
            }
        }
    }
    #endregion

    #region Buff
    public UIWidget widgetFeverBuffUi;
    public GameObject goFeverBuffEffect;
    public Transform buffTransform;

    public GoTween buffDescriptionTween;

    /// <summary>
    /// Only acts when the buff UI is hidden. It resets the panel to y -178 and fades it in over 0.3
    /// seconds.
    /// </summary>
    public void ShowFeverBuff()
    {
        if(!widgetFeverBuffUi.gameObject.activeInHierarchy)
        {
            buffTransform.localPosition = GameTools.V3(buffTransform.localPosition.x, -178f, buffTransform.localPosition.z);
            widgetFeverBuffUi.gameObject.SetActive(true);
            FeverBuffAlpha = 0f;
            // The burst plays for 1.5 seconds except when a restore is running and the battle is
            // being initialized. Both must be true to skip it.
            if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle) 
            {
                goFeverBuffEffect.SetActive(true);
                GameTools.DoAction(() =>
            {
                goFeverBuffEffect.SetActive(false);
            }, 1.5f);
            }
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FeverBuffAlpha", 1f).setEaseType(GoEaseType.CubicOut));
        }
    }

    /// <summary>
    /// Acts only at exactly full alpha, so calls during the fade-in do nothing.
    /// </summary>
    public void HideFeverBuff()
    {
        if(FeverBuffAlpha == 1f)
        {
            // 0.99 marks a fade-out in progress, so a second call cannot start another.
            FeverBuffAlpha = 0.99f;
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FeverBuffAlpha", 0f).setEaseType(GoEaseType.CubicOut)).setOnCompleteHandler(delegate(AbstractGoTween c)
            {
                // On completion the panel's y is reset to -108 before it is switched off.
                buffTransform.localPosition = GameTools.V3(buffTransform.localPosition.x, -108f, buffTransform.localPosition.z);
                widgetFeverBuffUi.gameObject.SetActive(false);
            });
            widgetFeverBuffUi.gameObject.GetComponent<FeverBuffDescriptionScript>().HideDescription(false);
        }
    }

    public float FeverBuffAlpha
    {
        get
        {
            return widgetFeverBuffUi.alpha;
        }
        set
        {
            widgetFeverBuffUi.alpha = value;
        }
    }

    public bool ContainFeverBuff()
    {
        return widgetFeverBuffUi.gameObject.activeInHierarchy;
    }

    [Header("Top-Right")]
    public UILabel textCoinLoot;
    public GameObject goCoinUnit;
    public UILabel textItemLoot;

    /// <summary>
    /// From 1000 up the label shows whole thousands with the unit mark: 12345 shows "12" at x 26.
    /// Below that it shows the exact amount at x 32 without the unit.
    /// </summary>
    public void UpdateCoinLoot(int amount)
    {
        if (amount >= 1000)
        {
            textCoinLoot.text = (amount / 1000).ToString();
            textCoinLoot.transform.localPosition = GameTools.V3(26f, textCoinLoot.transform.localPosition.y, textCoinLoot.transform.localPosition.z);
            goCoinUnit.SetActive(true);
        }
        else
        {
            textCoinLoot.text = amount.ToString();
            textCoinLoot.transform.localPosition = GameTools.V3(32f, textCoinLoot.transform.localPosition.y, textCoinLoot.transform.localPosition.z);
            goCoinUnit.SetActive(false);
        }
    }

    public void UpdateItemLoot(int amount)
    {
        textItemLoot.text = amount.ToString();
    }
    #endregion

    #region Cards
    public UIButton pauseButton;

    public Animator cardDropAnimation;
    public Animator coinDropAnimation;

    [Header("ACG")]
    public UISprite pauseMenuSprite;

    #region Drag
    /// <summary>
    /// The stop-drag button shares the pause button's spot. The two swap places while the player
    /// drags.
    /// </summary>
    public UIButton stopDragButton;
    public UISprite sprStopDragText;
    
    /// <summary>
    /// Handler for StartDragEvent.
    /// </summary>
    public void OpenStopDragButton()
    {
        StartCoroutine(MoveInStopDragButtonCo());
    }

    public void CloseStopDragButton()
    {
        StartCoroutine(MoveOutStopDragButtonCo());
    }

    /// <summary>
    /// Slides the buttons over 0.4 seconds with both disabled, starts the text pulse, then enables
    /// only the stop button one frame after the slide ends.
    /// </summary>
    IEnumerator MoveInStopDragButtonCo()
    {
        float progress = 0;
        float duration = 0.4f;
        
        pauseButton.isEnabled = false;
        stopDragButton.isEnabled = false;
        StartCoroutine("UpdateStopDragTextCo");

        while (progress < 1f)
        {
            stopDragButtonMoveTween = GameMaths.EaseInOutCubic(0f, 1f, progress);
            yield return 1;
            progress += Time.deltaTime / duration;
        }
        stopDragButtonMoveTween = 1f;
        yield return 1;

        pauseButton.isEnabled = false;
        stopDragButton.isEnabled = true;
    }

    /// <summary>
    /// The reverse slide. At the end the pause button is enabled again, the stop button stays
    /// disabled and the text pulse is stopped.
    /// </summary>
    IEnumerator MoveOutStopDragButtonCo()
    {
        float progress = 0;
        float duration = 0.4f;

        pauseButton.isEnabled = false;
        stopDragButton.isEnabled = false;

        while (progress < 1f)
        {
            stopDragButtonMoveTween = GameMaths.EaseInOutCubic(1f, 0f, progress);
            yield return 1;
            progress += Time.deltaTime / duration;
        }
        stopDragButtonMoveTween = 0f;
        yield return 1;

        pauseButton.isEnabled = true;
        stopDragButton.isEnabled = false;
        StopCoroutine("UpdateStopDragTextCo");
    }

    /// <summary>
    /// Write-only tween value. 0 puts the pause button at y -44 and the stop button at 44; 1 swaps
    /// them; 0.5 puts both at 0.
    /// </summary>
    public float stopDragButtonMoveTween
    {
        set
        {
            Vector3 v = pauseButton.transform.localPosition;
            v.y = Mathf.Lerp(-44f, 44f, value);
            pauseButton.transform.localPosition = v;

            v = stopDragButton.transform.localPosition;
            v.y = Mathf.Lerp(44f, -44f, value);
            stopDragButton.transform.localPosition = v;
        }
    }

    /// <summary>
    /// Ends the drag timer early, but only during Dragging or Fever.
    /// </summary>
    public void StopDragging()
    {
        if (BaseSingleton<BattleController>.GetInstance().state == BattleState.Dragging || BaseSingleton<BattleController>.GetInstance().state == BattleState.Fever)
        {
            RoundTimeController.GetInstance().ForceEndTimer();
        }
    }

    /// <summary>
    /// Pulses the stop label's brightness and alpha, keeping its hue and saturation. Progress runs
    /// 0 to 2 over 1.6 seconds, and |progress - 1| goes 1, 0, 1. Brightness peaks when progress is
    /// 1 and is lowest at the ends of the cycle.
    /// </summary>
    IEnumerator UpdateStopDragTextCo()
    {
        Color c = sprStopDragText.color;
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);
        float progress = 0;
        while (true)
        {
            v = GameMaths.Linear(1f, 0.5f, Mathf.Abs(progress - 1f));
            float a = GameMaths.Linear(1f, 1f / 3f, Mathf.Abs(progress - 1f));

            c = Color.HSVToRGB(h, s, v);
            c.a = a;
            sprStopDragText.color = c;

            yield return 1;
            // Wrapping subtracts 2 rather than zeroing, so a long frame carries its extra time
            // into the next cycle.
            progress += Time.deltaTime / 0.8f;
            if (progress > 2.0f)
            {
                progress -= 2f;
            }
        }
    }
    #endregion

    #region Enemy
    /// <summary>
    /// Creates a new skill-name label for an enemy at the side of the screen and destroys it when
    /// its tween ends.
    /// </summary>
    public void ShowEnemySkillSubtitle(BattleEnemy enemy, float delayTimer = 0)
    {
        GameObject enemySkillSubTitle = Instantiate(goEnemySkillSubTitle) as GameObject;
        enemySkillSubTitle.transform.parent = tChargeEffectHolder;
        // Horizontal position comes from the HP anchor's screen x, and vertical position from the
        // enemy transform's screen y.
        Vector3 posInScene = _sceneCam.WorldToScreenPoint(enemy.hpUIPoint.position);
        Vector3 transformPos = _sceneCam.WorldToScreenPoint(enemy.transform.position);
        Vector3 viewportPos = new Vector3(posInScene.x, transformPos.y, 0);
        Vector3 posInOrthoScene = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(viewportPos);
        // x is snapped to one side: ±0.38 on screens with ratio at or below 0.75, ±0.45 otherwise.
        // The sign follows which side of centre the enemy is on.
        if(GameMaths.GetRealResolutionRatio() <= 0.75f)
        {
            if (posInOrthoScene.x > 0)
            {
                viewportPos = GameTools.V3(0.38f, posInOrthoScene.y, posInOrthoScene.z);
            }
            else
            {
                viewportPos = GameTools.V3(-0.38f, posInOrthoScene.y, posInOrthoScene.z);
            }
        }
        else
        {
            if (posInOrthoScene.x > 0)
            {
                viewportPos = GameTools.V3(0.45f, posInOrthoScene.y, posInOrthoScene.z);
            }
            else
            {
                viewportPos = GameTools.V3(-0.45f, posInOrthoScene.y, posInOrthoScene.z);
            }
        }

        // Larger enemies push the label higher: a hit-point y scale of 100 adds 0.3.
        enemySkillSubTitle.transform.position = viewportPos + GameTools.V3(0f, enemy.hitPoint.localScale.y * 0.003f, 0f);

        // y is floored at -0.65.
        if(enemySkillSubTitle.transform.position.y < -0.65f)
        {
            enemySkillSubTitle.transform.position = GameTools.V3(enemySkillSubTitle.transform.position.x, -0.65f, enemySkillSubTitle.transform.position.z);
        }
        enemySkillSubTitle.transform.localScale = Vector3.zero;
        enemySkillSubTitle.GetComponent<UILabel>().text = enemy.enemyData.Skill;
        enemySkillSubTitle.SetActive(true);
        GoTweenChain chain = new GoTweenChain();
        // It pops in over 0.2 seconds, holds for EnemySkillSubtitleDuration - 0.4 + delayTimer,
        // then shrinks over 0.2 seconds. The total is EnemySkillSubtitleDuration + delayTimer.
        chain.append(Go.to(enemySkillSubTitle.transform, 0.2f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.CubicOut))).appendDelay(AnimationTime.EnemySkillSubtitleDuration-0.4f+delayTimer).append(Go.to(enemySkillSubTitle.transform, 0.2f, new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.CubicIn)));
        chain.setOnCompleteHandler(delegate (AbstractGoTween c)
        {
            enemySkillSubTitle.SetActive(false);
            Destroy(enemySkillSubTitle);
        });
        chain.play();
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemySkillSubtitle);
    }

    public GameObject goEnemySkillSubTitle;
    List<GameObject> EnemySkillSubTitleList = new List<GameObject>();

    #endregion

    /// <summary>
    /// Shows a card drop at the monster's screen spot and hands the reward to the battle controller
    /// after a timed sequence.
    /// </summary>
    public void ShowDropCard(Vector3 monsterPos, LootData.Loot rew)
    {
        Vector3 viewportPos = _sceneCam.WorldToViewportPoint(monsterPos);
        GetOrthoCamera();
        Vector3 posInScene = uiOrthoCamera.ViewportToWorldPoint(viewportPos);
        posInScene.z = 0;
        // Flags that this battle produced a drop.
        BaseSingleton<BattleController>.GetInstance().containDrop = true;
        int star = MonsterDB.GetMonsterDataDic(rew.Id).star;
        int grade = 0;
        // Star rating to card grade: 1-2 give 0, 3 gives 1, 4 gives 2, 5 gives 3, 6-7 give 4, and
        // any other value gives 0. The grade picks the pool, the sound and the pause-menu entry.
        switch (star)
        {
            case 1:
            case 2:
                grade = 0;
                break;
            case 3:
                grade = 1;
                break;
            case 4:
                grade = 2;
                break;
            case 5:
                grade = 3;
                break;
            case 6:
            case 7:
                grade = 4;
                break;
            default:
                grade = 0;
                break;
        }

        // The card is taken from the pool now but only appears after ShowDropDelay.
        GameObject go = _dropCardPool[grade].AcquireObject();
        go.transform.localScale = Vector3.one;
        rewardObjectCount++;
        // The grade is recorded for the pause menu at call time, before the animation plays.
        PauseMenuController.GetInstance().dropCardList.Add(grade);

        GameTools.DoAction(() =>
        {
            switch (star)
            {
                case 1:
                case 2:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropCard);
                    break;
                case 3:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropBronze);
                    break;
                case 4:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropSilver);
                    break;
                case 5:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropGold);
                    break;
                case 6:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropDiamond);
                    break;
                case 7:
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropDiamond);
                    break;
            }
            go.SetActive(true);
            go.transform.position = posInScene;
        }, AnimationTime.ShowDropDelay);

        // The card is returned 2 seconds after it appears, and the in-flight count goes back down.
        GameTools.DoAction(() =>
        {
            _dropCardPool[grade].ReleaseObject(go);
            rewardObjectCount--;
        }, AnimationTime.ShowDropDelay + 2f);

        // The reward is processed on the UI delay, not at call time. The backpack animation is
        // restarted by toggling its object before Play.
        GameTools.DoAction(() =>
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ItemIcon);
            cardDropAnimation.gameObject.SetActive(false);
            cardDropAnimation.gameObject.SetActive(true);
            cardDropAnimation.Play("Backpack_effect");
            BaseSingleton<BattleController>.GetInstance().ProcessReward(rew);
        }, AnimationTime.ShowDropUiDelay);

        // The backpack animation plays again 2 seconds later.
        GameTools.DoAction(() =>
        {
            cardDropAnimation.Play("Backpack_effect");
        }, AnimationTime.ShowDropUiDelay + 2f);
    }

    /// <summary>
    /// Follows the same timeline as ShowDropCard with the coin pool, coin sounds and the coin icon
    /// animation.
    /// </summary>
    public void ShowDropCoin(Vector3 monsterPos, LootData.Loot rew)
    {
        GameObject go = _dropCoinPool.AcquireObject();
        go.transform.localScale = Vector3.one;
        rewardObjectCount++;
        Vector3 viewportPos = _sceneCam.WorldToViewportPoint(monsterPos);
        GetOrthoCamera();
        Vector3 posInScene = uiOrthoCamera.ViewportToWorldPoint(viewportPos);
        posInScene.z = 0;
        BaseSingleton<BattleController>.GetInstance().containDrop = true;

        GameTools.DoAction(() =>
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropCoin);
            go.SetActive(true);
            go.transform.position = posInScene;
        }, AnimationTime.ShowDropDelay);

        GameTools.DoAction(() =>
        {
            _dropCoinPool.ReleaseObject(go);
            rewardObjectCount--;
        }, AnimationTime.ShowDropDelay + 2f);

        GameTools.DoAction(() =>
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.CoinIcon);
            coinDropAnimation.gameObject.SetActive(false);
            coinDropAnimation.gameObject.SetActive(true);
            coinDropAnimation.Play("icon_coin_effect");
            BaseSingleton<BattleController>.GetInstance().ProcessReward(rew);
        }, AnimationTime.ShowDropUiDelay);

        GameTools.DoAction(() =>
        {
            coinDropAnimation.Play("icon_coin_effect");
        }, AnimationTime.ShowDropUiDelay + 2f);
    }

    /// <summary>
    /// Follows the same timeline as ShowDropCard, except that the drop sound plays at once and the
    /// item sprite is named by the reward id.
    /// </summary>
    public void ShowDropItem(Vector3 monsterPos, LootData.Loot rew)
    {
        Vector3 viewportPos = _sceneCam.WorldToViewportPoint(monsterPos);
        GetOrthoCamera();
        Vector3 posInScene = uiOrthoCamera.ViewportToWorldPoint(viewportPos);
        posInScene.z = 0;
        BaseSingleton<BattleController>.GetInstance().containDrop = true;

        GameObject go = _dropItemPool.AcquireObject();
        go.transform.localScale = Vector3.one;
        go.transform.FindChild("live2ditems").GetComponent<UISprite>().spriteName = rew.Id.ToString();
        rewardObjectCount++;

        // Amounts add up per item id: item 5 dropped with 2 and then 3 records 5.
        if (PauseMenuController.GetInstance().dropItemDic.ContainsKey(rew.Id))
        {
            PauseMenuController.GetInstance().dropItemDic[rew.Id] += rew.Amount;
        }
        else
        {
            PauseMenuController.GetInstance().dropItemDic.Add(rew.Id, rew.Amount);
        }

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.DropItem);

        GameTools.DoAction(() =>
        {
            go.SetActive(true);
            go.transform.position = posInScene;
        }, AnimationTime.ShowDropDelay);

        GameTools.DoAction(() =>
        {
            _dropItemPool.ReleaseObject(go);
            rewardObjectCount--;
        }, AnimationTime.ShowDropDelay + 2f);

        GameTools.DoAction(() =>
        {
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ItemIcon);
            cardDropAnimation.gameObject.SetActive(false);
            cardDropAnimation.gameObject.SetActive(true);
            cardDropAnimation.Play("Backpack_effect");
            BaseSingleton<BattleController>.GetInstance().ProcessReward(rew);
        }, AnimationTime.ShowDropUiDelay);

        GameTools.DoAction(() =>
        {
            cardDropAnimation.Play("Backpack_effect");
        }, AnimationTime.ShowDropUiDelay + 2f);
    }
    #endregion

    #region Effect
    /// <summary>
    /// The charge pools, indexed 0 to 4 for attributes, 5 for heal and 6 for buff.
    /// </summary>
    MH.MGameObjectPool[] _chargeEffectPool = new MH.MGameObjectPool[7];
    /// <summary>
    /// Every charge effect started. DisableChargeEffect removes each one.
    /// </summary>
    List<GameObject> _chargeList = new List<GameObject>();

    /// <summary>
    /// Multitude charge pools, indexed by the distance slot that ShowMultitudeAttackCharge
    /// computes.
    /// </summary>
    MH.MGameObjectPool[] _multitudeAttackChargeEffectPool = new MH.MGameObjectPool[10];
    #endregion

    #region Event
    [HideInInspector]
    public bool isBossDeadAnimationPlayed;

    // Called from BattleController's UpdatePlayerHp
    // Update Player Hp And Shake
    public void UpdatePlayerHp(int oldHp, int currentHp, int maxHp, int diff, bool isAnimate, bool isShowValue, bool isShowEffect, float proportion = 1)
    {
        // Updates the HP label and low-HP state. When animated, it shows the damage or heal number
        // and tweens the bars; otherwise it sets the bars only on the first call, flagged by oldHp
        // -1.
        textHp.text = currentHp.ToString() + "/" + maxHp.ToString();
        // 20% or less turns on the flash: 180 of 1000 is 0.18, so it flashes. Leaving that state
        // resets the text to white, since the flash changes its green and blue.
        if ((float)currentHp / (float)maxHp <= 0.2f)
        {
            _isHpFlash = true;
            hpBarGlow.gameObject.SetActive(true);
        }
        else
        {
            _isHpFlash = false;
            textHp.color = new Color(1f, 1f, 1f, 1f);
            hpBarGlow.gameObject.SetActive(false);
        }
        if (isAnimate)
        {
            if (isShowValue)
            {
                // diff 0 goes to the heal branch, and _ShowPlayerHpHeal ignores values that are
                // not positive.
                if (diff < 0) // 隊伍扣血
                {
                    Debug.Log("Player HP, oldHp: " + oldHp + " current:" + currentHp + " max:" + maxHp + " damage:" + diff);
                    _ShowPlayerHpDamage(diff, maxHp, isShowEffect);
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.CharAttackHit);
                }
                else
                {
                    Debug.Log("Player HP, oldHp: " + oldHp + " current:" + currentHp + " max:" + maxHp + " heal:" + diff);
                    _ShowPlayerHpHeal(diff, false);
                }
            }

            // Only damage or no change moves the bars here; heals move them in PlayerHealAction.
            if(diff<=0)
            {
                float targetVal = (float)currentHp / (float)maxHp;
                // A partial proportion stops the bar between old and new HP: 800 to 500 of 1000
                // with 0.5 targets (500 + 150) / 1000 = 0.65.
                if (proportion != 1f)
                {
                    targetVal = (currentHp + (oldHp - currentHp) * proportion) / maxHp;
                }
                else if(targetVal>0f)
                {
                    // Any HP above zero shows at least 3%, so 10 of 1000 shows 0.03. Zero stays
                    // zero.
                    targetVal = Mathf.Max(targetVal, 0.03f);
                }
                // Each stored tween is destroyed before a new one starts, so rapid hits do not
                // leave old tweens pulling the same bar.
                if (_hpBarTween != null)
                {
                    _hpBarTween.destroy();
                }
                _hpBarTween = Go.to(this, 0.5f, new GoTweenConfig().floatProp("PlayerHpBar", targetVal).setEaseType(GoEaseType.CubicOut));
                if (_hpBarHealTween != null)
                {
                    _hpBarHealTween.destroy();
                }
                _hpBarHealTween = Go.to(this, 0.5f, new GoTweenConfig().floatProp("PlayerHpBarHeal", targetVal).setEaseType(GoEaseType.CubicOut));
                if (_hpBarDamageTween != null)
                {
                    _hpBarDamageTween.destroy();
                }
                // The damage bar waits 0.9 seconds and then catches up, so the lost chunk stays
                // visible briefly.
                _hpBarDamageTween = Go.to(this, 0.5f, new GoTweenConfig().floatProp("PlayerHpBarDamage", targetVal).setEaseType(GoEaseType.SineOut).setDelay(0.9f));
                if (_hpDamageAlphaTween != null)
                {
                    _hpDamageAlphaTween.destroy();
                }
                // The damage overlay starts fully visible and fades after the same delay. The heal
                // overlay is hidden right away.
                PlayerHpBarDamageAlpha = 1f;
                PlayerHpBarHealAlpha = 0f;
                _hpDamageAlphaTween = Go.to(this, 0.5f, new GoTweenConfig().floatProp("PlayerHpBarDamageAlpha", 0f).setEaseType(GoEaseType.Linear).setDelay(0.9f));

                StartCoroutine(PlayHpBarHit());
            }
        }
        else
        {
            // Non-animated updates set the bars only on the first call, flagged by oldHp -1. Later
            // ones change just the label.
            if (oldHp == -1)
            {
                PlayerHpBar = (float)currentHp / (float)maxHp;
                PlayerHpBarDamage = (float)currentHp / (float)maxHp;
                PlayerHpBarHeal = (float)currentHp / (float)maxHp;
            }
        }
    }

    /// <summary>
    /// A hit bar copies the main bar's value and is visible for shortWait0010.
    /// </summary>
    IEnumerator PlayHpBarHit()
    {
        barHpHit.value = barHp.value;
        barHpHit.alpha = 1f;
        yield return CoroutineReturnHelper.shortWait0010;
        barHpHit.alpha = 0f;
    }

    /// <summary>
    /// Sets the bar to its base color when HP is above 10%.
    /// </summary>
    void _UpdateHpBarStatus(int currentHp, int maxHp)
    {
        if (((float)currentHp / (float)maxHp) > 0.1f)
        {
            spriteHp.color = PublicColor.hpBarColor[0];
        }
    }

    /// <summary>
    /// Blends hpBarColor[1] toward white and back every 0.6 seconds. At v 0.5 each channel is 255;
    /// at v 0 and 1 it is the base color.
    /// </summary>
    void _UpdateHpBarColor()
    {
        float v = Time.timeSinceLevelLoad / 0.6f;
        Color32 c = spriteHp.color;
        v = v - (int)v;
        if (v < 0.5f)
        {
            c.r = (byte)(PublicColor.hpBarColor[1].r + (255 - PublicColor.hpBarColor[1].r) * v * 2f);
            c.g = (byte)(PublicColor.hpBarColor[1].g + (255 - PublicColor.hpBarColor[1].g) * v * 2f);
            c.b = (byte)(PublicColor.hpBarColor[1].b + (255 - PublicColor.hpBarColor[1].b) * v * 2f);
        }
        else
        {
            c.r = (byte)(PublicColor.hpBarColor[1].r + (255 - PublicColor.hpBarColor[1].r) * (1f - v) * 2f);
            c.g = (byte)(PublicColor.hpBarColor[1].g + (255 - PublicColor.hpBarColor[1].g) * (1f - v) * 2f);
            c.b = (byte)(PublicColor.hpBarColor[1].b + (255 - PublicColor.hpBarColor[1].b) * (1f - v) * 2f);
        }
        spriteHp.color = c;
    }

    public Color HpBarColor
    {
        get
        {
            return spriteHp.color;
        }
        set
        {
            spriteHp.color = value;
        }
    }

    /// <summary>
    /// The glow alpha goes from 0.6 to 0 and back every 1.25 seconds (0.8 cycles per second). It is
    /// 0 at mid-cycle.
    /// </summary>
    void _UpdateHpBarGlow()
    {
        float v = Time.timeSinceLevelLoad * 0.8f;
        Color c = hpBarGlow.color;
        v = v - (int)v;
        if (v < 0.5f)
        {
            c.a = (1f - v * 2f) * 0.6f;
        }
        else
        {
            c.a = (1f - (1f - v) * 2f) * 0.6f;
        }
        hpBarGlow.color = c;
    }

    /// <summary>
    /// Green and blue go from 0 to 1 and back every 1.25 seconds, so white text flashes red. Red is
    /// left unchanged.
    /// </summary>
    void _UpdateHpTextColor()
    {
        float v = Time.timeSinceLevelLoad * 0.8f;
        Color c = textHp.color;
        v = v - (int)v;
        if (v < 0.5f)
        {
            c.g = v * 2f;
            c.b = v * 2f;
        }
        else
        {
            c.g = (1f - v) * 2f;
            c.b = (1f - v) * 2f;
        }
        textHp.color = c;
    }

    /// <summary>
    /// Tweens the main and damage bars up to the new HP over 0.7 seconds, with the same 3% floor
    /// for any HP above zero. With isShowValue it also restarts the bar effect, shows the heal
    /// number and refreshes the enemy warning icons.
    /// </summary>
    public void PlayerHealAction(int oldHp, int currentHp, int maxHp, int diff, bool isShowValue)
    {
        float targetVal = (float)currentHp / (float)maxHp;
        if (targetVal > 0)
        {
            targetVal = Mathf.Max(targetVal, 0.03f);
        }

        if (diff > 0)
        {
            if (_hpBarTween != null)
            {
                _hpBarTween.destroy();
            }
            _hpBarTween = Go.to(this, 0.7f, new GoTweenConfig().floatProp("PlayerHpBar", targetVal).setEaseType(GoEaseType.CubicIn));
            if (_hpBarDamageTween != null)
            {
                _hpBarDamageTween.destroy();
            }
            _hpBarDamageTween = Go.to(this, 0.7f, new GoTweenConfig().floatProp("PlayerHpBarDamage", targetVal).setEaseType(GoEaseType.CubicIn));
            if (isShowValue)
            {
                goHpBarHealEff.SetActive(false);
                goHpBarHealEff.SetActive(true);
                _ShowPlayerHpHeal(diff, true);
                UpdateWarningIcons();
            }
        }
    }

    /// <summary>
    /// PlayerHpBar and the properties after it exist so Go.to can tween them by name. The string
    /// names in the tween configs must match these property names.
    /// </summary>
    public float PlayerHpBar
    {
        get
        {
            return barHp.value;
        }
        set
        {
            barHp.value = value;
        }
    }

    public float PlayerHpBarDamage
    {
        get
        {
            return barHpDamage.value;
        }
        set
        {
            barHpDamage.value = value;
        }
    }

    public float PlayerHpBarHeal
    {
        get
        {
            return barHpHeal.value;
        }
        set
        {
            barHpHeal.value = value;
        }
    }

    public float PlayerHpBarDamageAlpha
    {
        get
        {
            return spriteHpAlpha.color.a;
        }
        set
        {
            Color c = spriteHpAlpha.color;
            c.a = value;
            spriteHpAlpha.color = c;
        }
    }

    public float PlayerHpBarHealAlpha
    {
        get
        {
            return spriteHpHealAlpha.color.a;
        }
        set
        {
            Color c = spriteHpHealAlpha.color;
            c.a = value;
            spriteHpHealAlpha.color = c;
        }
    }

    public float PlayerHpDamageAlpha
    {
        get
        {
            return textPlayerDamageText.color.a;
        }
        set
        {
            Color c = textPlayerDamageText.color;
            c.a = value;
            textPlayerDamageText.color = c;
        }
    }

    /// <summary>
    /// The getter parses the label as a number, so the damage tween can start from the shown value.
    /// </summary>
    public int PlayerHpDamageText
    {
        get
        {
            return int.Parse(textPlayerDamageText.text);
        }
        set
        {
            textPlayerDamageText.text = value.ToString();
        }
    }

    /// <summary>
    /// After shortWait0130 the damage label's parent rises 10 units per second until it is
    /// targetHeight higher, which is 1.5 seconds for 15. Then it snaps back to orgPos, ready for
    /// the next showing.
    /// </summary>
    IEnumerator _UpdatePlayerDamageTextPosCo(float orgPos, float targetHeight)
    {
        yield return CoroutineReturnHelper.shortWait0130;
        while (textPlayerDamageText.transform.parent.transform.localPosition.y < orgPos + targetHeight)
        {
            Vector3 pos = textPlayerDamageText.transform.parent.transform.localPosition;
            pos.y += 10f * Time.deltaTime;
            textPlayerDamageText.transform.parent.transform.localPosition = pos;

            yield return 1;
        }
        textPlayerDamageText.transform.parent.transform.localPosition = GameTools.V3(textPlayerDamageText.transform.parent.transform.localPosition.x, orgPos, textPlayerDamageText.transform.parent.transform.localPosition.z);
    }

    /// <summary>
    /// The label stays fully visible for shortWait0160, then fades over 0.7 seconds. After that the
    /// total is reset and the label hidden, so hits while it shows add to one number.
    /// </summary>
    IEnumerator _UpdatePlayerHpDamageAlphaCo()
    {
        PlayerHpDamageAlpha = 1f;
        yield return CoroutineReturnHelper.shortWait0160;
        while (PlayerHpDamageAlpha > 0f)
        {
            PlayerHpDamageAlpha -= Time.deltaTime / 0.7f;
            yield return 1;
        }

        _targetDamage = 0;

        textPlayerDamageText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles a negative damage value. It adds to the running total, starts the label on the first
    /// hit, counts the label toward the total, then shakes the HP parts, plays the hit effects and
    /// shakes the camera by size.
    /// </summary>
    void _ShowPlayerHpDamage(int damage, int maxHp, bool isShowEffect)
    {
        if (damage < 0)
        {
            _targetDamage -= -damage;
            // Only a hidden label is reset to "0" and given the pop, rise and fade, so later hits
            // just change the count target.
            if (!textPlayerDamageText.gameObject.activeInHierarchy)
            {
                textPlayerDamageText.text = "0";
                _ScaleUpPlayerHPValue(textPlayerDamageText.transform.parent.gameObject);
                textPlayerDamageText.transform.parent.gameObject.SetActive(true);
                StartCoroutine(_UpdatePlayerDamageTextPosCo(textPlayerDamageText.transform.parent.localPosition.y, 15f));
                StartCoroutine(_UpdatePlayerHpDamageAlphaCo());
            }
            if (_playerHpDamageTween != null)
            {
                _playerHpDamageTween.destroy();
            }
            // Counts linearly to the new total over 0.5 seconds. Replacing the tween starts the
            // count from the value now shown.
            _playerHpDamageTween = new GoTween(this, 0.5f, new GoTweenConfig().intProp("PlayerHpDamageText", _targetDamage).setEaseType(GoEaseType.Linear));
            Go.addTween(_playerHpDamageTween);

            // Hit size: the last wave is always 3. Otherwise below 7000 damage is 1, below 12000
            // is 2, and more is 3; 9000 damage gives 2.
            int hitLevel = 0;
            if (BaseSingleton<BattleController>.GetInstance().IsLastWave())
            {
                hitLevel = 3;
            }
            else if (-damage < 7000)
            {
                hitLevel = 1;
            }
            else if (-damage < 12000)
            {
                hitLevel = 2;
            }
            else
            {
                hitLevel = 3;
            }

            // Team HP at or below 30% picks the weaker icon effect, level 1.
            int hpLevel = 0;
            if ((float)BaseSingleton<TeamController>.GetInstance().Hp / (float)BaseSingleton<TeamController>.GetInstance().TeamMaxHp <= 0.3f)
            {
                hpLevel = 1;
            }
            else
            {
                hpLevel = 2;
            }

            UiTimer.GetInstance().ShakeCover();
            CameraTweenAnimation.GetInstance().PunchAnimation();
            HpShakeAnimation(hitLevel);
            PlayerHitEffect(hitLevel, hpLevel);

            if (isShowEffect)
            {
                // Any running shake is destroyed and the camera reset to zero first, so offsets
                // from an unfinished shake do not add up. Damage of 10000 or more, or any hit on
                // the last wave, gives a flash and a 0.06 shake. Damage of 8000 or more gives a
                // flash and a 0.03 shake. Anything smaller gives a 0.01 shake with no flash.
                if (_cameraShakeTween != null)
                {
                    _cameraShakeTween.destroy();
                    uiOrthoCamera.transform.localPosition = Vector3.zero;
                }
                // 震動
                if (damage <= -10000 || BaseSingleton<BattleController>.GetInstance().IsLastWave())
                {
                    StartCoroutine(_HitFlash());
                    _cameraShakeTween = Go.to(uiOrthoCamera.transform, 0.5f, new GoTweenConfig().shake(Vector3.one * 0.06f, GoShakeType.Position));
                }
                else if (damage <= -8000)
                {
                    StartCoroutine(_HitFlash());
                    _cameraShakeTween = Go.to(uiOrthoCamera.transform, 0.5f, new GoTweenConfig().shake(Vector3.one * 0.03f, GoShakeType.Position));
                }
                else
                {
                    _cameraShakeTween = Go.to(uiOrthoCamera.transform, 0.5f, new GoTweenConfig().shake(Vector3.one * 0.01f, GoShakeType.Position));
                }
            }
        }
    }

    public void FadeOutPlayerHealAlpha()
    {
        StartCoroutine(_FadeOutPlayerHealAlpha());
    }

    /// <summary>
    /// Shows or updates the heal number. Non-animated heals add up as a preview and raise the heal
    /// overlay bar. Animated heals show one amount, then fade and clear.
    /// </summary>
    void _ShowPlayerHpHeal(int heal, bool animate)
    {
        if (heal > 0)
        {
            // For example, two preview heals of 200 and 300 show 500.
            if (!animate)
            {
                _targetHeal += heal;
            }
            else
            {
                _targetHeal = heal;
            }

            // The label starts at "0" and fades in only when hidden.
            if (!textPlayerHealText.gameObject.activeInHierarchy)
            {
                textPlayerHealText.text = "0";
                textPlayerHealText.transform.parent.gameObject.SetActive(true);
                StartCoroutine(_FadeInPlayerHealAlpha());
            }
            if (animate)
            {
                StartCoroutine(_FadeOutPlayerHealAlpha());
            }
            if (_hpHealTween != null)
            {
                _hpHealTween.destroy();
                _hpHealTween = null;
            }
            _hpHealTween = Go.to(this, 0.3f, new GoTweenConfig().intProp("PlayerHpHealText", _targetHeal).setEaseType(GoEaseType.Linear));
            // The total is cleared only once the 0.3-second count finishes.
            if (animate)
            {
                _hpHealTween.setOnCompleteHandler((AbstractGoTween c) =>
                {
                    _ClearTargetHeal();
                });
            }

            // The preview bar uses TeamController's HP plus the total, capped at max. For example,
            // HP 700 with 500 pending on 1000 gives 1.0 and the full-HP sound.
            if (!animate)
            {
                PlayerHpBarHealAlpha = 1f;

                float targetVal = (float)Mathf.Min(BaseSingleton<TeamController>.GetInstance().Hp + _targetHeal, BaseSingleton<TeamController>.GetInstance().TeamMaxHp) / (float)BaseSingleton<TeamController>.GetInstance().TeamMaxHp;
                if (_hpBarHealTween != null)
                {
                    _hpBarHealTween.destroy();
                }
                _hpBarHealTween = Go.to(this, 0.3f, new GoTweenConfig().floatProp("PlayerHpBarHeal", targetVal).setEaseType(GoEaseType.SineOut));

                if ((BaseSingleton<TeamController>.GetInstance().Hp + _targetHeal) >= BaseSingleton<TeamController>.GetInstance().TeamMaxHp)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.HpFull);
                }
                else
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.HealBrick);
                }
            }
        }
    }

    void _ClearTargetDamage()
    {
        _targetDamage = 0;
    }

    public void _ClearTargetHeal()
    {
        _targetHeal = 0;
    }

    public float PlayerHpHealAlpha
    {
        get
        {
            return playerHealWidget.alpha;
        }
        set
        {
            playerHealWidget.alpha = value;
        }
    }

    /// <summary>
    /// Parsed by the heal count tween, so the label must hold a plain integer.
    /// </summary>
    public int PlayerHpHealText
    {
        get
        {
            return int.Parse(textPlayerHealText.text);
        }
        set
        {
            textPlayerHealText.text = value.ToString();
        }
    }

    /// <summary>
    /// Fades in at 5 alpha per second, about 0.2 seconds from 0.
    /// </summary>
    IEnumerator _FadeInPlayerHealAlpha()
    {
        while (PlayerHpHealAlpha < 1f)
        {
            PlayerHpHealAlpha += Time.deltaTime / 0.2f;
            yield return 1;
        }
    }

    /// <summary>
    /// Waits shortWait0060, fades over 0.8 seconds, then switches the label's parent off.
    /// </summary>
    public IEnumerator _FadeOutPlayerHealAlpha()
    {
        yield return CoroutineReturnHelper.shortWait0060;
        while (PlayerHpHealAlpha > 0f)
        {
            PlayerHpHealAlpha -= Time.deltaTime / 0.8f;
            yield return 1;
        }

        textPlayerHealText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pops the object to 3 times size in 0.1 seconds, then eases back to 1 over 0.3 seconds.
    /// </summary>
    void _ScaleUpPlayerHPValue(GameObject go)
    {
        GoTweenChain _chain = new GoTweenChain();
        _chain.append(Go.to(go.transform, 0.1f, new GoTweenConfig().scale(Vector3.one * 3).setEaseType(GoEaseType.CubicOut))).append(Go.to(go.transform, 0.3f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.CubicOut)));
        _chain.play();
    }

    /// <summary>
    /// Fades the HP widget out over 0.5 seconds after a 0.4-second delay.
    /// </summary>
    public void FadeOutHpBar()
    {
        Go.to(this, 0.5f, new GoTweenConfig().floatProp("HpWidgetAlpha", 0f).setEaseType(GoEaseType.CubicIn).setDelay(0.4f));
    }

    /// <summary>
    /// Does nothing when the widget is already fully visible. Otherwise it fades in while springing
    /// up from y -22 to 128 with a BackOut overshoot.
    /// </summary>
    public void FadeInHpBar()
    {
        if (HpWidgetAlpha < 1f)
        {
            Go.to(this, 0.5f, new GoTweenConfig().floatProp("HpWidgetAlpha", 1f).setEaseType(GoEaseType.ExpoOut));
            hpWidget.transform.localPosition = new Vector3(0f, -22f, 0f);
            Go.to(hpWidget.transform, 0.5f, new GoTweenConfig().localPosition(new Vector3(0f, 128f, 0f)).setEaseType(GoEaseType.BackOut));
        }
    }

    public float HpWidgetAlpha
    {
        get
        {
            return hpWidget.alpha;
        }
        set
        {
            hpWidget.alpha = value;
        }
    }

    /// <summary>
    /// Switching the effect off then on restarts it even if it was still playing.
    /// </summary>
    public void PlayKamikazeEffect()
    {
        goKamikazeEffect.SetActive(false);
        goKamikazeEffect.SetActive(true);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.AS_KamikazeAttack);
    }

    public void PlayPoisonEffect()
    {
        goPoisonEffect.SetActive(false);
        goPoisonEffect.SetActive(true);
    }

    public void ShowCharAttackUi(int charIdx, int orgAttack, float finalAttack, AttributeType attribute, AttackType attackType, AttackAmount attackAmount, bool isFinal = false)
    {
        // None and Heal attributes show no attack number.
        if (attribute != AttributeType.None && attribute != AttributeType.Heal)
        {
            charIcon[charIdx].ShowCharAttackUi(orgAttack, finalAttack, attribute, attackType, attackAmount, isFinal);
        }
    }

    /// <summary>
    /// Sends three particles of the attribute's color from a screen point toward the HP bar. Only
    /// attribute values 0 to 4 have pools; others do nothing. With cache set, particles are set up
    /// but left inactive, which is how OnEnter warms a pool.
    /// </summary>
    public void ShowChargeEffect(AttributeType attribute, Vector3 pos, int count, bool cache = false)
    {
        GameObject eff;
        Vector3 destScreenPos;
        Vector3 destWorldPos;
        if ((int)attribute >= 0 && (int)attribute <= 4)
        {
            for (int i = 0; i < 3; i++)
            {
                eff = _chargeEffectPool[(int)attribute].AcquireObject();
                eff.SetActive(!cache);
                // The HP-side point is the HP object's orthographic viewport position, shifted by
                // a random x of -0.1 to 0.05 and lifted 0.08.
                Vector3 posInTower = GetOrthoCamera().WorldToViewportPoint(goHp.transform.position) + GameTools.V3(UnityEngine.Random.Range(-0.1f, 0.05f), 0.08f, 0f);
                Vector3 towerCameraCenter = FSTowerController.GetInstance().towerWorld.transform.position;

                // Both points take the tower centre's depth before they are unprojected through
                // the tower camera.
                pos.z = posInTower.z = towerCameraCenter.z;
                destScreenPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(pos) + GameTools.V3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.3f, 0.3f), -1f);
                destWorldPos = FSTowerController.GetInstance().towerCamera.ViewportToWorldPoint(posInTower) + GameTools.V3(0f, -0.13f, -1f);
                // The launch direction alternates sides by index, since even i is positive x and
                // odd i negative, with random spread. Speeds, delays and count are randomized
                // slightly per particle.
                eff.GetComponent<ChargeEffectScript>().Init((int)attribute, destScreenPos, destWorldPos, GameTools.V3((10f + i * UnityEngine.Random.Range(0f, 3f)) * (i % 2 == 0 ? 1 : -1), 20f + (2 - i) * UnityEngine.Random.Range(0f, 6f), UnityEngine.Random.Range(-5f, -10f)).normalized, 7.5f + UnityEngine.Random.Range(0f, 1.5f), 8f + UnityEngine.Random.Range(0f, 1.5f), -0.6f - UnityEngine.Random.Range(0f, 0.07f), 1.3f + i * UnityEngine.Random.Range(0f, 0.5f), count, 0.5f, null);
                _chargeList.Add(eff);
            }
            // The id goes up once per call, not once per particle.
            _chargeEffectId++;
        }
    }

    /// <summary>
    /// Normal attacks use the attribute's own color; any other attack type uses entry 5.
    /// </summary>
    public Color32 GetAttributeColor(AttributeType a, AttackType t = AttackType.Normal)
    {
        if (AttackType.Normal == t)
        {
            return PublicColor.attributeColor[(int)a];
        }

        return PublicColor.attributeColor[5];
    }

    /// <summary>
    /// Also falls back to entry 5 when the attribute index is past the end of the damage color
    /// table.
    /// </summary>
    public Color32 GetAttributeDamageColor(AttributeType a, AttackType t = AttackType.Normal)
    {
        if (AttackType.Normal == t)
        {
            if((int)a < PublicColor.attributeDamageColor.Length)
            {
                return PublicColor.attributeDamageColor[(int)a];
            }
            return PublicColor.attributeDamageColor[5];
        }

        return PublicColor.attributeDamageColor[5];
    }

    /// <summary>
    /// Sends count heal particles from a screen point to the HP icon. Each particle's callback
    /// flashes the heal effect and fires callback, so callback runs count times.
    /// </summary>
    public void ShowHealEffect(Vector3 pos, int count, float size, SimpleCallback callback = null)
    {
        GameObject eff;
        Vector3 destScreenPos;
        Vector3 destWorldPos;
        Vector3 worldPos = goHpIcon.transform.position;
        // The icon point is put 3 units in front of the tower's depth before it is projected.
        worldPos.z = BaseSingleton<FSTowerController>.GetInstance().towerWorld.transform.position.z-3f;
        Vector3 screenPos = GetOrthoCamera().WorldToScreenPoint(worldPos);
        for (int i = 0; i < count; i++)
        {
            eff = _chargeEffectPool[5].AcquireObject();
            eff.SetActive(true);
            destScreenPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(pos) + GameTools.V3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.3f, 0.3f), 0f);
            destWorldPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(screenPos);
            // The particle's own count parameter is (int)(2 + size / 2), so size 3 gives 3.
            eff.GetComponent<ChargeEffectScript>().Init(5, destScreenPos, destWorldPos, GameTools.V3((10f + i * UnityEngine.Random.Range(0f, 3f)) * (i % 2 == 0 ? 1 : -1), 20f + (2 - i) * UnityEngine.Random.Range(0f, 6f), UnityEngine.Random.Range(-5f, -10f)).normalized, 7.5f + UnityEngine.Random.Range(0f, 1.5f), 7f + UnityEngine.Random.Range(0f, 1.5f), -0.5f - UnityEngine.Random.Range(0f, 0.07f), 1.3f + i * UnityEngine.Random.Range(0f, 0.5f), (int)(2f + size/2f), 0.5f, new SimpleCallback(() => {
                ShowHealHpEffect();
                if (callback != null)
                    callback.SendCallback();
            }));
            _chargeList.Add(eff);
        }
        _chargeEffectId++;
    }

    /// <summary>
    /// Sends one heal particle toward the heal icon and counts it as an upgrade in flight. Its
    /// count parameter is 2 + level / 2 in integer math, so level 5 gives 4. Completion lowers the
    /// counter and refreshes the icon.
    /// </summary>
    public void ShowHealUpgradeEffect(Vector3 pos, int level)
    {
        GameObject eff;
        Vector3 destScreenPos;
        Vector3 destWorldPos;
        eff = _chargeEffectPool[5].AcquireObject();
        eff.SetActive(true);
        _ShowHealUpgradeEffect();
        Vector3 worldPos = goHeal.transform.position;
        worldPos.z = BaseSingleton<FSTowerController>.GetInstance().towerWorld.transform.position.z-3f;
        Vector3 screenPos = GetOrthoCamera().WorldToScreenPoint(worldPos);

        destScreenPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(pos) + GameTools.V3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.3f, 0.3f), 0f);
        destWorldPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(screenPos);
        eff.GetComponent<ChargeEffectScript>().Init(5, destScreenPos, destWorldPos, GameTools.V3(10f + UnityEngine.Random.Range(0f, 3f), -20f - UnityEngine.Random.Range(0f, 6f), UnityEngine.Random.Range(-5f, -10f)).normalized, 7.5f + UnityEngine.Random.Range(0f, 1.5f), 7f + UnityEngine.Random.Range(0f, 1.5f), -0.5f - UnityEngine.Random.Range(0f, 0.07f), 1.3f + UnityEngine.Random.Range(0f, 0.5f), 2 + (int)(level / 2), 0.3f, new SimpleCallback(() => {
            _EndHealUpgradeEffect(level);
        }));
        _chargeList.Add(eff);
        _chargeEffectId++;
    }

    /// <summary>
    /// Sends two particles from one brick to another in mirrored x directions. Their speed is 6 /
    /// duration, so duration 2 gives 3. Each calls callback on arrival, so callback runs twice.
    /// Each also bumps the upgrade counter, which ShowHealUpgradeEffect's completion path lowers.
    /// </summary>
    public void ShowHealChargeEffect(BlockNode fromBrick, HealBrickUpgradeData toBrick, float duration, float startTime, Action<BlockNode, HealBrickUpgradeData, float> callback)
    {
        GameObject eff;
        eff = _chargeEffectPool[5].AcquireObject();
        eff.SetActive(true);
        _ShowHealUpgradeEffect();
        // The count passed to Init is 2 + (healLevel + 1) / 2 in integer math: healLevel 3 gives
        // 4.
        eff.GetComponent<ChargeEffectScript>().Init(5,
            fromBrick.block.transform.position,
            toBrick.node.block.transform,
            GameTools.V3(1f, 0f, 0f),
            6f / duration,
            0f,
            -1f,
            1.3f,
            2 + (fromBrick.block.healLevel + 1) / 2,
            0.5f,true, new SimpleCallback(() =>
            {
                callback(fromBrick, toBrick, startTime);
            }));
        _chargeList.Add(eff);
        _chargeEffectId++;
        eff = _chargeEffectPool[5].AcquireObject();
        eff.SetActive(true);
        _ShowHealUpgradeEffect();
        eff.GetComponent<ChargeEffectScript>().Init(5,
            fromBrick.block.transform.position,
            toBrick.node.block.transform,
            GameTools.V3(-1f, 0f, 0f),
            6f / duration,
            0f,
            -1f,
            1.3f,
            2 + (fromBrick.block.healLevel + 1) / 2,
            0.5f,true, new SimpleCallback(() =>
            {
                callback(fromBrick, toBrick, startTime);
            }));
        _chargeList.Add(eff);
        _chargeEffectId++;
    }

    /// <summary>
    /// Sends one buff particle toward the fever buff panel. When it arrives it shows the buff.
    /// </summary>
    public void ShowBuffEffect(Vector3 pos)
    {
        GameObject eff;
        Vector3 destScreenPos;
        Vector3 destWorldPos;
        eff = _chargeEffectPool[6].AcquireObject();
        eff.SetActive(true);
        int idx = 0;
        for (int i = 0; i < PlayerBuffUiManager.GetInstance().goBuffUi.Length; i++)
        {
            if (!PlayerBuffUiManager.GetInstance().goBuffUi[i].activeInHierarchy)
            {
                idx = i;
                break;
            }
        }
        Vector3 worldPos = widgetFeverBuffUi.transform.position + GameTools.V3(UnityEngine.Random.Range(-0.06f, 0.06f), -0.03f, 0f);
        worldPos.z = BaseSingleton<FSTowerController>.GetInstance().towerWorld.transform.position.z-3f;
        Vector3 screenPos = GetOrthoCamera().WorldToScreenPoint(worldPos);
        
        Vector3 dir = Vector3.zero;
        // The launch direction rotates with the effect id: down-left, then down, then down-right,
        // each with some randomness.
        switch (_chargeEffectId % 3)
        {
            case 0:
                dir = GameTools.V3(-10f - UnityEngine.Random.Range(0f, 3f), -10f - UnityEngine.Random.Range(0f, 3f), UnityEngine.Random.Range(-5f, -10f)).normalized;
                break;
            case 1:
                dir = GameTools.V3(0f - UnityEngine.Random.Range(0f, 3f), -10f - UnityEngine.Random.Range(0f, 3f), UnityEngine.Random.Range(-5f, -10f)).normalized;
                break;
            case 2:
                dir = GameTools.V3(10f - UnityEngine.Random.Range(0f, 3f), -10f - UnityEngine.Random.Range(0f, 3f), UnityEngine.Random.Range(-5f, -10f)).normalized;
                break;
        }
        
        // The start here is pos plus jitter, with no camera conversion.
        destScreenPos = pos + GameTools.V3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.3f, 0.3f), 0f);
        destWorldPos = FSTowerController.GetInstance().towerCamera.ScreenToWorldPoint(screenPos);
        eff.GetComponent<ChargeEffectScript>().Init(6, destScreenPos, destWorldPos, 
            dir , 
            5f + UnityEngine.Random.Range(0f, 1.5f), 8f + UnityEngine.Random.Range(0f, 1.5f), -0.6f - UnityEngine.Random.Range(0f, 0.07f), 1.3f + UnityEngine.Random.Range(0f, 0.5f), 3, 0.3f, new SimpleCallback(() => {
                Battle2DGui.GetInstance().ShowFeverBuff();
        }));
        _chargeList.Add(eff);
        _chargeEffectId++;
    }

    /// <summary>
    /// attribute is the pool index the effect came from, so it must match the index used to acquire
    /// it.
    /// </summary>
    public void DisableChargeEffect(int attribute, GameObject go)
    {
        _chargeEffectPool[attribute].ReleaseObject(go);
        _chargeList.Remove(go);
    }

    public void ShowHealHpEffect()
    {
        goHealEff.SetActive(false);
        goHealEff.SetActive(true);
    }

    /// <summary>
    /// Plays a multitude charge whose prefab depends on the distance between source and target.
    /// Only attributes 0 to 4 are handled.
    /// </summary>
    public void ShowMultitudeAttackCharge(AttributeType attribute, Vector3 startPos, int sourceIdx, int targetIdx)
    {
        if ((int)attribute >= 0 && (int)attribute <= 4)
        {
            // A positive distance d uses slot d - 1, so 3 to 1 gives 2 and slot 1. A negative one
            // uses slot |d| + 4, so 1 to 3 gives slot 6. Distances of 1 to 5 fill slots 0 to 9.
            // Source and target must differ, since 0 would index slot -1.
            int idx = sourceIdx - targetIdx;
            if (idx < 0)
            {
                idx = -idx + 5;
            }
            GameObject eff = _multitudeAttackChargeEffectPool[idx - 1].AcquireObject();
            eff.transform.position = startPos;
            eff.transform.localScale = Vector3.one;
            eff.transform.GetComponent<ParticleSystem>().startColor = PublicColor.attributeMultitudeChargeColor[(int)attribute];

            // Child systems whose name contains "bbb" take the charge color. Other children, and
            // every grandchild, take the impact color.
            foreach (Transform t in eff.transform)
            {
                if (t.name.Contains("bbb"))
                {
                    t.GetComponent<ParticleSystem>().startColor = PublicColor.attributeMultitudeChargeColor[(int)attribute];
                }
                else
                {
                    t.GetComponent<ParticleSystem>().startColor = PublicColor.attributeMultitudeChargeImpactColor[(int)attribute];
                }

                foreach (Transform tt in t.transform)
                {
                    tt.GetComponent<ParticleSystem>().startColor = PublicColor.attributeMultitudeChargeImpactColor[(int)attribute];
                }
            }
            eff.SetActive(true);
            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.MultitudeCharge);
            // Returned to its slot's pool 2 seconds later.
            GameTools.DoAction(() => {
                DisableMultitudeAttackChargeEffect(idx - 1, eff);
            }, 2f);
        }
    }

    public void DisableMultitudeAttackChargeEffect(int idx, GameObject go)
    {
        _multitudeAttackChargeEffectPool[idx].ReleaseObject(go);
    }

    // Called from AttackController
    public void StartCharAttackAnimation(int numOfAttack, int charIdx, AttributeType attribute, int monsterIdx, int monsterHp, int monsterMaxHp, int charDamage, int realDamage, float uiDamage, AttackAmount attackAmount, AttackType attackType, SimpleCallback callback = null)
    {
        // Indexes below 6 are team slots. A slot lowers its icon unless it is that attribute's
        // full-attack charge target, and its multiplier and damage labels are hidden.
        if (charIdx < 6)
        {
            if (BaseSingleton<AttackController>.GetInstance().fullAttackChargeTarget[(int)attribute] != charIdx)
            {
                StartCoroutine(charIcon[charIdx].MoveDownCharIcon());
            }
            HideCharMultiplier(charIdx);
            HideCharDamage(charIdx);
        }
        // The info object carries the numbers to CharAttackHit, which uses uiDamage as the enemy's
        // new HP fraction.
        AttackEffectInfo attackInfo = new AttackEffectInfo();
        attackInfo.charIdx = charIdx;
        attackInfo.attribute = attribute;
        attackInfo.monsterIdx = monsterIdx;
        attackInfo.monsterHp = monsterHp;
        attackInfo.monsterMaxHp = monsterMaxHp;
        attackInfo.charDamage = charDamage;
        attackInfo.realDamage = realDamage;
        attackInfo.uiDamage = uiDamage;
        attackInfo.specialAttackType = SpecialAttackType.NormalAttack;
        attackInfo.attackAmount = attackAmount;
        attackInfo.attackType = attackType;
        _ShowCharAttackEffect(numOfAttack, attackInfo, callback);
    }

    // Called from AttackController
    public void StartCharActiveSkillAnimation(int charIdx, AttributeType element, int monsterIdx, int monsterHp, int monsterMaxHp, int charDamage, int realDamage, float uiDamage, AttackAmount attackAmount, AttackType attackType, SimpleCallback callback = null)
    {
        // Like StartCharAttackAnimation without the icon move, tagged ActiveSkillAttack and sent
        // down the active-skill effect path.
        if (charIdx < 6)
        {
            HideCharMultiplier(charIdx);
            HideCharDamage(charIdx);
        }
        AttackEffectInfo attackInfo = new AttackEffectInfo();
        attackInfo.charIdx = charIdx;
        attackInfo.attribute = element;
        attackInfo.monsterIdx = monsterIdx;
        attackInfo.monsterHp = monsterHp;
        attackInfo.monsterMaxHp = monsterMaxHp;
        attackInfo.charDamage = charDamage;
        attackInfo.realDamage = realDamage;
        attackInfo.uiDamage = uiDamage;
        attackInfo.specialAttackType = SpecialAttackType.ActiveSkillAttack;
        attackInfo.attackAmount = attackAmount;
        attackInfo.attackType = attackType;
        _ShowCharActiveSkillEffect(attackInfo, attackAmount, callback);
    }

    // Called from AttackEffectManager.CreateAttackEffect
    public void CharAttackHit(AttackEffectInfo attackInfo, SimpleCallback callback = null)
    {
        // Called when an effect lands. For character attacks it updates the enemy bar and damage
        // number. The final boss kill also slows time and takes a screenshot. The callback always
        // fires.
        if (attackInfo.charIdx != -1)
        {
            UpdateEnemyHP(attackInfo.monsterIdx, attackInfo.uiDamage, true);
            ShowEnemyDamage(attackInfo.monsterIdx, (int)attackInfo.charDamage, (int)attackInfo.realDamage, attackInfo.attribute, attackInfo.attackType, attackInfo.attackAmount);
            // Counts as the kill when it is the last wave, the remaining fraction is effectively
            // zero and every enemy is dying.
            if (BaseSingleton<BattleController>.GetInstance().IsLastWave() && attackInfo.uiDamage <= 0.00001f && BaseSingleton<AttackController>.GetInstance().IsAllDying())
            {
                // Half speed until shortWait0100 passes, then _ReturnNormalTimeScale sets it back
                // to 1.
                Time.timeScale = 0.5f;
                isBossDeadAnimationPlayed = true;
                GameTools.DelayAction(this, () =>
                {
                    _ReturnNormalTimeScale();
                }, CoroutineReturnHelper.shortWait0100);
                // Screenshot after boss dead
                GameTools.DelayAction(this, () =>
                {
                    ShareManager.GetInstance().CaptureCurrentScreenBattle();
                }, CoroutineReturnHelper.shortWait0050);
            }
        }
        if (callback != null)
        {
            callback.SendCallback();
        }
    }

    public void HideCharMultiplier(int posPt)
    {
        StartCoroutine(charIcon[posPt].HideCharMultiplier());
    }

    public void DisableCharMultiplier(int posPt)
    {
        charIcon[posPt].DisableCharMultiplier();
    }

    public void HideCharDamage(int posPt)
    {
        StartCoroutine(charIcon[posPt].HideCharDamage());
    }

    void _ReturnNormalTimeScale()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Levels 1 and 2 shake by 0.03 and any higher level by 0.06. The second part starts 0.05
    /// seconds after the first, and each snaps back to local zero when done.
    /// </summary>
    public void HpShakeAnimation(int shakeLevel = 1)
    {
        if (shakeLevel == 1)
        {
            shakeLevel = 1;
        }
        else if (shakeLevel == 2)
        {
            shakeLevel = 1;
        }
        else
        {
            shakeLevel = 2;
        }

        float magnitude = shakeLevel * 0.03f;

        if (_hpShakeTween[0] != null)
        {
            _hpShakeTween[0].destroy();
        }
        _hpShakeTween[0] = Go.to(goHpShakeParts[0].transform, 0.4f, new GoTweenConfig().shake(Vector3.one * magnitude, GoShakeType.Position));
        _hpShakeTween[0].setOnCompleteHandler((AbstractGoTween c) =>
        {
            goHpShakeParts[0].transform.localPosition = new Vector3(0f, 0f, 0f);
        });

        GameTools.DoAction(() =>
        {
            if (_hpShakeTween[1] != null)
            {
                _hpShakeTween[1].destroy();
            }
            _hpShakeTween[1] = Go.to(goHpShakeParts[1].transform, 0.4f, new GoTweenConfig().shake(Vector3.one * magnitude, GoShakeType.Position));
            _hpShakeTween[1].setOnCompleteHandler((AbstractGoTween c) =>
            {
                goHpShakeParts[1].transform.localPosition = new Vector3(0f, 0f, 0f);
            });
        }, 0.05f);
    }

    /// <summary>
    /// Level 1 stays 1 and any other level becomes 2 for the bar effect. hpLevel is passed to the
    /// icon effect unchanged.
    /// </summary>
    public void PlayerHitEffect(int hitLevel, int hpLevel)
    {
        if (hitLevel == 1)
        {
            hitLevel = 1;
        }
        else
        {
            hitLevel = 2;
        }
        goPlayerHpBarHitEffect.EnableEffect(hitLevel);
        goPlayerHpIconHitEffect.EnableEffect(hpLevel);
    }
    #endregion

    #region Floor Limit
    /// <summary>
    /// The turn and time limit labels share this one fade value.
    /// </summary>
    public float FloorLimitAlpha
    {
        get
        {
            return floorLimit.alpha;
        }
        set
        {
            floorLimit.alpha = value;
        }
    }

    /// <summary>
    /// A limit of -1 means none. Otherwise the label shows the limit minus turns taken, so 20 and 7
    /// show 13.
    /// </summary>
    void _SetTurnLimit()
    {
        if ((int)YPData.curFloorData.battleData.FloorLimit.turnLimit != -1)
        {
            turnLimitLabel.text = string.Format(LM.Text("LABEL_REMAININGROUND", TranslationTable.MCSV), ((int)YPData.curFloorData.battleData.FloorLimit.turnLimit - BattleStatController.GetTotalTurns()));
        }
    }

    public void ShowTurnLimit()
    {
        if ((int)YPData.curFloorData.battleData.FloorLimit.turnLimit != -1)
        {
            turnLimitLabel.gameObject.SetActive(true);
            FloorLimitAlpha = 0f;
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FloorLimitAlpha", 1f).setEaseType(GoEaseType.CubicOut));
        }
    }

    public void HideTurnLimit()
    {
        if ((int)YPData.curFloorData.battleData.FloorLimit.turnLimit != -1)
        {
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FloorLimitAlpha", 0f).setEaseType(GoEaseType.CubicOut));
        }
    }

    /// <summary>
    /// Negative time shows as 0, with two decimals: 3.456 shows "3.46s".
    /// </summary>
    public void UpdateTimeLimit(float timeLimit)
    {
        if ((float)YPData.curFloorData.battleData.FloorLimit.timeLimit != -1f)
        {
            timeLimitLabel.text = Mathf.Max(0f, timeLimit).ToString("0.00") + "s";
        }
    }

    public void ShowTimeLimit()
    {
        if ((float)YPData.curFloorData.battleData.FloorLimit.timeLimit != -1f)
        {
            timeLimitLabel.gameObject.SetActive(true);
            FloorLimitAlpha = 0f;
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FloorLimitAlpha", 1f).setEaseType(GoEaseType.CubicOut));
        }
    }

    public void HideTimeLimit()
    {
        if ((float)YPData.curFloorData.battleData.FloorLimit.timeLimit != -1f)
        {
            Go.to(this, 0.3f, new GoTweenConfig().floatProp("FloorLimitAlpha", 0f).setEaseType(GoEaseType.CubicOut));
        }
    }

    /// <summary>
    /// The getter reads only the first chain sprite; the setter writes every sprite.
    /// </summary>
    public float ChainAlpha
    {
        get
        {
            return spriteChain[0].color.a;
        }
        set
        {
            Color c;
            for (int i = 0; i < spriteChain.Length; i++)
            {
                c = spriteChain[i].color;
                c.a = value;
                spriteChain[i].color = c;
            }
        }
    }

    /// <summary>
    /// An already active chain restarts its animator and particles by toggling them. A hidden chain
    /// is switched on with the animator disabled. Either way it ends fully opaque and the fill
    /// tracking restarts.
    /// </summary>
    public void ShowChain(int chainPercentage)
    {
        if (goChain.activeInHierarchy)
        {
            chainAnimator.gameObject.SetActive(false);
            chainAnimator.gameObject.SetActive(true);
            chainAnimator.enabled = true;
            goChainParticle.SetActive(false);
            goChainParticle.SetActive(true);
        }
        else
        {
            goChain.SetActive(true);
            chainAnimator.enabled = false;
        }
        ChainAlpha = 1f;
        ShowChainAnimation(chainPercentage);
    }

    void ShowChainAnimation(int chainPercentage)
    {
        // The fill starts full, and the tracking coroutine is restarted by name so only one runs.
        spriteChain[0].fillAmount = 1f;
        StopCoroutine("_HideChainWithDelay");
        StartCoroutine("_HideChainWithDelay");
    }

    /// <summary>
    /// Fills the first chain sprite to full over 0.2 seconds.
    /// </summary>
    private IEnumerator ChainBaseAnimation()
    {
        while (spriteChain[0].fillAmount < 1f)
        {
            spriteChain[0].fillAmount += Time.deltaTime / (0.2f);

            yield return 1;
        }
    }

    /// <summary>
    /// Each frame the fill follows the tower stats, for example 1.5 of 3 seconds gives 0.5. Missing
    /// stats set it to 0 and end the loop.
    /// </summary>
    IEnumerator _HideChainWithDelay()
    {
        spriteChain[0].fillAmount = 1f;

        while (spriteChain[0].fillAmount > 0f)
        {
            if (BaseSingleton<FSTowerController>.GetInstance().stat != null)
            {
                spriteChain[0].fillAmount = BaseSingleton<FSTowerController>.GetInstance().stat.chainDuration / BaseSingleton<FSTowerController>.GetInstance().stat.totalChainDuration;
            }
            else
            {
                spriteChain[0].fillAmount = 0;
            }

            // A pending HideChain is cancelled every frame while the chain is still live.
            StopCoroutine("HideChain");

            // The gears speed up while the fill is full.
            if (spriteChain[0].fillAmount >= 1)
            {
                for (int i = 0; i < chainGear.Length; i++)
                {
                    chainGear[i].Accelerate();
                }
            }
            yield return 1;
        }
        StartCoroutine("HideChain");
    }

    /// <summary>
    /// Fades the chain out in about 0.1 seconds, then switches it off.
    /// </summary>
    public IEnumerator HideChain()
    {
        while (ChainAlpha > 0f)
        {
            ChainAlpha -= Time.deltaTime / 0.1f;
            yield return 1;
        }
        DisableChain();
    }

    public void DisableChain()
    {
        goChain.SetActive(false);
    }
    // Call from PhaseController.
    public void ShowPhaseEnd()
    {
        // Slides the banner in from x 120 to -105 over 0.65 seconds, holds 1 second, slides back
        // over 0.3 seconds, then switches it off.
        goPhaseEnd.transform.localPosition = GameTools.V3(120f, goPhaseEnd.transform.localPosition.y, goPhaseEnd.transform.localPosition.z);
        goPhaseEnd.SetActive(true);
        GoTweenChain chain = new GoTweenChain();
        chain.append(Go.to(goPhaseEnd.transform, 0.65f, new GoTweenConfig().localPosition(GameTools.V3(-105f, goPhaseEnd.transform.localPosition.y, goPhaseEnd.transform.localPosition.z)).setEaseType(GoEaseType.ExpoOut))).appendDelay(1f).append(Go.to(goPhaseEnd.transform, 0.3f, new GoTweenConfig().localPosition(GameTools.V3(120f, goPhaseEnd.transform.localPosition.y, goPhaseEnd.transform.localPosition.z)).setEaseType(GoEaseType.ExpoOut)));
        chain.setOnCompleteHandler(delegate (AbstractGoTween c)
        {
            goPhaseEnd.SetActive(false);
        });
        chain.play();
    }
    #endregion
}


/// <summary>
/// Attack rating used in the switches above: Weak 0, Normal 1, Heavy 2. ShowEnemyDamage treats any
/// value other than Weak or Normal as Heavy.
/// </summary>
public enum PlayerAttackStrength
{
    Weak = 0,
    Normal,
    Heavy
}
