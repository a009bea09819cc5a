/*
 * Tracks per-tower merge and combo statistics: merge counts per element, a merge counter that
 * yields a heal block for every 15 merges, and a combo chain. The chain countdown lives here,
 * while combo and chain totals live in the shared AddressProtected data. A tower-bound instance
 * subscribes to the round-end event to clear mergedHealCount, and Destroy unsubscribes it.
 * UpdateComboChainDuration sets a duration, StartChainDuration enables the countdown, and Update
 * ticks it each frame and cuts the chain when it reaches zero.
 */
using UnityEngine;

using FSTower;

namespace FSTower {
    public class FSTowerStat {
        private FSTowerController _tower;
        /// <summary>
        /// Set only by the parameterless constructor. Guarded members then skip their work or
        /// return defaults, and _tower stays null.
        /// </summary>
        private bool IS_PRELOAD = false;

        private bool _isDestroied = false;
        private bool _isStartChainTimer = false;
        private bool _isOpenChainTimer = false;
        /// <summary>
        /// Added to the computed chain duration only outside fever.
        /// </summary>
        public AntiCheatTools.ProtectedTypes.floatProtected chainDurationExtend;
        private AntiCheatTools.ProtectedTypes.floatProtected _totalChainDuration;
        internal AntiCheatTools.ProtectedTypes.intProtected _totalOnSceneHealBlockCount;
        internal AntiCheatTools.ProtectedTypes.intProtected mergeCount = 0;
        internal  AntiCheatTools.ProtectedTypes.intProtected mergeCountForHeal = 0;

        private AntiCheatTools.ProtectedTypes.intProtected _mergedFireCount = 0;
        private AntiCheatTools.ProtectedTypes.intProtected _mergedWaterCount = 0;
        private AntiCheatTools.ProtectedTypes.intProtected _mergedWindCount = 0;
        private AntiCheatTools.ProtectedTypes.intProtected _mergedThunderCount = 0;

        internal AntiCheatTools.ProtectedTypes.intProtected mergedHealCount = 0;

        /// <summary>
        /// Chain progress sent to the ground and UI. ResetComboChain sets it to 0,
        /// UpdateComboChainDuration adds to it and AddComboChain subtracts from it.
        /// </summary>
        private AntiCheatTools.ProtectedTypes.intProtected _preChainCount = -1;
        /// <summary>
        /// True after a reset. The first AddComboChain afterwards only clears this flag.
        /// </summary>
        private bool _isPreChain = true;

        /// <summary>
        /// Seconds left on the chain. A value of 0 or less, such as the -1 set on cuts, means no
        /// chain is running.
        /// </summary>
        private AntiCheatTools.ProtectedTypes.floatProtected _chainDuration = -1f;

        internal FSTowerStat(FSTowerController tower)
        {
            this._tower = tower;
            BattleController.EndRoundEvent += ResetMergedHealCount;
        }

        /// <summary>
        /// IS_PRELOAD is set first, so most calls below return at once or read defaults.
        /// AddMergeCount(null) does not fail only because its guard returns before group is read.
        /// The element counter setters and StartChainDuration have no guard and do write their
        /// fields.
        /// </summary>
        public FSTowerStat() {
            IS_PRELOAD = true;
            int a = 0;
            float b = 0;

            mergedWaterCount = 0; a = mergedWaterCount;
            mergedFireCount = 0; a = mergedFireCount;
            mergedWindCount = 0; a = mergedWindCount;
            mergedThunderCount = 0; a = mergedThunderCount;

            comboCount = 0; a = comboCount;
            b = chainDuration;
            b = totalChainDuration;
            AddComboChain(0);
            CutComboChainDuration();

            _CutComboChainDuration();
            ResetComboChain();
            EndComboChainTimer();
            OpenComboChainTimer();
            UpdateComboChainDuration();

            StartChainDuration();
            a = totalOnSceneHealBlockCount;

            Update();

            AddMergeCount(null);
            getDropHealFromMergeCount();
            DoneDropHealFromMergeCount();
            ResetMergedHealCount();
            ResetMergedCountForHeal();
        }

        /// <summary>
        /// The flag makes repeated calls harmless. Preload instances never subscribed, so they skip
        /// the unsubscribe.
        /// </summary>
        public void Destroy()
        {
            if (_isDestroied) { return; }
            if (IS_PRELOAD) { return; }
            BattleController.EndRoundEvent -= ResetMergedHealCount;
            _isDestroied = true;
        }

        /// <summary>
        /// Fetched from the singleton on every access, so combo and chain values are shared data
        /// rather than per-instance fields.
        /// </summary>
        private AddressProtected getProtected
        {
            get { return AddressProtectedManager.GetInstance().GetData(); }
        }

        internal int mergedFireCount {
            get { return _mergedFireCount; }
            set { _mergedFireCount = value;}
        }
        internal int mergedWaterCount {
            get { return _mergedWaterCount; }
            set { _mergedWaterCount = value;}
        }
        internal int mergedWindCount {
            get { return _mergedWindCount; }
            set { _mergedWindCount = value;}
        }
        internal int mergedThunderCount {
            get { return _mergedThunderCount; }
            set { _mergedThunderCount = value;}
        }

        /// <summary>
        /// The setter stores the count, then plays one of ten sounds chosen by the current chain,
        /// not by the count. Chain 0 plays Combo1, chain 8 plays Combo9, and 9 or more plays
        /// Combo10.
        /// </summary>
        public int comboCount   
        {
            get {
                if (IS_PRELOAD) { return 0; }
                return getProtected.ComboCount; 
            }
            internal set {
                if (IS_PRELOAD) { return; }
                if (_tower.isPreloading()) {
                    return;
                }
                getProtected.ComboCount = value;

                switch (getProtected.CurrentComboChain)
                {
                    case 0: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo1); break;
                    case 1: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo2); break;
                    case 2: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo3); break;
                    case 3: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo4); break;
                    case 4: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo5); break;
                    case 5: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo6); break;
                    case 6: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo7); break;
                    case 7: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo8); break;
                    case 8: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo9); break;
                    default: BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXBattle.Combo10); break;
                }
            }
        }

        public int chainCount   {
            get {
                if (IS_PRELOAD) { return 0; }
                return getProtected.CurrentComboChain;
            }
        }
        public float chainDuration {
            get {
                if (IS_PRELOAD) { return 0; }
                return _chainDuration;
            }
        }

        public float totalChainDuration
        {
            get {
                if (IS_PRELOAD) { return 0; }
                return _totalChainDuration; }
        }

        /// <summary>
        /// Returns without change when no chain is pending and the timer has run out. The first
        /// call after a reset only consumes the pending flag and leaves the chain at 0. Later calls
        /// add to the chain and subtract the same amount from _preChainCount; for example, chain 2
        /// with _preChainCount 3 and add 1 gives chain 3 and 2.
        /// </summary>
        public void AddComboChain(int add = 1) {
            if (IS_PRELOAD) { return; }
            if (_tower.isPreloading() ) {
                return;
            }
            if (!_isPreChain && _chainDuration <= 0) { return; }
            int newChain = getProtected.CurrentComboChain + add;
            if (_isPreChain) {
                _isPreChain = false;
            } else {
                int delta = newChain - getProtected.CurrentComboChain;
                _preChainCount -= delta;
                getProtected.CurrentComboChain = newChain;
            }
        }

        public void CutComboChainDuration() {
            if (IS_PRELOAD) { return; }
            _CutComboChainDuration();
        }
        /// <summary>
        /// Adds the current chain into the running ComboChainCount total and keeps the maximum,
        /// then stops the timer and resets the chain. For example, chain 4 with max 3 makes the max
        /// 4 and adds 4 to the total.
        /// </summary>
        private void _CutComboChainDuration() {
            if (IS_PRELOAD) { return; }
            getProtected.ComboChainCount += getProtected.CurrentComboChain;
            getProtected.MaxComboChainCount = Mathf.Max(getProtected.MaxComboChainCount, getProtected.CurrentComboChain);

            _chainDuration = -1;

            ResetComboChain();
        }

        public void ResetComboChain() {
            if (IS_PRELOAD) { return; }
            _isPreChain = true;
            _preChainCount = 0;
            getProtected.CurrentComboChain = 0;
        }

        /// <summary>
        /// Turns off both timer flags before cutting, so Update stops counting down.
        /// </summary>
        public void EndComboChainTimer() {
            if (IS_PRELOAD) { return; }
            _isOpenChainTimer = false;
            _isStartChainTimer = false;
            _CutComboChainDuration();
        }
        /// <summary>
        /// Zeroes the combo totals and the chain for a new session. It leaves the countdown stopped
        /// until StartChainDuration.
        /// </summary>
        public void OpenComboChainTimer() {
            if (IS_PRELOAD) { return; }
            _isOpenChainTimer = true;
            getProtected.ComboCount = 0;
            getProtected.ComboChainCount = 0;
            getProtected.MaxComboChainCount = 0;
            _chainDuration = -1;
            ResetComboChain();
        }

        /// <summary>
        /// Replaces the remaining time with a fresh duration computed from
        /// MergeGroup.totalMergeBlocks, rather than adding to it, and sets the total to the same
        /// value. The countdown is paused until StartChainDuration is called again.
        /// </summary>
        public void UpdateComboChainDuration(int count = 1) {
            if (IS_PRELOAD) { return; }
            if (_tower.isPreloading() ) {
                return;
            }
            _preChainCount += count;
            if (TowerFeverController.isFever)
            {
                _totalChainDuration = _chainDuration = FSTowerSettings.calculateChainDuration(MergeGroup.totalMergeBlocks, true);
            }
            else
            {
                _totalChainDuration = _chainDuration = FSTowerSettings.calculateChainDuration(MergeGroup.totalMergeBlocks, false) + chainDurationExtend;
            }
            _tower.ground.ChargeComboChain(_preChainCount, _chainDuration);
            _tower.visual.ShowComboChainUI(_preChainCount);
            _isStartChainTimer = false;
        }

        public void StartChainDuration() {
            _isStartChainTimer = true;
        }

        /// <summary>
        /// Recounts heal blocks on every read and caches the result in the protected field.
        /// </summary>
        public int totalOnSceneHealBlockCount {
            get {
                if (IS_PRELOAD) { return 0; }
                _totalOnSceneHealBlockCount = _tower.blockDropHandler.CalculateHealCount(); return _totalOnSceneHealBlockCount; }
        }

        /// <summary>
        /// Subtracts Time.deltaTime, so it expects one call per frame. At most one heal block is
        /// dropped per call, so a counter of 31 yields a block on each of two calls and then leaves
        /// 1.
        /// </summary>
        public void Update() {
            if (IS_PRELOAD) { return; }
            if (_isStartChainTimer && _chainDuration > 0) {
                _chainDuration -= Time.deltaTime;
                if (_chainDuration <= 0) {
                    _CutComboChainDuration();
                }
            }
            if (getDropHealFromMergeCount())
            {
                _tower.blockDropHandler.AddHealBlock();
            }

        }

        /// <summary>
        /// Only the four listed elements have their own counter, and any other type only raises the
        /// two totals.
        /// </summary>
        internal void AddMergeCount(MergeGroup group) {
            if (IS_PRELOAD) { return; }
            mergeCount ++;
            mergeCountForHeal ++;
            switch (group.mainType)
            {
                case BlockType.Fire: mergedFireCount ++; break;
                case BlockType.Water: mergedWaterCount ++; break;
                case BlockType.Thunder: mergedThunderCount ++; break;
                case BlockType.Wind: mergedWindCount ++; break;
            }
        }

        /// <summary>
        /// Returning true also consumes 15 merges, so each call that returns true uses up one heal
        /// drop.
        /// </summary>
        internal bool getDropHealFromMergeCount()
        {
            if (IS_PRELOAD) { return false; }
            if (mergeCountForHeal >= 15)
            {
                DoneDropHealFromMergeCount();
                return true;
            }
            else
            {
                return false;
            }
        }

        internal void DoneDropHealFromMergeCount() {
            if (IS_PRELOAD) { return; }
            mergeCountForHeal -= 15;
        }

        private void ResetMergedHealCount()
        {
            if (IS_PRELOAD) { return; }
            mergedHealCount = 0;
        }

        public void ResetMergedCountForHeal() {
            if (IS_PRELOAD) { return; }
            mergeCountForHeal = 0;
        }

        /// <summary>
        /// Each counter is stored under the key plus its own suffix in the "Parse5" group, and
        /// LoadData must use the same key. Protected values are cast to int for storage.
        /// </summary>
        public void SaveData(string key) {
            Restore data = Restore.GetInstance();
            data.AddData("Parse5", key + "ua#", (int)mergeCount, false);
            data.AddData("Parse5", key + "ub#", (int)_mergedFireCount, false);
            data.AddData("Parse5", key + "uc#", (int)_mergedWaterCount, false);
            data.AddData("Parse5", key + "ud#", (int)_mergedWindCount, false);
            data.AddData("Parse5", key + "ue#", (int)_mergedThunderCount, false);
            data.AddData("Parse5", key + "uf#", (int)mergedHealCount, false);
            data.AddData("Parse5", key + "ug#", (int)mergeCountForHeal, false);
        }

        /// <summary>
        /// Writes the backing fields directly, so the counter properties and their side effects are
        /// bypassed.
        /// </summary>
        public void LoadData(string key) {
            Restore data = Restore.GetInstance();
            mergeCount = data.LoadData<int>("Parse5", key + "ua#");
            _mergedFireCount = data.LoadData<int>("Parse5", key + "ub#");
            _mergedWaterCount = data.LoadData<int>("Parse5", key + "uc#");
            _mergedWindCount = data.LoadData<int>("Parse5", key + "ud#");
            _mergedThunderCount = data.LoadData<int>("Parse5", key + "ue#");
            mergedHealCount = data.LoadData<int>("Parse5", key + "uf#");
            mergeCountForHeal = data.LoadData<int>("Parse5", key + "ug#");
        }
    }
}
