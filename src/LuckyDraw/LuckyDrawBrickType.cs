namespace LuckyDraw
{
    // Fixed by the code: Water..Thunder 1..4, Bronze..Diamond 5..8, ten brick meshes (0..9).
    public enum LuckyDrawBrickType
    {
        Gray, Water, Fire, Wind, Thunder, Bronze, Silver, Gold, Diamond, Cat, Cat3, Cat4, Nihility = Gray,
    }
}
