// Live2D behaviour data carries the number.
public enum SFXLive2D
{
	Stamina_Recovery, ClaimReward, GoToL2D, TimeUpForReward, CombineItem, SendGift,
}
