/*
 * Kinds of tower events; blocks themselves register SpawnBlock, Exploding and Transforming.
 */
namespace FSTower
{
    public enum TowerEventType
    {
        Preload, InitDrop, SpawnBlock, MergeBlock, Transforming, Exploding, Collapsed, TowerStable,
        TowerNoBlockRemove, ES_HideBlock,
    }
}
