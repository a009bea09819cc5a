/*
 * Named states of the tower, from standing and fading through dragging to fever.
 */
namespace FSTower
{
    public enum TowerState
    {
        Stand, Hidden, FadingIn, FadingOut, InitDrag, PreWaitDrag, WaitDrag, Dragging, NoMergeDragging,
        UpDownDragging, EndDrag, CollapseReform, Fever, FeverEffect,
    }
}
