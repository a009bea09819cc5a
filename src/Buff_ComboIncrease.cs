/*
 * Subscribed at construction, the handler acts only on merge events that name this exact buff,
 * outside Fever, with a chance of parameter[0] (a boxed float). The loop adds one combo per step,
 * so a magnitude of 2.5 runs for i = 0, 1, 2 and adds 3.
 */
using System;

public class Buff_ComboIncrease : BaseBuff
{
    public Buff_ComboIncrease()
    {
        FSTower.FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTower.FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, FSTower.MergeFinishEventArgs e)
    {
        // 狂熱時間不生效
        if (e.buffUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            Rand.Range(0f, 1f, Rand.SKILL) < (float)parameter[0])
        {
            for (int i = 0; i < magnitude; i++)
                FSTower.FSTowerController.GetInstance().AddCombo(1);
        }
    }
}
