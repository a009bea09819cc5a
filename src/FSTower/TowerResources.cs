/*
 * Creates one shared instance from a Resources prefab and builds object pools for blocks, merge
 * effects, single-remove effects and fever side effects. The pooled objects sit under holder
 * transforms. CreateResource instantiates and parents the prefab, then calls Init, which sets pool
 * capacities, builds every pool and ends with EndBattle so the holders start inactive. EnterBattle
 * and EndBattle switch the holders on and off. The Acquire methods return null rather than
 * throwing when no effect is available.
 */
using UnityEngine;
using FSTower;
using FSTower.Blocks;
using FSTower.Effect;

namespace FSTower
{
	public class TowerResources : MonoBehaviour
	{
		private const string PREFAB_LOCATION = "Tower/TowerResources";
		private const string BAD_MERGE_EFFECT_PREFAB_LOCATION = "Tower/Effect/BadBrickEffect";

		public BlockModel[] blockModelPrefab;
		public Block blockPrefab;
		/// <summary>
		/// Init overwrites this and the other capacity fields below, so values set on the prefab
		/// have no effect.
		/// </summary>
		public int blockPoolCapacity;
		/// <summary>
		/// Each slot gets its own pool at the same index; a null slot leaves a null pool there.
		/// </summary>
		public AbstractMergeEffect[] mergeEffectPrefab;
		public int mergeEffectPoolCapacity;
		public AbstractSingleRemoveEffect[] singleRemoveEffectPrefab;
		public int singleRemoveEffectPoolCapacity;
		public FeverSideEffect feverSideEffectProfab;
		public int feverSideEffectPoolCapacity;
		
		/// <summary>
		/// Init builds this pool and DeInit sets it to null; AcquireFeverSideEffect uses it without
		/// a null check.
		/// </summary>
		public MH.MGameObjectPool feverSideEffectPool;

		// transform
		public Transform blockPoolHolder;
		public Transform effectPoolHolder;

		public Block preloadBlock;
		public BlockPool blockPool;
		public MH.MGameObjectPool[] mergeEffectPool;
		public MH.MGameObjectPool[] singleRemoveEffectPool;


		public Transform badbrickMergeCountEffectPoolTranform;
		private GameObject badBrickMergeCountEffectPrefab;
		
		
		/// <summary>
		/// GetResource returns this reference, which stays null until CreateResource runs.
		/// </summary>
		private static TowerResources _instance = null;
		public static TowerResources GetResource() {
			return _instance;
		}

		/// <summary>
		/// Returns early if an instance already exists, so repeated calls keep the first one. The
		/// local transform is reset so the instance sits at the parent's origin with unit scale.
		/// </summary>
		public static void CreateResource(Transform parentTransform) {
			if (_instance != null) {
				return;
			}

			_instance = GameObject.Instantiate(Resources.Load<TowerResources>(PREFAB_LOCATION)) as TowerResources;

			Transform tr = _instance.transform;
			tr.parent = parentTransform;
			tr.localPosition = new Vector3();
			tr.localEulerAngles = new Vector3();
			tr.localScale = new Vector3(1f, 1f, 1f);

			_instance.Init();
		}

		/// <summary>
		/// Drops the pool references and the static reference but keeps the GameObject. A later
		/// CreateResource then instantiates a new copy, because it checks only the static
		/// reference.
		/// </summary>
		public static void UnloadResource() {
			if (_instance == null) {
				return;
			}

			_instance.DeInit();
			_instance = null;
		}

		/// <summary>
		/// The reference is cleared before Destroy, so GetResource returns null at once even though
		/// Unity destroys the object only at the end of the frame.
		/// </summary>
		public static void ClearResource() {
			if (_instance == null) {
				return;
			}

			GameObject destroyObject = _instance.gameObject;
			_instance = null;

			GameObject.Destroy(destroyObject);
		}

		/// <summary>
		/// Capacities must be set before the Create calls, because each one reads its capacity
		/// field.
		/// </summary>
		internal void Init() {
			blockPoolCapacity = 26;
			mergeEffectPoolCapacity = 13;
			singleRemoveEffectPoolCapacity = 3;
			feverSideEffectPoolCapacity = 13;

			CreateBlockPool();
			CreateMergeEffectPool();
			CreateSingleRemoveEffectPool();
			CraeteFeverSideEffectPool();
			EndBattle();
		}

		/// <summary>
		/// EndBattle at the end hides the holders, just as Init leaves them.
		/// </summary>
		internal void DeInit() {
			blockPool = null;

			for (int i = 0; i < mergeEffectPool.Length; i++) {
				mergeEffectPool[i] = null;
			}
			mergeEffectPool = null;
			
			for (int i = 0; i < singleRemoveEffectPool.Length; i++) {
				singleRemoveEffectPool[i] = null;
			}
			singleRemoveEffectPool = null;

			feverSideEffectPool = null;

			EndBattle();
		}

		private void CreatePreloadBlock() {
			preloadBlock = GameObject.Instantiate(blockPrefab) as Block;

			Transform tr = preloadBlock.transform;
			tr.parent = this.transform;
			tr.position = new Vector3(0.0f, 1.0f, 8.0f);
			tr.localEulerAngles = new Vector3();
			tr.localScale = new Vector3(0.001f, 0.001f, 0.001f);

			preloadBlock.Init (BlockType.Count, blockModelPrefab);
			preloadBlock.gameObject.SetActive(false);
		}

		private void CreateBlockPool() {
			blockPool = new BlockPool(blockPoolCapacity, blockPrefab, blockModelPrefab, blockPoolHolder);
		}

		private void CreateMergeEffectPool() {
			mergeEffectPool = new MH.MGameObjectPool[mergeEffectPrefab.Length];
			for (int i = 0; i < mergeEffectPool.Length; i++) {
				if (mergeEffectPrefab[i] == null) {
					continue;
				}

				mergeEffectPool[i] = new MH.MGameObjectPool(mergeEffectPoolCapacity, mergeEffectPrefab[i].gameObject, effectPoolHolder);
			}
		}

		private void CreateSingleRemoveEffectPool() {
			singleRemoveEffectPool = new MH.MGameObjectPool[singleRemoveEffectPrefab.Length];
			for (int i = 0; i < singleRemoveEffectPool.Length; i++) {
				if (singleRemoveEffectPrefab[i] == null) {
					continue;
				}

				singleRemoveEffectPool[i] = new MH.MGameObjectPool(singleRemoveEffectPoolCapacity, singleRemoveEffectPrefab[i].gameObject, effectPoolHolder);
			}
		}

		/// <summary>
		/// Activates the holders that EndBattle hid, so pooled objects under them can appear.
		/// </summary>
		public void EnterBattle() {
			blockPoolHolder.gameObject.SetActive(true);
			effectPoolHolder.gameObject.SetActive(true);
			badbrickMergeCountEffectPoolTranform.gameObject.SetActive(true);
		}

		public void EndBattle() {
			blockPoolHolder.gameObject.SetActive(false);
			effectPoolHolder.gameObject.SetActive(false);

			DestroyBadBrickMergeCountEffect();
			badbrickMergeCountEffectPoolTranform.gameObject.SetActive(false);
		}

		/// <summary>
		/// Basic block types map to pool 0, upgraded types to pool 1, and any other type returns
		/// null.
		/// </summary>
		public AbstractMergeEffect AcquireMergeEffect(BlockType type) {
			if (FSTowerSettings.IsBasicBlock(type)) {
				return AcquireMergeEffect(0);
			} else if (FSTowerSettings.IsUpgradedBlock(type)) {
				return AcquireMergeEffect(1);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Returns null for an out-of-range index, an empty slot or a pool that yields no object.
		/// Otherwise it passes the source pool to the effect's Setup and returns that result. For
		/// example, index 2 with two prefabs returns null.
		/// </summary>
		public AbstractMergeEffect AcquireMergeEffect(int index) {
			if (index < 0 || index >= mergeEffectPool.Length) {
				return null;
			}

			if (mergeEffectPool[index] == null) {
				return null;
			}

			GameObject go = mergeEffectPool[index].AcquireObject();
			if (go == null) {
				return null;
			}

			return go.GetComponent<AbstractMergeEffect>().Setup(mergeEffectPool[index]);
		}

		/// <summary>
		/// Uses the same type-to-index mapping as AcquireMergeEffect(BlockType).
		/// </summary>
		public AbstractSingleRemoveEffect AcquireSingleRemoveEffect(BlockType type) {
			if (FSTowerSettings.IsBasicBlock(type)) {
				return AcquireSingleRemoveEffect(0);
			} else if (FSTowerSettings.IsUpgradedBlock(type)) {
				return AcquireSingleRemoveEffect(1);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Uses the same null rules as AcquireMergeEffect(int), applied to the single-remove pools.
		/// </summary>
		public AbstractSingleRemoveEffect AcquireSingleRemoveEffect(int index) {
			if (index < 0 || index >= singleRemoveEffectPool.Length) {
				return null;
			}

			if (singleRemoveEffectPool[index] == null) {
				return null;
			}

			GameObject go = singleRemoveEffectPool[index].AcquireObject();
			if (go == null) {
				return null;
			}

			return go.GetComponent<AbstractSingleRemoveEffect>().Setup(singleRemoveEffectPool[index]);
		}

		private void CraeteFeverSideEffectPool() {
			feverSideEffectPool = new MH.MGameObjectPool(feverSideEffectPoolCapacity, feverSideEffectProfab.gameObject, effectPoolHolder);
		}

		/// <summary>
		/// Returns null when the pool yields no object.
		/// </summary>
		public FeverSideEffect AcquireFeverSideEffect() {
			GameObject go = feverSideEffectPool.AcquireObject();
			if (go == null) {
				return null;
			}

			return go.GetComponent<FeverSideEffect>().Setup(feverSideEffectPool);
		}

		public BadBrickEffect AcquireBadBrickMergeCountEffect() {
			return null;
		}

		public void ReturnBadBrickMergeCountEffect(BadBrickEffect effect)
		{
		}

		private void DestroyBadBrickMergeCountEffect()
		{
		}

		/// <summary>
		/// Clears the static reference whenever Unity destroys this object, so GetResource never
		/// returns a destroyed instance.
		/// </summary>
		public void OnDestroy() {
			_instance = null;
			global::Debug.Log("TowerResources is NULL");
		}
	}
}
