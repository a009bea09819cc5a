/*
 * Before each enemy attack, sets bonus damage from how many blocks of the listed types are on the
 * board.
 */
using System.Collections.Generic;

public class ES_AttackBoostByBrickAmount : BaseEnemySkill {
    List<BlockType> _blockType;
    float _magnitude;

    public ES_AttackBoostByBrickAmount(List<BlockType> blockType, float magnitude) {
        _blockType = blockType;
        _magnitude = magnitude;
    }

    public override void OnStartEnemyAttack() {
        int count = 0;
        // A type listed twice is counted twice.
        for(int i = 0; i < _blockType.Count; ++i) {
            count += BaseSingleton<FSTower.FSTowerController>.GetInstance().blockOpHelper.GetNumberOfBlockType(_blockType[i]);
        }
        // With 4 blocks, a magnitude of 0.1 and Atk 50, the bonus is 20.
        owner.BonusDamage = GameMaths.RoundUp(count * _magnitude * owner.Atk);
    }
}
