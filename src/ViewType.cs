/// <summary>
/// Three view layouts: card grid, plain grid and world map.
/// </summary>
public enum ViewType
{
	CardGrid, Grid, WorldMap,
}
