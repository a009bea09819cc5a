/*
 * Holds the shared behaviour of a card's eliminate skill. When the manager routes a block removal
 * to it, it computes a skill duration and writes it into the manager's shared timer. It then
 * activates the skill, which deactivates once that timer reaches zero. Activation applies bonus
 * effects (gravity ratio, solid tower, block appear chance) that DeactivateSkill undoes using the
 * same bonus value and keys. Subclasses override SkillTrigger, ActivateSkill and the save hooks.
 * EliminateSkillManager fills id, owner, manager and the data fields after construction.
 */
using System;

using UnityEngine;
using FSTower;

public class BaseEliminateSkill : BaseSkill
{
    public TeammateData owner;
    public EliminateSkillManager manager;
    public TeamMemberType teamMemberType;

    #region Data

    public int eliminateSkillType;
    public int eliminateSkillIcon;
    public int eliminateSkillBonus;
    public int eliminateSkillBuff;
    public bool isLeftTrigger;
    public bool isSkillActive; //技能是否激活
    public bool isSkillDisable; //技能是否被禁用
    public bool isCombine; //技能是否联结

    #endregion

    #region Parameter

    public int defenseBuff;
    public AttackBuff attackBuff = new AttackBuff();

    #endregion

    /// <summary>
    /// Block whose appear chance rises by 10 while the skill is active, but only when
    /// eliminateSkillBonus is 4; DeactivateSkill lowers it by the same amount.
    /// </summary>
    public BlockType mainBlock;

    /// <summary>
    /// Called by the manager for the skill whose trigger side matches the removal direction, after
    /// the manager has deactivated every active skill. For any block type outside the switch,
    /// timeToAdd stays -1, which skips the whole timer branch. The insert-drop rolls below still
    /// happen in that case.
    /// </summary>
    public virtual void RemovedBlock(BlockType block, RemoveBlockDirection direction, int removeCount, Vector3 removePosition)
    {
        AntiCheatTools.ProtectedTypes.floatProtected timeToAdd = -1;
        bool newlyActivate = false;
        switch (block)
        {
            case (BlockType.Bronze):
                timeToAdd = 3;
                break;
            case (BlockType.Silver):
                timeToAdd = 5;
                break;
            case (BlockType.Gold):
                timeToAdd = 7;
                break;
            case (BlockType.Diamond):
                timeToAdd = 4;
                break;
        }
        // Rolls once per block type from None through Spring in enum order, and queues an inserted
        // drop for each type whose roll beats the player buff chance. A chance of 0 never queues a
        // drop.
        for (int i = (int)BlockType.None; i <= (int)BlockType.Spring; i++)
        {
            if (Rand.Range(0f, 1f, Rand.SKILL) < BaseSingleton<PlayerBuffManager>.GetInstance().GetEliminateInsertChance((BlockType)i))
            {
                FSTowerController.GetInstance().blockDropHandler.AddInsertDrop((BlockType)i);
            }
        }
        // No duration is granted during Fever; the manager also pauses the countdown then.
        if (timeToAdd > 0 && BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            AntiCheatTools.ProtectedTypes.floatProtected addDuration = 0;
            AntiCheatTools.ProtectedTypes.floatProtected duration = 0;
            // Diamond has no base value here, so its level bonus is 0 and the factor multiplies 0;
            // it ends with a flat 5 seconds from the switch below.
            switch (block)
            {
                case (BlockType.Bronze):
                    duration = 3;
                    break;
                case (BlockType.Silver):
                    duration = 5;
                    break;
                case (BlockType.Gold):
                    duration = 7;
                    break;
            }
            duration += _GetEliminateSkillBonusDuration(block);
            // Example: Silver with activeSkillLevel 5 gives 5 + 1 = 6, and durationFactor 1 keeps
            // it at 6. With eliminateSkillBonus 2 the step below adds 1.5 for 7.5, before
            // RoundTimeController adjusts it.
            duration = duration * manager.durationFactor;
            switch (block)
            {
                case BlockType.Diamond:
                    duration += 5;
                    break;
            }
            if (eliminateSkillBonus == 2)
            {
                duration += 1.5f;
            }

            // Checked before the timer is overwritten, so it is true only when no skill time was
            // running.
            if (manager.skillTimeLeft <= 0)
            {
                newlyActivate = true;
            }
            EliminateSkillTime skillTime = new EliminateSkillTime();
            skillTime.timeToAdd = timeToAdd;
            skillTime.duration = duration;
            // RoundTimeController may change both values. The returned duration replaces the
            // shared timer rather than adding to it, so the latest removal sets the remaining
            // time.
            skillTime = RoundTimeController.GetInstance().TowerAddDragTime(id, skillTime, false, true, block, eliminateSkillBuff);
            addDuration = skillTime.timeToAdd;
            manager.skillTimeLeft = (float)skillTime.duration;
            // A disabled skill still resets the timer and records usage, but gets no effects.
            if (!isSkillDisable)
            {
                ActivateSkill();
            }
            // Copied so the delayed callback shows the icon as it is at trigger time.
            int currentIcon = eliminateSkillIcon;
            if (isLeftTrigger)
            {
                BattleStatController.RecordLeaderEliminateSkillUsed();
            }
            else
            {
                BattleStatController.RecordPartnerEliminateSkillUsed();
            }
            // Runs after 0.05 s. The popup shows only for a new activation or when a different
            // skill triggered last. lastEliminateSkillId is updated inside the callback, so the
            // comparison sees the previous trigger.
            GameTools.DoAction(delegate
            {
                if (newlyActivate || manager.lastEliminateSkillId != id)
                {
                    BaseSingleton<Battle2DGui>.GetInstance().ShowEliminateSkillUi(currentIcon, isLeftTrigger, removePosition + GameTools.V3(0, 0.05f, 0), block, isSkillDisable);
                }
                if (addDuration > 0)
                {
                    TimeBonusUiScript go = BaseSingleton<Battle2DGui>.GetInstance().ShowTimeBonusUi((float)addDuration, removePosition);
                    GameTools.DoAction(delegate
                    {
                        go.Move();
                    }, 0.5f);
                }
                manager.lastEliminateSkillId = id;
            }, 0.05f);
        }
    }

    /// <summary>
    /// skillTimeLeft lives in the manager and is shared, so every active skill deactivates in the
    /// same update once it reaches zero. The resets here also clear the manager's duration buffer
    /// and the diamond extension.
    /// </summary>
    public override void OnUpdate()
    {
        if (isSkillActive)
        {
            if (manager.skillTimeLeft <= 0)
            {
                UiTimer.GetInstance().currentBlockType = BlockType.Bronze;
                BaseSingleton<EliminateSkillManager>.GetInstance().durationBuffer = 0;
                RoundTimeController.GetInstance().DiamondExtendDuration = 0;
                DeactivateSkill();
            }
        }
    }

    public override void OnStartRound()
    {
        manager.skillTimeLeft = 0;
    }

    /// <summary>
    /// Each effect applied here has a matching undo in DeactivateSkill that is chosen by the same
    /// eliminateSkillBonus value.
    /// </summary>
    public virtual void ActivateSkill()
    {
        isSkillActive = true;
        BaseSingleton<FSTower.FSTowerController>.GetInstance().ground.PlayEliminateSkillEffect(eliminateSkillType);
        BaseSingleton<FSTower.FSTowerController>.GetInstance().blockMergeHandler.UpdateAllCurrentMergeEnchaners();
        if (eliminateSkillBonus == 1)
        {
            // The key joins the runtime type name and id, so DeactivateSkill removes exactly this
            // entry.
            BaseSingleton<FSTower.FSTowerController>.GetInstance().AddGravityRatio(GetType().FullName + id, 1.4f);
        }
        if (eliminateSkillBonus == 2)
        {
            FSTowerController.GetInstance().StartSolidTower();
        }

        if (eliminateSkillBonus == 4)
            _IncBlocksAppearChance(mainBlock, 10);
        UiTimer.GetInstance().ShowEliminateTimer();
        BaseSingleton<EnemySkillManager>.GetInstance().OnActivateEliminateSkill();
    }

    /// <summary>
    /// Passing false keeps the ground effect playing; the manager does this for the skill that is
    /// about to reactivate.
    /// </summary>
    public virtual void DeactivateSkill(bool isDisableEffect = true)
    {
        isSkillActive = false;
        if (isDisableEffect)
        {
            BaseSingleton<FSTower.FSTowerController>.GetInstance().ground.StopEliminateSkillEffect(eliminateSkillType);
        }
        if (eliminateSkillBonus == 1)
        {
            BaseSingleton<FSTower.FSTowerController>.GetInstance().RemoveGravityRatio(GetType().FullName + id);
        }

        if (eliminateSkillBonus == 2)
        {
            FSTowerController.GetInstance().EndSolidTower();
        }

        if (eliminateSkillBonus == 4)
        {
            _DecBlocksAppearChance(mainBlock, 10);
        }

        UiTimer.GetInstance().HideEliminateTimer();
        BaseSingleton<EnemySkillManager>.GetInstance().OnDeactivateEliminateSkill();
    }

    /// <summary>
    /// With eliminateSkillBonus 1 the merge time ratio is capped at 0.8: 1.0 becomes 0.8, while 0.6
    /// is left unchanged.
    /// </summary>
    public virtual MergeEnhancer SkillTrigger(MergeEnhancer mergeEnchancer)
    {
        if (eliminateSkillBonus == 1 && mergeEnchancer.MergeTimeRatio > 0.8f)
        {
            mergeEnchancer.MergeTimeRatio = 0.8f;
        }
        return mergeEnchancer;
    }

    /// <summary>
    /// Extra seconds come from the owner's active skill level. Below 3 there are none; 3–4 covers
    /// Bronze; 5–6 covers Bronze and Silver; 7 and up covers Bronze, Silver and Gold. Each match
    /// adds exactly 1, and Diamond never gets any.
    /// </summary>
    private float _GetEliminateSkillBonusDuration(BlockType brick)
    {
        if (owner.Card.activeSkillLevel >= 3)
        {
            if (owner.Card.activeSkillLevel < 5)
            {
                if (brick == BlockType.Bronze)
                    return 1f;
            }
            else if (owner.Card.activeSkillLevel < 7)
            {
                switch (brick)
                {
                    case BlockType.Bronze:
                    case BlockType.Silver:
                        return 1f;
                }
            }
            else
            {
                switch (brick)
                {
                    case BlockType.Bronze:
                    case BlockType.Silver:
                    case BlockType.Gold:
                        return 1f;
                }
            }
        }
        return 0;
    }

    #region Parameter

    /// <summary>
    /// Stores the owner's team index under the key plus a suffix; subclasses call this first and
    /// then add their own fields.
    /// </summary>
    public virtual void SaveParameter(string key)
    {
        Restore.GetInstance().AddData("Parse5", key + "ia#", owner.TeamIndex, false);
    }

    public virtual void LoadParameter(string key)
    {

    }

    #endregion

}
