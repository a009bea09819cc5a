/*
 * Drives a slide-in panel that filters card and helper lists by element and race and sorts them by
 * one chosen key, then pushes the result into whichever grid the menu is showing. Filter buttons
 * toggle flags in _filterList, with _filterNumberList keeping up to five picks in the order they
 * were chosen. Sort buttons are rebuilt on each Show from GetSortList and call SortSet, which
 * stores the choice and re-runs filterAndSortGridView for card grids or
 * filterAndSortFriendGridView for helper grids. Both paths fetch fresh data, filter, then sort
 * with weighted comparators, write the list back and refresh the filter buttons. Move animates the
 * panel in or out, and isMoving and isShowing gate Show so that a second call while open closes
 * the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MH;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scene singleton for the menu; other menu code reaches it through the MenuSceneSingleton instance
/// that Awake registers.
/// </summary>
public class FilterSortingController : MenuSceneSingleton<FilterSortingController>
{
	/// <summary>
	/// Which of the panel's two views is current; only _ShiftView writes it, and every Move in
	/// resets it to Sort.
	/// </summary>
	public enum FilterOrSort
	{
		Filter,
		Sort
	}

	/// <summary>
	/// Set by _ShiftView from the two view buttons and by Move(In); nothing else in this class
	/// reads it.
	/// </summary>
	public FilterSortingController.FilterOrSort currentShow;

	/// <summary>
	/// True from the start of Move until a tween completion callback clears it; Show returns at
	/// once while it is set, so a second tap during the animation is dropped.
	/// </summary>
	public bool isMoving;

	/// <summary>
	/// Set only when the move-in tween completes and cleared when the move-out tween completes;
	/// Show uses it to turn a second call into a close.
	/// </summary>
	public bool isShowing;

	/// <summary>
	/// Slid between x=420 and x=320 by Move; leftHolder mirrors it at the negated positions.
	/// </summary>
	public GameObject rightHolder;

	public GameObject leftHolder;

	public UISprite mask;

	public SimpleButton closeBtn;

	/// <summary>
	/// Parent of the sort buttons; CreateSortButton adds children to it and the move-out callback
	/// destroys them all.
	/// </summary>
	public UIGrid sortBtnGrid;

	/// <summary>
	/// Small icons showing the active filters in pick order; RefreshFilterButton indexes slots 0 to
	/// 4, matching the five-filter cap.
	/// </summary>
	public UISprite[] miniIconArr;

	public UIPanel container;

	public UISprite bg;

	public SimpleButton changeFilterBtn;

	public SimpleButton changeSortingBtn;

	public UILabel currentSortLabel;

	public UISprite filterTop;

	public UILabel functionBtnLabel;

	public SimpleButton resetBtn;

	public SimpleButton confirmBtn;

	/// <summary>
	/// Maps each sort key to its button so RefreshFilterButton can light the current one;
	/// CreateSortButton replaces it on every Show, and it stays null until then.
	/// </summary>
	public Dictionary<SortType, SimpleButton> sortBtnDic;

	/// <summary>
	/// Filter toggles in fixed order: indices 0 to 4 are elements, read as (AttributeType)i, and 5
	/// and up are races, read as (RacialType)(i - 4).
	/// </summary>
	public List<SimpleButton> filterBtnList;

	public GameObject filterBtnHolder;

	public GameObject SortingBtnHolder;

	/// <summary>
	/// Objects turned on while the panel is in and off when it leaves.
	/// </summary>
	public GameObject[] blockingObj;

	/// <summary>
	/// One flag per entry of filterBtnList, parallel by index; Start fills it with false, so its
	/// length equals the button count.
	/// </summary>
	private List<bool> _filterList = new List<bool>();

	/// <summary>
	/// Indices of active filters in the order they were turned on; its count is the number of
	/// active filters and is capped at five by filterOnClick.
	/// </summary>
	private List<int> _filterNumberList = new List<int>();

	/// <summary>
	/// Sort key used by every filter-and-sort pass; SortSet is its only writer in this class and
	/// also saves it to player prefs.
	/// </summary>
	public SortType currentSortType = SortType.Element;

	/// <summary>
	/// Registers this object as the singleton only if none is set, so an earlier instance is kept
	/// when a second one wakes.
	/// </summary>
	private void Awake()
	{
		if (MenuSceneSingleton<FilterSortingController>._instance == null)
		{
			MenuSceneSingleton<FilterSortingController>._instance = this;
		}
	}

	/// <summary>
	/// Wires every button, sizes _filterList to the filter buttons and then hides the panel; the
	/// flag list must exist before RefreshFilterButton runs at the end, because that method walks
	/// it.
	/// </summary>
	private void Start()
	{
		// Confirm only closes the panel: MoveAction(0) slides it out and does not apply anything,
		// because every filter or sort click has already refreshed the grid.
		this.confirmBtn.Init(new SimpleCallback(new CallbackData<int>(new Action<int>(this.MoveAction), 0)), LM.Text("LABEL_OK", TranslationTable.MCSV), EventTriggerType.PointerClick);
		for (int i = 0; i < this.filterBtnList.Count; i++)
		{
			string callLabel = string.Empty;
			// The first five indices get element labels, and their order here must agree with the
			// (AttributeType)i mapping in _getFilterElement so that a button filters the element
			// it shows.
			if (i < 5)
			{
				switch (i)
				{
				case 0:
					callLabel = LM.Text("LABEL_ELEMENT_SORT_WAT", TranslationTable.MCSV);
					break;
				case 1:
					callLabel = LM.Text("LABEL_ELEMENT_SORT_FIR", TranslationTable.MCSV);
					break;
				case 2:
					callLabel = LM.Text("LABEL_ELEMENT_SORT_WIN", TranslationTable.MCSV);
					break;
				case 3:
					callLabel = LM.Text("LABEL_ELEMENT_SORT_LIT", TranslationTable.MCSV);
					break;
				case 4:
					callLabel = LM.Text("LABEL_ELEMENT_SORT_NEU", TranslationTable.MCSV);
					break;
				}
			}
			else
			{
				// Race label key is built from the enum name, so index 5 uses the name of
				// (RacialType)1, the same value _getFilterRacial returns for that index.
				callLabel = LM.Text("LABEL_RACE_SHORT_" + (RacialType)(i - 4), TranslationTable.MCSV);
			}
			// Each callback carries its own index i, so filterOnClick knows which flag to toggle.
			this.filterBtnList[i].Init(new SimpleCallback(new CallbackData<int>(new Action<int>(this.filterOnClick), i)), callLabel, EventTriggerType.PointerClick);
		}
		// One false flag per button; filterOnClick's range check relies on this list having the
		// same length as filterBtnList.
		for (int k = 0; k < this.filterBtnList.Count; k++)
		{
			this._filterList.Add(false);
		}
		// Hidden until Show or MoveAction(1) turns it back on.
		base.gameObject.SetActive(false);
		this.isMoving = false;
		this.closeBtn.Init(GameTools.CreateCallback(delegate
		{
			this.MoveAction(0);
		}), LM.Text("LABEL_OK", TranslationTable.MCSV), EventTriggerType.PointerClick);
		this.RefreshFilterButton();
		this._ShiftView(FilterSortingController.FilterOrSort.Sort);
		this.changeFilterBtn.Init(GameTools.CreateCallback(delegate
		{
			this._ShiftView(FilterSortingController.FilterOrSort.Filter);
		}), LM.Text("LABEL_FILTER", TranslationTable.MCSV), EventTriggerType.PointerClick);
		this.changeSortingBtn.Init(GameTools.CreateCallback(delegate
		{
			this._ShiftView(FilterSortingController.FilterOrSort.Sort);
		}), LM.Text("LABEL_SORT", TranslationTable.MCSV), EventTriggerType.PointerClick);
		// Reset clears every filter and re-applies the current sort; SortSet refreshes the grid,
		// so the cleared filter takes effect at once.
		this.resetBtn.Init(GameTools.CreateCallback(delegate
		{
			this.ClearAllFilter();
			this.SortSet(this.currentSortType);
			this.RefreshFilterButton();
		}), LM.Text("LABEL_RESET", TranslationTable.MCSV), EventTriggerType.PointerClick);
	}

	private void _ShiftView(FilterSortingController.FilterOrSort view)
	{
		this.currentShow = view;
	}

	/// <summary>
	/// Reads flags 0 to 4 and casts each set index straight to AttributeType; the list must hold at
	/// least five entries or indexing fails.
	/// </summary>
	private List<AttributeType> _getFilterElement(List<bool> filter)
	{
		List<AttributeType> list = new List<AttributeType>();
		for (int i = 0; i < 5; i++)
		{
			if (filter[i])
			{
				list.Add((AttributeType)i);
			}
		}
		return list;
	}

	/// <summary>
	/// Reads flags from index 5 on and shifts each by four, so index 5 becomes (RacialType)1 and
	/// index 8 becomes (RacialType)4.
	/// </summary>
	private List<RacialType> _getFilterRacial(List<bool> filter)
	{
		List<RacialType> list = new List<RacialType>();
		for (int i = 5; i < filter.Count; i++)
		{
			if (filter[i])
			{
				list.Add((RacialType)(i - 4));
			}
		}
		return list;
	}

	/// <summary>
	/// Toggles one filter and re-runs the matching grid refresh; out-of-range indices are ignored.
	/// </summary>
	public void filterOnClick(int index)
	{
		if (index < 0 || index >= this._filterList.Count)
		{
			return;
		}
		bool flag = !this._filterList[index];
		if (flag)
		{
			// A sixth filter is silently refused, which keeps _filterNumberList within the five
			// mini-icon slots.
			if (this._filterNumberList.Count >= 5)
			{
				return;
			}
			this._filterList[index] = true;
			this._filterNumberList.Add(index);
		}
		else
		{
			this._filterList[index] = false;
			// Removes by value, so only that index leaves and the pick order of the others is
			// kept.
			this._filterNumberList.Remove(index);
		}
		// Card grids take the card path; any other view type takes the helper-grid path.
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
		{
			this.filterAndSortGridView(false);
		}
		else
		{
			this.filterAndSortFriendGridView(false);
		}
	}

	/// <summary>
	/// Within a group the picks are ORed and between groups they are ANDed, for example picking
	/// fire and water plus one race keeps cards of either element that also have that race. With no
	/// flags set the list passes through unchanged and is the same instance that was passed in.
	/// </summary>
	public List<CardButtonData> filterToList(List<CardButtonData> list, List<bool> filter, bool canUpgrade = false, bool canEvol = false)
	{
		List<AttributeType> element = this._getFilterElement(filter);
		List<RacialType> racial = this._getFilterRacial(filter);
		if (element.Count > 0 && racial.Count > 0)
		{
			list = (from c in list
			where element.Contains(c.card.attribute) && racial.Contains(c.card.race)
			select c).ToList<CardButtonData>();
		}
		else if (element.Count == 0 && racial.Count > 0)
		{
			list = (from c in list
			where racial.Contains(c.card.race)
			select c).ToList<CardButtonData>();
		}
		else if (element.Count > 0 && racial.Count == 0)
		{
			list = (from c in list
			where element.Contains(c.card.attribute)
			select c).ToList<CardButtonData>();
		}
		// CanUpgrade and CanEvol sorts also act as filters, set by filterAndSortToList, keeping
		// only cards below maxLevel or cards flagged availableForEvolve.
		if (canUpgrade)
		{
			list = (from c in list
			where c.card.level < c.card.maxLevel
			select c).ToList<CardButtonData>();
		}
		if (canEvol)
		{
			list = (from c in list
			where c.card.availableForEvolve
			select c).ToList<CardButtonData>();
		}
		return list;
	}

	/// <summary>
	/// Stores the chosen key, updates the menu's function label and this panel's label, saves it
	/// per menu content and refreshes the grid.
	/// </summary>
	public void SortSet(SortType type)
	{
		// The menu object's own sort type is updated only where couldChangeSort allows, but the
		// label, the saved pref and currentSortType change regardless.
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.couldChangeSort)
		{
			MenuSceneSingleton<MenuController>.GetInstance().currentMCO.gridSortType = type;
		}
		// The label key is "LABEL_" plus the upper-cased enum name, so SortType.CreatedTime looks
		// up "LABEL_CREATEDTIME".
		MenuSceneSingleton<MenuController>.GetInstance().SetFunctionButtonString(LM.Text("LABEL_" + type.ToString().ToUpper(), TranslationTable.MCSV));
		// Saved under the content name plus ".Sort", for example "Inventory1.Sort", holding the
		// enum's int value.
		MPlayerPrefs.SavePref<int>(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content.ToString() + ".Sort", (int)type);
		this.currentSortType = type;
		this.currentSortLabel.text = LM.Text("LABEL_" + type.ToString().ToUpper(), TranslationTable.MCSV);
		// Card grids always refresh here; helper grids refresh only when the grid view holds
		// helper options, so other list grids keep their order.
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
		{
			this.filterAndSortGridView(false);
		}
		else if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.Grid && VerticalGridController.GetInstance().gridView.menuButtonType == MenuButtonType.HelperOption)
		{
			this.filterAndSortFriendGridView(false);
		}
	}

	/// <summary>
	/// Sorts the list in place with List.Sort and returns the same instance. Each comparator adds
	/// CompareTo results scaled by powers of two, with the highest weight on the most important
	/// key; while each CompareTo gives -1, 0 or 1, a weight larger than the sum of all lower ones
	/// decides the sign. Writing y.CompareTo(x) puts larger values first, and x.CompareTo(y) puts
	/// smaller ones first.
	/// </summary>
	public List<CardButtonData> sortToList(List<CardButtonData> list, SortType sortType, SortTypeFor sortTypeFor = SortTypeFor.Inventory)
	{
		switch (sortType)
		{
		// Pinned cards first, then helper cards, in-use cards, newest created, attribute
		// ascending, monster id ascending and most exp.
		case SortType.CreatedTime:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					// Example: if x is pinned and y is not, the first term is -64 and the other
					// terms sum to at most 63 in size, so x sorts before y whatever its age or
					// exp.
					num = (y.card.isTop.CompareTo(x.card.isTop) * 64 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 32 + y.card.isUsing.CompareTo(x.card.isUsing) * 16 + y.card.created.CompareTo(x.card.created) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				// Upgrade context: cards sharing the first active skill of the card selected in
				// InventoryController come ahead of everything, using weight 128 above the usual
				// keys.
				case SortTypeFor.InventoryUpgrade:
				{
					// num2 is 1 when y matches the selected skill; num2.CompareTo(num3) is
					// positive when only y matches, which places y before x.
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 128 + y.card.isTop.CompareTo(x.card.isTop) * 64 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 32 + y.card.isUsing.CompareTo(x.card.isUsing) * 16 + y.card.created.CompareTo(x.card.created) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				// Team editing leaves out the helper and in-use keys, so only pinned state,
				// creation time, attribute, monster id and exp order the cards.
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.created.CompareTo(x.card.created) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Element order keeps pinned and helper cards first, then groups by attribute ascending,
		// then monster id, then highest exp.
		case SortType.Element:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Same layout as the element order with race in place of attribute as the grouping key.
		case SortType.Race:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.race.CompareTo(y.card.race) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.race.CompareTo(y.card.race) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + x.card.race.CompareTo(y.card.race) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Attack is compared y against x, so the highest attack comes first within the pinned and
		// helper groups.
		case SortType.Attack:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.attack.CompareTo(x.card.attack) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.attack.CompareTo(x.card.attack) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + y.card.attack.CompareTo(x.card.attack) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Highest hp first, with the same pinned, helper and tie-break keys as the attack order.
		case SortType.Life:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.hp.CompareTo(x.card.hp) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.hp.CompareTo(x.card.hp) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + y.card.hp.CompareTo(x.card.hp) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Highest recover value first, with the same surrounding keys as the attack order.
		case SortType.Recover:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.recover.CompareTo(x.card.recover) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + y.card.recover.CompareTo(x.card.recover) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + y.card.recover.CompareTo(x.card.recover) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Same ordering as the element sort; the can-upgrade difference comes from the level
		// filter that filterAndSortToList turns on for this key.
		case SortType.CanUpgrade:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Cards ready to evolve come first after pinned and helper cards; in the default branch
		// cards of the Upgrade race are also lifted ahead within the same attribute.
		case SortType.CanEvol:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				default:
				{
					// num2 and num3 mark cards of the Upgrade race; weight 4 sits below attribute,
					// so it only reorders cards that share an attribute.
					int num2 = (y.card.race != RacialType.Upgrade) ? 0 : 1;
					int num3 = (x.card.race != RacialType.Upgrade) ? 0 : 1;
					num = (y.card.isTop.CompareTo(x.card.isTop) * 64 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 32 + y.card.readyForEvolution.CompareTo(x.card.readyForEvolution) * 16 + x.card.attribute.CompareTo(y.card.attribute) * 8 + num2.CompareTo(num3) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 64 + y.card.isTop.CompareTo(x.card.isTop) * 32 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 16 + y.card.readyForEvolution.CompareTo(x.card.readyForEvolution) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				case SortTypeFor.TeamEdit:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.readyForEvolution.CompareTo(x.card.readyForEvolution) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Team cost is ascending here, so cheaper cards come first; Mail and TeamEdit fall to the
		// default branch.
		case SortType.TeamCost:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 8 + x.card.monster.teamSize.CompareTo(y.card.monster.teamSize) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 16 + y.card.isTop.CompareTo(x.card.isTop) * 8 + x.card.monster.teamSize.CompareTo(y.card.monster.teamSize) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				}
				return num;
			});
			break;
		// Most stars first after pinned cards, then attribute, monster id and exp.
		case SortType.Rare:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.monster.star.CompareTo(x.card.monster.star) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 32 + y.card.isTop.CompareTo(x.card.isTop) * 16 + y.card.monster.star.CompareTo(x.card.monster.star) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				}
				return num;
			});
			break;
		// Favourites come after pinned and helper cards and before the attribute grouping.
		case SortType.Favor:
			Debug.Log("Is Sort");
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				default:
					num = (y.card.isTop.CompareTo(x.card.isTop) * 32 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 16 + y.card.isFavor.CompareTo(x.card.isFavor) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				case SortTypeFor.InventoryUpgrade:
				{
					int num2 = (y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					int num3 = (x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
					num = (num2.CompareTo(num3) * 64 + y.card.isTop.CompareTo(x.card.isTop) * 32 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 16 + y.card.isFavor.CompareTo(x.card.isFavor) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1);
					break;
				}
				}
				return num;
			});
			break;
		// Sorts by monster id alone and only for the plain inventory; in any other context the
		// list order is left as it came in.
		case SortType.MonsterId:
			if (sortTypeFor == SortTypeFor.Inventory)
			{
				list.Sort((CardButtonData x, CardButtonData y) => x.card.monsterId.CompareTo(y.card.monsterId));
			}
			break;
		// Ranks material cards for the upgrade screen with twelve keys weighted 2048 down to 1, so
		// each key outranks all keys below it.
		case SortType.UpgradeExp:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				// num and num2 are merge exp values; on the Inventory3 view they are scaled by 1.5
				// when the attribute matches the selected card, so 100 becomes 150 before
				// comparison.
				int num = y.card.mergeExp;
				int num2 = x.card.mergeExp;
				if (MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Inventory3)
				{
					if (y.card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute)
					{
						num = (int)((float)num * 1.5f);
					}
					if (x.card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute)
					{
						num2 = (int)((float)num2 * 1.5f);
					}
				}
				// num3 and num4 flag Upgrade-race cards, other than monsterId 269, whose attribute
				// matches the selected card; num5 and num6 drop the attribute condition and sit
				// one weight lower.
				int num3 = (y.card.monsterId != 269 && y.card.race == RacialType.Upgrade && y.card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute) ? 1 : 0;
				int num4 = (x.card.monsterId != 269 && x.card.race == RacialType.Upgrade && x.card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute) ? 1 : 0;
				int num5 = (y.card.monsterId != 269 && y.card.race == RacialType.Upgrade) ? 1 : 0;
				int num6 = (x.card.monsterId != 269 && x.card.race == RacialType.Upgrade) ? 1 : 0;
				// Cards that InventoryController reports through IsRecommandExp, then
				// IsRecommandExp2, rank above the plain merge exp comparison.
				int num7 = (!MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp(y.card.monsterId)) ? 0 : 1;
				int num8 = (!MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp(x.card.monsterId)) ? 0 : 1;
				int num9 = (!MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp2(y.card.monsterId)) ? 0 : 1;
				int num10 = (!MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp2(x.card.monsterId)) ? 0 : 1;
				// The shared-skill bonus applies only when the selected card's first skill id is
				// not 0; otherwise both flags stay 0 and this key never decides.
				int num11 = (MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId == 0 || y.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
				int num12 = (MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId == 0 || x.card.activeSkillList[0].skillId != MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId) ? 0 : 1;
				// Weights run pinned 2048, helper 1024, favourite 512, shared skill 256, matching
				// Upgrade race 128, Upgrade race 64, the two recommend flags 32 and 16, merge exp
				// 8, then attribute, monster id and exp.
				return y.card.isTop.CompareTo(x.card.isTop) * 2048 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 1024 + y.card.isFavor.CompareTo(x.card.isFavor) * 512 + num11.CompareTo(num12) * 256 + num3.CompareTo(num4) * 128 + num5.CompareTo(num6) * 64 + num7.CompareTo(num8) * 32 + num9.CompareTo(num10) * 16 + num.CompareTo(num2) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1;
			});
			break;
		// Highest sell coin first, with pinned, helper and favourite cards kept ahead of the price
		// order.
		case SortType.SellPrice:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				return y.card.isTop.CompareTo(x.card.isTop) * 64 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 32 + y.card.isFavor.CompareTo(x.card.isFavor) * 16 + y.card.sellCoin.CompareTo(x.card.sellCoin) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1;
			});
			break;
		// Amplify points come from the AmplificationUI singleton; without an instance both sides
		// score 0 and the order falls through to attribute, monster id and exp.
		case SortType.AmplifyPoint:
			list.Sort(delegate(CardButtonData x, CardButtonData y)
			{
				int num = (AmplificationUI.GetInstance() != null) ? AmplificationUI.GetInstance().GetAmplifyPoint(y.card) : 0;
				int num2 = (AmplificationUI.GetInstance() != null) ? AmplificationUI.GetInstance().GetAmplifyPoint(x.card) : 0;
				return y.card.isTop.CompareTo(x.card.isTop) * 64 + y.card.isHelperCard.CompareTo(x.card.isHelperCard) * 32 + y.card.isFavor.CompareTo(x.card.isFavor) * 16 + num.CompareTo(num2) * 8 + x.card.attribute.CompareTo(y.card.attribute) * 4 + x.card.monsterId.CompareTo(y.card.monsterId) * 2 + y.card.exp.CompareTo(x.card.exp) * 1;
			});
			break;
		}
		return list;
	}

	/// <summary>
	/// CanUpgrade and CanEvol turn on the matching filter in filterToList before sorting, so these
	/// two sort keys also remove cards.
	/// </summary>
	public List<CardButtonData> filterAndSortToList(List<CardButtonData> list, List<bool> filter, SortType sort, SortTypeFor sortFor)
	{
		bool canUpgrade = false;
		bool canEvol = false;
		if (sort == SortType.CanUpgrade)
		{
			canUpgrade = true;
		}
		if (sort == SortType.CanEvol)
		{
			canEvol = true;
		}
		// Filtering first means sortToList only sorts the cards that remain.
		list = this.filterToList(list, filter, canUpgrade, canEvol);
		list = this.sortToList(list, sort, sortFor);
		return list;
	}

	/// <summary>
	/// Rebuilds the card grid: pulls fresh data, sets non-monster entries aside, filters and sorts
	/// the monsters, puts the set-aside entries back for certain screens, then redraws. When
	/// isClosing is true the panel also slides out afterwards.
	/// </summary>
	public void filterAndSortGridView(bool isClosing = false)
	{
		// Tweens are stopped before the data is replaced, so no animation runs on entries that are
		// about to be reordered.
		CardGridController.GetInstance().StopCardTweening();
		CardGridController.GetInstance().gridView.ReGetData();
		List<CardButtonData> gridCardList = CardGridController.GetInstance().gridView.gridCardList;
		// Non-monster entries are copied out and then removed from the grid's own list, so they
		// are kept out of filtering and sorting.
		List<CardButtonData> leaderCards = gridCardList.FindAll((CardButtonData card) => card.type != CardButtonType.Monster);
		gridCardList.RemoveAll((CardButtonData card) => card.type != CardButtonType.Monster);
		List<CardButtonData> list = gridCardList;
		// Inventory is the fallback context; only the three screens listed below switch the
		// comparator set.
		SortTypeFor sortTypeFor = SortTypeFor.Inventory;
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentView)
		{
		case MenuContent.Team2:
		case MenuContent.Team3:
			sortTypeFor = SortTypeFor.TeamEdit;
			break;
		case MenuContent.Quest4:
			sortTypeFor = SortTypeFor.ChooseHelper;
			break;
		case MenuContent.Inventory3:
			sortTypeFor = SortTypeFor.InventoryUpgrade;
			break;
		}
		list = this.filterAndSortToList(list, this._filterList, this.currentSortType, sortTypeFor);
		// Assigned before the inserts below; since it is the same list object, the later Insert
		// and AddRange still show in the grid.
		CardGridController.GetInstance().gridView.gridCardList = list;
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content)
		{
		// Only the first set-aside entry is restored, at the front of the list.
		case MenuContent.Team3:
			if (leaderCards.Count > 0)
			{
				list.Insert(0, leaderCards[0]);
			}
			break;
		case MenuContent.Inventory1:
			// In Inventory1 set-aside entries are appended only while no filter is active, so any
			// filter hides them.
			if (this._filterNumberList.Count == 0)
			{
				list.AddRange(leaderCards);
			}
			break;
		}
		CardGridController.GetInstance().gridView.Refresh(false);
		CardGridController.GetInstance().gridView.RestrictGridView();
		this.RefreshFilterButton();
		if (isClosing)
		{
			this.MoveAction(0);
		}
	}

	/// <summary>
	/// Same element and race rules as filterToList, read from each helper's friend card; there are
	/// no upgrade or evolve filters here.
	/// </summary>
	public List<HelperButtonData> filterToFriendList(List<HelperButtonData> list, List<bool> filter)
	{
		List<AttributeType> element = this._getFilterElement(filter);
		List<RacialType> racial = this._getFilterRacial(filter);
		if (element.Count > 0 && racial.Count > 0)
		{
			list = (from c in list
			where element.Contains(c.friendData.friendCard.attribute) && racial.Contains(c.friendData.friendCard.race)
			select c).ToList<HelperButtonData>();
		}
		else if (element.Count == 0 && racial.Count > 0)
		{
			list = (from c in list
			where racial.Contains(c.friendData.friendCard.race)
			select c).ToList<HelperButtonData>();
		}
		else if (element.Count > 0 && racial.Count == 0)
		{
			list = (from c in list
			where element.Contains(c.friendData.friendCard.attribute)
			select c).ToList<HelperButtonData>();
		}
		return list;
	}

	/// <summary>
	/// Sorts helpers in place with the same power-of-two weighting as sortToList; in the
	/// ChooseHelper context valueForNormalSortWithFBFriend sits just below the pinned key and last
	/// login time is the final tie-break.
	/// </summary>
	public List<HelperButtonData> sortToFriendList(List<HelperButtonData> list, SortType sortType, SortTypeFor sortTypeFor)
	{
		switch (sortType)
		{
		// The default label makes this branch the fallback for any sort key without a case of its
		// own.
		case SortType.Element:
		default:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		case SortType.Attack:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + y.friendData.friendCard.attack.CompareTo(x.friendData.friendCard.attack) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.friendCard.attack.CompareTo(x.friendData.friendCard.attack) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		case SortType.Life:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + y.friendData.friendCard.hp.CompareTo(x.friendData.friendCard.hp) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.friendCard.hp.CompareTo(x.friendData.friendCard.hp) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		case SortType.Recover:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + y.friendData.friendCard.recover.CompareTo(x.friendData.friendCard.recover) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.friendCard.recover.CompareTo(x.friendData.friendCard.recover) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		// Most used helpers first after pinned ones.
		case SortType.UsedTime:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + y.friendData.usedTime.CompareTo(x.friendData.usedTime) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 8 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.usedTime.CompareTo(x.friendData.usedTime) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		// Rarity here reads the monster's star count through the friend card, highest first.
		case SortType.Rare:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + y.friendData.friendCard.monster.star.CompareTo(x.friendData.friendCard.monster.star) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 8 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.friendCard.monster.star.CompareTo(x.friendData.friendCard.monster.star) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		// Race order uses the monster's racialType rather than the card's race field.
		case SortType.Race:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.friendData.friendCard.monster.racialType.CompareTo(y.friendData.friendCard.monster.racialType) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 8 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + x.friendData.friendCard.monster.racialType.CompareTo(y.friendData.friendCard.monster.racialType) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		// Unlike the card sort, team cost is descending for helpers, so the highest cost comes
		// first.
		case SortType.TeamCost:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + y.friendData.friendCard.monster.teamSize.CompareTo(x.friendData.friendCard.monster.teamSize) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 8 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.friendCard.monster.teamSize.CompareTo(x.friendData.friendCard.monster.teamSize) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 1);
					break;
				}
				return num;
			});
			break;
		// Most recent login first; in ChooseHelper it comes after the
		// valueForNormalSortWithFBFriend key.
		case SortType.LoginTime:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 16 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 8 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 32 + x.valueForNormalSortWithFBFriend.CompareTo(y.valueForNormalSortWithFBFriend) * 16 + y.friendData.lastLoginTimeStamp.CompareTo(x.friendData.lastLoginTimeStamp) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				}
				return num;
			});
			break;
		// Newest message first, ordered by the difference of the two lastMessageTime values cast
		// to int; this key ignores the context.
		case SortType.MailSendTime:
			list.Sort((HelperButtonData x, HelperButtonData y) => (int)(y.mailData.lastMessageTime - x.mailData.lastMessageTime));
			break;
		// The -1 factor reverses the type comparison, so higher friend type values come first; in
		// ChooseHelper isFriend is compared x against y and leads every other key.
		case SortType.FacebookFriend:
			list.Sort(delegate(HelperButtonData x, HelperButtonData y)
			{
				int num = 0;
				switch (sortTypeFor)
				{
				case SortTypeFor.Inventory:
				case SortTypeFor.Mail:
				case SortTypeFor.TeamEdit:
				default:
					num = (y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + x.friendData.type.CompareTo(y.friendData.type) * -1 * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				case SortTypeFor.ChooseHelper:
					num = (x.isFriend.CompareTo(y.isFriend) * 32 + y.friendData.isTop.CompareTo(x.friendData.isTop) * 16 + x.valueForSortFBFriend.CompareTo(y.valueForSortFBFriend) * 8 + x.friendData.friendCard.attribute.CompareTo(y.friendData.friendCard.attribute) * 4 + x.friendData.friendCard.monsterId.CompareTo(y.friendData.friendCard.monsterId) * 2 + y.friendData.friendCard.exp.CompareTo(x.friendData.friendCard.exp) * 1);
					break;
				}
				return num;
			});
			break;
		}
		return list;
	}

	/// <summary>
	/// Helper counterpart of filterAndSortToList: filter first, then sort what remains.
	/// </summary>
	public List<HelperButtonData> filterAndSortToFriendList(List<HelperButtonData> list, List<bool> filter, SortType sort, SortTypeFor sortFor)
	{
		list = this.filterToFriendList(list, filter);
		list = this.sortToFriendList(list, sort, sortFor);
		return list;
	}

	/// <summary>
	/// Helper-grid counterpart of filterAndSortGridView: fresh data, filter, sort, write back,
	/// redraw, notify, and slide out when isClosing is true.
	/// </summary>
	public void filterAndSortFriendGridView(bool isClosing = false)
	{
		VerticalGridController.GetInstance().gridView.ReGetData();
		List<HelperButtonData> gridHelperList = VerticalGridController.GetInstance().gridView.gridHelperList;
		List<HelperButtonData> list = gridHelperList;
		// Inventory is the fallback context; the social, quest-helper and mailbox screens use the
		// ChooseHelper comparators.
		SortTypeFor sortTypeFor = SortTypeFor.Inventory;
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentView)
		{
		case MenuContent.Social7:
		case MenuContent.Social8:
		case MenuContent.Social9:
		case MenuContent.Quest4:
		case MenuContent.MailBox:
			sortTypeFor = SortTypeFor.ChooseHelper;
			break;
		}
		list = this.filterAndSortToFriendList(list, this._filterList, this.currentSortType, sortTypeFor);
		VerticalGridController.GetInstance().gridView.gridHelperList = list;
		VerticalGridController.GetInstance().gridView.Refresh(false);
		VerticalGridController.GetInstance().gridView.RestrictGridView();
		// Sends AfterSort with the current sort key to every component under the grid;
		// DontRequireReceiver lets objects without that method ignore it.
		VerticalGridController.GetInstance().gridView.gameObject.BroadcastMessage("AfterSort", this.currentSortType, SendMessageOptions.DontRequireReceiver);
		this.RefreshFilterButton();
		if (isClosing)
		{
			this.MoveAction(0);
		}
	}

	/// <summary>
	/// Brings button sprites in line with currentSortType and the filter flags, and shows or hides
	/// the mini icons, the reset button and the filter header to match.
	/// </summary>
	private void RefreshFilterButton()
	{
		// sortBtnDic is null until the first CreateSortButton call, so Start's call skips the sort
		// buttons.
		if (this.sortBtnDic != null)
		{
			foreach (KeyValuePair<SortType, SimpleButton> keyValuePair in this.sortBtnDic)
			{
				if (keyValuePair.Key == this.currentSortType)
				{
					keyValuePair.Value.uiSpriteArr[0].spriteName = "btn_on";
					keyValuePair.Value.onUpSpriteArr[0] = "btn_on";
					keyValuePair.Value.onPressSpriteArr[0] = "btn_on";
				}
				else
				{
					// Unselected buttons keep the "btn_on" press sprite, so they light up while
					// held.
					keyValuePair.Value.uiSpriteArr[0].spriteName = "btn_off";
					keyValuePair.Value.onUpSpriteArr[0] = "btn_off";
					keyValuePair.Value.onPressSpriteArr[0] = "btn_on";
				}
			}
		}
		// Walks the flag list, which Start made the same length as filterBtnList, so both lists
		// are read at the same index.
		for (int i = 0; i < this._filterList.Count; i++)
		{
			if (this._filterList[i])
			{
				if (i < this._filterList.Count)
				{
					this.filterBtnList[i].uiSpriteArr[0].spriteName = "btn_on";
					this.filterBtnList[i].onPressSpriteArr[0] = "btn_on";
					this.filterBtnList[i].onUpSpriteArr[0] = "btn_on";
				}
			}
			else if (i < this._filterList.Count)
			{
				this.filterBtnList[i].uiSpriteArr[0].spriteName = "btn_off";
				this.filterBtnList[i].onPressSpriteArr[0] = "btn_on";
				this.filterBtnList[i].onUpSpriteArr[0] = "btn_off";
			}
		}
		// With no active filter the header and reset button hide and the function label returns to
		// white; the yellow label marks that a filter is on.
		if (this._filterNumberList.Count == 0)
		{
			this.filterTop.gameObject.SetActive(false);
			this.functionBtnLabel.color = Color.white;
			this.resetBtn.gameObject.SetActive(false);
		}
		else
		{
			this.resetBtn.gameObject.SetActive(true);
			this.filterTop.gameObject.SetActive(true);
			// Five slots, filled in pick order from _filterNumberList; slots past the number of
			// picks are hidden.
			for (int j = 0; j < 5; j++)
			{
				if (j < this._filterNumberList.Count)
				{
					// Maps a filter index to its icon; indices 0 to 4 match the element buttons
					// and 5 and up the race buttons, in the same order Start labels them.
					switch (this._filterNumberList[j])
					{
					case 0:
						this.miniIconArr[j].spriteName = "icon_water";
						break;
					case 1:
						this.miniIconArr[j].spriteName = "icon_fire";
						break;
					case 2:
						this.miniIconArr[j].spriteName = "icon_wind";
						break;
					case 3:
						this.miniIconArr[j].spriteName = "icon_storm";
						break;
					case 4:
						this.miniIconArr[j].spriteName = "icon_none";
						break;
					case 5:
						this.miniIconArr[j].spriteName = "icon_human";
						break;
					case 6:
						this.miniIconArr[j].spriteName = "icon_god";
						break;
					case 7:
						this.miniIconArr[j].spriteName = "icon_monster";
						break;
					case 8:
						this.miniIconArr[j].spriteName = "icon_dragon";
						break;
					case 9:
						this.miniIconArr[j].spriteName = "icon_robot";
						break;
					case 10:
						this.miniIconArr[j].spriteName = "icon_upgrade";
						break;
					case 11:
						this.miniIconArr[j].spriteName = "icon_evlove";
						break;
					case 12:
						this.miniIconArr[j].spriteName = "icon_sp";
						break;
					}
					this.miniIconArr[j].gameObject.SetActive(true);
				}
				else
				{
					this.miniIconArr[j].gameObject.SetActive(false);
				}
				this.functionBtnLabel.color = Color.yellow;
			}
		}
	}

	/// <summary>
	/// Opens the panel with the sort set for setIndex; ignored while animating, and closes instead
	/// if already shown.
	/// </summary>
	public void Show(int setIndex)
	{
		if (this.isMoving)
		{
			return;
		}
		if (this.isShowing)
		{
			this.MoveAction(0);
			return;
		}
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		// Sort buttons are built before the move starts, so Move(In) re-enables their colliders
		// and RefreshFilterButton can see sortBtnDic.
		this.CreateSortButton(setIndex);
		this.Move(InOrOut.In);
	}

	/// <summary>
	/// Adds one button per sort key in setIndex's list and records it in a new sortBtnDic. It does
	/// not remove older children; those are destroyed when the move-out tween completes.
	/// </summary>
	public void CreateSortButton(int setIndex)
	{
		List<SortType> sortList = this.GetSortList(setIndex);
		this.sortBtnDic = new Dictionary<SortType, SimpleButton>();
		for (int i = 0; i < sortList.Count; i++)
		{
			GameObject gameObject = GameTools.AddChild(this.sortBtnGrid.gameObject, ResourcesManager.GetInstance().GetButton(3), true);
			SimpleButton component = gameObject.GetComponent<SimpleButton>();
			// Copied into a local each pass so every callback keeps its own sort key.
			SortType type = sortList[i];
			SimpleCallback callback = GameTools.CreateCallback(delegate
			{
				this.SortSet(type);
				// After sorting, the active scroll view jumps to the top, so the first entries of
				// the new order are in view.
				if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
				{
					CardGridController.GetInstance().scrollViewSetter.GoToTopDirectly();
				}
				else
				{
					VerticalGridController.GetInstance().scrollViewSetter.GoToTopDirectly();
				}
			});
			component.Init(callback, LM.Text("LABEL_" + sortList[i].ToString().ToUpper(), TranslationTable.MCSV), EventTriggerType.PointerClick);
			this.sortBtnDic.Add(type, component);
		}
		// The background grows for more than five buttons; of the sets in GetSortList only set 3,
		// with four keys, keeps the short height.
		if (sortList.Count <= 5)
		{
			this.bg.height = 570;
		}
		else
		{
			this.bg.height = 630;
		}
		// Reposition lays out the children, then the grid is placed at a fixed spot, and the
		// coroutine sets the same spot again one frame later.
		this.sortBtnGrid.Reposition();
		this.sortBtnGrid.transform.localPosition = new Vector3(-232f, 75f, 0f);
		base.StartCoroutine(this._MoveSortGrid());
	}

	/// <summary>
	/// Yielding any non-null value waits one frame, then the grid position is written once more.
	/// </summary>
	private IEnumerator _MoveSortGrid()
	{
		yield return 1;
		this.sortBtnGrid.transform.localPosition = new Vector3(-232f, 75f, 0f);
		yield break;
	}

	/// <summary>
	/// Returns the sort keys offered for a screen set; an unlisted setIndex gives an empty list, so
	/// no buttons are made.
	/// </summary>
	public List<SortType> GetSortList(int setIndex)
	{
		List<SortType> list = new List<SortType>();
		switch (setIndex)
		{
		case 0:
			list.Add(SortType.CreatedTime);
			list.Add(SortType.Favor);
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			list.Add(SortType.Rare);
			list.Add(SortType.CanEvol);
			break;
		case 1:
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			list.Add(SortType.Rare);
			list.Add(SortType.UsedTime);
			list.Add(SortType.LoginTime);
			list.Add(SortType.FacebookFriend);
			break;
		case 2:
			list.Add(SortType.CreatedTime);
			list.Add(SortType.Favor);
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			break;
		case 3:
			list.Add(SortType.MonsterId);
			list.Add(SortType.Rare);
			list.Add(SortType.Element);
			list.Add(SortType.Race);
			break;
		case 4:
			list.Add(SortType.CreatedTime);
			list.Add(SortType.Favor);
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			list.Add(SortType.Rare);
			list.Add(SortType.UpgradeExp);
			break;
		case 5:
			list.Add(SortType.CreatedTime);
			list.Add(SortType.Favor);
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			list.Add(SortType.Rare);
			list.Add(SortType.SellPrice);
			break;
		case 6:
			list.Add(SortType.CreatedTime);
			list.Add(SortType.Favor);
			list.Add(SortType.Element);
			list.Add(SortType.Life);
			list.Add(SortType.Attack);
			list.Add(SortType.Recover);
			list.Add(SortType.Race);
			list.Add(SortType.Rare);
			list.Add(SortType.AmplifyPoint);
			break;
		}
		return list;
	}

	/// <summary>
	/// 0 slides the panel out if it is active and 1 activates it and slides it in; other values do
	/// nothing. Unlike Show, these ignore isMoving and do not rebuild the sort buttons.
	/// </summary>
	public void MoveAction(int actionIndex)
	{
		switch (actionIndex)
		{
		case 0:
			if (!base.gameObject.activeSelf)
			{
				return;
			}
			this.Move(InOrOut.Out);
			break;
		case 1:
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
			this.Move(InOrOut.In);
			break;
		}
	}

	/// <summary>
	/// Starts the slide and fade; isMoving stays true until the leftHolder tween's completion
	/// callback runs.
	/// </summary>
	public void Move(InOrOut inOrOut)
	{
		this.isMoving = true;
		if (inOrOut == InOrOut.In)
		{
			Debug.Log("Show Filter Sort");
			this.RefreshFilterButton();
			// The panel is reset to the origin and rightHolder to x=420, so the move-in always
			// starts from the closed position even after the move-out parked it elsewhere.
			base.gameObject.transform.localPosition = Vector3.zero;
			this.rightHolder.transform.localPosition = new Vector3(420f, 0f, 0f);
			Vector3 position = new Vector3(320f, 0f, 0f);
			for (int i = 0; i < this.blockingObj.Length; i++)
			{
				this.blockingObj[i].SetActive(true);
			}
			for (int j = 0; j < this.sortBtnGrid.transform.childCount; j++)
			{
				if (this.sortBtnGrid.GetChild(j).gameObject.GetComponent<BoxCollider>())
				{
					this.sortBtnGrid.GetChild(j).gameObject.GetComponent<BoxCollider>().enabled = true;
				}
			}
			if (this.confirmBtn.gameObject.GetComponent<BoxCollider>())
			{
				this.confirmBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
			}
			Hashtable args = MHTween.TableSet5(position, AnimationTime.MenuTransitionMoveIn, true, GoEaseType.CubicOut, null);
			MHTween.Do(this.rightHolder.gameObject, TweenAction.MoveTo, args, null, null);
			// leftHolder starts at the mirror of rightHolder, -420, and tweens to -320, so the two
			// holders slide in from opposite sides.
			this.leftHolder.transform.localPosition = -1f * this.rightHolder.transform.localPosition;
			Hashtable args2 = MHTween.TableSet5(-position, AnimationTime.MenuTransitionMoveIn, true, GoEaseType.CubicOut, null);
			// Only the left tween has a completion callback, so the state flags change when that
			// tween ends.
			MHTween.Do(this.leftHolder.gameObject, TweenAction.MoveTo, args2, null, GameTools.CreateCallback(delegate
			{
				this.isShowing = true;
				this.isMoving = false;
			}));
			// The container fades from 0.03 to full alpha alongside the slide.
			AnimationHelper.FadeUIPanel(this.container, 0.03f, 1f, AnimationTime.MenuTransitionFadeIn, 0f, EaseType.linear, null);
			this._ShiftView(FilterSortingController.FilterOrSort.Sort);
		}
		else
		{
			for (int k = 0; k < this.blockingObj.Length; k++)
			{
				this.blockingObj[k].SetActive(false);
			}
			// Colliders on the sort buttons and the confirm button are turned off at once, so no
			// clicks land while the panel slides out.
			for (int l = 0; l < this.sortBtnGrid.transform.childCount; l++)
			{
				if (this.sortBtnGrid.GetChild(l).gameObject.GetComponent<BoxCollider>())
				{
					this.sortBtnGrid.GetChild(l).gameObject.GetComponent<BoxCollider>().enabled = false;
				}
			}
			if (this.confirmBtn.gameObject.GetComponent<BoxCollider>())
			{
				this.confirmBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			Vector3 position2 = new Vector3(420f, 0f, 0f);
			Hashtable args3 = MHTween.TableSet5(position2, AnimationTime.MenuTransitionMoveOut, true, GoEaseType.CubicIn, null);
			MHTween.Do(this.rightHolder.gameObject, TweenAction.MoveTo, args3, null, null);
			Hashtable args4 = MHTween.TableSet5(-position2, AnimationTime.MenuTransitionMoveOut, true, GoEaseType.CubicIn, null);
			// On completion the sort buttons are destroyed, so the next Show builds a fresh set,
			// and the panel is parked at the offset below and deactivated.
			MHTween.Do(this.leftHolder.gameObject, TweenAction.MoveTo, args4, null, GameTools.CreateCallback(delegate
			{
				this.isShowing = false;
				this.isMoving = false;
				for (int m = 0; m < this.sortBtnGrid.transform.childCount; m++)
				{
					UnityEngine.Object.Destroy(this.sortBtnGrid.GetChild(m).gameObject);
				}
				base.gameObject.transform.localPosition = new Vector3(0f, -9000f, 0f);
				base.gameObject.SetActive(false);
				this.isMoving = false;
			}));
			AnimationHelper.FadeUIPanel(this.container, 1f, 0.03f, AnimationTime.MenuTransitionFadeOut, 0f, EaseType.linear, null);
		}
	}

	/// <summary>
	/// Clears every flag and the pick order; it does not refresh the grid or the buttons, so
	/// callers such as the reset button follow it with SortSet and RefreshFilterButton.
	/// </summary>
	public void ClearAllFilter()
	{
		for (int i = 0; i < this._filterList.Count; i++)
		{
			this._filterList[i] = false;
		}
		this._filterNumberList.Clear();
	}
}
