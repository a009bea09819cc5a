/// <summary>
/// Lists four status values, from having data to a call in progress.
/// </summary>
public enum L2DDVStatus
{
	HasData, NoAction, NoData, Calling,
}
