/// <summary>
/// Holds lookup keys for translated text, with each constant's value spelled exactly like its name.
/// Callers use the constant instead of a literal, so a mistyped key fails to compile; changing a
/// value, not a name, is what changes the entry looked up.
/// </summary>
public static class TranslationDataKeys
{
	public const string DIALOG_DL_AUTO = "DIALOG_DL_AUTO";
	public const string DIALOG_DL_COMPLETED = "DIALOG_DL_COMPLETED";
	public const string DIALOG_DL_ING = "DIALOG_DL_ING";
	public const string DIALOG_DL_WHOLE_GAME = "DIALOG_DL_WHOLE_GAME";
	public const string DIALOG_RESTART = "DIALOG_RESTART";
	public const string ERROR_BIND_ALREADY = "ERROR_BIND_ALREADY";
	public const string ERROR_WARNING = "ERROR_WARNING";
	public const string LABEL_BIND_FAIL = "LABEL_BIND_FAIL";
	public const string LABEL_CNGLANG = "LABEL_CNGLANG";
	public const string LABEL_CREDITS = "LABEL_CREDITS";
	public const string LABEL_FAIL = "LABEL_FAIL";
	public const string LABEL_FB_BINDED = "LABEL_FB_BINDED";
	public const string LABEL_FB_ONEAC = "LABEL_FB_ONEAC";
	public const string LABEL_FB_REBIND = "LABEL_FB_REBIND";
	public const string LABEL_LOGIN_FAIL = "LABEL_LOGIN_FAIL";
	public const string LABEL_QUIT = "LABEL_QUIT";
	public const string LABEL_SETTING = "LABEL_SETTING";
}
