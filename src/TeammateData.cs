/*
 * Battle state for one team member, built from a Card. It holds stats in ProtectedTypes wrappers,
 * a skill cooldown with a read-and-clear change flag, and a list of timed states. Recovery applies
 * the current PlayerBuffManager factors on every read, while OrgRecovery returns the stored base.
 * AddState, ChangeState and UpdateState adjust state durations, and _CheckState removes expired
 * entries. When a SkillBind expires, _CheckState recreates the leader skill for a Leader or Ally
 * and clears Battle2DGui icon marks. This mirrors AddState, which removes that skill when the bind
 * is first applied.
 */
using System;
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class TeammateData
{
    private Card _card;
    private TeamMemberType _type;
    private bool _cdChange = false;

    private ProtectedTypes.intProtected _teamIndex = 0;
    private ProtectedTypes.intProtected _hp = 0;
    private ProtectedTypes.intProtected _atk = 0;
    private ProtectedTypes.intProtected _recovery = 0;
    private ProtectedTypes.intProtected _currentSkillCD = -1;
    private ProtectedTypes.floatProtected _recoveryToAttack = 0f;
    private List<TeamStatus> _teammateState = new List<TeamStatus>();
    public TeammateData(Card c, TeamMemberType t, int index)
    {
        this._card    = c;
        this.Hp       = c.hp;
        this.Atk      = c.attack;
        this.Recovery = c.recover;
        this._type    = t;
        this.TeamIndex = index;
        // The cooldown field starts at -1, so setting 0 here sets _cdChange, and the first
        // CdChange read after construction returns true.
        this.CurrentSkillCD = 0;
    }

    public List<TeamStatus> teammateState
    {
        get
        {
            return _teammateState;
        }
    }



    public int TeamIndex
    {
        get
        {
            return (int)this._teamIndex;
        }
        set
        {
            this._teamIndex = value;
        }
    }

    public Card Card
    {
        get
        {
            return this._card;
        }
        set
        {
            this._card = value;
        }
    }

    public int Hp
    {
        get
        {
            return (int)this._hp;    
        }
        set
        {
            this._hp = value;
        }
    }

    public int Atk
    {
        get
        {
            return (int)this._atk;
        }
        set
        {
            this._atk = value;
        }
    }

    public int Recovery
    {
        get
        {
            if (BaseSingleton<PlayerBuffManager>.GetInstance() != null)
            {
                PlayerBuffManager pb = BaseSingleton<PlayerBuffManager>.GetInstance();
                // Multiplies the base by attribute, race, general, series and character factors,
                // then rounds up. For example, base 100 with factors 1.2 and 1.5 and the rest 1
                // gives 180.
                return GameMaths.RoundUp(
                    (int)_recovery * 
                    pb.GetRecoverBuffFactor(this.Attribute) *
                    pb.GetRecoverBuffFactor(this.Race) * 
                    pb.GetRecoverBuffFactor() * 
                    pb.GetRecoverBuffFactorWithSeries(this.Card.monster.series) *
                    pb.GetRecoverBuffFactorWithChar(this.Card.monsterId));
            }
            else
            {
                return (int)this._recovery;
            }
        }
        set
        {
            this._recovery = value;
        }
    }

    public int OrgRecovery
    {
        get
        {
            return (int)this._recovery;
        }
    }

    public AttributeType Attribute
    {
        get
        {
            return this._card.attribute;
        }
    }

    public RacialType Race
    {
        get
        {
            return this._card.race;
        }
    }

    public TeamMemberType Type
    {
        get
        {
            return this._type;
        }
        set
        {
            this._type = value;
        }
    }

    public int NumOfActiveSkill
    {
        get 
        {
            return this._card.activeSkillList.Count;
        }
    }

    public int ActiveSkillId(int idx)
    {
        // A null card or an out-of-range index yields 0 instead of throwing; SkillCD uses the same
        // guard.
        if (this._card != null && idx >= 0 && idx < this._card.activeSkillList.Count)
        {
            return this._card.activeSkillList[idx].skillId;
        }
        return 0;
    }

    public int LeaderSkillId
    {
        get
        {
            return this._card.leaderSkill.skillId;
        }
    }

    public int EliminateSkillId
    {
        get
        {
            return this._card.eliminateSkill.skillId;
        }
    }

    public int CurrentSkillCD
    {
        get
        {
            return (int)this._currentSkillCD;
        }
        set
        {            
            // The change check runs before clamping, so setting -3 while the value is 0 still
            // marks a change, even though 0 is stored.
            if(_currentSkillCD != value)
            {
                this._cdChange=true;
            }
            this._currentSkillCD = value;
            if((int)_currentSkillCD<0)
            {
                this._currentSkillCD = 0;
            }
        }
    }
     public bool CdChange
    {
        get
        {                        
            // Read-and-clear: a second read returns false until the setter receives a different
            // value.
            bool temp = _cdChange;               
            this._cdChange=false;
            return temp;
        }
    }

    public int SkillCD(int idx)
    {
        if (this._card != null && idx >= 0 && idx < this._card.activeSkillList.Count)
        {
            return this._card.activeSkillCoolDown(idx);
        }
        return 0;
    }

    public int LongestSkillCD
    {
        get 
        {
            int longest = 0;

            // Returns 0 for a card with no active skills.
            for (int i = 0; i < this._card.activeSkillList.Count; ++i)
            {
                if (this._card.activeSkillCoolDown(i) > longest)
                {
                    longest = this._card.activeSkillCoolDown(i);
                }
            }

            return longest;
        }
    }

    public int ActiveSkillLevel
    {
        get
        {
            return this._card.activeSkillLevel;
        }
    }

    public float RecoveryToAttack
    {
        get
        {
            return (float)this._recoveryToAttack;
        }
        set
        {
            this._recoveryToAttack = value;
        }
    }

    public void AddState(CharState state, int duration)
    {
        bool contains = false;

        for (int i = 0; i < _teammateState.Count; ++i)
        {
            // An existing NoAttack takes the new duration, while other states add to theirs. For
            // example, 2 rounds left plus 3 gives 3 for NoAttack and 5 otherwise. The loop does
            // not stop, so every matching entry is updated.
            if (_teammateState[i].state == state)
                {
                //change some effect to not stack
                switch (state)
                {
                    case CharState.NoAttack:
                        _teammateState[i].duration = duration;
                        break;
                    default:
                        _teammateState[i].duration += duration;
                        break;
                }
                
                contains = true;             
            }
        }

        if (!contains)
        {
            TeamStatus status = new TeamStatus();
            status.state = state;
            status.duration = duration;
            _teammateState.Add(status);

            // Only a newly added SkillBind removes the leader skill, so extending an existing bind
            // does not remove it again.
            if (state == CharState.SkillBind)
            {
                if (_type == TeamMemberType.Leader || _type == TeamMemberType.Ally)
                {
                    BaseSingleton<LeaderSkillManager>.GetInstance().RemoveSkill(this);
                }
            
            }
        }
    }

    public bool ContainState(CharState state)
    {
        return _teammateState.Exists(s => s.state == state);
    }

    /// <summary>
    /// round may be negative; any entry whose duration drops to 0 or below is removed through
    /// _CheckState.
    /// </summary>
    public void ChangeState(CharState state, int round)
    {
        for (int i = 0; i < _teammateState.Count; ++i)
        {
            if (_teammateState[i].state == state)
            {
                _teammateState[i].duration += round;
                this._CheckState(i);
            }
        }
    }

	public void UpdateState()
	{
        // Walks backwards so that RemoveAt in _CheckState does not shift an unvisited entry. A
        // state with 1 round left reaches 0 and is removed on this call.
        for (int i = _teammateState.Count - 1; i >= 0; --i)
        {
            _teammateState[i].duration -= 1;
            this._CheckState(i);
        }
	}

    private void _CheckState(int i)
    {
        // The state's icon is found in charIcon by _teamIndex, so TeamIndex must match the slot
        // shown in Battle2DGui.
        if (_teammateState[i].duration <= 0)
        {
            if (_teammateState[i].state == CharState.SkillBind)
            {
                if (_type == TeamMemberType.Leader || _type == TeamMemberType.Ally)
                {
                    BaseSingleton<LeaderSkillManager>.GetInstance().CreateSkill(this, _type);
                }
                BaseSingleton<Battle2DGui>.GetInstance().charIcon[(int)_teamIndex].RemoveBind();
                // The active-skill bind mark is cleared only when no separate BindActiveSkill
                // state remains on this teammate.
                if(!ContainState(CharState.BindActiveSkill))
                {
                   BaseSingleton<Battle2DGui>.GetInstance().charIcon[(int)_teamIndex].RemoveBindActiveSkill(); 
                }
            }
            if (_teammateState[i].state == CharState.BindActiveSkill)
            {
                BaseSingleton<Battle2DGui>.GetInstance().charIcon[(int)_teamIndex].RemoveBindActiveSkill();
            }
            _teammateState.RemoveAt(i);
        }
    }
}
