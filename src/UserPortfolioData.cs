/// <summary>
/// Turns a server portfolio record into flat display fields. Most values are copied straight
/// across, with some renamed. The rest are derived: experience left to the next level comes from
/// UserLevelManager's level table, and the last floor name comes from the client's floor
/// dictionary. Both floor counts come from the client's own YPData.floors tables, not from the
/// record. The top-used-friend fields, including a Card built from the friend's card data, are
/// filled only when the record carries a non-empty friend uid.
/// </summary>
public class UserPortfolioData
{
	public string uid;
	public string name;
	public string statusMessage;
	public string loginType;
	public string fbName;
	public string fbEmail;
	public int level;
	public int exp;
	public int expToLvUp;
	public int totalLogin;
	public int loginChain;
	public int totalStamiaUsed;
	public int totalDiamondCardDraw;
	public int wonCount;
	public int stone;
	public int gold;
	public int friendPoint;
	public int highestDamage;
	public int highestCombo;
	public int highestChain;
	public string lastFloorName = string.Empty;
	public int completedFloorCount;
	public int totalFloorCount;
	public int maxLevelHeroCount;
	public int starSixHeroCount;
	public int unlockCard;
	public int totalCard;
	public int inGameFriendsCount;
	public int fbFriendsCount;
	public int combo10Count;
	public int combo20Count;
	public int combo30Count;
	public int use3DiamondBricks;
	public float highestAttackRatio;
	public float maxMonsterDmgRate;
	// [i][0] monster id, [i][1] times used.
	public int[][] top5UsedMonster;
	public int[][] top5LeaderMonster;
	public int[][] top5UsedHelperMonster;
	public string topUsedFriendUid;
	public string topUsedFriendName;
	public string topUsedFriendStatus;
	public int topUsedFriendLevel;
	public int topUsedFriendUseCount;
	public int topUsedFriendLastLogin;
	public Card topUsedFriendCard;

	public UserPortfolioData(ReturnJSONData.UserPortfolioData data)
	{
		uid = data.user.uid;
		name = data.user.name;
		statusMessage = data.user.statusMessage;
		loginType = data.user.loginType;
		fbName = data.fbName;
		fbEmail = data.fbEmail;
		level = data.user.level;
		exp = data.user.exp;
		// Subtracts exp from the level's nextLvExpSumUp and floors the result at zero. With a sum
		// of 1200 and exp 1000 this gives 200; with exp 1300 it gives 0 rather than -100.
		expToLvUp = System.Math.Max(0, UserLevelManager.GetLevelData(level).nextLvExpSumUp - exp);
		totalLogin = data.loginCount;
		loginChain = data.continuousLoginCount;
		totalStamiaUsed = data.staminaTotalUse;
		totalDiamondCardDraw = data.diamondLuckydraw;
		wonCount = data.wonCount;
		// The names change across the copy: stone takes the user's diamond value and gold takes
		// coin.
		stone = data.user.diamond;
		gold = data.user.coin;
		friendPoint = data.user.friendPoint;
		highestDamage = data.maxDamage;
		highestCombo = data.maxCombo;
		highestChain = data.maxComboChain;
		maxLevelHeroCount = data.noOfMaxCard;
		starSixHeroCount = data.noOfSixStarCard;
		unlockCard = data.unlockCard;
		totalCard = data.totalCard;
		inGameFriendsCount = data.inGameFriendsCount;
		fbFriendsCount = data.fbFriendsCount;
		combo10Count = data.combo10Count;
		combo20Count = data.combo20Count;
		combo30Count = data.combo30Count;
		use3DiamondBricks = data.use3DiamondBricks;
		highestAttackRatio = data.highestAttackRatio;
		maxMonsterDmgRate = data.maxMonsterDmgRate;
		// Arrays are reference types, so these rank tables are shared with the source record
		// rather than copied.
		top5UsedMonster = data.top5UsedMonster;
		top5LeaderMonster = data.top5LeaderMonster;
		top5UsedHelperMonster = data.top5UsedHelperMonster;

		// Only the first entry of mainStoryProgress is used, as a floor id. A null array, or an id
		// missing from floorDic, keeps the empty-string default.
		if (data.mainStoryProgress != null && YPData.floors.floorDic.ContainsKey(data.mainStoryProgress[0]))
		{
			lastFloorName = YPData.floors.floorDic[data.mainStoryProgress[0]].floorName;
		}
		// Sums over main-story stages only. For example, two stages of 5 floors with 3 and 5
		// floors in completedFloorIdList give completedFloorCount 8 and totalFloorCount 10.
		foreach (ZoneLevelData stage in YPData.floors.zoneLevelDic.Values)
		{
			if (stage.stageType == StageType.MAIN_STORY)
			{
				totalFloorCount += stage.floorList.Count;
				completedFloorCount += stage.floorList.FindAll(floor => YPData.floors.completedFloorIdList.Contains(floor.floorId)).Count;
			}
		}

		// topUsedFriend itself is dereferenced, so it must be non-null. With an empty uid the
		// friend fields stay null or 0, and topUsedFriendCard stays null.
		if (!string.IsNullOrEmpty(data.topUsedFriend.uid))
		{
			topUsedFriendUid = data.topUsedFriend.uid;
			topUsedFriendName = data.topUsedFriend.name;
			topUsedFriendStatus = data.topUsedFriend.status;
			topUsedFriendLevel = data.topUsedFriend.level;
			topUsedFriendUseCount = data.topUsedFriend.useCount;
			topUsedFriendLastLogin = data.topUsedFriend.lastLogin;
			topUsedFriendCard = new Card(data.topUsedFriend.friendCard);
		}
	}
}
