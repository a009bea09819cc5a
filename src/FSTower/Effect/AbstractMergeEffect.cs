/*
 * Base for pooled merge effects, which runs a small state machine from Update using the mode
 * field. Mode -1 is idle. In mode 0, the effect follows the parent block until the start delay
 * passes. In mode 1, it keeps following the parent while the merge runs. In mode 2, it waits
 * through the end duration plus the delay. In mode 3, it releases itself. StartEffect enters modes
 * 0 and 1, EndEffect enters mode 2, and subclasses fill in the hooks. When it releases, it returns
 * to the pool that Setup recorded, or destroys itself if there is none.
 */
using UnityEngine;

namespace FSTower.Effect
{
	public abstract class AbstractMergeEffect : MonoBehaviour
	{
		// status
		private MH.MGameObjectPool belongsPool;
		protected float delay;
		protected float startTime;
		public bool isPlaying;
		public float currentTime;

		// param
		public float mergeEffectEndDuration;

		// common object
		protected Transform effectTransform;
		public Transform parentTransform;

		protected int mode;
		protected MergeGroup mergeGroup;

		public void StartEffect(FSTowerBlock parent, float startDelay, MergeGroup mergeGroup)
		{
			this.mergeGroup = mergeGroup;

			this.parentTransform = parent.transform;
			this.effectTransform.position = this.parentTransform.position;
			this.effectTransform.localScale = new Vector3(1f, 1f, 1f);
			this.effectTransform.localEulerAngles = Vector3.zero;

			// This fixes the end phase at 0.8 seconds on every start and replaces any value set in
			// the inspector.
			this.mergeEffectEndDuration = 0.8f;
			this.startTime = Time.timeSinceLevelLoad;
			this.currentTime = 0f;
			this.delay = startDelay;
			this.isPlaying = true;
			this.mode = 0;

			this.OnStartEffect();
			// With no delay, the merge begins straight away instead of waiting for the next
			// Update.
			if (this.delay <= 0f)
			{
				this.mode = 1;
				this.OnMergeBegin();
			}
		}

		public void EndEffect()
		{
			// The clock restarts here, so mode 2 measures time from EndEffect and not from
			// StartEffect.
			this.startTime = Time.timeSinceLevelLoad;
			this.mode = 2;
			this.OnMergeEnd();
		}

		public void ResetEffect(bool init = false)
		{
			if(init){
				OnInitEffect();
			}else{
				OnResetEffect();
			}


			// Awake calls ResetEffect, so effectTransform is set to this transform before
			// StartEffect or Update can use it.
			if(this.effectTransform == null){
				this.effectTransform = transform;
			}

			this.mergeGroup = null;
			this.isPlaying = false;
			this.currentTime = 0f;
			this.delay = 0f;
			this.mergeEffectEndDuration = 0f;
			parentTransform = null;
			this.mode = -1;
		}

		protected abstract void OnStartEffect();
		protected abstract void OnMergeBegin();
		protected abstract void OnMergeEnd();
		protected abstract void OnEndEffect();
		protected abstract void OnInitEffect();
		protected abstract void OnResetEffect();


		private void Awake()
		{
			// This runs the init hook once and leaves the effect idle in mode -1.
			ResetEffect(true);
		}


		private void Update()
		{
			if (!this.isPlaying)
			{
				return;
			}

			switch (this.mode)
			{
			case 0:
				this.effectTransform.position = this.parentTransform.position;
				if (Time.timeSinceLevelLoad - this.startTime >= this.delay)
				{
					this.mode = 1;
					this.OnMergeBegin();
				}
				break;
			case 1:
				this.effectTransform.position = this.parentTransform.position;
				break;
			case 2:
				this.currentTime = Time.timeSinceLevelLoad - this.startTime;
				// The end phase lasts the end duration plus the start delay. With a delay of 0.3,
				// it finishes 1.1 seconds after EndEffect.
				if (this.currentTime >= this.mergeEffectEndDuration + this.delay)
				{
					this.mode = 3;
					this.OnEndEffect();
				}
				break;
			case 3:
				// Release happens one frame after OnEndEffect, because mode 3 is handled on the
				// next Update.
				this.ReleaseEffect();
				break;
			}
		}

		public AbstractMergeEffect Setup(MH.MGameObjectPool pool)
		{
			// The effect returns to a pool only if this was called. Otherwise ReleaseEffect
			// destroys the game object.
			this.belongsPool = pool;
			gameObject.SetActive(true);
			return this;
		}

		public void ReleaseEffect()
		{
			if (belongsPool != null)
			{
				// Resetting sets isPlaying to false, which stops Update before the object is
				// parked under the pool holder and deactivated.
				ResetEffect();

				this.effectTransform.parent = TowerResources.GetResource ().effectPoolHolder;
				this.effectTransform.localPosition = Vector3.zero;
				this.effectTransform.localScale = new Vector3(1f, 1f, 1f);
				this.effectTransform.localEulerAngles = Vector3.zero;

				gameObject.SetActive (false);
				belongsPool.ReleaseObject(this.gameObject);

			}else{

				Destroy (this.gameObject);
			}




		}
	}
}
