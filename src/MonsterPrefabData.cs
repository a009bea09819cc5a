/*
 * Holds the display data for one monster prefab: the hit, lock and HP bar anchor objects (with
 * extra ones in the sub lists), and the scale, position and shadow settings used in the card view,
 * battle result and cut-in screens. Awake fills the two render lists only when they are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterPrefabData : MonoBehaviour
{
	public SkeletonAnimation skeletonAnimation;

	public GameObject goHitPoint;
	public GameObject goLockPoint;
	public GameObject goHPUIPoint;
	public List<GameObject> subHitPointList = new List<GameObject>();
	public List<GameObject> subLockPointList = new List<GameObject>();
	public List<GameObject> subHPUIList = new List<GameObject>();

	public float cardViewScaling = 1f;
	public Vector3 cardViewPosition;
	public Vector3 cardViewRotation;
	// [0] shadow scale, [1] offset
	public List<Vector2> cardviewShadowOffset = new List<Vector2>();
	public Vector3 cardShadowPos;

	public Vector3 battleResultPos;
	public float battleResultScaling = 1f;

	public Vector2 shadowPosOffset;
	public Vector2 shadowScale = Vector2.one;

	public float cutInScaling = 1f;

	public List<Renderer> rendererList = new List<Renderer>();
	public List<Material> sharedMaterialList = new List<Material>();

	void Awake()
	{
		// An empty list collects every Renderer under this object, inactive ones included. Each
		// renderer's shared material is then added in the same order, so index i in both lists
		// refers to the same renderer.
		if (rendererList.Count == 0)
		{
			rendererList.AddRange(GetComponentsInChildren<Renderer>(true));
		}
		if (sharedMaterialList.Count == 0)
		{
			rendererList.ForEach(r => sharedMaterialList.Add(r.sharedMaterial));
		}
	}
}
