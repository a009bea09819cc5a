/// <summary>
/// On entry calls GameUtils.ShareBrick with magnitude for every pairing of a BlockType entry with
/// an AttributeType entry in parameter, and on exit reverses each pairing with UnShareBrick.
/// Entries of other types are skipped, so two block types and one attribute make two calls.
/// </summary>
public class Buff_ShareBrick : BaseBuff
{
    public Buff_ShareBrick()
    { }

    public override void OnEnter()
    {
        for (int i = 0; i < parameter.Count; i++)
        {
            for (int j = 0; j < parameter.Count; j++)
            {
                if (parameter[i] is BlockType && parameter[j] is AttributeType)
                {
                    GameUtils.ShareBrick((BlockType)parameter[i], (AttributeType)parameter[j], magnitude);
                }
            }
        }
    }

    public override void OnExit()
    {
        for (int i = 0; i < parameter.Count; i++)
        {
            for (int j = 0; j < parameter.Count; j++)
            {
                if (parameter[i] is BlockType && parameter[j] is AttributeType)
                {
                    GameUtils.UnShareBrick((BlockType)parameter[i], (AttributeType)parameter[j], magnitude);
                }
            }
        }
    }
}
