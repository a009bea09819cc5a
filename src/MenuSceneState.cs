// Passed to MenuController.ShiftMiddleContent as a MenuContent number (back to the floor list, retry).
public enum MenuSceneState
{
	Floor = (int)MenuContent.Quest3, Battle = (int)MenuContent.Quest4,
}
