/*
 * Wraps a Monster definition with one owned copy's progress: experience, active skill level,
 * ability points and flags. Level is derived from exp through growth-curve formulas. hp, attack
 * and recover are derived from level and AP, then cached in fields until resetAttribute clears
 * them. Skill values combine the monster's skill tables with the card's skill level to build
 * localized descriptions. Several properties read player state from YPData.userData (helper card,
 * teams, owned cards), and SaveData and LoadData move card fields to Restore and back from the
 * user data caches. monster must be set before exp, because the exp setter clamps against the
 * monster's maximum level.
 */
using System.Collections.Generic;
using MH;
using UnityEngine;

[System.Serializable]
public class Card
{
	/// <summary>
	/// Set only by the JSON constructor; the other constructors, getCopy and LoadData leave it at
	/// 0.
	/// </summary>
	public int created;

	public const int CARD_MAX_LEVEL = 99;

	public Monster _monster;
	private MIntParam _cardId;
	private MIntParam _exp = new MIntParam(0);
	private MIntParam _level = new MIntParam(0);
	/// <summary>
	/// -1 means not computed yet; hp, attack and recover fill these on first read, and
	/// resetAttribute sets them back to -1.
	/// </summary>
	private MIntParam _hp = -1;
	private MIntParam _atk = -1;
	private MIntParam _rec = -1;
	private MIntParam _hpAP = new MIntParam(0);
	private MIntParam _atkAP = new MIntParam(0);
	private MIntParam _recAP = new MIntParam(0);
	private MIntParam _unassignAP = new MIntParam(0);
	private MIntParam _usedTime = new MIntParam(0);
	private bool _isHelperCard;
	private bool _isDiamondDraw;
	private bool _isFavor;
	private bool _isTop;
	private bool _isUsing = false;

	/// <summary>
	/// Pair that caches readyForEvolution: once the first flag is true, the second is returned
	/// without recounting materials.
	/// </summary>
	private bool _issetReadyForEvolution = false;
	private bool _readyForEvolution = false;

	private MIntParam _activeSkillLevel = -1;
	private MIntParam _activeSkillExp = -1;	

	/// <summary>
	/// -1 marks the ratio and merge exp caches as empty; resetAttribute clears _ratio but not
	/// _mergeExp.
	/// </summary>
	private float _ratio = -1;
	private int _mergeExp = -1;

	/// <summary>
	/// For Formal Card.
	/// </summary>
	public Card (Monster m)
	{
		// Monster is assigned first so the exp setter below can clamp against its maxLevel.
		monster = m;
		cardId = 0;
		exp = 0;

		activeSkillLevel = 1;
		hpAP = 0;
		atkAP = 0;
		recAP = 0;
		unassignAP = 0;
		isDiamondDraw = false;
	}

	public Card ()
	{
		// No monster is set here, so maxLevel is 1, LevelToExp returns 0 and the exp clamp caps
		// exp at 0 until a monster is assigned and exp is set again.
		cardId = 0;
		exp = 0;
		activeSkillLevel = 1;
		hpAP = 0;
		atkAP = 0;
		recAP = 0;
		unassignAP = 0;
		isDiamondDraw = false;
	}


	public Card (JSONData.Card c)
	{
		// Monster is looked up before exp is assigned so the clamp uses its curve; isDiamondDraw
		// is true only when the JSON flag equals 1.
		monster = MonsterDB.GetMonsterDataDic (c.monsterId);
		cardId = c.cardId;
		exp = c.exp;
		activeSkillLevel = c.skillLevel;
		activeSkillExp = c.skillExp;
		created = c.created;
		hpAP = c.hpAP;
		atkAP = c.atkAP;
		recAP = c.recAP;
		unassignAP = c.unassignAP;
		isDiamondDraw = c.isDiamondDraw == 1;
	}

	//--------------------------------------------------------------------------------------------------------卡片的牌组 Start

	#region Monster Related

	public Monster monster {
		get {
			return _monster;
		}
		set { 
			_monster = value;
		}
	}

	public int cardId {
		get {
			return _cardId;
		}
		set {
			_cardId = value;
		}
	}

	public string name {
		get {
			return LM.Text ("MonsterName_" + monster.id, TranslationTable.MCSV);
		}
	}

	public int exp {
		get {
			return _exp;
		}
		set {
			// Clamps to the exp needed for maxLevel; for example, a Linear monster with expType 1
			// and maxLevel 99 caps at 10000. Values below the cap pass through unchanged,
			// negatives included. Changing exp does not clear the cached hp, attack, recover,
			// ratio or mergeExp.
			int max = LevelToExp (maxLevel);
			_exp.Value = value > max ? max : value;
		}
	}

	public int level {
		get {
			// Derived from exp on every read and never stored; ExpToLevel caps it at maxLevel.
			var level = ExpToLevel (exp); 
			return level;
		}
	}

	public int maxLevel {
		get {
			if (monster != null) {
				return monster.maxLevel;
			}
			
			return 1;
		}
	}

	public int hp {
		get {
			if (_hp <= -1 && monster != null) {
				// Computed once while the cache holds -1 and a monster exists: baseHP raised by 5%
				// per AP level, floored. Example: baseHP 1000 with apHpLevel 2 gives 1100. Without
				// a monster, -1 is returned.
				_hp.Value = Mathf.FloorToInt (Mathf.CeilToInt ((float)baseHP) * (1 + apHpLevel * 0.05f));
			}
			
			return _hp;
		}
	}

	public int attack {
		get {
			if (_atk <= -1 && monster != null) {
				// Same cached formula as hp, using baseAttack and apAttackLevel.
				_atk.Value = Mathf.FloorToInt (Mathf.CeilToInt ((float)baseAttack) * (1 + apAttackLevel * 0.05f));
			}
			
			return _atk;
		}
	}

	public int recover {
		get {
			if (_rec <= -1 && monster != null) {
				// Same cached formula as hp, using baseRecover and apRecoverLevel.
				_rec.Value = Mathf.FloorToInt (Mathf.CeilToInt ((float)baseRecover) * (1 + apRecoverLevel * 0.05f));
			}
			
			return _rec;
		}
	}

	public int hpAP {
		get {
			return _hpAP; 
		}
		set {
			_hpAP.Value = value;
		}
	}
	
	public int atkAP {
		get {
			return _atkAP; 
		}
		set {
			_atkAP.Value = value;
		}
	}

	public int recAP {
		get {
			return _recAP; 
		}
		set {
			_recAP.Value = value;
		}
	}
	
	
	public int apHpLevel {
		get {
			// Every 5 AP is one level, capped per ability. Example: hpAP 12 gives 2; with maxAP 50
			// the cap is 5, so hpAP 40 gives 5, not 8.
			int tempInt =  Mathf.FloorToInt (hpAP / 5.0f);
			return tempInt <= maxApLevelLimitPerAbility ? tempInt : this.maxApLevelLimitPerAbility;
		}
	}
	
	public int apAttackLevel {
		get {
			int tempInt = Mathf.FloorToInt (atkAP / 5.0f);
			return tempInt <= maxApLevelLimitPerAbility ? tempInt : this.maxApLevelLimitPerAbility;
		}
	}
	
	public int apRecoverLevel {
		get {
			int tempInt = Mathf.FloorToInt (recAP / 5.0f);
			return tempInt <= maxApLevelLimitPerAbility ? tempInt : this.maxApLevelLimitPerAbility;
		}
	}
	
	public int maxApLevelLimitPerAbility {
		get {
			// Half the total AP level limit, rounded down: a limit of 10 allows 5 per ability, a
			// limit of 7 allows 3.
			return Mathf.FloorToInt (maxApLevelLimit / 2.0f);
		}
	}

	public int maxApLevelLimit {
		get {
			// Every 5 of the monster's maxAP is one level, so maxAP 50 gives 10; this reads
			// monster without a null check.
			return Mathf.FloorToInt (monster.maxAP / 5.0f);
		}
	}

	public int totalApLevel {
		get {
			return apHpLevel + apAttackLevel + apRecoverLevel;
		}
	}

	public int unassignAP {
		get {
			return _unassignAP;
		}
		set {
			_unassignAP.Value = value;
		}
	}

	public AttributeType attribute {
		get {
			if (monster != null) {
				return monster.attribute;
			}
			return AttributeType.None;
		}

	}

	public RacialType race {
		// Unlike attribute, race and rare read monster without a null check.
		get {
			return monster.racialType;
		}
	}

	public RareType rare {
		get {
			return monster.rareType;
		}
	}

	public bool isDiamondDraw {
		get {
			 return _isDiamondDraw;
		}
		set{
			 _isDiamondDraw = value;
		}

	}

	public int sellCoin {
		get {
			int result = 0;
			if (monster != null) {
				// Grows linearly with level: base 100 and increment 10 at level 20 give 300; 0
				// without a monster.
				result = (monster.baseSellCoin + monster.incSellCoin * level);
			}

			return result;
		}
	}

	public int monsterId {
		get {
			if (monster == null) {
				return 0;
			}
			
			return monster.id;
		}
	}

	public int evolCoin {
		get {
			return GameMaths.EvolCoin(monster);
		}
	}

	public bool isDisplay {
		get {
			return monster.isDisplay;
		}
	}

	#endregion


	#region Leader Skill

	public CardLeaderSkill leaderSkill {
		get {
			return monster.leaderSkill;
		}
	}

	#endregion


		//--------------------------------------------------------卡片技能相关 Start
		

	#region Active Skill
	
	public List<CardActiveSkill> activeSkillList {
		get {
			return monster.activeSkillList;
		}
	}

	/// <summary>
	/// Picks the factor row for the monster's strength type and returns row[0] plus row[1] for each
	/// skill level above 1, with the level capped by activeSkillMaxLevel. Example: row {2, 0.5} at
	/// skill level 5 gives 4. Returns 0 when the table has no row for that type.
	/// </summary>
	public float GetTotalFactor (int id)
	{
		float tempF = 0.0f;

		AntiCheatTools.ProtectedTypes.floatProtected[][] factorArray = activeSkillList [id].factor;
		int i = (int)activeSkillStrengthlType;
		if (factorArray.Length > i) {
			int level = 0;
			int levelCap = activeSkillMaxLevel (id);
			if (activeSkillLevel > levelCap) {
				level = levelCap;
			} else {
				level = activeSkillLevel;
			}

			tempF = (float)factorArray [i] [0] + (level - 1) * (float)factorArray [i] [1];
		}
		return tempF;
	}

	public AntiCheatTools.ProtectedTypes.floatProtected[][] GetParams (int id)
	{
		// An empty param table yields an empty array; otherwise row 0 is treated as a header and
		// left out of the result.
		AntiCheatTools.ProtectedTypes.floatProtected[][] newParam = new AntiCheatTools.ProtectedTypes.floatProtected[0][];
		if (activeSkillList [id].param.Length > 0) {
			var strengthTypeBit = (int)(float)activeSkillList [id].param [0] [0];	// Modify values based off the 0th (zero-th) element bitmask.

			CardActiveSkill skill = activeSkillList [id];


			// With a nonzero mask, each later row that holds a single value, and whose
			// SkillValueFlags value (in declaration order) is fully set in the mask, gets
			// GetTotalFactor added. For example, a row {10} with factor 4 becomes {14}. Other rows
			// are passed by reference, not copied.
			if (strengthTypeBit > 0) {
				newParam = new AntiCheatTools.ProtectedTypes.floatProtected[activeSkillList [id].param.Length - 1][];	// Copy the param array leaving the first element off.

				var bitValues = (SkillValueFlags[])System.Enum.GetValues (typeof(SkillValueFlags));
				for (int i=0; i<skill.param.Length-1; i++) {
					if ((strengthTypeBit & (int)bitValues [i]) == (int)bitValues [i] && skill.param [i+1].Length == 1) {
						newParam [i] = new AntiCheatTools.ProtectedTypes.floatProtected[1];
						newParam [i] [0] = (AntiCheatTools.ProtectedTypes.floatProtected)((float)skill.param [i+1] [0] + GetTotalFactor (id));
					} else {
						newParam [i] = new AntiCheatTools.ProtectedTypes.floatProtected[skill.param [i+1].Length];	// Set size to match old param.
						newParam [i] = skill.param [i+1];	// No modification
					}
				}
			} else {
				newParam = new AntiCheatTools.ProtectedTypes.floatProtected[activeSkillList [id].param.Length - 1][];	// Copy the param array leaving the first element off.

				for (int i = 0; i < skill.param.Length - 1; i++) {
					newParam [i] = skill.param [i+1];	// No modification
				}
			}
		} 

		return newParam;
	}

	public string ActiveSkillDescription (int id)
	{
		var param = GetParams (id);
		float[] safeParam = new float[11];	// Will never have more than 10 values inserted, so set to 11 in order to add in last 'special' case. (described below)

		string result = LM.Text ("ActiveSkillDescription_" + activeSkillList [id].skillId, TranslationTable.MCSV);

		// Only single-value rows fill a slot, as absolute values; multi-value rows leave their
		// slot at 0. The format string can reference {0} to {10}.
		for (int i = 0; i < param.Length; i++) {
			if (param [i].Length == 1) {
				safeParam [i] = Mathf.Abs ((float)param [i] [0]);
			}
		}

		// Category 15 uses an extra computed value as the last format argument.
		if (activeSkillList [id].category == 15) {
			// Example: slot 1 = 2 and slot 2 = 3 give 20.
			safeParam [10] = safeParam [1] + 6 * safeParam [2];
		}

		return string.Format (result, safeParam [0], safeParam [1], safeParam [2], safeParam [3], safeParam [4], safeParam [5], safeParam [6], safeParam [7], safeParam [8], safeParam [9], safeParam [10]);
	}
		
	#endregion


	#region EliminateSkill
	
	//消除技能
	public CardEliminateSkill eliminateSkill {
		get {
			return monster.eliminateSkill;
		}
	}
	
	#endregion

	

	//--------------------------------------------------------卡片技能相关 End

	

	#region Skill Methods
	
	public int activeSkillLevel {
		get {
			return _activeSkillLevel;
		}
		set {
			_activeSkillLevel = value;
			
		}
	}

	public int currentSkillLevel { get { return activeSkillLevel; } set { activeSkillLevel = value; } }

	// for battle
	public int activeSkillExp {
		get {
			return _activeSkillExp;
		}
		set {
			_activeSkillExp = value;
		}
	}

	public int activeSkillCount {
		get {
			// The smaller of the cooldown list and the skill list, so a skill without a cooldown
			// entry is not counted.
			if(_monster.CP.Count < activeSkillList.Count)
			{
				return _monster.CP.Count;
			}
			
			return activeSkillList.Count;
		}
	}
			
	public int activeSkillMaxLevel (int index) { //開放到幾技
		// Skills present in both CP and activeSkillList cap at the monster's activeSkillCap; any
		// other index caps at 1.
		return monster.CP.Count - 1 >= index && activeSkillList.Count - 1 >= index ? monster.activeSkillCap : 1;
	}
	
	public int activeSkillCoolDown (int index) {
		// The CP entry for valid indices and 0 otherwise, which activeSkillCoolDownString shows as
		// a dash.
		return monster.CP.Count - 1 >= index && activeSkillList.Count - 1 >= index ? (int)monster.CP [index] : 0;
	}
	
	public string activeSkillCoolDownString (int index) {
		int tempInt = activeSkillCoolDown (index);
		if (tempInt <= 0) {
			return "-";
		}	
		return tempInt.ToString ();
	}
	
	public ActiveSkillStrengthType activeSkillStrengthlType {
		get {
			return monster.activeSkillStrengthType;
		}
	}

	public int usedTime {
		get {
			return _usedTime;
		}
		set {
			_usedTime = value;
		}
	}

	#endregion

	
	
	#region  Other Methods
	
	public void resetAttribute () {
		// Forces hp, attack, recover and ratio to recompute on their next read, which is needed
		// after exp, AP or monster changes; mergeExp stays cached.
		_hp = -1;
		_atk = -1;
		_rec = -1;
		_ratio = -1;
	}

	#endregion
	
	#region Attribute Methods

	public int teamSize {
		get {
			return monster.teamSize;
		}
		set {
			// Writes through to the Monster object, so every card sharing that instance sees the
			// change.
			monster.teamSize = value;
		}
	}

	public bool isHelperCard
	{
		get {
			// Read live from YPData.userData on each access, by comparing this cardId with the
			// helper card id.
			return cardId == YPData.userData.helperCardId ? true : false;
		}
	}
	
	public bool isUsing
	{
		get {
			bool isIn = false;
			// True if any team dictionary holds this cardId as a value; the loop does not stop at
			// the first match.
			for (int i=0; i<YPData.userData.teamList.Count; i++) {
				if (YPData.userData.teamList [i].ContainsValue(cardId)) {
					isIn = true;
				}
			}

			return isIn;
		}
	}

	public bool isFavor {
		get {
			return _isFavor;
		}

		set {
			_isFavor = value;
		}
	}

	public bool availableForEvolve {
		get {
			return monster.evolveMonsterId == 0 ? false : true;
		}
	}

	public bool readyForEvolution {
		get {
			// These early returns for cards that cannot evolve or are below maxLevel do not touch
			// the cache, so those cases are rechecked on every read.
			if  (!availableForEvolve) {
				return false;
			}

			if (_issetReadyForEvolution) {
				return _readyForEvolution;
			}

			if (maxLevel > level) {
				return false;
			}

			Dictionary<int, int> evolveMatList = new Dictionary<int, int>();	// Key: Monster ID, Value: Reagents Necessary
			foreach (var mat in monster.evolutionRule) {					// Enum through list and count up occurrences to see what will occur.
				if (evolveMatList.ContainsKey(mat)) {
					evolveMatList[mat]++;
				} else {
					evolveMatList.Add(mat, 1);
				}
			}
			// The evolution rule doesn't contain the monster itself, but it is still required for evolving.
			if (evolveMatList.ContainsKey(this.monsterId)) {
				evolveMatList[this.monsterId]++;
			} else {
				evolveMatList.Add(this.monsterId, 1);
			}

			bool status = true;
			foreach (KeyValuePair<int, int> requirement in evolveMatList) {	// Is there enough?
				// Check amount of material available.
				int matCount = 0;
				// The whole owned collection is scanned for each requirement, so this card counts
				// toward its own entry if it is in cardDic. Example: rule [101, 101, 102] for
				// monster 50 needs two cards of 101, one of 102 and one of 50.
				foreach (KeyValuePair<int,Card> materialCard in YPData.userData.cardDic) {
					if (materialCard.Value.monsterId == requirement.Key) {
						matCount++;
					}
				}

				if (matCount < requirement.Value) {
					// Not enough material.
					status = false;
					break;
				}
			}

			// Both true and false results are cached, and only LoadData changes them afterward, so
			// later changes to cardDic do not alter the result.
			_issetReadyForEvolution = status;
			_readyForEvolution = status;

			return _readyForEvolution;
		}
	}

	public bool isLvMax {
		get {
			bool isMax = false;
			// Only cards with no evolution target count as maxed; an evolvable card at maxLevel
			// returns false.
			if (!availableForEvolve && level == maxLevel) {
				isMax = true;
			}
			
			return isMax;
		}
	}

	public bool isApLvMax {
		get {
			// Checks for exact equality with the total limit: with maxAP 50 the limit is 10, so AP
			// levels 5, 5 and 0 give true.
			if (totalApLevel == maxApLevelLimit) {
				return true;
			}
			return false;
		}
	}

	public bool isTop {
		get {
			return _isTop;
		}
		
		set {
			_isTop = value;
		}
	}

	public float dataRatio {
		get {
			// Level 1 maps to 0 and maxLevel maps to 1, so level 50 of 99 gives 49/98 = 0.5. A
			// maxLevel of 1 returns 0, which avoids dividing by zero.
			if (maxLevel == 1) {
				return 0;
			}
			
			return (float)(level - 1) / (float)(maxLevel -1);
		}
	}

	public float ratio {
		get {
			// Cached after the first read until resetAttribute; -1 means empty.
			if (_ratio != -1) {
				return _ratio;
			}
			
			RacialType tempR = race;
			_ratio = dataRatio;
			return _ratio;
		}
	}

	//修改死亡时经验数值
	public int mergeExp {
		get {
			if (_mergeExp != -1) {
				return _mergeExp;
			}
			
			// Example: baseMergeExp 100 and incMergeExp 20 at level 6 give 200. Cached on first
			// read and not cleared by resetAttribute.
			_mergeExp = monster.baseMergeExp + monster.incMergeExp * (level - 1);
			return _mergeExp;
		}
	}

	public int baseHP {
		get {
			// Interpolates between the monster's min and max HP by ratio: min 100 and max 1100 at
			// ratio 0.5 give 600.
			return Mathf.FloorToInt (monster.minHP + (monster.maxHP - monster.minHP) * ratio);
		}
	}

	public int baseAttack {
		get {
			// Same interpolation as baseHP, applied to attack; baseRecover does the same for
			// recover.
			return Mathf.FloorToInt (monster.minAttack + (monster.maxAttack - monster.minAttack) * ratio);
		}
	}

	public int baseRecover {
		get {
			return Mathf.FloorToInt (monster.minRecover + (monster.maxRecover - monster.minRecover) * ratio);
		}
	}

	public int ExpToLevel (int exp)
	{
		return ExpToLevel (this, exp);
	}
	
    
    /// <summary>
    /// Inverts the curve used by LevelToExp, with 98 steps from level 1 to 99 and expType*10000 as
    /// the exp at the top. Linear example: expType 1 and exp 5000 give floor(5000*98/10000)+1 = 50.
    /// Early and Late apply exponent 1.8 and its inverse. An unknown growth type gives 0. A null
    /// card leaves the result uncapped; otherwise it is capped at that card's maxLevel. The curve
    /// always comes from this card's monster.
    /// </summary>
    public int ExpToLevel (Card card, int exp){

		if (monster != null)
		{
		
			int result = 0;
			double baseExpTypeInt = 10000.0 * monster.expType;
			double sum = 0.0;
			double level = 0.0;
			double numberOfLevelUps = 98.0;
			
			switch (monster.growthType) {
				case GrowthType.Early:
					sum = exp * System.Math.Pow (numberOfLevelUps, 1.8);
					level = System.Math.Floor (System.Math.Pow (sum / baseExpTypeInt, 1.0 / 1.8)) + 1;
					break;
				case GrowthType.Linear:
					sum = exp * numberOfLevelUps;
					level = System.Math.Floor (sum / baseExpTypeInt) + 1;
					break;
				case GrowthType.Late:
					sum = exp * System.Math.Pow (numberOfLevelUps, 1.0 / 1.8);
					level = System.Math.Floor (System.Math.Pow (sum / baseExpTypeInt, 1.8)) + 1;
					break;
				default:
				break;
			}
			result = (int)level;
			if (card == null) {
				return result;
			}
			return result > card.maxLevel ? card.maxLevel : result;
		}
		
		return 0;
	}
    
    public int LevelToExp (int level) {
		if (monster != null) {
			return LevelToExp (monster.expType, level);
		}
		return 0;
	}

	/// <summary>
	/// Exp needed to reach a level: the ceiling of monster.expType*10000 scaled by (level-1)/98 on
	/// the growth curve. Linear example: expType 1 at level 51 gives ceil(5102.04) = 5103, and
	/// level 1 gives 0. It reads monster.expType and monster.growthType, so monster must be set.
	/// Unknown growth types return 0.
	/// </summary>
	public int LevelToExp (int expType, int level) {
		int result = 0;
		double numberOfLevelUps = 98.0;
		double expRequired = 0.0;
		switch (monster.growthType) {
			case GrowthType.Early:
				expRequired = System.Math.Ceiling (monster.expType * 10000.0 * System.Math.Pow ((level-1) / numberOfLevelUps, 1.8));
				break;
			case GrowthType.Linear:
				expRequired = System.Math.Ceiling (monster.expType * 10000.0 * (level-1) / numberOfLevelUps);
				break;
			case GrowthType.Late:
				expRequired = System.Math.Ceiling (monster.expType * 10000.0 * System.Math.Pow ((level-1) / numberOfLevelUps, 1.0 / 1.8));
				break;
			default:
				break;
		}

		result = (int)expRequired;
		return result;
	}

	//現在增多的經驗值 
	public int nextLvExpSumUp {
		get {
			if(level != maxLevel){
				// Exp span of the current level; 0 at maxLevel.
				return LevelToExp (level + 1) - LevelToExp (level);
			}
			return 0;
		}
	}


	//之後1級需要的經驗值 
	public int nextLvExp {
		get {
			// Exp still missing to reach the next level.
			return LevelToExp (level + 1) - exp;
		}
	}
	
	public float nextLvExpPercent {
		get {
			// Progress through the current level, from 0 to 1. Example: Linear expType 1 at level
			// 50 spans 5000 to 5103, so exp 5051 gives about 0.495.
			float temp = (float)(exp - LevelToExp (level)) / (float)(LevelToExp (level + 1) - LevelToExp (level));
			return temp;
		}
	}
	

	/// <summary>
	/// 增加/減少指定經驗值，並返回新 JSONCard.
	/// </summary>
	/// <returns>The card with exp offset.</returns>
	/// <param name="expDiff">Exp diff.</param>
	public Card CreateCardWithExpOffset (int expDiff) {
		// The clone's exp setter clamps the sum to the maximum level's exp.
		Card newCard = Clone ();
		newCard.exp += expDiff;
		return newCard;
	}

	/// <summary>
	/// 增加/减少指定经验值，并返回新 JSONCard.
	/// </summary>
	/// <returns>The card with exp.</returns>
	/// <param name="newExp">New exp.</param>
	public Card CreateCardByNewExp (int newExp) {
		Card newCard = Clone ();
		newCard.exp = newExp;
		return newCard;
	}

	/// <summary>
	/// 增加/减少指定等级，并返回新 JSONCard.
	/// </summary>
	/// <returns>The card with level.</returns>
	/// <param name="newLevel">New level.</param>
	public Card CreateCardByLevel (int newLevel) {
		Card newCard = Clone ();
		// Sets exp to the threshold of newLevel, so the clone starts exactly at that level,
		// clamped to maxLevel.
		newCard.exp = newCard.LevelToExp(newLevel);
		return newCard;
	}

	#endregion
	
	/// <summary>
	/// 克隆自己.
	/// </summary>
	public Card Clone () {
		// Shallow copy: fields holding references, such as monster, refer to the same objects in
		// both cards.
		return (Card)MemberwiseClone ();
	}

	/// <summary>
	/// Return a copy of card to avoid access original card, you can also set the value after copy.
	/// </summary>
	/// <returns>The copy.</returns>
	public Card getCopy ()
	{
		// Builds a fresh Monster from the id instead of sharing the original's, then copies
		// progress fields. unassignAP, created, isDiamondDraw and the evolution cache keep their
		// defaults.
		Card card = new Card (Monster.CreateWithId (monsterId));
		card = card.CreateCardByNewExp (exp);
		card.cardId = cardId;
		card.activeSkillLevel = activeSkillLevel;
		card.activeSkillExp = activeSkillExp;
		card.isFavor = isFavor;
		card.isTop = isTop;
		card.atkAP = atkAP;
		card.hpAP = hpAP;
		card.recAP = recAP;
		return card;
	}

	#region 需要存储本地的数据
	
	public void SaveData (string type, string key, int idx)
	{
		// Writes nothing when monster is null. Each field goes to Restore under key plus a fixed
		// suffix, and the slot index is stored alongside. Only the evolution cache flag is
		// written, not its result.
		if (monster != null) {
			Restore rs = Restore.GetInstance ();
			rs.AddData (type, key + "de#", idx, true);
			rs.AddData (type, key + "oa#", monster.id, true);
			rs.AddData (type, key + "ob#", cardId, true);
			rs.AddData (type, key + "bk#", exp, true);
			rs.AddData (type, key + "oc#", isFavor, true);
			rs.AddData (type, key + "od#", isTop, true);

			rs.AddData (type, key + "oe#", _issetReadyForEvolution, true);

			rs.AddData (type, key + "of#", activeSkillLevel, true);
			rs.AddData (type, key + "og#", activeSkillExp, true);

			rs.AddData (type, key + "oh#", atkAP, true);
			rs.AddData (type, key + "oi#", hpAP, true);
			rs.AddData (type, key + "oj#", recAP, true);
		}
	}
	
	public void LoadData (string type, string key, int idx)
	{
		int _idx = 0;
		// The Parse2 type reads the card caches through an index mapping; any other type reads the
		// team caches at idx directly. monster is set before exp so the clamp uses it. int.Parse
		// and bool.Parse throw on malformed text.
		if (type == "Parse2") {
			_idx = YPData.userData.GetIdxFromCardCache (idx);
			monster = Monster.CreateWithId (int.Parse (YPData.userData.monsterCardCache [_idx]));
			cardId = int.Parse (YPData.userData.cardIdCardCache [_idx]);
			exp = int.Parse (YPData.userData.expCardCache [_idx]);
			isFavor = bool.Parse (YPData.userData.isFavorCardCache [_idx]);
			isTop = bool.Parse (YPData.userData.isTopCardCache [_idx]);

			_issetReadyForEvolution = bool.Parse(YPData.userData.issetReadyForEvolutionCardCache[_idx]);
			// The cached result is restored as equal to the saved flag.
			_readyForEvolution = _issetReadyForEvolution;

			activeSkillLevel = int.Parse (YPData.userData.activeSkillLevelCardCache [_idx]);
			activeSkillExp = int.Parse (YPData.userData.activeSkillExpCardCache [_idx]);

			atkAP = int.Parse (YPData.userData.atkAPCardCache [_idx]);
			hpAP = int.Parse (YPData.userData.hpAPCardCache [_idx]);
			recAP = int.Parse (YPData.userData.recAPCardCache [_idx]);
			
		} else {
			_idx = idx;
			monster = Monster.CreateWithId (int.Parse (YPData.userData.monsterTeamCache [_idx]));
			cardId = int.Parse (YPData.userData.cardIdTeamCache [_idx]);
			exp = int.Parse (YPData.userData.expTeamCache [_idx]);
			isFavor = bool.Parse (YPData.userData.isFavorTeamCache [_idx]);
			isTop = bool.Parse (YPData.userData.isTopTeamCache [_idx]);

			_issetReadyForEvolution = bool.Parse(YPData.userData.issetReadyForEvolutionTeamCache[_idx]);
			_readyForEvolution = _issetReadyForEvolution;

			// The team branch does not restore activeSkillExp.
			activeSkillLevel = int.Parse (YPData.userData.activeSkillLevelTeamCache [_idx]);

			atkAP = int.Parse (YPData.userData.atkAPTeamCache [_idx]);
			hpAP = int.Parse (YPData.userData.hpAPTeamCache [_idx]);
			recAP = int.Parse (YPData.userData.recAPTeamCache [_idx]);
		}
	}


	#endregion

	//--------------------------------------------------------卡片的牌组 End
}
