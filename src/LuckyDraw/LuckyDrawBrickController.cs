/*
 * Runs the brick part of a lucky draw. SetupResult turns the drawn cards into a per-slot list of
 * brick types, plus merge steps for a single diamond draw. StartDropBrick then drops gray pool
 * bricks into a physics tower, and Update steps a state machine through InitDrop, WaitTouch,
 * ShowAllBrick and MergeBlocks. A touch calls SelectedBrickIndex, which reveals that brick and
 * then the rest through one of two coroutines; a single diamond draw then merges bricks step by
 * step until one remains. Each reveal path ends in ShowCards, which hands off to the manager. Slot
 * i of towerBricks matches brickList[i] and the merge indices, so replacements keep each brick in
 * its slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MH;

namespace LuckyDraw
{
	public class LuckyDrawBrickController : MonoBehaviour
	{
		/// <summary>
		/// Time marks in seconds for the diamond reveal. ShowAllBrickDiamondCo reads index 5 (.87)
		/// to reveal the bricks, then waits last minus index 5, 1.075 - .87 = .205 s.
		/// </summary>
		private float[] showAllBrickTimePass = new float[9] { 0, .2f, .4f, .6f, .77f, .87f, .95f, 1, 1.075f };

		/// <summary>
		/// Single diamond draws drop 9 bricks and every other draw drops 10 (see StartDropBrick).
		/// </summary>
		internal const int DIAMOND_BRICK_COUNT = 9;
		internal const int FRIEND_POINT_BRICK_COUNT = 10;
		/// <summary>
		/// Seconds between MergeBricks marking a step and Update calling RemoveMergedBricks.
		/// </summary>
		internal const float MERGE_DURATION = .12f;

		public LuckyDrawManager luckyDrawManager;

		private LuckyDrawPhysic physic;
		private LDTouchHandle _touchHandle;

		internal Material brickNoAlphaMat;
		internal Material brickAlphaMat;

		/// <summary>
		/// Tower bricks in slot order. Slot i takes type brickList[i] when revealed, and the merge
		/// cancelIndex and spawnIndex values index this list.
		/// </summary>
		public List<LDBrick> towerBricks;
		/// <summary>
		/// Scratch list reused by RemoveMergedBricks and cleared after each use.
		/// </summary>
		private List<LDBrick> _removeBrickList;

		private LuckyDrawSettings _settings;
		/// <summary>
		/// mergeList and finalType are only filled for a single diamond draw; otherwise finalType
		/// is -1 and mergeList is null.
		/// </summary>
		public LuckyDrawRandomData bricksResultData;

		/// <summary>
		/// Time.timeSinceLevelLoad when the current merge step began, or -1 when none is pending;
		/// isMerging tests this.
		/// </summary>
		public float startMergeTime;
		/// <summary>
		/// Current merge step index; -1 before the first, so the first MergeBricks uses step 0.
		/// </summary>
		private int mergeStep;
		private LuckyDrawMerge[] currentMerges;

		private GameObject showAllBricksEffect;
		private GameObject diamondMergedEffect;

		public List<LDBrick> activeBricks
		{
			// Bricks currently handed out by the manager's pool. The state, physics and fall
			// helpers act on these, not on towerBricks.
			get { return luckyDrawManager.resources.ActiveBrickInPool; }
		}

		public bool isMerging
		{
			get { return startMergeTime > 0; }
		}

		/// <summary>
		/// Refreshed at the end of every MergeBlocks frame, so a merge step only starts after a
		/// frame in which the bricks were found stable.
		/// </summary>
		private bool isStable;

		/// <summary>
		/// Makes ShowCards start only once while a single brick remains.
		/// </summary>
		private bool hasCallShow;

		/// <summary>
		/// Non-null while the diamond reveal runs, so Update starts it only once during
		/// ShowAllBrick.
		/// </summary>
		private Coroutine _showAllBrickCoroutine;

		/// <summary>
		/// Throttle time and two-sound alternation for PlayBrickOnGroundSFX.
		/// </summary>
		private float _lastonGroundSfxTime;
		private int brickOnGroundSfxSwitch = 0;

		private Vector3 _selectedBrickPosition;
		/// <summary>
		/// Touched slot and its world position, used to place the reveal lights and the white
		/// flash.
		/// </summary>
		private int _selectedBrickIndex;

		private GameObject screenWhiteEffect;

		private LDBrickControllerState _state;

		public LDBrickControllerState state
		{
			get { return _state; }
			// Entering MergeBlocks also puts every active brick into Merging. Other states are
			// only stored, so callers set brick states themselves, as InitDrop and
			// SelectedBrickIndex do.
			set
			{
				_state = value;

				switch (value)
				{
					case LDBrickControllerState.MergeBlocks:
						ChangeActiveBrickState(LDBrickState.Merging);
						break;
				}
			}
		}

		/// <summary>
		/// Reads physic from the manager, so luckyDrawManager must already be assigned when this
		/// object wakes.
		/// </summary>
		void Awake()
		{
			physic = luckyDrawManager.physic;
			_state = LDBrickControllerState.Disable;
			startMergeTime = -1;
			isStable = false;
			mergeStep = -1;
		}

		void Update()
		{
			if (_state == LDBrickControllerState.Disable)
				return;

			switch (_state)
			{
				// Leaves InitDrop once no brick falls faster than 0.08, then enables touch and
				// turns the turntable.
				case LDBrickControllerState.InitDrop:
					if (CheckBricksStable(true))
					{
						state = LDBrickControllerState.WaitTouch;
						ChangeActiveBrickState(LDBrickState.WaitTouch);

						luckyDrawManager.turnTable.StartRotatePanel(30, .14f);

						isStable = true;
					}

					break;
				case LDBrickControllerState.WaitTouch:
					if (_touchHandle != null) _touchHandle.Update();

					break;
				case LDBrickControllerState.ShowAllBrick:
					// The state stays ShowAllBrick while the coroutine runs; the null check keeps
					// a second copy from starting on later frames.
					if (this._showAllBrickCoroutine == null)
					{
						_showAllBrickCoroutine = StartCoroutine(ShowAllBrickDiamondCo());
					}

					break;
				case LDBrickControllerState.MergeBlocks:
					if (isMerging)
					{
						// A pending step is finished once MERGE_DURATION has passed since
						// MergeBricks stamped startMergeTime.
						if (Time.timeSinceLevelLoad - startMergeTime >= MERGE_DURATION)
						{
							RemoveMergedBricks();
						}
					}
					else if (isStable)
					{
						// With one brick left, that brick plays its effect and the tutorial widget
						// is hidden before the cards show.
						if (towerBricks.Count == 1)
						{
							if (!hasCallShow)
							{
								hasCallShow = true;

								UIWidget tutorial =
									MenuSceneSingleton<MenuController>.GetInstance().tutorialHolder
										.GetComponent<UIWidget>();
								tutorial.alpha = 0;

								towerBricks[0].PlayEffect();
								StartCoroutine(ShowCards());
							}
						}
						else
						{
							hasCallShow = false;
							// Each stable frame that still has several bricks starts the next
							// merge step.
							MergeBricks();

							// mergeStep is already advanced here. With two steps the camera
							// switches during step 0; with three or more it switches during step
							// 1.
							if ((bricksResultData.mergeList.Length == 2 && mergeStep == 0) || (bricksResultData.mergeList.Length > 2 && mergeStep == 1))
							{
								luckyDrawManager.cameraInstance.state = LDCameraState.DiamondAnimation;
							}
						}
					}

					// CheckBricksStable returns false while a merge is pending, so the next step
					// waits until the step is removed and the bricks settle.
					isStable = CheckBricksStable(true);

					break;
			}
		}

		/// <summary>
		/// Must run before StartDropBrick and SelectedBrickIndex, which read _settings,
		/// towerBricks, bricksResultData and the effect objects built here.
		/// </summary>
		public void SetupResult(LuckyDrawSettings settings)
		{
			_settings = settings;

			Transform t;

			// A single diamond draw takes a prepared result for the card's star, with merge steps,
			// and builds the merge effect used on the last step.
			if (settings.drawType == LuckyDrawType.Diamond && settings.drawCards.Length == 1)
			{
				bricksResultData = LDBrickRandomTable.GetARandomData(LDBrickRandomTable.GetBrickTypeFromStar(settings.drawCards[0].monster.star));

				diamondMergedEffect =
					Instantiate(luckyDrawManager.resources.loadedResources.diamondMergedEffect) as GameObject;
				diamondMergedEffect.GetComponent<LDDiamondMergeEffect>()
					.Switch((LuckyDrawBrickType) bricksResultData.finalType);

				t = diamondMergedEffect.transform;
				t.parent = luckyDrawManager.brickRootDirectory;
				t.localPosition = new Vector3(0, 0, 0);
				t.localEulerAngles = Vector3.zero;
				t.localScale = Vector3.one;
				diamondMergedEffect.SetActive(false);
			}
			else if (settings.drawCards.Length == 1)
			{
				LuckyDrawBrickType brickMonsterType =
					LDBrickRandomTable.GetBrickTypeFromStar(settings.drawCards[0].monster.star);

				// A Nihility type becomes the type matching the monster's attribute. A Nihility
				// monster gets a random value from Rand.Range(1, 5, Rand.NORMAL), and attributes
				// not listed keep Nihility.
				if (brickMonsterType == LuckyDrawBrickType.Nihility)
				{
					switch (settings.drawCards[0].monster.attribute)
					{
						case AttributeType.Water:
							brickMonsterType = LuckyDrawBrickType.Water;
							break;
						case AttributeType.Fire:
							brickMonsterType = LuckyDrawBrickType.Fire;
							break;
						case AttributeType.Wind:
							brickMonsterType = LuckyDrawBrickType.Wind;
							break;
						case AttributeType.Thunder:
							brickMonsterType = LuckyDrawBrickType.Thunder;
							break;
						case AttributeType.Nihility:
							brickMonsterType = (LuckyDrawBrickType)Rand.Range(1, 5, Rand.NORMAL);
							break;
					}
				}

				// All ten slots get the same type, matching the ten bricks dropped for non-diamond
				// draws, so whichever brick is touched shows the card's type.
				bricksResultData = new LuckyDrawRandomData();
				bricksResultData.brickList = new int[] { 
					(int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
					, (int)brickMonsterType
				}; 
				bricksResultData.finalType = -1;
				bricksResultData.mergeList = null;
			}
			else
			{
				// Several cards give one slot per card, typed by that card's star, with no merges.
				bricksResultData = new LuckyDrawRandomData();
				bricksResultData.brickList = new int[settings.drawCards.Length]; 
				Debug.Log("10 Draw view  "+ settings.drawCards.Length);
				for (int i = 0; i < bricksResultData.brickList.Length; i++)
				{
					bricksResultData.brickList[i] =
						(int)LDBrickRandomTable.GetBrickTypeFromStar(settings.drawCards[i].monster.star);
				}

				bricksResultData.finalType = -1;
				bricksResultData.mergeList = null;
			}

			// Multi-card draws of every type use fp10ShowAllBricks, and ShowAllBrickFPCo reads a
			// LuckyDrawFPShowAllBricks component from whichever prefab is chosen.
			if (settings.drawType == LuckyDrawType.FriendPoint || settings.drawType == LuckyDrawType.Item)
			{
				if (settings.drawCards.Length == 1)
				{
					showAllBricksEffect =
						Instantiate(luckyDrawManager.resources.loadedResources.fpShowAllBricks) as GameObject;
				}
				else
				{
					showAllBricksEffect =
						Instantiate(luckyDrawManager.resources.loadedResources.fp10ShowAllBricks) as GameObject;
				}
			}
			else
			{
				if (settings.drawCards.Length > 1)
				{
					showAllBricksEffect =
						Instantiate(luckyDrawManager.resources.loadedResources.fp10ShowAllBricks) as GameObject;
				}
				else
				{
					showAllBricksEffect =
						Instantiate(luckyDrawManager.resources.loadedResources.diamondShowAllBricks) as GameObject;
				}
			}

			// Effects are parented under brickRootDirectory with reset transforms and kept hidden
			// until a reveal or flash turns them on.
			t = showAllBricksEffect.transform;
			t.parent = luckyDrawManager.brickRootDirectory;
			t.localPosition = new Vector3(0, 0, 0);
			t.localEulerAngles = Vector3.zero;
			t.localScale = Vector3.one;
			showAllBricksEffect.SetActive(false);

			screenWhiteEffect = Instantiate(luckyDrawManager.resources.loadedResources.screenWhiteEffect) as GameObject;
			t = screenWhiteEffect.transform;
			t.parent = luckyDrawManager.brickRootDirectory;
			t.localPosition = Vector3.zero;
			t.localEulerAngles = Vector3.zero;
			t.localScale = Vector3.one;
			screenWhiteEffect.SetActive(false);

			towerBricks = new List<LDBrick>();
			_removeBrickList = new List<LDBrick>();
			// The touch handle needs the draw camera; Update forwards frames to it only in
			// WaitTouch.
			_touchHandle = new LDTouchHandle(this, luckyDrawManager.cameraInstance.cameraInstance);
			brickNoAlphaMat = luckyDrawManager.resources.loadedResources.brickMaterial;
			brickAlphaMat = luckyDrawManager.resources.loadedResources.brickAlphaMaterial;
		}

		public void StartDropBrick()
		{
			int count = (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length <= 1
				? DIAMOND_BRICK_COUNT
				: FRIEND_POINT_BRICK_COUNT);

			// Physics must be running before DropBrickCo enables each brick's body.
			physic.SetRunning(true);

			StartCoroutine(DropBrickCo(count));

			state = LDBrickControllerState.InitDrop;
		}

		/// <summary>
		/// Drops bricks one at a time, gray, from (0, 5), spaced by shortWait0015. Each is appended
		/// to towerBricks, so slot order is drop order.
		/// </summary>
		private IEnumerator DropBrickCo(int count)
		{
			int i;

			for (i = 0; i < count; i++)
			{
				LDBrick brick = luckyDrawManager.resources.AcquireBrick();

				brick.transform.parent = physic.transform;
				brick.ChangeType(LuckyDrawBrickType.Gray);
				brick.Position2D = new Vector2(0, 5f);
				brick.Fall();
				brick.IsEnablePhysics = true;

				towerBricks.Add(brick);

				yield return CoroutineReturnHelper.shortWait0015;
			}
		}

		/// <summary>
		/// Plays the wave shine on each tower brick in slot order, one brick per shortWait0004.
		/// </summary>
		private IEnumerator InitDropShineWaveCo()
		{
			int i = 0;
			while (i < towerBricks.Count)
			{
				towerBricks[i].PlayWaveShine();
				yield return CoroutineReturnHelper.shortWait0004;
				i++;
			}
		}

		/// <summary>
		/// Always false while a merge is pending. With checkUpOnly, only a brick whose Y velocity
		/// is below -0.08 (falling) counts as unstable; otherwise any speed above 0.08 does. No
		/// active bricks gives true.
		/// </summary>
		private bool CheckBricksStable(bool checkUpOnly = false)
		{
			if (isMerging)
				return false;

			bool result = true;
			List<LDBrick> m_check = activeBricks;

			for (int i = 0; i < m_check.Count; i++)
			{
				if (checkUpOnly)
				{
					if (m_check[i].body.LinearVelocity.Y < -0.08f)
					{
						result = false;
						break;
					}
				}
				else
				{
					if (m_check[i].body.LinearVelocity.Length() > 0.08f)
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Handles a touch on a tower brick: the slot index picks its result type from brickList,
		/// and the brick is swapped for one of that type.
		/// </summary>
		public void SelectedBrickIndex(LDBrick brick)
		{
			int i = towerBricks.IndexOf(brick);
			_selectedBrickIndex = i;
			_selectedBrickPosition = brick.transform.position;

			LDBrick newBrick = ReplaceBrick(brick, (LuckyDrawBrickType)bricksResultData.brickList[i]);
			newBrick.AttendEffect();
			newBrick.PlayEffect();

			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_ClickBrick);

			state = LDBrickControllerState.ShowSelectedBrick;
			ChangeActiveBrickState(LDBrickState.ShowSelectedBrick);

			// Single diamond draws switch to ShowAllBrick after .4 s so Update starts
			// ShowAllBrickDiamondCo. Single other draws start the FP reveal at once, and
			// multi-card draws start it after .4 s.
			if (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length <= 1)
			{
				GameTools.DoAction(() =>
				{
					state = LDBrickControllerState.ShowAllBrick;
					newBrick.StopEffect();
				}, .4f);
			}
			else if (_settings.drawCards.Length == 1)
			{
				StartCoroutine(ShowAllBrickFPCo());


				GameTools.DoAction(() =>
				{
					newBrick.StopEffect();
				}, .4f);
			}
			else
			{
				GameTools.DoAction(() =>
				{
					StartCoroutine(ShowAllBrickFPCo());
					newBrick.StopEffect();
				}, .4f);
			}

			luckyDrawManager.turnTable.StartRotatePanel(-180, .33f);
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_RotateTurnTable);

			luckyDrawManager.turnTable.PlayStoneLightAnimation();

		}

		/// <summary>
		/// Places the reveal lights at the touched brick and waits .3 s. A single draw then greys
		/// every other brick, while multi-card draws reveal each still-gray slot from brickList.
		/// After 1 s it shows the cards.
		/// </summary>
		private IEnumerator ShowAllBrickFPCo()
		{
			if (_settings.drawType != LuckyDrawType.Diamond)
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_FriendPointShowBrick);
			}
			LuckyDrawFPShowAllBricks effect = showAllBricksEffect.GetComponent<LuckyDrawFPShowAllBricks>();
			effect.Setup(this._selectedBrickPosition);
			showAllBricksEffect.SetActive(true);
			yield return new WaitForSeconds(.3f);

			if (_settings.drawCards.Length == 1)
			{
				SetBrickToGreyExcept(this._selectedBrickIndex);
			}
			else
			{
				for (int i = 0; i < towerBricks.Count; i++)
				{
					if (towerBricks[i].type == LuckyDrawBrickType.Gray)
					{
						LDBrick newBrick = ReplaceBrick(towerBricks[i], (LuckyDrawBrickType)bricksResultData.brickList[i]);
						newBrick.state = LDBrickState.Merging;
						newBrick.AttendEffect();
					}
				}
			}

			yield return new WaitForSeconds(1f);

			StartCoroutine(ShowCards());
		}

		/// <summary>
		/// Reveals every still-gray slot at .87 s and waits out the rest of the effect. A single
		/// diamond draw then moves to MergeBlocks, and other draws go to ShowCards.
		/// </summary>
		private IEnumerator ShowAllBrickDiamondCo()
		{
			showAllBricksEffect.SetActive(true);

			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.LD_ShowAllBrick);

			yield return new WaitForSeconds(showAllBrickTimePass[5]);

			for (int i = 0; i < towerBricks.Count; i++)
			{
				if (towerBricks[i].type == LuckyDrawBrickType.Gray)
				{
					LDBrick newBrick = ReplaceBrick(towerBricks[i], (LuckyDrawBrickType)bricksResultData.brickList[i]);
					newBrick.state = LDBrickState.Merging;
					newBrick.AttendEffect();
				}
			}

			yield return new WaitForSeconds(showAllBrickTimePass[showAllBrickTimePass.Length - 1] - showAllBrickTimePass[5]);

			yield return CoroutineReturnHelper.shortWait0020;
			yield return CoroutineReturnHelper.shortWait0050;

			if (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length <= 1)
			{
				state = LDBrickControllerState.MergeBlocks;
			}
			else
			{
				StartCoroutine(ShowCards());
			}

			_showAllBrickCoroutine = null;
		}

		/// <summary>
		/// brick must be in towerBricks, since its IndexOf result is the slot written. The new pool
		/// brick keeps the slot and 2D position and gets physics, while the old one loses physics
		/// and either shrinks out (mergeRemove) or is removed, with callback passed on.
		/// </summary>
		public LDBrick ReplaceBrick(LDBrick brick, LuckyDrawBrickType newType, bool mergeRemove = false, System.Action callback = null)
		{
			int i = towerBricks.IndexOf(brick);
			LDBrick newBrick = luckyDrawManager.resources.AcquireBrick();

			newBrick.ChangeType(newType);
			towerBricks[i] = newBrick;

			newBrick.transform.parent = physic.transform;
			newBrick.Position2D = brick.Position2D;
			brick.body.ResetDynamics();
			brick.body.Enabled = false;
			newBrick.body.Enabled = true;

			if (mergeRemove)
			{
				brick.ScaleSmallerToFadeOut(callback);
			}
			else
			{
				brick.Remove(callback);
			}

			return newBrick;
		}

		/// <summary>
		/// Advances to the next merge step, wrapping to 0 past the end. It marks every brick in the
		/// step's cancel groups as Merging with its effect, then stamps startMergeTime so Update
		/// finishes the step MERGE_DURATION later.
		/// </summary>
		private void MergeBricks()
		{
			mergeStep++;

			if (mergeStep >= bricksResultData.mergeList.Length)
				mergeStep = 0;

			currentMerges = bricksResultData.mergeList[mergeStep];
			int i;
			for (i = 0; i < currentMerges.Length; i++)
			{
				for (int j = 0; j < currentMerges[i].cancelIndex.Length; j++)
				{
					towerBricks[currentMerges[i].cancelIndex[j]].state = LDBrickState.Merging;
					towerBricks[currentMerges[i].cancelIndex[j]].PlayEffect();
				}
			}

			PlayMergeBrickSFX(this.mergeStep);

			startMergeTime = Time.timeSinceLevelLoad;
		}

		/// <summary>
		/// Finishes the current step. In each group the spawnIndex brick is replaced by an upgraded
		/// brick and the other cancelled bricks are removed.
		/// </summary>
		private void RemoveMergedBricks()
		{
			int i, j;
			LDBrick brick;
			int brickType = -1;

			currentMerges = bricksResultData.mergeList[mergeStep];
			for (i = 0; i < currentMerges.Length; i++)
			{
				for (j = 0; j < currentMerges[i].cancelIndex.Length; j++)
				{
					brickType = -1;
					brick = towerBricks[currentMerges[i].cancelIndex[j]];

					if (currentMerges[i].cancelIndex[j] == currentMerges[i].spawnIndex)
					{
						// The new type comes from the first group brick whose type value is below
						// 8. If none is, -1 is passed on, and UpgradeBrickType maps it to Cat3 or
						// Cat4.
						for (int k = 0; k < currentMerges[i].cancelIndex.Length; k++)
						{
							if (brickType != -1) break;

							if ((int)towerBricks[currentMerges[i].cancelIndex[k]].type < 8)
								brickType = (int)towerBricks[currentMerges[i].cancelIndex[k]].type;
						}

						brick = ReplaceBrick(brick , UpgradeBrickType((LuckyDrawBrickType)brickType, currentMerges[i].haveUpgrade)
							, true);
						brick.state = LDBrickState.Merging;

						// The last merge step attaches the diamond merge effect prepared in
						// SetupResult.
						if (mergeStep == bricksResultData.mergeList.Length - 1)
						{
							brick.AttendEffect(diamondMergedEffect);
						}
						else
						{
							brick.AttendEffect();
						}
					}
					else
					{
						_removeBrickList.Add(brick);
					}
				}
			}

			// Removal waits until all groups are read, because removing earlier would shift the
			// slot indices the remaining groups use.
			for (i = 0; i < _removeBrickList.Count; i++)
			{
				brick = _removeBrickList[i];
				brick.body.ResetDynamics();
				brick.body.Enabled = false;
				towerBricks.Remove(brick);
				brick.ScaleSmallerToFadeOut(null);
			}

			_removeBrickList.Clear();
			// The remaining bricks fall to close the gaps, and clearing startMergeTime lets Update
			// check stability again.
			SetActiveBrickFall();
			startMergeTime = -1;
		}

		private void SetBrickToGreyExcept(int index)
		{
			// Every brick but the touched one gets the minus material, a grey tint and a shine.
			var grey = new Color32(110, 110, 110, 255);
			for (int i = 0; i < towerBricks.Count; i++)
			{
				if(i == index)
				{ 
					continue;
				}

				towerBricks[i].modelMeshRenderer.sharedMaterial = luckyDrawManager.resources.loadedResources.brickMaterialMinus;
				towerBricks[i].meshColor = grey;
				towerBricks[i].GoShine(1, .4f);
			}
		}

		/// <summary>
		/// Single draws open the card view first. The coroutine then hands off to the manager,
		/// flashes white (at the touched brick unless it is a single diamond draw) and ends the
		/// draw. Finally it whites out the camera and moves the turntable and all active bricks to
		/// x = 1000 with physics off.
		/// </summary>
		private IEnumerator ShowCards()
		{
			if (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length == 1)
			{
				MenuSceneSingleton<CardView>.GetInstance().OpenCardView();
			}
			else if (_settings.drawType == LuckyDrawType.FriendPoint || _settings.drawType == LuckyDrawType.Item)
			{
				if (_settings.drawCards.ToList().Count <= 1)
				{
					MenuSceneSingleton<CardView>.GetInstance().OpenCardView();
				}

			}

			yield return CoroutineReturnHelper.shortWait0100;

			luckyDrawManager.PreEndLuckyDraw();

			state = LDBrickControllerState.ShowCard;

			ChangeActiveBrickState(LDBrickState.IdleForFinish);

			if (_settings.toView == LuckyDrawEndView.MultiCardIconView)
			{
				luckyDrawManager.ShowMultiCardIconView();
			}

			yield return CoroutineReturnHelper.shortWait0065;

			if (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length == 1)
			{
				ShowWhiteEffect();
			}
			else
			{
				ShowWhiteEffect(_selectedBrickPosition);
			}
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.FlashToCard);

			if (_settings.toView == LuckyDrawEndView.MultiCardIconView)
			{
				// The multi-card icon view waits shortWait0010 before ending, and other end views
				// wait shortWait0035.
				yield return CoroutineReturnHelper.shortWait0010;
			}
			else
			{
				yield return CoroutineReturnHelper.shortWait0035;
			}

			luckyDrawManager.EndLuckyDraw();

			luckyDrawManager.cameraInstance.cameraMaskColor = new Color32(255, 255, 255, 255);
			luckyDrawManager.cameraInstance.cameraMaskAlpha = 1;

			luckyDrawManager.turnTable.transform.localPosition = new Vector3(1000, 0, 0);

			for (int i = 0; i < activeBricks.Count; i++)
			{
				activeBricks[i].body.Enabled = false;
				activeBricks[i].transform.localPosition = new Vector3(1000, 0, 0);
			}
		}

		private void ShowWhiteEffect()
		{
			screenWhiteEffect.SetActive(true);
			GameTools.DelayAction(this, () =>
			{
				screenWhiteEffect.SetActive(false);
			}, CoroutineReturnHelper.shortWait0080);
		}

		/// <summary>
		/// Keeps the brick's screen position but sets the view depth from the effect's z offset to
		/// the camera, minus 3.55, then converts back to world space.
		/// </summary>
		private void ShowWhiteEffect(Vector3 brickPos)
		{
			var cam = luckyDrawManager.cameraInstance.cameraInstance;

			brickPos = cam.WorldToViewportPoint(brickPos);
			brickPos.z = -(screenWhiteEffect.transform.position.z - cam.transform.position.z) - 3.55f;
			brickPos = cam.ViewportToWorldPoint(brickPos);

			screenWhiteEffect.transform.position = brickPos;
			screenWhiteEffect.transform.GetChild(0).localPosition = Vector3.zero;

			screenWhiteEffect.SetActive(true);
			GameTools.DelayAction(this, () =>
			{
				screenWhiteEffect.SetActive(false);
			}, CoroutineReturnHelper.shortWait0080);


		}

		/// <summary>
		/// Values below 5 become Cat4 with isCat, else Cat3. Higher values rise by 2 with isCat or
		/// 1 without, clamped to 4..8: 6 gives 7 or 8, and 8 stays 8.
		/// </summary>
		LuckyDrawBrickType UpgradeBrickType(LuckyDrawBrickType type, bool isCat = false)
		{
			var scape = (int)type;
			if (scape < 5)
				return isCat ? LuckyDrawBrickType.Cat4 : LuckyDrawBrickType.Cat3;

			return (LuckyDrawBrickType)Mathf.Clamp(scape + (isCat ? 2 : 1), 4, 8);
		}

		private void ChangeActiveBrickState(LDBrickState s)
		{
			List<LDBrick> m_active = activeBricks;
			for (int i = 0; i < m_active.Count; i++)
			{
				m_active[i].state = s;
			}
		}
		private void SetActiveBrickPhysic(bool isEnable)
		{
			List<LDBrick> m_active = activeBricks;
			for (int i = 0; i < m_active.Count; i++)
			{
				m_active[i].body.Enabled = isEnable;
			}
		}
		private void SetActiveBrickFall()
		{
			List<LDBrick> m_active = activeBricks;
			for (int i = 0; i < m_active.Count; i++)
			{
				m_active[i].Fall();
			}
		}

		/// <summary>
		/// Parks the brick at (1000, 1000) without physics and resets its scale, alpha, shine,
		/// effect and material before releasing it to the pool.
		/// </summary>
		public void ReturnBrick(LDBrick brick)
		{
			brick.Position2D = new Vector2(1000, 1000);
			brick.body.ResetDynamics();
			brick.body.Enabled = false;
			brick.ModelScale = 1;
			brick.alpha = 1;
			brick.shineLevel = 0;
			brick.ReleaseEffect();
			brick.modelMeshRenderer.sharedMaterial = brickNoAlphaMat;

			brick.OnReleaseToPool();
			luckyDrawManager.resources.ReleaseBrick(brick);
		}


		/// <summary>
		/// Drops per-draw data and destroys the reveal and flash effects, so SetupResult must run
		/// again before another draw. mergeStep returns to -1.
		/// </summary>
		public void CleanUp()
		{
			mergeStep = -1;
			_touchHandle = null;
			towerBricks = null;
			_removeBrickList = null;
			_settings = null;
			bricksResultData = null;

			Destroy(showAllBricksEffect);
			showAllBricksEffect = null;

			brickNoAlphaMat = null;
			brickAlphaMat = null;

			if (screenWhiteEffect != null)
			{
				Destroy(screenWhiteEffect);
				screenWhiteEffect = null;
			}
		}

		public void PlayMergeBrickSFX(int step)
		{
			// Steps 3 and above all use LD_MergeBrick1 + 3, and lower steps pick the value offset
			// by step.
			if (step >= 4)
			{
				step = 3;
			}

			BaseSingleton<AudioManager>.GetInstance().PlaySfx((SFXUI)(SFXUI.LD_MergeBrick1 + step));
		}

		public void PlayBrickOnGroundSFX()
		{
			// Plays at most one landing sound per 0.1 s and alternates between the two sounds.
			if (Time.timeSinceLevelLoad - _lastonGroundSfxTime < 0.1f)
			{
				return;
			}

			_lastonGroundSfxTime = Time.timeSinceLevelLoad;
			if (brickOnGroundSfxSwitch == 0)
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BrickOnGround1);
			}
			else
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BrickOnGround2);	
			}

			brickOnGroundSfxSwitch = (brickOnGroundSfxSwitch + 1) % 2;
		}
	}
}
