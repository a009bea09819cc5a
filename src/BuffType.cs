// Stored in Restore data as a number.
public enum BuffType
{
	/// <summary>
	/// Values run from 0 in declared order and do not line up with BuffState: BonusDragTime is 4
	/// here but 5 there, so the two must not be cast into each other.
	/// </summary>
	Acceleration, AttackEnhance, AttackReduce, AutoHeal, BonusDragTime, BonusMergeTime, BrickBuff,
	ComboChainDurationIncrease, ComboChainInsert, ComboIncrease, ComboInsert, DeathCountDown,
	DefenseUp, Delay, FallBrickWeight, FeverBuffParameterEnhance, ForcedUpgrade, GuardBreak, HpEnhance,
	MarkEnhance, MultitudeAttack, RecoveryEnhance, RecoveryReduce, SelfAttackEnhance, SelfHpEnhance,
	SelfRecEnhance, SelfParameterEnhance, SelfFixedAttackEnhance, SelfFixedHpEnhance,
	SelfFixedRecEnhance, SelfFixedParameterEnhance, SelfResurrection, ShareBrick,
}
