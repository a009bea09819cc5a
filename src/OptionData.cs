/*
 * Data bag that NormalOptionButton.Init reads to style one row. Its flags choose layout branches,
 * while rewardData, productData and zoneLevelData feed the reward, shop and new-zone paths.
 */
using UnityEngine;

public class OptionData {
	public OptionDataType optionDataType = OptionDataType.NULL;
	public bool isWithIcon = false;
	public int iconId = 0;
	public string iconSpriteName = string.Empty;
	public OptEventType optEventType = OptEventType.NULL;
	public bool isHasLowerRow = false;
	public bool isHasLowerRowRight = false;
	public string lowerRowText = string.Empty;
	public string specialSpriteName = string.Empty;
	public string dialogIconName = string.Empty;
	public string lowerRowRightText = string.Empty;
	public bool isHasEvent = false;
	public bool isHasProgressBar = false;
	public bool isShopView = false;
	public bool isSpecialView = false;
	public bool isFdRequest = false;
	public bool isNewFd = false;

	public ZoneLevelData zoneLevelData;
	public RewardData rewardData;
	public IAPProductData productData;
	public SimpleCallback callback = null;
	public string text;
	/// <summary>
	/// Alternates with lowerRowRightText in NormalOptionButton.SwapText.
	/// </summary>
	public string timeLimit;
	public NormalOptionButton button;
}
