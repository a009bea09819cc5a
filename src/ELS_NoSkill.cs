/// <summary>
/// A skill with only the base behavior and no effect of its own.
/// </summary>
public class ELS_NoSkill : BaseEliminateSkill
{
    public ELS_NoSkill()
    {
    }
}
