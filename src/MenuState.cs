/// <summary>
/// Marks whether the menu is mid-transition, on a menu page or on the floor map.
/// </summary>
public enum MenuState
{
	Animation,
	MENU,
	FLOOR_MAP,
}
