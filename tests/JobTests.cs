/*
 * Drives the login scene end to end through Scene, one test per player task, checking printed
 * pages, captured console output, PlayerPrefs and init's static fields. Each test gets its own
 * temporary data folder. Account writes the server's accounts there before Launch, and Launch
 * quits any earlier scene first, so prefs are saved and read back as across a restart. Run applies
 * commands in order and returns the page after the last one, and Panels reduces a page to its
 * visible top-level panels. The constructor resets the static values that scenes share.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, through the start's scene and commands; the scripts keep static state, so the tests run one by one.
public class JobTests : IDisposable {

    /// <summary>
    /// A fresh folder per test, since xUnit builds a new instance for each test; Dispose deletes it
    /// with all the scene saved.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "login-scene-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Console output is captured here, so the lines printed by OpenURL, Debug.Log and the server
    /// can be checked.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    Scene scene;

    /// <summary>
    /// These values are static and outlive the previous test, so each is set back; the dev and beta
    /// flags decide the subdomain at launch.
    /// </summary>
    public JobTests() {
        Console.SetOut(log);
        CultureInfo.CurrentUICulture = new CultureInfo("en");
        Screen.width = 1280;
        Screen.height = 800;
        init.dev_mode = false;
        init.beta_mode = false;
    }

    public void Dispose() {
        if (scene != null) {
            // Quitting first writes the prefs into the folder and stops the server, so nothing
            // writes there once it is deleted.
            scene.Quit();
        }
        Directory.Delete(data, true);
    }

    string Launch() {
        if (scene != null) {
            // The earlier scene's Quit saves the prefs that the new Scene loads from the same
            // folder, as a second launch of the game would.
            scene.Quit();
        }
        scene = new Scene(data);
        return scene.screen;
    }

    string Run(params string[] commands) {
        // With no commands the result stays null.
        string screen = null;
        foreach (string command in commands) {
            screen = scene.Run(command);
        }
        return screen;
    }

    // The account server knows ann@example.org, with a saved game where one is given.
    void Account(string games = "") {
        // Must run before Launch, since the server reads server.json only when it starts; games
        // become the items of the JSON array, with the field names of GameServer.Game.
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "server.json"), "{\"ann@example.org\":{\"password\":\"secret\",\"games\":[" + games + "]}}");
    }

    string LogIn() {
        return Run("doBoardgame", "type Email ann@example.org", "type Password secret", "doLogin");
    }

    static string[] Panels(string screen) {
        // Play prints each visible top-level panel as its bare path, such as "_Login", while text
        // lines contain a slash, so these lines are the shown panels in print order.
        return screen.Split('\n').Where(line => line.StartsWith("_") && !line.Contains('/')).ToArray();
    }

    [Fact]
    public void StoredValuesNeedTheirKeyAndAreNotPlainText() {
        Directory.CreateDirectory(data);
        PlayerPrefs.path = Path.Combine(data, "prefs.json");
        SecurePlayerPrefs.SetString("email", "ann@example.org", "one key");
        PlayerPrefs.Save();
        Assert.Equal("ann@example.org", SecurePlayerPrefs.GetString("email", "one key"));
        // A wrong password fails the tag check and gives empty, not garbage.
        Assert.Equal(string.Empty, SecurePlayerPrefs.GetString("email", "another key"));
        Assert.DoesNotContain("ann@example.org", File.ReadAllText(PlayerPrefs.path));
    }

    [Fact]
    public void StartUpPicksLanguageAndHost() {
        CultureInfo.CurrentUICulture = new CultureInfo("de");
        string screen = Launch();
        Assert.Contains("_Boardgame/Next/Text: WEITER", screen);
        Assert.Equal(new[] { "_Background", "_Boardgame" }, Panels(screen));
        Assert.Equal("http://", init.protocol);
        Assert.Equal("apps", init.subdomain);
        // fr is expected to show the English NEXT. Below, with both flags set the subdomain is
        // dev, with beta alone it is beta.
        CultureInfo.CurrentUICulture = new CultureInfo("fr");
        Assert.Contains("_Boardgame/Next/Text: NEXT", Launch());
        init.dev_mode = true;
        init.beta_mode = true;
        Launch();
        Assert.Equal("dev", init.subdomain);
        init.dev_mode = false;
        Launch();
        Assert.Equal("beta", init.subdomain);
    }

    [Fact]
    public void ScreenFitScalesTheViewportAndInsetsTheWebView() {
        Launch();
        Canvas viewport = GameObject.Find("Viewport").GetComponent<Canvas>();
        // All three sizes count as landscape in UniWebView.Show, and the insets are read from the
        // page after the next doStart, which shows the web view.
        Run("screen 1600 1200");
        Assert.Equal(1.25f, viewport.scaleFactor);
        Assert.Contains("insets 100 0 100 0", Run("doStart"));
        Run("screen 1920 1080");
        Assert.Equal(1.35f, viewport.scaleFactor);
        Assert.Contains("insets 29 96 29 96", Run("doStart"));
        Run("screen 1280 752");
        Assert.Equal(-24, GameObject.Find("Viewport").GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Contains("insets 0 0 0 0", Run("doStart"));
    }

    [Fact]
    public void StartScreenFollowsCounterAndStoredCredentials() {
        Account();
        // The first three launches each show the boardgame page; the doBoardgame between them,
        // saved by the next Launch, brings the fourth launch to the login.
        for (int launch = 0; launch < 3; launch++) {
            Assert.Contains("_Boardgame/Next/Text", Launch());
            Run("doBoardgame");
        }
        Assert.Contains("_Login", Panels(Launch()));
        Run("type Email ann@example.org", "type Password secret", "doLogin");
        Assert.Contains("_LoggedIn/Profile/DisplayName: ann", Launch());
        // Without server.json the stored credentials no longer log in, so the login shows again.
        File.Delete(Path.Combine(data, "server.json"));
        Assert.Contains("_Login", Panels(Launch()));
    }

    [Fact]
    public async Task BoardgameCountsAndOpensTheShop() {
        Account();
        Launch();
        Run("doAmazon");
        Assert.Contains("OpenURL https://studio.example/leaders/shop/?lang=de", log.ToString());
        Assert.Equal(new[] { "_Background", "_CombinedHeader", "_Login" }, Panels(Run("doBoardgame")));
        Assert.Equal(1, PlayerPrefs.GetInt("boardgame"));
        // With stored credentials and no answer from the server, the login is shown.
        Run("type Email ann@example.org", "type Password secret", "doLogin");
        Launch();
        // With the server stopped the stored login gets a connection error instead of an answer.
        await scene.server.StopAsync();
        Assert.Equal(new[] { "_Background", "_CombinedHeader", "_Login" }, Panels(Run("doBoardgame")));
    }

    [Fact]
    public void LoginShowsStatusOrReachesTheLobby() {
        Account();
        Launch();
        // Empty fields give the status triggers, and so does a wrong password.
        Assert.Contains("LoginStatusFadeIn LoginStatusVisible", Run("doBoardgame", "doLogin"));
        Assert.Contains("LoginStatusFadeIn", Run("type Email ann@example.org", "type Password wrong", "doLogin"));
        string screen = Run("type Password secret", "doLogin");
        Assert.Contains("_LoggedIn/Profile/DisplayName: ann", screen);
        Assert.Contains("_LoggedIn/StartGame/Info: Start your first game.", screen);
        // Both credentials are stored encrypted under init.key.
        Assert.Equal("ann@example.org", SecurePlayerPrefs.GetString("email", init.key));
        Assert.Equal("secret", SecurePlayerPrefs.GetString("password", init.key));
    }

    [Fact]
    public void LobbyShowsTheSavedGame() {
        Account();
        Launch();
        LogIn();
        // doStart makes a new game on the server, scenario 1, round 1, last turn now, which the
        // lobby shows after a relaunch.
        Run("doStart");
        Launch();
        string screen = Run("doBoardgame");
        Assert.Contains("_LoggedIn/SelectGame/LoadGame/Info: Scenario 1, last turn on " + DateTime.Now.ToString("yyyy-MM-dd") + ", round 1", screen);
        Assert.Contains("_LoggedIn/SelectGame/LoadGame/Image: scenario1", screen);
    }

    [Fact]
    public void PasswordResetChecksTheEmail() {
        Account();
        Launch();
        Assert.Contains("PasswordFormStatusFadeIn", Run("doBoardgame", "doPasswordForm", "doPasswordReset"));
        Assert.Contains("PasswordFormStatusFadeIn", Run("type Email bob@example.org", "doPasswordReset"));
        Assert.Contains("_PasswordReseted/Information: A new password is on its way to <b>ann@example.org</b>.", Run("type Email ann@example.org", "doPasswordReset"));
        Assert.Contains("_Login", Panels(Run("doPasswordReseted")));
        Assert.Contains("_Login", Panels(Run("doPasswordForm", "PasswordFormCancel")));
    }

    [Fact]
    public void RegisterCreatesAnAccountAndLogsIn() {
        Account();
        Launch();
        Assert.Contains("RegisterStatusFadeIn", Run("doBoardgame", "doCreate", "doRegister"));
        Assert.Contains("RegisterStatusFadeIn", Run("type Email ann@example.org", "type Password other", "doRegister"));
        Assert.Contains("_Registered/Information: Your account <b>bob@example.org</b> has been created.", Run("type Email bob@example.org", "type Password other", "doRegister"));
        Assert.Contains("_LoggedIn/Profile/DisplayName: bob", Run("doRegistered"));
        Assert.Contains("_Login", Panels(Run("doLogout", "doCreate", "RegisterCancel")));
    }

    [Fact]
    public void LogoutForgetsTheCredentials() {
        Account();
        Launch();
        LogIn();
        Assert.Contains("_Login", Panels(Run("doLogout")));
        Assert.Equal(string.Empty, init.displayname);
        Launch();
        Assert.Equal(string.Empty, init.email);
        Assert.Contains("_Login", Panels(Run("doBoardgame")));
    }

    [Fact]
    public void NewAndSavedGameOpenInTheWebView() {
        Account("{\"game_id\":7,\"scenario_id\":1,\"lastturn\":\"2026-11-30 18:05:00\",\"round_no\":4}");
        Launch();
        Assert.Contains("LoadGame/Info: Scenario 1, last turn on 2026-11-30, round 4", LogIn());
        Assert.Contains("page: <html><body>Game 7: scenario 1, round 4", Run("doLoad"));
        string screen = Run("doStart");
        Assert.Contains("action=new_game&sid=" + init.sid, screen);
        // Game ids are counted over all accounts: the highest, 7, plus one gives 8.
        Assert.Contains("page: <html><body>Game 8: scenario 1, round 1", screen);
        // The server knows no such session and answers 404, which the scene logs.
        init.sid = "unknown";
        Run("doStart");
        Assert.Contains("Something wrong in webview loading: 404 Not Found", log.ToString());
    }

    [Fact]
    public void WebViewTakesMessagesAndCloses() {
        Launch();
        // message hands the address to the view as if the page had opened it.
        Run("doStart", "message uniwebview://move?to=3");
        Assert.Contains("uniwebview://move?to=3", log.ToString());
        Assert.Contains("web view: closed", Run("close"));
    }

    [Fact]
    public void MusicSwitchesBothWays() {
        Launch();
        // The switch starts with MusicOff, so the first press mutes and shows MusicOn, and the
        // second turns both back.
        string screen = Run("MusicOnOff");
        Assert.Contains("music: muted", screen);
        Assert.Contains("MusicSwitch/Switch: MusicOn", screen);
        screen = Run("MusicOnOff");
        Assert.Contains("music: on", screen);
        Assert.Contains("MusicSwitch/Switch: MusicOff", screen);
    }
}
