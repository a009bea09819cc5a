/*
 * Walks this object's whole transform hierarchy, on each enable or once at start depending on
 * isApplyOnEnable. Each node that has both a ParticleSystem and a Renderer gets a copy of its
 * shared material with renderQueue set. The copies are collected in mMatList and destroyed along
 * with this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderQueueSetAllChild : MonoBehaviour {

	public bool isApplyOnEnable = true;
	public int renderQueue = 3000;

	private List<Material> mMatList = new List<Material>();
    // Use this for initialization
     void OnEnable () {
		mMatList.Clear();
		if(isApplyOnEnable)
		{
			FindAllChilds(transform);
		}
    }

	void Start()
	{
		mMatList.Clear();
		if(!isApplyOnEnable)
		{
			FindAllChilds(transform);
		}
	}
	void FindAllChilds(Transform _trans)
	{
		if (_trans.GetComponent<ParticleSystem>())
			SetMaterial(_trans);
		int cnt = _trans.childCount;
		for (int i = 0; i < cnt; i++)
		{
			FindAllChilds(_trans.GetChild(i));
		}
	}

	void SetMaterial(Transform _trans)
	{
		Debug.Log (_trans);
		Renderer _renderer = _trans.GetComponent<Renderer>();
		if (_renderer == null)
		{
			ParticleSystem _ps = _trans.GetComponent<ParticleSystem>();
			if (_ps != null)
			{
				_renderer = _ps.GetComponent<Renderer>();
			}
		}
		if (_renderer != null)
		{
			// Copying sharedMaterial keeps the change off the shared asset; the copy goes on the
			// renderer and into mMatList so OnDestroy can free it.
			Material mat = new Material(_renderer.sharedMaterial);
			mat.renderQueue = renderQueue;
			_renderer.material = mat;
			mMatList.Add(mat);
		}
	}

	void OnDestroy()
	{
		if (mMatList.Count > 0)
		{
			while (mMatList.Count > 0)
			{
				Destroy(mMatList [0]);
				mMatList.RemoveAt(0);
			}
			mMatList.Clear();
		}
	}
}
