/*
 * Holds the game's client-side state in static fields and nested data classes, and moves that
 * state to and from the Restore store, which keys each value by a group name such as Parse0 and a
 * key string. Init runs only once: it sets the screen ratio, loads global settings, user settings
 * and floor info through each class's LoadOrNew, then loads item, Live2D and config data and
 * creates the user data. AddUserData, AddFloorData and SaveDataHash add values to groups, and
 * SaveData or SaveDataHash then call Restore.SaveData on those groups. LoadData, LoadFloorData and
 * LoadDataHash read the same keys back, so a key string must match on both sides. The lookup
 * helpers walk floors.zoneList and the login notifications to find stages, floors and events that
 * are active at the server time.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools;
using UnityEngine;
using MH;

public class YPData
{
    /// <summary>
    /// Server-supplied limits and prices. Its private constructor means instances come from
    /// LoadOrNew, which restores only the three persisted limits; every other field keeps its
    /// default until Update runs, such as stoneForOneDraw = 5.
    /// </summary>
    [Serializable]
    public class GlobalSettings
    {
        private GlobalSettings() { }
        
        public int maxLevel;
        public int inventoryCapacity;
        public int friendsCapacity;
        public bool disableEncry;
        public int friendPointForOneDraw;
        public int stoneForOneDraw = 5;
        public int stoneForFiveInventroy;
        public int stoneForOneFriend;
        public int stoneForStaminaRestore;
        public int stoneRetryBattle;

        /// <summary>
        /// Copies every value from the server settings, then persists them. Only the three fields
        /// that Save writes survive a restart; the draw, friend, inventory, stamina and retry
        /// prices must come from the server again.
        /// </summary>
        public void Update(JSONData.GlobalSetting settings)
        {
            maxLevel = settings.maxLevel;
            inventoryCapacity = settings.inventoryCapacity;
            friendsCapacity = settings.friendsCapacity;
            // Only the exact string "1" enables this flag. "0", an empty string, null or any other
            // text all give false.
            disableEncry = (settings.disableEncry == "1" ? true : false);

            friendPointForOneDraw = settings.friendPtLuckyDraw;
            stoneForOneDraw = settings.diamondLuckyDraw;
            stoneForOneFriend = settings.diamondExtendFriendCapacity;
            stoneForFiveInventroy = settings.diamondExtendInventory;
            stoneRetryBattle = settings.diamondFloorRetry;
            stoneForStaminaRestore = settings.diamondRestoreStamina;

            Save(this);
        }

        /// <summary>
        /// Writes maxLevel, inventoryCapacity and friendsCapacity into the Parse0 group under the
        /// same keys that LoadOrNew reads. Adding a persisted field means adding the matching key
        /// in both methods.
        /// </summary>
        public static void Save(YPData.GlobalSettings settings)
        {
            Restore.GetInstance().AddData("Parse0", "aa#pf#", settings.maxLevel, false);
            Restore.GetInstance().AddData("Parse0", "aa#sa#", settings.inventoryCapacity, false);
            Restore.GetInstance().AddData("Parse0", "aa#sb#", settings.friendsCapacity, false);
        }

        /// <summary>
        /// Builds a fresh instance from the three stored ints. A key that was never saved yields
        /// whatever LoadData returns for a null default, and the remaining fields keep their field
        /// initialisers.
        /// </summary>
        public static YPData.GlobalSettings LoadOrNew()
        {
            return new YPData.GlobalSettings
            {
                maxLevel = Restore.GetInstance().LoadData<int>("Parse0", "aa#pf#", null),
                inventoryCapacity = Restore.GetInstance().LoadData<int>("Parse0", "aa#sa#", null),
                friendsCapacity = Restore.GetInstance().LoadData<int>("Parse0", "aa#sb#", null)
            };
        }
    }

    /// <summary>
    /// Zone, level and floor tables for the game, serialised as a single object under the Parse0
    /// key "aa#ab#". Both Save and YPData.AddFloorData write that key, and LoadOrNew and
    /// YPData.LoadFloorData read it.
    /// </summary>
    [Serializable]
    public class FloorInfo
    {
        private const string PLAYERPREF_KEY = "MH_FLOORDATA_CACHE";

        /// <summary>
        /// Floors keyed by an int id. AddFloorData logs floorDic.Count after a save.
        /// </summary>
        public Dictionary<int, FloorData> floorDic = new Dictionary<int, FloorData>();
        /// <summary>
        /// Level data keyed by stage id. IsCycleFloor looks up curFloorData.stageId here, so an
        /// entry must exist for cycle checks to return true.
        /// </summary>
        public Dictionary<int, ZoneLevelData> zoneLevelDic = new Dictionary<int, ZoneLevelData>();
        /// <summary>
        /// Nested zone → level → floor tree that every lookup in this class walks. The int
        /// parameters named game select an index into this list, not an id.
        /// </summary>
        public List<ZoneData> zoneList = new List<ZoneData>();

        public List<int> completedStageIdList = new List<int>();

        public List<int> completedFloorIdList = new List<int>();

        public List<int> playedFloorIdList = new List<int>();

        public List<int> lockedFloorIdList = new List<int>();

        public List<int> unlockedFloorIdList = new List<int>();

        private FloorInfo()
        {
            
        }

        /// <summary>
        /// Replaces the whole zone tree with the caller's list, keeping the reference instead of a
        /// copy, and serialises the object at once so the stored copy matches.
        /// </summary>
        public void SetData(List<ZoneData> zList)
        {
            zoneList = zList;
            Save(this);
        }

        public void SaveData()
        {
            Save(this);
        }

        /// <summary>
        /// Returns the floor's uniqueFloorId, or null when GetFloorData finds no floor.
        /// </summary>
        public string GetUniqueStageID(int game, int stage, int floor)
        {
            FloorData f = GetFloorData(game, stage, floor);
            if (f != null)
            {
                return f.uniqueFloorId;
            }
            
            return null;
        }

        /// <summary>
        /// Resolves a floor in three tiers. game is a zoneList index and must be in range, because
        /// the first loop indexes it unchecked. The first tier matches stage against zoneLevelId
        /// and floor against floorId. If no floorId matches, floor is used as an index into that
        /// level's floors. If no level id matches, stage and floor are both used as indexes after a
        /// bounds check. Example: level ids [101, 102], floors of 102 with ids [1, 2, 3]; (0, 102,
        /// 3) returns floorId 3, while (0, 1, 0) matches no id and falls back to
        /// levelList[1].floorList[0].
        /// </summary>
        public FloorData GetFloorData(int game, int stage, int floor)
        {
            for (int x = 0; x < zoneList[game].levelList.Count; x++)
            {
                if (zoneList[game].levelList[x].zoneLevelId == stage)
                {
                    for (int y = 0; y < zoneList[game].levelList[x].floorList.Count; y++)
                    {
                        if (zoneList[game].levelList[x].floorList[y].floorId == floor)
                        {
                            return zoneList[game].levelList[x].floorList[y];
                        }
                    }

                    // Reached only when the level id matched but no floorId did, so floor is then
                    // treated as a position in the list.
                    if (floor < zoneList[game].levelList[x].floorList.Count)
                    {
                        return zoneList[game].levelList[x].floorList[floor];
                    }
                }
            }
            // Last fallback for callers that pass positions instead of ids, such as
            // GetGameName(game) with stage 0 and floor 0.
            if (game < zoneList.Count && stage < zoneList[game].levelList.Count && floor < zoneList[game].levelList[stage].floorList.Count)
            {
                return zoneList[game].levelList[stage].floorList[floor];
            }
        
            return null;
        }

        /// <summary>
        /// Searches every zone for the level whose zoneLevelId equals stageId and takes the stage
        /// name from its first floor. The matching level must have at least one floor. Returns an
        /// empty string, not null, when no level matches.
        /// </summary>
        public string GetStageName(int stageId)
        {
            for (var x = 0; x < zoneList.Count; x++)
            {
                for (var y = 0; y < zoneList[x].levelList.Count; y++)
                {
                    if (zoneList[x].levelList[y].zoneLevelId == stageId)
                    {
                        return zoneList[x].levelList[y].floorList[0].stageName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up floor 0 of the stage through GetFloorData, so stage may be either a level id or
        /// a position. Returns null, unlike the overload above, when nothing is found.
        /// </summary>
        public string GetStageName(int game, int stage)
        {
            FloorData f = GetFloorData(game, stage, 0);
            if (f != null)
            {
                return f.stageName;
            }
            return null;
        }

        /// <summary>
        /// Reads the zone name from the first floor of the first level of zone index game. Returns
        /// null when that zone has no floors.
        /// </summary>
        public string GetGameName(int game)
        {
            FloorData f = GetFloorData(game, 0, 0);
            if (f != null)
            {
                return f.zoneName;
            }
            return null;
        }

        /// <summary>
        /// Result comes only from the second loop: the floor count of the level in zone index game
        /// whose zoneLevelId equals stage, or 0 when none matches. game must be a valid zoneList
        /// index.
        /// </summary>
        public int GetFloorCount(int game, int stage)
        {
            int cnt = 0;
            int totalFloorCount = 0;
            for (int z = 0; z < zoneList.Count; z++)
            {
                cnt += zoneList[z].levelList.Count;
                for (int l = 0; l < zoneList[z].levelList.Count; l++)
                {
                    totalFloorCount += zoneList[z].levelList[l].floorList.Count;
                }
            }

         
            for (int x = 0; x < zoneList[game].levelList.Count; x++)
            {
                if (zoneList[game].levelList[x].zoneLevelId == stage)
                {
                    return zoneList[game].levelList[x].floorList.Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Serialises the whole object, dictionaries and lists included, into one string under the
        /// Parse0 key that LoadOrNew reads. It only adds the entry; writing the group happens
        /// through a separate Restore.SaveData call.
        /// </summary>
        public static void Save(YPData.FloorInfo info)
        {
            string json = ObjectSerializer.SerializeObject(info);
            Restore.GetInstance().AddData("Parse0", "aa#ab#", json, false);
        }

        /// <summary>
        /// Never returns null. No stored string, a string that fails to deserialise and a
        /// deserialiser that returns null each yield an empty instance, which the private
        /// constructor allows from inside the class.
        /// </summary>
        public static YPData.FloorInfo LoadOrNew()
        {
            string json = Restore.GetInstance().LoadData<string>("Parse0", "aa#ab#", null);
            
            if (string.IsNullOrEmpty(json))
            {
                return new YPData.FloorInfo();
            }

            YPData.FloorInfo data = null;
            try
            {
                data = ObjectSerializer.DeserializeObject<YPData.FloorInfo>(json);
            }
            catch(System.Exception)
            {
                data = new YPData.FloorInfo();
            }
            
            if (data == null)
            {
                data = new YPData.FloorInfo();
            }
            return data;
        }

        public void UpdateFloorDisplayState()
        {
            
        }

    }

    /// <summary>
    /// Player preferences. Some are persisted locally through Save/LoadOrNew, and all can be sent
    /// to the server as a dictionary through ServerSettingData.
    /// </summary>
    [Serializable]
    public class Setting
    {
        public Setting() { }


        /// <summary>
        /// Builds the server payload from the backing fields, not the properties. Volumes are
        /// widened from float to double, and the remaining values are added as stored. The key
        /// strings are the server's field names, so renaming one changes what the server receives.
        /// </summary>
        public Dictionary<string, object> ServerSettingData()
        {
            Dictionary<string, object> setting = new Dictionary<string, object>();
            setting.Add("music", (double)_MusicVolume);
            setting.Add("soundEffect", (double)_SfxVolume);
            setting.Add("statusBar", _isShowStatusBar);
            setting.Add("notification", _isNotification);
            setting.Add("filterProfile", _isFilterInfo);
            setting.Add("skillConfirmation", _isSkillConfirm);
            setting.Add("evolveAnimation", _isEvolAnimation);
            setting.Add("isSkipBattle", _isSkipBattle);
            setting.Add("previewStyle", _previewStyle);
            setting.Add("urgentGroup", _urgentGrpID);

            return setting;
        }

        double BoolToDouble(bool flag)
        {
            double rating = flag ? 1 : 0;
            return rating;
        }

        /// <summary>
        /// Persists only notification, skill-confirm and status-bar flags, under the three keys
        /// LoadOrNew reads. The other preferences are not written here.
        /// </summary>
        public static void Save(YPData.Setting setting)
        {
            Restore.GetInstance().AddData("Parse0", "am#ma#", setting.isNotification, false);
            Restore.GetInstance().AddData("Parse0", "am#mb#", setting.isSkillConfirm, false);
            Restore.GetInstance().AddData("Parse0", "am#nl#", setting.isShowStatusBar, false);
        }

        /// <summary>
        /// Each of the three stored flags defaults to true when absent. isEvolAnimation comes from
        /// MPlayerPrefs instead of Restore, also defaulting to true. Volumes, skip-battle, preview
        /// style and group ids start at their type defaults.
        /// </summary>
        public static YPData.Setting LoadOrNew()
        {
            return new YPData.Setting
            {
                isNotification = Restore.GetInstance().LoadData<bool>("Parse0", "am#ma#", true),
                isSkillConfirm = Restore.GetInstance().LoadData<bool>("Parse0", "am#mb#", true),
                isShowStatusBar = Restore.GetInstance().LoadData<bool>("Parse0", "am#nl#", true),
                isEvolAnimation = MPlayerPrefs.LoadPref("isEvolAnimation", true)
            };
        }

        float _MusicVolume;
        public float MusicVolume
        {
            set { _MusicVolume = value; }
            get { return _MusicVolume; }
        }

        float _SfxVolume;
        public float SFXVolume
        {
            set { _SfxVolume = value; }
            get { return _SfxVolume; }
        }

        bool _isShowStatusBar = true;
        static int statusBarCheck = 0;

        public bool isShowStatusBar
        {
            set
            {
                _isShowStatusBar = value;
            }
            get
            {
                return false;
            }
        }

        bool _isNotification = true;
        public bool isNotification
        {
            set { _isNotification = value; }
            get { return _isNotification; }
        }

        bool _isFilterInfo = true;
        public bool isFilterInfo
        {
            set { _isFilterInfo = value; }
            get { return _isFilterInfo; }
        }

        bool _isSkillConfirm = true;
        public bool isSkillConfirm
        {
            set { _isSkillConfirm = value; }
            get { return _isSkillConfirm; }
        }

        bool _isEvolAnimation;
        public bool isEvolAnimation
        {
            set { _isEvolAnimation = value; }
            get { return _isEvolAnimation; }
        }

        bool _isSkipBattle;
        public bool isSkipBattle
        {
            set { _isSkipBattle = value; }
            get { return _isSkipBattle; }
        }

        bool _previewStyle;
        public bool previewStyle
        {
            set { _previewStyle = value; }
            get { return _previewStyle; }
        }

        int _urgentGrpID;
        public int urgentGrpID
        {
            set { _urgentGrpID = value; }
            get { return _urgentGrpID; }
        }

        /// <summary>
        /// Kept beside urgentGrpID, but it is not part of ServerSettingData and is not persisted
        /// here.
        /// </summary>
        int _trueUrgentGrpID;
        public int trueUrgentGrpID
        {
            set { _trueUrgentGrpID = value; }
            get { return _trueUrgentGrpID; }
        }
        
        /// <summary>
        /// Public flag that nothing in this class sets or reads; callers manage it.
        /// </summary>
        public bool isChanged = false;
    }
    
    /// <summary>
    /// Guards Init. It is set only after every step succeeds, so an exception partway through lets
    /// a later Init call run everything again.
    /// </summary>
    private static bool _inited = false;

    public static GlobalSettings globalSettings;
    /// <summary>
    /// Persisted by AddFloorData as its ToString() text and parsed back with DateTime.Parse in
    /// LoadData. Both must run under the same culture for the round trip to hold.
    /// </summary>
    public static System.DateTime fullStaminaTime;
    public static Resolution resolutionSet;
    
    /// <summary>
    /// Set by DefineResolution from GameMaths.GetRealResolutionRatio(); uiRootWidth scales from it.
    /// </summary>
    public static float screenRatio;

    public static ItemData itemData;
    public static Live2DBehaviourData live2dBehaviourData;
    /// <summary>
    /// Valid only after DefineResolution has taken the W9H16 branch. The W3H4 branch leaves it at
    /// its previous value.
    /// </summary>
    private static bool _isSmallerThanW9H16 = false;

    public static YPData.Setting setting
    {
        get;
        set;
    }

    /// <summary>
    /// Login notification data. Every event helper below except GetMenuItemEventDesc in offline
    /// mode dereferences it, so it must be set, by login or LoadData, before they are called.
    /// </summary>
    public static ReturnJSONData.LoginData.LoginDataNotification notifications;

    public static float downloadPicShowDur;
    public static string[] downloadPicPaths;

    /// <summary>
    /// Starts true; AddFloorData persists it and LoadData overwrites it with the stored value.
    /// </summary>
    public static bool isTestAssetsBundle = true;

    public static bool isUseDummyStageData = true;

    // Record Battle Video
    public static bool vrRecord;
    public static bool vrCamera;
    public static bool vrAudioOnly;

    /// <summary>
    /// Public state holder that this class does not read or write.
    /// </summary>
    public static uint curMachineSettings;

    public static string assetsBundleDownloadPath = string.Empty;

    public static bool alreadyExpire;

    public static bool relogin = false;

    public static GameState gameState
    {
        get;
        set;
    }

    public static UserData userData
    {
        get;
        set;
    }

    /// <summary>
    /// Recomputes the resolution on every read, so it reflects the current screen ratio, not the
    /// one seen at Init.
    /// </summary>
    public static bool isSmallerThanW9H16
    {
        get
        {
            DefineResolution();
            return _isSmallerThanW9H16;
        }
    }

    /// <summary>
    /// Scales the 1136-unit base width by screenRatio and truncates the result. Example: a ratio of
    /// 0.5625 gives (int)639.0 = 639, and 0.75 gives 852.
    /// </summary>
    public static int uiRootWidth
    {
        get
        {
            return (int) (1136 * screenRatio);
        }
    }

    public static FloorData _curFloorData;

    public static FloorData curFloorData
    {
        get { return _curFloorData; }
        set { _curFloorData = value; }
    }

    public static ReturnJSONData.ConfigData configData;

    /// <summary>
    /// Wave counter held in the anti-cheat protected int type instead of a plain int.
    /// </summary>
    public static AntiCheatTools.ProtectedTypes.intProtected currentWave;

    public static Dictionary<int, TeammateData> curTeamData;
    public static FriendData curFriendData;
    public static FloorInfo floors;
    public static Dictionary<int, JSONData.MissionRewardItemData> floorMissions;
    public static long checkDailyUpdateTimestamp;
    public static ReturnJSONData.LoginData.LuckyDrawMachine[] luckydrawMachine;
    public static IAPProductData[] productDataArr;
    public static string[] eventShopMessages;
    public static string[] normalShopMessages;
    public static ReturnJSONData.LoginData.ShopMessage[] eventShopMessageArr;
    public static ReturnJSONData.LoginData.ShopMessage[] normalShopMessageArr;

    private static string _systemInfo;
    /// <summary>
    /// Pipe-separated device fingerprint built on first read and cached. An empty or null cache
    /// triggers a rebuild. Each probe has its own try, so one failing SystemInfo property only logs
    /// its message and appends a bare "|", and the later fields stay in their positions.
    /// </summary>
    public static string systemInfo
    {
        get
        {
            if (_systemInfo == null || _systemInfo == string.Empty)
            {
                string info = string.Empty;
                try { info += VersionConfig.VERSION + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.deviceModel + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.deviceType.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.deviceUniqueIdentifier + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.operatingSystem + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.processorType + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.processorCount.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.systemMemorySize.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceID.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceName + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceType.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceVendor + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceVendorID + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsDeviceVersion + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsMemorySize + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsMultiThreaded.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.graphicsShaderLevel.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.maxTextureSize.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.npotSupport.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportedRenderTargetCount.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supports3DTextures.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsAccelerometer.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsComputeShaders.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsGyroscope.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsImageEffects.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsInstancing.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsLocationService.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsRenderTextures.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsRenderToCubemap.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsShadows.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsSparseTextures.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                try { info += SystemInfo.supportsStencil.ToString() + "|"; } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                // On success the last value gets no trailing separator, while a failure here still
                // appends "|". The string length can therefore differ by one separator at the end.
                try { info += SystemInfo.supportsVibration.ToString(); } catch (Exception e) { Debug.Log(e.Message); info += "|"; }
                _systemInfo = info;
            }

            return _systemInfo;
        }
    }

    public static string[] assetsBundleDownloadPaths;

    /// <summary>
    /// Returns the content of the first menu item event whose id matches, or an empty string. In
    /// offline mode it returns before touching notifications, which may be unset there.
    /// </summary>
    public static string GetMenuItemEventDesc(int menuItemId)
    {
        if (GlobalStatus.OFFLINEMODE)
        {
            return string.Empty;
        }
        
        for (int i = 0; i < YPData.notifications.menuItemEvents.Length; i++)
        {
            if (YPData.notifications.menuItemEvents[i].id == menuItemId)
            {
                return YPData.notifications.menuItemEvents[i].content;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// True when any merge-growth event window contains the current server time. Both ends are
    /// inclusive, so an event whose start and end equal now counts as active.
    /// </summary>
    public static bool IsGrowthMergeEvent()
    {
        if (YPData.notifications.mergeGrowthEvents != null && YPData.notifications.mergeGrowthEvents.Length > 0)
        {
            for (int i = 0; i < YPData.notifications.mergeGrowthEvents.Length; i++)
            {
                if (YPData.notifications.mergeGrowthEvents[i].startTimestamp <= ServerTime.getCurrentTimeStamp()
                    && YPData.notifications.mergeGrowthEvents[i].endTimestamp >= ServerTime.getCurrentTimeStamp())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shared result list reused by every call. The next call clears it, so a caller that keeps the
    /// reference sees its contents change.
    /// </summary>
    private static List<ReturnJSONData.LoginData.MergeGrowthEvent> _mergeGrowthEvent = new List<ReturnJSONData.LoginData.MergeGrowthEvent>();
    /// <summary>
    /// Fills the shared list with every merge-growth event whose inclusive start/end window
    /// contains the server time, using the same test as IsGrowthMergeEvent.
    /// </summary>
    public static List<ReturnJSONData.LoginData.MergeGrowthEvent> GetCurrentMergeGrowthEvent()
    {
        _mergeGrowthEvent.Clear();

        if (YPData.notifications.mergeGrowthEvents == null || YPData.notifications.mergeGrowthEvents.Length == 0)
        {
            return _mergeGrowthEvent;
        }
        
        for (int i = 0; i < YPData.notifications.mergeGrowthEvents.Length; i++)
        {
            if (YPData.notifications.mergeGrowthEvents[i].startTimestamp <= ServerTime.getCurrentTimeStamp()
                && YPData.notifications.mergeGrowthEvents[i].endTimestamp >= ServerTime.getCurrentTimeStamp())
            {
                _mergeGrowthEvent.Add(YPData.notifications.mergeGrowthEvents[i]);
            }
        }
        return _mergeGrowthEvent;
    }

    /// <summary>
    /// Picks one lucky-draw event by priority: the first HalfDay event wins over anything,
    /// otherwise the first FullDay event, otherwise element 0. Example: types [Other, FullDay,
    /// HalfDay, FullDay] select index 2. Returns null when the array is null or empty.
    /// </summary>
    public static ReturnJSONData.LoginData.DrawEvent GetDiamondDrawEvent()
    {
        if (YPData.notifications.luckydrawEvents != null && YPData.notifications.luckydrawEvents.Length > 0)
        {
            ReturnJSONData.LoginData.DrawEvent re = YPData.notifications.luckydrawEvents[0];
            for (int i = 1; i < YPData.notifications.luckydrawEvents.Length; i++)
            {
                if (YPData.notifications.luckydrawEvents[i].type == ReturnJSONData.LoginData.DrawEventType.HalfDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.HalfDay)
                {
                    re = YPData.notifications.luckydrawEvents[i];
                }
                else if (YPData.notifications.luckydrawEvents[i].type == ReturnJSONData.LoginData.DrawEventType.FullDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.HalfDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.FullDay)
                {
                    re = YPData.notifications.luckydrawEvents[i];
                }
            }
            return re;
        }
        return null;
    }
    
    /// <summary>
    /// Same priority rule as GetDiamondDrawEvent, applied to friend draw events. On a null or empty
    /// array it returns a new default DrawEvent instead of null, so callers need not null-check.
    /// </summary>
    public static ReturnJSONData.LoginData.DrawEvent GetFriendDrawEvent()
    {
        if (YPData.notifications.friendDrawEvents != null && YPData.notifications.friendDrawEvents.Length > 0)
        {
            ReturnJSONData.LoginData.DrawEvent re = YPData.notifications.friendDrawEvents[0];
            for (int i = 1; i < YPData.notifications.friendDrawEvents.Length; i++)
            {
                if (YPData.notifications.friendDrawEvents[i].type == ReturnJSONData.LoginData.DrawEventType.HalfDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.HalfDay)
                {
                    re = YPData.notifications.friendDrawEvents[i];
                }
                else if (YPData.notifications.friendDrawEvents[i].type == ReturnJSONData.LoginData.DrawEventType.FullDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.HalfDay
                    && re.type != ReturnJSONData.LoginData.DrawEventType.FullDay)
                {
                    re = YPData.notifications.friendDrawEvents[i];
                }
            }
            return re;
        }
        return new ReturnJSONData.LoginData.DrawEvent();
    }

    /// <summary>
    /// zoneId is used as a zoneList index, so it must be in range. The returned array is built from
    /// the list re.
    /// </summary>
    public static ReturnJSONData.LoginData.StageBonusEvent[] GetStageBonusFromZone(int zoneId)
    {
        List<ReturnJSONData.LoginData.StageBonusEvent> re = new List<ReturnJSONData.LoginData.StageBonusEvent>();
        
        YPData.floors.zoneList[zoneId].levelList.ForEach(delegate(ZoneLevelData stage)
        {
        });
        return re.ToArray();
    }

    /// <summary>
    /// Seconds since the Unix epoch from the device clock in UTC, cast to int. It does not use
    /// ServerTime, unlike the event checks above.
    /// </summary>
    public static int GetCurrentTimeStamp()
    {
        return (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Formats a Unix timestamp as yyyy-MM-dd after shifting it by ServerTime.LocalTimezone hours.
    /// The default of -1 means the device's current UTC time. Example: timestamp 0 with
    /// LocalTimezone 8 adds 8 × 3600 = 28800 seconds and gives "1970-01-01".
    /// </summary>
    public static string GetStringDate(long timestamp = -1)
    {
        if (timestamp == -1)
        {
            timestamp = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp + ServerTime.LocalTimezone * 60L * 60L);
        return date.ToString("yyyy-MM-dd");
    }

    public static void Init()
    {
        if (_inited)
        {
            return;
        }

        // Screen setup comes first so that screenRatio and resolutionSet are valid before any UI
        // reads them.
        InitScreen();

        YPData.globalSettings = YPData.GlobalSettings.LoadOrNew();
        YPData.setting = YPData.Setting.LoadOrNew();
        // FloorInfo.LoadOrNew never returns null, so floors is usable even on a first run with no
        // stored data.
        YPData.floors = YPData.FloorInfo.LoadOrNew();

        YPData.LoadItemData();
        YPData.LoadL2DData();

        // Config is deserialised only when a non-empty string is stored. Otherwise configData
        // keeps its current value, which is null on a first run.
        string config = Restore.GetInstance().LoadData<string>("Parse0", "aj#", string.Empty);

        if (config != string.Empty)
        {
            configData = ObjectSerializer.DeserializeObject<ReturnJSONData.ConfigData>(config);
        }

        // userData is recreated on every Init before LoadData can call userData.LoadData, so Init
        // must run before LoadData.
        YPData.userData = new UserData();
        YPData.userData.Init();
        _inited = true;
    }



    public static void InitScreen()
    {
        DefineResolution();
		
        // Keeps the device awake while the game runs and leaves full-screen mode off.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.fullScreen = false;
        
        Debug.Log("resolutionSet == " + resolutionSet);
        Debug.Log("screenRatio == " + screenRatio);
    }

    /// <summary>
    /// Classifies the aspect ratio, taken as width over height since 3/4 and 9/16 are the reference
    /// points. Ratios of 0.74 or above (3/4 minus a 0.01 tolerance) count as W3H4. Anything lower
    /// counts as W9H16, flagged as narrower than 9:16 when below 0.5625. Example: 0.74 → W3H4, 0.6
    /// → W9H16 and not smaller, 0.5 → W9H16 and smaller.
    /// </summary>
    public static void DefineResolution()
    {
        float W3H4 = 3f / 4f;
        float W9H16 = 9f / 16f;

        screenRatio = GameMaths.GetRealResolutionRatio();

        
        if (screenRatio >= (W3H4 - 0.01f))
        {
            // For W3H4
            resolutionSet = Resolution.W3H4;
        }
        else
        {
            resolutionSet = Resolution.W9H16;
            
            // W9H16 corner case
            if (screenRatio < W9H16)
            {
                _isSmallerThanW9H16 = true;
            }
            else
            {
                _isSmallerThanW9H16 = false;
            }
        }
    }
    
    /// <summary>
    /// Sentinel -1 until a value is known. AddFloorData persists lastStamina and LoadData restores
    /// it; the other last* fields are kept in memory only.
    /// </summary>
    public static int lastStamina = -1;

    public static int lastExp = -1;

    public static int lastNextLvExp = -1;

    public static int lastLv = -1;

    public static int lastCoin = -1;

    public static int lastFillStaminaInSecond = -1;

    public static bool isShopEvent = false;

    /// <summary>
    /// Adds login, shop, time, Live2D, friend and item state to the store without writing it. Item
    /// data goes to the Parse7 group and the rest to Parse0. Each key here has a matching read in
    /// LoadData, LoadItemData or LoadL2DData.
    /// </summary>
    public static void AddUserData()
    {
        Restore restore = Restore.GetInstance();
        restore.AddData("Parse0", "aa#al#", ObjectSerializer.SerializeObject(notifications), false);
        restore.AddData("Parse0", "aa#aah#", ObjectSerializer.SerializeObject(luckydrawMachine), false);
        restore.AddData("Parse0", "aa#az#", ServerTime.LocalTimezone, false);
        restore.AddData("Parse0", "aa#aaa#", ServerTime.ServerUtcNow.ToString(), false);
        restore.AddData("Parse0", "aa#aab#", ServerTime.ServerTimeStamp, false);
        restore.AddData("Parse0", "aa#aac#", ObjectSerializer.SerializeObject(eventShopMessages), false);
        restore.AddData("Parse0", "aa#aad#", ObjectSerializer.SerializeObject(normalShopMessages), false);
        restore.AddData("Parse0", "aa#aag#", Live2DBehaviourData.ToSaveData(live2dBehaviourData), false);

        // Friend data is added only when present, so an older stored copy under that key stays in
        // place when curFriendData is null.
        if (curFriendData != null)
        {
            restore.AddData("Parse0", "aa#aae#", ObjectSerializer.SerializeObject(curFriendData), false);
        }

        restore.AddData("Parse7", "aa#aaf#", ItemData.ToSaveData(itemData), false);

        restore.AddData("Parse0", "aa#bab#", isShopEvent, false);
        restore.AddData("Parse0", "aa#bac#", ObjectSerializer.SerializeObject(eventShopMessageArr), false);
        restore.AddData("Parse0", "aa#bad#", ObjectSerializer.SerializeObject(normalShopMessageArr), false);
        restore.AddData("Parse0", "aa#bae#", VersionConfig.VERSION, false);

        // User data saves itself under its own key, which LoadData passes back to
        // userData.LoadData.
        userData.SaveData("aa#an#");
    }

    /// <summary>
    /// Adds stamina, test flags, the serialised floors and the daily-update timestamp to Parse0. It
    /// then calls SaveDataHash, which calls Restore.SaveData on Parse0, so these entries are part
    /// of that save. Finally it adds the settings flags through Setting.Save; nothing in this
    /// method saves Parse0 again afterwards.
    /// </summary>
    public static void AddFloorData()
    {
        Restore restore = Restore.GetInstance();
        
        restore.AddData("Parse0", "aa#af#", lastStamina, false);
        // Stored as culture-formatted text; LoadData parses it back with DateTime.Parse.
        restore.AddData("Parse0", "aa#ag#", fullStaminaTime.ToString(), false);

        restore.AddData("Parse0", "aa#ah#", isTestAssetsBundle, false);
        restore.AddData("Parse0", "aa#ai#", isUseDummyStageData, false);

        restore.AddData("Parse0", "aa#ab#", ObjectSerializer.SerializeObject(floors), false);
        restore.AddData("Parse0", "aa#ak#", checkDailyUpdateTimestamp, false);

        SaveDataHash();

        YPData.Setting.Save(YPData.setting);
        Watchdog.Log(string.Format("<color=#8181FEff>saved Floor Count = {0} ***</color>", floors.floorDic.Count));
        Watchdog.Log(string.Format("<color=#8181FEff>hashStageFloor = {0} ***</color>", hashStageFloor));
    }

    /// <summary>
    /// Calls Restore.SaveData only for Parse0 and Parse2. Parse1, Parse4 and Parse7 are saved by
    /// SaveDataHash.
    /// </summary>
    public static void SaveData()
    {
        Restore restore = Restore.GetInstance();
        
        restore.SaveData("Parse0");
        restore.SaveData("Parse2");
    }

    /// <summary>
    /// Restores the state that AddUserData and AddFloorData wrote. It reads nothing unless Parse0,
    /// Parse1 and Parse4 all exist, so a store missing any of them leaves every field at its
    /// current value. userData must already exist, which Init guarantees.
    /// </summary>
    public static void LoadData()
    {
        Restore restore = Restore.GetInstance();

        if (!restore.IsExist("Parse0"))
        {
            return;//If have no file then load function will not to work
        }

        if (!restore.IsExist("Parse1"))
        {
            return;
        }

        if (!restore.IsExist("Parse4"))
        {
            return;
        }

        notifications = ObjectSerializer.DeserializeObject<ReturnJSONData.LoginData.LoginDataNotification>(restore.LoadData<string>("Parse0", "aa#al#", null));
        luckydrawMachine = ObjectSerializer.DeserializeObject<ReturnJSONData.LoginData.LuckyDrawMachine[]>(restore.LoadData<string>("Parse0", "aa#aah#", null));
        ServerTime.LocalTimezone = restore.LoadData<long>("Parse0", "aa#az#", null);
        // When the key is absent, the default is the text of DateTime tick 0, which parses back to
        // DateTime.MinValue.
        ServerTime.ServerUtcNow = DateTime.Parse(restore.LoadData<string>("Parse0", "aa#aaa#", new DateTime(0).ToString()));
        ServerTime.ServerTimeStamp = restore.LoadData<long>("Parse0", "aa#aab#", null);
        eventShopMessages = ObjectSerializer.DeserializeObject<string[]>(restore.LoadData<string>("Parse0", "aa#aac#", null));
        normalShopMessages = ObjectSerializer.DeserializeObject<string[]>(restore.LoadData<string>("Parse0", "aa#aad#", null));

        string fData = restore.LoadData<string>("Parse0", "aa#aae#", null);
        // Only overwrites curFriendData when data was stored, matching the conditional write in
        // AddUserData.
        if (fData != null)
        {
            curFriendData = ObjectSerializer.DeserializeObject<FriendData>(fData);
        }

        userData.LoadData("aa#an#");

        lastStamina = restore.LoadData<int>("Parse0", "aa#af#", null);
        fullStaminaTime = DateTime.Parse(restore.LoadData<string>("Parse0", "aa#ag#", new DateTime(0).ToString()));

        isTestAssetsBundle = restore.LoadData<bool>("Parse0", "aa#ah#", null);
        isUseDummyStageData = restore.LoadData<bool>("Parse0", "aa#ai#", null);
        checkDailyUpdateTimestamp = restore.LoadData<long>("Parse0", "aa#ak#", null);
        isShopEvent = restore.LoadData<bool>("Parse0", "aa#bab#", null);
        eventShopMessageArr = ObjectSerializer.DeserializeObject<ReturnJSONData.LoginData.ShopMessage[]>(restore.LoadData<string>("Parse0", "aa#bac#", null));
        normalShopMessageArr = ObjectSerializer.DeserializeObject<ReturnJSONData.LoginData.ShopMessage[]>(restore.LoadData<string>("Parse0", "aa#bad#", null));
    }

    /// <summary>
    /// Loads item data from Parse7 only when present; otherwise itemData stays null. LoadDataHash
    /// reads the item hash only when itemData is non-null.
    /// </summary>
    public static void LoadItemData()
    {
        string data = Restore.GetInstance().LoadData<string>("Parse7", "aa#aaf#", null);
        if (data != null)
        {
            itemData = ItemData.LoadData(data);
        }
    }

    /// <summary>
    /// Loads Live2D behaviour data when present. The value is written by AddUserData through
    /// Live2DBehaviourData.ToSaveData.
    /// </summary>
    public static void LoadL2DData()
    {
        string data = Restore.GetInstance().LoadData<string>("Parse0", "aa#aag#", null);
        
        if (data != null)
        {
            live2dBehaviourData = Live2DBehaviourData.LoadData(data);
        }
    }

    /// <summary>
    /// Reads floors directly. When nothing is stored, or deserialisation yields null, it falls back
    /// to LoadOrNew, which returns an empty instance in both cases. It then empties hashStageFloor
    /// and rewrites the floor data, so the stored stage-floor hash is empty. Finally it saves
    /// Parse0 explicitly.
    /// </summary>
    public static void LoadFloorData()
    {
        string data = Restore.GetInstance().LoadData<string>("Parse0", "aa#ab#", null);
        if (data != null)
        {
            floors = ObjectSerializer.DeserializeObject<FloorInfo>(data);
        }

        if (data == null || floors == null)
        {
            if (floors == null)
            {
                floors = YPData.FloorInfo.LoadOrNew();
            }
            hashStageFloor = string.Empty;
            AddFloorData();
            Restore.GetInstance().SaveData("Parse0");
        }
    }

    /// <summary>
    /// Returns the first level in any zone whose zoneLevelId equals id, scanning zones in list
    /// order, or null when none matches.
    /// </summary>
    public static ZoneLevelData GetZoneLevelDataByStageId(int id)
    {
        for (int i = 0; i < floors.zoneList.Count; i++)
        {
            for (int j = 0; j < floors.zoneList[i].levelList.Count; j++)
            {
                if (floors.zoneList[i].levelList[j].zoneLevelId == id)
                {
                    return floors.zoneList[i].levelList[j];
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// True only when floors, curFloorData and a zoneLevelDic entry for the current stage id all
    /// exist and that stage's type is ENDLESS_CYCLE or FINITE_CYCLE. Any missing piece returns
    /// false instead of throwing.
    /// </summary>
    public static bool IsCycleFloor()
    {
        if (floors == null)  return false;
        if (curFloorData == null)  return false;
        if (!floors.zoneLevelDic.ContainsKey(curFloorData.stageId))  return false;
        if (floors.zoneLevelDic[curFloorData.stageId].stageType == StageType.ENDLESS_CYCLE 
            || floors.zoneLevelDic[curFloorData.stageId].stageType ==  StageType.FINITE_CYCLE)
        {
            return true;    
        }

        return false;
    }

    /// <summary>
    /// Hash strings for the data tables, grouped by store: monsters in Parse1, the five skill
    /// hashes in Parse4, stage-floor and Live2D in Parse0, and items in Parse7. They start empty,
    /// ClearDataHash resets them, and a missing stored key replaces them with whatever LoadData
    /// returns for a null default.
    /// </summary>
    public static string hashMonster = string.Empty;

    public static string hashActiveSkills = string.Empty;
    public static string hashEliminateSkills = string.Empty;
    public static string hashLeaderSkills = string.Empty;
    public static string hashEnemySkills = string.Empty;
    public static string hashFeverSkills = string.Empty;

    public static string hashStageFloor = string.Empty;

    public static string hashItem = string.Empty;
    public static string hashLive2d = string.Empty;

    public static List<OptionData> walkthroughOptionData = new List<OptionData>();

    /// <summary>
    /// Reads each group's hashes only if that group exists, so a missing group keeps the current
    /// in-memory values. The item hash is read only when itemData was loaded, which ties it to
    /// LoadItemData having run first.
    /// </summary>
    public static void LoadDataHash()
    {
        if (Restore.GetInstance().IsExist("Parse1"))
        {
            hashMonster = Restore.GetInstance().LoadData<string>("Parse1", "aa#ap#", null);
        }
        if (Restore.GetInstance().IsExist("Parse4"))
        {
            hashActiveSkills = Restore.GetInstance().LoadData<string>("Parse4", "aa#aq#", null);
            hashEliminateSkills = Restore.GetInstance().LoadData<string>("Parse4", "aa#ar#", null);
            hashLeaderSkills = Restore.GetInstance().LoadData<string>("Parse4", "aa#as#", null);
			hashEnemySkills = Restore.GetInstance().LoadData<string>("Parse4", "aa#at#", null);
			hashFeverSkills = Restore.GetInstance().LoadData<string>("Parse4", "aa#au#", null);
        }
        if (Restore.GetInstance().IsExist("Parse0"))
        {
            hashStageFloor = Restore.GetInstance().LoadData<string>("Parse0", "aa#av#", null);
            hashLive2d = Restore.GetInstance().LoadData<string>("Parse0", "aa#ay#", null);
        }
        if (Restore.GetInstance().IsExist("Parse7"))
        {
            if (itemData != null)
            {
                hashItem = Restore.GetInstance().LoadData<string>("Parse7", "aa#ax#", null);
            }
        }
    }

    /// <summary>
    /// Adds each hash to its group and calls SaveData on that group right away, covering Parse1,
    /// Parse4, Parse0 and Parse7. Anything else already added to those groups is included in the
    /// same save.
    /// </summary>
    public static void SaveDataHash()
    {
        Restore.GetInstance().AddData("Parse1", "aa#ap#", hashMonster, false);
        Restore.GetInstance().SaveData("Parse1");

        Restore.GetInstance().AddData("Parse4", "aa#aq#", hashActiveSkills, false);
		Restore.GetInstance().AddData("Parse4", "aa#ar#", hashEliminateSkills, false);
        Restore.GetInstance().AddData("Parse4", "aa#as#", hashLeaderSkills, false);
		Restore.GetInstance().AddData("Parse4", "aa#at#", hashEnemySkills, false);
		Restore.GetInstance().AddData("Parse4", "aa#au#", hashFeverSkills, false);
        
        Restore.GetInstance().SaveData("Parse4");

        Restore.GetInstance().AddData("Parse0", "aa#av#", hashStageFloor, false);
        Restore.GetInstance().AddData("Parse0", "aa#ay#", hashLive2d, false);
        Restore.GetInstance().SaveData("Parse0");

        Restore.GetInstance().AddData("Parse7", "aa#ax#", hashItem, false);
        Restore.GetInstance().SaveData("Parse7");
    
    }
    
    /// <summary>
    /// Clears the hashes in memory only. The stored values change only after the next SaveDataHash,
    /// which AddFloorData also calls.
    /// </summary>
    public static void ClearDataHash()
    {
        hashMonster = string.Empty;
        
        hashActiveSkills = string.Empty;
        hashEliminateSkills = string.Empty;
        hashLeaderSkills = string.Empty;
	    hashEnemySkills = string.Empty;
	    hashFeverSkills = string.Empty;
        
        hashStageFloor = string.Empty;
        hashItem = string.Empty;
        hashLive2d = string.Empty;
    }

    private static Action<ZoneLevelData> bgi;
    
    public static RenderTexture bossCaptureScreen;

    /// <summary>
    /// Holds a Live2D message and state. getLiveZ always returns the single shared instance created
    /// below, so changes made by one caller are seen by all.
    /// </summary>
    public class LiveZ { public string LiveMessage; public Live2DState LiveState; }
    private static LiveZ _liveZ = new LiveZ();
    public static LiveZ getLiveZ() { return _liveZ; }
}
