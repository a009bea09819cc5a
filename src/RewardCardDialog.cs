/*
 * Shows the cards won from a reward or summon as face-down slots, then flips them one by one. On
 * each not-yet-collected card of four stars or more it pauses for a spotlight: the monster, its
 * rarity label, and detail, share and continue buttons. Init sizes the dialog for the card count,
 * fills the slots with rarity backs and schedules _ShowRewardCardAnimation, a coroutine that
 * resumes from _currentMonIndex every time it is restarted. The continue button ends a spotlight
 * through _CloseNewCardAni, which fades it out and starts the coroutine again, while
 * OnSkipButtonClicked stops all coroutines and flips every remaining card at once. When all cards
 * are face up, a plain reward enables the confirm button and a lucky draw slides in one of two
 * button rows.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine;
using System.Collections.Generic;


public class RewardCardDialog : BaseDialog
{

    public UILabel title;
    public UIGrid grid;
	public UIWidget widget;
    /// <summary>
    /// Card slots indexed by position in rewardCardList; Init and the flip loop index it directly,
    /// so it needs at least as many entries as there are cards. Slots past the card count stay
    /// hidden by _Reset.
    /// </summary>
    public CardButton[] cardGrids;
    public UIPanel shareDialogPanel, drawCardPanel;
    public UIWidget shareDialog;
    public UILabel monsterName, confirmLabel, detailLabel, shareLabel, continueLabel;
    public UISprite confirmSprite;
    public UIButton confirmBtn, detailBtn, shareBtn, continueBtn;
    public GameObject rarityLabel;
    /// <summary>
    /// Set in Init and nulled by OnConfirmButtonClicked (only when a confirm callback exists) and
    /// by DrawAgainButton.
    /// </summary>
    private RewardCardDialogData _data;
	/// <summary>
	/// Built in _NewCardAni only once the share dialog has faded in, so the detail, continue and
	/// share handlers do nothing before the first spotlight.
	/// </summary>
	private SimpleCallback _detailCb, _continueCb, _shareCb; 
	public UISprite mainDialog, mask;
	/// <summary>
	/// Only the y of each tween's target is changed, in Init, to match the dialog height chosen
	/// there.
	/// </summary>
	public TweenPosition topPos, downPos;


	public UIAtlas cardAtlas;
	public GameObject buttonListHolder, buttonListHolder2;
	public UILabel confirmL, confirmL2, summonAgainBtnL, frdPointLabel, frdPoint;

	/// <summary>
	/// Index at which _ShowRewardCardAnimation resumes its loop; each pass flips the card one below
	/// the loop index, so after cards 0 and 1 are face up it holds 3. _Reset sets it to 0.
	/// </summary>
	private int _currentMonIndex;
	private bool _isLuckyDraw;

	/// <summary>
	/// Keeps _PlayAttackOnce from starting a second attack while one is still running.
	/// </summary>
	bool _isPlayingAttackAnimation;
	/// <summary>
	/// Set by the first skip and never cleared in this class, so skipping runs at most once per
	/// component.
	/// </summary>
	bool _isSkipping;
    GameObject _monsterObj;
	private MeshRenderer _meshRenderer;
	private SkeletonAnimation _sklAnimation;

    /// <summary>
    /// Each prefab is loaded in Init and paired with the one instance made from it; final cleanup
    /// destroys the instance and drops both references.
    /// </summary>
    private GameObject _getCardEffectPrefab, _getCardEffectObj;
    private GameObject _newCardEffectPrefab, _newCardEffectObj;
    private GameObject _sakuraParticlePrefab, _sakuraParticleObj;
	private GameObject _cardEffectPrefab, _cardEffectObj;
	private GameObject _cardEffectPrefab2, _cardEffectObj2;

    /// <summary>
    /// _Reset must run before the slot loop because it hides every slot and zeroes
    /// _currentMonIndex, which the loop and the flip coroutine rely on.
    /// </summary>
    public override void Init(BaseDialogData data)
    {
        _data = (RewardCardDialogData)data;
		_isLuckyDraw = _data.isLuckyDraw;

        _getCardEffectPrefab = Resources.Load<GameObject>("Prefabs/IconFilp/ICON_Filp_effect2");
        _newCardEffectPrefab = Resources.Load<GameObject>("Prefabs/NewCard/UI_Card_Effect");
        _sakuraParticlePrefab = Resources.Load<GameObject>("Prefabs/NewCard/UI_SakuraParticle");
		_cardEffectPrefab = Resources.Load<GameObject>("Prefabs/UpgradeEffAni/UI_part1b");
		_cardEffectPrefab2 = Resources.Load<GameObject>("Prefabs/UpgradeEffAni/UI_part3_D_Front");

		//reset mask alpha back to normal
		if (_isLuckyDraw)
		{
			drawCardPanel.alpha = 1f;
			mask.color = Color.white;
			mask.alpha = 1f;
		}
		else
		{
			drawCardPanel.alpha = 0f;
		}

		// Height and tween targets by card count: up to 5 cards gives 368 and ±180; a plain reward
		// over 5 gives 468 and ±230; a lucky draw of 6 to 10 gives 408 and ±200, and over 10 gives
		// 508 and ±250. For example, 8 lucky-draw cards take the 408 branch.
		if (_data.rewardCardList.Count > 5)
		{
			if (!_isLuckyDraw)
			{
				mainDialog.height = 468;
				widget.height = 102;
				topPos.to = GameTools.V3(topPos.to.x, 230f, topPos.to.z);
				downPos.to = GameTools.V3(downPos.to.x, -230f, downPos.to.z);
			}
			else
			{
				if (_data.rewardCardList.Count > 10)
				{
					mainDialog.height = 508;
					widget.height = 102;
					topPos.to = GameTools.V3(topPos.to.x, 250f, topPos.to.z);
					downPos.to = GameTools.V3(downPos.to.x, -250f, downPos.to.z);
				}
				else
				{
					mainDialog.height = 408;
					widget.height = 2;
					topPos.to = GameTools.V3(topPos.to.x, 200f, topPos.to.z);
					downPos.to = GameTools.V3(downPos.to.x, -200f, downPos.to.z);
                }
            }
		}
		else
		{
			mainDialog.height = 368;
			widget.height = 2;
			topPos.to = GameTools.V3(topPos.to.x, 180f, topPos.to.z);
			downPos.to = GameTools.V3(downPos.to.x, -180f, downPos.to.z);
		}


		//Title
		if (!_isLuckyDraw)
		{
			title.text = LM.Text("LABEL_HERO_REWARD", TranslationTable.MCSV);
		}
		else
		{
			// Lucky draws other than FriendPoint and Item leave the title text as it was.
			if (_data.drawType == LuckyDrawType.FriendPoint)
			{
				title.text = LM.Text("LABEL_FRDSUMMON", TranslationTable.MCSV);
			}
			else if (_data.drawType == LuckyDrawType.Item)
			{
				title.text = LM.Text("LABEL_RUNESUMMON", TranslationTable.MCSV);
			}
		}

        // The share dialog sits lower on the W3H4 resolution set; ResetButtonList uses the same
        // split for the button rows.
        if (YPData.resolutionSet == Resolution.W3H4)
        {
            shareDialog.transform.localPosition = GameTools.V3(0, -340, 0);
        }
        else
        {
            shareDialog.transform.localPosition = GameTools.V3(0, -270, 0);
        }
        confirmLabel.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
		detailLabel.text = LM.Text("LABEL_DETAIL", TranslationTable.MCSV);
        continueLabel.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
		shareLabel.text = LM.Text("LABEL_SHARE", TranslationTable.MCSV);

		_Reset();

        // Each slot starts as a card back: its icon is swapped to the rarity sprite from cardAtlas
        // and the element ball, frame and bottom frame stay hidden until the card is flipped.
        // Colliders are off so the slots can't be tapped.
        for (int i = 0; i < _data.rewardCardList.Count; i++)
        {
            CardButtonData cardBtnData = new CardButtonData();
            cardBtnData.card = _data.rewardCardList[i];
            cardBtnData.type = CardButtonType.Monster;
            cardGrids[i].Init(cardBtnData);
            cardGrids[i].elementBall.gameObject.SetActive(false);
            cardGrids[i].frame.gameObject.SetActive(false);
            cardGrids[i].bottomFrame.gameObject.SetActive(false);

			cardGrids[i].monsterIcon.atlas = cardAtlas;
			cardGrids[i].monsterIcon.spriteName = GameUtils.CardRarityChecker(cardBtnData.card.monster.rarity);

            cardGrids[i].gameObject.SetActive(true);
            cardGrids[i].collider.enabled = false;
            grid.Reposition();
        }

		// Reset btn list, hide them first
		ResetButtonList();
		// Lucky draw timing: after 0.5 s the mask starts a 0.75 s fade to 0 with a further 0.3 s
		// delay, ending at 1.55 s, and flipping starts at 1.85 s (1.1 + 0.75). Because of the
		// early return, skipCallBack is only set for plain rewards.
		if (_isLuckyDraw)
		{
			float delayTime = 0.75f;
			GameTools.DoAction(delegate {
				TweenAlpha tween = TweenAlpha.Begin(mask.gameObject, delayTime, 0f);
				tween.delay = 0.3f;
			}, 0.5f);
			GameTools.DoAction(delegate {
				StartCoroutine(_ShowRewardCardAnimation());
			}, 1.1f + delayTime);
			return;
		}
		else
		{
			GameTools.DoAction(delegate {
				StartCoroutine(_ShowRewardCardAnimation());
			}, 0.7f);
		}

        // Reached only on the plain reward path; hands the skip handler to the owner of the dialog
        // data.
        _data.skipCallBack = GameTools.CreateCallback(delegate {
            OnSkipButtonClicked();
        });
    }

    /// <summary>
    /// Loops from _currentMonIndex to rewardCardList.Count inclusive. The pass for index i flips
    /// card i - 1, so the extra pass at i == Count flips the last card and the first pass of a
    /// fresh run (i == 0) only waits. On a new high-star card i the coroutine schedules the
    /// spotlight and stops with _currentMonIndex at i + 1, so the next run begins by flipping card
    /// i.
    /// </summary>
    private IEnumerator _ShowRewardCardAnimation()
    {
		Debug.Log("ShowRewardCard CurrentIndex: " + _currentMonIndex);
		// The mask starts fully transparent black; a spotlight tweens it up to 0.75.
		mask.alpha = 0f;
		mask.color = new Color(0f, 0f, 0f, 0f);

		CardButtonData cardBtnData = new CardButtonData();
		yield return CoroutineReturnHelper.shortWait0020;

        //If _currentMonIndex[0] is already in the list, skip it
        //When rewardCardList show new card -> move old cards alpha to 0 and not animate the reward card (_currentMonIndex >= 1)
        for (int i = _currentMonIndex; i < _data.rewardCardList.Count + 1; i++) // i is the index of .prefab
        {
            // Every branch takes the card at i - 1 except the first pass of a fresh run, which
            // takes card 0; the same cardBtnData object is reused across passes.
            if (i == _data.rewardCardList.Count)
            {
                cardBtnData.card = _data.rewardCardList[(i - 1)];
                cardBtnData.type = CardButtonType.Monster;
            }
            else if (_currentMonIndex > 0)
            {
                cardBtnData.card = _data.rewardCardList[(i - 1)];
                cardBtnData.type = CardButtonType.Monster;
            }
            else
            {
                cardBtnData.card = _data.rewardCardList[i];
                cardBtnData.type = CardButtonType.Monster;
            }

			// Flip step: the slot pops to scale 1.4, then settles at 0.9 after a short wait, and
			// is re-initialised with the real card so its face, frame and bottom frame show.
			if (_currentMonIndex > 0)
			{
				//Transform all old cards back to alpha 1
				cardGrids[i - 1].mainWidget.alpha = 1f;

                cardGrids[i - 1].transform.localScale = Vector3.one;
                _getCardEffectObj = Instantiate(_getCardEffectPrefab);
                _getCardEffectObj.transform.parent = cardGrids[i - 1].transform;
                _getCardEffectObj.transform.localScale = Vector3.one;
				_getCardEffectObj.transform.localPosition = Vector3.zero;

                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.FlipHeroSound);

                cardGrids[i - 1].gameObject.transform.scaleTo(0.20f, GameTools.V3(1.40f));

                yield return CoroutineReturnHelper.shortWait0020;

                cardGrids[i - 1].gameObject.transform.scaleTo(0.20f, GameTools.V3(0.9f));

                cardGrids[i - 1].Init(cardBtnData);
                cardGrids[i - 1].gameObject.SetActive(false);
                cardGrids[i - 1].gameObject.SetActive(true);
                cardGrids[i - 1].frame.gameObject.SetActive(true);
                cardGrids[i - 1].bottomFrame.gameObject.SetActive(true);
                cardGrids[i - 1].collider.enabled = false;
				yield return CoroutineReturnHelper.shortWait0020;
			}
			else
			{
				yield return CoroutineReturnHelper.shortWait0020;
			}


			// Incremented before the new-card check so that a pause leaves it pointing past card
			// i.
			_currentMonIndex++;

			//If NEW CARD
			if (i != _data.rewardCardList.Count &&
				YPData.userData.notCollectedMonsterIds.Contains(_data.rewardCardList[i].monsterId) && _data.rewardCardList[i]._monster.star >= 4)
            {
                //Remove _notCollectedMonsterIds[] for AlbumBook Shaking
                YPData.userData.notCollectedMonsterIds.Remove(_data.rewardCardList[i].monsterId);
				//Monster background
                yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(_data.rewardCardList[i].monsterId, false, true));
				// The monster prefab must be in monsterPrefabDic before _SetupMonster runs in the
				// delayed action below.
				yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(_data.rewardCardList[i].monsterId));

				//Tween mask alpha
				TweenAlpha tweenMask = TweenAlpha.Begin(mask.gameObject, 0.50f, 0.75f);

				yield return CoroutineReturnHelper.shortWait0050;

				yield return CoroutineReturnHelper.shortWait0010;
				_cardEffectObj = Instantiate(_cardEffectPrefab) as GameObject;
				_cardEffectObj.transform.localScale = Vector3.one;
				_cardEffectObj.transform.localPosition = Vector3.zero;

                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.RewardCardChargeSound);

				yield return CoroutineReturnHelper.shortWait0030;
				_cardEffectObj2 = Instantiate(_cardEffectPrefab2) as GameObject;
				_cardEffectObj2.transform.localScale = Vector3.one;
				_cardEffectObj2.transform.localPosition = Vector3.zero;

				yield return CoroutineReturnHelper.shortWait0010;

                //Your New Card Appear next to flipping card
                _newCardEffectObj = Instantiate(_newCardEffectPrefab) as GameObject;
                int totalNumOfWord = (int)_data.rewardCardList[i].monster.rarity;
                _newCardEffectObj.transform.localScale = Vector3.one;
                _newCardEffectObj.transform.localPosition = Vector3.zero;
				_newCardEffectObj.transform.position = _cardEffectObj2.transform.position;
				_newCardEffectObj.transform.positionTo(0.20f, GameTools.V3(0));

                //NEW CARD Effect
                GameTools.DoAction(delegate
				{
					// Spotlight timeline counted from scheduling: monster, attack and sakura
					// particles at 2.2 s, rarity label and its voice at 2.7 s, share dialog via
					// _NewCardAni at 4.5 s. These delegates read card i through the captured loop
					// variable, which holds because this run ends with yield break and never
					// advances i.
					_SetupMonster(_data.rewardCardList[i].monsterId);

					//Sakura Particles
					_sakuraParticleObj = Instantiate(_sakuraParticlePrefab) as GameObject;
					_sakuraParticleObj.transform.parent = _monsterObj.transform;
					_sakuraParticleObj.transform.localScale = Vector3.one;
					_sakuraParticleObj.transform.localPosition = GameTools.V3(0, 20, 0);
					StartCoroutine(_PlayAttackOnce());

				}, 2.2f);

                //Rarity Label
                GameTools.DoAction(delegate
				{
					int rarityLabelID = (int)_data.rewardCardList[i].monster.rarity;
					// The rarity value is used directly as a child index of rarityLabel; the
					// hiding loops expect five children, indices 0 to 4.
					rarityLabel.transform.GetChild(rarityLabelID).gameObject.SetActive(true);

					//Audio
					BaseSingleton<AudioManager>.GetInstance().PlaySfx(_data.rewardCardList[i].monster.rarityWordSoundID);

					UIPanel monUIPanel = rarityLabel.transform.GetChild(rarityLabelID).gameObject.GetComponent<UIPanel>();
					monUIPanel.sortingOrder = 50;

				}, 2.7f);

                //Each cardvalue and Card animation
                GameTools.DoAction(delegate
				{
					_NewCardAni(_data.rewardCardList[i]);
				}, 4.5f);


				yield return CoroutineReturnHelper.shortWait0550;

				// Effect instances are destroyed but the prefabs are kept, since later cards in
				// this list may need them again.
				for (int j = 0; j < 5; j ++)
				{
					rarityLabel.transform.GetChild(j).gameObject.SetActive(false);
				}
				if (_getCardEffectObj != null)
				{
					Destroy(_getCardEffectObj);
				}
                _getCardEffectObj = null;

				if (_newCardEffectObj != null)
				{
					Destroy(_newCardEffectObj);
				}
                _newCardEffectObj = null;


				if (_cardEffectObj != null)
				{
					Destroy(_cardEffectObj);
				}
				_cardEffectObj = null;
				if (_cardEffectObj2 != null)
				{
					Destroy(_cardEffectObj2);
				}
				_cardEffectObj2 = null;
				// Ends this run; _CloseNewCardAni or OnMoveOnButtonClicked starts the next one
				// from _currentMonIndex.
				yield break;

			}
        }
		// Reached only once every card is face up. Plain reward: the grid rises from y -40 (set in
		// _Reset) to 5, and the confirm button fades in and becomes usable only when the fade
		// ends.
		if (!_isLuckyDraw)
		{
			TweenPosition.Begin(grid.gameObject, 0.2f, GameTools.V3(grid.transform.localPosition.x, 5, grid.transform.localPosition.z));
			yield return CoroutineReturnHelper.shortWait0020;
			TweenAlpha tween = TweenAlpha.Begin(confirmBtn.gameObject, 0.25f, 1f);
			EventDelegate.Set(tween.onFinished, delegate
			{
				confirmBtn.enabled = true;
				Debug.Log("Closing New Card Dialog");

				// Final cleanup also drops the prefab references, since no more flips follow.
				if (_getCardEffectObj != null)
				{
					Destroy(_getCardEffectObj);
				}
                _getCardEffectObj = null;
				_getCardEffectPrefab = null;

                if (_newCardEffectObj != null)
                {
                    Destroy(_newCardEffectObj);
                }
                _newCardEffectObj = null;
				_newCardEffectPrefab = null;

                if (_sakuraParticleObj != null)
                {
                    Destroy(_sakuraParticleObj);
                }
                _sakuraParticleObj = null;
                _sakuraParticlePrefab = null;

				if (_cardEffectObj != null)
				{
					Destroy(_cardEffectObj);
				}
				_cardEffectObj = null;
				_cardEffectPrefab = null;
				if (_cardEffectObj2 != null)
				{
					Destroy(_cardEffectObj2);
				}
				_cardEffectObj2 = null;
				_cardEffectPrefab2 = null;
			});
		}
		else
		{
			yield return CoroutineReturnHelper.shortWait0020;

			// Diamond draws use the second button row, whose only text set here is its confirm
			// label; other draw types get the row with summon-again and a currency count.
			if(_data.drawType == LuckyDrawType.Diamond)
			{
				MoveOutButtons2();
			}
			else
				MoveOutButtons();

			// Waits one frame before the Live2D expression and cleanup.
			yield return 1;

			Live2DManager.GetInstance().
				PlayL2DExpression("happy", L2DExpressionColor.Pink);

			if (_getCardEffectObj != null)
			{
				Destroy(_getCardEffectObj);
			}
			_getCardEffectObj = null;
			_getCardEffectPrefab = null;

			if (_newCardEffectObj != null)
			{
				Destroy(_newCardEffectObj);
			}
			_newCardEffectObj = null;
			_newCardEffectPrefab = null;

			if (_sakuraParticleObj != null)
			{
				Destroy(_sakuraParticleObj);
			}
			_sakuraParticleObj = null;
			_sakuraParticlePrefab = null;

			if (_cardEffectObj != null)
			{
				Destroy(_cardEffectObj);
			}
			_cardEffectObj = null;
			_cardEffectPrefab = null;
			if (_cardEffectObj2 != null)
			{
				Destroy(_cardEffectObj2);
			}
			_cardEffectObj2 = null;
			_cardEffectPrefab2 = null;
		}

    }

    /// <summary>
    /// Fills and fades in the share dialog for one new card; all four buttons stay disabled until
    /// the fade (1 s delay, then 0.25 s) ends. The callbacks are bound to this card at that moment,
    /// replacing the previous spotlight's callbacks.
    /// </summary>
    private void _NewCardAni(Card card)
    {
		monsterName.text = LM.Text("MonsterName_" + card.monster.id, TranslationTable.MCSV);
		shareDialogPanel.startingRenderQueue = 2600;
        shareDialogPanel.sortingOrder = 30;
		detailBtn.enabled = false;
		shareBtn.enabled = false;
		continueBtn.enabled = false;
		confirmBtn.enabled = false;
        TweenAlpha tween = TweenAlpha.Begin(shareDialog.gameObject, 0.25f, 1f);
		tween.delay = 1.0f;
		EventDelegate.Set(tween.onFinished, delegate
		{
			detailBtn.enabled = true;
			shareBtn.enabled = true;
            continueBtn.enabled = true;

			// Detail hands off to _ShowCardViewSingle. Its callback re-enables the detail button,
			// turns the shop block, dialog mask collider and blocker back on and returns this
			// dialog to the origin, the reverse of the card view's other callback.
			_detailCb = GameTools.CreateCallback(delegate {
				StartCoroutine(_ShowCardViewSingle(card, false, Vector2.zero, GameTools.CreateCallback(delegate {
					detailBtn.enabled = true;
					MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(true);
					DialogManager.GetInstance().maskCollider.enabled = true;
					DialogManager.GetInstance().BlockerToggle(true);
					gameObject.transform.localPosition = GameTools.V3(0);
				})));
			});


			_continueCb = GameTools.CreateCallback(delegate {
				_CloseNewCardAni();
			});

			_shareCb = GameTools.CreateCallback(delegate {
				ShareManager.GetInstance().ShareCard(card, ShareLocation.FacebookSDK);
			});
		});
    }

    /// <summary>
    /// Fades the share dialog, mask and monster out together over 0.25 s. Only the share dialog's
    /// fade end is hooked: there the monster is destroyed and the flip coroutine restarts from
    /// _currentMonIndex.
    /// </summary>
    private void _CloseNewCardAni()
    {
        Debug.Log("Close New Card Dialog");

        for (int i = 0; i < 5; i++)
        {
            rarityLabel.transform.GetChild(i).gameObject.SetActive(false);
        }
        detailBtn.enabled = false;
        shareBtn.enabled = false;
        continueBtn.enabled = false;
        TweenAlpha tweenShareDialog = TweenAlpha.Begin(shareDialog.gameObject, 0.25f, 0f);
		TweenAlpha tweenMask = TweenAlpha.Begin(mask.gameObject, 0.25f, 0f);
		// _TweenAlpha works on _meshRenderer, which _SetupMonster assigned for this card.
		StartCoroutine(_TweenAlpha(0.25f));

        tweenShareDialog.delay = 0f;
        EventDelegate.Set(tweenShareDialog.onFinished, delegate
        {
            Debug.Log("Closing New Card Dialog");
            for (int i = 0; i < 5; i++)
            {
                rarityLabel.transform.GetChild(i).gameObject.SetActive(false);
            }
            if (_monsterObj != null)
            {
                Destroy(_monsterObj);
            }
            StartCoroutine(_ShowRewardCardAnimation());
        });
    }

    /// <summary>
    /// Instantiates the prefab preloaded into monsterPrefabDic under the share dialog and scales it
    /// by its cardViewScaling. It makes the skeleton visible on the UI layer with sorting order 25
    /// and restarts it on idle_A. The _meshRenderer and _sklAnimation it stores are what
    /// _PlayAttackOnce and _TweenAlpha use.
    /// </summary>
    private void _SetupMonster(int monsterID)
    {
        _monsterObj = GameTools.AddChildRect(shareDialog.gameObject, ResourcesManager.GetInstance().monsterPrefabDic[monsterID], true);
        MonsterPrefabData monPrefabData = _monsterObj.GetComponent<MonsterPrefabData>();
		float scale = monPrefabData.cardViewScaling;

        // Monster 148 is offset 360 to the right; every other monster is centred.
        if (monsterID == 148)
        {
            monPrefabData.transform.localPosition = GameTools.V3(360, 0, 0);
        }
        else
        {
            monPrefabData.transform.localPosition = GameTools.V3(0, 0, 0);
        }

        monPrefabData.transform.localScale = GameTools.V3(scale);

        _meshRenderer = monPrefabData.skeletonAnimation.GetComponent<MeshRenderer>();
		// _Alpha starts at 1; _TweenAlpha drives it to 0 when the spotlight closes.
		_meshRenderer.material.SetFloat("_Alpha", 1);
        _meshRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
        _meshRenderer.sortingLayerName = "Default";
        _meshRenderer.sortingOrder = 25;
        _sklAnimation = monPrefabData.skeletonAnimation;
        _sklAnimation.transform.localScale = Vector3.one;
        _sklAnimation.transform.localPosition = Vector3.zero;
        _sklAnimation.timeScale = 1f;
        _sklAnimation.AnimationName = "idle_A";
        _sklAnimation.Reset();
    }

    /// <summary>
    /// Plays attack once on track 0, then queues idle_A looping with no delay, and holds the flag
    /// for the attack's duration. A skeleton without an attack animation clears the flag at once
    /// and keeps idling.
    /// </summary>
    private IEnumerator _PlayAttackOnce()
    {
        if (!_isPlayingAttackAnimation)
        {
            _isPlayingAttackAnimation = true;

            var attackAnim = _sklAnimation.skeleton.Data.FindAnimation("attack");
            if (attackAnim != null)
            {
                _sklAnimation.state.SetAnimation(0, attackAnim, false);
                _sklAnimation.state.AddAnimation(0, "idle_A", true, 0f);
                yield return new WaitForSeconds(attackAnim.Duration);
            }

            _isPlayingAttackAnimation = false;
        }
    }

    /// <summary>
    /// Each frame sets _Alpha to GameMaths.EaseOutSine(1, 0, progress) and advances progress by
    /// deltaTime / duration; duration 0.25 at 60 fps takes about 15 frames. The last value set
    /// inside the loop is for progress below 1, so _Alpha is forced to 0 afterwards.
    /// </summary>
    private IEnumerator _TweenAlpha(float duration)
    {
        float _progress = 0f;
        while (_progress < 1)
        {
            float _diff = GameMaths.EaseOutSine(1.0f, 0, _progress);
            _meshRenderer.material.SetFloat("_Alpha", _diff);

            yield return 1;
            _progress += Time.deltaTime / duration;
        }
        _meshRenderer.material.SetFloat("_Alpha", 0);
    }

	/// <summary>
	/// Puts the grid back at y -40, rewinds the flip index, hides and disables confirm and hides
	/// every slot; Init then shows only the slots it fills.
	/// </summary>
	private void _Reset()
	{
        grid.transform.localPosition = GameTools.V3(0f, -40f, 0f);


		_currentMonIndex = 0;
		confirmSprite.alpha = 0;
		confirmBtn.enabled = false;
		for (int i = 0; i < cardGrids.Length; i++)
		{
			cardGrids[i].monsterIcon.atlas = cardAtlas;
			cardGrids[i].gameObject.SetActive(false);
		}
	}



	/// <summary>
	/// Makes sure a battle scene is loaded and registered before opening the card view: 900 for
	/// monsters in kingBossIDList, 901 otherwise. CardView gets cb plus a second callback that
	/// hides the shop block, moves this dialog to GameTools.V3(2000f) and turns off the dialog mask
	/// collider and blocker.
	/// </summary>
	private IEnumerator _ShowCardViewSingle(
       Card card,
       bool isLongPress,
       Vector3 origin,
       SimpleCallback cb = null)
    {
		// only loaded MonsterPrefab
		// ready to go
        if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(card.monsterId))
        {
            yield return StartCoroutine(ResourcesManager.GetInstance().
                                        MakeSureBattleSceneIsReady(900));
            yield return StartCoroutine(ResourcesManager.GetInstance().
                                        LoadBattleSceneToDic(900));
        }
        else
        {
            yield return StartCoroutine(ResourcesManager.GetInstance().
                                        MakeSureBattleSceneIsReady(901));
            yield return StartCoroutine(ResourcesManager.GetInstance().
                                        LoadBattleSceneToDic(901));
        }


		MenuSceneSingleton<CardView>.GetInstance().Init(card, isLongPress, origin, cb, false, GameTools.CreateCallback(delegate {
			MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
			gameObject.transform.localPosition = GameTools.V3(2000f);
			DialogManager.GetInstance().maskCollider.enabled = false;
			DialogManager.GetInstance().BlockerToggle(false);
		}));
        yield return 1;
    }

	/// <summary>
	/// Disables itself first so a second tap does nothing more. The confirm callback runs once and
	/// _data is then nulled; with no callback _data is kept.
	/// </summary>
	public void OnConfirmButtonClicked()
	{
		confirmBtn.enabled = false;
		DialogManager.GetInstance().CloseDialog();

		if (Live2DManager.GetInstance() != null)
		{
			Live2DManager.GetInstance().
				PlayL2DExpression("happy", L2DExpressionColor.Pink);
		}

		if (_data != null)
		{
			if (_data.confirmCallback != null)
			{
				_data.confirmCallback.SendCallback();
				_data = null;
			}
		}
	}

	/// <summary>
	/// Restarts the flip coroutine from _currentMonIndex; a run already in progress is not stopped.
	/// </summary>
	public void OnMoveOnButtonClicked()
	{
		StartCoroutine(_ShowRewardCardAnimation());
	}

    /// <summary>
    /// Before the first spotlight these callbacks are null and the three handlers do nothing. Each
    /// handler disables its button after firing; _NewCardAni re-enables them for the next card.
    /// </summary>
    public void OnDetailButtonClicked()
    {
        if (_detailCb != null)
        {
		   // The dialog mask collider goes off before the card view opens; the detail callback
		   // turns it back on.
		   DialogManager.GetInstance().maskCollider.enabled = false;
           _detailCb.SendCallback();
           detailBtn.enabled = false;
        }
    }

    public void OnContinueButtonClicked()
    {
        if (_continueCb != null)
        {
            _continueCb.SendCallback();
            continueBtn.enabled = false;
        }
    }


	public void OnShareButtonClicked()
    {
        if (_shareCb != null)
        {
            _shareCb.SendCallback();
            shareBtn.enabled = false;
        }
    }


	//New UI
	public void ResetButtonList()
	{
		// Parks both button rows at x 1500 at the height for the current resolution;
		// MoveOutButtons and MoveOutButtons2 slide a row to x 320, keeping that height.
		if (YPData.resolutionSet == Resolution.W3H4)
		{
			buttonListHolder.transform.localPosition = GameTools.V3(1500f, -340f, 0f);
			buttonListHolder2.transform.localPosition = GameTools.V3(1500f, -340f, 0f);
		}
		else
		{
			buttonListHolder.transform.localPosition = GameTools.V3(1500f, -408f, 0f);
			buttonListHolder2.transform.localPosition = GameTools.V3(1500f, -408f, 0f);
		}
	}

	public void MoveOutButtons()
	{
		confirmL.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
		summonAgainBtnL.text = LM.Text("LABEL_SUMMON_AGAIN", TranslationTable.MCSV);

		// Friend summons show the user's friend points. Other draw types take the label and count
		// from item id currentSummonData.typeValue, showing 0 when the user holds no such item.
		if (_data.drawType == LuckyDrawType.FriendPoint)
		{
			frdPointLabel.text = LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV);
			frdPoint.text = YPData.userData.friendPoint.ToString();
		}
		else
		{
			frdPointLabel.text = LM.Text("LABEL_ITEM_" + MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeValue, TranslationTable.MCSV);
			if (YPData.userData.itemData.GetUserItemFromId(MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeValue) == null)
			{
				frdPoint.text = "0";
			}
			else
			{
				frdPoint.text = YPData.userData.itemData.GetUserItemFromId(MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeValue).count.ToString();
			}
		}

		TweenPosition tweenPos = TweenPosition.Begin(buttonListHolder, 0.25f, GameTools.V3(320f, buttonListHolder.transform.localPosition.y, 0f));
		MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
	}

	public void MoveOutButtons2()
	{
		confirmL2.text = LM.Text("LABEL_OK", TranslationTable.MCSV);

		TweenPosition tweenPos = TweenPosition.Begin(buttonListHolder2, 0.25f, GameTools.V3(320f, buttonListHolder2.transform.localPosition.y, 0f));
		MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
	}

	/// <summary>
	/// Closes this dialog and, unless _data is already null, opens the confirm dialog for the same
	/// summon in currentSummonData. Friend-point summons get the friend version; every other draw
	/// type gets the item version, which also passes typeValue. Nulling _data afterwards means a
	/// second call only closes the dialog.
	/// </summary>
	public void DrawAgainButton()
	{
		DialogManager.GetInstance().CloseDialog();
		if (_data == null)
			return;
		if (_data.drawType == LuckyDrawType.FriendPoint)
		{
			DialogManager.GetInstance().ConfirmFriendDrawCardDialog(MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.id, 
			                                                        MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.drawGroup, 
			                                                        MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeCount,
			                                                        GameTools.CreateCallback(delegate {
																		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuController.MiddleBackgroundType.GetCard);
			}));
		}
		else
		{
			DialogManager.GetInstance().ConfirmItemDrawCardDialog(MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.id, 
			                                                        MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.drawGroup, 
			                                                        MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeValue, 
			                                                      	MenuSceneSingleton<ShopController>.GetInstance().currentSummonData.typeCount,
			                                                        GameTools.CreateCallback(delegate {
																		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuController.MiddleBackgroundType.GetCard);
			}));
		}
		_data = null;
	}

	public void BackPage()
	{
		DialogManager.GetInstance().CloseDialog();
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuController.MiddleBackgroundType.GetCard);
	}

	/// <summary>
	/// Stops all coroutines on this component (flip loop, attack, monster fade, card view loading),
	/// flips every unflipped card in one frame and shows the final buttons.
	/// </summary>
	public void OnSkipButtonClicked()
	{
		if(_isSkipping)return;

		_isSkipping = true;
		Debug.Log("SKIPPING PRESSED");

		StopAllCoroutines();

		CardButtonData cardBtnData = new CardButtonData();

		// _currentMonIndex is one past the last flipped card, so the first unflipped card is at
		// _currentMonIndex - 1: after cards 0 and 1 are flipped it holds 3 and the loop starts at
		// 2. Math.Max covers a skip before the first pass, when it is 0. No spotlight plays for
		// new cards here.
		for (int i = Math.Max(_currentMonIndex - 1, 0); i < _data.rewardCardList.Count; i ++)
        {
            cardBtnData.card = _data.rewardCardList[i];
            cardBtnData.type = CardButtonType.Monster;

			if (cardBtnData.card != null)
            {
                cardGrids[i].mainWidget.alpha = 1f;
                cardGrids[i].transform.localScale = Vector3.one;
                _getCardEffectObj = Instantiate(_getCardEffectPrefab);
                _getCardEffectObj.transform.parent = cardGrids[i].transform;
                _getCardEffectObj.transform.localScale = Vector3.one;
                _getCardEffectObj.transform.localPosition = Vector3.zero;

                cardGrids[i].gameObject.transform.scaleTo(0.20f, GameTools.V3(1.40f));
                cardGrids[i].gameObject.transform.scaleTo(0.20f, GameTools.V3(0.9f));

                cardGrids[i].Init(cardBtnData);
                cardGrids[i].gameObject.SetActive(false);
                cardGrids[i].gameObject.SetActive(true);
                cardGrids[i].frame.gameObject.SetActive(true);
                cardGrids[i].bottomFrame.gameObject.SetActive(true);
                cardGrids[i].collider.enabled = false;
            }

			_currentMonIndex++;

        }

        // One flip sound for the whole batch.
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.FlipHeroSound);

		// Unlike the coroutine path, confirm is enabled straight away rather than when its fade
		// ends.
		if (!_isLuckyDraw)
		{
			TweenPosition.Begin(grid.gameObject, 0.2f, GameTools.V3(grid.transform.localPosition.x, 5, grid.transform.localPosition.z));
			TweenAlpha.Begin(confirmBtn.gameObject, 0.25f, 1f);
			confirmBtn.enabled = true;
		}
		else if (_data.drawType == LuckyDrawType.Diamond)
			MoveOutButtons2();
		else
			MoveOutButtons();
        // Same final cleanup as the end of _ShowRewardCardAnimation, dropping both instances and
        // prefabs.
        if (_getCardEffectObj != null)
        {
            Destroy(_getCardEffectObj);
        }
        _getCardEffectObj = null;
        _getCardEffectPrefab = null;

        if (_newCardEffectObj != null)
        {
            Destroy(_newCardEffectObj);
        }
        _newCardEffectObj = null;
        _newCardEffectPrefab = null;

        if (_sakuraParticleObj != null)
        {
            Destroy(_sakuraParticleObj);
        }
		_sakuraParticleObj = null;
		_sakuraParticlePrefab = null;

		if (_cardEffectObj != null)
		{
			Destroy(_cardEffectObj);
		}
		_cardEffectObj = null;
		_cardEffectPrefab = null;
		if (_cardEffectObj2 != null)
		{
			Destroy(_cardEffectObj2);
		}
		_cardEffectObj2 = null;
		_cardEffectPrefab2 = null;
	}
}
