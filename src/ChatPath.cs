// The tail of a chat bot address (API.ChatRequest puts "chat/v1/<language>" before it).
public class ChatPath
{
	public string path;

	public ChatPath(string path)
	{
		this.path = path;
	}

	// "/suggest/<view>" and, when a team is given, "/<monsterId>,<monsterId>...".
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
