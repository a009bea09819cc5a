/*
 * Variant of the extra-brick leader skill that converts one random basic block into the extra type
 * instead of inserting a new one.
 */
using System.Collections.Generic;
using System.Linq;
using FSTower;

public class LS_BoostByAttributeWithExtraUpgrade : LS_BoostByAttributeWithExtraBrick
{
    public LS_BoostByAttributeWithExtraUpgrade(List<AttributeType> attribute, float attackFactor, List<BlockType> block, int brickCount, BlockType extraBrick, float chance, int maxAmount)
        : base(attribute, attackFactor, block, brickCount, extraBrick, chance, maxAmount)
    {
    }

    protected override void _AddExtraBrick()
    {
        List<FSTowerBlock> basic = FSTowerController.GetInstance().towerBlocks.Where(b => b.IsBasicBlock() && !b.needDestroy).ToList();
        // With no eligible block nothing changes, yet the base has already counted this toward the
        // maximum.
        if (basic.Count > 0)
        {
            _ConvertBlocks(new List<FSTowerBlock>() { basic[Rand.Range(0, basic.Count, Rand.SKILL)] }, _extraBrick);
        }
    }
}
