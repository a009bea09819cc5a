/// <summary>
/// QA content data.
/// </summary>

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// QAContent skips the link section if hyperLink is empty, and the icon section if iconContentList
/// is null or empty.
/// </summary>
[System.Serializable]
public class QAContentData {
	//外掛題目
	public string title;
	//外掛內文
	public string content;
	//超連結
	public string hyperLink;
	//外掛簡稱大堆
	public List<QAIconContentData> iconContentList;
}
