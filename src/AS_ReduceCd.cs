/*
 * Shortens teammates' cooldowns through TeamController, with a chance of a second, delayed
 * reduction.
 */
using UnityEngine;
using FSTower;
using AntiCheatTools.ProtectedTypes;
public class AS_ReduceCd : BaseActiveSkill
{
    intProtected _numOfTeammate;
    intProtected _reduceAmount;
    floatProtected _rand;
    intProtected _reduceAmountForRand;
    public AS_ReduceCd(int numOfTeammate, int reduceAmount, float rand = 0, int reduceAmountForRand = 0)
    {
        _numOfTeammate = numOfTeammate;
        _reduceAmount = reduceAmount;
        _rand = rand;
        _reduceAmountForRand = reduceAmountForRand;
    }

    public override bool CanCast()
    {
        // Casting is allowed exactly when TeamController reports that the same reduction can be
        // applied.
        return BaseSingleton<TeamController>.GetInstance().CanReduceTeammateCd(owner, _numOfTeammate, _reduceAmount);
    }
    protected override void OnSuccess()
    {
        BaseSingleton<TeamController>.GetInstance().ReduceTeammateCd(owner, _numOfTeammate, _reduceAmount);
        // _rand is a percentage: with 30, a roll below 30 on the 0 to 100 range triggers the extra
        // reduction. That reduction runs through GameTools.DoAction with 1.5f, while completion
        // fires right away.
        if (Rand.Range(0f, 100f, Rand.SKILL) < _rand)
        {
            GameTools.DoAction(() => { BaseSingleton<TeamController>.GetInstance().ReduceTeammateCd(owner, _reduceAmountForRand); }, 1.5f);
        }

        base.OnSuccess();
    }
}
