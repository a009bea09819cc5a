/*
 * Fades a shadow mesh in or out by writing one shared alpha into all of its vertex colors.
 * ShowShadow sets the texture offset and scale on the material and starts a fade from 0 to 1, and
 * HideShadow fades from 1 to 0. FadeShadow sets up the fade, Update advances it each frame through
 * the alpha setter, and the object deactivates itself once alpha reaches 0.
 */
using UnityEngine;

public class StageSceneShadow : MonoBehaviour
{
	public MeshRenderer meshRenderer;

	public MeshFilter filter;

	private Mesh mesh;

	private Color32[] colors;

	private bool isAnimating;

	private float progress;

	private float initValue;

	private float finalValue;

	private float duration;

	private float _alpha;

	public float alpha
	{
		get
		{
			return this._alpha;
		}
		set
		{
			// Input is clamped to 0..1 but stored in _alpha on a 0..255 scale, which is what the
			// getter returns.
			value = Mathf.Clamp01(value);
			this._alpha = value * 255f;
			// On first use the vertex color array is built, all black and transparent, with one
			// entry per mesh vertex.
			if (this.colors == null)
			{
				if (this.mesh == null)
				{
					this.mesh = this.filter.mesh;
				}
				this.colors = new Color32[this.mesh.vertexCount];
				for (int i = 0; i < this.colors.Length; i++)
				{
					this.colors[i].r = 0;
					this.colors[i].g = 0;
					this.colors[i].b = 0;
					this.colors[i].a = 0;
				}
				this.mesh.colors32 = this.colors;
				this.filter.mesh = this.mesh;
			}
			for (int j = 0; j < this.colors.Length; j++)
			{
				// Every vertex gets the same alpha byte, so 0.25 gives 64.
				this.colors[j].a = (byte)Mathf.RoundToInt(value * 255f);
			}
			this.mesh.colors32 = this.colors;
		}
	}

	private void Update()
	{
		if (!this.isAnimating)
		{
			return;
		}
		// progress runs from 0 to 1 over duration seconds and is clamped at 1, which ends the
		// animation on the final value.
		this.progress += Time.deltaTime / this.duration;
		if (this.progress >= 1f)
		{
			this.progress = 1f;
			this.isAnimating = false;
		}
		this.alpha = GameMaths.Linear(this.initValue, this.finalValue, this.progress);
		// Once fully transparent the object deactivates, which also stops Update.
		if (this._alpha <= 0f)
		{
			base.gameObject.SetActive(false);
		}
	}

	public void ShowShadow(Vector2 offset, Vector2 scale)
	{
		Material material = this.meshRenderer.material;
		material.SetTextureOffset("_MainTex", offset);
		material.SetTextureScale("_MainTex", scale);
		// The _Alpha texture gets the same offset and scale so that the mask lines up with the
		// main texture.
		material.SetTextureOffset("_Alpha", offset);
		material.SetTextureScale("_Alpha", scale);
		this.FadeShadow(0f, 1f);
	}

	public void HideShadow()
	{
		this.FadeShadow(1f, 0f);
	}

	private void FadeShadow(float sv, float ev)
	{
		this.isAnimating = true;
		this.progress = 0f;
		this.initValue = sv;
		this.finalValue = ev;
		this.duration = AnimationTime.EnemyFadeOutDuration;
		this.alpha = this.initValue;
		// Only fades toward a visible value switch the object on, because an inactive object gets
		// no Update to run the fade.
		if (this.finalValue > 0f)
		{
			base.gameObject.SetActive(true);
		}
	}
}
