/*
 * Drives the tower scene's visual transitions on the world root. One path freezes the background:
 * the scene camera is swapped for a captured RenderTextureHolder texture, darkened by the alpha
 * and fever values. Another moves the tower in and out: blocks and ground fade while the root
 * tweens or eases to appearLocation or disappearLocation. When the FSTowerController has an
 * InitDrop event, the move-in is one of several ground animations picked at random. The
 * diamond-merge effect runs a camera shake and a back light as two coroutines whose handles let
 * StopMergeDiamondAnimation undo their side effects if they are cut short.
 */
using UnityEngine;
using System.Collections;
using System;

namespace FSTower {
	// For tower world related functionality.
	public class TowerWorld : MonoBehaviour 
	{
		public MergeDiamondBackLight mergeDiamondBackLight;
		public Transform blockHolder;
		public TowerGround towerGround;
		/// <summary>
		/// FadeIn, MoveInTowerSimple and the ground move-ins bring the world root to this point;
		/// FadeOut and MoveBlockEffect send it to disappearLocation.
		/// </summary>
		public Transform appearLocation;
		public Transform disappearLocation;

		public UITexture backgroundRenderToTexture;
		Camera _bgCamera;

		/// <summary>
		/// Kept at or below 0.75 by the bgRenderTextureAlpha setter.
		/// </summary>
		float _bgRenderTetxureAlpha = 0;
		float _openFeverPercent = 0;

		/// <summary>
		/// Yields null while the widget is inactive in the hierarchy, has no draw call yet, or its
		/// draw call has no dynamic material, so callers must handle null.
		/// </summary>
		public Material backgroundRenderToTextureMaterial
		{
			get 
			{
				if (backgroundRenderToTexture.gameObject.activeInHierarchy == false)
				{
					return null;
				}

				if (backgroundRenderToTexture.drawCall == null)
				{
					return null;
				}

				if (backgroundRenderToTexture.drawCall.dynamicMaterial == null)
				{
					return null;
				}

				return backgroundRenderToTexture.drawCall.dynamicMaterial;
			}
		}

		/// <summary>
		/// Fetched lazily from CamPathController's sceneCamera on first use and cached; OnDestroy
		/// clears the cache.
		/// </summary>
		Camera backgroundCamera
		{
			get
			{
				if (_bgCamera == null)
				{
					_bgCamera = BaseSingleton<CamPathController>.GetInstance().sceneCamera;
				}

				return _bgCamera;
			}
		}

		/// <summary>
		/// Values above 0.75 are clamped, so setting 0.9 stores 0.75, and each set re-tints the
		/// background texture.
		/// </summary>
		public float bgRenderTextureAlpha
		{
			set
			{
				if (value > 0.75f)
				{
					value = 0.75f;
				}

				_bgRenderTetxureAlpha = value;
				UpdateBGRenderTextureDarkness();
			}
			get
			{
				return _bgRenderTetxureAlpha;
			}
		}

		/// <summary>
		/// No clamp here; each set re-tints the background texture through
		/// UpdateBGRenderTextureDarkness.
		/// </summary>
		public float openFeverPercent
		{
			set
			{
				_openFeverPercent = value;
				UpdateBGRenderTextureDarkness();
			}
			get
			{
				return _openFeverPercent;
			}
		}

		/// <summary>
		/// Blends the stored alpha toward 0.83 by the fever percent and writes one minus the result
		/// into all three colour channels. Larger values therefore give a darker texture. Since the
		/// alpha setter caps at 0.75, the below-0.83 branch is taken for every stored alpha.
		/// </summary>
		void UpdateBGRenderTextureDarkness()
		{
			float bgRenderTextureColor = _bgRenderTetxureAlpha;
			if (bgRenderTextureColor < 0.83f)
			{
				bgRenderTextureColor = GameMaths.Linear(bgRenderTextureColor, 0.83f, _openFeverPercent);
			}
			bgRenderTextureColor = 1.0f - bgRenderTextureColor;
			backgroundRenderToTexture.color = new Color(bgRenderTextureColor, bgRenderTextureColor, bgRenderTextureColor, 1.0f);
		}

		public GameObject dragStartRing;
		Transform dragStartRingTransform;
		float _scaleRingPercent = 0;
		/// <summary>
		/// Scales the ring to 20 times the value on x and y, so 0.5 gives a scale of 10. The ring
		/// is shown only for values strictly between 0 and 1 and hidden at or beyond either end.
		/// The setter depends on dragStartRingTransform, which Start assigns.
		/// </summary>
		public float scaleRingPercent
		{
			set
			{	
				float scaleValue = 20.0f * value;
				dragStartRingTransform.localScale = new Vector3(scaleValue, scaleValue, 1);
				_scaleRingPercent = value;
				if (_scaleRingPercent <= 0 || _scaleRingPercent >= 1.0f)
				{
					dragStartRing.SetActive(false);
				}
				else if (dragStartRing.activeSelf == false)
				{
					dragStartRing.SetActive(true);
				}
			}
			get
			{
				return _scaleRingPercent;
			}
		}

		void Start ()
		{
			// The transform fetched here is not used further in Start.
			Transform backgroundRenderToTextureTransform = backgroundRenderToTexture.transform;
			backgroundRenderToTexture.mainTexture = RenderTextureHolder.Current;
			backgroundRenderToTexture.gameObject.SetActive(false);
			// Must be assigned before scaleRingPercent is set below, because the setter writes to
			// this transform.
			dragStartRingTransform = dragStartRing.transform;

			// Setting 0 hides the ring, and setting the fever percent applies the initial tint to
			// the background texture.
			scaleRingPercent = 0;
			openFeverPercent = 0;
		}

		void OnDestroy()
		{
			towerGround = null;
			backgroundRenderToTexture = null;
			_bgCamera = null;
			appearLocation = null;
			disappearLocation = null;

			dragStartRing = null;
			dragStartRingTransform = null;

			_towerChain = null;

			// Destroys the back light's game object rather than only dropping the reference.
			if (mergeDiamondBackLight != null && mergeDiamondBackLight.gameObject != null)
			{
				GameObject.Destroy(mergeDiamondBackLight.gameObject);
			}
			mergeDiamondBackLight = null;
		}

		/// <summary>
		/// Fully transparent black, written into the mask colour by
		/// ResetBackgroundRenderToTextureMaterial.
		/// </summary>
		Color resetBackgroundColor = new Color(0, 0, 0, 0);
		/// <summary>
		/// Clears the mask: transparent colour, zero horizontal texture scale and zero offset. Does
		/// nothing while the material getter returns null.
		/// </summary>
		public void ResetBackgroundRenderToTextureMaterial()
		{
			Material backgroundRenderToTextureMaterial2 = backgroundRenderToTextureMaterial;
			if (backgroundRenderToTextureMaterial2 == null)
			{
				return;
			}

			backgroundRenderToTextureMaterial2.SetColor("_MaskColor", resetBackgroundColor);
			backgroundRenderToTextureMaterial2.SetTextureScale("_MaskTex", new Vector2(0, 1));
			backgroundRenderToTextureMaterial2.SetTextureOffset("_MaskTex", new Vector2(0, 0));
		}

		GoTweenChain _towerChain;
		bool isActiveRenderToTexture = false;
		/// <summary>
		/// Passing true freezes the background; a repeat call is ignored until a false call clears
		/// isActiveRenderToTexture. Passing false always hides the texture, turns the scene camera
		/// back on and shows the enemy UI, whether or not a freeze was active.
		/// </summary>
		public void SetRenderBackground(bool active, bool isCaptureNewBackground = true)
		{
			if (active == true)
			{
				// prevent the transition is in middle of somewhere
				if (isActiveRenderToTexture == true)
				{
					return;
				}
				isActiveRenderToTexture = true;

				if (isCaptureNewBackground == true)
				{
					// The scene camera is switched off only after CaptureAFrame has finished
					// filling the texture.
					StartCoroutine(CaptureAFrame(()=> {
						// deactivate the camera!
						backgroundCamera.gameObject.SetActive(false);
						// Deferred by 0.01 s through GameTools.DoAction, not called directly; the
						// material getter yields null until the widget is active and has a draw
						// call.
						GameTools.DoAction(ResetBackgroundRenderToTextureMaterial, 0.01f);
					}));
				}
				else
				{
					// Reuses whatever the shared texture already holds instead of capturing a new
					// frame.
					backgroundRenderToTexture.gameObject.SetActive(true);
					GameTools.DoAction(ResetBackgroundRenderToTextureMaterial, 0.01f);
					backgroundCamera.gameObject.SetActive(false);
				}
			}
			else
			{
				this.backgroundRenderToTexture.gameObject.SetActive(false);

				// activate the camera.
				this.backgroundCamera.gameObject.SetActive(true);

				// show enemy 2d ui.	
				BaseSingleton<Battle2DGui>.GetInstance().ShowEnemyUi();
				isActiveRenderToTexture = false;
			}
		}

		/// <summary>
		/// The scene camera renders one frame into the shared texture, then the enemy UI camera
		/// renders into that same texture. The widget is hidden while the enemy UI renders.
		/// Afterwards the enemy UI is hidden and the timer bar shown, and only then is the widget
		/// shown and the callback run.
		/// </summary>
		IEnumerator CaptureAFrame(Action callback)
		{
			backgroundRenderToTexture.gameObject.SetActive(true);

			// do render first.
			backgroundCamera.targetTexture = RenderTextureHolder.Current;
			// Each wait hands control back so the camera can render with the target texture in
			// place before it is detached.
			yield return CoroutineReturnHelper.shortWaitEF;
			backgroundCamera.targetTexture = null;
			yield return CoroutineReturnHelper.shortWaitEF;

			this.backgroundRenderToTexture.gameObject.SetActive(false);

			// do enemy 2d render
			BaseSingleton<Battle2DGui>.GetInstance().GetEnemyUiCamera().targetTexture = RenderTextureHolder.Current;
			yield return CoroutineReturnHelper.shortWaitEF;
			BaseSingleton<Battle2DGui>.GetInstance().GetEnemyUiCamera().targetTexture = null;
			BaseSingleton<Battle2DGui>.GetInstance().HideEnemyUi();

			UiTimer.GetInstance().ShowTimerBar(true, false);

			backgroundRenderToTexture.gameObject.SetActive(true);
			callback();
			yield break;
		}

		/// <summary>
		/// Fade-in variant with star particles. Blocks are spread to x = 3 (even index) or -3 (odd)
		/// and faded through alpha materials while they slide back to the centre line. Physics
		/// stays stopped throughout and is restarted before the callback.
		/// </summary>
		IEnumerator MoveBlockEffect2 (Action callback)
		{
			GameObject objSR = Resources.Load<GameObject>("Tower/StarEffectR");
			GameObject objSL = Resources.Load<GameObject>("Tower/StarEffectL");
			// One slot per block index, so the number of tower blocks must not exceed 20.
			GameObject[] obj = new GameObject[20];

			Phy.StopPhysics();

			BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => { 
				if(i%2 == 0)
				{
					Vector3 t = b.transform.localPosition;
					t.x = 3.0f;
					b.transform.localPosition = t;
				}
				else
				{
					Vector3 t = b.transform.localPosition;
					t.x = -3.0f;
					b.transform.localPosition = t;
				}
			}); 

			// Set by FadeIn's callback; the loop below polls it once per wait. In the InitDrop
			// path FadeIn calls back at once, so the wait ends after one wait step.
			bool aaa = false;
			
			FadeIn (() => { aaa = true; });
			
			while (aaa == false) {
				yield return CoroutineReturnHelper.shortWaitEF;
			}
			
			BaseSingleton<FSTowerController> .GetInstance ().towerBlocks.ForEach ((b, i) => { 
				b.baseBlock.ChangeMaterial (Tower.GetInstance ().towerMatWAlpha, Tower.GetInstance ().towerMatSWAlpha);
				b.baseBlock.currentModel.alpha = 0.0f;
				if (i % 2 == 0) {
					obj [i] = (GameObject)GameObject.Instantiate (objSR);
					obj [i].transform.localEulerAngles = new Vector3 (0.0f, -90.0f, 0.0f);
				} else {
					obj [i] = (GameObject)GameObject.Instantiate (objSL);
					obj [i].transform.localEulerAngles = new Vector3 (0.0f, 90.0f, 0.0f);
				}
				obj [i].transform.parent = b.transform;
				obj [i].transform.localPosition = new Vector3 (0, 0, 0);
				obj [i].transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				obj [i].GetComponent<ParticleSystem> ().enableEmission = true;
				obj [i].GetComponent<ParticleSystem> ().startSpeed = 3;
			});

			// dir restarts at 0.2 each frame and flips sign per block, so even blocks move 0.2
			// left and odd blocks 0.2 right per frame. Over 15 frames that is 3 units, taking even
			// blocks from x = 3 and odd blocks from x = -3 to 0.
			int cnt = 0;
			while (cnt < 15)
			{
				float dir = 0.2f;
				BaseSingleton<FSTowerController>.GetInstance().towerBlocks.ForEach((b, i) => {
					Vector3 t = b.transform.localPosition;

					b.baseBlock.ChangeMaterial(Tower.GetInstance().towerMatWAlpha, Tower.GetInstance().towerMatSWAlpha);
					// Alpha rises by one fifteenth per frame starting from 0.
					b.baseBlock.currentModel.alpha = (float)cnt/15.0f;
					t.x -= dir;
					dir = -dir;
					b.transform.localPosition = t;
				});

				yield return CoroutineReturnHelper.shortWaitEF;
				cnt++;
			}

			// Restores unit scale and destroys each block's effect before physics resumes.
			BaseSingleton<FSTowerController>.GetInstance().towerBlocks.ForEach((b, i) => {
				Vector3 a = b.transform.localScale;
				a.x = 1;
				a.y = 1;
				a.z = 1;
				b.transform.localScale = a;
				GameObject.Destroy(obj[i]);
				obj[i] = null;
			});

			objSR = null;
			objSL = null;

			Phy.StartPhysics();

			if(callback != null){ callback(); }
			
			yield return null;	
		}


		public void FadeIn2(Action callback)
		{
			StartCoroutine(MoveBlockEffect2(callback));
		}

		/// <summary>
		/// With an InitDrop tower event, the callback runs immediately, before any motion, and one
		/// of seven move-in coroutines is chosen by Random.Range(0, 7), which returns 0 to 6.
		/// Otherwise the pooled blocks and ground fade in while the root tweens to appearLocation,
		/// and the callback waits for the tween to finish.
		/// </summary>
		public void FadeIn(Action callback)
		{
			if(BaseSingleton<FSTowerController>.GetInstance().ContainsTowerEvent(TowerEventType.InitDrop) == true)
			{
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.TowerGroundInGame);

				if(callback != null){ callback(); }
				
				int num = UnityEngine.Random.Range(0, 7);
				switch(num)
				{
				case 0: StartCoroutine(MoveInTowerSimple()); break;
				case 1: StartCoroutine(MoveInTowerGround(1, false)); break;
				case 2: StartCoroutine(MoveInTowerGround(1, true)); break;
				case 3: StartCoroutine(MoveInTowerGround(2, false)); break;
				case 4: StartCoroutine(MoveInTowerGround(2, true)); break;
				case 5: StartCoroutine(MoveInTowerGroundLaser()); break;
				case 6: StartCoroutine(MoveInTowerGroundLaser(true)); break;
				default: StartCoroutine(MoveInTowerSimple()); break;
				}
				
				return;
			}

			BaseSingleton<FSTowerController>.GetInstance().blockHandler.PoolActiveBlocks.ForEach((b, i) => {
				b.FadeIn();
			});
			
			towerGround.FadeIn();

			Go.to(this.transform, AnimationTime.TowerBlockFadingTime, new GoTweenConfig()
			      .position(this.appearLocation.position, false)
			      .setEaseType(GoEaseType.CubicOut)
			      .onComplete((tween)=> {
				if(callback != null){ callback(); }
			}));
		}

		/// <summary>
		/// Eases the root from its current position to appearLocation with a cubic ease-out.
		/// Progress is scaled by deltaTime over TowerBlockFadingTime, so the duration does not
		/// depend on frame rate.
		/// </summary>
		IEnumerator MoveInTowerSimple(Action callback = null)
		{
			bool isRotated = false;
			
			BaseSingleton<FSTowerController>.GetInstance().ground.alpha = 1.0f;
			Transform worldTransform = this.transform;
			Transform appearTransform = appearLocation.transform;
			
			Vector3 targetPos = appearTransform.position;
			Vector3 startPos = worldTransform.position;
			Vector3 pos = worldTransform.position;
			float progress = 0.0f;
			
			while(progress < 1.0f)
			{
				pos.x = GameMaths.EaseOutCubic(startPos.x, targetPos.x, progress);
				pos.y = GameMaths.EaseOutCubic(startPos.y, targetPos.y, progress);
				pos.z = GameMaths.EaseOutCubic(startPos.z, targetPos.z, progress);
				
				worldTransform.position = pos;
				
				// The ground's 360° spin starts once, on the first frame after a quarter of the
				// way.
				if(progress > 0.25f && isRotated == false)
				{
					BaseSingleton<FSTowerController>.GetInstance().ground.StartRotate(360.0f);
					isRotated = true;
				}
				
				yield return 1;
				progress += (Time.deltaTime / AnimationTime.TowerBlockFadingTime);
			}
			
			// The last step of progress can stop short of 1, so the final position is set exactly.
			worldTransform.position = targetPos;
			
			if(callback != null){ callback(); }
		}

		/// <summary>
		/// Swings the ground around appearLocation by temporarily parenting it there. The parent is
		/// restored and all offsets are zeroed at the end. Level 2 adds a tilt sequence, and
		/// isRight mirrors the direction of the turn and tilt.
		/// </summary>
		IEnumerator MoveInTowerGround(int level=1, bool isRight=false, Action callback = null)
		{
			Transform trans = this.transform;
			TowerGround ground = BaseSingleton<FSTowerController>.GetInstance().ground;
			Transform gTrans = ground.transform;
			Transform gParent = gTrans.parent;
			Transform appearTrans = appearLocation.transform;
			
			float progress = 0;
			
			ground.alpha = 1.0f;
			
			// Changing the parent keeps the world position, so gPos becomes the ground's offset
			// from appearLocation.
			gTrans.parent = appearTrans;
			Vector3 gPos = gTrans.localPosition;
			// Level 1 starts the slide at 60% of the distance: an offset of -5 on z gives a start
			// of 3, eased linearly to 0.
			float startGPos = Mathf.Abs(gPos.z) * (level == 1 ? 0.6f : 1.0f);
			
			Vector3 appearAngle = appearTrans.localEulerAngles;
			Vector3 gAngel = Vector3.zero;
			
			BaseSingleton<FSTowerController>.GetInstance().ground.StartRotate(360.0f);
			
			// The colour mask is hidden for the whole swing and turned back on after the ground is
			// restored.
			BaseSingleton<FSTowerController>.GetInstance().ground.groundColorMask.gameObject.SetActive(false);
			
			trans.position = appearLocation.position;
			
			while(progress < 1.0f)
			{
				if(isRight == true)
				{
					// Yaw goes from -180° to 180° for left, or from -180° to -540° for right: one
					// full turn either way.
					appearAngle.y = -360.0f*progress - 180.0f;
				}
				else
				{
					appearAngle.y = 360.0f*progress - 180.0f;
				}
				appearTrans.localEulerAngles = appearAngle;
				
				gPos.z = GameMaths.Linear(startGPos, 0.0f, progress);
				gTrans.localPosition = gPos;
				
				if(level == 2)
				{
					// Four quarter-length keyframes on the tilt: z 0→-12; then x 0→-24 while z
					// returns to 0; then x back to 0 while z goes to 36; then z back to 0. The z
					// values are negated for isRight.
					if(progress < 0.25f)
					{
						gAngel.x = 0.0f;
						gAngel.z = GameMaths.Linear(0.0f, -12.0f, progress/0.25f)*(isRight==true ? -1 : 1);
					}
					else if(progress < 0.5f)
					{
						gAngel.x = GameMaths.Linear(  0.0f, -24.0f, (progress-0.25f)/0.25f);			// 두번째 
						gAngel.z = GameMaths.Linear(-12.0f,   0.0f, (progress-0.25f)/0.25f)*(isRight==true ? -1 : 1);
					}
					else if(progress < 0.75f)
					{
						gAngel.x = GameMaths.Linear(-24.0f,   0.0f, (progress-0.5f)/0.25f);
						gAngel.z = GameMaths.Linear(  0.0f,  36.0f, (progress-0.5f)/0.25f)*(isRight==true ? -1 : 1);
					}
					else
					{
						gAngel.x = GameMaths.Linear(  0.0f,   0.0f, (progress-0.75f)/0.25f);
						gAngel.z = GameMaths.Linear( 36.0f,   0.0f, (progress-0.75f)/0.25f)*(isRight==true ? -1 : 1);
					}
					
					// Written as a world-space rotation, while the cleanup below resets the local
					// rotation.
					gTrans.eulerAngles = gAngel;
				}
				yield return 1;
				progress += (Time.deltaTime / AnimationTime.TowerBlockFadingTime);
			}
			trans.position = appearLocation.position;
			gTrans.parent = gParent;
			gPos.z = 0.0f;
			gTrans.localPosition = gPos;
			gAngel.x = gAngel.y = gAngel.z = 0.0f;
			gTrans.localEulerAngles = gAngel;
			appearAngle.y = 0.0f;
			appearTrans.localEulerAngles = appearAngle;
			
			BaseSingleton<FSTowerController>.GetInstance().ground.groundColorMask.gameObject.SetActive(true);
			
			if(callback != null){ callback(); }	
		}

		/// <summary>
		/// Moves the ground along five position and rotation keyframes, one quarter of progress per
		/// segment with sine ease-out. isRight negates the x positions and z rotations. The root is
		/// placed at appearLocation at once, and only the ground moves.
		/// </summary>
		IEnumerator MoveInTowerGroundLaser(bool isRight = false, Action callback = null)
		{
			bool isRotated = false;
			Vector3[] targetPos = new Vector3[5] {	new Vector3( 0.0f,   0.0f, -4.75f), 
													new Vector3( 0.8f,   0.0f,  7.0f), 
													new Vector3(-1.5f,   0.0f,  3.0f), 
													new Vector3( 1.5f,   0.0f, -1.0f), 
													new Vector3( 0.0f,   0.0f,  0.0f) };
			
			Vector3[] targetRot = new Vector3[5] {	new Vector3(  0.0f,  0.0f, 0.0f), 
													new Vector3(-20.0f,  0.0f, 6.0f), 
													new Vector3( -6.0f,  0.0f, -30.0f), 
													new Vector3(  6.0f,  0.0f, 30.0f), 
													new Vector3(  0.0f,  0.0f,  0.0f) };
			
			BaseSingleton<FSTowerController>.GetInstance().ground.alpha = 1.0f;
			
			Transform	worldTransform = this.transform;
			Transform	groundTransform = BaseSingleton<FSTowerController>.GetInstance().ground.transform;
			Transform	appearTransform = appearLocation.transform;
			
			BaseSingleton<FSTowerController>.GetInstance().ground.groundColorMask.gameObject.SetActive(false);
			worldTransform.position = appearLocation.position;
			
			Vector3 groundPos = groundTransform.localPosition;
			groundPos.z = targetPos[0].z;
			groundTransform.localPosition = groundPos;
			
			Vector3 groundAngle = groundTransform.localEulerAngles;
			groundAngle = targetRot[0];
			groundTransform.localEulerAngles = groundAngle;
			
			
			float progress = 0.0f;
			
			while(progress < 1.0f)
			{
				if(progress < 0.25f)
				{
					groundPos.x = GameMaths.EaseOutSine(targetPos[0].x, targetPos[1].x, progress/0.25f)   *(isRight==true ? -1 : 1);
					groundPos.z = GameMaths.EaseOutSine(targetPos[0].z, targetPos[1].z, progress/0.25f);
					groundAngle.x = GameMaths.EaseOutSine(targetRot[0].x, targetRot[1].x, progress/0.25f);
					groundAngle.z = GameMaths.EaseOutSine(targetRot[0].z, targetRot[1].z, progress/0.25f) *(isRight==true ? -1 : 1);
				}
				else if(progress < 0.50f)
				{
					groundPos.x   = GameMaths.EaseOutSine(targetPos[1].x, targetPos[2].x, (progress-0.25f)/0.25f)*(isRight==true ? -1 : 1);
					groundPos.z   = GameMaths.EaseOutSine(targetPos[1].z, targetPos[2].z, (progress-0.25f)/0.25f);
					groundAngle.x = GameMaths.EaseOutSine(targetRot[1].x, targetRot[2].x, (progress-0.25f)/0.25f);
					groundAngle.z = GameMaths.EaseOutSine(targetRot[1].z, targetRot[2].z, (progress-0.25f)/0.25f)*(isRight==true ? -1 : 1);
				}
				else if(progress < 0.75f)
				{
					// Example: at progress 0.6 this branch uses (0.6 − 0.5) / 0.25 = 0.4 between
					// keyframes 2 and 3.
					groundPos.x = GameMaths.EaseOutSine(targetPos[2].x, targetPos[3].x, (progress-0.5f)/0.25f)*(isRight==true ? -1 : 1);
					groundPos.z = GameMaths.EaseOutSine(targetPos[2].z, targetPos[3].z, (progress-0.5f)/0.25f);
					groundAngle.x = GameMaths.EaseOutSine(targetRot[2].x, targetRot[3].x, (progress-0.5f)/0.25f);
					groundAngle.z = GameMaths.EaseOutSine(targetRot[2].z, targetRot[3].z, (progress-0.5f)/0.25f)*(isRight==true ? -1 : 1);
				}
				else
				{
					groundPos.x = GameMaths.EaseOutSine(targetPos[3].x, targetPos[4].x, (progress-0.75f)/0.25f)*(isRight==true ? -1 : 1);
					groundPos.z = GameMaths.EaseOutSine(targetPos[3].z, targetPos[4].z, (progress-0.75f)/0.25f);
					groundAngle.x = GameMaths.EaseOutSine(targetRot[3].x, targetRot[4].x, (progress-0.75f)/0.25f);
					groundAngle.z = GameMaths.EaseOutSine(targetRot[3].z, targetRot[4].z, (progress-0.75f)/0.25f)*(isRight==true ? -1 : 1);
				}
				
				groundTransform.localPosition = groundPos;
				groundTransform.localEulerAngles = groundAngle;				
				
				if(progress > 0.25f && isRotated == false)
				{
					BaseSingleton<FSTowerController>.GetInstance().ground.StartRotate(360.0f);
					isRotated = true;
				}
				
				yield return 1;
				progress += (Time.deltaTime / AnimationTime.TowerBlockFadingTime);
			}
			
			
			// Snaps to the last keyframe, the origin with no tilt, because the loop may end
			// slightly short of it.
			groundPos.x = targetPos[4].x;
			groundPos.z = targetPos[4].z;
			groundTransform.localPosition = groundPos;
			
			groundAngle = targetRot[4];
			groundTransform.localEulerAngles = groundAngle;
			
			BaseSingleton<FSTowerController>.GetInstance().ground.groundColorMask.gameObject.SetActive(true);
			
			if(callback != null){ callback(); }
		}

		/// <summary>
		/// Fade-out variant with star particles. The root tween and its callback run on their own
		/// timing and can complete before the 40-frame shrink loop below. Physics is stopped at the
		/// start of this method.
		/// </summary>
		IEnumerator MoveBlockEffect(Action callback)
		{
			GameObject objSR = Resources.Load<GameObject>("Tower/StarEffectR");
			GameObject objSL = Resources.Load<GameObject>("Tower/StarEffectL");
			GameObject[] obj = new GameObject[20];
			
			Phy.StopPhysics();
			
			BaseSingleton<FSTowerController>.GetInstance().towerBlocks.ForEach((b, i) => {
				b.baseBlock.ChangeMaterial(Tower.GetInstance().towerMatWAlpha, Tower.GetInstance().towerMatSWAlpha);
				if(i%2 == 0)
				{
					obj[i] = (GameObject)GameObject.Instantiate(objSR);
					obj[i].transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
				}
				else
				{
					obj[i] = (GameObject)GameObject.Instantiate(objSL);
					obj[i].transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
				}
				obj[i].transform.parent = b.transform;
				obj[i].transform.localPosition = new Vector3(0, 0, 0);
				obj[i].GetComponent<ParticleSystem>().enableEmission = true;
			});
			
			towerGround.FadeOut();

			Go.to(this.transform, AnimationTime.TowerBlockFadingTime, new GoTweenConfig()
			      .position(this.disappearLocation.position, false)
			      .setEaseType(GoEaseType.CubicIn)
			      .onComplete((tween)=> {
				if(callback != null){ callback(); }
			}));
			

			
			int cnt = 0;
			// Per frame, alpha drops 0.1 (floored at 0), blocks drift ±0.1 on x by alternating
			// index (4 units after 40 frames), and scale is multiplied by 0.98, reaching about
			// 0.45 of its size.
			while (cnt < 40)
			{
				float dir = 0.1f;
				BaseSingleton<FSTowerController>.GetInstance ().towerBlocks.ForEach ((b, i) => { 
					Vector3 t = b.transform.localPosition;
					if(b.baseBlock.currentModel.alpha > 0.1f)
					{
						b.baseBlock.currentModel.alpha -= 0.1f;
					}
					else
					{
						b.baseBlock.currentModel.alpha = 0.0f;
					}
					t.x -= dir;
					dir = -dir;
					b.transform.localPosition = t;
					Vector3 a = b.transform.localScale;
					a.x *= 0.98f;
					a.y *= 0.98f;
					a.z *= 0.98f;
					b.transform.localScale = a;
				});
				yield return CoroutineReturnHelper.shortWaitEF;
				
				cnt++;
			}

			// Scale is reset to 1 and the effects destroyed once the loop ends.
			BaseSingleton<FSTowerController>.GetInstance().towerBlocks.ForEach((b, i) => {
				Vector3 a = b.transform.localScale;
				a.x = 1;
				a.y = 1;
				a.z = 1;
				b.transform.localScale = a;
				GameObject.Destroy(obj[i]);
				obj[i] = null;
			});

			objSR = null;
			objSL = null;
			
			yield return null;	
		}

		public void FadeOut2(Action callback)
		{
			StartCoroutine(MoveBlockEffect(callback));
		}

		/// <summary>
		/// Counterpart of the non-InitDrop FadeIn path: blocks and ground fade out while the root
		/// tweens to disappearLocation with a cubic ease-in, and the callback runs when the tween
		/// completes.
		/// </summary>
		public void FadeOut(Action callback)
		{
			BaseSingleton<FSTowerController>.GetInstance().blockHandler.PoolActiveBlocks.ForEach((b, i) => {
				b.FadeOut();
			});
			
			towerGround.FadeOut();

			Go.to(this.transform, AnimationTime.TowerBlockFadingTime, new GoTweenConfig()
			      .position(this.disappearLocation.position, false)
			      .setEaseType(GoEaseType.CubicIn)
			      .onComplete((tween)=> {
				if(callback != null){ callback(); }
			}));
		}

		/// <summary>
		/// Starts the shake and back-light coroutines together and keeps their handles so
		/// StopMergeDiamondAnimation can cancel them.
		/// </summary>
		internal void MergeDiamondAnimation(int topDiamondIndex, int bottomDiamondIndex)
		{
			_mergeDiamonAnimation1 = StartCoroutine(MergeDiamondShake());
			_mergeDiamonAnimation2 = StartCoroutine(MergeDiamondLightCo(topDiamondIndex, bottomDiamondIndex));
		}

		/// <summary>
		/// Each coroutine nulls its own handle when it ends normally, so this undoes only the side
		/// effects of coroutines still running. For the shake that means time scale, physics and
		/// dragging; for the light, its alpha and visibility.
		/// </summary>
		internal void StopMergeDiamondAnimation()
		{
			if (_mergeDiamonAnimation1 != null)
			{
				StopCoroutine(_mergeDiamonAnimation1);
				_mergeDiamonAnimation1 = null;
				Time.timeScale = 1.0f;
				Phy.StartPhysics();
				BaseSingleton<FSTowerController>.GetInstance().blockDragHandler.isDragEnable = true;
			}

			if (_mergeDiamonAnimation2 != null)
			{
				StopCoroutine(_mergeDiamonAnimation2);
				_mergeDiamonAnimation2 = null;
				mergeDiamondBackLight.Alpha = 0.0f;
				mergeDiamondBackLight.gameObject.SetActive(false);
			}
		}

		Coroutine _mergeDiamonAnimation1, _mergeDiamonAnimation2;
		
		internal IEnumerator MergeDiamondShake()
		{
			//// PHYSICS STUFF
			BaseSingleton<FSTowerController>.GetInstance().blockDragHandler.isDragEnable = false;
			Phy.StopPhysics();
			
			// WaitForSeconds below uses scaled time, so at 0.5 the one-second wait lasts about two
			// real seconds.
			Time.timeScale = 0.5f;
			
			Go.to(BaseSingleton<FSTowerController>.GetInstance().towerCamera.transform, 1.0f, 
			new GoTweenConfig().shake(
				new UnityEngine.Vector3(0.1f, 0.1f, 0.0f)
				, GoShakeType.Position 
				, 1 
				, false)
			);
			Go.to(BaseSingleton<Battle2DGui>.GetInstance().uiOrthoCamera.transform, 1.0f, 
			new GoTweenConfig().shake(
				new UnityEngine.Vector3(0.025f, 0.025f, 0.0f)
				, GoShakeType.Position 
				, 1 
				, false));
			yield return new WaitForSeconds(1.0f);
		
			Time.timeScale = 1.0f;
			
			Phy.StartPhysics();
			BaseSingleton<FSTowerController>.GetInstance().blockDragHandler.isDragEnable = true;
			_mergeDiamonAnimation1 = null;
		}

		float mergeDiamondAnimation_duration;
		/// <summary>
		/// Phase one lasts mergeDiamondAnimation_duration, 1 s. The light scale rises from 0 to 1
		/// over the first twelfth, while its side Y moves from 0 to mergeDiamondLightTargetOffsetY.
		/// Phase two fades the alpha from 0.8 to 0 over 0.3 s. Both phases advance by scaled
		/// deltaTime, so they run slower while MergeDiamondShake holds the time scale at 0.5.
		/// </summary>
		internal IEnumerator MergeDiamondLightCo (int topDiamondIndex, int bottomDiamondIndex)
		{
			bool calledFever = false;

			mergeDiamondAnimation_duration = 1.0f;

			mergeDiamondBackLight.Alpha = 0.8f;
			mergeDiamondBackLight.Scale = 0;
			mergeDiamondBackLight.SetLightPosition(topDiamondIndex, bottomDiamondIndex);
			mergeDiamondBackLight.SetSideY(0);
			mergeDiamondBackLight.gameObject.SetActive(true);

			float progress = 0;
			while (progress < 1.0f)
			{
				if (progress < mergeDiamondLightScaleEndProgress)
				{
					mergeDiamondBackLight.Scale = GameMaths.Linear(0, 1.0f, progress/mergeDiamondLightScaleEndProgress);
				}
				else
				{
					mergeDiamondBackLight.Scale = 1.0f;
				}
				mergeDiamondBackLight.SetSideY(GameMaths.Linear(0, mergeDiamondLightTargetOffsetY, progress));
				yield return 1;
				progress += (Time.deltaTime / mergeDiamondAnimation_duration);
			}
			
			progress = 0;
			while (progress < 1.0f)
			{
				mergeDiamondBackLight.Alpha = GameMaths.Linear(0.8f, 0, progress);

				yield return 1;
				progress += (Time.deltaTime / 0.3f);
			}
			
			// Ends fully transparent and hidden, the same state StopMergeDiamondAnimation leaves
			// if it cancels this coroutine.
			mergeDiamondBackLight.Alpha = 0.0f;
			mergeDiamondBackLight.gameObject.SetActive(false);
			_mergeDiamonAnimation2 = null;
		}
		/// <summary>
		/// One twelfth of phase one, about 0.083 s at the 1 s duration.
		/// </summary>
		float mergeDiamondLightScaleEndProgress = 0.08333333333f; 
		float mergeDiamondLightTargetOffsetY = 1;

	}
}
