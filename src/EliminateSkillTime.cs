using AntiCheatTools.ProtectedTypes;

/// <summary>
/// 消除技能加時：本次加到拖曳時間的秒數與技能持續時間（RoundTimeController.TowerAddDragTime 會修正後回傳）。
/// </summary>
public class EliminateSkillTime
{
    public floatProtected timeToAdd;
    public floatProtected duration;
}
