/// <summary>
/// Raises block type parameter[0]'s appear chance by magnitude on entry and lowers it equally on
/// exit.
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
