/*
 * Holds one monster's fixed data: stat ranges, star and the rarity derived from it, skills,
 * evolution and sale values, and several id lists. Most integers sit in MIntParam wrappers, and
 * the public int properties convert to and from them. rarity and its two sound properties map star
 * through the same thresholds. CreateWithId fetches an instance from MonsterDB, and SaveData
 * writes every field through the Restore singleton under keys built from a caller's prefix, so the
 * skill members and lists must be set first.
 */
using System.Collections.Generic;
using MH;

[System.Serializable]
public class Monster
{
    /// <summary>
    /// In this pattern the setter replaces the whole wrapper with a new MIntParam, and the getter
    /// returns it as int through an implicit conversion.
    /// </summary>
    private MIntParam _id = new MIntParam(0);
	public int id {
		get {
			return _id;
		}
		set {
            _id = new MIntParam(value);
		}
	}

    /// <summary>
    /// Kept as a plain string, not wrapped like the numeric fields.
    /// </summary>
    private string _name;
	public string name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}

    private MIntParam _series = new MIntParam(0);
	public int series {
		get {
			return _series;
		}
		set {
			_series = new MIntParam(value);
		}
	}

    private MIntParam _star = new MIntParam(0);
	public int star {
		get {
			return _star;
		}
		set {
			_star = new MIntParam(value);
		}
	}
    /// <summary>
    /// 魔王等級遊戲內顯示
    /// </summary>
	public RARITY_LEVEL rarity
    {
        get
        {
            // Star 2 or less is common, 3 rare, 4 heroic, 5 epic, and 6 or 7 legendary. Anything
            // above 7 falls through to common, so star 8 returns COMMON. The two sound properties
            // below use the same thresholds and must be kept in step with this one.
            if (_star <= (int)2)
            {
                return RARITY_LEVEL.COMMON;
            }
            else if (_star <= (int)3)
            {
                return RARITY_LEVEL.RARE;
            }
            else if (_star <= (int)4)
            {
                return RARITY_LEVEL.HEROIC;
            }
            else if (_star <= (int)5)
            {
                return RARITY_LEVEL.EPIC;
            }
            else if (_star <= (int)7)
            {
                return RARITY_LEVEL.LEGENDARY;
            }
            return RARITY_LEVEL.COMMON;
        }
    }
    /// <summary>
    /// 魔王等級遊戲內音效
    /// </summary>
    public SFXUI rarityWordSoundID
    {
        get
        {
            // Same thresholds as rarity: star 6 gives rarity_legendary, and star 8 drops back to
            // rarity_common.
            if (_star <= (int)2)
            {
                return SFXUI.rarity_common;
            }
            else if (_star <= (int)3)
            {
                return SFXUI.rarity_rare;
            }
            else if (_star <= (int)4)
            {
                return SFXUI.rarity_heroic;
            }
            else if (_star <= (int)5)
            {
                return SFXUI.rarity_epic;
            }
            else if (_star <= (int)7)
            {
                return SFXUI.rarity_legendary;
            }

            return SFXUI.rarity_common;
        }
    }
    /// <summary>
    /// 魔王等級遊戲內音效
    /// </summary>
    public SFXUI rarityEffectSoundID
    {
        get
        {
            // Same mapping as rarityWordSoundID, but returns the _final variants.
            if(_star <= (int)2)
            {
                return SFXUI.rarity_common_final;
            }
            else if (_star <= (int)3)
            {
                return SFXUI.rarity_rare_final;
            }
            else if(_star <= (int)4)
            {
                return SFXUI.rarity_heroic_final;
            }
            else if(_star <= (int)5)
            {
                return SFXUI.rarity_epic_final;
            }
            else if(_star <= (int)7)
            {
                return SFXUI.rarity_legendary_final;
            }

            return SFXUI.rarity_common_final;
        }
    }

    /// <summary>
    /// These enums are plain fields, unwrapped, and SaveData passes them as enum values.
    /// </summary>
    public RacialType racialType;
    public RareType rareType;

    public AttributeType attribute;

    private MIntParam _maxLevel = new MIntParam(0);
	public int maxLevel {
		get {
			return _maxLevel;
		}
		set {
			_maxLevel = new MIntParam(value);
		}
	}

    private MIntParam _maxExp = new MIntParam(0);
	public int maxExp {
		get {
			return _maxExp;
		}
		set {
			_maxExp = new MIntParam(value);
		}
	}

    /// <summary>
    /// Nothing here checks that a min value stays at or below its max; each bound is stored
    /// independently.
    /// </summary>
    private MIntParam _minHP = new MIntParam(0);
    public int minHP
    {
        get
        {
            return _minHP;
        }
        set
        {
            _minHP = new MIntParam(value);
        }

    }

    private MIntParam _maxHP = new MIntParam(0);
    public int maxHP
    {
        get
        {
            return _maxHP;
        }
        set
        {
            _maxHP = new MIntParam(value);
        }
    }

    private MIntParam _maxAP = new MIntParam(0);
    public int maxAP
    {
        get
        {
            return _maxAP;
        }
        set
        {
            _maxAP = new MIntParam(value);
        }
    }

    private MIntParam _minAttack = new MIntParam(0);
    public int minAttack
    {
        get
        {
            return _minAttack;
        }
        set
        {
            _minAttack = new MIntParam(value);
        }
    }

    private MIntParam _maxAttack = new MIntParam(0);
    public int maxAttack
    {
        get
        {
            return _maxAttack;
        }
        set
        {
            _maxAttack = new MIntParam(value);
        }
    }

    private MIntParam _minRecover = new MIntParam(0);
    public int minRecover
    {
        get
        {
            return _minRecover;
        }
        set
        {
            _minRecover = new MIntParam(value);
        }
    }

    private MIntParam _maxRecover = new MIntParam(0);
    public int maxRecover
    {
        get
        {
            return _maxRecover;
        }
        set
        {
            _maxRecover = new MIntParam(value);
        }
    }

    private MIntParam _teamSize = new MIntParam(0);
    public int teamSize
    {
        get
        {
            return _teamSize;
        }
        set
        {
            _teamSize = new MIntParam(value);
        }

    }

    /// <summary>
    /// SaveData reads skillId from leaderSkill and eliminateSkill and maps over activeSkillList
    /// without checks, so all three must be assigned before saving.
    /// </summary>
    public CardLeaderSkill leaderSkill;
	
	public List<CardActiveSkill> activeSkillList;
	
	public CardEliminateSkill eliminateSkill;

    private MIntParam _baseMergeExp = new MIntParam(0);
    public int baseMergeExp
    {
        get
        {
            return _baseMergeExp;
        }
        set
        {
            _baseMergeExp = new MIntParam(value);
        }

    }

    private MIntParam _incMergeExp = new MIntParam(0);
    public int incMergeExp
    {
        get
        {
            return _incMergeExp;
        }
        set
        {
            _incMergeExp = new MIntParam(value);
        }
    }

    private MIntParam _expType = new MIntParam(0);
    public int expType
    {
        get
        {
            return _expType;
        }
        set
        {
            _expType = new MIntParam(value);
        }

    }

    /// <summary>
    /// Stored as a plain enum, unlike the wrapped integers around it.
    /// </summary>
    private GrowthType _growthType;
    public GrowthType growthType
    {
        get
        {
            return _growthType;
        }
        set
        {
            _growthType = value;
        }

    }

    private MIntParam _evolveMonsterId = new MIntParam(0);
	/// <summary>
	/// From here the properties read and write .Value on the MIntParam created with the field,
	/// changing that wrapper in place instead of replacing it.
	/// </summary>
	public int evolveMonsterId{
		get{
			return _evolveMonsterId.Value;
		}
		set{
			_evolveMonsterId.Value = value;
		}
	}
    
    private MIntParam _baseEvolveCoin = new MIntParam(0);
	public int baseEvolveCoin{
		get{
			return _baseEvolveCoin.Value;
		}
		set{
			_baseEvolveCoin.Value = value;
		}
	}
    
    private MIntParam _baseSellCoin = new MIntParam(0);
    public int baseSellCoin
    {
        // The getter uses the implicit int conversion, while the setter writes .Value in place.
        // Both touch the same wrapper created with the field.
        get
        {
            return _baseSellCoin;
        }
        set
        {
            _baseSellCoin.Value = value;
        }
    }

    private MIntParam _incSellCoin = new MIntParam(0);
    public int incSellCoin
    {
        get
        {
            return _incSellCoin;
        }
        set
        {
            _incSellCoin.Value = value;
        }

    }

    private MIntParam _devolveMonsterId = new MIntParam(0);
    public int devolveMonsterId
    {
        get
        {
            return _devolveMonsterId.Value;
        }
        set
        {
            _devolveMonsterId.Value = value;
        }
    }

    /// <summary>
    /// The setter swaps the list reference. If it is set to null, SaveData throws
    /// NullReferenceException when it converts the list.
    /// </summary>
    private List<int> _evolutionRule = new List<int>();
    public List<int> evolutionRule
    {
        get
        {
            return _evolutionRule;
        }
        set
        {
            _evolutionRule = value;
        }
    }

    private bool _isDisplay;
    public bool isDisplay
    {
        get
        {
            return _isDisplay;
        }

        set
        {
            _isDisplay = value;
        }
    }

    // 魔塔Boss 主動技能
    private MIntParam _activeSkillCap = new MIntParam(0);
    /// <summary>
    /// Relies on implicit conversions both ways between int and MIntParam. The setter replaces the
    /// wrapper rather than writing .Value.
    /// </summary>
    public int activeSkillCap
    {
        get { return _activeSkillCap; }
        set { _activeSkillCap = value; }
    }

    private List<MIntParam> _LvCD = new List<MIntParam>();
    /// <summary>
    /// CP exposes the _LvCD list directly, so callers can change its contents. SaveData casts each
    /// element to int before joining.
    /// </summary>
    public List<MIntParam> CP
    {
        get { return _LvCD; }
        set { _LvCD = value; }
    }

    private List<int> _apSeriesList = new List<int>();
    public List<int> apSeriesList
    {
        get { return _apSeriesList; }
        set { _apSeriesList = value; }
    }

    private List<int> _apDirectUpList = new List<int>();
    public List<int> apDirectUpList
    {
        get { return _apDirectUpList; }
        set { _apDirectUpList = value; }
    }

    private ActiveSkillStrengthType _activeSkillStrengthlType;
    public ActiveSkillStrengthType activeSkillStrengthType
    {
        get { return _activeSkillStrengthlType; }
        set { _activeSkillStrengthlType = value; }
    }

    /// <summary>
    /// Returns the MonsterDB lookup result as it is, with no null check or copy made here.
    /// </summary>
    public static Monster CreateWithId(int mId)
    {
        Monster model = MonsterDB.GetMonsterDataDic(mId);

        return model;
    }

    /// <summary>
    /// Writes each field into the "Parse1" group under key plus a short suffix ending in '#'. For
    /// example, key "m0_" stores id under "m0_ja#". The suffixes decide where each value lands, so
    /// renaming one moves that value to a different key. Every call passes true as the last
    /// argument.
    /// </summary>
    public void SaveData(string key, int idx)
    {
        // Values go through the public getters, so the unwrapped ints are what get stored.
        Restore.GetInstance().AddData("Parse1", key + "ja#", id, true);
        Restore.GetInstance().AddData("Parse1", key + "pa#", name, true);

        Restore.GetInstance().AddData("Parse1", key + "pb#", racialType, true);
        Restore.GetInstance().AddData("Parse1", key + "pc#", rareType, true);

        Restore.GetInstance().AddData("Parse1", key + "jf#", attribute, true);

        Restore.GetInstance().AddData("Parse1", key + "pd#", series, true);

        Restore.GetInstance().AddData("Parse1", key + "pe#", star, true);
        Restore.GetInstance().AddData("Parse1", key + "pf#", maxLevel, true);
        Restore.GetInstance().AddData("Parse1", key + "pg#", maxExp, true);

        Restore.GetInstance().AddData("Parse1", key + "ph#", minHP, true);
        Restore.GetInstance().AddData("Parse1", key + "pi#", maxHP, true);
        Restore.GetInstance().AddData("Parse1", key + "paj#", maxAP, true);
        Restore.GetInstance().AddData("Parse1", key + "pj#", minAttack, true);
        Restore.GetInstance().AddData("Parse1", key + "pk#", maxAttack, true);
        Restore.GetInstance().AddData("Parse1", key + "pl#", minRecover, true);
        Restore.GetInstance().AddData("Parse1", key + "pm#", maxRecover, true);

        Restore.GetInstance().AddData("Parse1", key + "pn#", teamSize, true);

        Restore.GetInstance().AddData("Parse1", key + "pv#", expType, true);

        Restore.GetInstance().AddData("Parse1", key + "paa#", growthType, true);

        Restore.GetInstance().AddData("Parse1", key + "po#", baseMergeExp, true);
        Restore.GetInstance().AddData("Parse1", key + "pp#", incMergeExp, true);

        Restore.GetInstance().AddData("Parse1", key + "pq#", evolveMonsterId, true);
        Restore.GetInstance().AddData("Parse1", key + "pr#", baseEvolveCoin, true);

        Restore.GetInstance().AddData("Parse1", key + "ps#", baseSellCoin, true);
        Restore.GetInstance().AddData("Parse1", key + "pt#", incSellCoin, true);

        // Lists are flattened into one string by joining their items with Restore.LIST_SEPARATOR.
        // For example, evolutionRule [3, 7] becomes "3", then the separator, then "7".
        Restore.GetInstance().AddData("Parse1", key + "pw#", string.Join(new string(Restore.LIST_SEPARATOR), evolutionRule.ConvertAll(x => x.ToString()).ToArray()), true);

        Restore.GetInstance().AddData("Parse1", key + "pac#", isDisplay, true);

        // leaderSkill and eliminateSkill are dereferenced directly, so either being null throws
        // NullReferenceException here.
        Restore.GetInstance().AddData("Parse1", key + "pad#", leaderSkill.skillId, true);
        // Only the active skills' ids are stored, joined by the separator; their parameters are
        // not.
        Restore.GetInstance().AddData("Parse1", key + "pae#", string.Join(new string(Restore.LIST_SEPARATOR), activeSkillList.SelectArray(m => m.skillId.ToString())), true);
        Restore.GetInstance().AddData("Parse1", key + "paf#", eliminateSkill.skillId, true);

        // 魔塔Boss 主動技能
        Restore.GetInstance().AddData("Parse1", key + "pag#", activeSkillCap, true);
        // Each MIntParam is cast to int before ToString, so the stored text holds plain numbers.
        Restore.GetInstance().AddData("Parse1", key + "pah#", string.Join(new string(Restore.LIST_SEPARATOR), CP.ConvertAll(x => ((int)x).ToString()).ToArray()), true);
        // This enum is stored as its int value, while growthType, racialType, rareType and
        // attribute are passed as enums.
        Restore.GetInstance().AddData("Parse1", key + "pai#", (int)activeSkillStrengthType, true);
        Restore.GetInstance().AddData("Parse1", key + "pak#", string.Join(new string(Restore.LIST_SEPARATOR), apSeriesList.ConvertAll(x => x.ToString()).ToArray()), true);
        // The two AP lists are joined the same way as evolutionRule, and each must be non-null.
        Restore.GetInstance().AddData("Parse1", key + "pal#", string.Join(new string(Restore.LIST_SEPARATOR), apDirectUpList.ConvertAll(x => x.ToString()).ToArray()), true);
    }
}
