/*
 * Reveals a row of reward card buttons one at a time and stages a full-screen showcase for
 * qualifying new monsters. Init loads the effect prefabs and starts _ShowRewardCardAnimation after
 * 0.7, which flips cards from _currentMonIndex onward and ends early whenever the next card is a
 * not-yet-collected monster of four stars or more. The showcase spawns effects, the monster's
 * Spine model, its rarity label and the sharing panel; the continue button fades it out through
 * _CloseNewCardAni, which restarts the coroutine at the saved index. OnSkipButtonClicked stops the
 * coroutine and flips all remaining cards at once, and both finishing paths fire the confirm
 * callback and destroy the effect objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class NewCardDialog : BaseDialog {

    public UIPanel sharingDialogPanel;
    public UIWidget shareDialog;
    public UISprite mask;
    public UILabel detailLabel;
    public UIButton detailBtn;
    public UILabel shareLabel;
    public UIButton shareBtn;
    public UILabel continueLabel;
    public UIButton continueBtn;
    public UILabel monsterName;
    public GameObject rarityLabel;
    public L2DInvSmallItemContainer l2dBoxContainer;
    private NewCardDialogData _data;
    GameObject _monsterObj;
    /// <summary>
    /// Same list as _data.rewardCardList: each CardButton both supplies the card data and is the
    /// widget that gets flipped.
    /// </summary>
    private List<CardButton> _cardButtons;
    private List<UserItem> _itemList;
    /// <summary>
    /// _backFrameList[k] is the card back covering _cardButtons[k]; it is hidden when that card
    /// flips.
    /// </summary>
    private List<GameObject> _backFrameList;
    private MeshRenderer _meshRenderer;
    private SkeletonAnimation _sklAnimation;
    private SimpleCallback _confirmCb;
    private SimpleCallback _detailCb;
    private SimpleCallback _continueCb;
    /// <summary>
    /// Reveal cursor shared by the coroutine and the skip handler; at the start of each loop pass
    /// it equals i, and it is advanced before any showcase so a restarted run continues with the
    /// next pass.
    /// </summary>
    private int _currentMonIndex;
    /// <summary>
    /// Upper bound of the reveal loop, which runs while i &lt;= _monNo, one pass beyond the last
    /// card so that card can be flipped.
    /// </summary>
    private int _monNo;
    private bool _isLuckyDraw;
    /// <summary>
    /// Guards _PlayAttackOnce so a second call while the attack clip runs does nothing.
    /// </summary>
    private bool _isPlayingAttackAnimation = false;
    private bool _isSkipping;
    /// <summary>
    /// Kept so OnSkipButtonClicked can stop the running reveal.
    /// </summary>
    private Coroutine _rewardCardRoutine;
    /// <summary>
    /// Each prefab field is loaded in Init and set to null by the cleanup at the end of a run; each
    /// matching Obj field holds only the most recently spawned instance.
    /// </summary>
    private GameObject _getCardEffectPrefab;
    private GameObject _getCardEffectObj;
    private GameObject _newCardEffectPrefab;
    private GameObject _newCardEffectObj;
    private GameObject _sakuraParticlePrefab;
    private GameObject _sakuraParticleObj;
    private GameObject _cardEffectPrefab;
    private GameObject _cardEffectObj;
	private GameObject _cardEffectPrefab2;
    private GameObject _cardEffectObj2;

    public override void Init( BaseDialogData data )
    {
        _getCardEffectPrefab = Resources.Load<GameObject>("Prefabs/IconFilp/ICON_Filp_effect2");
        _newCardEffectPrefab = Resources.Load<GameObject>("Prefabs/NewCard/UI_Card_Effect");
        _sakuraParticlePrefab = Resources.Load<GameObject>("Prefabs/NewCard/UI_SakuraParticle");
		_cardEffectPrefab = Resources.Load<GameObject>("Prefabs/UpgradeEffAni/UI_part1b");
		_cardEffectPrefab2 = Resources.Load<GameObject>("Prefabs/UpgradeEffAni/UI_part3_D_Front");

        base.Init( data );
        // Init expects a NewCardDialogData; any other data type makes this cast throw
        // InvalidCastException.
        _data = ( NewCardDialogData ) data;

        _currentMonIndex = 0;

        _monNo = _data.monNo;

        detailLabel.text = LM.Text("LABEL_DETAIL");
        continueLabel.text = LM.Text("LABEL_OK");
        shareLabel.text = LM.Text("LABEL_SHARE");

        // On 9:16 screens the share dialog sits lower, at -340 instead of -270.
        switch (YPData.resolutionSet)
        {
            case Resolution.W9H16:
                shareDialog.transform.localPosition = GameTools.V3(0f, -340f);
                break;
            default:
                shareDialog.transform.localPosition = GameTools.V3(0f, -270f);
                break;
        }

        _cardButtons = _data.rewardCardList;
        _backFrameList = _data.backFrameList;
        _confirmCb = _data.confirmCallback;

        // The reveal starts 0.7 after Init, and its handle is stored so skip can stop it.
        GameTools.DoAction(()=>{
            _rewardCardRoutine = StartCoroutine(_ShowRewardCardAnimation());
        }, .7f);
    }

    public IEnumerator _ShowRewardCardAnimation()
    {
        // Reset on every run because a showcase dims the mask to 0.75 and the close fade only
        // brings it back down afterwards.
        mask.alpha = 0;
        CardButtonData cardBtnData = new CardButtonData();

        yield return CoroutineReturnHelper.shortWait0020;

		// Example with _monNo 3 and three cards: pass 0 flips nothing, passes 1 to 3 flip cards 0
		// to 2, and passes 0 to 2 may each stop for a showcase of cards 0 to 2 before those cards
		// are flipped.
		for (int i = _currentMonIndex; i < _monNo + 1; i++) {

            // For any i above 0 both branches pick card i-1, the card this pass flips; only at i =
            // 0 is card 0 picked, and then nothing is flipped.
            if (i != _data.rewardCardList.Count)
            {
                if (i != 0)
                {
                    Debug.Log("MonsterName: " +_data.rewardCardList[i - 1].name);
                    cardBtnData.card = _data.rewardCardList[i - 1].buttonData.card;
                    cardBtnData.type = CardButtonType.Monster;
                }
                else
                {
                    cardBtnData.card = _data.rewardCardList[i].buttonData.card;
                    cardBtnData.type = CardButtonType.Monster;
                }
            }
            else
            {
                cardBtnData.card = _data.rewardCardList[i - 1].buttonData.card;
                cardBtnData.type = CardButtonType.Monster;
            }

            // Since _currentMonIndex equals i here, this flips card i-1 on every pass but the
            // first.
            if (_currentMonIndex > 0) {
                _cardButtons[i - 1].mainWidget.alpha = 1;
                _cardButtons[i - 1].transform.localScale = Vector3.one;
                // The flip effect is parented to the button so it follows the card's position and
                // scale.
                _getCardEffectObj = Instantiate (_getCardEffectPrefab) as GameObject;
                _getCardEffectObj.transform.parent = _cardButtons[i - 1].transform;
                _getCardEffectObj.transform.localScale = Vector3.one;
                _getCardEffectObj.transform.localPosition = Vector3.zero;

                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.FlipHeroSound);

                // The card pops to 1.4 and then settles at 0.9 after a short wait.
                _cardButtons[i - 1].gameObject.transform.scaleTo(.2f, GameTools.V3(1.4f));

                yield return CoroutineReturnHelper.shortWait0020;
                _cardButtons[i - 1].gameObject.transform.scaleTo(.2f, GameTools.V3(.9f));
                // Init gives the button its face data; turning the object off and on again makes
                // Unity run its OnDisable and OnEnable handlers.
                _cardButtons[i - 1].Init (cardBtnData, null, true, false, false);
                _cardButtons[i - 1].gameObject.SetActive (false);
                _cardButtons[i - 1].gameObject.SetActive (true);
                _cardButtons[i - 1].frame.gameObject.SetActive (true);
                _cardButtons[i - 1].bottomFrame.gameObject.SetActive (true);
                // The collider is turned off so a revealed card cannot be tapped during the
                // sequence.
                _cardButtons[i - 1].collider.enabled = false;
                _backFrameList[i - 1].gameObject.SetActive (false);
                yield return CoroutineReturnHelper.shortWait0020;
            }
            else {
                yield return CoroutineReturnHelper.shortWait0020;
            }
            // Advanced before the showcase check so that a restarted run begins with the next
            // pass, which flips the card just showcased.
            _currentMonIndex++;

            // Pass i previews card i: no showcase for the extra final pass, for i at or past
            // _monNo, or unless the monster is still listed as not collected and has at least four
            // stars.
            if (i == _data.rewardCardList.Count || i >= _monNo || !(YPData.userData.notCollectedMonsterIds.Contains(_data.rewardCardList[i].buttonData.card.monsterId) && _data.rewardCardList[i].buttonData.card._monster.star >= 4))
                continue;

            // Removing the id first means a later duplicate of the same monster in this batch
            // fails the Contains check and gets no second showcase.
            YPData.userData.notCollectedMonsterIds.Remove(_data.rewardCardList[i].buttonData.card.monsterId);

            // The prefab must be ready and loaded into monsterPrefabDic, because _SetupMonster
            // reads that dictionary 2.2 later.
            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(_data.rewardCardList[i].buttonData.card.monsterId));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(_data.rewardCardList[i].buttonData.card.monsterId));
            // Dims the background to 0.75 behind the showcase.
            TweenAlpha tweenMask = TweenAlpha.Begin(mask.gameObject, 0.5f, 0.75f);
            yield return CoroutineReturnHelper.shortWait0050;
            yield return CoroutineReturnHelper.shortWait0010;
            _cardEffectObj = Instantiate (_cardEffectPrefab) as GameObject;
            _cardEffectObj.transform.localScale = Vector3.one;
            _cardEffectObj.transform.localPosition = Vector3.zero;

            BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.RewardCardChargeSound);
			yield return CoroutineReturnHelper.shortWait0030;
            _cardEffectObj2 = Instantiate (_cardEffectPrefab2) as GameObject;
            _cardEffectObj2.transform.localScale = Vector3.one;
            _cardEffectObj2.transform.localPosition = Vector3.zero;

            yield return CoroutineReturnHelper.shortWait0010;
            _newCardEffectObj = Instantiate (_newCardEffectPrefab) as GameObject;

            int rarityId = (int) _data.rewardCardList[i].buttonData.card.monster.rarity;
            _newCardEffectObj.transform.localScale = Vector3.one;
            _newCardEffectObj.transform.localPosition = Vector3.zero;
            // The new-card effect starts where the second effect spawned and moves to the origin
            // over 0.2.
            _newCardEffectObj.transform.position = _cardEffectObj2.transform.position;
            _newCardEffectObj.transform.positionTo(0.2f, GameTools.V3(0f));

            // Delays are counted from this point: monster at 2.2, rarity label at 2.7, sharing
            // panel at 4.5. The lambdas read i later, and it still holds the showcased index
            // because the coroutine ends with yield break instead of advancing.
            GameTools.DoAction(()=>{
                _SetupMonster(_data.rewardCardList[i].buttonData.card.monsterId);
                _sakuraParticleObj = Instantiate (_sakuraParticlePrefab) as GameObject;
                // Parenting the particles to the monster means they are destroyed with it in
                // _CloseNewCardAni.
                _sakuraParticleObj.transform.parent = _monsterObj.transform;
                _sakuraParticleObj.transform.localScale = Vector3.one;
                _sakuraParticleObj.transform.localPosition = GameTools.V3(0f, 20f);
                StartCoroutine(_PlayAttackOnce());
            }, 2.2f);

            GameTools.DoAction(()=>{
                // The rarity value is used as a child index of rarityLabel, so a child must exist
                // at that index; sortingOrder 50 places it above the sharing panel's 30.
                int index = (int)_data.rewardCardList[i].buttonData.card.monster.rarity;
                rarityLabel.transform.GetChild(index).gameObject.SetActive(true);
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(_data.rewardCardList[i].buttonData.card.monster.rarityWordSoundID);
                UIPanel p = rarityLabel.transform.GetChild(index).gameObject.GetComponent<UIPanel>();
                p.sortingOrder = 50;
            
            }, 2.7f);

            GameTools.DoAction(() => {
                _NewCardAni(_data.rewardCardList[i].buttonData.card);
            }, 4.5f);

			// After this wait the rarity children 0 to 4 are hidden and the run ends; only the
			// continue button, the move-on button or skip resumes the reveal.
			yield return CoroutineReturnHelper.shortWait0550;

            for (int j = 0; j < 5; j++) {
                rarityLabel.transform.GetChild(j).gameObject.SetActive(false);
            }
            yield break;
        }
        // Reached only when the loop runs past _monNo without stopping for a showcase.
        yield return CoroutineReturnHelper.shortWait0020;

        if (_confirmCb != null) {
            _confirmCb.SendCallback();
        }

        // Cleanup also nulls each prefab reference, so these effects cannot be spawned again after
        // a finished run.
        if (_getCardEffectObj != null)
            DestroyObject(_getCardEffectObj);
        _getCardEffectObj = null;
        _getCardEffectPrefab = null;

        if (_newCardEffectObj != null)
            DestroyObject(_newCardEffectObj);
        _newCardEffectObj = null;
        _newCardEffectPrefab = null;

        if (_sakuraParticleObj != null)
            DestroyObject(_sakuraParticleObj);
        _sakuraParticleObj = null;
        _sakuraParticlePrefab = null;

        if (_cardEffectObj != null)
            DestroyObject(_cardEffectObj);
        _cardEffectObj = null;
        _cardEffectPrefab = null;

		if (_cardEffectObj2 != null)
			DestroyObject(_cardEffectObj2);
		_cardEffectObj2 = null;
		_cardEffectPrefab2 = null;
	}

    /// <summary>
    /// Card currently showcased, read by the share button; null once the showcase closes.
    /// </summary>
    private Card _newCardAniCard;
    private void _NewCardAni(Card card)
    {
        _newCardAniCard = card;
        monsterName.text = LM.Text("MonsterName_" + card.monster.id);
        sharingDialogPanel.startingRenderQueue = 2600;
        sharingDialogPanel.sortingOrder = 30;
        // The buttons stay disabled until the panel has faded in, which takes 0.25 after a delay
        // of 1.
        detailBtn.enabled = false;
        shareBtn.enabled = false;
        continueBtn.enabled = false;
        TweenAlpha tweenAlpha = TweenAlpha.Begin(sharingDialogPanel.gameObject, 0.25f, 1);
        tweenAlpha.delay = 1;
        // EventDelegate.Set replaces any earlier handler. The detail and continue callbacks are
        // first assigned here, so before the first showcase fade-in ends, OnDetailButtonClicked
        // and OnContinueButtonClicked do nothing.
        EventDelegate.Set (tweenAlpha.onFinished, delegate {
            detailBtn.enabled = true;
            shareBtn.enabled = true;
            continueBtn.enabled = true;
            _detailCb = GameTools.CreateCallback(()=>{
                // When the card view closes, its callback re-enables the mask collider turned off
                // in OnDetailButtonClicked, puts the battle result back at a fixed position and
                // returns this dialog to the origin.
                StartCoroutine(_ShowCardViewSingle(card, false, new Vector3(), GameTools.CreateCallback(()=>{
                    DialogManager.GetInstance().maskCollider.enabled = true;
                    MenuSceneSingleton<MenuController>.GetInstance().goBattleResult.GetComponent<BattleResultController>().transform.localPosition = GameTools.V3(-0.383817f, -0.7485774f, 12.48979f);
                    this.gameObject.transform.localPosition = GameTools.V3(0);
                })));
            });
            _continueCb = GameTools.CreateCallback(()=>{
                _CloseNewCardAni();
            });
        });
    }

    void _CloseNewCardAni()
    {
        _newCardAniCard = null;
        for (int i =0; i < 5; i++ ) {
            rarityLabel.transform.GetChild(i).gameObject.SetActive(false);
        }
        detailBtn.enabled = false;
        shareBtn.enabled = false;
        continueBtn.enabled = false;

        // The panel, the mask and the monster's shader alpha all fade out over 0.25 together.
        TweenAlpha tweenAlpha = TweenAlpha.Begin(sharingDialogPanel.gameObject, 0.25f, 0);
        TweenAlpha.Begin(mask.gameObject, 0.25f, 0);
        StartCoroutine(_TweenAlpha(0.25f));
        tweenAlpha.delay = 0;
        // Only after the panel fade finishes is the monster destroyed and the reveal restarted
        // from _currentMonIndex.
        EventDelegate.Set (tweenAlpha.onFinished, delegate {
            Debug.Log("Closing New Card Dialog");
            for (int i =0; i < 5; i++ ) {
                rarityLabel.transform.GetChild(i).gameObject.SetActive(false);
            }
            if (_monsterObj != null)
                Destroy(_monsterObj);
            _rewardCardRoutine = StartCoroutine(_ShowRewardCardAnimation());
        });
    }

    private IEnumerator _ShowCardViewSingle(Card card, bool isLongPress, Vector3 origin, SimpleCallback cb = null)
    {
        // King boss ids load battle scene 900 and all others 901 before CardView is opened.
        if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(card.monsterId))
        {
            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
        }
        else
        {
            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
        }
        // While the card view is up, this callback moves this dialog to x 2000 and the battle
        // result to the origin; the callback built in _NewCardAni reverses both.
        MenuSceneSingleton<CardView>.GetInstance().Init(card, isLongPress, origin, cb, false, GameTools.CreateCallback(()=>{
            this.gameObject.transform.localPosition = GameTools.V3(2000f);
            MenuSceneSingleton<MenuController>.GetInstance().goBattleResult.GetComponent<BattleResultController>().transform.localPosition = GameTools.V3(0f);
        }));
        // Waits one frame before ending.
        yield return 1;
    }


    void _SetupMonster(int monsterID)
    {
        // Reads the dictionary filled by LoadMonsterPrefabToDic; an id not loaded there throws
        // KeyNotFoundException.
        _monsterObj = GameTools.AddChildRect(sharingDialogPanel.gameObject, ResourcesManager.GetInstance().monsterPrefabDic[monsterID],true);
        MonsterPrefabData mpData = _monsterObj.GetComponent<MonsterPrefabData>();
        float scale = mpData.cardViewScaling;

        if (monsterID == 148) {
            mpData.transform.localPosition = GameTools.V3(360f, -240f, 0f);
        }
        else {
            mpData.transform.localPosition = GameTools.V3(0f, -240f, 0f);
       
        }

        mpData.transform.localScale = GameTools.V3(scale);
        _meshRenderer = mpData.skeletonAnimation.GetComponent<MeshRenderer>();
        // Reset to 1 because _TweenAlpha leaves the material at 0 when a showcase closes.
        _meshRenderer.material.SetFloat("_Alpha", 1);
        _meshRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
        _meshRenderer.sortingLayerName = "Default";
        _meshRenderer.sortingOrder = 25;


        _sklAnimation = mpData.skeletonAnimation;
        _sklAnimation.transform.localScale = Vector3.one;
        _sklAnimation.transform.localPosition = Vector3.zero;
        _sklAnimation.timeScale = 1f;
        // Reset applies idle_A from the start so the model begins in its idle pose.
        _sklAnimation.AnimationName = "idle_A";
        _sklAnimation.Reset ();
    }

    private IEnumerator _PlayAttackOnce()
    {
        if (!_isPlayingAttackAnimation) {
            _isPlayingAttackAnimation = true;
            Spine.Animation anim = _sklAnimation.skeleton.Data.FindAnimation("attack");
            if (anim != null) {
                // Plays attack once, queues idle_A looping behind it, and clears the guard only
                // after the clip's duration; with no attack clip the guard clears at once and the
                // idle keeps playing.
                _sklAnimation.state.SetAnimation(0, anim, false);
                _sklAnimation.state.AddAnimation(0, "idle_A", true, 0f);
                yield return new WaitForSeconds (anim.Duration);
            }
            _isPlayingAttackAnimation = false;
        }
    }

    private IEnumerator _TweenAlpha(float duration)
    {
        // Example: with duration 0.25 at 60 frames per second, progress grows by about 0.067 per
        // frame, so the fade takes about 15 frames.
        float progress = 0;
        while (progress < 1) {
            float alpha = GameMaths.EaseOutSine (1, 0, progress);
            _meshRenderer.material.SetFloat ("_Alpha", alpha);
            yield return 1;
            progress += Time.deltaTime / duration;
        }
        // Set explicitly because the last sample inside the loop is taken with progress still
        // below 1.
        _meshRenderer.material.SetFloat ("_Alpha", 0);
    }

    public void OnMoveOnButtonClicked()
    {
        // Resumes the reveal from _currentMonIndex rather than from the first card.
        _rewardCardRoutine = StartCoroutine(_ShowRewardCardAnimation());
    }

    public void OnDetailButtonClicked()
    {
        if (_detailCb != null) {
            // The mask collider is turned off before the card view opens and turned back on by the
            // detail callback when it closes.
            DialogManager.GetInstance().maskCollider.enabled = false;
            _detailCb.SendCallback();
        }
    }

    public void OnContinueButtonClicked()
    {
        if (_continueCb != null) {
            _continueCb.SendCallback();
        }
    }

    public void OnShareButtonClicked()
    {
        // _newCardAniCard is null outside a showcase.
        ShareManager.GetInstance().ShareCard(_newCardAniCard, ShareLocation.FacebookSDK);
    }


    public void OnSkipButtonClicked()
    {
        // The flag is never cleared, so skip works only once per dialog.
        if (_isSkipping)
            return;

        _isSkipping = true;

        Debug.Log("SKIPPING PRESSED");

        if (_rewardCardRoutine != null)
            StopCoroutine(_rewardCardRoutine);

        CardButtonData cardBtnData = new CardButtonData();

        // Uses the same card choice and flip as the coroutine, but without waits, per-card sounds
        // or showcases, running through to _monNo so every remaining card is flipped.
        for (int i = _currentMonIndex; i < _monNo + 1; i++) {

            if (i != _data.rewardCardList.Count)
            {
                if (i != 0)
                {
                    Debug.Log("MonsterName: " +_data.rewardCardList[i - 1].name);
                    cardBtnData.card = _data.rewardCardList[i - 1].buttonData.card;
                    cardBtnData.type = CardButtonType.Monster;
                }
                else
                {
                    cardBtnData.card = _data.rewardCardList[i].buttonData.card;
                    cardBtnData.type = CardButtonType.Monster;
                }
            }
            else
            {
                cardBtnData.card = _data.rewardCardList[i - 1].buttonData.card;
                cardBtnData.type = CardButtonType.Monster;
            }

            if (_currentMonIndex > 0) {
                _cardButtons[i - 1].mainWidget.alpha = 1;
                _cardButtons[i - 1].transform.localScale = Vector3.one;
                _getCardEffectObj = Instantiate (_getCardEffectPrefab) as GameObject;
                _getCardEffectObj.transform.parent = _cardButtons[i - 1].transform;
                _getCardEffectObj.transform.localScale = Vector3.one;
                _getCardEffectObj.transform.localPosition = Vector3.zero;

                _cardButtons[i - 1].gameObject.transform.scaleTo(.2f, GameTools.V3(1.4f));

                _cardButtons[i - 1].gameObject.transform.scaleTo(.2f, GameTools.V3(.9f));
                _cardButtons[i - 1].Init (cardBtnData, null, true, false, false);
                _cardButtons[i - 1].gameObject.SetActive (false);
                _cardButtons[i - 1].gameObject.SetActive (true);
                _cardButtons[i - 1].frame.gameObject.SetActive (true);
                _cardButtons[i - 1].bottomFrame.gameObject.SetActive (true);
                _cardButtons[i - 1].collider.enabled = false;
                _backFrameList[i - 1].gameObject.SetActive (false);
            }
            _currentMonIndex++;
        }

        // A single flip sound plays for the whole skipped batch.
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.FlipHeroSound);

        if (_confirmCb != null) {
            _confirmCb.SendCallback();
        }

        if (_getCardEffectObj != null)
            DestroyObject(_getCardEffectObj);
        _getCardEffectObj = null;
        _getCardEffectPrefab = null;

        if (_newCardEffectObj != null)
            DestroyObject(_newCardEffectObj);
        _newCardEffectObj = null;
        _newCardEffectPrefab = null;

        if (_sakuraParticleObj != null)
            DestroyObject(_sakuraParticleObj);
        _sakuraParticleObj = null;
        _sakuraParticlePrefab = null;

        if (_cardEffectObj != null)
            DestroyObject(_cardEffectObj);
        _cardEffectObj = null;
        _cardEffectPrefab = null;

		if (_cardEffectObj2 != null)
			DestroyObject(_cardEffectObj2);
		_cardEffectObj2 = null;
		_cardEffectPrefab2 = null;
    }

}
