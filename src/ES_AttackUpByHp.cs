/// <summary>
/// Before each enemy attack, turns the owner's remaining HP ratio into an attack multiplier and
/// adds it as a zero-duration round buff. The curve depends on _level, and at level 3 the owner
/// also hits twice at low HP.
/// </summary>
public class ES_AttackUpByHp : BaseEnemySkill
{
    private int _level;

    public ES_AttackUpByHp(int level)
    {
        _level = level;
    }

    public override void OnStartEnemyAttack()
    {
        // Any _level other than 1, 2 or 3 leaves the factor at 1.
        float factor = 1;
        switch (_level)
        {
            case 1:
                if (owner.Hp <= owner.MaxHp * 0.2f)
                {
                    factor = 3;
                }
                else
                {
                    // Runs linearly from 1 at full HP to 3 at 20% HP, so 60% HP gives 3.5 - 1.5 =
                    // 2.
                    factor = 3.5f - (float) owner.Hp / owner.MaxHp * 2.5f;
                }
                break;
            case 2:
                if (owner.Hp <= owner.MaxHp * 0.2f)
                {
                    factor = 10;
                }
                else if (owner.Hp <= owner.MaxHp * 0.35f)
                {
                    // Rises from 5 at 35% HP to 10 at 20%, so 27.5% gives 5 + 0.5 * 5 = 7.5.
                    factor = 5 + (0.35f - (float) owner.Hp / owner.MaxHp) / 0.15f * 5;
                }
                else if (owner.Hp <= owner.MaxHp * 0.5f)
                {
                    factor = 2 + (0.50f - (float) owner.Hp / owner.MaxHp) / 0.15f * 3;
                }
                else
                {
                    // Each band meets the next: 100% HP gives 1, 50% gives 2, and the 35% to 50%
                    // band climbs from 2 to 5.
                    factor = 1 + (1 - (float) owner.Hp / owner.MaxHp) / 0.5f;
                }
                break;
            case 3:
                if (owner.Hp <= owner.MaxHp * 0.2f)
                {
                    factor = 20;
                }
                else if (owner.Hp <= owner.MaxHp * 0.35f)
                {
                    // Level 3 uses the same bands with higher ends: 1 to 3 above half HP, 3 to 10,
                    // then 10 to 20, then a flat 20.
                    factor = 10 + (0.35f - (float) owner.Hp / owner.MaxHp) / 0.15f * 10;
                }
                else if (owner.Hp <= owner.MaxHp * 0.5f)
                {
                    factor = 3 + (0.50f - (float) owner.Hp / owner.MaxHp) / 0.15f * 7;
                }
                else
                {
                    factor = 1 + (1 - (float) owner.Hp / owner.MaxHp) / 0.5f * 2;
                }

                // The owner hits twice at or below 30% HP, a threshold that does not match any of
                // the factor bands.
                if (owner.Hp <= owner.MaxHp * 0.3f)
                {
                    owner.MultiHit = 2;
                }
                else
                {
                    owner.MultiHit = 1;
                }
                break;
        }

        BaseSingleton<EnemyBuffManager>.GetInstance().AddBuff(owner.PositionIndex, enemySkillIcon, BuffState.AttackEnhance, BuffType.AttackEnhance, factor, 0, BuffTime.Round, string.Empty, true);
    }
}
