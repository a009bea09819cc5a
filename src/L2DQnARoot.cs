/*
 * Runs a Live2D question-and-answer page built from NGUI widgets. OnEnable fills in missing
 * references from the page and the UI root, then anchors the question list, scroll bar, answer
 * image and magnifier for the detected screen resolution. PageIn resets state and slides the page
 * in, and positioning sizes the question buttons and chains each main question to the one before
 * it. Answers go to the shared top text board, with images looked up by URL or downloaded one at a
 * time. The catalog coroutines swap between the catalog group (cGroup) and a question group
 * (qGroup), guarded by isChangingMainQ, while toggleZoomImage animates the answer image between
 * its frame and an enlarged view over an overlay.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class L2DQnARoot : MonoBehaviour {
	#region Variables
	public Live2DManager live2DManager;
	public UIRoot uiRoot;
	public UIWidget qaWidget;
	public Transform page;
	public Transform layer0;
	public Transform layer1;
	public Transform layer2;
	public Transform layer3;
	public Transform backBtn;
	public Transform cataBtn;
	public Transform qGroup;
	public Transform cGroup;
	public UILabel title;
	public UIScrollView scrollView;
	public UIScrollBar scrollBar;
	public UIWidget textBoard;
	public UIWidget fbShare;
	public UIPanel ansArea;
	public UIScrollView ansView;
	public UITexture ansImage;
	public UILabel ansText;
	public UISprite imgBorder;
	public UIWidget magGroup;
	public UISprite imgMagnifier;
	public UISprite imgMagOutline;
	public L2DQnACatalog catalog;

	/// <summary>
	/// Set by PageIn; positioning refreshes the panel and scroll bar anchors only when it equals
	/// "CardView".
	/// </summary>
	public string pageKey = string.Empty;
	public bool firstIn = true;
	/// <summary>
	/// Widgets that AlphaOne makes fully opaque.
	/// </summary>
	[HideInInspector] public List<UIWidget> loadingFades = new List<UIWidget>();
	/// <summary>
	/// Recreated empty on every OnEnable; this class only reads it, by URL or key.
	/// </summary>
	public Dictionary<string, Texture2D> dictImages;
	/// <summary>
	/// Gate that lets only one downloadImage run fetch at a time; PageIn and OnDisable clear it.
	/// </summary>
	public bool downloading;
	
	/// <summary>
	/// True while a positioning(float) run is in flight, so repeated questionRePosition calls start
	/// only one; that coroutine clears it on its last step.
	/// </summary>
	private bool _RePosition = false;
	/// <summary>
	/// The framed size and world position of the answer image, recorded by resetAnchor and on
	/// zoom-in, which zoom-out animates back to.
	/// </summary>
	private int _imageWidth;
	private int _imageHeight;
	private Vector3 _imagePos = Vector3.zero;
	private object _Locker = new object();
	/// <summary>
	/// True while the image is shown enlarged; toggleZoomImage flips it as soon as an animation
	/// starts.
	/// </summary>
	private bool _ZoomImage;
	/// <summary>
	/// Blocks further toggles until imageZoom has finished.
	/// </summary>
	private bool _Zooming;
	/// <summary>
	/// True when the texture fits inside the framed image size; the enlarged view then keeps that
	/// framed size instead of the texture's pixel size.
	/// </summary>
	private bool _SmallImage;

	public bool isAllClose;
	public int targetQIdx;
	public int openedQIdx;
	public float panelTopY;
	public float panelTarY;
	public bool callingAPI;
	public L2DQnAQ CurrentQ;
	public L2DQnAQ CurrentM;
	/// <summary>
	/// Distance to the left of its resting spot that PageIn starts the page slide from.
	/// </summary>
	public float tweenInWidth = 50f;
	#endregion Variables

	#region Logic
	/// <summary>
	/// Only references left empty are looked up, so values assigned in the Inspector win.
	/// Everything past the page check assumes the named children exist; a missing one throws on its
	/// first use.
	/// </summary>
	private void OnEnable () {
		dictImages = new Dictionary<string, Texture2D>();
		if (live2DManager == null) {
			live2DManager = base.transform.GetComponentInParent<Live2DManager>();
		}
		
		if (uiRoot == null) {
			uiRoot = base.transform.GetComponentInParent<UIRoot>();
		}

		if (page == null) {
			page = base.transform.PathChild("MiddleDialogueContainer", "DialogueContainer");
		}
		
		if (qaWidget == null) {
			qaWidget = GetComponent<UIWidget>();
		}

		if (page != null) {
			if (layer0 == null) {
				layer0 = page.FindChild("Layer 0");
			}
			
			if (layer1 == null) {
				layer1 = page.FindChild("Layer 1");
			}
			
			if (layer2 == null) {
				layer2 = page.FindChild("Layer 2");
			}
			
			if (layer3 == null) {
				layer3 = page.PathChild("Layer 3");
			}
			
			if (backBtn == null) {
				backBtn = layer2.PathChild("BackButton");
			}
			
			if (cataBtn == null) {
				cataBtn = layer2.PathChild("Catalog");
			}

			if (cataBtn != null) {
				var uiLabel = cataBtn.PathComponent<UILabel>("BackText");
				
				if (uiLabel != null) {
					// A result still starting with LABEL is treated as a missing translation and
					// replaced by a fixed label, the Chinese one for language codes starting with
					// "zh" or "gb", otherwise "Main".
					var txt = LM.Text("LABEL_QACATALOGBUTTON", TranslationTable.MCSV);

					if (txt.StartsWith("LABEL")) {
						var lang = YPData.userData.languageInUse.ToLower();

						txt = lang.StartsWith("zh") || lang.StartsWith("gb") ? "主目錄" : "Main";
					}

					uiLabel.text = txt;
				}
			}
			
			// These lookups need the UI root to hold Front/CommonPage/TopTextBoard and layer3 to
			// hold a Fade Grouping with Answer Image, Border and Black.
			var commonTrans = uiRoot.transform.PathChild("Front", "CommonPage");
			textBoard = uiRoot.transform.PathComponent<UIWidget>("Front", "CommonPage", "TopTextBoard");
			ansImage = layer3.PathComponent<UITexture>("Fade Grouping", "Answer Image");
			ansArea = textBoard.transform.PathComponent<UIPanel>("Text Area");
			ansView = ansArea.GetComponent<UIScrollView>();
			ansText = textBoard.transform.PathComponent<UILabel>("Text Area", "TextContents");
			scrollView = layer1.PathComponent<UIScrollView>("Scroll View");
			scrollBar = scrollView.verticalScrollBar as UIScrollBar;
			imgBorder = layer3.PathComponent<UISprite>("Fade Grouping", "Border");
			catalog = scrollView.transform.PathComponent<L2DQnACatalog>("Catalog");

			// The page starts with the back button and catalog button hidden and the image overlay
			// layer inactive.
			ExtendTransform.SetActive(backBtn, false);
			CatalogButton(false, 0);
			ExtendTransform.SetActive(layer3, false);
			
			var black = layer3.PathComponent<UITexture>("Fade Grouping", "Black");
			
			{
				// A solid white 32x32 texture gives the Black overlay something to draw; the
				// overlay is stretched to the Live2D container's size, and imageZoom drives its
				// alpha.
				var mainTexture = new Texture2D(32, 32);
				var colors = new Color[32*32];

				for (var i = 0; i < colors.Length; i++) {
					colors[i] = Color.white;
				}
				
				mainTexture.SetPixels(colors);
				mainTexture.Apply();

				black.mainTexture = mainTexture;
				black.transform.localPosition = Vector3.zero;
				black.transform.localScale = Vector3.one;
				black.width = live2DManager.container.width;
				black.height = live2DManager.container.height;

				// The collider covers the whole overlay but stays off; toggleZoomImage turns it on
				// while the image is enlarged, and imageZoom turns it off after zooming out.
				var collider = black.GetComponent<BoxCollider>();

				if (collider == null) {
					collider = black.gameObject.AddComponent<BoxCollider>();
				}
				collider.size = new Vector3(black.width, black.height, 1);
				collider.enabled = false;
			}
			
			// ------------------------- Spec Logic ----------------------
			var res = StupidPositioning.StupidGetResolution();
			// The page widget spans CommonPage horizontally and sits between BottomAnchor and the
			// text board's Frame. Every resolution other than W3H4 gets the W9H16 offsets through
			// the default case.
			var qaWiget = page.GetComponent<UIWidget>();
			var pageAnchor = uiRoot.transform.PathChild("Front", "CommonPage", "BottomAnchor");
			var textBoardAncho = textBoard.transform.FindChild("Frame");

			textBoard.UpdateAnchors();
			qaWiget.leftAnchor.target = commonTrans;
			qaWiget.rightAnchor.target = commonTrans;
			qaWiget.bottomAnchor.target = pageAnchor;
			qaWiget.topAnchor.target = textBoardAncho;
			
			switch (res) {
				case Resolution.W9H16:
				default:
					qaWiget.leftAnchor.Set(0.0f, 15.0f);
					qaWiget.rightAnchor.Set(0.5f, 20.0f);
					qaWiget.bottomAnchor.Set(0.0f, 140.0f);
					qaWiget.topAnchor.Set(0.0f, -8.0f);
					break;
				case Resolution.W3H4:
					qaWiget.leftAnchor.Set(0.0f, 15.0f);
					qaWiget.rightAnchor.Set(0.5f, 20.0f);
					qaWiget.bottomAnchor.Set(0.0f, 121.0f);
					qaWiget.topAnchor.Set(0.0f, 11.0f);
					break;
			}

			// OnUpdate keeps the page following layout changes; PageIn later switches it to
			// OnEnable.
			qaWiget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			qaWiget.UpdateAnchors();

			var svp = layer1.PathComponent<UIPanel>("Scroll View");
			
			// The scroll panel is inset inside layer0's Frame by 5 on the left, 3 on the right, 74
			// at the bottom and 44 at the top.
			svp.SetAnchor(layer0.FindChild("Frame"));
			svp.leftAnchor.Set(0.0f, 5.0f);
			svp.rightAnchor.Set(1.0f, -3.0f);
			svp.bottomAnchor.Set(0.0f, 74.0f);
			svp.topAnchor.Set(1.0f, -44.0f);
			svp.updateAnchors = UIRect.AnchorUpdate.OnEnable;
			svp.UpdateAnchors();
			scrollView.RestrictWithinBounds(false);

			var svscroll = layer1.PathComponent<UIWidget>("Scroll Bar");
			
			svscroll.SetAnchor(layer0.FindChild("Frame"));
			svscroll.leftAnchor.Set(1.0f, -14.0f);
			svscroll.rightAnchor.Set(1.0f, -8.0f);
			svscroll.topAnchor.Set(1.0f, -16.0f);
			svscroll.bottomAnchor.Set(0.0f, 80.0f);
			svscroll.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			svscroll.UpdateAnchors();

			// The back button spans the frame's width and runs from 10 to 80 units above the
			// frame's bottom edge.
			var backButton = backBtn.GetComponent<UIWidget>();
			
			backButton.SetAnchor(layer0.FindChild("Frame"));
			backButton.leftAnchor.Set(0.0f, 0.0f);
			backButton.rightAnchor.Set(1.0f, 0.0f);
			backButton.topAnchor.Set(0.0f, 80.0f); ;
			backButton.bottomAnchor.Set(0.0f, 10.0f);
			backButton.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			backButton.UpdateAnchors();

			// The border is a 150x150 box at the right edge of the text board frame (from -165 to
			// -15 horizontally). Resolutions not listed in the next switch keep the border's
			// existing vertical anchors.
			imgBorder.SetAnchor(textBoardAncho);
			imgBorder.leftAnchor.Set(1.0f, -165.0f);
			imgBorder.rightAnchor.Set(1.0f, -15.0f);
			
			switch (res) {
				case Resolution.W9H16:
					imgBorder.bottomAnchor.Set(1.0f, -205.0f);
					imgBorder.topAnchor.Set(1.0f, -55.0f);
					break;
				case Resolution.W10H16:
				case Resolution.W3H4:
				case Resolution.W2H3:
					imgBorder.bottomAnchor.Set(1.0f, -180.0f);
					imgBorder.topAnchor.Set(1.0f, -30.0f);
					break;
			}

			imgBorder.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			imgBorder.UpdateAnchors();

			// Offsets -44..6 and -34..16 make a 50x50 magnifier that overhangs the border's
			// top-right corner by 6 and 16 units.
			var magifier = magGroup;
			
			magifier.SetAnchor(imgBorder.transform);
			magifier.leftAnchor.Set(1.0f, -44.0f);
			magifier.rightAnchor.Set(1.0f, 6.0f);
			magifier.bottomAnchor.Set(1.0f, -34.0f);
			magifier.topAnchor.Set(1.0f, 16.0f);
			magifier.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			magifier.UpdateAnchors();
			
			if (textBoard != null) {
				fbShare = textBoard.transform.PathComponent<UIWidget>("FB Share");
			}
		}
	}

	/// <summary>
	/// Tells every question and title below this page, inactive ones included, to leave. It then
	/// shows the text board again and clears the answer image, which also restores the wider answer
	/// text insets. Resetting downloading means a later download does not wait on an abandoned one.
	/// </summary>
	private void OnDisable () {
		var qaList = this.transform.GetComponentsInChildren<L2DQnAQ>(true);

		foreach (var qa in qaList) {
			qa.LeaveQA();
		}
		
		var qaTitleList = this.transform.GetComponentsInChildren<L2DQnATitle>(true);

		foreach (var qa in qaTitleList) {
			qa.LeaveQA();
		}
		
		if (textBoard != null) {
			textBoard.gameObject.SetActive(true);
		}
		
		SetAnswerImage((Texture2D)null);
		ShowFBShare(false);
		downloading = false;
	}
	
	/// <summary>
	/// lastPos is the scroll bar value to restore afterwards; float.NaN keeps the current value.
	/// Calls made while a run is in flight are dropped, not queued.
	/// </summary>
	public void questionRePosition (float lastPos) {
		if (!_RePosition) {
			_RePosition = true;
			
			StartCoroutine(positioning(lastPos));
		}
	}

	/// <summary>
	/// Switches the page to one-off anchoring and stops this component's coroutines, which abandons
	/// downloads, zooms and catalog transitions. It then clears the flags those left set and resets
	/// the overlay to transparent, before fading and sliding the page in over 0.2 s.
	/// </summary>
	public void PageIn (string key) {
		pageKey = key;
		
		var qaWiget = page.GetComponent<UIWidget>();
		qaWiget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		qaWiget.UpdateAnchors();
		
		var svp = scrollView.GetComponent<UIPanel>();
		svp.UpdateAnchors();
		
		// Stopping coroutines can leave downloading set mid-fetch, hence the reset right after.
		StopAllCoroutines();
		downloading = false;
		
		CurrentQ = null;

		isChangingMainQ = false;
		catalog.PageIn(key);
		
		_Zooming = false;
		_ZoomImage = false;

		var black = layer3.PathComponent<UITexture>("Fade Grouping", "Black");
		
		if ((bool)black) {
			black.alpha = 0.0f;
		}
		
		// A bottom inset of 20 suits the catalog layout; _CoQAChangeMainQ raises it to 74 when a
		// question group is shown.
		scrollView.panel.bottomAnchor.Set(0, 20);
		scrollView.panel.UpdateAnchors();

		ExtendTransform.SetActive(cGroup, false);
		ExtendTransform.SetActive(qGroup, true);
		qGroup.GetComponent<UIWidget>().alpha = 1.0f;

		CatalogButton(false, 0f);

		// The slide runs from tweenInWidth units left of the current position back to it, e.g.
		// from x-50 to x with the default.
		var posTo = page.transform.localPosition;
		var posFrom = posTo + new Vector3(-tweenInWidth, 0f, 0f);

		EasyTimer.External(gameObject).SetDuration(0.2f).SetOnProcess((caller) => {
			var percentage = caller.percentage;

			qaWidget.alpha = Mathf.Lerp(0.0f, 1f, percentage);
			page.localPosition = Vector3.Lerp(posFrom, posTo, percentage);
		}).Call();
	}

	/// <summary>
	/// Sizes every question button, passes only the main ones to positioning(list) for indexing and
	/// chaining, then restores the scroll bar.
	/// </summary>
	public IEnumerator positioning (float lastPos) {
		if (pageKey == "CardView") {
			scrollView.panel.UpdateAnchors();
			scrollBar.GetComponent<UIWidget>().UpdateAnchors();

			scrollBar.foregroundWidget.UpdateAnchors();
			scrollBar.backgroundWidget.UpdateAnchors();
		}

		// Waiting for the end of the frame lets the panel and labels finish their layout before
		// heights are read.
		yield return new WaitForEndOfFrame();
		
		var viewPanel = scrollView.panel;
		var clipRegion = viewPanel.finalClipRegion;
		var list = new List<L2DQnAButton>();
		
		// Set Size
		var buttons = viewPanel.GetComponentsInChildren<L2DQnAButton>(true);
		// Each button becomes its wrapped label height plus this border, e.g. a 60-unit label
		// gives an 85-unit button.
		var boarder = 25;
		var minHeight = clipRegion.w / 5.5f;
		var needHeight = 0f;

		for (var i = 0; i < buttons.Length; i++) {
			var btn = buttons[i];

			btn.uiLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
			btn.uiLabel.ProcessText();
			
			if (btn.isMain || btn.isMainSelect) {
				list.Add(btn);
			}
			
			btn.widget.height = Mathf.RoundToInt(btn.uiLabel.height + boarder);
			needHeight += btn.widget.height;
		}
		
		list.Clear();
		// The final list holds only buttons with isMain set, in hierarchy order.
		list.AddRange(buttons.Where((btn, a) => { return btn.isMain; }));
		
		// Set Pos
		
		if (gameObject.activeInHierarchy) {
			// The nested coroutine is only started while this object is active in the hierarchy.
			yield return StartCoroutine(positioning(list));
		}
		
		// NaN means the caller wants the scroll position left alone.
		if (!float.IsNaN(lastPos)) {
			scrollBar.value = lastPos;
		}
		
		yield return 0;
		
		_RePosition = false;
	}

	/// <summary>
	/// Centres each label vertically on its button by anchoring its top and bottom to the button's
	/// middle, plus and minus half the label height.
	/// </summary>
	public IEnumerator positioning (List<L2DQnAButton> list) {
		var border = 25f;
		var py = 0f;
		
		for (var i = 0; i < list.Count; i++) {
			var btn = list[i];
			var inHeight = btn.uiLabel.height;

			btn.uiLabel.SetAnchor(btn.transform);
			btn.uiLabel.bottomAnchor.Set(0.5f, -inHeight / 2f);
			btn.uiLabel.topAnchor.Set(0.5f, inHeight / 2f);
			btn.uiLabel.UpdateAnchors();
			btn.uiLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
			btn.uiLabel.ProcessText();

			var ctrl = btn.GetComponent<L2DQnAQ>();
				
			// Each question learns its place in the list and the question it follows; e.g. the
			// third entry gets qIndex 2 and follows the second entry's L2DQnAQ, and the first
			// follows nothing.
			if (ctrl != null) {
				ctrl.qIndex = i;
				ctrl.follow = i == 0 ? null : list[i - 1].GetComponent<L2DQnAQ>();
				ctrl.SetBorder(Mathf.CeilToInt(border));
			}
		}
		
		yield return 0;
	}

	/// <summary>
	/// Disabling turns the UIButton off, halves its alpha and tints every child sprite and label,
	/// inactive ones too, mid-grey; enabling restores white.
	/// </summary>
	public void BackButton (bool enable) {
		var color = Color.white;

		if (enable) {
			backBtn.GetComponent<UIButton>().enabled = true;
			backBtn.GetComponent<UIWidget>().alpha = 1.0f;
		} else {
			backBtn.GetComponent<UIButton>().enabled = false;
			backBtn.GetComponent<UIWidget>().alpha = 0.5f;
			
			color = new Color32(128, 128, 128, 255);
		}
		
		var sps = backBtn.GetComponentsInChildren<UISprite>(true);
		
		foreach (var sp in sps) {
			sp.color = color;
		}
		
		var lbls = backBtn.GetComponentsInChildren<UILabel>(true);
		
		foreach (var lbl in lbls) {
			lbl.color = color;
		}
	}

	/// <summary>
	/// Shows or hides the catalog button and resets its alpha to 1.
	/// </summary>
	public void CatalogButton (bool show, float delay = 0f) {
		cataBtn.gameObject.SetActive(show);
		cataBtn.GetComponent<UIWidget>().alpha = 1f;
	}

	/// <summary>
	/// The bool cast skips entries whose Unity object has been destroyed.
	/// </summary>
	public void AlphaOne () {
		if (loadingFades != null && loadingFades.Count > 0) {
			foreach (var fade in loadingFades) {
				if ((bool)fade) {
					fade.alpha = 1f;
				}
			}
		}
	}
	
	/// <summary>
	/// Null or empty URLs are ignored; a known URL is shown at once, anything else is fetched by
	/// downloadImage.
	/// </summary>
	public void answerImage (string url) {
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		
		if (dictImages.ContainsKey(url)) {
			SetAnswerImage(dictImages[url]);
		} else {
			StartCoroutine(downloadImage(url));
		}
	}
	#endregion Logic

	#region Revised Coroutine and Methods
	/// <summary>
	/// Requests are served one after another: each waits, polling every 0.1 s, until no other fetch
	/// holds the downloading gate.
	/// </summary>
	IEnumerator downloadImage (string url) {
		while (downloading) {
			yield return new WaitForSeconds(0.1f);
		}
		
		downloading = true;

		if (layer3 != null) {
			Texture2D tex = null;
			var www = new WWW(url);
			
			yield return www;
			
			// On an error tex stays null, so SetAnswerImage clears the image instead of showing a
			// partial one.
			if (www.isDone && string.IsNullOrEmpty(www.error)) {
				lock (_Locker) {
					tex = www.texture;
				}
			}
			
			SetAnswerImage(tex);
			
			// layer3 is activated once the fetch ends, whether or not a texture arrived.
			ExtendTransform.SetActive(layer3, true);
		}
		
		downloading = false;
	}
	#endregion Revised Coroutine and Methods

	#region UI Object control
	/// <summary>
	/// Lays out the share button, 80 units wide at the right edge of the text board frame and 48 to
	/// 90 units above its bottom.
	/// </summary>
	public void ShowFBShare (bool show) {
		show = false;
		
		if (fbShare != null) {
			fbShare.GetComponentInChildren<UILabel>(true).text = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
			fbShare.SetAnchor(textBoard.transform.PathChild("Frame"));
			fbShare.leftAnchor.Set(1.0f, -95.0f);
			fbShare.rightAnchor.Set(1.0f, -15.0f);
			fbShare.bottomAnchor.Set(0.0f, 48.0f);
			fbShare.topAnchor.Set(0.0f, 90.0f);
			fbShare.updateAnchors = UIRect.AnchorUpdate.OnEnable;
			fbShare.UpdateAnchors();
			fbShare.gameObject.SetActive(show);
			
			// The answer area's bottom inset leaves 88 units for a visible share button and 51
			// otherwise.
			if (show) {
				ansArea.bottomAnchor.Set(0.0f, 88.0f);
				ansArea.UpdateAnchors();
				
				ansText.UpdateAnchors();
			} else {
				ansArea.bottomAnchor.Set(0.0f, 51.0f);
				ansArea.UpdateAnchors();
				
				ansText.UpdateAnchors();
			}
		}
	}
	
	/// <summary>
	/// Trailing newlines are trimmed before the text is shown and stored.
	/// </summary>
	public void SetAnswerText (string text, bool show = true) {
		text = text.TrimEnd('\n');

		if (text.Contains("[") && text.Contains("]")) {
			var stages = YPData.notifications.urgentStages;

			// [Urgent01] and [Urgent02] become the start times of the first two urgent stages,
			// shifted by LocalTimezone hours (times 3600 seconds) and printed in 12-hour form such
			// as "07:30 PM". With fewer than two stages the tokens stay as written.
			if (stages != null && stages.Length >= 2) {
				text = text.Replace("[Urgent01]", GameMaths.SecondsToDateTime((stages[0].startTimestamp + (ServerTime.LocalTimezone * 60 * 60))).ToString("hh:mm tt"));
				text = text.Replace("[Urgent02]", GameMaths.SecondsToDateTime((stages[1].startTimestamp + (ServerTime.LocalTimezone * 60 * 60))).ToString("hh:mm tt"));
			}
		}

		if (textBoard != null) {
			// The board is updated only when show is true, but the current question keeps the text
			// either way.
			if (show) {
				var topText = textBoard.GetComponent<L2DTopText>();

				if (topText != null) {
					topText.SetText(text);
				}
			}
			
		}

		if (CurrentQ != null) {
			CurrentQ.ansText = text;
		}
	}
	
	public void SetAnswerImage (string key) {
		if (dictImages.ContainsKey(key)) {
			SetAnswerImage(dictImages[key]);
		} else {
			SetAnswerImage((Texture2D)null);
		}
	}
	
	/// <summary>
	/// With a texture, the answer text area narrows to leave 170 units on the right for the
	/// 150-wide border; without one, it takes insets of 43 and 33. The current question records the
	/// texture even when the widgets are missing.
	/// </summary>
	public void SetAnswerImage (Texture2D tex) {
		if (ansImage && ansText) {
			if (tex != null) {
				ansImage.mainTexture = tex;
				resetAnchor();
				imgBorder.gameObject.SetActive(true);
				imgBorder.ResizeCollider();
				
				ansArea.leftAnchor.Set(0.0f, 16.0f);
				ansArea.rightAnchor.Set(1.0f, -170.0f);
				ansArea.UpdateAnchors();
				ansText.UpdateAnchors();
				
				magGroup.gameObject.SetActive(true);
				magGroup.ResizeCollider();
				
				// E.g. a 100x80 texture in a 135x135 frame counts as small, so the enlarged view
				// keeps the framed size.
				_SmallImage = tex.width <= ansImage.width && tex.height <= ansImage.height;
			} else {
				ansImage.mainTexture = (Texture2D)null;
				ansImage.SetAnchor(transform.parent);
				imgBorder.gameObject.SetActive(false);
				
				ansArea.leftAnchor.Set(0.0f, 43.0f);
				ansArea.rightAnchor.Set(1.0f, -33.0f);
				ansArea.UpdateAnchors();
				ansText.UpdateAnchors();
				
				magGroup.gameObject.SetActive(false);
				
				_SmallImage = false;
			}
		}
		
		if (CurrentQ != null) {
			CurrentQ.ansImage = tex;
		}
	}

	/// <summary>
	/// Fits the texture inside the border, preserving its aspect, and records the result for
	/// zoom-out. It needs a non-null Texture2D as the image's mainTexture.
	/// </summary>
	private void resetAnchor () {
		var ansTex = (Texture2D)ansImage.mainTexture;

		ansImage.SetAnchor(imgBorder.transform);
		
		// Landscape or square textures fill the border's inner width (150 - 8 - 7 = 135), and the
		// height follows the aspect ratio: a 400x200 texture gives ratio 2 and a height of 68 from
		// 67.5.
		if (ansTex.width >= ansTex.height) {
			ansImage.leftAnchor.Set(0.0f, 8.0f);
			ansImage.rightAnchor.Set(1.0f, -7.0f);
			ansImage.bottomAnchor.Set(0.5f, 0.0f);
			ansImage.topAnchor.Set(0.5f, 0.0f);
			ansImage.UpdateAnchors();
			
			ansImage.fixedAspect = false;
			ansImage.aspectRatio = (float)ansTex.width / ansTex.height;
			ansImage.height = Mathf.RoundToInt(ansImage.width / ansImage.aspectRatio);
						
		} else {
			// Portrait textures fill the inner height (150 - 9 - 6 = 135), and the width follows
			// the ratio: 200x400 gives 0.5 and a width of 68.
			ansImage.leftAnchor.Set(0.5f, 0.0f);
			ansImage.rightAnchor.Set(0.5f, 0.0f);
			ansImage.bottomAnchor.Set(0.0f, 9.0f);
			ansImage.topAnchor.Set(1.0f, -6.0f);
			ansImage.UpdateAnchors();
			
			ansImage.fixedAspect = false;
			ansImage.aspectRatio = (float)ansTex.width / ansTex.height;
			ansImage.width = Mathf.RoundToInt(ansImage.height * ansImage.aspectRatio);
		}
		
		// Anchors are then followed every update, so the image tracks the border until a zoom
		// switches this off.
		ansImage.ResetAnchors();
		ansImage.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		ansImage.UpdateAnchors();
		
		_imagePos = ansImage.transform.position;
		_imageWidth = ansImage.width;
		_imageHeight = ansImage.height;
	}
	
	/// <summary>
	/// Ignored while an animation runs or when no image is shown.
	/// </summary>
	public void toggleZoomImage () {
		if (!_Zooming && ansImage.mainTexture != null) {
			_Zooming = true;

			// One-off anchoring stops the layout from overriding the size and position the tween
			// sets.
			ansImage.updateAnchors = UIRect.AnchorUpdate.OnEnable;
			
			if (_ZoomImage) {
				AudioManager.GetInstance().PlaySfx(SFXUI.Cancel);
				StartCoroutine(imageZoom(false));
				imgMagnifier.spriteName = "zoom_in";
				imgMagOutline.spriteName = "zoom_in";
			} else {
				// On zoom-in, the overlay collider is enabled and the framed position recorded, so
				// zoom-out can return there.
				var black = layer3.PathComponent<UITexture>("Fade Grouping", "Black");

				black.ResizeCollider();

				var collider = black.GetComponent<BoxCollider>();

				collider.enabled = true;

				_imagePos = ansImage.transform.position;
				AudioManager.GetInstance().PlaySfx(SFXUI.Click);
				StartCoroutine(imageZoom(true));
			}

			// The flag flips as soon as the animation starts; _Zooming keeps further toggles out
			// until it ends.
			_ZoomImage = !_ZoomImage;
		}
	}
	
	/// <summary>
	/// Tweens the overlay alpha between 0 and 0.785 and the image between its framed size and
	/// position and an enlarged one centred on the overlay, then snaps to the final values.
	/// </summary>
	private IEnumerator imageZoom (bool zoomIN) {
		var black = layer3.PathComponent<UITexture>("Fade Grouping", "Black");
		var alpha = black.alpha;
		var toAlpha = zoomIN ? 0.785f : 0f;
		var tw = ansImage.mainTexture.width;
		var th = ansImage.mainTexture.height;
		var sw = uiRoot.manualWidth;
		var sh = uiRoot.manualHeight;
		var widthFrom = 0f;
		var widthTo = 0f;
		var heightFrom = 0f;
		var heightTo = 0f;
		
		// A texture that fits the screen in pixels is enlarged to its own pixel size, or kept at
		// framed size when _SmallImage is set.
		if (tw <= Screen.width && th < Screen.height) {
			if (_SmallImage) {
				widthTo = _imageWidth;
				heightTo = _imageHeight;
			} else {
				widthTo = ansImage.mainTexture.width;
				heightTo = ansImage.mainTexture.height;
			}
		} else {
			// Larger textures are fitted to the overlay: if the image is wider than or equal in
			// ratio to the overlay, it fills the width. E.g. 2000x1000 on a 720x1280 overlay gives
			// ratio 2 > 0.5625, so 720x360.
			var imgRatio = (float)tw / (float)th;
			var scrRatio = (float)black.width / black.height;

			switch (imgRatio.CompareTo(scrRatio)) {
				case 0:
				case 1:
					widthTo = black.width;
					heightTo = widthTo / imgRatio;
					break;
				case -1:
					heightTo = black.height;
					widthTo = heightTo * imgRatio;
					break;
			}
		}
		
		var posFrom = ansImage.transform.position;
		// Zooming out returns the image to the position recorded when it was enlarged.
		var posTo   = zoomIN ? black.transform.position : _imagePos;
		
		// Zoom-in freezes the anchors and starts from the current framed size. Zoom-out starts
		// from the computed enlarged size and ends at the stored framed size.
		if (zoomIN) {
			ansImage.updateAnchors = UIRect.AnchorUpdate.OnStart;
			imgBorder.updateAnchors = UIRect.AnchorUpdate.OnStart;
			
			_imageWidth = ansImage.width;
			_imageHeight = ansImage.height;
			
			widthFrom = _imageWidth;
			heightFrom = _imageHeight;
		} else {
			widthFrom = widthTo;
			heightFrom = heightTo;
			
			widthTo = _imageWidth;
			heightTo = _imageHeight;
		}
		
		var wait = true;

		// The image tween lasts 0.25 s, starting after 0.05 s on zoom-in; wait stays true until
		// the timer reports it is finished.
		EasyTimer.External(ansImage.gameObject).SetDuration(0.25f).SetDelay(zoomIN ? 0.05f : 0.0f).SetOnProcess((caller) => {
			var percentage = caller.percentage;
			
			black.alpha = Mathf.Lerp(alpha, toAlpha, percentage);
			ansImage.width = Mathf.RoundToInt(Mathf.Lerp(widthFrom, widthTo, percentage));
			ansImage.height = Mathf.RoundToInt(Mathf.Lerp(heightFrom, heightTo, percentage));
			ansImage.transform.position = Vector3.Lerp(posFrom, posTo, percentage);

			wait = !caller.isFinish;
		}).Call();
		
		// The border and magnifier fade the opposite way from the overlay, at once on zoom-in and
		// after 0.25 s on zoom-out.
		EasyTimer.External(imgBorder.gameObject).SetDuration(0.1f).SetDelay(zoomIN ? 0.0f : 0.25f).SetOnProcess((caller) => {
			var percentage = caller.percentage;
			
			imgBorder.alpha = Mathf.Lerp(toAlpha, alpha, percentage);
			magGroup.alpha = imgBorder.alpha;
		}).Call();
		
		// Polls each frame until the image tween's last tick.
		while (wait) {
			yield return new WaitForEndOfFrame();
		}

		// Snaps to the exact end values in case the last tick fell short of 100 percent.
		black.alpha = toAlpha;
		ansImage.width = Mathf.RoundToInt(widthTo);
		ansImage.height = Mathf.RoundToInt(heightTo);
		ansImage.transform.position = posTo;

		// After zooming out, the image is anchored to the border again and the overlay stops
		// catching input.
		if (!zoomIN) {
			resetAnchor();
			ansImage.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			imgBorder.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			
			var collider = black.GetComponent<BoxCollider>();

			collider.enabled = false;
		}
		
		_Zooming = false;
	}
	#endregion UI control

	#region UI Methods
	/// <summary>
	/// Finds the link under the last touch in the answer text. With a MenuController present, the
	/// Live2D camera is swapped for the menu camera and the link opens in its web view; otherwise
	/// it goes to GameManager.OpenUrl.
	/// </summary>
	public void OnClickTopCommonText () {
		var url = ansText.GetUrlAtPosition(UICamera.lastWorldPosition);
		
		if (!string.IsNullOrEmpty(url)) {
			AudioManager.GetInstance().PlaySfx(SFXUI.Click);

			if (MenuController.GetInstance() != null) {
				live2DManager.GetComponentInChildren<Camera>(true).gameObject.SetActive(false);
				MenuController.GetInstance().GetComponentInChildren<Camera>(true).gameObject.SetActive(true);
				MenuController.GetInstance().OpenWebView(url, url, null);
			} else {
				GameManager.OpenUrl(url);
			}
		}
	}

	public void OnClickBackButton () {
		if (backBtn.GetComponent<UIButton>().enabled) {
			AudioManager.GetInstance().PlaySfx(SFXUI.Click);
		}
	}

	#region Catalog Control
	/// <summary>
	/// Set for the whole of either catalog transition; click handlers ignore input while it is
	/// true, and PageIn clears it.
	/// </summary>
	public bool isChangingMainQ;

	public void OnClickCatalogButton () {
		if (!isChangingMainQ) {
			AudioManager.GetInstance().PlaySfx(SFXUI.Click);
			this.SaftyCoroutine(_CoChangeCatalog);
		}
	}

	/// <summary>
	/// Fades the question group out, then shows the catalog, restoring scrolling after 0.4 s and
	/// broadcasting RestoreAlpha 0.5 s later.
	/// </summary>
	IEnumerator _CoChangeCatalog () {
		isChangingMainQ = true;
		scrollView.enabled = false;
		
		// Broadcast here, the message reaches this object and its children; objects without the
		// method are skipped.
		BroadcastMessage("HideWidget", SendMessageOptions.DontRequireReceiver);
		live2DManager.QAClear();
		yield return null;
		
		EasyTimer.External(qGroup.gameObject).SetDelay(0.0f).SetDuration(0.2f).SetOnProcess((caller) => {
			var percentage = caller.percentage;
			var fade = qGroup.GetComponent<UIWidget>();
			
			fade.alpha = Mathf.Lerp(1f, 0f, percentage);

			if (caller.isFinish) {
				ExtendTransform.SetActive(qGroup, false);
			}
		}).Call();
		
		CatalogButton(false, 0.0f);
		// The welcome text is skipped when the Live2D manager reports an API error.
		if (live2DManager.qaAPIerror == false) live2DManager.topTextScript.RandomWelcomeText(L2DIntStage.QnA);
		
		yield return new WaitForSeconds(0.2f);
		yield return null;

		// The title reuses the catalog button's label text.
		title.text = cataBtn.PathComponent<UILabel>("BackText").text;

		var viewPanel = scrollView.GetComponent<UIPanel>();
		
		viewPanel.bottomAnchor.Set(0f, 20);
		viewPanel.UpdateAnchors();
		
		var clipRegion = viewPanel.baseClipRegion;
		// E.g. a clip height of 400, a clip y of -10 and a softness of 4 give 200 - 14 - 12.5 =
		// 173.5.
		var pany = (clipRegion.w / 2f) - (Mathf.Abs(clipRegion.y) + viewPanel.clipSoftness.y) - 12.5f;
		
		// Moving the panel by pany while setting clipOffset to -pany shifts the contents but keeps
		// the visible window in place.
		viewPanel.transform.localPosition = new Vector3(0, pany, 0);
		viewPanel.clipOffset = new Vector2(0, - pany);
		yield return null;
		
		cGroup.GetComponent<UIWidget>().alpha = 0f;
		ExtendTransform.SetActive(cGroup, true);
		// The catalog fades in over 0.2 s, after the 0.2 s delay that lets the question group
		// finish fading.
		EasyTimer.External(cGroup.gameObject).SetDelay(0.2f).SetDuration(0.2f).SetOnProcess((caller) => {
			var percentage = caller.percentage;
			var fade = cGroup.GetComponent<UIWidget>();
			
			fade.alpha = Mathf.Lerp(0, 1, percentage);
		}).Call();
		
		yield return new WaitForSeconds(0.4f);
		
		CurrentQ = null;
		scrollView.enabled = true;
		isChangingMainQ = false;
		yield return new WaitForSeconds(0.5f);
		
		BroadcastMessage("RestoreAlpha", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The clicked object's name must be "cata" followed by an index from 0 to 15; e.g. "cata3"
	/// selects the fourth main key. Other names, and clicks during a transition, are ignored.
	/// </summary>
	public void OnClickCatalogSelect () {
		if (!isChangingMainQ) {
			var name = UIEventTrigger.current.name;
			var idx  = 0;
			
			if (name.StartsWith("cata") && int.TryParse(name.Substring(4), out idx) && idx >= 0 && idx < 16) {
				AudioManager.GetInstance().PlaySfx(SFXUI.Click);
				var key = catalog.GetMainKeys()[idx];
				
				StartCoroutine(_CoQAChangeMainQ(idx, key));
			}
		}
	}

	/// <summary>
	/// Swaps from the catalog to one main question's list: it hides widgets and fades the text and
	/// catalog out, then has the manager load the key. The text then fades back in, the buttons are
	/// laid out, the panel scrolls to the top, and the children fade in one by one.
	/// </summary>
	IEnumerator _CoQAChangeMainQ (int idx, string key) {
		isChangingMainQ = true;
		scrollView.enabled = false;
		
		BroadcastMessage("HideWidget", SendMessageOptions.DontRequireReceiver);
		yield return StartCoroutine(live2DManager._coTopCommeTextFadeOut());

		// The catalog fade and its 0.2 s wait happen only when the catalog is showing.
		if (cGroup.gameObject.activeInHierarchy) {
			EasyTimer.External(cGroup.gameObject).SetDuration(0.2f).SetOnProcess((caller) => {
				var fade = caller.GetComponent<UIWidget>();
				fade.alpha = Mathf.Lerp(1f, 0f, caller.percentage);

				if (caller.isFinish) ExtendTransform.SetActive(cGroup, false);
			}).Call();
			yield return new WaitForSeconds(0.2f);
		}
		yield return StartCoroutine(live2DManager._CoQAChangeMainQ(key));
		yield return StartCoroutine(live2DManager._coTopCommeTextFadeIn());
		
		live2DManager.topTextScript.RandomWelcomeText(L2DIntStage.QnA);
		
		// Runs the layout directly with scroll value 0, which puts the scroll bar at its start.
		yield return StartCoroutine(positioning(0.0f));
		qGroup.localPosition = Vector3.zero;
		yield return null;
		
		var panel = scrollView.panel;
		
		panel.bottomAnchor.Set(0f, 74);
		panel.UpdateAnchors();
		yield return null;

		var region = panel.baseClipRegion;
		// E.g. a clip height of 400, a clip y of -10 and a softness of 4 give (400 - 28) / 2 =
		// 186.
		var pany = (region.w - (Mathf.Abs(panel.baseClipRegion.y) + panel.clipSoftness.y) * 2) / 2f;
		
		panel.clipOffset = new Vector2(0, - pany);
		panel.transform.localPosition = new Vector3(0, pany, 0);
		yield return null;
		
		var tt = catalog.GetCatalogText();
		
		// An index outside the catalog text array gives an empty title.
		title.text = idx >= 0 && idx < tt.Length ? tt[idx] : string.Empty;
		
		ExtendTransform.SetActive(qGroup, true);
		qGroup.GetComponent<UIWidget>().alpha = 1.0f;
		
		// Child i starts its 0.2 s fade after i * 0.1 s, so the rows appear top to bottom.
		for (var i = 0; i < qGroup.childCount; i++) {
			var child = qGroup.GetChild(i);
		
			EasyTimer.External(child.gameObject).SetDelay(i * 0.1f).SetDuration(0.2f).SetOnProcess((caller) => {
				var fade = caller.GetComponent<UIWidget>();
				
				if (fade != null) {
					fade.alpha = Mathf.Lerp(0.0f, 1f, caller.percentage);
				}
			}).Call();
		}

		var deBtn = Mathf.Max(qGroup.childCount * 0.1f - 0.2f, 0f);
		CatalogButton(true, deBtn);
		
		// E.g. with 5 children this waits 0.7 s, past the last fade, which ends at 0.6 s.
		yield return new WaitForSeconds(qGroup.childCount * 0.1f + 0.2f);
		
		scrollView.enabled = true;
		isChangingMainQ = false;
		yield return new WaitForSeconds(0.5f);
		
		BroadcastMessage("RestoreAlpha", SendMessageOptions.DontRequireReceiver);
	}
	#endregion Catalog Control
	#endregion UI Methods
}
