public enum MenuState
{
	Animation,
}
