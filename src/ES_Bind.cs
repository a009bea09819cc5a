/*
 * When the skill triggers, binds a random number of teammates for a random number of turns.
 * OnEnemySkillStart shows the subtitle, then, halfway through it, builds a candidate list and
 * draws distinct teammates from it. Each drawn teammate gets the Bind state and a particle that
 * travels from the enemy to the teammate's icon. The method returns the subtitle wait when turns
 * is non-negative and a short wait otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class ES_Bind : BaseEnemySkill
{
    private int _lowerLimitTurn, _upperLimitTurn;
    private int _lowerLimitTeammate, _upperLimitTeammate;

    private List<AttributeType> _attribute;
    private List<RacialType> _race;

    public ES_Bind(int lowerLimitTurn, int upperLimitTurn, int lowerLimitTeammate, int upperLimitTeammate, List<AttributeType> attribute, List<RacialType> race)
    {
        _lowerLimitTurn = lowerLimitTurn;
        _upperLimitTurn = upperLimitTurn;
        _lowerLimitTeammate = lowerLimitTeammate;
        _upperLimitTeammate = upperLimitTeammate;
        _attribute = attribute;
        _race = race;

        turns = 0;
    }

    public override WaitForSeconds OnEnemySkillStart()
    {
        if (turns >= 0)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
            GameTools.DoAction(() =>
            {
                int count = Rand.Range(_lowerLimitTeammate, _upperLimitTeammate, Rand.SKILL);
                List<TeammateData> avaliableTeammate = new List<TeammateData>();
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        // A null _attribute admits every filled slot, which leaves the race pass
                        // nothing to add.
                        if (_attribute == null || (_attribute.Contains(teammate.Attribute) && !avaliableTeammate.Contains(teammate)))
                        {
                            avaliableTeammate.Add(teammate);
                        }
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
                    if (teammate != null)
                    {
                        // Race matches are added after attribute matches, and teammates already
                        // listed are skipped, so no teammate appears twice.
                        if ((_race != null && _race.Contains(teammate.Race)) && !avaliableTeammate.Contains(teammate))
                        {
                            avaliableTeammate.Add(teammate);
                        }
                    }
                }
                // Caps the draw at the number of candidates, so a draw of 4 with 2 candidates
                // binds both.
                count = Mathf.Min(count, avaliableTeammate.Count);
                for (int i = 0; i < count; i++)
                {
                    // Each drawn teammate is removed afterwards, so no teammate is bound twice in
                    // one trigger.
                    int teammateIdx = Rand.Range(0, avaliableTeammate.Count, Rand.SKILL);
                    avaliableTeammate[teammateIdx].AddState(CharState.Bind, Rand.Range(_lowerLimitTurn, _upperLimitTurn, Rand.SKILL));

                    // Maps the enemy's 3D position to screen space and then into the 2D GUI
                    // camera, so the particle starts over the enemy. z is flattened onto the GUI
                    // plane.
                    Vector3 worldCamera = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToScreenPoint(owner.transform.position);
                    Vector3 enemyPos = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(worldCamera);
                    enemyPos.z = 0.0f;
                    Vector3 teammatePos = BaseSingleton<Battle2DGui>.GetInstance().charIcon[avaliableTeammate[teammateIdx].TeamIndex].transform.position;
                    SkillEffectController.GetInstance().ShowBindParticle(avaliableTeammate[teammateIdx].TeamIndex, enemyPos, teammatePos);
                    avaliableTeammate.RemoveAt(teammateIdx);
                }
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            return CoroutineReturnHelper.shortWaitESSD;
        }
        return CoroutineReturnHelper.shortWait0001;
    }
}
