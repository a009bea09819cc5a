/// <summary>
/// Holds one float constant, SCENE1015_BOSS_DELAY, set to 2.4.
/// </summary>
public class StageSceneConstant
{
    public const float SCENE1015_BOSS_DELAY = 2.4f;
}
