// Stands in for UniWebView's UniWebViewTransitionEdge: the edge a web view slides in from.
public enum UniWebViewTransitionEdge
{
    None
}
