// The battle's scenes as Unity would load them: LoadingScene (GameLoader), BattleInitScene with BattleAll (the battle's
// controllers, managers, tower and interface), and the prefabs the battle loads from Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FSTower;
using FSTower.Blocks;
using UnityEngine;

namespace Host
{
	public static class BattleScene
	{
		static readonly List<Component> _scene = new List<Component>();
		static readonly List<Component> _parts = new List<Component>();
		// What the prefabs that GameObject fields name hold: their script, or a named child with a widget.
		static readonly Dictionary<string, Action<GameObject>> _prefabs = new Dictionary<string, Action<GameObject>>
		{
			{ "goChargeEffect", go => Part(go, typeof(ChargeEffectScript)) }, { "goEnemyUi", go => Part(go, typeof(EnemyUiScript)) },
			{ "goEnemyDamage", go => Part(go, typeof(EnemyDamageUiScript)) }, { "goEnemyTargetUi", go => Part(go, typeof(EnemyLockTargetScript)) },
			{ "goTimeBonusUi", go => Part(go, typeof(TimeBonusUiScript)) }, { "goBombBlockTimerUi", go => Part(go, typeof(BombBlockTimerUIScript)) },
			{ "goEliminateSkillUi", go => Part(go, typeof(EliminateSkillUiScript)) }, { "goCharInformationPanel", go => Part(go, typeof(CharInformationPanel)) },
			{ "goEnemyInformationPanel", go => Part(go, typeof(EnemyInformationPanel)) }, { "goBattleResult", go => Part(go, typeof(BattleResultController)) },
			{ "goComboWordingUi", go => Make(go.transform, "Label", typeof(UILabel), 0) }, { "goDropItem", go => Make(go.transform, "live2ditems", typeof(UISprite), 0) },
			{ "multitudeAttackEffects", go => Part(go, typeof(MultitudeAttackEffectScript)) }, { "goEnemySkillSubTitle", go => Part(go, typeof(UILabel)) },
			{ "widgetFeverBuffUi", go => Part(go, typeof(FeverBuffDescriptionScript)) },
		};

		public static T Get<T>() where T : Component { return (T)_scene.Find(c => c is T); }

		// The prefabs the way to battle and back loads: the door, the tower's resources, the stage scenes.
		public static void LoadPrefabs()
		{
			if (Resources.Load<GameObject>("Prefabs/DoorToBattle/DoorToBattle").GetComponent<DoorOperation>() != null)
				return;
			Prefab(Resources.Load<GameObject>("Prefabs/DoorToBattle/DoorToBattle"), typeof(DoorOperation));
			Prefab(Resources.Load<TowerResources>("Tower/TowerResources").gameObject, null, _TowerResources);
			Prefab(Resources.Load<GameObject>("Scenes/Scene1015"), typeof(Scene1015), _StageScene);
			Prefab(Resources.Load<GameObject>("Scenes/Scene1016"), typeof(Scene1016), _StageScene);
		}

		// The monsters of the game's data: their model and the collider a touch finds.
		public static void LoadMonsters()
		{
			foreach (int id in MonsterDB.GetMonsterDataDic().Keys)
			{
				GameObject monster = Resources.Load<GameObject>("Monsters/" + id);
				if (monster.GetComponent<MonsterPrefabData>() == null)
					Prefab(monster, typeof(MonsterPrefabData), m => m.gameObject.AddComponent<BoxCollider>());
			}
		}

		// Scene "LoadingScene": the battle's loader.
		public static void LoadingScene()
		{
			Build(false, typeof(GameLoader));
		}

		// Scene "BattleInitScene" (BattleAll's objects come with it): the battle's controllers and managers, the tower, the interface.
		public static void BattleInitScene()
		{
			LoadMonsters();
			Prefab(Resources.Load<TowerResources>("Tower/TowerResources").blockPrefab.colliderObject, typeof(BoxCollider), c => ((BoxCollider)c).size = new Vector3(1.1f, 0.385f, 1f));
			Build(true, typeof(AddressProtectedManager), typeof(Battle2DGui), typeof(FSTowerController), typeof(BattleController), typeof(TeamController),
				typeof(AttackController), typeof(EnemyAttackController), typeof(BattleEnemyController), typeof(StageSceneController), typeof(CamPathController),
				typeof(BattleTutorialController), typeof(UiTimer), typeof(CameraTweenAnimation), typeof(ConversationManager), typeof(PauseMenuController),
				typeof(NextBlockUiManager), typeof(AttackEffectManager), typeof(DamageEffectManager), typeof(SkillCutInManager), typeof(EnemySkillUiManager),
				typeof(SkillEffectController), typeof(PlayerBuffUiManager), typeof(QABattle), typeof(FSTower.Tower));
			Get<FSTowerController>().towerCamera.transform.localPosition = new Vector3(0f, 2f, -8f);
			Battle2DGui gui = Get<Battle2DGui>();
			gui.transform.parent = new GameObject("UI Root").transform;
			Scenes.LoadDialogLayer(gui.transform.parent.gameObject);
			gui.textBonus.text = "+0%";
			// the hp bar's damage and heal numbers each sit in a panel of their own, hidden until shown
			foreach (UILabel label in new[] { gui.textPlayerDamageText, gui.textPlayerHealText })
			{
				label.text = "0";
				GameObject panel = new GameObject(label.name + "Panel");
				panel.transform.SetParent(gui.transform, false);
				label.transform.SetParent(panel.transform, false);
				panel.SetActive(false);
			}
			// the tutorial's hints wait hidden
			BattleTutorialController tutorial = Get<BattleTutorialController>();
			tutorial.goFinger.SetActive(false);
			tutorial.goArrow.SetActive(false);
			tutorial.goMask.SetActive(false);
			// the buttons the scene binds: pause, stop dragging, the pause menu's resume and quit, the skill's confirm and cancel
			PauseMenuController pause = Get<PauseMenuController>();
			gui.pauseButton.onClick.Add(new EventDelegate(pause.OpenPauseMenu));
			gui.stopDragButton.onClick.Add(new EventDelegate(gui.StopDragging));
			Button(pause.goPausePanel, "ResumeButton", pause.ClosePauseMenu);
			Button(pause.goPausePanel, "QuitButton", () => pause.OpenConfirmQuitDialog("true"));
			gui.skillConfirmDialog.confirmButton.onClick.Add(new EventDelegate(gui.skillConfirmDialog.SkillConfirmButtonClick));
			Button(gui.skillConfirmDialog.goDialog, "CancelButton", gui.skillConfirmDialog.SkillCancelButtonClick);
		}

		static void Button(GameObject parent, string name, EventDelegate.Callback click)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.AddComponent<BoxCollider>();
			go.AddComponent<UIButton>().onClick.Add(new EventDelegate(click));
		}

		// The tower's prefab: a brick model for each type (Stone looks like a basic brick), the merge effects (the upgraded one
		// also turns bricks into copper).
		static void _TowerResources(Component c)
		{
			TowerResources resources = (TowerResources)c;
			resources.blockModelPrefab = Parts<BlockModel>(resources, typeof(BasicBlock), typeof(UpgradedBlockCopper), typeof(UpgradedBlockSilver),
				typeof(UpgradedBlockGold), typeof(UpgradedBlockDiamond), typeof(HealBlock), typeof(UniversalBlock), typeof(BasicBlock), typeof(BombBlock), typeof(CatBlock));
			resources.mergeEffectPrefab = Parts<FSTower.Effect.AbstractMergeEffect>(resources, typeof(MergeEffect), typeof(MergeEffect));
			resources.mergeEffectPrefab[1].gameObject.AddComponent<FSTower.Effect.ChangeToCopperEffect>();
		}

		// The scene's stage: locators and shadows for four stages of five places, and a camera path between any two places.
		static void _StageScene(Component scene)
		{
			StageScene stage = scene.GetComponent<StageScene>();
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

		// A scene's objects: each root is wired (or not) while inactive, then they all wake together.
		public static void Build(bool wire, params Type[] types)
		{
			List<Component> roots = new List<Component>();
			_parts.Clear();
			foreach (Type t in types)
			{
				GameObject go = new GameObject(t.Name);
				go.SetActive(false);
				roots.Add(go.AddComponent(t));
			}
			_scene.RemoveAll(c => c == null);
			_scene.AddRange(roots);
			foreach (Component c in roots)
				if (wire)
					Wire(c, 0);
			foreach (Component c in roots)
				c.gameObject.SetActive(true);
		}

		// A prefab (from Resources: a blank object of that name) with the script it holds, set up and wired. Its parts wait
		// asleep until the game instantiates it.
		static void Prefab(GameObject prefab, Type script, Action<Component> setup = null)
		{
			prefab.SetActive(false);
			_parts.Clear();
			Component c = script == null ? prefab.GetComponents<Component>()[1] : prefab.AddComponent(script);
			if (setup != null)
				setup(c);
			Wire(c, 0);
			prefab.SetActive(true);
		}

		// Parts of an object: one child each with the given component.
		static T[] Parts<T>(Component owner, params Type[] types) where T : Component
		{
			return Array.ConvertAll(types, t => (T)Make(owner.transform, t.Name, t, 0));
		}

		// Serialized object fields as a scene sets them: a child object (a model: mesh and renderer) with the component the field
		// names (arrays and lists of ten, named by their index), the scene's singletons by reference; the game's own components
		// are wired in turn, three levels down.
		public static void Wire(Component c, int depth)
		{
			WireFields(c, IsObject, f => f.Name == "spawnEnemyEffectList" ? 3 : 10,
				(f, i, t) => i < 0 ? Make(c.transform, f.Name, t, depth, true) : Make(c.transform, i.ToString(), t, depth, false, f.Name));
		}

		// Serialized object fields of the game's scripts as a scene sets them: each empty array or list of parts (isPart) gets
		// count(field) items, each empty part field one; make(field, index or -1 for a single part, type) gives the part.
		static void WireFields(Component c, Func<Type, bool> isPart, Func<FieldInfo, int> count, Func<FieldInfo, int, Type, object> make)
		{
			for (Type t = c.GetType(); t.Assembly == typeof(BattleController).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly)
						continue;
					Type ft = f.FieldType;
					object value = f.GetValue(c);
					Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					if (et != null && (value == null || ((IList)value).Count == 0))
					{
						int n = isPart(et) ? count(f) : 0;
						IList list = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < n; i++)
						{
							object item = make(f, i, et);
							if (ft.IsArray) list[i] = item;
							else list.Add(item);
						}
						f.SetValue(c, list);
					}
					else if (et == null && value == null && isPart(ft))
						f.SetValue(c, make(f, -1, ft));
				}
		}

		// The components the game adds itself at run time are not parts of a scene.
		static bool IsObject(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(FSTowerBlock) && t != typeof(BattleEnemy);
		}

		// A field's part: the scene's singleton, the one part of that script the object already has, or a new child.
		static object Make(Transform owner, string name, Type t, int depth, bool single = false, string field = null)
		{
			field = field ?? name;
			Component found = _scene.Find(s => s != null && t.IsInstanceOfType(s)) ?? (single ? _parts.Find(s => t.IsInstanceOfType(s)) : null);
			if (found != null)
				return found;
			if (t.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy) != null)
				return null;
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner, false);
			go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
			go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[24] };
			Action<GameObject> prefab;
			if (_prefabs.TryGetValue(field, out prefab))
				prefab(go);
			return t == typeof(GameObject) ? go : Part(go, t, depth);
		}

		static Component Part(GameObject go, Type t, int depth = 0)
		{
			Component part = t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
			if (t.Assembly == typeof(BattleController).Assembly)
			{
				_parts.Add(part);
				if (depth < 3)
					Wire(part, depth + 1);
			}
			return part;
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
