/*
 * States of the lucky-draw brick controller, from disabled to showing the card.
 */
namespace LuckyDraw
{
    public enum LDBrickControllerState
    {
        Disable, InitDrop, WaitTouch, MergeBlocks, ShowSelectedBrick, ShowAllBrick, ShowCard,
    }
}
