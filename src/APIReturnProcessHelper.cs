/*
 * Turns server API responses into the game's client-side state. Login payloads, user profile data,
 * friend lists, floor entry and floor completion results are copied into the static YPData,
 * MonsterDB, FeverSkillManager and EnemySkillManager stores. LoginRegisterCallback drives the
 * login path through LoginData, which fills the skill tables before monsters, floors before floor
 * videos and missions, and user data before teams and notifications. Several tables are either
 * rebuilt from the response and saved locally, or loaded from the local save when the response
 * omits them. UserExtendData, which runs UserDetailData first, is reused after a floor completes,
 * while FloorEnter builds the current floor, waves, loot and team for a battle.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools;
using MH;
using UnityEngine;
using static JSONData;
using static ReturnJSONData;

public class APIReturnProcessHelper
{
    #region [LoginData]
    /// <summary>
    /// Runs login handling in a fixed order. LoginData fills every data store first, so the
    /// settings update, AddUserData and AddFloorData that follow see the new user and floor data.
    /// The caller's callback runs only after all of it, including the analytics log. An exception
    /// in any step stops the sequence before the callback runs.
    /// </summary>
    public static void LoginRegisterCallback(ReturnJSONData.LoginData loginData, Action<ReturnJSONData.LoginData> callback)
    {
        Watchdog.Log("<color=#ff0000ff>Login process start</color>");
        LoginData(loginData);

        // Global settings are created or loaded once and then kept; each later login only updates
        // them from loginData.setting.
        if (YPData.globalSettings == null)
        {
            YPData.globalSettings = YPData.GlobalSettings.LoadOrNew();
        }
        YPData.globalSettings.Update(loginData.setting);

        YPData.AddUserData();
        YPData.AddFloorData();

        Debug.Log("APIReturnProcessHelper.LoginRegisterCallback");

        // GameManager.isLogin is only set to true here, and only on the first login of a day; a
        // later login on the same day leaves it as it was.
        if (loginData.dailyFirstLogin)
        {
            GameManager.isLogin = true;
        }

        AnalyticsManager.LoginLog();

        callback(loginData);
        Watchdog.Log("<color=#ff0000ff>Login process end</color>");
    }

    /// <summary>
    /// Copies a full login response into the static stores, and the order matters. The skill tables
    /// must be in MonsterDB before MonstersData runs, because each monster looks up its skills by
    /// id there. Floors must exist before floor videos, missions and urgent-stage notifications
    /// read YPData.floors. UserExtendData fills YPData.userData before the login-only fields below
    /// are written onto it.
    /// </summary>
    public static void LoginData(ReturnJSONData.LoginData loginData)
    {
        // Starts every login from an empty Restore monster dictionary, before any table is
        // rebuilt.
        Restore.GetInstance().ClearMonsterDic();

        // When the response carries active skills, they replace the table and are saved. The load
        // that follows runs in both cases, so without them the locally saved table is used.
        if (loginData.activeSkills != null)
        {
            ActiveSkillsData(loginData.activeSkills);
            MonsterDB.SaveActiveSkillsData("ao#");
        }
        MonsterDB.LoadActiveSkillsData("ao#");

        // Same save-then-load pattern as active skills, applied to leader skills.
        if (loginData.leaderSkills != null)
        {
            LeaderSkillsData(loginData.leaderSkills);
            MonsterDB.SaveLeaderSkillsData("ao#");
        }
        MonsterDB.LoadLeaderSkillsData("ao#");

        // Same save-then-load pattern again, for eliminate skills.
        if (loginData.eliminateSkills != null)
        {
            EliminateSkillsData(loginData.eliminateSkills);
            MonsterDB.SaveEliminateSkillsData("ao#");
        }
        MonsterDB.LoadEliminateSkillsData("ao#");

        // Fever skills either come from the response, where FeverSkillsData also saves them, or
        // are loaded from the local save; there is no extra load after a rebuild.
        if (loginData.feverSkills != null)
        {
            FeverSkillsData(new FeverSkillsData()
            {
                feverSkills = loginData.feverSkills
            });
        }
        else MonsterDB.LoadFeverSkillsData();

        // Monsters are rebuilt at once when sent. Otherwise a coroutine on LandingSceneController
        // loads them, so the table may still be filling when LoginData returns. If no such
        // controller exists, nothing is loaded at all.
        if (loginData.monsters != null)
        {
            MonstersData(new MonstersData()
            {
                monsters = loginData.monsters
            });
        }
        else if (LandingSceneController.GetInstance() != null)
        {
            LandingSceneController.GetInstance().StartCoroutine(MonsterDB.LoadMonstersData("ao#", true));
        }

        // Stages and floors are rebuilt only when both arrays are present; if either one is
        // missing, the saved floor data is loaded instead.
        if (loginData.stages != null && loginData.floors != null)
        {
            Watchdog.Log("<color=#ff0000ff>LoginData 00: StageFloorData()</color>");
            StageFloorData(loginData.stages, loginData.floors, loginData.floorStory);
        }
        else
        {
            YPData.LoadFloorData();
        }
        // When stories arrive without stages or floors, the stories of the loaded floors are
        // replaced. Every story list on every floor is cleared first, then each story entry is
        // appended to its floor. Entries whose floorId is not in floorDic are dropped. The five
        // lists stay index-aligned because each entry adds one item to each.
        if (loginData.floorStory != null && (loginData.stages == null || loginData.floors == null))
        {
            foreach (FloorData floor in YPData.floors.floorDic.Values)
            {
                floor.Story.Clear();
                floor.StoryShowOrder.Clear();
                floor.StoryShowPosition.Clear();
                floor.StoryShowTime.Clear();
                floor.StoryBgm.Clear();
            }
            loginData.floorStory.ForEach(delegate(ReturnJSONData.LoginData.FloorStory floor)
            {
                if (YPData.floors.floorDic.ContainsKey(floor.floorId))
                {
                    YPData.floors.floorDic[floor.floorId].Story.Add(floor.storyId);
                    YPData.floors.floorDic[floor.floorId].StoryShowOrder.Add(floor.showOrder);
                    YPData.floors.floorDic[floor.floorId].StoryShowPosition.Add(floor.showPosition);
                    YPData.floors.floorDic[floor.floorId].StoryShowTime.Add(floor.showTime);
                    YPData.floors.floorDic[floor.floorId].StoryBgm.Add(floor.bgm);
                }
            });
        }

        //deal floor video data,it must be behind YPData.floors
        var floorDic = YPData.floors.floorDic;
        // Video lists are cleared on every floor at each login, so a response without floorVideoes
        // leaves every floor with none instead of keeping earlier videos.
        foreach (var item in floorDic.Keys)
        {
            floorDic[item].floorVideoes.Clear();
        }
        var floorVideoes = loginData.floorVideoes;
        if (floorVideoes != null && floorVideoes.Length > 0)
        {
            // Videos whose floorID is not in floorDic are skipped.
            foreach (var item in floorVideoes)
            {
                if (floorDic.ContainsKey(item.floorID))
                {
                    var floor = floorDic[item.floorID];
                    floor.floorVideoes.Add(new FloorVideo(item));
                }
            }
        }

        //deal floor mission data,it must be behind YPData.floors
        if (YPData.floorMissions == null)
        {
            YPData.floorMissions = new Dictionary<int, MissionRewardItemData>();
        }
        // The mission dictionary is emptied at each login, so only missions from this response
        // remain in it.
        YPData.floorMissions.Clear();

        var missionData = loginData.missionData;
        if (missionData != null && missionData.Length > 0)
        {
            // Server time is read once, so every mission is tested against the same instant.
            long currentTimeStamp = ServerTime.getCurrentTimeStamp(0L);
            foreach (var item in missionData)
            {
                // A mission counts as active from startDate inclusive to endDate exclusive. With
                // startDate 100 and endDate 200, a current timestamp of 100 or 199 keeps it, and
                // 200 drops it. A repeated missionRewardId overwrites the earlier entry in
                // floorMissions.
                if (currentTimeStamp >= item.startDate && currentTimeStamp < item.endDate)
                {
                    YPData.floorMissions[item.missionRewardId] = item;
                    // Each active mission id is appended to every listed floor that exists in
                    // floorDic; unknown floor ids are ignored.
                    foreach (var floorId in item.floorId)
                    {
                        if (floorDic.ContainsKey(floorId))
                        {
                            var floor = floorDic[floorId];
                            floor.floorMissions.Add(item.missionRewardId);
                        }
                    }
                }
            }
        }

        // Enemy skills are rebuilt only when sent; unlike the other tables, nothing is loaded
        // locally when they are missing.
        if (loginData.enemySkills != null)
        {
            Watchdog.Log("<color=#ff0000ff>LoginData 00: EnemySkillData()</color>");
            EnemySkillData(loginData.enemySkills);
        }

        // The hash values are stored as given, whether or not the matching tables were in this
        // response.
        YPData.hashMonster = loginData.hashMonster;
        YPData.hashActiveSkills = loginData.hashActiveSkills;
        YPData.hashEliminateSkills = loginData.hashEliminateSkills;
        YPData.hashLeaderSkills = loginData.hashLeaderSkills;
        YPData.hashEnemySkills = loginData.hashEnemySkills;
        YPData.hashFeverSkills = loginData.hashFeverSkills;
        YPData.hashStageFloor = loginData.hashStageFloor;
        YPData.hashItem = loginData.hashItem;
        YPData.hashLive2d = loginData.hashLive2d;
        
        Watchdog.Log("<color=#ff0000ff>LoginData 01: UserExtendData()</color>");
        // Fills YPData.userData and floor progress from the user block; the Facebook binding and
        // team list below are written onto that user data afterwards.
        UserExtendData(loginData.user);

        Watchdog.Log("<color=#ff0000ff>LoginData 02: YPData.userData.teamLis</color>");

        // A Facebook login gets a fresh binding. Its email and name fall back to empty strings
        // when the response leaves them null or empty. Other login types leave binding as it was.
        if (loginData.user.loginType == "facebook")
        {
            YPData.userData.binding = new UserBindingData();
            YPData.userData.binding.type = UserBindingData.Type.Facebook;
            if (!string.IsNullOrEmpty(loginData.fbEmail))
            {
                YPData.userData.binding.email = loginData.fbEmail;
            }
            else
            {
                YPData.userData.binding.email = string.Empty;
            }
            if (!string.IsNullOrEmpty(loginData.fbName))
            {
                YPData.userData.binding.name = loginData.fbName;
            }
            else
            {
                YPData.userData.binding.name = string.Empty;
            }
        }

        // The team list is rebuilt from the server arrays. A zero card id marks an empty slot and
        // is left out, and each filled slot keeps its array index as key: a team [5, 0, 7, 0, 0]
        // becomes {0: 5, 2: 7}. A team whose slots are all zero is not added, so later teams move
        // up one index.
        YPData.userData.teamList = new List<Dictionary<int, int>>();

        for (int i = 0; i < loginData.user.teams.Length; i++)
        {
            Dictionary<int, int> userTeam = new Dictionary<int, int>();
            for (var cardPos = 0; cardPos < loginData.user.teams[i].Length; ++cardPos)
            {
                if (loginData.user.teams[i][cardPos] != 0)
                    userTeam.Add(cardPos, loginData.user.teams[i][cardPos]);
            }
            if (userTeam.Keys.Count > 0)
                YPData.userData.teamList.Add(userTeam);
        }

        // Keeps a string form of the team list exactly as loaded, alongside the editable teamList.
        YPData.userData.teamListOnServer = YPData.userData.TeamListStr();

        Watchdog.Log("<color=#ff0000ff>LoginData 03: schedule local notifications</color>");

        YPData.userData.userReport = loginData.userReport;
        YPData.userData.isDailyFirstLogin = loginData.dailyFirstLogin;
        YPData.notifications          = loginData.notification;
        YPData.luckydrawMachine = loginData.luckydrawMachine;
        YPData.eventShopMessageArr = loginData.eventShopMessageArr;
        YPData.normalShopMessageArr = loginData.normalShopMessageArr;

        // All existing local notifications are cleared before registration, so each login replaces
        // the previous set instead of adding to it.
        LocalNotificationController.GetInstance().ClearNotifications();
        // Push notifications use the server-given id and fire at the local time converted from
        // startTimestamp; endTimestamp is only logged.
        YPData.notifications.pushNotifications.ForEach(delegate(ReturnJSONData.LoginData.PushNotification noti, int i) {
            DateTime triggerTime = ServerTime.getServerTimestampLocalDateTime(noti.startTimestamp);

            LocalNotificationController.GetInstance().RegNotification(noti.id, noti.content, triggerTime);
            Debug.Log("LocalNoti: ID=" + noti.id + " content=" + noti.content + " timestamp=" + noti.startTimestamp + "~" + noti.endTimestamp + " notiTime=" + triggerTime.ToString());
		});

        // Urgent-stage notifications get ids 3, 4, 5 and so on by their index. Each carries the
        // stage name plus the start and end times in short time format as label arguments.
        YPData.notifications.urgentStages.ForEach(delegate(ReturnJSONData.LoginData.UrgentStage noti, int i) {
            string stageName = YPData.floors.GetStageName(noti.stageId);

            DateTime triggerTime = ServerTime.getServerTimestampLocalDateTime(noti.startTimestamp);
            DateTime triggerEndTime = ServerTime.getServerTimestampLocalDateTime(noti.endTimestamp);

            LocalNotificationController.GetInstance().RegNotificationLabel(3 + i, "LABEL_NOTIFICATION_URGENT_FLOOR", triggerTime, 
                                                                           stageName, 
																		   string.Format("{0:t}", triggerTime.ToLocalTime()), 
                                                                           string.Format("{0:t}",triggerEndTime.ToLocalTime()));
            Debug.Log("LocalNoti: ID=" + (3 + i) + " content=" + stageName + " timestamp=" + noti.startTimestamp + "~" + noti.endTimestamp + " notiTime="+triggerTime.ToString());
		});

        // Moves the three-day reminder to hour 17 of the same day. An hour of 9 adds 8 hours, an
        // hour of 20 adds -3 hours, and 17 is left alone. Minutes and seconds are kept.
        DateTime actualStoneLimitTime = ServerTime.getCurrentDateTime(259200);
        if (actualStoneLimitTime.Hour < 17)
            actualStoneLimitTime = actualStoneLimitTime.AddHours(17 - actualStoneLimitTime.Hour);
        else if(actualStoneLimitTime.Hour > 17)
            actualStoneLimitTime = actualStoneLimitTime.AddHours(17 - actualStoneLimitTime.Hour);

		// Id 2 is fixed for this reminder. OnRegNotification is called once, after every
		// registration above is in place.
		LocalNotificationController.GetInstance().RegNotificationLabel(2, "LABEL_NOTIFICATION_THREE_DAYS", actualStoneLimitTime, 3);
		LocalNotificationController.GetInstance().OnRegNotification();

        Watchdog.Log("<color=#ff0000ff>LoginData ends</color>");

        // Friends start as an empty list after each login, and the user is marked as logged in.
        YPData.userData.friendList = new List<FriendData>();
        YPData.userData.isLoggedIn = true;
        YPData.userData.nextRegularRewardTime = loginData.nextRegularRewardTime;
        YPData.userData.nextRegularRewardCount = loginData.nextRegularRewardCount;

        // Item and Live2D data are replaced only when present; otherwise the previous objects
        // stay.
        if (loginData.itemData != null)
        {
            YPData.itemData = new ItemData(loginData.itemData);
        }

        if (loginData.live2dData != null)
        {
            YPData.live2dBehaviourData = new Live2DBehaviourData(loginData.live2dData);
        }

        // When the server asks for a user report, a saved error log is sent only if the
        // PlayerPrefs flag is 1 and the log is not empty. The flag is then reset to 0 and saved in
        // every case, so the same flag does not trigger another send at the next login.
        if (YPData.userData.userReport == true)
        {
            int haveErrorLog = PlayerPrefs.GetInt("LogManger_HaveError");
            Watchdog.Log("<color=#ff0000ff>Check if sent Error log to Server: "+(haveErrorLog == 1)+"</color>");

            if (haveErrorLog == 1)
            {
                string errorLog = LogManager.LoadSavedReportLog();
                if (!string.IsNullOrEmpty(errorLog))
                {
                    Watchdog.Log("<color=#ff0000ff>Sent Error log to Server</color>");
                    APICallHelper.WatchdogCall(errorLog, string.Empty, string.Empty, null, true, "report");
                }
			}

            PlayerPrefs.SetInt("LogManger_HaveError", 0);
            PlayerPrefs.Save();
		}
    }

    /// <summary>
    /// Replaces MonsterDB.leaderSkills with the given array. When an id appears more than once, the
    /// first entry is kept and later ones are ignored. The category enum is passed on as an int.
    /// </summary>
    public static void LeaderSkillsData(LeaderSkillData[] leaderSkillsData)
    {
        MonsterDB.leaderSkills.Clear();
        leaderSkillsData.ForEach(delegate(LeaderSkillData skill) {
            if (!MonsterDB.leaderSkills.ContainsKey(skill.id))
                MonsterDB.leaderSkills.Add(skill.id, new CardLeaderSkill(skill.id, 
                                                                         skill.typeId, 
                                                                         skill.iconId, 
                                                                         (int)skill.leaderSkillCat, 
                                                                         skill.param));
		});
    }

    /// <summary>
    /// Replaces MonsterDB.activeSkills the same way, keeping the first entry for a repeated id and
    /// passing the max level and strength data through.
    /// </summary>
    public static void ActiveSkillsData(ActiveSkillData[] activeSkillsData)
    {
        MonsterDB.activeSkills.Clear();
        activeSkillsData.ForEach(delegate(ActiveSkillData skill) {
            if (!MonsterDB.activeSkills.ContainsKey(skill.id))
                MonsterDB.activeSkills.Add(skill.id, new CardActiveSkill(skill.id, skill.typeId, skill.maxLevel, true, 
                                                                         skill.iconId, (int)skill.activeSkillCat, 
                                                                         skill.param, skill.skillStrengthData));
        });
    }

    /// <summary>
    /// Replaces MonsterDB.eliminateSkills the same way, keeping the first entry for a repeated id
    /// and passing bonus type and buff id through.
    /// </summary>
    public static void EliminateSkillsData(EliminateSkillData[] eliminateSkillsData)
    {
        MonsterDB.eliminateSkills.Clear();
        eliminateSkillsData.ForEach(delegate(EliminateSkillData skill) {
            if (!MonsterDB.eliminateSkills.ContainsKey(skill.id))
                MonsterDB.eliminateSkills.Add(skill.id, new CardEliminateSkill(skill.id, 
                                                                               skill.typeId, 
                                                                               skill.iconId, 
                                                                               (int)skill.eliminateSkillCat, 
                                                                               skill.bonusType, 
                                                                               skill.buffId, 
                                                                               skill.param));
		});
    }

    /// <summary>
    /// Rebuilds FeverSkillManager.skillParams from the response. Each skill's jagged param array is
    /// copied into floatProtected values with the same shape. A null row stays null, so [[1, 2],
    /// null] becomes two rows, and only the first holds values. skill.param itself is read without
    /// a null check, so each skill needs an array. The first entry for a repeated id wins.
    /// </summary>
    public static void FeverSkillsData(FeverSkillsData monstersData)
    {
        FeverSkillManager.skillParams.Clear();
        monstersData.feverSkills.ForEach(delegate(JSONData.FeverSkillData skill) {
            var feverSkillData = new FeverSkillData();
            feverSkillData.id = skill.id;
            feverSkillData.iconId = skill.iconId;
            feverSkillData.category = (int)skill.feverSkillCat;
        
            feverSkillData.param = new AntiCheatTools.ProtectedTypes.floatProtected[skill.param.Length][];
            for (int i = 0; i < feverSkillData.param.Length;i++) {
                if (skill.param[i] != null) {
                    feverSkillData.param[i] = new AntiCheatTools.ProtectedTypes.floatProtected[skill.param[i].Length];
                    for (int j = 0;j < feverSkillData.param[i].Length; ++j)
                        feverSkillData.param[i][j] = (AntiCheatTools.ProtectedTypes.floatProtected)skill.param[i][j];
                } else {
                    feverSkillData.param[i] = null;
                }
            }
            
            if (!FeverSkillManager.skillParams.ContainsKey(skill.id))
                FeverSkillManager.skillParams.Add(skill.id, feverSkillData);
        });
        // Saved after the whole table is built, so the save holds every skill from this response.
        FeverSkillManager.SaveData("qf#");
    }

    /// <summary>
    /// Rebuilds the monster table from server data and saves it. It reads MonsterDB's leader,
    /// active and eliminate skill tables, so those must already be loaded. A skill id missing from
    /// them leaves that skill unset, or drops it from the active list, without an error.
    /// </summary>
    public static void MonstersData(MonstersData monstersData)
    {
        // The dictionary is cleared even when monsters is null; it then stays empty and nothing is
        // saved.
        MonsterDB.GetMonsterDataDic().Clear();

        if (monstersData.monsters != null)
        {
           
            Debug.Log("Server passed monster count = " + monstersData.monsters.Length);
            monstersData.monsters.ForEach(
                delegate(MonsterData monster)
                {
                    Monster monster1 = new Monster();
                    monster1.id = monster.id;
                    monster1.name = monster.name;
                    monster1.attribute = monster.element;
                    monster1.series = monster.series;
                    monster1.racialType = monster.racialType;
                    monster1.rareType = monster.rareType;
                    monster1.star = monster.star;
                    monster1.maxLevel = monster.maxLevel;
                    monster1.maxExp = monster.maxExp;
                    monster1.minHP = monster.minHP;
                    monster1.maxHP = monster.maxHP;
                    monster1.maxAP = monster.maxAP;
                    monster1.minAttack = monster.minAttack;
                    monster1.maxAttack = monster.maxAttack;
                    monster1.minRecover = monster.minRecover;
                    monster1.maxRecover = monster.maxRecover;
                    if (MonsterDB.leaderSkills.ContainsKey(monster.leaderSkillId))
                        monster1.leaderSkill = (CardLeaderSkill)MonsterDB.leaderSkills[monster.leaderSkillId];
                    monster1.activeSkillList = new List<CardActiveSkill>();

                    // Active skills keep the order of activeSkillIds, skipping ids that have no
                    // table entry.
                    monster.activeSkillIds.ForEach(delegate(int id)
                    {
                        if (MonsterDB.activeSkills.ContainsKey(id))
                            monster1.activeSkillList.Add(MonsterDB.activeSkills[id]);
                    });
                    if (MonsterDB.eliminateSkills.ContainsKey(monster.eliminateSkillId))
                        monster1.eliminateSkill = (CardEliminateSkill)MonsterDB.eliminateSkills[monster.eliminateSkillId];
                    monster1.teamSize = monster.teamSize;
                    monster1.expType = monster.expType;
                    monster1.growthType = monster.growthType;
                    monster1.baseMergeExp = monster.baseMergeExp;
                    monster1.incMergeExp = monster.incMergeExp;
                    monster1.baseSellCoin = monster.baseSellCoin;
                    monster1.incSellCoin = monster.incSellCoin;
                    // An evolveToMonsterId of 0 means no evolution; the target and the required
                    // components are set only for other values.
                    if (monster.evolveToMonsterId != 0)
                    {
                        monster1.evolveMonsterId = monster.evolveToMonsterId;
                        monster1.evolutionRule = new List<int>();
                        monster.evolveFromReqComponent.ForEach(delegate(int component)
                        {
                            monster1.evolutionRule.Add(component);
                        });
                    }
                    monster1.isDisplay = monster.isDisplay;
                    monster1.activeSkillCap = monster.activeSkillCap;

                    // CP values are wrapped one by one in MIntParam and appended to the monster's
                    // existing CP list.
                    if (monster.CP != null) {
                        monster.CP.ForEach(delegate(int _cp) {
                            monster1.CP.Add(new MIntParam(_cp));
                        });
                    }

                    monster1.activeSkillStrengthType = monster.activeSkillStrengthType;
                    // Both AP lists default to empty and are replaced by a copy of the server
                    // array when one is sent.
                    monster1.apSeriesList = new List<int>();
                    if (monster.apSeriesList != null)
                        monster1.apSeriesList = monster.apSeriesList.ToList<int>();
                    monster1.apDirectUpList = new List<int>();
                    if (monster.apDirectUpList != null)
                        monster1.apDirectUpList = monster.apDirectUpList.ToList<int>();
                    MonsterDB.AddMonsterData(monster1);
                });
            // Saved once, after all monsters are added.
            MonsterDB.SaveData("ao#");
        }
    }

    /// <summary>
    /// Builds the zone, stage and floor tree from server arrays and hands it to
    /// YPData.floors.SetData. Each stage with a zoneId from 1 to 8 becomes a ZoneLevelData, and
    /// floors are attached to their stages along with story entries matched by floor id. Stages are
    /// then grouped by zone and floors ordered. floorStory is looped without a null check, so it
    /// must be an array, possibly empty.
    /// </summary>
    public static void StageFloorData(StageData[] stages, JSONData.FloorData[] floors, ReturnJSONData.LoginData.FloorStory[] floorStory)
    {
        List<ZoneData> zoneList = new List<ZoneData>();
        Dictionary<int, ZoneLevelData> stageDic = new Dictionary<int, ZoneLevelData>();

        // Nine zones with ids 0 to 8 are created so zoneList can be indexed directly by zoneId;
        // each name is the GameTypes enum name for that number.
        for (int i = 0; i < 9; i++)
        {
            ZoneData zone = new ZoneData();
            zone.isUnlock = true;
            zone.zoneId = i;
            zone.zoneName = ((GameTypes)i).ToString();
            zoneList.Add(zone);
        }

        // zoneLevelDic, and floorDic below, are replaced with new dictionaries rather than
        // cleared.
        YPData.floors.zoneLevelDic = new Dictionary<int, ZoneLevelData>();
        stages.ForEach(delegate(StageData stage)
        {
            bool stillgoing = true;
            ZoneLevelData zoneLevelData = new ZoneLevelData();
            zoneLevelData.zoneLevelId = stage.id;
            // Only zone ids 1 to 8 are accepted. Any other stage is logged and left out of both
            // dictionaries, so its floors are later logged as having no stage. Zone 0 therefore
            // never receives stages here.
            switch (stage.zoneId)
            {
                case 1:
                    zoneLevelData.zoneId = 1;
                    break;
                case 2:
                    zoneLevelData.zoneId = 2;
                    break;
                case 3:
                    zoneLevelData.zoneId = 3;
                    break;
                case 4:
                    zoneLevelData.zoneId = 4;
                    break;
                case 5:
                    zoneLevelData.zoneId = 5;
                    break;
                case 6:
                    zoneLevelData.zoneId = 6;
                    break;
                case 7:
                    zoneLevelData.zoneId = 7;
                    break;
                case 8:
                    zoneLevelData.zoneId = 8;
                    break;
                default:
                    Watchdog.Log("<color=#8181FEff> unknown zoneLevelData.zoneId " + zoneLevelData.zoneId + " ***</color>");
                    stillgoing = false;
                    break;
            }
            if (stillgoing)
            {
                zoneLevelData.zoneLevelName = stage.title;
                zoneLevelData.sceneId = stage.sceneId;
                Watchdog.Log("<color=#8181FEff> zoneLevelData.sceneId " + zoneLevelData.sceneId + " ***</color>");
                zoneLevelData.stageType = stage.type;
                zoneLevelData.dailyLimit = stage.dailyLimit;
                zoneLevelData.stageBrickType = stage.stageBrickType;
                zoneLevelData.prevZoneLevelId = stage.previousStageId;
                zoneLevelData.nextZoneLevelId = stage.nextStageId;
                zoneLevelData.displayOrder = stage.displayOrder;
                zoneLevelData.startDate = stage.startDate;
                zoneLevelData.endDate = stage.endDate;
                zoneLevelData.typeValue = stage.typeValue;
                // A repeated stage id makes Dictionary.Add throw, so stage ids must be unique.
                stageDic.Add(stage.id, zoneLevelData);
                YPData.floors.zoneLevelDic.Add(stage.id, zoneLevelData);
            }
		});
        Watchdog.Log("<color=#8181FEff> stageDic count == " + stageDic.Count + " ***</color>");
        Watchdog.Log("<color=#8181FEff> YPData.floors.zoneLevelDic count == " + YPData.floors.zoneLevelDic.Count + " ***</color>");

        YPData.floors.floorDic = new Dictionary<int, FloorData>();
        floors.ForEach(delegate(JSONData.FloorData floor)
        {
			// Floors whose stageId is not among the accepted stages are only logged and skipped.
			if (!stageDic.ContainsKey(floor.stageId))
            {
				Watchdog.Log("<color=#8181FEff> StageID not found: " + floor.stageId + " ***</color>");
			}
			else
            {
                string stageName1 = stageDic[floor.stageId].zoneLevelName;
                string gameName1 = stageDic[floor.stageId].zoneLevelName;
                
                FloorData floorData = new FloorData(floor.title, stageDic[floor.stageId].zoneId, floor.stageId, 
                                                   floor.id, floor.stamina, floor.noOfWaves, floor.monsterIconId, 
                                                   floor.title, ref stageName1, ref gameName1, string.Empty);
                // Every story entry is checked for every floor. Matches are appended in array
                // order, so the five story lists stay index-aligned.
                for (int i = 0; i < floorStory.Length; i++)
                {
                    if (floorStory[i].floorId == floor.id)
                    {
                        floorData.Story.Add(floorStory[i].storyId);
                        floorData.StoryShowOrder.Add(floorStory[i].showOrder);
                        floorData.StoryShowPosition.Add(floorStory[i].showPosition);
                        floorData.StoryShowTime.Add(floorStory[i].showTime);
                        floorData.StoryBgm.Add(floorStory[i].bgm);
                    }
                }
                floorData.DisplayOrder = floor.displayOrder;
                floorData.IsFever = floor.isFever;
                floorData.FeverMode = floor.feverMode;
                floorData.FeverBonus = floor.feverBonus;
                floorData.IsRank = floor.isRank;
                floorData.startTimeStamp = floor.startTimestamp;
                floorData.endTimeStamp = floor.endTimestamp;
				floorData.bonusType = BonusType.None;
                floorData.Description = floor.description;

                // The floor joins its stage's floorList here; the final order is set later by
                // sorting on DisplayOrder.
                stageDic[floor.stageId].floorList.Add(floorData);

                // Limits, unlock rule, item request and buffers are set only when the server sends
                // them; otherwise those fields keep FloorData's defaults.
                if (floor.floorLimit != null)
                {
                    floorData.floorLimitArr = new FloorData.FloorLimit[floor.floorLimit.Length];
                    for (int i = 0; i < floor.floorLimit.Length; ++i)
                    {
                        floorData.floorLimitArr[i] = new FloorData.FloorLimit(floor.floorLimit[i].type,floor.floorLimit[i].value);
                    }
                }
                
                if (floor.stageUnlock != null)
                {
                    floorData.unlockStage = new FloorData.UnlockStage(floor.stageUnlock.stageID, floor.stageUnlock.score);
                }
                
                if (floor.itemUse != null)
                {
                    floorData.floorItemRequest = new FloorData.FloorItemRequest(floor.itemUse.itemID, floor.itemUse.qty);
                }

                //floor buff 
                if (floor.floorBuffer != null && floor.floorBuffer.Length > 0)
                {
                    floorData.floorBuffer = new FloorData.FloorBuffer[floor.floorBuffer.Length];
                    for (int i = 0; i < floor.floorBuffer.Length; ++i)
                    {
                        // A null buffer entry leaves a null slot at the same index in the new
                        // array.
                        if (floor.floorBuffer[i] != null)
                            floorData.floorBuffer[i] = new FloorData.FloorBuffer(floor.floorBuffer[i].floorBufferCat,
                                                                                 floor.floorBuffer[i].floorBufferType,
                                                                                 floor.floorBuffer[i].bufferPercent,
                                                                                 floor.floorBuffer[i].param);
                    }
                }

                // A repeated floor id makes Add throw.
                YPData.floors.floorDic.Add(floorData.floorId, floorData);
            }
        });
        // Each stage joins the levelList of its zone, and its floors are sorted ascending by
        // DisplayOrder.
        stageDic.ForEach(delegate(int stageId, ZoneLevelData stage) {
            zoneList[stage.zoneId].levelList.Add(stage);
            stage.floorList.Sort((FloorData x, FloorData y) => x.DisplayOrder.CompareTo(y.DisplayOrder));
        });

        // Every zone's stage list and every stage's floor list is then reversed, so floors end up
        // in descending DisplayOrder: orders 1, 2, 3 become 3, 2, 1. Stages end up in the reverse
        // of the order they were enumerated from stageDic.
        zoneList.ForEach(
            delegate(ZoneData zoneData, int zoneId)
            {
                zoneList[zoneId].levelList.Reverse();
                zoneList[zoneId].levelList.ForEach(delegate(ZoneLevelData zoneLevelData, int stageId)
                {
                    zoneList[zoneId].levelList[stageId].floorList.Reverse();
                });
            });

        // SetData receives all nine zones, including those with no stages.
        YPData.floors.SetData(zoneList);
    }

    /// <summary>
    /// Rebuilds EnemySkillManager.skillParams and saves it. Param rows are copied into
    /// floatProtected values with null rows kept null, as for fever skills. There is no duplicate
    /// check here, so a repeated id makes Dictionary.Add throw.
    /// </summary>
    public static void EnemySkillData(JSONData.EnemySkillData[] data)
    {
        EnemySkillManager.skillParams.Clear();
        data.ForEach(delegate(JSONData.EnemySkillData item)
        {
            var enemySkillData = new EnemySkillData();
            enemySkillData.id = item.id;
            enemySkillData.iconId = item.iconId;
            enemySkillData.typeId = item.typeId;
            enemySkillData.category = item.category;
            enemySkillData.param = new AntiCheatTools.ProtectedTypes.floatProtected[item.param.Length][];
            for (int i = 0; i < enemySkillData.param.Length; ++i)
            {
                if (item.param[i] != null)
                {
                    enemySkillData.param[i] = new AntiCheatTools.ProtectedTypes.floatProtected[item.param[i].Length];
                    for (int j = 0; j < enemySkillData.param[i].Length; ++j)
                    {
                        enemySkillData.param[i][j] = (AntiCheatTools.ProtectedTypes.floatProtected)item.param[i][j];
                    }
                }
                else
                {
                    enemySkillData.param[i] = null;
                }
            }
            EnemySkillManager.skillParams.Add(item.id, enemySkillData);
        });
        EnemySkillManager.SaveData("qa#");
    }
    #endregion
    #region [UserData]

    /// <summary>
    /// Copies the basic user block into YPData.userData and sets the server clock and time zone. It
    /// then tracks the daily-update deadline, derives the stamina refill time and saves the user
    /// data to preferences. A null block changes nothing.
    /// </summary>
    public static void UserDetailData(UserDataDetail data)
    {
        if (data == null)
            return;

        YPData.userData.session = data.session;
        YPData.userData.uid = data.uid;
        YPData.userData.displayName = data.name;
        YPData.userData.code = data.code;
        YPData.userData.exp = data.exp;
        YPData.userData.gold = data.coin;
        YPData.userData.statusMessage = data.statusMessage;
        YPData.userData.stone = data.diamond;
        YPData.userData.friendPoint = data.friendPoint;
        YPData.userData.totalLogin = data.loginCount;
        YPData.userData.loginType = data.loginType;

        MPlayerPrefs.SavePref<string>("languageInUse", data.language);
        ServerTime.LocalTimezone = data.timezone;

        // The server time is set before any time below is read, so the deadline and stamina
        // figures use the new clock.
        ServerTime.setTimeStampByServer(data.servertime);
        var dailyUpdateExpire = data.dailyUpdateExpire;

        // alreadyExpire is true only when a previous deadline was stored (above 0) and the current
        // time has reached it, so the first call always gives false. The new deadline is now plus
        // dailyUpdateExpire seconds, kept in ticks.
        YPData.alreadyExpire = YPData.checkDailyUpdateTimestamp > 0 &&
            !(ServerTime.getCurrentDateTime(0L).Ticks < YPData.checkDailyUpdateTimestamp);
        YPData.checkDailyUpdateTimestamp = ServerTime.getCurrentDateTime(0L).AddSeconds(dailyUpdateExpire).Ticks;

        YPData.userData.rechargeStaminaInSecond = data.rechargeStaminaInSecond;

        //calculate fillStaminaTimeRemaining
         if (data.currentStamina < data.maxStamina)
        {
            // Below max stamina, the current point still needs rechargeStaminaInSecond minus the
            // seconds since lastStaminaRecharge, and each further missing point needs a full
            // interval. With interval 300, max 100, current 97 and 120 seconds elapsed, 180
            // seconds remain, and the fill time is 2 * 300 + 180 = 780 seconds.
            var rechargeTimeRemaining = YPData.userData.rechargeStaminaInSecond - (int)(ServerTime.getCurrentTimeStamp(0L) - data.lastStaminaRecharge);
            YPData.userData.fillStaminaInSecond = (data.maxStamina - data.currentStamina -1) * YPData.userData.rechargeStaminaInSecond + rechargeTimeRemaining;
        }
        else
        {
            // At or above max, the value is zero or negative. Current 103 with max 100 and
            // interval 300 gives -900; current equal to max gives 0.
            YPData.userData.fillStaminaInSecond = -(data.currentStamina - data.maxStamina) * YPData.userData.rechargeStaminaInSecond;
        }

        // The old team count is read before it is overwritten, for the newTeam difference below.
        int oldTeamNumber = YPData.userData.maximumTeamNumber;

        YPData.setting.trueUrgentGrpID = data.urgentGroup;
        YPData.userData.maxInventorySize = data.inventoryCapacity;
        YPData.userData.helperCardId = data.helperCardId;
        YPData.userData.friendCount = data.friendCount;
        YPData.userData.friendCapacity = data.friendCapacity;
        YPData.userData.totalDiamondDrawCard = data.diamondDrawTotal;

        YPData.userData.maximumTeamNumber = data.teamNumber;
        YPData.userData.newFriend = data.newFriend;
        YPData.userData.newFdRequest = data.newFdRequest;
        YPData.userData.newReward = data.newReward;
		YPData.userData.newMissionReward = data.newMissionReward;
		YPData.userData.newMessage = data.newMessage;
        // newTeam is the number of team slots gained: going from 3 to 5 gives 2. When the old
        // value was 0 or less, as before the first load, it is 0.
        YPData.userData.newTeam = oldTeamNumber <= 0 ? 0 : YPData.userData.maximumTeamNumber - oldTeamNumber;

        // SetUserData and the save run last, after every field above has been set from this block.
        YPData.userData.SetUserData(data);
        YPData.userData.SaveToMPlayerPref();
    }

    /// <summary>
    /// Applies the extended user block. It runs UserDetailData on the same object first, then
    /// updates monster collection lists, floor progress, event scores, preferences, floor ranks,
    /// cards and items. Most fields are replaced only when the server sends them, so a missing
    /// array keeps the earlier value.
    /// </summary>
    public static void UserExtendData(UserDataExtend data)
    {
        APIReturnProcessHelper.UserDetailData((UserDataDetail)data);

        if (data.appearedMonsterIds != null)
            YPData.userData.appearedMonsterIds = data.appearedMonsterIds.ToList<int>();
        if (data.collectedMonsterIds != null)
            YPData.userData.collectedMonsterIds = data.collectedMonsterIds.ToList<int>();

        if (data.dailyPlayedStageIds != null)
            YPData.userData.dailyPlayedStageIds = data.dailyPlayedStageIds;

        // Progress lists are copied into new lists only when YPData.floors exists and the matching
        // array is sent.
        if (YPData.floors != null)
        {
            if (data.completedStageIds != null)
                YPData.floors.completedStageIdList = new List<int>(data.completedStageIds);
            if (data.completedFloorIds != null)
                YPData.floors.completedFloorIdList = new List<int>(data.completedFloorIds);
            if (data.playedFloorIds != null)
                YPData.floors.playedFloorIdList = new List<int>(data.playedFloorIds);
            if (data.lockedFloorIds != null)
                YPData.floors.lockedFloorIdList = new List<int>(data.lockedFloorIds);
            if (data.stageUnlocked != null)
                YPData.floors.unlockedFloorIdList = new List<int>(data.stageUnlocked);
        }

        // The event score dictionary is recreated, and a repeated stageID makes Add throw. The
        // tournament dictionary below uses the indexer instead, so a repeated stageID keeps the
        // last score.
        if (data.stageEventScore != null)
        {
            YPData.userData.eventStageDic = new Dictionary<int, int>();
            for (int i = 0; i < data.stageEventScore.Length; ++i)
            {
                YPData.userData.eventStageDic.Add(data.stageEventScore[i].stageID, data.stageEventScore[i].score);
            }
        }
       
        if (data.tournamentEventScore != null)
        {
            YPData.userData.tournamentScoreDic = new Dictionary<int, int>();
            for (int i = 0; i < data.tournamentEventScore.Length; ++i)
            {
                YPData.userData.tournamentScoreDic[data.tournamentEventScore[i].stageID] = data.tournamentEventScore[i].score;
            }
        }
        
        // Marks a floor as cleared when its id is in completedFloorIds. isClear is only ever set
        // to true here, so a floor cleared earlier stays cleared.
        YPData.floors.zoneList.ForEach(
            delegate(ZoneData zone, int i)
            {
                zone.levelList.ForEach(delegate(ZoneLevelData stage, int j)
                {
                    stage.floorList.ForEach(delegate(FloorData floor, int k)
                    {
                        if (data.completedFloorIds != null)
                        {
                            for (int t = 0; t < data.completedFloorIds.Length; ++t)
                            {
                                if (floor.floorId == data.completedFloorIds[t])
                                {
                                    floor.isClear = true;
                                    break;
                                }
                            }
                        }
                    });
                });
            });
        // Favourite and top-display ids are collected before cardDic is rebuilt. When the server
        // omits them, the flags of the current cards carry over to the new Card objects.
        List<int> topList = new List<int>();
        List<int> favoriteList = new List<int>();

        // Preferences go to YPData.setting, the AudioManager volumes and saved preferences;
        // previewStyle is always set to false.
        if (data.preference != null)
        {
            YPData.setting.MusicVolume = data.preference.MusicVolume;
            YPData.setting.SFXVolume = data.preference.SfxVolume;
            AudioManager.GetInstance().bgmVolume = YPData.setting.MusicVolume;
            AudioManager.GetInstance().sfxVolume = YPData.setting.SFXVolume;
            YPData.setting.previewStyle = false;
            YPData.setting.isShowStatusBar = data.preference.isShowStatusBar;
            YPData.setting.isNotification = data.preference.isNotification;
            YPData.setting.isFilterInfo = data.preference.isFilterInfo;
            YPData.setting.isSkillConfirm = data.preference.isSkillConfirm;
            YPData.setting.isEvolAnimation = data.preference.isEvolAnimation;
            YPData.setting.isSkipBattle = data.preference.isSkipBattle;
            YPData.setting.urgentGrpID = data.preference.urgerntGrpID;

            MPlayerPrefs.SavePref<float>("GAME_BGM_VOLUME", YPData.setting.MusicVolume);
            MPlayerPrefs.SavePref<float>("GAME_SFX_VOLUME", YPData.setting.SFXVolume);
            MPlayerPrefs.SavePref<bool>("previewStyle", YPData.setting.previewStyle);
            MPlayerPrefs.SavePref<bool>("isSkillConfirm", YPData.setting.isSkillConfirm);
            MPlayerPrefs.SavePref<bool>("isPushNoti", YPData.setting.isNotification);
            MPlayerPrefs.SavePref<bool>("isFilterInfo", YPData.setting.isFilterInfo);
            MPlayerPrefs.SavePref<bool>("isStatusBar", YPData.setting.isShowStatusBar);
            MPlayerPrefs.SavePref<bool>("isEvolAnimation", YPData.setting.isEvolAnimation);
            MPlayerPrefs.SavePref<bool>("isSkipBattle", YPData.setting.isSkipBattle);
            MPlayerPrefs.SavePref<int>("urgentGroup", YPData.setting.urgentGrpID);
        }

        if (data.favouriteCardIds != null)
        {
            favoriteList = new List<int>(data.favouriteCardIds);
        }
        else
        {
             foreach (var pair in YPData.userData.cardDic)
            {
                if (pair.Value.isFavor)
                {
                    favoriteList.Add(pair.Value.cardId);
                }
            }
        }

         if (data.topDisplayCardIds != null)
        {
            topList = new List<int>(data.topDisplayCardIds);
        }
        else
        {
            foreach (var pair in YPData.userData.cardDic)
            {
                if (pair.Value.isTop)
                {
                    topList.Add(pair.Value.cardId);
                }
            }
        }

        if (data.floorStat != null)
        {
            for (int i = 0; i < data.floorStat.Length; i++)
            {
                // A rank string not in the switch leaves the rank at E.
                Rank rank = Rank.E;
                switch (data.floorStat[i].rank)
                {
                    case "F":
                        rank = Rank.F;
                        break;
                    case "E":
                        rank = Rank.E;
                        break;
                    case "D":
                        rank = Rank.D;
                        break;
                    case "C":
                        rank = Rank.C;
                        break;
                    case "B":
                        rank = Rank.B;
                        break;
                    case "A":
                        rank = Rank.A;
                        break;
                    case "S":
                        rank = Rank.S;
                        break;
                    default:
                        break;
                }
                // Floor stats are stored only for floors present in floorDic.
                if (YPData.floors.floorDic.ContainsKey(data.floorStat[i].floorID))
                    YPData.floors.floorDic[data.floorStat[i].floorID].floorStat = new FloorData.FloorStat(data.floorStat[i].score, rank);
            }
        }


        // The card dictionary is replaced only when at least one card is sent, and a repeated
        // cardId makes Add throw. Each new card takes its favourite and top flags from the lists
        // above.
        if (data.cards != null && data.cards.Length > 0)
        {
            YPData.userData.cardDic = new Dictionary<int, Card>();

            for (int i = 0; i < data.cards.Length; i++)
            {
                var card = new Card(data.cards[i]);
                YPData.userData.cardDic.Add(card.cardId, card);
                if (favoriteList.Contains(card.cardId)) {
                    card.isFavor = true;
                }
                if (topList.Contains(card.cardId)) {
                    card.isTop = true;
                }
            }
        }

        // Floor display state is refreshed after the progress lists, clear flags and stats are
        // updated.
        YPData.floors.UpdateFloorDisplayState();

        // Item data is created the first time and updated after that; when no items are sent,
        // UserItemData.CreateEmpty is called instead.
        if (data.userItem != null)
        {
            if (YPData.userData.itemData == null)
                YPData.userData.itemData = new UserItemData(data.userItem);
            else
                YPData.userData.itemData.UpdateData(data.userItem);
        }
        else
        {
            UserItemData.CreateEmpty();
        }

    }

    #endregion
    #region [Friend]

    /// <summary>
    /// Builds the helper list from a friend response and caches it on userData, in server order.
    /// friendType values 0 to 3 map to Adventurer, Friend, Facebook and FacebookAndFriend. Any
    /// other value leaves type as the FriendData constructor set it.
    /// </summary>
    public static void FriendData(FriendListData data)
    {
        var friendDataArray = new FriendData[data.friends.Length];
        for (int i = 0; i < data.friends.Length; i++)
        {
            var friendData = new FriendData(data.friends[i]);
            friendData.friendId = data.friends[i].uid;
            friendData.friendName = data.friends[i].name;
            friendData.lv = data.friends[i].level;
            friendData.friendCard = new Card(data.friends[i].helperCardObj);
            friendData.statusMessage = data.friends[i].statusMessage;

            switch (data.friends[i].friendType)
            {
                case 0:
                    friendData.type = BattleHelperType.Adventurer;
                    break;
                case 1:
                    friendData.type = BattleHelperType.Friend;
                    break;
                case 2:
                    friendData.type = BattleHelperType.Facebook;
                    break;
                case 3:
                    friendData.type = BattleHelperType.FacebookAndFriend;
                    break;
            }
            friendDataArray[i] = friendData;
            friendData.fbUid = data.friends[i].fbUid;
        }

        YPData.userData.cachedHelperData = friendDataArray;
    }

    #endregion
    #region [Battle & Floor]

    /// <summary>
    /// Prepares YPData.curFloorData and YPData.curTeamData for a battle from a floor-entry
    /// response. It builds the floor with its stored story and buffers and sets the battle limits.
    /// One EnemyData template is made per enemy, and copies go into each wave with loot per
    /// position. The floor id must be in floorDic and the stage in the zone data, since both are
    /// read without checks.
    /// </summary>
    public static void FloorEnter(FloorEnterReturnData data)
    {
        Watchdog.Log("<color=#8181FEff>Floor enter starts " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");
        // This loop only logs each zone's stage ids and scene ids; it changes no data.
        int i = 0;
        while (i < YPData.floors.zoneList.Count)
        {
            string msg = " >> ";
            int j = 0;
            while (j < YPData.floors.zoneList[i].levelList.Count)
            {
                msg += YPData.floors.zoneList[i].levelList[j].zoneLevelId;
                msg += ":"; 
                msg += YPData.floors.zoneList[i].levelList[j].sceneId;
                msg += ",";
                j++;
            }

            Watchdog.Log("<color=#8181FEff> " + i + " : levelList.Count" + YPData.floors.zoneList[i].levelList.Count + msg + " ***</color>");

            i++;
        }
        Watchdog.Log("<color=#8181FEff> sceneId" + (YPData.GetZoneLevelDataByStageId(data.floor.stageId)).sceneId + " ***</color>");

        string gameName = YPData.floors.GetStageName(data.floor.zoneId, data.floor.stageId);
        string stageName = YPData.floors.GetGameName(data.floor.zoneId);

        YPData.curFloorData = null;
        // gameName and stageName are passed by ref, so the constructor can change them.
        YPData.curFloorData = new FloorData(data.floor.title, data.floor.zoneId, data.floor.stageId, data.floor.floorId, 
                                            data.floor.stamina, data.floor.noOfWaves, 0, data.floor.title, ref gameName, ref stageName, data.floor.script);
        YPData.curFloorData.floorHash = data.floor.floorHash;
        // Story lists, the rank flag and the buffers come from the floorDic entry built at login,
        // not from the entry response.
        YPData.curFloorData.Story = YPData.floors.floorDic[YPData.curFloorData.floorId].Story;
        YPData.curFloorData.StoryShowOrder = YPData.floors.floorDic[YPData.curFloorData.floorId].StoryShowOrder;
        YPData.curFloorData.StoryShowPosition = YPData.floors.floorDic[YPData.curFloorData.floorId].StoryShowPosition;
        YPData.curFloorData.StoryShowTime = YPData.floors.floorDic[YPData.curFloorData.floorId].StoryShowTime;
        YPData.curFloorData.StoryBgm = YPData.floors.floorDic[YPData.curFloorData.floorId].StoryBgm;
        YPData.curFloorData.IsRank = YPData.floors.floorDic[YPData.curFloorData.floorId].IsRank;
        
        // The mask keeps only the low-order bits of the stage's sceneId; any higher bits are
        // dropped before BattleData gets the scene index.
        int tmpSceneIndex = (YPData.GetZoneLevelDataByStageId(data.floor.stageId)).sceneId & 1048575;
        YPData.curFloorData.battleData = new BattleData(tmpSceneIndex, data.floor.bgmName, data.floor.bossBgmName);
        YPData.curFloorData.battleData.IsFever = data.floor.isFever;
        YPData.curFloorData.battleData.FeverMode = data.floor.feverMode;
        YPData.curFloorData.battleData.FeverBonus = data.floor.feverBonus;
        YPData.curFloorData.battleData.FloorLimit = new FloorLimitData();
        // Limit type 1 sets revive times, 2 the turn limit and 3 the time limit. Other types are
        // ignored, and a null array leaves the new FloorLimitData at its defaults.
        if (data.floorLimit != null)
        {
            for (i = 0; i < data.floorLimit.Length; ++i)
            {
                if (data.floorLimit[i].type == 1)
                {
                    YPData.curFloorData.battleData.FloorLimit.reviveTimes = data.floorLimit[i].value;
                }
                else if (data.floorLimit[i].type == 2)
                {
                    YPData.curFloorData.battleData.FloorLimit.turnLimit = data.floorLimit[i].value;
                }
                else if (data.floorLimit[i].type == 3)
                {
                    YPData.curFloorData.battleData.FloorLimit.timeLimit = data.floorLimit[i].value;
                }
            }
        }
        
        YPData.curFloorData.floorBuffer = YPData.floors.floorDic[YPData.curFloorData.floorId].floorBuffer;
        List<EnemyData> enemyBaseList = new List<EnemyData>();

        // enemyBaseList stays index-aligned with data.enemies, so an index k found in the wave
        // loop below picks the matching template.
        for (i = 0; i < data.enemies.Length; i++)
        {
            enemyBaseList.Add(new EnemyData(data.enemies[i].monsterId, data.enemies[i].enemyId, data.enemies[i].powerEffId, 
                                            data.enemies[i].hp, data.enemies[i].att, data.enemies[i].def, (int)data.enemies[i].attribute, 
                                            data.enemies[i].ncd, data.enemies[i].icd, data.enemies[i].characteristic, 
                                            data.enemies[i].positionIndex, data.enemies[i].size, data.enemies[i].isFly, 
                                            data.enemies[i].subIndex, data.enemies[i].isBoss, new Vector3(), new Vector3()));
        }
        Dictionary<int, Dictionary<int, LootData.Loot>> wavesLootData = new Dictionary<int, Dictionary<int, LootData.Loot>>();

        // These drop values are declared outside the loops, so they carry over between enemies: a
        // dropType other than 0, 1, 2 or 4 reuses the values of the previous enemy.
        int _dropType = 0;
        int _dropId = 0;
        int _dropQty = 0;
        Watchdog.Log("<color=#8181FEff>Floor enter 1/3 - prepare EnemyData " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");

        for (i = 0; i < data.waves.Length; i++) 
        {
            BattleData.WaveData waveData = null;
            waveData = new BattleData.WaveData();
            
            // Each position string is split on '-', and the second part is padded to two
            // characters: "3-5" gives "05" and "3-12" gives "12". A string with no '-' has no
            // second part, and indexing it throws.
            string[] prevStage = data.waves[i].prevStagePosition.Split(new Char[] {'-'});
            waveData.prevScene = prevStage[0];
            waveData.prevStagePosition = ((prevStage[1].Length <= 1) ? "0" : string.Empty) + prevStage[1];

            string[] stage = data.waves[i].stagePosition.Split(new Char[] {'-'});
            waveData.stagePosition = stage[0];
            waveData.stagePosition = ((stage[1].Length <= 1) ? "0" : string.Empty) + stage[1];

            string[] nextStage = data.waves[i].nextStagePosition.Split(new Char[] {'-'});
            waveData.nextStagePosition = prevStage[0];
            waveData.nextStagePosition = ((nextStage[1].Length <= 1) ? "0" : string.Empty) + nextStage[1];

            Dictionary<int, LootData.Loot> waveLootData = new Dictionary<int, LootData.Loot>();

            for (int j = 0; j < data.waves[i].enemies.Length; j++)
            {
                // Types 0 and 1 carry no item id, so the id is 0; types 2 and 4 take dropId. Every
                // handled type takes the quantity.
                switch ((int)data.waves[i].enemies[j].dropType)
                {
                    case 0:
                        _dropType = (int)data.waves[i].enemies[j].dropType;
                        _dropId = 0;
                        _dropQty = data.waves[i].enemies[j].dropQantity;
                        break;
                    case 1:
                        _dropType = (int)data.waves[i].enemies[j].dropType;
                        _dropId = 0;
                        _dropQty = data.waves[i].enemies[j].dropQantity;
                        break;
                    case 2:
                        _dropType = (int)data.waves[i].enemies[j].dropType;
                        _dropId = data.waves[i].enemies[j].dropId;
                        _dropQty = data.waves[i].enemies[j].dropQantity;
                        break;
                    case 4:
                        _dropType = (int)data.waves[i].enemies[j].dropType;
                        _dropId = data.waves[i].enemies[j].dropId;
                        _dropQty = data.waves[i].enemies[j].dropQantity;
                        break;
                    default:
                        break;
                }
                
                LootData.Loot loot = new LootData.Loot();
                loot.Type = (LootType)_dropType;
                // Id and amount pass through MIntParam before being stored as ints.
                loot.Id = (int)new MIntParam(_dropId);
                loot.Amount = (int)new MIntParam(_dropQty);
                
                // Server positions are 1-based and stored 0-based, so pos 1 becomes key 0. Two
                // enemies at the same position in one wave make Add throw.
                waveLootData.Add(data.waves[i].enemies[j].pos - 1, loot);
                // Every enemy whose id matches the wave entry's enemyId is placed in the wave at
                // that position, each as a new EnemyData built from the template.
                for (int k = 0; k < data.enemies.Length; k++)
                {
                    if (data.enemies[k].id == data.waves[i].enemies[j].enemyId)
                    {
                        waveData.AddEnemyData(new EnemyData(enemyBaseList[k]), data.waves[i].enemies[j].pos - 1);
                    }
                }
            }
            // Loot is keyed by wave index, in the same order the waves are added to WaveDataList.
            wavesLootData.Add(i, waveLootData);
            YPData.curFloorData.battleData.WaveDataList.Add(waveData);
        }
        YPData.curFloorData.battleData.LootData = new LootData(wavesLootData);
        Watchdog.Log("<color=#8181FEff>Floor enter 2/3 - prepare LootData " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");

        // The previous team dictionary is cleared before being replaced.
        if (YPData.curTeamData != null)
        {
            YPData.curTeamData.Clear();
            YPData.curTeamData = null;
        }
        YPData.curTeamData = new Dictionary<int, TeammateData>();
        // Floor 1 uses a fixed six-monster team: the first is leader, the last is ally and the
        // rest are normal. A slot filled in the player's current team takes that card's id;
        // otherwise the ally gets 10000000 and any other slot 0. Each card is set to the exp for
        // its max level, with activeSkillMaxLevel called on activeSkillCount - 1.
        if (data.floor.floorId == 1)
        {
			int[] monsterIds = { 140, 3, 6, 9, 12, 138 };
            
            for (i = 0; i < monsterIds.Length; i++)
            {
                Card card;
                TeamMemberType type;
                
                if (i == 0)
                {
                    type = TeamMemberType.Leader;
                }
                else if (i == monsterIds.Length - 1)
                {
                    type = TeamMemberType.Ally;
                }
                else
                {
                    type = TeamMemberType.Normal;
                }
                card = new Card(MonsterDB.GetMonsterDataDic(monsterIds[i]));
                
                // Reads teamList at currentTeamIndex, so that team must exist, and its card id
                // must be in cardDic.
                if (YPData.userData.teamList[YPData.userData.currentTeamIndex].ContainsKey(i))
                {
                    card.cardId = YPData.userData.cardDic[YPData.userData.teamList[YPData.userData.currentTeamIndex][i]].cardId;
                }
                else if (type == TeamMemberType.Ally)
                {
                    card.cardId = 10000000;
                }
                else
                {
                    card.cardId = 0;
                }
                card.exp = card.LevelToExp(card.maxLevel);
                card.activeSkillLevel = card.activeSkillMaxLevel(card.activeSkillCount - 1);
                YPData.curTeamData.Add(i, new TeammateData(card, type, i));
            }
        }
        else
        {
            // Other floors use the current team: position 0 is leader, the rest are normal, and
            // each card is taken from cardDic. The helper from the response is always placed at
            // position 5 as the ally.
            YPData.userData.currentTeam.ForEach(delegate(int teamPosId, int cardId) {
                YPData.curTeamData.Add(teamPosId, new TeammateData(YPData.userData.cardDic[cardId], (TeamMemberType)((teamPosId == 0) ? TeamMemberType.Leader : TeamMemberType.Normal), teamPosId));
            });
            YPData.curTeamData.Add(5, new TeammateData(new Card(data.helper), TeamMemberType.Ally, 5));
        }
        Watchdog.Log("<color=#8181FEff>Floor enter 3/3 - prepare curTeamData " + Watchdog.ReadTimer("GoToBattle", true) + " ms ***</color>");

    }

    /// <summary>
    /// Applies a floor completion: it updates the user through UserExtendData, then adds reward
    /// cards. data.cardIds is paired with data.cards by index, so it needs at least as many
    /// entries.
    /// </summary>
    public static void FloorComplete(FloorEndReturnData data)
    {
        // Runs first, so when the user block carries cards, cardDic is rebuilt before reward cards
        // are added, and the reward loop then skips ids already present.
        UserExtendData(data.user);

        if (data.cards != null && data.cards.Length > 0)
        {
            YPData.userData.newCardList = new List<int>();

            // Each reward card takes its id from cardIds before being converted. A card already in
            // cardDic is not replaced, but every id, repeats included, goes into newCardList,
            // which is recreated only when cards were sent.
            data.cards.ForEach(delegate(JSONData.Card card, int i) {
                card.cardId = data.cardIds[i];
                if (!YPData.userData.cardDic.ContainsKey(data.cardIds[i]))
                {
                    YPData.userData.cardDic.Add(data.cardIds[i], new Card(card));
                }
                YPData.userData.newCardList.Add(card.cardId);
            });
        }
    }


    #endregion
}
