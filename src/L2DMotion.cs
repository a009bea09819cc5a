// Live2D behaviour data carries the number.
public enum L2DMotion
{
	Finger_Pointing, Idle_A, Head_Right, Idle_B, Idle_C, Hand_front_Breast, Hand_on_Breast_A,
	RHand_on_Mouth, Hand_on_Head, Nod, Suprised, Wave, LHand_on_Waist, Hand_front_Waist,
}
