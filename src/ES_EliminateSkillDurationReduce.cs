/*
 * Scales the eliminate-skill duration factor by _factor while the skill is active, and shows the
 * subtitle at skill start while turns is non-negative.
 */
using UnityEngine;

public class ES_EliminateSkillDurationReduce : BaseEnemySkill
{
    private float _factor;
    private bool _isCheckedOnce;
    public ES_EliminateSkillDurationReduce(float factor)
    {
        _factor = factor;
        // turns starts at 0 so the check in OnEnemySkillStart passes.
        turns = 0;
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

    public override void OnEnter()
    {
        EliminateSkillManager EliSManager = BaseSingleton<EliminateSkillManager>.GetInstance();
        EliSManager.durationFactor *= _factor;
        base.OnEnter();
    }

    public override void OnExit()
    {
        EliminateSkillManager EliSManager = BaseSingleton<EliminateSkillManager>.GetInstance();
        // Dividing undoes the multiplication from OnEnter: 1 × 0.5 = 0.5, then 0.5 / 0.5 = 1.
        // Several instances multiply together and unwind one by one.
        EliSManager.durationFactor /= _factor;
        base.OnExit();
    }

}
