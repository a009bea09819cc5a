/*
 * Describes one playable floor: ids and names, stamina cost, wave count, story playback lists,
 * limits, buffers and its BattleData. Several properties are computed from global YPData state
 * instead of stored. stamina halves during a matching timed stage event, isEnable follows the
 * stage's floor order and completed ids, and isLock and isNew check global id lists. SaveData and
 * LoadData flatten the fields into Restore entries under the caller's key. They join number lists
 * with LIST_SEPARATOR, pass nested objects through ObjectSerializer and hand the battle to
 * BattleData under a further suffix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FloorData
{
	private string _uniqueFloorId;

	private int _zoneId;

	private int _stageId;

	private int _floorId;

	private string _floorHash;

	/// <summary>
	/// The story lists start empty. LoadData keeps these initial lists when the saved text is
	/// empty, so an empty list round-trips as empty, not null.
	/// </summary>
	private List<int> _story = new List<int>();

	private List<int> _storyShowOrder = new List<int>();

	private List<int> _storyShowPosition = new List<int>();

	private List<float> _storyShowTime = new List<float>();

	private List<int> _storyBgm = new List<int>();

	private BonusType _bonusType;

	private string _floorName;

	private string _stageName;

	private string _zoneName;

	private int _stamina;

	private int _noOfWaves;

	private int _monsterIconId;

	private int _limitation;

	private bool _isHasAchievement;

	private int _achievement;

	private bool _isClear;

	private bool _isEnable;

	private bool _isNew;

	private BattleData _battleData;

	/// <summary>
	/// Public field that the rewardIconIds property also wraps; both give the same list.
	/// </summary>
	public List<int> _rewardIconIds;

	private long _startTimeStamp;

	private long _endTimeStamp;

	private bool _isFever;

	private int _feverMode;

	private int _feverBonus;

	public List<int> floorMissions = new List<int>();

	private int _displayOrder;

	private string _script;

	private bool _isRank;

	private string _description;

	private FloorData.FloorStat _floorStat;

	private FloorData.FloorItemRequest _floorItemRequest;

	private FloorData.FloorLimit[] _floorLimitArr;

	private FloorData.UnlockStage _unlockStage;

	private FloorData.FloorBuffer[] _floorBuffer;

	public List<JSONData.FloorVideo> floorVideoes = new List<JSONData.FloorVideo>();

	public FloorData()
	{
	}

	/// <summary>
	/// stageName and gameName are ref parameters but are only read; gameName becomes the zone name.
	/// </summary>
	public FloorData(string uid, int gid, int sid, int fid, int stam, int wCnt, int mid, string floorName, ref string stageName, ref string gameName, string script = "")
	{
		this._uniqueFloorId = uid;
		this._zoneId = gid;
		this._stageId = sid;
		this._floorId = fid;
		this._stamina = stam;
		this._noOfWaves = wCnt;
		this._monsterIconId = mid;
		this._floorName = floorName;
		this._stageName = stageName;
		this._zoneName = gameName;
		this._script = script;
	}

	/// <summary>
	/// Leaves names, script and all optional data null, including battleData, which SaveData needs.
	/// </summary>
	public FloorData(string uid, int gid, int sid, int fid, int stam, int wCnt, int mid)
	{
		this._uniqueFloorId = uid;
		this._zoneId = gid;
		this._stageId = sid;
		this._floorId = fid;
		this._stamina = stam;
		this._noOfWaves = wCnt;
		this._monsterIconId = mid;
	}

	public string uniqueFloorId
	{
		get
		{
			return this._uniqueFloorId;
		}
	}

	public int zoneId
	{
		get
		{
			return this._zoneId;
		}
	}

	public int stageId
	{
		get
		{
			return this._stageId;
		}
	}

	public int floorId
	{
		get
		{
			return this._floorId;
		}
	}

	public string floorHash
	{
		get
		{
			return this._floorHash;
		}
		set
		{
			this._floorHash = value;
		}
	}

	public BonusType bonusType
	{
		get
		{
			return this._bonusType;
		}
		set
		{
			this._bonusType = value;
		}
	}

	public string floorName
	{
		get
		{
			return this._floorName;
		}
	}

	public string stageName
	{
		get
		{
			return this._stageName;
		}
	}

	public string zoneName
	{
		get
		{
			return this._zoneName;
		}
	}

	public int stamina
	{
		get
		{
			// Halves the cost, rounded up, while a StaminaHalfLess event for this stage is
			// running, with an inclusive start and exclusive end. Base 15 returns 8 and base 1
			// stays 1. Outside such events the raw value is returned.
			long currentTimeStamp = ServerTime.getCurrentTimeStamp(0L);
			foreach (ReturnJSONData.LoginData.StageBonusEvent stageBonusEvent in YPData.notifications.stageBonusEvents)
			{
				if (stageBonusEvent.type == ReturnJSONData.LoginData.StageBonusType.StaminaHalfLess && stageBonusEvent.stageId == this.stageId && currentTimeStamp >= stageBonusEvent.startTimestamp && currentTimeStamp < stageBonusEvent.endTimestamp)
				{
					return Mathf.CeilToInt((float)this._stamina / 2f);
				}
			}
			return this._stamina;
		}
	}

	public int noOfWaves
	{
		get
		{
			return this._noOfWaves;
		}
	}

	public int monsterIconId
	{
		get
		{
			return this._monsterIconId;
		}
	}

	public int limitation
	{
		get
		{
			return this._limitation;
		}
		set
		{
			this._limitation = value;
		}
	}

	public bool isHasAchievement
	{
		get
		{
			return this._isHasAchievement;
		}
		set
		{
			this._isHasAchievement = value;
		}
	}

	public int achievement
	{
		get
		{
			return this._achievement;
		}
		set
		{
			this._achievement = value;
		}
	}

	public bool isClear
	{
		get
		{
			return this._isClear;
		}
		set
		{
			this._isClear = value;
		}
	}

	public bool isEnable
	{
		get
		{
			// For ordinary stage types, a floor is enabled when it is the last entry in its
			// stage's floorList or the floor after it in the list is completed. In a list A, B, C,
			// floor A opens once B's id is completed, and C is always open. ONE_OFF floors are
			// disabled only when locked, TESTING floors are always enabled, and a testing user
			// makes every floor enabled.
			bool result = true;
			switch (YPData.floors.zoneLevelDic[this.stageId].stageType)
			{
			default:
				{
					// FindIndex matches this exact instance by reference. If it is absent the
					// index is -1, so the next check looks at floorList[0].
					int floorIndex = YPData.floors.zoneLevelDic[this.stageId].floorList.FindIndex((FloorData f) => f == this);
					if (floorIndex == YPData.floors.zoneLevelDic[this.stageId].floorList.Count - 1)
					{
						result = true;
					}
					else if (YPData.floors.completedFloorIdList.Contains(YPData.floors.zoneLevelDic[this.stageId].floorList[floorIndex + 1].floorId))
					{
						result = true;
					}
					else
					{
						result = false;
					}
					break;
				}
			case StageType.ONE_OFF:
				if (this.isLock)
				{
					result = false;
				}
				break;
			case StageType.TESTING:
				result = true;
				break;
			}
			if (YPData.userData.isTestingUser)
			{
				result = true;
			}
			return result;
		}
	}

	public bool isLock
	{
		get
		{
			// A floor is locked when its id is in the global locked list; ONE_OFF availability in
			// isEnable depends on this.
			return YPData.floors.lockedFloorIdList.Contains(this.floorId);
		}
	}

	public bool isNew
	{
		get
		{
			return !YPData.floors.playedFloorIdList.Contains(this.floorId);
		}
	}

	public ZoneLevelData zoneLevelData
	{
		get
		{
			// Looks up the stage entry by stageId on every call; isEnable uses the same entry.
			return YPData.floors.zoneLevelDic[this.stageId];
		}
	}

	public bool isDisplayNewOrClear
	{
		get
		{
			// Reads the _isNew and _isClear fields, which LoadData and the isClear setter fill,
			// not the isNew property computed from played floors.
			return this._isNew || this._isClear;
		}
	}

	public BattleData battleData
	{
		get
		{
			return this._battleData;
		}
		set
		{
			this._battleData = value;
		}
	}

	public List<int> rewardIconIds
	{
		get
		{
			return this._rewardIconIds;
		}
		set
		{
			this._rewardIconIds = value;
		}
	}

	public long startTimeStamp
	{
		get
		{
			return this._startTimeStamp;
		}
		set
		{
			this._startTimeStamp = value;
		}
	}

	public long endTimeStamp
	{
		get
		{
			return this._endTimeStamp;
		}
		set
		{
			this._endTimeStamp = value;
		}
	}

	public bool IsFever
	{
		get
		{
			return this._isFever;
		}
		set
		{
			this._isFever = value;
		}
	}

	public int FeverMode
	{
		get
		{
			return this._feverMode;
		}
		set
		{
			this._feverMode = value;
		}
	}

	public int FeverBonus
	{
		get
		{
			return this._feverBonus;
		}
		set
		{
			this._feverBonus = value;
		}
	}

	public int DisplayOrder
	{
		get
		{
			return this._displayOrder;
		}
		set
		{
			this._displayOrder = value;
		}
	}

	public string Script
	{
		get
		{
			return this._script;
		}
		set
		{
			this._script = value;
		}
	}

	public List<int> Story
	{
		get
		{
			return this._story;
		}
		set
		{
			this._story = value;
		}
	}

	public List<int> StoryShowOrder
	{
		get
		{
			return this._storyShowOrder;
		}
		set
		{
			this._storyShowOrder = value;
		}
	}

	public List<int> StoryShowPosition
	{
		get
		{
			return this._storyShowPosition;
		}
		set
		{
			this._storyShowPosition = value;
		}
	}

	public List<float> StoryShowTime
	{
		get
		{
			return this._storyShowTime;
		}
		set
		{
			this._storyShowTime = value;
		}
	}

	public List<int> StoryBgm
	{
		get
		{
			return this._storyBgm;
		}
		set
		{
			this._storyBgm = value;
		}
	}

	public bool IsRank
	{
		get
		{
			return this._isRank;
		}
		set
		{
			this._isRank = value;
		}
	}

	public string Description
	{
		get
		{
			return this._description;
		}
		set
		{
			this._description = value;
		}
	}

	public FloorData.FloorStat floorStat
	{
		get
		{
			return this._floorStat;
		}
		set
		{
			this._floorStat = value;
		}
	}

	private string floorStatSave
	{
		get
		{
			// A null stat saves as an empty string, which LoadData turns back into null.
			if (this.floorStat == null)
			{
				return string.Empty;
			}
			return this.floorStat.GetData();
		}
	}

	public FloorData.FloorItemRequest floorItemRequest
	{
		get
		{
			return this._floorItemRequest;
		}
		set
		{
			this._floorItemRequest = value;
		}
	}

	public FloorData.FloorLimit[] floorLimitArr
	{
		get
		{
			return this._floorLimitArr;
		}
		set
		{
			this._floorLimitArr = value;
		}
	}

	public FloorData.UnlockStage unlockStage
	{
		get
		{
			return this._unlockStage;
		}
		set
		{
			this._unlockStage = value;
		}
	}

	public FloorData.FloorBuffer[] floorBuffer
	{
		get
		{
			return this._floorBuffer;
		}
		set
		{
			this._floorBuffer = value;
		}
	}

	/// <summary>
	/// Writes every field under key plus its own suffix. The nested BattleData goes under key plus
	/// "cf#", so suffixes it shares with this method cannot collide: with key "k", the floor's
	/// fever flag is at "kei#" and the battle's is at "kcf#ei#". battleData must be non-null.
	/// </summary>
	public void SaveData(string key)
	{
		Restore instance = Restore.GetInstance();
		instance.AddData("Parse5", key + "ek#", this.uniqueFloorId, false);
		instance.AddData("Parse5", key + "el#", this.zoneId, false);
		instance.AddData("Parse5", key + "em#", this.stageId, false);
		instance.AddData("Parse5", key + "en#", this.floorId, false);
		instance.AddData("Parse5", key + "eabc#", this.zoneName, false);
		instance.AddData("Parse5", key + "ead", this.stageName, false);
		instance.AddData("Parse5", key + "eae#", this.floorName, false);
		instance.AddData("Parse5", key + "av#", this.floorHash, false);
		instance.AddData("Parse5", key + "eo#", this.bonusType, false);
		// Saves the raw field, not the stamina property, so a running half-stamina event is never
		// stored.
		instance.AddData("Parse5", key + "ep#", this._stamina, false);
		instance.AddData("Parse5", key + "eq#", this.noOfWaves, false);
		instance.AddData("Parse5", key + "er#", this.monsterIconId, false);
		instance.AddData("Parse5", key + "es#", this.limitation, false);
		instance.AddData("Parse5", key + "et#", this.isHasAchievement, false);
		instance.AddData("Parse5", key + "eu#", this.achievement, false);
		instance.AddData("Parse5", key + "ev#", this.isClear, false);
		// isNew and isEnable are saved from their computed getters, so they reflect global state
		// at save time. LoadData puts them into the backing fields, while the getters keep
		// computing from global state.
		instance.AddData("Parse5", key + "ew#", this.isNew, false);
		instance.AddData("Parse5", key + "ex#", this.isEnable, false);
		instance.AddData("Parse5", key + "ei#", this.IsFever, false);
		instance.AddData("Parse5", key + "ej#", this.FeverMode, false);
		instance.AddData("Parse5", key + "#eab", this.FeverBonus, false);
		instance.AddData("Parse5", key + "eaf#", this.DisplayOrder, false);
		instance.AddData("Parse5", key + "eag#", this.Script, false);
		// A list is saved as joined text: Story [3, 7, 12] becomes 3, separator, 7, separator, 12,
		// and an empty list becomes an empty string.
		instance.AddData("Parse5", key + "eah#", string.Join(new string(Restore.LIST_SEPARATOR), this.Story.ConvertAll<string>((int x) => x.ToString()).ToArray()), false);
		instance.AddData("Parse5", key + "eai#", string.Join(new string(Restore.LIST_SEPARATOR), this.StoryShowOrder.ConvertAll<string>((int x) => x.ToString()).ToArray()), false);
		instance.AddData("Parse5", key + "eaj#", string.Join(new string(Restore.LIST_SEPARATOR), this.StoryShowPosition.ConvertAll<string>((int x) => x.ToString()).ToArray()), false);
		instance.AddData("Parse5", key + "eak#", string.Join(new string(Restore.LIST_SEPARATOR), this.StoryShowTime.ConvertAll<string>((float x) => x.ToString()).ToArray()), false);
		instance.AddData("Parse5", key + "eas#", string.Join(new string(Restore.LIST_SEPARATOR), this.StoryBgm.ConvertAll<string>((int x) => x.ToString()).ToArray()), false);
		instance.AddData("Parse5", key + "ean#", this.IsRank, false);
		instance.AddData("Parse5", key + "eao#", this.floorStatSave, false);
		// Nested objects and arrays are stored as ObjectSerializer text; LoadData restores each
		// one only when its entry is non-null.
		instance.AddData("Parse5", key + "eap#", ObjectSerializer.SerializeObject(this.floorItemRequest), false);
		instance.AddData("Parse5", key + "eaq#", ObjectSerializer.SerializeObject(this.floorLimitArr), false);
		instance.AddData("Parse5", key + "ear#", ObjectSerializer.SerializeObject(this.unlockStage), false);
		instance.AddData("Parse5", key + "eav#", ObjectSerializer.SerializeObject(this.floorBuffer), false);
		this.battleData.SaveData(key + "cf#");
	}

	public void LoadData(string key)
	{
		Restore instance = Restore.GetInstance();
		this._uniqueFloorId = instance.LoadData<string>("Parse5", key + "ek#", null);
		this._zoneId = instance.LoadData<int>("Parse5", key + "el#", null);
		this._stageId = instance.LoadData<int>("Parse5", key + "em#", null);
		this._floorId = instance.LoadData<int>("Parse5", key + "en#", null);
		this._zoneName = instance.LoadData<string>("Parse5", key + "eabc#", null);
		this._stageName = instance.LoadData<string>("Parse5", key + "ead", null);
		this._floorName = instance.LoadData<string>("Parse5", key + "eae#", null);
		this._floorHash = instance.LoadData<string>("Parse5", key + "av#", null);
		this._bonusType = instance.LoadData<BonusType>("Parse5", key + "eo#", null);
		this._stamina = instance.LoadData<int>("Parse5", key + "ep#", null);
		this._noOfWaves = instance.LoadData<int>("Parse5", key + "eq#", null);
		this._monsterIconId = instance.LoadData<int>("Parse5", key + "er#", null);
		this._limitation = instance.LoadData<int>("Parse5", key + "es#", null);
		this._isHasAchievement = instance.LoadData<bool>("Parse5", key + "et#", null);
		this._achievement = instance.LoadData<int>("Parse5", key + "eu#", null);
		this._isClear = instance.LoadData<bool>("Parse5", key + "ev#", null);
		this._isNew = instance.LoadData<bool>("Parse5", key + "ew#", null);
		this._isEnable = instance.LoadData<bool>("Parse5", key + "ex#", null);
		this._isFever = instance.LoadData<bool>("Parse5", key + "ei#", null);
		this._feverMode = instance.LoadData<int>("Parse5", key + "ej#", null);
		this._feverBonus = instance.LoadData<int>("Parse5", key + "#eab", null);
		this._displayOrder = instance.LoadData<int>("Parse5", key + "eaf#", null);
		this._script = instance.LoadData<string>("Parse5", key + "eag#", null);
		string listText = instance.LoadData<string>("Parse5", key + "eah#", null);
		// An empty saved string means an empty list was written. The initial empty list is kept,
		// because splitting "" yields one empty piece that int.Parse would reject.
		if (listText != string.Empty)
		{
			this._story = listText.Split(Restore.LIST_SEPARATOR).ToList<string>().ConvertAll<int>((string x) => int.Parse(x));
		}
		listText = instance.LoadData<string>("Parse5", key + "eai#", null);
		if (listText != string.Empty)
		{
			this._storyShowOrder = listText.Split(Restore.LIST_SEPARATOR).ToList<string>().ConvertAll<int>((string x) => int.Parse(x));
		}
		listText = instance.LoadData<string>("Parse5", key + "eaj#", null);
		if (listText != string.Empty)
		{
			this._storyShowPosition = listText.Split(Restore.LIST_SEPARATOR).ToList<string>().ConvertAll<int>((string x) => int.Parse(x));
		}
		listText = instance.LoadData<string>("Parse5", key + "eak#", null);
		if (!string.IsNullOrEmpty(listText))
		{
			this._storyShowTime = listText.Split(Restore.LIST_SEPARATOR).ToList<string>().ConvertAll<float>((string x) => float.Parse(x));
		}
		listText = instance.LoadData<string>("Parse5", key + "eas#", null);
		if (!string.IsNullOrEmpty(listText))
		{
			this._storyBgm = listText.Split(Restore.LIST_SEPARATOR).ToList<string>().ConvertAll<int>((string x) => int.Parse(x));
		}
		this._isRank = instance.LoadData<bool>("Parse5", key + "ean#", null);
		string savedText = instance.LoadData<string>("Parse5", key + "eao#", null);
		// Three cases: null keeps the current stat, empty text clears it, and other text is split
		// into score then rank. For example, 1200, separator, 3 gives score 1200 and rank value 3.
		if (savedText != null)
		{
			if (savedText == string.Empty)
			{
				this._floorStat = null;
			}
			else
			{
				string[] parts = savedText.Split(Restore.SHARP_SEPARATOR);
				this._floorStat = new FloorData.FloorStat(long.Parse(parts[0]), (Rank)int.Parse(parts[1]));
			}
		}
		savedText = instance.LoadData<string>("Parse5", key + "eap#", null);
		if (savedText != null)
		{
			this._floorItemRequest = ObjectSerializer.DeserializeObject<FloorData.FloorItemRequest>(savedText);
		}
		savedText = instance.LoadData<string>("Parse5", key + "eaq#", null);
		if (savedText != null)
		{
			this._floorLimitArr = ObjectSerializer.DeserializeObject<FloorData.FloorLimit[]>(savedText);
		}
		savedText = instance.LoadData<string>("Parse5", key + "ear#", null);
		if (savedText != null)
		{
			this._unlockStage = ObjectSerializer.DeserializeObject<FloorData.UnlockStage>(savedText);
		}
		savedText = instance.LoadData<string>("Parse5", key + "eav#", null);
		if (savedText != null)
		{
			this._floorBuffer = ObjectSerializer.DeserializeObject<FloorData.FloorBuffer[]>(savedText);
		}
		// Always a fresh BattleData, loaded from the same sub-key that SaveData used.
		this.battleData = new BattleData();
		this.battleData.LoadData(key + "cf#");
	}

	public bool isInTimeRange()
	{
		// Both timestamps zero means no time limit.
		if (this.startTimeStamp == 0L && this.endTimeStamp == 0L)
		{
			return true;
		}
		long currentTimeStamp = ServerTime.getCurrentTimeStamp(0L);
		// Inclusive at both ends, whereas the event check in stamina excludes the end time.
		return currentTimeStamp >= this.startTimeStamp && currentTimeStamp <= this.endTimeStamp;
	}

	[Serializable]
	public class FloorStat
	{
		public long score;

		public Rank rank;

		public FloorStat(long s, Rank r)
		{
			this.score = s;
			this.rank = r;
		}

		public string GetData()
		{
			// Score and integer rank joined by the first SHARP_SEPARATOR character; LoadData
			// parses them back with long.Parse and then int.Parse.
			return this.score.ToString() + Restore.SHARP_SEPARATOR[0] + ((int)this.rank).ToString();
		}
	}

	[Serializable]
	public class FloorItemRequest
	{
		public int itemId;

		public int itemQty;

		public FloorItemRequest(int id, int qty)
		{
			this.itemId = id;
			this.itemQty = qty;
		}
	}

	[Serializable]
	public class FloorLimit
	{
		public FloorLimitType type;

		public int value;

		public FloorLimit(int t, int v)
		{
			// Any int is accepted, because an enum cast does not check the value against the
			// defined members.
			this.type = (FloorLimitType)t;
			this.value = v;
		}
	}

	[Serializable]
	public class UnlockStage
	{
		public int targetStage;

		public int requestScore;

		public UnlockStage(int t, int s)
		{
			this.targetStage = t;
			this.requestScore = s;
		}
	}

	[Serializable]
	public class FloorBuffer
	{
		public FloorBufferCat floorBufferCat;

		public FloorBufferType floorBufferType;

		public float bufferPercent;

		public int[] param;

		public FloorBuffer(FloorBufferCat floorBufferCat, FloorBufferType floorBufferType, float bufferPercent, int[] param)
		{
			this.floorBufferCat = floorBufferCat;
			this.floorBufferType = floorBufferType;
			this.bufferPercent = bufferPercent;
			// Keeps the given array itself, so later changes to it by the caller show here.
			this.param = param;
		}
	}
}
