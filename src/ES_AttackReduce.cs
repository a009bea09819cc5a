/*
 * While turns is non-negative, applies an attack-reduction buff to the player side at the start of
 * each round. The multiplier and duration are fixed when the skill is built.
 */
using UnityEngine;

public class ES_AttackReduce : BaseEnemySkill
{
    private float _factor;
    private int _duration;
    private BuffTime _type;

    public ES_AttackReduce(float factor, int durationMin, int durationMax, BuffTime type, bool continuous = false)
    {
        // Stores the multiplier that remains after the reduction, so factor 0.3 gives 0.7.
        _factor = 1 - factor;
        // Drawn once, so every round's buff reuses the same duration. The + 1 lets durationMax
        // itself be drawn, since the integer upper bound is exclusive.
        _duration = Rand.Range(durationMin, durationMax + 1, Rand.SKILL);
        _type = type;

        if (continuous)
        {
            turns = MAX_TURNS;
        }
        else
        {
            turns = 0;
        }
    }

    public override WaitForSeconds OnEnemySkillStart()
    {
        if (turns >= 0)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
            return CoroutineReturnHelper.shortWaitESSD;
        }
        return CoroutineReturnHelper.shortWait0001;
    }

    public override void OnStartRound()
    {
        if (turns >= 0)
        {
            BaseSingleton<PlayerBuffManager>.GetInstance().AddEnemySkillBuff(-1, enemySkillIcon, BuffState.AttackReduce, BuffType.AttackReduce, _factor, _duration, _type, id);
        }
    }
}
