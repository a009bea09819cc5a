/// <summary>
/// Attack target count; AssignAttack relies on larger meaning more targets.
/// </summary>
public enum AttackAmount
{
	None, Single, Multitude,
}
