/*
 * Static helpers shared across the game: element tables for board blocks, type-effectiveness
 * multipliers, record-file reading and writing, device identity and locale lookups through Android
 * Java calls, a fade mask, and sprite-name lookups. The block tables live in blockDic, which must
 * be built by InitBlockDic before ShareBrick, UnShareBrick, UpdateShareBlock or the shared path of
 * BlockTypeToAttributeType are used, and which Destroy releases again. Shared entries added by
 * ShareBrick are counted down by UpdateShareBlock, and BlockTypeToAttributeType reads them.
 * Several lookups cache their results in static fields, so later calls return the stored value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.IO;

public static class GameUtils {

	public static readonly int[] USE_MONSTER_ID = new int[] { 1, 4, 7, 10 };
	public static string curLangSetting = null;
	public static bool isFirstLoad = true;

	//for performance
	public static bool skipMonsterInDownload = true;
	public static bool isInventoryMode = false;
	public static bool isMonsterInfoMode = false;
	public static int lastScrollingFrameCount = 100;
	public static bool isGateMoving = false;

	
	#region Low End Machine Check

	/// <summary>
	/// Reports a low-end machine when Unity's SystemInfo.systemMemorySize, which is in megabytes,
	/// is under 600; if _IsLowEndMachineChecked is already true, the stored isLowEndMachine is
	/// returned without measuring.
	/// </summary>
	public static bool IsLowEndMachine() {
		if (!_IsLowEndMachineChecked) {
			isLowEndMachine = false;
			if (SystemInfo.systemMemorySize < 600)
				isLowEndMachine = true;
		}
		return isLowEndMachine;
	}

	#endregion

	#region Init Block domain feature

	/// <summary>
	/// Maps each block type to the attribute ratios a matched block of that type yields; null until
	/// InitBlockDic runs and again after Destroy.
	/// </summary>
	static Dictionary<BlockType,List<AttributeRatio>> blockDic;
	/// <summary>
	/// Rebuilds the base table: each of the four elemental blocks yields its own element at ratio 1
	/// plus Nihility at 0.25, and Heart yields Heal at 1. Any entries added earlier by ShareBrick
	/// are discarded.
	/// </summary>
	public static void InitBlockDic() {
		blockDic = new Dictionary<BlockType,List<AttributeRatio>>();
		blockDic.Clear();
		blockDic.Add(BlockType.Water,new List<AttributeRatio>()); 
		blockDic[BlockType.Water].Add(new AttributeRatio(AttributeType.Water,1f));
		blockDic[BlockType.Water].Add(new AttributeRatio(AttributeType.Nihility,0.25f));
		blockDic.Add(BlockType.Fire,new List<AttributeRatio>()); 
		blockDic[BlockType.Fire].Add(new AttributeRatio(AttributeType.Fire,1f));
		blockDic[BlockType.Fire].Add(new AttributeRatio(AttributeType.Nihility,0.25f));
		blockDic.Add(BlockType.Wind,new List<AttributeRatio>()); 
		blockDic[BlockType.Wind].Add(new AttributeRatio(AttributeType.Wind,1f));
		blockDic[BlockType.Wind].Add(new AttributeRatio(AttributeType.Nihility,0.25f));
		blockDic.Add(BlockType.Thunder,new List<AttributeRatio>()); 
		blockDic[BlockType.Thunder].Add(new AttributeRatio(AttributeType.Thunder,1f));
		blockDic[BlockType.Thunder].Add(new AttributeRatio(AttributeType.Nihility,0.25f));
		blockDic.Add(BlockType.Heart,new List<AttributeRatio>());
		blockDic[BlockType.Heart].Add(new AttributeRatio(AttributeType.Heal,1f));
	}

	/// <summary>
	/// Adds an extra attribute to a block's list; a duration of -1 keeps it until removed, while a
	/// positive duration is counted down by UpdateShareBlock. The block must already be a key, or
	/// the indexer throws.
	/// </summary>
	public static void ShareBrick(BlockType block,AttributeType element,float ratio,int duration=-1){
		blockDic[block].Add(new AttributeRatio(element,ratio,duration));
	}

	/// <summary>
	/// Removes only the first entry whose element, ratio and duration all match exactly, so the
	/// ratio must be the same float that was passed to ShareBrick. The break is required, because
	/// continuing a foreach after Remove would throw on the next step.
	/// </summary>
	public static void UnShareBrick(BlockType block,AttributeType element,float ratio,int duration=-1){
		foreach (var item in blockDic[block]) {
			if(item.attributeType == element && item.ratio == ratio && item.duration == duration){
				blockDic[block].Remove (item);
				break;
			}
		}
	}

	/// <summary>
	/// Call once per countdown step: each entry with a duration other than -1 loses one, and is
	/// removed on reaching 0. For example, duration 2 survives one call at 1 and is removed on the
	/// second. The loop runs backwards so that RemoveAt does not shift entries that are still to be
	/// visited.
	/// </summary>
	public static void UpdateShareBlock() {
		foreach (var item in blockDic.Values) {
			for(int i=item.Count-1;i>=0;i--){
				if(item[i].duration != (-1)){
					item[i].duration--;
					if(item[i].duration == 0){
						item.RemoveAt(i);
					}
				}
			}
		}
	}

	/// <summary>
	/// With share, returns a new list holding the current table entries, so callers can change the
	/// list without altering blockDic; unknown block types give a single None at 0. Without share,
	/// a fixed table is used that ignores shared entries and gives Nihility ratio 1 instead of
	/// 0.25, and Heart falls to None.
	/// </summary>
	public static List<AttributeRatio> BlockTypeToAttributeType(BlockType t, bool share = true) {
		if (share) {
			if (blockDic.ContainsKey (t)) {
				List<AttributeRatio> rt = new List<AttributeRatio> ();
				for (int i = 0; i < blockDic[t].Count; i++) {
					rt.Add (blockDic [t] [i]);
				}
				return rt;
			} else {
				return new List<AttributeRatio> (){ new AttributeRatio (AttributeType.None, 0f) };
			}
		} else {
			switch (t) {
			case BlockType.Water:
				return new List<AttributeRatio>() { 
					new AttributeRatio(AttributeType.Water,1f),
					new AttributeRatio(AttributeType.Nihility,1f)
				};
			case BlockType.Fire:
				return new List<AttributeRatio>() { 
					new AttributeRatio(AttributeType.Fire,1f),
					new AttributeRatio(AttributeType.Nihility,1f)
				};
			case BlockType.Wind:
				return new List<AttributeRatio>() { 
					new AttributeRatio(AttributeType.Wind,1f),
					new AttributeRatio(AttributeType.Nihility,1f)
				};
			case BlockType.Thunder:
				return new List<AttributeRatio>() { 
					new AttributeRatio(AttributeType.Thunder,1f),
					new AttributeRatio(AttributeType.Nihility,1f)
				};
			default:
				return new List<AttributeRatio>() { 
					new AttributeRatio(AttributeType.None,0f),
				};
			}
		}
	}

	/// <summary>
	/// Inverse lookup: Nihility maps to all four elemental blocks, and any attribute not listed,
	/// such as Heal or None, gives an empty list.
	/// </summary>
	public static List<BlockType> AttributeTypeToBlockType(AttributeType t){
		List<BlockType> rt = new List<BlockType>();
		switch(t) {
		case AttributeType.Water:
			rt.Add (BlockType.Water);
			break;
		case AttributeType.Fire:
			rt.Add (BlockType.Fire);
			break;
		case AttributeType.Wind:
			rt.Add (BlockType.Wind);
			break;
		case AttributeType.Thunder:
			rt.Add (BlockType.Thunder);
			break;
		case AttributeType.Nihility:
			rt.Add (BlockType.Water);
			rt.Add (BlockType.Fire);
			rt.Add (BlockType.Wind);
			rt.Add (BlockType.Thunder);
			break;
		}
		return rt;
	}
	#endregion

	#region UI Feature

	/// <summary>
	/// Indices 0 to 4 follow the same order as the cases in PowerFactor; any other index returns an
	/// empty string.
	/// </summary>
	public static string GetAttributeSpriteName(int idx)
	{
		var ret = string.Empty;
		switch (idx)
		{
		case 0:
			ret = "water";
			break;
		case 1:
			ret = "fire";
			break;
		case 2:
			ret = "wind";
			break;
		case 3:
			ret = "storm";
			break;
		case 4:
			ret = "none";
			break;
		}
		return ret;
	}

	/// <summary>
	/// Attributes without their own label fall back to the water label.
	/// </summary>
	public static string StringFromAttribute(AttributeType e) {
		switch (e) {
		case AttributeType.Water:
			return LM.Text ("LABEL_ELEMENT_WAT", TranslationTable.MCSV);
		case AttributeType.Fire:
			return LM.Text ("LABEL_ELEMENT_FIR", TranslationTable.MCSV);
		case AttributeType.Wind:
			return LM.Text ("LABEL_ELEMENT_WIN", TranslationTable.MCSV);
		case AttributeType.Thunder:
			return LM.Text ("LABEL_ELEMENT_LIT", TranslationTable.MCSV);
		case AttributeType.Nihility:
			return LM.Text ("LABEL_ELEMENT_NEU", TranslationTable.MCSV);
		}
		return LM.Text ("LABEL_ELEMENT_WAT", TranslationTable.MCSV);
	}

	#endregion

	/// <summary>
	/// Forwards the enum's integer values to the numeric table below.
	/// </summary>
	public static float PowerFactor(AttributeType attack, AttributeType defend) {
		return PowerFactor((int) attack, (int) defend);
	}

	/// <summary>
	/// Elements form a cycle Water &gt; Fire &gt; Wind &gt; Thunder &gt; Water: the stronger side
	/// deals 2 and the reverse 0.5. Any of the four against 4 deals 1.5, and 4 against any of the
	/// four deals 0.75. For example, (0,1) gives 2 and (1,0) gives 0.5. Values above 4 give 0, and
	/// every other pair, including same-element and negative values, gives 1.
	/// </summary>
	public static float PowerFactor(int attack, int defend) {
		if (attack > 4 || defend > 4) {
			//error
			return 0;
		}

		switch (attack) {
		case 0: //Water
			if (defend == 1) return 2;
			if (defend == 3) return 1.0f / 2; //0.5
			if (defend == 4) return 3.0f / 2; //1.5
			break;
		case 1: //Fire
			if (defend == 2) return 2;
			if (defend == 0) return 1.0f / 2;
			if (defend == 4) return 3.0f / 2;
			break;
		case 2: //Wind
			if (defend == 3) return 2;
			if (defend == 1) return 1.0f / 2;
			if (defend == 4) return 3.0f / 2;
			break;
		case 3: //Thunder
			if (defend == 0) return 2;
			if (defend == 2) return 1.0f / 2;
			if (defend == 4) return 3.0f / 2;
			break;
		case 4: // None
			if (defend != 4) return 3.0f / 4; //0.75
			break;
		}
		return 1.0f;
	}

	/// <summary>
	/// Drops the block table; InitBlockDic must run again before the block methods are used.
	/// </summary>
	public static void Destroy() {
		blockDic = null;
	}

	/// <summary>
	/// Replaces the file (FileMode.Create truncates it) with count bytes of array starting at
	/// offset. Returns false only when Write throws an IOException; exceptions from opening the
	/// file propagate to the caller.
	/// </summary>
	public static bool OpenFileForWriting(string fullPath, byte[] array, int offset, int count)
	{
		bool status = false;
		var fileStream = new FileStream(fullPath,
		                             FileMode.Create,
		                             FileAccess.Write,
		                             FileShare.None);
		if (null != fileStream)
		{
			status = true;
			try
			{
				fileStream.Write(array, offset, count);
			}
			catch (IOException err)
			{
				status = false;
			}
			
			fileStream.Close();
		}
		return status;
	}
	/// <summary>
	/// Keeps existing content and overwrites count bytes at byte position pos, taken from the start
	/// of array. Writing past the end extends the file.
	/// </summary>
	public static bool OpenFileForWriting2(string fullPath, byte[] array, int pos, int count)
	{
		bool status = false;
		var fileStream = new FileStream(fullPath,
		                             FileMode.OpenOrCreate,
		                             FileAccess.ReadWrite,
		                             FileShare.None);
		if (null != fileStream)
		{
			status = true;
			try
			{	
				fileStream.Seek(pos, SeekOrigin.Begin);
				fileStream.Write(array, 0, count);
			}
			catch (IOException err)
			{
				status = false;
			}
			
			fileStream.Close();
		}
		return status;
	}
	/// <summary>
	/// Reads a 4-byte integer at pos in the platform's byte order, as BitConverter uses. Returns -1
	/// if an IOException occurs after opening.
	/// </summary>
	public static int OpenFileForReadInt(string fullPath, int pos)
	{
		int status = -1;
		var fileStream = new FileStream(fullPath,
		                             FileMode.Open,
		                             FileAccess.Read,
		                             FileShare.None);
		if (null != fileStream)
		{
			try
			{	
				fileStream.Seek(pos, SeekOrigin.Begin);
				byte[] _size = new byte[4];
				fileStream.Read(_size, 0, _size.Length);
				status = BitConverter.ToInt32(_size, 0);
			}
			catch (IOException err)
			{
			}
			
			fileStream.Close();
		}
		return status;
	}
	/// <summary>
	/// Record file layout: record recno's data offset is the int at recno*8+4 and its length the
	/// int at recno*8+8. Record 2, for example, reads its offset at byte 20 and its length at byte
	/// 24, then reads that many bytes from that offset. Returns null on an IOException.
	/// </summary>
	public static byte[] OpenFileForReading(string fullPath, int recno)
	{
		
		byte[] status = null;
		var fileStream = new FileStream(fullPath,
		                                FileMode.Open,
		                                FileAccess.Read,
		                                FileShare.None);
		if (null != fileStream)
		{
			try
			{	
				//get position
				fileStream.Seek(recno * 8 + 4, SeekOrigin.Begin);
				byte[] _pos = new byte[4];
				fileStream.Read(_pos, 0, _pos.Length);
				int pos  = BitConverter.ToInt32(_pos,0);
				fileStream.Seek(recno * 8 + 8, SeekOrigin.Begin);
				byte[] _size = new byte[4];
				fileStream.Read(_size, 0, _pos.Length);
				int size = BitConverter.ToInt32(_size,0);
				fileStream.Seek(pos, SeekOrigin.Begin);
				status = new byte[size];
				fileStream.Read(status, 0, size);
				
			}
			catch (IOException err)
			{
			}
			
			fileStream.Close();
		}
		return status;
	}

	/// <summary>
	/// In-memory form of OpenFileForReadInt: copies the 4 bytes at pos; an index past the array end
	/// throws instead of returning -1.
	/// </summary>
	public static int OpenFileForReadInt(byte[] data, int pos)
	{
		byte[] _size = new byte[4];
		for (int i = 0; i < 4; i++)
		{
			_size[i] = data[pos + i];
		}

		int status = BitConverter.ToInt32(_size, 0);
		return status;
	}

	/// <summary>
	/// Same record layout as the file version, read from a byte array; out-of-range offsets throw
	/// IndexOutOfRangeException instead of returning null.
	/// </summary>
	public static byte[] OpenFileForReading(byte[] data, int recno)
	{
		byte[] _pos = new byte[4];
		for (int i = 0; i < 4; i++)
		{	
			_pos[i] = data[recno * 8 + 4 + i];
		}

		int pos  = BitConverter.ToInt32(_pos,0);

		byte[] _size = new byte[4];
		for (int i = 0; i < 4; i++)
		{
			_size[i] = data[recno * 8 + 8 + i];
		}

		int size = BitConverter.ToInt32(_size,0);

		byte[] status = new byte[size];
		for (int i = 0; i < size; i++)
		{
			status[i] = data[pos + i];
		}

		return status;
	}

	#region ClientKey

	/// <summary>
	/// Native functions linked into the app binary, bound by entry name.
	/// </summary>
	[DllImport("__Internal", EntryPoint = "YPClientKeyGet")]
	private static extern string YPClientKeyGet();

	[DllImport("__Internal", EntryPoint = "YPClientKeySet")]
	private static extern void YPClientKeySet(string key);

	[DllImport("__Internal", EntryPoint = "YPClientKeyClear")]
	private static extern void YPClientKeyClear();
	
	private static string _GetMacAddress = string.Empty;
	private static bool _IsGetMacAddress = false;
	/// <summary>
	/// Goes through the Android activity to the wifi service's connection info. Any failure, such
	/// as on a non-Android platform, is swallowed, and the last stored address is returned, which
	/// starts as empty. The using block disposes the activity reference once the wifi service is
	/// obtained.
	/// </summary>
	public static string GetMacAddress()
	{
		try {
			AndroidJavaObject wifi;
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			using (AndroidJavaObject context = up.GetStatic<AndroidJavaObject>("currentActivity"))

				wifi = context.Call<AndroidJavaObject>("getSystemService", "wifi");

			AndroidJavaObject info = wifi.Call<AndroidJavaObject>("getConnectionInfo");
			string macAddress = info.Call<string>("getMacAddress");
			_GetMacAddress = macAddress;
			_IsGetMacAddress = true;
		} catch {
		}
		return _GetMacAddress;
	}

	/// <summary>
	/// A GUID's 16 bytes encode to 24 Base64 characters ending in "=="; '=' becomes 'E' and '+'
	/// becomes 'P', while '/' is kept. Then at least 12 timestamp digits and at least 7 random
	/// digits are appended, giving 43 characters when the numbers fit.
	/// </summary>
	public static string GetGuidString() {
		string id = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
		id = id.Replace("=", "E").Replace("+", "P");
		id += ServerTime.getCurrentTimeStamp(0).ToString("000000000000");
		id += Rand.Range(1, 1000000, 0).ToString("0000000");
		return id;
	}

	/// <summary>
	/// Concatenates the Unity device identifier with the MAC address, or with a generated GUID
	/// string when the address is empty, and passes the result through ToMD5. On that fallback path
	/// the key differs on every call, because the GUID is new each time.
	/// </summary>
	public static string GetUniqueClientKey() {
		string k = string.Empty;
		k = SystemInfo.deviceUniqueIdentifier;
		var macAddr = GetMacAddress();
		if (macAddr == string.Empty) {
			macAddr = "andyp" + GetGuidString();
		}
		k += macAddr;
		k = k.ToMD5();
		return k;
	}
	
	#endregion
	
	#region device getLocale

	/// <summary>
	/// Cached "language_country" string, such as "en_US"; valid only while isGetLocale is true.
	/// </summary>
	public static string getLocale = string.Empty;
	public static bool isGetLocale = false;

	/// <summary>
	/// Caches only when both parts come back non-null. Otherwise it returns "zh_HK" without
	/// caching, and an exception returns an empty string, so a later call queries Java again.
	/// </summary>
	public static string GetLocale () {
		if (isGetLocale) {
			return getLocale;
		}
		try {
			var locale = new AndroidJavaClass("java.util.Locale");
			var loDefault = locale.CallStatic<AndroidJavaObject>("getDefault");
			var getLanguage = loDefault.Call<string>("getLanguage");
			var getCountry = loDefault.Call<string>("getCountry");

			getLocale = "zh_HK";
			if (getLanguage!=null && getCountry!=null) {
				isGetLocale = true;
				getLocale = getLanguage + "_" + getCountry;
			}

			return getLocale;
		} catch (Exception e) {
			return string.Empty;
		}
	}

	#endregion

	#region Low End Machine Check

	/// <summary>
	/// When true, IsLowEndMachine returns isLowEndMachine as stored instead of checking memory.
	/// </summary>
	public static bool _IsLowEndMachineChecked = false;
	public static bool isLowEndMachine = false;

	#endregion

	#region FadeInOut Transition
	
	private static GameObject maskPrefab = null;
	/// <summary>
	/// Loads the mask prefab once and reuses it, but instantiates a new mask on every call.
	/// needDestroy only forgets the cached prefab, so the next call loads it again; the spawned
	/// instance is left alone.
	/// </summary>
	public static void FadeInOutMask(bool dark2Clear, bool needDestroy, float duration = 0.5f) {
		if (maskPrefab == null) {
			maskPrefab = Resources.Load<GameObject> ("Prefabs/Masking");
		}
		var m = UnityEngine.Object.Instantiate (maskPrefab).GetComponent<Masking> ();
		if (dark2Clear) {
			m.dark2Clear (duration);
		} else {
			m.clear2Dark (duration);
		}

		if (needDestroy) {
			maskPrefab = null;
		}
	}
	#endregion

	#region UI feature

	/// <summary>
	/// Rarities without a listed icon return null.
	/// </summary>
	public static string CardRarityChecker(RARITY_LEVEL rarity) {
		switch (rarity) {
		case RARITY_LEVEL.COMMON:
			return "icon_paper";
		case RARITY_LEVEL.RARE:
			return "icon_copper";
		case RARITY_LEVEL.HEROIC:
			return "icon_silver";
		case RARITY_LEVEL.EPIC:
			return "icon_gold";
		case RARITY_LEVEL.LEGENDARY:
			return "icon_platinum";
		}
		return null;
	}

	/// <summary>
	/// Only skill id 0 gets an English variant when the current language is en_US, such as
	/// "eliminateSkill0_e"; every other id gives "eliminateSkill" plus the id.
	/// </summary>
	public static string GetEliminateSkillIconSpriteName(int id) {
		if (id == 0) {
			if (LanguageManager.currentLanguage == UserLanguage.en_US) {
				return "eliminateSkill" + id + "_e";
			} else {
				return "eliminateSkill" + id;
			}
		} else {
			return "eliminateSkill" + id;
		}
	}

	#endregion
}
