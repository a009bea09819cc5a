/*
 * Runs the card upgrade result screen. Play stores the old and new cards and the merge experience
 * after the result-type multiplier, marks playback as running and starts StartMoveIn. StartMoveIn
 * loads the monster model and the effect prefabs, plays the staged collect, flash and wording
 * effects, and then hands off to _NewFinalResult, which shows the final level, stats and
 * experience. The _isPlaying field is shared by the coroutines and the input handlers: 1 while
 * effects run, 2 once the result is shown and a tap or the confirm button may dismiss it, and 0
 * after StartMoveOut. MoveOut stops every coroutine, restores the camera and fades the panel out,
 * while MoveOutQuick does the same cleanup at once without a fade. Effect instances are kept in
 * fields so that FreeEffectPrefab and freeEffectRubbish can destroy or hide them at any stage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class UpgradeAnimation : MonoBehaviour
{
	/// <summary>
	/// Playback phase: 0 idle, 1 effects running (holding the mask speeds time up), 2 result shown
	/// and waiting to be dismissed. The dialog callbacks in afterLevelEffect move it to 2, and
	/// StartMoveOut and MoveOutQuick reset it to 0.
	/// </summary>
	private int _isPlaying;

	public GameObject goAnimationHolder;
	public GameObject goBottomHolder;
	public GameObject goBottomPart;
	public GameObject goMonsterHolder;
	public GameObject goTrailPanel;
	public GameObject[] trailEffectArr;

	/// <summary>
	/// Per-slot icons shown by _CardAnimation when a material card flies off. They are indexed in
	/// step with cardBtnArr, so this array needs at least as many entries.
	/// </summary>
	public UISprite[] emptyIconArr;
	/// <summary>
	/// Per-slot effects placed at the x of the matching card in cardBtnArr; MoveOut and
	/// MoveOutQuick hide all of them.
	/// </summary>
	public GameObject[] onCardEffectArr;

	/// <summary>
	/// Its callback and caption are replaced in each phase: skip while levels fill in
	/// StartUpgradeAnimation, and continue (MoveOut) once a result is shown.
	/// </summary>
	public SimpleButton confirmBtn;

	public UISprite mask;
	public SimpleButton maskButton;
	public UIPanel animationPanel;
	public UIPanel bottomPanel;

	/// <summary>
	/// Material slots. Only slots whose buttonData type is SelectMonster count toward
	/// _materialCount and take part in _CardAnimation; slots with null buttonData are skipped.
	/// </summary>
	public CardButton[] cardBtnArr;
	public CardButton selectCardBtn;
	public UILabel mergePerLabel;
	public UILabel mergeCoinLabel;
	public UILabel selectCardMaxLvLabel;
	public UILabel lvMidLabel;
	public MHLabel toLvLabel;
	public MHLabel selectCardCurrentLvLabel;
	public MHLabel selectCardHpLabel;
	public MHLabel selectCardAtkLabel;
	public MHLabel selectCardRecLabel;
	public MHLabel mergeExpLabel;
	public MHLabel nextLevelExpLabel;
	public MHLabel resultTypeMsg;
	public UISprite upgradeExpBar;
	public UITexture powerUpTexture;
	public UITexture[] powerUpTextureArr;
	public UILabel resultTypeLabel;

	/// <summary>
	/// Copy of the old card with the raw, unmultiplied merge experience applied, built in Play.
	/// _NewFinalResult and _ExpBarAnimation compare it with _newCard to decide whether a bonus bar
	/// animation runs and where that animation starts.
	/// </summary>
	Card _normalCard = null;
	/// <summary>
	/// _oldCard is the card before the upgrade and _newCard is the result supplied by the caller;
	/// every result label is driven by the level, stat and experience differences between them.
	/// </summary>
	Card _oldCard = null;
	Card _newCard = null;
	/// <summary>
	/// Merge experience after the result-type multiplier; this is the total shown in the "+ n EXP"
	/// label on the result.
	/// </summary>
	int _mergeExp = 0;

	public GameObject goExplosionOnTarget;
	public GameObject goExplosionOnBK;

	//----------------------------------------------------
	bool _isUpgrading;
	/// <summary>
	/// Set by DimTheConfirmBut and cleared at the end of StartMoveOut; MoveOutQuick leaves it
	/// unchanged.
	/// </summary>
	public bool isUpgrading {
		get {
			return _isUpgrading;
		}
		set {
			_isUpgrading = value;
		}
	}

	//## ANIMATION ------------------------------------------
	GameObject _goMonsterObj;
	SkeletonAnimation _animator;
	int _materialCount = 0;	

	/// <summary>
	/// Original local scale of the skeleton, captured in InitMonsterPrefab before the skeleton is
	/// reset to unit scale; the lock and hit point positions are divided by it component by
	/// component.
	/// </summary>
	public Vector3 compensateScale = new Vector3();	

	/// <summary>
	/// Multiplier on Time.deltaTime for the bar fills. With the default 1.0, an empty-to-full bar
	/// takes one second of scaled time, which is about a third of a second in real time while the
	/// mask is held and timeScale is 3.
	/// </summary>
	public float animationTime = 1.0f;
	/// <summary>
	/// Phase marker; SkipUpgrade acts only while the per-level Upgrade phase is running.
	/// </summary>
	enum AnimationState
	{
		MoveIn,
		Upgrade,
		FinalLevel,
		MoveOut
	};
	AnimationState state;
	UpgradeResultType _resultType = UpgradeResultType.Normal;
	/// <summary>
	/// Checked in StartMoveIn, which waits while it is positive after the collect step and after
	/// the wording step; it is reset to 0 just before the collect effect.
	/// </summary>
	int _tailCnt = 0;
	/// <summary>
	/// Bottom panel depth and render queue saved by BackupBottomPanelInfo, restored by
	/// StartMoveOut's fade callback or directly by MoveOutQuick.
	/// </summary>
	int _oldDepth = 0;
	int _oldRenderQ = 0;



	/// <summary>
	/// Live effect instances. FreeEffectPrefab destroys them and freeEffectRubbish only hides them.
	/// _obj4 is the exception: it points at one of completeWordings, so it is only ever deactivated
	/// and never destroyed.
	/// </summary>
	GameObject _obj3A;
	GameObject _obj3B;
	GameObject _obj3C;
	GameObject _obj3D01;
	GameObject _obj3D02;
	GameObject _obj3D0F;
	GameObject _obj4;
	GameObject _obj5A;
	GameObject _obj5A2;
	GameObject _obj5B;
	GameObject _obj5D1;
	GameObject _obj5D2;
	GameObject _obj5D3;

	/// <summary>
	/// Cached prefab assets used by LoadEffectPrefab. Only fields that are still null get loaded,
	/// so later upgrades reuse these assets until FreeEffectPrefab(true) drops the references.
	/// </summary>
	GameObject _prefab2;
	GameObject _prefab3A;
	GameObject _prefab3B;
	GameObject _prefab3C;
	GameObject _prefab3D01;
	GameObject _prefab3D02;
	GameObject _prefab3D0F;
	/// <summary>
	/// Result wording objects that StartMoveIn picks by result type: index 0 for Normal, 1 for
	/// Double and 2 for OneHaft. Each one needs a first child that carries an Animator.
	/// </summary>
	public GameObject[] completeWordings;
	GameObject _prefabsA;
	GameObject _prefabsB;
	GameObject _prefabsC;
	GameObject _prefabsD;
	GameObject _prefabsE;
	GameObject _prefabsM;

	GameObject _prefab5A;
	GameObject _prefab5A2;
	GameObject _prefab5B;
	GameObject _prefab5C;
	GameObject _prefab5D;
	/// <summary>
	/// Path effect instantiated at the monster lock point in StartMoveIn and destroyed through
	/// newAddObj once the step-four instances exist.
	/// </summary>
	GameObject objSPM;
	/// <summary>
	/// Camera position that SkipUpgrade and MoveOut restore, because stopping Shake early can leave
	/// the camera displaced.
	/// </summary>
	Vector3 _cameraPos;
	/// <summary>
	/// Clears and hides the result message and the mask, then wires the mask button so that
	/// pressing it fast-forwards playback and releasing it restores normal speed or dismisses the
	/// result.
	/// </summary>
	public void Start()
	{
		resultTypeMsg.text = string.Empty;

		// Moves the message to x 255 and keeps its y and z.
		resultTypeMsg.transform.localPosition = new Vector3(255, resultTypeMsg.transform.localPosition.y, resultTypeMsg.transform.localPosition.z);
		mask.gameObject.SetActive(false);
		resultTypeMsg.gameObject.SetActive(false);
		maskButton.Init(GameTools.CreateCallback( () => MaskOnPress(true)), EventTriggerType.PointerDown);
		maskButton.AddCallback(GameTools.CreateCallback( () => MaskOnPress(false)), EventTriggerType.PointerUp);
	}
	public GameObject mainFireBall;
	/// <summary>
	/// Material fireballs. InitMonsterPrefab switches on the first _materialCount of them and
	/// StartMoveOut hides indexes 0 to 4, so the array must hold at least five entries.
	/// </summary>
	public GameObject[] mainFireBallArr;
	public GameObject finalSuccess;
	public GameObject finalAmazing;
	public GameObject finalPerfect;
	public GameObject flashTextPrefab;
	public GameObject expBarEffect;
	public GameObject levelUpEffect;
	public UISprite levelUpEffectSpirte1;
	public UISprite levelUpEffectSpirte2;
	/// <summary>
	/// Animator on the first child of the chosen wording object. StartMoveOut and MoveOutQuick hide
	/// its GameObject only when this has been set.
	/// </summary>
	Animator sucess1;
	public GameObject[] levelupEffectArr;
	//----------------------------------------------
	public bool IsPlayingUpgradeAnimation()
	{
		if (_isPlaying == 2)
		{
			MoveOut(false);
		}
		return _isPlaying == 1;
	}
	/// <summary>
	/// A press while effects run sets the time scale to 3. Any release, or a press in any other
	/// phase, sets it back to 1 and dismisses the result if one is waiting. For example, a press
	/// and then a release during phase 1 give speed 3 and then speed 1 without dismissing anything.
	/// </summary>
	public void MaskOnPress(bool isPress)
	{
		Debug.Log("_isPlaying == " + _isPlaying);

		if (isPress && _isPlaying == 1)
		{
			Time.timeScale = 3.0f;
		}
		else
		{
			Time.timeScale = 1.0f;

			if (_isPlaying == 2)
			{
				MoveOut(false);
			}
		}
	}
	/// <summary>
	/// Marks the screen as upgrading and dims and disables the confirm button. The button is
	/// enabled again only when a later phase reinitialises it, or when MoveOutQuick runs.
	/// </summary>
	public void DimTheConfirmBut()
	{
		isUpgrading = true;

		//----------------------------------------------
		confirmBtn.GetComponent<UISprite>().color = PublicColor.Dim;
		confirmBtn.GetComponent<BoxCollider>().enabled = false;
		confirmBtn.uiLabel.color = PublicColor.Dim;
		
	}
	//##### ANIMATION --------
	public void Play(Card oldCard, Card newCard, int mergeExp, UpgradeResultType type)
	{
		// The camera position is captured first so that the shake can be undone if playback is
		// skipped or closed partway.
		_cameraPos = UICamera.currentCamera.transform.position;

		resultTypeMsg.text = string.Empty;


		_resultType = type;
		
		// _normalCard gets the merge experience before the multiplier below is applied, so it
		// represents the card the upgrade would give at Normal.
		_normalCard = oldCard.getCopy();
		_normalCard = _normalCard.CreateCardWithExpOffset(mergeExp);

		// Example: 101 exp becomes (int)151.5 = 151 for OneHaft and 202 for Double; Normal, or any
		// other type, leaves the value unchanged.
		switch (type) {
		case UpgradeResultType.Normal:
			mergeExp = 1 * mergeExp;
			break;
		case UpgradeResultType.OneHaft:
			mergeExp = (int)((float)mergeExp * 1.5f);
			break;
		case UpgradeResultType.Double:
			mergeExp = 2 * mergeExp;
			break;
		}

		Debug.Log ("_resultType == " + _resultType);
		Debug.Log ("mergeExp == " + mergeExp);
	
		// Clears the inventory's material selection now that the cards are about to be consumed;
		// StartMoveOut and MoveOutQuick clear it again.
		MenuSceneSingleton<InventoryController>.GetInstance().materialDic.Clear();
		// Playback is marked as running before StartMoveIn starts, so the mask can speed it up and
		// IsPlayingUpgradeAnimation reports true.
		_isPlaying = 1;
		
		state = AnimationState.MoveIn;
		
		selectCardMaxLvLabel.text = oldCard.maxLevel.ToString();

		Card upCard = oldCard.getCopy();
		Card nextLvCard = upCard.CreateCardByLevel(oldCard.level + 1);

		_oldCard = oldCard;
		_newCard    = newCard;
		_mergeExp = mergeExp;
		
		// StartMoveIn starts InitMonsterPrefab before its first yield, and that coroutine reads
		// _newCard.monsterId, so the card fields above must already be assigned.
		StartCoroutine( StartMoveIn(oldCard));
		
		// The selected-card button shows the pre-upgrade card until the level steps or the final
		// result replace it.
		selectCardBtn.buttonData.card = oldCard;
		selectCardBtn.Init(selectCardBtn.buttonData,null, true, true);

		selectCardBtn.ShowSkillInfo();

		
		Debug.Log ("_newCard.exp == " + _newCard.exp);
		Debug.Log ("_newCard.exp + 1 Lv == " + _newCard.LevelToExp(_newCard.level + 1));
	}
	
	/// <summary>
	/// Acts only during the per-level phase. It stops every coroutine on this component, including
	/// a running Shake, puts the camera back where it was, and jumps straight to the final result.
	/// </summary>
	private void SkipUpgrade()
	{
		if(state == AnimationState.Upgrade){
			StopAllCoroutines();
			UICamera.currentCamera.transform.position = _cameraPos;
			StartCoroutine(_NewFinalResult());
		}
	}
	
	/// <summary>
	/// Hides the current wording, destroys any leftover instances while keeping the cached assets
	/// (FreeEffectPrefab with false), and then loads only the assets that are still missing.
	/// </summary>
	public void LoadEffectPrefab()
	{
		if(_obj4 != null)
		{
			_obj4.SetActive(false);
		}
		_obj4 = null;

		FreeEffectPrefab(false);
		
		if(_prefab2 == null)
			_prefab2 = Resources.Load("Prefabs/UpgradeEffAni/UI_part1b") as GameObject;
		
		if(_prefab3A == null)
			_prefab3A = Resources.Load("Prefabs/UpgradeEffAni/UI_UpgradeMain_Collecting") as GameObject;
		if(_prefab3B == null)
			_prefab3B = Resources.Load("Prefabs/UpgradeEffAni/UI_part3_B_Back") as GameObject;
		if(_prefab3C == null)
			_prefab3C = Resources.Load("Prefabs/UpgradeEffAni/UI_part3_C_Front") as GameObject;
		
		if(_prefab3D01 == null)
			_prefab3D01 = Resources.Load("Prefabs/UpgradeEffAni/UI_part3_D_Back01") as GameObject;
		if(_prefab3D02 == null)
			_prefab3D02 = Resources.Load("Prefabs/UpgradeEffAni/UI_part3_D_Back02") as GameObject;
		if(_prefab3D0F == null)
			_prefab3D0F = Resources.Load("Prefabs/UpgradeEffAni/UI_part3_D_Front") as GameObject;
		
		// Prefab fields A to E all load the same resource path, so they end up holding the same
		// asset.
		if(_prefabsA == null)
			_prefabsA = Resources.Load("Prefabs/UpgradeEffAni/UI_part2s_common2") as GameObject;
		if(_prefabsB == null)
			_prefabsB = Resources.Load("Prefabs/UpgradeEffAni/UI_part2s_common2") as GameObject;
		if(_prefabsC == null)
			_prefabsC = Resources.Load("Prefabs/UpgradeEffAni/UI_part2s_common2") as GameObject;
		if(_prefabsD == null)
			_prefabsD = Resources.Load("Prefabs/UpgradeEffAni/UI_part2s_common2") as GameObject;
		if(_prefabsE == null)
			_prefabsE = Resources.Load("Prefabs/UpgradeEffAni/UI_part2s_common2") as GameObject;
		if(_prefabsM == null)
			_prefabsM = Resources.Load("Prefabs/UpgradeEffAni/UI_PathX15") as GameObject;
		
		if(_prefab5A == null)
			_prefab5A = Resources.Load("Prefabs/UpgradeEffAni/UI_part5_bar") as GameObject;
		if(_prefab5A2 == null)
			_prefab5A2 = Resources.Load("Prefabs/UpgradeEffAni/UI_part5_levelup") as GameObject;
		if(_prefab5B == null)
			_prefab5B = Resources.Load("Prefabs/UpgradeEffAni/UI_part5_icon") as GameObject;
		if(_prefab5C == null)
			_prefab5C = Resources.Load("Prefabs/UpgradeEffAni/UI_part5_levelup") as GameObject;
		if(_prefab5D == null)
			_prefab5D = Resources.Load("Prefabs/UpgradeEffAni/UI_part5_effect2") as GameObject;
	}
	
	/// <summary>
	/// Destroys every live effect instance and nulls its field, so a second call does nothing for
	/// objects already freed.
	/// </summary>
	public void FreeEffectPrefab(bool freePerfab = true)
	{
		if(_obj3A != null)	DestroyObject(_obj3A);
		_obj3A = null;
		
		if(_obj3B != null)	DestroyObject(_obj3B);
		_obj3B = null;
		
		if(_obj3C != null)	DestroyObject(_obj3C);
		_obj3C = null;
		
		if(_obj3D01 != null)	DestroyObject(_obj3D01);
		_obj3D01 = null;
		
		if(_obj3D02 != null)	DestroyObject(_obj3D02);
		_obj3D02 = null;
		
		if(_obj3D0F != null)	DestroyObject(_obj3D0F);
		_obj3D0F = null;
		
		// _obj4 is a scene wording object rather than an instance, so it is hidden and released
		// instead of destroyed.
		if(_obj4 != null){
			_obj4.SetActive(false);
		}
		_obj4 = null;
		
		if(_obj5A != null)	DestroyObject(_obj5A);
		_obj5A = null;
		
		if(_obj5A2 != null)	DestroyObject(_obj5A2);
		_obj5A2 = null;
		
		if(_obj5B != null)	DestroyObject(_obj5B);
		_obj5B = null;
		
		if(_obj5D1 != null)	DestroyObject(_obj5D1);
		_obj5D1 = null;
		
		if(_obj5D2 != null)	DestroyObject(_obj5D2);
		_obj5D2 = null;
		
		if(_obj5D3 != null)	DestroyObject(_obj5D3);
		_obj5D3 = null;
		
		// With freePerfab true, the cached asset references are dropped as well, so the next
		// LoadEffectPrefab loads them again from Resources.
		if(freePerfab)
		{
			_prefab2 = null;
			_prefab3A = null;
			_prefab3B = null;
			_prefab3C = null;
			_prefab3D01 = null;
			_prefab3D02 = null;
			_prefab3D0F = null;
			_prefabsA = null;
			_prefabsB = null;
			_prefabsC = null;
			_prefabsD = null;
			_prefabsE = null;
			_prefabsM = null;
			
			_prefab5A = null;
			_prefab5A2 = null;
			_prefab5B = null;
			_prefab5C = null;
			_prefab5D = null;
		}
		
	}
	
	/// <summary>
	/// Undoes the label layout that StartUpgradeAnimation applies and hides the leftover effects.
	/// The pivot check means each label is shifted back only once: a label that already has a Right
	/// pivot keeps its anchors, so the method can run more than once.
	/// </summary>
	private void freeEffectRubbish()
	{

		var hpWidget = selectCardHpLabel.GetComponent<UIWidget>();
		if(hpWidget.pivot == UIWidget.Pivot.Center)
		{
			hpWidget.pivot = UIWidget.Pivot.Right;
			var rect = selectCardHpLabel.GetComponent<UIRect>();
			// Example: anchors at 100 and 200 become 60 and 160, which reverses the +40 that
			// StartUpgradeAnimation added when it centred the label.
			rect.leftAnchor.absolute -= 40;
			rect.rightAnchor.absolute -= 40;
			rect.UpdateAnchors();
		}

		var atkWidget = selectCardAtkLabel.GetComponent<UIWidget>();
		if(atkWidget.pivot == UIWidget.Pivot.Center)
		{
			atkWidget.pivot = UIWidget.Pivot.Right;
			var rect = selectCardAtkLabel.GetComponent<UIRect>();
			rect.leftAnchor.absolute -= 40;
			rect.rightAnchor.absolute -= 40;
			rect.UpdateAnchors();
		}

		var recWidget = selectCardRecLabel.GetComponent<UIWidget>();
		if(recWidget.pivot == UIWidget.Pivot.Center)
		{
			recWidget.pivot = UIWidget.Pivot.Right;
			var rect = selectCardRecLabel.GetComponent<UIRect>();
			rect.leftAnchor.absolute -= 40;
			rect.rightAnchor.absolute -= 40;
			rect.UpdateAnchors();
		}


		resultTypeMsg.text = string.Empty;

		// The mask button is disabled here; Start is the only place in this component that wires
		// its callbacks.
		maskButton.enabled = false;

		if(_obj3A != null){
			_obj3A.SetActive(false);
		}
		
		if(_obj3B != null){
			_obj3B.SetActive(false);
		}
		
		if(_obj3C != null){
			_obj3C.SetActive(false);
		}
		
		if(_obj3D01 != null){
			_obj3D01.SetActive(false);
		}
		
		if(_obj3D02 != null){
			_obj3D02.SetActive(false);
		}
		
		if(_obj3D0F != null){
			_obj3D0F.SetActive(false);
		}
		
		if(_obj4 != null){
			_obj4.SetActive(false);
		}
		if(_obj5A != null){
			_obj5A.SetActive(false);
		}
		if(_obj5A2 != null){
			_obj5A2.SetActive(false);
		}
		
		if(_obj5B != null){
			_obj5B.SetActive(false);
		}
		if(_obj5D1 != null){
			_obj5D1.SetActive(false);
		}
		if(_obj5D2 != null){
			_obj5D2.SetActive(false);
		}
		if(_obj5D3 != null){
			_obj5D3.SetActive(false);
		}
	}
	
	/// <summary>
	/// Saves the bottom panel's depth and render queue, then raises them to 300 and 4500 for the
	/// duration of the upgrade screen.
	/// </summary>
	public void BackupBottomPanelInfo()
	{
		_oldDepth = bottomPanel.depth;
		_oldRenderQ = bottomPanel.startingRenderQueue;
		
		bottomPanel.depth = 300;
		bottomPanel.startingRenderQueue = 4500;
	}
	
	/// <summary>
	/// Prepares and plays the staged upgrade effects, then hands off to _NewFinalResult. When the
	/// effect setting is off, it skips every effect and moves out right after the result.
	/// </summary>
	public IEnumerator StartMoveIn(Card oldCard)
	{
		BaseSingleton<MarqueeMessage>.GetInstance().Close();

		// Collects, waits for pending finalizers and collects again, so that objects released by
		// finalizers are also reclaimed before the large assets load.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		
		List<GameObject> newAddObj = new List<GameObject>();

		_materialCount = 0;
		// Counts the slots holding a material card; InitMonsterPrefab later uses this count to
		// decide how many fireballs to switch on.
		for(int i = 0; i < cardBtnArr.Length; ++i)
		{
			if(cardBtnArr[i].buttonData != null)
				if(cardBtnArr[i].buttonData.type == CardButtonType.SelectMonster)
					_materialCount++;
		}

		// Loads the monster model alongside this coroutine, which later waits until the monster
		// appears under goMonsterHolder.
		StartCoroutine( InitMonsterPrefab() );
		
		// When YPData.setting.isEvolAnimation is false, control goes to the else branch, which
		// shows the final result with no effects.
		if(YPData.setting.isEvolAnimation)
		{
			BaseSingleton<AudioManager>.GetInstance().PauseMusic();
			
			
			LoadEffectPrefab();
			
			// Effects do not start while a dialog is open.
			while(DialogManager.GetInstance().isShowing){
				yield return CoroutineReturnHelper.shortWait0002;
			}

			// Shift for two-digit levels: at level 10 and above the label sits at x 11, below 10
			// at x 7; the same rule recurs wherever the level changes.
			if (oldCard.level >= 10)
				lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
			else
				lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);

			// A card that is already at its cap shows a full bar at 100%.
			if (oldCard.level >= oldCard.maxLevel)
			{
				upgradeExpBar.fillAmount = 1;
				mergePerLabel.text = "100%";
			}
			
			_prefabsA.SetActive(false);
			_prefabsB.SetActive(false);
			_prefabsC.SetActive(false);
			_prefabsD.SetActive(false);
			_prefabsE.SetActive(false);
			
			// Waits until the effect starter on the inventory controller reports that it is ready.
			while(!MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.IsReady()){
				yield return CoroutineReturnHelper.shortWait0010;
			}
			
			// p is the holder's position with x and y taken from the lock point of the holder's
			// first child, and it is where the collect and flash effects are placed. Because child
			// 0 is read, the monster instance must be the holder's first child.
			Vector3 p = goMonsterHolder.transform.position;
			p.x = goMonsterHolder.transform.GetChild(0).GetComponent<MonsterPrefabData>().goLockPoint.transform.position.x;
			p.y = goMonsterHolder.transform.GetChild(0).GetComponent<MonsterPrefabData>().goLockPoint.transform.position.y;
			
			Vector3 p2 = goMonsterHolder.transform.position;
			p2.y = goMonsterHolder.transform.GetChild(0).GetComponent<MonsterPrefabData>().goLockPoint.transform.position.y;
			// The path effect starts with all of its children hidden and is recorded in newAddObj
			// so that it is destroyed after step four.
			objSPM = (GameObject)Instantiate(_prefabsM);
			objSPM.transform.position = p;
			for(int i = 0; i < objSPM.transform.childCount; ++i)
			{
				objSPM.transform.GetChild(i).gameObject.SetActive(false);
			}
			newAddObj.Add(objSPM);
			
			// The material cards fly off at the same time as the monster appears.
			StartCoroutine( _CardAnimation() );
			yield return CoroutineReturnHelper.shortWait0060;
			
			//[步驟1.5] 顯示怪物
			while(goMonsterHolder.transform.childCount < 1){
				yield return CoroutineReturnHelper.shortWait0010;
			}
			
			
			//[步驟二] 點擊撿起來
			_obj3A = (GameObject)Instantiate(_prefab3A);
			// The collect effect is parented to the monster holder at unit scale and placed at the
			// lock point p.
			_obj3A.transform.parent = goMonsterHolder.transform;
			_obj3A.transform.localScale = Vector3.one;
			_obj3A.transform.position = p;
			_obj3A.SetActive(true);
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_Collect);



			// Reset before _ScaleMonster starts, which grows the monster from 0.95 to just under
			// 1.0 of its card scale over 40 steps.
			_tailCnt = 0;
			StartCoroutine( _ScaleMonster() );
			
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_Effect);
			// The colour ramps from 0 up to 19/40 = 0.475 in every channel, one step per wait; at
			// i == 8 _obj3A is activated again.
			for(int i = 0; i < 20; ++i){
				if(i == 8){
					_obj3A.SetActive(true);
				}
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetColor(i/40.0f, i/40.0f, i/40.0f);
				
				yield return CoroutineReturnHelper.shortWait0001;
			}
			
			
			//I 需要累進藍色
			for(int i = 14; i >= 0; --i){
				// Blue runs from (14/15*0.55+0.45)/2, about 0.48 at i = 14, down to 0.225 at i =
				// 0, while red stays at 0.5 and green at 0.447.
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetColor(0.5f, 0.447f, ((((i)/15.0f*0.55f) + 0.45f)) / 2.0f);
				
				yield return CoroutineReturnHelper.shortWait0001;
			}
			// Waits while _tailCnt is positive before the collect effect is hidden.
			while(_tailCnt > 0)
			{
				yield return CoroutineReturnHelper.shortWait0001;
			}
			_obj3A.SetActive(false);
			
			//[步驟三] 點擊開始閃動 
			_obj3B = (GameObject)Instantiate(_prefab3B);
			// Back and front flash instances at p. The front instance's first three children start
			// hidden.
			_obj3B.transform.parent = goMonsterHolder.transform;
			_obj3B.transform.position = p;
			_obj3B.transform.localScale = Vector3.one;
			
			_obj3C = (GameObject)Instantiate(_prefab3C);
			_obj3C.transform.parent = goMonsterHolder.transform;
			_obj3C.transform.position = p;
			_obj3C.transform.localScale = Vector3.one;
			
			_obj3C.transform.GetChild(0).gameObject.SetActive(false);
			_obj3C.transform.GetChild(1).gameObject.SetActive(false);
			_obj3C.transform.GetChild(2).gameObject.SetActive(false);
			
			
			// Picks the voice effect and the message text by result type; the message object
			// itself is left hidden.
			if(_resultType == UpgradeResultType.Normal)
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_Word_Success);

				resultTypeMsg.text = string.Empty;
			}
			else if(_resultType == UpgradeResultType.OneHaft)
			{
				_obj3C.transform.GetChild(2).gameObject.SetActive(false);

				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_Word_Amazing);

				resultTypeMsg.text = string.Format(LM.Text("LABEL_RESULT_TYPE_MSG2"));		//1.5倍經驗值
			}
			else
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_Word_Perfect);
				
				resultTypeMsg.text = string.Format(LM.Text("LABEL_RESULT_TYPE_MSG3"));		//2倍經驗值
			}
			resultTypeMsg.gameObject.SetActive(false);
			// Plays the attack animation once, and idle resumes afterwards.
			StartPlayAttack();
			MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(0.0f);
			MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);	
			// Mask alpha steps through 0, 0.2 and 0.4, one wait apart, and is then set to 0.9.
			for(int i = 0; i <= 2; ++i){
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(i/5.0f);
				yield return CoroutineReturnHelper.shortWait0001;
			}
			
			
			MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(0.90f);
			
			MonsterPrefabData prefabData = _goMonsterObj.GetComponent<MonsterPrefabData>();
			MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();

			MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetColor(0, 0, 0);
			
			// Wording choice: Double uses index 1, OneHaft index 2 and Normal index 0.
			if (_resultType == UpgradeResultType.Double) {
				_obj4 = completeWordings[1];
			}
			
			if (_resultType == UpgradeResultType.OneHaft) {
				_obj4 = completeWordings[2];
			}
			
			if(_resultType == UpgradeResultType.Normal) {
				_obj4 = completeWordings[0];
			}
			
			if (_obj4 != null) {
				sucess1 = _obj4.transform.GetChild (0).gameObject.GetComponent<Animator> ();
			}

			_obj4.SetActive(true);
			// The wording is reparented under the mask and raised by a y offset of -150 scaled by
			// content height over 1136: a height of 1136 gives -150, and a height of 1280 gives
			// about -169.
			_obj4.transform.parent = mask.gameObject.transform;

			float offsetY = -150.0f * GameMaths.GetContentWidthAndHeight().y / 1136.0f;


			_obj4.transform.localPosition = new Vector3(0, offsetY, 0);
			_obj4.transform.localScale = Vector3.one;

			objSPM.SetActive(false);
			// Shake records the camera position before it moves the camera.
			StartCoroutine( Shake() );
			// Normal fades the mask out in six waited steps: 0.5, 0.4 and so on down to 0.
			if(_resultType == UpgradeResultType.Normal)
			{
				sucess1.gameObject.SetActive(true);
				finalSuccess.SetActive(true);
				for(int i = 5; i >= 0; --i){
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(i/10.0f);
					yield return CoroutineReturnHelper.shortWait0005;
				}
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);
			}
			else
			{
				
				// For the bonus types, the alpha steps and mask toggles below run within a single
				// frame with no wait between them, ending at alpha 0 with the mask disabled.
				for(int i = 10 ; i >= 2; --i){
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(i/10.0f);
				}
				switch (_resultType) 
				{
					case UpgradeResultType.Normal:
						BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_FinalSuccess);
						break;
					case UpgradeResultType.OneHaft:
						sucess1.gameObject.SetActive(true);
						finalAmazing.SetActive(true);
						BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_FinalAmazing);
						break;
					case UpgradeResultType.Double:
						sucess1.gameObject.SetActive(true);
						finalPerfect.SetActive(true);
						BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_FinalPerfect);
						break;
				}
				for(int i = 1; i >= 0; --i){
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetMaskAlpha(i/10.0f);
				}
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);

				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);

				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);

				// Double gets two extra enable and disable pairs.
				if (_resultType == UpgradeResultType.Double) 
				{
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);
					
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (true);
					MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.EnableMask (false);
				}
			}
			
			while(_tailCnt > 0)
			{
				yield return CoroutineReturnHelper.shortWait0001;
			}
			
			//---[步驟四] 結果 表情 (文字標籤) -------------------------
			_obj5A = (GameObject)Instantiate(_prefab5A);
			// Step-four instances are all created hidden: the bar effect and level-up effect under
			// the exp bar, an icon on the selected card, and one sparkle per stat label at x -60.
			// StartUpgradeAnimation shows and hides them for each level.
			_obj5A.transform.parent = upgradeExpBar.transform;
			_obj5A.transform.localPosition = Vector3.zero;
			_obj5A.transform.localScale = Vector3.one;
			_obj5A.SetActive(false);

			_obj5A2 = (GameObject)Instantiate(_prefab5A2);
			_obj5A2.transform.parent = upgradeExpBar.transform;
			_obj5A2.transform.localPosition = Vector3.zero;
			_obj5A2.transform.localScale = Vector3.one;
			_obj5A2.SetActive(false);

			_obj5B = (GameObject)Instantiate(_prefab5B);
			_obj5B.transform.parent = selectCardBtn.transform;
			_obj5B.transform.localPosition = Vector3.zero;
			_obj5B.transform.localScale = Vector3.one;
			_obj5B.SetActive(false);

			_obj5D1 = (GameObject)Instantiate(_prefab5D);
			_obj5D1.transform.parent = selectCardHpLabel.transform;
			_obj5D1.transform.localPosition = new Vector3(-60, 0, 0);
			_obj5D1.transform.localScale = Vector3.one;
			_obj5D1.SetActive(false);

			_obj5D2 = (GameObject)Instantiate(_prefab5D);
			_obj5D2.transform.parent = selectCardAtkLabel.transform;
			_obj5D2.transform.localPosition = new Vector3(-60, 0, 0);
			_obj5D2.transform.localScale = Vector3.one;
			_obj5D2.SetActive(false);

			_obj5D3 = (GameObject)Instantiate(_prefab5D);
			_obj5D3.transform.parent = selectCardRecLabel.transform;
			_obj5D3.transform.localPosition = new Vector3(-60, 0, 0);
			_obj5D3.transform.localScale = Vector3.one;
			_obj5D3.SetActive(false);

			yield return CoroutineReturnHelper.shortWait0015;

			// Destroys the path effect added to newAddObj earlier.
			for(int i = 0; i < newAddObj.Count; ++i)
			{
				DestroyObject(newAddObj[i]);
			}

			//---[步驟五] 結果 進行升級效果 -------------------------
			StartCoroutine(_NewFinalResult());
			// _NewFinalResult, started just above, runs alongside this coroutine; this coroutine
			// then waits until _isPlaying leaves 1 before hiding leftover effects. A MoveOut
			// during the wait stops this coroutine, and StartMoveOut does the cleanup instead.
			yield return CoroutineReturnHelper.shortWait0250;

			while(_isPlaying == 1)
			{
				yield return CoroutineReturnHelper.shortWait0010;
			}
			freeEffectRubbish();
		}else{ //if NOT isEvolAnimation
			
			// Without effects, the final result runs to completion, the confirm button is set to
			// continue, and MoveOut2 starts moving out immediately.
			yield return StartCoroutine( _NewFinalResult() );
			
			confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
			confirmBtn.GetComponent<BoxCollider>().enabled = true;
			confirmBtn.Init(GameTools.CreateCallback(() => 
        	{
	          	MoveOut(false);
			  	if(_resultType == UpgradeResultType.Double)
		        {
		          Live2DManager.GetInstance().PlayL2DExpression("suprised", L2DExpressionColor.Green);
		        }else{
		          Live2DManager.GetInstance().PlayL2DExpression("happy", L2DExpressionColor.Pink);
		        }
        	}), LM.Text("LABEL_CONTINUE"), EventTriggerType.PointerClick);
	      confirmBtn.uiLabel.color = PublicColor.DefaultColor;
			MoveOut2(false);
		}
	}

	/// <summary>
	/// Nudges the camera 0.1 on x and y, then tweens it back to the saved position over 0.6 with a
	/// punch ease.
	/// </summary>
	void _CameraShake()
	{
		Camera camera3D = UICamera.currentCamera;
		
		Debug.Log("camera3D == " + camera3D.name);
		
		Vector3 posdata = camera3D.gameObject.transform.position;
		camera3D.gameObject.transform.position = new Vector3(camera3D.gameObject.transform.position.x + 0.1f, camera3D.gameObject.transform.position.y + 0.1f, camera3D.gameObject.transform.position.z);
		Go.to(camera3D.gameObject.transform, 0.6f, new GoTweenConfig().position(posdata).setEaseType(GoEaseType.Punch));
	}
	/// <summary>
	/// Shakes the camera for 0.5 of scaled time and then restores its starting position; the
	/// position is also stored in _cameraPos so that an early stop can restore it.
	/// </summary>
	private IEnumerator Shake()
	{
		
		Camera camera3D = UICamera.currentCamera;
		
		float elapsed = 0.0f;
		
		Vector3 originalCamPos = camera3D.transform.position;
		_cameraPos = camera3D.transform.position;
		while (elapsed < 0.5f) {
			
			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / 0.5f;         
			
			// The damper stays at 1 until 75% of the time has passed and then falls linearly to 0:
			// at 87.5% it is 1 - (3.5 - 3) = 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			
			x *= 0.1f * damper;
			y *= 0.1f * damper;
			
			// The position is built from the offsets alone and then scaled by 0.5, so x and y peak
			// at ±0.05 and z is half the stored z until the loop ends.
			camera3D.transform.position = new Vector3(x, y , originalCamPos.z) * 0.5f;

			yield return null;
		}
		
		camera3D.transform.position = originalCamPos;
	}
	
	/// <summary>
	/// Sends each material card up to y 100, collapses it horizontally, and shows its empty icon
	/// and on-card effect, one card every 0.1 seconds.
	/// </summary>
	private IEnumerator _CardAnimation()
	{
		for(int i = 0; i < cardBtnArr.Length; ++i)
		{
			if(cardBtnArr[i].buttonData != null)
			{
				if(cardBtnArr[i].buttonData.type == CardButtonType.SelectMonster)
				{
					Hashtable table = MHTween.TableSet5(new Vector3(cardBtnArr[i].transform.localPosition.x, 100, 0), 0.33f, true, GoEaseType.easeOutCirc);
					MHTween.Do(cardBtnArr[i].gameObject, TweenAction.MoveTo, table);
					
					// Scaling to (0, 1, 1) shrinks only the width, so the card folds horizontally
					// over 0.33.
					Hashtable table2 = MHTween.TableSet7(new Vector3(0, 1, 1), 0.33f, GoEaseType.easeOutCirc);
					MHTween.Do(cardBtnArr[i].gameObject, TweenAction.ScaleTo, table2);
					
					emptyIconArr[i].gameObject.SetActive(true);
					onCardEffectArr[i].transform.localPosition = new Vector3(cardBtnArr[i].transform.localPosition.x, 0, 0);
					onCardEffectArr[i].SetActive(true);

					BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.upgrade_CardUp);
					
					// WaitForSeconds uses scaled time, so holding the mask shortens the gap
					// between cards.
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
	}
	
	/// <summary>
	/// Card-view scale taken from the monster prefab data in InitMonsterPrefab; _ScaleMonster
	/// multiplies it.
	/// </summary>
	private float _localS;
	private IEnumerator _ScaleMonster()
	{
		for(int i = 0; i < 40; ++i){
			// Step 0 gives 0.95 and step 39 gives 0.95 + 0.05*39/40 = 0.99875.
			float s = 0.95f + (0.05f * i) / 40.0f;
			_goMonsterObj.transform.localScale = GameTools.V3(_localS * s, _localS * s, _localS * s);
			yield return CoroutineReturnHelper.shortWait0001;
		}
	}
	
	/// <summary>
	/// Destroys the previous model first, then waits while the resource manager makes sure the
	/// monster prefab is available and loads it into monsterPrefabDic, which InitMonsterPrefab
	/// reads.
	/// </summary>
	private IEnumerator _LoadMonsterAB(int monsterId)
	{
		//載入預製物體AB
		//1.先刪除之前載入的資源與記憶體，以免超出記憶體垮了!
		if(_goMonsterObj != null){
			Destroy(_goMonsterObj);
		}
		
		yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(monsterId, false, true));
		//載入ab
		yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(monsterId));
	}
	
	/// <summary>
	/// Creates the new card's monster under goMonsterHolder, moves it onto the UI layer and into
	/// its card-view pose, and, when the effect setting is on, fades it in and places the
	/// fireballs.
	/// </summary>
	private IEnumerator InitMonsterPrefab()
	{
		yield return StartCoroutine( _LoadMonsterAB(_newCard.monsterId) );
        
		_goMonsterObj = GameTools.AddChildRect(goMonsterHolder, ResourcesManager.GetInstance().monsterPrefabDic[_newCard.monsterId]);
		
		MonsterPrefabData prefabData = _goMonsterObj.GetComponent<MonsterPrefabData>();
		_localS = prefabData.cardViewScaling;
        MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
        MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.ModifyShader(meshRenderer);
        
        meshRenderer.sortingLayerName = "Default";
        meshRenderer.sortingOrder = 0;
		
		// The monster starts at 0.95 of its card scale, which matches the first step of
		// _ScaleMonster.
		_goMonsterObj.transform.localScale = GameTools.V3(_localS * 0.95f, _localS * 0.95f, _localS * 0.95f);
		
		// Monster 290 uses a fixed offset of (0, -30, 0) instead of the card-view position from
		// its prefab data.
		if(_newCard.monsterId == 290)
		{
			_goMonsterObj.transform.localPosition = GameTools.V3(0, -30, 0);
		}
		else
		{
			_goMonsterObj.transform.localPosition = prefabData.cardViewPosition;
		}
		
		Transform[] arr = _goMonsterObj.GetComponentsInChildren<Transform>();
		for(int i = 0; i < arr.Length; ++i)
		{
			// Layer 5 is Unity's built-in UI layer; every transform in the model is moved onto it.
			arr[i].gameObject.layer = 5;
		}
		
		_animator = prefabData.skeletonAnimation;
		_animator.transform.localPosition = Vector3.zero;
		
		// Example: a skeleton scale of (2, 2, 1) with the lock point at (40, 60, 0) becomes unit
		// scale with the lock point at (20, 30, 0).
		compensateScale = _animator.transform.localScale;
		_animator.transform.localScale = Vector3.one;

		_goMonsterObj.GetComponent<MonsterPrefabData>().goLockPoint.transform.localPosition = GameTools.V3(_goMonsterObj.GetComponent<MonsterPrefabData>().goLockPoint.transform.localPosition.x / compensateScale.x,
		                                                                                                   _goMonsterObj.GetComponent<MonsterPrefabData>().goLockPoint.transform.localPosition.y / compensateScale.y,
		                                                                                                   _goMonsterObj.GetComponent<MonsterPrefabData>().goLockPoint.transform.localPosition.z / compensateScale.z);

		_animator.AnimationName = "idle_A";
		
		_animator.Reset();
		
		MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetColor(0, 0, 0);
		
		_goMonsterObj.SetActive(true);
		
		if(YPData.setting.isEvolAnimation)
		{
			// Alpha rises from 0 to 0.9 in ten waited steps.
			for(int i = 0; i < 10; ++i){
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetAlpha(i/10.0f);
				yield return CoroutineReturnHelper.shortWait0001;
			}
			
			yield return CoroutineReturnHelper.shortWait0100;

			prefabData.goHitPoint.transform.localPosition = GameTools.V3(prefabData.goHitPoint.transform.localPosition.x / compensateScale.x,
			                                                             prefabData.goHitPoint.transform.localPosition.y / compensateScale.y,
			                                                             prefabData.goHitPoint.transform.localPosition.z / compensateScale.z);

			mainFireBall.transform.position = prefabData.goHitPoint.transform.position;
			mainFireBall.SetActive(true);
			// Example: with 3 materials, fireballs 0 to 2 are on and 3 to 4 are off; with more
			// than five, all five are on.
			for (int i = 0; i < 5; ++i) {
				if(i < _materialCount)
				{
					mainFireBallArr[i].SetActive(true);
				}
				else{
					mainFireBallArr[i].SetActive(false);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Starts _FadeOut as a coroutine on this component. MoveOut calls this after
	/// StopAllCoroutines, so the fade is not cut short.
	/// </summary>
	public void FadeOut(SimpleCallback callback = null, float percent = 0, SimpleCallback precentCallback = null)
	{
		StartCoroutine( _FadeOut(callback, percent, precentCallback));
	}
	IEnumerator _FadeOut(SimpleCallback callback = null, float percent = 0, SimpleCallback precentCallback = null)
	{
		if(MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter != null)
		{
			// Alpha falls from 0.9 to 0. If the starter is missing, the fade is skipped, but the
			// monster is still hidden and the callback is still sent.
			for(int i = 9; i >= 0; --i){
				MenuSceneSingleton<InventoryController>.GetInstance().updateEffectStarter.SetAlpha(i/10.0f);
				yield return CoroutineReturnHelper.shortWait0001;
			}
		}
		if(_goMonsterObj != null)
		{
			_goMonsterObj.SetActive(false);
		}
		if(callback != null)
			callback.SendCallback();
	}
	/// <summary>
	/// Looks up a Spine animation by the enum member's name and returns null when the skeleton has
	/// no such animation.
	/// </summary>
	private Spine.Animation GetAnimationClip(EnemyAnimation name)
	{
		return _animator.skeleton.Data.FindAnimation(name.ToString());
	}
	public void StartPlayIdle()
	{
		_animator.AnimationName = EnemyAnimation.idle_A.ToString();
	}
	public void StartPlayAttack()
	{
		StartCoroutine( _PlayAttackOnce() );
	}
	private IEnumerator _PlayAttackOnce()
	{
		// The attack animation plays once on track 0 and idle_A is queued to loop with no delay. A
		// skeleton without "attack" keeps its current animation.
		Spine.Animation attackAnim = _animator.skeleton.Data.FindAnimation("attack");
		if(attackAnim != null)
		{
			_animator.state.SetAnimation(0,attackAnim,false);
			_animator.state.AddAnimation(0, "idle_A", true, 0);
			yield return new WaitForSeconds(attackAnim.Duration);
		}
	}
	/// <summary>
	/// Returns a trail effect to local (0, 0, -1), disables its Animator and hides it.
	/// </summary>
	public static void DisactiveTrailEffect(GameObject effect)
	{
		effect.transform.localPosition = new Vector3(0, 0, -1);
		effect.GetComponent<Animator>().enabled = false;
		effect.SetActive(false);
	}
	
	
	/// <summary>
	/// Resets every material slot to an empty button at full alpha and hides its empty icon;
	/// emptyIconArr must be at least as long as cardBtnArr.
	/// </summary>
	private void _CleanUpCard()
	{
		for(int i = 0; i < cardBtnArr.Length; ++i)
		{
			CardButtonData data = new CardButtonData();
			data.type = CardButtonType.Empty;
			cardBtnArr[i].Init(data);
			cardBtnArr[i].mainWidget.alpha = 1.0f;
			emptyIconArr[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Animates one bar fill per level gained, from _oldCard's level up to _newCard's level. Each
	/// pass interpolates the exp labels, fills the bar and moves the bar effect, then pulses the
	/// level and any stat that rose. The confirm button acts as skip throughout, and the coroutine
	/// ends by starting StartFinalLevelAnimation.
	/// </summary>
	public IEnumerator StartUpgradeAnimation()
	{
		
		// For this phase the confirm button becomes a skip button that calls SkipUpgrade.
		confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
		confirmBtn.GetComponent<BoxCollider>().enabled = true;
		confirmBtn.Init(GameTools.CreateCallback(() => {
			SkipUpgrade();
		}), LM.Text("LABEL_SKIP2"), EventTriggerType.PointerClick);
		confirmBtn.uiLabel.color = PublicColor.DefaultColor;
		confirmBtn.isEnable = true;
		
		state = AnimationState.Upgrade;
		
		Debug.Log ("mergeExp == " + _newCard);
		
		// One loop pass runs per level gained; a difference of zero or less goes straight to
		// StartFinalLevelAnimation.
		int iLv = _newCard.level - _oldCard.level;
		
		Card lastLvCard = _oldCard.getCopy();
		
		int mExp = 0;
		// At a width of 640, offset is 270 and offset2 is 132, so the marker moves from -132 at
		// ratio 0 to 138 at ratio 1; other widths scale both values proportionally.
		float offset = 270.0f * GameMaths.GetContentWidthAndHeight().x / 640.0f;
		float offset2 = 132.0f * GameMaths.GetContentWidthAndHeight().x / 640.0f;
		for(int i = 0; i < iLv; ++i)
		{
			
			Debug.Log("Start Level == " + lastLvCard.level);
			
			Card nextLvCard = lastLvCard.getCopy();
			nextLvCard = nextLvCard.CreateCardByLevel(lastLvCard.level + 1);
			
			int nextLevelExp = 0;
			upgradeExpBar.fillAmount = 0f;
			
			float time = 0;
			// Only the first level starts partway, at the old card's progress within its level:
			// with thresholds of 100 and 200 and exp of 150, time starts at 0.5. Later levels
			// start at 0, and their remaining label first shows 0.
			if(i == 0)
			{
				nextLevelExp = nextLvCard.exp - lastLvCard.exp;
				time = (float)(_oldCard.exp - _oldCard.LevelToExp(_oldCard.level)) / (float)(_oldCard.LevelToExp(_oldCard.level + 1) - _oldCard.LevelToExp(_oldCard.level));
			}
			
			nextLevelExpLabel.text = PublicString.ToCommaString(nextLevelExp) + " EXP";
			
			yield return 1;
			
			_obj5A.SetActive(true);
			_obj5A2.SetActive(false);
			
			int lastHP = lastLvCard.hp;
			int lastAtk = lastLvCard.attack;
			int lastRec = lastLvCard.recover;

			while(time < 1) {
				// Time advances by scaled delta multiplied by animationTime, and ratio is clamped
				// to 1 on the final frame, which can overshoot.
				time += Time.deltaTime * animationTime;
				
				float ratio = time / 1;
				if (ratio > 1)
					ratio = 1;
				
				mergePerLabel.text = (int)(ratio * 100) + "%";
				
				int hp = (int)GameMaths.Linear(lastLvCard.hp, nextLvCard.hp, ratio);
				int atk = (int)GameMaths.Linear(lastLvCard.attack, nextLvCard.attack, ratio);
				int rec = (int)GameMaths.Linear(lastLvCard.recover, nextLvCard.recover, ratio);
				
				// Experience gained within this level plus mExp from the levels already completed.
				// Example: thresholds 100 to 200, mExp 300 and ratio 0.5 give 150 - 100 + 300 =
				// 350.
				int iExp = (int)GameMaths.Linear(lastLvCard.LevelToExp(lastLvCard.level), nextLvCard.LevelToExp(nextLvCard.level), ratio) - lastLvCard.LevelToExp(lastLvCard.level) + mExp;
				
				mergeExpLabel.text = "+ " + PublicString.ToCommaString(iExp) + " EXP";
				
				upgradeExpBar.fillAmount = ratio;
				// Moves child 1 of the bar effect along x in step with the fill ratio.
				_obj5A.transform.GetChild(1).localPosition = new Vector3(offset * ratio - offset2, _obj5A.transform.GetChild(1).localPosition.y, _obj5A.transform.GetChild(1).localPosition.z);
				int upExp = (int)GameMaths.Linear(lastLvCard.LevelToExp(lastLvCard.level), nextLvCard.LevelToExp(nextLvCard.level), ratio) - lastLvCard.LevelToExp(lastLvCard.level);
				// Experience still needed for the next level: the next card's exp minus the
				// current threshold minus what has been filled so far.
				nextLevelExp = nextLvCard.exp - lastLvCard.LevelToExp(lastLvCard.level) - upExp;
				nextLevelExpLabel.text = PublicString.ToCommaString(nextLevelExp) + " EXP";
				
				yield return 1;
			}
			
			_obj5A2.SetActive(true);
			_obj5B.SetActive(true);

			// A stat sparkle appears only for the stats that rose at this level.
			if (lastHP < nextLvCard.hp) {
				_obj5D1.SetActive(true);
			}
			if (lastAtk < nextLvCard.attack) {
				_obj5D2.SetActive(true);
			}
			if (lastRec < nextLvCard.recover) {
				_obj5D3.SetActive(true);
			}

			// Adds the full width of the completed level, so the next pass's label continues from
			// this total.
			mExp += nextLvCard.LevelToExp(nextLvCard.level) - lastLvCard.LevelToExp(lastLvCard.level);
			mergeExpLabel.text = "+ " + PublicString.ToCommaString(mExp) + " EXP";
			
			int smallSize = 17;
			int bigSize = 40;
			
			float upTime = 0.2f;
			float downTime = 0.2f;
			float waitTime = 0.1f;
			
			if (nextLvCard.level >= 10)
				lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
			else
				lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);

			// The level label turns green, grows from 27 to 40, and shrinks back after waitTime.
			AnimationHelper.FadeColorLabel(selectCardCurrentLvLabel, Color.white, Color.green, nextLvCard.level.ToString(), upTime, "", "");
			AnimationHelper.FadeFontSizeLabel(selectCardCurrentLvLabel, 27, bigSize, upTime, EaseType.Default);
			GameTools.DoAction( () => {
				AnimationHelper.FadeFontSizeLabel(selectCardCurrentLvLabel, bigSize, 27, downTime, EaseType.Default);
			}, waitTime);
			

			selectCardBtn.buttonData.card = nextLvCard;
			selectCardBtn.Init(selectCardBtn.buttonData,null, true, true);
			
			yield return CoroutineReturnHelper.shortWait0010;
			
			_obj5A.SetActive(false);
				if(nextLvCard.hp > lastLvCard.hp){
					AnimationHelper.FadeColorLabel(selectCardHpLabel, Color.white, Color.green, PublicString.ToCommaString(nextLvCard.hp), upTime, "", "");

					var hpWidget = selectCardHpLabel.GetComponent<UIWidget>();
					// The label is centred and its anchors move 40 to the right. Checking the
					// pivot keeps this from happening twice before freeEffectRubbish reverses both
					// changes.
					if(hpWidget.pivot != UIWidget.Pivot.Center)
					{
						hpWidget.pivot = UIWidget.Pivot.Center;
						var rect = selectCardHpLabel.GetComponent<UIRect>();
						rect.leftAnchor.absolute += 40;
						rect.rightAnchor.absolute += 40;
						rect.UpdateAnchors();
					}


					AnimationHelper.FadeFontSizeLabel(selectCardHpLabel, smallSize, bigSize, upTime, EaseType.Default);
					GameTools.DoAction( () => {
						AnimationHelper.FadeFontSizeLabel(selectCardHpLabel, bigSize, smallSize, downTime, EaseType.Default);
					}, waitTime);
				}
				if(nextLvCard.attack > lastLvCard.attack){
					AnimationHelper.FadeColorLabel(selectCardAtkLabel, Color.white, Color.green, PublicString.ToCommaString(nextLvCard.attack), upTime, "", "");
					var atkWidget = selectCardAtkLabel.GetComponent<UIWidget>();
					if(atkWidget.pivot != UIWidget.Pivot.Center)
					{
						atkWidget.pivot = UIWidget.Pivot.Center;
						var rect = selectCardAtkLabel.GetComponent<UIRect>();
						rect.leftAnchor.absolute += 40;
						rect.rightAnchor.absolute += 40;
						rect.UpdateAnchors();
					}

					AnimationHelper.FadeFontSizeLabel(selectCardAtkLabel,smallSize,bigSize,upTime,EaseType.Default);
					GameTools.DoAction( () => {
						AnimationHelper.FadeFontSizeLabel(selectCardAtkLabel,bigSize,smallSize,downTime,EaseType.Default);
					}, waitTime);
				}
				if(nextLvCard.recover > lastLvCard.recover){
					AnimationHelper.FadeColorLabel(selectCardRecLabel, Color.white, Color.green, PublicString.ToCommaString(nextLvCard.recover), upTime, "", "");
					var recWidget = selectCardRecLabel.GetComponent<UIWidget>();
					if(recWidget.pivot != UIWidget.Pivot.Center)
					{
						recWidget.pivot = UIWidget.Pivot.Center;
						var rect = selectCardRecLabel.GetComponent<UIRect>();
						rect.leftAnchor.absolute += 40;
						rect.rightAnchor.absolute += 40;
						rect.UpdateAnchors();
					}

					AnimationHelper.FadeFontSizeLabel(selectCardRecLabel,smallSize,bigSize,upTime,EaseType.Default);
					GameTools.DoAction( () => {
						AnimationHelper.FadeFontSizeLabel(selectCardRecLabel,bigSize,smallSize,downTime,EaseType.Default);
					}, waitTime);
				}
				yield return CoroutineReturnHelper.shortWait0090;
			
			
			_obj5A.SetActive(false);
			_obj5A2.SetActive(false);
			_obj5B.SetActive(false);
			
			_obj5D1.SetActive(false);
			_obj5D2.SetActive(false);
			_obj5D3.SetActive(false);
			
			// The next pass starts from the level just reached.
			lastLvCard = nextLvCard;
		}
		
		// Hands off to the animation of the final, partly filled level.
		StartCoroutine( StartFinalLevelAnimation() );
	}
	
	//給輸出面板用的判斷等級以上會進入訊息--
	private bool afterLevelEffect(Card lastLvCard, Card nextLevelCard)
	{
		// Schedules the max-level and skill dialogs that apply to this upgrade and returns true
		// when at least one was scheduled. Each dialog closes through cb, so the caller must leave
		// _isPlaying for cb to set whenever this returns true.
		bool running = false;
		bool isShowDailog = false;

		// Shared close callback for every dialog below: it marks the result as shown (_isPlaying
		// 2) and resumes the music that StartMoveIn paused.
		SimpleCallback cb = new SimpleCallback(() => {
			_isPlaying = 2;
			BaseSingleton<AudioManager>.GetInstance().ResumeMusic();
		});
		
		// The dialog appears only when this upgrade reaches the cap. For example, old level 48,
		// new level 50 and max 50 give a dialog, while an old card already at 50 does not.
		if(lastLvCard.level != nextLevelCard.maxLevel
		   && nextLevelCard.level >= nextLevelCard.maxLevel)
		{
			running = true;

			if(_goMonsterObj != null)
			{
				MonsterPrefabData prefabData = _goMonsterObj.GetComponent<MonsterPrefabData>();
				MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
				// The model's sorting order is set to 0 before any dialog is scheduled.
				meshRenderer.sortingOrder = 0;
			}
			GameTools.DoAction(() => {
				DialogManager.GetInstance().ShowCharacterMaxDialog(string.Format(LM.Text("LABEL_CHAR_MAX_DIALOG_TITLE"), nextLevelCard.name),
	                                                 string.Format(LM.Text("LABEL_CHAR_MAX_DIALOG_MSG"), nextLevelCard.name, nextLevelCard.level),
	                                                 cb, nextLevelCard);
				
			}, 0.5f);
			isShowDailog = true;
		}

		// A rise in skill level needs at least one active skill; the max dialog is used when the
		// new skill level equals activeSkillMaxLevel(0), and the level-up dialog otherwise.
		if(lastLvCard.activeSkillLevel < nextLevelCard.activeSkillLevel
		   && nextLevelCard.activeSkillCount > 0)
		{
			running = true;
			if(_goMonsterObj != null)
			{
				MonsterPrefabData prefabData = _goMonsterObj.GetComponent<MonsterPrefabData>();
				MeshRenderer meshRenderer = prefabData.skeletonAnimation.GetComponent<MeshRenderer>();
				meshRenderer.sortingOrder = 0;
			}
			if(nextLevelCard.activeSkillLevel == nextLevelCard.activeSkillMaxLevel(0))
			{
				GameTools.DoAction(() => {
					// While the skill dialog is open, _isPlaying goes back to 1, so releasing the
					// mask does not dismiss the screen; cb sets it to 2 when the dialog closes.
					_isPlaying = 1;
					DialogManager.GetInstance().ShowSkillMaxDialog(string.Format(LM.Text("LABEL_SKILL_MAX_DIALOG_TITLE"), nextLevelCard.name),
	                     	string.Format(LM.Text("LABEL_SKILL_MAX_DIALOG_MSG"), nextLevelCard.activeSkillList[0].name, nextLevelCard.activeSkillCoolDownString(0)),
	                      cb, nextLevelCard);
				}, 0.5f);
			}
			else
			{
				GameTools.DoAction(() => {
					_isPlaying = 1;
					DialogManager.GetInstance().ShowSkillUpDialog(string.Format(LM.Text("LABEL_SKILL_UP_DIALOG_TITLE"), nextLevelCard.name), string.Format(LM.Text("LABEL_SKILL_UP_DIALOG_MSG"), nextLevelCard.activeSkillList[0].name, nextLevelCard.activeSkillLevel, nextLevelCard.activeSkillCoolDownString(0)), cb);
				}, 0.5f);
			}
			isShowDailog = true;
		}
		return running;
	}
	
	public IEnumerator StartFinalLevelAnimation()
	{
		_obj5A.SetActive(false);
		_obj5A2.SetActive(false);
		_obj5B.SetActive(false);
		
		_obj5D1.SetActive(false);
		_obj5D2.SetActive(false);
		_obj5D3.SetActive(false);
		
		yield return CoroutineReturnHelper.shortWait0050;

		confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
		confirmBtn.GetComponent<BoxCollider>().enabled = true;
		confirmBtn.Init(GameTools.CreateCallback(() => {
			MoveOut(false);
		}), LM.Text("LABEL_CONTINUE"), EventTriggerType.PointerClick);
		confirmBtn.uiLabel.color = PublicColor.DefaultColor;
		
		state = AnimationState.FinalLevel;
		
		Card lastLvCard = _newCard.getCopy();
		// Cards one level below and one level above the new level, used for the thresholds.
		lastLvCard = lastLvCard.CreateCardByLevel(_newCard.level - 1);
		
		Card nextLevelCard = _newCard.getCopy();
		nextLevelCard = nextLevelCard.CreateCardByLevel(_newCard.level + 1);

		// Experience from the start of the old level up to the start of the new card's previous
		// level. Example: an old threshold of 500 and a level-7 threshold of 900 for a new level
		// of 8 give 400.
		int lastExp = lastLvCard.LevelToExp(lastLvCard.level) - _oldCard.LevelToExp(_oldCard.level);

		int lvDelta = _newCard.level - _oldCard.level;

		SetCardLabel(_newCard);

		// Experience left beyond those completed levels. A value of zero or less skips the
		// animation and goes to the end, which sets _isPlaying to 2.
		int remainExp = _mergeExp - lastExp;
		if(remainExp > 0)
		{
			// Fraction of the way through the new level, which is where the fill stops.
			float finalExpPer = (float)(_newCard.exp - _newCard.LevelToExp(_newCard.level)) / (float)(_newCard.LevelToExp(_newCard.level + 1) - _newCard.LevelToExp(_newCard.level));
			
			if (_newCard.level >= _oldCard.maxLevel)
			{
				upgradeExpBar.fillAmount = 1;
			}
			else
			{	
				upgradeExpBar.fillAmount = 0;
			}
			
			int nextLvNeed = nextLevelCard.exp - _newCard.LevelToExp(_newCard.level);
			int nextLevelExp = 0;

			nextLevelExpLabel.text = PublicString.ToCommaString(nextLvNeed) + " EXP";

			yield return 1;
			
			float time = 0;
			
			// With no level gained, the fill starts at the old progress and the exp label counts
			// from 0.
			if (lvDelta == 0)
			{
				time = (float)(_oldCard.exp - _oldCard.LevelToExp(_oldCard.level)) / (float)(_oldCard.LevelToExp(_oldCard.level + 1) - _oldCard.LevelToExp(_oldCard.level));
				lastExp = 0;
			}
			
			while(time<finalExpPer) {
				
				time+=Time.deltaTime * animationTime;
				if (time > finalExpPer)
					time = finalExpPer;
				
				float ratio = time / 1;
				if (ratio > 1)
					ratio = 1;
				
				mergePerLabel.text = (int)(ratio * 100) + "%";
				
				int iExp = 0;
				if (lvDelta == 0)
				{
					// Interpolates 0 to _mergeExp by ratio; because ratio starts at the old
					// progress, the label does not start at 0.
					iExp = (int)GameMaths.Linear (0 , _mergeExp, ratio);
				}
				else
				{
					iExp = (int)GameMaths.Linear (lastLvCard.LevelToExp(lastLvCard.level), _newCard.LevelToExp (_newCard.level), ratio) - lastLvCard.LevelToExp(lastLvCard.level) + lastExp;
				}
				
				mergeExpLabel.text = "+ " + PublicString.ToCommaString(iExp) + " EXP";

				if (_newCard.level >= _oldCard.maxLevel)
				{
					upgradeExpBar.fillAmount = 1;
				}
				else
				{	
					upgradeExpBar.fillAmount = ratio;
				}
				
				// Experience still needed falls from nextLvNeed to 0 as ratio rises.
				nextLevelExp = (int)GameMaths.Linear (nextLvNeed, 0, ratio);
				if (nextLevelCard.level >= nextLevelCard.maxLevel)
				{
					nextLevelExpLabel.text = "0 EXP";
				}
				else
				{
					nextLevelExpLabel.text = PublicString.ToCommaString(nextLevelExp) + " EXP";
				}

				yield return 1;
			}
			
			// The return value is ignored here, so _isPlaying becomes 2 at the end even if a
			// dialog was scheduled.
			afterLevelEffect(_oldCard, _newCard);
			
			mergeExpLabel.text = "+ " + PublicString.ToCommaString(_mergeExp) + " EXP";
			
			if (_newCard.level >= nextLevelCard.maxLevel)
			{
				upgradeExpBar.fillAmount = 1;
				nextLevelExpLabel.text = "0 EXP";
			}
			else
			{
				upgradeExpBar.fillAmount = finalExpPer;
			}

			if (_newCard.level >= 10)
				lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
			else
				lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);

			
			// The isTween flags mark which labels changed, for FlashText to pick up.
			if (_newCard.level > _oldCard.level)
			{
				selectCardCurrentLvLabel.isTween = true;
			}
			else
				selectCardCurrentLvLabel.isTween = false;
			
			if (_newCard.exp > _oldCard.exp)
			{
				mergeExpLabel.isTween = true;
				nextLevelExpLabel.isTween = true;
			}
			else
			{
				mergeExpLabel.isTween = false;
				nextLevelExpLabel.isTween = false;
			}
			
			if (_newCard.hp > _oldCard.hp)
			{
				selectCardHpLabel.isTween = true;
			}
			else
				selectCardHpLabel.isTween = false;
			
			if (_newCard.attack > _oldCard.attack)
			{
				selectCardAtkLabel.isTween = true;
			}
			else
				selectCardAtkLabel.isTween = false;
			
			if (_newCard.recover > _oldCard.recover)
			{
				selectCardRecLabel.isTween = true;
			}
			else
				selectCardRecLabel.isTween = false;
		}
		_isPlaying = 2;
	}
	
	/// <summary>
	/// Sets the final labels at once with no bar or level-up effects, and binds the continue button
	/// to MoveOut and a Live2D expression.
	/// </summary>
	IEnumerator _FinalResult()
	{
		
		_obj5A.SetActive(false);
		_obj5A2.SetActive(false);
		_obj5B.SetActive(false);
		
		_obj5D1.SetActive(false);
		_obj5D2.SetActive(false);
		_obj5D3.SetActive(false);
		
		confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
		confirmBtn.GetComponent<BoxCollider>().enabled = true;
		confirmBtn.Init(GameTools.CreateCallback(() => {
			MoveOut(false);
			if(_resultType == UpgradeResultType.Double)
			{
				Live2DManager.GetInstance().PlayL2DExpression("suprised", L2DExpressionColor.Green);
			}else{
				Live2DManager.GetInstance().PlayL2DExpression("happy", L2DExpressionColor.Pink);
			}
			
		}), LM.Text("LABEL_CONTINUE"), EventTriggerType.PointerClick);
		confirmBtn.uiLabel.color = PublicColor.DefaultColor;
		
		state = AnimationState.FinalLevel;
		
		SetCardLabel(_newCard);

		
		
		// _isPlaying becomes 2 only when no dialog was scheduled; otherwise the dialog's callback
		// sets it.
		bool isShowDialog = afterLevelEffect(_oldCard, _newCard);
		
		mergeExpLabel.text = "+ " + PublicString.ToCommaString(_mergeExp) + " EXP";
		
		if (_newCard.level >= _newCard.maxLevel)
		{
			upgradeExpBar.fillAmount = 1;
			nextLevelExpLabel.text = "0 EXP";
			mergePerLabel.text = "100%";
		}
		else
		{
			// The remaining experience and the fill come from the card's nextLvExp and
			// nextLvExpPercent.
			nextLevelExpLabel.text = PublicString.ToCommaString(_newCard.nextLvExp) + " EXP";
			upgradeExpBar.fillAmount = _newCard.nextLvExpPercent;
			mergePerLabel.text = (int)(_newCard.nextLvExpPercent * 100) + "%";
		}

		if (_newCard.level >= 10)
			lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
		else
			lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);
		

		if (_newCard.level > _oldCard.level)
		{
			selectCardCurrentLvLabel.isTween = true;
		}
		else
			selectCardCurrentLvLabel.isTween = false;

		if (_newCard.exp > _oldCard.exp)
		{
			mergeExpLabel.isTween = true;
			nextLevelExpLabel.isTween = true;
		}
		else
		{
			mergeExpLabel.isTween = false;
			nextLevelExpLabel.isTween = false;
		}
		
		if (_newCard.hp > _oldCard.hp)
		{
			selectCardHpLabel.isTween = true;
		}
		else
			selectCardHpLabel.isTween = false;
		
		if (_newCard.attack > _oldCard.attack)
		{
			selectCardAtkLabel.isTween = true;
		}
		else
			selectCardAtkLabel.isTween = false;
		
		if (_newCard.recover > _oldCard.recover)
		{
			selectCardRecLabel.isTween = true;
		}
		else
			selectCardRecLabel.isTween = false;
		
		if(!isShowDialog){
			_isPlaying = 2;
		}
		yield return 1;
	}
	
	/// <summary>
	/// Leaves the screen with a fade. Stopping all coroutines ends StartMoveIn, the shakes and the
	/// bar animations; FadeOut starts after the stop, so it keeps running.
	/// </summary>
	public void MoveOut(bool quitCompletely)
	{
		toLvLabel.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().InitUpgradeGridView();
		StopAllCoroutines();
		UICamera.currentCamera.transform.position = _cameraPos;
		FadeOut();
		StartMoveOut(quitCompletely);
		levelUpEffect.gameObject.SetActive(false);
		for (int i = 0; i < levelupEffectArr.Length; ++i) {
			levelupEffectArr[i].SetActive(false);
		}

		for (int i = 0; i < onCardEffectArr.Length; ++i) {
			onCardEffectArr[i].SetActive(false);
		}
	}

	/// <summary>
	/// Performs the same steps as MoveOut.
	/// </summary>
	public void MoveOut2(bool quitCompletely)
	{
		toLvLabel.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().InitUpgradeGridView();
		StopAllCoroutines();
		UICamera.currentCamera.transform.position = _cameraPos;
		FadeOut();
		StartMoveOut(quitCompletely);
		levelUpEffect.gameObject.SetActive(false);
		for (int i = 0; i < levelupEffectArr.Length; ++i) {
			levelupEffectArr[i].SetActive(false);
		}

		for (int i = 0; i < onCardEffectArr.Length; ++i) {
			onCardEffectArr[i].SetActive(false);
		}
	}
	/// <summary>
	/// Shared exit: hides the effects, resets the time scale and the phase, refreshes the inventory
	/// page, resumes the music, and fades the mask out, restoring the panel in the fade callback.
	/// </summary>
	public void StartMoveOut(bool quitCompletely)
	{
		freeEffectRubbish();
		
		// Resets the time scale in case the mask was held down at speed 3.
		Time.timeScale = 1;
		
		_isPlaying = 0;




		if (sucess1 != null) {
			sucess1.gameObject.SetActive (false);
		}
		mainFireBall.SetActive(false);
		for (int i = 0; i < 5; ++i)
		{
			mainFireBallArr[i].SetActive(false);
		}
		finalSuccess.SetActive(false);
		finalAmazing.SetActive(false);
		finalPerfect.SetActive(false);
		// The level-change label is switched on and then straight off again.
		toLvLabel.gameObject.SetActive(true);
		toLvLabel.gameObject.SetActive(false);
		
		state = AnimationState.MoveOut;

		MenuSceneSingleton<InventoryController>.GetInstance().materialDic.Clear();
		MenuSceneSingleton<InventoryController>.GetInstance().LoadUpgradeMonsterPage();
		MenuSceneSingleton<InventoryController>.GetInstance().UpgradeAnimationFinish();
		BaseSingleton<AudioManager>.GetInstance().ResumeMusic();
		
		
		for(int i = 0; i < emptyIconArr.Length; ++i)
		{
			emptyIconArr[i].gameObject.SetActive(false);
		}
		
		// Fades from the mask's current alpha to 0 over 0.5.
		float alpha = mask.alpha;
		if(quitCompletely)
		{
			// A complete quit also hides the mask, moves the bottom part back under its holder
			// while keeping its world position, and switches it off and on again.
			AnimationHelper.FadeUIWidget(mask,alpha, 0, 0.5f, 0,EaseType.Default,GameTools.CreateCallback(() => {
				mask.gameObject.SetActive(false);
				goBottomPart.transform.SetParent(goBottomHolder.transform, true);
				goBottomPart.SetActive(false);
				goBottomPart.SetActive(true);
				
				bottomPanel.depth = _oldDepth;
				bottomPanel.startingRenderQueue = _oldRenderQ;
				
				toLvLabel.gameObject.SetActive(false);
				
				if(_obj4 != null){
					_obj4.SetActive(false);
					_obj4 = null;
				}
			}));
			
		}
		else
		{
			
			AnimationHelper.FadeUIWidget(mask,alpha, 0, 0.5f, 0,EaseType.Default,GameTools.CreateCallback(() => {
				bottomPanel.depth = _oldDepth;
				bottomPanel.startingRenderQueue = _oldRenderQ;
				
				toLvLabel.gameObject.SetActive(false);
				
				if(_obj4 != null){
					_obj4.SetActive(false);
					_obj4 = null;
				}

			}));
		}
		// Cleared as soon as the fade starts, before its callback runs.
		isUpgrading = false;
	}
	
	/// <summary>
	/// Immediate exit without a fade. Unlike MoveOut, it does not stop coroutines, does not call
	/// UpgradeAnimationFinish and does not reparent the bottom part. It restores the panel at once
	/// and enables the confirm button again.
	/// </summary>
	public void MoveOutQuick(bool quitCompletely) {
		toLvLabel.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().InitUpgradeGridView();
		
		freeEffectRubbish();
		
		
		Time.timeScale = 1;
		
		_isPlaying = 0;



		if (sucess1 != null) {
			sucess1.gameObject.SetActive (false);
		}
		mainFireBall.SetActive(false);
		for (int i = 0; i < 5; ++i)
		{
			mainFireBallArr[i].SetActive(false);
		}
		finalSuccess.SetActive(false);
		finalAmazing.SetActive(false);
		finalPerfect.SetActive(false);
		toLvLabel.gameObject.SetActive(true);
		toLvLabel.gameObject.SetActive(false);

		state = AnimationState.MoveOut;

		MenuSceneSingleton<InventoryController>.GetInstance().materialDic.Clear();
		MenuSceneSingleton<InventoryController>.GetInstance().LoadUpgradeMonsterPage();
		BaseSingleton<AudioManager>.GetInstance().ResumeMusic();
		
		for(int i = 0; i < emptyIconArr.Length; ++i)
		{
			emptyIconArr[i].gameObject.SetActive(false);
		}
		
		bottomPanel.depth = _oldDepth;
		bottomPanel.startingRenderQueue = _oldRenderQ;
		
		toLvLabel.gameObject.SetActive(false);
		if(_obj4 != null){
			_obj4.SetActive(false);
			_obj4 = null;
		}
		levelUpEffect.gameObject.SetActive(false);
		for (int i = 0; i < levelupEffectArr.Length; ++i) {
			levelupEffectArr[i].SetActive(false);
		}

		for (int i = 0; i < onCardEffectArr.Length; ++i) {
			onCardEffectArr[i].SetActive(false);
		}
		//--
		mask.alpha = 0;
		mask.gameObject.SetActive(false);
		
		confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
		confirmBtn.GetComponent<BoxCollider>().enabled = true;
		confirmBtn.uiLabel.color = PublicColor.DefaultColor;
	}
	
	/// <summary>
	/// Shows the fill ratio as a whole percent, for example 0.456 gives "45%", or 100% once the
	/// card is at its cap.
	/// </summary>
	public void SetExpLabel(Card lastCard, Card upCard, float ratio)
	{
		if (upCard.level >= upCard.maxLevel)
		{
			mergePerLabel.text = "100%";
		}
		else
			mergePerLabel.text = (int)(ratio * 100) + "%";
	}


	/// <summary>
	/// Shows a card's level, cap and stats, with the level label nudged for two-digit levels, and
	/// reinitialises the selected button to show the card and its skill info.
	/// </summary>
	public void SetCardLabel(Card card)
	{
		if (card.level >= 10)
			lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
		else
			lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);

		
		selectCardMaxLvLabel.text = card.maxLevel.ToString();
		selectCardCurrentLvLabel.text =  card.level.ToString();
		
		selectCardHpLabel.text = PublicString.ToCommaString(card.hp);
		selectCardAtkLabel.text = PublicString.ToCommaString(card.attack);
		selectCardRecLabel.text = PublicString.ToCommaString(card.recover);
		
		selectCardBtn.buttonData.card = card;
		selectCardBtn.Init(selectCardBtn.buttonData,null, true, true);

		selectCardBtn.ShowSkillInfo();
	}
	
	/// <summary>
	/// Closes the upgrade page and destroys the monster model if one exists.
	/// </summary>
	public void CloseUpgradeComplete()
	{
		MenuSceneSingleton<InventoryController>.GetInstance().MoveOutUpgradeMonsterPage();
		
		if(_goMonsterObj != null)
		{
			Destroy(_goMonsterObj);
		}
	}
	
	/// <summary>
	/// 新流程
	/// </summary>
	/// <returns>The final result.</returns>
	IEnumerator _NewFinalResult()
	{
		// These instances exist only if StartMoveIn's effect branch created them, so each one is
		// checked before it is hidden.
		if(_obj5A != null)	_obj5A.SetActive(false);
		if(_obj5A2 != null)	_obj5A2.SetActive(false);
		if(_obj5B != null)	_obj5B.SetActive(false);

		if(_obj5D1 != null)	_obj5D1.SetActive(false);
		if(_obj5D2 != null)	_obj5D2.SetActive(false);
		if(_obj5D3 != null)	_obj5D3.SetActive(false);


		// The result wording is hidden 3 after this point.
		GameTools.DoAction( () => {
			if(_obj4 != null){
				_obj4.SetActive(false);
				_obj4 = null;
			}
		}, 3.0f);

		if(_resultType != UpgradeResultType.Normal)
		{
			selectCardHpLabel.text = PublicString.ToCommaString(_newCard.hp);
			selectCardAtkLabel.text = PublicString.ToCommaString(_newCard.attack);
			selectCardRecLabel.text = PublicString.ToCommaString(_newCard.recover);
		}


		if(_newCard.level > _oldCard.level)
		{
			toLvLabel.gameObject.SetActive(true);
			// intStringArr is indexed by level, so it needs an entry for the new level.
			toLvLabel.text = "Lv. " + PublicString.intStringArr[_oldCard.level] + " > " + PublicString.intStringArr[_newCard.level];
			toLvLabel.isTween = false;
			
			levelupEffectArr[0].SetActive(true);
			levelUpEffect.gameObject.SetActive(true);
			float posY;
			// The level-up effect sits at y 230 for Normal and 190 for the bonus types, scaled by
			// content height over 1136.
			switch (_resultType)
			{
				case UpgradeResultType.Normal:
					posY = 230.0f * GameMaths.GetContentWidthAndHeight().y / 1136.0f;
					levelUpEffect.transform.localPosition = new Vector3(0, posY, 0);
					break;
				case UpgradeResultType.OneHaft:
				case UpgradeResultType.Double:
					posY = 190.0f * GameMaths.GetContentWidthAndHeight().y / 1136.0f;
					levelUpEffect.transform.localPosition = new Vector3(0, posY, 0);
					break;
			}

			
			// Digit sprites: a difference of 12 uses "Levelup_num_1" and "Levelup_num_2", while a
			// difference of 3 hides the first sprite and sets the second to "Levelup_num_3".
			string diff = (_newCard.level - _oldCard.level).ToString();
			
			if (_newCard.level - _oldCard.level >= 10)
			{
				levelUpEffectSpirte1.gameObject.SetActive(true);
				levelUpEffectSpirte1.spriteName = "Levelup_num_" + diff[0];
				levelUpEffectSpirte2.spriteName = "Levelup_num_" + diff[1];
			}
			else
			{
				levelUpEffectSpirte1.gameObject.SetActive(false);
				levelUpEffectSpirte2.spriteName = "Levelup_num_" + diff[0];
			}
		}
		else
		{
			toLvLabel.gameObject.SetActive(false);
		}
		

		
		state = AnimationState.FinalLevel;
		
		
		SetCardLabel(_newCard);
		
		
		
		bool isShowDialog = afterLevelEffect(_oldCard, _newCard);
		
		mergeExpLabel.text = "+ " + PublicString.ToCommaString(_mergeExp) + " EXP";

		if (_newCard.level >= _newCard.maxLevel)
		{
			upgradeExpBar.fillAmount = 1;
			nextLevelExpLabel.text = "0 EXP";
			mergePerLabel.text = "100%";
		}
		else
		{
			nextLevelExpLabel.text = PublicString.ToCommaString(_newCard.nextLvExp) + " EXP";
			upgradeExpBar.fillAmount = _newCard.nextLvExpPercent;
			mergePerLabel.text = (int)(_newCard.nextLvExpPercent * 100) + "%";
		}

		if (_newCard.level >= 10)
			lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
		else
			lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);

		// Only labels with isTween set get a flash; the level-change label's text is then replaced
		// with "Lv. n".
		FlashText(selectCardCurrentLvLabel);
		FlashText(mergeExpLabel);
		FlashText(nextLevelExpLabel);
		FlashText(selectCardHpLabel);
		FlashText(selectCardAtkLabel);
		FlashText(selectCardRecLabel);
		FlashText(toLvLabel);
		toLvLabel.text = "Lv. " + _newCard.level;

		// The bonus bar animation runs only when the bonus raised exp above the Normal result and
		// the Normal result was not already at the cap.
		if (_resultType != UpgradeResultType.Normal && _newCard.exp > _normalCard.exp && _normalCard.level != _normalCard.maxLevel)
		{
			StartCoroutine(_ExpBarAnimation());
		}
		
		confirmBtn.GetComponent<UISprite>().color = PublicColor.DefaultColor;
		confirmBtn.GetComponent<BoxCollider>().enabled = true;
		confirmBtn.Init(GameTools.CreateCallback(() => {
			MoveOut(false);
			if(_resultType == UpgradeResultType.Double)
			{
				Live2DManager.GetInstance().PlayL2DExpression("suprised", L2DExpressionColor.Green);
			}else{
				Live2DManager.GetInstance().PlayL2DExpression("happy", L2DExpressionColor.Pink);
			}
			
		}), LM.Text("LABEL_CONTINUE"), EventTriggerType.PointerClick);
		confirmBtn.uiLabel.color = PublicColor.DefaultColor;
		
		// The inventory controller is told that the upgrade animation has finished.
		MenuSceneSingleton<InventoryController>.GetInstance().UpgradeAnimationFinish();
		
		if(!isShowDialog){
			_isPlaying = 2;
		}
		yield return 1;
	}
	
	/// <summary>
	/// Shows the exp bar effect for 3 and fills the bar from the Normal result's progress up to the
	/// new card's progress.
	/// </summary>
	IEnumerator _ExpBarAnimation()
	{
		expBarEffect.gameObject.SetActive(true);
		GameTools.DoAction(() => {
			expBarEffect.gameObject.SetActive(false);
		}, 3.0f);
		
		float currentPer = 0f;
		float targetPer = 0f;
		
		// The fill starts at the Normal result's progress only when the bonus added no level;
		// otherwise it starts from an empty bar.
		if (_normalCard.level == _newCard.level)
		{
			currentPer = _normalCard.nextLvExpPercent;
		}
		
		if (_newCard.level == _newCard.maxLevel)
		{
			targetPer = 1;
		}
		else
		{
			targetPer = _newCard.nextLvExpPercent;
		}
		
		upgradeExpBar.fillAmount = currentPer;
		float needTime = targetPer;
		
		float time = currentPer;
		
		yield return CoroutineReturnHelper.shortWait0080;
		
		// The fill moves one unit per scaled second, so going from 0.3 to 0.7 takes about 0.4.
		while (time<needTime) {
			
			time+=Time.deltaTime;
			mergePerLabel.text = (int)(time * 100) + "%";
			upgradeExpBar.fillAmount = time;
			
			yield return 1;
		}

		// Snaps to the exact final values, because the last step can overshoot the target.
		if (_newCard.level != _newCard.maxLevel)
		{
			mergePerLabel.text = (int)(_newCard.nextLvExpPercent * 100) + "%";
			upgradeExpBar.fillAmount = _newCard.nextLvExpPercent;
		}
		else
		{
			mergePerLabel.text = "100%";
			upgradeExpBar.fillAmount = 1;
		}
	}

	/// <summary>
	/// If the label is marked for a tween, adds a flash effect at its left edge, removes the effect
	/// after 1, and clears the flag so that repeated calls do not stack flashes.
	/// </summary>
	public void FlashText(MHLabel label)
	{
		if (label.isTween)
		{
			GameObject go = NGUITools.AddChild(label.gameObject, flashTextPrefab);
			// Half the label width to the left places the flash at the label's left edge.
			go.transform.localPosition = new Vector3(-label.width / 2, 0, 0);
			go.transform.localScale    = new Vector3(568, 568, 568);

			GameTools.DoAction( () =>
			{
				UnityEngine.Object.Destroy(go);
			}, 1);
			// Clearing the flag means a later FlashText call on this label does nothing until the
			// flag is set again.
			label.isTween = false;
		}
	}
}
