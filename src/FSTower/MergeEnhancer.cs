/*
 * Holds one set of merge tuning values: level, level limit, count, count limit, multiplier, time
 * ratio and bonus time, plus a block type and an amount. Each value sits behind a plain int or
 * float property, and its backing field is an intProtected or floatProtected wrapper that converts
 * implicitly on each get and set. Callers can also attach a BaseEliminateSkill and a BaseBuff
 * through two public fields. ResetToDefault puts the seven numeric values back to their initial
 * values, and ToString prints nine properties in one line.
 */
namespace FSTower
{
    using UnityEngine;
    
    
    public class MergeEnhancer
    {
        
        /// <summary>
        /// Level and multiplier start at 1, while the limits and the count start at 0.
        /// ResetToDefault writes these same numbers back, so a change to an initializer must also
        /// be made there.
        /// </summary>
        private AntiCheatTools.ProtectedTypes.intProtected _mergeLevel = 1;
        
        private AntiCheatTools.ProtectedTypes.intProtected _mergeLevelLimit = 0;
        
        private AntiCheatTools.ProtectedTypes.intProtected _mergeCount = 0;
        
        private AntiCheatTools.ProtectedTypes.intProtected _mergeMultiplier = 1;
        
        private AntiCheatTools.ProtectedTypes.intProtected _mergeCountLimit = 0;
        
        private AntiCheatTools.ProtectedTypes.floatProtected _mergeTimeRatio = 1f;
        
        private AntiCheatTools.ProtectedTypes.floatProtected _mergeBonusTime = 1f;
        
        /// <summary>
        /// _mergeBlock is a plain BlockType with no protected wrapper. ResetToDefault leaves it and
        /// _mergeAmount untouched.
        /// </summary>
        private BlockType _mergeBlock;
        
        private AntiCheatTools.ProtectedTypes.intProtected _mergeAmount;
        
        /// <summary>
        /// Callers assign these two references from outside. Neither is cleared by ResetToDefault
        /// or included in ToString.
        /// </summary>
        public BaseEliminateSkill eliminateSkillUnderEffect;
        
        public BaseBuff buffUnderEffect;
        
        public MergeEnhancer()
        {
        }
        
        public BlockType MergeBlock
        {
            get
            {
                return _mergeBlock;
            }
            set
            {
                _mergeBlock = value;
            }
        }
        
        public int MergeAmount
        {
            get
            {
                return _mergeAmount;
            }
            set
            {
                _mergeAmount = value;
            }
        }
        
        public int MergeLevel
        {
            get
            {
                return _mergeLevel;
            }
            set
            {
                _mergeLevel = value;
            }
        }
        
        public int MergeLevelLimit
        {
            get
            {
                return _mergeLevelLimit;
            }
            set
            {
                _mergeLevelLimit = value;
            }
        }
        
        public int MergeCount
        {
            get
            {
                return _mergeCount;
            }
            set
            {
                _mergeCount = value;
            }
        }
        
        public int MergeMultiplier
        {
            get
            {
                return _mergeMultiplier;
            }
            set
            {
                _mergeMultiplier = value;
            }
        }
        
        public int MergeCountLimit
        {
            get
            {
                return _mergeCountLimit;
            }
            set
            {
                _mergeCountLimit = value;
            }
        }
        
        public float MergeTimeRatio
        {
            get
            {
                return _mergeTimeRatio;
            }
            set
            {
                _mergeTimeRatio = value;
            }
        }
        
        public float MergeBonusTime
        {
            get
            {
                return _mergeBonusTime;
            }
            set
            {
                _mergeBonusTime = value;
            }
        }
        
        /// <summary>
        /// Restores only the seven numeric tuning values. MergeBlock, MergeAmount,
        /// eliminateSkillUnderEffect and buffUnderEffect keep what they held, so a caller that
        /// wants a full clear must reset those separately.
        /// </summary>
        public void ResetToDefault()
        {
            this._mergeLevel = 1;
            this._mergeLevelLimit = 0;
            this._mergeCount = 0;
            this._mergeMultiplier = 1;
            this._mergeCountLimit = 0;
            // The integer literal 1 converts to float here, giving the same 1f as the field
            // initializers for time ratio and bonus time.
            this._mergeTimeRatio = 1;
            this._mergeBonusTime = 1;
        }
        
        public override string ToString()
        {
            // Reads through the properties, so each protected field is converted to int or float
            // before formatting. Output follows the order of the format slots 0 to 8.
            return string.Format("[MergeEnhancer: MergeBlock={0}, MergeAmount={1}, MergeLevel={2}, MergeLevelLimit={3}, MergeCount={4}, MergeMultiplier={5}, MergeCountLimit={6}, MergeTimeRatio={7}, MergeBonusTime={8}]", MergeBlock, MergeAmount, MergeLevel, MergeLevelLimit, MergeCount, MergeMultiplier, MergeCountLimit, MergeTimeRatio, MergeBonusTime);
        }
    }
}
