/*
 * Raises the appearance chance of one randomly chosen block type while an eliminate skill is
 * active, and lowers it again when that skill ends.
 */
using System;
using System.Collections.Generic;
using FSTower;

public class ES_DropRateDuringELS : BaseEnemySkill
{
    private List<BlockType> _blockType = new List<BlockType>();
    private int _chance;
    private BlockType _genBrick;
    public ES_DropRateDuringELS(List<BlockType> blockType, int chance)
    {
        for (int i = 0; i < blockType.Count; i++)
        {
            // Good and Bad expand to every type in the matching define list. Repeats are kept, so
            // a type listed twice is picked more often.
            if (blockType[i] == BlockType.Good)
            {
                for (int j = 0; j < FSTowerSettings.GOOD_BLOCK_DEFINE.Length; j++)
                {
                    _blockType.Add(FSTowerSettings.GOOD_BLOCK_DEFINE[j]);
                }
            }
            else if (blockType[i] == BlockType.Bad)
            {
                for (int j = 0; j < FSTowerSettings.BAD_BLOCK_DEFINE.Length; j++)
                {
                    _blockType.Add(FSTowerSettings.BAD_BLOCK_DEFINE[j]);
                }
            }
            else
            {
                _blockType.Add(blockType[i]);
            }
        }

        _chance = chance;
    }

    public override void OnActivateEliminateSkill()
    {
        _genBrick = _blockType[Rand.Range(0, _blockType.Count, Rand.SKILL)];
        _IncBlocksAppearChance(_genBrick, _chance);
    }

    public override void OnDeactivateEliminateSkill()
    {
        // Reverses the activation using the type stored at that point; it must follow
        // OnActivateEliminateSkill, or _genBrick holds an earlier or default type.
        _DecBlocksAppearChance(_genBrick, _chance);
    }
}
