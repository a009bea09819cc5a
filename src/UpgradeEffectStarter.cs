/*
 * Swaps a mesh's material to the MonsterWithAlpha3ForUpgrade shader and then tints and fades it.
 * ModifyShader stores the renderer's material instance and sets full alpha; SetColor and SetAlpha
 * need it to have run first, and IsReady reports whether it has. The mask renderer is shown,
 * hidden and faded separately.
 */
using UnityEngine;

public class UpgradeEffectStarter : MonoBehaviour
{
	public Renderer mask;

	private Material _monsterMaterial;

	public bool IsReady()
	{
		return _monsterMaterial != null;
	}

	public void ModifyShader(MeshRenderer meshRenderer)
	{
		_monsterMaterial = meshRenderer.material;
		_monsterMaterial.shader = Shader.Find("Custom/Monster/MonsterWithAlpha3ForUpgrade");
		_monsterMaterial.SetFloat("_Alpha", 1f);
	}

	public void SetColor(float r, float g, float b)
	{
		_monsterMaterial.SetColor("_Color", new Color(r, g, b, 1f));
	}

	public void SetAlpha(float alpha)
	{
		_monsterMaterial.SetFloat("_Alpha", alpha);
	}

	public void EnableMask(bool isEnable)
	{
		mask.gameObject.SetActive(isEnable);
	}

	public void SetMaskAlpha(float alpha)
	{
		// Color is a struct, so the copy is changed and then written back.
		Color c = mask.material.color;
		c.a = alpha;
		mask.material.color = c;
	}
}
