/*
 * Plays a grid sprite sheet on this object's material. Start shrinks the texture scale to one
 * cell, and each frame Update turns elapsed time into a cell index and shifts the texture offset
 * to that cell, wrapping after the last cell or stopping there.
 */
using UnityEngine;

public class SpriteSheetAnimator : MonoBehaviour
{
	public int columns = 4;
	public int rows = 4;
	public float framesPerSecond = 15f;
	public bool loop = true;

	private Renderer _renderer;
	private float _time;

	void Start()
	{
		_renderer = GetComponent<Renderer>();
		_renderer.material.SetTextureScale("_MainTex", new Vector2(1f / columns, 1f / rows));
	}

	void Update()
	{
		_time += Time.deltaTime;
		int count = columns * rows;
		int frame = (int)(_time * framesPerSecond);
		if (frame >= count)
		{
			if (!loop)
			{
				// Without loop it returns before setting an offset, so the last offset set stays
				// on screen.
				return;
			}
			frame %= count;
		}
		// Cells run left to right from the top row: with a 4 by 4 sheet, frame 5 gives offset
		// (0.25, 0.5), the second cell of the second row.
		_renderer.material.SetTextureOffset("_MainTex", new Vector2((frame % columns) / (float)columns, 1f - (frame / columns + 1) / (float)rows));
	}
}
