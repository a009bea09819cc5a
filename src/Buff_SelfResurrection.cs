/// <summary>
/// 生命值不低於最大值的 magnitude 比例時，受到致命傷害會以 1 點生命存活（每場一次）。
/// </summary>
public class Buff_SelfResurrection : BaseBuff
{
    public Buff_SelfResurrection()
    { }

    public override int SelfResurrection(int damage, BattleEnemy enemy)
    {
        TeamController team = TeamController.GetInstance();
        if (!team.isResurrectionOccur && team.Hp - damage <= 0 && team.Hp >= team.TeamMaxHp * magnitude)
        {
            damage = team.Hp - 1;
            team.isResurrectionOccur = true;
        }
        return damage;
    }
}
