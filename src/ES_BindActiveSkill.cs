/*
 * On the enemy's first strike, blocks the active skills of randomly chosen teammates for random
 * turn counts. Candidates come from the slots in _teamIDs, all six by default: first those whose
 * attribute is in _attribute, then those whose race is in _race. Halfway through the subtitle, the
 * delayed action draws distinct teammates and adds BindActiveSkill to each. It records each
 * duration in teammateTurn, shows a particle, and plays a sound if any teammate was bound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ES_BindActiveSkill : BaseEnemySkill
{
    private int _lowerLimitTurn, _upperLimitTurn;
    private int _lowerLimitTeammate, _upperLimitTeammate;

    private List<AttributeType> _attribute;
    private List<RacialType> _race;
    /// <summary>
    /// Lists the team slot indices searched for candidates; a null argument becomes 0 to 5.
    /// </summary>
    private int[] _teamIDs;

    /// <summary>
    /// Maps a bound teammate's TeamIndex to the turn count drawn for it.
    /// </summary>
    private Dictionary<int, int> teammateTurn = new Dictionary<int, int>();

    public ES_BindActiveSkill(int lowerLimitTurn, int upperLimitTurn, int lowerLimitTeammate, int upperLimitTeammate, List<AttributeType> attribute, List<RacialType> race = null, int[] teamIDs = null)
    {
        _lowerLimitTurn = lowerLimitTurn;
        _upperLimitTurn = upperLimitTurn;
        _lowerLimitTeammate = lowerLimitTeammate;
        _upperLimitTeammate = upperLimitTeammate;
        _attribute = attribute;
        _race = race;

        turns = 0;
        if (teamIDs != null)
        {
            _teamIDs = teamIDs;
        }
        else
        {
            _teamIDs = new int[6];
            for (int i = 0; i < 6; i++)
            {
                _teamIDs[i] = i;
            }
        }
    }

    public override WaitForSeconds OnEnemyFirstStrike()
    {
        if (turns >= 0)
        {
            BaseSingleton<Battle2DGui>.GetInstance().ShowEnemySkillSubtitle(owner);
            GameTools.DoAction(() =>
            {
                List<TeammateData> avaliableTeammate = new List<TeammateData>();
                for (int i = 0; i < _teamIDs.Length; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(_teamIDs[i]);
                    if (teammate != null)
                    {
                        // _attribute is read here without a null check, so a list must be
                        // supplied.
                        if (_attribute.Contains(teammate.Attribute) && !avaliableTeammate.Contains(teammate))
                        {
                            avaliableTeammate.Add(teammate);
                        }
                    }
                }
                for (int i = 0; i < _teamIDs.Length; i++)
                {
                    TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(_teamIDs[i]);
                    if (teammate != null)
                    {
                        // _race may be null, in which case only attribute matches become
                        // candidates.
                        if (_race != null && _race.Contains(teammate.Race))
                        {
                            if (!avaliableTeammate.Contains(teammate))
                            {
                                avaliableTeammate.Add(teammate);
                            }
                        }
                    }
                }
                // Caps the draw at the number of candidates, so 3 candidates with a draw of 5
                // binds all 3.
                int count = Mathf.Min(Rand.Range(_lowerLimitTeammate, _upperLimitTeammate, Rand.SKILL), avaliableTeammate.Count);
                for (int i = 0; i < count; i++)
                {
                    int teammateIdx = Rand.Range(0, avaliableTeammate.Count, Rand.SKILL);
                    // The duration is drawn per teammate, so bound teammates can get different
                    // durations.
                    int duration = Rand.Range(_lowerLimitTurn, _upperLimitTurn, Rand.SKILL);
                    avaliableTeammate[teammateIdx].AddState(CharState.BindActiveSkill, duration);
                    // The entry is keyed by TeamIndex and stores the same duration that was passed
                    // to AddState.
                    teammateTurn.Add(avaliableTeammate[teammateIdx].TeamIndex, duration);

                    Vector3 worldCamera = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToScreenPoint(owner.transform.position);
                    Vector3 enemyPos = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(worldCamera);
                    enemyPos.z = 0.0f;
                    Vector3 teammatePos = BaseSingleton<Battle2DGui>.GetInstance().charIcon[avaliableTeammate[teammateIdx].TeamIndex].transform.position;
                    SkillEffectController.GetInstance().ShowBindActiveSkillParticle(avaliableTeammate[teammateIdx].TeamIndex, enemyPos, teammatePos);
                    avaliableTeammate.RemoveAt(teammateIdx);
                }
                // The sound plays only when at least one teammate was bound.
                if (count > 0)
                    BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.ES_BindActiveSkill);
            }, AnimationTime.EnemySkillSubtitleDuration / 2);

            return CoroutineReturnHelper.shortWaitESSD;
        }
        return CoroutineReturnHelper.shortWait0001;
    }
}
