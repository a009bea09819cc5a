// The UniWebView stand-in shows no page: only the window's state is kept.
using System;
using UnityEngine;

public class WebViewRoot : MonoBehaviour
{
	public UILabel titleLabel;
	public UniWebView webView;
	public bool isShowing;

	private Action _closeCallback;

	public static string GetAppLink(string url)
	{
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			return url;
		string host = uri.Host.ToLower();
		string[] path = uri.AbsolutePath.Trim('/').Split('/');
		long id;
		if (host.EndsWith("facebook.com") && path[0] != string.Empty)
		{
			if (path[0] == "groups" && path.Length > 1)
				return "fb://group/" + path[1];
			if (long.TryParse(path[0], out id))
				return "fb://page/" + id;
			return "fb://facewebmodal/f?href=" + url;
		}
		if (host.EndsWith("instagram.com") && path[0] != string.Empty)
			return "instagram://user?username=" + path[0];
		return url;
	}

	public void Show(string url, string title, Action closeCallback)
	{
		_closeCallback = closeCallback;
		if (titleLabel != null)
			titleLabel.text = title;
		if (webView == null)
			webView = gameObject.AddComponent<UniWebView>();
		// Removing before adding keeps a single subscription when Show runs again on the same
		// view.
		webView.OnWebViewShouldClose -= _OnWebViewShouldClose;
		webView.OnWebViewShouldClose += _OnWebViewShouldClose;
		UnityEngine.Debug.Log("WebViewRoot: " + url + " (no page is shown on this platform)");
		isShowing = true;
		webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}

	public void Close()
	{
		isShowing = false;
		webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
		Destroy(gameObject);
		if (_closeCallback != null)
			_closeCallback();
	}

	/// <summary>
	/// Close does all the teardown itself, including destroying this GameObject and calling the
	/// stored callback.
	/// </summary>
	private bool _OnWebViewShouldClose(UniWebView view)
	{
		Close();
		return false;
	}
}
