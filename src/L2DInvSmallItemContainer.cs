/*
 * Displays one inventory slot: setters push item data into NGUI sprites and labels, and a click
 * hands the slot's item to the Live2DManager singleton as the new selection. SetFromUserItem is
 * the main entry point, and its order matters: the itemCount setter reads the add-count, new,
 * max-stack and total-amount state set before it, and SetFromItem runs last so the itemType setter
 * can see the expiry timestamp. When an expiry timestamp is set, a repeating invoke every 0.5 s
 * refreshes the countdown text from the user's item data and reports expiry back to the manager.
 * ContainerInit returns the slot to an empty, unselected state and stops the countdown.
 */
using UnityEngine;

public class L2DInvSmallItemContainer : MonoBehaviour {

	public GameObject monsterPart;
	public GameObject itemPart;

	// small item (monster part)
	public UISprite monsterIcon;
	public UISprite monsterBall;
	public UISprite monsterFrame;
	public UILabel monsterCount;

	// small item (gacha ticket, normal item part)
	public UILabel smallItemQuantityCount;
	public UILabel smallItemTimeUpText;
	public UISprite smallItemIcon;
	public UISprite smallItemBacklit;
	public UISprite smallItemContainerBG;
	public UISprite smallItemContainerFrame;
	public UISprite smallItemNewIcon;
	public UILabel smallItemNewLabel;
	public UISprite smallItemAddIcon;
	public UILabel smallItemAddCount;
	public UILabel smallItemName;
	public UISprite smallItemQuantityFrame;
	public GameObject smallItemNewEffect;
	public GameObject smallItemNewEffectForRewardPage;
	public UISprite smallItemDropMask;
	public UIWidget smallItem;  // use to enable/disable the smalllitem object

	// item data
	private int _itemID = 0;
	private int _itemCount = 0;
	private int _itemCreatedTimeStamp = 0;
	private int _itemExpireTimeStamp = 0;
	private int _minQuantity = 0;
	private ItemCategory _itemCategory;
	private int _itemRank = 0;
	private ItemType _itemType;
	private bool _isNew = false;
	private bool _itemSelected = false;
	private bool _isShowAmountOnName = false;
	private string _itemName;
	private bool _isAdded = false;
	private int _itemAddCount = 0;
	private bool _isTotalAmountShown = false;
	private int _itemTotalAmount = 0;
	/// <summary>
	/// The itemCount setter skips the red over-limit colouring while this is -1.
	/// </summary>
	private int _itemMaxCount = -1;  // default is -1 for no max count
	private bool _isExpired = false;
	/// <summary>
	/// Counts countdown ticks up to _timeUpTextFadeTime; with 10 the blink tween fires on every
	/// 11th tick, about every 5.5 s at 0.5 s per tick.
	/// </summary>
	private float _timeUpTextTempCount;
	private bool _isShowUpdate = true;
	private int _timeUpTextFadeTime = 10;
	private bool _timeUpTextDirForward = true;

	/// <summary>
	/// Remaining time in two units, such as "02h15m", copied into the UserItem sent on click.
	/// </summary>
	private string _timeToExpire = string.Empty;
	public int _8amTimeStamp = 0;
	private bool _is8amInit = false;
	// small item (Monster part)
	public string itemName {
		// The cached name only changes when smallItemName is assigned, and the amount suffix uses
		// _itemCount at this moment, so with count 3 the label reads "Potion x 3" until the setter
		// runs again.
		set {
			if (smallItemName != null) {
				_itemName = value;
				if (_isShowAmountOnName) {
					// 도전장? x 1
					smallItemName.text = _itemName + " x " + _itemCount;
				}
				else {
					smallItemName.text = _itemName;
				}
			}
		}
	}

	// small item
	public int itemID {
		get {
			return _itemID;
		}
		// A positive ID becomes the icon sprite name as plain decimal text, so 1203 gives "1203";
		// 0 clears the icon and may hide the slot; a negative ID leaves the icon as it was.
		set {
			_itemID = value;
			if (_itemID > 0) {
				smallItemIcon.spriteName = string.Format("{0}", _itemID);   // goodsIcon have to be .jpg
			}
			else if (_itemID == 0) {
				ClearItemIcon();
			}
		}
	}
	// small item
	public int itemCount {
		get {
			return _itemCount;
		}

		// Rebuilds the quantity label and colours each time: white by default, green plus a "+N"
		// badge when flagged as added (badge only if not new), and red on label and frame once
		// count reaches the max stack. The red check runs last, so it wins over green; with
		// maxStack 99 and count 99 the slot shows red. With a total amount set the text is
		// "total/count", e.g. total 5 and count 3 give "5/3".
		set {
			_itemCount = value;
			smallItemQuantityFrame.gameObject.SetActive(true);
			if (_isTotalAmountShown) {
				smallItemQuantityCount.text = string.Format("{0}/{1}", _itemTotalAmount, _itemCount);
			}
			else {
				smallItemQuantityCount.text = string.Format("{0}", _itemCount);
			}
			smallItemQuantityCount.color = Color.white;
			smallItemQuantityFrame.color = Color.white;
			if (smallItemAddIcon != null) {
				smallItemAddIcon.gameObject.SetActive(false);
			}
			if (_isAdded && _isShowUpdate) {
				smallItemQuantityCount.color = Color.green;
				if (smallItemAddIcon != null && _isNew == false) {
					smallItemAddIcon.gameObject.SetActive(true);
					smallItemAddCount.text = "+" + _itemAddCount;
				}
			}
			if (_itemMaxCount != -1 && _itemCount >= _itemMaxCount) {
				smallItemQuantityCount.color = Color.red;
				smallItemQuantityFrame.color = Color.red;
			}
		}
	}
	// small item
	public int itemCreatedTimeStamp {
		get {
			return _itemCreatedTimeStamp;
		}
		
		set {
			_itemCreatedTimeStamp = value;
		}
	}
	// small item
	public int itemExpireTimeStamp {
		get {
			return _itemExpireTimeStamp;
		}
		
		set {
			_itemExpireTimeStamp = value;
		}
	}
	// small item
	public ItemCategory itemCategory {
		get {
			return _itemCategory;
		}
		
		set {
			_itemCategory = value;
		}
	}
	// small item
	public int itemRank {
		get {
			return _itemRank;
		}
		
		// Reactivates smallItem, undoing a hide by ClearItemIcon when itemID was set to 0 earlier
		// in SetFromUserItem.
		set {
			_itemRank = value;
			if (smallItem != null) {
				smallItem.gameObject.SetActive(true);
			}
			// Ranks -1 and 0 write _itemID directly, bypassing the itemID setter, and blank the
			// icon, which makes OnItemClicked treat the slot as unavailable. Only -1 also hides
			// the quantity frame; ranks 1 to 5 show it, and any other rank gets the empty frame
			// and leaves it untouched.
			switch (_itemRank) {
				case -1:
					smallItemContainerBG.spriteName = "unknown-item_frame";
					smallItemQuantityFrame.gameObject.SetActive(false);
					// unknown item rank, unPurchase ticket
					_itemID = 0;
					smallItemIcon.spriteName = string.Empty;
					smallItemBacklit.spriteName = string.Empty;
					break;
				case 0:
					smallItemContainerBG.spriteName = "unknown-item_frame";
					// unknown item rank
					_itemID = 0;
					smallItemIcon.spriteName = string.Empty;
					smallItemBacklit.spriteName = string.Empty;
					break;
				case 1:
					smallItemContainerBG.spriteName = "whiteitemframe";
					smallItemQuantityFrame.gameObject.SetActive(true);
					break;
				case 2:
					smallItemContainerBG.spriteName = "greenitemframe";
					smallItemQuantityFrame.gameObject.SetActive(true);
					break;
				case 3:
					smallItemContainerBG.spriteName = "Blueitemframe";
					smallItemQuantityFrame.gameObject.SetActive(true);
					break;
				case 4:
					smallItemContainerBG.spriteName = "purpleitemframe";
					smallItemQuantityFrame.gameObject.SetActive(true);
					break;
				case 5:
					smallItemContainerBG.spriteName = "Orangeitemframe";
					smallItemQuantityFrame.gameObject.SetActive(true);
					break;
				default:
					smallItemContainerBG.spriteName = "empty-item_frame";
					break;
			}
		}
	}
	// small item
	public ItemType itemType {
		get {
			return _itemType;
		}

		// Besides storing the type, this starts or stops the countdown from _itemExpireTimeStamp,
		// which must already be set: nonzero starts ticking at once, zero stops it and hides the
		// text.
		set {
			_itemType = value;
			if (smallItemTimeUpText != null) {
				if (_itemExpireTimeStamp != 0) {
					_isExpired = false;
					InvokeRepeating("_InvokeTimeUpCountDown", 0f, 0.5f);
				}
				else {
					CancelInvoke("_InvokeTimeUpCountDown");
					smallItemTimeUpText.gameObject.SetActive(false);
					smallItemTimeUpText.text = "00s";
					_timeToExpire = "00m00s";
				}
			}
		}
	}
	// small item
	public bool isNew {
		get {
			return _isNew;
		}
		
		// Each time the badge is shown, the label font is reset to size 16, normal style.
		set {
			_isNew = value;
			if (smallItemNewIcon != null) {
				if (_isNew) {
					smallItemNewLabel.fontSize = 16;
					smallItemNewLabel.fontStyle = FontStyle.Normal;
					smallItemNewIcon.gameObject.SetActive(true);
				} 
				else {
					smallItemNewIcon.gameObject.SetActive(false);
				}
			}
		}
	}
	// small item
	public bool isAdded {
		get {
			return _isAdded;
		}
		
		// Applies the same green and "+N" rule as the itemCount setter but without the max-stack
		// red check; clearing the flag resets the label to white and hides the badge.
		set {
			_isAdded = value;
			if (smallItemQuantityFrame != null) {
				if (_isAdded && _isShowUpdate) {
					smallItemQuantityCount.color = Color.green;
					if (smallItemAddIcon != null && _isNew == false) {
						smallItemAddIcon.gameObject.SetActive(true);
						smallItemAddCount.text = "+" + _itemAddCount;
					}
				} 
				else {
					smallItemQuantityCount.color = Color.white;
					if (smallItemAddIcon != null) {
						smallItemAddIcon.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	public bool itemSelected {
		get {
			return _itemSelected;
		}
		set {
			_itemSelected = value;
			if (smallItemContainerFrame != null) {
				if (_itemSelected) {
					smallItemContainerFrame.gameObject.SetActive(true);
				}
				else {
					smallItemContainerFrame.gameObject.SetActive(false);
				}
			}
		}
	}

	void Enable() {
		ContainerInit();
	}

	public void OnItemClicked() {
		// CompareTo(0.75f) < 0 means less than 0.75 s has passed since the manager's last recorded
		// click, so only a sound plays: Click if this slot holds the selected item, Cancel
		// otherwise.
		if ((Time.time - Live2DManager.GetInstance()._InvItemClickTime).CompareTo(0.75f) < 0) {	// prevent mis-touch in 0.75s
			if (_itemID != Live2DManager.GetInstance().invSelectedItem.id) {	// if different item just add enough delay that will trigger fallThrough, if same item, play some sfx
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Cancel);
			} else {
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
			}
			return;
		}

		// An ID of 0 covers both an empty slot and ranks -1 and 0, which zero the ID.
		if (_itemID != 0) {		// item avaliable to be selected
			if (Live2DManager.GetInstance().invSelectedItem != null &&
				Live2DManager.GetInstance().invSelectedItem.id == this._itemID) { // the same item
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
				return;
			}
			// The UserItem is built only from this slot's cached fields, not from the live item
			// data.
			UserItem item = new UserItem();
			_clearAllSelecteditem();
			itemSelected = true;
			
			item.id = _itemID;
			item.count = _itemCount;
			item.created = _itemCreatedTimeStamp;
			item.timeToExpire = _timeToExpire;
			item.expire = _itemExpireTimeStamp;
			item.minQuantity = _minQuantity;
			Debug.Log("Item Box selected: id = " +
			          item.id + ", count = " + 
			          item.count + ", cat = " + 
			          item.category + ", type = " + 
			          item.type + ", rank =" + 
			          item.rank + ", des = " + 
			          item.description + ", notEnough = " + 
			          item.notEnoughDescription + 
			          ", isExpired = " + 
			          item.isExpired);
			Live2DManager.GetInstance().InvOnSmallItemBoxClicked(item);
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
		} 
		else {		// item not available to be selected
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Cancel);
		}
	}

	/// <summary>
	/// Turning the mask off restores the white name colour.
	/// </summary>
	public void EnableDropMask(bool enable) {
		smallItemDropMask.gameObject.SetActive(enable);
		smallItemName.color = enable ? Color.red : Color.white;
	}

	/// <summary>
	/// Re-runs the itemName setter with the cached name so the " x count" suffix appears with the
	/// current count.
	/// </summary>
	public void ShowAmountOnName() {
		_isShowAmountOnName = true;
		itemName = _itemName;
	}

	/// <summary>
	/// With a smallItem widget the whole slot is hidden and its background blanked; without one the
	/// slot stays visible with the empty frame.
	/// </summary>
	public void ClearItemIcon() {
		smallItemIcon.spriteName = string.Empty;
		smallItemBacklit.spriteName = string.Empty;
		if (smallItem != null) {
			smallItemContainerBG.spriteName = string.Empty;
			smallItem.gameObject.SetActive(false);
		}
		else {
			smallItemContainerBG.spriteName = "empty-item_frame";
		}
	}

	public void SetWaitingIcon() {
		smallItemIcon.spriteName = "loading";
		smallItemBacklit.spriteName = string.Empty;
	}

	public void HideTimeUp() {
		if (smallItemTimeUpText != null) {
			smallItemTimeUpText.gameObject.SetActive(false);
			TimeUp();
		}
	}

	/// <summary>
	/// Resets the countdown text and stored remaining time and stops the repeating tick; unlike
	/// HideTimeUp it does not hide the text or check for a null label.
	/// </summary>
	public void TimeUp() {
		smallItemTimeUpText.text = "00s";
		_timeToExpire = "00m00s";
		CancelInvoke("_InvokeTimeUpCountDown");
	}

	public void ContainerInit() {
		itemID = 0;
		itemCount = 0;
		isNew = false;
		itemSelected = false;
		HideTimeUp();
		// Needed after itemCount = 0, because that setter always reactivates the quantity frame.
		smallItemQuantityFrame.gameObject.SetActive(false);
		if (smallItem != null) {
			smallItem.gameObject.SetActive(false);
		}
		CancelInvoke("_InvokeTimeUpCountDown");
	}
	
	private void _clearAllSelecteditem() {
		Live2DManager.GetInstance().InvClearSelection();
	}

	/// <summary>
	/// Each tick looks the item up by ID in the user's item data; once it is gone the countdown
	/// stops itself.
	/// </summary>
	private void _InvokeTimeUpCountDown() {
		UserItem tmp = new UserItem();
		if (YPData.userData.itemData.GetUserItemFromId(this._itemID) == null) {
			CancelInvoke("_InvokeTimeUpCountDown");
			return;
		}
		tmp = YPData.userData.itemData.GetUserItemFromId(this._itemID).Clone();

		// _isExpired makes _ItemExpired run once per countdown start, whether the item data
		// reports expiry or the remaining span has no positive days, hours, minutes or seconds.
		if (tmp.isExpired == true && _isExpired == false) {  // detect is expired, only enter once if timeToExpire reach 0
			_ItemExpired();
		}
		
		if (_isExpired == false) {
			System.TimeSpan ts = tmp.tsTimeToExpire;
			// Only the largest unit is shown on the slot: 1 day 5 hours gives "01d" on screen and
			// "01d05h" stored; 45 s gives "45s" and "00m45s".
			if (ts.Days > 0) {
				smallItemTimeUpText.text = string.Format("{0:D2}d", ts.Days);
				_timeToExpire = string.Format("{0:D2}d{1:D2}h", ts.Days, ts.Hours);
			}
			else if (ts.Hours > 0) {
				smallItemTimeUpText.text = string.Format("{0:D2}h", ts.Hours);
				_timeToExpire = string.Format("{0:D2}h{1:D2}m", ts.Hours, ts.Minutes);
			}
			else if (ts.Minutes > 0) {
				smallItemTimeUpText.text = string.Format("{0:D2}m", ts.Minutes);
				_timeToExpire = string.Format("{0:D2}m{1:D2}s", ts.Minutes, ts.Seconds);
			}
			else if (ts.Seconds > 0) {
				smallItemTimeUpText.text = string.Format("{0:D2}s", ts.Seconds);
				_timeToExpire = string.Format("00m{0:D2}s", ts.Seconds);
			}
			else {
				_ItemExpired();
			}
		}

		// The time text is only activated here, so after the countdown starts it stays hidden
		// until the first blink; the tween direction alternates on each blink.
		if (_timeUpTextTempCount == _timeUpTextFadeTime) {
			if (smallItemTimeUpText.gameObject.activeSelf == false) {
				smallItemTimeUpText.gameObject.SetActive(true);
			}
			smallItemQuantityFrame.GetComponent<UIPlayTween>().Play(_timeUpTextDirForward);		//timeup blink animation repeat
			_timeUpTextDirForward = !_timeUpTextDirForward;

			_timeUpTextTempCount = 0f;
		}
		else {
			_timeUpTextTempCount ++;
		}
	}

	/// <summary>
	/// Marks the item as having reached zero both locally and on the manager, and if this slot is
	/// selected, re-sends the item through the click handler so the manager sees it again.
	/// </summary>
	private void _ItemExpired () {
		smallItemTimeUpText.text = "00s";
		_timeToExpire = "00m00s";
		Live2DManager.GetInstance().isInvItemReach00s = true;
		_isExpired = true;
		if (_itemSelected == true) {
			UserItem item = new UserItem();
			item.id = _itemID;
			item.count = _itemCount;
			item.created = _itemCreatedTimeStamp;
			item.expire = _itemExpireTimeStamp;
			item.minQuantity = _minQuantity;
			Debug.Log("Item Box updated: id = " +
			          item.id + ", count = " + 
			          item.count + ", cat = " + 
			          item.category + ", type = " + 
			          item.type + ", rank =" + 
			          item.rank + ", des = " + 
			          item.description + ", notEnough = " + 
			          item.notEnoughDescription + 
			          ", isExpired = " + 
			          item.isExpired);
			Live2DManager.GetInstance().InvOnSmallItemBoxClicked(item);
		}
	}

	/// <summary>
	/// totalAmount -1 skips SetItemTotalAmount; a total given here must be stored before itemCount
	/// is set, since only that setter draws it.
	/// </summary>
	public void SetFromUserItem(UserItem userItem, int totalAmount = -1, bool isShowUpdate = true) {
		itemID = userItem.id;
		_itemMaxCount = userItem.item.maxStack;
		_itemAddCount = userItem.updateDiff;

		isNew = userItem.isNew;
		isAdded = userItem.isIncreaseUpdate;
		if (totalAmount != -1) {
			SetItemTotalAmount(totalAmount);
		}
		itemCount = userItem.count;
		itemCreatedTimeStamp = userItem.created;
		_itemExpireTimeStamp = userItem.expire;
		_minQuantity = userItem.minQuantity;
		itemName = userItem.name;
		_isShowUpdate = isShowUpdate;

		SetFromItem(userItem.item);
	}

	public void SetFromItem(Item item) {
		itemType = item.type;
		itemCategory = item.category;
		itemRank = item.rank;
	}

	/// <summary>
	/// Only stored; the "total/count" text appears at the next itemCount assignment.
	/// </summary>
	public void SetItemTotalAmount(int totalAmount) {
		_isTotalAmountShown = true;
		_itemTotalAmount = totalAmount;
	}
}
