/// <summary>
/// Two tween kinds: MoveTo is 0 and the default, and ScaleTo is 1.
/// </summary>
public enum TweenAction
{
	MoveTo, ScaleTo,
}
