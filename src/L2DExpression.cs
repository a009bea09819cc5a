// Live2D behaviour data carries the number.
public enum L2DExpression
{
	Angel_confused, Angel_smile, Angel_happy, Angel_ecstatic, Angel_sad, Angel_worry, Angel_yawn,
	Angel_cry, Angel_surprised,
}
