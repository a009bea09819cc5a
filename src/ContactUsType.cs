/// <summary>
/// Sent to the server as an int, so OtherQuery is 0 and BanACQuery is 4.
/// </summary>
public enum ContactUsType
{
	OtherQuery, AccountQuery, StoneQuery, RewardQuery, BanACQuery,
}
