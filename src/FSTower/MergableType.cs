namespace FSTower
{
    public enum MergableType
    {
        // Mergable is what the tutorial sets to give its locked bricks back to the merge rule, which merges Normal ones
        Normal, Unconnectable, Mergable = Normal,
    }
}
