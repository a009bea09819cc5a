using System.Collections.Generic;

/// <summary>
/// 敵人身上的Buff，以 waveEnemyDic 的索引（敵人位置）區分。
/// </summary>
public class EnemyBuffManager : BaseBuffManager<EnemyBuffManager>
{
    public EnemyBuffManager() : base() { }

    /// <summary>
    /// 主動技能對所有存活敵人加上Buff，參數為施放技能的Id。
    /// </summary>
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

    /// <summary>
    /// 攻擊力倍率
    /// </summary>
    public float GetAttackBuffFactor(int pos)
    {
        return _Product(pos, BuffState.AttackEnhance, BuffState.AttackReduce);
    }

    /// <summary>
    /// 防禦力倍率（破防）
    /// </summary>
    public float GetGuardBuffFactor(int pos)
    {
        return _Product(pos, BuffState.GuardBreak);
    }

    /// <summary>
    /// 回合結束：以回合計算的Buff減少持續時間，歸零時結束並移除。
    /// </summary>
    public override void EndRound()
    {
        base.EndRound();
        foreach (int key in new List<int>(_currentBuff.Keys))
        {
            List<BaseBuff> buffList = _currentBuff[key];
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

    /// <summary>
    /// 換波時位置由新的敵人使用，舊敵人的Buff全部移除。
    /// </summary>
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
