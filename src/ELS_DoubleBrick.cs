/*
 * Rewrites the merge enhancer after the base skill has handled it. For target blocks it sets the
 * merge count, multiplier and count limit. A null or empty target list means every block is a
 * target.
 */
using System.Collections.Generic;
using FSTower;

public class ELS_DoubleBrick : BaseEliminateSkill
{
    private AntiCheatTools.ProtectedTypes.intProtected _mergeCount;
    private AntiCheatTools.ProtectedTypes.intProtected _mergeMultiplier;
    private AntiCheatTools.ProtectedTypes.intProtected _mergeCountLimit;
    private List<BlockType> _targetBrick;

    public ELS_DoubleBrick(int mergeCount, int mergeMultiplier, int mergeCountLimit, List<BlockType> targtBrick = null)
    {
        _mergeCount = mergeCount;
        _mergeMultiplier = mergeMultiplier;
        _mergeCountLimit = mergeCountLimit;
        _targetBrick = targtBrick;
        eliminateSkillType = 4;
        eliminateSkillIcon = 3;
        eliminateSkillBonus = 3;
    }

    public override MergeEnhancer SkillTrigger(MergeEnhancer mergeEnhancer)
    {
        mergeEnhancer = base.SkillTrigger(mergeEnhancer);
        if (_targetBrick == null || _targetBrick.Count == 0 || _targetBrick.Contains(mergeEnhancer.MergeBlock))
        {
            // Overrides only when no limit is set yet (0) or this skill's limit is lower. With an
            // existing limit of 5, a limit of 3 replaces it and a limit of 8 does not.
            if (mergeEnhancer.MergeCountLimit == 0 || _mergeCountLimit < mergeEnhancer.MergeCountLimit)
            {
                mergeEnhancer.MergeCount = _mergeCount;
                mergeEnhancer.MergeMultiplier = _mergeMultiplier;
                mergeEnhancer.MergeCountLimit = _mergeCountLimit;
            }
        }

        return mergeEnhancer;
    }
}
