/*
 * Drives the tower's on-screen feedback: combo and time-bonus popups made through the Battle2DGui
 * singleton, bomb countdown numbers on bomb block models, and tweened mask, drag ring and fever
 * fades on the tower world. Time-bonus popups live in two parallel lists, so index i of the group
 * list matches index i of the script list, and every add and remove touches both. The dragging
 * background, render background and fever openers use flags so that a repeated open is ignored.
 * OnDestroy sets all collections to null, so members that use them will throw if called
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

using FSTower;
using FSTower.Blocks;

namespace FSTower {
    public class FSTowerVisualHandler {
        private FSTowerController _tower;

        /// <summary>
        /// Parallel to _timeBonusUIValueList, and keyed by the merge group that raised each popup.
        /// </summary>
        private List<MergeGroup> _timeBonusUIKeyList;
        private List<TimeBonusUiScript> _timeBonusUIValueList;
        /// <summary>
        /// Popup object per merge group. Update removes entries whose object has been destroyed.
        /// </summary>
        private Dictionary<MergeGroup, GameObject> _comboEffectUIDict;
        private Dictionary<FSTowerBlock, BombBlockTimerUIScript> _bombTimerUIDict;

        private bool _isDragginBackgroundOpening = false;
        private bool _isRenderBackgroundOpenging = false;
        private bool _isFeverOpening = false;

        internal FSTowerVisualHandler(FSTowerController tower) {
            this._tower = tower;

            _timeBonusUIKeyList = new List<MergeGroup>();
            _timeBonusUIValueList = new List<TimeBonusUiScript>();
            _comboEffectUIDict = new Dictionary<MergeGroup, GameObject>();
            _bombTimerUIDict = new Dictionary<FSTowerBlock, BombBlockTimerUIScript>();
        }

        /// <summary>
        /// Static, so the counter is shared by all handlers. It wraps from int.MaxValue back to 0
        /// instead of overflowing, so the call after one returning int.MaxValue returns 0.
        /// </summary>
        private static int nextTowerUiBlockStatusIdxCounter = 0;

        public int GetNextTowerUiBlockStatusIdx()
        {
            int ret = nextTowerUiBlockStatusIdxCounter;
            nextTowerUiBlockStatusIdxCounter = nextTowerUiBlockStatusIdxCounter == int.MaxValue ? 0 : nextTowerUiBlockStatusIdxCounter + 1;
            return ret;
        }



        /// <summary>
        /// Exists as a property so the Go tweens below can animate "maskAlpha" by name. That string
        /// must match this property's name.
        /// </summary>
        public float maskAlpha {
            get { return _tower.towerWorld.bgRenderTextureAlpha; }
            set { _tower.towerWorld.bgRenderTextureAlpha = value; }
        }

        /// <summary>
        /// Unity's null check also catches destroyed popups. The index steps back after each
        /// removal so the next entry is not skipped, and both lists lose the same index.
        /// </summary>
        private void Update() {
            for (int i = 0; i < _timeBonusUIValueList.Count; i ++) {
                if (_timeBonusUIValueList[i] == null) {
                    _timeBonusUIValueList.RemoveAt(i);
                    _timeBonusUIKeyList.RemoveAt(i);
                    i --;
                }
            }

            // A dictionary cannot change while it is being enumerated, so dead keys are collected
            // first and removed afterwards.
            foreach (KeyValuePair<MergeGroup, GameObject> kv in _comboEffectUIDict) {
                if (kv.Value == null) {
                    cleanUsusedObjectList.Add(kv.Key);
                }
            }
            cleanUsusedObjectList.ForEach(delegate(MergeGroup ui, int i) {
                _comboEffectUIDict.Remove(ui);
            });
            cleanUsusedObjectList.Clear();
        }

        /// <summary>
        /// Kept as a field and cleared after each use in Update.
        /// </summary>
        private List<MergeGroup> cleanUsusedObjectList = new List<MergeGroup>();
        public void OnDestroy() {
            _timeBonusUIKeyList.Clear();
            _timeBonusUIKeyList = null;

            _timeBonusUIValueList.Clear();
            _timeBonusUIValueList = null;

            _comboEffectUIDict.Clear();
            _comboEffectUIDict = null;

            _bombTimerUIDict.Clear();
            _bombTimerUIDict = null;
        }

        /// <summary>
        /// The shown percentage is the base percentage for the combo count plus the leader skill
        /// percentage times that count. For example, combo 3 with a leader value of 2 gives base(3)
        /// + 6. Dictionary.Add throws if the group already has an entry.
        /// </summary>
        public void CreateComboEffectUI(MergeGroup group) {
            GameObject ui = BaseSingleton<Battle2DGui>.GetInstance().ShowComboWordingUi(
                _tower.stat.comboCount, 
                CombatCalculation.GetComboPercentage(_tower.stat.comboCount) + CombatCalculation.GetLeaderSkillComboPercentage() * _tower.stat.comboCount,
                group.GetViewPortCenterPoint(_tower.towerCamera));

            if(ui == null)
                return;

            _comboEffectUIDict.Add(group, ui);
        }

        public void RemoveComboEffectUI(MergeGroup group) {
            if (_comboEffectUIDict.ContainsKey(group))
                _comboEffectUIDict.Remove(group);
        }

        public void CreateHealUpgradeEffectUI(FSTowerBlock brick) {
            BaseSingleton<Battle2DGui>.GetInstance().ShowHealUpgradeUi(brick.GetViewPortPoint(_tower.towerCamera));
        }

        /// <summary>
        /// Shown only in Fever or FeverEffect state, with fever time left and the bonus check
        /// passing, and always with a bonus of 5.
        /// </summary>
        public void CreateFeverMergeDiamondTimeBonusUI(MergeGroup group) {
            if (_tower.state != TowerState.Fever && _tower.state != TowerState.FeverEffect) { return; }
            if (RoundTimeController.GetInstance().CurrentFeverTime <= 0) { return; }
            if (!RoundTimeController.GetInstance().CheckMergeBonusTime()) { return; }
            TimeBonusUiScript script = BaseSingleton<Battle2DGui>.GetInstance().ShowTimeBonusUi(
                5,
                group.GetViewPortCenterPoint(_tower.towerCamera));

            if (script == null) { return; }

            _timeBonusUIKeyList.Add(group);
            _timeBonusUIValueList.Add(script);
        }

        /// <summary>
        /// The non-fever counterpart. It needs drag time left, and the bonus is the group's
        /// enhancer merge time plus the player buff.
        /// </summary>
        public void CreateTimeBonusUI(MergeGroup group) {
            if (_tower.state == TowerState.Fever || _tower.state == TowerState.FeverEffect) { return; }
            if (RoundTimeController.GetInstance().CurrentDragTime <= 0) { return; }
            if (!RoundTimeController.GetInstance().CheckMergeBonusTime()) { return; }
            TimeBonusUiScript script = BaseSingleton<Battle2DGui>.GetInstance().ShowTimeBonusUi(
                group.enhancer.MergeBonusTime + BaseSingleton<PlayerBuffManager>.GetInstance().GetBonusMergeTime(), 
                group.GetViewPortCenterPoint(_tower.towerCamera));

            if (script == null) { return; }

            _timeBonusUIKeyList.Add(group);
            _timeBonusUIValueList.Add(script);
        }

        /// <summary>
        /// Does nothing for a group with no tracked popup.
        /// </summary>
        public void StartMoveTimeBonusUI(MergeGroup group){
            int idx = _timeBonusUIKeyList.IndexOf(group);
            if (idx == -1) { return; }
            if (idx < 0 || idx >= _timeBonusUIValueList.Count) { return; }
            _timeBonusUIValueList[idx].Move();
        }

        public void UpdateTimeBounsUI(MergeGroup group) {
            int idx = _timeBonusUIKeyList.IndexOf(group);
            
            if (idx == -1) { return; }
            if (idx < 0 || idx >= _timeBonusUIValueList.Count) { return; }
            _timeBonusUIValueList[idx].UpdateTime(
                group.enhancer.MergeBonusTime + BaseSingleton<PlayerBuffManager>.GetInstance().GetBonusMergeTime());
        }

        /// <summary>
        /// With forceRemove the popup object is destroyed. Without it, the popup is only untracked
        /// and its object is left alone.
        /// </summary>
        public void RemoveTimeBonusUI(MergeGroup group, bool forceRemove = false) {
            int idx = _timeBonusUIKeyList.IndexOf(group);
            if (idx == -1) { return; }
            if (idx < 0 || idx >= _timeBonusUIValueList.Count) { return; }
            if (forceRemove) {
                BaseSingleton<Battle2DGui>.GetInstance().DestroyTimeBonus(_timeBonusUIValueList[idx].gameObject);
            }
            _timeBonusUIKeyList.RemoveAt(idx);
            _timeBonusUIValueList.RemoveAt(idx);
        }
        /// <summary>
        /// Destroys every tracked popup, then empties both lists together.
        /// </summary>
        public void RemoveAllTimeBonusUI() {
            for (int i = 0; i < _timeBonusUIKeyList.Count; i ++) {
                BaseSingleton<Battle2DGui>.GetInstance().DestroyTimeBonus(_timeBonusUIValueList[i].gameObject);
            }
            _timeBonusUIKeyList.Clear();
            _timeBonusUIValueList.Clear();
        }

        public void ShowComboChainUI(int comboChain) {
            int percentage = CombatCalculation.GetComboChainPercentage(comboChain);
            BaseSingleton<Battle2DGui>.GetInstance().ShowChain(percentage);
        }

        /// <summary>
        /// Shows the whole seconds left, rounded down, so a countdown of 3.7 shows 3. Models that
        /// are not bombs are left unchanged.
        /// </summary>
        public void CreateBombTimerUI(FSTowerBlock block) {
            if (block.baseBlock.currentModel is BombBlock)
            {
                BombBlock model = (BombBlock)(block.baseBlock.currentModel);
                model.timerTime = Mathf.FloorToInt(block.property.StatusCountDown);
            }
        }

        public void UpdateBombTimerUI(FSTowerBlock block) {
            if (block.baseBlock.currentModel is BombBlock)
            {
                BombBlock model = (BombBlock)(block.baseBlock.currentModel);
                model.timerTime = Mathf.FloorToInt(block.property.StatusCountDown);
            }
        }
        /// <summary>
        /// Any missing link in the block chain ends the call quietly. A bomb model's timer is set
        /// back to 5.
        /// </summary>
        public void RemoveBombTimerUI(FSTowerBlock block) {
            if (block == null) { return; }
            if (block.baseBlock == null) { return; }
            if (block.baseBlock.currentModel == null) { return; }

            if (block.baseBlock.currentModel is BombBlock)
            {
                BombBlock model = (BombBlock)(block.baseBlock.currentModel);
                model.timerTime = 5;
            }
        }

        /// <summary>
        /// Fades the mask to 0.75 and the drag ring to full size, then freezes the background. The
        /// flag makes repeated calls do nothing until DraggingBackgroundOff.
        /// </summary>
        public void DraggingBackgroundOn() {
            if (_isDragginBackgroundOpening) { return; }
            _isDragginBackgroundOpening = true;
            Go.to(this, AnimationTime.TowerMaskFadingTime, new GoTweenConfig()
                .floatProp("maskAlpha", 0.75f));

            Go.to(_tower.towerWorld, AnimationTime.TowerDragStartRingFadeInDuration, new GoTweenConfig()
                .floatProp("scaleRingPercent", 1.0f));

            RenderBackgroundOn();
        }

        /// <summary>
        /// The frozen background stays until the mask fade finishes, while ground effects stop at
        /// once. The flag is cleared even if the background was never opened.
        /// </summary>
        public void DraggingBackgroundOff() {
            if (_isDragginBackgroundOpening) {
                Go.to(this, AnimationTime.TowerMaskFadingTime, new GoTweenConfig()
                    .floatProp("maskAlpha", 0.0f)).setOnCompleteHandler(delegate(AbstractGoTween t) {
                        RenderBackgroundOff();
                    }
                );
                Go.to(_tower.towerWorld, AnimationTime.TowerDragStartRingFadeOutDuration, new GoTweenConfig()
                    .floatProp("scaleRingPercent", 0.0f));
                _tower.ground.StopAllEffect();
            }
            _isDragginBackgroundOpening = false;
        }

        /// <summary>
        /// While the captured background shows, camera tweens and every wave enemy's animation are
        /// paused.
        /// </summary>
        public void RenderBackgroundOn(bool captueNewBackground = true) {
            if (_isRenderBackgroundOpenging) { return; }
            CameraTweenAnimation.GetInstance().isTotalPause = true;
            _isRenderBackgroundOpenging = true;
            _tower.towerWorld.SetRenderBackground(active: true, isCaptureNewBackground: captueNewBackground);

            foreach (BattleEnemy enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values) {
                enemy.PauseAnimation();
            }
        }

        /// <summary>
        /// Has no flag check, so each call unpauses the camera and resumes every wave enemy.
        /// </summary>
        public void RenderBackgroundOff() {
            CameraTweenAnimation.GetInstance().isTotalPause = false;
            Debug.Log("CameraTweenAnimation.GetInstance().isTotalPause " + CameraTweenAnimation.GetInstance().isTotalPause);
            _isRenderBackgroundOpenging = false;
            _tower.towerWorld.SetRenderBackground(active: false);

            foreach (BattleEnemy enemy in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values) {
                enemy.ResumeAnimation();
            }
        }

        /// <summary>
        /// Hides the enemy UI, fades the world to its fever look and starts the ground fever
        /// effect, once per opening.
        /// </summary>
        public void StartFever() {
            if (_isFeverOpening) { return; }
            _isFeverOpening = true;
            BaseSingleton<Battle2DGui>.GetInstance().HideEnemyUi();

            Go.to(_tower.towerWorld, AnimationTime.FeverToBWFadeInDuration, new GoTweenConfig()
                .floatProp("openFeverPercent", 1.0f));
            _tower.ground.PlayFeverModeEffect();
        }

        /// <summary>
        /// Clears the flag with no check, then fades the fever look out and stops the ground
        /// effect.
        /// </summary>
        public void EndFever() {
            _isFeverOpening = false;

            Go.to(_tower.towerWorld, AnimationTime.FeverToBWFadeOutDuration, new GoTweenConfig()
                .floatProp("openFeverPercent", 0.0f));
            _tower.ground.StopFeverModeEffect();
        }
    }
}
