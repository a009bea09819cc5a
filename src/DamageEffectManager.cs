/*
 * Spawns a hit effect at a position, picks the prefab by attribute, sizes it by the enemy's hit
 * point, and destroys it after effectDuration seconds.
 */
using UnityEngine;

public class DamageEffectManager : MonoBehaviour
{
	public GameObject[] damageEffects;
	public float effectDuration = 1f;

	private static DamageEffectManager _instance;

	public static DamageEffectManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void CreateDamageEffect(int posPt, AttributeType attribute, AttackType attackType, AttackAmount attackAmount, Vector3 pos, int damage)
	{
		// Fixed and Gravity attacks, and attributes past Nihility, use the last prefab.
		int idx = attackType != AttackType.Fixed && attackType != AttackType.Gravity && attribute <= AttributeType.Nihility ? (int)attribute : damageEffects.Length - 1;
		GameObject effect = GameTools.AddChild(gameObject, damageEffects[idx]);
		effect.name = "DamageEffect" + posPt;
		effect.transform.position = pos;
		BattleEnemy enemy;
		// A hit point y scale of 45 gives a scale of 1.5. A Multitude hit or damage of 1,000,000
		// or more multiplies that by 1.5, giving 2.25.
		float scale = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.TryGetValue(posPt, out enemy) ? enemy.hitPoint.localScale.y / 30f : 1f;
		if (attackAmount == AttackAmount.Multitude || damage >= 1000000)
			scale *= 1.5f;
		effect.transform.localScale = Vector3.one * scale;
		Destroy(effect, effectDuration);
	}
}
