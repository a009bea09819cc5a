/*
 * Holds buffs on wave enemies and turns them into damage multipliers. AddBuff applies one buff to
 * every living enemy in the current wave, carrying the skill id as an extra argument. EndRound
 * counts down round-timed buffs and removes expired ones, and NextWave calls OnExit on all buffs
 * before clearing them.
 */
using System.Collections.Generic;

// 索引為敵人位置（waveEnemyDic 的鍵）
public class EnemyBuffManager : BaseBuffManager<EnemyBuffManager>
{
    public EnemyBuffManager() : base() { }

    public void AddBuff(int iconId, BuffState state, BuffType type, float magnitude, int duration, BuffTime timeType, int skillId)
    {
        foreach (KeyValuePair<int, BattleEnemy> enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic)
        {
            if (enemy.Value != null && !enemy.Value.IsDead)
            {
                base.AddBuff(enemy.Key, iconId, state, type, magnitude, duration, timeType, string.Empty, false, new List<object>() { skillId });
            }
        }
    }

    public float GetAttackBuffFactor(int pos)
    {
        // Enhance and reduce buffs are multiplied alike: magnitudes 1.5 and 0.8 give 1.2.
        return _Product(pos, BuffState.AttackEnhance, BuffState.AttackReduce);
    }

    public float GetGuardBuffFactor(int pos)
    {
        return _Product(pos, BuffState.GuardBreak);
    }

    public override void EndRound()
    {
        base.EndRound();
        // Iterates over a copy of the keys so the dictionary can change during the loop without
        // breaking enumeration.
        foreach (int key in new List<int>(_currentBuff.Keys))
        {
            List<BaseBuff> buffList = _currentBuff[key];
            // Walks backwards so removing index i leaves unvisited indices in place. A duration of
            // -1 is skipped as lasting; a buff at 1 drops to 0 and is ended and removed in the
            // same round.
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                if (buffList[i].timeType != BuffTime.Round || buffList[i].duration == -1)
                    continue;
                if (buffList[i].duration > 0)
                {
                    buffList[i].duration--;
                    buffList[i].OnDurationUpdate();
                }
                if (buffList[i].duration <= 0)
                {
                    EndBuff(key, i);
                    RemoveBuff(key, i);
                }
            }
        }
    }

    public override void NextWave()
    {
        base.NextWave();
        foreach (List<BaseBuff> buffList in _currentBuff.Values)
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                buffList[i].OnExit();
            }
        }
        _currentBuff.Clear();
    }

    private float _Product(int pos, params BuffState[] states)
    {
        // Returns 1 when the position has no buffs or none match the given states.
        float factor = 1f;
        if (_currentBuff.ContainsKey(pos))
        {
            foreach (BaseBuff buff in _currentBuff[pos])
            {
                if (System.Array.IndexOf(states, buff.state) >= 0)
                {
                    factor *= buff.magnitude;
                }
            }
        }
        return factor;
    }
}
