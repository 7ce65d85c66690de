using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Text;
using System;
using System.Security.Cryptography;

public interface IEncryption
{
    string Encrypt(string plainText, string password);
    bool TryDecrypt(string cipherText, string password, out string plainText);
}

/// <summary>
/// Global state for the login scene: host parts, platform data, stored credentials, profile fields
/// and web view margins, all static so other scripts read them here.
/// </summary>
public class init : MonoBehaviour {

    public static string key = "YOUR_PREFS_KEY";
    public static string protocol = "https://";
    public static string subdomain = "apps";
    public static string domain = "host.example";
    public static string game = "leaders";

    public static bool dev_mode = false;
    public static bool beta_mode = false;
    public static bool http = false;

    public static string language;
    public static string device;
    public static string os;
    public static string version;
    public static string screen_x;
    public static string screen_y;

    public static string sid;
    public static string email;
    public static string password;

    public static string firstname;
    public static string lastname;
    public static string street;
    public static string city;
    public static string zip;
    public static string country;
    public static string dob;
    public static string sex;
    public static string displayname;
    public static bool newsletter;

    public static bool navigationbar = false;
    public static string WebViewURL;
    public static int WebViewInsetsTop;
    public static int WebViewInsetsBottom;
    public static int WebViewInsetsLeft;
    public static int WebViewInsetsRight;

    // SmartLocalization
    public static SmartLocalization.LanguageManager GameLanguage;

    // STARTUP
    void Start () {
        // SET SUBDOMAIN FOR HOST, DEFAULT IS APPS
        if(dev_mode) {
            subdomain = "dev";
        } else {
            subdomain = "apps";
        }
        // Beta applies only when dev is off, so dev_mode wins when both flags are set.
        if(beta_mode==true && dev_mode==false) {
            subdomain = "beta";
        }

        // SET PROTOCOL, DEFAULT IS HTTPS
        if(http == true) {
            protocol = "http://";
        }

        // COLLECT PLATFORM INFORMATION
        version = SystemInfo.operatingSystem;
        device = SystemInfo.deviceModel;
        os = "unknown";
        screen_x = "1280";
        screen_y = "800";

        // PLATFORM -> ANDROID
#if UNITY_ANDROID
        os = "android";
        screen_x = "1280";
        screen_y = "800";
#endif

        // Both credentials are read with the same static key, so changing key stops earlier saved
        // values from being read.
        email = SecurePlayerPrefs.GetString("email", key); 
        password = SecurePlayerPrefs.GetString("password", key); 


        // STARTING SmartLocalization
        GameLanguage = LanguageManager.Instance;
        // The handler is attached before ChangeLanguage so that the first language switch already
        // fills in the texts.
        GameLanguage.OnChangeLanguage += OnChangeLanguage;

        LanguageCode languageCode = new LanguageCode();
        language = languageCode.GetLanguageCode ();
        // Only English and German are supported; any other device language falls back to English.
        if(language == "en" || language == "de") {
            GameLanguage.ChangeLanguage(language);
        } else {
            GameLanguage.ChangeLanguage("en");
        }

        // DEACTIVATE CHILDS
        Deactivate(GameObject.Find("_Boardgame"));
        Deactivate(GameObject.Find("_CombinedHeader"));
        Deactivate(GameObject.Find("_SelectLogin"));
        Deactivate(GameObject.Find("_Login"));
        Deactivate(GameObject.Find("_PasswordForm"));
        Deactivate(GameObject.Find("_PasswordReseted"));
        Deactivate(GameObject.Find("_Register"));
        Deactivate(GameObject.Find("_Registered"));
        Deactivate(GameObject.Find("_Complement"));
        Deactivate(GameObject.Find("_LoggedIn"));
        Deactivate (GameObject.Find ("WebViewBack"));
    }
    // UPDATE
    void Update() {
        // The layout is designed for 1280x800; these are the ratios of the real screen to it, for
        // example 2560x1600 gives 2.0 on both axes.
        float scale_x = Screen.width / 1280.0f; 
        float scale_y = Screen.height / 800.0f;
        float scale = 1;

        // 1280x752 is the design size less 48 pixels, taken here as a visible navigation bar; the
        // viewport is resized and moved, and the web view insets are set to zero.
        if (Screen.width == 1280 && Screen.height == 752) {
            GameObject.Find("Viewport").GetComponent<RectTransform>().sizeDelta= new Vector2(1280, 756);  
            GameObject.Find("Viewport").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -24);
            GameObject.Find("Viewport").GetComponent<Canvas>().scaleFactor = 1;

            navigationbar = true;
        }

        // Only screens at least the design size on both axes are scaled; smaller screens keep the
        // previous scale factor and insets.
        if (Screen.width >= 1280 && Screen.height>=800) {
            // The smaller ratio is used so the whole 1280x800 layout fits; the other axis gets
            // letterbox bars.
            if(scale_x>scale_y) {
                scale = scale_y;
            } else {
                scale = scale_x;
            }
            GameObject.Find("Viewport").GetComponent<Canvas>().scaleFactor = scale;  
            // The bars are split evenly between the two sides; for example 1920x1080 gives scale
            // 1.35, a 1728x1080 layout and 96 pixels left and right.
            WebViewInsetsLeft = (int)((Screen.width - 1280f*scale) / 2f);
            WebViewInsetsRight = (int)((Screen.width - 1280f*scale) / 2f);
            WebViewInsetsTop = (int)((Screen.height - 800f*scale) / 2f);
            WebViewInsetsBottom = (int)((Screen.height - 800f*scale) / 2f);
            // When the height fits exactly there is no vertical bar, so 22 design pixels of scaled
            // margin are used at top and bottom instead.
            if(WebViewInsetsTop == 0) {
                WebViewInsetsTop = (int)(22*scale);
                WebViewInsetsBottom = (int)(22*scale);
            }
        }
    }
    
    private void Deactivate(GameObject inactive) {
        inactive.SetActive (false);
        // Only direct children are switched, not deeper descendants.
        for (int i = 0; i < inactive.transform.childCount; i++) { 
            GameObject child = inactive.transform.GetChild (i).gameObject; 
            if (child != null) { 
                child.SetActive (false); 
            } 
        }     
    }
    
    private void Activate(GameObject active) {
        active.SetActive (true);
        for (int i = 0; i < active.transform.childCount; i++) { 
            GameObject child = active.transform.GetChild (i).gameObject; 
            if (child != null) { 
                child.SetActive (true); 
            } 
        }
    }

    private void OnChangeLanguage(LanguageManager thisLanguageManager) {
        // Every path below must exist in the scene and every parent panel must be active, or Find
        // returns null and the rest of the texts are not updated.
        GameObject.Find ("_Boardgame").transform.FindChild ("Next").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Boardgame.Next").ToUpper ();
        GameObject.Find ("_Boardgame").transform.FindChild ("Amazon").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Boardgame.Amazon");
        GameObject.Find ("_Boardgame").transform.FindChild ("Headline").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Boardgame.Headline");

        GameObject.Find ("_Login").transform.FindChild ("Status").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Login.Status");
        GameObject.Find ("_Login").transform.FindChild ("Email").transform.FindChild ("Placeholder").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Login.Email");
        GameObject.Find ("_Login").transform.FindChild ("Password").transform.FindChild ("Placeholder").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Login.Password");
        // TextMeshPro links get underline rich-text tags around the translated text, not the
        // ToUpper used for buttons.
        GameObject.Find ("_Login").transform.FindChild ("PasswordForgotten").transform.FindChild ("TextMeshPro").GetComponent<TextMeshPro> ().text = "<u>" + thisLanguageManager.GetTextValue ("Login.Login.PasswordForgotten") + "</u>";
        GameObject.Find ("_Login").transform.FindChild ("Login").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Login.Login").ToUpper ();
        GameObject.Find ("_Login").transform.FindChild ("Create").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Login.Create").ToUpper ();

        GameObject.Find ("_PasswordForm").transform.FindChild ("Status").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordForm.Status");
        GameObject.Find ("_PasswordForm").transform.FindChild ("Information").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordForm.Information");
        GameObject.Find ("_PasswordForm").transform.FindChild ("Email").transform.FindChild ("Placeholder").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordForm.Email");
        GameObject.Find ("_PasswordForm").transform.FindChild ("Submit").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordForm.Submit").ToUpper ();
        GameObject.Find ("_PasswordForm").transform.FindChild ("Cancel").transform.FindChild ("TextMeshPro").GetComponent<TextMeshPro> ().text = "<u>" + thisLanguageManager.GetTextValue ("Login.PasswordForm.Cancel") + "</u>";

        GameObject.Find ("_PasswordReseted").transform.FindChild ("Information").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordReseted.Information");
        GameObject.Find ("_PasswordReseted").transform.FindChild ("Next").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.PasswordReseted.Next").ToUpper ();

        GameObject.Find ("_Register").transform.FindChild ("Status").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Register.Status");
        GameObject.Find ("_Register").transform.FindChild ("Email").transform.FindChild ("Placeholder").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Register.Email");
        GameObject.Find ("_Register").transform.FindChild ("Password").transform.FindChild ("Placeholder").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Register.Password");
        GameObject.Find ("_Register").transform.FindChild ("Register").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Register.Register").ToUpper ();
        GameObject.Find ("_Register").transform.FindChild ("Cancel").transform.FindChild ("TextMeshPro").GetComponent<TextMeshPro> ().text = "<u>" + thisLanguageManager.GetTextValue ("Login.Register.Cancel") + "</u>";

        GameObject.Find ("_Registered").transform.FindChild ("Information").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Registered.Information");
        GameObject.Find ("_Registered").transform.FindChild ("Next").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Registered.Next").ToUpper ();

        GameObject.Find ("_LoggedIn").transform.FindChild ("Profile").transform.FindChild ("Logout").transform.FindChild ("TextMeshPro").GetComponent<TextMeshPro> ().text = "<u>" + thisLanguageManager.GetTextValue ("Login.Loggedin.Logout") + "</u>";
        // StartGame shows NewGameInformation0 while SelectGame/NewGame shows NewGameInformation;
        // they are different keys.
        GameObject.Find ("_LoggedIn").transform.FindChild ("StartGame").FindChild ("Headline").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.NewGame").ToUpper ();
        GameObject.Find ("_LoggedIn").transform.FindChild ("StartGame").FindChild ("Info").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.NewGameInformation0");
        GameObject.Find ("_LoggedIn").transform.FindChild ("StartGame").FindChild ("Start").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.StartGame").ToUpper ();
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("NewGame").transform.FindChild ("Headline").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.NewGame").ToUpper ();
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("NewGame").transform.FindChild ("Info").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.NewGameInformation");
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("NewGame").transform.FindChild ("Start").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.StartGame").ToUpper ();
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("LoadGame").transform.FindChild ("Headline").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.SavedGame").ToUpper ();
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("LoadGame").transform.FindChild ("Info").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.SavedGameInformation");
        GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").FindChild ("LoadGame").transform.FindChild ("Continue").transform.FindChild ("Text").GetComponent<Text> ().text = thisLanguageManager.GetTextValue ("Login.Loggedin.Continue").ToUpper ();
    }
}
