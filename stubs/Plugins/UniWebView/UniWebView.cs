// Stands in for the UniWebView plug-in's UniWebView: no web page is shown; Show/Hide keep the visible state and call the completion handler.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    bool _visible;

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        _visible = true;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        _visible = false;
        if (completionHandler != null) completionHandler();
        return true;
    }
}
