/// <summary>
/// Holds an enemy skill's id, icon, type and category, plus a jagged array of floatProtected
/// parameters that the param property exposes unchanged.
/// </summary>
public class EnemySkillData
{
    public int id;
    public int iconId;
    public int typeId;
    public int category;
    private AntiCheatTools.ProtectedTypes.floatProtected[][] _param;

    public AntiCheatTools.ProtectedTypes.floatProtected[][] param
    {
        get
        {
            return _param;
        }
        set
        {
            _param = value;
        }
    }
}
