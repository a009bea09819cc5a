/// <summary>
/// Kinds of announcement: system ones and calculated ones.
/// </summary>
public enum ANNOUNCEMENTTYPE
{
	SystemAnnouncement, CalculatedAnnouncement,
}
