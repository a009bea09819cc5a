/*
 * Subscribes to the tower's merge-finish event on construction and unsubscribes in OnExit. After a
 * merge outside Fever, when the chain count is a positive multiple of magnitude, it queues an
 * insert drop of block type parameter[0], up to maxDropAmount times. With magnitude 3, drops come
 * at chains 3, 6 and 9.
 */
using FSTower;

public class Buff_ComboChainInsert : BaseBuff
{
    public int maxDropAmount = 99;
    private int _dropCount;

    public Buff_ComboChainInsert()
    {
        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        int chain = FSTowerController.GetInstance().stat.chainCount;
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            chain > 0 && chain % (int)magnitude == 0 && _dropCount < maxDropAmount)
        {
            FSTowerController.GetInstance().blockDropHandler.AddInsertDrop((BlockType)(int)parameter[0], 0);
            _dropCount++;
        }
    }
}
