/// <summary>
/// Share target enum whose only member, FacebookSDK, equals zero.
/// </summary>
public enum ShareLocation
{
	FacebookSDK,
}
