/*
 * Shows one monster card full screen over the menu: a 3D Spine monster standing on a battle-scene
 * backdrop that tilts with the device accelerometer, plus NGUI labels for stats, stars, skills and
 * owned count. Init fills the labels from the card, and OpenCardView then runs a coroutine that
 * fades a mask in, loads the backdrop scene and the monster prefab, and fades the mask out;
 * CloseCardView reverses this and hands control back through a stored close callback. Two longer
 * coroutine sequences reuse the same objects: an evolution sequence in which material monsters
 * give way to the evolved one, and a card-draw reveal with particles and rarity effects. Shared
 * flags such as isShowing, _is3DMoving, isEvolAnimation and isDrawCard decide which steps run. The
 * fields _battlePos and _battleScale carry a skeleton's original placement from the loaders to the
 * hit-point maths in the animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Spine;

/// <summary>
/// Scene-wide singleton; Awake registers the first instance, so other code reaches the view through
/// MenuSceneSingleton&lt;CardView&gt;.GetInstance().
/// </summary>
public class CardView : MenuSceneSingleton<CardView>
{
    public const Single DoubleClickInterval = 0.2f;

    public const Single BookmarkMoveOutTime = 2f;

    /// <summary>
    /// Frame counter raised by one in every Update. CloseCardView acts only when it is at least 100
    /// and resets it to 0 when a close starts, so further close requests within the next 100 frames
    /// are ignored. The open-finished handler sets it back to 100, so a freshly opened view can be
    /// closed at once.
    /// </summary>
    private Int32 _closeButDelay = 100;

    public Boolean _isShowing = false;

    public UIRoot mainUIRoot = null;

    /// <summary>
    /// True from the start of the opening coroutine until the mask fade-out of
    /// _OpenCardViewCompleted finishes; CloseCardView also sets it at the start of a close.
    /// </summary>
    public Boolean isCardOpening = false;

    /// <summary>
    /// True while the evolution sequence runs. It makes OnCloseButtonClicked return early, makes
    /// _LoadCompleted park the new monster far off-screen, and stops _OpenCardViewCompleted from
    /// setting up QACardView, because _StartEvolAnimation does that itself at the end.
    /// </summary>
    public Boolean isEvolAnimation = false;

    public GameObject content = null;

    public GameObject menuParent = null;

    public UIButton closeButton = null;

    public UIButton cardInfoButton = null;

    public UISprite mask = null;

    public TweenAlpha maskAlpha = null;

    public UIPanel frontPanel = null;

    public UIPanel evolPanel = null;

    public UIWidget topMenu = null;

    public UISprite element = null;

    public UISprite elementFrame = null;

    public UISprite raceFrame = null;

    public UILabel monsterID = null;

    public UISprite race = null;

    public UILabel cardName = null;

    public GameObject l2dHolder = null;

    public UIPanel l2dPanel = null;

    public UILabel ownAmountLabel = null;

    // bottom

    public UILabel hpValue = null;

    /// <summary>
    /// The atk value.
    /// </summary>
    public UILabel attackValue = null;

    /// <summary>
    /// The RCV value.
    /// </summary>
    public UILabel recoveryValue = null;

    public UILabel lblHpAp = null;

    public UILabel lblAtkAp = null;

    public UILabel lblRecAp = null;

    public UITable levelTable = null;

    public UILabel currentLevel = null;

    public UILabel maxLevel = null;

    public UIGrid starsGrid = null;

    public List<UISprite> rarity_list = null;

    public UILabel cost = null;

    public UILabel costValue = null;

    public UIButton playAttackButton = null;

    public UILabel raceType = null;

    // New active skill display

    public UISprite expFrame = null;

    public UISprite expBar = null;

    public UISprite expBarFull = null;

    public UILabel expValue = null;

    // Eliminate Skill

    public UIPanel skillDisplayDialog = null;

    public UILabel dialogTitle = null;

    public UILabel dialogContent1 = null;

    public UILabel dialogContent2 = null;

    public UILabel dialogContent3 = null;

    public UILabel skillDesBronze = null;

    public UILabel skillDesSilver = null;

    public UILabel skillDesGold = null;

    /// <summary>
    /// Cumulative active-skill experience needed to reach each level, filled in Start.
    /// _SetupBottomMenu reads the entries for level-1 and level, so every level shown with a
    /// progress bar must have both keys.
    /// </summary>
    public Dictionary<Int32, Int32> activeSkillLvUpTable = new Dictionary<Int32, Int32>();

    /// <summary>
    /// Busy flag for the panel fades. OpenEliminateDialog and CloseEliminateDialog refuse to start
    /// while it is set, and the completion of the share-dialog fade-in also clears it.
    /// </summary>
    private Boolean _isPlayingAnimationDialog = false;

    // Use for share facebook after a new monster card open
    public UIPanel shareDialog = null;

    /// <summary>
    /// Times how long opening takes. It is started in OpenCardView, logged and stopped in
    /// _OpenCardViewCompleted, and reset and restarted by CloseCardView.
    /// </summary>
    private Stopwatch _watch = new Stopwatch();

    public UILabel monsterName = null;

    public UILabel continueL = null;

    public UILabel shareL = null;

    public UILabel activeSkillName = null;

    public UILabel activeSkillCD = null;

    public UILabel activeSkillCDWord = null;

    public UILabel activeSkillLv = null;

    public UILabel activeSkillDesLabel = null;

    public UISprite activeSprite = null;

    public UISprite[] activeSkillChangeIcons = null;

    public UIButton changeSkillButton = null;

    public UILabel eliminateSkillName = null;

    public UILabel eliminateSkillDesLabel = null;

    public UILabel eliminateSkillLevel = null;

    public UISprite[] eliminateSkillLvBlocks = null;

    public UISprite eliSprite = null;

    public UILabel leaderSkillName = null;

    public UILabel leaderSkillDesLabel = null;

    public UISprite leaderSprite = null;

    public TweenPosition statsTweenPosition = null;

    public TweenPosition activeTweenPosition = null;

    public TweenPosition eliminateTweenPosition = null;

    public TweenPosition leaderTweenPosition = null;

    public TweenAlpha activeTweenAlpha = null;

    public TweenAlpha eliminateTweenAlpha = null;

    public TweenAlpha leaderTweenAlpha = null;

    public TweenPosition decoTweenPosition = null;

    public MHPlaySound playSound = null;

    public Transform loadingDialog = null;

    public UILabel progressLabel = null;

    public UILabel progressDetailLabel = null;

    /// <summary>
    /// Set true once a monster object exists or is being loaded, and cleared by
    /// CleanUpForFalseInit, by the cleanup branch of _CloseCardViewCompleted, and at the start of
    /// AddMonster.
    /// </summary>
    public Boolean isMonsterCreated = false;

    /// <summary>
    /// Set from Init. While true, Init does not open the view itself, the close button stays
    /// disabled after the open fade, LoadBattleScene skips the platform and layer setup, and
    /// QACardView is not set up on open. _DrawCardAnimation clears it at the very end.
    /// </summary>
    public Boolean isDrawCard = false;

    public GameObject goMonsterHolder = null;

    public GameObject goMonsterObj
    {
        get
        {
            return this._goMonsterObj;
        }

        set
        {
            this._goMonsterObj = value;
        }
    }

    public GameObject goEvolMonsterObj
    {
        get
        {
            return this._goEvolMonsterObj;
        }

        set
        {
            this._goEvolMonsterObj = value;
        }
    }

    /// <summary>
    /// The shadow char obj
    /// </summary>
    public MeshRenderer char_shadow = null;

    public GameObject _goMonsterObj = null;

    public GameObject _goEvolMonsterObj = null;

    private GameObject _monsEffect = null;

    public UISprite glow = null;

    public GameObject goCommonParticle = null;

    public GameObject goRarityParticle = null;

    public GameObject drawCardMask = null;

    public GameObject drawCardTopMask = null;

    public GameObject drawCardBotMask = null;

    public Shader specialShader = null;

    /// <summary>
    /// Local position the monster skeleton had inside its prefab, recorded by AddEvolMonster and
    /// _LoadCompleted just before they move the skeleton to the origin. Both loaders write this
    /// field, so the evolution code reads whichever value was stored last.
    /// </summary>
    private Vector3 _battlePos = Vector3.zero;

    /// <summary>
    /// The skeleton's original x scale, recorded next to _battlePos and used as the divisor when
    /// the hit point is re-expressed. It stays 0 until a loader has run.
    /// </summary>
    private Single _battleScale = 0f;

    private Vector3 _battlePos2 = Vector3.zero;

    private Single _battleScale2 = 0f;

    public GameObject scene901 = null;

    public Transform platform = null;

    public Boolean isPlayingAni = false;

    public Animator cardAnimation = null;

    public GameObject goBlastEffect = null;

    public GameObject goEvolBackGlow = null;

    public GameObject goEvolTimeMagic = null;

    public GameObject goEvolFlash01 = null;

    public GameObject goEvolFlash02 = null;

    public GameObject goEvolLight01 = null;

    public GameObject goEvolLight02 = null;

    public GameObject goRarityObj = null;

    /// <summary>
    /// Five card slots for the evolution materials, indexed 0 to 4 by _StartEvolAnimation; slots
    /// beyond the number of materials are hidden.
    /// </summary>
    public LightCardButton[] materialCardArr = null;

    /// <summary>
    /// Parent objects for the material monster models, indexed like the sorted material list.
    /// </summary>
    public GameObject[] materialSpinArr = null;

    /// <summary>
    /// Material monster models, given five slots in Start and filled from index 0 by
    /// AddMaterialMonster. The destroy loop in _StartEvolAnimation stops at the first empty slot,
    /// so the slots are expected to be filled without gaps.
    /// </summary>
    public GameObject[] goMaterialObj = null;

    public UISprite evolMask = null;

    public Shader monsterShader = null;

    public Camera camera3D = null;

    public GameObject cardview3DRotationHolder = null;

    public UIPanel uiPanel1 = null;

    public UISprite worldMapBg = null;

    /// <summary>
    /// Card currently displayed. Init and PlayEvolAnimation set it, and every setup, skill and
    /// animation method reads it.
    /// </summary>
    private Card _card = null;

    /// <summary>
    /// List passed to InitWithCardList; the close fade clears and releases it.
    /// </summary>
    private List<Card> _cardList = null;

    private Vector3 _origin = Vector3.zero;

    private Boolean _isLongPress = false;

    /// <summary>
    /// Position in _cardList given to InitWithCardList, -1 until one is given.
    /// </summary>
    private Int32 _currentCardIndex = -1;

    /// <summary>
    /// Skeleton of the loaded monster, taken from its prefab data in _LoadCompleted. It is used for
    /// the attack animation, for pausing on close and resuming on open, and by the draw-card
    /// reveal.
    /// </summary>
    private SkeletonAnimation _sklAnimation = null;

    private MeshRenderer _monsterMeshRender = null;

    /// <summary>
    /// Guard that stops _PlayAttackOnce from starting a second attack while one is playing.
    /// </summary>
    private Boolean _isPlayingAttackAnimation = false;

    /// <summary>
    /// True once the opening fade-out has finished, false during opening and after closing.
    /// </summary>
    private Boolean _isCardOpened = false;

    private Boolean _isCardInfoOpened = false;

    /// <summary>
    /// True while the info panel tweens run; _ToggleCardInfo ignores taps during this time.
    /// </summary>
    private Boolean _isCardInfoTweening = false;

    /// <summary>
    /// While true, Update leaves the rotation holder alone, so the shakes and tweens of the
    /// evolution and draw sequences have sole control of it.
    /// </summary>
    private Boolean _is3DMoving = false;

    /// <summary>
    /// Set when the opening mask has faded fully to black; _StartOpenCardTween waits for it before
    /// it fades the mask back out.
    /// </summary>
    private Boolean _isCompleteDark = false;

    /// <summary>
    /// Which active skill the info panel shows; it is reset to the first skill on every setup and
    /// whenever the info panel closes.
    /// </summary>
    private CardViewActiveSkillIndex _skillIndex = CardViewActiveSkillIndex.FirstSkill;

    /// <summary>
    /// Invoked once when closing completes (or at set points in the evolution and draw sequences)
    /// and then cleared.
    /// </summary>
    private SimpleCallback _closeCallback = null;

    /// <summary>
    /// Invoked once after the opening mask has gone dark and the view has started fading in, then
    /// cleared.
    /// </summary>
    private SimpleCallback _openingCallback = null;

    public GameObject SceneHolder = null;

    public GameObject commonSceneHolder = null;

    /// <summary>
    /// Backdrop scene instance, exposed through commonScene; it is reused while it exists and
    /// destroyed only on the cleanup paths.
    /// </summary>
    private GameObject _currentScene = null;

    /// <summary>
    /// Target rotation angles written by Update; initialX and initialY hold the accelerometer
    /// reading taken when the view opened, so tilt is measured from the pose the device had at that
    /// moment.
    /// </summary>
    private Single angleX = 0f;

    private Single angleY = 0f;

    private Single initialX = 0f;

    private Single initialY = 0f;

    public Int32 id
    {
        get
        {
            // Returns 0 when no card has been set yet.
            return ((this._card == null) ? 0 : this._card.monsterId);
        }
    }

    public Boolean isShowing
    {
        get
        {
            return this._isShowing;
        }

        set
        {
            this._isShowing = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is card info opened.
    /// </summary>
    /// <value><c>true</c> if this instance is card info opened; otherwise, <c>false</c>.</value>
    public Boolean isCardInfoOpened
    {
        get
        {
            return this._isCardInfoOpened;
        }
    }

    public GameObject commonScene
    {
        get
        {
            return this._currentScene;
        }
        set
        {
            this._currentScene = value;
        }
    }

    private void Awake()
    {
        // Only the first instance registers itself; a later duplicate leaves the existing one in
        // place.
        if (MenuSceneSingleton<CardView>._instance == null)
        {
            MenuSceneSingleton<CardView>._instance = this;
        }
    }

    private void Start()
    {
        // Five slots, the same maximum number of evolution materials that the loops elsewhere
        // allow.
        this.goMaterialObj = new GameObject[5];
        // Moves the evolution effect objects to layer 0 before anything can show them.
        this.ChangeEvolEffectsLayer();
        // Shader applied to the monster during the draw reveal and by EnsureMonsterTexture.
        this.specialShader = Shader.Find("Custom/Monster/MonsterWithAlpha3ForUpgrade");
        // Values are cumulative totals: reaching level 3 needs 6 experience in all, which is 3
        // more than level 2. Levels 14 and 15 share the total 71.
        this.activeSkillLvUpTable.Add(1, 1);
        this.activeSkillLvUpTable.Add(2, 3);
        this.activeSkillLvUpTable.Add(3, 6);
        this.activeSkillLvUpTable.Add(4, 10);
        this.activeSkillLvUpTable.Add(5, 14);
        this.activeSkillLvUpTable.Add(6, 19);
        this.activeSkillLvUpTable.Add(7, 24);
        this.activeSkillLvUpTable.Add(8, 30);
        this.activeSkillLvUpTable.Add(9, 36);
        this.activeSkillLvUpTable.Add(10, 42);
        this.activeSkillLvUpTable.Add(11, 49);
        this.activeSkillLvUpTable.Add(12, 56);
        this.activeSkillLvUpTable.Add(13, 63);
        this.activeSkillLvUpTable.Add(14, 71);
        this.activeSkillLvUpTable.Add(15, 71);
    }

    private void ChangeEvolEffectsLayer()
    {
        // Each of these seven effect roots is recursively put on layer 0 together with all of its
        // children.
        this.ChangeChildLayer(this.goBlastEffect.transform, 0);
        this.ChangeChildLayer(this.goEvolBackGlow.transform, 0);
        this.ChangeChildLayer(this.goEvolTimeMagic.transform, 0);
        this.ChangeChildLayer(this.goEvolFlash01.transform, 0);
        this.ChangeChildLayer(this.goEvolFlash02.transform, 0);
        this.ChangeChildLayer(this.goEvolLight01.transform, 0);
        this.ChangeChildLayer(this.goEvolLight02.transform, 0);
    }

    /// <summary>
    /// Depth first: sets the layer on t, then on every descendant through recursion.
    /// </summary>
    private void ChangeChildLayer(Transform t, Int32 index)
    {
        t.gameObject.layer = index;
        for (Int32 i = 0; i < t.childCount; i++)
        {
            this.ChangeChildLayer(t.GetChild(i), index);
        }
    }

    private void Update()
    {
        // Counts frames for the close-request throttle.
        this._closeButDelay++;
        // During scripted motion (evolution, draw reveal) the holder is left to those tweens.
        if (!this._is3DMoving)
        {
            // Yaw target is the sideways tilt measured from the baseline, multiplied by 7 degrees,
            // reached by LerpAngle at a rate of 4 times deltaTime per frame. Example: baseline 0
            // and acceleration.x of -0.5 give a target of 0.5 × 7 = 3.5 degrees.
            if (-Input.acceleration.x - this.initialY >= 0f || -Input.acceleration.x - this.initialY <= 1f)
            {
                this.angleY = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.y, (-Input.acceleration.x - this.initialY) * 7f, Time.deltaTime * 4f);
            }
            else if (-Input.acceleration.x - this.initialY > 1f)
            {
                this.angleY = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.y, (-Input.acceleration.x - this.initialY - 1f) * 7f, Time.deltaTime * 4f);
            }
            else if (-Input.acceleration.x - this.initialY < 0f)
            {
                this.angleY = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.y, (-Input.acceleration.x - this.initialY + 1f) * 7f, Time.deltaTime * 4f);
            }
            // Pitch target is the forward tilt from the baseline times 5, plus 7 degrees of
            // resting lean, approached at 2.75 times deltaTime. A step whose result would be 10.5
            // degrees or more is dropped and angleX keeps its previous value. Example: a delta of
            // 0.2 aims at 8 degrees.
            if (Input.acceleration.y - this.initialX >= 0f || Input.acceleration.y - this.initialX <= 1f)
            {
                if (Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.x, (Input.acceleration.y - this.initialX) * 5f + 7f, Time.deltaTime * 2.75f) < 10.5f)
                {
                    this.angleX = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.x, (Input.acceleration.y - this.initialX) * 5f + 7f, Time.deltaTime * 2.75f);
                }
            }
            else if (Input.acceleration.y - this.initialX > 1f)
            {
                this.angleX = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.x, (Input.acceleration.y - this.initialX - 1f) * 5f + 7f, Time.deltaTime * 2.75f);
            }
            else if (Input.acceleration.y - this.initialX < 0f)
            {
                this.angleX = Mathf.LerpAngle(this.cardview3DRotationHolder.transform.localEulerAngles.x, (Input.acceleration.y - this.initialX + 1f) * 5f + 7f, Time.deltaTime * 2.75f);
            }
            // Writes world (not local) Euler angles each frame, with roll always 0.
            this.cardview3DRotationHolder.transform.eulerAngles = GameTools.V3(this.angleX, this.angleY, 0f);
        }
    }

    /// <summary>
    /// Inits the with card list.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="index">Index.</param>
    /// <param name="isLongPress">If set to <c>true</c> is long press.</param>
    /// <param name="origin">Origin.</param>
    /// <param name="closeCallback">Close callback.</param>
    public void InitWithCardList(List<Card> list, Int32 index, Boolean isLongPress, Vector3 origin = default(Vector3), SimpleCallback closeCallback = null, SimpleCallback openingCallback = null)
    {
        // Keeps the list and the index, then shows the indexed card through Init as a normal,
        // non-draw card. The index must be valid for the list, since it is read at once.
        this._cardList = list;
        this._currentCardIndex = index;
        UnityEngine.Debug.Log("CardView: list [index] cardId == " + list[index].cardId);
        this.Init(list[index], isLongPress, origin, closeCallback, false, openingCallback);
    }

    /// <summary>
    /// Inits the specified card.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="isLongPress">If set to <c>true</c> is long press.</param>
    /// <param name="origin">Origin.</param>
    /// <param name="closeCallback">Close callback.</param>
    public void Init(Card card, Boolean isLongPress, Vector3 origin = default(Vector3), SimpleCallback closeCallback = null, Boolean _isDrawCard = false, SimpleCallback openingCallback = null)
    {
        // Ignored while the view is already showing, so a second Init cannot replace the card
        // during display.
        if (!this.isShowing)
        {
            this.isShowing = false;

            this._isCardOpened = false;

            this._isPlayingAttackAnimation = false;

            this._card = card;

            this._origin = origin;

            this.isDrawCard = _isDrawCard;

            this._isLongPress = isLongPress;

            this._closeCallback = closeCallback;

            this._openingCallback = openingCallback;

            // Content stays hidden until the opening mask is fully dark.
            this.content.SetActive(false);

            this.frontPanel.gameObject.SetActive(true);

            // Labels are filled before loading, so they are ready when content becomes visible.
            this._SetupStatusBar();

            this._SetupTopMenu();

            this._SetupBottomMenu();

            // Opens the view at once unless this is a long press or a draw, in which case another
            // call has to start the showing.
            this._LoadMonster();
        }
    }

    /// <summary>
    /// Reassigns the shaders of a scene and its children
    /// </summary>
    /// <param name="a"></param>
    private void _FixSceneShader(GameObject a)
    {
        // Walks the object tree and sets each MeshRenderer's shared material to the shader
        // Shader.Find returns for the same shader name. Because the material is shared, the change
        // affects every renderer that uses it.
        MeshRenderer mr = a.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.sharedMaterial.shader = Shader.Find(mr.sharedMaterial.shader.name);
        }
        for (Int32 i = 0; i < a.transform.childCount; i++)
        {
            this._FixSceneShader(a.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Starts the play evol animation.
    /// </summary>
    /// <returns>The play evol animation.</returns>
    /// <param name="be4MID">Monster id before evolution.</param>
    /// <param name="card">Card.</param>
    public IEnumerator StartPlayEvolAnimation(Int32 be4MID, Card card, Boolean isMultipleEvol)
    {
        // moveViewBlock stays active for the whole sequence and is released inside
        // _StartEvolAnimation, either early when no close callback is set or right after the
        // callback runs.
        MenuSceneSingleton<MenuController>.GetInstance().moveViewBlock.gameObject.SetActive(true);
        // Stops Update from tilting the holder and makes the close button ignore taps until
        // _StartEvolAnimation clears both flags.
        this._is3DMoving = true;
        this.isEvolAnimation = true;

        // For multiple evolutions the close callback is replaced by one that shows a message with
        // the result count from InventoryController and the evolved monster's name.
        if (isMultipleEvol)
        {
            SimpleCallback cb = new SimpleCallback(delegate ()
            {
                String msg = string.Format(LM.Text("DIALOG_MULTI_EVOLVE", TranslationTable.MCSV), MenuSceneSingleton<InventoryController>.GetInstance().multipleResultCount, LM.Text("MonsterName_" + card.monster.id, TranslationTable.MCSV));
                DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_EVOLUTION", TranslationTable.MCSV), msg, null, null, DialogButtonType.OneButton);
            });
            this._closeCallback = cb;
        }

        // Fixed 8-degree forward lean while the scripted motion runs.
        this.cardview3DRotationHolder.transform.localRotation = Quaternion.Euler(Vector3.right * 8);
        // The whole loading and playback part runs only when the view is not showing; otherwise
        // the coroutine only sets the flags above.
        if (!MenuSceneSingleton<CardView>.GetInstance().isShowing)
        {
            BaseSingleton<MarqueeMessage>.GetInstance().Close();
            DialogManager.GetInstance().ShowLoadingDialog();
            // Monsters in kingBossIDList get scene 900 prepared and loaded; all others get scene
            // 901.
            if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(card.monsterId))
            {
                yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
                yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
            }
            else
            {
                yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
                yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
            }

            // With no backdrop yet, monster ids 136 to 140 get scene 900 under SceneHolder, moved
            // to (0.6, -3, 0) and scaled to 0.4; other monsters get scene 901 at the origin of
            // commonSceneHolder. With a backdrop already present, a new 901 instance is made and
            // assigned to commonScene.
            if (this.commonScene == null)
            {
                if (card.monsterId == 136 || card.monsterId == 137 || card.monsterId == 138 || card.monsterId == 139 || card.monsterId == 140)
                {
                    this.commonScene = GameTools.AddChild(this.SceneHolder, ResourcesManager.GetInstance().battleSceneDic[900], true);
                    this.commonScene.transform.localPosition = GameTools.V3(0.6f, -3f, 0);
                    this.commonScene.transform.localScale = GameTools.V3(0.4f);
                    this._FixSceneShader(this.commonScene);
                }

                else
                {
                    this.commonScene = GameTools.AddChild(this.commonSceneHolder, ResourcesManager.GetInstance().battleSceneDic[901], true);
                    this.commonScene.transform.localPosition = Vector3.zero;
                    this._FixSceneShader(this.commonScene);
                }
            }
            else
            {
                this.commonScene = GameTools.AddChild(this.commonSceneHolder, ResourcesManager.GetInstance().battleSceneDic[901], true);
                this.commonScene.transform.localPosition = Vector3.zero;
                this._FixSceneShader(this.commonScene);
            }

            UnityEngine.Debug.Log("Dic1 == " + ResourcesManager.GetInstance().monsterPrefabDic.Count);

            // GetMonsterData
            List<Int32> displaylist = MHExtension.Distinct<Int32>(MonsterDB.GetMonsterDataDic(be4MID).evolutionRule);
            displaylist.Sort();

            // At most five materials are loaded, one after another, each into the holder with the
            // same index.
            for (Int32 i = 0; i < 5 && i < displaylist.Count; i++)
            {
                yield return this.StartCoroutine(this.AddMaterialMonster(displaylist[i], i, this.materialSpinArr[i]));
            }

            // Loads the pre-evolution monster as goEvolMonsterObj; this also records _battlePos
            // and _battleScale, which _StartEvolAnimation uses.
            yield return this.StartCoroutine(this.AddEvolMonster(be4MID, this.goMonsterHolder));
            // Called before OpenCardView so that the !isShowing guard in PlayEvolAnimation still
            // passes; OpenCardView sets isShowing afterwards and loads the evolved monster as
            // goMonsterObj.
            this.PlayEvolAnimation(be4MID, card);
            this.isMonsterCreated = true;
            this.OpenCardView();
            UnityEngine.Debug.Log("goEvolMonsterObj1 == " + this.goEvolMonsterObj.name);
            // One frame passes before the loading dialog is closed.
            yield return 1;
            DialogManager.GetInstance().CloseDialog();
        }
    }

    public void PlayEvolAnimation(Int32 be4MID, Card card)
    {
        // Like Init, but it shows the evolution panel instead of the front panel, hides the Live2D
        // holder and starts the scripted sequence rather than the normal load.
        if (!this.isShowing)
        {
            this.isShowing = false;

            this._isCardOpened = false;

            this._isPlayingAttackAnimation = false;

            this._card = card;

            this._isLongPress = false;

            this.content.SetActive(false);

            this._SetupStatusBar();

            this._SetupTopMenu();

            this._SetupBottomMenu();

            this.frontPanel.gameObject.SetActive(false);

            this.evolPanel.gameObject.SetActive(true);

            this.l2dHolder.SetActive(false);

            this.StartCoroutine(this._StartEvolAnimation(be4MID));
        }
    }

    /// <summary>
    /// Reveals a monster with a scale and colour flash. It waits until the object exists, hides it,
    /// swaps its material shader to monsterShader, optionally shakes the camera, grows the model
    /// over the given number of frames, tints it and fades the tint out, and finally restores the
    /// original shader.
    /// </summary>
    private IEnumerator _PopUpChar(GameObject monsterObj, Int32 frame, Boolean isShakeCamera)
    {
        MeshRenderer m = null;

        Shader oldMonsterShader = null;

        // Polls until the caller's object exists. The argument is a copy of the reference, so this
        // only matters if it is already non-null on entry.
        while (monsterObj == null)
        {
            yield return CoroutineReturnHelper.shortWait0001;
        }

        monsterObj.SetActive(false);
        // Expects the renderer on the first child of the first child of the monster object.
        m = monsterObj.transform.GetChild(0).GetChild(0).gameObject.GetComponent<MeshRenderer>();
        // Renderer.material gives this renderer its own material instance, so the shader swap does
        // not reach other monsters that share the asset.
        oldMonsterShader = m.material.shader;
        m.material.shader = this.monsterShader;
        Single localS = monsterObj.transform.localScale.x;
        if (isShakeCamera)
        {
            Single elapsed = 0.0f;
            Vector3 originalCamPos = this.camera3D.transform.localPosition;
            while (elapsed < 0.7f)
            {
                elapsed += Time.deltaTime;

                // Damper is 1 until 0.375 s (percentComplete 0.75), falls linearly to 0 at 0.5 s,
                // and stays 0 until the loop ends at 0.7 s. Example: at 0.45 s percentComplete is
                // 0.9, so damper is 1 - 0.6 = 0.4.
                Single percentComplete = elapsed / 0.5f;
                Single damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

                Single x = UnityEngine.Random.value * 2.0f - 1.0f;
                Single y = UnityEngine.Random.value * 2.0f - 1.0f;
                x *= 0.1f * damper;
                y *= 0.1f * damper;

                // Random offsets reach at most ±0.1 × 100 = ±10 units at full damper; z is kept.
                this.camera3D.transform.localPosition = new Vector3(x * 100f, y * 100f, originalCamPos.z);
                yield return null;
            }

            // Puts the camera back exactly where the shake started.
            this.camera3D.transform.localPosition = originalCamPos;
        }

        // Scale grows from 90% of the original toward 100%. Example with 15 frames: 0.9 at i = 0
        // and 0.9 + 0.1 × 14 / 15 ≈ 0.993 on the last frame; the model becomes visible after the
        // first wait.
        for (Int32 i = 0; i < frame; i++)
        {
            Single s = 0.9f + 0.1f * i / frame;
            monsterObj.transform.localScale = GameTools.V3(localS * s, localS * s, localS * s);
            yield return CoroutineReturnHelper.shortWaitEF;
            if (i == 0)
                monsterObj.SetActive(true);
        }

        // Bluish tint, held for a short wait before fading.
        m.material.SetColor("_Color", new Color(0.8f, 0.8f, 1f, 1.0f));
        monsterObj.SetActive(true);
        yield return CoroutineReturnHelper.shortWait0010;
        // Tint falls from 1 to 1/frame in equal steps, e.g. with 7 frames: 1, 0.857 … 0.143.
        for (Int32 i = 0; i < frame; i++)
        {
            Single r = 1f - (Single)i / (Single)frame;
            m.material.SetColor("_Color", new Color(r, r, r, 1f));
            yield return CoroutineReturnHelper.shortWaitEF;
        }

        // The original shader goes back on the same material instance.
        m.material.shader = oldMonsterShader;

        yield return true;
    }

    /// <summary>
    /// Starts the evol animation.
    /// </summary>
    /// <returns>The evol animation.</returns>
    /// <param name="be4MID">Monster id before evolution.</param>
    private IEnumerator _StartEvolAnimation(Int32 be4MID)
    {
        // Plays the evolution itself. It pops up the pre-evolution monster, shows the material
        // cards, swaps in the evolved monster with a camera shake, destroys the old models, fires
        // the flash and light effects with sound, reveals the card UI and Live2D, and installs a
        // new close callback. It expects goEvolMonsterObj, goMonsterObj and
        // _battlePos/_battleScale to be set by the loaders first.
        GameObject backglow = null;
        GameObject crossGlow = null;
        MonsterPrefabData mData = null;

        mData = this.goEvolMonsterObj.GetComponent<MonsterPrefabData>();
        this.frontPanel.gameObject.SetActive(true);
        // Front panel is parked far above the view and made transparent until the reveal near the
        // end.
        this.frontPanel.transform.localPosition = new Vector3(0f, 9000f, 0f);
        this.frontPanel.alpha = 0f;
        this.evolMask.alpha = 1f;
        yield return 1;
        // Re-expresses the hit point relative to the skeleton's former placement. Example:
        // _battlePos (0, 1, 0), scale 2 and a hit point at (0, 5, 0) give (0, 4, 0) / 2 = (0, 2,
        // 0).
        mData.goHitPoint.transform.localPosition -= this._battlePos;
        mData.goHitPoint.transform.localPosition /= this._battleScale;
        this.goEvolBackGlow.gameObject.SetActive(true);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.evol_Start);
        // Started without waiting, so the material cards appear while the pop-up runs.
        this.StartCoroutine(this._PopUpChar(this.goEvolMonsterObj, 15, false));

        yield return CoroutineReturnHelper.shortWait0100;
        Monster m = MonsterDB.GetMonsterDataDic(be4MID);

        // GetMonsterData
        List<Int32> displaylist = new List<Int32>();

        displaylist = MHExtension.Distinct<Int32>(m.evolutionRule);
        displaylist.Sort();

        // One slot per material up to five; each shown slot plays its own appear sound, and unused
        // slots are hidden.
        for (Int32 i = 0; i < 5; i++)
        {
            if (i < displaylist.Count)
            {
                this.materialCardArr[i].InitMonster(displaylist[i]);
                this.materialCardArr[i].gameObject.SetActive(true);
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.evol_Appear);
            }
            else
            {
                this.materialCardArr[i].gameObject.SetActive(false);
            }
        }

        // These sounds are timed from this point, 1.1 s and 1.4 s later, independent of the
        // coroutine's own waits.
        GameTools.DoAction(
            delegate ()
            {
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.evol_ChangeChar);
            }, 1.1f);
        GameTools.DoAction(
            delegate ()
            {
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.evol_Fly);
            }, 1.4f);

        this.cardAnimation.gameObject.SetActive(true);

        yield return CoroutineReturnHelper.shortWait0200;
        // The evolved monster was parked off-screen by _LoadCompleted; here it returns to its card
        // position and pops up over 7 frames while the source model is destroyed.
        MonsterPrefabData data = this.goMonsterObj.GetComponent<MonsterPrefabData>();

        this.goMonsterObj.transform.localPosition = data.cardViewPosition;
        this.StartCoroutine(this._PopUpChar(this.goMonsterObj, 7, false));
        UnityEngine.Object.Destroy(this.goEvolMonsterObj);

        // Shakes the rotation holder's position for 1.2 s; Update does not fight it because
        // _is3DMoving is set.
        Go.to(this.cardview3DRotationHolder.transform, 1.2f, new GoTweenConfig().shake(Vector3.one * 0.03f, GoShakeType.Position));

        // Stops at the first empty slot, matching how the slots were filled from index 0.
        for (Int32 i = 0; i < 5; i++)
        {
            if (this.goMaterialObj[i] != null)
            {
                UnityEngine.Object.Destroy(this.goMaterialObj[i]);
            }
            else
            {
                break;
            }
        }

        this.goEvolBackGlow.gameObject.SetActive(false);

        yield return 1;

        // Effects switch on one frame apart in a fixed order: blast, flash 1, light 1, light 2,
        // then flash 2 after a short wait.
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.evol_Final);
        this.goBlastEffect.gameObject.SetActive(true);
        yield return 1;
        this.goEvolFlash01.gameObject.SetActive(true);
        yield return 1;
        this.goEvolLight01.gameObject.SetActive(true);
        yield return 1;
        this.goEvolLight02.gameObject.SetActive(true);
        yield return CoroutineReturnHelper.shortWait0150;

        this.goEvolFlash02.gameObject.SetActive(true);
        // Plays the evolved monster's attack once.
        this.OnPlayAttackButtonClicked();
        yield return CoroutineReturnHelper.shortWait0100;
        // Child index equals the rarity value, so goRarityObj needs one child per rarity; all five
        // are switched off again further down.
        this.goRarityObj.transform.GetChild((Int32)this._card.monster.rarity).gameObject.SetActive(true);
        this.goEvolLight01.gameObject.SetActive(false);
        this.goEvolLight02.gameObject.SetActive(false);
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(this._card.monster.rarityWordSoundID);
        yield return CoroutineReturnHelper.shortWait0100;
        // Fades the evolution mask from 1 to 0 over one second.
        AnimationHelper.FadeUIWidget(this.evolMask, 1, 0, 1, 0f, EaseType.Default, null);
        yield return CoroutineReturnHelper.shortWait0050;
        // Brings the front panel back from its parked position at full opacity and scale.
        this.frontPanel.alpha = 1f;
        this.frontPanel.transform.localPosition = Vector3.zero;
        this.frontPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        this.l2dHolder.SetActive(true);

        this.FadeOutMask(true);
        this.frontPanel.gameObject.SetActive(false);
        yield return 1;
        this.frontPanel.gameObject.SetActive(true);

        Live2DManager.GetInstance().PlayL2DExpression("estatic", L2DExpressionColor.Original);

        // With no close callback the menu block is released now; otherwise it is released right
        // after the callback runs below.
        if (this._closeCallback == null)
        {
            MenuSceneSingleton<MenuController>.GetInstance().moveViewBlock.gameObject.SetActive(false);
        }

        yield return CoroutineReturnHelper.shortWait0200;
        for (Int32 i = 0; i < 5; i++)
        {
            this.goRarityObj.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Cards not yet collected with at least 4 stars open the share dialog, and closing
        // QACardView also closes that dialog.
        if (YPData.userData.notCollectedMonsterIds.Contains(this._card.monsterId) && this._card.monster.star >= 4)
        {
            this.OpenShareDialog();

            QACardView.GetInstance().Setup(this._card, delegate ()
            {
                this.CloseShareDialog();
            });

            yield return CoroutineReturnHelper.shortWait0020;
        }
        else
        {
            QACardView.GetInstance().Setup(this._card, null);
        }

        this.goEvolBackGlow.gameObject.SetActive(false);
        this.goEvolTimeMagic.gameObject.SetActive(false);
        this.cardAnimation.gameObject.SetActive(false);

        this.goBlastEffect.gameObject.SetActive(false);
        this.goEvolFlash01.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(crossGlow);
        this.goEvolFlash02.gameObject.SetActive(false);

        // The callback set before the sequence (for instance the multiple-evolution message) runs
        // here, not on close, and is then replaced below.
        if (this._closeCallback != null)
        {
            this._closeCallback.SendCallback();
            MenuSceneSingleton<MenuController>.GetInstance().moveViewBlock.gameObject.SetActive(false);
        }

        yield return CoroutineReturnHelper.shortWait0025;
        this.drawCardMask.SetActive(false);
        this.drawCardTopMask.SetActive(false);
        this.drawCardBotMask.SetActive(false);

        if (this._closeCallback != null)
        {
            this._closeCallback = (SimpleCallback)null;
        }

        // The close callback that remains returns the menu: it moves the view in, blocks input,
        // and either refreshes the helper choice when this card is the user's helper card or
        // updates user data.
        this._closeCallback = new SimpleCallback(delegate ()
        {
            if (MenuSceneSingleton<MenuController>.GetInstance() != null)
            {
                MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
                MenuSceneSingleton<MenuController>.GetInstance().moveViewBlock.gameObject.SetActive(true);

                if (this._card.cardId == YPData.userData.helperCardId)
                {
                    MenuSceneSingleton<MenuMainController>.GetInstance().isChangeHelper = true;
                    MenuSceneSingleton<MenuMainController>.GetInstance().MoveOutChangeHelperCompleted();
                }
                else
                {
                    MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
                }
            }
        });

        // Re-enables the close button and the tilt in Update.
        this.isEvolAnimation = false;
        this._is3DMoving = false;
    }

    /// <summary>
    /// Cleans up for false init.
    /// </summary>
    public void CleanUpForFalseInit()
    {
        // Undoes a started open: the backdrop is destroyed only when not showing, the monster
        // object is destroyed, and the ResourcesManager caches are cleared so the next open loads
        // afresh.
        if (this.commonScene != null && !this.isShowing)
        {
            UnityEngine.GameObject.Destroy(this.commonScene);
            this.commonScene = null;
            ResourcesManager.GetInstance().ClearAllBattleSceneFromDic();
        }

        if (this.goMonsterObj != null)
        {
            UnityEngine.GameObject.Destroy(this.goMonsterObj);
            this.goMonsterObj = null;
            ResourcesManager.GetInstance().ClearAllMonsterPrefabFromDic(null);
        }

        this.isShowing = false;
        this._isCardOpened = false;
        this.isMonsterCreated = false;
    }

    private void _SetupStatusBar()
    {
        // Both anchors move by the status bar height. Example: a 20-unit bar gives top 8 - 20 =
        // -12 and bottom -102 - 20 = -122.
        int offY = -GameTools.GetStatusBarHeight();
        this.topMenu.topAnchor.absolute = 8 + offY;
        this.topMenu.bottomAnchor.absolute = -102 + offY;
        this.topMenu.ResetAndUpdateAnchors();
    }

    private void _SetupTopMenu()
    {
        // Picks the three element sprites by attribute; an attribute without a case leaves the
        // sprites of the previously shown card.
        switch (this._card.attribute)
        {
            case AttributeType.Fire:
                this.element.spriteName = "dimaond_fire";
                this.elementFrame.spriteName = "Tframe_fire";
                this.raceFrame.spriteName = "dimaond_type_fire";
                break;

            case AttributeType.Water:
                this.element.spriteName = "dimaond_water";
                this.elementFrame.spriteName = "Tframe_water";
                this.raceFrame.spriteName = "dimaond_type_water";
                break;

            case AttributeType.Wind:
                this.element.spriteName = "dimaond_wind";
                this.elementFrame.spriteName = "Tframe_wind";
                this.raceFrame.spriteName = "dimaond_type_wind";
                break;

            case AttributeType.Thunder:
                this.element.spriteName = "dimaond_storm";
                this.elementFrame.spriteName = "Tframe_storm";
                this.raceFrame.spriteName = "dimaond_type_storm";
                break;

            case AttributeType.Nihility:
                this.element.spriteName = "dimaond_none";
                this.elementFrame.spriteName = "Tframe_none";
                this.raceFrame.spriteName = "dimaond_type_none";
                break;
        }

        this.monsterID.text = this._card.monsterId.ToString();
        // Sprite name is "icon_" plus the race enum name in lower case.
        this.race.spriteName = "icon_" + this._card.race.ToString().ToLower();

        this.cardName.text = LM.Text("MonsterName_" + this._card.monster.id, TranslationTable.MCSV);
    }

    private void _SetupBottomMenu()
    {
        // Grey is the plain stat colour; green marks a stat with a positive AP level.
        Color c_normal = new Color32(148, 148, 148, 255);
        Color c_green = new Color32(0, 255, 12, 255);
        // Cards not marked for display get fixed placeholder numbers in grey.
        if (this._card.isDisplay)
        {
            // Example: hp 1200 with apHpLevel 3 shows "1200 (+3)" in green.
            this.hpValue.text = string.Format("{0} (+{1})", this._card.hp, this._card.apHpLevel);
            this.hpValue.gradientBottom = this._card.apHpLevel > 0 ? c_green : c_normal;
            this.attackValue.text = string.Format("{0} (+{1})", this._card.attack, this._card.apAttackLevel);
            this.attackValue.gradientBottom = this._card.apAttackLevel > 0 ? c_green : c_normal;
            this.recoveryValue.text = string.Format("{0} (+{1})", this._card.recover, this._card.apRecoverLevel);
            this.recoveryValue.gradientBottom = this._card.apRecoverLevel > 0 ? c_green : c_normal;
        }
        else
        {
            this.hpValue.text = "9999(+20)";
            this.attackValue.text = "9999(+20)";
            this.recoveryValue.text = "9999(+20)";
            this.hpValue.gradientBottom = c_normal;
            this.attackValue.gradientBottom = c_normal;
            this.recoveryValue.gradientBottom = c_normal;

        }

        this.currentLevel.text = "Lv." + this._card.level + "/";
        this.maxLevel.text = this._card.maxLevel.ToString();
        // The first star count of stars are lit. When the monster can evolve, the evolution chain
        // is walked and one "off" star is added after the lit ones per later form. Example: 3
        // stars with two later forms light stars 0 to 2 and show stars 3 and 4 as off.
        for (Int32 i = 0; i < this.rarity_list.Count; ++i)
        {
            this.rarity_list[i].gameObject.SetActive(i < this._card.monster.star);
            this.rarity_list[i].spriteName = "icon_star";
            if (this._card.monster.evolveMonsterId != 0)
            {
                Int32 count = 0;
                Int32 nextID = this._card.monster.evolveMonsterId;
                Monster m = null;
                // The walk ends at an evolveMonsterId of 0 or at an id that MonsterDB has no data
                // for.
                while (nextID != 0)
                {
                    if (MonsterDB.GetMonsterDataDic(nextID) == null)
                    {
                        break;
                    }

                    count++;
                    m = MonsterDB.GetMonsterDataDic(nextID);
                    nextID = m.evolveMonsterId;
                }

                for (Int32 ii = 0; ii < count; ii++)
                {
                    this.rarity_list[ii + this._card.monster.star].gameObject.SetActive(true);
                    this.rarity_list[ii + this._card.monster.star].spriteName = "icon_star_off";
                }
            }
        }

        // Counts every card the user owns with the same monster id, this one included.
        Int32 count2 = 0;
        foreach (Card card in YPData.userData.cardDic.Values)
        {
            if (card.monsterId == this._card.monsterId)
            {
                count2++;
            }
        }

        this.ownAmountLabel.text = LM.Text("DIALOG_NOW_OWN", TranslationTable.MCSV) + ": " + count2;

        this.cost.text = LM.Text("LABEL_COST", TranslationTable.MCSV);
        this.costValue.text = this._card.monster.teamSize.ToString();

        // The attack animation is only available for collected monsters
        Boolean isNoDisplay = true;

        this.raceType.text = LM.Text("LABEL_RACE_" + this._card.race,TranslationTable.MCSV);

        // The attack-preview button is enabled only for monsters already collected.
        isNoDisplay = MonsterDB.CheckIsCollected(this._card.monsterId);
        this.raceType.text = LM.Text("LABEL_RACE_" + this._card.race, TranslationTable.MCSV) + "  " + LM.Text("LABEL_SERIES_" + this._card.monster.series, TranslationTable.MCSV);

        //attack anime
        this.playAttackButton.isEnabled = isNoDisplay;
        this.playAttackButton.normalSprite = isNoDisplay ? "BFrame_Diamond_normal" : "BFrame_Diamond_off";

        // Active skill
        if (this._card.activeSkillList != null && this._card.activeSkillList.Count >= 1)
        {
            // Skill texts come from the card when it is displayable, otherwise from the
            // translation table's placeholder entries.
            if (this._card.isDisplay)
            {
                // Display only First ActiveSkill
                this.activeSkillName.text = this._card.activeSkillList[0].name;
                this.activeSkillDesLabel.text = this._card.ActiveSkillDescription(0);
                this.eliminateSkillName.text = this._card.monster.eliminateSkill.name;
                this.eliminateSkillDesLabel.text = this._card.monster.eliminateSkill.description;
                this.leaderSkillName.text = this._card.leaderSkill.name;
                this.leaderSkillDesLabel.text = this._card.leaderSkill.description;
            }
            else
            {
                // Display only First ActiveSkill
                this.activeSkillName.text = LM.Text("ActiveSkillName_0", TranslationTable.MCSV);
                this.activeSkillDesLabel.text = LM.Text("ActiveSkillDescription_0", TranslationTable.MCSV);
                this.eliminateSkillName.text = LM.Text("EliminateSkillName_0", TranslationTable.MCSV);
                this.eliminateSkillDesLabel.text = LM.Text("EliminateSkillDescription_0", TranslationTable.MCSV);
                this.leaderSkillName.text = LM.Text("LeaderSkillName_0", TranslationTable.MCSV);
                this.leaderSkillDesLabel.text = LM.Text("LeaderSkillDescription_0", TranslationTable.MCSV);
            }

            // Set Change Skill Number Visible
            if (this._card.activeSkillCount == 2)
            {
                this.activeSkillChangeIcons[0].gameObject.SetActive(true);
                this.activeSkillChangeIcons[1].gameObject.SetActive(true);
                this.activeSkillChangeIcons[2].gameObject.SetActive(false);
                this.changeSkillButton.enabled = true;
            }
            else if (this._card.activeSkillCount == 3)
            {
                this.activeSkillChangeIcons[0].gameObject.SetActive(true);
                this.activeSkillChangeIcons[1].gameObject.SetActive(true);
                this.activeSkillChangeIcons[2].gameObject.SetActive(true);
                this.changeSkillButton.enabled = true;
            }
            else
            {
                this.activeSkillChangeIcons[0].gameObject.SetActive(false);
                this.activeSkillChangeIcons[1].gameObject.SetActive(false);
                this.activeSkillChangeIcons[2].gameObject.SetActive(false);
                this.changeSkillButton.enabled = false;
            }

            // Each setup starts on the first active skill with its cooldown.
            this._skillIndex = CardViewActiveSkillIndex.FirstSkill;
            this.activeSkillCD.text = this._card.activeSkillCoolDownString(0);

            // At max level the level label is replaced by an NGUI colour-tagged MAX text.
            if (this._card.activeSkillLevel == this._card.activeSkillMaxLevel(0))
            {
                this.activeSkillLv.text = "[FFEA4CFF]MAX[-]";
            }
            else
            {
                this.activeSkillLv.text = this._card.activeSkillLevel + "/" + this._card.activeSkillMaxLevel(0);
            }

            // A first skill with id 0 hides the cooldown labels.
            if (this._card.activeSkillList[0].skillId == 0)
            {
                this.activeSkillCDWord.gameObject.SetActive(false);
                this.activeSkillCD.gameObject.SetActive(false);
            }
            else
            {
                this.activeSkillCD.gameObject.SetActive(true);
                this.activeSkillCDWord.gameObject.SetActive(true);
            }
        }

        // Active Skill Bar
        Single maxExpBarWidth = 190f;
        // Three bar states: full bar with MAX, a fixed "0 / 1" with no bar at level 1, or a
        // partial bar for levels in between.
        if (this._card.activeSkillLevel == this._card.activeSkillMaxLevel(0))
        {
            this.expBar.gameObject.SetActive(false);
            this.expBarFull.gameObject.SetActive(true);
            this.expValue.text = "[FFEA4CFF]MAX[-]";
        }
        else if (this._card.activeSkillLevel == 1)
        {
            this.expBarFull.gameObject.SetActive(false);
            this.expValue.text = "0 / 1";
            this.expBar.gameObject.SetActive(false);
        }
        else
        {
            this.expBarFull.gameObject.SetActive(false);
            // Shows progress inside the current level. Example: level 3 with 4 total experience
            // reads table[2] = 3 and table[3] = 6, giving "1 / 3".
            this.expValue.text = (this._card.activeSkillExp - this.activeSkillLvUpTable[this._card.activeSkillLevel - 1]) + " / " +
                (this.activeSkillLvUpTable[this._card.activeSkillLevel] - this.activeSkillLvUpTable[this._card.activeSkillLevel - 1]);
            this.expBar.gameObject.SetActive(true);
            // Width is a share of 190 units, computed in floating point. Example: 190 × 1 / 3 =
            // 63.33, rounded to 63.
            this.expBar.width = Mathf.RoundToInt((maxExpBarWidth) * (this._card.activeSkillExp - this.activeSkillLvUpTable[this._card.activeSkillLevel - 1]) / (this.activeSkillLvUpTable[this._card.activeSkillLevel] - this.activeSkillLvUpTable[this._card.activeSkillLevel - 1]));
        }

        // A first skill with id 0 overrides the above: level shows "-" and all experience elements
        // are hidden.
        if (this._card.activeSkillList[0].skillId == 0)
        {
            this.activeSkillLv.text = "-";
            this.expValue.gameObject.SetActive(false);
            this.expBar.gameObject.SetActive(false);
            this.expBarFull.gameObject.SetActive(false);
        }
        else
        {
            this.expValue.gameObject.SetActive(true);
        }

        // Reset eliLvBlocks
        for (Int32 i = 0; i < this.eliminateSkillLvBlocks.Length; i++)
        {
            // All eliminate level blocks are hidden before the level decides which to light.
            this.eliminateSkillLvBlocks[i].gameObject.SetActive(false);
        }

        // Eliminate Lv.3 up star
        if (this._card.activeSkillLevel >= 7)
        {
            // Levels 7 and above light three blocks, 5 and 6 light two, 3 and 4 light one, below 3
            // none. Example: level 6 lights blocks 0 and 1.
            this.eliminateSkillLvBlocks[0].gameObject.SetActive(true);
            this.eliminateSkillLvBlocks[1].gameObject.SetActive(true);
            this.eliminateSkillLvBlocks[2].gameObject.SetActive(true);
        }
        else if (this._card.activeSkillLevel >= 5)
        {
            this.eliminateSkillLvBlocks[0].gameObject.SetActive(true);
            this.eliminateSkillLvBlocks[1].gameObject.SetActive(true);
        }
        else if (this._card.activeSkillLevel >= 3)
        {
            this.eliminateSkillLvBlocks[0].gameObject.SetActive(true);
        }

        // SkillInfo Open/Close init
        this.activeSprite.MakePixelPerfect();
        this.eliSprite.MakePixelPerfect();
        this.leaderSprite.MakePixelPerfect();
        // The info panel always starts collapsed: each tween is rewound and its value forced to
        // its from value, so the panel jumps there without animating.
        this._isCardInfoOpened = false;
        this._isCardInfoTweening = false;
        this.statsTweenPosition.ResetToBeginning();
        this.statsTweenPosition.value = this.statsTweenPosition.from;
        this.activeTweenPosition.ResetToBeginning();
        this.activeTweenPosition.value = this.activeTweenPosition.from;
        this.eliminateTweenPosition.ResetToBeginning();
        this.eliminateTweenPosition.value = this.eliminateTweenPosition.from;
        this.leaderTweenPosition.ResetToBeginning();
        this.leaderTweenPosition.value = this.leaderTweenPosition.from;
        this.activeTweenAlpha.ResetToBeginning();
        this.activeTweenAlpha.value = this.activeTweenAlpha.from;
        this.eliminateTweenAlpha.ResetToBeginning();
        this.eliminateTweenAlpha.value = this.eliminateTweenAlpha.from;
        this.leaderTweenAlpha.ResetToBeginning();
        this.leaderTweenAlpha.value = this.leaderTweenAlpha.from;
        this.decoTweenPosition.ResetToBeginning();
        this.decoTweenPosition.value = this.decoTweenPosition.from;

        // Get All SkillInfo
        this.UpdateSkillDescription();
    }

    public void ChangeSkillIndex()
    {
        // Only works while the info panel is open. The index wraps to the first skill after the
        // last. Example: with 2 skills it goes 0, 1, 0.
        if (this._isCardInfoOpened)
        {
            Int32 tempIndex = (Int32)this._skillIndex;
            tempIndex++;
            if (tempIndex >= this._card.activeSkillCount)
            {
                tempIndex = 0;
            }

            this._skillIndex = (CardViewActiveSkillIndex)tempIndex;
            this.UpdateSkillDescription();
        }
    }

    public void UpdateSkillDescription()
    {
        // Fills the name, description and cooldown for the selected skill and lights its
        // roman-numeral icon. The card's activeSkillList must hold an entry at that index.
        switch (this._skillIndex)
        {
            case CardViewActiveSkillIndex.FirstSkill:
                // Button Icon
                this.activeSkillChangeIcons[0].spriteName = "I_on";
                this.activeSkillChangeIcons[1].spriteName = "II_off";
                this.activeSkillChangeIcons[2].spriteName = "III_off";

                // Des
                this.activeSkillName.text = this._card.activeSkillList[0].name;
                this.activeSkillDesLabel.text = this._card.ActiveSkillDescription(0);
                this.activeSkillCD.text = this._card.activeSkillCoolDownString(0);
                break;
            case CardViewActiveSkillIndex.SecondSkill:
                // Button Icon
                this.activeSkillChangeIcons[0].spriteName = "I_off";
                this.activeSkillChangeIcons[1].spriteName = "II_on";
                this.activeSkillChangeIcons[2].spriteName = "III_off";

                // Des
                this.activeSkillName.text = this._card.activeSkillList[1].name;
                this.activeSkillDesLabel.text = this._card.ActiveSkillDescription(1);
                this.activeSkillCD.text = this._card.activeSkillCoolDownString(1);
                break;
            case CardViewActiveSkillIndex.ThirdSkill:
                // Button Icon
                this.activeSkillChangeIcons[0].spriteName = "I_off";
                this.activeSkillChangeIcons[1].spriteName = "II_off";
                this.activeSkillChangeIcons[2].spriteName = "III_on";

                // Des
                this.activeSkillName.text = this._card.activeSkillList[2].name;
                this.activeSkillDesLabel.text = this._card.ActiveSkillDescription(2);
                this.activeSkillCD.text = this._card.activeSkillCoolDownString(2);
                break;
        }

        // The change-skill button only receives taps while the info panel is open.
        if (this._isCardInfoOpened)
        {
            this.changeSkillButton.GetComponent<Collider>().enabled = true;
        }
        else
        {
            this.changeSkillButton.GetComponent<Collider>().enabled = false;
        }
    }

    private IEnumerator _Reposition()
    {
        // Waits one frame so the table and grid reposition after the content has been activated.
        yield return 0;
        this.levelTable.Reposition();
        this.starsGrid.Reposition();

        // Fix x coord
        this.activeSprite.transform.localPosition = this.leaderSprite.transform.localPosition;
        // Both sprites take the leader sprite's full local position.
        this.eliSprite.transform.localPosition = this.leaderSprite.transform.localPosition;
    }

    /// <summary>
    /// Load monster card profile
    /// </summary>
    private void _LoadMonster()
    {
        // Loading is delegated entirely to _LoadMonsterAB.
        this._LoadMonsterAB();
    }

    /// <summary>
    /// Load Monster Card
    /// </summary>
    private void _LoadMonsterAB()
    {
        // A monster left from an earlier card is destroyed before the next one is loaded.
        if (this.goMonsterObj != null)
        {
            // HACK: If past Monster is active and there is an error in loading new Monster
            UnityEngine.GameObject.Destroy(this.goMonsterObj);
        }

        // HACK: If Long Press not required fading
        if (!this._isLongPress && !this.isDrawCard)
        {
            // Long presses and draws do not open here; normal taps open immediately.
            this.OpenCardView();
        }

        this.isMonsterCreated = true;
    }

    /// <summary>
    /// Load Battle Scene
    /// </summary>
    /// <returns>The battle scene.</returns>
    /// <param name="callback">Callback.</param>
    public IEnumerator LoadBattleScene(SimpleCallback callback)
    {
        // Prepares and loads scene 900 for monsters in kingBossIDList, otherwise 901. An existing
        // backdrop is kept; only when none exists is the matching scene instantiated, with the
        // same placement rules as the evolution path. The callback runs at the end.
        if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(this._card.monsterId))
        {
            yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
            yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
        }
        else
        {
            yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
            yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
        }

        if (this.commonScene == null && MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(this._card.monsterId))
        {
            this.commonScene = GameTools.AddChild(this.SceneHolder, ResourcesManager.GetInstance().battleSceneDic[900], true);
            this.commonScene.transform.localPosition = GameTools.V3(0.6f, -3f, 0);
            this.commonScene.transform.localScale = GameTools.V3(0.4f);
            this._FixSceneShader(this.commonScene);
        }
        else if (this.commonScene == null && !MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(this._card.monsterId))
        {
            this.commonScene = GameTools.AddChild(this.commonSceneHolder, ResourcesManager.GetInstance().battleSceneDic[901], true);
            this.commonScene.transform.localPosition = Vector3.zero;
            this._FixSceneShader(this.commonScene);
        }

        // Outside the draw reveal, the platform is moved to a fixed position and both scene trees
        // are put on the Default layer.
        if (!this.isDrawCard)
        {
            CardBackground cardBg = this.commonScene.GetComponent<CardBackground>();
            if (cardBg != null)
            {
                // The platform used is the first child of the CardBackground component's platform
                // transform.
                this.platform = cardBg.platform.GetChild(0);
                this.platform.localPosition = GameTools.V3(0F, -1.567368f, -12.89051f);
            }

            GameTools.SetLayerRecursively(commonScene.transform, LayerMask.NameToLayer("Default"));
            GameTools.SetLayerRecursively(MenuSceneSingleton<CardView>.GetInstance().SceneHolder.transform, LayerMask.NameToLayer("Default"));
        }

        callback.SendCallback();
    }

    /// <summary>
    /// Add monster prefab
    /// </summary>
    /// <returns>The monster.</returns>
    /// <param name="callback">Callback.</param>
    public IEnumerator AddMonster(SimpleCallback callback)
    {
        // Loads the current card's monster prefab and instantiates it under goMonsterHolder, then
        // runs the callback. When nothing needs downloading it loads directly; otherwise it shows
        // the loading dialog with empty progress labels first.
        this.isMonsterCreated = false;

        // Make Sure Monster Pref is Ready
        yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(this._card.monsterId, true, true));

        // if Monster AB has already been in the local
        if (!ABLoader.GetInstance().IsAnythingNeedToLoad())
        {
            yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(this._card.monsterId));

            // Instantiation is retried once per frame until AddChildRect returns an object.
            while (true)
            {
                this.goMonsterObj = GameTools.AddChildRect(this.goMonsterHolder, ResourcesManager.GetInstance().monsterPrefabDic[this._card.monsterId], true);
                if (this.goMonsterObj != null)
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }

            this.isMonsterCreated = true;
        }
        else
        {
            // Local SttLayer Init
            this.loadingDialog.gameObject.SetActive(true);
            this.progressLabel.text = string.Empty;
            this.progressDetailLabel.text = string.Empty;
            // On this path the flag is set before the prefab has finished loading.
            this.isMonsterCreated = true;

            // Make Sure Monster Pref is Ready
            yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(-1, false, true));
            yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(this._card.monsterId));

            while (true)
            {
                this.goMonsterObj = GameTools.AddChildRect(this.goMonsterHolder, ResourcesManager.GetInstance().monsterPrefabDic[this._card.monsterId], true);
                if (this.goMonsterObj != null)
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }
        }

        callback.SendCallback();
    }

    /// <summary>
    /// Loads the given monster into the given holder as goEvolMonsterObj, scales and places it for
    /// the card view, records its skeleton's original position and scale, and resets the skeleton
    /// to the origin playing idle_A.
    /// </summary>
    public IEnumerator AddEvolMonster(Int32 monsterId, GameObject goHolder)
    {
        // Load Monster Prefab AB
        yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(monsterId, false, true));
        yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(monsterId));

        while (true)
        {
            // Retried once per frame until the instance exists.
            this.goEvolMonsterObj = GameTools.AddChildRect(goHolder, ResourcesManager.GetInstance().monsterPrefabDic[monsterId], true);
            if (this.goEvolMonsterObj != null)
            {
                break;
            }
            else
            {
                yield return null;
            }
        }

        // Any loading dialog shown by AddMonster is hidden once this model is in place.
        this.loadingDialog.gameObject.SetActive(false);

        if (this.goEvolMonsterObj != null)
        {
            MonsterPrefabData prefabData = this.goEvolMonsterObj.GetComponent<MonsterPrefabData>();
            Single scale = prefabData.cardViewScaling;
            this.goEvolMonsterObj.transform.localScale = GameTools.V3(scale, scale, scale);
            this.goEvolMonsterObj.transform.localPosition = prefabData.cardViewPosition;
            MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = "Default";
            meshRenderer.sortingOrder = 0;

            // Play set animations
            SkeletonAnimation sklAnimation = prefabData.skeletonAnimation;
            // Recorded before the two resets below; _StartEvolAnimation uses these values to move
            // the hit point.
            this._battlePos = sklAnimation.transform.localPosition;
            this._battleScale = sklAnimation.transform.localScale.x;
            sklAnimation.transform.localScale = Vector3.one;
            sklAnimation.transform.localPosition = Vector3.zero;
            sklAnimation.timeScale = 1f;
            sklAnimation.AnimationName = "idle_A";
            sklAnimation.Reset();
            GameTools.SetLayerRecursively(this.goEvolMonsterObj.transform, LayerMask.NameToLayer("Default"));
        }
    }

    /// <summary>
    /// Adds the material monster.
    /// </summary>
    /// <returns>The material monster.</returns>
    /// <param name="monsterId">Monster identifier.</param>
    /// <param name="index">Index.</param>
    /// <param name="goHolder">Go holder.</param>
    public IEnumerator AddMaterialMonster(Int32 monsterId, Int32 index, GameObject goHolder)
    {
        // Loads one material monster into slot index and shows it smaller and lower than a main
        // monster, on the UI layer. An index outside goMaterialObj does nothing. Example: a
        // cardViewScaling of 1.2 gives 1.2 / 1.5 = 0.8.
        if (index < this.goMaterialObj.Length)
        {
            // Load Monster Prefab AB
            yield return this.StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(monsterId, false, true));
            yield return this.StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(monsterId));
            this.goMaterialObj[index] = GameTools.AddChildRect(goHolder, ResourcesManager.GetInstance().monsterPrefabDic[monsterId], true);

            this.loadingDialog.gameObject.SetActive(false);

            if (this.goMaterialObj[index] != null)
            {
                MonsterPrefabData prefabData = this.goMaterialObj[index].GetComponent<MonsterPrefabData>();
                Single scale = prefabData.cardViewScaling;

                this.goMaterialObj[index].transform.localScale = GameTools.V3(scale / 1.5f, scale / 1.5f, scale / 1.5f);
                // Fixed placement 200 units below the holder's origin.
                this.goMaterialObj[index].transform.localPosition = new Vector3(0f, -200f, 0f);
                MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
                meshRenderer.sortingLayerName = "default";
                meshRenderer.sortingOrder = 0;

                // Play set animations
                SkeletonAnimation sklAnimation = prefabData.skeletonAnimation;
                sklAnimation.transform.localScale = Vector3.one;
                sklAnimation.transform.localPosition = Vector3.zero;
                sklAnimation.timeScale = 1f;
                sklAnimation.AnimationName = "idle_A";
                sklAnimation.Reset();
                // UI layer, unlike the Default layer used for the main and evolving monsters.
                GameTools.SetLayerRecursively(this.goMaterialObj[index].transform, LayerMask.NameToLayer("UI"));
            }
        }
    }

    /// <summary>
    /// Handles of the running load coroutines, kept so CloseCardView can stop them; each is set
    /// back to null by its own completion callback.
    /// </summary>
    private IEnumerator corAddMonster = null;

    private IEnumerator corLoadBattleScene = null;

    /// <summary>
    /// Open Card View
    /// </summary>
    public void OpenCardView()
    {
        // Entry point for showing the view; the stopwatch starts even when the view is already
        // showing.
        this._watch.Start();
        if (!this.isShowing)
        {
            this.isShowing = true;
            this._isCardOpened = false;
            // Buttons stay disabled until the opening fade-out completes.
            this.closeButton.enabled = false;
            this.cardInfoButton.enabled = false;
            this.StartCoroutine(this._StartOpenCardTween());
        }
    }

    /// <summary>
    /// Opens the card Tween
    /// </summary>
    /// <returns>The card View.</returns>
    private IEnumerator _StartOpenCardTween()
    {
        // Runs the opening in order: fade the mask to black, then show content and the 3D camera;
        // let anchors settle; load the backdrop; wait for full black; fade back out; run the
        // opening callback; load the monster; and place it. Each step relies on the one before,
        // e.g. placement needs the backdrop for the shadow.
        this.isCardOpening = true;
        if (MenuSceneSingleton<MenuMainController>.GetInstance() != null)
        {
            MenuSceneSingleton<MenuMainController>.GetInstance().l2DAwardsBallEffect.SetActive(false);
        }

        this.content.transform.localScale = Vector3.one;
        this.mask.alpha = 0f;
        this.mask.gameObject.SetActive(true);

        // Both dialogs are faded out in case they were left open.
        this.CloseEliminateDialog();
        this.CloseShareDialog();

        // Resets the lean and takes the current accelerometer reading as the zero point for
        // Update's tilt.
        this.cardview3DRotationHolder.transform.localRotation = Quaternion.Euler(GameTools.V3(7f, 0f, 0f));
        this.initialX = Input.acceleration.y;
        this.initialY = -Input.acceleration.x;

        // 0.17 s fade to opaque; the main menu is hidden and the card content shown only once it
        // is fully dark.
        TweenAlpha tween = TweenAlpha.Begin(this.mask.gameObject, 0.17f, 1f);

        EventDelegate.Set(tween.onFinished, delegate ()
        {
            if (MenuSceneSingleton<MenuController>.GetInstance() != null)
            {
                MenuSceneSingleton<MenuController>.GetInstance().MainContentSetActive(false);
            }

            this.content.SetActive(true);
            this._isCompleteDark = true;
            this.camera3D.gameObject.SetActive(true);

            this.StartCoroutine(this._Reposition());
        });

        // One frame for Status Bar Height settled
        yield return null;

        // Fixed iOS 7.X Bug Page1 (Screen Size Change on status bar On/Off)
        this.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
        // One frame to settle the status bar height, a broadcast of UpdateAnchors, and another
        // frame before the content position is reset.
        yield return null;

        // Reset content panel position due to the issue of Reposition()
        this.content.transform.position = Vector3.zero;

        // The handle is stored before starting so CloseCardView can stop the load midway.
        this.corLoadBattleScene = this.LoadBattleScene(new SimpleCallback(delegate ()
        {
            this.corLoadBattleScene = null;
        }));

        // Load Battle Scene
        yield return this.StartCoroutine(this.corLoadBattleScene);

        // Wait until the mask is fully dark
        while (!this._isCompleteDark)
        {
            // Backdrop loading may finish before the mask is dark; this waits for the fade's
            // completion handler.
            yield return 1;
        }

        // Update Status Bar and Detail Left and Right Tables
        this._OpenCardViewCompleted();

        // Runs once and is cleared, so a later open does not repeat it.
        if (this._openingCallback != null)
        {
            this._openingCallback.SendCallback();
            this._openingCallback = null;
        }

        // Add Monster
        this.corAddMonster = this.AddMonster(new SimpleCallback(delegate ()
        {
            this.corAddMonster = null;
        }));

        // The owned-count label is hidden while the monster loads.
        this.ownAmountLabel.gameObject.SetActive(false);
        yield return this.StartCoroutine(this.corAddMonster);
        this.ownAmountLabel.gameObject.SetActive(true);

        this._LoadCompleted();
    }

    /// <summary>
    /// Load Monster Finished
    /// </summary>
    private void _LoadCompleted()
    {
        // Places the loaded monster from its prefab data, positions the backdrop's shadow,
        // re-expresses the hit point, and resets the skeleton to play idle_A at the origin. All of
        // this is skipped when no monster was created.
        if (this.goMonsterObj != null)
        {
            MonsterPrefabData prefabData = this.goMonsterObj.GetComponent<MonsterPrefabData>();

            Single scale = prefabData.cardViewScaling;
            this.goMonsterObj.transform.localScale = GameTools.V3(scale, scale, scale);
            this.goMonsterObj.transform.localPosition = prefabData.cardViewPosition;
            this.goMonsterObj.transform.localRotation = Quaternion.Euler(prefabData.cardViewRotation);

            if (prefabData.skeletonAnimation != null)
            {
                MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
                meshRenderer.sortingLayerName = "Default";
                meshRenderer.sortingOrder = 0;
            }

            if (this.commonScene != null)
            {
                // The shadow is taken from the backdrop's second child.
                this.char_shadow = this.commonScene.transform.GetChild(1).GetComponent<MeshRenderer>();
                if (this.char_shadow != null)
                {
                    this.char_shadow.transform.localPosition = prefabData.cardShadowPos;
                }

                // When the offset list is non-empty it must hold at least two entries: [0] becomes
                // the texture scale and [1] the texture offset of the shadow's _Alpha texture.
                if (prefabData.cardviewShadowOffset.Count != 0 && this.char_shadow != null)
                {
                    this.char_shadow.material.SetTextureScale("_Alpha", prefabData.cardviewShadowOffset[0]);
                    this.char_shadow.material.SetTextureOffset("_Alpha", prefabData.cardviewShadowOffset[1]);
                }
            }

            // Play set animations
            this._sklAnimation = prefabData.skeletonAnimation;
            // Records the skeleton's placement, then moves the hit point into the skeleton's reset
            // frame. Example: skeleton at (0, 1, 0) with scale 2 moves a hit point at (0, 5, 0) to
            // (0, 2, 0).
            if (this._sklAnimation != null)
            {
                this._battlePos = this._sklAnimation.transform.localPosition;
                this._battleScale = this._sklAnimation.transform.localScale.x;
                prefabData.goHitPoint.transform.localPosition -= this._battlePos;
                prefabData.goHitPoint.transform.localPosition /= this._battleScale;
                this._sklAnimation.transform.localScale = Vector3.one;
                this._sklAnimation.transform.localPosition = Vector3.zero;
                this._sklAnimation.timeScale = 1f;
                this._sklAnimation.AnimationName = "idle_A";
                this._sklAnimation.Reset();
            }

            GameTools.SetLayerRecursively(this.goMonsterObj.transform, LayerMask.NameToLayer("Default"));
            this.loadingDialog.gameObject.SetActive(false);
        }

        // During evolution the new monster is parked far off-screen until _StartEvolAnimation
        // brings it back.
        if (this.isEvolAnimation)
        {
            this.goMonsterObj.transform.localPosition = new Vector3(9000f, 9000f, 9000f);
        }
    }

    /// <summary>
    /// Opens the card view completed
    /// </summary>
    private void _OpenCardViewCompleted()
    {
        // Hides uiPanel1 and fades the mask out over 0.17 s. When the fade ends, the close
        // throttle is reset, the card is marked opened, the buttons are enabled (close only
        // outside the draw reveal), and the skeleton's playback is resumed.
        this.uiPanel1.gameObject.SetActive(false);

        TweenAlpha tween = TweenAlpha.Begin(this.mask.gameObject, 0.17f, 0f);

        EventDelegate.Set(tween.onFinished, delegate ()
        {
            this._closeButDelay = 100;
            this._isCardOpened = true;
            this.isCardOpening = false;
            if (!this.isDrawCard)
            {
                this.closeButton.enabled = true;
            }

            this.cardInfoButton.enabled = true;
            //fix the bug about idle the monsters in CardView.
            if (this._sklAnimation != null)
            {
                this._sklAnimation.timeScale = 1f;
            }
        });

        // TimeSpan.Seconds logs only the whole-seconds component of the elapsed time.
        UnityEngine.Debug.Log("OpenCard -- Fade Out Completed: " + this._watch.Elapsed.Seconds);
        this._watch.Stop();
        this.isShowing = true;

        // Draw and evolution flows set up QACardView themselves at the end of their sequences.
        if (!this.isDrawCard && !this.isEvolAnimation)
        {
            QACardView.GetInstance().Setup(this._card, null);
        }
    }

    /// <summary>
    /// close card view
    /// </summary>
    public void CloseCardView()
    {
        // Stops any unfinished loads, then, if the throttle allows and the view is showing, fades
        // the mask to black, restores the main menu, hides content and the 3D camera, and finishes
        // through _CloseCardViewCompleted. The skeleton is paused at once so it freezes during the
        // fade.
        this._watch.Reset();
        this._watch.Start();

        // Stopping the coroutine also means its completion callback never runs, so the handle is
        // cleared here.
        if (this.corAddMonster != null)
        {
            this.StopCoroutine(this.corAddMonster);
            this.corAddMonster = null;
        }

        if (this.corLoadBattleScene != null)
        {
            this.StopCoroutine(this.corLoadBattleScene);
            this.corLoadBattleScene = null;
        }

        this.loadingDialog.gameObject.SetActive(false);

        this.isCardOpening = true;
        // Requests made while not showing, or within 100 frames of the previous close, do nothing
        // beyond the steps above.
        if (this._closeButDelay >= 100 && this.isShowing)
        {
            this._closeButDelay = 0;
            if (this._monsEffect != null)
            {
                UnityEngine.Object.Destroy(this._monsEffect);
            }

            this._monsEffect = null;
            TweenAlpha tween = TweenAlpha.Begin(this.mask.gameObject, 0.17f, 1f);
            EventDelegate.Set(tween.onFinished, delegate ()
            {
                this.uiPanel1.gameObject.SetActive(true);
                MenuSceneSingleton<MenuController>.GetInstance().MainContentSetActive(true);
                this.content.SetActive(false);
                this.camera3D.gameObject.SetActive(false);
                this._isCardOpened = false;

                if (this._cardList != null)
                {
                    // Clear empties the very list object that was passed to InitWithCardList.
                    this._cardList.Clear();
                    this._cardList = null;
                }

                this.closeButton.enabled = false;
                this.cardInfoButton.enabled = false;
                this._CloseCardViewCompleted();
            });

            if (this._sklAnimation != null)
            {
                this._sklAnimation.timeScale = 0f;
            }
        }
    }


    /// <summary>
    /// Finishes closing the card view
    /// </summary>
    private void _CloseCardViewCompleted()
    {
        // Runs the close callback first and clears it, then tidies up. The callback may change
        // isShowing, which decides the branch below.
        if (this._closeCallback != null)
        {
            this._closeCallback.SendCallback();
            this._closeCallback = null;
        }

        // While a LuckyDrawACG2016 instance exists, the child named "901(Clone)" under
        // commonSceneHolder is looked up and destroyed.
        if (LuckyDrawACG2016.GetInstance() != null)
        {
            Transform goLoadBattle1 = this.commonSceneHolder.transform.Find("901(Clone)");
            if (goLoadBattle1 != null)
            {
                UnityEngine.Object.Destroy(goLoadBattle1.gameObject);
            }

            Transform goLoadBattle2 = this.commonSceneHolder.transform.Find("901(Clone)");
            if (goLoadBattle2 != null)
            {
                UnityEngine.Object.Destroy(goLoadBattle2.gameObject);
            }
        }

        this.evolPanel.gameObject.SetActive(false);

        // When still showing, as on the usual path from CloseCardView, it only clears isShowing
        // and reverses the mask tween; the monster and backdrop stay until a later load or
        // CleanUpForFalseInit removes them. Otherwise the monster and backdrop are destroyed and
        // the load flags reset.
        if (this.isShowing)
        {
            this.isShowing = false;
            this.maskAlpha.PlayReverse();
        }
        else
        {
            this.CancelInvoke();
            this._isCompleteDark = false;

            if (this.goMonsterObj != null)
            {
                UnityEngine.Object.Destroy(this.goMonsterObj);
                this.goMonsterObj = null;
            }

            if (this.commonScene != null && !this.isShowing)
            {
                UnityEngine.Object.Destroy(this.commonScene);
                this.commonScene = null;
            }

            this.isCardOpening = false;
            this.isMonsterCreated = false;

            GameTools.DoAction(delegate ()
            {
            }, -1f);
        }

        // QACardView is hidden on both branches.
        QACardView.GetInstance().Hide();
    }

    private static Action crc;

    //Card Eliminate Skill Dialog Animation
    public void OpenEliminateDialog()
    {
        // Opens the skill-info dialog with translated texts and fades it in, but only when no
        // panel fade is running, the view is showing, and no scripted animation plays.
        if (this._isPlayingAnimationDialog)
        {
            return;
        }

        if (!this.isShowing)
        {
            return;
        }

        // Avoid showing the dialog while an animation is playing
        if (this.isPlayingAni)
        {
            return;
        }

        this.skillDisplayDialog.gameObject.SetActive(true);
        this._isPlayingAnimationDialog = true;
        this.dialogTitle.text = LM.Text("LABEL_SKILLINFO", TranslationTable.MCSV);
        this.dialogContent1.text = LM.Text("DIALOG_CV_CONTENT1", TranslationTable.MCSV);
        this.dialogContent2.text = LM.Text("DIALOG_CV_CONTENT2", TranslationTable.MCSV);
        this.skillDesBronze.text = LM.Text("DIALOG_CV_INSTRUCTION1", TranslationTable.MCSV);
        this.skillDesSilver.text = LM.Text("DIALOG_CV_INSTRUCTION2", TranslationTable.MCSV);
        this.skillDesGold.text = LM.Text("DIALOG_CV_INSTRUCTION3", TranslationTable.MCSV);
        this.dialogContent3.text = LM.Text("DIALOG_CV_REMIND", TranslationTable.MCSV);
        this.dialogContent1.gameObject.SetActive(true);
        this.dialogContent2.gameObject.SetActive(true);
        this.skillDesBronze.gameObject.SetActive(true);
        this.skillDesSilver.gameObject.SetActive(true);
        this.skillDesGold.gameObject.SetActive(true);

        // The busy flag is cleared when the fade-in finishes.
        AnimationHelper.FadeUIPanel(this.skillDisplayDialog, 0, 1, AnimationTime.MenuTransitionFadeIn, 0f, EaseType.linear, GameTools.CreateCallback(delegate ()
        {
            this._isPlayingAnimationDialog = false;
        }));
    }

    /// <summary>
    /// Runs even when the dialog is not open, as at the start of every opening; the flag stays set
    /// until the fade-out finishes and blocks OpenEliminateDialog meanwhile.
    /// </summary>
    public void CloseEliminateDialog()
    {
        if (this._isPlayingAnimationDialog)
        {
            return;
        }

        this._isPlayingAnimationDialog = true;
        AnimationHelper.FadeUIPanel(this.skillDisplayDialog, 1, 0, AnimationTime.MenuTransitionFadeIn, 0f, EaseType.linear,
            GameTools.CreateCallback(delegate ()
            {
                this._isPlayingAnimationDialog = false;
                this.dialogContent1.gameObject.SetActive(false);
                this.dialogContent2.gameObject.SetActive(false);
                this.skillDesBronze.gameObject.SetActive(false);
                this.skillDesSilver.gameObject.SetActive(false);
                this.skillDesGold.gameObject.SetActive(false);
                this.dialogContent3.gameObject.SetActive(false);
                this.skillDisplayDialog.gameObject.SetActive(false);
            }));
    }

#region ShareDialog

    /// <summary>
    /// open the ensure share dialog
    /// </summary>
    public void OpenShareDialog()
    {
        // Fills the monster name and button labels and fades the dialog in; its completion also
        // clears the shared panel-fade flag.
        this.shareDialog.gameObject.SetActive(true);
        this.monsterName.text = LM.Text("MonsterName_" + this._card.monsterId, TranslationTable.MCSV);
        this.continueL.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
        this.shareL.text = LM.Text("LABEL_SHARE", TranslationTable.MCSV);

        AnimationHelper.FadeUIPanel(this.shareDialog, 0, 1, AnimationTime.MenuTransitionFadeIn, 0f, EaseType.linear, GameTools.CreateCallback(delegate ()
        {
            this._isPlayingAnimationDialog = false;
        }));
    }

    /// <summary>
    /// Close the ensure share dialog
    /// </summary>
    public void CloseShareDialog()
    {
        // Sets isShowing to true once the dialog has faded out, which is how the draw reveal's
        // share dialog hands back a showing view.
        AnimationHelper.FadeUIPanel(this.shareDialog, 1, 0, AnimationTime.MenuTransitionFadeIn, 0f, EaseType.linear,
            GameTools.CreateCallback(delegate ()
            {
                this.shareDialog.gameObject.SetActive(false);
                this.isShowing = true;
            }));
    }

#endregion ShareDialog

    public void GoToInventory()
    {
        // Closes the view first, then shifts the menu's middle content to index 1.
        this.CloseCardView();
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1);
    }

    public void NewCardFBShare()
    {
        // Passes the current card to ShareManager for a Facebook share.
        ShareManager.GetInstance().ShareCard(this._card, ShareLocation.FacebookSDK);
    }

    public void SetCloseCallback(SimpleCallback callback)
    {
        // Replaces any pending close callback.
        this._closeCallback = callback;
    }

#region Draw Card Animation (playing on android seems not correct)

    public void PlayDrawCardCutInAnimationCo2()
    {
        // Starts the draw reveal; the monster and backdrop must already be loaded.
        this.StartCoroutine(this._DrawCardAnimation());
    }

    private IEnumerator _DrawCardAnimation()
    {
        // Plays the draw reveal. It closes any dialog, hides the card UI, enlarges the monster
        // holder with a full glow, and schedules timed steps for the platform, particles, sound
        // and a darkening of the model. It then shakes and pushes the holder, shows the rarity
        // effect with one attack, reopens the UI, plays a Live2D expression and a share offer, and
        // restores the flags.
        DialogManager.GetInstance().CloseDialog();

        MeshRenderer meshRenderer = null;

        // isShowing stays false until the end, so Init and the eliminate dialog stay blocked
        // during the reveal.
        this.isShowing = false;
        this.isPlayingAni = true;
        this._is3DMoving = true;
        this.closeButton.enabled = false;
        // Only the rarity effect's z changes, to -100.
        this.goRarityObj.transform.localPosition = GameTools.V3(this.goRarityObj.transform.localPosition.x, this.goRarityObj.transform.localPosition.y, -100f);
        this.evolPanel.gameObject.SetActive(true);
        this.cardview3DRotationHolder.transform.localRotation = Quaternion.Euler(GameTools.V3(7f, 0f, 0f));
        this.l2dHolder.SetActive(false);
        this.goMonsterHolder.SetActive(true);
        // The holder starts at 1.45 times size and is tweened back to 1 over 1.33 s by the first
        // timed step.
        this.goMonsterHolder.transform.localScale = GameTools.V3(1.45f);
        this.glow.transform.localScale = GameTools.V3(100f);
        this.glow.alpha = 1f;
        this.frontPanel.alpha = 0f;
        this.drawCardMask.gameObject.SetActive(false);
        yield return 1;

        GameObject comParticle = null;
        GameObject rarityParticle = null;
        // Each DoAction delay counts from when it is scheduled, so this step runs 0.75 s in, while
        // the coroutine continues to its own 2.22 s wait.
        GameTools.DoAction(
            delegate ()
            {
                // Relies on commonScene carrying a CardBackground component.
                CardBackground cw = this.commonScene.GetComponent<CardBackground>();
                this.platform = cw.platform.GetChild(0);
                this.platform.localPosition = GameTools.V3(0F, -1.567368f, -12.89051f);
                this.platform.parent.localPosition = Vector3.zero;
                // meshRenderer is set only when _sklAnimation exists, and the lines below use it
                // in every case, so the monster must have been loaded by _LoadCompleted first.
                if (this._sklAnimation != null)
                {
                    meshRenderer = this._sklAnimation.GetComponent<MeshRenderer>();
                    meshRenderer.material.shader = this.specialShader;
                    meshRenderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                    this.drawCardMask.transform.localPosition = Vector3.zero;
                }

                this.glow.gameObject.SetActive(true);
                TweenAlpha.Begin(this.glow.gameObject, 0.67f, 0f);

                Go.to(this.goMonsterHolder.transform, 1.33f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.Linear));
                // Screen position of the monster's hit point, used to place the particles.
                Vector3 pos = this.camera3D.WorldToScreenPoint(meshRenderer.transform.parent.transform.parent.GetComponent<MonsterPrefabData>().goHitPoint.transform.position);


                // Maps a screen offset from the centre to UI units. Example: UIRoot 640 × 1136,
                // screen 1080 × 1920, hit point at (810, 960): scaleX = 640 / 1080 ≈ 0.593, so
                // ratioX = (810 - 540) / 2 × 0.593 ≈ 80 and ratioY = 0.
                Single width = this.mainUIRoot.manualWidth;
                Single height = this.mainUIRoot.manualHeight;

                Single screenWidth = Screen.width;
                Single screenHeight = Screen.height;
                Single scaleX = width / screenWidth;
                Single scaleY = height / screenHeight;

                Single ratioX = (pos.x - screenWidth / 2) / 2 * scaleX;
                Single ratioY = (pos.y - screenHeight / 2) / 2 * scaleY;

                Vector3 vector = GameTools.V3(ratioX, ratioY, 0);

                // Copies of the particle templates become children of this view at the mapped
                // point; the rarity copy turns on the child that matches the card's rarity.
                comParticle = GameTools.AddChild(this.gameObject, this.goCommonParticle, true);
                comParticle.transform.localPosition = vector;
                comParticle.SetActive(true);

                rarityParticle = GameTools.AddChild(this.gameObject, this.goRarityParticle, true);
                rarityParticle.transform.localPosition = vector;
                rarityParticle.gameObject.SetActive(true);
                rarityParticle.transform.GetChild((Int32)this._card.monster.rarity).gameObject.SetActive(true);
                this.goRarityParticle.gameObject.SetActive(true);

                this.goRarityParticle.transform.position = this.goRarityParticle.transform.TransformPoint(meshRenderer.transform.parent.transform.parent.GetComponent<MonsterPrefabData>().goHitPoint.transform.position);
            }
            , 0.75f);
        // Rarity sound 1.9 s after scheduling.
        GameTools.DoAction(
            delegate ()
            {
                BaseSingleton<AudioManager>.GetInstance().PlaySfx(this._card.monster.rarityEffectSoundID);
            }
            , 1.9f);
        // At 1.6 s the model's material colour tweens to black over 0.68 s.
        GameTools.DoAction(
            delegate ()
            {
                Go.to(meshRenderer.material, 0.68f, new GoTweenConfig().materialColor(new Color(0, 0, 0, 1)));
            }
            , 1.6f);
        // At 2.5 s the common particle template is switched off.
        GameTools.DoAction(
            delegate ()
            {
                this.goCommonParticle.SetActive(false);
            }
            , 2.5f);
        // The coroutine resumes after 2.22 s, before the 2.5 s step above has fired.
        yield return new WaitForSeconds(2.22f);

        //go to set card
        Go.to(this.cardview3DRotationHolder.transform, 0.55f, new GoTweenConfig().shake(Vector3.one * 0.01f));

        // After 0.575 s the rotation holder is tweened to z -1000 over 0.1 s.
        GameTools.DoAction(
            delegate ()
            {
                TweenPosition.Begin(this.cardview3DRotationHolder, 0.1f, GameTools.V3(0, 0, -1000));
            }
            , 0.575f);
        yield return new WaitForSeconds(0.25f);
        // 0.25 s after scheduling, the rarity effect for this card shows and the attack plays
        // once.
        GameTools.DoAction(
            delegate ()
            {
                this.goRarityObj.transform.GetChild((Int32)this._card.monster.rarity).gameObject.SetActive(true);
                if (this._sklAnimation != null)
                {
                    this.StartCoroutine(this._PlayAttackOnce());
                }
            }
            , 0.25f);
        yield return CoroutineReturnHelper.shortWait0200;
        // Masks slide open, the front panel becomes visible a frame later, and the Live2D holder
        // after a short wait.
        this.FadeOutMask(true);

        yield return 1;
        this.frontPanel.alpha = 1f;

        yield return CoroutineReturnHelper.shortWait0020;
        this.l2dHolder.SetActive(true);

        yield return CoroutineReturnHelper.shortWait0100;

        // All draw masks, the glow and the rarity particles are switched off once the reveal is
        // done.
        this.drawCardMask.SetActive(false);
        this.drawCardTopMask.SetActive(false);
        this.drawCardBotMask.SetActive(false);
        this.glow.gameObject.SetActive(false);

        this.goRarityParticle.gameObject.SetActive(false);
        this.goRarityParticle.transform.GetChild((Int32)this._card.monster.rarity).gameObject.SetActive(false);
        // Six or more stars play an ecstatic yellow expression, four or five a happy pink one,
        // fewer none.
        if (Live2DManager.GetInstance() != null)
        {
            if (this._card.monster.star >= 6)
            {
                Live2DManager.GetInstance().PlayL2DExpression("ecstatic", L2DExpressionColor.Yellow);
            }
            else if (this._card.monster.star >= 4)
            {
                Live2DManager.GetInstance().PlayL2DExpression("happy", L2DExpressionColor.Pink);
            }
        }

        yield return CoroutineReturnHelper.shortWait0100;
        // Clears every rarity child shown above.
        for (Int32 i = 0; i < 5; i++)
        {
            this.goRarityObj.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Cards not yet collected with at least 4 stars open the share dialog, and closing
        // QACardView also closes that dialog.
        if (YPData.userData.notCollectedMonsterIds.Contains(this._card.monsterId) && this._card.monster.star >= 4)
        {
            this.OpenShareDialog();
            QACardView.GetInstance().Setup(this._card, delegate ()
            {
                this.CloseShareDialog();
            });
        }
        else
        {
            QACardView.GetInstance().Setup(this._card, null);
        }

        // The view counts as showing again, and tilt and the eliminate dialog work once more.
        this.isShowing = true;
        this._is3DMoving = false;
        this.isPlayingAni = false;

        BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.MAP_BGM, true, 0.3f);

        // Inside LuckyDrawACG2016 the close callback runs here, once, instead of on close.
        if (LuckyDrawACG2016.GetInstance() != null && this._closeCallback != null)
        {
            this._closeCallback.SendCallback();
            this._closeCallback = null;
        }

        yield return CoroutineReturnHelper.shortWait0025;
        // The close button becomes usable only after a final short wait.
        this.closeButton.enabled = true;

        // Fix the issue when user draws two same monsters in a row
        this.isDrawCard = false;
    }

    public void EnsureMonsterTexture()
    {
        // Needs _sklAnimation to be set; gives the monster its own material instance with the
        // special shader.
        this._monsterMeshRender = this._sklAnimation.GetComponent<MeshRenderer>();
        this._monsterMeshRender.material.shader = this.specialShader;
    }

    /// <summary>
    /// Fades the out mask.
    /// </summary>
    /// <param name="isOn">If set to <c>true</c> is on.</param>
    private void FadeOutMask(Boolean isOn)
    {
        // Only acts when isOn is true. It sizes and places the top and bottom masks by content
        // width relative to 640 and fades both out over 0.6 s, then slides the full mask to x 2000
        // over 0.45 s. Example: content width 720 gives factor 1.125, top width 787.5 at y = 486 -
        // 31.25 - status bar height, bottom width 900 at y = -418.75.
        if (isOn)
        {
            this.drawCardTopMask.transform.localScale = new Vector3(700f * GameMaths.GetContentWidthAndHeight().x / 640,
                this.drawCardTopMask.transform.localScale.y,
                this.drawCardTopMask.transform.localScale.z);
            this.drawCardTopMask.transform.localPosition = new Vector3(
                this.drawCardTopMask.transform.localPosition.x,
                486 - 250 * (GameMaths.GetContentWidthAndHeight().x / 640 - 1) - GameTools.GetStatusBarHeight(),
                this.drawCardTopMask.transform.localPosition.z);

            this.drawCardTopMask.SetActive(true);
            TweenAlpha.Begin(this.drawCardTopMask, 0.6f, 1f, 0f);

            this.drawCardBotMask.transform.localScale = new Vector3(800f * GameMaths.GetContentWidthAndHeight().x / 640,
                this.drawCardBotMask.transform.localScale.y,
                this.drawCardBotMask.transform.localScale.z);
            this.drawCardBotMask.transform.localPosition = new Vector3(
                this.drawCardBotMask.transform.localPosition.x, -450 + 250 * (GameMaths.GetContentWidthAndHeight().x / 640 - 1),
                this.drawCardBotMask.transform.localPosition.z);


            this.drawCardBotMask.SetActive(true);
            TweenAlpha.Begin(this.drawCardBotMask, 0.6f, 1f, 0f);

            this.drawCardMask.SetActive(true);
            this.drawCardMask.transform.localPosition = GameTools.V3(0, 0, -1);

            TweenPosition.Begin(this.drawCardMask, 0.45f, GameTools.V3(2000, 0, -1));
        }
    }

    /// <summary>
    /// Returns hitPtV3 divided by cwSize in each component. Example: (4, 2, 0) with cwSize 2 gives
    /// (2, 1, 0).
    /// </summary>
    private Vector3 SetupCentralPoint(Renderer monsterRenderer, Vector3 hitPtV3, Single cwSize)
    {
        Bounds b = monsterRenderer.bounds;
        b.Encapsulate(monsterRenderer.bounds);
        Vector3 i = (b.min + b.max) / 2f * cwSize;
        i = hitPtV3 / cwSize;
        return i;
    }

#endregion

    public void CloseCardInfo()
    {
        // Does nothing when the info panel is already closed.
        if (this._isCardInfoOpened)
        {
            this.StartCoroutine(this._CloseCardInfo());
        }
    }

    private void _ToggleCardInfo()
    {
        // Taps are ignored while the panel tweens or a scripted animation plays; otherwise the
        // panel opens or closes and the matching Cancel or Click sound id is set on playSound.
        if (this._isCardInfoTweening || this.isPlayingAni)
        {
            return;
        }

        if (this._isCardInfoOpened)
        {
            this.playSound.sfxId = SFXUI.Cancel;
            this.StartCoroutine(this._CloseCardInfo());
        }
        else
        {
            this.playSound.sfxId = SFXUI.Click;

            this.StartCoroutine(this._OpenCardInfo());
        }
    }

    private IEnumerator _OpenCardInfo()
    {
        // All eight tweens restart from factor 0 and play forward together.
        this._isCardInfoTweening = true;

        this.statsTweenPosition.tweenFactor = 0;
        this.statsTweenPosition.PlayForward();

        this.activeTweenPosition.tweenFactor = 0;
        this.activeTweenPosition.PlayForward();

        this.eliminateTweenPosition.tweenFactor = 0;
        this.eliminateTweenPosition.PlayForward();

        this.leaderTweenPosition.tweenFactor = 0;
        this.leaderTweenPosition.PlayForward();

        this.activeTweenAlpha.tweenFactor = 0;
        this.activeTweenAlpha.PlayForward();

        this.eliminateTweenAlpha.tweenFactor = 0;
        this.eliminateTweenAlpha.PlayForward();

        this.leaderTweenAlpha.tweenFactor = 0;
        this.leaderTweenAlpha.PlayForward();

        this.decoTweenPosition.tweenFactor = 0;
        this.decoTweenPosition.PlayForward();
        // The panel counts as open only after the wait, and only then does the change-skill
        // button's collider get enabled.
        yield return CoroutineReturnHelper.shortWait0030;
        this._isCardInfoTweening = false;
        this._isCardInfoOpened = true;
        this.UpdateSkillDescription();
    }

    private IEnumerator _CloseCardInfo()
    {
        // Plays all eight tweens back; after the wait the panel is marked closed and the first
        // skill is shown again.
        this._isCardInfoTweening = true;
        this.statsTweenPosition.PlayReverse();
        this.activeTweenPosition.PlayReverse();
        this.eliminateTweenPosition.PlayReverse();
        this.leaderTweenPosition.PlayReverse();
        this.activeTweenAlpha.PlayReverse();
        this.eliminateTweenAlpha.PlayReverse();
        this.leaderTweenAlpha.PlayReverse();
        this.decoTweenPosition.PlayReverse();
        yield return CoroutineReturnHelper.shortWait0030;
        this._isCardInfoTweening = false;
        this._isCardInfoOpened = false;
        this._skillIndex = CardViewActiveSkillIndex.FirstSkill;
        this.UpdateSkillDescription();
    }

    public void OnChatBotButtonClicked()
    {
        // Shows the Live2D chat character.
        Live2DManager.GetInstance().Show();
    }

    public void OnSkillInfoButtonClicked()
    {
        this._ToggleCardInfo();
    }

    public void OnCloseButtonClicked()
    {
        // Ignored during evolution and while ABLoader is downloading or loading, so a close cannot
        // interrupt those.
        if (this.isEvolAnimation)
        {
            return;
        }

        if (ABLoader.GetInstance() != null)
        {
            if (ABLoader.GetInstance().isDownloading || ABLoader.GetInstance().isLoading)
            {
                return;
            }
        }

        this.CloseCardView();
    }

    public void OnPlayAttackButtonClicked()
    {
        // Also called by the evolution sequence; the coroutine's guard prevents overlapping
        // attacks.
        this.StartCoroutine(this._PlayAttackOnce());
    }

    private IEnumerator _PlayAttackOnce()
    {
        // Plays the skeleton's "attack" animation once, queues a looping idle_A behind it, and
        // keeps the guard set for the attack's duration. Without an attack animation the guard
        // clears at once.
        if (!this._isPlayingAttackAnimation)
        {
            this._isPlayingAttackAnimation = true;
            Spine.Animation attackAnim = this._sklAnimation.skeleton.Data.FindAnimation("attack");
            if (attackAnim != null)
            {
                this._sklAnimation.state.SetAnimation(0, attackAnim, false);
                // Queued on the same track with no delay, so idle resumes as soon as the attack
                // ends.
                this._sklAnimation.state.AddAnimation(0, "idle_A", true, 0f);
                yield return new WaitForSeconds(attackAnim.Duration);
            }

            this._isPlayingAttackAnimation = false;
        }
    }
}
