/// <summary>
/// Kinds derived by EnemyData.Type from a negative, zero or positive SubEnemyIndex.
/// </summary>
public enum EnemyType
{
	Normal, Parent, Child,
}
