using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ImageScaler : MonoBehaviour
{
	public int maxWidth = 1080;
	public int maxHeight = 1920;
	
	private readonly object _locker = new object();
	
	public bool isScaling;
	public List<Texture2D> waiting = new List<Texture2D>();
	/// <summary>If true only textures larger than max will be scaled.<br/>
	/// If false every image will be resized.</summary>
	public bool minifyOnly = true;
	/// <summary>How many textures to scale within a frame. 999 basically mean all textures are scaled and uploaded in one frame.<br/>
	/// If this is set to too large number and you are uploading numerous textures with mipmap, it will look like frame rate is significantly drop.</summary>
	public int perFrame = 999;
	
	/// <summary>Get scaled size of a texture using <see cref="maxWidth"/> and <see cref="maxHeight"/>.<br />
	/// <b>width</b> and <b>height</b> are the original size of the texture.<br/>
	/// If <see cref="minifyOnly"/> is false, images that have <b>width</b> or <b>height</b> or both smaller than <see cref="maxWidth"/> and <see cref="maxHeight"/> will grow.</summary>
	public void GetScaledSize(Texture2D tex, out int width, out int height)
	{
		// Keeps the aspect ratio and fits the texture inside maxWidth × maxHeight. Example:
		// 2160x1920 with a 1080x1920 maximum has ratio 1.125 > 0.5625, so it becomes 1080 wide and
		// round(1080*1920/2160) = 960 high.
		width  = tex.width;
		height = tex.height;
		if(width > maxWidth || height > maxHeight || (!minifyOnly && (width != maxWidth || height != maxHeight)))
		{
			switch((width / (float)height).CompareTo(maxWidth / (float)maxHeight))
			{
			case 0: // ===
				width  = maxWidth;
				height = maxHeight;
				break;
			case 1: //width > height
				height = Mathf.RoundToInt(maxWidth * height / (float)width);
				width  = maxWidth;
				break;
			case-1: //width < height
				width  = Mathf.RoundToInt(maxHeight * width / (float)height);
				height = maxHeight;
				break;
			}
		}
	}
	
	/// <summary>Get a scaled version of <b>tex</b> pixels.</summary>
	public Color[] GetScaledColors(Texture2D tex, int width, int height)
	{
		// Samples the source at n/width and l/height, so the source is read through Unity's
		// bilinear lookup, which requires a readable texture.
		Color[] final = new Color[width * height];
		
		float x, y;
		for(int l = 0; l < height; l++)
		{
			y = Mathf.Clamp01(l / (float)height);
			for(int n = 0; n < width; n++)
			{
				x = Mathf.Clamp01(n / (float)width);
				final[n+l*width] = tex.GetPixelBilinear(x, y);
			}
		}
		return final;
	}
	
	/// <summary>Apply changes. Use this method if you just passed a texture to scale.</summary>
	public void Scale(Texture2D tex)
	{
		int width, height;
		GetScaledSize(tex, out width, out height);
		
		Color[] final = GetScaledColors(tex, width, height);
		
		// Resize must come after GetScaledColors, because the colors are read from the original
		// pixels that Resize discards.
		tex.Resize(width, height);
		tex.SetPixels(final);
		tex.Apply();
	}
	
	
	/// <summary>Queue textures to scaling queue.<br />
	/// If <see cref="ImageScaler"/> is scaling textures this method will not interrupt that process.</summary>
	public void QueueScale(params Texture2D[] tex)
	{
		// Null entries are skipped. If a run is already in progress, new textures join its queue
		// instead of starting a second run.
		if(tex != null && tex.Length > 0)
		{
			lock(_locker)
			{
				for(int i = 0; i < tex.Length; i++)
				{
					if(tex[i] != null)
					{
						waiting.Add(tex[i]);
					}
				}
				
				if(!isScaling)
				{
					this.SaftyCoroutine(coScaling());
				}
			}
		}
	}
	
	/// <summary>
	/// Processes at most perFrame textures per frame, picking up newly queued ones on each pass
	/// until none are left. isScaling stays true for the whole run.
	/// </summary>
	IEnumerator coScaling()
	{
		isScaling = true;
		List<Texture2D> tasks = new List<Texture2D>();
		do
		{
			lock(_locker)
			{
				tasks.AddRange(waiting);
				waiting.Clear();
			}
			int i = 0;
			for(; i < tasks.Count && i < perFrame; i++)
			{
				Scale(tasks[i]);
			}
			// Drops only the processed items, so the remaining ones come first on the next pass.
			tasks.RemoveRange(0, i);
			
			if(tasks.Count > 0)
			{
				//DO NOT DELETE THIS
				yield return 0;
			}
		}
		while(tasks.Count > 0); //DON'T YOU DELETE IT EITHER
		//Done every thing
		isScaling = false;
	}
}
