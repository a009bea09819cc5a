/// <summary>
/// Keeps a per-enemy "already initialised" flag in the "Parse5" store, keyed by the owner's
/// position index. OnEnter loads the flag, OnUpdateEnemyData sets it to true and saves it, and
/// OnExit sets it to false and saves it. A subclass can check the flag so that it changes the
/// owner's stats only once. The other hooks do nothing by default.
/// </summary>
public class BaseEnemySkill : BaseSkill {
    const string key = "ISINIT#";
    public BattleEnemy owner;
    public EnemySkillManager manager;

    public int enemySkillIcon;
    protected bool isEnemySkillInit;

    public override void OnEnter() {
        // The key is the constant plus "kg#" plus the index, so position 2 gives "ISINIT#kg#2".
        isEnemySkillInit = Restore.GetInstance().LoadData<bool>(
            "Parse5",
            key + "kg#" + owner.PositionIndex.ToString());
        base.OnEnter();
    }

    public virtual BattleEnemy OnUpdateEnemyData() {
        isEnemySkillInit = true;
        Restore.GetInstance().AddData(
            "Parse5",
            key + "kg#" + owner.PositionIndex.ToString(),
            true);
        // Saving at once means a later OnEnter reads true.
        Restore.GetInstance().SaveData(
            "Parse5");
        return owner;
    }

    public override void OnExit() {
        // Clearing the flag means the next enter starts uninitialised.
        isEnemySkillInit = false;
        Restore.GetInstance().AddData(
            "Parse5",
            key + "kg#" + owner.PositionIndex.ToString(),
            false);
        Restore.GetInstance().SaveData(
            "Parse5");
        base.OnExit();
    }

    public virtual int OnEnemyDefense(int teammateIdx, AttributeType attackAttribute, AttackAmount attackAmount, int damage, SpecialAttackType specialAttackType, AttackType attackType) {
        // By default, damage passes through unchanged.
        return damage;
    }

    public virtual void OnEnemyHit() {
    }

    public virtual void OnPlayerExtraHeal(int amount) {
    }

    public virtual void OnActivateEliminateSkill() {
    }

    public virtual void OnDeactivateEliminateSkill() {
    }

    public virtual void SaveParameter(string key) {
    }

    public virtual void LoadParameter(string key) {
    }
}
