// The scenes and prefabs Unity would load from the build: the boot scene's objects with the fields the boot flow reads,
// the landing scene's when the game loads it, and the boot prefabs whose scripts the flow needs.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Scenes
	{
		// Resources.Load of a prefab that is not on disk gives a blank template: the boot prefabs get their script on it (the
		// dialogs and the Live2D assistant as the menu scene has them).
		public static void LoadBootPrefabs()
		{
			GameObject masking = Resources.Load<GameObject>("Prefabs/Masking");
			if (masking.GetComponent<Masking>() != null) return; // ready already: the boot scene loads again on an app restart
			masking.AddComponent<Masking>();
			MenuScene.LoadDialogs();
			BattleScene.LoadPrefabs();
		}

		// Scene "BootLoader": the persistent managers (GameManager with LanguageManager, CheatDetector, LogManager), the UI root with its camera, the title (shown by BootLoader), BootLoader.
		public static void LoadBootScene()
		{
			LoadBootPrefabs();
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;

			new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
			GameObject managers = new GameObject("GameManager");
			managers.AddComponent<LanguageManager>();
			managers.AddComponent<GameManager>();
			new GameObject("CheatDetector").AddComponent<AntiCheatTools.CheatDetection.CheatDetector>();
			new GameObject("LogManager").AddComponent<LogManager>();

			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			GameObject camera = Child(root, "Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();

			LoadDialogLayer(root);

			GameObject title = Child(root, "Title");
			title.SetActive(false);
			TitleUIController titleUI = title.AddComponent<TitleUIController>();
			titleUI.splashes = new UIWidget[] { Child(title, "Splash").AddComponent<UISprite>() };
			titleUI.splashes[0].gameObject.SetActive(false);
			titleUI.goTitle = Child(title, "TitlePicture");
			titleUI.tapLabel = Child(title, "TapToContinue").AddComponent<UILabel>();

			GameObject boot = new GameObject("BootLoader");
			boot.SetActive(false);
			boot.AddComponent<BootLoader>().goTitleScreen = new GameObject[] { title };
			boot.SetActive(true);
		}

		// The dialog layer each scene's UI root holds: the DialogManager with its panel, the container (faded out on a close)
		// and the mask.
		public static DialogManager LoadDialogLayer(GameObject root)
		{
			GameObject dialogs = Child(root, "DialogManager");
			dialogs.SetActive(false);
			DialogManager dialogManager = dialogs.AddComponent<DialogManager>();
			dialogManager.panel = dialogs.AddComponent<UIPanel>();
			dialogManager.container = Child(dialogs, "Container").AddComponent<UIWidget>();
			TweenAlpha fadeOut = dialogManager.container.gameObject.AddComponent<TweenAlpha>();
			fadeOut.to = 0f;
			fadeOut.duration = 0.2f;
			fadeOut.enabled = false;
			dialogManager.closeTweenPlayer = dialogs.AddComponent<UIPlayTween>();
			dialogManager.closeTweenPlayer.tweenTarget = dialogManager.container.gameObject;
			dialogManager.closeTweenPlayer.onFinished.Add(new EventDelegate(dialogManager.OnCloseCompleted));
			GameObject mask = Child(dialogs, "Mask");
			dialogManager.maskButton = mask.AddComponent<UIButton>();
			dialogManager.maskButton.onClick.Add(new EventDelegate(() => dialogManager.OnMaskButtonClicked()));
			dialogManager.maskCollider = mask.AddComponent<BoxCollider>();
			mask.AddComponent<MHPlaySound>();
			dialogs.SetActive(true);
			return dialogManager;
		}

		// Scene "LandingScene" (additive): the register panel with the name field and the first-monster buttons.
		public static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "BootLoader") LoadBootScene();
			if (scene.name == "LoadingScene") BattleScene.LoadingScene();
			if (scene.name == "BattleInitScene") BattleScene.BattleInitScene();
			if (scene.name == "LoadingScene2" || scene.name == "MenuScene") MenuScene.Load();
			if (scene.name != "LandingScene") return;
			GameObject landing = new GameObject("LandingScene");
			landing.SetActive(false);
			LandingSceneController controller = landing.AddComponent<LandingSceneController>();
			controller.goRegister = Child(landing, "Register");
			controller.nameInput = Child(controller.goRegister, "NameInput").AddComponent<UIInput>();
			controller.starterMonsterIds = new int[] { 3, 6, 9 };
			controller.starterButtons = new SimpleButton[controller.starterMonsterIds.Length];
			for (int i = 0; i < controller.starterButtons.Length; i++)
			{
				SimpleButton button = controller.starterButtons[i] = Child(controller.goRegister, "Starter" + (i + 1)).AddComponent<SimpleButton>();
				button.uiSpriteArr = new UISprite[0];
				button.onPressSpriteArr = button.onUpSpriteArr = new string[0];
			}
			landing.SetActive(true);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
