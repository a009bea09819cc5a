/// <summary>
/// Three log channels; Shorten turns Report into R, WatchDog into W and any other value into D.
/// </summary>
public enum LogChannel
{
	DebugLog,
	Report,
	WatchDog,
}

public static class LogChannelExtension
{
	public static string Shorten(this LogChannel channel)
	{
		switch(channel)
		{
		case LogChannel.Report:
			return "R";
		case LogChannel.WatchDog:
			return "W";
		default:
			return "D";
		}
	}
}
