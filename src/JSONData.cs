/*
 * Turns server responses into plain data objects for a game client: user profiles, cards, friends,
 * skill and monster definitions, stages, floors, items, rewards and missions. The code reads two
 * input shapes. One is a LitJson JsonData object read by key through ParseJSON. The other is a
 * compact delimited string read by field position through ParseCustomArray and its variants, where
 * '|' separates top-level fields and '#', ',', '@', '^', '%' and '&' separate nested lists.
 * Numbers mostly go through ObjectParser after a string piece is cast to JsonData, though a few
 * spots call int.Parse directly. Objects are filled in place after construction, so any field a
 * call does not touch keeps what it held before. UserDataExtend builds on UserDataDetail, which
 * builds on UserDataBasic; each ParseJSON calls its base before reading its own keys, and the user
 * parsers create Card objects for helper and owned cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
public class JSONData
{
	
	/// <summary>
	/// Global limits and settings read from a JSON object. maxLevel, inventoryCapacity and
	/// friendsCapacity are read unconditionally. Each other key is read only when present, so a
	/// missing key leaves its field at its previous value (0 on a fresh object).
	/// </summary>
	public class GlobalSetting
	{
		public int maxLevel;
		public int inventoryCapacity;
		public int friendsCapacity;
		public string disableEncry;
		public int friendPtLuckyDraw;
		public int diamondLuckyDraw;
		public int diamondExtendFriendCapacity;
		public int diamondExtendInventory;
		public int diamondFloorRetry;
		public int diamondRestoreStamina;
		
		public GlobalSetting(){}
		
		public void ParseJSON(JsonData data)
		{
			maxLevel 			= ObjectParser.IntParse(data["maxLevel"]);
			inventoryCapacity	= ObjectParser.IntParse(data["inventoryCapacity"]);
			friendsCapacity 	= ObjectParser.IntParse(data["friendsCapacity"]);
			// disableEncry is fed from the short key "DE", not from a key matching the field name.
			if(data["DE"] != null) { disableEncry = (string)data["DE"]; }
			if(data["friendPtLuckyDraw"] != null) { friendPtLuckyDraw = ObjectParser.IntParse(data["friendPtLuckyDraw"]); }
			if(data["diamondLuckyDraw"] != null) { diamondLuckyDraw = ObjectParser.IntParse(data["diamondLuckyDraw"]); }
			if(data["diamondExtendFriendCapacity"] != null) { diamondExtendFriendCapacity = ObjectParser.IntParse(data["diamondExtendFriendCapacity"]); }
			if(data["diamondExtendInventory"] != null) { diamondExtendInventory = ObjectParser.IntParse(data["diamondExtendInventory"]); }
			if(data["diamondFloorRetry"] != null) { diamondFloorRetry = ObjectParser.IntParse(data["diamondFloorRetry"]); }
			if(data["diamondRestoreStamina"] != null) { diamondRestoreStamina = ObjectParser.IntParse(data["diamondRestoreStamina"]); }
		}
	}
	
	/// <summary>
	/// One card's stats, filled by one of four parsers, each expecting a different source layout.
	/// Fields a parser does not read stay as they were.
	/// </summary>
	public class Card
	{
		public int cardId;
		public int monsterId;
		public int level;
		public int exp;
		public int awakeSkillLV;
		public int skillLevel;
		public int skillExp;
		public int atkAP;
		public int hpAP;
		public int recAP;
		public int unassignAP;
		public int isDiamondDraw;
		public int created;
		
		public Card(){}
		
		public void ParseJSON(JsonData data)
		{
			// cardId is optional in the JSON form and keeps its previous value when absent, while
			// every other key below is read unconditionally.
			if(data["cardId"] != null)
			{
				cardId 		= ObjectParser.IntParse(data["cardId"]);
			}
			monsterId 		= ObjectParser.IntParse(data["monsterId"]);
			level 			= ObjectParser.IntParse(data["level"]);
			exp 			= ObjectParser.IntParse(data["exp"]);
			awakeSkillLV 	= ObjectParser.IntParse(data["awakeSkillLV"]);
			skillLevel 		= ObjectParser.IntParse(data["skillLevel"]);
			skillExp 		= ObjectParser.IntParse(data["skillExp"]);
			created 		= ObjectParser.IntParse(data["created"]);
			atkAP 			= ObjectParser.IntParse(data["atkAP"]);
			hpAP 			= ObjectParser.IntParse(data["hpAP"]);
			recAP 			= ObjectParser.IntParse(data["recAP"]);
			unassignAP 		= ObjectParser.IntParse(data["unassignAP"]);
			isDiamondDraw   = ObjectParser.IntParse(data["isDiamondDraw"]);
		}
		
		/// <summary>
		/// '|'-separated layout: created, cardId, monsterId, level, exp, awakeSkillLV, skillLevel,
		/// skillExp, then optionally atkAP, hpAP, recAP, unassignAP, isDiamondDraw. At least 8
		/// fields are needed. Once a ninth is present, all 13 must be, because indices 9 to 12 are
		/// then read without further checks.
		/// </summary>
		public void ParseCustomArray(string str)
		{
			string[] array 	= str.Split('|');
			// created sits first in this layout, unlike the JSON form where it is just another
			// key.
			created 		= ObjectParser.IntParse((JsonData)array[0]);
			cardId 			= ObjectParser.IntParse((JsonData)array[1]);
			monsterId 		= ObjectParser.IntParse((JsonData)array[2]);
			level 			= ObjectParser.IntParse((JsonData)array[3]);
			exp 			= ObjectParser.IntParse((JsonData)array[4]);
			awakeSkillLV 	= ObjectParser.IntParse((JsonData)array[5]);
			skillLevel 		= ObjectParser.IntParse((JsonData)array[6]);
			skillExp 		= ObjectParser.IntParse((JsonData)array[7]);
			if(array.Length > 8)
			{
				atkAP 			= ObjectParser.IntParse((JsonData)array[8]);
				hpAP 			= ObjectParser.IntParse((JsonData)array[9]);
				recAP 			= ObjectParser.IntParse((JsonData)array[10]);
				unassignAP 		= ObjectParser.IntParse((JsonData)array[11]);
				isDiamondDraw 	= ObjectParser.IntParse((JsonData)array[12]);
			}
		}
		
		/// <summary>
		/// '#'-separated short card form in the order cardId, monsterId, exp, level, skillLevel,
		/// awakeSkillLV, so exp comes before level, unlike ParseCustomArray. A null or empty
		/// string, or one with fewer than 6 parts, leaves the card untouched.
		/// </summary>
		public void ParsePorfotlioCard(string str)
		{
			if(!string.IsNullOrEmpty(str))
			{
				string[] array 	= str.Split('#');
				if(array.Length >= 6)
				{
					cardId 			= ObjectParser.IntParse((JsonData)array[0]);
					monsterId 		= ObjectParser.IntParse((JsonData)array[1]);
					exp 			= ObjectParser.IntParse((JsonData)array[2]);
					level 			= ObjectParser.IntParse((JsonData)array[3]);
					skillLevel 		= ObjectParser.IntParse((JsonData)array[4]);
					awakeSkillLV 	= ObjectParser.IntParse((JsonData)array[5]);
				}
			}
		}
		/// <summary>
		/// Uses the same first six '#' fields and order as ParsePorfotlioCard, plus optional
		/// extras. A seventh part sets skillExp. Any eighth part means the four AP values at
		/// indices 7 to 10 are all read, so such a string needs at least 11 parts. isDiamondDraw
		/// and created are never set here.
		/// </summary>
		public void ParseLeaderBoardCard(string str)
		{
			if(!string.IsNullOrEmpty(str))
			{
				string[] array 	= str.Split('#');
				if(array.Length >= 6)
				{
					cardId 			= ObjectParser.IntParse((JsonData)array[0]);
					monsterId 		= ObjectParser.IntParse((JsonData)array[1]);
					exp 			= ObjectParser.IntParse((JsonData)array[2]);
					level 			= ObjectParser.IntParse((JsonData)array[3]);
					skillLevel 		= ObjectParser.IntParse((JsonData)array[4]);
					awakeSkillLV 	= ObjectParser.IntParse((JsonData)array[5]);
					if(array.Length > 6)
					{
						skillExp 			= ObjectParser.IntParse((JsonData)array[6]);
					}
					if(array.Length > 7)
					{
						atkAP 		= ObjectParser.IntParse((JsonData)array[7]);
						hpAP 		= ObjectParser.IntParse((JsonData)array[8]);
						recAP 		= ObjectParser.IntParse((JsonData)array[9]);
						unassignAP 	= ObjectParser.IntParse((JsonData)array[10]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Profile fields shared by the friend and account types. ParseJSON reads keyed JSON and
	/// ParseCustomArray reads a '|' string.
	/// </summary>
	public class UserDataBasic
	{
		public string uid;
		public string name;
		public string statusMessage;
		public string code;
		public int timezone;
		public int lastLogin;
		public int loginCount;
		public int level;
		public int exp;
		public int friendCount;
		public int friendCapacity;
		public int helperCardId;
		public int diamondDrawTotal;
		public Card helperCardObj;
		public string loginType;
		
		
		public UserDataBasic(){}
		
		/// <summary>
		/// Every key except loginType is optional, and an absent key leaves its field as it was.
		/// </summary>
		public void ParseJSON(JsonData data)
		{
			if(data["uid"] != null)
				uid = (string)data["uid"];
			if(data["name"] != null)
				name = (string)data["name"];
			if(data["code"] != null)
				code = (string)data["code"];
			// statusMessage is fed from the "statusCaption" key.
			if(data["statusCaption"] != null)
				statusMessage = (string)data["statusCaption"];
			if(data["timezone"] != null)
				timezone = ObjectParser.IntParse(data["timezone"]);
			if(data["lastLogin"] != null)
				lastLogin = ObjectParser.IntParse(data["lastLogin"]);
			if(data["loginCount"] != null)
				loginCount = ObjectParser.IntParse(data["loginCount"]);
			if(data["level"] != null)
				level = ObjectParser.IntParse(data["level"]);
			if(data["exp"] != null)
				exp = ObjectParser.IntParse(data["exp"]);
			if(data["friendCount"] != null)
				friendCount = ObjectParser.IntParse(data["friendCount"]);
			if(data["friendCapacity"] != null)
				friendCapacity = ObjectParser.IntParse(data["friendCapacity"]);
			// Only helperCardId is reset before its optional read. A response without the key
			// therefore clears any earlier helper, while other absent keys keep their earlier
			// values.
			helperCardId = 0;
			if(data["helperCardId"] != null)
				helperCardId = ObjectParser.IntParse(data["helperCardId"]);
			if(data["diamondDrawTotal"] != null)
				diamondDrawTotal = ObjectParser.IntParse(data["diamondDrawTotal"]);
			loginType = (string)data["loginType"];
		}
		
		/// <summary>
		/// Needs at least 12 '|' fields; with fewer, nothing is assigned. Field 2 is skipped, and
		/// statusMessage, code and loginCount are not set. Numbers here use int.Parse, which throws
		/// FormatException on an empty or non-numeric field.
		/// </summary>
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			if(array.Length >= 12)
			{
				uid = array[0];
				name = array[1];
				timezone = int.Parse(array[3]);
				lastLogin = int.Parse(array[4]);
				level = int.Parse(array[5]);
				exp = int.Parse(array[6]);
				friendCount = int.Parse(array[7]);
				friendCapacity = int.Parse(array[8]);
				helperCardId = int.Parse(array[9]);
				
				// The helper card is '^'-separated in the order cardId, monsterId, level, exp,
				// awakeSkillLV, skillLevel, which differs from the '#' helper layout in
				// FriendData. helperCardObj is always replaced and stays all zeros when fewer than
				// 6 parts arrive.
				string[] helperCardArray = array[10].Split('^');
				helperCardObj = new Card();
				if(helperCardArray.Length >= 6)
				{
					helperCardObj.cardId 		= int.Parse(helperCardArray[0]);
					helperCardObj.monsterId 	= int.Parse(helperCardArray[1]);
					helperCardObj.level 		= int.Parse(helperCardArray[2]);
					helperCardObj.exp 			= int.Parse(helperCardArray[3]);
					helperCardObj.awakeSkillLV 	= int.Parse(helperCardArray[4]);
					helperCardObj.skillLevel 	= int.Parse(helperCardArray[5]);
					// skillExp needs a 7th part. The AP trio is read only when at least 10 parts
					// exist, and unassignAP is never set from this layout.
					if(helperCardArray.Length > 6)
						helperCardObj.skillExp 		= int.Parse(helperCardArray[6]);
					if(helperCardArray.Length > 9)
					{
						helperCardObj.atkAP 		= int.Parse(helperCardArray[7]);
						helperCardObj.hpAP 			= int.Parse(helperCardArray[8]);
						helperCardObj.recAP 		= int.Parse(helperCardArray[9]);
					}
				}
				loginType = array[11];
			}
		}
	}
	
	/// <summary>
	/// A friend, friend request or other listed user. Its ParseCustomArray hides the base one and
	/// picks a layout from the field count.
	/// </summary>
	public class FriendData : UserDataBasic
	{
		public bool isBanned;
		public int friendType;
		public int earnFriendPoint;
		public string fbUid;
		public int created;
		public long requestTimeStamp;
		public int usedTimes;
		
		/// <summary>
		/// Chooses a layout from the '|' field count. 11 or 12 fields is the short friend form. 14
		/// or 15 fields adds friendCount, friendCapacity and earnFriendPoint. Any other count is
		/// read as the request form, with requestTimeStamp at index 1. In every form the optional
		/// last field is usedTimes. Whatever the branch, the helper card string must split into at
		/// least 6 '#' parts, because indices 0 to 5 are read unconditionally afterwards.
		/// </summary>
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			string[] helperCardArray = null;
			int arrayLength = array.Length;
			// uid is index 0 in all three forms, so it is read before branching.
			uid = array[0];
			if(array.Length == 11 || array.Length == 12)
			{
				name 			= array[1];
				statusMessage 	= array[2];
				lastLogin 		= ObjectParser.IntParse((JsonData)array[3]);
				level 			= ObjectParser.IntParse((JsonData)array[4]);
				// Only the value 1 counts as banned; 0 or any other number gives false.
				isBanned 		= ObjectParser.IntParse((JsonData)array[5]) == 1 ? true : false;
				helperCardId 	= ObjectParser.IntParse((JsonData)array[6]);
				helperCardArray = array[7].Split('#');
				friendType 		= ObjectParser.IntParse((JsonData)array[8]);
				fbUid 			= array[9];
				created 		= ObjectParser.IntParse((JsonData)array[10]);
				if(array.Length > 11)
				{
					usedTimes 	= ObjectParser.IntParse((JsonData)array[11]);
				}
			}
			else if(array.Length == 14 || array.Length == 15)
			{
				name 			= array[1];
				statusMessage 	= array[2];
				lastLogin 		= ObjectParser.IntParse((JsonData)array[3]);
				level 			= ObjectParser.IntParse((JsonData)array[4]);
				friendCount 	= ObjectParser.IntParse((JsonData)array[5]);
				friendCapacity 	= ObjectParser.IntParse((JsonData)array[6]);
				isBanned 		= ObjectParser.IntParse((JsonData)array[7]) == 1 ? true : false;
				helperCardId 	= ObjectParser.IntParse((JsonData)array[8]);
				helperCardArray = array[9].Split('#');
				friendType 		= ObjectParser.IntParse((JsonData)array[10]);
				fbUid 			= array[11];
				created 		= ObjectParser.IntParse((JsonData)array[12]);
				earnFriendPoint = ObjectParser.IntParse((JsonData)array[13]);
				if(array.Length > 14)
				{
					usedTimes 	= ObjectParser.IntParse((JsonData)array[14]);
				}
			}
			else
			{
				
				// Request form, e.g. a 10-field string: uid, requestTimeStamp, name,
				// statusMessage, lastLogin, level, isBanned, helperCardId, helper card, usedTimes.
				// It needs at least 9 fields. friendType, fbUid, created and earnFriendPoint are
				// not set here.
				requestTimeStamp= ObjectParser.IntParse((JsonData)array[1]);
				name 			= array[2];
				statusMessage 	= array[3];
				lastLogin 		= ObjectParser.IntParse((JsonData)array[4]);
				level 			= ObjectParser.IntParse((JsonData)array[5]);
				isBanned	 	= ObjectParser.IntParse((JsonData)array[6]) == 1 ? true : false;
				helperCardId 	= ObjectParser.IntParse((JsonData)array[7]);
				helperCardArray = array[8].Split('#');
				if(array.Length > 9)
				{
					usedTimes 	= ObjectParser.IntParse((JsonData)array[9]);
				}
			}
			// The helper card order is cardId, monsterId, exp, level, skillLevel, awakeSkillLV,
			// matching Card.ParseLeaderBoardCard. skillExp needs a 7th part, the AP trio needs at
			// least 10 parts, and unassignAP is left unset.
			helperCardObj = new Card();
			helperCardObj.cardId 		= ObjectParser.IntParse((JsonData)helperCardArray[0]);
			helperCardObj.monsterId 	= ObjectParser.IntParse((JsonData)helperCardArray[1]);
			helperCardObj.exp 			= ObjectParser.IntParse((JsonData)helperCardArray[2]);
			helperCardObj.level 		= ObjectParser.IntParse((JsonData)helperCardArray[3]);
			helperCardObj.skillLevel 	= ObjectParser.IntParse((JsonData)helperCardArray[4]);
			helperCardObj.awakeSkillLV 	= ObjectParser.IntParse((JsonData)helperCardArray[5]);
			if(6 < helperCardArray.Length)
				helperCardObj.skillExp 	= ObjectParser.IntParse((JsonData)helperCardArray[6]);
			if(9 < helperCardArray.Length)
			{
				helperCardObj.atkAP 		= ObjectParser.IntParse((JsonData)helperCardArray[7]);
				helperCardObj.hpAP 			= ObjectParser.IntParse((JsonData)helperCardArray[8]);
				helperCardObj.recAP 		= ObjectParser.IntParse((JsonData)helperCardArray[9]);
			}
		}
	}
	
	/// <summary>
	/// The user's full account record: the base profile plus coin, diamond, stamina, teams and
	/// notification counters. It declares its own diamondDrawTotal, which hides the base field of
	/// that name, so base.ParseJSON fills one copy and this ParseJSON fills the other.
	/// </summary>
	public class UserDataDetail : UserDataBasic
	{
		public string session;
		public int created;
		public int updated;
		public string language;
		public int coin;
		public int diamond;
		public int ring;
		public int friendPoint;
		public int diamondDrawTotal;
		public int inventoryCapacity;
		public int cardCount;
		public int currentStamina;
		public int maxStamina;
		public long lastStaminaRecharge;
		public int eventStamina;
		public int maxEventStamina;
		public long servertime;
		public string localDateTime;
		public int teamSize;
		public int teamNumber;
		public int urgentGroup;
		public int[][] teams;
		public int newFriend;
		public int newFdRequest;
		public int newReward;
		public int newMissionReward;
		public int newMessage;
		public int dailyUpdateExpire;
		public int rechargeStaminaInSecond;
		
		
		public UserDataDetail(){}
		
		/// <summary>
		/// This method hides the base ParseJSON rather than overriding it, so a call through a
		/// UserDataBasic reference runs only the base part. The base fields are read first, and
		/// this class's own keys are then layered onto the same object.
		/// </summary>
		public void ParseJSON(JsonData data)
		{
			base.ParseJSON(data);
			// The default of 600 applies whenever the response omits staminaRestoreCountdown,
			// replacing any earlier value rather than keeping it.
			rechargeStaminaInSecond = 600;
			if(data["staminaRestoreCountdown"] != null)
			{
				rechargeStaminaInSecond = 	ObjectParser.IntParse(data["staminaRestoreCountdown"]);
			}
			if(data["session"] != null)
				session = (string)data["session"];
			created = ObjectParser.IntParse(data["created"]);
			updated = ObjectParser.IntParse(data["updated"]);
			language = (string)data["locale"];
			coin = ObjectParser.IntParse(data["coin"]);
			diamond = ObjectParser.IntParse(data["diamond"]);
			// ring is reset to 0 before its optional read, so a missing key means zero rather than
			// a stale count.
			ring = 0;
			if(data["ring"] != null)
				ring = ObjectParser.IntParse(data["ring"]);
			friendPoint = ObjectParser.IntParse(data["friendPoint"]);
			diamondDrawTotal = ObjectParser.IntParse(data["diamondDrawTotal"]);
			inventoryCapacity = ObjectParser.IntParse(data["inventoryCapacity"]);
			cardCount = ObjectParser.IntParse(data["cardCount"]);
			currentStamina = ObjectParser.IntParse(data["currentStamina"]);
			maxStamina = ObjectParser.IntParse(data["maxStamina"]);
			lastStaminaRecharge = ObjectParser.LongParse(data["lastStaminaRecharge"]);
			urgentGroup = ObjectParser.IntParse(data["urgentStageGroup"]);
			
			servertime = ObjectParser.LongParse(data["servertime"]);
			localDateTime = (string)data["localDateTime"];
			teamSize = ObjectParser.IntParse(data["teamSize"]);
			teamNumber = ObjectParser.IntParse(data["teamNumber"]);
			// teamList uses '|' between teams and ',' between card ids. "1,2,3|4,5,|" gives three
			// slots: [1,2,3]; [4,5,0], where the empty piece after the trailing comma stays 0; and
			// null, because an empty team segment leaves its row unallocated. Code reading teams
			// must allow null rows.
			if(data["teamList"] != null)
			{
				string[] teamsArray = ((string)data["teamList"]).Split('|');
				teams = new int[teamsArray.Length][];
				for(int i=0;i<teamsArray.Length;i++)
				{
					if(teamsArray[i].Length >0)
					{
						string[] cardsArray = teamsArray[i].Split(',');
						teams[i] = new int[cardsArray.Length];
						for(int x=0;x<cardsArray.Length;x++)
						{
							if(cardsArray[x].Length>0)
							{
								teams[i][x] = int.Parse(cardsArray[x]);
							}
						}
					}
				}
			}
			else
			{
				// A missing teamList yields an empty array rather than null.
				teams = new int[0][];
			}
			// The counters are refreshed only when notificationList is present; otherwise they
			// keep their earlier values.
			if(data["notificationList"] != null)
			{
				JsonData nData = data["notificationList"];
				newFriend 			= ObjectParser.IntParse(nData["newFriend"]);
				newFdRequest 		= ObjectParser.IntParse(nData["newFdRequest"]);
				newReward 			= ObjectParser.IntParse(nData["newReward"]);
				newMissionReward	= ObjectParser.IntParse(nData["newMissionReward"]);
				newMessage			= ObjectParser.IntParse(nData["newMessage"]);
			}
			if(data["dailyUpdateExpire"] != null)
				dailyUpdateExpire = ObjectParser.IntParse(data["dailyUpdateExpire"]);
		}
	}
	
	/// <summary>
	/// Client preferences. Four flags start true, so a preference block lacking their keys leaves
	/// them on; the rest default to false or zero.
	/// </summary>
	public class SettingForJson
	{
		public float MusicVolume;
		public float SfxVolume;
		public bool isEvolAnimation;
		public bool isSkipBattle;
		public bool isShowStatusBar = true;
		public bool isNotification = true;
		public bool isFilterInfo = true;
		public bool isSkillConfirm = true;
		public bool previewStyle;
		public int urgerntGrpID;
		public SettingForJson(){}
	}
	
	/// <summary>
	/// Full login payload: the base user plus progress id lists, owned cards, items, preferences
	/// and score lists. The user record is read from the "user" key of a wrapper object.
	/// </summary>
	public class UserDataExtend : UserDataDetail
	{
		public int[] completedFloorIds;
		public int[] completedStageIds;
		public int[] playedFloorIds;
		public int[] lockedFloorIds;
		public int[] collectedMonsterIds;
		public int[] appearedMonsterIds;
		public Dictionary<int, int> dailyPlayedStageIds;
		public Card[] cards;
		public SettingForJson preference;
		public int[] favouriteCardIds;
		public int[] topDisplayCardIds;
		public UserItem[] userItem;
		public FloorStat[] floorStat;
		public StageEventScore[] stageEventScore;
		public StageEventScore[] tournamentEventScore;
		public int[] stageUnlocked;

		public struct FloorStat
		{
			public int floorID;
			public long score;
			public string rank;
		}

		public struct StageEventScore
		{
			public int stageID;
			public int score;
		}
		
		/// <summary>
		/// Expects the top-level keys "user", "userData", "userItems" and "cards". Each optional
		/// list under userData is assigned only when its key is present, so absent ones keep their
		/// prior values (null on a new object). cards is the exception and becomes an empty array
		/// when missing.
		/// </summary>
		public void ParseJSON(JsonData data)
		{
			base.ParseJSON(data["user"]);
			
			if(data["userData"] != null)
			{
				if(data["userData"]["completedFloorIds"] != null)
				{
					completedFloorIds = ObjectParser.ArrayParseInt(data["userData"]["completedFloorIds"]);
				}
				if(data["userData"]["completedStageIds"] != null)
				{
					completedStageIds = ObjectParser.ArrayParseInt(data["userData"]["completedStageIds"]);
				}
				if(data["userData"]["playedFloorIds"] != null)
				{
					playedFloorIds = ObjectParser.ArrayParseInt(data["userData"]["playedFloorIds"]);
				}
				if(data["userData"]["lockedFloorIds"] != null)
				{
					lockedFloorIds = ObjectParser.ArrayParseInt(data["userData"]["lockedFloorIds"]);
				}
				if(data["userData"]["collectedMonsterIds"] != null)
				{
					collectedMonsterIds = ObjectParser.ArrayParseInt(data["userData"]["collectedMonsterIds"]);
				}
				if(data["userData"]["appearedMonsterIds"] != null)
				{
					appearedMonsterIds = ObjectParser.ArrayParseInt(data["userData"]["appearedMonsterIds"]);
				}
				if(data["userData"]["myFavourite"] != null)
				{
					favouriteCardIds = ObjectParser.ArrayParseInt(data["userData"]["myFavourite"]);
				}
				if(data["userData"]["topDisplay"] != null)
				{
					topDisplayCardIds = ObjectParser.ArrayParseInt(data["userData"]["topDisplay"]);
				}
				// Each key of the dailyPlayedStageIds object becomes a dictionary key and its
				// value the count, e.g. {"101":2,"205":1} gives 101→2 and 205→1. Both go through
				// int.Parse, and Dictionary.Add throws if two entries parse to the same key.
				if(data["userData"]["dailyPlayedStageIds"] != null)
				{
					dailyPlayedStageIds = new Dictionary<int, int>();
					
					JsonData dailyStageDict = data["userData"]["dailyPlayedStageIds"];
					
					for(int i = 0; i < dailyStageDict.Count; ++i)
					{
						int count = int.Parse(dailyStageDict[i].ToString());
						int key = int.Parse(dailyStageDict.GetKey(i));
						dailyPlayedStageIds.Add(key, count);
					}
				}
				// preference is rebuilt from scratch on each call. When the block is absent it
				// stays null, so readers must check it before use.
				preference = null;
				if(data["userData"]["preference"] != null)
				{
					preference = new SettingForJson();
					JsonData preferenceData = data["userData"]["preference"];
					if(preferenceData["music"] != null)
					{
						// The volume values arrive as doubles and are narrowed to float.
						preference.MusicVolume = (float)(double)ObjectParser.DoubleParse(preferenceData["music"]);
					}
					
					if(preferenceData["soundEffect"] != null)
					{
						preference.SfxVolume = (float)(double)ObjectParser.DoubleParse(preferenceData["soundEffect"]);
					}

					if(preferenceData["previewStyle"] != null)
					{
						// These flags treat 0 as false and any other integer as true.
						preference.previewStyle = ObjectParser.IntParse(preferenceData["previewStyle"]) == 0 ? false:true;
					}

					if(preferenceData["statusBar"] != null)
					{
						preference.isShowStatusBar = ObjectParser.IntParse(preferenceData["statusBar"]) == 0 ? false:true;
					}
					
					if(preferenceData["notification"] != null)
					{
						preference.isNotification = ObjectParser.IntParse(preferenceData["notification"]) == 0 ? false:true;
					}
					
					if(preferenceData["filterProfile"] != null)
					{
						preference.isFilterInfo = ObjectParser.IntParse(preferenceData["filterProfile"]) == 0 ? false:true;
					}
					
					if(preferenceData["skillConfirmation"] != null)
					{
						preference.isSkillConfirm = ObjectParser.IntParse(preferenceData["skillConfirmation"]) == 0 ? false:true;
					}
					
					if(preferenceData["evolveAnimation"] != null)
					{
						preference.isEvolAnimation = ObjectParser.IntParse(preferenceData["evolveAnimation"]) == 0 ? false:true;
					}
					
					if(preferenceData["isSkipBattle"] != null)
					{
						preference.isSkipBattle = ObjectParser.IntParse(preferenceData["isSkipBattle"]) == 0 ? false : true;
					}
					
					if(preferenceData["urgentGroup"] != null)
					{
						preference.urgerntGrpID = ObjectParser.IntParse(preferenceData["urgentGroup"]);
					}
				}
				// Each floorStat entry is "floorID|score|rank", e.g. "12|35000|S" gives floorID
				// 12, score 35000 and rank "S". An entry with fewer than 3 parts leaves its slot
				// as the default struct (0, 0, null), so the array length always matches the input
				// count. The callback's second argument is used as the slot index.
				if(data["userData"]["floorStat"] != null)
				{
					string[] floorStatArray = ObjectParser.ArrayParseString(data["userData"]["floorStat"]);
					floorStat = new FloorStat[floorStatArray.Length];
					floorStatArray.ForEach( (res, i)=> 
					{
						string[] tempArray = res.Split('|');
						if(tempArray.Length >= 3)
						{
							floorStat[i].floorID = ObjectParser.IntParse((JsonData)tempArray[0]);
							floorStat[i].score = ObjectParser.IntParse((JsonData)tempArray[1]);
							floorStat[i].rank = tempArray[2];
						}
					});
				}
				// eventScore and tournamentScore both hold "stageID|score" pairs and fill their
				// StageEventScore arrays the same way; entries with fewer than 2 parts stay at
				// zero.
				if(data["userData"]["eventScore"] != null)
				{
					string[] tempStageScore = ObjectParser.ArrayParseString(data["userData"]["eventScore"]);
					stageEventScore = new StageEventScore[tempStageScore.Length];
					tempStageScore.ForEach( (res, i)=> 
					{
						string[] tempArray = res.Split('|');
						if(tempArray.Length >= 2)
						{
							stageEventScore[i].stageID	= ObjectParser.IntParse((JsonData)tempArray[0]);
							stageEventScore[i].score 	= ObjectParser.IntParse((JsonData)tempArray[1]);
						}
					});
				}
				if(data["userData"]["tournamentScore"] != null)
				{
					string[] tempStageScore = ObjectParser.ArrayParseString(data["userData"]["tournamentScore"]);
					tournamentEventScore = new StageEventScore[tempStageScore.Length];
					tempStageScore.ForEach( (res, i)=> 
					{
						string[] tempArray = res.Split('|');
						if(tempArray.Length >= 2)
						{
							tournamentEventScore[i].stageID		= ObjectParser.IntParse((JsonData)tempArray[0]);
							tournamentEventScore[i].score 		= ObjectParser.IntParse((JsonData)tempArray[1]);
						}
					});
				}
				if(data["userData"]["unlockedStageIds"] != null)
				{
					stageUnlocked = ObjectParser.ArrayParseInt(data["userData"]["unlockedStageIds"]);
				}
			}
			
			if(data["userItems"] != null)
			{
				// A UserItem is created for every position, so a null entry still yields an item
				// with zeroed fields instead of a null slot.
				userItem = new UserItem[data["userItems"].Count];
				for(int i=0;i<userItem.Length;i++)
				{
 					userItem[i] = new UserItem();
					if(data["userItems"][i] != null)
					{
						userItem[i].ParseCustomArray((string)data["userItems"][i]);
					}
				}
			}
			if(data["cards"] != null)
			{
				// Each card string uses the '|' layout of Card.ParseCustomArray.
				cards = new Card[data["cards"].Count];
				for(int i=0;i<cards.Length;i++)
				{
					cards[i] = new Card();
					if(data["cards"][i] != null)
					{
						cards[i].ParseCustomArray((string)data["cards"][i]);
					}
				}
			}
			else
			{
				cards = new Card[0];
			}
		}
	}
	
	/// <summary>
	/// Monster skill definition read from fixed '|' positions 0 to 10, where field 10 holds the
	/// parameter table.
	/// </summary>
	public class MonsterSkillData
	{
		public int id;
		public int iconId;
		public int buffId;
		public int skillType;
		public int typeId;
		public int bonusType;
		public int maxLv;
		public int maxCd;
		public int minCd;
		public int category;
		public float[][] param;
		public bool enabled;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			buffId = ObjectParser.IntParse((JsonData)array[2]);
			skillType = ObjectParser.IntParse((JsonData)array[3]);
			typeId = ObjectParser.IntParse((JsonData)array[4]);
			bonusType = ObjectParser.IntParse((JsonData)array[5]);
			maxLv = ObjectParser.IntParse((JsonData)array[6]);
			maxCd = ObjectParser.IntParse((JsonData)array[7]);
			minCd = ObjectParser.IntParse((JsonData)array[8]);
			category = ObjectParser.IntParse((JsonData)array[9]);
			// param uses '#' between rows. A row spelled exactly "null" becomes a null entry; any
			// other row is handed to CustomArrayParseFloat with ',' as separator. So
			// "1,2#null#0.5" gives three rows with the middle one null, and code reading param
			// must check each row.
			string[] paramArray = array[10].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}
		}
	}
	
	/// <summary>
	/// Enemy skill definition, with the same param table rules as MonsterSkillData and the table at
	/// field 4.
	/// </summary>
	public class EnemySkillData
	{
		public int id;
		public int iconId;
		public int typeId;
		public int category;
		public float[][] param;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			typeId = ObjectParser.IntParse((JsonData)array[2]);
			category = ObjectParser.IntParse((JsonData)array[3]);
			string[] paramArray = array[4].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}
		}
	}
	
	/// <summary>
	/// Active skill definition. skillStrengthData starts as two zero pairs, so it is not null
	/// before parsing.
	/// </summary>
	public class ActiveSkillData
	{
		public int id;
		public int iconId;
		public int typeId;
		public int maxLevel;
		public int maxCD;
		public int minCD;
		public ActiveSkillCategory activeSkillCat;
		public float[][] param;
		public float[][] skillStrengthData = new float[][]{new float[2], new float[2]};
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			typeId = ObjectParser.IntParse((JsonData)array[2]);
			maxLevel = ObjectParser.IntParse((JsonData)array[3]);
			maxCD = ObjectParser.IntParse((JsonData)array[4]);
			minCD = ObjectParser.IntParse((JsonData)array[5]);
			activeSkillCat = (ActiveSkillCategory)ObjectParser.IntParse((JsonData)array[6]);
			string[] paramArray = array[7].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}


			// Optional field 8 uses '^' between pairs and '#' inside a pair, e.g. "0.5#1^2#3"
			// gives [[0.5,1],[2,3]]; each pair needs both parts. Without field 8 the data is reset
			// to two zero pairs. A present field may hold any number of rows, including one.
			if(array.Length > 8)
			{
				string[] strengthParamArray = array[8].Split('^');
				skillStrengthData = new float[strengthParamArray.Length][];
				for(int i =0; i < strengthParamArray.Length; i++)
				{
					string[] strengthDataArray = strengthParamArray[i].Split('#');
					skillStrengthData[i] = new float[2];
					skillStrengthData[i][0] = (float)ObjectParser.DoubleParse((JsonData)strengthDataArray[0]);
					skillStrengthData[i][1] = (float)ObjectParser.DoubleParse((JsonData)strengthDataArray[1]);
				}
			}
			else
			{
				skillStrengthData = new float[2][];
				skillStrengthData[0] = new float[2];
				skillStrengthData[1] = new float[2];
			}
			
		}
	}

	/// <summary>
	/// Elimination skill definition, with the param table at field 6 and the same "null" row rule
	/// as the other skill types.
	/// </summary>
	public class EliminateSkillData
	{
		public int id;
		public int iconId;
		public int buffId;
		public int typeId;
		public int bonusType;
		public EliminateSkillCategory eliminateSkillCat;
		public float[][] param;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			buffId = ObjectParser.IntParse((JsonData)array[2]);
			typeId = ObjectParser.IntParse((JsonData)array[3]);
			bonusType = ObjectParser.IntParse((JsonData)array[4]);
			eliminateSkillCat = (EliminateSkillCategory)ObjectParser.IntParse((JsonData)array[5]);
			string[] paramArray = array[6].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}
		}
	}

	
	/// <summary>
	/// Leader skill definition, with the category at field 3 and the param table at field 4.
	/// </summary>
	public class LeaderSkillData
	{
		public int id;
		public int iconId;
		public int typeId;
		public LeaderSkillCategory leaderSkillCat;
		public float[][] param;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			typeId = ObjectParser.IntParse((JsonData)array[2]);
			leaderSkillCat = (LeaderSkillCategory)ObjectParser.IntParse((JsonData)array[3]);
			string[] paramArray = array[4].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}
		}
	}
	
	/// <summary>
	/// Fever skill definition, with the same layout as LeaderSkillData.
	/// </summary>
	public class FeverSkillData
	{
		public int id;
		public int iconId;
		public int typeId;
		public FeverSkillCategory feverSkillCat;
		public float[][] param;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			iconId = ObjectParser.IntParse((JsonData)array[1]);
			typeId = ObjectParser.IntParse((JsonData)array[2]);
			feverSkillCat = (FeverSkillCategory)ObjectParser.IntParse((JsonData)array[3]);
			string[] paramArray = array[4].Split('#');
			param = new float[paramArray.Length][];
			for(int i=0;i<param.Length;i++)
			{
				if(paramArray[i] == "null")
				{
					param[i] = null;
				}
				else
				{
					param[i] = ObjectParser.CustomArrayParseFloat(paramArray[i],',');
				}
			}
		}
	}
	
	/// <summary>
	/// Monster definition read from a '|' string: 27 fixed fields (indices 0 to 26), then two
	/// optional groups that switch on by field count.
	/// </summary>
	public class MonsterData
	{
		public int id;
		public string name;
		public AttributeType element;
		public int series;
		public RacialType racialType;
		public RareType	rareType;
		public int star;
		public int maxLevel;
		public int maxExp;
		public int minHP;
		public int maxHP;
		public int	minAttack;
		public int	maxAttack;
		public int	minRecover;
		public int	maxRecover;
		public int leaderSkillId;
		public int[] activeSkillIds;
		public int eliminateSkillId;
		public int teamSize;
		public GrowthType growthType;
		public int expType;
		public int baseMergeExp;
		public int incMergeExp;
		public int baseSellCoin;
		public int incSellCoin;
		public int evolveToMonsterId;
		public int[] evolveFromReqComponent;
		public bool isDisplay;
		
		public int[] CP;
		public int activeSkillCap;
		public ActiveSkillStrengthType activeSkillStrengthType;
		public int maxAP;
		public int[] apSeriesList;
		public int[] apDirectUpList;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			// id uses int.Parse directly, so it throws on an empty or non-integer first field.
			id = int.Parse(array[0]);
			name = array[1];
			element = (AttributeType)ObjectParser.IntParse((JsonData)array[2]);
			series = ObjectParser.IntParse((JsonData)array[3]);
			racialType = (RacialType)ObjectParser.IntParse((JsonData)array[4]);
			// rareType is not in the string, and every parse sets it to NORMAL.
			rareType = RareType.NORMAL;
			star = ObjectParser.IntParse((JsonData)array[5]);
			maxLevel = ObjectParser.IntParse((JsonData)array[6]);
			maxExp = ObjectParser.IntParse((JsonData)array[7]);
			minHP = ObjectParser.IntParse((JsonData)array[8]);
			maxHP = ObjectParser.IntParse((JsonData)array[9]);
			minAttack = ObjectParser.IntParse((JsonData)array[10]);
			maxAttack = ObjectParser.IntParse((JsonData)array[11]);
			minRecover = ObjectParser.IntParse((JsonData)array[12]);
			maxRecover = ObjectParser.IntParse((JsonData)array[13]);
			leaderSkillId = ObjectParser.IntParse((JsonData)array[14]);
			// Active skill ids are '#'-separated, e.g. "5#9" gives [5, 9].
			string[] activeSkillsArray = array[15].Split('#');
			activeSkillIds = new int[activeSkillsArray.Length];
			for(int i=0;i<activeSkillsArray.Length;i++)
			{
				activeSkillIds[i] = ObjectParser.IntParse((JsonData)activeSkillsArray[i]);
			}
			eliminateSkillId = ObjectParser.IntParse((JsonData)array[16]);
			teamSize = ObjectParser.IntParse((JsonData)array[17]);
			// expType sits at index 18, before growthType at 19, which is the reverse of the field
			// declaration order.
			expType = ObjectParser.IntParse((JsonData)array[18]);
			growthType = (GrowthType)ObjectParser.IntParse((JsonData)array[19]);
			baseMergeExp = ObjectParser.IntParse((JsonData)array[20]);
			incMergeExp = ObjectParser.IntParse((JsonData)array[21]);
			baseSellCoin = ObjectParser.IntParse((JsonData)array[22]);
			incSellCoin = ObjectParser.IntParse((JsonData)array[23]);
			evolveToMonsterId = ObjectParser.IntParse((JsonData)array[24]);

			// Evolution materials are ','-separated "id@count" pairs, expanded into repeated ids:
			// "101@2,205@1" yields [101, 101, 205]. An empty field gives an empty array, never
			// null. Each pair must contain '@'.
			List<int> evoComponents = new List<int>();
			
			if(array[25] != string.Empty)
			{
				string[] needComponentArray = array[25].Split(',');
				needComponentArray.ForEach( (str)=> 
				{
					string[] temp = str.Split('@');
					
					for(int i = 0; i < ObjectParser.IntParse((JsonData)temp[1]); i++)
					{
						evoComponents.Add(ObjectParser.IntParse((JsonData)temp[0]));
					}
				});
			}

			evolveFromReqComponent = evoComponents.ToArray();
			
			isDisplay = ObjectParser.IntParse((JsonData)array[26]) == 1 ? true : false;

			// Any string longer than 27 fields must carry indices 27 to 29 together: CP as a '#'
			// list, then activeSkillCap, then activeSkillStrengthType.
			if(array.Length > 27)
			{
				string[] cpArray = array[27].Split('#');
				CP = new int[cpArray.Length];
				for(int i=0;i<cpArray.Length;i++)
				{
					CP[i] = ObjectParser.IntParse((JsonData)cpArray[i]);
				}
				activeSkillCap = ObjectParser.IntParse((JsonData)array[28]);
				activeSkillStrengthType = (ActiveSkillStrengthType)ObjectParser.IntParse((JsonData)array[29]);
			}

			// Beyond 30 fields, indices 30 to 32 are required: maxAP, then two '#' lists for
			// apSeriesList and apDirectUpList. Without them these fields keep their earlier
			// values.
			if(array.Length > 30)
			{
				maxAP = ObjectParser.IntParse((JsonData)array[30]);
				
				string[] seriesArray = array[31].Split('#');
				apSeriesList = new int[seriesArray.Length];
				seriesArray.ForEach( (str, n) => 
				{
					apSeriesList[n] = ObjectParser.IntParse((JsonData)str);
				});
				
				string[] directUpArray = array[32].Split('#');
				apDirectUpList = new int[directUpArray.Length];
				directUpArray.ForEach( (str, n) => 
				{
					apDirectUpList[n] = ObjectParser.IntParse((JsonData)str);
				});
			}
		}
	}
	
	/// <summary>
	/// Stage definition read from a '|' string of 16 required fields plus an optional dailyLimit.
	/// </summary>
	public class StageData
	{
		public int id;
		public int zoneId;
		public int startDate;
		public int endDate;
		public string title;
		public int previousStageId;
		public int nextStageId;
		public int sceneId;
		public string bgmName;
		public string bossBgmName;
		public int displayOrder;
		public StageType type;
		public int typeValue;
		public LocationType locationType;
		public StageBrickType stageBrickType;
		public StageDropType stageDropType;
		public int dailyLimit;
		
		public enum LocationType { HK_TW_Macau = 0, Other = 1}
		public enum StageDropType {Normal = 0, MoneyOnly = 1}
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			zoneId = ObjectParser.IntParse((JsonData)array[1]);
			startDate = ObjectParser.IntParse((JsonData)array[2]);
			endDate = ObjectParser.IntParse((JsonData)array[3]);
			title = array[4];
			previousStageId = ObjectParser.IntParse((JsonData)array[5]);
			nextStageId = ObjectParser.IntParse((JsonData)array[6]);
			sceneId = ObjectParser.IntParse((JsonData)array[7]);
			bgmName = array[8];
			bossBgmName = array[9];
			displayOrder = ObjectParser.IntParse((JsonData)array[10]);
			// Example: a server value of 1 becomes StageType 0. The cast binds before the
			// subtraction, so the arithmetic happens on the enum value.
			type = (StageType)ObjectParser.IntParse((JsonData)array[11]) - 1; // need to minus one due to server side
			typeValue = ObjectParser.IntParse((JsonData)array[12]);
			locationType = (LocationType)ObjectParser.IntParse((JsonData)array[13]);
			stageBrickType = (StageBrickType)ObjectParser.IntParse((JsonData)array[14]);
			stageDropType = (StageDropType)ObjectParser.IntParse((JsonData)array[15]);

			// dailyLimit is reset to 0 first, so a 16-field string clears any earlier limit.
			dailyLimit = 0;
			if(array.Length > 16)
			{
				dailyLimit = ObjectParser.IntParse((JsonData)array[16]);
			}
		}
	}
	
	/// <summary>
	/// Floor definition read from a '|' string. Fields 0 to 18 are read directly. Fields 19 to 22
	/// are optional trailing fields, each skipped when missing or empty.
	/// </summary>
	public class FloorData
	{
		public class FloorItemUseData
		{
			public int itemID;
			public int qty;
		}
		
		public class StageUnlock
		{
			public int stageID;
			public int score;
		}
		
		public class FloorBuffer
		{
			public FloorBufferCat floorBufferCat;
			public FloorBufferType floorBufferType;
			public float bufferPercent;
			public int[] param;
		}

		public FloorLimit[] floorLimit;

		public struct FloorLimit
		{
			public int type;
			public int value;
		}

		public enum RankingType
		{
			NoRanking = 0,
			ShownRanking = 1,
			HiddenRanking = 2,
			TesterOnly = 3,
		}

		public int id;
		public int stageId;
		public long startTimestamp;
		public long endTimestamp;
		public string title;
		public int type;
		public int displayOrder;
		public int noOfWaves;
		public int monsterIconId;
		public int stamina;
		public int floorExp;
		public int floorCoin;
		public int showRanking;
		public bool isChallenge;
		public bool isFever;
		public int feverMode;
		public int feverBonus;
		public bool isRank;
		public string description;
		
		public FloorItemUseData itemUse;
		public StageUnlock stageUnlock;
		public FloorBuffer[] floorBuffer;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			stageId = ObjectParser.IntParse((JsonData)array[1]);
			// The timestamps are parsed with IntParse and widened to long.
			startTimestamp = ObjectParser.IntParse((JsonData)array[2]);
			endTimestamp = ObjectParser.IntParse((JsonData)array[3]);
			title = array[4];
			type = ObjectParser.IntParse((JsonData)array[5]);
			displayOrder = ObjectParser.IntParse((JsonData)array[6]);
			noOfWaves = ObjectParser.IntParse((JsonData)array[7]);
			monsterIconId = ObjectParser.IntParse((JsonData)array[8]);
			stamina = ObjectParser.IntParse((JsonData)array[9]);
			floorExp = ObjectParser.IntParse((JsonData)array[10]);
			floorCoin = ObjectParser.IntParse((JsonData)array[11]);
			showRanking = ObjectParser.IntParse((JsonData)array[12]);
			isChallenge = ObjectParser.IntParse((JsonData)array[13]) == 1 ? true : false;
			isFever = ObjectParser.IntParse((JsonData)array[14]) == 1 ? true : false;
			feverMode = ObjectParser.IntParse((JsonData)array[15]);
			feverBonus = ObjectParser.IntParse((JsonData)array[16]);
			
			// Field 17 holds ','-separated "type@value" pairs, e.g. "1@3,2@50" gives two limits,
			// (1,3) and (2,50). When the field is empty, floorLimit is not touched and stays null
			// on a new object.
			if(!String.IsNullOrEmpty(array[17].ToString()))
			{
				string[] floorLimitArray = array[17].Split(',');
				floorLimit = new FloorLimit[floorLimitArray.Length];

				for(int i = 0; i < floorLimitArray.Length; ++i)
				{
					string[] floorLimitDetail = floorLimitArray[i].Split('@');
					
					floorLimit[i] = default(FloorLimit);
					floorLimit[i].type = ObjectParser.IntParse((JsonData)floorLimitDetail[0]);
					floorLimit[i].value = ObjectParser.IntParse((JsonData)floorLimitDetail[1]);
				}
			}
			
			// Only the value 1 sets isRank, and field 18 is required.
			isRank = (ObjectParser.IntParse((JsonData)array[18]) == 1)? true:false;
			
			// Optional field 19 is "itemID@qty". A value without '@' is ignored, and itemUse stays
			// null.
			if(array.Length > 19 && !String.IsNullOrEmpty(array[19].ToString()))
			{
				string[] itemUseArray = array[19].Split('@');
				if(itemUseArray.Length >= 2)
				{
					itemUse = new FloorItemUseData();
					itemUse.itemID = ObjectParser.IntParse((JsonData)itemUseArray[0]);
					itemUse.qty = ObjectParser.IntParse((JsonData)itemUseArray[1]);
				}
			}
			
			// Optional field 20 is "stageID@score" and is parsed the same way as itemUse.
			if(array.Length > 20 && !String.IsNullOrEmpty(array[20].ToString()))
			{

				string[] unlockArray = array[20].Split('@');
				if(unlockArray.Length >= 2)
				{
					stageUnlock = new StageUnlock();
					stageUnlock.stageID = ObjectParser.IntParse((JsonData)unlockArray[0]);
					stageUnlock.score = ObjectParser.IntParse((JsonData)unlockArray[1]);
				}
			}
			
			// Field 21 uses ',' between buffers and '#' inside one: category, type, percent, then
			// an '@' list of ints. Only entries with more than three '#' parts are kept, packed to
			// the front by maxFloorBufferCount, so skipped entries leave null slots at the end.
			// E.g. "3#1#0.5#2@4,9" keeps one buffer in slot 0 and leaves slot 1 null. If nothing
			// is kept, floorBuffer becomes null.
			if(array.Length > 21 && !String.IsNullOrEmpty(array[21].ToString()))
			{
				string[] floorBufferArray = array[21].Split(',');
				floorBuffer = new FloorBuffer[floorBufferArray.Length];
				int maxFloorBufferCount = 0;
				
				for(int i = 0; i < floorBufferArray.Length; ++i)
				{
					string[] bufferArray = floorBufferArray[i].Split('#');
					
					if(bufferArray.Length > 3)
					{
						//Parse base info
						if(bufferArray.Length > 0)
						{
							floorBuffer[maxFloorBufferCount] = new FloorBuffer();
							// Enum.Parse accepts either a member name or its numeric value as
							// text, and throws on anything else.
							floorBuffer[maxFloorBufferCount].floorBufferCat = (FloorBufferCat)(int)Enum.Parse(typeof(FloorBufferCat), bufferArray[0]);
						}

						// A LimitComboAttackRatio buffer keeps only its category; its type,
						// percent and param stay at their defaults.
						if(floorBuffer[maxFloorBufferCount].floorBufferCat != FloorBufferCat.LimitComboAttackRatio)
						{
							if(bufferArray.Length > 2)
							{
								floorBuffer[maxFloorBufferCount].floorBufferType = (FloorBufferType)(int)Enum.Parse(typeof(FloorBufferType), bufferArray[1]);
								floorBuffer[maxFloorBufferCount].bufferPercent = (float)ObjectParser.DoubleParse((JsonData)bufferArray[2]);
							}
							
							//Parse base info done
							
							//Parse mixed params
							if(bufferArray.Length > 3)
							{
								string[] bufferParam = bufferArray[3].Split('@');
								floorBuffer[maxFloorBufferCount].param = new int[bufferParam.Length];
								for(int f=0;f<bufferParam.Length;f++)
								{
									floorBuffer[maxFloorBufferCount].param[f] = ObjectParser.IntParse((JsonData)bufferParam[f]);
								}
							}
						}
						
						maxFloorBufferCount++;
					}
				}

				if(maxFloorBufferCount == 0){
					floorBuffer = null;
				}
			}

			// description is always non-null after parsing, because a missing or empty field 22
			// becomes an empty string.
			if(array.Length > 22 && !string.IsNullOrEmpty(array[22].ToString()))
			{
				description = array[22];
			}
			else
			{
				description = string.Empty;
			}

		}
	}
	
	/// <summary>
	/// One leaderboard row for a floor: player, helper card, rank, score, time used and team, read
	/// from a 12-field '|' string. uid is an int here, while the user types store it as a string.
	/// </summary>
	public class floorTopUserData
	{
		public class TeamMember
		{
			public int monsterId;
			public int level;
			public int skillLevel;
		}
		
		public int uid;
		public string name;
		public string statusCaption;
		public long lastLogin; //Last Online Time
		public int level;
		public int helperCardId;
		public Card helperCard;
		public int rank;
		public int score;
		public long timeUsed;
		public TeamMember[] teamMember;
		public long updated;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');

			uid = ObjectParser.IntParse((JsonData)array[0]);
			name = array[1];
			statusCaption = array[2];
			lastLogin = ObjectParser.IntParse((JsonData)array[3]);
			level = ObjectParser.IntParse((JsonData)array[4]);
			helperCardId = ObjectParser.IntParse((JsonData)array[5]);
			helperCard = new Card();
			// The helper card uses the '#' leaderboard layout. An empty field leaves a zeroed Card
			// rather than null.
			helperCard.ParseLeaderBoardCard(array[6]);
			rank = ObjectParser.IntParse((JsonData)array[7]);
			score = ObjectParser.IntParse((JsonData)array[8]);
			timeUsed = ObjectParser.LongParse((JsonData)array[9]);
			// The team uses ',' between members and '#' inside one, as monsterId#level#skillLevel.
			// Fewer than 6 members sets teamMember to null, and a member with fewer than 3 parts
			// leaves its own slot null.
			string[] teamMem = array[10].Split(',');
			if(teamMem.Length >= 6)
			{
				teamMember = new TeamMember[teamMem.Length];
				for(int i=0;i<teamMem.Length;i++)
				{
					string[] temp = teamMem[i].Split('#');
					if(temp.Length >= 3)
					{
						teamMember[i] = new TeamMember();
						teamMember[i].monsterId = ObjectParser.IntParse((JsonData)temp[0]);
						teamMember[i].level = ObjectParser.IntParse((JsonData)temp[1]);
						teamMember[i].skillLevel = ObjectParser.IntParse((JsonData)temp[2]);
					}
				}
			}
			else
			{
				teamMember = null;
			}
			updated	= ObjectParser.LongParse((JsonData)array[11]);
		}
	}
	
	/// <summary>
	/// Live2D rank entry read as "rank|expr^voice^motion#expr^voice^motion...", giving one
	/// Live2DBehaviour per '#' group. Each group needs three '^' parts, and description is not set
	/// here.
	/// </summary>
	[System.Serializable]
	public class Live2DData
	{
		public int rank;
		public Live2DBehaviour[] behaviour;
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			rank = ObjectParser.IntParse((JsonData)array[0]);
			array = array[1].Split('#');
			behaviour = new Live2DBehaviour[array.Length];
			for(int i=0; i< array.Length; i++)
			{
				string[] tempData = array[i].Split('^');
				behaviour[i] = new Live2DBehaviour();
				behaviour[i].expression = ObjectParser.IntParse((JsonData)tempData[0]);
				behaviour[i].voice = ObjectParser.IntParse((JsonData)tempData[1]);
				behaviour[i].motionBody = ObjectParser.IntParse((JsonData)tempData[2]);
			}
		}

	}
	
	/// <summary>
	/// Item definition read from '|' fields; indices 0 to 6 are required, and 7 and 8 are optional.
	/// </summary>
	[System.Serializable]
	public class ItemData
	{
		public int id;
		public ItemType type;
		public ItemCategory category;
		public ItemDescriptionType descriptionType;
		public int rank;
		public int maxStack;
		public int useResultEffect;
		public int[][] mergeMaterial;
		public RegularRewardType mergeResultType;
		public int[] mergeResultValues;
		public int extraData;

		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id = ObjectParser.IntParse((JsonData)array[0]);
			type = (ItemType)ObjectParser.IntParse((JsonData)array[1]);

			// category is derived from type. Types outside these two groups leave category at its
			// previous value, which is the enum's zero value on a new object.
			switch(type)
			{
				case ItemType.FRAGMENT_CORE:
				case ItemType.FRAGMENT_COMPONENT:
				case ItemType.GUIDANCE_GIFT:
				{
					category = ItemCategory.FRAGMENT;
				}
				break;
				
				case ItemType.STAMINA_POTION:
				case ItemType.STAMINA_POTION_LIMITED:
				case ItemType.C_COIN:
				case ItemType.DRAW_COIN:
				{
					category = ItemCategory.PROPS;
				}
				break;
			}

			descriptionType = (ItemDescriptionType)ObjectParser.IntParse((JsonData)array[2]);
			rank = ObjectParser.IntParse((JsonData)array[3]);
			maxStack = ObjectParser.IntParse((JsonData)array[4]);
			
			// Field 5 uses '#' between material groups and '@' inside one, e.g. "10@2#11@1" gives
			// [[10,2],[11,1]]. An empty field leaves mergeMaterial null.
			if(array[5] != string.Empty)
			{
				string[] materialArray = array[5].Split('#');
				mergeMaterial = new int[materialArray.Length][];
				
				materialArray.ForEach( (str,n) => 
				{
					string[] material = str.Split('@');
					mergeMaterial[n] = new int[material.Length];
					for(int i = 0;i < material.Length;i++)
					{
						mergeMaterial[n][i] = ObjectParser.IntParse((JsonData)material[i]);
					}
				});
			}
			
			if(array.Length > 7)
			{
				useResultEffect = ObjectParser.IntParse((JsonData)array[7]);
			}
			
			// Field 6 is "type^v1#v2...". For NO_REWARD nothing after '^' is read and
			// mergeResultValues stays null; for any other type the part after '^' is required.
			string[] resultArray = array[6].Split('^');
			mergeResultType = (RegularRewardType)ObjectParser.IntParse((JsonData)resultArray[0]);
			if(mergeResultType != RegularRewardType.NO_REWARD)
			{
				resultArray = resultArray[1].Split('#');
				mergeResultValues = new int[resultArray.Length];
				for(int i = 0;i < resultArray.Length;i++)
				{
					mergeResultValues[i] = ObjectParser.IntParse((JsonData)resultArray[i]);
				}
			}
			
			if(array.Length > 8)
			{
				extraData = ObjectParser.IntParse((JsonData)array[8]);
			}
		}
	}

	/// <summary>
	/// A single Live2D behaviour step, filled by Live2DData.
	/// </summary>
	[System.Serializable]
	public class Live2DBehaviour
	{
		public int expression;
		public int voice;
		public string description;
		public int motionBody;
		
	}
	
	/// <summary>
	/// Plain result record with no parser of its own.
	/// </summary>
	public class ResultItemData
	{
		public RegularRewardType type;
		public int value;
		public int amount;
		public int rank;
		public int overLimitCount;
	}
	
	/// <summary>
	/// Reward entry read from a '|' string. Indices 1, 5 and 6 are present but not read, and index
	/// 9 is required.
	/// </summary>
	public class RewardItemData
	{
		public Dictionary<int, string> prizeValueDict = new Dictionary<int, string>();
		public int id;
		public int created;
		public int claimBefore;
		public string name;
		public int rewardType;
		public int rewardValue;
		public string monsterID;
		public int l2dID;
		public bool isNew;
		public bool isMultiple;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			id 			= ObjectParser.IntParse((JsonData)array[0]);
			created 	= ObjectParser.IntParse((JsonData)array[2]);
			claimBefore	= ObjectParser.IntParse((JsonData)array[3]);
			name		= array[4];
			rewardType 	= ObjectParser.IntParse((JsonData)array[7]);
			// rewardValue starts as the first ',' part of field 8 and is overwritten below for
			// types 3 and 10.
			rewardValue = ObjectParser.IntParse((JsonData)array[8].Split(',')[0]);
			// Type 3 lists monster ids. "301,301,301" gives monsterID "301", rewardValue 3 and
			// isMultiple false. "301,302" gives rewardValue 2 and isMultiple true, and leaves
			// monsterID unchanged.
			if(rewardType == 3)
			{
				var prizeValue = array[8].Split(',');
				if(prizeValue.ToList().Select(s => s).Distinct().Count() < 2)
				{
					monsterID = prizeValue[0];
					rewardValue = prizeValue.ToList().Count;
					isMultiple = false;
				}else{
					rewardValue = prizeValue.ToList().Count;
					isMultiple = true;
				}
			}
			// Type 9 uses '%' between entries and '&' inside one, e.g. "1&a%2&b" maps 1→"a" and
			// 2→"b". This method does not clear prizeValueDict first, and Dictionary.Add throws on
			// a repeated key, including one added by an earlier parse on the same object.
			if (rewardType == 9) {
				string[] prizeValueList = array[8].Split('%');
				for (int i = 0; i < prizeValueList.Length; i ++) {
					prizeValueDict.Add(ObjectParser.IntParse((JsonData)prizeValueList [i].Split ('&') [0]),
						prizeValueList [i].Split ('&') [1]);
				}
			}
			// Type 10 is "l2dID@value", and both parts are required.
			if(rewardType == 10)
			{
				l2dID = ObjectParser.IntParse((JsonData)array[8].Split('@')[0]);
				rewardValue = ObjectParser.IntParse((JsonData)array[8].Split('@')[1]);
			}
			isNew 		= ObjectParser.IntParse((JsonData)array[9]) == 1 ? true : false;
		}
	}

	/// <summary>
	/// Video entry for a floor. The copy constructor copies all four fields, the strings by
	/// reference.
	/// </summary>
	[System.Serializable]
	public class FloorVideo
	{
		public int floorID;
		public string videoUrl;
		public string thumbnailUrl;
		public string description;

		public FloorVideo(){}

		public FloorVideo(FloorVideo other)
		{
			floorID 		= other.floorID;
			videoUrl 		= other.videoUrl;
			thumbnailUrl 	= other.thumbnailUrl;
			description 	= other.description;
		}
	}

	/// <summary>
	/// Mission reward read from a '|' string; indices 0 to 19 are required, and 20 and 21 are
	/// optional.
	/// </summary>
	public class MissionRewardItemData
	{
		public Dictionary<int, string> prizeValueDict = new Dictionary<int, string>();
		public int missionRewardId;
		public int missionGroupId;
		public int missionLevel;
		public int displayOrder;
		public int type;
		public int value;
		public int criterialValue;
		public int prizeType;
		public string monsterID;
		public int l2dID;
		public int prizeValue;
		public int startDate;
		public int endDate;
		public int view;
		public int viewValue;
		public string missionGroupTitle;
		public string missionTitle;
		public bool isCompleted;
		public bool isNew;
		public bool isMultiple;
		public int currentProgress;
		public int claimedDate;
		public int groupDisplayOrder;
		public long rewardDate;
		public int[] floorId;
		
		public void ParseCustomArray(string data)
		{
			string[] array 			= data.Split('|');
			missionRewardId			= ObjectParser.IntParse((JsonData)array[0]);
			missionGroupId 			= ObjectParser.IntParse((JsonData)array[1]);
			missionLevel 			= ObjectParser.IntParse((JsonData)array[2]);
			displayOrder 			= ObjectParser.IntParse((JsonData)array[3]);
			type		 			= ObjectParser.IntParse((JsonData)array[4]);
			value 		 			= ObjectParser.IntParse((JsonData)array[5]);
			criterialValue 			= ObjectParser.IntParse((JsonData)array[6]);
			// A zero criterialValue is raised to 1. The raw field is re-read at the end to adjust
			// currentProgress.
			if(criterialValue == 0) criterialValue = 1;
			prizeType		 		= ObjectParser.IntParse((JsonData)array[7]);
			prizeValue		 		= ObjectParser.IntParse((JsonData)array[8]);
			// Follows the same type-3 rules as RewardItemData, e.g. "301,301" gives monsterID
			// "301" and prizeValue 2. prizeValue ends as the part count in both branches.
			if(prizeType == 3)
			{
				var prizeValueArray = array[8].Split(',');
				if(prizeValueArray.ToList().Select(s => s).Distinct().Count() < 2)
				{
					monsterID = prizeValueArray[0];
					this.prizeValue = prizeValueArray.ToList().Count;
					isMultiple = false;
				}else{
					this.prizeValue = prizeValueArray.ToList().Count;
					isMultiple = true;
				}
				this.prizeValue = prizeValueArray.ToList().Count;
			}
			// Uses the same type-9 map format as RewardItemData, with the same duplicate-key
			// behaviour.
			if (prizeType == 9) {
				string[] prizeValueList = array[8].Split('%');
				for (int i = 0; i < prizeValueList.Length; i ++) {
					prizeValueDict.Add(ObjectParser.IntParse((JsonData)prizeValueList [i].Split ('&') [0]),
						prizeValueList [i].Split ('&') [1]);
				}
			}
			// Type 10 is "l2dID@value" with length checks, so a bare "7" sets l2dID to 7 and keeps
			// prizeValue from the IntParse above.
			if(prizeType == 10)
			{
				string[] l2dIDBehaviour = array[8].Split('@');
				if(l2dIDBehaviour.Length > 0)
				{
					l2dID = ObjectParser.IntParse((JsonData)l2dIDBehaviour[0]);
				}
				if(l2dIDBehaviour.Length > 1)
				{
					prizeValue = ObjectParser.IntParse((JsonData)l2dIDBehaviour[1]);
				}
			}
			startDate				= ObjectParser.IntParse((JsonData)array[9]);
			endDate					= ObjectParser.IntParse((JsonData)array[10]);
			view					= ObjectParser.IntParse((JsonData)array[11]);
			viewValue				= ObjectParser.IntParse((JsonData)array[12]);
			missionGroupTitle		= array[13];
			missionTitle			= array[14];
			currentProgress 		= ObjectParser.IntParse((JsonData)array[15]);
			isCompleted				= ObjectParser.IntParse((JsonData)array[16]) == 1 ? true : false;
			isNew					= ObjectParser.IntParse((JsonData)array[17]) == 1 ? true : false;
			claimedDate				= ObjectParser.IntParse((JsonData)array[18]);
			groupDisplayOrder		= ObjectParser.IntParse((JsonData)array[19]);
			// rewardDate falls back to 0 when the string has only 20 fields.
			if(array.Length > 20)
			{
				rewardDate = ObjectParser.LongParse((JsonData)array[20]);
			}
			else
			{
				rewardDate = 0;
			}
			// floorId is a '#' list handed to CustomArrayParseInt. Without field 21 it keeps its
			// previous value.
			if(array.Length > 21)
				floorId = ObjectParser.CustomArrayParseInt(array[21], '#');
			// Reads the raw field rather than criterialValue, which has already been raised to 1.
			// With a raw 0 and isCompleted true, currentProgress becomes 1, matching the raised
			// criterialValue of 1.
			if(ObjectParser.IntParse((JsonData)array[6]) == 0)
			{
				if(isCompleted)
					currentProgress = 1;
			}
		}
	}
	
	/// <summary>
	/// Reward payload with per-currency amounts and granted cards; it has no parser of its own.
	/// </summary>
	public class RewardItemResult: RewardItemData
	{
		public int coins;
		public int diamonds;
		public int soul;
		public int stamina;
		public int eventStamina;
		public int friendPoint;
		public int inventorySize;
		public int friendCapacity;
		public int live2dID;
		public int live2d;
		public int multiType;
		public int series;
		public int summon;
		public Card card;
		public List<Card> cards;
	}
	
	public class UserItem
	{
		public int id;
		public int count; 		//Current Item Count
		public int countDiff;	//Net Difference
		public int created;
		public int updated;
		public int expire;
		public int minQuantity;
		
		
		//"itemId|currentItemCount|itemCreatedTimestamp|netDifference|modifiedTimestamp|itemExpiredTimestamp|minimumQuantity,..."
		public void ParseCustomArray(string data)
		{
			// Fields 0 to 2 are required. The rest each need their own position, so a 5-field
			// string sets countDiff and updated and leaves expire and minQuantity as they were.
			string[] array = data.Split('|');
			
			id 				= ObjectParser.IntParse((JsonData)array[0]);
			count 			= ObjectParser.IntParse((JsonData)array[1]);
			created 		= ObjectParser.IntParse((JsonData)array[2]);
			if(array.Length > 3)
			{
				countDiff 		= ObjectParser.IntParse((JsonData)array[3]);
			}
			if(array.Length > 4)
			{
				updated 		= ObjectParser.IntParse((JsonData)array[4]);
			}
			if(array.Length > 5)
			{
				expire 			= ObjectParser.IntParse((JsonData)array[5]);
			}
			if(array.Length > 6)
			{
				minQuantity 	= ObjectParser.IntParse((JsonData)array[6]);
			}
		}
	}
	
	/// <summary>
	/// Reward record with six fixed '|' fields. description is kept as raw text and every other
	/// field is an integer.
	/// </summary>
	public class RegularReward
	{
		public int regularRewardtype;
		public int regularRewardValue;
		public int amount;
		public string description;
		public int rank;
		public int overLimit;
		
		public void ParseCustomArray(string data)
		{
			string[] array = data.Split('|');
			regularRewardtype 	= ObjectParser.IntParse((JsonData)array[0]);
			regularRewardValue 	= ObjectParser.IntParse((JsonData)array[1]);
			amount 				= ObjectParser.IntParse((JsonData)array[2]);
			description 		= array[3];
			rank 				= ObjectParser.IntParse((JsonData)array[4]);
			overLimit 			= ObjectParser.IntParse((JsonData)array[5]);
		}
	}
	
	/// <summary>
	/// Mail summary. opponentUserData carries the other party as a FriendData, and MailContentData
	/// holds a single message.
	/// </summary>
	public class MailData
	{
		public FriendData opponentUserData;
		public bool isSystemMail;
		public string opponentUid;
		public long sendTime;
		public string content;
		public int newCount;
		public MailContentData contentData;
	}
	
	public class MailContentData
	{
		public string senderUid;
		public long sendTime;
		public string content;
	}
}
