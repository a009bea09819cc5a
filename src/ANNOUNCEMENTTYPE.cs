// Used as a page index.
public enum ANNOUNCEMENTTYPE
{
	SystemAnnouncement, CalculatedAnnouncement,
}
