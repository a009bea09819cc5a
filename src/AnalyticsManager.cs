// No analytics service on this platform: each event is logged.
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticsManager
{
	/// <summary>
	/// Only StartFlurrySession sets this; events logged before it are tagged "(no session)" but
	/// still written.
	/// </summary>
	private static bool _isSessionStarted;

	private static void _LogEvent(string eventName, string parameters = "")
	{
		// Each event becomes one Debug.Log line: "[Analytics] ", the name, a space or " (no
		// session) ", then the parameters.
		UnityEngine.Debug.Log("[Analytics] " + eventName + (_isSessionStarted ? " " : " (no session) ") + parameters);
	}

	public static void StartFlurrySession()
	{
		_isSessionStarted = true;
		_LogEvent("SessionStart", "version=" + Application.version);
	}

	public static void AppLaunchedLog() { _LogEvent("AppLaunched"); }

	/// <summary>
	/// Reads the uid at call time, so call this after user data is loaded.
	/// </summary>
	public static void LoginLog() { _LogEvent("Login", "uid=" + YPData.userData.uid); }

	public static void LoginRegisterLog(ReturnJSONData.LoginData loginData)
	{
		_LogEvent("Register", "uid=" + YPData.userData.uid + " dailyFirstLogin=" + loginData.dailyFirstLogin);
	}

	public static void FBBindingLog() { _LogEvent("FBBinding"); }

	public static void ButtonDownloadAllLog() { _LogEvent("Button_DownloadAll"); }

	public static void ButtonLanguageChangeLog(int language) { _LogEvent("Button_LanguageChange", "language=" + language); }

	public static void DiamondUseEventLog(int amount, AnalyticEvent.DiamondUseEvent useEvent)
	{
		// The enum name becomes part of the event name, for example DiamondUse_RestoreStamina with
		// amount=50.
		_LogEvent("DiamondUse_" + useEvent, "amount=" + amount);
	}

	public static void LuckydrawDiamondLog(ReturnJSONData.DrawCardData data) { _LogEvent("Luckydraw_Diamond", _CardsParam(data.newCards)); }

	public static void LuckydrawFriendPointLog(ReturnJSONData.DrawCardData data) { _LogEvent("Luckydraw_FriendPoint", _CardsParam(data.newCards)); }

	/// <summary>
	/// Ids are comma-joined with no spaces, for example "monsters=101,102".
	/// </summary>
	public static void CardSellLog(List<int> monsterIds) { _LogEvent("Card_Sell", "monsters=" + string.Join(",", monsterIds)); }

	public static void CardMergeLog(int monsterId, UpgradeResultType result) { _LogEvent("Card_Merge", "monster=" + monsterId + " result=" + result); }

	public static void CardEvovleLog(int toMonsterId) { _LogEvent("Card_Evolve", "monster=" + toMonsterId); }

	public static void FloorEnterForRegLog(int monsterId) { _LogEvent("Floor_EnterForReg", "monster=" + monsterId); }

	public static void FloorEnterLog(int floorId, int teamId, FriendData helper)
	{
		// A null helper is logged as "none".
		_LogEvent("Floor_Enter", "floor=" + floorId + " team=" + teamId + " helper=" + (helper != null ? helper.type.ToString() : "none"));
	}

	public static void FloorComplete0Log() { _LogEvent("Floor_Complete0"); }

	public static void FloorComplete1Log(ReturnJSONData.FloorEndReturnData data)
	{
		_LogEvent("Floor_Complete1", "clear=" + data.isStageClear + " exp=" + data.gainExp + " coin=" + data.gainCoin + " diamonds=" + data.gainDiamonds);
	}

	public static void FloorFailLog(int wave) { _LogEvent("Floor_Fail", "wave=" + wave); }

	public static void AchievementMissionMessageLog(MissionMessage message)
	{
		_LogEvent("Achievement_MissionMessage", "mission=" + message.missionId + " " + message.missionName);
	}

	public static void RewardClaimAllLog(string type, int totalClaimed) { _LogEvent("Reward_ClaimAll", "type=" + type + " total=" + totalClaimed); }

	public static void Live2DOpenLog(int zoneId) { _LogEvent("Live2D_Open", "zone=" + zoneId); }

	private static string _CardsParam(JSONData.Card[] cards)
	{
		List<string> ids = new List<string>();
		// A null card array gives just "monsters=".
		if (cards != null)
			foreach (JSONData.Card card in cards)
				ids.Add(card.monsterId.ToString());
		return "monsters=" + string.Join(",", ids);
	}
}
