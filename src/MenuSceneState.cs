/// <summary>
/// Aliases two MenuContent page values under scene-state names.
/// </summary>
public enum MenuSceneState
{
	Floor = (int)MenuContent.Quest3, Battle = (int)MenuContent.Quest4,
}
