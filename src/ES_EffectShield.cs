public class ES_EffectShield : BaseEnemySkill
{
    //ES_EffectShield does nothing but sets the flag to true
    public ES_EffectShield() { }

    /// <summary>
    /// base.OnEnter is not called, so only the owner flag changes here.
    /// </summary>
    public override void OnEnter()
    {
        owner.isContainEffectShield = true;
    }
}
