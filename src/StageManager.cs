/*
 * Builds fixed battle setups by writing directly into the static YPData fields. curFloorData gets
 * a new FloorData, its battleData gets a BattleData, and WaveData entries are appended in play
 * order, each holding EnemyData placed in numbered slots. CreateDummyStageData maps a stage id to
 * one of the builder methods, and any id without its own case uses the 1007 layout. AddWave is the
 * shared helper for the grid-style stages and needs battleData to be assigned first. All results
 * land in YPData, so each call replaces the floor or team left by the previous call, and the
 * singleton itself carries no state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no instance fields apart from the shared _instance, so every instance behaves the same; the
/// methods only produce side effects on YPData.
/// </summary>
public class StageManager
{
	static StageManager _instance;

    /// <summary>
    /// Empty because there is no per-instance state; code calling new StageManager() affects YPData
    /// exactly as the GetInstance object would.
    /// </summary>
    public StageManager()
    {

    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same object on every later
    /// call.
    /// </summary>
    public static StageManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new StageManager();
        }
        return _instance;
    }

	#region SampleFloor

    private void CreateSampleFloor2(int sceneId)
    {
		YPData.curFloorData = new FloorData();
        // The floor id is "ABC" followed by the scene id with no padding: sceneId 7 gives "ABC7",
        // while the stage builders below use fixed ids such as "ABC0998".
        YPData.curFloorData = new FloorData("ABC" + sceneId.ToString(), 0, 0, 0, 5, 100, 0);
        // The two strings after the id are "50" and "51" here, where the stage builders pass their
        // YY_BGM strings in the same positions.
        YPData.curFloorData.battleData = new BattleData(sceneId, "50", "51");
        // Fever is turned on with mode 1 for this floor; CreateStage1007EnemyData sets the
        // opposite pair (false, 0) explicitly.
        YPData.curFloorData.battleData.IsFever = true;
        YPData.curFloorData.battleData.FeverMode = 1;
		// No entries are added to this table before it is wrapped in LootData at the end of the
		// method, so the LootData is built from an empty dictionary.
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();
		// A single template; each wave below builds its own EnemyData from it instead of sharing
		// this object.
		enemies.Add(new EnemyData(141, 141, 1000, 150000, 5000, 0, 0, 3, 3, 3, 0, 1, false, -1, false));

		// One variable is reused for every wave, and a new WaveData is assigned before each use,
		// so waves already added to the list are not modified afterwards.
		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		// Waves chain through their position strings: prevStagePosition names where the route
		// comes from and nextStagePosition where it goes next. Here the route runs "0C", "03",
		// "02", "01".
		WaveData.prevStagePosition = "0C";
		WaveData.stagePosition = "03";
		WaveData.nextStagePosition = "02";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);
		// Waves are appended directly to WaveDataList, so the order of these Add calls is the
		// order of the waves.
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "03";
		WaveData.stagePosition = "02";
		WaveData.nextStagePosition = "01";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);

		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "02";
		WaveData.stagePosition = "01";
		WaveData.nextStagePosition = "04";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);

		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		// The closing wave sets no nextStagePosition and puts its enemy in slot 4 rather than slot
		// 0. Every builder here does this except CreateRandomFloorBattleData.
		WaveData.prevStagePosition = "03";
		WaveData.stagePosition = "04";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		// Loot is attached only after all waves are in place.
		YPData.curFloorData.battleData.LootData = new LootData(lootList);
    }

	/// <summary>
	/// Shared by six stage ids through CreateDummyStageData, which passes the id through, so id
	/// 1005 yields floor "ABC1005" and BattleData(1005, "50", "51"). Five waves follow positions 1,
	/// 2, 3, 2, 4, starting from "0A".
	/// </summary>
	private void CreateSampleFloor(int sceneId)
    {
		YPData.curFloorData = new FloorData();
        YPData.curFloorData = new FloorData("ABC" + sceneId.ToString(), 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(sceneId, "50", "51");
        YPData.curFloorData.battleData.IsFever = true;
        YPData.curFloorData.battleData.FeverMode = 1;
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0A";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		// The second argument of AddEnemyData is the slot index; this wave fills slots 0 and 1,
		// and the next wave fills slots 0 to 2.
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[15]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		// nextStagePosition "2" sends the route back instead of onward, so position 2 is used by
		// both the second and the fourth wave.
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		// The closing wave puts one enemy in slot 4.
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
    }


	/// <summary>
	/// Same header as CreateSampleFloor, but the first wave comes from "0" instead of "0A". There
	/// are four waves, at positions 1, 2, 3 and then the closing wave at 4.
	/// </summary>
	private void CreateSampleFloorStartFrom00(int sceneId)
    {
		YPData.curFloorData = new FloorData();
        YPData.curFloorData = new FloorData("ABC" + sceneId.ToString(), 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(sceneId, "50", "51");
        YPData.curFloorData.battleData.IsFever = true;
        YPData.curFloorData.battleData.FeverMode = 1;
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		// The starting "0" here differs from the "0A" in CreateSampleFloor; that start value is
		// the only difference in the opening wave.
		WaveData.prevStagePosition = "0";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[15]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);

		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
    }
	#endregion SampleFloor

	/// <summary>
	/// Appends one wave built from a single enemy template and chooses the layout by size. For
	/// Size4x4 the three position strings are "4", "3" and "0", and one copy goes into slot 0. For
	/// any other size they are "1", "0" and "2", and four copies fill slots 0 to 3. For example,
	/// Size3x4 or Size2x3 gives four enemies and Size4x4 gives one. YPData.curFloorData.battleData
	/// must already be assigned, because the wave is added through it.
	/// </summary>
	private void AddWave(EnemyData enemy, MonsterSize size)
	{
		BattleData.WaveData WaveData = new BattleData.WaveData(
			size != MonsterSize.Size4x4 ? "1" : "4", 
			size != MonsterSize.Size4x4 ? "0" : "3", 
			size != MonsterSize.Size4x4 ? "2" : "0"
			);
		// Each slot gets its own EnemyData built from the template, so the enemies in one wave are
		// separate objects.
		WaveData.AddEnemyData(new EnemyData(enemy), 0);
		// Only sizes other than Size4x4 get the three extra copies in slots 1 to 3.
		if(size != MonsterSize.Size4x4)
		{
			WaveData.AddEnemyData(new EnemyData(enemy), 1);
			WaveData.AddEnemyData(new EnemyData(enemy), 2);
			WaveData.AddEnemyData(new EnemyData(enemy), 3);
		}
		// Goes through BattleData.AddWave, whereas the hand-written builders call WaveDataList.Add
		// directly.
		YPData.curFloorData.battleData.AddWave(WaveData);
	}

	#region SetUpStage

	/// <summary>
	/// Builds stage 998 as one wave: template 10061 at Size3x4, which AddWave turns into four
	/// copies in slots 0 to 3.
	/// </summary>
	public void CreateStage998EnemyData()
	{
		Dictionary<int, EnemyData> enemies = new Dictionary<int, EnemyData>();
		// The template is keyed by its own id, so the AddWave call below finds it with the same
		// number.
		enemies.Add(10061, new EnemyData(10061, 10061, 1000, 10000, 100, 0, 1, 1, 1, 0, 0, 1, false, -1, false));

		// FloorData and BattleData must be assigned before AddWave runs, because AddWave writes
		// into curFloorData.battleData.
		YPData.curFloorData = new FloorData("ABC0998", 0, 0, 0, 5, 100, 0);
		YPData.curFloorData.battleData = new BattleData(998, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");


		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

			AddWave(enemies[10061], MonsterSize.Size3x4);
	}

	/// <summary>
	/// Builds stage 999 as 19 waves, one per AddWave call, in call order. All of them use Size4x4,
	/// so each wave holds one enemy in slot 0 with position strings "4", "3" and "0".
	/// </summary>
	public void CreateStage999EnemyData()
	{
		Dictionary<int, EnemyData> enemies = new Dictionary<int, EnemyData>();
			// The header is set before the AddWave calls that depend on it.
			YPData.curFloorData = new FloorData("ABC0999", 0, 0, 0, 5, 100, 0);
			YPData.curFloorData.battleData = new BattleData(999, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");

		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();
			// Keys 2 and 116 each appear twice in this list. Each call creates a new WaveData, so
			// a repeated key gives two separate waves built from the same template.
			AddWave(enemies[2], MonsterSize.Size4x4);
			AddWave(enemies[116], MonsterSize.Size4x4);
			AddWave(enemies[183], MonsterSize.Size4x4);
			AddWave(enemies[187], MonsterSize.Size4x4);
			AddWave(enemies[215], MonsterSize.Size4x4);
			AddWave(enemies[217], MonsterSize.Size4x4);
			AddWave(enemies[219], MonsterSize.Size4x4);
			AddWave(enemies[2], MonsterSize.Size4x4);
			AddWave(enemies[4], MonsterSize.Size4x4);
			AddWave(enemies[22], MonsterSize.Size4x4);
			AddWave(enemies[76], MonsterSize.Size4x4);
			AddWave(enemies[141], MonsterSize.Size4x4);
			AddWave(enemies[195], MonsterSize.Size4x4);
			AddWave(enemies[79], MonsterSize.Size4x4);
			AddWave(enemies[85], MonsterSize.Size4x4);
			AddWave(enemies[116], MonsterSize.Size4x4);
			AddWave(enemies[119], MonsterSize.Size4x4);
			AddWave(enemies[146], MonsterSize.Size4x4);
			AddWave(enemies[148], MonsterSize.Size4x4);

		// Loot is attached after all 19 waves have been added.
		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}
	
	/// <summary>
	/// Builds 60 waves: the first 11 at Size2x3 and the remaining 49 at Size3x4. Neither size is
	/// Size4x4, so every wave holds four copies of its template, 240 enemy entries in all. No
	/// LootData is assigned.
	/// </summary>
	public void CreateStage1000EnemyData()
	{
		Dictionary<int, EnemyData> enemies = new Dictionary<int, EnemyData>();
		YPData.curFloorData = new FloorData();
		YPData.curFloorData = new FloorData("ABC1000", 0, 0, 0, 5, 100, 0);
		// The battle id passed here is 1005, while the floor id string is "ABC1000".
		YPData.curFloorData.battleData = new BattleData(1005, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		AddWave(enemies[181], MonsterSize.Size2x3);
		AddWave(enemies[182], MonsterSize.Size2x3);
		AddWave(enemies[199], MonsterSize.Size2x3);
		AddWave(enemies[200], MonsterSize.Size2x3);
		AddWave(enemies[221], MonsterSize.Size2x3);
		AddWave(enemies[222], MonsterSize.Size2x3);
		AddWave(enemies[223], MonsterSize.Size2x3);
		AddWave(enemies[271], MonsterSize.Size2x3);
		AddWave(enemies[272], MonsterSize.Size2x3);
		AddWave(enemies[277], MonsterSize.Size2x3);
		AddWave(enemies[278], MonsterSize.Size2x3);
		// From this call on, every wave uses Size3x4. AddWave treats it the same as Size2x3, so
		// the change of size does not change the layout.
		AddWave(enemies[2], MonsterSize.Size3x4);
		AddWave(enemies[3], MonsterSize.Size3x4);
		AddWave(enemies[4], MonsterSize.Size3x4);
		AddWave(enemies[5], MonsterSize.Size3x4);
		AddWave(enemies[6], MonsterSize.Size3x4);
		AddWave(enemies[7], MonsterSize.Size3x4);
		AddWave(enemies[9], MonsterSize.Size3x4);
		AddWave(enemies[10], MonsterSize.Size3x4);
		AddWave(enemies[12], MonsterSize.Size3x4);
		AddWave(enemies[13], MonsterSize.Size3x4);
		AddWave(enemies[16], MonsterSize.Size3x4);
		AddWave(enemies[17], MonsterSize.Size3x4);
		AddWave(enemies[19], MonsterSize.Size3x4);
		AddWave(enemies[20], MonsterSize.Size3x4);
		AddWave(enemies[21], MonsterSize.Size3x4);
		AddWave(enemies[22], MonsterSize.Size3x4);
		AddWave(enemies[23], MonsterSize.Size3x4);
		AddWave(enemies[24], MonsterSize.Size3x4);
		AddWave(enemies[25], MonsterSize.Size3x4);
		AddWave(enemies[46], MonsterSize.Size3x4);
		AddWave(enemies[48], MonsterSize.Size3x4);
		AddWave(enemies[50], MonsterSize.Size3x4);
		AddWave(enemies[52], MonsterSize.Size3x4);
		AddWave(enemies[56], MonsterSize.Size3x4);
		AddWave(enemies[60], MonsterSize.Size3x4);
		AddWave(enemies[62], MonsterSize.Size3x4);
		AddWave(enemies[64], MonsterSize.Size3x4);
		AddWave(enemies[66], MonsterSize.Size3x4);
		AddWave(enemies[68], MonsterSize.Size3x4);
		AddWave(enemies[70], MonsterSize.Size3x4);
		AddWave(enemies[100], MonsterSize.Size3x4);
		AddWave(enemies[101], MonsterSize.Size3x4);
		AddWave(enemies[102], MonsterSize.Size3x4);
		AddWave(enemies[103], MonsterSize.Size3x4);
		AddWave(enemies[104], MonsterSize.Size3x4);
		AddWave(enemies[105], MonsterSize.Size3x4);
		AddWave(enemies[128], MonsterSize.Size3x4);
		AddWave(enemies[132], MonsterSize.Size3x4);
		AddWave(enemies[134], MonsterSize.Size3x4);
		AddWave(enemies[141], MonsterSize.Size3x4);
		AddWave(enemies[143], MonsterSize.Size3x4);
		AddWave(enemies[145], MonsterSize.Size3x4);
		AddWave(enemies[147], MonsterSize.Size3x4);
		AddWave(enemies[149], MonsterSize.Size3x4);
		AddWave(enemies[151], MonsterSize.Size3x4);
		AddWave(enemies[153], MonsterSize.Size3x4);
		AddWave(enemies[155], MonsterSize.Size3x4);
		AddWave(enemies[157], MonsterSize.Size3x4);
		AddWave(enemies[159], MonsterSize.Size3x4);
	}

	/// <summary>
	/// Used by CreateDummyStageData for id 1007 and for every id without its own case. The route
	/// and slots match CreateSampleFloor: five waves at positions 1, 2, 3, 2, 4, starting from
	/// "0A". Fever is set off, and no LootData is assigned.
	/// </summary>
	public void CreateStage1007EnemyData()
	{
		YPData.curFloorData = new FloorData();
		YPData.curFloorData = new FloorData("ABC1007", 0, 0, 0, 5, 100, 0);
		YPData.curFloorData.battleData = new BattleData(1007, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		// Sets Fever off with mode 0 explicitly, the reverse of the sample floors.
		YPData.curFloorData.battleData.IsFever = false;
		YPData.curFloorData.battleData.FeverMode = 0;
		List<List<LootData.Loot>> lootList = new List<List<LootData.Loot>>();
			
		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0A";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[15]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		// As in CreateSampleFloor, the route turns back to position 2 before the closing wave.
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);
	}

	/// <summary>
	/// Same five-wave route and slot layout as CreateStage1007EnemyData, with floor id "ABC10072"
	/// and the same battle id 1007. IsFever and FeverMode are not set here, and an empty loot table
	/// is attached at the end.
	/// </summary>
	public void CreateStage1007_2EnemyData()
	{
		YPData.curFloorData = new FloorData();
		YPData.curFloorData = new FloorData("ABC10072", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1007, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();
			
		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0A";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[15]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		// This is the only one of the 1007 variants besides CreateStage1007_4EnemyData that
		// attaches LootData.
		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}


	/// <summary>
	/// Six waves start from "0B" directly at position 2 and then alternate through positions 3, 2,
	/// 3, 2 before the closing wave at 4. The method reuses battle id 1007 and assigns no LootData.
	/// </summary>
	public void CreateStage1007_3EnemyData()
	{
		YPData.curFloorData = new FloorData();
		YPData.curFloorData = new FloorData("ABC10073", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1007, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		List<List<LootData.Loot>> lootList = new List<List<LootData.Loot>>();
			
		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0B";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[26]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);


		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		// This wave holds a single enemy, in slot 0.
		WaveData.AddEnemyData(new EnemyData(enemies[25]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[27]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[28]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[29]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);
		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);
	}


	/// <summary>
	/// Same six-wave route and slots as CreateStage1007_3EnemyData. Unlike that method, it turns
	/// Fever on with mode 1 and attaches an empty loot table.
	/// </summary>
	public void CreateStage1007_4EnemyData()
	{
		YPData.curFloorData = new FloorData();
		YPData.curFloorData = new FloorData("ABC10074", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1007, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		YPData.curFloorData.battleData.IsFever = true;
        YPData.curFloorData.battleData.FeverMode = 1;
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();
			
		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0B";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[23]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[18]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[22]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[26]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);


		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[25]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[21]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[27]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[28]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[29]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);
		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[20]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}

	/// <summary>
	/// Six waves start from "0A" and visit positions 1, 2, 3, 2, 3, then the closing wave at 4. The
	/// floor id string is "ABC1013" and the battle id is 1004.
	/// </summary>
	public void CreateStage1004EnemyData()
	{
		YPData.curFloorData = new FloorData();
        YPData.curFloorData = new FloorData("ABC1013", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1004, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0A";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[1]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[2]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[13]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[9]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		// This wave fills only slot 1 and leaves slot 0 unassigned.
		WaveData.AddEnemyData(new EnemyData(enemies[8]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "4";
		// A single enemy in slot 0 leads into the closing wave at position 4.
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[5]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}

	/// <summary>
	/// Same waves and slots as CreateStage1004EnemyData, except that the first wave comes from "0"
	/// rather than "0A" and the battle id is 1013.
	/// </summary>
	public void CreateStage1013EnemyData()
	{
		YPData.curFloorData = new FloorData();
        YPData.curFloorData = new FloorData("ABC1013", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1013, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[1]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[2]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[13]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[9]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[8]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[5]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}

	/// <summary>
	/// Same waves and slots as CreateStage1013EnemyData, with floor id "ABC1014" and battle id
	/// 1014.
	/// </summary>
	public void CreateStage1014EnemyData()
	{
		YPData.curFloorData = new FloorData();

        YPData.curFloorData = new FloorData("ABC1014", 0, 0, 0, 5, 100, 0);
        YPData.curFloorData.battleData = new BattleData(1014, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[1]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[2]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[13]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[9]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[8]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[0]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[5]), 4);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}

	#region  DummyData
	
	/// <summary>
	/// Selects a builder by uniqueStageId. Each case replaces YPData.curFloorData wholesale, and
	/// any id not listed falls to the 1007 layout.
	/// </summary>
	public void CreateDummyStageData(int uniqueStageId)
	{
		switch (uniqueStageId) 
		{
			case 998:
				CreateStage998EnemyData();
				break;
				
			case 999:
				CreateStage999EnemyData();
				break;

			case 1000:
				CreateStage1000EnemyData();
				break;
				
			case 1007:
				CreateStage1007EnemyData();
				break;

			// These six ids share one layout. Only the id passed in changes, and it appears in the
			// floor id string and the BattleData id.
			case 1001:
			case 1002:
			case 1005:
			case 1008:
			case 1010:
			case 1011:
				CreateSampleFloor(uniqueStageId);
				break;
			case 1004:
				CreateStage1004EnemyData();
				break;
			case 1013:
				CreateStage1013EnemyData();
				break;
			case 1014:
				CreateStage1014EnemyData();
				break;
			case 1015:
				// 1015 is the only id that uses the route starting from "0".
				CreateSampleFloorStartFrom00(uniqueStageId);
				break;
			// Any other id, including negative or unknown ones, gets the 1007 floor instead of an
			// error.
			default:
				CreateStage1007EnemyData();
				break;
		}
	}
	#endregion  DummyData

	/// <summary>
	/// Replaces YPData.curTeamData with a new six-member team, discarding any earlier team.
	/// </summary>
	public void CreateDummyTeamData()
	{
		YPData.curTeamData = new Dictionary<int, TeammateData>();

		// Each dictionary key equals the position number passed as the last constructor argument:
		// 0 is the leader and 1 to 4 are normal members.
		YPData.curTeamData.Add(0, new TeammateData(new Card(Monster.CreateWithId(69)), TeamMemberType.Leader, 0));
		YPData.curTeamData.Add(1, new TeammateData(new Card(Monster.CreateWithId(19)), TeamMemberType.Normal, 1));
		YPData.curTeamData.Add(2, new TeammateData(new Card(Monster.CreateWithId(29)), TeamMemberType.Normal, 2));
		YPData.curTeamData.Add(3, new TeammateData(new Card(Monster.CreateWithId(49)), TeamMemberType.Normal, 3));
		YPData.curTeamData.Add(4, new TeammateData(new Card(Monster.CreateWithId(79)), TeamMemberType.Normal, 4));
		// Slot 5 holds the ally.
		YPData.curTeamData.Add(5, new TeammateData(new Card(Monster.CreateWithId(89)), TeamMemberType.Ally, 5));
	}

	/// <summary>
	/// The waves are fixed, and no random choice is made in this code. Only battleData is replaced,
	/// so YPData.curFloorData must already be non-null, for example from CreateDummyStageData. The
	/// route matches CreateStage1004EnemyData, and the battle id is 1001.
	/// </summary>
	public void CreateRandomFloorBattleData()
	{
		// create battle data 
		YPData.curFloorData.battleData = new BattleData(1001, "YY_BGMBattleNormal_combo_music_01", "YY_BGMBattleBoss_YY_mamc_main_theme");

        List<EnemyData> enemies = new List<EnemyData>();

		BattleData.WaveData WaveData = null;
		Dictionary<int, Dictionary<int, LootData.Loot>> lootList = new Dictionary<int, Dictionary<int, LootData.Loot>>();

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "0";
		WaveData.stagePosition = "1";
		WaveData.nextStagePosition = "2";
		WaveData.AddEnemyData(new EnemyData(enemies[1]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[2]), 1);
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 2);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "1";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[6]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[7]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "2";
		// The slot order here is enemies[9] then enemies[13], the reverse of the matching wave in
		// the 1004, 1013 and 1014 builders.
		WaveData.AddEnemyData(new EnemyData(enemies[9]), 0);
		WaveData.AddEnemyData(new EnemyData(enemies[13]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "2";
		WaveData.nextStagePosition = "3";
		WaveData.AddEnemyData(new EnemyData(enemies[8]), 1);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "2";
		WaveData.stagePosition = "3";
		WaveData.nextStagePosition = "4";
		WaveData.AddEnemyData(new EnemyData(enemies[14]), 0);
		
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

		
		WaveData = new BattleData.WaveData();
		WaveData.prevStagePosition = "3";
		WaveData.stagePosition = "4";
		// Unlike the other builders, the closing wave puts its enemy in slot 0 rather than slot 4.
		WaveData.AddEnemyData(new EnemyData(enemies[5]), 0);
		YPData.curFloorData.battleData.WaveDataList.Add(WaveData);

        // An empty loot table is attached after the waves.
        YPData.curFloorData.battleData.LootData = new LootData(lootList);
	}
	
	#endregion SetUpStage
}
