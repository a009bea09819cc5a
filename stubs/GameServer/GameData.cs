// Stand-in for the game server's master data: gamedata.json, its rows in the '|' form the game's JSONData parsers read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class MonsterRow
	{
		public int id, attribute, series, race, star, maxLevel, maxAP, expType, growthType, baseMergeExp, incMergeExp, baseSellCoin, incSellCoin, evolveTo, skillCap;
		public List<int> evolveFrom = new List<int>();
		// Its amplify materials: cards of these series, and these monsters (each a whole AP level).
		public List<int> apSeries, apDirectUp;

		// The game's card curve (Card.LevelToExp): exp of a level for the monster's growth type.
		public int LevelToExp(int level)
		{
			double x = (level - 1) / 98.0;
			double f = growthType == 0 ? Math.Pow(x, 1.8) : growthType == 2 ? Math.Pow(x, 1 / 1.8) : x;
			return (int)Math.Ceiling(expType * 10000.0 * f);
		}

		// Card.ExpToLevel
		public int ExpToLevel(int exp)
		{
			double b = 10000.0 * expType;
			double level = growthType == 0 ? Math.Floor(Math.Pow(exp * Math.Pow(98, 1.8) / b, 1 / 1.8)) + 1
				: growthType == 2 ? Math.Floor(Math.Pow(exp * Math.Pow(98, 1 / 1.8) / b, 1.8)) + 1
				: Math.Floor(exp * 98.0 / b) + 1;
			return Math.Min((int)level, maxLevel);
		}
	}

	public class FloorRow
	{
		public int id, stageId, stamina, exp, coin, showRanking, isFever, feverMode, feverBonus, unlockStage;
		public string title, floorLimit;
	}

	public class MachineRow
	{
		public int id, type, typeValue, typeCount;
	}

	public class ItemRow
	{
		public int id, type, useEffect, mergeResultType;
		public int[][] material;
		public int[] mergeResultValues;
	}

	public class GameData
	{
		public JObject json;
		public Dictionary<int, MonsterRow> monsters = new Dictionary<int, MonsterRow>();
		public Dictionary<int, FloorRow> floors = new Dictionary<int, FloorRow>();
		public Dictionary<int, int> stageZone = new Dictionary<int, int>();
		// The stage that opens each stage once cleared (0: open from the start).
		public Dictionary<int, int> stagePrevious = new Dictionary<int, int>();
		// Each stage's type as the row sends it (the game's StageType plus one: 1 a finite cycle).
		public Dictionary<int, int> stageType = new Dictionary<int, int>();
		public Dictionary<int, MachineRow> machines = new Dictionary<int, MachineRow>();
		public Dictionary<int, ItemRow> items = new Dictionary<int, ItemRow>();
		// The login's hash of each master list (the client keeps them and sends them back).
		public Dictionary<string, string> hashes = new Dictionary<string, string>();

		public static readonly string[][] HASHED = new string[][]
		{
			new[] { "hashMonster", "monsters", "monsterSkills" }, new[] { "hashActiveSkills", "activeSkills" }, new[] { "hashEliminateSkills", "eliminateSkills" },
			new[] { "hashLeaderSkills", "leaderSkills" }, new[] { "hashEnemySkills", "enemySkills" }, new[] { "hashFeverSkills", "feverSkills" },
			new[] { "hashStageFloor", "stages", "floors" }, new[] { "hashItem", "items" }, new[] { "hashLive2d", "l2d" },
		};

		public JToken this[string key]
		{
			get { return json[key]; }
		}

		public static GameData Load()
		{
			using (Stream s = typeof(GameData).Assembly.GetManifestResourceStream("gamedata.json"))
			using (JsonTextReader reader = new JsonTextReader(new StreamReader(s)) { DateParseHandling = DateParseHandling.None })
				return new GameData(JObject.Load(reader));
		}

		private static int[] Ints(string[] row, params int[] index)
		{
			return index.Select(i => int.Parse(row[i])).ToArray();
		}

		private IEnumerable<string[]> Rows(string key)
		{
			return json[key].Select(t => ((string)t).Split('|'));
		}

		public GameData(JObject json)
		{
			this.json = json;
			foreach (string[] r in Rows("monsters"))
			{
				int[] v = Ints(r, 0, 2, 6, 18, 19, 20, 21, 22, 23, 24, 28, 3, 4, 5, 30);
				MonsterRow m = new MonsterRow { id = v[0], attribute = v[1], maxLevel = v[2], expType = v[3], growthType = v[4], baseMergeExp = v[5], incMergeExp = v[6], baseSellCoin = v[7], incSellCoin = v[8], evolveTo = v[9], skillCap = v[10],
					series = v[11], race = v[12], star = v[13], maxAP = v[14], apSeries = r[31].Split('#').Select(int.Parse).ToList(), apDirectUp = r[32].Split('#').Select(int.Parse).ToList() };
				foreach (string c in r[25].Split(',', StringSplitOptions.RemoveEmptyEntries))
					m.evolveFrom.AddRange(Enumerable.Repeat(int.Parse(c.Split('@')[0]), int.Parse(c.Split('@')[1])));
				monsters[m.id] = m;
			}
			foreach (string[] r in Rows("stages"))
			{
				stageZone[int.Parse(r[0])] = int.Parse(r[1]);
				stagePrevious[int.Parse(r[0])] = int.Parse(r[5]);
				stageType[int.Parse(r[0])] = int.Parse(r[11]);
			}
			foreach (string[] r in Rows("floors"))
			{
				int[] v = Ints(r, 0, 1, 9, 10, 11, 12, 14, 15, 16);
				// the stage the floor's clear unlocks: field 20, stageId@score (0: none)
				floors[v[0]] = new FloorRow { id = v[0], stageId = v[1], stamina = v[2], exp = v[3], coin = v[4], showRanking = v[5], isFever = v[6], feverMode = v[7], feverBonus = v[8], title = r[4], floorLimit = r[17],
					unlockStage = r.Length > 20 && r[20].Length > 0 ? int.Parse(r[20].Split('@')[0]) : 0 };
			}
			foreach (string[] r in Rows("luckydrawEvent"))
			{
				int[] v = Ints(r, 0, 3, 4, 5);
				machines[v[0]] = new MachineRow { id = v[0], type = v[1], typeValue = v[2], typeCount = v[3] };
			}
			foreach (string[] r in Rows("items"))
			{
				string[] result = r[6].Split('^');
				items[int.Parse(r[0])] = new ItemRow
				{
					id = int.Parse(r[0]), type = int.Parse(r[1]), useEffect = int.Parse(r[7]), mergeResultType = int.Parse(result[0]),
					material = r[5].Split('#', StringSplitOptions.RemoveEmptyEntries).Select(g => g.Split('@').Select(int.Parse).ToArray()).ToArray(),
					mergeResultValues = result.Length > 1 ? result[1].Split('#').Select(int.Parse).ToArray() : new int[0],
				};
			}
			foreach (string[] h in HASHED)
			{
				string all = string.Join("\n", h.Skip(1).Select(k => json[k].ToString(Formatting.None)));
				hashes[h[0]] = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(all))).ToLowerInvariant();
			}
		}

		public IEnumerable<FloorRow> StageFloors(int stageId)
		{
			return floors.Values.Where(f => f.stageId == stageId);
		}
	}
}
