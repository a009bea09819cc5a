/*
 * Turns LitJson JsonData from API responses into typed ReturnJSONData result objects and into
 * plain C# numbers, strings and arrays. The generic Parse first reads the JSON into a
 * ReturnJSONData.BaseData to get its error code. Only when that code is OK does it build the
 * concrete result class that matches T and parse the same JSON into it. The scalar helpers turn
 * null or mismatched values into 0 instead of failing. ArrayParseInt and ArrayParseDouble pass
 * each element through IntParse and DoubleParse, so each element follows the same rules.
 */
using System;
using LitJson;

/// <summary>
/// Holds an empty nested BaseData class with no members.
/// </summary>
public class SubmitJSONData
{
	public class BaseData
	{
	}
}

public static class ObjectParser
{
	/// <summary>
	/// Returns the parsed result and also stores it through the ref argument, so callers can use
	/// either one. T is matched by exact type equality, so a subclass of a listed type does not
	/// match. A T with no branch, including BaseData itself, returns the plain BaseData built
	/// first.
	/// </summary>
	public static ReturnJSONData.BaseData Parse<T>(JsonData data, ref ReturnJSONData.BaseData item) where T : ReturnJSONData.BaseData
	{
		// The first parse into the base class gets errorCode before any concrete type is built.
		// The same JsonData is parsed again by the chosen subclass below.
		item = new ReturnJSONData.BaseData();
		item.ParseJSON(data);

		// On any non-OK error code, the branch is empty and the chain is skipped. The caller gets
		// only the base fields, even when T asks for a richer type.
		if (item.errorCode != API.ErrorCode.OK)
		{

		}
		else if (typeof(T) == typeof(ReturnJSONData.ConfigData))
		{
			// Each branch follows the same pattern: construct T's concrete type, parse the whole
			// JSON into it, and replace item with it. The item returned is therefore an instance
			// of T whenever a branch matches.
			ReturnJSONData.ConfigData newitem = new ReturnJSONData.ConfigData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.AssetBundleCheckData))
		{
			ReturnJSONData.AssetBundleCheckData newitem = new ReturnJSONData.AssetBundleCheckData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.BindData))
		{
			ReturnJSONData.BindData newitem = new ReturnJSONData.BindData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.RebindData))
		{
			ReturnJSONData.RebindData newitem = new ReturnJSONData.RebindData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.CheckExistData))
		{
			ReturnJSONData.CheckExistData newitem = new ReturnJSONData.CheckExistData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.LoginData))
		{
			ReturnJSONData.LoginData newitem = new ReturnJSONData.LoginData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserSyncData))
		{
			ReturnJSONData.UserSyncData newitem = new ReturnJSONData.UserSyncData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserSearchData))
		{
			ReturnJSONData.UserSearchData newitem = new ReturnJSONData.UserSearchData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserPortfolioData))
		{
			ReturnJSONData.UserPortfolioData newitem = new ReturnJSONData.UserPortfolioData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.FriendPortfolioData))
		{
			ReturnJSONData.FriendPortfolioData newitem = new ReturnJSONData.FriendPortfolioData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.FriendListData))
		{
			ReturnJSONData.FriendListData newitem = new ReturnJSONData.FriendListData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.DrawCardData))
		{
			ReturnJSONData.DrawCardData newitem = new ReturnJSONData.DrawCardData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.CardMergeData))
		{
			ReturnJSONData.CardMergeData newitem = new ReturnJSONData.CardMergeData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.CardEvolveData))
		{
			ReturnJSONData.CardEvolveData newitem = new ReturnJSONData.CardEvolveData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.CardAmplifyData))
		{
			ReturnJSONData.CardAmplifyData newitem = new ReturnJSONData.CardAmplifyData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.RewardListData))
		{
			ReturnJSONData.RewardListData newitem = new ReturnJSONData.RewardListData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.RewardClaimData))
		{
			ReturnJSONData.RewardClaimData newitem = new ReturnJSONData.RewardClaimData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.SocialMailBoxData))
		{
			ReturnJSONData.SocialMailBoxData newitem = new ReturnJSONData.SocialMailBoxData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.SocialMailContentData))
		{
			ReturnJSONData.SocialMailContentData newitem = new ReturnJSONData.SocialMailContentData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.SocialMailSendMsgData))
		{
			ReturnJSONData.SocialMailSendMsgData newitem = new ReturnJSONData.SocialMailSendMsgData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.FloorEnterReturnData))
		{
			ReturnJSONData.FloorEnterReturnData newitem = new ReturnJSONData.FloorEnterReturnData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.FloorEndReturnData))
		{
			ReturnJSONData.FloorEndReturnData newitem = new ReturnJSONData.FloorEndReturnData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.DiamondListData))
		{
			ReturnJSONData.DiamondListData newitem = new ReturnJSONData.DiamondListData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.DiamondPurchaseData))
		{
			ReturnJSONData.DiamondPurchaseData newitem = new ReturnJSONData.DiamondPurchaseData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ImageUploadData))
		{
			ReturnJSONData.ImageUploadData newitem = new ReturnJSONData.ImageUploadData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatSuggestData))
		{
			ReturnJSONData.ChatSuggestData newitem = new ReturnJSONData.ChatSuggestData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatAnswerData))
		{
			ReturnJSONData.ChatAnswerData newitem = new ReturnJSONData.ChatAnswerData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatGreetingData))
		{
			ReturnJSONData.ChatGreetingData newitem = new ReturnJSONData.ChatGreetingData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatUpdateData))
		{
			ReturnJSONData.ChatUpdateData newitem = new ReturnJSONData.ChatUpdateData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatMonsterData))
		{
			ReturnJSONData.ChatMonsterData newitem = new ReturnJSONData.ChatMonsterData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatMonsterSuggestedData))
		{
			ReturnJSONData.ChatMonsterSuggestedData newitem = new ReturnJSONData.ChatMonsterSuggestedData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.ChatCustomData))
		{
			ReturnJSONData.ChatCustomData newitem = new ReturnJSONData.ChatCustomData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.MonstersData))
		{
			ReturnJSONData.MonstersData newitem = new ReturnJSONData.MonstersData();
			// MonstersData and FloorsData are filled through a method named ParseJson, not
			// ParseJSON like the other branches.
			newitem.ParseJson(data);
			item = newitem;

		}
		else if (typeof(T) == typeof(ReturnJSONData.FloorsData))
		{
			ReturnJSONData.FloorsData newitem = new ReturnJSONData.FloorsData();
			newitem.ParseJson(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.GuidanceDailyUpdateData))
		{
			ReturnJSONData.GuidanceDailyUpdateData newitem = new ReturnJSONData.GuidanceDailyUpdateData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserEmailData))
		{
			ReturnJSONData.UserEmailData newitem = new ReturnJSONData.UserEmailData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.RegularRewardData))
		{
			ReturnJSONData.RegularRewardData newitem = new ReturnJSONData.RegularRewardData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserItemData))
		{
			ReturnJSONData.UserItemData newitem = new ReturnJSONData.UserItemData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserMergeItemData))
		{
			ReturnJSONData.UserMergeItemData newitem = new ReturnJSONData.UserMergeItemData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.UserUsedItem))
		{
			ReturnJSONData.UserUsedItem newitem = new ReturnJSONData.UserUsedItem();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if (typeof(T) == typeof(ReturnJSONData.Live2DQuestion))
		{
			ReturnJSONData.Live2DQuestion newitem = new ReturnJSONData.Live2DQuestion();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if(typeof(T) == typeof(ReturnJSONData.CaptchaData))
		{
			ReturnJSONData.CaptchaData newitem = new ReturnJSONData.CaptchaData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		else if(typeof(T) == typeof(ReturnJSONData.LeaderBoardData))
		{
			ReturnJSONData.LeaderBoardData newitem = new ReturnJSONData.LeaderBoardData();
			newitem.ParseJSON(data);
			item = newitem;
		}
		// If a branch matched, item holds the subclass instance; otherwise it still holds the base
		// object from the first parse.
		return item;
	}

	/// <summary>
	/// This overload has no generic dispatch and reads no error code. It always builds a
	/// MainTainData from the JSON and returns it.
	/// </summary>
	public static ReturnJSONData.MainTainData Parse(JsonData data)
	{
		ReturnJSONData.MainTainData item = new ReturnJSONData.MainTainData();
		item.ParseJSON(data);
		return item;
	}

	/// <summary>
	/// Parses to int array.
	/// </summary>
	/// <returns>The to int array.</returns>
	/// <param name="parentJSON">Parent JSON.</param>
	public static int[] ArrayParseInt(JsonData parentJSON)
	{
		// A null argument or a non-array value returns null, not an empty array, so callers must
		// check for null.
		if (parentJSON == null || !parentJSON.IsArray)
			return null;

		int[] array = new int[parentJSON.Count];
		for (int i = 0; i < parentJSON.Count; i++)
		{
			// Each element goes through IntParse, so a non-integer element becomes 0 rather than
			// stopping the loop. For example, [1, "2", true] gives {1, 2, 0}.
			array[i] = IntParse(parentJSON[i]);
		}

		return array;
	}

	/// <summary>
	/// Parses to float array.
	/// </summary>
	/// <returns>The to float array.</returns>
	/// <param name="parentJSON">Parent JSON.</param>
	public static float[] ArrayParseFloat(JsonData parentJSON)
	{
		float[] array = new float[parentJSON.Count];
		for (int i = 0; i < parentJSON.Count; i++)
		{
			// A JSON double is narrowed through double to float. Any other element is read through
			// a long cast, so integer JSON values such as 3 become 3f.
			array[i] = parentJSON[i].IsDouble ? (float)((double)parentJSON[i]) : (float)((long)parentJSON[i]);
		}

		return array;
	}

	/// <summary>
	/// Parses to double array.
	/// </summary>
	/// <returns>The to double array.</returns>
	/// <param name="parentJSON">Parent JSON.</param>
	public static double[] ArrayParseDouble(JsonData parentJSON)
	{
		// This uses the same guard as ArrayParseInt: a null or non-array value gives null.
		if (parentJSON == null || !parentJSON.IsArray)
			return null;

		double[] array = new double[parentJSON.Count];
		for (int i = 0; i < parentJSON.Count; i++)
		{
			// DoubleParse handles each element, so a string such as "2.5" is converted and a bool
			// becomes 0.0.
			array[i] = DoubleParse(parentJSON[i]);
		}

		return array;
	}

	/// <summary>
	/// Parses to string array.
	/// </summary>
	/// <returns>The to string array.</returns>
	/// <param name="parentJSON">Parent JSON.</param>
	public static string[] ArrayParseString(JsonData parentJSON)
	{
		// Unlike the int and double helpers, a null argument here gives an empty array, not null.
		if (parentJSON == null)
			return new string[] { };

		string[] array = new string[parentJSON.Count];
		for (int i = 0; i < parentJSON.Count; i++)
		{
			// Each element is cast straight to string with no per-element fallback.
			array[i] = (string)parentJSON[i];
		}

		return array;
	}

	/// <summary>
	/// Split 으로 파싱.
	/// </summary>
	/// <returns>The to int array.</returns>
	/// <param name="str">String.</param>
	/// <param name="separator">Separator.</param>
	public static int[] CustomArrayParseInt(string str, char separator)
	{
		// Only the exact empty string returns null. A string of separators such as "," splits into
		// empty tokens, and each of those becomes 0.
		if (str == string.Empty)
			return null;

		string[] tokens = str.Split(separator);
		int[] array = new int[tokens.Length];
		for (int i = 0; i < tokens.Length; i++)
		{
			// TryParse sets the out value to 0 when it fails, so bad tokens leave 0 in place. For
			// example, "3,x,5" with ',' gives {3, 0, 5}.
			int.TryParse(tokens[i], out array[i]);
		}
		return array;
	}

	/// <summary>
	/// Split 으로 파싱.
	/// </summary>
	/// <returns>The to float array.</returns>
	/// <param name="str">String.</param>
	/// <param name="separator">Separator.</param>
	public static float[] CustomArrayParseFloat(string str, char separator)
	{
		// There is no empty-string guard here. Splitting "" yields one empty token, so the result
		// is a one-element array {0}.
		string[] tokens = str.Split(separator);
		float[] array = new float[tokens.Length];
		for (int i = 0; i < tokens.Length; i++)
		{
			// float.TryParse without a culture argument uses the current culture's number format,
			// so the decimal separator it accepts follows that culture. A failed token stays 0.
			float.TryParse(tokens[i], out array[i]);
		}
		return array;
	}

	/// <summary>
	/// Int타입 json을 C# Int로 파싱한다.
	/// </summary>
	/// <returns>The parse.</returns>
	/// <param name="data">Data.</param>
	public static int IntParse(JsonData data)
	{
		if (data != null)
		{
			int num;
			// Only int-typed JSON and numeric strings are converted. Long, double and bool values
			// fall to the final else and give 0. For example, 3.7 gives 0, not 3.
			if (data.IsInt)
				num = (int)data;
			else if (data.IsString)
			{
				// A numeric string that does not fit in Int32, such as "3000000000", fails
				// TryParse and gives 0.
				if (!Int32.TryParse((string)data, out num))
					num = 0;
			}
			else
				num = 0;
			return num;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Int타입, Long 타입 json을 C# Long 타입으로 파싱한다.
	/// </summary>
	/// <returns>The parse.</returns>
	/// <param name="data">Data.</param>
	public static long LongParse(JsonData data)
	{
		if (data != null)
		{
			int num;
			long l = 0;
			// IsInt is checked before IsLong, so small numbers take the int cast. Larger ones take
			// the long cast, and both are widened into l.
			if (data.IsInt)
				l = (int)data;
			else if (data.IsLong)
				l = (long)data;
			else if (data.IsString)
			{
				// A string that is not a valid Int64 leaves l as 0 unless the int parse below
				// succeeds. For example, "12a" gives 0.
				if (!Int64.TryParse((string)data, out l))
				{
					// Int로 파싱을 해본다.
					if (int.TryParse((string)data, out num))
						l = num;
					else
						l = 0;
				}
			}
			else
				l = 0;
			// Double and bool JSON values reach the final else and give 0, so 2.9 is not truncated
			// to 2.
			return l;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Int타입, Float 타입 json을 C# Double 타입으로 파싱한다.
	/// </summary>
	/// <returns>The parse.</returns>
	/// <param name="data">Data.</param>
	public static double DoubleParse(JsonData data)
	{
		if (data != null)
		{
			double d;
			// Double-typed JSON is checked first, then int-typed JSON, which is widened. A
			// long-typed value, such as one too large for int, matches neither check and gives
			// 0.0.
			if (data.IsDouble)
				d = (double)data;
			else if (data.IsInt)
				d = (int)data;
			else if (data.IsString)
			{
				// A string that double.TryParse rejects gives 0.0. Parsing uses the current
				// culture's number format.
				if (!double.TryParse((string)data, out d))
					d = 0.0;
			}
			else
				d = 0.0;
			return d;
		}
		else
		{
			return 0.0;
		}
	}
}
