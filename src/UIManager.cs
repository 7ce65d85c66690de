/*
 * Runs the account front end: start screen, board game teaser, login, registration, password reset
 * and the logged-in menu. Each screen is a GameObject panel that is shown or hidden with
 * Activate/Deactivate and moved with Animator triggers. Buttons start WWW requests, and coroutines
 * wait for them, parse the JSON reply and branch on its request flag. A successful login copies
 * the session and profile into the static init fields, then GetGame asks whether a saved game
 * exists and shows either the load or the new game section. State is shared through init, the
 * PlayerPrefs counter "boardgame" and the static gameID, which doStart and doLoad need to be set
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;
using System.Collections;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Panel roots are assigned in the Inspector. Many methods also look the same panels up by name
    /// with GameObject.Find, which returns only active objects, so a panel must be activated before
    /// such a lookup.
    /// </summary>
    public GameObject _Background;
    public GameObject _Start;
    public GameObject _Boardgame;
    public GameObject _Login;
    public GameObject _PasswordForm;
    public GameObject _PasswordReseted;
    public GameObject _Register;
    public GameObject _CombinedHeader;
    public GameObject _LoggedIn;
    public GameObject _Registered;
    public GameObject _WebViewBack;
    public GameObject _WebView;
    /// <summary>
    /// Muted and unmuted by MusicOnOff. MusicOn and MusicOff are the two sprites that method puts
    /// on the switch image.
    /// </summary>
    public AudioSource Music;
    public Sprite MusicOn;
    public Sprite MusicOff;

    /// <summary>
    /// These hold the saved game read by GetGame and are reset by doLogout. Before any saved game
    /// is read they stay 0 and null.
    /// </summary>
    public int scenarioID;
    public int roundNo;

    /// <summary>
    /// Static, so every UIManager instance shares the same value. aLoggedIn reads 0 as no saved
    /// game, and doLoad sends the value in its URL.
    /// </summary>
    public static int gameID;

    public string lastturn;

    /// <summary>
    /// Public fields are serialized, so a value set in the Inspector replaces these initializers.
    /// Each call appends its action and parameters to the URL as a query string.
    /// </summary>
    public string urlAPI = "https://apps.studio.example/account/api.php";
    public string urlAPIGame = "https://dev.studio.example/leaders/api.php";

    /// <summary>
    /// Handed to Application.OpenURL by doAmazon.
    /// </summary>
    private string urlAmazon = "https://studio.example/leaders/shop/?lang=de";

    //Game Objects ===============================================================================
    public void doStartClean(){
        // Hides the object named Clean and its direct children, then starts the background's
        // opening animation.
        Deactivate(GameObject.Find("Clean"));
        Animator BackgroundAnimation = _Background.GetComponent<Animator>();
        BackgroundAnimation.SetTrigger("BGStart");
    }

    public void doStartLogo(){
        Animator LogoAnimation = _Start.GetComponent<Animator>();
        LogoAnimation.SetTrigger("StartLogo");
    }

    public void doLogo(){
        Animator LogoAnimation = _Start.GetComponent<Animator>();
        LogoAnimation.SetTrigger("StartFadeOut");
    }
    public void doStartScreen(){
		// PlayerPrefs.GetInt returns 0 while the key is unset, and doBoardgame adds one per call.
		// With a counter of 0, 1 or 2 the board game panel is shown. Example: the counter is 2,
		// doBoardgame sets it to 3, and the next doStartScreen goes straight to login.
		if (PlayerPrefs.GetInt ("boardgame") >= 3) {
			// With credentials in init a silent login is tried. _Start stays up until
			// QuickLoginRequest or GetGame hides it.
			if (init.email != string.Empty && init.password != string.Empty) {
				WWWForm Form = new WWWForm ();
				Form.AddField ("password", init.password);
				WWW APILogin = new WWW (urlAPI + "?action=login&email=" + WWW.EscapeURL (init.email)
                    + "&language=" + init.language + "&screen_x=" + init.screen_x + "&screen_y=" + init.screen_y + "&device=" + init.device.Replace(" ", "%20") + "&os=" + init.os + "&version=" + init.version.Replace(" ", "%20"), Form);
				StartCoroutine (QuickLoginRequest (APILogin, "start"));
			} else {
				// Login
				Deactivate (_Start);
				Activate (_Login);
				Activate (_CombinedHeader);
				// The header is activated above, before GameObject.Find looks it up, because the
				// lookup finds only active objects.
				Animator BackgroundAnimation = GameObject.Find ("_Background").GetComponent<Animator> ();
				BackgroundAnimation.SetTrigger ("BGHigh");
				Animator LoginAnimation = _Login.GetComponent<Animator> ();
				LoginAnimation.SetTrigger ("LoginFadeIn");
				Animator HeaderAnimation = GameObject.Find ("_CombinedHeader").GetComponent<Animator> ();
				HeaderAnimation.SetTrigger ("CombinedHeaderFadeIn");
			}
		} else {
			// Boardgame
			Deactivate(_Start);
			// Below the threshold the board game panel replaces the start screen. doBoardgame
			// later raises the counter and leaves this panel.
			Activate(_Boardgame);
			Animator BoardgameAnimation = _Boardgame.GetComponent<Animator>();
			BoardgameAnimation.SetTrigger("BoardgameFadeIn");
		}
    }

    // --------------
    private IEnumerator QuickLoginRequest(WWW APILogin, string from)
    {
        // Waits until the request has finished. from is "start" or "boardgame", as passed by
        // doStartScreen and doBoardgame, and selects which screen is removed.
        yield return APILogin;
		// error is set only for a transport failure. A reply with request false is a refused login
		// and takes the inner else branch.
		if (APILogin.error == null) {
			JSONNode Result = JSON.Parse (APILogin.text);
			bool Request = Result ["request"].AsBool;
			if (Request) {
				// The session id and profile are kept in the static init fields. doStart and
				// doLoad read the sid from there, and doLogout clears it.
				init.sid = Result ["sid"].Value;
				init.email = Result ["email"].Value;

				// Profile
				init.firstname = Result ["firstname"].Value;
				init.lastname = Result ["lastname"].Value;
				init.street = Result ["street"].Value;
				init.city = Result ["city"].Value;
				init.zip = Result ["zip"].Value;
				init.country = Result ["country"].Value;
				init.dob = Result ["dob"].Value;
				init.sex = Result ["sex"].Value;
				init.newsletter = Result ["newsletter"].AsBool;
				init.displayname = Result ["displayname"].Value;

				// LoggedIn
				Activate (_LoggedIn);
				Deactivate (_LoggedIn.transform.FindChild ("StartGame").gameObject);
				Deactivate (_LoggedIn.transform.FindChild ("SelectGame").gameObject);
				_LoggedIn.transform.FindChild ("Profile").transform.FindChild ("DisplayName").GetComponent<Text> ().text = init.displayname;
				// The sid is appended without escaping.
				WWW APIGetGame = new WWW (urlAPIGame + "?action=get_game&sid=" + init.sid);
				StartCoroutine (GetGame(APIGetGame));
				if (from == "boardgame") {
					Animator BoardgameAnimation = _Boardgame.GetComponent<Animator>();
					BoardgameAnimation.SetTrigger("BoardgameFadeOut");
				}
				Animator LoggedInAnimation = _LoggedIn.GetComponent<Animator>();
				LoggedInAnimation.SetTrigger("LoggedInFadeIn");
			} else {
				// A refused quick login falls back to the login panel. From "start" the start
				// screen is hidden, and from "boardgame" the board game panel fades out.
				if (from == "start") {
					Deactivate (_Start);
				}
				if (from == "boardgame") {
					Animator BoardgameAnimation = _Boardgame.GetComponent<Animator>();
					BoardgameAnimation.SetTrigger("BoardgameFadeOut");
				}
				Activate (_Login);
				Activate (_CombinedHeader);
				Animator BackgroundAnimation = GameObject.Find ("_Background").GetComponent<Animator> ();
				BackgroundAnimation.SetTrigger ("BGHigh");
				Animator LoginAnimation = _Login.GetComponent<Animator> ();
				LoginAnimation.SetTrigger ("LoginFadeIn");
				Animator HeaderAnimation = GameObject.Find ("_CombinedHeader").GetComponent<Animator> ();
				HeaderAnimation.SetTrigger ("CombinedHeaderFadeIn");
			}
		} else {
			// A transport failure leads to the same login screen as a refusal.
			Debug.Log ("Request Error:" + APILogin.error);
			// Without an answer the login is shown, as after a refused one.
			if (from == "start") {
				Deactivate (_Start);
			}
			if (from == "boardgame") {
				Animator BoardgameAnimation = _Boardgame.GetComponent<Animator>();
				BoardgameAnimation.SetTrigger("BoardgameFadeOut");
			}
			Activate (_Login);
			Activate (_CombinedHeader);
			Animator BackgroundAnimation = GameObject.Find ("_Background").GetComponent<Animator> ();
			BackgroundAnimation.SetTrigger ("BGHigh");
			Animator LoginAnimation = _Login.GetComponent<Animator> ();
			LoginAnimation.SetTrigger ("LoginFadeIn");
			Animator HeaderAnimation = GameObject.Find ("_CombinedHeader").GetComponent<Animator> ();
			HeaderAnimation.SetTrigger ("CombinedHeaderFadeIn");
		}
    }

    //Boardgame ==================================================================================
    public void doBoardgame(){
		// doGamebyCounter
		int boardgame = PlayerPrefs.GetInt ("boardgame");
		// The counter is raised before any login attempt, so it grows even if the login then
		// fails.
		boardgame++;
		PlayerPrefs.SetInt ("boardgame", boardgame);
		// doStartLogin
		if (init.email != string.Empty && init.password != string.Empty) {
			WWWForm Form = new WWWForm ();
			Form.AddField ("password", init.password);
			WWW APILogin = new WWW (urlAPI + "?action=login&email=" + WWW.EscapeURL (init.email)
                + "&language=" + init.language + "&screen_x=" + init.screen_x + "&screen_y=" + init.screen_y + "&device=" + init.device.Replace(" ", "%20") + "&os=" + init.os + "&version=" + init.version.Replace(" ", "%20"), Form);
			StartCoroutine (QuickLoginRequest (APILogin, "boardgame"));
		} else {
			Activate (_Login);
			Activate (_CombinedHeader);
			Animator BoardgameAnimation = _Boardgame.GetComponent<Animator> ();
			Animator HeaderAnimation = _CombinedHeader.GetComponent<Animator> ();
			Animator LoginAnimation = _Login.GetComponent<Animator> ();
			Animator BackgroundAnimation = _Background.GetComponent<Animator> ();
			BoardgameAnimation.SetTrigger ("BoardgameFadeOut");
			LoginAnimation.SetTrigger ("LoginFadeIn");
			BackgroundAnimation.SetTrigger ("BGHigh");
			HeaderAnimation.SetTrigger ("CombinedHeaderFadeIn");
		}
    }

    public void doAmazon(){
        // Leaves the app through the platform's handler for the link.
        Application.OpenURL (urlAmazon);
    }
    public void aBoardgame(){
        // The a and d helpers find their panel by name, which needs it to be active, and then
        // switch it and its direct children.
        Activate(GameObject.Find("_Boardgame"));
    }
    public void dBoardgame(){
        Deactivate(GameObject.Find("_Boardgame"));
    }

    // CombinedHeader ============================================================================
    public void aCombinedHeader(){
        Activate(GameObject.Find("_CombinedHeader"));
    }
    public void dCombinedHeader(){
        Deactivate(GameObject.Find("_CombinedHeader"));
    }
    /// <summary>
    /// These three methods are empty, so calling them has no effect.
    /// </summary>
    public void doGPLogin(){
    }
    public void doFBLogin(){
    }
    public void doCGLogin(){
    }

    // Login ======================================================================================
    public void doLogin(){
		// The inputs are taken from the active objects named Email and Password and stored
		// straight into init. A refused login therefore still leaves the typed values in init.
		init.email = GameObject.Find("Email").GetComponent<InputField>().text;
		init.password = GameObject.Find("Password").GetComponent<InputField>().text;
		// An empty email or password never reaches the server. The status animation shows instead.
		if (init.email == string.Empty || init.password == string.Empty) {
			Animator LoginStatusAnimation = GameObject.Find ("_Login").transform.FindChild ("Status").GetComponent<Animator> ();
			LoginStatusAnimation.SetTrigger ("LoginStatusFadeIn");
		} else {
			WWWForm Form = new WWWForm ();
			Form.AddField ("password", init.password);
			WWW APILogin = new WWW (urlAPI + "?action=login&email=" + WWW.EscapeURL (init.email)
			               + "&language=" + init.language + "&screen_x=" + init.screen_x + "&screen_y=" + init.screen_y + "&device=" + init.device.Replace(" ", "%20") + "&os=" + init.os + "&version=" + init.version.Replace(" ", "%20"), Form);
			StartCoroutine (LoginRequest (APILogin));
		}
    }
    // --------------
    private IEnumerator LoginRequest(WWW APILogin)
    {
        yield return APILogin;
		if (APILogin.error == null) {
			JSONNode Result = JSON.Parse (APILogin.text);
			bool Request = Result ["request"].AsBool;
			if (Request) {
				// Save
				SecurePlayerPrefs.SetString ("email", Result ["email"].Value, init.key);
                SecurePlayerPrefs.SetString("password", Result["password"].Value, init.key);
                PlayerPrefs.Save();

				init.sid = Result ["sid"].Value;
				init.email = Result ["email"].Value;

				// Profile
				init.firstname = Result ["firstname"].Value;
				init.lastname = Result ["lastname"].Value;
				init.street = Result ["street"].Value;
				init.city = Result ["city"].Value;
				init.zip = Result ["zip"].Value;
				init.country = Result ["country"].Value;
				init.dob = Result ["dob"].Value;
				init.sex = Result ["sex"].Value;
				init.newsletter = Result ["newsletter"].AsBool;
				init.displayname = Result ["displayname"].Value;

				// LoggedIn
				Activate (_LoggedIn);
				Deactivate (_LoggedIn.transform.FindChild ("StartGame").gameObject);
				Deactivate (_LoggedIn.transform.FindChild ("SelectGame").gameObject);
				_LoggedIn.transform.FindChild ("Profile").transform.FindChild ("DisplayName").GetComponent<Text> ().text = init.displayname;
				WWW APIGetGame = new WWW (urlAPIGame + "?action=get_game&sid=" + init.sid);
				StartCoroutine (GetGame(APIGetGame));
				// Moves from the login layout to the logged-in layout: login and header fade out,
				// and the background switches to BGLow.
				Animator LoginAnimation = _Login.GetComponent<Animator>();
				Animator LoggedInAnimation = _LoggedIn.GetComponent<Animator>();
				Animator HeaderAnimation = _CombinedHeader.GetComponent<Animator>();
				Animator BackgroundAnimation = _Background.GetComponent<Animator>();
				LoginAnimation.SetTrigger("LoginFadeOut");
				LoggedInAnimation.SetTrigger("LoggedInFadeIn");
				HeaderAnimation.SetTrigger("CombinedHeaderFadeOut");
				BackgroundAnimation.SetTrigger("BGLow");
			} else {
				Debug.Log ("Login FALSE");
				// A refusal and a transport error fire the same status trigger, so the user sees
				// the same message for both.
				Animator LoginStatusAnimation = GameObject.Find ("_Login").transform.FindChild ("Status").GetComponent<Animator> ();
				LoginStatusAnimation.SetTrigger ("LoginStatusFadeIn");
			}
		} else {
			Debug.Log ("Request Error:" + APILogin.error);
			Animator LoginStatusAnimation = GameObject.Find ("_Login").transform.FindChild ("Status").GetComponent<Animator> ();
			LoginStatusAnimation.SetTrigger ("LoginStatusFadeIn");
		}
    }
    private IEnumerator GetGame(WWW APIGetGame)
    {
        // Started by QuickLoginRequest and LoginRequest, but not by RegisteredLoginRequest.
        yield return APIGetGame;
		if (APIGetGame.error == null) {
			Debug.Log (APIGetGame.text);
			JSONNode Result = JSON.Parse (APIGetGame.text);
			bool Request = Result ["request"].AsBool;
			// request true means a saved game exists, so SelectGame is shown and filled. Otherwise
			// StartGame is shown and gameID keeps its earlier value.
			if (Request) {
				// Activate SelectGame
				Activate (_LoggedIn.transform.FindChild ("SelectGame").gameObject);

				// load values from call
				gameID = int.Parse(Result ["game_id"].Value);
				scenarioID = int.Parse(Result ["scenario_id"].Value);
				lastturn = Result ["lastturn"].Value;
				roundNo = int.Parse(Result ["round_no"].Value);

				// display values in interface
				// load title of stage
				string title = init.GameLanguage.GetTextValue("Scenario." + scenarioID + ".Title");

				// Datum anpassen
				string[] datetime = lastturn.Split (' ');
				string[] date = datetime [0].Split ('-');

				// Each <$>name</$> placeholder in the localised template is replaced in turn, and
				// round receives roundNo as text.
				string info = init.GameLanguage.GetTextValue ("Login.Loggedin.SavedGameInformation");
				info = info.Replace ("<$>title</$>", title);
				info = info.Replace ("<$>year</$>", date [0]);
				info = info.Replace ("<$>month</$>", date [1]);
				info = info.Replace ("<$>day</$>", date [2]);
				info = info.Replace ("<$>round</$>", roundNo.ToString ());

				_LoggedIn.transform.FindChild ("SelectGame").FindChild ("LoadGame").transform.FindChild ("Info").GetComponent<Text> ().text = info;
				// The sprite is loaded from Resources at images/scenario plus the id. If no such
				// sprite exists, the Image gets null.
				_LoggedIn.transform.FindChild ("SelectGame").FindChild ("LoadGame").transform.FindChild ("Image").GetComponent<Image> ().sprite = Resources.Load <Sprite>("images/scenario" + scenarioID);
			} else {
				// Activate StartGame
				Activate (_LoggedIn.transform.FindChild ("StartGame").gameObject);
			}
			// Reached in both branches once the game request answers. A transport error leaves
			// _Start as it was.
			Deactivate (_Start);
		} else {
			Debug.Log ("Request Error:" + APIGetGame.error);
		}
    }

    // Login States
    public void LoginAnyState(){
        Animator LoginStatusAnimation = GameObject.Find("_Login").transform.FindChild("Status").GetComponent<Animator>();
        LoginStatusAnimation.SetTrigger("LoginStatusVisible");
    }
    public void doCreate(){
		// _Register is activated first because the lookup by name on the following lines needs it
		// active. Its status is reset to invisible so that an earlier error does not show.
		Activate (_Register);
		Animator LoginAnimation = _Login.GetComponent<Animator> ();
		Animator RegisterAnimation = _Register.GetComponent<Animator> ();
		Animator RegisterStatusAnimation = GameObject.Find ("_Register").transform.FindChild ("Status").GetComponent<Animator> ();
		RegisterStatusAnimation.SetTrigger ("RegisterStatusInvisible");
		LoginAnimation.SetTrigger ("LoginFadeOut");
		RegisterAnimation.SetTrigger ("RegisterFadeIn");
    }
    public void doPasswordForm(){
		// Same order as doCreate: activate the form, hide its old status, then swap the fades.
		Activate (_PasswordForm);
		Animator LoginAnimation = _Login.GetComponent<Animator>();
		Animator PasswordFormAnimation = _PasswordForm.GetComponent<Animator>();
		Animator PasswordFormStatusAnimation = GameObject.Find ("_PasswordForm").transform.FindChild ("Status").GetComponent<Animator> ();
		PasswordFormStatusAnimation.SetTrigger ("PasswordFormStatusInvisible");
		LoginAnimation.SetTrigger("LoginFadeOut");
		PasswordFormAnimation.SetTrigger("PasswordFormFadeIn");
    }
    public void aLogin(){
        Activate(GameObject.Find("_Login"));
        Animator LoginStatusAnimation = GameObject.Find("_Login").transform.FindChild("Status").GetComponent<Animator>();
        LoginStatusAnimation.SetTrigger("LoginStatusInvisible");
        // Both fields are cleared and the status hidden each time the panel is brought up.
        GameObject.Find("_Login").transform.FindChild("Email").GetComponent<InputField>().text = string.Empty;
        GameObject.Find("_Login").transform.FindChild("Password").GetComponent<InputField>().text = string.Empty;
    }
    public void dLogin(){
        Deactivate(GameObject.Find("_Login"));
    }

    // Password
    public void doPasswordReset(){
		// Reads the active object named Email. Empty input shows the status and sends no request.
		string email = GameObject.Find("Email").GetComponent<InputField>().text;
		if (email == string.Empty) {
			Animator PasswordFormStatusAnimation = GameObject.Find ("_PasswordForm").transform.FindChild ("Status").GetComponent<Animator> ();
			PasswordFormStatusAnimation.SetTrigger ("PasswordFormStatusFadeIn");
		} else {
			// A plain GET carrying only the escaped email, with no language or device data.
			WWW APIReset = new WWW(urlAPI + "?action=reset&email=" + WWW.EscapeURL (email));
			StartCoroutine(ResetRequest (APIReset));
		}
    }
    private IEnumerator ResetRequest(WWW APIReset)
    {
        yield return APIReset;
		if (APIReset.error == null) {
			Debug.Log (APIReset.text);
			JSONNode Result = JSON.Parse (APIReset.text);
			bool Request = Result ["request"].AsBool;
            // The address shown is the one echoed in the reply, wrapped in <b> tags for rich text.
            string email = Result["email"].Value;
			if (Request) {
                // Activate
				Activate (_PasswordReseted);
				GameObject.Find ("_PasswordReseted").transform.FindChild ("Information").GetComponent<Text> ().text = 
					init.GameLanguage.GetTextValue ("Login.PasswordReseted.Information").Replace ("<$>email</$>", "<b>" + email + "</b>");
				Animator PasswordFormAnimation = _PasswordForm.GetComponent<Animator>();
				Animator PasswordResetedAnimation = _PasswordReseted.GetComponent<Animator>();
				PasswordFormAnimation.SetTrigger("PasswordFormFadeOut");
				PasswordResetedAnimation.SetTrigger ("PasswordResetedFadeIn");
			} else {
				Debug.Log ("Reset False");
				Animator PasswordFormStatusAnimation = GameObject.Find ("_PasswordForm").transform.FindChild ("Status").GetComponent<Animator> ();
				PasswordFormStatusAnimation.SetTrigger ("PasswordFormStatusFadeIn");
			}
		} else {
			// A transport error only writes a log line, and the form and its status stay as they
			// are.
			Debug.Log ("Request Error:" + APIReset.error);
		}
    }

    // Password State
    public void PasswordFormAnyState(){
        Animator PasswordFormStatusAnimation = GameObject.Find("_PasswordForm").transform.FindChild("Status").GetComponent<Animator>();
        PasswordFormStatusAnimation.SetTrigger("PasswordFormStatusVisible");
    }
    public void PasswordFormCancel(){
        // Returns to login with its status hidden. The password form is only faded out here, not
        // deactivated.
        Activate(_Login);
        Animator PasswordFormAnimation = _PasswordForm.GetComponent<Animator>();
        Animator LoginAnimation = _Login.GetComponent<Animator>();
        Animator LoginStatusAnimation = GameObject.Find("_Login").transform.FindChild("Status").GetComponent<Animator>();
        LoginStatusAnimation.SetTrigger("LoginStatusInvisible");
        PasswordFormAnimation.SetTrigger("PasswordFormFadeOut");
        LoginAnimation.SetTrigger("LoginFadeIn");
    }
    public void aPasswordForm(){
        Activate(GameObject.Find("_PasswordForm"));
        Animator PasswordFormStatusAnimation = GameObject.Find("_PasswordForm").transform.FindChild("Status").GetComponent<Animator>();
        PasswordFormStatusAnimation.SetTrigger("PasswordFormStatusInvisible");
        GameObject.Find("_PasswordForm").transform.FindChild("Email").GetComponent<InputField>().text = string.Empty;
    }
    public void dPasswordForm(){
        Deactivate(GameObject.Find("_PasswordForm"));
    }

    // PasswordReseted
    public void doPasswordReseted(){
        Activate(_Login);
        Animator PasswordResetedAnimation = _PasswordReseted.GetComponent<Animator>();
        Animator LoginAnimation = _Login.GetComponent<Animator>();
        PasswordResetedAnimation.SetTrigger("PasswordResetedFadeOut");
        LoginAnimation.SetTrigger("LoginFadeIn");
    }
    public void aPasswordReseted(){
        Activate(GameObject.Find("_PasswordReseted"));
    }
    public void dPasswordReseted(){
        Deactivate(GameObject.Find("_PasswordReseted"));
    }

    // Register
    public void doRegister(){
		// The fields are read into locals, not into init. They reach init only after the server
		// accepts them.
		string email = GameObject.Find("Email").GetComponent<InputField>().text;
		string password = GameObject.Find("Password").GetComponent<InputField>().text;
		if (email == string.Empty || password == string.Empty) {
			Animator RegisterStatusAnimation = GameObject.Find ("_Register").transform.FindChild ("Status").GetComponent<Animator> ();
			RegisterStatusAnimation.SetTrigger ("RegisterStatusFadeIn");
		} else {
			WWWForm Form = new WWWForm ();
			Form.AddField ("password", password);
			// Unlike the login URL, the register URL carries no screen size.
			WWW APIRegister = new WWW (urlAPI + "?action=register&email=" + WWW.EscapeURL (email) + "&language=" + init.language
            + "&device=" + init.device.Replace(" ", "%20") + "&os=" + init.os + "&version=" + init.version.Replace(" ", "%20"), Form);
			StartCoroutine (RegisterRequest (APIRegister, email, password));
		}
    }
    private IEnumerator RegisterRequest(WWW APIRegister, string email, string password)
    {
        yield return APIRegister;
		if (APIRegister.error == null) {
			JSONNode Result = JSON.Parse (APIRegister.text);
			bool Request = Result ["request"].AsBool;
			if (Request) {
				// Save
				SecurePlayerPrefs.SetString ("email", Result ["email"].Value, init.key);
                SecurePlayerPrefs.SetString("password", Result["password"].Value, init.key);
                PlayerPrefs.Save();
				init.email = email;
				init.password = password;

				// Activate Registered and fade out Register
				Activate (_Registered);
				GameObject.Find ("_Registered").transform.FindChild ("Information").GetComponent<Text> ().text = 
					init.GameLanguage.GetTextValue ("Login.Registered.Information").Replace ("<$>email</$>", "<b>" + email + "</b>");
				Animator RegisterAnimation = _Register.GetComponent<Animator> ();
				Animator RegisteredAnimation = _Registered.GetComponent<Animator> ();
				RegisterAnimation.SetTrigger ("RegisterFadeOut");
				RegisteredAnimation.SetTrigger ("RegisteredFadeIn");
			} else {
				Debug.Log ("Register FALSE");
				Animator RegisterStatusAnimation = GameObject.Find ("_Register").transform.FindChild ("Status").GetComponent<Animator> ();
				RegisterStatusAnimation.SetTrigger ("RegisterStatusFadeIn");
			}
		} else {
			Debug.Log ("Request Error:" + APIRegister.error);
		}
    }

    // Register State
    public void RegisterAnyState(){
        Animator RegisterStatusAnimation = GameObject.Find("_Register").transform.FindChild("Status").GetComponent<Animator>();
        RegisterStatusAnimation.SetTrigger("RegisterStatusVisible");
    }
    public void RegisterCancel(){
        Activate(_Login);
        Animator RegisterAnimation = _Register.GetComponent<Animator>();
        Animator LoginAnimation = _Login.GetComponent<Animator>();
        Animator LoginStatusAnimation = GameObject.Find("_Login").transform.FindChild("Status").GetComponent<Animator>();
        LoginStatusAnimation.SetTrigger("LoginStatusInvisible");
        RegisterAnimation.SetTrigger("RegisterFadeOut");
        LoginAnimation.SetTrigger("LoginFadeIn");
    }
    public void aRegister(){
        Activate(GameObject.Find("_Register"));
        Animator RegisterStatusAnimation = GameObject.Find("_Register").transform.FindChild("Status").GetComponent<Animator>();
        RegisterStatusAnimation.SetTrigger("RegisterStatusInvisible");
        GameObject.Find("_Register").transform.FindChild("Email").GetComponent<InputField>().text = string.Empty;
        GameObject.Find("_Register").transform.FindChild("Password").GetComponent<InputField>().text = string.Empty;
    }
    public void dRegister(){
        Deactivate(GameObject.Find("_Register"));
    }

    // Registered
    public void doRegistered(){
		// Logs in with init.email and init.password as RegisterRequest left them, so this follows
		// a successful registration.
		WWWForm Form = new WWWForm ();
		Form.AddField ("password", init.password);
		WWW APIRegisteredLogin = new WWW (urlAPI + "?action=login&email=" + WWW.EscapeURL (init.email)
		                                 + "&language=" + init.language + "&screen_x=" + init.screen_x + "&screen_y=" + init.screen_y + "&device=" + init.device.Replace(" ", "%20") + "&os=" + init.os + "&version=" + init.version.Replace(" ", "%20"), Form);
		StartCoroutine(RegisteredLoginRequest(APIRegisteredLogin));
    }
	// ---------
	private IEnumerator RegisteredLoginRequest(WWW APILogin)
	{
		yield return APILogin;
		if (APILogin.error == null) {
			JSONNode Result = JSON.Parse (APILogin.text);
			bool Request = Result ["request"].AsBool;
			if (Request) {
				init.sid = Result ["sid"].Value;
				init.email = Result ["email"].Value;

				// Profile
				init.firstname = Result ["firstname"].Value;
				init.lastname = Result ["lastname"].Value;
				init.street = Result ["street"].Value;
				init.city = Result ["city"].Value;
				init.zip = Result ["zip"].Value;
				init.country = Result ["country"].Value;
				init.dob = Result ["dob"].Value;
				init.sex = Result ["sex"].Value;
				init.newsletter = Result ["newsletter"].AsBool;
				init.displayname = Result ["displayname"].Value;

				// LoggedIn
				Activate (_LoggedIn);
				// Only SelectGame is switched off and no saved game is fetched. StartGame
				// therefore stays on from Activate, and gameID is not updated.
				Deactivate (_LoggedIn.transform.FindChild ("SelectGame").gameObject);
				_LoggedIn.transform.FindChild ("Profile").transform.FindChild ("DisplayName").GetComponent<Text> ().text = init.displayname;
				Animator RegisteredAnimation = _Registered.GetComponent<Animator>();
				Animator LoggedInAnimation = _LoggedIn.GetComponent<Animator>();
				Animator HeaderAnimation = _CombinedHeader.GetComponent<Animator>();
				Animator BackgroundAnimation = _Background.GetComponent<Animator>();
				RegisteredAnimation.SetTrigger("RegisteredFadeOut");
				LoggedInAnimation.SetTrigger("LoggedInFadeIn");
				HeaderAnimation.SetTrigger("CombinedHeaderFadeOut");
				BackgroundAnimation.SetTrigger("BGLow");
			} else {
				// A refused or failed login here only logs, and the Registered panel stays up.
				Debug.Log ("RegisteredLogin FALSE");
			}
		} else {
			Debug.Log ("Request Error:" + APILogin.error);
		}
	}

    public void aRegistered(){
        Activate(GameObject.Find("_Registered"));
    }
    public void dRegistered(){
        Deactivate(GameObject.Find("_Registered"));
    }

    // LoggedIn
    public void doLogout(){
        // The stored credentials are overwritten with empty strings rather than removed. Because
        // init.email and init.password are blanked as well, doStartScreen and doBoardgame see no
        // login in this session.
        SecurePlayerPrefs.SetString ("email", string.Empty, init.key);
        SecurePlayerPrefs.SetString ("password", string.Empty, init.key);
		init.sid = string.Empty;
		init.email = string.Empty;
		init.password = string.Empty;
		init.firstname = string.Empty;
		init.lastname = string.Empty;
		init.street = string.Empty;
		init.city = string.Empty;
		init.zip = string.Empty;
		init.country = string.Empty;
		init.dob = string.Empty;
		init.sex = string.Empty;
		init.displayname = string.Empty;
		init.newsletter = false;

		// The saved game state is reset. gameID 0 makes aLoggedIn choose StartGame next time.
		scenarioID = 0;
		roundNo = 0;
		gameID = 0;
		lastturn = string.Empty;

        Activate(_Login);
        Activate(_CombinedHeader);
		Animator LoggedInAnimation = _LoggedIn.GetComponent<Animator>();
		Animator LoginAnimation = _Login.GetComponent<Animator>();
		Animator BackgroundAnimation = _Background.GetComponent<Animator>();
		Animator HeaderAnimation = _CombinedHeader.GetComponent<Animator>();
		LoggedInAnimation.SetTrigger("LoggedInFadeOut");
        LoginAnimation.SetTrigger("LoginFadeIn");
        HeaderAnimation.SetTrigger("CombinedHeaderFadeIn");
		BackgroundAnimation.SetTrigger("BGHigh");
    }
    public void aLoggedIn(){
		// gameID is set only by GetGame and cleared by doLogout. A non-zero value fades in the
		// saved game section, and 0 fades in the new game section.
		if (gameID != 0) {
			Animator SelectGameAnimation = GameObject.Find ("_LoggedIn").transform.FindChild ("SelectGame").GetComponent<Animator> ();
			SelectGameAnimation.SetTrigger ("GamesFadeIn");
		} else {
			Animator StartGameAnimation = GameObject.Find ("_LoggedIn").transform.FindChild ("StartGame").GetComponent<Animator> ();
			StartGameAnimation.SetTrigger ("GameFadeIn");
		}
    }
    public void dLoggedIn(){
        Deactivate(GameObject.Find("_LoggedIn"));
    }

    // StartGame / LoadGame
    public void doStart(){
        Deactivate(_LoggedIn);
		Activate (_WebViewBack);
		Activate (_WebView);
		// The URL is built from init's protocol, subdomain, domain and game, plus the sid.
		// StartWebView receives the result.
		_WebView.GetComponent<WebView> ().StartWebView (init.protocol + init.subdomain + "." + init.domain + "/" + init.game + "/api.php?action=new_game&sid=" + init.sid);
		// The logged URL leaves out the sid that the opened URL carries.
		Debug.Log ("call: " + init.protocol + init.subdomain + "." + init.domain + "/" + init.game + "/api.php?action=new_game");
    }
    public void doLoad(){
        Deactivate(_LoggedIn);
		Activate (_WebViewBack);
		Activate (_WebView);
		// Loads by the static gameID. If GetGame never set it, 0 is sent.
		_WebView.GetComponent<WebView> ().StartWebView (init.protocol + init.subdomain + "." + init.domain + "/" + init.game + "/api.php?sid=" + init.sid + "&action=load_game&game_id=" + gameID);
		Debug.Log ("call: " + init.protocol + init.subdomain + "." + init.domain + "/" + init.game + "/api.php?action=load_game&game_id=" + gameID);
    }

    /// <summary>
    /// Only the object and its direct children change. Deeper descendants keep their own active
    /// flags.
    /// </summary>
    void Activate(GameObject Active){
        Active.SetActive(true);
        for (int i = 0; i < Active.transform.childCount; i++){
            GameObject g = Active.transform.GetChild(i).gameObject;
            if (g != null){
                g.SetActive(true);
            }
        }
    }

    void Deactivate(GameObject Inactive){
        Inactive.SetActive(false);
        for (int i = 0; i < Inactive.transform.childCount; i++){
            GameObject g = Inactive.transform.GetChild(i).gameObject;
            if (g != null){
                g.SetActive(false);
            }
        }
    }

    public void MusicOnOff(){
        // Toggles mute. Unmuting puts the MusicOff sprite and muting puts the MusicOn sprite on
        // the Switch child of the object named MusicSwitch.
        if(Music.mute == true){
            Music.mute = false;
            GameObject.Find("MusicSwitch").transform.FindChild("Switch").GetComponent<Image>().sprite = MusicOff;
        }else{
            Music.mute = true;
            GameObject.Find("MusicSwitch").transform.FindChild("Switch").GetComponent<Image>().sprite= MusicOn;
        }
    }
}
