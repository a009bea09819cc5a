/*
 * Gives scene-wide access through a static instance set in Awake and cleared in OnDestroy.
 * InitEnemySkillUi shows the skill icon on an enemy's UI only when its SkillId is nonzero, naming
 * the sprite after the skill's icon number.
 */
using UnityEngine;

public class EnemySkillUiManager : MonoBehaviour
{
	private static EnemySkillUiManager _instance;

	public static EnemySkillUiManager GetInstance()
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

	public void InitEnemySkillUi(int positionIndex, GameObject enemyUi)
	{
		BattleEnemy enemy = BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[positionIndex];
		UISprite icon = enemyUi.GetComponent<EnemyUiScript>().spriteEnemySkillIcon;
		bool hasSkill = enemy.SkillId != 0;
		if (hasSkill)
			icon.spriteName = "enemyskillicon" + enemy.skill.enemySkillIcon;
		icon.gameObject.SetActive(hasSkill);
	}
}
