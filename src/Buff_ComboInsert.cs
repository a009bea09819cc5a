/*
 * Counts every finished merge, without filtering, and each time the count reaches magnitude it
 * queues an insert drop of the block type in parameter[0]. The count is saved and loaded through
 * SaveParameter and LoadParameter under "km#".
 */
using UnityEngine;
using FSTower;

public class Buff_ComboInsert : BaseBuff
{
    public int comboCount;
    public Buff_ComboInsert()
    {
        comboCount = 0;
        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        comboCount++;
        if (comboCount >= (int)magnitude)
        {
            FSTowerController.GetInstance().blockDropHandler.AddInsertDrop(
                (BlockType)(int)parameter[0], 0);
            // Subtracting instead of resetting carries over any excess: with magnitude 3, the
            // third merge inserts and the count returns to 0. A magnitude below 1 truncates to 0
            // or less, so every merge then inserts.
            comboCount -= (int)magnitude;
        }
    }

    public override void SaveParameter(string key, int idx)
    {
        Restore restore = Restore.GetInstance();
        restore.AddData("Parse5", key + "km#[" + idx + "]", comboCount);
    }

    public override void LoadParameter(string key, int idx)
    {
        Restore restore = Restore.GetInstance();
        comboCount = restore.LoadData<int>("Parse5", key + "km#[" + idx + "]");
    }
}
