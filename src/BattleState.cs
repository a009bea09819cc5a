/// <summary>
/// Enumerates battle states, valued 0 through 23 in declared order; Buff_ComboChainInsert tests
/// Fever.
/// </summary>
public enum BattleState
{
	None, Null, Idle, PrepareBattle, StartRound, WaitDrag, Dragging, TowerStable, PlayerAttack,
	ActiveSkillAttack, FollowUpAttack, CounterAttack, FeverSkillAttack, Fever, EnemyFirstStrike,
	EnemyAttack, EnemySkill, EnemySkillTower, EndRound, NextWave, ConversationStartWave,
	ConversationEndWave, Restore, Gameover,
}
