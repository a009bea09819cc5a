/*
 * Turns merged tower blocks into per-teammate attack data for a battle round, then plans, animates
 * and applies the resulting damage to the wave's enemies, alongside heals and active-skill,
 * fever-skill, follow-up and counter attacks. A removal enters through AssignBlocks, which counts
 * the removed block types, picks a main type and fills one AttackData per team slot 0–5.
 * _AttackProccess and _AttackProcess2 later turn those slots into per-enemy DamageIndex lists
 * through AttackOrder and play them. The attack kinds share the _attackLength/_attackCount pair:
 * planned hits add to the length, finished animations add to the count, and an End* method moves
 * the battle on only when the count reaches the length. StartBattleCalculation must run at each
 * round start or restore, because it rebuilds the slot dictionaries and zeroes the counters and
 * per-type merge counts. enemyHpList holds projected HP; every *AttackOrder call rewrites it, and
 * the damage recording in _AttackProcess2 reads it afterwards.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
using FSTower;

public class AttackController : BaseStageController<AttackController>
{
	#region Properties
	/// <summary>
	/// Raised from AssignBlocks after each non-empty removal while the tower is not preloading; it
	/// carries the main block type and its count, with any Universal blocks already folded in.
	/// </summary>
	public event EventHandler<AssignBlockEventArgs> AssignBlockEvent;
	/// <summary>
	/// Live views: each read goes through the singletons, so the values reflect the current wave at
	/// the moment of access rather than a snapshot.
	/// </summary>
	public List<EnemyData> enemyDataList { get { return BaseSingleton<BattleController>.GetInstance().currentWaveData.enemyDataList; } }
	/// <summary>
	/// The code throughout indexes this dictionary with BattleEnemy.PositionIndex, so each key is
	/// expected to equal its enemy's PositionIndex.
	/// </summary>
	private Dictionary<int, BattleEnemy> battleEnemyList { get { return BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic; } }
	/// <summary>
	/// Heal total gathered by the Assign*Heal methods during the round; DoRestorHp applies it to
	/// the team in one call and resets it to 0.
	/// </summary>
	private intProtected _restoreHp = 0;
	/// <summary>
	/// Normal merge attacks, one AttackData per team slot 0–5, rebuilt by StartBattleCalculation
	/// and filled by AssignAttack.
	/// </summary>
	private Dictionary<int, AttackData> _attackDataDic;
	public Dictionary<int, AttackData> attackDataDic { get { return _attackDataDic; } private set { _attackDataDic = value; } }
	
	/// <summary>
	/// Holds at most one entry after AssignActiveSkillAttack, which clears it and adds the caster's
	/// attack under its TeamIndex.
	/// </summary>
	private Dictionary<int, AttackData> _activeSkillAttackDataDic;
	public Dictionary<int, AttackData> activeSkillAttackDataDic { get { return _activeSkillAttackDataDic; } private set { _activeSkillAttackDataDic = value; } }
	
	/// <summary>
	/// Fever attacks per team slot 0–5; the AssignFeverSkillAttack overloads write into an existing
	/// slot, so StartBattleCalculation must have run first.
	/// </summary>
	private Dictionary<int, AttackData> _feverSkillAttackDataDic;
	public Dictionary<int, AttackData> feverSkillAttackDataDic { get { return _feverSkillAttackDataDic; } private set { _feverSkillAttackDataDic = value; } }
	
	/// <summary>
	/// Follow-up attacks per team slot 0–5, filled by AssignFollowUpAttack and consumed by
	/// _FollowUpAttackProccess.
	/// </summary>
	private Dictionary<int, AttackData> _followUpAttackDataDic;
	public Dictionary<int, AttackData> followUpAttackDataDic { get { return _followUpAttackDataDic; } private set { _followUpAttackDataDic = value; } }
	
	/// <summary>
	/// Created once with six entries; later rounds only clear the entries.
	/// </summary>
	private List<RecoverData> _recoverDataList;
	public List<RecoverData> recoverDataList { get { return _recoverDataList; } private set { _recoverDataList = value; } }
	
	/// <summary>
	/// Scratch table reused by GetBlockDictFromList and cleared on each call, so the dictionary
	/// handed to callers is only valid until the next call.
	/// </summary>
	private Dictionary<BlockType, int> _blockDict = new Dictionary<BlockType, int>();
	/// <summary>
	/// Merges per block type in the current round, with keys (BlockType)0..12; AssignAttack
	/// increments the count and scales the attack ratio by it.
	/// </summary>
	private Dictionary<BlockType, intProtected> _brickTypeMergedCount;
	
	/// <summary>
	/// Projected HP per PositionIndex for the current attack plan: enemies already at 0 HP hold
	/// float.MinValue, the others their HP minus damage planned so far.
	/// </summary>
	private Dictionary<int, float> enemyHpList;
	/// <summary>
	/// Targeting code shifts values above 100 down by 1000 before comparing, so 1002 and 2 name the
	/// same slot.
	/// </summary>
	public List<int> targetPosList = new List<int>(); //傷害的目標
	/// <summary>
	/// Set to false when the attack phase focuses the camera or plays hits; StartBattleCalculation
	/// sets it back to true.
	/// </summary>
	public bool isAbleToChangeTarget = true;
	
	/// <summary>
	/// Completed hits, compared against _attackLength by the End*Animation methods.
	/// </summary>
	private int _attackCount;
	/// <summary>
	/// Expected hits for the running phase: the sum of planned attack counts, plus one for a
	/// pending heal.
	/// </summary>
	private int _attackLength;

	public Vector3 targetEnemyPos;
	private bool _isTowerAppearFromStart;
	/// <summary>
	/// Cached IsThereAnyAttack result, refreshed at the start of both player and enemy attack
	/// phases.
	/// </summary>
	public bool isContainEnemyAttack;
	/// <summary>
	/// True while every planned hit targets the same enemy position; it selects the camera focus
	/// and the shake strength.
	/// </summary>
	private bool _needFocus;

	/// <summary>
	/// Set in _AttackProccess when any planned hit is Multitude; only StartBattleCalculation clears
	/// it.
	/// </summary>
	public bool containMultitudeAttack;
	
	/// <summary>
	/// Active skills used this round as (team slot, skill type) pairs; _GetHighestScoreTeammate
	/// scores them to pick a cut-in teammate.
	/// </summary>
	private List<ActiveSkillData> _activeSkillDataList = new List<ActiveSkillData>();
	public List<ActiveSkillData> activeSkillDataList { get { return _activeSkillDataList; } }
    
	/// <summary>
	/// Indexed by (int)AttributeType for values 0–4: the team slot whose Multitude attack of that
	/// attribute receives the charge effect, or -1 when there is none.
	/// </summary>
	public int[] fullAttackChargeTarget = new int[5];
	/// <summary>
	/// Recomputed from the combo counts at the start of each _AttackProccess; Heavy strengthens the
	/// camera shake.
	/// </summary>
	private PlayerAttackStrength _attackStrength = PlayerAttackStrength.Weak;
	public PlayerAttackStrength AttackStrength { get { return _attackStrength; } set { _attackStrength = value; } }

	/// <summary>
	/// One-shot callbacks; the matching End*Attack coroutine sends and clears each one.
	/// </summary>
	private SimpleCallback activeSkillAttackCallback;
	private SimpleCallback feverSkillAttackCallback;
	private SimpleCallback followUpAttackCallback;

	private Dictionary<int, float> _leader = new Dictionary<int, float>();
	private Dictionary<int, float> _partner = new Dictionary<int, float>();
	#endregion
	
	public override void OnPreLoad()
	{
		// With isPreload true, AssignBlocks returns before reading any of its other arguments.
		AssignBlocks(new List<TowerBlockProperty>(), new List<BlockType>(), RemoveBlockDirection.None, Vector3.zero, true);
		_AttackProccess(true);

		StartCoroutine(testing());
	}
	
	public IEnumerator testing()
	{
		yield return null;
	}

	public override void OnInit()
	{
	}
	
	/// <summary>
	/// Restore and round start both run StartBattleCalculation and then ResetActiveSkillDataList,
	/// in subscription order. One handler serves both player and enemy attack starts, so the cached
	/// attack flag is refreshed for either side.
	/// </summary>
	public override void OnEnter()
	{
		BattleController.RestoreEvent += StartBattleCalculation;
		BattleController.StartRoundEvent += StartBattleCalculation;
		BattleController.RestoreEvent += ResetActiveSkillDataList;
		BattleController.StartRoundEvent += ResetActiveSkillDataList;
		
		BattleController.StartPlayerAttackEvent += _CountEnemyAttack;
		BattleController.StartEnemyAttackEvent += _CountEnemyAttack;
	}
	
	/// <summary>
	/// The events are reached through the BattleController type, so they outlive this object;
	/// removing every handler here stops them from calling into a destroyed controller.
	/// </summary>
	protected override void OnDestroy()
	{
		BattleController.RestoreEvent -= StartBattleCalculation;
		BattleController.StartRoundEvent -= StartBattleCalculation;
		BattleController.RestoreEvent -= ResetActiveSkillDataList;
		BattleController.StartRoundEvent -= ResetActiveSkillDataList;
		BattleController.StartPlayerAttackEvent -= _CountEnemyAttack;
		BattleController.StartEnemyAttackEvent -= _CountEnemyAttack;
		
		if (_brickTypeMergedCount != null)
		{
			_brickTypeMergedCount.Clear();
			_brickTypeMergedCount = null;
		}
		
		base.OnDestroy();
	}

#region functions
	/// <summary>
	/// Resets all per-round attack state: fresh six-slot dictionaries for normal, active-skill,
	/// fever and follow-up attacks, cleared recover entries, zeroed per-type merge counts, counters
	/// and flags. It must run before any Assign* call of the round, because those methods index the
	/// slot dictionaries directly.
	/// </summary>
	public void StartBattleCalculation()
	{
		GlobalStatus.GetCharPowerFactorFromLeader(0);
		// Combo counters start each round at zero; _AttackProccess later reads them to choose the
		// attack strength and the bonus.
		AddressProtectedManager.GetInstance().GetData().ComboCount = 0;
		AddressProtectedManager.GetInstance().GetData().ComboChainCount = 0;
		AddressProtectedManager.GetInstance().GetData().MaxComboChainCount = 0;
		
		BaseSingleton<EnemySkillManager>.GetInstance().testing();
		BaseSingleton<TeamController>.GetInstance().testing();
		
		// The dictionaries are replaced, not cleared, so a reference taken earlier from the public
		// properties still points at the old slots.
		_attackDataDic = new Dictionary<int, AttackData>();

		for (int i = 0; i < 6; i++)
		{
			_attackDataDic.Add(i, new AttackData());
		}
		
		_activeSkillAttackDataDic = new Dictionary<int, AttackData>();

		for (int i = 0; i < 6; i++)
		{
			_activeSkillAttackDataDic.Add(i, new AttackData());
		}
		
		_feverSkillAttackDataDic = new Dictionary<int, AttackData>();

		for (int i = 0; i < 6; i++)
		{
			_feverSkillAttackDataDic.Add(i, new AttackData());
		}
		
		_followUpAttackDataDic = new Dictionary<int, AttackData>();

		for (int i = 0; i < 6; i++)
		{
			_followUpAttackDataDic.Add(i, new AttackData());
		}
		
		// The recover list and the merge-count table survive between rounds; only their contents
		// are reset below.
		if (_recoverDataList == null)
		{
			_recoverDataList = new List<RecoverData>();

			for (int i = 0; i < 6; i++)
			{
				_recoverDataList.Add(new RecoverData());
			}
		}

		if (_brickTypeMergedCount == null)
		{
			_brickTypeMergedCount = new Dictionary<BlockType, intProtected>();

			// Covers BlockType values 0 to 12. AssignAttack reads this table with the main block
			// type, and a type outside that range has no key.
			for (int i = 0; i < 13; i++)
			{
				_brickTypeMergedCount.Add((BlockType)i, 0);
			}
		}
		
		_attackDataDic.ForEach((index, attackData) =>
		{
			attackData.ClearData();
		});
		
		_activeSkillAttackDataDic.ForEach((index, attackData) =>
		{
			attackData.ClearData();
		});
		
		_feverSkillAttackDataDic.ForEach((index, attackData) =>
		{
			attackData.ClearData();
		});
		
		_followUpAttackDataDic.ForEach((index, attackData) =>
		{
			attackData.ClearData();
		});
		
		_recoverDataList.ForEach((recoverData) =>
		{
			recoverData.ClearData();
		});

		// Resets the per-type counts that scale merge attack ratios in AssignAttack.
		for (int i = 0; i < 13; i++)
		{
			_brickTypeMergedCount[(BlockType)i] = 0;
		}
		
		// Zeroing both counters here keeps the completion gate in EndPlayerAttack from counting
		// hits left over from an earlier round.
		_attackCount = 0;
		_attackLength = 0;
		_restoreHp = 0;
		_attackStrength = PlayerAttackStrength.Weak;
		isAbleToChangeTarget = true;
		containMultitudeAttack = false;
	}
	
	/// <summary>
	/// On a restore, the list is replaced with the one saved under the Restore keys, and the
	/// current list is kept if nothing was saved; on a normal round start the list is emptied.
	/// </summary>
	private void ResetActiveSkillDataList()
	{
		if(Restore.GetInstance().isRunRestore)
		{
			System.String str = Restore.GetInstance().LoadData<System.String>("Parse5", "cae#", null);
			if(str != null)
			{
				_activeSkillDataList = ObjectSerializer.DeserializeObject<List<ActiveSkillData>>(str);
			}
		}
		else
		{
			_activeSkillDataList.Clear();
		}
	}
	
	/// <summary>
	/// Appends without checking for duplicates; _GetHighestScoreTeammate scores only the first
	/// entry for each team slot.
	/// </summary>
	public void AddActiveSkillData(int idx, int type)
	{
		ActiveSkillData data = new ActiveSkillData();
		data.teamIndex = idx;
		data.skillType = type;
		_activeSkillDataList.Add(data);
	}
	
	/// <summary>
	/// Entry point for one tower removal. It derives the main block type and counts, raises
	/// AssignBlockEvent, runs the single-block skill hook, records statistics and hands the merge
	/// to AssignAttack. removedBlocks supplies the mark flags and per-brick stats; removedBlockList
	/// supplies the type counts.
	/// </summary>
	public void AssignBlocks(List<TowerBlockProperty> removedBlocks, List<BlockType> removedBlockList, RemoveBlockDirection removeDir, Vector3 mergePosition, bool isPreload = false)
	{
		int blockAddMarkCount = 0;

		if (isPreload)
			return;
		
		// With nothing removed no main type can be chosen, and blockDict[mainBlockType] below
		// would find no key.
		if (removedBlockList == null || removedBlockList.Count == 0)
			return;
		
		BlockType mainBlockType;
		// The main type's count already includes the Universal blocks, e.g. two Fire plus one
		// Universal with Fire as main gives Fire 3.
		Dictionary<BlockType, int> blockDict = GetBlockDictFromList(removedBlockList, out mainBlockType);
		
		if (!BaseSingleton<FSTower.FSTowerController>.GetInstance().isPreloading())
		{
			AssignBlockEventArgs e = new AssignBlockEventArgs();
			e.mainBlockType = mainBlockType;
			e.mainBlockCount = blockDict[mainBlockType];
			OnAssignBlock(e);
		}
		
		AssignBlock_SkillUsage(mainBlockType, blockDict, removeDir, mergePosition);
		
		int universalBrick = 0;
		// Per-brick statistics are skipped when the battle state is Null or when fewer than three
		// blocks were removed.
		if(BattleController.GetInstance().state != BattleState.Null && removedBlocks != null)
		{
			for(int j=0; j<removedBlocks.Count; j++)
			{	
				List<AttributeRatio> attributes = GameUtils.BlockTypeToAttributeType(removedBlocks[j].type, true);
				
				if (removedBlocks.Count >= 3)
				{
					switch (removedBlocks[j].type)
					{
					case BlockType.Water:
						BattleStatController.RecordWaterBrick(1);
						break;
						
					case BlockType.Fire:
						BattleStatController.RecordFireBrick(1);
						break;
						
					case BlockType.Wind:
						BattleStatController.RecordWindBrick(1);
						break;
						
					case BlockType.Thunder:
						BattleStatController.RecordThunderBrick(1);
						break;
						
					case BlockType.Heal:
						BattleStatController.RecordHealBrick(1);
						break;
						
					case BlockType.Stone:
						BattleStatController.RecordStoneBrick(1);
						break;
						
					case BlockType.Bomb:
						BattleStatController.RecordBombBrick(1);
						break;
						
					case BlockType.Cat:
						BattleStatController.RecordCatBrick(1);
						break;
					}
				}
				
			}
		}

		// Marked blocks feed the mark bonus that AssignAttack grants under a MarkEnhance buff.
		if (removedBlocks != null)
		{
			for (int i = 0; i < removedBlocks.Count; i++)
			{
				if (removedBlocks[i].isMarked)
				{
					blockAddMarkCount++;
				}
			}
		}
		
		// AssignAttack returns early for fewer than three blocks, so only merges of three or more
		// produce attack data.
		AssignAttack(mainBlockType, blockDict, mergePosition, blockAddMarkCount);
		
		int count = blockDict[mainBlockType];
		// HasMerge feeds the follow-up checks in IsThereAnyAttack and _AttackProccess. Sizes 3 and
		// 4 have their own records, and every size of 5 or more falls into default: a merge of 7
		// Wind records Brick5 and WindBrick5.
		if(BattleController.GetInstance().state != BattleState.Null && count >= 3)
		{
			BaseSingleton<TeamController>.GetInstance().HasMerge = true;
			switch (blockDict[mainBlockType])
			{
			case 3:
				BattleStatController.RecordBrick3(1);
				// Only Water, Fire, Wind and Thunder have per-size records; other main types
				// record the size alone.
				switch(mainBlockType)
				{
				case BlockType.Water:
					BattleStatController.RecordWaterBrick3(1);
					break;
				case BlockType.Fire:
					BattleStatController.RecordFireBrick3(1);
					break;
				case BlockType.Wind:
					BattleStatController.RecordWindBrick3(1);
					break;
				case BlockType.Thunder:
					BattleStatController.RecordThunderBrick3(1);
					break;
				}
				break;
				
			case 4:
				BattleStatController.RecordBrick4(1);
				switch(mainBlockType)
				{
				case BlockType.Water:
					BattleStatController.RecordWaterBrick4(1);
					break;
				case BlockType.Fire:
					BattleStatController.RecordFireBrick4(1);
					break;
				case BlockType.Wind:
					BattleStatController.RecordWindBrick4(1);
					break;
				case BlockType.Thunder:
					BattleStatController.RecordThunderBrick4(1);
					break;
				}
				break;
				
			default:
				BattleStatController.RecordBrick5(1);
				switch(mainBlockType)
				{
				case BlockType.Water:
					BattleStatController.RecordWaterBrick5(1);
					break;
				case BlockType.Fire:
					BattleStatController.RecordFireBrick5(1);
					break;
				case BlockType.Wind:
					BattleStatController.RecordWindBrick5(1);
					break;
				case BlockType.Thunder:
					BattleStatController.RecordThunderBrick5(1);
					break;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Invokes the subscribers synchronously, on the calling thread, before AssignBlocks continues.
	/// </summary>
	protected virtual void OnAssignBlock(AssignBlockEventArgs e)
	{
		if(AssignBlockEvent != null)
		{
			AssignBlockEvent(this, e);
		}
	}
	
	/// <summary>
	/// One bonus step per three marks, with at least one step for any mark: 0→0, 1 or 2→1, 5→1,
	/// 6→2, 9→3.
	/// </summary>
	int _GetMarkBonus(int num)
	{
		return num == 0 ? 0 : Mathf.Max(1, num / 3);
	}
	
	/// <summary>
	/// Writes merge attacks into attackDataDic for each eligible teammate whose attribute appears
	/// in the main block's attribute list. It then shows the charge effects and refreshes leader
	/// ratios and the per-character attack UI.
	/// </summary>
	void AssignAttack(BlockType mainBlockType, Dictionary<BlockType, int> blockDict, Vector3 mergePosition, int numOfMark)
	{
		Debug.Log("mainBlockType " + mainBlockType);
		List<AttributeRatio> attributes = GameUtils.BlockTypeToAttributeType(mainBlockType, true);
		// A block whose only attribute is None produces no attack and no merge-count bookkeeping.
		if (attributes.Count == 1 && attributes.Exists((e) => e.attributeType == AttributeType.None))
			return;
		
		// Universal merges, and basic merges that included Universal blocks, lift every element
		// attribute ratio below 0.75 up to 0.75. Each entry is replaced with a new AttributeRatio
		// before the change instead of being modified in place.
		if (mainBlockType.IsBlockType(BlockType.Universal) || (mainBlockType.IsBasicBlock() && blockDict.ContainsKey(BlockType.Universal)))
		{
			for (int j = 0; j < attributes.Count; j++)
			{
				switch (attributes[j].attributeType)
				{
				case AttributeType.Water:
				case AttributeType.Fire:
				case AttributeType.Wind:
				case AttributeType.Thunder:
				case AttributeType.Nihility:
					if (attributes[j].ratio < 0.75f)
					{
						attributes[j] = new AttributeRatio(attributes[j]);
						attributes[j].ratio = 0.75f;
					}
					break;
				}
			}
		}
		
		int count = blockDict[mainBlockType];
		// Below three blocks no attack is made, and the merge is not counted for the ratio
		// adjustment.
		if(count < 3)
			return;
		
		// The count is incremented before the ratio is computed, so the first Fire merge of a
		// round is adjusted with a count of 1 and the second with 2.
		if (_brickTypeMergedCount != null)
			_brickTypeMergedCount[mainBlockType]++;

		AttackData attack = null;

		float attackRatio = CombatCalculation.CalculateAttackRatio(count);
		if (_brickTypeMergedCount != null)
			attackRatio *= CombatCalculation.CalculateAttackRatioAdjustment(_brickTypeMergedCount[mainBlockType]);
		AttackAmount attackAmount = AttackAmount.None;
		// 3 or 4 blocks hit one enemy and 5 or more hit all enemies; team flags and buffs below
		// can override this.
		switch(count)
		{
		case 3:
		case 4:
			attackAmount = AttackAmount.Single;
			break;
		default:
			attackAmount = AttackAmount.Multitude;
			break;
		}
		
		for (int i = 0; i < 6; i++)
		{
			float tempMarkBonus = 1f;
			
			// The check depends only on mainBlockType, so for any type other than Fire, Water,
			// Thunder or Wind every slot is skipped.
			if (!isBlockTypeAttackable(mainBlockType))
				continue;
			
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
			// Empty slots and teammates under Bind or NoAttack get no attack, and their slot keeps
			// whatever it already held.
			if (teammate == null || teammate.ContainState(CharState.Bind) || teammate.ContainState(CharState.NoAttack))
				continue;

			BaseBuff newBuff = new BaseBuff();
			newBuff.buffType = BuffType.MarkEnhance;
			newBuff.parameter = new List<object>()
			{
				teammate.Attribute,
			};
			newBuff.isFeverBuff = false;

			// A MarkEnhance buff for the teammate's attribute turns marks into a multiplier of at
			// least 1, e.g. 6 marks → bonus 2, times a factor of 1.5 → 3.
			if (BaseSingleton<PlayerBuffManager>.GetInstance().ContainBuff(-1, newBuff))
			{
				tempMarkBonus = Mathf.Max(1, _GetMarkBonus(numOfMark) * BaseSingleton<PlayerBuffManager>.GetInstance().GetMarkBonusFactor(teammate.Attribute));
			}
			
			if(attributes.Exists(e => e.attributeType == teammate.Attribute) && attackDataDic != null)
			{
				attack = attackDataDic[i];
				attack.attackAttribute = teammate.Attribute;
				attack.attackRace = teammate.Race;
				
				if(BaseSingleton<TeamController>.GetInstance().ignoreAttribute)
				{
					attack.attackType = AttackType.IgnoreAttribute;
				}
				else
				{
					attack.attackType = AttackType.Normal;
				}
				
				attack.markBonus = tempMarkBonus;
				
				GlobalStatus.ContainAttributeAttack[(int)teammate.Attribute] = true;
				
				// attackAmount is shared across the loop, so once a flag or buff changes it, the
				// new value also applies to teammates handled later in this merge.
				if(BaseSingleton<TeamController>.GetInstance().noMultitudeAttackLeader || BaseSingleton<TeamController>.GetInstance().noMultitudeAttackAlly)
				{
					attackAmount = AttackAmount.Single;
				}
				
				if(BaseSingleton<PlayerBuffManager>.GetInstance().ContainBuff(BuffState.MultitudeAttack))
				{
					attackAmount = AttackAmount.Multitude;
				}
				
				floatProtected maxRatio = 0f;
				for (int j = 0; j < attributes.Count; j++)
				{
					if (attributes[j].attributeType == teammate.Attribute)
					{
						if (attributes[j].ratio > maxRatio)
						{
							maxRatio = attributes[j].ratio;
						}
					}
				}
				// The final ratio is the merge ratio times the first matching attribute's ratio,
				// e.g. a merge ratio of 1.5 with an attribute lifted to 0.75 gives 1.125.
				attack.AssignAttack(teammate, attackAmount, attackRatio * (attributes.Find(e => e.attributeType == teammate.Attribute).ratio));
			}
		}

		// While preloading, a charge effect is shown for every non-Nihility attribute without
		// checking teammates or attack results.
		if (BaseSingleton<FSTowerController>.GetInstance().isPreloading())
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				if (attributes[i].attributeType != AttributeType.Nihility)
				{
					BaseSingleton<Battle2DGui>.GetInstance().ShowChargeEffect(attributes[i].attributeType, mergePosition, count);
				}
			}
		}
		else
		{
			// attack is the slot written last in the loop, so effects appear only if that slot
			// holds attack values. For each attribute, the first matching teammate shows one
			// effect. The flag is set by non-Nihility attributes, so a Nihility effect shows only
			// if it comes before them.
			if(count > 1 && attack != null && attack.attackValues.Count > 0)
			{
				bool containsNihility = false;
				for (int i = 0; i < attributes.Count; i++)
				{
					for (int j = 0; j < 6; j++)
					{
						TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(j);
						if (teammate != null && teammate.Attribute == attributes[i].attributeType)
						{
							if (!containsNihility || attributes[i].attributeType != AttributeType.Nihility)
							{
								BaseSingleton<Battle2DGui>.GetInstance().ShowChargeEffect(attributes[i].attributeType, mergePosition, count);
							}
							
							if (attributes[i].attributeType != AttributeType.Nihility)
								containsNihility = true;

							break;
						}
					}
				}
			}
		}
		
		
		if (attackDataDic == null)
			return;
		
		UpdateLeaderRatio ();
		
		UpdateCharAttackUi();
	}
	/// <summary>
	/// Recomputes the leader-ratio data on all six slots; attackDataDic must hold keys 0–5, as
	/// StartBattleCalculation creates them.
	/// </summary>
	public void UpdateLeaderRatio()
	{
		for (int caseHackery = 0; caseHackery < 6; caseHackery++)
		{
			attackDataDic[caseHackery].UpdateLeaderRatio();
		}
	}
	/// <summary>
	/// Only slots with a positive ratio get an attack indicator; the UI of the other slots is left
	/// unchanged.
	/// </summary>
	public void UpdateCharAttackUi()
	{
		for (int caseHackery = 0; caseHackery < 6; caseHackery++)
		{
			float ratio = attackDataDic[caseHackery].GetAttackRatio();
			
			if (ratio > 0)
			{
				BaseSingleton<Battle2DGui>.GetInstance().ShowCharAttackUi(caseHackery, 1, ratio, attackDataDic[caseHackery].attackAttribute, attackDataDic[caseHackery].attackType, attackDataDic[caseHackery].AttackAmount);
			}
		}
	}
	
	/// <summary>
	/// Replaces any earlier active-skill attack: after Clear, the dictionary holds only this
	/// teammate's entry, so ActiveSkillAttackOrder must be called for the same teammate.
	/// AttributeType.None falls back to the teammate's own attribute.
	/// </summary>
	public void AssignActiveSkillAttack(TeammateData teammate, AttributeType attribute, AttackAmount attackAmount, AttackType attackType, SkillMagnitudeType skillType, float damage)
	{
		_activeSkillAttackDataDic.Clear();
		AttackData attack = new AttackData();
		
		if(attribute != AttributeType.None)
		{
			attack.attackAttribute = attribute;
		}
		else
		{
			attack.attackAttribute = teammate.Attribute;
		}
		attack.attackRace = teammate.Race;
		attack.attackType = attackType;
		attack.AssignActiveSkillAttack(teammate, attackAmount, skillType, damage);
		_activeSkillAttackDataDic.Add(teammate.TeamIndex, attack);
	}
	
	/// <summary>
	/// Ratio-based fever attack using the teammate's attribute and race; it overwrites that slot's
	/// fields.
	/// </summary>
	public void AssignFeverSkillAttack(TeammateData teammate, AttackAmount attackAmount, AttackType attackType, float ratio)
	{
		AttackData attack = feverSkillAttackDataDic[teammate.TeamIndex];
		attack.attackAttribute = teammate.Attribute;
		attack.attackRace = teammate.Race;
		attack.attackType = attackType;
		attack.AssignFeverSkillAttack(teammate, attackAmount, ratio);
	}
	
	/// <summary>
	/// Fixed-damage fever attack with an explicit attribute; the slot's attackRace is left as it
	/// was.
	/// </summary>
	public void AssignFeverSkillAttack(TeammateData teammate, AttributeType attribute, AttackAmount attackAmount, AttackType attackType, int damage)
	{
		AttackData attack = feverSkillAttackDataDic[teammate.TeamIndex];
		attack.attackAttribute = attribute;
		attack.attackType = attackType;
		attack.AssignFeverSkillAttack(teammate, attackAmount, damage);
	}
	
	/// <summary>
	/// ignoreDefenseHpCondition is stored on the slot's AttackData along with the follow-up ratio.
	/// </summary>
	public void AssignFollowUpAttack(TeammateData teammate, AttackAmount attackAmount, AttackType attackType, float ratio, float ignoreDefenseHpCondition)
	{
		AttackData attack = followUpAttackDataDic[teammate.TeamIndex];
		attack.attackAttribute = teammate.Attribute;
		attack.attackRace = teammate.Race;
		attack.attackType = attackType;
		attack.ignoreDefenseHpCondition = ignoreDefenseHpCondition;
		attack.AssignFollowUpAttack(teammate, attackAmount, ratio);
	}
	
	/// <summary>
	/// Heal from merged heal blocks: RecoverValue is truncated to int, scaled by the blocks'
	/// recover ratio and rounded up, e.g. 120 × 1.25 = 150. The amount is added to _restoreHp and
	/// shown on the HP bar at once.
	/// </summary>
	void AssignHeal(List<TowerBlockProperty> mergingblocks, int healBlockCount, Vector3 mergePos, bool preload = false)
	{
		if(preload)
			return;
		
		if(healBlockCount <= 0)
			return;
		
		int recover = (int)BaseSingleton<TeamController>.GetInstance().RecoverValue;
		
		BaseSingleton<Battle2DGui>.GetInstance().ShowHealEffect(mergePos, healBlockCount, CombatCalculation.GetTotalHealLevel(mergingblocks));
		
		float recoverRatio = CombatCalculation.CalculateRecoverRatio(mergingblocks);
		recover = GameMaths.RoundUp(recover * recoverRatio);
		_restoreHp += recover;
		BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(recover, true);
	}
	
	/// <summary>
	/// Same calculation for a single dragged heal block, but the HP-bar update waits for the heal
	/// effect's callback, while _restoreHp grows immediately.
	/// </summary>
	public void AssignHealByDrag(FSTowerBlock healBlock, bool preload = false)
	{
		if(preload)
			return;
		
		if (healBlock == null || healBlock.property == null)
		{
			return;
		}
		
		var mergingblocks = new List<TowerBlockProperty>() {
			healBlock.property,
		};
		
		int recover = (int)BaseSingleton<TeamController>.GetInstance().RecoverValue;
		float recoverRatio = CombatCalculation.CalculateRecoverRatio(mergingblocks);
		recover = GameMaths.RoundUp(recover * recoverRatio);
		SimpleCallback callback = new SimpleCallback(() =>
		{
			BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(recover, true);
		});
		BaseSingleton<Battle2DGui>.GetInstance().ShowHealEffect(healBlock.GetScreenPoint(), 1, CombatCalculation.GetTotalHealLevel(mergingblocks), callback);
		_restoreHp += recover;
	}
	
	/// <summary>
	/// Heal as a fraction of the team's maximum HP, rounded up: 5000 × 0.1 = 500.
	/// </summary>
	public void AssignHealByPercentage(float percentage, bool preload = false)
	{
		int recover = 0;
		recover = GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().TeamMaxHp * percentage);
		_restoreHp += recover;
		BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(recover, true);
	}
	
	/// <summary>
	/// Heal scaled from the team's recover value, e.g. RecoverValue 200 with factor 0.5 gives 100.
	/// </summary>
	public void AssignHealByRecover(float factor)
	{
		int recover = 0;
		int playerHpRecover = (int)BaseSingleton<TeamController>.GetInstance().RecoverValue;
		recover = GameMaths.RoundUp(playerHpRecover * factor);
		_restoreHp += recover;
		BaseSingleton<TeamController>.GetInstance().UpdatePlayerHpUi(recover, true);
	}
	
	/// <summary>
	/// Only single-block removals reach EliminateSkillManager. The merge position is converted to
	/// viewport space and its x is forced to 0.5, so only the vertical position carries over.
	/// </summary>
	void AssignBlock_SkillUsage(BlockType mainBlockType, Dictionary<BlockType, int> blockDict, RemoveBlockDirection dir, Vector3 mergePosition)
	{
		int count = blockDict[mainBlockType];
		if(count == 1)
		{
			Vector3 dirVec = FSTowerController.GetInstance().towerCamera.ScreenToViewportPoint(mergePosition);
			dirVec.x = 0.5f;
			if(EliminateSkillManager.GetInstance() != null)
			{
				EliminateSkillManager.GetInstance().RemovedBlock(mainBlockType, dir, count, dirVec);
			}
		}
	}

	/// <summary>
	/// Counts each removed type into the shared _blockDict and chooses the main type. A type takes
	/// over when its running count exceeds the current maximum, and a basic block also takes over
	/// from a good or bad block regardless of counts. If the winner is a good block and Universal
	/// blocks were removed, the main type moves to the first of BlockType 0..3 present, unless Heal
	/// outnumbers Universal.
	/// </summary>
	Dictionary<BlockType, int> GetBlockDictFromList(List<BlockType> list, out BlockType mainBlockType)
	{
		int maxCount = 0;
		BlockType identityBlock = BlockType.None;
		BlockType currentBlock = BlockType.None;
		_blockDict.Clear ();

		for (int i = 0, length = list.Count; i < length; i++)
		{
			currentBlock = list [i];
			if (_blockDict.ContainsKey (currentBlock)) {
				_blockDict [currentBlock]++;
			} else {
				_blockDict.Add (currentBlock, 1);
			}

			// Ties keep the earlier type: in [Water, Fire, Water, Fire] only Water's counts of 1
			// and 2 exceed the maximum, so Water stays main unless the good/bad rule applies.
			if (_blockDict[currentBlock] > maxCount || (identityBlock.IsGoodBlock() && currentBlock.IsBasicBlock()) || (identityBlock.IsBadBlock() && currentBlock.IsBasicBlock())) {
				identityBlock = currentBlock;
				maxCount = _blockDict[currentBlock];
			}
		}

		mainBlockType = identityBlock;
		
		if (mainBlockType.IsGoodBlock() && _blockDict.ContainsKey(BlockType.Universal))
		{
			bool hasAttacked = false;
			
			// When Heal outnumbers Universal, e.g. Heal 3 against Universal 1, the main type
			// chosen above is kept.
			if (_blockDict.ContainsKey(BlockType.Heal) && _blockDict[BlockType.Heal] > _blockDict[BlockType.Universal])
			{
				hasAttacked = true;
			}

			if (!hasAttacked)
			{
				// Takes the first of (BlockType)0..3 present in the counts; if none is present,
				// the main type stays as chosen.
				for (int i = 0; i < 4; i++)
				{
					if (_blockDict.ContainsKey((BlockType)i))
					{
						mainBlockType = (BlockType)i;
						break;
					}
				}
			}
		}
		
		// Universal blocks count toward the main type, e.g. Fire 2 + Universal 1 leaves Fire at 3;
		// the Universal entry itself stays in the dictionary.
		if (_blockDict.ContainsKey (BlockType.Universal) && mainBlockType != BlockType.Universal) {
			_blockDict [mainBlockType] = _blockDict [mainBlockType] + _blockDict [BlockType.Universal];
		}
		
		return _blockDict;
	}
	
	/// <summary>
	/// Only the four element block types produce merge attacks; AssignAttack checks this for every
	/// slot.
	/// </summary>
	public bool isBlockTypeAttackable(BlockType type)
	{
		switch(type)
		{
		case BlockType.Fire:
		case BlockType.Water:
		case BlockType.Thunder:
		case BlockType.Wind:
			return true;
		}
		return false;
	}

	private void _CountEnemyAttack()
	{
		isContainEnemyAttack = IsThereAnyAttack();
	}
	
	/// <summary>
	/// True when a living enemy has an attack, when any normal attack slot holds Single or
	/// Multitude, or when a follow-up attack is enabled and a merge happened. The player-side
	/// checks run only when no enemy attack is found.
	/// </summary>
	public bool IsThereAnyAttack()
	{
		bool isContainEnemyAttack = false;

		// Dead enemies are filtered out first, so a wave with no living enemies relies on the
		// player-side checks.
		List<BattleEnemy> aliveEnemies = battleEnemyList.ValueToList();
		aliveEnemies = BaseSingleton<EnemyAttackController>.GetInstance().FilterDeadEnemy(aliveEnemies);

		if (BaseSingleton<EnemyAttackController>.GetInstance().IsContainEnemyAttack(aliveEnemies))
		{
			isContainEnemyAttack = true;
		}
		else
		{
			for(int i=0; i<6; i++)
			{
				if(attackDataDic[i].AttackAmount != AttackAmount.None)
				{
					isContainEnemyAttack = true;
					break;
				}
			}
			
			if(BaseSingleton<TeamController>.GetInstance().containFollowUpAttack && BaseSingleton<TeamController>.GetInstance().HasMerge)
			{
				isContainEnemyAttack = true;
			}
		}
		return isContainEnemyAttack;
	}

	/// <summary>
	/// Starts the player attack while any enemy is not yet dead, then sets the tower state. With an
	/// attack the tower fades out; without one it stands (unless already fading out or hidden) and
	/// the phase-end display shows.
	/// </summary>
	public void Attack()
	{
		Debug.Log("AttackController.Attack()");
		if(!IsAllDead())
		{
			// Unity runs the coroutine up to its first yield inside StartCoroutine, so the attack
			// strength and charge targets are already set when the lines below run.
			StartAttackProccess();
		}
		
		if(IsThereAnyAttack())
		{
			BaseSingleton<FSTower.FSTowerController>.GetInstance().state = FSTower.TowerState.FadingOut;
		}
		else
		{
			if(BaseSingleton<FSTower.FSTowerController>.GetInstance().state != FSTower.TowerState.FadingOut
			   && BaseSingleton<FSTower.FSTowerController>.GetInstance().state != FSTower.TowerState.Hidden)
			{
				BaseSingleton<FSTower.FSTowerController>.GetInstance().state = FSTower.TowerState.Stand;
			}
			BaseSingleton<Battle2DGui>.GetInstance().ShowPhaseEnd();
		}
	}
	
	public void StartAttackProccess()
	{
		StartCoroutine(_AttackProccess());
	}
	
	/// <summary>
	/// Heals the team directly, without touching _restoreHp or the attack counters.
	/// </summary>
	public void RestoreHpSkill(int value)
	{
		BaseSingleton<TeamController>.GetInstance().RestoreHp(value);
	}
	
	/// <summary>
	/// Counts as one hit: RestoreHpProcess adds 1 to _attackLength before starting this, and the
	/// increment here balances it.
	/// </summary>
	public IEnumerator DoRestorHp()
	{
		BaseSingleton<TeamController>.GetInstance().RestoreHp((int) _restoreHp);
		_restoreHp = 0;
		_attackCount += 1;
		yield return 1;
	}

	/// <summary>
	/// First stage of a normal attack. It picks the attack strength from the combo counts, plans
	/// damage to detect Multitude attacks and charge targets, shows round and combo bonuses, and
	/// plans again. It then focuses the camera on a single target, plays the charge UI and an
	/// optional skill cut-in before _AttackProcess2. With isPreLoad it ends without doing anything.
	/// </summary>
	IEnumerator _AttackProccess(bool isPreLoad = false)
	{
		if(isPreLoad)
		{
			yield break;
		}

		intProtected combo = AddressProtectedManager.GetInstance().GetData().ComboCount;
		intProtected comboChain = AddressProtectedManager.GetInstance().GetData().MaxComboChainCount;
		// Heavy needs combo ≥ 10 and max chain ≥ 9; Normal needs combo ≥ 7. Combo 10 with chain 8
		// is Normal, and combo 6 is Weak whatever the chain.
		if (combo >= 10 && comboChain >= 9)
			_attackStrength = PlayerAttackStrength.Heavy;
		else if (combo >= 7)
			_attackStrength = PlayerAttackStrength.Normal;
		else
			_attackStrength = PlayerAttackStrength.Weak;

		BaseSingleton<ActiveSkillManager>.GetInstance().StartAttackBonus();
		
		int numOfAttack = 0;
		// This first plan only detects Multitude hits and counts attacks; damageIndex is computed
		// again below.
		List<List<DamageIndex>> damageIndex = AttackOrder(out numOfAttack);
		damageIndex = AdjustAttackDamageDisplay(damageIndex);

		for (int i = 0; i < damageIndex.Count; i++)
		{
			for (int j = 0; j < damageIndex[i].Count; j++)
			{
				// The break leaves only the inner loop; once set, the flag stays true until
				// StartBattleCalculation.
				if (damageIndex[i][j].attackAmount == AttackAmount.Multitude)
				{
					containMultitudeAttack = true;
					break;
				}
			}
		}

		// Must run after the plan, because it reads the attack amounts and after-combo damages
		// from attackDataDic.
		_GetMultitudeChargeTarget();

		if ((_attackStrength == PlayerAttackStrength.Heavy || containMultitudeAttack) && numOfAttack > 0)
		{
			BaseSingleton<Battle2DGui>.GetInstance().FadeOutHpBar();
		}

		yield return 1;

		// Planned hits are added before any animation starts; each finished hit animation later
		// increments _attackCount toward this total.
		_attackLength += numOfAttack;
		
		if (numOfAttack > 0)
		{
			if (BaseSingleton<BattleController>.GetInstance().IsFeverRound)
			{
				yield return BaseSingleton<Battle2DGui>.GetInstance().ShowRoundEndFever();
			}
			
			// The bonus is a sum of percentages: chain bonus + combo bonus + leader-skill bonus
			// per combo beyond the first, e.g. 20 + 15 + 5 × (4 − 1) = 50.
			int bonus = CombatCalculation.GetComboChainPercentage(AddressProtectedManager.GetInstance().GetData().MaxComboChainCount) +
						CombatCalculation.GetComboPercentage(AddressProtectedManager.GetInstance().GetData().ComboCount) +
						CombatCalculation.GetLeaderSkillComboPercentage() * (AddressProtectedManager.GetInstance().GetData().ComboCount - 1);

			BaseSingleton<Battle2DGui>.GetInstance().ShowAttackBonus(bonus, AddressProtectedManager.GetInstance().GetData().ComboCount, AddressProtectedManager.GetInstance().GetData().MaxComboChainCount);
		}
		
		// The focus, cut-in choice and later stages use this plan, and this call also rewrites
		// enemyHpList.
		damageIndex = AttackOrder(out numOfAttack);
		damageIndex = AdjustAttackDamageDisplay(damageIndex);
		
		yield return null;

		int posIdx = -1;
		_needFocus = true;
		// Focus stays on only if every planned hit, in every slot, targets the same enemy
		// position. The break exits only the inner loop; later lists are still read but cannot
		// turn focus back on.
		for (int i = 0; i < damageIndex.Count; i++)
		{
			for (int j = 0; j < damageIndex[i].Count; j++)
			{
				DamageIndex damage = damageIndex[i][j];
				if (posIdx == -1)
				{
					posIdx = battleEnemyList[damage.index].PositionIndex;
				}
				else if (posIdx != battleEnemyList[damage.index].PositionIndex)
				{
					_needFocus = false;
					break;
				}
			}
		}
		
		// A follow-up attack after a merge cancels the focus. Otherwise target changes are locked,
		// the tower fade is awaited, and the camera centres on that enemy, looked up by position
		// as its key.
		if(_needFocus && posIdx != -1)
		{
			if(BaseSingleton<TeamController>.GetInstance().containFollowUpAttack && BaseSingleton<TeamController>.GetInstance().HasMerge)
			{
				_needFocus = false;
			}
			else
			{
				isAbleToChangeTarget = false;
				yield return new WaitForSeconds(AnimationTime.TowerFadingTime);
				
				CameraTweenAnimation.GetInstance().SetFocus(battleEnemyList[posIdx].transform.position);
			}
		}

		// With any combo, each attacking slot's after-combo ratio is shown one frame apart and the
		// charge animation is awaited; otherwise only the camera chase timing is set.
		if ((combo > 1 || comboChain >= 1))
		{
			CameraTweenAnimation.GetInstance().SetChaseTiming(AnimationTime.ChargeTime*2 + AnimationTime.ChargeEndTime);
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ChargeAttackRatio);
			
			for (int i = 0; i < attackDataDic.Count; i++)
			{
				AttackData attack = attackDataDic[i];
				if (attack.AttackAmount != AttackAmount.None)
				{
					TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
					
					BaseSingleton<Battle2DGui>.GetInstance().ShowCharAttackUi(i, 1, attack.GetAttackRatioAfterCombo(), attack.attackAttribute, attack.attackType,  attack.AttackAmount);
					
					yield return 1;
				}
			}
			
			if (attackDataDic.Count > 0)
			{
				yield return new WaitForSeconds(AnimationTime.ChargeTime + AnimationTime.ChargeHoldTime + AnimationTime.ChargeEndTime);
			}
		}
		else
		{
			CameraTweenAnimation.GetInstance().SetChaseTiming(AnimationTime.ChargeTime + AnimationTime.ChargeEndTime);
		}

		
		// -1 when no active-skill user qualifies, and then the cut-in is skipped.
		int idx = _GetHighestScoreTeammate(damageIndex);
		if (idx != -1)
		{
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(idx);
			// Redirects the charge for this teammate's attribute to this teammate, but only when
			// that attribute already has a charge target.
			if (fullAttackChargeTarget[(int)teammate.Attribute] != -1 && idx != fullAttackChargeTarget[(int)teammate.Attribute])
			{
				fullAttackChargeTarget[(int)teammate.Attribute] = idx;
			}
		}

		yield return 1;
		
		// The charge effects run to completion before the cut-in or the second stage starts.
		yield return StartCoroutine(_FullAttackCharge());

		if (idx != -1)
		{
			// With a cut-in, _AttackProcess2 starts from its completion callback using the plan
			// computed above.
			StartCoroutine(SkillCutInManager.GetInstance().StartSkillCutIn(idx, GameTools.CreateCallback(() =>
			{
				StartCoroutine(_AttackProcess2(numOfAttack, damageIndex));
			})));
		}
		else
		{
			StartCoroutine(_AttackProcess2(numOfAttack, damageIndex));
		}
	}
	
	/// <summary>
	/// Second stage. It plays the per-slot damage UI, records damage stats, shakes the camera and
	/// plans once more. Then it subtracts each hit from enemy HP and starts that hit's animation,
	/// staggering slots in time. Each animation's completion increments _attackCount and calls
	/// EndPlayerAttack.
	/// </summary>
	IEnumerator _AttackProcess2(int numOfAttack, List<List<DamageIndex>> damageIndex)
	{
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;

		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ChargeAttackDamage);
		
		for (int i = 0; i < attackDataDic.Count; i++)
		{
			AttackData attack = attackDataDic[i];
			if (attack.AttackAmount != AttackAmount.None)
			{
				TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
				float beforBonusRatio = attack.GetAttackRatio();
				
				BaseSingleton<Battle2DGui>.GetInstance().ShowCharAttackUi(i, teammate.Atk, attack.GetAttackDamageAfterCombo(), attack.attackAttribute, attack.attackType, attack.AttackAmount, true);
				
				// A Multitude attack records one damage entry per enemy that was alive when the
				// last plan was made; enemies already dead hold float.MinValue in enemyHpList.
				if (attack.AttackAmount == AttackAmount.Multitude)
				{
					foreach (BattleEnemy eEnemy in battleEnemyList.Values)
					{
						if (enemyHpList[eEnemy.PositionIndex] == float.MinValue)
							continue;
						BattleStatController.AddDamageRecord(teammate.TeamIndex, teammate.Atk, beforBonusRatio, attack.GetB(), attack.GetC(), attack.GetAttackRatioAfterCombo());
					}
				}
				else
				{
					BattleStatController.AddDamageRecord(teammate.TeamIndex, teammate.Atk, beforBonusRatio, attack.GetB(), attack.GetC(), attack.GetAttackRatioAfterCombo());
				}
				
				yield return 1;
			}
		}
		
		yield return 1;
		
		// Shake strength is 0.1 for a Heavy attack on spread targets and 0.05 otherwise; with no
		// hits there is no shake.
		if (numOfAttack > 0)
		{
			isAbleToChangeTarget = false;
			if(!_needFocus)
			{
				if (_attackStrength != PlayerAttackStrength.Heavy)
				{
					CameraTweenAnimation.GetInstance().AttackPhaseAnimation(GameTools.V2(0f, 0.05f));
				}
				else
				{
					CameraTweenAnimation.GetInstance().AttackPhaseAnimation(GameTools.V2(0f, 0.1f));
				}
			}
			else
			{
				CameraTweenAnimation.GetInstance().AttackPhaseAnimation(GameTools.V2(0f, 0.05f));
			}
		}
		else
		{
			CameraTweenAnimation.GetInstance().AttackPhaseAnimation(Vector2.zero);
		}
		
		if (numOfAttack > 0)
		{
			yield return new WaitForSeconds(AnimationTime.ChargeTime + AnimationTime.ChargeHoldTime + AnimationTime.ChargeEndTime);
		}
		
		float delayTime = AnimationTime.PlayerAttackStartTime;
		
		StartCoroutine(BaseSingleton<Battle2DGui>.GetInstance().HideBonus());
		
		// The plan applied below is computed again here, so it reflects enemy HP and attack data
		// at this moment.
		damageIndex = AttackOrder(out numOfAttack);
		
		damageIndex = AdjustAttackDamageDisplay(damageIndex);
		// Hits per enemy key, passed to each animation; the keys come from the enemy dictionary,
		// so every planned target has an entry.
		Dictionary<int, int> attackCount = new Dictionary<int, int>();
		foreach (int key in enemies.Keys)
		{
			attackCount[key] = 0;
		}
		
		for (int i = 0; i < damageIndex.Count; i++)
		{
			for (int j = 0; j < damageIndex[i].Count; j++)
			{
				DamageIndex damage = damageIndex[i][j];
				
				attackCount[damage.index]++;
			}
		}
		
		if (numOfAttack > 0)
		{
			int totalDamage = 0;
			for (int i = 0; i < damageIndex.Count; i++)
			{
				for (int j = 0; j < damageIndex[i].Count; j++)
				{
					DamageIndex damage = damageIndex[i][j];
					
					totalDamage += (int)damage.charDamage;
				}
			}
			
			// A total display damage of at least 1,000,000 may trigger the big-damage display, and
			// the short wait follows only if it was shown.
			if (totalDamage >= 1000000)
			{
				if (BaseSingleton<Battle2DGui>.GetInstance().ShowBigDamage(totalDamage))
				{
					yield return CoroutineReturnHelper.shortWait0075;
				}
			}
			
			for (int i = 0; i < damageIndex.Count; i++)
			{
				for (int j = 0; j < damageIndex[i].Count; j++)
				{
					DamageIndex damage = damageIndex[i][j];
					
					// HP drops immediately and is clamped to [0, MaxHp]; the animations then read
					// the already reduced HP.
					enemies[damage.index].Hp -= (int)damage.realDamage;
					enemies[damage.index].Hp = Mathf.Clamp(enemies[damage.index].Hp, 0, enemies[damage.index].MaxHp);
					
					// Index i of the plan is the team slot, because AttackOrder indexes its lists
					// by TeamIndex.
					TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
					Debug.Log("Attack: Teammate Index: " + i + ", Enemy Index: " + damage.index + ", Damage: " + damage.realDamage + ", Char Dmg: " + damage.charDamage);
					
					BattleStatController.AddFinalDamageRecord(teammate.TeamIndex, (float)(int)damage.realDamage/(float)teammate.Atk);
					
					DoPlayerAttackAnimation(attackCount[damage.index], teammate, enemies[damage.index], damage, (t, e, da) =>
											{ 
						_attackCount += 1;
						EndPlayerAttack();
						e.skill.OnEnemyHit();
					});
				}
				// Camera chase starts for the last quarter of slots: with 6 lists, (6 − 1) × 3/4 =
				// 3.75, so slots 4 and 5.
				if(i > ((float)damageIndex.Count - 1) * 3/4.0f)
				{
					CameraTweenAnimation.GetInstance().SetChase();
				}

				// Only slots with hits wait, and each wait grows by PlayerAttackTimeOffset, so
				// later attackers start progressively later.
				if (damageIndex[i].Count > 0)
				{
					yield return new WaitForSeconds(delayTime);
					delayTime += AnimationTime.PlayerAttackTimeOffset;
				}
			}

			Debug.Log("RecordDamage " + totalDamage + " " + AddressProtectedManager.GetInstance().GetData().ComboCount + " " + AddressProtectedManager.GetInstance().GetData().ComboChainCount + " " + AddressProtectedManager.GetInstance().GetData().MaxComboChainCount);
			BattleStatController.AddBattleTurnStat(totalDamage, AddressProtectedManager.GetInstance().GetData().ComboCount, AddressProtectedManager.GetInstance().GetData().ComboChainCount, AddressProtectedManager.GetInstance().GetData().MaxComboChainCount);
		}
		else
		{
			Debug.Log("RecordDamage " + AddressProtectedManager.GetInstance().GetData().ComboCount + " " + AddressProtectedManager.GetInstance().GetData().ComboChainCount + " " + AddressProtectedManager.GetInstance().GetData().MaxComboChainCount);
			BattleStatController.AddBattleTurnStat(0, AddressProtectedManager.GetInstance().GetData().ComboCount, AddressProtectedManager.GetInstance().GetData().ComboChainCount, AddressProtectedManager.GetInstance().GetData().MaxComboChainCount);
			// With no hits, no animation will call EndPlayerAttack, so it is called directly here.
			EndPlayerAttack();
		}
	}
	
	/// <summary>
	/// Called after each hit animation. It does nothing until _attackCount reaches _attackLength,
	/// then schedules FinishPlayerAttack and the HP-bar fade-in. With _attackLength 0 it schedules
	/// FinishPlayerAttack after the shorter no-attack delay. The counters are not reset here.
	/// </summary>
	public void EndPlayerAttack()
	{
		if (_attackLength > 0)
		{
			if (_attackCount < _attackLength)
			{
				return;
			}
			
			GameTools.DelayAction(this, () =>
			                      {
				StartCoroutine(BattleController.GetInstance().FinishPlayerAttack());
			}, AnimationTime.EndPlayerAttackDurationHaveAttack);
			
			GameTools.DelayAction(this, () => BaseSingleton<Battle2DGui>.GetInstance().FadeInHpBar(), AnimationTime.HpBarFadeInDelay);
		}
		else
		{
			GameTools.DelayAction(this, () =>
			                      {
				StartCoroutine(BattleController.GetInstance().FinishPlayerAttack());
			}, AnimationTime.EndPlayerAttackDuration);
		}
	}

	/// <summary>
	/// For each attribute index 0–4, picks the slot with the highest after-combo damage among
	/// Multitude attacks of that attribute, or -1 when there is none. Two Fire Multitude slots 1
	/// and 4 dealing 900 and 1200 give slot 4; equal damage keeps the earlier slot.
	/// </summary>
	void _GetMultitudeChargeTarget()
	{
		AttackData attack = null;
		
		for (int i = 0; i < fullAttackChargeTarget.Length; i++)
		{
			int count = 0;
			fullAttackChargeTarget[i] = -1;
			int maxAtk = -99999;
			for (int j = 0; j < attackDataDic.Count; j++)
			{
				attack = attackDataDic[j];
				if (attack.AttackAmount == AttackAmount.Multitude && attack.attackAttribute == (AttributeType) i)
				{
					count++;
					if (attack.GetAttackDamageAfterCombo() > maxAtk)
					{
						maxAtk = attack.GetAttackDamageAfterCombo();
						fullAttackChargeTarget[i] = j;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// For each other Multitude slot that shares an attribute with a charge target, shows a charge
	/// effect from its icon toward the target, pausing briefly between effects.
	/// </summary>
	IEnumerator _FullAttackCharge()
	{
		AttackData attack = null;
		int target = -1;
		for (int i = 0; i < attackDataDic.Count; i++)
		{
			attack = attackDataDic[i];
			if (attack.attackAttribute != AttributeType.None)
			{
				target = fullAttackChargeTarget [(int)attack.attackAttribute];
			}
			if (attack.AttackAmount == AttackAmount.Multitude && i != target && target != -1)
			{
				TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
				Vector3 start = BaseSingleton<Battle2DGui>.GetInstance().charIcon[i].transform.position;
				start.z = 0f;
				Vector3 end = BaseSingleton<Battle2DGui>.GetInstance().charIcon[target].transform.position;
				end.z = 0f;	
				BaseSingleton<Battle2DGui>.GetInstance().ShowMultitudeAttackCharge(teammate.Attribute, start, teammate.TeamIndex, target);
				yield return CoroutineReturnHelper.shortWait0020;
			}
		}
		yield return CoroutineReturnHelper.shortWait0050;
	}
	
	/// <summary>
	/// Chooses the active-skill user for a cut-in. Each distinct slot in _activeSkillDataList
	/// scores the sum, over its planned hits, of after-combo damage times a skill-type multiplier
	/// (2, 1.8, 1.5, 1.2, or 0 for other types). A slot qualifies only if one hit reaches 30% of a
	/// boss's max HP or twice a non-boss's max HP. The highest positive score wins; otherwise the
	/// result is -1.
	/// </summary>
	int _GetHighestScoreTeammate(List<List<DamageIndex>> damageIndex)
	{
		int highest = -1;
		float highestScore = -1;
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;
		Dictionary<int, float> damageDic = new Dictionary<int, float>();
		Dictionary<int, float> robDic = new Dictionary<int, float>();
		for (int i = 0; i < _activeSkillDataList.Count; i++)
		{
			float damage = 0;
			int idx = _activeSkillDataList[i].teamIndex;
			// Only the first entry for each team slot is scored; later entries for that slot are
			// skipped.
			if (damageDic.ContainsKey(idx))
				continue;
			
			// Each hit counts the slot's after-combo damage, not the planned per-enemy damage: a
			// Multitude Accel slot with 3 hits at 1000 scores 3 × 1500 = 4500.
			for (int j = 0; j < damageIndex[idx].Count; j++)
			{
				float singleDamage = 0;
				singleDamage = attackDataDic[idx].GetAttackDamageAfterCombo();
				
				switch (_activeSkillDataList[i].skillType)
				{
				case (int) SkillMagnitudeType.Gravity:
				case (int) SkillMagnitudeType.GeminigLust:
				case (int) SkillMagnitudeType.CursedArrow:
					singleDamage *= 2f;
					break;
				case (int) SkillMagnitudeType.Concuss:
				case (int) SkillMagnitudeType.ShadowPreY29:
					singleDamage *= 1.2f;
					break;
				case (int) SkillMagnitudeType.Accel:
				case (int) SkillMagnitudeType.Doom:
					singleDamage *= 1.5f;
					break;
				case (int) SkillMagnitudeType.CosmicSword:
					singleDamage *= 1.8f;
					break;
				default:
					singleDamage *= 0;
					break;
				}
				damage += singleDamage;
			}

			damageDic.Add(idx, damage);
		}

		int index = 0;
		foreach (KeyValuePair<int, float> kvp in damageDic)
		{
			int attackIndex = kvp.Key;
			for (int j = 0; j < damageIndex[attackIndex].Count; j++)
			{
				if (enemies[damageIndex[attackIndex][j].index].IsBoss)
				{
					// The thresholds use planned display damage (charDamage): a boss with MaxHp
					// 10000 needs a hit of 3000, and a non-boss with MaxHp 500 needs a hit of
					// 1000.
					if ((int)damageIndex[attackIndex][j].charDamage >= enemies[damageIndex[attackIndex][j].index].MaxHp * 0.3f)
					{
						robDic.Add(kvp.Key, kvp.Value);
						break;
					}
				}
				else
				{
					if ((int)damageIndex[attackIndex][j].charDamage >= enemies[damageIndex[attackIndex][j].index].MaxHp * 2f)
					{
						robDic.Add(kvp.Key, kvp.Value);
						break;
					}
				}
			}
			index++;
		}
		
		foreach (KeyValuePair<int, float> kvp in robDic)
		{
			if (kvp.Value > highestScore)
			{
				highestScore = kvp.Value;
				highest = kvp.Key;
			}
		}
		// A score of 0, as for skill types with multiplier 0, never wins.
		if (highestScore > 0)
			return highest;
		
		return -1;
	}

	/// <summary>
	/// Starts the death sequence for each enemy at 0 HP whose IsDead is still false, removing it
	/// from the preferred targets. One death sound plays per call: immediately on the last wave,
	/// slightly delayed otherwise. Returns whether any enemy was handled.
	/// </summary>
	public bool DestroyMonsterIfNeed()
	{
		bool isKilled = false;
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;

		foreach (BattleEnemy enemy in enemies.Values)
		{
			if (enemy.Hp <= 0 && !enemy.IsDead)
			{
				isKilled = true;
				if (targetPosList.Contains(enemy.PositionIndex))
				{
					targetPosList.Remove(enemy.PositionIndex);
				}
				BaseSingleton<Battle2DGui>.GetInstance().HideEnemyInformationPanel();
				BaseSingleton<EliminateSkillManager>.GetInstance().EnableSkills();
				enemy.StartDeadAnimation();
			}
		}
		if (isKilled)
		{
			if(BaseSingleton<BattleController>.GetInstance().IsLastWave())
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.BossDead);
			}
			else
			{
				GameTools.DelayAction(this, () => { BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.EnemyDead); }, CoroutineReturnHelper.shortWait0050);
			}
		}
		return isKilled;
	}
	
	/// <summary>
	/// True when every enemy reports IsDead, and also for an empty wave; an enemy at 0 HP with
	/// IsDead false still counts as alive.
	/// </summary>
	public bool IsAllDead()
	{
		foreach (BattleEnemy enemy in battleEnemyList.Values)
		{
			if (!enemy.IsDead)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks HP only, regardless of IsDead; an empty wave also returns true.
	/// </summary>
	public bool IsAllDying()
	{
		foreach (BattleEnemy enemy in battleEnemyList.Values)
		{
			if (enemy.Hp > 0)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// A null team is passed on as null, which makes each hit show its damage directly without a
	/// character animation.
	/// </summary>
	public void ActiveSkillAttack(List<DamageIndex> damageIndex, List<TeammateData> team, SimpleCallback callback = null)
	{
		ActiveSkillAttack(damageIndex.ToArray(), team == null ? null : team.ToArray(), callback);
	}
	
	/// <summary>
	/// The coroutine runs synchronously up to its first yield, or to its end if the tower is
	/// already fading or hidden. State is therefore set to ActiveSkillAttack after HP has already
	/// been reduced.
	/// </summary>
	public void ActiveSkillAttack(DamageIndex[] damageIndex, TeammateData[] team, SimpleCallback callback = null)
	{
		StartCoroutine(_ActiveSkillAttackCo(damageIndex, team, callback));
		BattleController.GetInstance().state = BattleState.ActiveSkillAttack;
	}
	
	/// <summary>
	/// Applies all active-skill hits to enemy HP at once, floored at 0, fades the tower if needed,
	/// then plays one animation per hit. team[i] animates damageIndex[i], so team needs at least as
	/// many entries as there are hits.
	/// </summary>
	private IEnumerator _ActiveSkillAttackCo(DamageIndex[] damageIndex, TeammateData[] team, SimpleCallback callback = null)
	{
		activeSkillAttackCallback = callback;
		// uiDamage values are computed against enemy HP before any of these hits is subtracted.
		damageIndex = AdjustAttackDamageDisplayToArray(damageIndex);
		
		Dictionary<int, BattleEnemy> enemyDic = battleEnemyList;

		for (int i = 0; i < damageIndex.Length; i++)
		{
			DamageIndex damage = damageIndex[i];
			
			enemyDic[damage.index].Hp -= (int)damage.realDamage;
			
			if (enemyDic[damage.index].Hp < 0)
			{
				enemyDic[damage.index].Hp = 0;
			}
		}
		
		if(FSTowerController.GetInstance().state != FSTower.TowerState.FadingOut
		   && FSTowerController.GetInstance().state != FSTower.TowerState.Hidden)
		{
			FSTowerController.GetInstance().state = FSTower.TowerState.FadingOut;
			yield return new WaitForSeconds(AnimationTime.TowerFadingTime);
		}

		// Each hit adds one to the expected total; every completion callback adds one to
		// _attackCount and checks whether the phase has ended.
		_attackLength += damageIndex.Length;
		
		System.Action<TeammateData, BattleEnemy, DamageIndex> actionCallback = (teammate, enemy, damage) =>
		{
			_attackCount += 1;
			EndActiveSkillAttackAnimation();
		};
		for (int i = 0; i < damageIndex.Length; i++)
		{
			DamageIndex damage = damageIndex[i];
			if (team != null && team.Length != 0)
			{
				CameraTweenAnimation.GetInstance().SetPunchStrength(0.8f);
				CameraTweenAnimation.GetInstance().PunchAnimation();
				DoPlayerActiveSkillAnimation(team[i], enemyDic[damage.index], damage.attribute, damage, actionCallback);
			}
			else
			{
				BaseSingleton<Battle2DGui>.GetInstance().ShowEnemyDamage(damage.index, (int)damage.charDamage, (int)damage.realDamage, damage.attribute, damage.attackType, damage.attackAmount);
				// Without a team there is no animation, so the completion is counted straight
				// away.
				actionCallback(null, enemyDic[damage.index], damage);
			}
		}
	}

	/// <summary>
	/// Ends the active-skill phase once all expected hits are done, or at once when nothing was
	/// expected.
	/// </summary>
	public void EndActiveSkillAttackAnimation()
	{
		if (_attackLength > 0)
		{
			if (_attackCount < _attackLength)
			{
				return;
			}
			
			StartCoroutine(EndActiveSkillAttack());
		}
		else
		{
			StartCoroutine(EndActiveSkillAttack());
		}
	}
	
	/// <summary>
	/// Shared finish for active skills: resets both counters and sends the stored callback once. It
	/// then waits, kills enemies at 0 HP and waits for reward objects to clear, and finally ends
	/// the wave or fades the tower back in.
	/// </summary>
	public IEnumerator EndActiveSkillAttack()
	{
		_attackLength = 0;
		_attackCount = 0;
		
		if (activeSkillAttackCallback != null)
		{
			activeSkillAttackCallback.SendCallback();
			activeSkillAttackCallback = null;
		}
		
		yield return CoroutineReturnHelper.shortWait0200;
		
		if (DestroyMonsterIfNeed())
		{
			yield return new WaitForSeconds(AnimationTime.EnemyDeadDelay);
		}
		
		while (BaseSingleton<Battle2DGui>.GetInstance().rewardObjectCount > 0)
		{
			yield return CoroutineReturnHelper.shortWait0005;
		}
		
		if (IsAllDead())
		{
			BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
			GameTools.DelayAction(this, () => BattleController.GetInstance().state = BattleState.ConversationEndWave, AnimationTime.NextWaveDelay);
		}
		else
		{
			FSTowerController.GetInstance().state = FSTower.TowerState.FadingIn;
		}
	}
	
	/// <summary>
	/// True when any fever slot 0–5 holds Single or Multitude.
	/// </summary>
	public bool IsThereAnyFeverSkillAttack()
	{
		bool result = false;
		
		for(int i=0; i<6; i++)
		{
			if(feverSkillAttackDataDic[i].AttackAmount != AttackAmount.None)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// The tower fades out, and the coroutine waits, only when a fever attack exists; either way
	/// the fever process runs and handles the empty case itself.
	/// </summary>
	public IEnumerator FeverSkillAttack()
	{
		if(IsThereAnyFeverSkillAttack())
		{
			FSTowerController.GetInstance().state = FSTower.TowerState.FadingOut;
			yield return new WaitForSeconds(AnimationTime.TowerFadingTime);
		}
		else
		{
			FSTowerController.GetInstance().state = FSTower.TowerState.Stand;
		}

		StartCoroutine (_FeverSkillAttackProccess());
	}

	/// <summary>
	/// Plans fever hits with SpecialSkillAttackOrder, applies each hit to enemy HP (floored at 0)
	/// and plays its effect; attribute None is shown as Nihility. With no hits it goes straight to
	/// EndFeverSkillAttack.
	/// </summary>
	IEnumerator _FeverSkillAttackProccess()
	{
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;
		int numOfAttack = 0;
		List<List<DamageIndex>> damageIndex = SpecialSkillAttackOrder(out numOfAttack, feverSkillAttackDataDic);
		damageIndex = AdjustAttackDamageDisplay(damageIndex);

		yield return 1;

		_attackLength += numOfAttack;

		yield return 1;
		float delayTime = AnimationTime.PlayerAttackStartTime;

		if (numOfAttack > 0)
		{
			int totalDamage = 0;
			for (int i = 0; i < damageIndex.Count; i++)
			{
				for (int j = 0; j < damageIndex[i].Count; j++)
				{
					DamageIndex damage = damageIndex[i][j];
					
					enemies[damage.index].Hp -= (int)damage.realDamage;
					
					if (enemies[damage.index].Hp < 0)
					{
						enemies[damage.index].Hp = 0;
					}
					Debug.Log("FeverSkill Attack: Teammate Index: " + i + ", Enemy Index: " + damage.index + ", Damage: " + damage.realDamage);
					totalDamage += (int)damage.charDamage;
					
					TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
					System.Action<TeammateData, BattleEnemy, DamageIndex> actionCallback = (t, e, damage2) =>
					{
						_attackCount += 1;
						EndFeverSkillAttackAnimation();
					};
					
					if (damage.attribute != AttributeType.None)
					{
						DoFeverAttackAnimation(teammate, damage.attribute, enemies[damage.index], damage, actionCallback);
					}
					else
					{
						DoFeverAttackAnimation(teammate, AttributeType.Nihility, enemies[damage.index], damage, actionCallback);
					}
				}
				
				if (damageIndex[i].Count > 0)
				{
					yield return new WaitForSeconds(delayTime);
					delayTime += AnimationTime.PlayerAttackTimeOffset;
				}
			}
		}
		else
		{
			StartCoroutine(EndFeverSkillAttack());
		}
	}
	
	/// <summary>
	/// Same completion gate as EndActiveSkillAttackAnimation, applied to fever hits.
	/// </summary>
	public void EndFeverSkillAttackAnimation()
	{
		if (_attackLength > 0)
		{
			if (_attackCount < _attackLength)
			{
				return;
			}
			
			StartCoroutine(EndFeverSkillAttack());
		}
		else
		{
			StartCoroutine(EndFeverSkillAttack());
		}
	}

	/// <summary>
	/// Resets the counters, sends the fever callback once and handles deaths and rewards. A cleared
	/// wave disables all six character multipliers and ends the wave; otherwise the battle returns
	/// to PlayerAttack.
	/// </summary>
	public IEnumerator EndFeverSkillAttack()
	{
		_attackLength = 0;
		_attackCount = 0;
		
		if (feverSkillAttackCallback != null)
		{
			feverSkillAttackCallback.SendCallback();
			feverSkillAttackCallback = null;
		}
		
		if (DestroyMonsterIfNeed())
		{
			yield return new WaitForSeconds(AnimationTime.EnemyDeadDelay);
		}
		
		while (BaseSingleton<Battle2DGui>.GetInstance().rewardObjectCount > 0)
		{
			yield return CoroutineReturnHelper.shortWait0005;
		}
		
		if (IsAllDead())
		{
			for (int i = 0; i < 6; i++)
			{
				Battle2DGui.GetInstance().DisableCharMultiplier(i);
			}
			
			BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
			GameTools.DelayAction(this, () => BattleController.GetInstance().state = BattleState.ConversationEndWave, AnimationTime.NextWaveDelay);
		}
		else
		{
			BattleController.GetInstance().state = BattleState.PlayerAttack;
		}
	}
	
	public void FollowUpAttack()
	{
		StartCoroutine (_FollowUpAttackProccess());
	}

	/// <summary>
	/// Follow-up attacks use the same plan-and-apply pattern as fever attacks, with a start delay
	/// only when there are hits.
	/// </summary>
	IEnumerator _FollowUpAttackProccess()
	{
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;
		int numOfAttack = 0;
		List<List<DamageIndex>> damageIndex = SpecialSkillAttackOrder(out numOfAttack, followUpAttackDataDic);
		damageIndex = AdjustAttackDamageDisplay(damageIndex);

		_attackLength += numOfAttack;

		if (numOfAttack > 0)
		{
			yield return new WaitForSeconds(AnimationTime.FollowUpAttackStartDelay);
		}
		float delayTime = AnimationTime.PlayerAttackStartTime;

		if (numOfAttack > 0)
		{
			int totalDamage = 0;
			for (int i = 0; i < damageIndex.Count; i++)
			{
				for (int j = 0; j < damageIndex[i].Count; j++)
				{
					DamageIndex damage = damageIndex[i][j];
					
					enemies[damage.index].Hp -= (int)damage.realDamage;
					
					if (enemies[damage.index].Hp < 0)
					{
						enemies[damage.index].Hp = 0;
					}
					Debug.Log("FollowUpAttack: Teammate Index: " + i + ", Enemy Index: " + damage.index + ", Element: " + (AttributeType) damage.attribute + ", Damage: " + damage.realDamage);
					totalDamage += (int)damage.charDamage;
					
					TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
					System.Action<TeammateData, BattleEnemy, DamageIndex> actionCallback = (t, e, damage2) =>
					{
						_attackCount += 1;
						EndFollowUpAttackAnimation();
					};
					
					if (damage.attribute != AttributeType.None)
					{
						DoFollowUpAttackAnimation(teammate, damage.attribute, enemies[damage.index], damage, actionCallback);
					}
					else
					{
						DoFollowUpAttackAnimation(teammate, AttributeType.Nihility, enemies[damage.index], damage, actionCallback);
					}
				}
				
				if (damageIndex[i].Count > 0)
				{
					yield return new WaitForSeconds(delayTime);
					delayTime += AnimationTime.PlayerAttackTimeOffset;
				}
			}
		}
		else
		{
			StartCoroutine(EndFollowUpAttack());
		}
	}

	/// <summary>
	/// Once all expected hits have finished, waits the post-attack duration before ending; with
	/// none expected it ends at once.
	/// </summary>
	public void EndFollowUpAttackAnimation()
	{
		if (_attackLength > 0)
		{
			if (_attackCount < _attackLength)
			{
				return;
			}
			
			GameTools.DelayAction(this, () =>
			                      {
				StartCoroutine(EndFollowUpAttack());
			}, AnimationTime.EndPlayerAttackDurationHaveAttack);
		}
		else
		{
			StartCoroutine(EndFollowUpAttack());
		}
	}
	
	/// <summary>
	/// After deaths and rewards settle, a cleared wave ends after BossDeadDelay on the last wave,
	/// or without delay otherwise; a surviving wave moves to CounterAttack.
	/// </summary>
	public IEnumerator EndFollowUpAttack()
	{
		float delay = 0;
		_attackLength = 0;
		_attackCount = 0;
		
		if (followUpAttackCallback != null)
		{
			followUpAttackCallback.SendCallback();
			followUpAttackCallback = null;
		}
		if (DestroyMonsterIfNeed())
		{
			yield return new WaitForSeconds(AnimationTime.EnemyDeadDelay);
		}
		
		while (BaseSingleton<Battle2DGui>.GetInstance().rewardObjectCount > 0)
		{
			yield return CoroutineReturnHelper.shortWait0005;
		}
		
		if (IsAllDead())
		{
			if(BaseSingleton<BattleController>.GetInstance().IsLastWave())
			{
				delay = AnimationTime.BossDeadDelay;
			}
			
			GameTools.DoAction(() =>
			                   {
				StartCoroutine(EndWaveCo());
			}, delay);
		}
		else
		{
			BattleController.GetInstance().state = BattleState.CounterAttack;
		}
	}
	
	/// <summary>
	/// Waits until no reward objects remain, ends the wave, then moves to the end-wave conversation
	/// after NextWaveDelay.
	/// </summary>
	private IEnumerator EndWaveCo()
	{
		while (BaseSingleton<Battle2DGui>.GetInstance().rewardObjectCount > 0)
		{
			yield return CoroutineReturnHelper.shortWait0005;
		}
		
		BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
		GameTools.DelayAction(this, () => BattleController.GetInstance().state = BattleState.ConversationEndWave, AnimationTime.NextWaveDelay);
	}
	
	/// <summary>
	/// Wraps the array as a single list so AdjustAttackDamageDisplay can set uiDamage, then unwraps
	/// it in the same order.
	/// </summary>
	public DamageIndex[] AdjustAttackDamageDisplayToArray(DamageIndex[] damageIndices)
	{
		List<List<DamageIndex>> damageIndicesList = new List<List<DamageIndex>>();
		damageIndicesList.Add(new List<DamageIndex>());
		
		for (int i = 0, max = damageIndices.Length; i < max; i++)
		{
			damageIndicesList[0].Add(damageIndices[i]);
		}

		damageIndicesList = AdjustAttackDamageDisplay(damageIndicesList);
		
		return damageIndicesList[0].ToArray();
	}

	/// <summary>
	/// Sets each hit's uiDamage to the HP-bar fraction left after that hit. The enemy's total
	/// incoming damage, capped at current HP, is split evenly across its hits. E.g. HP 600 of 1000
	/// taking hits of 300 and 500: the total 800 is capped to 600, 300 each, giving 0.3 then 0.0.
	/// Hits are taken in list order across slots, and enemies without hits are left alone.
	/// </summary>
	public List<List<DamageIndex>> AdjustAttackDamageDisplay(List<List<DamageIndex>> damageIndices)
	{
		int totalDamage = 0;
		float eachDamage = 0;
		int attackCount = 1;
		BattleEnemy enemy;
		List<DamageIndex> enemyList;
		Dictionary<int, BattleEnemy> enemies = battleEnemyList;
		List<int> keyList = enemies.KeyToList();

		for (int i = 0, max = keyList.Count; i < max; i++)
		{
			totalDamage = 0;
			attackCount = 1;
			enemy = enemies[keyList[i]];
			enemyList = _GetAdjustAttackDamageEnemyList(damageIndices, keyList[i]);

			enemyList.ForEach((d, index) =>
			{
				totalDamage += (int)d.realDamage;
			});

			if(totalDamage > enemy.Hp)
			{
				totalDamage = enemy.Hp;
			}
			
			eachDamage = totalDamage/(float)enemyList.Count;

			enemyList.ForEach((d, index) =>
			{
				d.uiDamage = (enemy.Hp - eachDamage * attackCount++)/(float)enemy.MaxHp;
			});
		}

		return damageIndices;
	}
	
	/// <summary>
	/// Collects, in slot order and then hit order, every planned hit aimed at the given enemy key.
	/// </summary>
	List<DamageIndex> _GetAdjustAttackDamageEnemyList(List<List<DamageIndex>> damageIndices, int id)
	{
		List<DamageIndex> result = new List<DamageIndex>();
		
		for(int i=0, max=damageIndices.Count; i<max; i++)
		{
			damageIndices[i].ForEach(d =>
			{
				if (d.index == id)
					result.Add(d);
			});
		}
		
		return result;
	}
	
	/// <summary>
	/// Applies the pending heal. If the team is dead, the pending amount is dropped and its display
	/// faded. Otherwise one extra expected hit is registered and DoRestorHp applies the heal.
	/// </summary>
	public void RestoreHpProcess()
	{
		if(BaseSingleton<TeamController>.GetInstance().IsDead())
		{
			if(_restoreHp != 0)
			{
				_restoreHp = 0;
				BaseSingleton<Battle2DGui>.GetInstance().FadeOutPlayerHealAlpha();
			}
			return;
		}
		
		if(_restoreHp != 0)
		{
			_attackLength += 1;
			StartCoroutine(DoRestorHp());
		}
	}

	/// <summary>
	/// Plans normal attacks against projected HP. Multitude attackers go first, then Single ones,
	/// each group in slot order. Multitude hits every enemy alive at the start, while each Single
	/// attacker picks a target through SearchEnemyTarget against HP already reduced by earlier
	/// plans. Returns one list per slot (index = TeamIndex) and the hit count.
	/// </summary>
	public List<List<DamageIndex>> AttackOrder(out int numOfAttack)
	{
		// Values above 100 are shifted down by 1000, e.g. 1003 → 3, to match
		// GetEnemyFromPositionPoint.
		List<int> targetPosition = targetPosList.Select(t => t > 100 ? t - 1000 : t).ToList();
		numOfAttack = 0;
		
		List<TeammateData> attackTeammateDataList = new List<TeammateData>();
		List<TeammateData> attackSingleTeammateDic = new List<TeammateData>();
		foreach (KeyValuePair<int, AttackData> kvp in attackDataDic)
		{
			if (kvp.Value.AttackAmount == AttackAmount.Multitude)
			{
				attackTeammateDataList.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
			else if (kvp.Value.AttackAmount == AttackAmount.Single)
			{
				attackSingleTeammateDic.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
		}
		
		attackTeammateDataList.AddRange(attackSingleTeammateDic);
		attackSingleTeammateDic = null;
		
		var enemies = battleEnemyList;
		enemyHpList = new Dictionary<int, float>();
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			float hp = eEnemy.Hp;
			// float.MinValue marks enemies already at 0 HP, and later checks test for that exact
			// value, so enemies driven below 0 by planning are still hit by Multitude attacks.
			enemyHpList.Add(eEnemy.PositionIndex, (hp <= 0) ? (float.MinValue) : (hp));
		}
		
		var damageIndex = new List<List<DamageIndex>> ();
		for (int i = 0; i < attackDataDic.Count; i++)
		{
			damageIndex.Add(new List<DamageIndex>());
		}
		
		// Planning is skipped when every enemy has IsDead set, which leaves all lists empty and
		// numOfAttack at 0.
		if(!IsAllDead())
		{
			TeammateData teammate;
			AttackData attack;
			int damage;
			Dictionary<int, int> targetTable = new Dictionary<int, int>();
			for (int i = 0; i < attackTeammateDataList.Count; i++)
			{
				teammate = attackTeammateDataList[i];
				attack = attackDataDic[teammate.TeamIndex];
				
				if (attack.AttackAmount == AttackAmount.Multitude)
				{
					foreach (BattleEnemy eEnemy in enemies.Values)
					{
						if (enemyHpList[eEnemy.PositionIndex] == float.MinValue)
							continue;

						damage = attack.GetFinalAttackDamage(teammate, enemies[eEnemy.PositionIndex]);
						enemyHpList[eEnemy.PositionIndex] -= damage;

						damageIndex[teammate.TeamIndex].Add(new DamageIndex(eEnemy.PositionIndex, attack.GetAttackDamageAfterCombo(), damage, (int)attack.attackAttribute, attack.AttackAmount));
						numOfAttack++;
						
						if(damage > (int)GlobalStatus.highestDamage)
						{
							GlobalStatus.highestDamage = damage;
						}
						
						if(damage < (int)GlobalStatus.lowestDamage)
						{
							GlobalStatus.lowestDamage = damage;
						}
					}
				}
				else
				{
					// Targets are fixed in this first pass so that later attackers see reduced
					// projected HP; the DamageIndex itself is built in the second pass.
					int target = SearchEnemyTarget(attackDataDic, teammate, enemies, enemyHpList, targetPosition, out damage);
					
					// Keyed by the attacker's position i in the combined list, which the second
					// pass walks in the same order.
					targetTable.Add(i, target);
					enemyHpList[target] -= damage;
					
					numOfAttack++;
				}
			}
			
			if (numOfAttack > 0)
			{
				for (int i = 0; i < attackTeammateDataList.Count; i++)
				{
					teammate = attackTeammateDataList[i];
					attack = attackDataDic[teammate.TeamIndex];
					
					if (attack.AttackAmount == AttackAmount.Single)
					{
						// Damage for the recorded entry is computed again against the chosen
						// enemy.
						damage = attack.GetFinalAttackDamage(teammate, enemies[targetTable[i]]);
						
						damageIndex[teammate.TeamIndex].Add(new DamageIndex(targetTable[i], attack.GetAttackDamageAfterCombo(), damage, (int)attack.attackAttribute, attack.AttackAmount));
						
						if(damage > (int)GlobalStatus.highestDamage)
						{
							GlobalStatus.highestDamage = damage;
						}
						
						if(damage < (int)GlobalStatus.lowestDamage)
						{
							GlobalStatus.lowestDamage = damage;
						}
					}
				}
			}
		}
		
		return damageIndex;
	}
	
	/// <summary>
	/// Same planning as AttackOrder for the fever and follow-up dictionaries, but the damage does
	/// not depend on the teammate. Multitude hits are kept only when their damage is above 0, while
	/// a Single attacker always counts as a hit. Display damage comes from GetAttackDamage at the
	/// enemy's current HP fraction, rounded up.
	/// </summary>
	public List<List<DamageIndex>> SpecialSkillAttackOrder(out int numOfAttack, Dictionary<int, AttackData> specialAttackDataDic)
	{
		List<int> targetPosition = targetPosList.Select(t => t > 100 ? t - 1000 : t).ToList();
		numOfAttack = 0;
		
		List<TeammateData> attackTeammateDataList = new List<TeammateData>();
		List<TeammateData> attackSingleTeammateDic = new List<TeammateData>();
		foreach (KeyValuePair<int, AttackData> kvp in specialAttackDataDic)
		{
			if (kvp.Value.AttackAmount == AttackAmount.Multitude)
			{
				attackTeammateDataList.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
			else if (kvp.Value.AttackAmount == AttackAmount.Single)
			{
				attackSingleTeammateDic.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
		}
		
		attackTeammateDataList.AddRange(attackSingleTeammateDic);
		attackSingleTeammateDic = null;
		
		var enemies = battleEnemyList;
		enemyHpList = new Dictionary<int, float>();
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			float hp = eEnemy.Hp;
			enemyHpList.Add(eEnemy.PositionIndex, (hp <= 0) ? (float.MinValue) : (hp));
		}
		
		var damageIndex = new List<List<DamageIndex>> ();
		for (int i = 0; i < specialAttackDataDic.Count; i++)
		{
			damageIndex.Add(new List<DamageIndex>());
		}
		
		if(!IsAllDead())
		{
			TeammateData teammate;
			AttackData attack;
			int damage;
			Dictionary<int, int> targetTable = new Dictionary<int, int>();
			for (int i = 0; i < attackTeammateDataList.Count; i++)
			{
				teammate = attackTeammateDataList[i];
				attack = specialAttackDataDic[teammate.TeamIndex];
				
				if (attack.AttackAmount == AttackAmount.Multitude)
				{
					foreach (BattleEnemy eEnemy in enemies.Values)
					{
						if (enemyHpList[eEnemy.PositionIndex] == float.MinValue)
							continue;
						
						damage = attack.GetFinalAttackDamageSpecialAttack(enemies[eEnemy.PositionIndex]);
						if (damage > 0)
						{
							enemyHpList[eEnemy.PositionIndex] -= damage;
							
							damageIndex[teammate.TeamIndex].Add(new DamageIndex(eEnemy.PositionIndex, GameMaths.RoundUp(attack.GetAttackDamage(((float)eEnemy.Hp/(float)eEnemy.MaxHp))), damage, (int)attack.attackAttribute, attack.AttackAmount, attack.attackType));
							numOfAttack++;
						}
					}
				}
				else
				{
					int target = SearchEnemyTargetWithoutCombo(specialAttackDataDic, teammate, enemies, enemyHpList, targetPosition, out damage);
					
					targetTable.Add(i, target);
					enemyHpList[target] -= damage;
					
					numOfAttack++;
				}
			}
			
			if (numOfAttack > 0)
			{
				for (int i = 0; i < attackTeammateDataList.Count; i++)
				{
					teammate = attackTeammateDataList[i];
					attack = specialAttackDataDic[teammate.TeamIndex];
					
					if (attack.AttackAmount == AttackAmount.Single)
					{
						damage = attack.GetFinalAttackDamageSpecialAttack(enemies[targetTable[i]]);
						
						damageIndex[teammate.TeamIndex].Add(new DamageIndex(targetTable[i], GameMaths.RoundUp(attack.GetAttackDamage(((float)enemies[targetTable[i]].Hp/(float)enemies[targetTable[i]].MaxHp))), damage, (int)attack.attackAttribute, attack.AttackAmount, attack.attackType));
					}
				}
			}
		}
		return damageIndex;
	}
	
    /// <summary>
    /// Plans one teammate's active-skill hits from activeSkillAttackDataDic, which must hold that
    /// teammate's slot. Gravity attacks display the computed damage itself; other types display
    /// GetAttackDamage rounded up.
    /// </summary>
    public List<DamageIndex> ActiveSkillAttackOrder(TeammateData teammate)
	{
		List<int> targetPosition = targetPosList.Select(t => t > 100 ? t - 1000 : t).ToList();
		
		List<TeammateData> attackTeammateDataList = new List<TeammateData>();
		List<TeammateData> attackSingleTeammateDic = new List<TeammateData>();
		foreach (KeyValuePair<int, AttackData> kvp in activeSkillAttackDataDic)
		{
			if (kvp.Value.AttackAmount == AttackAmount.Multitude)
			{
				attackTeammateDataList.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
			else if (kvp.Value.AttackAmount == AttackAmount.Single)
			{
				attackSingleTeammateDic.Add(BaseSingleton<TeamController>.GetInstance().GetTeammate(kvp.Key));
			}
		}
		
		attackTeammateDataList.AddRange(attackSingleTeammateDic);
		attackSingleTeammateDic = null;
		
		var enemies = battleEnemyList;
		enemyHpList = new Dictionary<int, float>();
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			float hp = eEnemy.Hp;
			enemyHpList.Add(eEnemy.PositionIndex, (hp <= 0) ? (float.MinValue) : (hp));
		}
		
		var damageIndex = new List<DamageIndex> ();
		AttackData attack = activeSkillAttackDataDic[teammate.TeamIndex];
		int damage;
		
		if (attack.AttackAmount == AttackAmount.Multitude)
		{
			foreach (BattleEnemy eEnemy in enemies.Values)
			{
				if (enemyHpList[eEnemy.PositionIndex] == float.MinValue)
					continue;
				
				damage = attack.GetFinalAttackDamageSpecialAttack(enemies[eEnemy.PositionIndex]);
				enemyHpList[eEnemy.PositionIndex] -= damage;
				
				if (attack.attackType == AttackType.Gravity)
				{
					damageIndex.Add(new DamageIndex(eEnemy.PositionIndex, damage, damage, (int)attack.attackAttribute));
				}
				else
				{
					damageIndex.Add(new DamageIndex(eEnemy.PositionIndex, GameMaths.RoundUp(attack.GetAttackDamage()), damage, (int)attack.attackAttribute));
				}
			}
		}
		else
		{
			int target = SearchEnemyTargetWithoutCombo(activeSkillAttackDataDic, teammate, enemies, enemyHpList, targetPosition, out damage);
			
			enemyHpList[target] -= damage;
			
			if (attack.attackType == AttackType.Gravity)
			{
				damageIndex.Add(new DamageIndex(target, damage, damage, (int)attack.attackAttribute));
			}
			else
			{
				damageIndex.Add(new DamageIndex(target, GameMaths.RoundUp(attack.GetAttackDamage()), damage, (int)attack.attackAttribute));
			}
		}
		
		List<int> targetList = new List<int>();
		for (int i = 0; i < damageIndex.Count; i++)
		{
			if (!targetList.Contains(damageIndex[i].index))
			{
				targetList.Add(damageIndex[i].index);
			}
		}
		
		return damageIndex;
	}

	/// <summary>
	/// Chooses a Single target and its damage. Each enemy scores -2 if it was at 0 HP before
	/// planning, -1 if earlier planned hits already drop it to 0 or below, and otherwise this
	/// attack's damage. The first preferred position with projected HP above 0 wins; failing that,
	/// the highest score. A negative score is replaced by freshly computed damage.
	/// </summary>
	int SearchEnemyTarget(Dictionary<int, AttackData> dataDic, TeammateData teammate, Dictionary<int, BattleEnemy> enemies, Dictionary<int, float> eHp, List<int> targetList, out int damage)
	{
		AttackData attack = dataDic[teammate.TeamIndex];
		Dictionary<int, int> dict = new Dictionary<int, int>();
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			// E.g. projected HP {0: MinValue, 1: −50, 2: 300} gives scores {0: −2, 1: −1, 2:
			// damage to enemy 2}.
			if (eHp[eEnemy.PositionIndex] <= 0)
			{
				dict.Add(eEnemy.PositionIndex, eHp[eEnemy.PositionIndex] == float.MinValue ? -2 : -1);
			}
			else
			{
				int dmg = attack.GetFinalAttackDamage(teammate, eEnemy);
				dict.Add(eEnemy.PositionIndex, dmg);
			}
		}
		
		int targetIndex = -1;

		if (targetList.Count > 0)
		{
			for (int i = 0; i < targetList.Count; i++)
			{
				BattleEnemy target = GetEnemyFromPositionPoint(enemies, targetList[i]);
				if (eHp[target.PositionIndex] > 0)
				{
					targetIndex = GetIndexFromEnemyList(enemies, target);
					break;
				}
			}

			if (targetIndex == -1)
			{
				targetIndex = GetGreaterIndexInDict(dict);
			}
		}
		else
		{
			targetIndex = GetGreaterIndexInDict(dict);
		}

		if (dict.ContainsKey(targetIndex))
		{
			damage = dict[targetIndex];
			
			if (damage < 0)
			{
				damage = attack.GetFinalAttackDamage(teammate, enemies[targetIndex]);
			}
		}
		else
		{
			damage = attack.GetFinalAttackDamage(teammate, enemies[targetIndex]);
		}
		
		return targetIndex;
	}
	
	/// <summary>
	/// Same choice as SearchEnemyTarget, with damage from GetFinalAttackDamageSpecialAttack, for
	/// fever, follow-up and active-skill attacks.
	/// </summary>
	int SearchEnemyTargetWithoutCombo(Dictionary<int, AttackData> dataDic, TeammateData teammate, Dictionary<int, BattleEnemy> enemies, Dictionary<int, float> eHp, List<int> targetList, out int damage)
	{
		AttackData attack = dataDic[teammate.TeamIndex];
		Dictionary<int, int> dict = new Dictionary<int, int>();
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			if (eHp[eEnemy.PositionIndex] <= 0)
			{
				dict.Add(eEnemy.PositionIndex, eHp[eEnemy.PositionIndex] == float.MinValue ? -2 : -1);
			}
			else
			{
				int dmg = attack.GetFinalAttackDamageSpecialAttack(eEnemy);
				dict.Add(eEnemy.PositionIndex, dmg);
			}
		}
		
		int targetIndex = -1;
		
		if (targetList.Count > 0)
		{
			for (int i = 0; i < targetList.Count; i++)
			{
				BattleEnemy target = GetEnemyFromPositionPoint(enemies, targetList[i]);
				if (eHp[target.PositionIndex] > 0)
				{
					targetIndex = GetIndexFromEnemyList(enemies, target);
					break;
				}
			}
			
			if (targetIndex == -1)
			{
				targetIndex = GetGreaterIndexInDict(dict);
			}
		}
		else
		{
			targetIndex = GetGreaterIndexInDict(dict);
		}
		
		if (dict.ContainsKey(targetIndex))
		{
			damage = dict[targetIndex];
			
			if (damage < 0)
			{
				damage = attack.GetFinalAttackDamageSpecialAttack(enemies[targetIndex]);
			}
		}
		else
		{
			damage = attack.GetFinalAttackDamageSpecialAttack(enemies[targetIndex]);
		}
		
		return targetIndex;
	}

	/// <summary>
	/// Normalises each enemy's position the way targetPosList is normalised (values above 100 minus
	/// 1000) and returns the first match, or null.
	/// </summary>
	public BattleEnemy GetEnemyFromPositionPoint(Dictionary<int, BattleEnemy> enemies, int pos)
	{
		int targetPos;
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			targetPos = eEnemy.PositionIndex;
			
			if (targetPos > 100)
			{
				targetPos -= 1000;
			}
			
			if (targetPos == pos)
			{
				return eEnemy;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the PositionIndex of the same enemy instance, or -1 when it is not in the
	/// dictionary.
	/// </summary>
	public int GetIndexFromEnemyList (Dictionary<int, BattleEnemy> enemies, BattleEnemy e)
	{
		foreach (BattleEnemy eEnemy in enemies.Values)
		{
			if (eEnemy == e)
			{
				return eEnemy.PositionIndex;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the key with the highest non-negative score, keeping the first key on ties. If every
	/// score is negative, returns the first enemy alive before planning (score -1), so an
	/// overkilled enemy is still targeted; returns -1 only when every score is -2.
	/// </summary>
	int GetGreaterIndexInDict(Dictionary<int, int> dict)
	{
		int greaterIndex = -1;
		int max = -1;
		
		foreach (KeyValuePair<int, int> kvp in dict)
		{
			if (kvp.Value > max)
			{
				max = kvp.Value;
				greaterIndex = kvp.Key;
			}
		}

		if (greaterIndex >= 0)
			return greaterIndex;

		foreach (KeyValuePair<int, int> kvp in dict)
		{
			if (kvp.Value != -2)
			{
				greaterIndex = kvp.Key;
				break;
			}
		}
		
		return greaterIndex;
	}

	/// <summary>
	/// Applies a counter attack. Damage is scaled by the attribute power factor against the enemy
	/// and rounded up, e.g. 100 × 1.5 = 150, and HP is floored at 0. The attack animation then
	/// runs, followed by CounterAttackAnimationEnd.
	/// </summary>
	public void CounterAttackAnimation(BattleEnemy enemy, AttributeType attackElement, int damage)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { StartCoroutine(CounterAttackAnimationEnd()); });

		int realDamage = GameMaths.RoundUp(damage * (float)GameUtils.PowerFactor(attackElement, enemy.Attribute));
		
		enemy.Hp -= realDamage;
		if (enemy.Hp < 0)
		{
			enemy.Hp = 0;
		}
		BaseSingleton<Battle2DGui>.GetInstance().StartCharAttackAnimation(1, 6, attackElement, enemy.PositionIndex, enemy.Hp, enemy.MaxHp, damage, realDamage, (float)enemy.Hp/(float)enemy.MaxHp, AttackAmount.Single, AttackType.Normal, callback);
	}
	
	/// <summary>
	/// Finishes the counter: wait, handle deaths and rewards, then end the wave or move to
	/// EndRound.
	/// </summary>
	public IEnumerator CounterAttackAnimationEnd()
	{
		yield return new WaitForSeconds(AnimationTime.EndPlayerAttackDurationHaveAttack);
		
		if (DestroyMonsterIfNeed())
		{
			yield return new WaitForSeconds(AnimationTime.EnemyDeadDelay);
		}

		while (BaseSingleton<Battle2DGui>.GetInstance().rewardObjectCount > 0)
		{
			yield return CoroutineReturnHelper.shortWait0005;
		}

		if (IsAllDead())
		{
			BaseSingleton<BattleEnemyController>.GetInstance().EndWave();
			GameTools.DelayAction(this, () => BattleController.GetInstance().state = BattleState.ConversationEndWave, AnimationTime.NextWaveDelay);
		}
		else
		{
			BattleController.GetInstance().state = BattleState.EndRound;
		}
	}
	
	/// <summary>
	/// Forwards one planned hit to the GUI animation; endCallback runs through
	/// DoPlayerAttackAnimationEnd when the animation completes. This overload uses the teammate's
	/// own attribute, the next one an explicit attribute.
	/// </summary>
	public void DoPlayerAttackAnimation(int numOfAttack, TeammateData teammate, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoPlayerAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().StartCharAttackAnimation(numOfAttack, teammate.TeamIndex, teammate.Attribute, enemy.PositionIndex, enemy.Hp, enemy.MaxHp, (int)damage.charDamage, (int)damage.realDamage, damage.uiDamage, damage.attackAmount, damage.attackType, callback);
	}
	
	public void DoPlayerAttackAnimation(int numOfAttack, TeammateData teammate, BattleEnemy enemy, AttributeType attribute, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoPlayerAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().StartCharAttackAnimation(numOfAttack, teammate.TeamIndex, attribute, enemy.PositionIndex, enemy.Hp, enemy.MaxHp, (int)damage.charDamage, (int)damage.realDamage, damage.uiDamage, damage.attackAmount, damage.attackType, callback);
	}
	
	/// <summary>
	/// Active-skill variant using the character active-skill animation; the overload below takes an
	/// explicit attribute.
	/// </summary>
	public void DoPlayerActiveSkillAnimation(TeammateData teammate, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoPlayerAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().StartCharActiveSkillAnimation(teammate.TeamIndex, teammate.Attribute, enemy.PositionIndex, enemy.Hp, enemy.MaxHp, (int)damage.charDamage, (int)damage.realDamage, damage.uiDamage, damage.attackAmount, damage.attackType, callback);
	}
	
	public void DoPlayerActiveSkillAnimation(TeammateData teammate, BattleEnemy enemy, AttributeType attribute, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoPlayerAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().StartCharActiveSkillAnimation(teammate.TeamIndex, attribute, enemy.PositionIndex, enemy.Hp, enemy.MaxHp, (int)damage.charDamage, (int)damage.realDamage, damage.uiDamage, damage.attackAmount, damage.attackType, callback);
	}

	public void DoPlayerAttackAnimationEnd(TeammateData teammate, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> callback = null)
	{
		if (callback != null)
		{
			callback(teammate, enemy, damage);
		}
	}

	/// <summary>
	/// Packs the hit into an AttackEffectInfo tagged as a fever skill attack and hands it to the
	/// special-skill effect.
	/// </summary>
	public void DoFeverAttackAnimation(TeammateData teammate, AttributeType element, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoFeverSkillAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().ShowSpecialSkillEffect(new AttackEffectInfo()
		                                                                {
			charIdx = teammate.TeamIndex,
			attribute = element,
			monsterIdx = enemy.PositionIndex,
			monsterHp = enemy.Hp,
			monsterMaxHp = enemy.MaxHp,
			charDamage = damage.charDamage,
			realDamage = damage.realDamage,
			uiDamage = damage.uiDamage,
			attackAmount = damage.attackAmount,
			attackType = damage.attackType,
			specialAttackType = SpecialAttackType.FeverSkillAttack
		}, callback);
	}
	
	public void DoFeverSkillAttackAnimationEnd(TeammateData teammate, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> callback = null)
	{
		if (callback != null)
		{
			callback(teammate, enemy, damage);
		}
	}
	
	/// <summary>
	/// Follow-up hits reuse the special-skill effect and are tagged with the same SpecialAttackType
	/// as fever attacks.
	/// </summary>
	public void DoFollowUpAttackAnimation(TeammateData teammate, AttributeType element, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> endCallback = null)
	{
		SimpleCallback callback = GameTools.CreateCallback(() => { DoFollowUpSkillAttackAnimationEnd(teammate, enemy, damage, endCallback); });
		BaseSingleton<Battle2DGui>.GetInstance().ShowSpecialSkillEffect(new AttackEffectInfo()
		                                                                {
			charIdx = teammate.TeamIndex,
			attribute = element,
			monsterIdx = enemy.PositionIndex,
			monsterHp = enemy.Hp,
			monsterMaxHp = enemy.MaxHp,
			charDamage = damage.charDamage,
			realDamage = damage.realDamage,
			uiDamage = damage.uiDamage,
			attackAmount = damage.attackAmount,
			attackType = damage.attackType,
			specialAttackType = SpecialAttackType.FeverSkillAttack
		}, callback);
	}
	
	public void DoFollowUpSkillAttackAnimationEnd(TeammateData teammate, BattleEnemy enemy, DamageIndex damage, System.Action<TeammateData, BattleEnemy, DamageIndex> callback = null)
	{
		if (callback != null)
		{
			callback(teammate, enemy, damage);
		}
	}
#endregion

	/// <summary>
	/// Marked Serializable; ResetActiveSkillDataList rebuilds lists of this type with
	/// ObjectSerializer.
	/// </summary>
	[Serializable]
	public class ActiveSkillData
	{
		public int teamIndex;
		/// <summary>
		/// Holds a SkillMagnitudeType value as an int; _GetHighestScoreTeammate compares it against
		/// casts of that enum.
		/// </summary>
		public int skillType;
	}
}
