/*
 * Pushes back every enemy in the current wave by raising its cooldown. CanCast refuses while any
 * wave enemy already carries the Delay buff, so the push cannot stack. OnSuccess raises each
 * undelayed enemy's currentCd, refreshes its GUI counter and plays an effect at its hit point. It
 * then registers a single Delay buff and runs the self-boost base.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;
/// <summary>
///  한 턴 동안 적 행동 불가
/// </summary>
public class AS_Delay : AS_SelfBoost
{
    intProtected _durationForDelay;
    /// <summary> on시전 </summary>
    public GameObject goSkillEffect;
    /// <summary>
    /// The first argument is the cooldown added to each enemy; the rest go unchanged to
    /// AS_SelfBoost.
    /// </summary>
    public AS_Delay(int durationForDelay, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
    {
        _durationForDelay = durationForDelay;
    
    }
    public override bool CanCast()
    {
        int id;
        foreach (var enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic)
        {
            id = enemy.Key;
            if (BaseSingleton<EnemyBuffManager>.GetInstance().ContainBuff(id, BuffState.Delay))
            {
                return false;
            }
        }
        return true;
    }
    protected override void OnSuccess()
    {
        int id;
        foreach (var enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic)
        {
            id = enemy.Key;
            if (BaseSingleton<EnemyBuffManager>.GetInstance().ContainBuff(id, BuffState.Delay) == false)
            {
                // Adds turns to the cooldown: an enemy at currentCd 2 with _durationForDelay 1
                // ends at 3.
                BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[id].currentCd += _durationForDelay;
                BaseSingleton<Battle2DGui>.GetInstance().UpdateEnemyCd(id, BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[id].currentCd);
                SkillEffectController.GetInstance().ShowDelayEffect(BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic[id].hitPoint.transform.position);
            }
        }
        BaseSingleton<EnemyBuffManager>.GetInstance().AddBuff(iconId, BuffState.Delay, BuffType.Delay, 0, _durationForDelay, BuffTime.Round, this.id);
        base.OnSuccess();
    }
}
