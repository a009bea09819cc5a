/*
 * Lays out a scrollable list or card grid using a small fixed set of pooled child objects, which
 * are rebound to data as the view scrolls. Init takes children from ObjectPoolHelper and SetSize
 * stretches the bound widget to the full content height. On each LateUpdate, CheckLine turns the
 * scroll position into a first visible line. It then either repositions every child or moves only
 * the children that left one edge to the other, and _SetData binds data by sibling order. Init
 * must run before scrolling, because CheckLine, _SetData and RepositionItem read the lists, counts
 * and menuButtonType it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MHGridView : MonoBehaviour {

	public UIPanel panel;
	public UIDirection direction = UIDirection.Vertical;
	public bool isUsePool;

	//Decide how much space you want to give the buttons which is important
	public float padding = 4;
	public float paddingWidth = 4;
	public float cellWidth  = 100;
	public float cellHeight = 100;
	public int specialCellWidth  = 150;
	public int specialCellHeight = 150;

	/// <summary>
	/// First data line currently bound to the children; CheckLine compares each new line with it to
	/// work out how many children to move.
	/// </summary>
	public int lastLine;
	public int maxPerLine = 5;
	/// <summary>
	/// Number of pooled children. For lists this equals the visible lines; for cards it counts
	/// single cards, so a window spans lineCanDisplay / maxPerLine lines.
	/// </summary>
	public int lineCanDisplay = 10;
	public MenuButtonType menuButtonType = MenuButtonType.Normal;

	public List<FloorData> floorInfoList = new List<FloorData>();

	public List<HelperButtonData> helperButtonDataList = new List<HelperButtonData>();
	public List<HelperOptionButton> helperButtonList;

	public List<OptionData> optionDataList = new List<OptionData>();

	public List<CardButtonData> cardDataList = new List<CardButtonData>();
	public List<CardButton> cardButtonList = new List<CardButton>();
	public Dictionary<GameObject, CardButton> cardButtonDic = new Dictionary<GameObject, CardButton>();
	public Dictionary<GameObject, HelperOptionButton> helperButtonDic = new Dictionary<GameObject, HelperOptionButton>();

	public List<CardButtonData> gridCardList = new List<CardButtonData>();
	public List<HelperButtonData> gridHelperList = new List<HelperButtonData>();

	/// <summary>
	/// Item count from the last Init or Refresh; CheckLine clamps the start line with it and
	/// SetSize sizes the bound from it.
	/// </summary>
	public int dataCount;
	public int totelLineToShow;
	public bool isShowInWholeView;

	/// <summary>
	/// Indices of cells drawn at specialCellHeight instead of cellHeight. The scans in CheckLine
	/// and RepositionItem stop at the first entry above the index, so the entries must be in
	/// ascending order.
	/// </summary>
	public List<int> specialCellList = new List<int>();

	/// <summary>
	/// Builds a fresh list of the current children, in sibling order, on every read.
	/// </summary>
	public List<GameObject> childrenList {
		get {
			List<GameObject> childList = new List<GameObject>();
			for (int i = 0; i < gameObject.transform.childCount; i++) {
				childList.Add(gameObject.transform.GetChild(i).gameObject);
			}
			return childList;
		}
	}

	public Dictionary<string, UITexture> fbTexture = new Dictionary<string, UITexture>();

	public UIWidget bound;
	public Vector2 size {
		get {
			return bound.localSize;
		}
	}

	public UIScrollView scrollView;

	/// <summary>
	/// Reused by RepositionItem so that each placement writes into one field instead of building a
	/// new vector.
	/// </summary>
	private Vector3 _tempVector3;
	public float leftMargin;


	void Awake() {

	}

    void Start () {
			
	}

	public void LateUpdate()
	{
		CheckLine();
	}

	public void CheckLine()
	{
		if (isUsePool)
		{
			if (dataCount <= lineCanDisplay)
			{
				lastLine = 0;
				return;
			}

			float newPosY = scrollView.transform.localPosition.y - 30;
			int t = (int)(Mathf.Ceil(newPosY / (padding + cellHeight))) - 1;

			// Taller special cells push later lines down, so the line is pulled back. With
			// cellHeight 100, specialCellHeight 150 and two specials at or before t, 2*0.667
			// truncates to 1, minus 1 gives 0, and t is unchanged.
			if (menuButtonType != MenuButtonType.Card && specialCellList.Count > 0)
			{
				int specialCellCount = 0;
				for (int i = 0; i < specialCellList.Count; i++)
				{
					if (t >= specialCellList[i])
					{
						specialCellCount++;
					}

					if (specialCellList[i] > t)
					{
						break;
					}
				}
				int changeLineToNormalLine = (int)(specialCellCount * (cellHeight / specialCellHeight)) - 1;
				if (changeLineToNormalLine < 0) changeLineToNormalLine = 0;

				t -= changeLineToNormalLine;
			}


			// Keeps the window inside the data, so _SetData can index startLine plus any child
			// without passing the end of the list.
			if (t < 0) {
				t = 0;
			}
			else if (dataCount > lineCanDisplay && t > dataCount - lineCanDisplay) {
				t = dataCount - lineCanDisplay;
			}

			// Nothing to move or rebind when the first line has not changed.
			if (lastLine == t) {
				return;
			}

			int delta = t - lastLine;
			// Parsed as (card test && card type) || list test. A jump that would move every child
			// repositions them all instead. For example, with 5 cards per line and 20 children, a
			// 4-line jump gives 20 ≥ 20.
			if ((Mathf.Abs(delta) * maxPerLine >= lineCanDisplay) && menuButtonType == MenuButtonType.Card ||
				Mathf.Abs(delta) >= lineCanDisplay)
			{
				_GridScrollAll(t);
			}
			else {
				// A smaller jump recycles only the children that scrolled off one edge; delta is
				// passed as a positive count in both directions.
				if (t > lastLine)
				{
					_GridScroll(t, UpOrDown.Down, delta);
				}
				else if (t < lastLine)
				{
					delta = lastLine - t;
					_GridScroll(t, UpOrDown.Up, delta);
				}
			}

			// Rebinding comes after placement, and lastLine is stored last so the next delta is
			// measured from this line.
			_SetData(t);
			lastLine = t;
		}
	}

	public void Init(
		MenuButtonType type,
		List<FloorData> floorList = null,
		List<HelperButtonData> helperList = null,
		List<CardButtonData> cardList = null,
		List<OptionData> optionList = null,
		List<object> dataList = null
	) {
		// Without pooling, no children are created, and CheckLine also does nothing.
		if (!isUsePool) {
			return;
		}
		cardButtonDic = new Dictionary<GameObject, CardButton>();
		helperButtonDic = new Dictionary<GameObject, HelperOptionButton>();
		gridCardList.Clear();
		// Runs before menuButtonType is replaced, so each child goes back to the pool matching the
		// type it was taken for.
		ReturnObject();

		menuButtonType = type;

		// Must large than show count
		int initCount = 0;
		int loopNum   = 0;
		int itemCount = 0;
		// loopNum picks the pool, using the same numbers ReturnObject uses: 0 Normal, 1 Card, 2
		// FloorOption, 3 HelperOption. The list for the chosen type must not be null, since its
		// Count is read directly.
		switch(type) {
			case MenuButtonType.FloorOption:
				loopNum = 2;
				floorInfoList = floorList;
                initCount = floorList.Count < lineCanDisplay ? floorList.Count : lineCanDisplay;
				itemCount = floorList.Count;
                dataCount = floorList.Count;
				break;

			case MenuButtonType.HelperOption:
				loopNum = 3;
				helperButtonList = new List<HelperOptionButton>();
				helperButtonDataList = helperList;
				initCount = helperList.Count < lineCanDisplay ? helperList.Count : lineCanDisplay;
				itemCount = helperList.Count;
                dataCount = helperList.Count;
				ReGetData();
				break;

			case MenuButtonType.Normal:
				loopNum = 0;
				optionDataList = optionList;
				initCount = optionList.Count < lineCanDisplay ? optionList.Count : lineCanDisplay;
				itemCount = optionList.Count;
                dataCount = optionList.Count;
				break;

			case MenuButtonType.Card:
				loopNum = 1;
				cardButtonList = new List<CardButton>();
				cardDataList = cardList;
				// Cards always take a full set of lineCanDisplay children; those beyond the data
				// are parked off view by _SetData.
				initCount = lineCanDisplay;
				dataCount = cardDataList.Count;
				ReGetData();
				itemCount = cardDataList.Count;
				break;
		}

		// Only card and helper children are kept in the lists and dictionaries, which _SetData
		// later uses to find their components quickly.
		for (int i = 0; i < initCount; i++) {
			GameObject obj = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(loopNum, gameObject, false);
			switch(type) {
				case MenuButtonType.Card:
					cardButtonList.Add(obj.GetComponent<CardButton>());
					cardButtonDic.Add (obj, obj.GetComponent<CardButton>());
					break;
				case MenuButtonType.HelperOption:
					helperButtonList.Add(obj.GetComponent<HelperOptionButton>());
					helperButtonDic.Add (obj, obj.GetComponent<HelperOptionButton>());
					break;
			}

			RepositionItem(obj, i);
		}

        // Sizes the bound from the full data count, not from the number of children created.
        SetSize(dataCount);
	}

	public void ReturnObject()
	{
		int count = gameObject.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			// Always takes child 0 and relies on each return removing it from this transform, so
			// the loop runs exactly the starting count.
			GameObject obj = gameObject.transform.GetChild(0).gameObject;
			switch (menuButtonType)
			{
				case MenuButtonType.FloorOption:
					MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(obj, 2, true);
					break;

				case MenuButtonType.HelperOption:
					// Indexes helperButtonList by loop count, so it must hold at least as many
					// entries as there are children.
					helperButtonList[i].Reset();
					MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(obj, 3, true);
					break;

				case MenuButtonType.Normal:
					MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(obj, 0, true);
					break;

				case MenuButtonType.Card:
					MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(obj, 1, true);
					CardButton tempCardButton = obj.GetComponent<CardButton>();
					tempCardButton.isGridViewBtn = false;
					if (!tempCardButton.uiPart.activeSelf) {
						tempCardButton.uiPart.SetActive(true);
					}
					break;
			}
		}
	}

	public void ReGetData() {
		if (menuButtonType == MenuButtonType.Card) {
			// Copies the source list, so sorting or filtering the grid list later leaves
			// cardDataList and helperButtonDataList as they were.
			gridCardList = new List<CardButtonData>(cardDataList);
		}
		else if (menuButtonType == MenuButtonType.HelperOption) {
			gridHelperList = new List<HelperButtonData>(helperButtonDataList);
		}
	}

	public void Refresh(bool isSorting = false)
	{
		// When sorting is requested and a sort controller exists, the sort controller takes over
		// and no layout happens here.
		if (isSorting && MenuSceneSingleton<FilterSortingController>.GetInstance() != null) {
			MenuSceneSingleton<FilterSortingController>.GetInstance().SortSet(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.gridSortType);
			return;
		}

		// FloorOption and Normal keep the count from Init; only the grid lists can change size
		// after it.
		if (menuButtonType == MenuButtonType.Card) {
			dataCount = gridCardList.Count;
		} else if (menuButtonType == MenuButtonType.HelperOption) {
			dataCount = gridHelperList.Count;
		}

		// CheckLine runs first so lastLine is clamped to the new count before the full reposition
		// and forced rebind.
		CheckLine();
		SetSize(dataCount);
		_GridScrollAll(lastLine);
		_SetData(lastLine, true);

		if (MenuSceneSingleton<MenuController>.GetInstance() != null) {
			if(menuButtonType == MenuButtonType.Card) {
				CardGridController.GetInstance().scrollViewSetter.ResetScrollBar();
			} else {
				VerticalGridController.GetInstance().scrollViewSetter.ResetScrollBar();
			}
		}
	}

	public void RestrictGridView()
	{
		GridControllerBase gridBase = null;
		float curPosY = 0;
		if (menuButtonType == MenuButtonType.Card) {
			if(bound.gameObject.activeSelf) {
				gridBase = CardGridController.GetInstance();
				curPosY = gridBase.scrollView.transform.localPosition.y;
				CardGridController.GetInstance().scrollViewSetter.scrollBar.alpha = 1f;
			} else {
				gridBase = CardGridController.GetInstance();
				CardGridController.GetInstance().scrollViewSetter.scrollBar.alpha = 0f;
				curPosY = 0f;
			}
		} else {
			gridBase = VerticalGridController.GetInstance();
			curPosY = gridBase.scrollView.transform.localPosition.y;
			if(bound.gameObject.activeSelf) {
				if(!gridBase.scrollViewSetter.isFading) 
					VerticalGridController.GetInstance().scrollViewSetter.scrollBar.alpha = 1f;
			} else {
				VerticalGridController.GetInstance().scrollViewSetter.scrollBar.alpha = 0f;
			}
		}
		// Largest scroll offset: bound height minus the panel clip height, or 0 when the bound is
		// hidden because the content fits.
		float barDetal = bound.gameObject.activeSelf ? (bound.height - gridBase.panel.baseClipRegion.w) : 0;

		// Snaps the scroll into [0, barDetal]. With a bound of 1500 and a clip of 1000, a position
		// of 620 becomes 500 with clip offset -500. A position inside the range is left as it is.
		if (curPosY <= 0) {
			gridBase.scrollView.transform.localPosition = new Vector3(0, 0, 0);
			gridBase.panel.clipOffset = new Vector2(0, 0);
			gridBase.scrollView.DisableSpring();
		} else if (curPosY > barDetal) {
			gridBase.scrollView.transform.localPosition = new Vector3(0, barDetal, 0);
			gridBase.panel.clipOffset = new Vector2(0, -barDetal);
		} else {
			return;
		}
	}

	public void SetSize()
	{
		SetSize(dataCount);
	}

	public void SetSize(int itemCount)
	{
		bound.width = 768;
		float resize = 0f;
		if(menuButtonType == MenuButtonType.Card) {
			// Card height by rows. For example, 12 cards at 5 per line make 3 rows, giving 4*2 +
			// 100*3 = 308.
			totelLineToShow = (int)Math.Ceiling((float)itemCount / (float)maxPerLine);
			resize = padding * (totelLineToShow-1) + cellHeight * totelLineToShow;
			if (resize < 0) resize = 0;
		}
		else {
			// List height with no trailing padding, then each special cell swaps cellHeight for
			// specialCellHeight. For example, 10 items with 2 specials give 1036, minus 200, plus
			// 300, which is 1136.
			resize = padding * itemCount + cellHeight * itemCount - padding;

			resize -= specialCellList.Count * cellHeight;
			resize += specialCellList.Count * specialCellHeight;
			if (resize < 0) resize = 0;
		}
		// When the content fits the panel view, the bound is hidden; RestrictGridView then treats
		// the scroll limit as 0 and hides the scroll bar.
		if(resize < panel.GetViewSize().y) {
			bound.gameObject.SetActive(false);
		} else {

			if (menuButtonType == MenuButtonType.Card) {
				bound.height = (int)(resize + 25);
			} else {
				bound.height = (int)(resize + padding);
			}

			isShowInWholeView = false;
			bound.gameObject.SetActive(true);
		}
        
        // Places the bound half a view height up, whichever branch above was taken.
        bound.transform.localPosition = GameTools.V3(0, panel.GetViewSize().y/2f, 0);

        if (menuButtonType == MenuButtonType.Card) bound.ResizeCollider();
	}

	private void _SetData(int startLine, bool isForceSetData = false)
	{
		// Child i shows item startLine + i for lists, or startLine*maxPerLine + i for cards.
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			GameObject obj = gameObject.transform.GetChild(i).gameObject;
			switch (menuButtonType) {
				case MenuButtonType.FloorOption:
					FloorOptionButton2 floorButton = obj.GetComponent<FloorOptionButton2>();
					// Rebinds only when the shown data differs from the target item, unless
					// forced, so scrolling by one line re-inits only the children that moved.
					if (floorButton.stageInfo != floorInfoList[i + startLine] || isForceSetData) {
						floorButton.Init(floorInfoList[i + startLine]);
					}
					break;

				case MenuButtonType.HelperOption:
					HelperOptionButton helperButton = helperButtonDic[obj];
					// Helper children beyond the data are hidden rather than bound.
					if(i + startLine >= gridHelperList.Count) {
						helperButton.gameObject.SetActive(false);
					} else {
						if (helperButton.buttonData != gridHelperList[i + startLine] || isForceSetData) {
							helperButton.gameObject.SetActive(true);
							helperButton.Init(gridHelperList[i + startLine]);
						}
					}
					break;
				case MenuButtonType.Normal:
					NormalOptionButton optionButton = obj.GetComponent<NormalOptionButton>();
					if (optionButton.optionData != optionDataList[i + startLine] || isForceSetData) {
						optionButton.Init(optionDataList[i + startLine]);
						optionButton.optionData.button = optionButton;
					}
					break;

				case MenuButtonType.Card:
					CardButton cardButton = cardButtonDic[obj];
					cardButton.DisableCardView(true);
					// Card children beyond the data lose their data and are moved to x -3000, out
					// of view, near the bottom of the content.
					if (i + startLine*maxPerLine < gridCardList.Count) {
						if ((cardButton.buttonData != null && !cardButton.buttonData.Equals(gridCardList[i + startLine * maxPerLine]))
							|| isForceSetData || (cardButton.buttonData == null)
						) {
							cardButton.isGridViewBtn = true;
							cardButton.Init(gridCardList[i + startLine*maxPerLine], null, false, true, false);
						}
					}
					else if(i + startLine*maxPerLine >= gridCardList.Count) {
						cardButton.buttonData = null;
						if(bound.gameObject.activeSelf) {
						    cardButton.transform.localPosition = new Vector3(-3000, -(bound.height - cellHeight / 2 - 10), 0);
						} else {
							cardButton.transform.localPosition = new Vector3(-3000, -(cellHeight / 2 + 200), 0);
						}
					}
					break;
			}
		}
	}
		
	public void SetFBPicture() {
		if (menuButtonType != MenuButtonType.HelperOption) {
			return;
		} else {
			int i = 0;
			// Each profile picture gets one cached 50x50 texture under the vertical scroll view,
			// parked at x 3000. Its depth is 52 plus its position in the dictionary, and already
			// cached entries still advance that count.
			foreach(KeyValuePair<string, Texture2D> dicItem in FBController.GetInstance().profilePicDic) {
				if (!fbTexture.ContainsKey(dicItem.Key)) {
					var imageObj = NGUITools.AddChild(VerticalGridController.GetInstance().scrollView.gameObject);
					var uiTexture = imageObj.AddComponent<UITexture>() as UITexture;
					uiTexture.depth = 52+i;
					uiTexture.mainTexture = dicItem.Value;
					uiTexture.width = 50;
					uiTexture.height = 50;
					uiTexture.transform.localPosition = new Vector3(3000, 0, 0);
					imageObj.name = dicItem.Key;

					fbTexture.Add(dicItem.Key, uiTexture);
				}
				i++;
			}
			for (int index = 0; index < helperButtonList.Count; index++) {
				if (helperButtonList[index].buttonData != null) {
					if (helperButtonList[index].buttonData.friendData != null) {
						if (helperButtonList[index].buttonData.friendData.type == BattleHelperType.FacebookAndFriend ||
							helperButtonList[index].buttonData.friendData.type == BattleHelperType.Facebook) {

							if (fbTexture.ContainsKey(helperButtonList[index].buttonData.friendData.fbUid)) {
							}
						}
					}
				}
			}
		}
	}

	private void _GridScrollAll(int startLine)
	{
		// Places every child by sibling order from startLine, in item units for lists and
		// startLine*maxPerLine for cards.
		int count = gameObject.transform.childCount;
		for (int j = 0; j < count; j++) {
			GameObject obj = gameObject.transform.GetChild(j).gameObject;
			if (menuButtonType != MenuButtonType.Card) {
				RepositionItem(obj, startLine + j);
			}
			else {
				RepositionItem(obj, startLine * maxPerLine + j);
			}
		}
	}

	private void _GridScroll(int startLine, UpOrDown upOrDown, int delta = 0)
	{
		// Assumes exactly lineCanDisplay children, which holds here because CheckLine returns
		// early when the data does not exceed that count.
		int childCount = lineCanDisplay;
		if (menuButtonType == MenuButtonType.Card) {
			for(int j = 0; j < maxPerLine * delta; j++) {
				if (upOrDown == UpOrDown.Down) {
					GameObject obj = gameObject.transform.GetChild(0).gameObject;
					int newIndex = (startLine - delta) * maxPerLine + lineCanDisplay + j;
					RepositionItem(obj, newIndex);
					obj.transform.SetAsLastSibling();
				} else {
					GameObject obj = gameObject.transform.GetChild(childCount - 1).gameObject;
					int newIndex = (startLine + delta-1) * maxPerLine + (maxPerLine-j-1);
					RepositionItem(obj, newIndex);
					obj.transform.SetAsFirstSibling();
				}
			}
		}
		else {
			if (upOrDown == UpOrDown.Down) {
				delta = Mathf.Abs(delta);
			}

			for(int j = 0; j < delta; j++) {
				if (upOrDown == UpOrDown.Down) {
					GameObject obj1 = gameObject.transform.GetChild(0).gameObject;
					RepositionItem(obj1, startLine - delta + lineCanDisplay + j);
					obj1.transform.SetAsLastSibling();
				} else {
					GameObject obj = gameObject.transform.GetChild(childCount - 1).gameObject;
					RepositionItem(obj, startLine + delta-1 - j);
					obj.transform.SetAsFirstSibling();
				}
			}
		}
	}

	public void RepositionItem(GameObject item, int index) {
		Vector3 posSource = item.transform.localPosition;

		if (menuButtonType == MenuButtonType.FloorOption || menuButtonType == MenuButtonType.HelperOption || menuButtonType == MenuButtonType.Normal) {
			
			// Rows run downward from y 0. For example, with padding 4, cellHeight 100,
			// specialCellHeight 150 and specials [2], index 3 gives 312 - 100 + 150 = 362, placed
			// at y -362.
			float posY = padding * index + cellHeight * index;
			int specialLineCounter = 0;
			for (int i = 0; i < specialCellList.Count; i++)
			{
				if (index >= specialCellList[i])
				{
					specialLineCounter++;
				}

				if (specialCellList[i] > index)
				{
					break;
				}
			}
			posY -= cellHeight * specialLineCounter;
			posY += specialCellHeight * specialLineCounter;
			_tempVector3.x = 0;
			_tempVector3.y = -posY;
			_tempVector3.z = posSource.z;
			item.transform.localPosition = _tempVector3;
		}
		else if (menuButtonType == MenuButtonType.Card) {
			index += 1;
			int currentLine = (int)Math.Ceiling((float)index / (float)maxPerLine);
			int currentIndex = index - (currentLine-1)*maxPerLine;
			// Columns are laid out from the container's left edge. With paddingWidth 4 and
			// cellWidth 100, column 3 gives 208 + 50, minus half the container width, plus
			// leftMargin.
			float posX = paddingWidth * (currentIndex-1) + cellWidth * (currentIndex-1) + cellWidth * 0.5f -  MenuSceneSingleton<MenuController>.GetInstance().container.width/2f + leftMargin;
			float posY = padding * (currentLine-1) + cellHeight * (currentLine-1) + cellHeight * 0.5f + 15f;
			_tempVector3.x = posX;
			_tempVector3.y = -posY;
			_tempVector3.z = posSource.z;
			item.transform.localPosition = _tempVector3;
		}
	}
		
	private IEnumerator _StartVerticalMoveAction(InOrOut inOrOut, SimpleCallback callback = null) {
		// Children slide in from, or out to, x -450 minus 30 for each index, so they are
		// staggered.
		float firstCardPos = -450f;
		float deltaPos = 30f;
		for(int i = 0; i < childrenList.Count; i++)
		{
			if (inOrOut == InOrOut.In)
			{
				Vector3 pos = childrenList[i].gameObject.transform.localPosition;
				RectTransform rect = childrenList[i].GetComponent<RectTransform>();

				int newIndex = i;
				// For the in move, each child first jumps to its staggered start and goes
				// transparent before any tween begins.
				childrenList[i].gameObject.transform.localPosition =
					new Vector3(firstCardPos - (newIndex * deltaPos) - rect.sizeDelta.x / 2, pos.y, pos.z);
				MHUIElement element = childrenList[i].GetComponent<MHUIElement>();
				if (element != null) element.canvasGroup.alpha = 0;
			}
		}

		if (inOrOut == InOrOut.In) yield return CoroutineReturnHelper.shortWait0010;
		int lenght = childrenList.Count;
		for(int i = 0; i < lenght; i++) {
			Vector3 pos = childrenList[i].gameObject.transform.localPosition;
			RectTransform rect = childrenList[i].GetComponent<RectTransform>();
			// When going out, newIndex counts down, so earlier children end farther left.
			int newIndex = (inOrOut == InOrOut.In) ? i : lenght - i;

			pos = (inOrOut == InOrOut.In) ? (new Vector3(-rect.sizeDelta.x / 2, pos.y, pos.z)) :
				(new Vector3(firstCardPos - (newIndex * deltaPos) - rect.sizeDelta.x / 2, pos.y, pos.z));
			// The child is set to the tween's start point: the offset for in, rest for out. pos
			// holds the opposite end as the tween target.
			childrenList[i].gameObject.transform.localPosition = (inOrOut == InOrOut.In) ? (new Vector3(firstCardPos - (newIndex * deltaPos) - rect.sizeDelta.x / 2, pos.y, pos.z)) :
				(new Vector3(-rect.sizeDelta.x / 2, pos.y, pos.z));
			GoEaseType type = (inOrOut == InOrOut.In) ? GoEaseType.CubicOut : GoEaseType.CubicIn;
			float _time = (inOrOut == InOrOut.In) ? AnimationTime.MenuTransitionMoveIn : AnimationTime.MenuTransitionMoveOut;

			Hashtable table1 = MHTween.TableSet5(pos, _time, true, type);
			MHTween.Do(childrenList[i].gameObject, TweenAction.MoveTo, table1);

			MHUIElement element = childrenList[i].GetComponent<MHUIElement>();
			if (element != null) {
				if (inOrOut == InOrOut.In) {
					element.FadeIn(0.24f);
				}
				else {
					element.FadeOut(0.24f, false, 0.16f);
				}
			}
			// A short wait between children makes each one start its move a moment after the
			// previous one.
			yield return CoroutineReturnHelper.shortWait0006;
		}
		yield return CoroutineReturnHelper.shortWait0040;
		// After the in sequence, all children are set to their final x and full alpha.
		if(inOrOut == InOrOut.In) {
			for(int i = 0; i < childrenList.Count; i++) {
				Vector3 pos = childrenList[i].gameObject.transform.localPosition;
				RectTransform rect = childrenList[i].GetComponent<RectTransform>();
				childrenList[i].gameObject.transform.localPosition = new Vector3(-rect.sizeDelta.x / 2, pos.y, pos.z);
				MHUIElement element = childrenList[i].GetComponent<MHUIElement>();
				if (element != null) element.canvasGroup.alpha = 1;
			}
		}
		else {
			// After going out, helper buttons are reset; other types need nothing here.
			switch (menuButtonType) {

				case MenuButtonType.HelperOption:
					for(int i = 0; i < helperButtonList.Count; i++) {
						helperButtonList[i].Reset();
					}
					break;
				default:
					break;
			}
		}
		
		if (callback != null) {
			callback.SendCallback();
		}
	}

	/// <summary>
	/// Waits briefly, then fades the given button out.
	/// </summary>
	private IEnumerator FadeInButton(MHUIElement button) {
		yield return CoroutineReturnHelper.shortWait0025;
		button.FadeOut(0.25f);
	}
	
	/// <summary>
	/// After a short wait, going out returns all children to the pool before the callback runs.
	/// </summary>
	private IEnumerator _StartBothMoveAction(InOrOut inOrOut, SimpleCallback callback = null) {
		yield return CoroutineReturnHelper.shortWait0020;
		if (inOrOut == InOrOut.Out) {
			ReturnObject();
		}
		if (callback != null) {
			callback.SendCallback();
		}
	}
}
