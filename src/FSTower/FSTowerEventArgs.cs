/*
 * Event argument types for the end of a merge and for the removal of a single block.
 * MergeFinishEventArgs keeps its main type, count and merged-type list in intProtected fields and
 * converts to and from BlockType or int on every get and set; SingleRemoveEventArgs holds plain
 * auto-properties.
 */
using System;
using UnityEngine;
using AntiCheatTools.ProtectedTypes;

namespace FSTower
{
    public class MergeFinishEventArgs : EventArgs
    {
        private intProtected _mainBlockType;
        private intProtected _mainBlockCount;
        private intProtected[] _mergedBlockTypeList;

        public MergeFinishEventArgs()
        {
        }

        public BlockType mainBlockType
        {
            get
            {
                // The enum travels through int in both directions, so any BlockType value
                // round-trips unchanged.
                return (BlockType)(int)_mainBlockType;
            }
            set
            {
                _mainBlockType = (intProtected)(int)value;
            }
        }

        public int mainBlockCount
        {
            get
            {
                return (int)_mainBlockCount;
            }
            set
            {
                _mainBlockCount = (intProtected)value;
            }
        }

        public BaseEliminateSkill eliminateSkillUnderEffect
        {
            get;
            set;
        }

        public BaseBuff buffUnderEffect
        {
            get;
            set;
        }

        /// <summary>
        /// Both accessors copy element by element into a new array, so changing the returned array
        /// or the assigned array later does not alter the stored list.
        /// </summary>
        public BlockType[] mergedBlockTypeList
        {
            get
            {
                // Reads the stored array's length, so this property must be assigned before it is
                // read.
                BlockType[] ret = new BlockType[_mergedBlockTypeList.Length];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = (BlockType)(int)_mergedBlockTypeList[i];
                }

                return ret;
            }
            set
            {
                intProtected[] values = new intProtected[value.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = (intProtected)(int)value[i];
                }

                _mergedBlockTypeList = values;
            }
        }

        public Vector3 removedPosition
        {
            get;
            set;
        }
    }

    public class SingleRemoveEventArgs : EventArgs
    {
        public SingleRemoveEventArgs()
        {
        }

        public TowerBlockProperty blockProperty
        {
            get;
            set;
        }

        public Vector3 removedPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Tells handlers which way the single block left the tower.
        /// </summary>
        public RemoveBlockDirection removedDirection
        {
            get;
            set;
        }
    }
}
