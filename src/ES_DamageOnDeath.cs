/// <summary>
/// Enemy skill with an empty constructor and no overrides, so all of its behaviour comes from
/// BaseEnemySkill.
/// </summary>
public class ES_DamageOnDeath : BaseEnemySkill
{
    public ES_DamageOnDeath() { }

}
