/// <summary>
/// Enemy animation names; idle is zero, so unset fields read idle.
/// </summary>
public enum EnemyAnimation
{
	idle, idle_A, idle_B, attack,
}
