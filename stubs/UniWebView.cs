// Stand-in for UniWebView, the native web view: no page is rendered. Load fetches the address as WWW does and keeps the
// page, reporting the load on the next frame as the native view does. ReceiveMessage and Close stand for the page's side.
// Compiled with the project's scripts (see src/Assembly-CSharp.csproj), as the plug-in's scripts are in Unity.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour {
    public string url;
    public bool backButtonEnable = true;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public WWW page;
    bool loading;

    public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;
    public event Action<UniWebView, bool, string> OnLoadComplete;
    public event Func<UniWebView, bool> OnWebViewShouldClose;
    public event Action<UniWebView, string> OnEvalJavaScriptFinished;
    public event Func<UniWebView, UniWebViewOrientation, UniWebViewEdgeInsets> InsetsForScreenOreitation;

    public void SetUseWideViewPort(bool use) { }

    public void Show() {
        UniWebViewOrientation orientation = Screen.height > Screen.width ? UniWebViewOrientation.Portrait : UniWebViewOrientation.LandScape;
        insets = InsetsForScreenOreitation(this, orientation);
    }

    public void Load() {
        page = new WWW(url);
        loading = true;
    }

    void Update() {
        if (loading) {
            loading = false;
            OnLoadComplete(this, page.error == null, page.error);
        }
    }

    // THE PAGE'S SIDE: a uniwebview:// address that the page opens, and its request to close the view.
    public void ReceiveMessage(string rawMessage) {
        OnReceivedMessage(this, new UniWebViewMessage(rawMessage));
    }

    public void Close() {
        if (OnWebViewShouldClose(this)) {
            GameObject.Destroy(this);
        }
    }
}

public struct UniWebViewMessage {
    public string rawMessage;
    public UniWebViewMessage(string rawMessage) { this.rawMessage = rawMessage; }
}

public class UniWebViewEdgeInsets {
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int top, int left, int bottom, int right) {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}
