/*
 * Applies a timed self buff to the owner's team when an active skill succeeds. The constructor
 * stores duration and ratio in protected wrapper types and keeps the two selector ints as plain
 * fields. OnSuccess reads the values back through explicit casts and picks a BuffState and
 * BuffType pair from the boost type and magnitude type. It then hands that pair to the
 * PlayerBuffManager singleton along with the ratio, the duration in rounds, and the skill's icon
 * and description.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;

public class AS_SelfBoost : BaseActiveSkill
{
    /// <summary>
    /// Number of rounds the buff lasts; OnSuccess adds nothing unless this is above zero.
    /// </summary>
    private intProtected _duration;
    /// <summary>
    /// Selects the stat: 1 attack, 2 HP, 3 recovery, 4 parameter; any other value adds no buff.
    /// </summary>
    private int _boostType;
    /// <summary>
    /// Buff strength, passed through unchanged as the buff value; must be above zero for any buff
    /// to be added.
    /// </summary>
    private floatProtected _boostRatio;
    /// <summary>
    /// 2 picks the Fixed variant of the buff type and 0 the plain one; other values add no buff.
    /// </summary>
    private int _skillMagnitudeType;

    public AS_SelfBoost(int duration, int boostType, float boostRatio, int skillMagnitudeType)
    {
        _duration = (intProtected)duration;
        _boostType = boostType;
        _boostRatio = (floatProtected)boostRatio;
        _skillMagnitudeType = skillMagnitudeType;
    }

    protected override void OnSuccess()
    {
        // A zero or negative duration or ratio skips every branch, but base.OnSuccess below still
        // runs. Example: duration 3, boost type 2, magnitude type 0 and ratio 0.2 add
        // SelfHpEnhance worth 0.2 for 3 rounds, then refresh max HP.
        if ((int)_duration > 0 && (float)_boostRatio > 0)
        {
            if (_boostType == 1)
            {
                if(_skillMagnitudeType == 2)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.AttackEnhance, BuffType.SelfFixedAttackEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                else if(_skillMagnitudeType == 0)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.AttackEnhance, BuffType.SelfAttackEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }
            }
            else if (_boostType == 2)
            {
                if (_skillMagnitudeType == 2)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.HpEnhance, BuffType.SelfFixedHpEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                else if(_skillMagnitudeType == 0)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.HpEnhance, BuffType.SelfHpEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                // The team's max HP is recomputed after an HP buff is registered; this call runs
                // for every magnitude type, including ones for which neither branch above added a
                // buff.
                BaseSingleton<TeamController>.GetInstance().UpdateMaxHp();
            }
            else if (_boostType == 3)
            {
                if (_skillMagnitudeType == 2)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.RecoveryEnhance, BuffType.SelfFixedRecEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                else if(_skillMagnitudeType == 0)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.RecoveryEnhance, BuffType.SelfRecEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }
            }
            else if (_boostType == 4)
            {
                if (_skillMagnitudeType == 2)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.ParameterEnhance, BuffType.SelfFixedParameterEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                else if(_skillMagnitudeType == 0)
                {
                    BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.ParameterEnhance, BuffType.SelfParameterEnhance, (float)_boostRatio, (int)_duration, BuffTime.Round, description);
                }                
                // Parameter buffs refresh max HP as well, while recovery buffs (type 3) do not.
                BaseSingleton<TeamController>.GetInstance().UpdateMaxHp();
            }
        }
        base.OnSuccess();
    }
}
