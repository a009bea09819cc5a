/*
 * When the skill runs on the tower, converts blocks of one source type into a target type. If any
 * block of a type in _fromType is present, it shows the subtitle. Halfway through the subtitle it
 * picks a listed source type that still has blocks, picks a random target from _toType, and
 * converts. turns starts at 0 with isFirstStrike and at MAX_TURNS otherwise, which the range check
 * rejects.
 */
using System.Collections.Generic;

public class ES_BrickChangeByType : BaseEnemySkill
{
    private bool _isFirstStrike;

    private List<BlockType> _fromType;
    private List<BlockType> _toType;
    public ES_BrickChangeByType(List<BlockType> fromType, List<BlockType> toType, bool isFirstStrike = false)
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

        _fromType = fromType;
        _toType = toType;
    }

    public override UnityEngine.WaitForSeconds OnEnemySkillTower()
    {
        var effected = false;
        if (turns >= 0 && turns < MAX_TURNS)
        {
            int brickCount = _GetNumberOfBlockType(_fromType);

            if (brickCount > 0)
            {
                BlockType fromType;
                BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
                GameTools.DoAction(() =>
                {
                    // Redraws until the chosen source type has blocks at the moment the delayed
                    // action runs.
                    do
                    {
                        fromType = _fromType[Rand.Range(0, _fromType.Count, Rand.SKILL)];
                    }
                    while (_GetNumberOfBlockType(fromType) == 0);
                    List<BlockType> fromTypes = new List<BlockType>();
                    fromTypes.Add(fromType);
                    // Only one source type is passed, even when several listed types are present.
                    _ConvertBlocks(fromTypes, _toType[Rand.Range(0, _toType.Count, Rand.SKILL)]);
                }, AnimationTime.EnemySkillSubtitleDuration / 2);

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
