/*
 * Which view a lucky draw ends on: one brick, many bricks, a card or multiple card icons.
 */
namespace LuckyDraw
{
    public enum LuckyDrawEndView
    {
        OneBrick, ManyBricks, CardView, MultiCardIconView,
    }
}
