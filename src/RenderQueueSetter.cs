/*
 * Gives this object's renderer a copy of its shared material with renderQueue set, on every enable
 * or once at start per isApplyOnEnable, and destroys the last copy when destroyed.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour {

	private Material mMat;
	public int renderQueue = 3000;
	public bool isApplyOnEnable = true;

	public void OnEnable()
	{
		if(isApplyOnEnable)
		{
			SetRQ();
		}
	}
	// Use this for initialization
	void Start () {
	
		if(!isApplyOnEnable)
		{
			SetRQ();
		}
	}
	
	public void SetRQ () {
	
		Renderer renderer = base.gameObject.GetComponent<Renderer>();
		mMat = new Material(renderer.sharedMaterial);
		mMat.renderQueue = renderQueue;
		renderer.material = mMat;
	}

	void OnDestroy()
	{
		if (mMat != null)
		{
			Destroy(mMat);
		}
	}
}
