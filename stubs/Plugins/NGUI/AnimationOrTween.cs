// NGUI replacement: the AnimationOrTween namespace (play directions of UIPlayTween).
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}
