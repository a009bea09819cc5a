/*
 * Sets the merge enhancer's merge level to 2 after the base skill has handled it. This applies
 * when the merged block is in the target list, or to any block when that list is null or empty.
 */
using System.Collections.Generic;
using FSTower;

public class ELS_DoubleUpgrade : BaseEliminateSkill
{
    private List<BlockType> _targetBrick;

    public ELS_DoubleUpgrade(List<BlockType> targetBrick = null)
    {
        _targetBrick = targetBrick;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 2;
    }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        mergeEnhancer = base.SkillTrigger(mergeEnhancer);
        if (_targetBrick == null || _targetBrick.Count == 0 || _targetBrick.Contains(mergeEnhancer.MergeBlock))
        {
            mergeEnhancer.MergeLevel = 2;
        }

        return mergeEnhancer;
    }
}
