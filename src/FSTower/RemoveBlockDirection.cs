/*
 * Side a dragged-off block leaves toward; None when not set.
 */
namespace FSTower
{
    public enum RemoveBlockDirection
    {
        None, Left, Right,
    }
}
