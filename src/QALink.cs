/*
 * Shows one text row that holds a hyperlink. Setup sets the text and makes the container twenty
 * units taller than the label. OnClick looks for a URL at the tap point, then scans up and down by
 * 0.05 world units in steps of 0.01. When a URL is found it first opens its app link, then opens
 * the web address two seconds later unless GameManager.leftApp has been set. When no URL is found
 * it raises onClicked.
 */
using UnityEngine;

public class QALink : MonoBehaviour {

	//主窗口
	[SerializeField] private UIWidget mainContainer;
	//文字內容
	[SerializeField] private UILabel lblContent;

	//============================

	//已點擊之回調
	public event System.Action onClicked;

	//============================

	//取得該元件自身高度
	public int height {
		get {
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
	public void Setup (string _content) {
		//設置文字
		lblContent.text = _content;
		//設置主框高度
		mainContainer.height = lblContent.height + 20;
	}

	//============================

	//點擊超連結已應用程式方式打開
	public void OnClick () {
		
		// This is the world point of the last touch the UI camera hit, so it is used as the tap
		// position on the label.
		Vector3 _clickPosition = UICamera.lastWorldPosition;

		float _clickMaxY = _clickPosition.y + 0.05f;
		float _clickMaxX = _clickPosition.x + 0.05f;
		float _clickMinY = _clickPosition.y - 0.05f;
		float _clickMinX = _clickPosition.x - 0.05f;

		string _webLink = lblContent.GetUrlAtPosition(_clickPosition);
		
		//向上偵測
		if(_webLink == string.Empty || string.IsNullOrEmpty(_webLink)) {
			// For a tap at y = 1.00 this samples about 1.00, 1.01 and so on up to 1.05, stopping
			// at the first URL; float steps may drop the last sample.
			for(float _i = _clickPosition.y; _i <= _clickMaxY; _i = _i + 0.01f) {
				_webLink = lblContent.GetUrlAtPosition( new Vector3( _clickPosition.x , _i , _clickPosition.z ) );
				
				if(_webLink != null && string.IsNullOrEmpty(_webLink) == false) {
					break;
				}
			}
		}
		
		//向下偵測
		if(_webLink == string.Empty || string.IsNullOrEmpty(_webLink)) {
			// The downward pass starts again from the tap height, not from where the upward pass
			// stopped.
			for(float _i = _clickPosition.y; _i >= _clickMinY; _i = _i - 0.01f) {
				_webLink = lblContent.GetUrlAtPosition( new Vector3( _clickPosition.x , _i , _clickPosition.z ) );
				
				if(_webLink != null && string.IsNullOrEmpty(_webLink) == false) {
					break;
				}
			}
		}

		//存在網址
		if( _webLink != string.Empty && string.IsNullOrEmpty(_webLink) == false ) {
			//跳轉網址轉換
			string _appLink = WebViewRoot.GetAppLink(_webLink);

			//設置成未離開 下面敘述程式句執行後反應回來會改變該布林值
			GameManager.leftApp = false;

			//第一次嘗試叫出跳轉app
			Application.OpenURL(_appLink);
			
			//延遲執行 最多2秒內確保其他軟體執行後關閉再重新執行要求打開網頁
			GameTools.DoAction( () => {
				// Still false after two seconds means the app link did not take the user away, so
				// the plain URL is opened in the browser.
				if(GameManager.leftApp == false) {
					//第二次嘗試叫出瀏覽器
					Application.OpenURL(_webLink);
				}
			} , 2f);
		}else if(onClicked != null){
			// Reached only when no URL was found anywhere in the scanned range.
			if(onClicked != null) {
				onClicked();
			}
		}
	}
}
