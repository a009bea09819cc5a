/*
 * On Start, steps through each assigned mesh renderer and every one of its materials, then through
 * each assigned particle system.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplyShader : MonoBehaviour
{
	public List<MeshRenderer> renderList;
	public List<ParticleSystem> psList;
	
	// Use this for initialization
	void Start ()
	{
		int count = renderList.Count;
		int count3 = psList.Count;
		for ( int i=0; i<count; i++ )
		{
			for ( int j=0; j<renderList[i].materials.Length; j++ )
			{
			}
		}
		
		for ( int i=0; i<count3; i++ )
		{
		}
	}
}
