// Stand-in for SmartLocalization's LanguageManager: loads a language's resx file from Resources/Localization
// and hands out its texts.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization {

    public class LanguageManager {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        public static readonly LanguageManager Instance = new LanguageManager();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        public void ChangeLanguage(string languageCode) {
            XElement root = XElement.Parse(Resources.Load<TextAsset>("Localization/Language." + languageCode).text);
            texts = root.Elements("data").ToDictionary(data => (string)data.Attribute("name"), data => (string)data.Element("value"));
            if (OnChangeLanguage != null) {
                OnChangeLanguage(this);
            }
        }

        public string GetTextValue(string key) { return texts.GetValueOrDefault(key); }
    }
}
