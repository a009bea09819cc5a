/*
 * Stores HP from the player's block assignments of one type and spends it as a heal when the owner
 * acts. _AssignBlock is subscribed in the constructor. It adds _singleHeal for a lone block or
 * _mergeHeal for a merged one, capped at _maxHeal. OnStartEnemyAttack heals that many percent of
 * max HP and empties the store, and Save and Load carry the store across a restore.
 */
using UnityEngine;

public class ES_AttributeAbsorbShield : BaseEnemySkill
{
    private BlockType _type;
    private int _singleHeal;
    private int _mergeHeal;
    private int _maxHeal;
    private int _counter;

    public ES_AttributeAbsorbShield(BlockType type, int singleHeal, int mergeHeal, int maxHeal)
    {
        _type = type;

        _singleHeal = singleHeal;
        _mergeHeal = mergeHeal;
        _maxHeal = maxHeal;

        _counter = 0;

        BaseSingleton<AttackController>.GetInstance().AssignBlockEvent += _AssignBlock;
    }

    public override void OnStartEnemyAttack()
    {
        if (owner.IsPerformActionEnemyAttack)
        {
            // _counter is a percentage of max HP, so 15 with MaxHp 2000 heals 300, and the result
            // never exceeds MaxHp.
            owner.Hp = (int) Mathf.Min(owner.Hp + _counter * owner.MaxHp / 100f, owner.MaxHp);

            BaseSingleton<Battle2DGui>.GetInstance().UpdateEnemyHP(owner.PositionIndex, (float) owner.Hp / owner.MaxHp, true);
        }

        // The store is cleared even when the owner does not act, so stored heal never carries into
        // a later enemy attack.
        _counter = 0;
    }

    private void _AssignBlock(object sender, AssignBlockEventArgs e)
    {
        if (_type == e.mainBlockType)
        {
            if (e.mainBlockCount == 1)
            {
                _counter += _singleHeal;
            }
            else
            {
                _counter += _mergeHeal;
            }
            if (_counter > _maxHeal)
            {
                _counter = _maxHeal;
            }
        }
    }

    public override void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "kg#", _counter, false);
    }

    public override void LoadParameter(string key)
    {
        _counter = Restore.GetInstance().LoadData<int>("Parse5", key + "kg#", null);
    }
}
