// Seconds. The tuned values are not in the source.
public static class AnimationTime
{
	/// <summary>
	/// AmplificationUI uses the MoveIn/MoveOut pair to slide its panel, and delays its Destroy by
	/// MenuTransitionMoveOut.
	/// </summary>
	public const float MenuTransitionFadeIn = 0.3f;
	public const float MenuTransitionFadeOut = 0.2f;
	public const float MenuTransitionMoveIn = 0.3f;
	public const float MenuTransitionMoveOut = 0.2f;
	public const float LoadingDialogFadeInTime = 0.3f;

	/// <summary>
	/// Timings for the player's attack phase.
	/// </summary>
	public const float ChargeTime = 0.3f;
	public const float ChargeHoldTime = 0.2f;
	public const float ChargeEndTime = 0.2f;
	public const float PlayerAttackStartTime = 0.2f;
	public const float PlayerAttackTimeOffset = 0.15f;
	public const float FollowUpAttackStartDelay = 0.3f;
	public const float EndPlayerAttackDuration = 0.3f;
	public const float EndPlayerAttackDurationHaveAttack = 0.8f;
	public const float ActiveSkillEffectDelay = 0.5f;
	public const float HpBarFadeInDelay = 0.5f;
	public const float BuffDelay = 0.3f;

	/// <summary>
	/// Timings for enemy attacks, counters, deaths, spawns and waves.
	/// </summary>
	public const float EnemyAttackStartTime = 0.3f;
	public const float EnemyMultiHitInterval = 0.15f;
	public const float EndEnemyAttackDurationHaveAttack = 0.5f;
	public const float CounterAttackStartDelay = 0.3f;
	public const float CounterAttackDelay = 0.5f;
	public const float EnemySkillDuration = 1.5f;
	public const float EnemySkillSubtitleDuration = 1.5f;
	public const float EnemyDeadDelay = 0.8f;
	public const float BossDeadDelay = 1.5f;
	public const float EnemyFadeOutDuration = 0.5f;
	public const float EnemiesFadeInInerval = 0.3f;
	public const float AllEnemyFadeInDuration = 0.5f;
	public const float EnemyPreloadTime = 0.1f;
	public const float SpawnEnemyDuration = 1f;
	public const float SpawnEnemyEffectDuration = 1f;
	public const float EndWaveDuation = 0.5f;
	public const float NextWaveDelay = 1f;
	public const float ShowDropDelay = 0.5f;
	public const float ShowDropUiDelay = 1f;

	/// <summary>
	/// Timings for tower and block effects and for the fever fade.
	/// </summary>
	public const float TowerFadingTime = 0.3f;
	public const float TowerMaskFadingTime = 0.2f;
	public const float TowerBlockFadingTime = 0.3f;
	public const float TowerBlockBlinkTime = 0.3f;
	public const float TowerBlockTransformTime = 0.2f;
	public const float TowerBlockChangeBlockTransformTime = 0.2f;
	public const float TowerBlockMarkedShineTime = 1f;
	public const float TowerDragStartRingFadeInDuration = 0.2f;
	public const float TowerDragStartRingFadeOutDuration = 0.2f;
	public const float TowerGroundChargeComboChainDuration = 0.5f;
	public const float FeverToBWFadeInDuration = 0.5f;
	public const float FeverToBWFadeOutDuration = 0.5f;
}
