namespace FSTower
{
    public enum MergableType
    {
        Normal, Mergable, Unconnectable,
    }
}
