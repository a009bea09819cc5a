/*
 * As a first strike, shows the owner's skill subtitle and clears all player buffs halfway through
 * it.
 */
using UnityEngine;

public class ES_Debuff : BaseEnemySkill
{
    public ES_Debuff()
    {
        // turns starts at 0 so the check in OnEnemyFirstStrike passes.
        turns = 0;
    }

    public override WaitForSeconds OnEnemyFirstStrike()
    {
        if (turns >= 0)
        {
            // Without an owner the subtitle is skipped, but the buffs are still removed.
            if (owner != null)
            {
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
            }

            GameTools.DoAction(() =>
            {
                BaseSingleton<PlayerBuffManager>.GetInstance().RemoveBuffs();
            }, AnimationTime.EnemySkillSubtitleDuration / 2f);
            
            return CoroutineReturnHelper.shortWaitESSD;
        }
        return CoroutineReturnHelper.shortWait0001;
    }
}
