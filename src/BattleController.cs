/*
 * Runs one battle floor as a state machine. OnInit registers one State per BattleState and starts
 * in Idle. OnEnter adds the skill and buff managers, then loads battle data either fresh or from
 * saved Restore data. It then starts OnEnterEnd, which makes sure monster prefabs are ready,
 * spawns the current wave hidden and picks the first state. After that, every transition goes
 * through the state property setter, and the handlers and public callbacks such as
 * FinishPlayerAttack and FinishEnemyAttack each choose the next state. The wave index, timers,
 * fever counters and loot counts live on this singleton, are shown through Battle2DGui and are
 * written through Restore at wave and drag checkpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AntiCheatTools;
using AntiCheatTools.ProtectedTypes;
using AntiCheatTools.CheatDetection;
using System.Linq;
using FSTower;
using UnityEngine;

/// <summary>
/// Stage controller reached elsewhere through BaseSingleton&lt;BattleController&gt;.GetInstance(),
/// which the lambdas in this class also use when they change state.
/// </summary>
public class BattleController : BaseStageController<BattleController>
{
	/// <summary>
	/// Set only through SwitchTutorialMode; the tutorial branches in this class read
	/// BattleTutorialController.isTutorial instead.
	/// </summary>
	public bool isTutorialMode;

	/// <summary>
	/// Raised at the end of _Restore_Start with a direct Invoke, so it needs a subscriber before a
	/// restore runs.
	/// </summary>
	public static event Action RestoreEvent;

	/// <summary>
	/// Declared with new, so it hides the base member of the same name; a call made through a
	/// base-typed reference does not reach this body.
	/// </summary>
	public new void SwitchTutorialMode(bool isTut)
	{
		isTutorialMode = isTut;
	}
	
	private BattleData _battleData;
	public BattleData battleData
	{
		get
		{
			return _battleData;
		}
	}
	
	/// <summary>
	/// Indexes battle data by _currentWave, so it is valid only once the wave is between 0 and
	/// TotalWaves - 1; OnInit sets -1, and either NextWave or the restore load must run before this
	/// is read.
	/// </summary>
	public BattleData.WaveData currentWaveData
	{
		get
		{
			return _battleData[_currentWave];
		}
	}
	/// <summary>
	/// Wave index kept as an AntiCheatTools protected int and converted to and from int by the
	/// property below.
	/// </summary>
	private intProtected _currentWave;
	public int CurrentWave
	{
		get
		{
			return _currentWave;
		}
		set
		{
			_currentWave = value;
		}
	}
	/// <summary>
	/// Number of waves. CurrentWave equal to this value means every wave is cleared, which
	/// _NextWave_Start, _Restore_Start and _Gameover_Start treat as the victory case.
	/// </summary>
	public int TotalWaves
	{
		get
		{
			return _battleData.WaveDataList.Count;
		}
	}
	/// <summary>
	/// With three waves this is true only when CurrentWave is 2.
	/// </summary>
	public bool IsLastWave()
	{
		return CurrentWave == TotalWaves - 1;
	}
	
	/// <summary>
	/// Returns -1 on floors whose battle data is not a fever floor.
	/// </summary>
	public int FeverMode
	{
		get
		{
			return battleData.IsFever ? battleData.FeverMode : -1;
		}
	}
	
	private StateMachine _stateMachine;
	private BattleState _currentState;
	private BattleState _lastState;
	private BattleState _gameoverState;
	private float _changeStateTime;
	/// <summary>
	/// Assigning the state that is already current does nothing, so a handler cannot restart its
	/// own state by setting it again. The previous state and the change time are stored before
	/// GoToState, so enter handlers such as _Dragging_Start and _Fever_Start can read _lastState.
	/// If GoToState runs the old state's OnExit, that handler already sees _currentState as the new
	/// state, and _Dragging_End relies on this for its Fever check.
	/// </summary>
	public BattleState state
	{
		get
		{
			return _currentState;
		}
		set
		{
			if(_currentState != value)
			{
				// Logs how long the previous state lasted, read before _changeStateTime is reset
				// on the next line.
				Debug.Log("[" + timeSinceStateChanged + "] CurrentState: " + value);
				_changeStateTime = Time.timeSinceLevelLoad;
				_lastState = _currentState;
				_currentState = value;
				_stateMachine.GoToState(value);
			}
		}
	}
	
	public float timeSinceStateChanged
	{
		get
		{
			return (Time.timeSinceLevelLoad - _changeStateTime);
		}
	}
	
	/// <summary>
	/// Set true when a fever actually starts and cleared by every EndRound after the first.
	/// </summary>
	private bool _isFeverRound = false;
	/// <summary>
	/// Reset to 0 when a fever starts, incremented by each EndRound except the first, and loaded
	/// from restore data in OnEnter.
	/// </summary>
	private int _feverBuffRound;
	private int _lootCoin;
	private int _lootItem;
	public bool isGamePause = false;
    /// <summary>
    /// Raised by the camera-path callback in _NextWave_Start_Co and consumed once by
    /// _EndRound_Start, which then spawns the new wave.
    /// </summary>
    private bool _needSpawnMonster = false;
    /// <summary>
    /// Reset to false at the start of every round.
    /// </summary>
    public bool containDrop = false;
	/// <summary>
	/// Reset to false at the start of every round.
	/// </summary>
	public bool hasEnteredFeverMode = false;

    
	public bool IsInFeverMode
	{
		get
		{
			return (_currentState == BattleState.Fever);
		}
	}
	public bool IsFeverRound
	{
		get
		{
			return _isFeverRound;
		}
	}
	public int FeverBuffRound
	{
		get
		{
			return _feverBuffRound;
		}
	}
	public int LootCoin
	{
		get
		{
			return _lootCoin;
		}
	}

	/// <summary>
	/// Loot as a restore string: 120 coins and 3 items give "120", the list separator and "3", the
	/// same shape OnEnter splits from the saved value whose default is "0", separator, "0".
	/// </summary>
	public string currentLootData
	{
		get
		{
			return _lootCoin + new string(Restore.LIST_SEPARATOR) + _lootItem;
		}
	}
	
	/// <summary>
	/// True until the first wave has been revealed. While it is true, spawning goes through
	/// FirstTimeSpawnEnemy to show the enemies SpawnEnemyAtBlackScreen created hidden, and
	/// _NextWave_Start does not advance the wave because OnEnterEnd already moved it to 0.
	/// </summary>
	private bool _needPreloadMonster = true;
	/// <summary>
	/// True for the first round only, so that round neither updates skills nor counts a turn, and
	/// the first EndRound neither raises EndRoundEvent nor counts a fever buff round; StartRound
	/// clears it.
	/// </summary>
	private bool _skipFirstRound = true;
	public bool SkipFirstRound
	{
		get
		{
			return _skipFirstRound;
		}
	}



	#region Time
	/// <summary>
	/// Grows every frame in Update whatever the state; NextWave records it as play time and zeroes
	/// it at each wave change after the first.
	/// </summary>
	float _playTimeTimer;
	/// <summary>
	/// Remaining time limit. It counts down only after _isStartTimer is set in the first WaitDrag,
	/// and Update clamps it at 0. A floor timeLimit of -1 turns every limit check off.
	/// </summary>
	float _timeLimitTimer;
    /// <summary>
    /// Set true when the team dies in Gameover. StartRound and RestoreGameFromDie pass it on to
    /// force a skill cooldown update.
    /// </summary>
    bool _isReviveRound = false;
    bool _isStartTimer = false;
    public float PlayTimeTimer
	{
		get
		{
			return _playTimeTimer;
		}
	}
	
	public float TimeLimitTimer
    {
		get
		{
			return _timeLimitTimer;
		}
	}

	public bool IsReviveRound
    {
        set
        {
            _isReviveRound = value;
        }
        get
        {
            return _isReviveRound;
        }
    }
    #endregion

    #region Event

    /// <summary>
    /// Most of these static events are raised with a direct Invoke, which throws when nothing is
    /// subscribed; only the active-skill and Gameover events are null-checked first.
    /// </summary>
    public static event Action NextWaveEvent;
	public static event Action StartRoundEvent;
	public static event Action ConversationStartWaveEvent;
	public static event Action ConversationEndWaveEvent;
	public static event Action EnemyFirstStrikeEvent;
	public static event Action EnemySkillStartEvent;
	public static event Action EnemySkillEndEvent;
	public static event Action EnemySkillTowerEvent;
	public static event Action WaitDragEvent;
	public static event Action StartTowerStableEvent;
	public static event Action EndTowerStableEvent;
	public static event Action StartDragEvent;
	public static event Action EndDragEvent;
	public static event Action EndDragEventWithoutFever;
	public static event Action StartFeverEvent;
	public static event Action EndFeverEvent;
	public static event Action StartFeverSkillAttackEvent;
	public static event Action EndFeverSkillAttackEvent;
	public static event Action StartPlayerAttackEvent;
	public static event Action EndPlayerAttackEvent;
	public static event Action StartFollowUpAttackEvent;
	public static event Action EndFollowUpAttackEvent;
	public static event Action StartCounterAttackEvent;
	public static event Action EndCounterAttackEvent;
	public static event Action StartEnemyAttackEvent;
	public static event Action EndEnemyAttackEvent;
	public static event Action EndRoundEvent;
	public static event Action StartActiveSkillAttackEvent;
	public static event Action EndActiveSkillAttackEvent;
	public static event Action EndBuff;
	public static event Action GameoverEvent;
	#endregion

	#region BaseSingleton Method
	/// <summary>
	/// Builds the state machine before anything can set state. The battle stats are reset unless an
	/// already-initialised battle is being restored, so restored stats survive. _currentWave is set
	/// to -1 so that the first NextWave makes it 0.
	/// </summary>
	public override void OnInit()
	{
		TowerResources.GetResource().EnterBattle();
		SetupStateMachine();
		GameUtils.InitBlockDic();
		if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle)
		{
			BattleStatController.ResetStat();
		}

		// Paired with the removal in OnDestroy, so a destroyed controller does not keep receiving
		// detections.
		CheatDetector.OnDetectSpeedModifications += OnDetectSpeedModifications;
		_currentWave = -1;
	}

	protected override void OnDestroy()
	{
		// Clears the flag that the LimitComboAttackRatio floor buffer sets, so the next battle
		// starts without it.
		GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO = false;

		GameUtils.Destroy();
		GlobalStatus.Destroy();
		CheatDetector.OnDetectSpeedModifications -= OnDetectSpeedModifications;
		base.OnDestroy();
	}

	/// <summary>
	/// Unity calls this on both focus gain and focus loss, so the check runs each time.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		AntiCheat.CheckAppList();
	}

	/// <summary>
	/// Loot starts at zero in the locals unless the restore branch fills them, and the fields are
	/// assigned only later, after the other controllers have entered.
	/// </summary>
	public override void OnEnter()
	{
		int int_lootCoin = 0;
		int int_lootItem = 0;
		Watchdog.Log("<color=#8181FEff>BattleController.OnEnter.01: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		// The seven manager components are added before later lines reach managers such as
		// ActiveSkillManager through BaseSingleton.
		gameObject.AddComponent<LeaderSkillManager>();
		Watchdog.Log("<color=#8181FEff>LeaderSkillManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<ActiveSkillManager>();
		Watchdog.Log("<color=#8181FEff>ActiveSkillManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<EliminateSkillManager>();
		Watchdog.Log("<color=#8181FEff>EliminateSkillManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<FeverSkillManager>();
		Watchdog.Log("<color=#8181FEff>FeverSkillManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<EnemySkillManager>();
		Watchdog.Log("<color=#8181FEff>EnemySkillManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<PlayerBuffManager>();
		Watchdog.Log("<color=#8181FEff>PlayerBuffManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		gameObject.AddComponent<EnemyBuffManager>();
		Watchdog.Log("<color=#8181FEff>EnemyBuffManager Done: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		Watchdog.Log("<color=#8181FEff>BattleController.OnEnter.02: " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

		// The restore branch runs only when a restore is running and the saved Parse6 flag, which
		// SaveGameData writes from isInitBattle, is true; otherwise the battle starts fresh with
		// the wave left at -1 from OnInit.
		if (Restore.GetInstance().isRunRestore && Restore.GetInstance().LoadData<bool>("Parse6", "di#", false) == true)
		{
			_skipFirstRound = Restore.GetInstance().LoadData<bool>("Parse5", "cv#", false);
			_currentWave = Restore.GetInstance().LoadData<int>("Parse5", "cc#", 0);
			_feverBuffRound = Restore.GetInstance().LoadData<int>("Parse5", "cd#", 0);
			TowerFeverController.waveFeverCount = Restore.GetInstance().LoadData<int>("Parse5", "cx#");
			// The default holds two zeros, so a battle saved without loot still splits into two
			// parts; int.Parse throws if either part is not a number.
			string[] dataSplit = Restore.GetInstance().LoadData<string>("Parse5", "cn#", "0" + new string(Restore.LIST_SEPARATOR) + "0").Split(Restore.LIST_SEPARATOR);
			int_lootCoin = int.Parse(dataSplit[0]);
			int_lootItem = int.Parse(dataSplit[1]);
			// Saved card ids. Empty pieces, such as those left by a trailing separator, are
			// skipped.
			dataSplit = Restore.GetInstance().LoadData<string>("Parse5", "cab#").Split(Restore.LIST_SEPARATOR);
			for (int i = 0; i < dataSplit.Length; i++)
			{
				if (dataSplit[i] != string.Empty)
				{
					PauseMenuController.GetInstance().dropCardList.Add(int.Parse(dataSplit[i]));
				}
			}
			// Saved drops as id and count pairs. Pieces that do not split into exactly two parts
			// are skipped, and a repeated id makes Dictionary.Add throw.
			dataSplit = Restore.GetInstance().LoadData<string>("Parse5", "cac#").Split(Restore.LIST_SEPARATOR);
			for (int i = 0; i < dataSplit.Length; i++)
			{
				string[] itemSplit = dataSplit[i].Split(Restore.SHARP_SEPARATOR);
				if (itemSplit.Length == 2)
				{
					PauseMenuController.GetInstance().dropItemDic.Add(int.Parse(itemSplit[0]), int.Parse(itemSplit[1]));
				}
			}
			// Battle data must be set before currentWaveData is read on the next line.
			_battleData = YPData.curFloorData.battleData;
			int targetWave = 0;
			int.TryParse(currentWaveData.stagePosition,out targetWave);				
			_playTimeTimer = Restore.GetInstance().LoadData<float>("Parse5", "cad#");
			_timeLimitTimer = Restore.GetInstance().LoadData<float>("Parse5", "eam#");
		}
		else
		{
			// Fresh start: the speed-change counter is reset, play time is zero and the limit
			// comes from the floor data, where -1 means no limit.
			_battleData = YPData.curFloorData.battleData;
			YPData.userData.MultiplierFrameCount = 0;
			_playTimeTimer = 0;
			_timeLimitTimer = YPData.curFloorData.battleData.FloorLimit.timeLimit;
		}
		BaseSingleton<Battle2DGui>.GetInstance().UpdateTimeLimit(_timeLimitTimer);

        Debug.Log("<color=#ff00ff00>BattleController.GlobalStatus start " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
        GlobalStatus.Init();
        BaseSingleton<BattleTutorialController>.GetInstance().OnEnter();
        Watchdog.Log("<color=#8181FEff>BattleController.GlobalStatus " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
        BaseSingleton<TeamController>.GetInstance().OnEnter();
        Watchdog.Log("<color=#8181FEff>BattleController.TeamController " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
        BaseSingleton<AttackController>.GetInstance().OnEnter();
		Watchdog.Log("<color=#8181FEff>BattleController.AttackController " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		BaseSingleton<ActiveSkillManager>.GetInstance().OnEnter();
		Watchdog.Log("<color=#8181FEff>BattleController.ActiveSkillManager " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		BaseSingleton<CamPathController>.GetInstance().OnEnter();
		
		// A restored, initialised battle puts the camera at the end point of the path between the
		// previous and current stage positions; a fresh battle puts it at the start point.
		if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
		{
			BaseSingleton<CamPathController>.GetInstance().SetCamPathEndPoint(currentWaveData.prevStagePosition, currentWaveData.stagePosition);
		}
		else
		{
			BaseSingleton<CamPathController>.GetInstance().SetCamPathStartPoint(currentWaveData.prevStagePosition, currentWaveData.stagePosition);
		}
		BaseSingleton<StageSceneController>.GetInstance().OnEnter();
		Watchdog.Log("<color=#8181FEff>BattleController.CamPathController " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		BaseSingleton<Battle2DGui>.GetInstance().OnEnter();
		Watchdog.Log("<color=#8181FEff>BattleController.Battle2DGui " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");

        BaseSingleton<FSTowerController>.GetInstance().OnEnter();
        RoundTimeController.GetInstance();
		Watchdog.Log("<color=#8181FEff>BattleController.RoundTimeController " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		// Resets the change time so the first state's duration log counts from here.
		_changeStateTime = Time.timeSinceLevelLoad;
		_lootCoin = int_lootCoin;
		_lootItem = int_lootItem;

		BaseSingleton<Battle2DGui>.GetInstance().UpdateCoinLoot(_lootCoin);
		Watchdog.Log("<color=#8181FEff>BattleController.UpdateCoinLoot " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		BaseSingleton<Battle2DGui>.GetInstance().UpdateItemLoot(_lootItem);
		Watchdog.Log("<color=#8181FEff>BattleController.UpdateItemLoot " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		StartCoroutine(OnEnterEnd());
	}

	/// <summary>
	/// Gathers the monster id of every enemy in every wave, plus the monsters of up to six
	/// teammates (empty slots are skipped), and waits until their prefabs are ready. It then waits
	/// on a second readiness call. Only a fresh battle advances from wave -1 to 0 here. The current
	/// wave's enemy bundle is loaded and its enemies are spawned hidden, and after a short delay
	/// the first real state is chosen.
	/// </summary>
	IEnumerator OnEnterEnd() {
		Watchdog.Log("<color=#8181FEff>--start check missing monsters " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		var mId = new List<int>();
		for (int i = 0; i < _battleData.WaveDataList.Count; i++)
		{
			for (int j = 0; j < _battleData.WaveDataList[i].enemyDataList.Count; j++)
			{
				mId.Add(_battleData.WaveDataList[i].enemyDataList[j].Id);
			}
		}
		// Six teammate slots, the same count that _FeverSkillAttack_Start uses for the multiplier
		// UI.
		for (int i = 0; i < 6; i++)
        {
            var t = TeamController.GetInstance().GetTeammate(i);
            if (t != null) {
                mId.Add(t.Card.monsterId);
            }
        }
        yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(mId, true));
		mId.Clear();
		
		Watchdog.Log("<color=#8181FEff>--start download missing monsters " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(-1, false));
		Watchdog.Log("<color=#8181FEff>--end download missing monsters " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		// A restored, initialised battle keeps the wave it loaded from save data and does not
		// advance.
		if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle)
		{
			NextWave();
		}
		Watchdog.Log("<color=#8181FEff>start load StartLoadWaveEnemyBundle " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
        yield return StartCoroutine(BaseSingleton<BattleEnemyController>.GetInstance().StartLoadWaveEnemyBundle(currentWaveData));
		// TryParse writes 0 into currentStage when stagePosition is not a number.
		int.TryParse(currentWaveData.stagePosition, out BaseSingleton<BattleEnemyController>.GetInstance().currentStage);   
		
		Watchdog.Log("<color=#8181FEff>start SpawnEnemyAtBlackScreen " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		yield return StartCoroutine(SpawnEnemyAtBlackScreen());
		Watchdog.Log("<color=#8181FEff>end SpawnEnemyAtBlackScreen " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		
        // Only a fresh battle saves here, and it passes true so SaveGameData may clear lastPHash.
        if (!Restore.GetInstance().isRunRestore)
		{
			StartCoroutine(SaveGameData(true));
			Rand.SaveSeeds();
		}
		// Not yielded, so the fade-out and the battle music below start without waiting for this
		// callback.
		GameTools.DelayAction(this, () =>
		{
			if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
			{
				// A restore that finds every enemy already dead ends the wave and goes straight to
				// the end-of-wave conversation.
				if (BaseSingleton<AttackController>.GetInstance().IsAllDead() == true)
				{
					BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
					// Cleared so the next NextWave advances the wave instead of treating it as
					// already loaded.
					_needPreloadMonster = false;
					state = BattleState.ConversationEndWave;
				}
				else
				{
					state = BattleState.Restore;
				}
			}
			else
			{
				// This saved flag is written false here and true in _WaitDrag_Start;
				// _Restore_Start reads it to decide whether to replay the wave's opening
				// conversation.
				Restore.GetInstance().AddData("Parse5", "dj#", false);
				state = BattleState.PrepareBattle;
			}
		}, CoroutineReturnHelper.shortWait0100);
		Watchdog.Log("<color=#8181FEff>start  Resources.UnloadUnusedAssets()" + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
		
		BaseSingleton<Battle2DGui>.GetInstance().FadeOut();
		BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.BATTLE_BGM, true, 1.0f);

		Watchdog.Log("<color=#8181FEff>Battle2DGui.FadeOut start & door open starts " + Watchdog.ReadTimer("GoToBattle") + " ms ***</color>");
	}

	/// <summary>
	/// Parses the reported multiplier from its string form (float.Parse throws on other text) and
	/// widens the recorded min and max. For example, reports of 1.5 and then 0.8 leave min 0.8 and
	/// max 1.5 if the stored values started between them, and the frame counter rises by two.
	/// </summary>
	void OnDetectSpeedModifications(object cheatedObject)
	{
		Debug.Log("This game is now passing time, which is multiplicated by " + cheatedObject);
		float mul = float.Parse(cheatedObject.ToString());
		if(mul < YPData.userData.MinMultiplier)
		{
			YPData.userData.MinMultiplier = mul;
		}
		if(mul > YPData.userData.MaxMultiplier)
		{
			YPData.userData.MaxMultiplier = mul;
		}
		YPData.userData.MultiplierFrameCount++;
	}

	/// <summary>
	/// Registers one State per BattleState. The local variable is reassigned to a new State before
	/// each AddState, so no two entries share an object. Idle has no handlers and Restore has no
	/// update.
	/// </summary>
	private void SetupStateMachine()
	{
		_stateMachine = this.gameObject.AddComponent<StateMachine>();
		var state = new State();
		
		// Idle
		state.name = BattleState.Idle;
		_stateMachine.AddState(state);
		
		// PrepareBattle
		state = new State();
		state.name = BattleState.PrepareBattle;
		state.OnEnter = _PrepareBattle_Start;
		state.OnUpdate = _PrepareBattle_Update;
		state.OnExit = _PrepareBattle_End;
		_stateMachine.AddState(state);
		
		// NextWave
		state = new State();
		state.name = BattleState.NextWave;
		state.OnEnter = _NextWave_Start;
		state.OnUpdate = _NextWave_Update;
		state.OnExit = _NextWave_End;
		_stateMachine.AddState(state);
		
		// ConversationStartWave
		state = new State();
		state.name = BattleState.ConversationStartWave;
		state.OnEnter = _ConversationStartWave_Start;
		state.OnUpdate = _ConversationStartWave_Update;
		state.OnExit = _ConversationStartWave_End;
		_stateMachine.AddState(state);
		
		// ConversationEndWave
		state = new State();
		state.name = BattleState.ConversationEndWave;
		state.OnEnter = _ConversationEndWave_Start;
		state.OnUpdate = _ConversationEndWave_Update;
		state.OnExit = _ConversationEndWave_End;
		_stateMachine.AddState(state);
		
		// StartRound
		state = new State();
		state.name = BattleState.StartRound;
		state.OnEnter = _StartRound_Start;
		state.OnUpdate = _StartRound_Update;
		state.OnExit = _StartRound_End;
		_stateMachine.AddState(state);
		
		// EnemyFirstStrike
		state = new State();
		state.name = BattleState.EnemyFirstStrike;
		state.OnEnter = _EnemyFirstStrike_Start;
		state.OnUpdate = _EnemyFirstStrike_Update;
		state.OnExit = _EnemyFirstStrike_End;
		_stateMachine.AddState(state);
		
		// EnemySkill
		state = new State();
		state.name = BattleState.EnemySkill;
		state.OnEnter = _EnemySkill_Start;
		state.OnUpdate = _EnemySkill_Update;
		state.OnExit = _EnemySkill_End;
		_stateMachine.AddState(state);
		
		// EnemySkillTower
		state = new State();
		state.name = BattleState.EnemySkillTower;
		state.OnEnter = _EnemySkillTower_Start;
		state.OnUpdate = _EnemySkillTower_Update;
		state.OnExit = _EnemySkillTower_End;
		_stateMachine.AddState(state);
		
		// WaitDrag
		state = new State();
		state.name = BattleState.WaitDrag;
		state.OnEnter = _WaitDrag_Start;
		state.OnUpdate = _WaitDrag_Update;
		state.OnExit = _WaitDrag_End;
		_stateMachine.AddState(state);

		// Dragging
		state = new State();
		state.name = BattleState.Dragging;
		state.OnEnter = _Dragging_Start;
		state.OnUpdate = _Dragging_Update;
		state.OnExit = _Dragging_End;
		_stateMachine.AddState(state);
		
		// Fever
		state = new State();
		state.name = BattleState.Fever;
		state.OnEnter = _Fever_Start;
		state.OnUpdate = _Fever_Update;
		state.OnExit = _Fever_End;
		_stateMachine.AddState(state);
		// TowerStable
		state = new State();
		state.name = BattleState.TowerStable;
		state.OnEnter = _TowerStable_Start;
		state.OnUpdate = _TowerStable_Update;
		state.OnExit = _TowerStable_End;
		_stateMachine.AddState(state);
		
		// ActiveSkillAttack
		state = new State();
		state.name = BattleState.ActiveSkillAttack;
		state.OnEnter = _ActiveSkillAttack_Start;
		state.OnUpdate = _ActiveSkillAttack_Update;
		state.OnExit = _ActiveSkillAttack_End;
		_stateMachine.AddState(state);

		// FeverSkillAttack
		state = new State();
		state.name = BattleState.FeverSkillAttack;
		state.OnEnter = _FeverSkillAttack_Start;
		state.OnUpdate = _FeverSkillAttack_Update;
		state.OnExit = _FeverSkillAttack_End;
		_stateMachine.AddState(state);

		// PlayerAttack
		state = new State();
		state.name = BattleState.PlayerAttack;
		state.OnEnter = _PlayerAttack_Start;
		state.OnUpdate = _PlayerAttack_Update;
		state.OnExit = _PlayerAttack_End;
		_stateMachine.AddState(state);

		// FollowUpAttack
		state = new State();
		state.name = BattleState.FollowUpAttack;
		state.OnEnter = _FollowUpAttack_Start;
		state.OnUpdate = _FollowUpAttack_Update;
		state.OnExit = _FollowUpAttack_End;
		_stateMachine.AddState(state);

		// CounterAttack
		state = new State();
		state.name = BattleState.CounterAttack;
		state.OnEnter = _CounterAttack_Start;
		state.OnUpdate = _CounterAttack_Update;
		state.OnExit = _CounterAttack_End;
		_stateMachine.AddState(state);

		// EnemyAttack
		state = new State();
		state.name = BattleState.EnemyAttack;
		state.OnEnter = _EnemyAttack_Start;
		state.OnUpdate = _EnemyAttack_Update;
		state.OnExit = _EnemyAttack_End;
		_stateMachine.AddState(state);
		
		// Gameover
		state = new State();
		state.name = BattleState.Gameover;
		state.OnEnter = _Gameover_Start;
		state.OnUpdate = _Gameover_Update;
		state.OnExit = _Gameover_End;
		_stateMachine.AddState(state);
		
		// EndRound
		state = new State();
		state.name = BattleState.EndRound;
		state.OnEnter = _EndRound_Start;
		state.OnUpdate = _EndRound_Update;
		state.OnExit = _EndRound_End;
		_stateMachine.AddState(state);

		state = new State();
		state.name = BattleState.Restore;
		state.OnEnter = _Restore_Start;
		state.OnExit = _Restore_End;
		_stateMachine.AddState(state);
		// this.state is needed because the local named state hides the property; it is set only
		// after every state is registered.
		this.state = BattleState.Idle;
	}
#endregion

	/// <summary>
	/// Sets the wave directly, without recording play time or team stats; the log shows the wave as
	/// 1-based.
	/// </summary>
	public void SetCurrentWave(int targetWave)
	{
		_currentWave = targetWave;
		Debug.Log("_currentWave "+_currentWave);
        LogManager.Log(LogChannel.Report, "[Battle] Current wave = " + (_currentWave + 1));
    }
	/// <summary>
	/// Stops at TotalWaves, the value meaning all waves are cleared. Play time is recorded only
	/// when leaving a real wave, so the step from -1 to 0 records nothing. With three waves, a call
	/// at wave 2 moves to 3, which _NextWave_Start turns into victory.
	/// </summary>
	public void NextWave()
	{
		if(_currentWave < TotalWaves)
		{
            if (_currentWave >= 0)
			{
				BattleStatController.RecordTotalPlayTime(_playTimeTimer);
				_playTimeTimer = 0;
			}
            BattleStatController.AddTeamStat();
			_currentWave = _currentWave + 1;
            LogManager.Log(LogChannel.Report, "[Battle] Current wave = " + (_currentWave + 1));
        }
	}

	void Update()
	{
		// Time.deltaTime follows Time.timeScale, so a zero time scale stops both timers.
		_playTimeTimer += Time.deltaTime;
		if (_isStartTimer)
		{
			_timeLimitTimer -= Time.deltaTime;
			// Clamping to exactly 0 is what lets _WaitDrag_Update compare with == 0.
			if (_timeLimitTimer < 0)
			{
				_timeLimitTimer = 0;
			}
		}
		if (Battle2DGui.GetInstance() != null)
		{
			Battle2DGui.GetInstance().UpdateTimeLimit(_timeLimitTimer);
		}
	}
	
#region State Functions
	/// <summary>
	/// Rebuilds a saved battle. Team data is reloaded, then either the game ends when all waves are
	/// done or the wave is spawned. The spawn callback goes to the opening conversation if WaitDrag
	/// was never reached, to EnemyAttack if dragging had started on a floor other than 1, and
	/// otherwise makes the tower appear for a new drag.
	/// </summary>
	private void _Restore_Start () {
		BaseSingleton<Battle2DGui>.GetInstance ().uiContainer.alpha = 1;
		PlayBgMusic();
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Restore);
		// The camera tween is paused around the stage lookup, then the camera snaps to its focus.
		CameraTweenAnimation.GetInstance ().isTotalPause = true;
		string positionIndex = currentWaveData.stagePosition;
		int.TryParse(positionIndex, out BaseSingleton<BattleEnemyController>.GetInstance().currentStage);
		CameraTweenAnimation.GetInstance ().isTotalPause = false;
		BaseSingleton<CamPathController>.GetInstance ().SetCameraFocusNow ();
        
		Restore.GetInstance().LoadTeamdataStatus();
		if (CurrentWave == TotalWaves)
		{
			state = BattleState.Gameover;
		}
		else
		{
            SpawnEnemy(_needPreloadMonster, () =>
			{
                if (!Restore.GetInstance().LoadData<bool>("Parse5", "dj#"))
                {
                    state = BattleState.ConversationStartWave;
                }
				else if (YPData.curFloorData.floorId != 1 && Restore.GetInstance().LoadData<bool>("Parse6", "db#"))
				{
					//開啟怪物攻擊
					state = BattleState.EnemyAttack;
				}
				else
				{
                    StartCoroutine(_TowerAppearCo(false));
				}
			});
			// Cleared after the spawn call, so this spawn still reveals the enemies created hidden
			// at load, and the next NextWave will advance.
			if (_needPreloadMonster)
			{
				_needPreloadMonster = false;
			}
		}
		RestoreEvent.Invoke();
	}

	void _Restore_End()
	{
		// Tells Restore the saved session has been applied.
		Restore.GetInstance().RestoreFinish();
	}

	private void _PrepareBattle_Start () {
	}

	private void _PrepareBattle_Update () {
	}
	
	private void _PrepareBattle_End () {
	}
	
	/// <summary>
	/// IsLastWave is checked before advancing, so the camera pause applies when the wave just
	/// finished was the last one. The wave does not advance while _needPreloadMonster is still
	/// true, because OnEnterEnd already moved it to 0. Reaching TotalWaves goes to Gameover, saves,
	/// and returns before the camera path starts.
	/// </summary>
	private void _NextWave_Start () {
		if (IsLastWave())
		{
			CameraTweenAnimation.GetInstance().isTotalPause = true;
		}
		if (!_needPreloadMonster)
		{
			Restore.GetInstance().AddData("Parse5", "dk#", false);
			NextWave();
        }
		if(CurrentWave == TotalWaves)
		{
			state = BattleState.Gameover;
			Restore.GetInstance().SaveFloorStatus();
            Restore.GetInstance().SaveData("Parse5");
            return;
		}
		StartCoroutine(_NextWave_Start_Co());
	}

	/// <summary>
	/// Counts the wave and sets music. It loads the enemy bundle unless the wave was preloaded, in
	/// which case it only waits a frame. It then shows the stage UI, raises NextWaveEvent and plays
	/// the camera path to the new stage. The path callback flags the spawn and moves to EndRound,
	/// whose handler spawns the enemies.
	/// </summary>
	IEnumerator _NextWave_Start_Co()
	{
		BattleStatController.AddWave();
		PlayBgMusic();
		if (!_needPreloadMonster)
		{
			yield return StartCoroutine(BaseSingleton<BattleEnemyController>.GetInstance().StartLoadWaveEnemyBundle(currentWaveData));
		}
		else
		{
			yield return 1;
		}
        GameTools.DoAction(()=>{ BaseSingleton<Battle2DGui>.GetInstance().ShowStageUi(); }, 0.3f);
        NextWaveEvent.Invoke();
		string positionIndex = currentWaveData.stagePosition;
		string prevPositionIndex = currentWaveData.prevStagePosition;
		int.TryParse(positionIndex, out BaseSingleton<BattleEnemyController>.GetInstance().currentStage);
		CameraTweenAnimation.GetInstance().isTotalPause = true;
		BaseSingleton<CamPathController>.GetInstance().StartPlayCamPath(prevPositionIndex, positionIndex, GameTools.CreateCallback(() =>
		{
			_needSpawnMonster = true;
			BaseSingleton<BattleController>.GetInstance().state = BattleState.EndRound;
		}));
	}
	
	private void _NextWave_Update () {
		
	}
	
	private void _NextWave_End () {
        
	}

	/// <summary>
	/// Uses conversation index 0 for a wave's start, while ConversationEndWave uses 1. Without a
	/// conversation, the tutorial goes straight to WaitDrag and other battles move to
	/// EnemyFirstStrike after DoAction's delay of 1. With a conversation, it only starts the
	/// conversation and leaves the state unchanged.
	/// </summary>
	private void _ConversationStartWave_Start()
	{

		if (!ConversationManager.GetInstance().IsContainConversation(CurrentWave, 0))
		{
			if (BaseSingleton<BattleTutorialController>.GetInstance().isTutorial)
			{
				BaseSingleton<BattleController>.GetInstance().state = BattleState.WaitDrag;
			}
			else
			{
				GameTools.DoAction(() =>
				{
					BaseSingleton<BattleController>.GetInstance().state = BattleState.EnemyFirstStrike;
				}, 1);
			}
		}
		else
		{
			ConversationManager.GetInstance().StartConversation(CurrentWave, 0);
		}
		// Floor buffs are added only when entering wave 0, and this runs whether or not a
		// conversation started.
		if (CurrentWave == 0 && YPData.curFloorData.floorBuffer != null)
		{
			for (int i = 0; i < YPData.curFloorData.floorBuffer.Length; i++)
			{
				FloorData.FloorBuffer fb = YPData.curFloorData.floorBuffer[i];
				List<object> param = new List<object>();
				// This category only sets the global flag cleared in OnDestroy and skips
				// AddFloorBuff.
				if (fb.floorBufferCat == FloorBufferCat.LimitComboAttackRatio) {
					GlobalStatus.IS_LIMITED_COMBO_ATTACK_RATIO = true;
					continue;
				}
				// Race and Attribute parameters are cast to their enums and read without a null
				// check on param; other categories copy param values as they are and skip a null
				// array.
				if (fb.floorBufferCat == FloorBufferCat.Race)
				{
					for (int x = 0; x < fb.param.Length; x++)
					{
						param.Add((RacialType)fb.param[x]);
					}

				}
				else if (fb.floorBufferCat == FloorBufferCat.Attribute)
				{
					for (int x = 0; x < fb.param.Length; x++)
					{
						param.Add((AttributeType)fb.param[x]);
					}
				}
				else if(fb.param != null)
				{
					for(int x = 0; x < fb.param.Length;x++)
					{
						param.Add(fb.param[x]);
					}
				}
				BaseSingleton<PlayerBuffManager>.GetInstance().AddFloorBuff(fb.bufferPercent,fb.floorBufferCat,fb.floorBufferType,param);
			}
		}
	}

	private void _ConversationStartWave_Update()
	{
	}

	private void _ConversationStartWave_End()
	{
	}
	
	/// <summary>
	/// Index 1 is the end-of-wave conversation; without one, the flow goes straight to NextWave.
	/// </summary>
	private void _ConversationEndWave_Start () {

		if (!ConversationManager.GetInstance().IsContainConversation(CurrentWave, 1))
		{
			BaseSingleton<BattleController>.GetInstance().state = BattleState.NextWave;
		}
		else
		{
			ConversationManager.GetInstance().StartConversation(CurrentWave, 1);
		}

	}
	
	private void _ConversationEndWave_Update () {
		
	}
	
	private void _ConversationEndWave_End () {
        
	}
	
	/// <summary>
	/// After the first round, skills and states are updated only while the team is alive, and a
	/// turn is always counted. IsReviveRound is passed so a round after a revive forces the
	/// cooldown update. Per-round flags are then reset, minimum HP is recorded, and
	/// _InitStartRoundData brings the tower in.
	/// </summary>
	private void _StartRound_Start () {
		if (!_skipFirstRound)
		{
			if (!BaseSingleton<TeamController>.GetInstance().IsDead())
			{
				_UpdateBattleStatus(IsReviveRound);
			}
			BattleStatController.AddTurn();
		}
        _skipFirstRound = false;
		hasEnteredFeverMode = false;
		containDrop = false;
       

        BaseSingleton<Battle2DGui>.GetInstance ().uiContainer.alpha = 1;
		BattleStatController.RecordMinPlayerHp(BaseSingleton<TeamController>.GetInstance().Hp);
		StartRoundEvent.Invoke();
		PlayBgMusic();
		_InitStartRoundData();
        LogManager.Log(LogChannel.Report, "[Battle] Start Round");
	}
	
	private void _StartRound_Update () {
        
	}
	
	/// <summary>
	/// Cleared here as well, so any wave reached after a started round advances normally in
	/// NextWave.
	/// </summary>
	private void _StartRound_End () {
		if (_needPreloadMonster)
		{
			_needPreloadMonster = false;
		}
	}
	
	/// <summary>
	/// Clears every per-round attribute flag in place rather than replacing the array, then starts
	/// the tower fade-in with a save request.
	/// </summary>
	private void _InitStartRoundData()
	{
		for (int i = 0; i < GlobalStatus.ContainAttributeAttack.Length; i++)
		{
			GlobalStatus.ContainAttributeAttack[i] = false;
		}
		FSTowerController.GetInstance().isMonsterTouched = false;
		
		StartCoroutine(_TowerAppearCo(true));
	}
	
	/// <summary>
	/// Spreads the save over several frames, since yield return 1 in a Unity coroutine waits one
	/// frame. Parse5 is written before isInitBattle is set and stored into Parse6, so a true Parse6
	/// flag means this call already wrote Parse5. With resetLastPHash, lastPHash is cleared only
	/// when the stored end mark equals the constant checked here, the stored scene id is in
	/// battleSceneDic and it matches the current floor's scene.
	/// </summary>
	public IEnumerator SaveGameData(bool resetLastPHash = false)
	{
		yield return 1;
		Watchdog.SetTimer("LogManager");
		LogManager.SaveReportLog();
        Debug.Log("LogManager EnterFloorSaveTime: " + Watchdog.ReadTimer("LogManager") + " ms ***");
        yield return 1;
		Restore.GetInstance().SaveFloorStatus();
		Restore.GetInstance().SaveBattleStat();
		yield return 1;
		Restore.GetInstance().SaveBattleTurnStat();
		Restore.GetInstance().SaveTeamStat();
		Restore.GetInstance().SaveKilledMonster();
		yield return 1;
		Restore.GetInstance().SaveBattleWaveStat();
		yield return 1;
		Restore.GetInstance().SaveDamageRecord();
		yield return 1;
		Restore.GetInstance().SaveData("Parse5");
		yield return 1;
		Restore.GetInstance().isInitBattle = true;
		Restore.GetInstance().AddData("Parse6", "di#", Restore.GetInstance().isInitBattle);
		Restore.GetInstance().AddData("Parse6", "dg#", VersionConfig.VERSION);
		Restore.GetInstance().SaveData("Parse6");
		yield return 1;
		if (resetLastPHash)
		{
			int endMark = Restore.GetInstance().LoadData<int>("Parse5", "ce#cf#eau#");
			int sceneId = Restore.GetInstance().LoadData<int>("Parse5", "ce#cf#ef#");

			if (endMark == 123456 && ResourcesManager.GetInstance().battleSceneDic.ContainsKey(sceneId) && sceneId == YPData.curFloorData.battleData.SceneId)
			{
				YPData.userData.lastPHash = string.Empty;
				YPData.userData.SaveLastphash();
			}
		}
	}
	
	private void _EnemyFirstStrike_Start () {
		EnemyFirstStrikeEvent.Invoke();
	}
	
	private void _EnemyFirstStrike_Update () {
		
	}
	
	private void _EnemyFirstStrike_End () {
        
	}
	
	private void _EnemySkill_Start () {
        EnemySkillStartEvent.Invoke();
	}
	
	private void _EnemySkill_Update () {
		
	}
	
	/// <summary>
	/// Auto-heal runs only for a living team, after EnemySkillEndEvent and before EndBuff.
	/// </summary>
	private void _EnemySkill_End () {
		EnemySkillEndEvent.Invoke();
		if(!TeamController.GetInstance().IsDead())
		{
        	TeamController.GetInstance().AutoHeal();
		}
        EndBuff.Invoke();
    }
	
	private void _EnemySkillTower_Start () {
		EnemySkillTowerEvent.Invoke();
	}
	
	private void _EnemySkillTower_Update () {
		
	}
	
	private void _EnemySkillTower_End () {
        
	}
	
	/// <summary>
	/// The first entry starts the time-limit countdown, and nothing in this class stops it again.
	/// It marks the wave as reached for restores and starts a save without waiting for it. Damage
	/// extremes are reset to far-out values so that the next recorded damage compares past them. A
	/// dead team goes to Gameover with WaitDrag as its return state.
	/// </summary>
	private void _WaitDrag_Start () {
		_isStartTimer = true;
        Rand.SaveSeeds();
		Restore.GetInstance().AddData("Parse5", "dj#", true);
        StartCoroutine(SaveGameData());
		GlobalStatus.highestDamage = -999999;
		GlobalStatus.lowestDamage = 999999;
		CameraTweenAnimation.GetInstance ().ResetFocus ();
		FSTowerController.GetInstance().RoundResume();
		if (TeamController.GetInstance().IsDead())
		{
			SetGameOverReturnState(BattleState.WaitDrag);
			state = BattleState.Gameover;
		}
		else
		{
			WaitDragEvent.Invoke();
		}

	}
	
	/// <summary>
	/// Runs only on floors with a time limit. When the clamped timer hits 0, HP is zeroed and the
	/// HP bar is drained by the full team max before Gameover.
	/// </summary>
	void _WaitDrag_Update()
	{
		if (_timeLimitTimer == 0 && YPData.curFloorData.battleData.FloorLimit.timeLimit != -1)
		{
			TeamController.GetInstance().Hp = 0;
			TeamController.GetInstance().UpdatePlayerHpUi(-TeamController.GetInstance().TeamMaxHp, true, true);
			state = BattleState.Gameover;
		}
	}

	private void _WaitDrag_End () {
	}
	
	/// <summary>
	/// Clears the saved drag, waits briefly, then sets the tower to FadingIn.
	/// </summary>
	private IEnumerator _TowerAppearCo(bool needSave)
	{
		Restore.GetInstance ().ResetDrag ();
        yield return CoroutineReturnHelper.shortWait0030;
		FSTowerController.GetInstance().state = TowerState.FadingIn;
	}
	
	/// <summary>
	/// StartDragEvent is skipped when dragging resumes after a fever, because _Fever_Update returns
	/// to Dragging. The saved drag-started flag is written one frame later in _DraggingStartCo.
	/// </summary>
	private void _Dragging_Start () {
		BaseSingleton<Battle2DGui>.GetInstance().SetPerspCameraActive(false);
		StartCoroutine(_DraggingStartCo());
		if(_lastState != BattleState.Fever){
			StartDragEvent.Invoke();
		}
		
	}

	IEnumerator _DraggingStartCo()
	{

		yield return 1;
		Restore.GetInstance().AddData("Parse6", "db#", true);
		Restore.GetInstance().SaveData("Parse6");
	}
	
	/// <summary>
	/// Advances drag and eliminate-skill timing every frame; once the round time ends, the tower
	/// ends the drag and the battle waits in TowerStable.
	/// </summary>
	private void _Dragging_Update () {
		FSTowerController.GetInstance().HandleBlockStatus();
		RoundTimeController.GetInstance().UpdateDragTime();
		RoundTimeController.GetInstance().UpdateEliminateSkillValue();
		RoundTimeController.GetInstance().UpdatEliminateSkillDuration();
        
        RoundTimeController.GetInstance().CountDragTime();
		if(RoundTimeController.GetInstance().isRoundEnd()){
			FSTowerController.GetInstance().state = TowerState.EndDrag;
			state = BattleState.TowerStable;
		}
	}
	
	/// <summary>
	/// Extended control time is total drag time minus the basic time including skills, so 8 against
	/// 6 records 2. Reaching BasicMaxDragTime is recorded separately. EndDragEventWithoutFever
	/// fires only when the next state is not Fever.
	/// </summary>
	private void _Dragging_End () {
        Debug.Log("_Dragging_End");
        BaseSingleton<Battle2DGui>.GetInstance().SetPerspCameraActive(true);
		BattleStatController.RecordTimeUsed(RoundTimeController.GetInstance().TotalDragTime);
		BattleStatController.RecordExtendedControlTime(RoundTimeController.GetInstance().TotalDragTime - RoundTimeController.GetInstance().BasicDragTimeWithSkill);
		if(RoundTimeController.GetInstance().TotalDragTime >= RoundTimeController.GetInstance().BasicMaxDragTime)
		{
			BattleStatController.RecordMaxControlTimeReached();
		}
		EndDragEvent.Invoke();
		if(_currentState != BattleState.Fever){
			EndDragEventWithoutFever.Invoke();
		}
	}
	
	/// <summary>
	/// StartFeverEvent and the ground effect run even when canFever is false; everything else needs
	/// canFever. A fever entered from a state other than Dragging also pauses the camera and every
	/// wave enemy's animation. A paused round timer is resumed so the fever time can run.
	/// </summary>
	private void _Fever_Start () {
		BaseSingleton<Battle2DGui>.GetInstance().SetPerspCameraActive(false);
		
		StartFeverEvent.Invoke();
		
		BaseSingleton<Battle2DGui>.GetInstance().DestroyAllEliminateSkillUi();
		BaseSingleton<FSTowerController>.GetInstance().ground.StartFever();
        if (TowerFeverController.canFever)
        {
            _isFeverRound = true;
            StartCoroutine(BaseSingleton<Battle2DGui>.GetInstance()._FeverFlash(0.1f,0.6f));
            _feverBuffRound = 0;
            FSTowerController.GetInstance().state = TowerState.Fever; 
		
            if (_lastState != BattleState.Dragging) {
                CameraTweenAnimation.GetInstance().isTotalPause = true;
                foreach (BattleEnemy be in BattleEnemyController.GetInstance().waveEnemyDic.Values)
                {
                    be.PauseAnimation();
                }
            }
            BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.BATTLE_FEVER, true, 0f);

			if(RoundTimeController.GetInstance().isPaused)
				RoundTimeController.GetInstance().Pause(false);
		}
		
	}
	
	/// <summary>
	/// Returns to Dragging as soon as the fever flag drops. When fever time runs out, the tower is
	/// switched to FeverEffect only once, and the battle returns to Dragging; until then the fever
	/// and drag times advance.
	/// </summary>
	private void _Fever_Update () {
		if (!TowerFeverController.isFever)
        {
			BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
			return;
		}
		if (RoundTimeController.GetInstance().IsFeverEnd())
        {
            if (FSTowerController.GetInstance().state != TowerState.FeverEffect)
            {
                FSTowerController.GetInstance().state = TowerState.FeverEffect;
                BaseSingleton<BattleController>.GetInstance().state = BattleState.Dragging;
            }
		}
		else
		{
			RoundTimeController.GetInstance().UpdateFever();
			RoundTimeController.GetInstance().CountDragTime();
		}
        BaseSingleton<Battle2DGui>.GetInstance().UpdateFever();
    }
	
	private void _Fever_End () {
		EndFeverEvent.Invoke();
	}

	/// <summary>
	/// The camera and ground are reset every time, but the effect end, the tower switch back to
	/// Dragging and the music run only while the fever flag is still set.
	/// </summary>
	public void EndFeverAction()
	{
		BaseSingleton<Battle2DGui>.GetInstance().SetPerspCameraActive(true);
		BaseSingleton<FSTowerController>.GetInstance().ground.EndFever();

		if (!TowerFeverController.isFever) return;
		TowerFeverController.EndFeverEffect();
		FSTowerController.GetInstance().state = TowerState.Dragging;

        PlayBgMusic();
	}
	
	private void _TowerStable_Start () {
		StartTowerStableEvent.Invoke();
	}
	
	/// <summary>
	/// Only eliminate-skill values and durations advance here; drag time does not.
	/// </summary>
	private void _TowerStable_Update () {
		RoundTimeController.GetInstance().UpdateEliminateSkillValue();
		RoundTimeController.GetInstance().UpdatEliminateSkillDuration();
	}
	
	private void _TowerStable_End () {
		EndTowerStableEvent.Invoke();
	}
	
	/// <summary>
	/// These two events are null-checked, so they may have no subscribers.
	/// </summary>
	private void _ActiveSkillAttack_Start () {
        if (StartActiveSkillAttackEvent != null)
        {
            StartActiveSkillAttackEvent.Invoke();
        }
	}

    private void _ActiveSkillAttack_Update()
    {

    }

    private void _ActiveSkillAttack_End () {
        if (EndActiveSkillAttackEvent != null)
        {
            EndActiveSkillAttackEvent.Invoke();
        }
	}

	/// <summary>
	/// Clears merge groups, restores the timer bar after a short delay and processes HP restores
	/// first. A dead team disables all six multiplier displays, goes to Gameover with StartRound as
	/// its return state and stops the tower, returning without the fever attack. Otherwise the
	/// fever skill attack coroutine starts.
	/// </summary>
	private void _FeverSkillAttack_Start () {
		MergeGroup.OnClear();
		UiTimer.GetInstance().CloseCover();
		GameTools.DoAction( () =>
		{
			UiTimer.GetInstance().ShowTimerBar();
		}, 0.2f);
		BaseSingleton<AttackController>.GetInstance().RestoreHpProcess();
        if (BaseSingleton<TeamController>.GetInstance().IsDead())
        {
			for (int i=0;i<6;i++) BaseSingleton<Battle2DGui>.GetInstance().DisableCharMultiplier(i);
			if (state != BattleState.Gameover)
			{
				SetGameOverReturnState(BattleState.StartRound);
				state = BattleState.Gameover;

				BaseSingleton<FSTowerController>.GetInstance().state = FSTower.TowerState.Stand;
			}
 
            return;
        }
		StartFeverSkillAttackEvent.Invoke();
		StartCoroutine(BaseSingleton<AttackController>.GetInstance().FeverSkillAttack());
	}

	private void _FeverSkillAttack_Update()
	{
	}

	private void _FeverSkillAttack_End()
	{
		EndFeverSkillAttackEvent.Invoke();
    }

	/// <summary>
	/// The multitude display is reset to part 0 and owner -1 before the event and attack, so
	/// listeners start from the reset values; FinishPlayerAttack later moves on to FollowUpAttack.
	/// </summary>
	private void _PlayerAttack_Start () {
		AttackEffectManager.GetInstance().showMultitudePart = 0;
		AttackEffectManager.GetInstance().showMultitudeOwner = -1;
		StartPlayerAttackEvent.Invoke();
		BaseSingleton<AttackController>.GetInstance().Attack();
	}

	private void _PlayerAttack_Update()
	{
	}

	private void _PlayerAttack_End()
	{
		EndPlayerAttackEvent.Invoke();
	}

	private void _FollowUpAttack_Start () {
		AttackEffectManager.GetInstance().showMultitudePart = 0;
		AttackEffectManager.GetInstance().showMultitudeOwner = -1;
		StartFollowUpAttackEvent.Invoke();
		BaseSingleton<AttackController>.GetInstance().FollowUpAttack();
	}

	private void _FollowUpAttack_Update()
	{
	}

	private void _FollowUpAttack_End()
	{
		EndFollowUpAttackEvent.Invoke();
	}


	private void _CounterAttack_Start () {
		StartCounterAttackEvent.Invoke();
	}

	private void _CounterAttack_Update()
	{
	}

	private void _CounterAttack_End()
	{
		EndCounterAttackEvent.Invoke();
	}

	private void _EnemyAttack_Start()
	{
		StartCoroutine(_Co_EnemyAttack_Start());
	}
	/// <summary>
	/// Clears a saved flag, saves the random seeds and waits for the whole SaveGameData to finish,
	/// then one more frame, before the enemy round starts; WaitDrag, by contrast, does not wait for
	/// its save.
	/// </summary>
	private IEnumerator  _Co_EnemyAttack_Start()
	{
		Restore.GetInstance().AddData("Parse5", "dk#", false);
        Rand.SaveSeeds();
        yield return StartCoroutine(SaveGameData());
        yield return null;
        CameraTweenAnimation.GetInstance().ResetFocus();
		StartEnemyAttackEvent.Invoke();
		BaseSingleton<EnemyAttackController>.GetInstance().StartEnemyRound(false);
	}

	private void _EnemyAttack_Update()
	{
	}

	private void _EnemyAttack_End()
	{
		EndEnemyAttackEvent.Invoke();
	}
	
	/// <summary>
	/// The state Gameover returns to when the team is alive and waves remain, and the state
	/// RestoreGameFromDie resumes; set it before entering Gameover.
	/// </summary>
	public void SetGameOverReturnState(BattleState state)
	{
		_gameoverState = state;
	}
	
	/// <summary>
	/// Each limit is skipped when it is -1. For example, reviveTimes 2 with 2 retries already used
	/// returns false, and so does a used-up turn limit or a time limit whose timer has reached 0.
	/// </summary>
	public bool IsAllowRevive()
	{
		if(YPData.curFloorData.battleData.FloorLimit.reviveTimes != -1)
		{
			if(BattleStatController.GetRetryTimes() >= YPData.curFloorData.battleData.FloorLimit.reviveTimes)
			{
				return false;
			}
			
		}
		
		if(YPData.curFloorData.battleData.FloorLimit.turnLimit != -1)
		{
			if(BattleStatController.GetTotalTurns() >= YPData.curFloorData.battleData.FloorLimit.turnLimit)
			{
				return false;
			}
		}

		if (YPData.curFloorData.battleData.FloorLimit.timeLimit != -1 && _timeLimitTimer <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// A dead team records the loss and marks a revive round, then revives at once in the tutorial
	/// or shows the game-over UI otherwise. A living team that has cleared every wave wins and ends
	/// after 4 seconds. Any other case goes back to _gameoverState.
	/// </summary>
	private void _Gameover_Start () {

		if (GameoverEvent != null)
			{
			GameoverEvent.Invoke ();
		}
		AntiCheat.GetAppList();
		Restore.GetInstance ().ResetDrag ();
		FSTowerController.GetInstance ().RoundPause ();
		if (TeamController.GetInstance().IsDead())
		{
			BattleStatController.RecordGameOverTimes();
			IsReviveRound = true;
			if (BaseSingleton<BattleTutorialController>.GetInstance().isTutorial)
			{
				RestoreGameFromDie();
			}
			else
			{
				StartCoroutine (BaseSingleton<Battle2DGui>.GetInstance ().ShowGameOver ());
			}
		}
		else if(CurrentWave == TotalWaves) 
		{
			Watchdog.SetTimer("GoToReady");
			Debug.Log("GoToReady _Gameover_Start :" + Watchdog.ReadTimer("GoToReady") + " ms ***");
            YPData.currentWave = _currentWave;
			BattleStatController.SetEndWave();
			BaseSingleton<Battle2DGui>.GetInstance().ShowVictory();
			BattleStatController.VerifyDamage();
			YPData.gameState = GameState.WinBattle;
			Debug.Log("GoToReady _Gameover_Start to EndGame:" + Watchdog.ReadTimer("GoToReady") + " ms ***");
			EndGame(4.0f);
		}
		else
		{
			state = _gameoverState;
		}
	}
	
	private void _Gameover_Update () {
		
	}
	
	private void _Gameover_End () {
	}

	/// <summary>
	/// Teammate skills, then teammate states, then shared blocks; forcing true makes
	/// UpdateTeammateSkill update cooldowns regardless.
	/// </summary>
	private void _UpdateBattleStatus(bool isForceUpdateCD = false)
	{
		BaseSingleton<TeamController>.GetInstance().UpdateTeammateSkill(isForceUpdateCD);
        BaseSingleton<TeamController>.GetInstance().UpdateTeammateState();
		GameUtils.UpdateShareBlock();
	}
	
	/// <summary>
	/// After the first round, EndRoundEvent fires only if the saved drag-started flag is true, and
	/// the fever round ends. Time-out or a used-up turn limit kills the team, for example limit 10
	/// with 10 turns taken leaves 0. A freshly travelled wave is spawned, and after the fade-in
	/// duration the camera resumes and the flow goes to the opening conversation, or to
	/// EnemyFirstStrike in the tutorial. Otherwise the enemies strike.
	/// </summary>
	private void _EndRound_Start () {
		if (!_skipFirstRound)
		{
			if (Restore.GetInstance().LoadData<bool>("Parse6", "db#") == true)
			{
				EndRoundEvent.Invoke();
			}
			_feverBuffRound++;
			_isFeverRound = false;
		}
		if ( YPData.curFloorData.battleData.FloorLimit.timeLimit != -1 && _timeLimitTimer <= 0)
		{
			TeamController.GetInstance().Hp = 0;
			TeamController.GetInstance().UpdatePlayerHpUi(-TeamController.GetInstance().TeamMaxHp, true, true);
			state = BattleState.Gameover;
			return;
		}
		if (YPData.curFloorData.battleData.FloorLimit.turnLimit != -1 && YPData.curFloorData.battleData.FloorLimit.turnLimit - BattleStatController.GetTotalTurns() <= 0)
		{
			TeamController.GetInstance().Hp = 0;
			TeamController.GetInstance().UpdatePlayerHpUi(-TeamController.GetInstance().TeamMaxHp, true, true);
			state = BattleState.Gameover;
			return;
		}
		if (_needSpawnMonster)
		{
			SpawnEnemy(_needPreloadMonster);
			_needSpawnMonster = false;
			GameTools.DoAction(() =>
			{
				CameraTweenAnimation.GetInstance().isTotalPause = false;
				if (BaseSingleton<BattleTutorialController>.GetInstance().isTutorial)
				{
					GameTools.DoAction(()=>
					{
						BaseSingleton<BattleController>.GetInstance().state = BattleState.EnemyFirstStrike;
					}, 1);
				}
				else
				{
					state = BattleState.ConversationStartWave;
				}
			}, AnimationTime.AllEnemyFadeInDuration);

		}
		else
		{
			state = BattleState.EnemyFirstStrike;
		}
    }
    private void _EndRound_Update () {
	}
	
	private void _EndRound_End () {
		
	}
#endregion
	
	/// <summary>
	/// Waits the enemy death delay only when some monster was destroyed, then moves to
	/// FollowUpAttack.
	/// </summary>
	public IEnumerator FinishPlayerAttack()
	{
		if (BaseSingleton<AttackController>.GetInstance().DestroyMonsterIfNeed())
		{
			yield return new  WaitForSeconds(AnimationTime.EnemyDeadDelay);
		}
		state = BattleState.FollowUpAttack;
	}
	
	/// <summary>
	/// A cleared wave ends and, after NextWaveDelay, goes to the end-of-wave conversation;
	/// otherwise the round ends.
	/// </summary>
	public void FinishEnemyAttack()
	{
		if (BaseSingleton<AttackController>.GetInstance ().IsAllDead() == true)
		{
			BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
			GameTools.DelayAction (this, () => 
			{
				state = BattleState.ConversationEndWave;
			}, AnimationTime.NextWaveDelay);

		}
		else
		{
			state = BattleState.EndRound;
		}
	}
	
	/// <summary>
	/// Revives the team: it hides the game-over UI, resets the wave fever count, counts a retry,
	/// restores all HP and ends the player buffs' round. Saving starts immediately, before the
	/// delayed callback. Returning to WaitDrag updates skills only if this is a revive round
	/// without a merge, then clears the flag. Any other return state keeps the flag set, so the
	/// next StartRound forces the cooldown update. It always returns true.
	/// </summary>
	public bool RestoreGameFromDie()
	{
		FSTowerController.GetInstance().blockDragHandler.isDragEnable = false;
		PlayBgMusic();
		StartCoroutine(BaseSingleton<Battle2DGui>.GetInstance().HideGameOver());
		TowerFeverController.waveFeverCount = 0;
		BattleStatController.RecordRetryTimes();
		BaseSingleton<TeamController>.GetInstance().RestoreAllHP();
		BaseSingleton<PlayerBuffManager>.GetInstance().EndRound();
		GameTools.DelayAction(this, () =>
		{
			PlayBgMusic();
			if (_gameoverState == BattleState.WaitDrag)
			{
				if (IsReviveRound && !BaseSingleton<TeamController>.GetInstance().HasMerge)
				{
					_UpdateBattleStatus(true);
				}
				IsReviveRound = false;
			}
			else
			{
				IsReviveRound = true;
			}

			state = _gameoverState;
		}, CoroutineReturnHelper.shortWait0100);
		YPData.userData.SaveStone("aa#an#");
		StartCoroutine(SaveGameData());
		return true;
	}
	
	/// <summary>
	/// Records a loss at the current wave and leaves the battle after half a second.
	/// </summary>
	public void GameOver()
	{
        AnalyticsManager.FloorFailLog(_currentWave);
		YPData.gameState = GameState.LoseBattle;
        YPData.currentWave = _currentWave;
        BattleStatController.SetEndWave();
		Watchdog.SetTimer("GoToReady");
		Debug.Log("GoToReady GameOver :" + Watchdog.ReadTimer("GoToReady") + " ms ***");
		BaseSingleton<BattleController>.GetInstance().EndGame(0.5f);
	}
	
	/// <summary>
	/// A quit from the pause menu is recorded as QuitBattle and any other quit as LoseBattle; the
	/// tower is paused before leaving.
	/// </summary>
	public void QuitBattle(bool isPauseMenu)
	{
        AnalyticsManager.FloorFailLog(_currentWave);
        if (isPauseMenu)
        {
            YPData.gameState = GameState.QuitBattle;
        }
        else
        {
            YPData.gameState = GameState.LoseBattle;
        }
        YPData.currentWave = _currentWave;
        BattleStatController.SetEndWave();
		FSTowerController.GetInstance().RoundPause();
		RenderTextureHolder.Destory();
		Watchdog.SetTimer("GoToReady");
		Debug.Log("GoToReady GameOver :" + Watchdog.ReadTimer("GoToReady") + " ms ***");
		BaseSingleton<BattleController>.GetInstance().EndGame(0.5f);
	}
	
	/// <summary>
	/// Clears merge groups and saves the log and random seeds at once; after the delay, it ends the
	/// battle resources and hands control to GameManager with the dialog layer reset to UI.
	/// </summary>
	public void EndGame(float delay)
	{
		MergeGroup.OnClear(true);
		BaseSingleton<StageSceneController>.GetInstance().OnEndGame();
		LogManager.SaveReportLog();
		Rand.SaveSeeds();
		Debug.Log("GoToReady EndGame:" + Watchdog.ReadTimer("GoToReady") + " ms ***");
		GameTools.DelayAction(this, () =>
		{
			TowerResources.GetResource().EndBattle();
			Debug.Log("GoToReady After FadeIn:" + Watchdog.ReadTimer("GoToReady") + " ms ***");
			GameManager.GetInstance().EndBattle();
			DialogManager.GetInstance().SetLayer(LayerMask.NameToLayer("UI"));
			Debug.Log("GoToReady DelayAction:" + Watchdog.ReadTimer("GoToReady") + " ms ***");
			BaseSingleton<Battle2DGui>.GetInstance().FadeIn();
		}, delay);
		
	}

	/// <summary>
	/// For a restored, initialised battle, the saved enemy string is split by MONSTER_SEPARATOR,
	/// each non-empty piece is split by SHARP_SEPARATOR, and the pieces are parsed to ints
	/// (int.Parse throws on other text). All spawned enemies are then deactivated until
	/// FirstTimeSpawnEnemy reveals them.
	/// </summary>
	public IEnumerator SpawnEnemyAtBlackScreen()
	{
		BattleData.WaveData wave = currentWaveData;
		List<List<int>> restoreEnemyInfo = null;
		if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
		{
			string[] dataSplit = Restore.GetInstance().LoadData<string>("Parse5", "ck#").Split(Restore.MONSTER_SEPARATOR);
			restoreEnemyInfo = new List<List<int>>();
			for (int i = 0; i < dataSplit.Length; i++)
			{
				if (dataSplit[i] != string.Empty)
				{
					restoreEnemyInfo.Add(dataSplit[i].Split(Restore.SHARP_SEPARATOR).Select(d => int.Parse(d)).ToList()); ;
				}
			}
		}
		yield return StartCoroutine(BaseSingleton<BattleEnemyController>.GetInstance().StartSpawnWavaEnemy(wave, restoreEnemyInfo, null, true));
		BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ValueToList().ForEach((enemy,i) => { enemy.gameObject.SetActive(false); });
	}
	
	/// <summary>
	/// Reveals each living enemy in turn, waiting EnemiesFadeInInerval after each. A spawn effect
	/// is created only in a fresh battle, and the sound plays only when an effect exists. Subtitle
	/// offsets fall by one interval per skilled enemy: with an interval of 0.2, the first gets 0.55
	/// and the second 0.35.
	/// </summary>
	private IEnumerator FirstTimeSpawnEnemy(System.Action action = null)
    {
		List<BattleEnemy> enemies = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ValueToList();
		int animationCount = 0;
		for (int i=0;i<enemies.Count;i++)
        {
            if (!enemies[i].IsDead)
            {
                enemies[i].gameObject.SetActive(true);
                enemies[i].FadeIn();
                Transform t = enemies[i].transform.Find("EnemySpawnEffect");
                GameObject effect = null;
                if (t!=null)
                {
                    effect = t.gameObject;
				}
				if (!Restore.GetInstance().isRunRestore || !Restore.GetInstance().isInitBattle)
				{
					if (effect == null)
					{
						effect = BaseSingleton<BattleEnemyController>.GetInstance().CreateSpawnEffect(enemies[i]);
					}
				}
				if (effect != null)
                {
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.SpawnEnemy);
                }
				BaseSingleton<BattleEnemyController>.GetInstance().EnableShadow(enemies[i].enemyData.PositionIndex, true, enemies[i].prefabData.shadowPosOffset, enemies[i].prefabData.shadowScale);
				if (enemies[i].SkillId != 0)
				{
					BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(enemies[i],  -AnimationTime.EnemiesFadeInInerval*animationCount +0.55f);
					animationCount++;
				}
				yield return new WaitForSeconds(AnimationTime.EnemiesFadeInInerval);
            }
		}
		yield return StartCoroutine(EndSpawnEnemy(action));
	}
	
	/// <summary>
	/// The first round reveals the enemies preloaded at load; later waves are spawned through
	/// BattleEnemyController, and its callback runs EndSpawnEnemy with the same action.
	/// </summary>
	public void SpawnEnemy(bool isFirstRound = false, System.Action action = null)
	{

		if (isFirstRound)
		{
			StartCoroutine(FirstTimeSpawnEnemy(action));
			return;
		}

        var temp = currentWaveData;
		BaseSingleton<BattleEnemyController>.GetInstance().SpawnWaveEnemy(temp, null, 
            GameTools.CreateCallback(()=> 
            { 
                StartCoroutine(EndSpawnEnemy(action)); 
            })
		);
    }
	
	/// <summary>
	/// Waits briefly, builds the UI for living enemies only, then runs the optional action.
	/// </summary>
	private IEnumerator EndSpawnEnemy(System.Action action = null)
	{
		yield return CoroutineReturnHelper.shortWait0100;
		List<BattleEnemy> enemies = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.ValueToList().Where(enemy => !enemy.IsDead).ToList();
        for (int i = 0; i < enemies.Count; i++)
        {
			BaseSingleton<Battle2DGui>.GetInstance().InitEnemyUi(enemies[i]);
        }
		if (action != null)
			action();
	}
	
	/// <summary>
	/// On the last wave, NextWave stops the music and plays the boss-wave sound, and any other
	/// state plays boss music. On other waves, battle music starts only when it is not already
	/// playing, so it is not restarted.
	/// </summary>
	public void PlayBgMusic()
	{
		if (CurrentWave == TotalWaves - 1)
		{
			if(state == BattleState.NextWave)
			{
				BaseSingleton<AudioManager>.GetInstance().StopMusic(1);
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BossWave);
			}
			else
			{
				BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.BATTLE_BOSS, true, 0.0f);
			}
		}
		else
		{
			if(!BaseSingleton<AudioManager>.GetInstance().isMusicPlaying(BGMusic.BATTLE_BGM))
			{
				BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.BATTLE_BGM, true, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Coins add their Amount, so two rewards of 50 give 100. A card or item adds one regardless of
	/// Amount, and AddItem receives the running total. Other reward types change nothing.
	/// </summary>
	public void ProcessReward(LootData.Loot reward)
	{
		switch (reward.Type)
		{
			case LootType.Coin:
				_lootCoin += reward.Amount;
				BattleStatController.AddCoin(reward.Amount);
				BaseSingleton<Battle2DGui>.GetInstance().UpdateCoinLoot(_lootCoin);
				break;
			case LootType.Card:
			case LootType.Item:
				_lootItem++;
				BattleStatController.AddItem(_lootItem);
				BaseSingleton<Battle2DGui>.GetInstance().UpdateItemLoot(_lootItem);
				break;
		}
	}
}
