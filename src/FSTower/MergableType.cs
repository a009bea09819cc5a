namespace FSTower
{
    public enum MergableType
    {
        // Mergable (the tutorial's) is Normal, which the merge rule merges
        Normal, Unconnectable, Mergable = Normal,
    }
}
