using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

/// <summary>
/// Fever 技能資料。
/// </summary>
public class FeverSkillData
{
    /// <summary>
    /// ID。
    /// </summary>
    public int id;

    /// <summary>
    /// 類型 ID。
    /// </summary>
    public int typeId;

    /// <summary>
    /// 圖示 ID。
    /// </summary>
    public int iconId;

    /// <summary>
    /// 分類。
    /// </summary>
    public int category;

    /// <summary>
    /// Values are held as floatProtected in a jagged array.
    /// </summary>
    private ProtectedTypes.floatProtected[][] _param;

    /// <summary>
    /// 參數值。
    /// </summary>
    /// <value>參數值。</value>
    public ProtectedTypes.floatProtected[][] param
    {
        set
        {
            _param = value;
        }
        get
        {
            // The getter returns the stored array itself, so element changes affect this instance.
            return _param;
        }
    }
}
