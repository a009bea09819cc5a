/*
 * Serializable record pairing a node with a target level and energy.
 */
using System;

namespace FSTower
{
    [Serializable]
    public class HealBrickUpgradeData
    {
        public BlockNode node;
        public int targetLv;
        public int targetEnergy;
        public bool isProcessed;
    }
}
