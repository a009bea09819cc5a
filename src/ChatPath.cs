/// <summary>
/// Builds chat suggest paths: View.Team with ids 101 and 205 gives "/suggest/team/101,205", and
/// with null or no ids it gives just "/suggest/team".
/// </summary>
public class ChatPath
{
	public string path;

	public ChatPath(string path)
	{
		this.path = path;
	}

	public static ChatPath GetSuggestPath(ChatType.View view, int[] teamMonsterIds)
	{
		string path = "/suggest/" + view.ToString().ToLower();
		if (teamMonsterIds != null && teamMonsterIds.Length > 0)
		{
			path += "/" + string.Join(",", teamMonsterIds);
		}
		return new ChatPath(path);
	}
}
