/*
 * Sets up one floor button from FloorData and ZoneLevelData, then hands the chosen click action to
 * SimpleButton's Init. A locked entry is greyed out and shows a level dialog on click. A playable
 * entry shows stamina, waves, rank and a new or clear badge, and a click opens the floor info
 * panel. Daily-limit stages with no plays left are masked and show a dialog instead. Update drives
 * the new badge's alpha from a shared value while isNew is set.
 */
using UnityEngine;
using System;

public class NewFloorButton : SimpleButton
{
	
   public UISprite mainSprite;
   public UILabel floorNameLabel;
   public UISprite monsterIcon;

   public FloorData floorData;
   public UISprite newSprite;
   public UILabel staminaLabel;
   public UILabel waveLabel;
   public UILabel rankLabel;
   public UISprite elementBall;
   public GameObject objLock;
   public GameObject btnMask;

   public bool isNew;

   [NonSerialized]
   public FloorInfoRoot floorInfo;

   public void Init(FloorData data, ZoneLevelData zoneLevelData)
   {
      // True for ENDLESS_CYCLE stages while the user's level is below 15.
      bool isLockLevel20 = zoneLevelData.stageType == StageType.ENDLESS_CYCLE && YPData.userData.lv < 15;
      
      floorData = data;
      // Zone ids outside 1 to 6 leave the background sprite unchanged.
      switch (floorData.zoneId) {
         case 1:
            mainSprite.spriteName = "BG05";
            break;

         case 2:
            mainSprite.spriteName = "BG03";
            break;

         case 3:
            mainSprite.spriteName = "BG01";
            break;

         case 4:
            mainSprite.spriteName = "BG02";
            break;

         case 5:
            mainSprite.spriteName = "BG04";
            break;

          case 6:
            mainSprite.spriteName = "BG07";
            break;
         }

      floorNameLabel.text = data.floorName;

      // The monster icon's atlas is picked from MenuController's dictionary by sprite sheet id,
      // and its sprite name comes from PublicString.intStringArr indexed by monsterIconId.
      int spriteSheetId = GameMaths.GetMonsterSpriteSheetId(data.monsterIconId);
      monsterIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().floorViewMonsterIconDic[spriteSheetId];
      monsterIcon.spriteName = PublicString.intStringArr[data.monsterIconId];
      monsterIcon.setDepth(spriteSheetId);
      var monsterData = MonsterDB.GetMonsterDataDic(data.monsterIconId);
      switch (monsterData.attribute) {
         case AttributeType.Water:
            elementBall.spriteName = "icon_water";
            break;

         case AttributeType.Fire:
            elementBall.spriteName = "icon_fire";
            break;

         case AttributeType.Wind:
            elementBall.spriteName = "icon_wind";
            break;

         case AttributeType.Thunder:
            elementBall.spriteName = "icon_storm";
            break;

         case AttributeType.Nihility:
            elementBall.spriteName = "icon_none";
            break;
      }

      SimpleCallback sc;
      if (isLockLevel20) {
         staminaLabel.gameObject.SetActive(false);
         waveLabel.gameObject.SetActive(false);
         rankLabel.gameObject.SetActive(false);
         newSprite.gameObject.SetActive(false);
         objLock.SetActive(true);
         // Multiplies the three sprites' colors by a 0.33 grey to dim the locked entry.
         mainSprite.color = monsterIcon.color = elementBall.color = new Color(0.33f, 0.33f, 0.33f);
         // Clicking a locked entry shows the level dialog and still records this floor as
         // WorldMapController's current selection.
         sc = new SimpleCallback(() => {
            DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_NOT_MEET_LEVEL", TranslationTable.MCSV), LM.Text("LABEL_NOT_MEET_LEVEL_15", TranslationTable.MCSV), null);
            MenuSceneSingleton<WorldMapController>.GetInstance().currentFloorId = data.floorId;
            MenuSceneSingleton<WorldMapController>.GetInstance().selectFloorInfo = data;
         });
      }
      else {
         staminaLabel.text = LM.Text("LABEL_STAMINA_USAGE", TranslationTable.MCSV) + ": " + data.stamina;
         waveLabel.text = LM.Text("LABEL_BATTLE_TOTAL_ROUND", TranslationTable.MCSV) + ": " + data.noOfWaves;

         // Rank shows only for ranked floors; with no floorStat, it defaults to F.
         if (floorData.IsRank) {
            rankLabel.gameObject.SetActive(true);
            if (data.floorStat != null) {
               switch (data.floorStat.rank) {
                  case Rank.F:
                     rankLabel.text = "Rank: F";
                     break;

                  case Rank.E:
                     rankLabel.text = "Rank: E";
                     break;

                  case Rank.D:
                     rankLabel.text = "Rank: D";
                     break;

                  case Rank.C:
                     rankLabel.text = "Rank: C";
                     break;

                  case Rank.B:
                     rankLabel.text = "Rank: B";
                     break;

                  case Rank.A:
                     rankLabel.text = "Rank: A";
                     break;

                  case Rank.S:
                     rankLabel.text = "Rank: S";
                     break;
               }
            }
            else {
               rankLabel.text = "Rank: F";
            }
         }
         else {
            rankLabel.gameObject.SetActive(false);
         }

         // Floors in the completed list get the clear badge, and others get the new badge; isNew
         // also drives the alpha in Update.
         if (YPData.floors.completedFloorIdList.Contains(data.floorId)) {
            isNew = false;
            newSprite.spriteName = "CLEAR_02_r";
         }
         else {
            isNew = true;
            newSprite.spriteName = "new_05";
         }

         newSprite.MakePixelPerfect();
         newSprite.gameObject.SetActive(true);
         if (btnMask != null) {
            btnMask.SetActive(false);
         }
         sc = new SimpleCallback(() => {
            // The floor info panel is fetched from WorldMapController on the first click and
            // reused after that.
            if (floorInfo == null) {
               floorInfo = MenuSceneSingleton<WorldMapController>.GetInstance().floorInfo;
            }
            floorInfo.Show(data, zoneLevelData);
         });

         // daily limit
         if (floorData.zoneLevelData.stageType == StageType.DAILY_LIMIT) { 
            // Playable when the stage has no play count yet or fewer plays than dailyLimit, and
            // dailyLimit is positive. For example, with limit 3 a count of 2 still plays and a
            // count of 3 blocks; a limit of 0 always blocks.
            bool isDailyLimit = (!YPData.userData.dailyPlayedStageIds.ContainsKey(floorData.stageId) || floorData.zoneLevelData.dailyLimit > YPData.userData.dailyPlayedStageIds[floorData.stageId]) && floorData.zoneLevelData.dailyLimit > 0;
            if (!isDailyLimit) {
               if (btnMask != null) {
                  btnMask.SetActive(true);
               }
               // Replaces the floor info callback, so a masked entry only shows the limit dialog.
               sc = new SimpleCallback(() => {
                  DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_DAILY_LIMIT_CHALLENGE_COUNT_TITLE", TranslationTable.MCSV), LM.Text("LABEL_DAILY_LIMIT_CHALLENGE_COUNT_CONTENT", TranslationTable.MCSV), null);
               });
            }
         }
       
      }
      Init(sc);
   }

   #region SimpleButton

   protected override void Update()
   {
      // Copies the shared AnimationHelper.globalAlpha each frame while the badge is new, so all
      // new badges show the same alpha.
      if (isNew) {
         newSprite.alpha = AnimationHelper.globalAlpha;
      }
      base.Update();
   }

   #endregion
}
