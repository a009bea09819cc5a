/*
 * Holds statistics for a battle wave, a monster's damage figures, a whole battle and the current
 * team, and turns each into a '|'-separated string. Numeric fields sit in intProtected or
 * floatProtected wrappers, and each public property converts to and from plain int or float, so
 * callers never handle the wrappers directly. Each field starts at a sentinel: -99999 for counts,
 * sums and maxima, and 999999 for minima. A value that was never written therefore stays distinct
 * from a real zero. Any reader that splits the output on '|' depends on the fixed field order in
 * each ToString.
 */
using UnityEngine;
using AntiCheatTools.ProtectedTypes;

/// <summary>
/// Per-wave record. Every property is a plain pass-through to its wrapper field, with no checks or
/// clamping, so callers must enforce any ranges themselves.
/// </summary>
public class BattleWaveStat
{
    /// <summary>
    /// The float fields use the same -99999 sentinel as the int ones, written as -99999f.
    /// </summary>
    private floatProtected _timeUsed = -99999f;
    public float TimeUsed
    {
        get { return _timeUsed; }
        set { _timeUsed = value; }
    }

    private intProtected _turnUsed = -99999;
    public int TurnUsed
    {
        get { return _turnUsed; }
        set { _turnUsed = value; }
    }
    private intProtected _feverModeEntered = -99999;
    public int FeverModeEntered
    {
        get { return _feverModeEntered; }
        set { _feverModeEntered = value; }
    }
    private intProtected _activeSkillUsed = -99999;
    public int ActiveSkillUsed
    {
        get { return _activeSkillUsed; }
        set { _activeSkillUsed = value; }
    }
    private intProtected _leaderEliminateSkillUsed = -99999;
    public int LeaderEliminateSkillUsed
    {
        get { return _leaderEliminateSkillUsed; }
        set { _leaderEliminateSkillUsed = value; }
    }
    private intProtected _partnerEliminateSkillUsed = -99999;
    public int PartnerEliminateSkillUsed
    {
        get { return _partnerEliminateSkillUsed; }
        set { _partnerEliminateSkillUsed = value; }
    }
    private intProtected _towerCollapseTimes = -99999;
    public int TowerCollapseTimes
    {
        get { return _towerCollapseTimes; }
        set { _towerCollapseTimes = value; }
    }
    private intProtected _gameOverTimes = -99999;
    public int GameOverTimes
    {
        get { return _gameOverTimes; }
        set { _gameOverTimes = value; }
    }
    private intProtected _retryTimes = -99999;
    public int RetryTimes
    {
        get { return _retryTimes; }
        set { _retryTimes = value; }
    }
    /// <summary>
    /// Minimum-type fields start at the high sentinel 999999 instead of -99999. A reader seeing
    /// 999999 here knows no value was recorded.
    /// </summary>
    private intProtected _minPlayerHp = 999999;
    public int MinPlayerHp
    {
        get { return _minPlayerHp; }
        set { _minPlayerHp = value; }
    }
    private intProtected _enemyAttackCount = -99999;
    public int EnemyAttackCount
    {
        get { return _enemyAttackCount; }
        set { _enemyAttackCount = value; }
    }
    private intProtected _minPlayerDamageTaken = 999999;
    public int MinPlayerDamageTaken
    {
        get { return _minPlayerDamageTaken; }
        set { _minPlayerDamageTaken = value; }
    }
    private intProtected _maxPlayerDamageTaken = -99999;
    public int MaxPlayerDamageTaken
    {
        get { return _maxPlayerDamageTaken; }
        set { _maxPlayerDamageTaken = value; }
    }
    private intProtected _totalPlayerDamageTaken = -99999;
    public int TotalPlayerDamageTaken
    {
        get { return _totalPlayerDamageTaken; }
        set { _totalPlayerDamageTaken = value; }
    }
    private intProtected _minPlayerRecovery = 999999;
    public int MinPlayerRecovery
    {
        get { return _minPlayerRecovery; }
        set { _minPlayerRecovery = value; }
    }
    private intProtected _maxPlayerRecovery = -99999;
    public int MaxPlayerRecovery
    {
        get { return _maxPlayerRecovery; }
        set { _maxPlayerRecovery = value; }
    }
    private intProtected _totalPlayerRecovery = -99999;
    public int TotalPlayerRecovery
    {
        get { return _totalPlayerRecovery; }
        set { _totalPlayerRecovery = value; }
    }
    private intProtected _enemyHpSum = -99999;
    public int EnemyHpSum
    {
        get { return _enemyHpSum; }
        set { _enemyHpSum = value; }
    }
    private intProtected _enemyAtkSum = -99999;
    public int EnemyAtkSum
    {
        get { return _enemyAtkSum; }
        set { _enemyAtkSum = value; }
    }
    private intProtected _enemyDefSum = -99999;
    public int EnemyDefSum
    {
        get { return _enemyDefSum; }
        set { _enemyDefSum = value; }
    }
    private intProtected _enemyCdSum = -99999;
    public int EnemyCdSum
    {
        get { return _enemyCdSum; }
        set { _enemyCdSum = value; }
    }
    private intProtected _enemyInitCdSum = -99999;
    public int EnemyInitCdSum
    {
        get { return _enemyInitCdSum; }
        set { _enemyInitCdSum = value; }
    }
    
    /// <summary>
    /// Stored as an int count even though TimeUsed and TotalPlayTime are floats.
    /// </summary>
    private intProtected _maxControlTimeReached = -99999;
    public int MaxControlTimeReached
    {
        get { return _maxControlTimeReached; }
        set { _maxControlTimeReached = value; }
    }

    private intProtected _feverModeKillBoss = -99999;
    public int FeverModeKillBoss
    {
        get { return _feverModeKillBoss; }
        set { _feverModeKillBoss = value; }
    }
    
    private floatProtected _totalPlayTime = -99999f;
    public float TotalPlayTime
    {
        get { return _totalPlayTime; }
        set { _totalPlayTime = value; }
    }

    /// <summary>
    /// Emits all 25 fields in declaration order, joined by '|' with no trailing separator. An
    /// untouched record comes out as -99999|-99999|…, with 999999 in the three minimum slots.
    /// </summary>
    public override string ToString()
    {
        // Starting from string.Empty makes the whole chain a string concatenation from the first
        // operand, so each wrapper is appended as text through its own ToString rather than
        // combined numerically. Float fields are formatted with the current culture.
        string stat =
            string.Empty +
            _timeUsed + "|" +
            _turnUsed + "|" +
            _feverModeEntered + "|" +
            _activeSkillUsed + "|" +
            _leaderEliminateSkillUsed + "|" +
            _partnerEliminateSkillUsed + "|" +
            _towerCollapseTimes + "|" +
            _gameOverTimes + "|" +
            _retryTimes + "|" +
            _minPlayerHp + "|" +
            _enemyAttackCount + "|" +
            _minPlayerDamageTaken + "|" +
            _maxPlayerDamageTaken + "|" +
            _totalPlayerDamageTaken + "|" +
            _minPlayerRecovery + "|" +
            _maxPlayerRecovery + "|" +
            _totalPlayerRecovery + "|" +
            _enemyHpSum + "|" +
            _enemyAtkSum + "|" +
            _enemyDefSum + "|" +
            _enemyCdSum + "|" +
            _enemyInitCdSum + "|" +
            _maxControlTimeReached + "|" +
            _feverModeKillBoss + "|" +
            _totalPlayTime;

        return stat;
    }
}
/// <summary>
/// Damage-related figures for one team member, identified by TeamIndex, alongside that member's
/// attack value and several float factors.
/// </summary>
public class MonsterDamageRecord
{
    private intProtected _teamIndex = -99999;
    public int TeamIndex
    {
        get { return _teamIndex; }
        set { _teamIndex = value; }
    }
    private intProtected _charAtk = -99999;
    public int CharAtk
    {
        get { return _charAtk; }
        set { _charAtk = value; }
    }

    /// <summary>
    /// A, B and C are stored and serialized as given; nothing in this record derives one from
    /// another.
    /// </summary>
    private floatProtected _a = -99999f;
    public float A
    {
        get { return _a; }
        set { _a = value; }
    }

    private floatProtected _b = -99999f;
    public float B
    {
        get { return _b; }
        set { _b = value; }
    }

    private floatProtected _c = -99999f;
    public float C
    {
        get { return _c; }
        set { _c = value; }
    }

    private floatProtected _atkRatio = -99999f;
    public float AtkRatio
    {
        get { return _atkRatio; }
        set { _atkRatio = value; }
    }

    private floatProtected _finalAtkRatio = -99999f;
    public float FinalAtkRatio
    {
        get { return _finalAtkRatio; }
        set { _finalAtkRatio = value; }
    }

    public override string ToString()
    {
        // Seven fields in a fixed order: team index, attack, A, B, C, the ratio and the final
        // ratio.
        return string.Empty + _teamIndex + "|" + _charAtk + "|" + _a + "|" + _b + "|" + _c + "|" + _atkRatio + "|" + _finalAtkRatio;
    }
}

/// <summary>
/// Battle-wide totals, with the same -99999 sentinels and pass-through properties as the wave
/// record.
/// </summary>
public class BattleStat
{
    private intProtected _coinAcquired = -99999;
    public int CoinAcquired
    {
        get { return _coinAcquired; }
        set { _coinAcquired = value; }
    }
    private intProtected _itemAcquired = -99999;
    public int ItemAcquired
    {
        get { return _itemAcquired; }
        set { _itemAcquired = value; }
    }
    private intProtected _expAcquired = -99999;
    public int ExpAcquired
    {
        get { return _expAcquired; }
        set { _expAcquired = value; }
    }
    private intProtected _totalTurns = -99999;
    public int TotalTurns
    {
        get { return _totalTurns; }
        set { _totalTurns = value; }
    }

    public override string ToString()
    {
        // Four fields in a fixed order: coins, items, experience, turns.
        return string.Empty + _coinAcquired + "|" + _itemAcquired + "|" + _expAcquired + "|" + _totalTurns;
    }

}

/// <summary>
/// Serializes the live team from YPData.curTeamData on each call. The public stat string is neither
/// read nor written by ToString.
/// </summary>
public class TeamStat
{
    public string stat;
    public override string ToString()
    {
        string single;
        string all = string.Empty;

        // Checks slot keys 0 through 5 only, so any entries with other keys are ignored. A missing
        // slot leaves no placeholder: with keys 0, 1 and 3 present, the result has three segments,
        // and a reader cannot tell which slot was empty except through each segment's TeamIndex
        // field.
        for (int i = 0; i < 6; i++)
        {
            if (YPData.curTeamData.ContainsKey(i))
            {
                // Eleven base fields per member. The last of these, NumOfActiveSkill, tells a
                // reader how many skill pairs follow.
                single =
                    YPData.curTeamData[i].TeamIndex + "|" +
                    YPData.curTeamData[i].Card.monsterId + "|" +
                    YPData.curTeamData[i].Card.cardId + "|" +
                    YPData.curTeamData[i].Card.level + "|" +
                    YPData.curTeamData[i].Hp + "|" +
                    YPData.curTeamData[i].Atk + "|" +
                    YPData.curTeamData[i].OrgRecovery + "|" +
                    YPData.curTeamData[i].LeaderSkillId + "|" +
                    YPData.curTeamData[i].EliminateSkillId + "|" +
                    YPData.curTeamData[i].ActiveSkillLevel + "|" +
                    YPData.curTeamData[i].NumOfActiveSkill;

                // Appends one id and cooldown pair per active skill. For example, NumOfActiveSkill
                // 2 gives 11 + 4 = 15 fields in the segment, and 0 adds nothing.
                for (int j = 0; j < YPData.curTeamData[i].NumOfActiveSkill; j++)
                {
                    string temp = single;
                    single =
                        temp + "|" +
                        YPData.curTeamData[i].ActiveSkillId(j) + "|" +
                        YPData.curTeamData[i].SkillCD(j);
                }

                // Every member segment ends with '#', including the last one, so the result has a
                // trailing '#' and is an empty string when no slot is present.
                all += single + "#";
            }
        }


        return all;
    }

}
