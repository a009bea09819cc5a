/// <summary>
/// Follow-up choices offered after an API error dialog.
/// </summary>
public enum APIErrorDialogFollowUpMode
{
	QUIT, RETRY, DEADLOOP, CLOSE, RELOGIN,
}
