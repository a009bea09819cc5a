/*
 * Leader skill that, on enter, calls GameUtils.ShareBrick for the block with each listed attribute
 * and the factor. On exit it calls UnShareBrick with the same arguments.
 */
using AntiCheatTools.ProtectedTypes;

using System.Collections.Generic;

public class LS_ShareBrick : BaseLeaderSkill
{
    BlockType _block;
    List<AttributeType> _elements;
    floatProtected _factor;

    public LS_ShareBrick(BlockType block, List<AttributeType> elements, float factor)
    {
        _block = block;
        _elements = elements;
        _factor = factor;
    }

    public override void OnEnter()
    {
        for (int i = 0; i < _elements.Count; i++)
        {
            GameUtils.ShareBrick(_block, _elements[i], _factor);
        }
    }

    public override void OnExit()
    {
        // The list and factor must be unchanged since OnEnter, so that each share is paired with
        // its undo.
        for (int i = 0; i < _elements.Count; i++)
        {
            GameUtils.UnShareBrick(_block, _elements[i], _factor);
        }
    }
}
