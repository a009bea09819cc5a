/*
 * Keeps a server clock. setTimeStampByServer stores the server's Unix time together with
 * realtimeSinceStartup at that moment, and every current-time method adds the real time elapsed
 * since then, so device clock changes after a sync don't matter. Before the first sync, the stamps
 * come from the device's UTC clock. Local dates add a fixed whole-hour offset that is read once
 * from the device.
 */
using System;

public static class ServerTime
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Holds the moment of the last sync and does not advance; getCurrentDateTime gives the
	/// present.
	/// </summary>
	public static DateTime ServerUtcNow = DateTime.UtcNow;
	public static long ServerTimeStamp = (long)(DateTime.UtcNow - EPOCH).TotalSeconds;
	/// <summary>
	/// The offset is rounded to whole hours, so a half-hour zone is shifted by a rounded amount.
	/// </summary>
	public static long LocalTimezone = (long)Math.Round((DateTime.Now - DateTime.UtcNow).TotalHours);
	private static float _syncedAt = UnityEngine.Time.realtimeSinceStartup;

	public static void setTimeStampByServer(long timeStamp)
	{
		ServerUtcNow = getRelativeDateTime(timeStamp);
		ServerTimeStamp = timeStamp;
		_syncedAt = UnityEngine.Time.realtimeSinceStartup;
	}

	public static double getCurrentTimeStampDouble(double offset = 0)
	{
		// Example: a sync at 1000 when realtime was 50 s returns 1012.5 at realtime 62.5 s, and
		// getCurrentTimeStamp floors that to 1012.
		return ServerTimeStamp + (double)(UnityEngine.Time.realtimeSinceStartup - _syncedAt) + offset;
	}

	public static long getCurrentTimeStamp(long offset = 0)
	{
		return (long)Math.Floor(getCurrentTimeStampDouble(offset));
	}

	public static DateTime getRelativeDateTime(long timeStamp)
	{
		return EPOCH.AddSeconds(timeStamp);
	}

	public static DateTime addLocalTimeZone(DateTime dateTime)
	{
		return DateTime.SpecifyKind(dateTime.AddHours(LocalTimezone), DateTimeKind.Local);
	}

	public static DateTime getServerTimestampLocalDateTime(long timeStamp)
	{
		return addLocalTimeZone(getRelativeDateTime(timeStamp));
	}

	public static DateTime getCurrentDateTime(long offset = 0)
	{
		return getServerTimestampLocalDateTime(getCurrentTimeStamp(offset));
	}

	public static DateTime getCurrentDateTime(ref DateTime dateTime, long offset)
	{
		dateTime = getCurrentDateTime(offset);
		return dateTime;
	}

	public static DateTime getLocalTimeZoneCurrentDateTime(long offset = 0)
	{
		return getCurrentDateTime(offset);
	}

	public static string TimeStampToRemainTime(long endTimeStamp)
	{
		return getRemainingEventTimeInString(endTimeStamp - getCurrentTimeStamp());
	}

	public static string getRemainingEventTimeInString(long seconds)
	{
		// Negative input shows 00:00:00; 90061 s gives "1d 01:01:01".
		TimeSpan t = TimeSpan.FromSeconds(Math.Max(0L, seconds));
		if (t.Days > 0)
			return string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", t.Days, t.Hours, t.Minutes, t.Seconds);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
	}

	public static string getRemainingTimeInString(long seconds, bool isRemaining)
	{
		if (isRemaining)
			return getRemainingEventTimeInString(seconds);
		// Integer division: 7300 s shows 2 hours; exactly 3600 s falls to the minute text as 60,
		// and under 60 s shows 0.
		if (seconds >= 86400)
			return string.Format(LM.Text("LABEL_LAST_ONLINE_DAY", TranslationTable.MCSV), seconds / 86400);
		if (seconds > 3600)
			return string.Format(LM.Text("LABEL_LAST_ONLINE_HOUR", TranslationTable.MCSV), seconds / 3600);
		return string.Format(LM.Text("LABEL_LAST_ONLINE_MINUTE", TranslationTable.MCSV), seconds / 60);
	}
}
