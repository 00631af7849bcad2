// Stands in for the UniWebView plug-in: holds and "loads" a URL (fetched over HTTP), shows no browser, only the page's text on its node.
using UnityEngine;

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public static class UniWebViewHelper
{
	public static bool RunningOnRetinaIOS() { return false; }
}

public class UniWebView : MonoBehaviour
{
	public string url = "";
	public UniWebViewEdgeInsets insets;
	public bool showSpinnerWhenLoading = true, transparentBackground, shown;
	// The page as fetched by the last Load (null until it arrives).
	public WWW page;
	public void SetShowSpinnerWhenLoading(bool v) { showSpinnerWhenLoading = v; }
	public void SetTransparentBackground(bool v) { transparentBackground = v; }
	public void Load() { page = new WWW(url); shown = true; }
	public void Stop() { page = null; }
	public void Hide() { shown = false; }
	public void Show() { shown = true; }
	void Update() { if (shown && page != null && page.isDone) GetComponent<UnityEngine.UI.Text>().text = System.Text.RegularExpressions.Regex.Replace(page.error ?? page.text, "(<[^>]*>|\\s)+", " ").Trim(); }
}
