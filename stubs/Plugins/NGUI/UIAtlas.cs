// NGUI replacement: UIAtlas, a material and the list of the sprites cut from its texture.
// The game's atlases are not here: a name the list lacks gets a blank entry, as a missing prefab gets a blank object.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { if (material == null) material = new Material(Shader.Find("Unlit/Transparent Colored")); return material; }
		set { material = value; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sp in spriteList) if (sp.name == name) return sp;
		UISpriteData blank = new UISpriteData();
		blank.name = name;
		spriteList.Add(blank);
		return blank;
	}
}
