/// <summary>
/// Leader skill with no overrides, so every hook keeps the base skill's behaviour.
/// </summary>
public class LS_NoSkill : BaseLeaderSkill
{

}
