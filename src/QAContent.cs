/*
 * Fills one question entry with a title, body text, an optional hyperlink row and optional icon
 * cards, growing the entry's main container to fit them. Setup keeps the data in a field, sets
 * both labels at once, then starts SetCardSource, which builds the link and the cards under the
 * grid in two separate passes. Each pass resets totalSize, waits a frame, repositions the grid,
 * then adds only that pass's heights to mainContainer.height. Link clicks come back out through
 * onClicked so the owner can react.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QAContent : MonoBehaviour {

	//主窗口
	[SerializeField] private UIWidget mainContainer;
	//標題
	[SerializeField] private UILabel lblTitle;
	//文字內容
	[SerializeField] private UILabel lblContent;
	//排列器
	[SerializeField] private UIGridWithAuto autoGrid;
	//外掛簡稱附圖
	[SerializeField] private QACardSource qaCardSource;
	//外掛連結
	[SerializeField] private QALink qaLink;

	//傳遞進來的資料
	private QAContentData data;
	//用來計算總高度
	private int totalSize = 0;

	//============================

	//已點擊之回調
	public event System.Action onClicked;

	//============================

	//取得該元件自身高度
	public int height {
		get {
			// Reads the live container height, so a value read right after Setup leaves out the
			// link and cards; those are added one frame and two frames later.
			return mainContainer.height;
		}
	}

	//============================

	//Use this for initialization
	void Start () {
	
	}

	//Update is called once per frame
	void Update () {
	
	}

	//============================

	//設置
	public void Setup (QAContentData _data ) {
		// Kept in a field because SetCardSource reads it on later frames.
		data = _data;
		
		//文案題目
		SetTitle (_data.title);
		//文案內容
		SetContent (_data.content);
		//影片類外掛縮圖
		StartCoroutine (SetCardSource ());
	}

	//============================

	//設置外掛縮圖
	private IEnumerator SetCardSource () {
		
		//AutoGrid外掛簡稱縮圖排列器 計算總高度或是限制
		
		//存在超連結
		if(data.hyperLink != string.Empty && !string.IsNullOrEmpty(data.hyperLink)) {
			//還原計算高度值

			totalSize = 0;
			//啟用排列器
			if(autoGrid.gameObject.activeSelf == false) {
				// The grid is turned on only when there is a link or icons to show; with neither,
				// it keeps whatever state it had.
				autoGrid.gameObject.SetActive(true);
			}

			//建造超連結
			QALink _temp = Instantiate(qaLink) as QALink;
			// Parenting first, then zeroing local position and setting unit scale, puts the new
			// row at the grid origin in the grid's own space.
			_temp.transform.parent = autoGrid.transform;
			_temp.transform.localPosition = Vector3.zero;
			_temp.transform.localScale = Vector3.one;

			//設定超連結
			_temp.Setup(data.hyperLink);
			// QALink raises its onClicked only when no URL is found at the tap, so that case is
			// passed up to whoever listens here.
			_temp.onClicked += delegate {
				//觸發回調
				if(onClicked != null) {
					onClicked();
				}
			};
			//增加高度
			totalSize += _temp.height;
			
			//縮圖產生後較長時間才會被排列器辨識到 因此讓其延遲排列 以免超出預設範圍
			yield return 1f;
			
			//執行排列器
			autoGrid.Reposition();
			
			//調整主視窗高度
			mainContainer.height += totalSize;
		}


		
		
		//存在資料
		if(data.iconContentList != null && data.iconContentList.Count > 0) {
			//還原計算高度值
			totalSize = 0;

			//啟用排列器
			if(autoGrid.gameObject.activeSelf == false) {
				autoGrid.gameObject.SetActive(true);
			}

			//疊代所有輸入
			for(int _i = 0; _i < data.iconContentList.Count; _i++) {
				//資料存在
				if(data.iconContentList[_i] != null) {
					//建造外掛簡稱縮圖元素
					QACardSource _temp = Instantiate(qaCardSource) as QACardSource;
					// Null entries are skipped and add no height. For example, a 60-high link and
					// two 100-high cards grow the container by 60, and then by 200 a frame later.
					_temp.transform.parent = autoGrid.transform;
					_temp.transform.localPosition = Vector3.zero;
					_temp.transform.localScale = Vector3.one;

					//設置外掛簡稱縮圖元素
					_temp.Setup(data.iconContentList[_i]);
					//增加高度
					totalSize += _temp.height;
				}
			}

			//縮圖產生後較長時間才會被排列器辨識到 因此讓其延遲排列 以免超出預設範圍
			yield return 1f;
			
			//執行排列器
			autoGrid.Reposition();

			//調整主視窗高度
			mainContainer.height += totalSize;
		}
	}

	//============================

	//設置標題
	private void SetTitle (string _title) {
		if(lblTitle != null) {
			lblTitle.text = _title;
		}
	}

	//設置內容
	private void SetContent (string _content) {
		if(lblContent != null) {
			lblContent.text = _content;
		}
	}
}
