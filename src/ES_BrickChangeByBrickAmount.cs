/*
 * When the skill runs on the tower, converts some tower blocks to one type drawn at random from
 * _toType. The number to convert is the count of blocks whose type is in _countType, capped at
 * _maxAmount. The blocks themselves are drawn from the whole tower, one from each of that many
 * equal slices. With isFirstStrike, turns starts at 0 so the skill can run; otherwise turns starts
 * at MAX_TURNS, which the range check rejects.
 */
using System.Collections.Generic;

public class ES_BrickChangeByBrickAmount : BaseEnemySkill
{
    private bool _isFirstStrike;

    private List<BlockType> _toType;
    private List<BlockType> _countType;
    private int _maxAmount;

    public ES_BrickChangeByBrickAmount(List<BlockType> toType, List<BlockType> countType, int maxAmount, bool isFirstStrike = false)
    {
        _isFirstStrike = isFirstStrike;
        if (isFirstStrike)
        {
            turns = 0;
        }
        else
        {
            turns = MAX_TURNS;
        }

        _toType = toType;
        _countType = countType;
        _maxAmount = maxAmount;
    }

    public override UnityEngine.WaitForSeconds OnEnemySkillTower()
    {
        var effected = false;
        if (turns >= 0 && turns < MAX_TURNS)
        {
            if (owner.IsPerformActionEnemySkill)
            {
                // Only the count of these blocks is used; the list is then refilled with every
                // tower block.
                List<FSTower.FSTowerBlock> bricks = MHExtension.Where<FSTower.FSTowerBlock>(BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks, b => _countType.Contains(b.baseBlock.blockType));
                int amount = 0;
                if (bricks.Count > 0)
                {
                    BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
                    // With 7 matching blocks and _maxAmount 5, five blocks are converted. With no
                    // matches, amount stays 0 and no subtitle shows.
                    amount = UnityEngine.Mathf.Min(bricks.Count, _maxAmount);
                }
                bricks.Clear();
                for (int i = 0; i < BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks.Count; ++i)
                {
                    bricks.Add(BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks[i]);
                }
                GameTools.DoAction(() =>
                {
                    List<FSTower.FSTowerBlock> blocks = new List<FSTower.FSTowerBlock>();
                    int idx;
                    for (int i = 0; i < amount; ++i)
                    {
                        // Picks one index per slice so the converted blocks spread across the
                        // tower. For example, 10 blocks and amount 3 give the ranges 0 to 3, 3 to
                        // 6 and 6 to 10.
                        idx = Rand.Range(i * bricks.Count / amount, (i + 1) * bricks.Count / amount, Rand.SKILL);
                        blocks.Add(bricks[idx]);
                    }

                    _ConvertBlocks(blocks, _toType[Rand.Range(0, _toType.Count, Rand.SKILL)]);
                }, AnimationTime.EnemySkillSubtitleDuration / 2);

                // effected is set whenever the owner acts, even when amount is 0, so the subtitle
                // wait is returned in that case too.
                effected = true;
            }

            if (effected)
            {
                return CoroutineReturnHelper.shortWaitESSD;
            }
            return CoroutineReturnHelper.shortWait0001;
        }
        return CoroutineReturnHelper.shortWait0001;
    }
}
