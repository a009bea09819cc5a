/*
 * Lucky-draw camera states, from idle to the diamond animation.
 */
namespace LuckyDraw
{
    public enum LDCameraState
    {
        Idle, StartUpAnimation, WaitSelection, DiamondAnimation,
    }
}
