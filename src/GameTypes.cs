/// <summary>
/// Declares an enum with no members; only its zero default exists.
/// </summary>
public enum GameTypes
{
}
