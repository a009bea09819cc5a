/// <summary>
/// When not every eliminate skill is already bound, disables the eliminate skill on a randomly
/// chosen side. If that side cannot be disabled, it disables the other side instead. It then shows
/// an effect for the affected side, or for Both.
/// </summary>
public class ES_BindEliminateSkill : BaseEnemySkill
{
    private LeftOrRight direct;

    public ES_BindEliminateSkill()
    {
        turns = 0;
    }
    public override UnityEngine.WaitForSeconds OnEnemySkillStart()
    {
        if (!BaseSingleton<EliminateSkillManager>.GetInstance().isAllBind())
        {
            _BindEliminateSkill();
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
            return CoroutineReturnHelper.shortWaitESSD;
        }
        return CoroutineReturnHelper.shortWait0001;
    }

    private void _BindEliminateSkill()
    {
        // The split is even: a value below 0.5 picks the left side, otherwise the right.
        float randomOption = Rand.Range(0f, 1f, Rand.SKILL);
        if (randomOption < 0.5f)
        {
            direct = LeftOrRight.Left;
            // A false return moves the disable to the right side and marks the effect as Both.
            if (!BaseSingleton<EliminateSkillManager>.GetInstance().DisableLeftSkill())
            {
                direct = LeftOrRight.Both;
                BaseSingleton<EliminateSkillManager>.GetInstance().DisableRightSkill();
            }
        }
        else
        {
            direct = LeftOrRight.Right;
            if (!BaseSingleton<EliminateSkillManager>.GetInstance().DisableRightSkill())
            {
                direct = LeftOrRight.Both;
                BaseSingleton<EliminateSkillManager>.GetInstance().DisableLeftSkill();
            }
        }

        // The effect plays 0.5 s later using the value of direct set above.
        GameTools.DoAction(() =>
        {
            SkillEffectController.GetInstance().ShowBindEliminateSkillEffect(direct);
        }, 0.5f);
    }
}
