// The battle's scenes as Unity would load them: LoadingScene (GameLoader), BattleInitScene with BattleAll (the battle's
// controllers, managers, tower and interface), and the prefabs the battle loads from Resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using FSTower;
using FSTower.Blocks;
using UnityEngine;

namespace Host
{
	public static class BattleScene
	{
		// The battle's scripts, one object each.
		static readonly Type[] _scripts =
		{
			typeof(AddressProtectedManager), typeof(Battle2DGui), typeof(FSTowerController), typeof(BattleController), typeof(TeamController),
			typeof(AttackController), typeof(EnemyAttackController), typeof(BattleEnemyController), typeof(StageSceneController), typeof(CamPathController),
			typeof(BattleTutorialController), typeof(UiTimer), typeof(CameraTweenAnimation), typeof(ConversationManager), typeof(PauseMenuController),
			typeof(NextBlockUiManager), typeof(AttackEffectManager), typeof(DamageEffectManager), typeof(SkillCutInManager), typeof(EnemySkillUiManager),
			typeof(SkillEffectController), typeof(PlayerBuffUiManager), typeof(QABattle), typeof(FSTower.Tower),
			typeof(BattleShopController),
		};

		// Parts are models (a mesh and its renderer), a script's part once in a build; arrays and lists of parts hold ten; the game's own parts are wired three
		// levels down; the components the game adds itself at run time, and singletons not in the scene, are not parts.
		public static readonly Wiring wiring = new Wiring
		{
			models = true,
			shareParts = true,
			depth = 4,
			count = f => !Wiring.IsObject(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0]) ? 0 : f.Name == "spawnEnemyEffectList" ? 3 : 10,
			isPart = t => t != typeof(FSTowerBlock) && t != typeof(BattleEnemy) && t.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy) == null,
		};

		static BattleScene()
		{
			Dictionary<string, Type> scripts = wiring.scripts;
			scripts["goChargeEffect"] = typeof(ChargeEffectScript);
			scripts["goEnemyUi"] = typeof(EnemyUiScript);
			scripts["goEnemyDamage"] = typeof(EnemyDamageUiScript);
			scripts["goEnemyTargetUi"] = typeof(EnemyLockTargetScript);
			scripts["goTimeBonusUi"] = typeof(TimeBonusUiScript);
			scripts["goBombBlockTimerUi"] = typeof(BombBlockTimerUIScript);
			scripts["goEliminateSkillUi"] = typeof(EliminateSkillUiScript);
			scripts["goCharInformationPanel"] = typeof(CharInformationPanel);
			scripts["goEnemyInformationPanel"] = typeof(EnemyInformationPanel);
			scripts["goBattleResult"] = typeof(BattleResultController);
			scripts["multitudeAttackEffects"] = typeof(MultitudeAttackEffectScript);
			scripts["goEnemySkillSubTitle"] = typeof(UILabel);
			Dictionary<Type, Action<Component>> s = wiring.shapes;
			// a monster's model: its skeleton (with its renderer) under the monster's first child
			s[typeof(MonsterPrefabData)] = c =>
			{
				c.gameObject.AddComponent<BoxCollider>();
				GameObject model = Wiring.Child(c.gameObject, "Model");
				model.transform.SetAsFirstSibling();
				((MonsterPrefabData)c).skeletonAnimation.transform.SetParent(model.transform, false);
			};
			// the tower's prefab: a brick model for each type (Stone looks like a basic brick), the merge effects (the upgraded one
			// also turns bricks into copper)
			s[typeof(TowerResources)] = c =>
			{
				TowerResources resources = (TowerResources)c;
				resources.blockModelPrefab = Parts<BlockModel>(resources, typeof(BasicBlock), typeof(UpgradedBlockCopper), typeof(UpgradedBlockSilver),
					typeof(UpgradedBlockGold), typeof(UpgradedBlockDiamond), typeof(HealBlock), typeof(UniversalBlock), typeof(BasicBlock), typeof(BombBlock), typeof(CatBlock));
				resources.mergeEffectPrefab = Parts<FSTower.Effect.AbstractMergeEffect>(resources, typeof(MergeEffect), typeof(MergeEffect));
				resources.mergeEffectPrefab[1].gameObject.AddComponent<FSTower.Effect.ChangeToCopperEffect>();
			};
			s[typeof(StageSceneBase)] = c => _StageScene(c.GetComponent<StageScene>());
			s[typeof(Battle2DGui)] = c =>
			{
				Battle2DGui gui = (Battle2DGui)c;
				gui.textBonus.text = "+0%";
				Wiring.Add<UILabel>(gui.goComboWordingUi, "Label");
				Wiring.Add<UISprite>(gui.goDropItem, "live2ditems");
				wiring.Wire(gui.widgetFeverBuffUi.gameObject.AddComponent<FeverBuffDescriptionScript>());
				// the hp bar's damage and heal numbers each sit in a panel of their own, hidden until shown
				foreach (UILabel label in new[] { gui.textPlayerDamageText, gui.textPlayerHealText })
				{
					label.text = "0";
					GameObject panel = Wiring.Child(gui.gameObject, label.name + "Panel");
					label.transform.SetParent(panel.transform, false);
					panel.SetActive(false);
				}
				Wiring.Taps(gui, "stopDragButton:StopDragging");
				// the team's icons are named by their place in the team (a tap reads it); the information panel waits hidden
				for (int i = 0; i < gui.charIcon.Length; i++)
					gui.charIcon[i].name = i.ToString();
				gui.goCharInformationPanel.SetActive(false);
				// the charge of a teammate's attack on all enemies, towards the one that leads its colour, is a particle effect
				foreach (GameObject effect in gui.goFullAttackChargeEffect)
					effect.AddComponent<ParticleSystem>();
				// the stop button waits where its tween starts, out of sight
				gui.stopDragButtonMoveTween = 0f;
			};
			// the skill dialog's parts are on its panel, hidden until a skill is asked for
			s[typeof(SkillConfirmDialog)] = c =>
			{
				SkillConfirmDialog dialog = (SkillConfirmDialog)c;
				Wiring.Taps(c, "confirmButton:SkillConfirmButtonClick", "CancelButton:SkillCancelButtonClick");
				foreach (Transform t in c.transform)
					if (t != dialog.goDialog.transform) t.SetParent(dialog.goDialog.transform, false);
				dialog.goDialog.SetActive(false);
			};
			// the conversation's box is its manager's own object: hidden until a conversation starts, a tap on it goes on to the next line
			s[typeof(ConversationManager)] = c => ((ConversationManager)c).goRoot = c.gameObject;
			// the battle's stone shop: its grid, close button (its own, not the button prefab's) and stone label on its panel, hidden
			// until the shop shows it
			s[typeof(BattleShopController)] = c =>
			{
				BattleShopController shop = (BattleShopController)c;
				shop.closeButton = (SimpleButton)wiring.Part(shop, "CloseButton", typeof(SimpleButton));
				foreach (Component part in new Component[] { shop.productGrid, Wiring.Collider(shop.closeButton), shop.stoneLabel })
					part.transform.SetParent(shop.panel.transform, false);
				shop.panel.SetActive(false);
			};
			s[typeof(PauseMenuController)] = c => Wiring.Taps(c, "GoPausePanel/ResumeButton:ClosePauseMenu");
			// the tutorial's hints wait hidden
			s[typeof(BattleTutorialController)] = c =>
			{
				BattleTutorialController tutorial = (BattleTutorialController)c;
				tutorial.goFinger.SetActive(false);
				tutorial.goArrow.SetActive(false);
				tutorial.goMask.SetActive(false);
			};
		}

		public static T Get<T>() where T : Component { return (T)wiring.scene.Find(c => c is T); }

		// The prefabs the way to battle and back loads: the door, the tower's resources, the stage scenes, the finger that shows
		// an enemy's skill.
		public static void LoadPrefabs()
		{
			wiring.Prefab<DoorOperation>("Prefabs/DoorToBattle/DoorToBattle");
			wiring.Prefab<ShowEnemyInfoFingerScript>("Prefabs/Battle/ShowSkillFinger");
			wiring.Prefab<TowerResources>("Tower/TowerResources");
			wiring.Prefab<Scene1015>("Scenes/Scene1015");
			wiring.Prefab<Scene1016>("Scenes/Scene1016");
		}

		// The monsters of the game's data: their model and the collider a touch finds.
		public static void LoadMonsters()
		{
			foreach (int id in MonsterDB.GetMonsterDataDic().Keys)
				wiring.Prefab<MonsterPrefabData>("Monsters/" + id);
		}

		// Scene "LoadingScene": the battle's loader.
		public static void LoadingScene()
		{
			new GameObject("GameLoader").AddComponent<GameLoader>();
		}

		// Scene "BattleInitScene" (BattleAll's objects come with it): under a UI root with the dialogs, the battle's scripts wired
		// while inactive, then started together.
		public static void BattleInitScene()
		{
			LoadMonsters();
			BoxCollider brick = Resources.Load<TowerResources>("Tower/TowerResources").blockPrefab.colliderObject.GetComponent<BoxCollider>()
				?? Resources.Load<TowerResources>("Tower/TowerResources").blockPrefab.colliderObject.AddComponent<BoxCollider>();
			brick.size = new Vector3(1.1f, 0.385f, 1f);
			wiring.scene.Clear();
			wiring.made.Clear();
			GameObject root = new GameObject("UI Root");
			Scenes.LoadDialogLayer(root);
			List<GameObject> objects = new List<GameObject>();
			foreach (Type t in _scripts)
			{
				GameObject go = new GameObject(t.Name);
				go.SetActive(false);
				wiring.scene.Add(go.AddComponent(t));
				objects.Add(go);
			}
			Get<Battle2DGui>().transform.parent = root.transform;
			Get<BattleShopController>().transform.parent = root.transform;
			foreach (Type t in _scripts)
				wiring.Wire(wiring.scene.Find(t.IsInstanceOfType));
			Get<FSTowerController>().towerCamera.transform.localPosition = new Vector3(0f, 2f, -8f);
			PauseMenuController pause = Get<PauseMenuController>();
			Get<Battle2DGui>().pauseButton.onClick.Add(new EventDelegate(pause.OpenPauseMenu));
			Wiring.Collider(Wiring.Add<UIButton>(pause.goPausePanel, "QuitButton")).onClick.Add(new EventDelegate(() => pause.OpenConfirmQuitDialog("true")));
			objects.ForEach(go => go.SetActive(true));
		}

		// The scene's stage: locators and shadows for four stages of five places, and a camera path between any two places.
		static void _StageScene(StageScene stage)
		{
			ResolutionStageHolder resolution = Parts<ResolutionStageHolder>(stage, typeof(ResolutionStageHolder))[0];
			resolution.StageLocatorHolderList = new List<StageLocatorHolder>(Parts<StageLocatorHolder>(resolution, typeof(StageLocatorHolder), typeof(StageLocatorHolder),
				typeof(StageLocatorHolder), typeof(StageLocatorHolder)));
			foreach (StageLocatorHolder holder in resolution.StageLocatorHolderList)
			{
				holder.locatorList = new List<GameObject>(Array.ConvertAll(Parts<Transform>(holder, typeof(Transform), typeof(Transform), typeof(Transform), typeof(Transform), typeof(Transform)), t => t.gameObject));
				holder.shadowList = new List<GameObject>();
			}
			stage.resolutionStageList = new List<ResolutionStageHolder> { resolution, resolution };
			stage.camPathList = new List<AnimationClip>();
			foreach (string from in new[] { "00", "01", "02", "03", "04", "0A", "0C", "0L" })
				foreach (string to in new[] { "00", "01", "02", "03", "04", "0A", "0C", "0L" })
					stage.camPathList.Add(new AnimationClip { name = "ST" + from + "-" + to, length = 0.5f });
			stage.startPositionList = stage.camPathList.ConvertAll(c => Vector3.zero);
			stage.endPositionList = stage.startPositionList;
			stage.startRotationList = stage.startPositionList;
			stage.endRotationList = stage.startPositionList;
		}

		// Parts of an object: a child each with the given component.
		static T[] Parts<T>(Component owner, params Type[] types) where T : Component
		{
			return Array.ConvertAll(types, t => (T)wiring.Part(owner, t.Name + owner.transform.childCount, t));
		}
	}

	// The script of the merge effects' prefabs, which the source does not hold: it shows nothing.
	public class MergeEffect : FSTower.Effect.AbstractMergeEffect
	{
		protected override void OnStartEffect() { }
		protected override void OnMergeBegin() { }
		protected override void OnMergeEnd() { }
		protected override void OnEndEffect() { }
		protected override void OnInitEffect() { }
		protected override void OnResetEffect() { }
	}
}
