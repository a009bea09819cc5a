// Stored in Restore data as a number.
public enum BuffState
{
	/// <summary>
	/// Members take values from 0 in declared order, so inserting, removing or reordering one
	/// renumbers every later member and changes how previously stored numbers read back.
	/// </summary>
	Acceleration, AttackEnhance, AttackReduce, AutoHeal, AutoHealByBrickAmount, BonusDragTime,
	BonusMergeTime, ComboChainDurationIncrease, ComboChainInsert, ComboIncrease, ComboInsert,
	DeathCountDown, DefenseUp, Delay, DoubleBrick, DoubleUpgrade, DropAcceleration, DropIncrease,
	FeverBuffParameterEnhance, FloorBuffAttackEnhance, FloorBuffAttackReduce, FloorBuffHpEnhance,
	FloorBuffHpReduce, FloorBuffRecoverEnhance, FloorBuffRecoverReduce, ForcedUpgrade, GuardBreak,
	HpEnhance, IncreaseRequire, MarkEnhance, MergeAcceleration, MultitudeAttack, ParameterEnhance,
	RecoveryEnhance, RecoveryReduce, SelfResurrection, ShareBrick,
}
