/*
 * Renders one announcement entry as a head, body and tail stack of UI widgets and switches its
 * body between collapsed and expanded. RefreshContent fills the header, banner and title from
 * itemData. It splits the content into text and [img] segments, cloning the content label or the
 * banner texture for each extra segment, and queues uncached image URLs in needDown.
 * SetContentImage later applies the downloaded textures and TuneImage resizes them. CalcSize and
 * ContentPosition are rerun after every size change, and the dialog then repositions the list.
 * DetailShow and CoDetailShow fade the content group to toggle expansion, while items with a link
 * stay expanded and open the link instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

public class AnnouncementItem : MonoBehaviour
{
	/// <summary>
	/// Set by AssignContent and read without a null check throughout RefreshContent, so
	/// AssignContent must run before any refresh; only Reset tolerates it being null.
	/// </summary>
	public AnnouncementItemData itemData;

	/// <summary>
	/// Passed to the dialog's CoReposition so the list is relaid from this item after its height
	/// changes.
	/// </summary>
	public int itemIndex;

	public UIWidget widget;

	public UIWidget head;

	public UIWidget body;

	public UIWidget tail;

	public UIWidget headerBar;

	public UILabel headerLabel;

	public UILabel headerDate;

	public UISprite headerBtn;

	public UILabel headerBtnLabel;

	public UIWidget bannerArea;

	public UISprite loading;

	public UITexture banner;

	public UILabel title;

	public UIWidget group;

	public UILabel content;

	public UILabel link;

	public UIWidget socialGroup;

	public BoxCollider moreClickArea;

	/// <summary>
	/// Collects the label and texture clones that RefreshContent creates for content segments after
	/// the first one.
	/// </summary>
	public List<UIWidget> extraContent = new List<UIWidget>();

	/// <summary>
	/// URL and target texture pairs waiting for a download; SetContentImage fills every entry whose
	/// key matches, so several images that share one URL are all served by one call.
	/// </summary>
	public List<KeyValuePair<string, UITexture>> needDown = new List<KeyValuePair<string, UITexture>>();

	/// <summary>
	/// The transform that the next cloned segment anchors its top to; it advances as each segment
	/// is placed, starting at the title.
	/// </summary>
	public Transform lastUI;

	/// <summary>
	/// True when the body has any text, image or link; DetailShow and CalcSize ignore the body when
	/// it is false.
	/// </summary>
	public bool hasDetail;

	public bool bannerReady;

	/// <summary>
	/// Cleared when the item has a link, which keeps the item expanded for good and makes
	/// DetailShow open the link instead of toggling.
	/// </summary>
	public bool couldExpand = true;

	public bool isExpanded;

	/// <summary>
	/// Blocks DetailShow from starting a second toggle while CoDetailShow is still fading or
	/// repositioning.
	/// </summary>
	private bool _isExpanding;

	/// <summary>
	/// Becomes true two frames after RefreshContent finishes, via DelayPositioning.
	/// </summary>
	private bool _isDisplayReady;

	public bool isDisplayReady
	{
		get
		{
			return _isDisplayReady;
		}
	}

	/// <summary>
	/// Rebuilds the display from the new data, then clears the expanded flag once the rebuild is
	/// done.
	/// </summary>
	public void AssignContent(AnnouncementItemData data)
	{
		itemData = data;
		RefreshContent();
		isExpanded = false;
	}

	public void RefreshContent()
	{
		_isDisplayReady = false;
		// Picks the localized header caption for the announcement type; a type not listed here
		// leaves the previous header text in place.
		switch (itemData.type)
		{
		case ReturnJSONData.LoginData.LoginAdsType.Stage:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_STAGE", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Urgent:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_URGENT", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Luckydraw:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_LUCKYDRAW", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Bonus:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_BONUS", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Reward:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_REWARD", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Update:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_UPDATE", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Warning:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_WARNING", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Other:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_OTHER", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Info:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_INFORMATION", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Friend:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_FRIEND", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.SystemTime:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_SYSTEMTIME", TranslationTable.MCSV);
			break;
		case ReturnJSONData.LoginData.LoginAdsType.Social:
			headerLabel.text = LM.Text("LABEL_ANNOUCEMENT_NETWORK", TranslationTable.MCSV);
			break;
		}
		headerDate.text = itemData.date;
		// Read before anything is queued: the banner URL is queued only when needDown was empty on
		// entry, so a repeated refresh while a download is pending does not queue the banner a
		// second time.
		bool noPendingDownloads = needDown.Count <= 0;
		AnnouncementDialog dialog = AnnouncementDialog.GetInstance();
		AnnouncementDialog.GetInstance().itemsWithBannerToDownload.Add(this);
		// If there is a banner URL but no texture yet, the spinner is shown and the URL is queued.
		// If a texture exists but has not been applied, it is shown once. If it was already
		// applied, nothing changes. With no URL, the banner is shrunk to zero and the area
		// collapses.
		if (itemData.bannerUrl != string.Empty)
		{
			if (itemData.banner == null)
			{
				banner.gameObject.SetActive(false);
				loading.gameObject.SetActive(true);
				if (noPendingDownloads)
				{
					needDown.Add(new KeyValuePair<string, UITexture>(itemData.bannerUrl, banner));
				}
				bannerArea.height = loading.height;
			}
			else if (!bannerReady)
			{
				loading.gameObject.SetActive(false);
				banner.gameObject.SetActive(true);
				banner.mainTexture = itemData.banner;
				bannerReady = true;
				bannerArea.height = banner.height;
			}
		}
		else
		{
			banner.transform.localScale = Vector3.zero;
			banner.width = 0;
			banner.height = 0;
			banner.gameObject.SetActive(false);
			loading.gameObject.SetActive(false);
			bannerArea.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			bannerArea.height = 0;
		}
		title.text = itemData.title;
		title.ProcessText();
		int bodyHeight = 0;
		List<string> parts = new List<string>();
		string input = itemData.content;
		// The capturing group makes Regex.Split keep each tag as its own element, and the lazy .*?
		// stops at the first closing tag. For example, "Hi[img]a.png[/img]Bye" splits into "Hi",
		// "[img]a.png[/img]" and "Bye". Blank pieces are dropped by the loop below.
		string[] segments = Regex.Split(input, "(\\[img\\].*?\\[\\/img\\])");
		foreach (string segment in segments)
		{
			input = segment.Trim();
			if (!string.IsNullOrEmpty(input))
			{
				parts.Add(input);
			}
		}
		hasDetail = false;
		lastUI = title.transform;
		// Parts is empty only when the content is empty or whitespace; the fallback then copies
		// the raw content into the label, and hasDetail becomes true only if that string is
		// non-empty.
		if (parts.Count > 0)
		{
			for (int j = 0; j < parts.Count; j++)
			{
				input = parts[j].Trim();
				if (input.StartsWith("[img]") && input.EndsWith("[/img]"))
				{
					// Strips the 6-character closing tag and then the 5-character opening tag, so
					// "[img]a.png[/img]" becomes "a.png"; an empty tag creates nothing.
					input = input.Substring(0, input.Length - 6);
					input = input.Substring(5);
					if (input.Length > 0)
					{
						// The banner object serves as the image template. Each clone sits beside
						// the content label, with its top anchored 10 units below the previous
						// element.
						GameObject imageObject = Object.Instantiate<GameObject>(banner.gameObject);
						imageObject.name = "Content " + j;
						imageObject.transform.parent = content.transform.parent;
						imageObject.transform.localPosition = Vector3.zero;
						imageObject.transform.localScale = Vector3.one;
						imageObject.SetActive(true);
						UITexture image = null;
						image = imageObject.GetComponent<UITexture>();
						image.topAnchor.target = lastUI;
						image.topAnchor.Set(0f, -10f);
						image.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
						bodyHeight += image.height;
						string imageUrl = input;
						// Textures already held in the dialog's cache are applied and sized at
						// once; any other URL waits in needDown for SetContentImage.
						if (dialog.dictAnnouncementContentImages.ContainsKey(imageUrl))
						{
							Texture2D cachedTexture = dialog.dictAnnouncementContentImages[imageUrl];
							image.mainTexture = cachedTexture;
							TuneImage(image);
						}
						else
						{
							needDown.Add(new KeyValuePair<string, UITexture>(imageUrl, image));
						}
						extraContent.Add(image);
						lastUI = imageObject.transform;
						hasDetail = true;
					}
				}
				else if (j == 0)
				{
					content.text = input;
					content.ProcessText();
					content.MarkAsChanged();
					content.UpdateAnchors();
					lastUI = content.transform;
					hasDetail = true;
					bodyHeight += Mathf.CeilToInt(content.printedSize.y);
				}
				else
				{
					GameObject labelObject = Object.Instantiate<GameObject>(content.gameObject);
					labelObject.name = "Content " + j;
					labelObject.transform.parent = content.transform.parent;
					labelObject.transform.localPosition = Vector3.zero;
					labelObject.transform.localScale = Vector3.one;
					labelObject.SetActive(true);
					UILabel label = null;
					label = labelObject.GetComponent<UILabel>();
					label.text = input;
					label.ProcessText();
					label.topAnchor.target = lastUI;
					label.topAnchor.Set(0f, -10f);
					label.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
					label.MarkAsChanged();
					label.UpdateAnchors();
					bodyHeight += Mathf.CeilToInt(content.printedSize.y);
					extraContent.Add(label);
					lastUI = labelObject.transform;
					hasDetail = true;
				}
			}
		}
		else
		{
			content.text = itemData.content;
			content.ProcessText();
			hasDetail |= !string.IsNullOrEmpty(itemData.content);
		}
		if (!hasDetail)
		{
			body.height = 2;
		}
		if (!string.IsNullOrEmpty(itemData.link))
		{
			// Shows the link underlined, using the caption when it is non-empty and the raw URL
			// otherwise. The collider keeps its width but is set to a height of 50 with zero
			// depth.
			link.text = "[u]" + ((itemData.linkCaption != string.Empty) ? itemData.linkCaption : itemData.link) + "[/u]";
			link.ProcessText();
			link.gameObject.SetActive(true);
			lastUI = link.transform;
			hasDetail = true;
			bodyHeight += Mathf.CeilToInt(link.printedSize.y);
			BoxCollider linkCollider = link.GetComponent<BoxCollider>();
			if (linkCollider != null)
			{
				Vector3 size = linkCollider.size;
				linkCollider.size = new Vector3(size.x, 50f, 0f);
			}
		}
		else
		{
			link.gameObject.SetActive(false);
		}
		// Urgent items with stage windows, and items without a share URL, get a view button. The
		// button appears only when there is a view, stage or urgent target and is hidden
		// otherwise. Items with a share URL get a share button that is laid out but left hidden.
		if ((itemData.type == ReturnJSONData.LoginData.LoginAdsType.Urgent && itemData.urgents.Count > 0) || string.IsNullOrEmpty(itemData.likeUrl))
		{
			if (itemData.viewId != 0 || itemData.stageId != 0 || itemData.type == ReturnJSONData.LoginData.LoginAdsType.Urgent)
			{
				headerBtn.spriteName = "btn_view";
				headerBtnLabel.text = LM.Text("LABEL_VIEW", TranslationTable.MCSV);
				// Languages whose code starts with "zh" or "gb" get a button starting at -130 from
				// the decoration instead of -160, with a smaller collider of 88 by 48 units
				// instead of 130 by 48.
				if (YPData.userData.languageInUse.StartsWith("zh") || YPData.userData.languageInUse.StartsWith("gb"))
				{
					headerBtnLabel.SetAnchor(headerBtn.transform);
					headerBtnLabel.leftAnchor.Set(0f, 22f);
					headerBtnLabel.rightAnchor.Set(1f, -6f);
					headerBtnLabel.bottomAnchor.Set(0f, 5f);
					headerBtnLabel.topAnchor.Set(1f, -5f);
					headerBtnLabel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
					headerBtn.SetAnchor(ExtendTransform.PathChild(headerBtn.transform.parent, new string[1]
					{
						"HeaderRightDeco"
					}));
					headerBtn.leftAnchor.Set(1f, -130f);
					headerBtn.rightAnchor.Set(1f, -50f);
					headerBtn.bottomAnchor.Set(0f, 3f);
					headerBtn.topAnchor.Set(1f, -5f);
					headerBtn.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
					BoxCollider headerCollider = headerBtn.GetComponent<BoxCollider>();
					headerCollider.center = new Vector3(-36f, 0f, 0f);
					headerCollider.size = new Vector3(88f, 48f, 0f);
				}
				else
				{
					headerBtnLabel.SetAnchor(headerBtn.transform);
					headerBtnLabel.leftAnchor.Set(0f, 22f);
					headerBtnLabel.rightAnchor.Set(1f, -6f);
					headerBtnLabel.bottomAnchor.Set(0f, 5f);
					headerBtnLabel.topAnchor.Set(1f, -5f);
					headerBtnLabel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
					headerBtn.SetAnchor(ExtendTransform.PathChild(headerBtn.transform.parent, new string[1]
					{
						"HeaderRightDeco"
					}));
					headerBtn.leftAnchor.Set(1f, -160f);
					headerBtn.rightAnchor.Set(1f, -50f);
					headerBtn.bottomAnchor.Set(0f, 3f);
					headerBtn.topAnchor.Set(1f, -5f);
					headerBtn.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
					BoxCollider headerCollider = headerBtn.GetComponent<BoxCollider>();
					headerCollider.center = new Vector3(-55f, 0f, 0f);
					headerCollider.size = new Vector3(130f, 48f, 0f);
				}
			}
			else
			{
				headerBtn.gameObject.SetActive(false);
			}
		}
		else
		{
			headerBtn.spriteName = "btn_like";
			headerBtnLabel.text = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
			headerBtn.gameObject.SetActive(false);
			headerBtnLabel.SetAnchor(headerBtn.transform);
			headerBtnLabel.leftAnchor.Set(0f, 22f);
			headerBtnLabel.rightAnchor.Set(1f, -6f);
			headerBtnLabel.bottomAnchor.Set(0f, 5f);
			headerBtnLabel.topAnchor.Set(1f, -5f);
			headerBtnLabel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			headerBtn.SetAnchor(ExtendTransform.PathChild(headerBtn.transform.parent, new string[1]
			{
				"HeaderRightDeco"
			}));
			headerBtn.leftAnchor.Set(1f, -130f);
			headerBtn.rightAnchor.Set(1f, -50f);
			headerBtn.bottomAnchor.Set(0f, 3f);
			headerBtn.topAnchor.Set(1f, -5f);
			headerBtn.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			BoxCollider shareCollider = headerBtn.GetComponent<BoxCollider>();
			shareCollider.center = new Vector3(-40f, 0f, 0f);
			shareCollider.size = new Vector3(110f, 48f, 0f);
		}
		// The social group is only switched on here, never off.
		if (itemData.type == ReturnJSONData.LoginData.LoginAdsType.Social && socialGroup != null)
		{
			socialGroup.gameObject.SetActive(true);
		}
		// Inset 2 units from each side, with its top 10 units below the anchor. The bottom anchor
		// is the top offset plus bodyHeight. The body stays hidden until expansion turns it on.
		body.height = bodyHeight;
		body.leftAnchor.Set(0f, 2f);
		body.rightAnchor.Set(1f, -2f);
		body.topAnchor.Set(0f, -10f);
		body.bottomAnchor.Set(0f, (float)(body.topAnchor.absolute + bodyHeight));
		body.UpdateAnchors();
		body.gameObject.SetActive(false);
		// The tail goes to the title's position, then moves down by 30 plus the title's printed
		// height. For example, a title at local y -100 that prints 40 tall gives -170. Without an
		// active banner it moves up 200, to 30.
		tail.transform.position = title.transform.position;
		float tailY = tail.transform.localPosition.y - 30f - title.printedSize.y;
		if (!banner.gameObject.activeInHierarchy)
		{
			tailY += 200f;
		}
		tail.transform.localPosition = new Vector3(0f, tailY, 0f);
		tail.SetDirty();
		// Found by child path when not assigned; its alpha of zero hides the content while the
		// item is collapsed.
		if (group == null)
		{
			group = ExtendTransform.PathComponent<UIWidget>(transform, new string[1]
			{
				"Content Group"
			});
		}
		if (group != null)
		{
			group.alpha = 0f;
		}
		if (widget == null)
		{
			widget = GetComponent<UIWidget>();
		}
		// A linked item is expanded immediately and locked; any other item is measured and laid
		// out in its collapsed state.
		if (!string.IsNullOrEmpty(itemData.link))
		{
			ExpandContent();
			couldExpand = false;
		}
		else
		{
			CalcSize();
			ContentPosition();
		}
		gameObject.SetActive(true);
		// Started on the dialog rather than on this item, so it runs on the dialog's coroutine
		// scheduler.
		AnnouncementDialog.GetInstance().StartCoroutine(DelayPositioning());
	}

	/// <summary>
	/// Waits two frames so anchors and text layout settle before the item reports itself ready.
	/// </summary>
	private IEnumerator DelayPositioning()
	{
		yield return 0;
		yield return 0;
		_isDisplayReady = true;
	}

	/// <summary>
	/// A toggle starts only when no toggle is running, the item has detail, the content or link
	/// text is non-empty, and the announcement dialog is not moving. When expanded, a tap on a URL
	/// inside the content opens that URL instead of collapsing.
	/// </summary>
	public void DetailShow()
	{
		if (!couldExpand)
		{
			LinkClick();
		}
		else if (!_isExpanding && hasDetail && (!string.IsNullOrEmpty(content.text) || !string.IsNullOrEmpty(link.text)) && !MenuSceneSingleton<MenuMainController>.GetInstance().isAnnouncementDialogMoving)
		{
			if (group == null)
			{
				group = ExtendTransform.PathComponent<UIWidget>(transform, new string[1]
				{
					"Content Group"
				});
			}
			if (group != null)
			{
				if (isExpanded && !string.IsNullOrEmpty(content.text))
				{
					string urlAtPosition = content.GetUrlAtPosition(UICamera.lastHit.point);
					if (!string.IsNullOrEmpty(urlAtPosition))
					{
						// Finds the tagged span for the tapped URL in the raw label text and
						// passes it along with the URL to the web view.
						string pattern = "(\\[\\/?url=" + urlAtPosition + "]).*(\\[\\/url\\])";
						string value = Regex.Match(content.text, pattern).Value;
						MenuSceneSingleton<MenuController>.GetInstance().OpenWebView(urlAtPosition, value, null);
						return;
					}
				}
				StartCoroutine(CoDetailShow());
			}
		}
	}

	/// <summary>
	/// Flips the flag first, turns the body on and plays a sound. When collapsing, it fades out
	/// over 0.2 s before resizing. When expanding, it resizes, waits for the list reposition and
	/// one more frame, then fades in, so content never shows at the old size.
	/// </summary>
	public IEnumerator CoDetailShow()
	{
		float alphaFrom = isExpanded ? 1f : 0f;
		float alphaTo = isExpanded ? 0f : 1f;
		isExpanded = !isExpanded;
		_isExpanding = true;
		body.gameObject.SetActive(true);
		if (isExpanded)
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
		}
		else
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Cancel);
		}
		if (!isExpanded)
		{
			EasyTimer easyTimer = EasyTimer.External(group.gameObject, false).SetDuration(0.2f).SetOnProcess(delegate(EasyTimer caller)
			{
				group.alpha = Mathf.Lerp(alphaFrom, alphaTo, caller.percentage);
				if (caller.isFinish)
				{
					body.gameObject.SetActive(isExpanded);
					AnnouncementDialog dialog = AnnouncementDialog.GetInstance();
					dialog.scrollViewSetterPanel.GetComponent<UIScrollView>().RestrictWithinBounds(true);
				}
			});
			easyTimer.Call();
			yield return new WaitForSeconds(0.2f);
		}
		CalcSize();
		ContentPosition();
		yield return StartCoroutine(AnnouncementDialog.GetInstance().CoReposition(itemIndex, false));
		yield return 0;
		if (isExpanded)
		{
			EasyTimer easyTimer2 = EasyTimer.External(group.gameObject, false).SetDuration(0.2f).SetOnProcess(delegate(EasyTimer caller)
			{
				group.alpha = Mathf.Lerp(alphaFrom, alphaTo, caller.percentage);
				if (caller.isFinish)
				{
					body.gameObject.SetActive(isExpanded);
					AnnouncementDialog dialog = AnnouncementDialog.GetInstance();
					dialog.scrollViewSetterPanel.GetComponent<UIScrollView>().RestrictWithinBounds(true);
				}
			});
			easyTimer2.Call();
			yield return new WaitForSeconds(0.2f);
		}
		_isExpanding = false;
	}

	/// <summary>
	/// Looks for a url tag at the middle character of the link text and falls back to
	/// itemData.link. The processed text is passed with the URL to the web view.
	/// </summary>
	public void LinkClick()
	{
		string urlAtCharacterIndex = link.GetUrlAtCharacterIndex(link.text.Length / 2);
		if (string.IsNullOrEmpty(urlAtCharacterIndex))
		{
			urlAtCharacterIndex = itemData.link;
		}
		if (!string.IsNullOrEmpty(urlAtCharacterIndex))
		{
			string processedText = link.processedText;
			MenuSceneSingleton<MenuController>.GetInstance().OpenWebView(urlAtCharacterIndex, processedText, null);
		}
	}

	/// <summary>
	/// A non-empty share URL triggers a share. Otherwise, an item with a stage sets the world map
	/// zone and stage and shifts to content 51. Any other view, stage or urgent target shifts to
	/// its viewId.
	/// </summary>
	public void LikeBtnClick()
	{
		if (itemData.likeUrl != string.Empty)
		{
			ShareManager.GetInstance().ShareAnnouncement(itemData.likeUrl.ToString(), ShareLocation.FacebookSDK);
		}
		else if (itemData.viewId != 0 || itemData.stageId != 0 || itemData.type == ReturnJSONData.LoginData.LoginAdsType.Urgent)
		{
			MenuSceneSingleton<MenuMainController>.GetInstance().DialogReset(false);
			if (itemData.stageId != 0)
			{
				MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId = YPData.GetZoneLevelDataByStageId(itemData.stageId).zoneId;
				MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId = itemData.stageId;
				MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(51);
			}
			else
			{
				MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(itemData.viewId);
			}
		}
	}

	/// <summary>
	/// Clears the in-progress flag and collapses expandable items. For items with urgent windows,
	/// the first window where start &lt;= now &lt; end supplies stageId and shows the button; with
	/// no match, stageId becomes 0 and the button is hidden.
	/// </summary>
	public void Reset()
	{
		_isExpanding = false;
		if (couldExpand)
		{
			isExpanded = false;
			group.alpha = 0f;
		}
		if (itemData == null)
		{
			headerBtn.gameObject.SetActive(false);
		}
		else if (itemData.urgents.Count > 0)
		{
			bool active = false;
			int stageId = 0;
			DateTime now = ServerTime.getLocalTimeZoneCurrentDateTime(0L);
			foreach (AnnouncementItemData.UrgentStage urgent in itemData.urgents)
			{
				if (now.CompareTo(urgent.startTime) >= 0 && now.CompareTo(urgent.endTime) < 0)
				{
					active = true;
					stageId = urgent.stageId;
					break;
				}
			}
			itemData.stageId = stageId;
			headerBtn.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Matches the head, body and tail widths to the item. Landscape or square images, or ones
	/// wider than the head, fill the head width minus 40: an 800x400 texture with a head of 600
	/// becomes 560x280. Portrait images are capped at 300 tall: a 300x600 texture becomes 150x300.
	/// </summary>
	private void TuneImage(UITexture img)
	{
		head.width = widget.width;
		body.width = widget.width;
		tail.width = widget.width;
		if (img != null && img.mainTexture != null)
		{
			float ratio = (float)img.mainTexture.width / (float)img.mainTexture.height;
			if (img.mainTexture.width >= img.mainTexture.height || (img.height * img.aspectRatio).CompareTo((float)head.width) > 0f)
			{
				img.fixedAspect = true;
				img.aspectRatio = ratio;
				img.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				img.width = head.width - 40;
				img.height = Mathf.RoundToInt((float)img.width / ratio);
				img.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			}
			else
			{
				img.fixedAspect = true;
				img.aspectRatio = ratio;
				img.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				img.height = Mathf.Min(300, img.mainTexture.height);
				img.width = Mathf.RoundToInt((float)img.height * ratio);
				img.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			}
			title.UpdateAnchors();
			tail.transform.position = title.transform.position;
			float tailY = tail.transform.localPosition.y - 30f - title.printedSize.y;
			if (!banner.gameObject.activeInHierarchy)
			{
				// Without an active banner, the tail is moved up by the banner's current height.
				tailY += (float)banner.height;
			}
			tail.transform.localPosition = new Vector3(0f, tailY, 0f);
			// After a size change, the item is remeasured and relaid, then the dialog repositions
			// every item.
			CalcSize();
			ContentPosition();
			AnnouncementDialog.GetInstance().Reposition(false);
		}
	}

	/// <summary>
	/// Shows each matching target, hides the spinner and assigns the texture; entries stay in
	/// needDown after being served. The banner area then takes the height of whichever of the
	/// spinner or banner is visible, or zero.
	/// </summary>
	public void SetContentImage(string url, Texture2D tex)
	{
		foreach (KeyValuePair<string, UITexture> item in needDown)
		{
			if (item.Key == url)
			{
				UITexture value = item.Value;
				value.gameObject.SetActive(true);
				loading.gameObject.SetActive(false);
				value.mainTexture = tex;
				TuneImage(value);
			}
		}
		if (loading.gameObject.activeInHierarchy)
		{
			bannerArea.height = loading.height;
		}
		else if (banner.gameObject.activeInHierarchy)
		{
			bannerArea.height = banner.height;
		}
		else
		{
			bannerArea.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			bannerArea.height = 0;
		}
	}

	/// <summary>
	/// Head height is half the header bar, plus the banner or spinner, plus the title. Body height
	/// sums the direct children of the body. The tail is 13, or 0 when inactive. For example, a bar
	/// of 60, a banner of 200 and a title of 40 give a head of 270; collapsed that is 283, and with
	/// a 300 body expanded it is 583.
	/// </summary>
	public void CalcSize()
	{
		float headHeight = 0f;
		float bodyHeight = 0f;
		float tailHeight = 0f;
		headHeight += headerBar.height / 2f;
		if (banner.gameObject.activeInHierarchy)
		{
			headHeight += (float)banner.height;
		}
		else if (loading.gameObject.activeInHierarchy)
		{
			headHeight += (float)loading.height;
		}
		title.ProcessText();
		headHeight += (float)title.height;
		head.width = widget.width;
		head.height = Mathf.CeilToInt(headHeight);
		// Each child counts once, checked first as a label, then as a sprite, then as a texture;
		// children with none of these add nothing.
		for (int i = 0; i < body.transform.childCount; i++)
		{
			UILabel label = body.transform.GetChild(i).GetComponent<UILabel>();
			if (label != null)
			{
				label.UpdateAnchors();
				label.ProcessText();
				bodyHeight += (float)label.height;
				continue;
			}
			UISprite sprite = body.transform.GetChild(i).GetComponent<UISprite>();
			if (sprite != null)
			{
				bodyHeight += (float)sprite.height;
				continue;
			}
			UITexture texture = body.transform.GetChild(i).GetComponent<UITexture>();
			if (texture != null)
			{
				bodyHeight += (float)texture.height;
			}
		}
		if (!hasDetail)
		{
			bodyHeight = 0f;
			body.height = 0;
		}
		else
		{
			body.width = widget.width;
			body.height = Mathf.CeilToInt(bodyHeight);
		}
		tail.width = widget.width;
		tailHeight = 13f;
		tail.height = Mathf.CeilToInt(tailHeight);
		// With the tail inactive, the click area's bottom is anchored to its target's top edge.
		if (!tail.gameObject.activeInHierarchy)
		{
			tailHeight = 0f;
			UIWidget clickArea = moreClickArea.GetComponent<UIWidget>();
			if (clickArea != null)
			{
				clickArea.bottomAnchor.Set(1f, 0f);
			}
		}
		if (isExpanded)
		{
			widget.height = Mathf.CeilToInt(headHeight + bodyHeight + tailHeight);
		}
		else
		{
			widget.height = Mathf.CeilToInt(headHeight + tailHeight);
		}
	}

	/// <summary>
	/// Stacks the elements downward from y=0 with 10-unit gaps. For example, a header bar of 60
	/// puts the banner at -40 and, with a 200 banner, the title at -252. Text is shifted left by
	/// half the head width minus 40, so it starts 20 units in from the edge.
	/// </summary>
	public void ContentPosition()
	{
		float spacing = 10f;
		float y = 0f;
		head.width = widget.width;
		head.transform.localPosition = Vector3.zero;
		headerBar.transform.localPosition = Vector3.zero;
		y -= headerBar.height / 2f + spacing;
		if (banner.gameObject.activeInHierarchy || loading.gameObject.activeInHierarchy)
		{
			banner.transform.localPosition = new Vector3(0f, y, 0f);
			y -= (float)banner.height + spacing;
		}
		float leftOffset = ((float)head.width - 40f) / 2f;
		title.transform.localPosition = new Vector3(0f - leftOffset, y - 2f, 0f);
		y -= (float)title.height + 2f + spacing - (float)title.spacingY;
		body.width = widget.width;
		body.transform.localPosition = new Vector3(0f, y, 0f);
		// Body children are placed in the body's own space starting from 0. The child named "Link"
		// is skipped here so the link can be placed after all the other children.
		y = 0f;
		for (int i = 0; i < body.transform.childCount; i++)
		{
			UILabel label = body.transform.GetChild(i).GetComponent<UILabel>();
			if (label != null)
			{
				if (label.name == "Link")
				{
					continue;
				}
				label.transform.localPosition = new Vector3(0f - leftOffset, y, 0f);
				y -= (float)label.height + spacing - (float)label.spacingY;
				continue;
			}
			UISprite sprite = body.transform.GetChild(i).GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.transform.localPosition = new Vector3(0f, y, 0f);
				y -= (float)sprite.height + spacing;
				continue;
			}
			UITexture texture = body.transform.GetChild(i).GetComponent<UITexture>();
			if (texture != null)
			{
				texture.transform.localPosition = new Vector3(0f, y, 0f);
				y -= (float)texture.height + spacing;
			}
		}
		if (link != null && link.gameObject.activeInHierarchy)
		{
			link.transform.localPosition = new Vector3(0f - leftOffset, y, 0f);
			y -= (float)link.height + spacing - (float)link.spacingY;
		}
		tail.width = widget.width;
		// When expanded or locked, the tail goes below the last element; when collapsed, it sits 5
		// units above the top of the body.
		if (isExpanded || !couldExpand)
		{
			tail.transform.localPosition = new Vector3(0f, body.transform.localPosition.y + y, 0f);
		}
		else
		{
			tail.transform.localPosition = new Vector3(0f, body.transform.localPosition.y + 5f, 0f);
		}
		// Refreshes the tail's Left and Right edge sprites and refits the click-area collider to
		// the new layout.
		ExtendTransform.PathComponent<UISprite>(tail.transform, new string[1]
		{
			"Left"
		}).UpdateAnchors();
		ExtendTransform.PathComponent<UISprite>(tail.transform, new string[1]
		{
			"Right"
		}).UpdateAnchors();
		moreClickArea.GetComponent<UIWidget>().ResizeCollider();
	}

	/// <summary>
	/// Collapses at once without a fade. Any fade timer still running on the group is stopped and
	/// destroyed so it cannot turn the body back on.
	/// </summary>
	public void CollapseContent()
	{
		if (!couldExpand)
		{
			return;
		}
		isExpanded = false;
		_isExpanding = false;
		EasyTimer timer = group.GetComponent<EasyTimer>();
		if (timer != null)
		{
			timer.StopAllCoroutines();
			Object.Destroy(timer);
		}
		group.alpha = 0f;
		body.gameObject.SetActive(false);
		ContentPosition();
		AnnouncementDialog dialog = AnnouncementDialog.GetInstance();
		dialog.scrollViewSetterPanel.GetComponent<UIScrollView>().RestrictWithinBounds(true);
		UIDragScrollView dragScrollView = GetComponentInParent<UIDragScrollView>();
		if (dragScrollView != null)
		{
			dragScrollView.enabled = false;
			dragScrollView.enabled = true;
		}
	}

	/// <summary>
	/// Expands at once, with no fade, sound or list reposition; RefreshContent uses it for items
	/// with a link.
	/// </summary>
	public void ExpandContent()
	{
		isExpanded = true;
		body.gameObject.SetActive(true);
		group.alpha = 1f;
		CalcSize();
		ContentPosition();
	}
}
