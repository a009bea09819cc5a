/*
 * Holds one battle's scene id, music names, fever settings, loot, floor limits and ordered waves,
 * and writes them to or reads them from the shared Restore store. Each wave holds stage positions,
 * scene names and enemies. SaveData and LoadData recurse through the same tree. Each level appends
 * fixed suffixes to the key it is given, and each list stores its count followed by one indexed
 * sub-key per item, so a load must use the exact key the save used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BattleData
{
	private int _sceneId;

	private string _bgmName;

	private string _bossBgmName;

	/// <summary>
	/// Created empty by the constructor and replaced with a new list by LoadData, so a reference
	/// taken from WaveDataList before a load keeps the old contents.
	/// </summary>
	private List<BattleData.WaveData> _waveDataList;

	private bool _isFever;

	private int _feverMode;

	private int _feverBonus;

	/// <summary>
	/// LootData and FloorLimit start null after construction. SaveData calls into both, so they
	/// must be assigned before saving; LoadData always creates fresh instances.
	/// </summary>
	private LootData _lootData;

	private FloorLimitData _floorLimit;

	/// <summary>
	/// Chains to the three-argument constructor with scene 0 and empty music names, so the wave
	/// list is never null.
	/// </summary>
	public BattleData() : this(0, string.Empty, string.Empty)
	{
	}

	public BattleData(int sid, string bgm, string bossbgm)
	{
		this._sceneId = sid;
		this._bgmName = bgm;
		this._bossBgmName = bossbgm;
		this._waveDataList = new List<BattleData.WaveData>();
	}

	public int SceneId
	{
		get
		{
			return this._sceneId;
		}
		set
		{
			this._sceneId = value;
		}
	}

	public string BgmName
	{
		get
		{
			return this._bgmName;
		}
		set
		{
			this._bgmName = value;
		}
	}

	public string BossBgmName
	{
		get
		{
			return this._bossBgmName;
		}
		set
		{
			this._bossBgmName = value;
		}
	}

	public List<BattleData.WaveData> WaveDataList
	{
		get
		{
			return this._waveDataList;
		}
	}

	/// <summary>
	/// Clamps out-of-range indexes instead of throwing: with three waves, -2 reads wave 0 and 7
	/// reads wave 2. At least one wave must exist, because an empty list clamps to -1 and the list
	/// access then throws.
	/// </summary>
	public BattleData.WaveData this[int index]
	{
		get
		{
			if (index < 0)
			{
				index = 0;
			}
			if (index >= this._waveDataList.Count)
			{
				index = this._waveDataList.Count - 1;
			}
			return this._waveDataList[index];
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

	public LootData LootData
	{
		get
		{
			return this._lootData;
		}
		set
		{
			this._lootData = value;
		}
	}

	public FloorLimitData FloorLimit
	{
		get
		{
			return this._floorLimit;
		}
		set
		{
			this._floorLimit = value;
		}
	}

	public void AddWave(BattleData.WaveData data)
	{
		this._waveDataList.Add(data);
	}

	public void ClearWaves()
	{
		this._waveDataList.Clear();
	}

	/// <summary>
	/// Order is scalars, then the wave count, then each wave under its own indexed sub-key, then
	/// loot and floor limit. With key "b", wave 1 is stored under "bea#[1]" and its first enemy
	/// under "bea#[1]ee#[0]".
	/// </summary>
	public void SaveData(string key)
	{
		Restore instance = Restore.GetInstance();
		instance.AddData("Parse5", key + "ef#", this.SceneId, false);
		instance.AddData("Parse5", key + "eg#", this.BgmName, false);
		instance.AddData("Parse5", key + "eh#", this.BossBgmName, false);
		instance.AddData("Parse5", key + "ei#", this.IsFever, false);
		instance.AddData("Parse5", key + "ej#", this.FeverMode, false);
		instance.AddData("Parse5", key + "#eab", this.FeverBonus, false);
		// The count lets LoadData know how many indexed wave keys to read back.
		instance.AddData("Parse5", key + "ea#da#", this.WaveDataList.Count, false);
		for (int i = 0; i < this.WaveDataList.Count; i++)
		{
			this.WaveDataList[i].SaveData(key + "ea#[" + i + "]");
		}
		this.LootData.SaveData(key + "cn#");
		this.FloorLimit.SaveData(key + "caa#");
		instance.AddData("Parse5", key + "eau#", 123456, false);
	}

	public void LoadData(string key)
	{
		Restore instance = Restore.GetInstance();
		this.SceneId = instance.LoadData<int>("Parse5", key + "ef#", null);
		this.BgmName = instance.LoadData<string>("Parse5", key + "eg#", null);
		this.BossBgmName = instance.LoadData<string>("Parse5", key + "eh#", null);
		this.IsFever = instance.LoadData<bool>("Parse5", key + "ei#", null);
		this.FeverMode = instance.LoadData<int>("Parse5", key + "ej#", null);
		this.FeverBonus = instance.LoadData<int>("Parse5", key + "#eab", null);
		// Read before the waves, because the loop must rebuild exactly as many indexed entries as
		// SaveData wrote.
		int waveCount = instance.LoadData<int>("Parse5", key + "ea#da#", null);
		this._waveDataList = new List<BattleData.WaveData>();
		for (int i = 0; i < waveCount; i++)
		{
			// Each wave is appended and then loaded in place, so list index i always matches
			// sub-key index i.
			this.WaveDataList.Add(new BattleData.WaveData());
			this.WaveDataList[i].LoadData(key + "ea#[" + i + "]");
		}
		this.LootData = new LootData();
		this.LootData.LoadData(key + "cn#");
		this.FloorLimit = new FloorLimitData();
		this.FloorLimit.LoadData(key + "caa#");
	}

	[Serializable]
	public class WaveData
	{
		private string _stagePosition;

		private string _prevStagePosition;

		private string _nextStagePosition;

		private string _currentScene;

		private string _prevScene;

		private string _nextScene;

		private List<EnemyData> _enemyDataList;

		public WaveData() : this("0", "0", "0")
		{
		}

		public WaveData(string pos, string pPos, string nPos)
		{
			this._stagePosition = pos;
			this._prevStagePosition = pPos;
			this._nextStagePosition = nPos;
			this._enemyDataList = new List<EnemyData>();
		}

		public string stagePosition
		{
			get
			{
				return this._stagePosition;
			}
			set
			{
				this._stagePosition = value;
			}
		}

		public string prevStagePosition
		{
			get
			{
				return this._prevStagePosition;
			}
			set
			{
				this._prevStagePosition = value;
			}
		}

		public string nextStagePosition
		{
			get
			{
				return this._nextStagePosition;
			}
			set
			{
				this._nextStagePosition = value;
			}
		}

		public string currentScene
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

		public string prevScene
		{
			get
			{
				return this._prevScene;
			}
			set
			{
				this._prevScene = value;
			}
		}

		public string nextScene
		{
			get
			{
				return this._nextScene;
			}
			set
			{
				this._nextScene = value;
			}
		}

		public List<EnemyData> enemyDataList
		{
			get
			{
				return this._enemyDataList;
			}
			set
			{
				this._enemyDataList = value;
			}
		}

		public void AddEnemyData(EnemyData data)
		{
			this._enemyDataList.Add(data);
		}

		/// <summary>
		/// Stamps the slot index onto the given enemy before adding it, so the caller's object is
		/// itself changed.
		/// </summary>
		public void AddEnemyData(EnemyData data, int pos)
		{
			data.PositionIndex = pos;
			this._enemyDataList.Add(data);
		}

		public void SaveData(string key)
		{
			Restore instance = Restore.GetInstance();
			instance.AddData("Parse5", key + "eb#", this.stagePosition, false);
			instance.AddData("Parse5", key + "ec#", this.prevStagePosition, false);
			instance.AddData("Parse5", key + "ed#", this.nextStagePosition, false);
			instance.AddData("Parse5", key + "#ey", this.currentScene, false);
			instance.AddData("Parse5", key + "#ez", this.prevScene, false);
			instance.AddData("Parse5", key + "#eaa", this.nextScene, false);
			// The enemy count comes first, then one set of entries per enemy under an indexed
			// suffix, mirroring how BattleData stores waves.
			instance.AddData("Parse5", key + "ee#da#", this.enemyDataList.Count, false);
			for (int i = 0; i < this.enemyDataList.Count; i++)
			{
				this.enemyDataList[i].SaveData(key + "ee#[" + i + "]");
			}
		}

		public void LoadData(string key)
		{
			Restore instance = Restore.GetInstance();
			this.stagePosition = instance.LoadData<string>("Parse5", key + "eb#", null);
			this.prevStagePosition = instance.LoadData<string>("Parse5", key + "ec#", null);
			this.nextStagePosition = instance.LoadData<string>("Parse5", key + "ed#", null);
			this.currentScene = instance.LoadData<string>("Parse5", key + "#ey", null);
			this.prevScene = instance.LoadData<string>("Parse5", key + "#ez", null);
			this.nextScene = instance.LoadData<string>("Parse5", key + "#eaa", null);
			int enemyCount = instance.LoadData<int>("Parse5", key + "ee#da#", null);
			this.enemyDataList = new List<EnemyData>();
			for (int i = 0; i < enemyCount; i++)
			{
				// Each enemy is built from its own indexed key through the EnemyData constructor
				// instead of a separate load call.
				this.enemyDataList.Add(new EnemyData(key + "ee#[" + i + "]"));
			}
		}
	}
}
