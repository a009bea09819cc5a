/*
 * Plain holder for two protected float timing values of an eliminate skill.
 */
using AntiCheatTools.ProtectedTypes;

public class EliminateSkillTime
{
    public floatProtected timeToAdd;
    public floatProtected duration;
}
