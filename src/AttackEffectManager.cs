/*
 * Spawns a projectile effect for each hit and flies it from the attacker to the target. It then
 * reports the hit to the battle GUI and, for character attacks, shows enemy damage. The component
 * stores itself as a static instance in Awake. For multi-target character attacks, the first owner
 * gets the main parts and later attackers get sub parts. showMultitudeOwner and showMultitudePart
 * carry this state across calls and are not reset here.
 */
using System.Collections;
using UnityEngine;

public class AttackEffectManager : MonoBehaviour
{
	public GameObject[] attackEffects;
	public GameObject[] multitudeAttackEffects;
	public float flyTime = 0.3f;

	public int showMultitudeOwner = -1;
	public int showMultitudePart;

	private static AttackEffectManager _instance;

	public static AttackEffectManager GetInstance()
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

	public void CreateAttackEffect(int numOfAttack, AttackEffectInfo attackInfo, float scaleY, Vector3 from, Vector3 to, SimpleCallback callback)
	{
		// Attributes past Nihility use the last prefab in attackEffects.
		int idx = attackInfo.attribute <= AttributeType.Nihility ? (int)attackInfo.attribute : attackEffects.Length - 1;
		bool isMultitude = attackInfo.charIdx != -1 && attackInfo.attackAmount == AttackAmount.Multitude;
		GameObject effect = GameTools.AddChild(gameObject, isMultitude ? multitudeAttackEffects[Mathf.Min(idx, multitudeAttackEffects.Length - 1)] : attackEffects[idx]);
		effect.transform.position = from;
		// Scale grows with scaleY; for example, 60 gives a uniform scale of 2.
		effect.transform.localScale = Vector3.one * scaleY / 30f;
		if (isMultitude)
		{
			MultitudeAttackEffectScript parts = effect.GetComponent<MultitudeAttackEffectScript>();
			parts.HideAllParts();
			if (showMultitudeOwner == -1 || showMultitudeOwner == attackInfo.charIdx)
			{
				showMultitudeOwner = attackInfo.charIdx;
				parts.ShowMainParts();
			}
			else
			{
				// Capped at 3, so the fourth and later non-owner attackers all get sub part 3.
				showMultitudePart = Mathf.Min(showMultitudePart + 1, 3);
				if (showMultitudePart == 1)
					parts.ShowSubPart1();
				else if (showMultitudePart == 2)
					parts.ShowSubPart2();
				else
					parts.ShowSubPart3();
			}
		}
		StartCoroutine(_Fly(effect, Mathf.Max(1, numOfAttack), attackInfo, from, to, callback));
	}

	IEnumerator _Fly(GameObject effect, int numOfAttack, AttackEffectInfo attackInfo, Vector3 from, Vector3 to, SimpleCallback callback)
	{
		if (numOfAttack > 1)
			to += (Vector3)(Random.insideUnitCircle * numOfAttack);
		for (float time = 0f; time < flyTime; time += Time.deltaTime)
		{
			effect.transform.position = Vector3.Lerp(from, to, GameMaths.EaseInCubic(0f, 1f, time / flyTime));
			yield return null;
		}
		Destroy(effect);
		Battle2DGui gui = BaseSingleton<Battle2DGui>.GetInstance();
		if (attackInfo.charIdx != -1)
		{
			gui.ShowEnemyDamageEffect(attackInfo.monsterIdx, to, attackInfo.attribute, attackInfo.attackType, attackInfo.attackAmount, attackInfo.realDamage);
			BaseSingleton<StageSceneController>.GetInstance().PlayerAttackHit(attackInfo.monsterIdx);
		}
		// The callback reaches the GUI only after the flight ends and the effect is destroyed.
		gui.CharAttackHit(attackInfo, callback);
	}
}
