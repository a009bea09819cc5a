/*
 * Puts a DeathCountDown buff on the player at round start, and removes it on exit when isClearBuff
 * is set. Only one such buff exists at a time, because OnStartRound skips while one is present.
 */
using UnityEngine;

public class ES_DeathCountdown : BaseEnemySkill
{
    private int interval;
    private int startTurn;
    private bool isClearBuff;

    public ES_DeathCountdown(int turns, int interval = 1, bool isClearBuff = true)
    {
        this.turns = turns;
        this.isClearBuff = isClearBuff;
        // A zero or negative interval falls back to 1; the value is passed unchanged to the buff.
        if (interval > 0)
        {
            this.interval = interval;
        }
        else
        {
            this.interval = 1;
        }
    }

    public override void OnExit()
    {
        // The buff is removed whichever skill added it, and the death count UI is hidden with it.
        if (isClearBuff &&
            BaseSingleton<PlayerBuffManager>.GetInstance().ContainBuff(BuffState.DeathCountDown))
        {
            BaseSingleton<Battle2DGui>.GetInstance().HideDeathCount();
            BaseSingleton<PlayerBuffManager>.GetInstance().RemoveBuff(BuffState.DeathCountDown);
        }
        base.OnExit();
    }

    public override void OnStartRound()
    {
        // Requires 0 < turns < MAX_TURNS, an owner able to use skills, no existing countdown and a
        // living team.
        if (turns > 0 && turns < MAX_TURNS 
            && owner.IsPerformActionEnemySkill
            && !BaseSingleton<PlayerBuffManager>.GetInstance().ContainBuff(BuffState.DeathCountDown)
            && !BaseSingleton<TeamController>.GetInstance().IsDead())
        {
            #region 添加死亡倒计时
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner, 0f);
            BaseSingleton<PlayerBuffManager>.GetInstance().AddEnemySkillBuff(
                -1, enemySkillIcon, BuffState.DeathCountDown, BuffType.DeathCountDown, 0, interval, 
                BuffTime.Round, id, null, false); 
            #endregion
        }
    }
}
