/*
 * Per-brick lucky-draw states, from waiting for a touch to frozen.
 */
namespace LuckyDraw
{
    public enum LDBrickState
    {
        WaitTouch, ShowSelectedBrick, Merging, ScaleAndFadeOut, IdleForFinish, Freeze,
    }
}
