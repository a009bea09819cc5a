/*
 * Lucky-draw brick kinds. Nihility is an alias that shares Gray's value.
 */
namespace LuckyDraw
{
    public enum LuckyDrawBrickType
    {
        Gray, Water, Fire, Wind, Thunder, Bronze, Silver, Gold, Diamond, Cat, Cat3, Cat4, Nihility = Gray,
    }
}
