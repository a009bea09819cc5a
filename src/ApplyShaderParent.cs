/*
 * On Awake, gathers the mesh renderers, particle systems and sprite sheet animators on this object
 * and its children, and loops over their materials. On its first Update it removes this component
 * and leaves the GameObject in place.
 */
using UnityEngine;

public class ApplyShaderParent : MonoBehaviour
{	
	void Awake ()
	{
		ApplyShader();
	}
	
	void Update ()
	{
		UnityEngine.Object.Destroy(this);	// 왜 이렇게 해야 효과가 나타나는지 모르겠음 -_-;
	}
	
	void ApplyShader ()
	{
		// Without the includeInactive flag, inactive children are left out.
		MeshRenderer[] mrList = gameObject.GetComponentsInChildren<MeshRenderer>();
		int mrCount = mrList.Length;
		for ( int i=0; i<mrCount; i++ )
		{
			// Mesh renderers are read through sharedMaterials, while the two later loops read
			// materials.
			Material[] materialList = mrList[i].sharedMaterials;
			int materialCount = materialList.Length;
			for ( int j=0; j<materialCount; j++ )
			{
			}
		}
		
		ParticleSystem[] psList = gameObject.GetComponentsInChildren<ParticleSystem>();
		// mrCount is reused as the count for each later list.
		mrCount = psList.Length;
		for ( int i=0; i<mrCount; i++ )
		{
			Material[] materialList = psList[i].GetComponent<Renderer>().materials;
			int materialCount = materialList.Length;
			for ( int j=0; j<materialCount; j++ )
			{
			}
		}
		
		SpriteSheetAnimator[] ssList = gameObject.GetComponentsInChildren<SpriteSheetAnimator>();
		mrCount = ssList.Length;
		for ( int i=0; i<mrCount; i++ )
		{
			Material[] materialList = ssList[i].GetComponent<Renderer>().materials;
			int materialCount = materialList.Length;
			for ( int j=0; j<materialCount; j++ )
			{
			}
		}
	}
}
