// The server sends the number.
public enum UserLanguage
{
	en_US, zh_HK, zh_TW, zh_CN,
}
