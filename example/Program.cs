// The start: does Unity's part for the login scene on the stand-ins. It starts the stand-in server, builds the scene's
// objects in code, calls Start and Update, plays the animation clips' events and takes button presses from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the login scene as plain objects and drives it one step at a time. The constructor wires
/// UIManager and plays the opening. Each Run applies one command, sends Update to the behaviours
/// and plays the triggers that followed. Every step returns the page of what is visible.
/// </summary>
public class Scene {

    // Every object of the scene by its path; the components follow from the names.
    static readonly string[] paths = {
        "Viewport", "Clean", "_Background", "_Start", "_CombinedHeader", "_SelectLogin", "_Complement", "WebViewBack", "WebView", "MusicSwitch/Switch", "Manager",
        "_Boardgame/Next/Text", "_Boardgame/Amazon/Text", "_Boardgame/Headline",
        "_Login/Status/Text", "_Login/Email/Placeholder", "_Login/Password/Placeholder", "_Login/PasswordForgotten/TextMeshPro", "_Login/Login/Text", "_Login/Create/Text",
        "_PasswordForm/Status/Text", "_PasswordForm/Information", "_PasswordForm/Email/Placeholder", "_PasswordForm/Submit/Text", "_PasswordForm/Cancel/TextMeshPro",
        "_PasswordReseted/Information", "_PasswordReseted/Next/Text",
        "_Register/Status/Text", "_Register/Email/Placeholder", "_Register/Password/Placeholder", "_Register/Register/Text", "_Register/Cancel/TextMeshPro",
        "_Registered/Information", "_Registered/Next/Text",
        "_LoggedIn/Profile/Logout/TextMeshPro", "_LoggedIn/Profile/DisplayName",
        "_LoggedIn/StartGame/Headline", "_LoggedIn/StartGame/Info", "_LoggedIn/StartGame/Start/Text",
        "_LoggedIn/SelectGame/NewGame/Headline", "_LoggedIn/SelectGame/NewGame/Info", "_LoggedIn/SelectGame/NewGame/Start/Text",
        "_LoggedIn/SelectGame/LoadGame/Headline", "_LoggedIn/SelectGame/LoadGame/Info", "_LoggedIn/SelectGame/LoadGame/Continue/Text", "_LoggedIn/SelectGame/LoadGame/Image"
    };
    /// <summary>
    /// Last path segments that get a Text component in Add; such an object is printed on every page
    /// while active, even when its text is empty.
    /// </summary>
    static readonly string[] texts = { "Text", "Headline", "Information", "Placeholder", "Info", "DisplayName" };
    // The clips' events that do not follow the names XFadeIn (aX), XFadeOut (dX) and XStatusFadeIn (XAnyState).
    static readonly Dictionary<string, string> events = new Dictionary<string, string> { { "BGStart", "doStartLogo" }, { "StartLogo", "doLogo" }, { "StartFadeOut", "doStartScreen" } };

    /// <summary>
    /// Keyed by full path, such as "_Login/Email/Placeholder"; Add looks here first, so a parent
    /// shared by several paths is created once, and Play walks it to print the page.
    /// </summary>
    readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Send calls Start and Update on these in array order: init before UIManager, the web view
    /// components last.
    /// </summary>
    readonly MonoBehaviour[] behaviours;
    public readonly WebApplication server;
    public readonly UIManager ui;
    public readonly string screen;

    // A launch: the data folder holds the PlayerPrefs file and the server's data.
    public Scene(string data) {
        // The folder must exist before PlayerPrefs and the server use files in it. Setting
        // PlayerPrefs.path also loads the prefs saved there, so it comes before any script reads
        // them.
        Directory.CreateDirectory(data);
        PlayerPrefs.path = Path.Combine(data, "PlayerPrefs.json");
        server = GameServer.Start(data);
        string address = server.Urls.First();
        init.http = true;
        init.domain = "localhost:" + new Uri(address).Port;
        // A new process starts with these.
        UIManager.gameID = 0;
        init.navigationbar = false;
        // The trigger list is static, so triggers left by an earlier scene in the same process
        // would otherwise be played on this one's first page.
        Animator.triggers.Clear();

        // Add creates missing parents itself, so "_Boardgame/Next/Text" also makes "_Boardgame"
        // and "_Boardgame/Next".
        foreach (string path in paths) {
            Add(path);
        }
        objects["Viewport"].AddComponent<RectTransform>();
        objects["Viewport"].AddComponent<Canvas>();
        GameObject manager = objects["Manager"];
        ui = manager.AddComponent<UIManager>();
        behaviours = new MonoBehaviour[] { manager.AddComponent<init>(), ui, objects["WebView"].AddComponent<WebView>(), objects["WebView"].AddComponent<UniWebView>() };
        // Each public GameObject field of UIManager gets the active object named like the field,
        // or else like the field without leading underscores, or null. Names such as Text recur
        // under many paths, and Find returns the first one created. This runs after every object
        // exists and before any is deactivated, since Find skips inactive objects.
        foreach (FieldInfo field in typeof(UIManager).GetFields().Where(f => f.FieldType == typeof(GameObject))) {
            field.SetValue(ui, GameObject.Find(field.Name) ?? GameObject.Find(field.Name.TrimStart('_')));
        }
        ui.Music = manager.AddComponent<AudioSource>();
        ui.MusicOn = new Sprite { name = "MusicOn" };
        ui.MusicOff = new Sprite { name = "MusicOff" };
        // Play prints the sprite name for the switch, as its Image carries no text.
        objects["MusicSwitch/Switch"].GetComponent<Image>().sprite = ui.MusicOff;
        ui.urlAPI = address + "/account/api.php";
        // The game path comes from init.game and matches the server's /{game}/api.php route.
        ui.urlAPIGame = address + "/" + init.game + "/api.php";

        // Every Start runs before the first Update, as in Unity. doStartClean is called before
        // Play, so the triggers it sets show on the first page.
        Send("Start");
        Send("Update");
        ui.doStartClean();
        screen = Play();
    }

    /// <summary>
    /// Returns the object for a path, creating it and any missing ancestors; components follow from
    /// the last segment only. For "MusicSwitch/Switch" the slash is at 11, the parent is
    /// Add("MusicSwitch") and "Switch" gets an Image. Without a slash LastIndexOf gives -1, so the
    /// whole path is the name and there is no parent.
    /// </summary>
    GameObject Add(string path) {
        GameObject obj;
        if (objects.TryGetValue(path, out obj)) {
            return obj;
        }
        int slash = path.LastIndexOf('/');
        Transform parent = slash > 0 ? Add(path.Substring(0, slash)).transform : null;
        string name = path.Substring(slash + 1);
        obj = new GameObject(name);
        if (parent != null) {
            obj.transform.parent = parent;
        }
        if (texts.Contains(name)) {
            obj.AddComponent<Text>();
        }
        if (name == "TextMeshPro") {
            obj.AddComponent<TextMeshPro>();
        }
        if (name == "Email" || name == "Password") {
            obj.AddComponent<InputField>();
        }
        if (name == "Switch" || name == "Image") {
            obj.AddComponent<Image>();
        }
        // Every Animator's triggers go into the one shared list that Play reads.
        if (name.StartsWith("_") || name == "Status" || name == "StartGame" || name == "SelectGame") {
            obj.AddComponent<Animator>();
        }
        objects[path] = obj;
        return obj;
    }

    // A line typed by the player: a UIManager button, type NAME TEXT, screen W H, message ADDRESS or close.
    public string Run(string command) {
        // At most three parts, so typed text keeps its spaces: "type Email a b" sets "a b".
        string[] words = command.Split(' ', 3);
        UniWebView view = objects["WebView"].GetComponent<UniWebView>();
        MethodInfo button = typeof(UIManager).GetMethod(words[0]);
        // These four words are tested before the UIManager lookup, so a UIManager method of the
        // same name cannot be run as a command.
        if (words[0] == "type") {
            // Find picks the first active object of that name, which is the field on the panel now
            // shown, since the fields of hidden panels are inactive with their parents.
            GameObject.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
        } else if (words[0] == "screen") {
            Screen.width = int.Parse(words[1]);
            Screen.height = int.Parse(words[2]);
        } else if (words[0] == "message") {
            view.ReceiveMessage(words[1]);
        } else if (words[0] == "close") {
            view.Close();
        } else if (button != null) {
            button.Invoke(ui, null);
        } else {
            // An unknown command returns at once, with no Update and no page.
            return "unknown command: " + command + "\n";
        }
        Send("Update");
        return Play();
    }

    /// <summary>
    /// Looked up per behaviour by name, private methods too, as Unity calls them; a behaviour
    /// without the method is skipped.
    /// </summary>
    void Send(string message) {
        foreach (MonoBehaviour behaviour in behaviours) {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) {
                method.Invoke(behaviour, null);
            }
        }
    }

    // Plays the events of the clips that the triggers start, until none is left, then prints the screen.
    string Play() {
        List<string> played = new List<string>();
        // A queue in arrival order: a clip method may set further triggers, and these are played
        // in the same loop before the page is printed.
        while (Animator.triggers.Count > 0) {
            string trigger = Animator.triggers[0];
            Animator.triggers.RemoveAt(0);
            played.Add(trigger);
            // The fixed names come first, and StatusFadeIn is tested before FadeIn because it also
            // ends in FadeIn. LoginStatusFadeIn gives LoginAnyState, LoginFadeIn gives aLogin,
            // LoginFadeOut gives dLogin. Any other trigger gives an empty name, finds no method
            // and is only listed.
            string clip = events.ContainsKey(trigger) ? events[trigger]
                : trigger.EndsWith("StatusFadeIn") ? trigger.Replace("StatusFadeIn", "AnyState")
                : trigger.EndsWith("FadeIn") ? "a" + trigger.Replace("FadeIn", "")
                : trigger.EndsWith("FadeOut") ? "d" + trigger.Replace("FadeOut", "") : "";
            MethodInfo method = typeof(UIManager).GetMethod(clip);
            if (method != null) {
                method.Invoke(ui, null);
            }
        }
        StringWriter page = new StringWriter();
        page.WriteLine("animations: " + string.Join(" ", played));
        foreach (KeyValuePair<string, GameObject> entry in objects.Where(e => e.Value.activeInHierarchy)) {
            GameObject obj = entry.Value;
            Sprite sprite = obj.GetComponent<Image>() == null ? null : obj.GetComponent<Image>().sprite;
            // The first of Text, TextMeshPro, InputField and sprite name gives the line. An object
            // with none of them is printed as its bare path only if that path has one segment
            // starting with an underscore, which marks a visible panel.
            string text = obj.GetComponent<Text>() != null ? obj.GetComponent<Text>().text
                : obj.GetComponent<TextMeshPro>() != null ? obj.GetComponent<TextMeshPro>().text
                : obj.GetComponent<InputField>() != null ? obj.GetComponent<InputField>().text
                : sprite != null ? sprite.name : null;
            if (text != null) {
                page.WriteLine(entry.Key + ": " + text);
            } else if (entry.Key.StartsWith("_") && !entry.Key.Contains('/')) {
                page.WriteLine(entry.Key);
            }
        }
        page.WriteLine("music: " + (ui.Music.mute ? "muted" : "on"));
        UniWebView view = objects["WebView"].GetComponent<UniWebView>();
        // After close the UniWebView component is gone, so GetComponent gives null; a view without
        // a url prints nothing.
        if (view == null) {
            page.WriteLine("web view: closed");
        } else if (view.url != null) {
            page.WriteLine("web view: " + view.url + " insets " + view.insets.top + " " + view.insets.left + " " + view.insets.bottom + " " + view.insets.right);
            page.WriteLine("page: " + (view.page.error ?? view.page.text));
        }
        return page.ToString();
    }

    // Saves PlayerPrefs as Unity does on quitting, stops the server and clears the scene.
    public void Quit() {
        PlayerPrefs.Save();
        server.StopAsync().Wait();
        // Destroy takes each object out of the static list that Find searches, so a later scene in
        // the same process does not find these.
        foreach (GameObject obj in objects.Values) {
            GameObject.Destroy(obj);
        }
    }

    static void Main(string[] args) {
        Scene scene = new Scene(args.Length > 0 ? args[0] : "data");
        Console.Write(scene.screen);
        string line;
        // Reading stops at the end of input or at the line quit; Quit then saves the prefs.
        while ((line = Console.ReadLine()) != null && line != "quit") {
            Console.Write(scene.Run(line));
        }
        scene.Quit();
    }
}
