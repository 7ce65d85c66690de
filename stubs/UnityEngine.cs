// Stand-in for the Unity engine (UnityEngine): only the members that the login scene's scripts and their host call,
// doing the engine's part in a plain .NET process. Nothing is rendered, played or animated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine {

    public class Component {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component {
        // Runs the coroutine to its end; a WWW that it yields has finished its request already.
        public void StartCoroutine(IEnumerator routine) {
            while (routine.MoveNext()) { }
        }
    }

    public class GameObject {
        static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public readonly string name;
        public readonly Transform transform = new Transform();
        public bool activeSelf = true;

        public GameObject(string name) {
            this.name = name;
            transform.gameObject = this;
            scene.Add(this);
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // By name over the whole scene, among the objects that are active with all their parents.
        public static GameObject Find(string name) {
            return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static void Destroy(GameObject obj) { scene.Remove(obj); }
        public static void Destroy(Component component) { component.gameObject.components.Remove(component); }
    }

    public class Transform : Component {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent {
            get { return parentTransform; }
            set { parentTransform = value; value.children.Add(this); }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        // A direct child by name, inactive ones too.
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
    }

    public class RectTransform : Component {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Canvas : Component {
        public float scaleFactor = 1;
    }

    public class Animator : Component {
        // Every trigger of every Animator in the order given, for the host to play the clips' events.
        public static readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class AudioSource : Component {
        public bool mute;
    }

    public class Sprite {
        public string name;
    }

    public class TextAsset {
        public string text;
    }

    public struct Vector2 {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 { }
    public struct Vector4 { }
    public struct Color32 { }
    public struct Rect { }

    // THE DEVICE
    public static class Screen {
        public static int width = 1280;
        public static int height = 800;
    }

    public static class SystemInfo {
        public static readonly string operatingSystem = RuntimeInformation.OSDescription;
        public static readonly string deviceModel = Environment.MachineName;
    }

    public static class Application {
        // The device's browser: the address is printed.
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // Kept in a JSON file, so that a later launch reads what an earlier one saved.
    public static class PlayerPrefs {
        static Dictionary<string, string> prefs = new Dictionary<string, string>();
        static string file;

        // Setting the file reads what was saved there.
        public static string path {
            get { return file; }
            set {
                file = value;
                prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }
        }

        public static int GetInt(string key) { return int.Parse(GetString(key, "0")); }
        public static void SetInt(string key, int value) { prefs[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { return prefs.GetValueOrDefault(key, defaultValue); }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(prefs)); }
    }

    // Files in the Resources folder beside the program, found by their path without the extension.
    public static class Resources {
        public static T Load<T>(string path) where T : class {
            string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path)), Path.GetFileName(path) + ".*");
            if (files.Length == 0) {
                return null;
            }
            if (typeof(T) == typeof(Sprite)) {
                return new Sprite { name = Path.GetFileName(path) } as T;
            }
            return new TextAsset { text = File.ReadAllText(files[0]) } as T;
        }
    }

    // A real HTTP GET, finished when the constructor returns.
    public class WWW {
        // Host names under .localhost reach this machine's loopback address (RFC 6761).
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler {
            ConnectCallback = async (context, token) => {
                string host = context.DnsEndPoint.Host.EndsWith(".localhost") ? "localhost" : context.DnsEndPoint.Host;
                Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                await socket.ConnectAsync(host, context.DnsEndPoint.Port, token);
                return new NetworkStream(socket, true);
            }
        });

        public string text;
        public string error;

        public WWW(string url) : this(url, null) { }

        // With a form it is a POST of the form's fields, else a GET.
        public WWW(string url, WWWForm form) {
            try {
                HttpResponseMessage response = (form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form.fields))).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            } catch (Exception e) {
                error = e.GetBaseException().Message;
            }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm {
        public readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }
}
