using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for all buffs. Every hook is a no-op, so a subclass overrides only the events it reacts to,
/// and the manager can call every hook on every buff.
/// </summary>
public class BaseBuff
{
    public BuffState state;     //是Buff的狀態類型
    public int iconId;          //icon圖示Id
    public BuffType buffType;   //是Buff的類型，是好棒或是爛
    public BuffTime timeType;   //是Buff是以時間還是波數之類的來計算。
    /// <summary>
    /// For BuffTime.Permanent buffs, -1 means the manager's round-based EndBuff never counts it
    /// down or removes it.
    /// </summary>
    public float duration = -1; //Buff持續的時間或波數等
    public float magnitude;     //Buff的數值
    public string description;  //Buff的文字敘述
    public bool isFromEnemy;    //指出是否是來自敵人的Buff
    /// <summary>
    /// AddBuff replaces this list with its argument, which may be null.
    /// </summary>
    public List<object> parameter = new List<object>(); //產生Buff時夾帶的額外參數
    public bool isFeverBuff;   //是否為狂熱時間產生的buff
    public bool isNewBuff;     //產生buff時是否為新buff
    public bool isNewUi;       //產生buff時UI是否為新buff

    /// <summary>
    /// 當Buff有被加入的時候
    /// </summary>
    virtual public void OnEnter() { }
    
    /// <summary>
    /// 當Buff離開的時候
    /// </summary>
    virtual public void OnExit() { }

    /// <summary>
    /// 當每個frame呼叫時做的事情。
    /// </summary>
    virtual public void OnUpdate() { }

    /// <summary>
    /// 進入下一個wave的時候
    /// </summary>
    virtual public void OnNextWave() { }

    /// <summary>
    /// 回合開始時
    /// </summary>
    virtual public void OnStartRound() { }

    /// <summary>
    /// 每一波劇情開始(包含繼續關卡)
    /// </summary>
    virtual public void OnConversationStartWave() { }

    /// <summary>
    /// 每一波劇情結束(包含繼續關卡)
    /// </summary>
    virtual public void OnConversationEndWave() { }

    /// <summary>
    /// 敵人發動先攻的時候
    /// </summary>
    virtual public void OnEnemyFirstStrike() { }

    /// <summary>
    /// 敵人技能開始的時候
    /// </summary>
    virtual public void OnEnemySkillStart() { }

    /// <summary>
    /// 敵人技能結束的時候
    /// </summary>
    virtual public void OnEnemySkillEnd() { }

    /// <summary>
    /// 敵人技能對塔發動時
    /// </summary>
    virtual public void OnEnemySkillTower() { }

    /// <summary>
    /// 在等待拖曳的時候
    /// </summary>
    virtual public void OnWaitDrag() { }

    /// <summary>
    /// 結束回合的時候
    /// </summary>
    virtual public void OnEndRound() { }

    /// <summary>
    /// 開始拖曳的時候
    /// </summary>
    virtual public void OnStartDrag() { }

    /// <summary>
    /// 完成拖曳的時候
    /// </summary>
    virtual public void OnEndDrag() { }

    /// <summary>
    /// 狂熱時間開始的時候
    /// </summary>
    virtual public void OnStartFever() { }

    /// <summary>
    /// 狂熱時間結束的時候
    /// </summary>
    virtual public void OnEndFever() { }
    
    /// <summary>
    /// 塔方塊發動穩定的時候
    /// </summary>
    virtual public void OnStartTowerStable() { }

    /// <summary>
    /// 塔方塊穩定結束的時候
    /// </summary>
    virtual public void OnEndTowerStable() { }

    /// <summary>
    /// 狂熱技能開始攻擊的時候
    /// </summary>
    virtual public void OnStartFeverSkill() { }

    /// <summary>
    /// 狂熱技能結束時
    /// </summary>
    virtual public void OnEndFeverSkill() { }

    /// <summary>
    /// 玩家攻擊正式開始。
    /// </summary>
    virtual public void OnStartPlayerAttack() { }

    /// <summary>
    /// 玩家攻擊結束。
    /// </summary>
    virtual public void OnEndPlayerAttack() { }

    /// <summary>
    /// 玩家攻擊的後續攻擊開始。
    /// </summary>
    virtual public void OnStartFollowUpAttack() { }

    /// <summary>
    /// 玩家攻擊的後續攻擊結束。
    /// </summary>
    virtual public void OnEndFollowUpAttack() { }

    /// <summary>
    /// 當玩家反擊開始時。
    /// </summary>
    virtual public void OnStartCounterAttack() { }

    /// <summary>
    /// 當玩家反擊結束時。
    /// </summary>
    virtual public void OnEndCounterAttack() { }

    /// <summary>
    /// 當敵人攻擊開始時。
    /// </summary>
    virtual public void OnStartEnemyAttack() { }

    /// <summary>
    /// 當敵人攻擊結束時。
    /// </summary>
    virtual public void OnEndEnemyAttack() { }

    /// <summary>
    /// 當玩家攻擊產生額外暴擊時。
    /// </summary>
    virtual public void OnAttackBonus() { }

    /// <summary>
    /// 當敵人受到玩家攻擊時 (包含爆擊)
    /// </summary>
    virtual public void OnEnemyHit() { }

    /// <summary>
    /// Buff 持續時間發生變化
    /// </summary>
    virtual public void OnDurationUpdate() { }

    /// <summary>
    /// 敵人對玩家造成傷害時，回傳修正後的傷害。
    /// </summary>
    virtual public int SelfResurrection(int damage, BattleEnemy enemy)
    {
        // Default passes damage through unchanged. The manager chains calls, so each override
        // receives the value returned by the previous buff.
        return damage;
    }

    /// <summary>
    /// Buff持續時間結束時(或時限為0時)，在移除前執行該Function。
    /// </summary>
    virtual public void OnEndBuff() { }

    /// <summary>
    /// 給數值設定用，trigger skill 後的技能結果。
    /// </summary>
    virtual public FSTower.MergeEnhancer SkillTrigger(FSTower.MergeEnhancer mergeEnchancer) { return mergeEnchancer; }

    /// <summary>
    /// 增加每種方塊出現的概率
    /// </summary>
    protected void _IncBlocksAppearChance(BlockType type, float incChance)
    {
        // Goes through the shared tower controller's drop handler, so the change applies to all
        // block generation, not only to this buff.
        FSTower.FSTowerController.GetInstance().blockDropHandler.IncGenBlockChance(type, incChance);
    }

    /// <summary>
    /// 減少每種方塊出現的概率
    /// </summary>
    protected void _DecBlocksAppearChance(BlockType type, float incChance)
    {
        FSTower.FSTowerController.GetInstance().blockDropHandler.DecGenBlockChance(type, incChance);
    }

    /// <summary>
    /// 存Buff資料
    /// </summary>
    public void SaveData(string key, int idx)
    {
        // Keys are key + tag + "#[" + idx + "]". For example, key "P[1]" and idx 2 give
        // "P[1]kb#[2]". Tags and section name must match LoadData exactly.
        const string parse = "Parse5";
        Restore restore = Restore.GetInstance();
        restore.AddData(parse, key + "kb#[" + idx + "]", state);
        restore.AddData(parse, key + "qb#[" + idx + "]", iconId);
        restore.AddData(parse, key + "kc#[" + idx + "]", buffType);
        restore.AddData(parse, key + "kd#[" + idx + "]", timeType);
        restore.AddData(parse, key + "ke#[" + idx + "]", duration);
        restore.AddData(parse, key + "kf#[" + idx + "]", magnitude);
        restore.AddData(parse, key + "kj#[" + idx + "]", description);
        restore.AddData(parse, key + "kl#[" + idx + "]", isFromEnemy);
        // With a null list nothing is written under "kg#", and LoadData then keeps the instance's
        // current list.
        if (parameter != null)
            restore.AddData(parse, key + "kg#[" + idx + "]", ObjectSerializer.SerializeObject(parameter));
        restore.AddData(parse, key + "kh#[" + idx + "]", isFeverBuff);
        // Runs last so subclasses store their own fields under the same key and idx.
        SaveParameter(key, idx);
    }

    /// <summary>
    /// 載入Buff資料
    /// </summary>
    public void LoadData(string key, int idx)
    {
        const string parse = "Parse5";
        Restore restore = Restore.GetInstance();
        // Only these fields are read back. isNewBuff and isNewUi keep whatever this instance
        // already holds.
        state = restore.LoadData<BuffState>(parse, key + "kb#[" + idx + "]");
        iconId = restore.LoadData<int>(parse, key + "qb#[" + idx + "]");
        buffType = restore.LoadData<BuffType>(parse, key + "kc#[" + idx + "]");
        timeType = restore.LoadData<BuffTime>(parse, key + "kd#[" + idx + "]");
        duration = restore.LoadData<float>(parse, key + "ke#[" + idx + "]");
        magnitude = restore.LoadData<float>(parse, key + "kf#[" + idx + "]");
        description = restore.LoadData<string>(parse, key + "kj#[" + idx + "]");
        isFromEnemy = restore.LoadData<bool>(parse, key + "kl#[" + idx + "]");
        string objString = restore.LoadData<string>(parse, key + "kg#[" + idx + "]");
        // When no string comes back, the existing list is left in place.
        if (objString != null)
            parameter = ObjectSerializer.DeserializeObject<List<object>>(objString);
        isFeverBuff = restore.LoadData<bool>(parse, key + "kh#[" + idx + "]");
    }

    /// <summary>
    /// 保存额外参数的方法.
    /// </summary>
    virtual public void SaveParameter(string key, int idx)
    { }


    /// <summary>
    /// 读取额外参数的方法.
    /// </summary>
    virtual public void LoadParameter(string key, int idx)
    { }
}
