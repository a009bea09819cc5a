/// <summary>
/// Once per team, turns a lethal hit into one that leaves 1 hp, if hp was at least magnitude times
/// max hp. For example, magnitude 0.5 of 1000 needs 500 hp.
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
