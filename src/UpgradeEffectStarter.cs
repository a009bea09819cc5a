using UnityEngine;

// On the card upgrade animation's 3D camera (Prefabs/UpgradeEffAni/3DCamera): tints and fades the monster being upgraded
// (through the upgrade shader's _Color and _Alpha) and shows a dark mask over the scene.
public class UpgradeEffectStarter : MonoBehaviour
{
	public Renderer mask;

	private Material _monsterMaterial;

	// The monster's material is set up (ModifyShader has run).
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
		Color c = mask.material.color;
		c.a = alpha;
		mask.material.color = c;
	}
}
