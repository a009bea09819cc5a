/// <summary>
/// Reaction kinds; CreateSkill casts a float parameter to this for category 17.
/// </summary>
public enum EnemySkillReactionType
{
	None, FixedDamage, HpRatio, MultiHit,
}
