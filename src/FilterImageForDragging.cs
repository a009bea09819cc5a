/*
 * Works like FilterImage: it captures one frame of the main camera into a square texture, then
 * swaps the camera object off while filtering and back on when closed. The difference is that
 * UpdateFilter also writes the given percent into the material's _Dio value on every call, before
 * deciding whether to open or close.
 */
using System;
using System.Collections;
using UnityEngine;

public class FilterImageForDragging : MonoBehaviour
{
	private static FilterImageForDragging _instance;

	private Material mat;

	private GameObject goPlane;

	public GameObject goMainCam;

	private Camera mainCam;

	private RenderTexture overlayTexture;

	public float percent;

	private bool isFiltering;

	public static FilterImageForDragging GetInstance()
	{
		return FilterImageForDragging._instance;
	}

	private void Awake()
	{
		FilterImageForDragging._instance = this;
	}

	private void Start()
	{
		this.overlayTexture = new RenderTexture(Screen.height, Screen.height, 16, RenderTextureFormat.Default);
		this.overlayTexture.generateMips = false;
		this.mainCam = this.goMainCam.GetComponent<Camera>();
		this.SetComponentActive(false);
	}

	public void OnDestroy()
	{
		this.overlayTexture = null;
	}

	/// <summary>
	/// The shader value is updated on every call. The isFiltering guards act only when percent
	/// moves between zero-or-below and positive.
	/// </summary>
	public void UpdateFilter(float per)
	{
		this.percent = per;
		this.mat.SetFloat("_Dio", per);
		if (this.percent <= 0f)
		{
			this.CloseFilter();
		}
		else
		{
			this.OpenFilter();
		}
	}

	public void OpenFilter()
	{
		if (this.isFiltering)
		{
			return;
		}
		this.isFiltering = true;
		base.StartCoroutine(this.CaptureAFrame(delegate
		{
			this.SetComponentActive(true);
		}));
	}

	private IEnumerator CaptureAFrame(Action callback)
	{
		this.mainCam.targetTexture = this.overlayTexture;
		yield return CoroutineReturnHelper.shortWaitEF;
		this.mainCam.targetTexture = null;
		callback();
		yield break;
	}

	public void CloseFilter()
	{
		if (!this.isFiltering)
		{
			return;
		}
		this.isFiltering = false;
		this.SetComponentActive(false);
	}

	public void SetComponentActive(bool active)
	{
		// Inverted flag: active true hides the main camera object.
		this.goMainCam.SetActive(!active);
	}
}
