/*
 * Runs one lucky-draw sequence as a scene singleton. LoadInstance instantiates the prefab, whose
 * Awake registers the static instance, and StartLuckyDraw then stores the settings and launches
 * FadeInCo. That coroutine loads resources, builds the draw camera, borrows a battle scene as the
 * background, and creates the turn table with its effects. It then prepares physics and pools and
 * waits out the opening animation while starting the brick drop. PreEndLuckyDraw and EndLuckyDraw
 * route to the single card view or the multi card view according to the settings, and
 * CleanResources tears the session down and clears the settings so a new draw can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FarseerPhysics.Dynamics;

namespace LuckyDraw
{
    public class LuckyDrawManager : MonoBehaviour
    {
        private const string PREFAB_PATH = "LuckyDraw/LuckyDrawScene";

        /// <summary>
        /// Local y given to rootDirectory during set-up: diamond draws use this value, and every
        /// other draw type uses the friend point value below.
        /// </summary>
        internal const float ROOT_DIRECTORY_DIMOND_Y = -1.065f;
        internal const float ROOT_DIRECTORY_FRIENDPOINT_Y = -1.255f;
        internal const float CAMERA_FOV = 43.60783f;

        /// <summary>
        /// A non-null value marks a draw in progress: StartLuckyDraw refuses new settings until
        /// CleanResources sets this back to null.
        /// </summary>
        internal LuckyDrawSettings _settings;
        public Camera statusBarCamera;
        public LuckyDrawResourcesPack resources;
        public Transform rootDirectory;
        public Transform brickRootDirectory;
        public Transform cardRootDirectory;

        public LuckyDrawPhysic physic;
        public LuckyDrawBrickController brickControl;
        public LuckyDrawCardController cardControl;
        public SimpleCallback closeCVCallback;
        
        /// <summary>
        /// Created in FadeInCo from the loaded camera container; CleanResources uses a null value
        /// here to tell that there is nothing left to clean.
        /// </summary>
        internal LDCamera cameraInstance;
        /// <summary>
        /// Parent the background had before it was moved under rootDirectory, so that EndLuckyDraw
        /// can put it back.
        /// </summary>
        internal Transform backgroundOldParent;
        internal GameObject background;
        internal LDTurnTable turnTable;

        /// <summary>
        /// The object named "Camera", looked up once in Awake; it is switched off during the draw
        /// and on again in EndLuckyDraw.
        /// </summary>
        private GameObject _camera;

        private static LuckyDrawManager _instance = null;
        /// <summary>
        /// Returns null when an instance already exists. Otherwise, instantiating the prefab runs
        /// Awake, which stores the new manager in _instance before the component is returned.
        /// </summary>
        public static LuckyDrawManager LoadInstance()
        {
            if (_instance != null)
            {
                Debug.LogError("Already have an instance, stop the process");
                return null;
            }

            GameObject pre = Resources.Load<GameObject>(PREFAB_PATH);
            GameObject prefabInstance = GameObject.Instantiate(pre) as GameObject;
            pre = null;

            return prefabInstance.GetComponent<LuckyDrawManager>();
        }

        public static LuckyDrawManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Assumes an instance exists, since _instance is dereferenced without a check.
        /// </summary>
        public static void DestoryInstance()
        {
            GameObject.Destroy(_instance.gameObject);
            _instance = null;
        }

        public LuckyDrawSettings settings
        {
            get
            {
                return _settings;
            }
        }

        void Awake()
        {
            // A second manager logs an error and destroys its own object, but the lines after this
            // check still run for that object.
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                Debug.LogError("Already have an instance, stop the process (Awake)");
                GameObject.Destroy(this.gameObject);
            }
            _camera = GameObject.Find("Camera");
            statusBarCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Null settings or a draw already in progress are rejected with an error log and start
        /// nothing.
        /// </summary>
        public void StartLuckyDraw(LuckyDrawSettings s)
        {
            if (s == null)
            {
                Debug.LogError("input error. stop the process");
                return;
            }

            if (_settings != null)
            {
                Debug.LogError("settings are put already. stop the process");
                return;
            }
            
            _settings = s;
            
            if (MarqueeMessage.GetInstance() != null) {
                MarqueeMessage.GetInstance().Close();
            }

            StartCoroutine(FadeInCo());
        }

        private IEnumerator FadeInCo()
        {
            Input.multiTouchEnabled = false;

            // True for any card count other than one, so a ten-card draw gives true and a single
            // card gives false.
            bool is10Diamond = settings.drawCards.Length == 1 ? false : true;
            resources.LoadResources(_settings.drawType, is10DiamondDraw: is10Diamond);
            yield return 1;
            if (settings.drawType == LuckyDrawType.FriendPoint ||
                settings.drawType == LuckyDrawType.Item ||
                settings.drawType == LuckyDrawType.Diamond)
            {
                if (settings.drawCards.Length > 1)
                {
                    // Multi-card draws of these three types release the result panel data and
                    // switch the middle content before the loading wait.
                    LuckyDrawResultPanel.GetInstance().ReleaseDataIfNeed();
                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(34);
                }
            }
            while (!resources.isLoaded)
            {
                yield return 1;
            }
            // Reached only once resources.isLoaded is true, because the loop above yields a frame
            // at a time until then.
            cameraInstance = (GameObject.Instantiate(resources.loadedResources.cameraContainer) as GameObject).GetComponent<LDCamera>();
            // The draw camera gets the higher depth (10 over 9), so it renders after the status
            // bar camera.
            statusBarCamera.depth = 9;
            cameraInstance.cameraInstance.depth = 10;

            Rect cameraRect = new Rect();
            cameraRect.x = 0;
            cameraRect.width = 1;
            cameraRect.y = 0;
            cameraRect.height = GameMaths.GetContentWidthAndHeight().y;                             //The content area (may be the contet area minus status bar)
            // Converts the content height into a viewport fraction that leaves out the status bar;
            // e.g. a content height of 1136 with a 40 px bar gives (1136 - 40) / 1136 ≈ 0.965,
            // starting from the bottom edge.
            cameraRect.height = (cameraRect.height - GameTools.GetStatusBarHeight()) / cameraRect.height;           //So let's find the status bar's height    
            cameraInstance.cameraInstance.rect = cameraRect;
            
            Transform trans = cameraInstance.transform;
            trans.parent = rootDirectory;
            // The camera sits 1000 units along x from the root, while the background and the turn
            // table below are placed at the root's local origin.
            trans.localPosition = new Vector3(1000, 0.0f, 0.0f);
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;

            MenuSceneSingleton<ShopController>.GetInstance().HideUI();
            yield return 1;
            
            // Only a single-card draw prepares the card view here; multi-card draws go through
            // ShowMultiCardView at the end.
            if (_settings.drawCards.Length == 1)
            {
                yield return StartCoroutine(PrepareCardViewCo(_settings.drawCards[0]));
            }
                       
            yield return 1;
            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));

            // The battle scene must be ready and loaded into battleSceneDic by the two coroutines
            // above before this lookup.
            background = GameTools.AddChild(CardView.GetInstance().commonSceneHolder, ResourcesManager.GetInstance().battleSceneDic[901], true);
            CardView.GetInstance().commonScene = background;

            turnTable = (GameObject.Instantiate(resources.loadedResources.turnTable) as GameObject).GetComponent<LDTurnTable>();

            trans = background.transform;
            backgroundOldParent = background.transform.parent;
            trans.parent = rootDirectory;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;
            // Moves the whole background hierarchy to layer 8 for the draw; EndLuckyDraw sets it
            // back to layer 0.
            ChangeChildLayer(trans, 8);
            background.GetComponent<CardBackground>().HidePlatform();

            trans = turnTable.transform;
            trans.parent = rootDirectory;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;

            // The light and the particle effect are parented to the turn table and kept inactive
            // until the start-up animation begins.
            turnTable.bgLight = GameObject.Instantiate(resources.loadedResources.bgLight) as GameObject;
            trans = turnTable.bgLight.transform;
            trans.parent = turnTable.transform;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;
            turnTable.bgLight.SetActive(false);

            turnTable.bgParticle = GameObject.Instantiate(resources.loadedResources.bgParticle) as GameObject;
            turnTable.bgParticle.GetComponent<LuckyDrawBGParticle>().Setup(_settings);
            trans = turnTable.bgParticle.transform;
            trans.parent = turnTable.transform;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;
            turnTable.bgParticle.SetActive(false);

            // Setup FP Trail
            if (_settings.drawType == LuckyDrawType.FriendPoint ||
                _settings.drawType == LuckyDrawType.Item)
            {
                // Only friend point and item draws create trails, so friendPointTrails is enabled
                // later only for those two types.
                turnTable.friendPointTrails = GameObject.Instantiate(resources.loadedResources.friendPointTrails) as LuckyDrawFriendPointTrail;
                trans = turnTable.friendPointTrails.transform;
                trans.parent = turnTable.transform;
                trans.localPosition = Vector3.zero;
                trans.localEulerAngles = Vector3.zero;
                trans.localScale = Vector3.one;
                turnTable.friendPointTrails.Setup(_settings);

                turnTable.friendPointTrails.gameObject.SetActive(false);
            }

            if (MenuSceneSingleton<MenuController>.GetInstance() != null)
            {
                MenuSceneSingleton<MenuController>.GetInstance().MainContentSetActive(true);
            }
 
            brickControl.SetupResult(_settings);
           
            if (_camera != null)
            {
                _camera.SetActive(false);
            }
           
            yield return 1;
            // PreparePhysic creates the world that CreateBrickBody attaches bodies to, so it runs
            // before the brick pool, which is given physic, is built.
            physic.PreparePhysic();
            resources.CreateBrickPool(physic, brickControl);

            yield return 1;
            resources.CreateEffectPool();

            yield return 1;
            //setup flexible position
            Vector3 pos = rootDirectory.transform.localPosition;
            pos.y = _settings.drawType == LuckyDrawType.Diamond ? ROOT_DIRECTORY_DIMOND_Y : ROOT_DIRECTORY_FRIENDPOINT_Y;
            rootDirectory.transform.localPosition = pos;

            // Camera and turn table are reset to the start of their start-up animation while the
            // screen mask still hides them.
            cameraInstance.SetFromStartUpAnimation(0.0f);
            turnTable.SetFromStartUpAnimation(0.0f);
            AudioManager.GetInstance().PlayBGMusic(BGMusic.DRAW_CARD_BGM, isLoop: true);

            if (DialogManager.GetInstance() != null)
            {
                DialogManager.GetInstance().CloseDialog();
            }

            // Only a single-card diamond draw plays the start sound; every other combination plays
            // the friend point start sound.
            if (_settings.drawType == LuckyDrawType.Diamond && _settings.drawCards.Length == 1)
            {
                AudioManager.GetInstance().PlaySfx(SFXUI.LD_StartLuckyDraw);
            }
            else
            {
                AudioManager.GetInstance().PlaySfx(SFXUI.LD_FriendPointStart);
            }

            yield return 1;
            yield return 1;
            yield return StartCoroutine(cameraInstance.TweenCameraMaskAlpha(0, 0.4f));

            bool isFinishAnimating = false;
            bool isDroppedBrick = false;
            float deltaTime = 0.0f;
            
            turnTable.ShowStone();
            cameraInstance.state = LDCameraState.StartUpAnimation;
            turnTable.state = TurnTableState.StartUpAnimation;
            turnTable.bgLight.SetActive(true);
            turnTable.bgParticle.SetActive(true);
            if (_settings.drawType == LuckyDrawType.FriendPoint || 
                _settings.drawType == LuckyDrawType.Item) {
                turnTable.friendPointTrails.gameObject.SetActive(true);
            }
            // Loops until both the camera and the turn table report WaitSelection, checking their
            // states before each yielded frame.
            while (!isFinishAnimating)
            {
                isFinishAnimating = true;
                if (cameraInstance.state != LDCameraState.WaitSelection)
                {
                    isFinishAnimating = false;
                }

                if (turnTable.state != TurnTableState.WaitSelection)
                {
                    isFinishAnimating = false;
                }

                yield return 1;

                // Cannot call Update() in sequence so just call in the coroutine
                deltaTime += Time.deltaTime;
                if (!isDroppedBrick && deltaTime >= 1.8f)       //wait until screen become white - the opening animation duration is known, so just wait until it ends
                {
                    brickControl.StartDropBrick();
                    isDroppedBrick = true;
                }
            }
            yield return 1;
        }

        /// <summary>
        /// Both branches read _settings, so this must run before CleanResources sets it to null.
        /// </summary>
        public void PreEndLuckyDraw()
        {
            switch (_settings.toView)
            {
                case LuckyDrawEndView.CardView:
                    Debug.Log("Go to Card View");
                    DialogManager.GetInstance().CloseDialog();
                    ShowCardView();
                    // When the draw is a reward claim, the draw panels and summon page data are
                    // left as they are.
                    if (!settings.isRewardClaim)
                    {
                        MenuSceneSingleton<ShopController>.GetInstance().DeleteDrawPanels();
                        MenuSceneSingleton<ShopController>.GetInstance().InitSummonPageData();
                    }
                    break;

                default:
                    Debug.Log("Go to multi card view");
                    MenuSceneSingleton<ShopController>.GetInstance().DeleteDrawPanels();
                    break;
            }
        }

        public void EndLuckyDraw()
        {
            // Restores the touch state that FadeInCo turned off. Needs background to be set, so
            // FadeInCo must have got past the background set-up.
            Input.multiTouchEnabled = true;
            LDBrick._IS_BLOCKED_TOUCH = false;

            if (MenuSceneSingleton<ShopController>.GetInstance() != null)
            {
                MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
                MenuSceneSingleton<ShopController>.GetInstance().drawCardMask.gameObject.SetActive(false); // Just to make sure
            }

            // Returns the borrowed background to its old parent with a reset transform.
            Transform trans = background.transform;
            trans.parent = backgroundOldParent;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;
            ChangeChildLayer(trans, 0); // 0 => Default...

            cameraInstance.gameObject.SetActive(false);
            statusBarCamera.gameObject.SetActive(false);

            if (_camera != null)
            {
                _camera.SetActive(true);
            }


            switch (_settings.toView)
            {
                case LuckyDrawEndView.CardView:
                    Debug.Log("Go to Card View");
                    if (settings.isRewardClaim)
                    {
                        // A reward claim shows middle content 23 and fires the claim callback;
                        // other single-card draws show content 26.
                        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(23);
                        settings.claimCB.SendCallback();
                    }
                    else
                    {
                        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(26);
                    }
                    break;

                default:
                    // The multi-card path hands the clean-up to ShowMultiCardView; on the
                    // single-card path, the card view's close callback does the cleaning.
                    StartCoroutine(ShowMultiCardView());
                    Debug.Log("Go to multi card view");
                    break;
            }
        }

        private IEnumerator ShowMultiCardView()
        {
            MenuSceneSingleton<ShopController>.GetInstance().EndDrawCard();
            // Waits a short delay and one more frame after EndDrawCard before switching music and
            // releasing the draw resources.
            yield return CoroutineReturnHelper.shortWait0110;
            yield return 1;
            AudioManager.GetInstance().PlayBGMusic(BGMusic.MAP_BGM, isLoop: true);
            CleanResources();
        }

        public void ShowMultiCardIconView()
        {
            // Copies the drawn cards into a list for the reward card dialog, keeping their order.
            List<Card> cards = new List<Card>();
            for (int i = 0; i < settings.drawCards.Length; i++)
            {
                cards.Add(settings.drawCards[i]);
            }

            DialogManager.GetInstance().ShowRewardCardDialog(cards, true, settings.drawType);
        }


        internal void ShowCardView()
        {
            CardView.GetInstance().PlayDrawCardCutInAnimationCo2();
            // The close callback is used once: after it is passed on, it is cleared so a later
            // call does not set it again.
            if (closeCVCallback != null)
            {
                CardView.GetInstance().SetCloseCallback(closeCVCallback);
                closeCVCallback = null;
            }
        }

        internal IEnumerator PrepareCardViewCo(Card card)
        {
            // When the card view is already showing, nothing is initialised and the coroutine ends
            // without yielding.
            if (!CardView.GetInstance().isShowing)
            {
                Debug.Log("Showing Cardview from detail button");
                // The close callback ends the shop draw only when no LuckyDrawACG2016 instance
                // exists, and it always runs CleanResources.
                CardView.GetInstance().Init(card, false, Vector3.zero, new SimpleCallback(() =>
                {
                    if (LuckyDrawACG2016.GetInstance() == null)
                    {
                        MenuSceneSingleton<ShopController>.GetInstance().EndDrawCard();
                    }
                    
                    CleanResources();
                }));

                yield return 1;
            }
        }

        public void CleanResources()
        {
            // A null camera means there is no session or it was already cleaned, so repeated calls
            // do nothing.
            if (cameraInstance == null)
            {
                return;
            }
            brickControl.state = LDBrickControllerState.Disable;

            GameObject.Destroy(cameraInstance.gameObject);
            cameraInstance = null;

            // The turn table is destroyed only if it was created, while the fields are always
            // nulled.
            if (turnTable != null) {
                GameObject.Destroy(turnTable.gameObject);
            }
            turnTable = null;

            background = null;

            resources.DestroyBrickPool();
            resources.DestoryEffectPool();
            physic.ReealsePhysic();
            brickControl.CleanUp();

            // Clearing _settings last lets StartLuckyDraw accept new settings.
            resources.UnloadResources(true);
            _settings = null;
        }

        /// <summary>
        /// Sets the layer depth-first on t and on every descendant.
        /// </summary>
        private void ChangeChildLayer(Transform t, int index)
        {
            t.gameObject.layer = index;

            for (int i = 0; i < t.childCount; i++)
            {
                ChangeChildLayer(t.GetChild(i), index);
            }
        }
    }
}
