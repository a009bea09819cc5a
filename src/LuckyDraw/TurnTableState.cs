/*
 * Lists three states: idle, start-up animation and waiting for selection.
 */
namespace LuckyDraw
{
    public enum TurnTableState
    {
        Idle, StartUpAnimation, WaitSelection,
    }
}
