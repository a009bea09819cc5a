/// <summary>
/// Groups chat-related types: a fixed set of views, each with a name and a zone id, and enums for
/// stage kinds and zone kinds.
/// </summary>
public static class ChatType
{
	/// <summary>
	/// The private constructor makes the 17 static instances the only views, so views can be
	/// compared by reference. ToString gives the name, which ChatPath lowercases into paths.
	/// </summary>
	public class View
	{
		public static readonly View Main = new View(0, "Main");
		public static readonly View Advertising = new View(1, "Advertising");
		public static readonly View Battle = new View(2, "Battle");
		public static readonly View BattlePreview = new View(3, "BattlePreview");
		public static readonly View CardView = new View(4, "CardView");
		public static readonly View ChooseHelper = new View(5, "ChooseHelper");
		public static readonly View Community = new View(6, "Community");
		public static readonly View CommunityFriend = new View(7, "CommunityFriend");
		public static readonly View CommunityMailBox = new View(8, "CommunityMailBox");
		public static readonly View CommunityReward = new View(9, "CommunityReward");
		public static readonly View Inventory = new View(10, "Inventory");
		public static readonly View Sell = new View(11, "Sell");
		public static readonly View Shop = new View(12, "Shop");
		public static readonly View Stage = new View(13, "Stage");
		public static readonly View Stone = new View(14, "Stone");
		public static readonly View Summon = new View(15, "Summon");
		public static readonly View Team = new View(16, "Team");

		public readonly string name;
		private readonly int _zoneId;

		private View(int zoneId, string name)
		{
			_zoneId = zoneId;
			this.name = name;
		}

		/// <summary>
		/// Zone ids run from 0 for Main to 16 for Team, in declaration order.
		/// </summary>
		public int GetzoneID()
		{
			return _zoneId;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public enum StageType
	{
		/// <summary>
		/// Member values follow declaration order, so BIWEEKLY is 0 and DAILY_LIMIT, the last
		/// member, is 20.
		/// </summary>
		BIWEEKLY, CLOSED, DAILY, HIDDEN, LOCKED_ONEOFF, LOCKED_WEEKLY, NORMAL, ONE_OFF, RANGE, SPECIFIC_ONEOFF, STORY,
		TESTING, TUTORIAL, UNLIMITED, UNLOCK_BY_CONDITION, UNLOCK_PER_DAY, URGENT, WEEKDAY, WEEKEND, WEEKLY, DAILY_LIMIT,
	}

	public enum ZoneType
	{
		FIRE, WATER, WIND, THUNDER, DOOR, STORY, URGENT,
	}
}
