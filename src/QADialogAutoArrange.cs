/*
 * Shows a dialog that lists several question entries in a scrollable grid. Both Setup overloads
 * fill qaContentDataList and start SetupContent. That coroutine destroys the previous entries and
 * creates one QAContent per non-null item. It waits three frames so each entry finishes resizing,
 * then repositions the grid, checks the scroll bar, re-anchors the frame and shows the dialog. A
 * click on an entry's link row that finds no URL closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//自動排序
public class QADialogAutoArrange : QADialog {

	//排序器
	[SerializeField] private UIGridWithAuto autoGrid;
	//單一元素外掛
	[SerializeField] private QAContent qaContent;

	//用來計算總高度
	private int totalSize = 0;

	//外掛資料表
	private List<QAContentData> qaContentDataList = new List<QAContentData>();
	//外掛清單
	private List<QAContent> qaContentList = new List<QAContent>();

	//============================

	protected override void Start () {
		base.Start ();
	}

	//============================

	//批次設置
	public virtual void Setup(List<QAContentData> _dataList , int _sortingOrder = 0) {
		//設置排序層級
		SetupSortingOrder(_sortingOrder);

		//清空舊有資料
		qaContentDataList.Clear();
		//傳遞進來的資料(複製一份)
		qaContentDataList = new List<QAContentData>(_dataList);

		//開始設置
		StartCoroutine (SetupContent ());
	}

	//單獨設置
	public virtual void Setup (QAContentData _data , int _sortingOrder = 0) {
		//設置排序層級
		SetupSortingOrder(_sortingOrder);

		//清空舊有資料
		qaContentDataList.Clear();
		//存在資料
		if(_data != null) {
			//傳遞進來的資料塞入
			qaContentDataList.Add (_data);
		}

		//開始設置
		StartCoroutine (SetupContent ());
	}

	//============================

	//設置主參數
	protected IEnumerator SetupContent () {
		//移除舊有元素
		for(int _j = 0; _j < qaContentList.Count; _j++) {
			if(qaContentList[_j] != null) {
				// Destroy takes effect at the end of the frame, but the list is cleared right away
				// so old entries are never tracked again.
				Destroy(qaContentList[_j].gameObject);
			}
		}
		qaContentList.Clear();

		//依序疊代資料
		for(int _i = 0; _i < qaContentDataList.Count; _i++) {
			//該資料存在
			if(qaContentDataList[_i] != null) {
				//產生該元素
				QAContent _qa = Instantiate( qaContent ) as QAContent;
				_qa.transform.parent = autoGrid.transform;
				_qa.transform.localPosition = Vector3.zero;
				_qa.transform.localScale = Vector3.one;
				
				//執行該元素設置
				_qa.Setup( qaContentDataList[_i] );
				//元素回調
				_qa.onClicked += delegate {
					//關閉對話框
					Close();
				};

				//加入清單
				qaContentList.Add( _qa );
			}
		}

		//排列器一定要在物件在開啟狀態執執行才能正常使用

		//等待外掛簡稱縮圖排列器
		yield return 1f;
		// Each entry's own coroutine can take two frames (link pass, then icon pass) before its
		// height is final, and yielding a float only waits one frame; three waits cover both
		// passes before the grid measures them.
		yield return 1f;
		yield return 1f;

		//執行排列器
		autoGrid.Reposition();

		//檢查是否有滾軸
		CheckNeedScrollBar(true , true);

		//執行外觀更新
		//此元素的上層有外掛更新器 因此更新器執行時無法及時使用主窗口錨點資訊 只能個別執行更新
		background.UpdateAnchors();
		// Re-anchoring after Reposition lets the background and both frames follow the new grid
		// size before Show.
		topFrame.UpdateAnchors();
		bottomFrame.UpdateAnchors();

		//顯示
		Show();
	}

	//============================

	//Update is called once per frame
	void Update () {
	
	}
}
