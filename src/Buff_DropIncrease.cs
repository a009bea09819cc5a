/// <summary>
/// 提高 parameter[0] 方塊的出現機率 magnitude。
/// </summary>
public class Buff_DropIncrease : BaseBuff
{
    public Buff_DropIncrease()
    { }

    public override void OnEnter()
    {
        _IncBlocksAppearChance((BlockType)(int)parameter[0], magnitude);
    }

    public override void OnExit()
    {
        _DecBlocksAppearChance((BlockType)(int)parameter[0], magnitude);
    }
}
