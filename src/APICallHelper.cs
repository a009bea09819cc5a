/*
 * Wraps the game server's HTTP endpoints as static calls. Each method builds a string-keyed
 * parameter dictionary and passes it to API.Request with an endpoint from APIEntry. Its success
 * delegate usually pushes the returned user block into the shared YPData state through
 * APIReturnProcessHelper, and only then invokes the caller's callback, so callers see refreshed
 * data. Some calls pass an API.Mode and three trailing true flags; others use the shorter
 * overload. Floor calls pack team and battle statistics into pipe-, comma- and hash-delimited
 * strings. Completion and failure handlers also clear the Restore snapshot.
 */
using System;
using System.Collections.Generic;
using static JSONData;
using LitJson;
using UnityEngine;

public class APICallHelper
{
	/// <summary>
	/// Creates a new account and logs into it. Before the request it wipes stored preferences, the
	/// Restore snapshot and the cached data hashes, so the new account starts from an empty local
	/// state even if the request later fails.
	/// </summary>
	public static void Register(string name, int monsterSelected, API.Mode m, Action<ReturnJSONData.LoginData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		MH.MPlayerPrefs.DeleteAllPref();
		Restore.GetInstance().DeleteData();
		YPData.ClearDataHash();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("loginType", YPData.userData.loginType);
		dictionary.Add("name", name);
		dictionary.Add("monsterId", monsterSelected);
		dictionary.Add("loginToken", YPData.userData.loginToken);
		// Local UTC offset in whole hours. Mathf.RoundToInt rounds halves to even, so UTC+9 sends
		// 9 and UTC+5:30 (5.5) sends 6. Reading Now and UtcNow separately leaves a tiny gap that
		// the rounding absorbs.
		dictionary.Add("timezone", Mathf.RoundToInt((float)(DateTime.Now - DateTime.UtcNow).TotalHours));
		API.Request<ReturnJSONData.LoginData>(APIEntry.apiRegister, dictionary, m, delegate(ReturnJSONData.LoginData loginData)
		{
			ResourcesManager.GetInstance().ClearAllTextureFromDic();
			// An empty or missing key keeps the existing serverUniqueKey; only a non-empty value
			// replaces it.
			if (!string.IsNullOrEmpty(loginData.newServerUniqueKey))
			{
				YPData.userData.serverUniqueKey = loginData.newServerUniqueKey;
			}
			APIReturnProcessHelper.LoginRegisterCallback(loginData, callback);
			AnalyticsManager.LoginRegisterLog(loginData);
			// Stores the language setting only after a successful registration, so a failed
			// attempt leaves no language preference behind (the prefs were already wiped above).
			MH.MPlayerPrefs.SavePref("languageInUse", GameUtils.curLangSetting);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Logs in an existing user with the stored uid and login token. It also sends the current
	/// YPData hash values for each data table, so the request reflects what the client holds
	/// locally.
	/// </summary>
	public static void Login(API.Mode m, Action<ReturnJSONData.LoginData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("uid", YPData.userData.uid);
		dictionary.Add("loginToken", YPData.userData.loginToken);
		// Sends "1" when YPData.relogin is set and "0" otherwise.
		dictionary.Add("daily", (!YPData.relogin) ? "0" : "1");
		dictionary.Add("hashMonster", YPData.hashMonster);
		dictionary.Add("hashActiveSkills", YPData.hashActiveSkills);
		dictionary.Add("hashEliminateSkills", YPData.hashEliminateSkills);
		dictionary.Add("hashLeaderSkills", YPData.hashLeaderSkills);
		dictionary.Add("hashEnemySkills", YPData.hashEnemySkills);
		dictionary.Add("hashFeverSkills", YPData.hashFeverSkills);
		dictionary.Add("hashStageFloor", YPData.hashStageFloor);
		dictionary.Add("hashItem", YPData.hashItem);
		dictionary.Add("hashLive2d", YPData.hashLive2d);
		API.Request<ReturnJSONData.LoginData>(APIEntry.apiLogin, dictionary, m, delegate(ReturnJSONData.LoginData loginData)
		{
			// The stored lastPHash is reset and persisted on every successful login, before the
			// shared login handling runs.
			YPData.userData.lastPHash = string.Empty;
			YPData.userData.SaveLastphash();
			ResourcesManager.GetInstance().ClearAllTextureFromDic();
			APIReturnProcessHelper.LoginRegisterCallback(loginData, callback);
			// Restores the new-card markers persisted by SaveNewCardList as a '|'-separated id
			// string. For example, "12|34|" yields 12 and 34, and the trailing empty piece is
			// skipped by the length check.
			string text = MH.MPlayerPrefs.LoadPref<string>("UserData-newCardList");
			if (!string.IsNullOrEmpty(text))
			{
				string[] array = text.Split(new char[]
				{
					'|'
				});
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].Length > 0)
					{
						YPData.userData.newCardList.Add(ObjectParser.IntParse(array[i]));
					}
				}
			}
			// Runs after both the shared login processing and the restore from prefs, so the
			// rebuild sees the reloaded ids.
			YPData.userData.RebuildNewCardList();
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Fetches fresh user state with no parameters and merges it into YPData before handing the
	/// result to the caller.
	/// </summary>
	public static void UserSync(Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserSync, null, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Requests a portfolio. For the signed-in user's own uid no parameters are sent (the
	/// dictionary stays null); any other uid is sent as targetUid.
	/// </summary>
	public static void GetProfolioData(string uid, Action<ReturnJSONData.UserPortfolioData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = null;
		if (uid != YPData.userData.uid)
		{
			dictionary = new Dictionary<string, object>();
			dictionary["targetUid"] = uid;
		}
		API.Request<ReturnJSONData.UserPortfolioData>(APIEntry.apiUserPortfolio, dictionary, callback, failCallback);
	}

	public static void GetFriendPortfolioData(string uid, Action<ReturnJSONData.FriendPortfolioData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.FriendPortfolioData>(APIEntry.apiFriendPortfolio, dictionary, callback, failCallback);
	}

	/// <summary>
	/// Updates the profile caption and refreshes user data from the reply. No failure handler
	/// reaches the request, so failCallback is never called here.
	/// </summary>
	public static void ChangeCaption(string caption, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("caption", caption);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserChangeCaption, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, null);
	}

	/// <summary>
	/// Sells the listed cards. A null or empty list never reaches the server: failCallback is
	/// invoked with null instead, so fail handlers passed here must accept a null argument.
	/// </summary>
	public static void SellCard(int[] removeCardIdList, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		if (removeCardIdList == null || removeCardIdList.Length == 0)
		{
			if (failCallback != null)
			{
				failCallback(null);
			}
			return;
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Card ids are joined with commas, e.g. {5, 9, 13} becomes "5,9,13".
		dictionary.Add("targetCardIds", string.Join(",", MHExtension.Select<int, string>(MHExtension.ToArray<int>(removeCardIdList), (int x) => x.ToString()).ToArray()));
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiCardSell, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, null, true, true, true);
	}

	/// <summary>
	/// Merges material cards into a target card. Ids go over the wire as a comma-joined list under
	/// the same keys SellCard and CardAmplify use.
	/// </summary>
	public static void UpgradeMerge(int targetCardId, int[] materialCardIds, Action<ReturnJSONData.CardMergeData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("sourceCardId", targetCardId);
		dictionary.Add("targetCardIds", string.Join(",", MHExtension.Select<int, string>(materialCardIds, (int x) => x.ToString()).ToArray()));
		API.Request<ReturnJSONData.CardMergeData>(APIEntry.apiCardMerge, dictionary, API.Mode.NORMAL, delegate(ReturnJSONData.CardMergeData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			// Reads the target card from cardDic after the user data has been refreshed, so the
			// target card id must still be present there or the indexer throws.
			AnalyticsManager.CardMergeLog(YPData.userData.cardDic[targetCardId].monsterId, rtnData.mergeResult);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Sends both the top-display list and the favourite list in one call, each comma-joined. An
	/// empty array sends an empty string.
	/// </summary>
	public static void CardSetTopFav(int[] topCardIds, int[] favCardIds, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("topdisplayCardIds", string.Join(",", MHExtension.Select<int, string>(topCardIds, (int x) => x.ToString()).ToArray()));
		dictionary.Add("favouriteCardIds", string.Join(",", MHExtension.Select<int, string>(favCardIds, (int x) => x.ToString()).ToArray()));
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiCardSetTopFav, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Same parameter layout as UpgradeMerge plus an amplifyType, sent as its integer enum value.
	/// Unlike most methods here, a null callback is tolerated.
	/// </summary>
	public static void CardAmplify(int targetCardId, int[] materialCardIds, CardAmplificationType amplifyType, Action<ReturnJSONData.CardMergeData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("sourceCardId", targetCardId);
		dictionary.Add("targetCardIds", string.Join(",", MHExtension.Select<int, string>(materialCardIds, (int x) => x.ToString()).ToArray()));
		dictionary.Add("amplifyType", (int)amplifyType);
		API.Request<ReturnJSONData.CardMergeData>(APIEntry.apiCardAmplify, dictionary, API.Mode.NORMAL, delegate(ReturnJSONData.CardMergeData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			if (callback != null)
			{
				callback(rtnData);
			}
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Builds the teamStat string for the active team by concatenating one '#'-terminated record
	/// per member that exists in cardDic. Card ids with no matching card are skipped silently.
	/// </summary>
	private static string _GetCurrentTeamStat()
	{
		string teamStat = string.Empty;
		int num = YPData.userData.currentTeamIndex;
		// Falls back to team 0 when the current index is negative, at or above maximumTeamNumber,
		// or beyond teamList. This fallback still requires teamList to have at least one entry.
		if (num < 0 || num >= YPData.userData.maximumTeamNumber || num >= YPData.userData.teamList.Count)
		{
			num = 0;
		}
		MHExtension.ForEach<int, int>(YPData.userData.teamList[num], delegate(int teamPosId, int cardId)
		{
			if (YPData.userData.cardDic.ContainsKey(cardId))
			{
				// Position 0 is built as the leader and every other position as a teammate. The
				// position id is passed through as the team index.
				TeammateData teamData = new TeammateData(YPData.userData.cardDic[cardId], (teamPosId != 0) ? TeamMemberType.TEAMMATE : TeamMemberType.LEADER, teamPosId);
				teamStat += _GetTeamStat(teamData);
			}
		});
		return teamStat;
	}

	/// <summary>
	/// Requests the helper list for a floor. The reply is processed by
	/// APIReturnProcessHelper.FriendData, and the caller receives YPData.userData.cachedHelperData
	/// rather than the raw reply.
	/// </summary>
	public static void ChooseHelper(Action<FriendData[]> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Any exception while building the team stat is swallowed, so the request is still sent,
		// just without a teamStat entry.
		try
		{
			dictionary.Add("teamStat", _GetCurrentTeamStat());
		}
		catch (Exception)
		{
		}
		API.Request<ReturnJSONData.FriendListData>(APIEntry.apiFloorChooseHelper, dictionary, delegate(ReturnJSONData.FriendListData rtnData)
		{
			APIReturnProcessHelper.FriendData(rtnData);
			callback(YPData.userData.cachedHelperData);
		}, failCallback);
	}

	/// <summary>
	/// Enters floor 1 with team 0 and a client-built helper card, rather than a helper chosen
	/// through ChooseHelper. The loading dialog is shown before anything else.
	/// </summary>
	public static void FloorEnterForReg(Action<ReturnJSONData.FloorEnterReturnData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		DialogManager.GetInstance().ShowLoadingDialog();
		// The helper card is built from monster data id 138. It is raised to its maximum level by
		// setting exp to that level's exp, and its active skill level is set to the maximum for
		// its skill count.
		Card card = new Card(MonsterDB.GetMonsterDataDic(138));
		card.cardId = 10000000;
		card.exp = card.LevelToExp(card.maxLevel);
		card.activeSkillLevel = card.activeSkillMaxLevel(card.activeSkillCount);
		card.created = 0;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", 1);
		dictionary.Add("team", 0);
		dictionary.Add("helperUid", 1);
		dictionary.Add("helperPoint", 0);
		dictionary.Add("helperType", 0);
		// Uses the same nine-field, '|'-separated helper card layout as FloorEnter: id, monster,
		// exp, level, skill level, created, then the three AP values.
		dictionary.Add("clientHelperCard", string.Concat(new object[]
		{
			card.cardId,
			"|",
			card.monsterId,
			"|",
			card.exp,
			"|",
			card.level,
			"|",
			card.activeSkillLevel,
			"|",
			card.created,
			"|",
			card.atkAP,
			"|",
			card.hpAP,
			"|",
			card.recAP
		}));
		AnalyticsManager.FloorEnterForRegLog(card.monsterId);
		API.Request<ReturnJSONData.FloorEnterReturnData>(APIEntry.apiFloorEnter, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.FloorEnterReturnData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			APIReturnProcessHelper.FloorEnter(rtnData);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Serialises one teammate as eleven '|'-separated fields, then one "skillId|cooldown" pair per
	/// active skill, and finally a '#' terminator so records can be concatenated. For example, a
	/// member with one active skill gives "0|m|c|lv|hp|atk|rec|ls|es|asl|1|s|cd#".
	/// </summary>
	private static string _GetTeamStat(TeammateData teamData)
	{
		string text = string.Empty;
		text = string.Concat(new object[]
		{
			text,
			teamData.TeamIndex,
			"|",
			teamData.Card.monsterId,
			"|",
			teamData.Card.cardId,
			"|",
			teamData.Card.level,
			"|",
			teamData.Hp,
			"|",
			teamData.Atk,
			"|",
			teamData.Recovery,
			"|",
			teamData.LeaderSkillId,
			"|",
			teamData.EliminateSkillId,
			"|",
			teamData.ActiveSkillLevel,
			"|",
			teamData.NumOfActiveSkill
		});
		// The loop count is the same NumOfActiveSkill value written as the eleventh field, so a
		// reader can tell how many pairs follow.
		for (int i = 0; i < teamData.NumOfActiveSkill; i++)
		{
			text = string.Concat(new object[]
			{
				text,
				"|",
				teamData.ActiveSkillId(i),
				"|",
				teamData.SkillCD(i)
			});
		}
		return text + "#";
	}

	/// <summary>
	/// Fetches the leaderboard for one floor and refreshes user data before the callback.
	/// </summary>
	public static void GetLeaderBoard(int floorId, Action<ReturnJSONData.LeaderBoardData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", floorId);
		API.Request<ReturnJSONData.LeaderBoardData>(APIEntry.apiLeaderBoard, dictionary, delegate(ReturnJSONData.LeaderBoardData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Sends the floor id, video id and score. Both the success and fail delegates passed to
	/// API.Request are null, so neither the callback nor failCallback is invoked.
	/// </summary>
	public static void FloorVideoUpload(int floorId, string videoId, int score, Action<ReturnJSONData.BaseData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", floorId);
		dictionary.Add("videoId", videoId);
		dictionary.Add("score", score);
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiFloorVideo, dictionary, null, null);
	}

	/// <summary>
	/// Enters a floor with the chosen team. The current team's stat string is always sent; the
	/// helper fields are sent only when a helper is given. Success processing updates user data and
	/// floor state through APIReturnProcessHelper before the callback runs.
	/// </summary>
	public static void FloorEnter(int floorId, int teamId, FriendData helper, Action<ReturnJSONData.FloorEnterReturnData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", floorId);
		dictionary.Add("team", teamId);
		// Unlike ChooseHelper, an exception thrown while building the team stat is not caught
		// here, so it propagates to the caller before any request is made.
		dictionary.Add("teamStat", _GetCurrentTeamStat());
		if (helper != null)
		{
			dictionary.Add("helperUid", helper.friendId);
			dictionary.Add("helperPoint", helper.friendPoint);
			dictionary.Add("helperType", (int)helper.type);
			// Same nine-field '|' layout as the registration helper card. The card id is converted
			// to a string explicitly, but string.Concat produces the same text either way.
			dictionary.Add("clientHelperCard", string.Concat(new object[]
			{
				helper.friendCard.cardId.ToString(),
				"|",
				helper.friendCard.monsterId,
				"|",
				helper.friendCard.exp,
				"|",
				helper.friendCard.level,
				"|",
				helper.friendCard.activeSkillLevel,
				"|",
				helper.friendCard.created,
				"|",
				helper.friendCard.atkAP,
				"|",
				helper.friendCard.hpAP,
				"|",
				helper.friendCard.recAP
			}));
		}
		AnalyticsManager.FloorEnterLog(floorId, teamId, helper);
		API.Request<ReturnJSONData.FloorEnterReturnData>(APIEntry.apiFloorEnter, dictionary, API.Mode.SLIENT, delegate(ReturnJSONData.FloorEnterReturnData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			APIReturnProcessHelper.FloorEnter(rtnData);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Collects the finished battle's statistics, exported from BattleStatController and YPData,
	/// into a request, then delegates sending to FloorCompleteLog.
	/// </summary>
	public static void FloorComplete(int floorId, string floorHash, Dictionary<int, TeammateData> team, Action<ReturnJSONData.FloorEndReturnData> callback, bool isSettingChanged = false, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", floorId);
		dictionary.Add("floorHash", floorHash);
		string text = string.Empty;
		// Always writes five comma-separated slots, with "0" for empty positions. For example,
		// members at slots 0 and 2 with card ids 11 and 42 give "11,0,42,0,0".
		for (int i = 0; i < 5; i++)
		{
			TeammateData teammateData;
			if (team.TryGetValue(i, out teammateData))
			{
				text += teammateData.Card.cardId;
			}
			else
			{
				text += "0";
			}
			if (i < 4)
			{
				text += ",";
			}
		}
		dictionary.Add("team", text);
		dictionary.Add("endWave", BattleStatController.EndWaveExport());
		dictionary.Add("battleStat", BattleStatController.BattleStatExport());
		dictionary.Add("teamStat", BattleStatController.TeamStatExport());
		dictionary.Add("monsterDamageRecord", BattleStatController.DamageRecordExport());
		dictionary.Add("battleTurnStat", BattleStatController.BattleTurnStatExport());
		dictionary.Add("battleWaveStat", BattleStatController.BattleWaveStatExport());
		dictionary.Add("KilledMonster", BattleStatController.KilledMonsterExport());
		dictionary.Add("MinMultiplier", YPData.userData.MinMultiplier.ToString());
		dictionary.Add("MaxMultiplier", YPData.userData.MaxMultiplier.ToString());
		dictionary.Add("MultiplierFrameCount", YPData.userData.MultiplierFrameCount.ToString());
		dictionary.Add("CodeInjection", YPData.userData.CodeInjection.ToString());
		dictionary.Add("ILCode", YPData.userData.ILCode.ToString());
		dictionary.Add("AppList", YPData.userData.AppList.ToString());
		dictionary.Add("ConversationChoice", BattleStatController.ExportConversationChoice());
		dictionary.Add("RestoredTime", Restore.GetInstance().restoredTime);
		// Mean request processing time taken from API's running totals, sent as a string.
		double num = API.apiProcessTime / API.apiRequestCount;
		dictionary.Add("avgLoad", num.ToString());
		if (YPData.IsCycleFloor())
		{
			// Sent only for cycle floors, as the game state minus 3 cast to int.
			dictionary.Add("EndlessCompleteType", (int)(YPData.gameState - 3));
		}
		// When settings changed during play they ride along with the completion. ServerSettingData
		// must contain all eight keys read below, or the indexer throws KeyNotFoundException.
		if (isSettingChanged)
		{
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			dictionary2 = YPData.setting.ServerSettingData();
			dictionary.Add("isPrefChanged", "1");
			dictionary.Add("music", dictionary2["music"]);
			dictionary.Add("soundEffect", dictionary2["soundEffect"]);
			dictionary.Add("notification", dictionary2["notification"]);
			dictionary.Add("filterProfile", dictionary2["filterProfile"]);
			dictionary.Add("skillConfirmation", dictionary2["skillConfirmation"]);
			dictionary.Add("evolveAnimation", dictionary2["evolveAnimation"]);
			dictionary.Add("urgentGroup", dictionary2["urgentGroup"]);
			dictionary.Add("isSkipBattle", dictionary2["isSkipBattle"]);
		}
		APICallHelper.FloorCompleteLog(dictionary, callback, failCallback);
	}

	/// <summary>
	/// Sends the completion request, then updates local state from the result before invoking the
	/// caller's callback, in this order: shared floor-complete processing, analytics, appeared
	/// monsters, event score, items, then clearing the Restore snapshot.
	/// </summary>
	private static void FloorCompleteLog(Dictionary<string, object> data, Action<ReturnJSONData.FloorEndReturnData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		AnalyticsManager.FloorComplete0Log();
		API.Request<ReturnJSONData.FloorEndReturnData>(APIEntry.apiFloorComplete, data, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.FloorEndReturnData rtnData)
		{
			APIReturnProcessHelper.FloorComplete(rtnData);
			AnalyticsManager.FloorComplete1Log(rtnData);
			if (YPData.curFloorData != null && YPData.curFloorData.battleData != null && YPData.curFloorData.battleData.WaveDataList != null)
			{
				// Records every enemy id from the current floor's waves into appearedMonsterIds.
				// The IndexOf check keeps the list free of duplicates, and null waves, enemy lists
				// and enemies are skipped.
				MHExtension.ForEach<BattleData.WaveData>(YPData.curFloorData.battleData.WaveDataList, delegate(BattleData.WaveData waveData, int i)
				{
					if (waveData != null && waveData.enemyDataList != null)
					{
						MHExtension.ForEach<EnemyData>(waveData.enemyDataList, delegate(EnemyData enemyData, int j)
						{
							if (enemyData != null && YPData.userData.appearedMonsterIds.IndexOf(enemyData.Id) == -1)
							{
								YPData.userData.appearedMonsterIds.Add(enemyData.Id);
							}
						});
					}
				});
			}
			if (rtnData != null)
			{
				// Cards in the reply also count as appeared monsters, using the same duplicate
				// check.
				MHExtension.ForEach<JSONData.Card>(rtnData.cards, delegate(JSONData.Card card, int i)
				{
					if (YPData.userData.appearedMonsterIds.IndexOf(card.monsterId) == -1)
					{
						YPData.userData.appearedMonsterIds.Add(card.monsterId);
					}
				});
			}
			// For finite-cycle stages the event score returned by the server is stored under the
			// zone level id. It overwrites an existing entry or adds a new one.
			if (YPData.curFloorData != null && YPData.curFloorData.zoneLevelData != null && YPData.curFloorData.zoneLevelData.stageType == StageType.FINITE_CYCLE)
			{
				if (YPData.userData.eventStageDic.ContainsKey(YPData.curFloorData.zoneLevelData.zoneLevelId))
				{
					YPData.userData.eventStageDic[YPData.curFloorData.zoneLevelData.zoneLevelId] = rtnData.totalEventScore;
				}
				else
				{
					YPData.userData.eventStageDic.Add(YPData.curFloorData.zoneLevelData.zoneLevelId, rtnData.totalEventScore);
				}
			}
			if (rtnData != null)
			{
				List<UserItem> list = new List<UserItem>();
				// The item list is replaced only when the reply carries an item array. A missing
				// array leaves the previous items untouched, unlike ItemDraw, which then clears
				// them.
				if (rtnData.user.userItem != null)
				{
					for (int j = 0; j < rtnData.user.userItem.Length; j++)
					{
						UserItem userItem = new UserItem();
						userItem.id = rtnData.user.userItem[j].id;
						userItem.count = rtnData.user.userItem[j].count;
						userItem.created = rtnData.user.userItem[j].created;
						list.Add(userItem);
					}
					YPData.userData.itemData.userItems = list;
				}
			}
			Watchdog.Log("<color=#00fefeff>start Restore.GetInstance().ClearFloor(): " + Watchdog.ReadTimer("EndBattle", true) + " ms ***</color>");
			// Clears the saved floor snapshot only after all result processing, so the snapshot is
			// still present if anything above throws.
			if (Restore.GetInstance() != null)
			{
				Restore.GetInstance().ClearFloor();
			}
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Reports a failed floor by id and hash. On success the Restore snapshot is cleared before the
	/// callback. No failure handler is passed.
	/// </summary>
	public static void FloorFail(int floorId, string floorHash, Action<ReturnJSONData.UserSyncData> callback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("floorId", floorId);
		dictionary.Add("floorHash", floorHash);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFloorFail, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			Restore.GetInstance().ClearFloor();
			callback(rtnData);
		});
	}

	/// <summary>
	/// Looks up a user by uid and passes the reply through unchanged.
	/// </summary>
	public static void UidSearch(string uid, Action<ReturnJSONData.UserSearchData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.UserSearchData>(APIEntry.apiUserSearch, dictionary, callback, failCallback);
	}

	/// <summary>
	/// Sends a friend request with FORCE_SLIENT mode and refreshes user data on success.
	/// </summary>
	public static void FriendRequestSend(string uid, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRequestSend, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	public static void FriendRequestList(Action<ReturnJSONData.FriendListData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		API.Request<ReturnJSONData.FriendListData>(APIEntry.apiFriendRequestList, null, delegate(ReturnJSONData.FriendListData rtnData)
		{
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Accepts one friend request. The cached helper list is set to null after the caller's
	/// callback has run.
	/// </summary>
	public static void FriendRequestAccept(string uid, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRequestAccept, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
			YPData.userData.cachedHelperData = null;
		}, failCallback);
	}

	public static void FriendRequestAcceptAll(Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRequestAcceptAll, null, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	public static void FriendRequestReject(string uid, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRequestRemove, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	public static void FriendRequestRejectAll(Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRequestRemoveAll, null, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	public static void FriendRemove(string uid, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("targetUid", uid);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiFriendRemove, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Draws cards with friend points. Returned cards are converted to Card objects, and their ids
	/// are appended to the persisted new-card list before user data is refreshed and the callback
	/// gets the new cards.
	/// </summary>
	public static void FriendPointDraw(int machine, int drawGroup, int quantity, Action<Card[]> callback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("machine", machine);
		dictionary.Add("drawGroup", drawGroup);
		dictionary.Add("quantity", quantity);
		API.Request<ReturnJSONData.DrawCardData>(APIEntry.apiUserFriendPointDraw, dictionary, API.Mode.SLIENT, delegate(ReturnJSONData.DrawCardData rtnData)
		{
			Card[] newCards = new Card[rtnData.newCards.Length];
			MHExtension.ForEach<JSONData.Card>(rtnData.newCards, delegate(JSONData.Card jsonCard, int i)
			{
				newCards[i] = new Card(jsonCard);
			});
			List<int> list = new List<int>();
			for (int i = 0; i < newCards.Length; i++)
			{
				list.Add(newCards[i].cardId);
			}
			YPData.userData.newCardList.AddRange(list);
			YPData.userData.SaveNewCardList();
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			AnalyticsManager.LuckydrawFriendPointLog(rtnData);
			callback(newCards);
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			if (rtnData != null && rtnData.errorDetail.subcode == 3)
			{
				DialogManager.GetInstance().ShowNotEnoughFriendPointDialog();
			}
			else if (rtnData != null && rtnData.errorDetail.subcode == 4)
			{
				// Both buttons of the bag-full dialog lead to the same menu content, 26.
				DialogManager.GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(delegate
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
				}), GameTools.CreateCallback(delegate
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
				}));
			}
			else
			{
				return false;
			}
			return true;
		}, true, true, true);
	}

	/// <summary>
	/// Draws cards with items. It follows the same steps as FriendPointDraw, and also inserts each
	/// new card into cardDic and replaces the local item list from the reply.
	/// </summary>
	public static void ItemDraw(int machine, int drawGroup, int quantity, Action<Card[]> callback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("machine", machine);
		dictionary.Add("drawGroup", drawGroup);
		dictionary.Add("quantity", quantity);
		API.Request<ReturnJSONData.DrawCardData>(APIEntry.apiUserItemDraw, dictionary, API.Mode.SLIENT, delegate(ReturnJSONData.DrawCardData rtnData)
		{
			Card[] newCards = new Card[rtnData.newCards.Length];
			MHExtension.ForEach<JSONData.Card>(rtnData.newCards, delegate(JSONData.Card jsonCard, int i)
			{
				newCards[i] = new Card(jsonCard);
				// Dictionary.Add throws on an id already in cardDic, so a drawn card id must not
				// already be present there.
				YPData.userData.cardDic.Add(newCards[i].cardId, newCards[i]);
			});
			List<int> list = new List<int>();
			for (int i = 0; i < newCards.Length; i++)
			{
				list.Add(newCards[i].cardId);
			}
			YPData.userData.newCardList.AddRange(list);
			YPData.userData.SaveNewCardList();
			List<UserItem> list2 = new List<UserItem>();
			if (rtnData.user.userItem != null)
			{
				for (int j = 0; j < rtnData.user.userItem.Length; j++)
				{
					UserItem userItem = new UserItem();
					userItem.id = rtnData.user.userItem[j].id;
					userItem.count = rtnData.user.userItem[j].count;
					userItem.created = rtnData.user.userItem[j].created;
					list2.Add(userItem);
				}
			}
			// Assigned even when the reply has no item array, in which case the local item list
			// becomes empty.
			YPData.userData.itemData.userItems = list2;
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(newCards);
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			MenuSceneSingleton<ShopController>.GetInstance().ControlDrawButton(true);
			if (rtnData != null)
			{
				if (rtnData.errorDetail.subcode == 5)
				{
					DialogManager.GetInstance().CustomSmallDialogEx("NO ITEM", "NO ITEM", null);
					return true;
				}
				if (rtnData.errorDetail.subcode == 6)
				{
					DialogManager.GetInstance().ShowBagFullDialog(YPData.userData.cardDic.Count, YPData.userData.maxInventorySize, GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
					}), GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
					}));
					return true;
				}
			}
			return false;
		}, true, true, true);
	}

	/// <summary>
	/// Evolves several cards in one request, one entry per target. Each entry pairs
	/// targetCardIds[i] with sourceCardIds[i], so sourceCardIds must be at least as long as
	/// targetCardIds.
	/// </summary>
	public static void Evolve(int[] targetCardIds, int[][] sourceCardIds, Action<ReturnJSONData.CardEvolveData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		int toMonsterId = 0;
		Dictionary<string, object>[] evolveCardList = new Dictionary<string, object>[targetCardIds.Length];
		MHExtension.ForEach<int>(targetCardIds, delegate(int targetCardId, int i)
		{
			// Overwritten on each pass, so after the loop it holds the monster id of the last
			// target card, which is the value the success handler logs.
			toMonsterId = YPData.userData.cardDic[targetCardId].monsterId;
			evolveCardList[i] = new Dictionary<string, object>();
			evolveCardList[i].Add("sourceCardId", targetCardId);
			evolveCardList[i].Add("targetCardIds", sourceCardIds[i]);
		});
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("evolveCardList", evolveCardList);
		API.Request<ReturnJSONData.CardEvolveData>(APIEntry.apiCardEvolve, dictionary, delegate(ReturnJSONData.CardEvolveData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			AnalyticsManager.CardEvovleLog(toMonsterId);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Claims all bonus rewards of one type. Only Gold ("coin") and MagicStone ("diamond") add a
	/// type parameter; any other RewardType sends an empty dictionary.
	/// </summary>
	public static void BonusRewardClaimAll(RewardType type, int totalClaimed, Action<ReturnJSONData.RewardClaimData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		switch (type)
		{
		case RewardType.Gold:
			dictionary.Add("type", "coin");
			break;
		case RewardType.MagicStone:
			dictionary.Add("type", "diamond");
			break;
		}
		API.Request<ReturnJSONData.RewardClaimData>(APIEntry.apiUserRewardClaimAll, dictionary, delegate(ReturnJSONData.RewardClaimData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			AnalyticsManager.RewardClaimAllLog(type.ToString(), totalClaimed);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Claims the regular reward with FORCE_SLIENT mode and refreshes user data before the
	/// callback.
	/// </summary>
	public static void ClaimRegularReward(Action<ReturnJSONData.RegularRewardData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		API.Request<ReturnJSONData.RegularRewardData>(APIEntry.apiClaimRegularReward, null, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.RegularRewardData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Fetches the mailbox. FORCE_SLIENT is chosen when a loading dialog is already showing,
	/// otherwise SLIENT.
	/// </summary>
	public static void MailBoxList(Action<ReturnJSONData.SocialMailBoxData> callback)
	{
		API.Mode mode = API.Mode.SLIENT;
		if (DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog))
		{
			mode = API.Mode.FORCE_SLIENT;
		}
		API.Request<ReturnJSONData.SocialMailBoxData>(APIEntry.apiSocialMailBox, null, mode, delegate(ReturnJSONData.SocialMailBoxData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			APIReturnProcessHelper.UserDetailData(rtnData.user);
			JSONData.FriendData[] friends = rtnData.friends;
			if (rtnData.mails != null && rtnData.mails.Length > 0)
			{
				// Links each mail to the friend whose uid matches its opponentUid; with duplicate
				// uids the last match wins. A non-system mail with no matching friend is nulled
				// and then removed. For example, mails [friend, stranger, system] end up as
				// [friend, system].
				MHExtension.ForEach<JSONData.MailData>(rtnData.mails, delegate(JSONData.MailData mail, int i)
				{
					MHExtension.ForEach<JSONData.FriendData>(friends, delegate(JSONData.FriendData friend)
					{
						if (mail.opponentUid == friend.uid)
						{
							mail.opponentUserData = friend;
						}
					});
					if (mail.opponentUserData == null && !mail.isSystemMail)
					{
						rtnData.mails[i] = null;
					}
				});
				rtnData.mails = MHExtension.ToArray<JSONData.MailData>(Array.FindAll<JSONData.MailData>(rtnData.mails, (JSONData.MailData m) => m != null));
			}
			callback(rtnData);
		}, null, true, true, true);
	}

	public static void MailContent(string opponentUid, Action<ReturnJSONData.SocialMailContentData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("to_uid", opponentUid);
		// Reads the message thread with one user. User details are merged only when the reply
		// includes a user block.
		API.Request<ReturnJSONData.SocialMailContentData>(APIEntry.apiSocialReadMsg, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.SocialMailContentData rtnData)
		{
			if (rtnData.user != null)
			{
				APIReturnProcessHelper.UserDetailData(rtnData.user);
			}
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Sends a message and passes the reply to the callback without touching local state.
	/// </summary>
	public static void MailSend(string opponentUid, string content, Action<ReturnJSONData.SocialMailSendMsgData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("to_uid", opponentUid);
		dictionary.Add("msg", content);
		API.Request<ReturnJSONData.SocialMailSendMsgData>(APIEntry.apiSocialSendMsg, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.SocialMailSendMsgData rtnData)
		{
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Uploads an image as base64 JPEG and returns only the image URL from the reply.
	/// </summary>
	public static void ImageUpload(Texture2D image, Action<string> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("format", "jpg");
		dictionary.Add("image", Convert.ToBase64String(image.EncodeToJPG()));
		API.Request<ReturnJSONData.ImageUploadData>(APIEntry.apiImageUpload, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.ImageUploadData rtnData)
		{
			callback(rtnData.imageUrl);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Sends a report with logs, a texture listing and an optional screenshot. A null screenshot
	/// sends an empty file string. isSilence picks SLIENT mode and suppresses both result dialogs;
	/// otherwise NORMAL mode is used and a success or failure dialog is shown.
	/// </summary>
	public static void WatchdogCall(string logmessage, string logwarning, string textures, Texture2D screencap, bool isSilence = true, string logType = "report")
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("type", logType);
		dictionary.Add("logmessage", logmessage);
		dictionary.Add("logwarning", logwarning);
		dictionary.Add("textures", textures);
		dictionary.Add("file", (!(screencap != null)) ? string.Empty : Convert.ToBase64String(screencap.EncodeToJPG()));
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiWatchdog, dictionary, (!isSilence) ? API.Mode.NORMAL : API.Mode.SLIENT, delegate(ReturnJSONData.BaseData rtnData)
		{
			if (!isSilence)
			{
				DialogManager.GetInstance().ShowMessageDialog(LM.Text("ERROR_WARNING", TranslationTable.MCSV), LM.Text("LABEL_REPORT_OK", TranslationTable.MCSV), null, null, DialogButtonType.TwoButtons);
			}
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			if (!isSilence)
			{
				DialogManager.GetInstance().ShowMessageDialog(LM.Text("ERROR_WARNING", TranslationTable.MCSV), LM.Text("ERROR_REPORT_FAIL", TranslationTable.MCSV), null, null, DialogButtonType.TwoButtons);
			}
			// Returns true on every failure, whether or not a dialog was shown.
			return true;
		}, true, true, true);
	}

	/// <summary>
	/// Copies ten known keys from prefData into a fresh dictionary, so extra keys are not sent.
	/// Each of the ten keys must be present, or the indexer throws KeyNotFoundException.
	/// </summary>
	public static void PreferenceSetting(Dictionary<string, object> prefData, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("music", prefData["music"]);
		dictionary.Add("soundEffect", prefData["soundEffect"]);
		dictionary.Add("previewStyle", prefData["previewStyle"]);
		dictionary.Add("statusBar", prefData["statusBar"]);
		dictionary.Add("notification", prefData["notification"]);
		dictionary.Add("filterProfile", prefData["filterProfile"]);
		dictionary.Add("skillConfirmation", prefData["skillConfirmation"]);
		dictionary.Add("evolveAnimation", prefData["evolveAnimation"]);
		dictionary.Add("isSkipBattle", prefData["isSkipBattle"]);
		dictionary.Add("urgentGroup", prefData["urgentGroup"]);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiPreferenceSetting, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// Fetches the item list silently and refreshes user data from the reply.
	/// </summary>
	public static void GetUserItemList(Action<ReturnJSONData.UserItemData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		API.Request<ReturnJSONData.UserItemData>(APIEntry.apiItemList, null, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserItemData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	public static void MergeItem(int itemId, int amount, Action<ReturnJSONData.UserMergeItemData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("itemId", itemId);
		dictionary.Add("amount", amount);
		API.Request<ReturnJSONData.UserMergeItemData>(APIEntry.apiMergeItem, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserMergeItemData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	public static void UseItem(int itemId, int amount, Action<ReturnJSONData.UserUsedItem> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("itemId", itemId);
		dictionary.Add("amount", amount);
		API.Request<ReturnJSONData.UserUsedItem>(APIEntry.apiItemUse, dictionary, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.UserUsedItem rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Changes the account language. On success both the default and in-use language are set to it
	/// and stored in prefs before user data is refreshed and the callback runs.
	/// </summary>
	public static void ChangeLanguage(string language, Action<ReturnJSONData.UserSyncData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("change_language", language);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserChangeLanguage, dictionary, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			YPData.userData.defaultLanguage = language;
			YPData.userData.languageInUse = language;
			MH.MPlayerPrefs.SavePref("languageInUse", language);
			MH.MPlayerPrefs.SavePref("defaultLanguage", language);
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			callback(rtnData);
		}, failCallback);
	}

	/// <summary>
	/// A negative question id omits "id" and a null or empty answer omits "ans". For example, (-1,
	/// "") sends an empty dictionary.
	/// </summary>
	public static void Captcha(int questionId, string answer, Action<ReturnJSONData.CaptchaData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		if (questionId >= 0)
		{
			dictionary.Add("id", questionId);
		}
		if (!string.IsNullOrEmpty(answer))
		{
			dictionary.Add("ans", answer);
		}
		API.Request<ReturnJSONData.CaptchaData>(APIEntry.apiDataCaptcha, dictionary, delegate(ReturnJSONData.CaptchaData rtnData)
		{
			callback(rtnData);
		}, failCallback);
	}

	public static void GuidanceDailyUpdate(Action<ReturnJSONData.GuidanceDailyUpdateData> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		API.Request<ReturnJSONData.GuidanceDailyUpdateData>(APIEntry.apiDailyUpdate, null, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.GuidanceDailyUpdateData rtnData)
		{
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Forwards the caller's dictionary unchanged, using FORCE_SLIENT_NORETRY mode.
	/// </summary>
	public static void Live2DQuestionAnswer(Dictionary<string, object> data, Action<ReturnJSONData.Live2DQuestion> callback, Func<ReturnJSONData.BaseData, bool> failCallback = null)
	{
		API.Request<ReturnJSONData.Live2DQuestion>(APIEntry.apiGetQuestions, data, API.Mode.FORCE_SLIENT_NORETRY, delegate(ReturnJSONData.Live2DQuestion rtnData)
		{
			callback(rtnData);
		}, failCallback, true, true, true);
	}

	/// <summary>
	/// Copies exactly four keys from reportData, each of which must be present, and passes the bare
	/// reply to the callback.
	/// </summary>
	public static void ContactUsReport(Dictionary<string, object> reportData, Action<ReturnJSONData.BaseData> callback, Func<ReturnJSONData.BaseData, bool> failCallback)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("uid", reportData["uid"]);
		dictionary.Add("email", reportData["email"]);
		dictionary.Add("reportType", reportData["reportType"]);
		dictionary.Add("content", reportData["content"]);
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiContactUsReport, dictionary, delegate(ReturnJSONData.BaseData rtnData)
		{
			callback(rtnData);
		}, failCallback);
	}
}
