/*
 * Spends a round storing the combo chain. Casting puts NoAttack for one on teammate slots 0 to 5.
 * At the next end of player attack, the current MaxComboChainCount is copied into
 * GlobalStatus.PreviousMaxComboChainCount, and at the one after that it is cleared to 0. The two
 * flags that track this progress are saved and restored with the skill.
 */
using System.Collections.Generic;
using UnityEngine;

public class AS_StoreComboChain : BaseActiveSkill
{
    private bool _isStoreRound;
    private bool _isAttackRound;

    public AS_StoreComboChain()
    {
    }

    protected override void OnSuccess()
    {
        _isStoreRound = true;
        for (int i = 0; i < 6; i++)
        {
            TeammateData target = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
            if (target != null)
            {
                target.AddState(CharState.NoAttack, 1);
                
            }
        }
        base.OnSuccess();
    }

    public override void OnEndPlayerAttack()
    {
        // This is checked before the store branch so that the value written in this same call is
        // not cleared at once.
        if (_isAttackRound)
        {
            GlobalStatus.PreviousMaxComboChainCount = 0;
            _isAttackRound = false;
        }

        if (_isStoreRound)
        {
            GlobalStatus.PreviousMaxComboChainCount = AddressProtectedManager.GetInstance().GetData().MaxComboChainCount;
            _isAttackRound = true;
            _isStoreRound = false;
        }
    }

    public override void SaveParameter(string key)
    {
        base.SaveParameter(key);
        List<object> storeAttackRound = new List<object>
        {
            _isStoreRound,
            _isAttackRound,
        };
        
        Restore.GetInstance().AddData("Parse5", key + "kg#", ObjectSerializer.SerializeObject(storeAttackRound), false);
    }
    public override void LoadParameter(string key)
    {
        base.LoadParameter(key);
        List<object> loadStoreAttackRound = ObjectSerializer.DeserializeObject<List<object>>(Restore.GetInstance().LoadData<string>("Parse5", key + "kg#", null));
        // The flags are read back by position, so the order must match the list built in
        // SaveParameter.
        _isStoreRound = (bool)loadStoreAttackRound[0];
        _isAttackRound = (bool)loadStoreAttackRound[1];
    }
}
