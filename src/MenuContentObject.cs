/*
 * Holds one page's settings for MenuController: the page, its view kind, its translated title,
 * whether it has a grid, and its sort order and whether that order can change. The constructor
 * does not set the move-in callback or the grid position.
 */
using UnityEngine;

public class MenuContentObject
{
	public MenuContent content;
	public ViewType type;
	public string title;
	public SimpleCallback moveInAction;
	public Vector3 lastGridPos;
	public SortType gridSortType;
	public bool isHasScrollBar;
	public bool couldChangeSort;

	public MenuContentObject(MenuContent content, ViewType type, string title, bool isHasScrollBar, bool couldChangeSort, SortType gridSortType)
	{
		this.content = content;
		this.type = type;
		this.title = title;
		this.isHasScrollBar = isHasScrollBar;
		this.couldChangeSort = couldChangeSort;
		this.gridSortType = gridSortType;
	}
}
