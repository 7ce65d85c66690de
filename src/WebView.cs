/*
 * Wraps a UniWebView component on the same GameObject: StartWebView fetches and configures it,
 * subscribes the handlers below and loads the first page through LoadURL. LoadURL needs
 * StartWebView to have run first, since _webView is null until then. A load result either shows
 * the view or keeps the error text, and a close request for this view clears _webView. The inset
 * handler takes its margins from the static fields of init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

// MonoBehaviour for WebView
public class WebView : MonoBehaviour
{
    public bool load = false;

    // WebView object
    UniWebView _webView;

    // String for error message
    string _errorMessage = null;

    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Reuses the view set up by StartWebView and clears any error kept from an earlier failed
    /// load.
    /// </summary>
    public void LoadURL(string url) {
        _webView.url = url;
        _webView.Show ();
        _webView.Load ();
        _errorMessage = null;
    }

    // Start WebView
    public void StartWebView(string url)
    {
        // GET UNIWEBVIEW
        _webView = GetComponent<UniWebView>();

        // SET SCREEN SIZE
        _webView.SetUseWideViewPort(true);

        // DISABLE BACK BUTTON ON ANDROID
        _webView.backButtonEnable = false;

        // ADD MESSAGE LISTENER
        _webView.OnReceivedMessage += OnReceivedMessage;

        // ADD LOAD LISTENER
        _webView.OnLoadComplete += OnLoadComplete;

        // ADD CLOSE LISTENER
        _webView.OnWebViewShouldClose += OnWebViewShouldClose;

        // ADD EVAL FINISHED LISTENER
        _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;

        // ADD INSET FOR DEVICE ROTATION
        _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;

        // LOAD URL
        LoadURL(url);
    }

    // Load WebView
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success) {
            webView.Show();
        } else {
            // SHOW ERROR IN CONSOLE
            Debug.Log ("Something wrong in webview loading: " + errorMessage);
            // The message stays here until the next LoadURL sets the field back to null.
            _errorMessage = errorMessage;
        }
    }

    // LISTENER / HANDLE MESSAGES FROM LOGIN URL
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
        Debug.Log (message.rawMessage);
    }

    // ALERT
    public void ShowAlertInWebview(float time, bool first)
    {
    }

    // EVAL
    void OnEvalJavaScriptFinished(UniWebView webView, string result) {

    }

    // CLOSE
    bool OnWebViewShouldClose(UniWebView webView) {
        // Only the view this component holds may close; after it does, _webView is null and
        // StartWebView must run again before LoadURL can be used.
        if (webView == _webView) {
            _webView = null;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Both orientations take the same branches: zero insets everywhere except Android without a
    /// navigation bar, which gets the letterbox margins that init.Update computes from the screen
    /// size.
    /// </summary>
    UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {
        if (orientation == UniWebViewOrientation.Portrait) {
            if(init.os == "android") {
                // init.Update sets navigationbar on a 1280x752 screen, where it has already
                // resized and shifted the viewport itself.
                if(init.navigationbar == true) {
                    return new UniWebViewEdgeInsets(0,0,0,0);
                }
                return new UniWebViewEdgeInsets(init.WebViewInsetsTop, init.WebViewInsetsLeft, init.WebViewInsetsBottom, init.WebViewInsetsRight);
            } else if(init.os == "ios") {
                return new UniWebViewEdgeInsets(0,0,0,0);
            } else {
                return new UniWebViewEdgeInsets(0,0,0,0);
            }
        } else {
            if(init.os == "android") {
                if(init.navigationbar == true) {
                    return new UniWebViewEdgeInsets(0,0,0,0);
                }
                return new UniWebViewEdgeInsets(init.WebViewInsetsTop, init.WebViewInsetsLeft, init.WebViewInsetsBottom, init.WebViewInsetsRight);
            } else if(init.os == "ios") {
                return new UniWebViewEdgeInsets(0,0,0,0);
            } else {
                return new UniWebViewEdgeInsets(0,0,0,0);
            }
        }
    }
}
