/*
 * Overrides nothing, so casting always succeeds and only fires onComplete when it is set.
 */
using FSTower;

public class AS_NoSkill : BaseActiveSkill
{
    public AS_NoSkill()
    {
    }
}
