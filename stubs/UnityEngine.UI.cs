// Stand-in for Unity's UI (UnityEngine.UI): the texts, input fields and images that the scripts fill in.
namespace UnityEngine.UI {

    public class Text : Component {
        public string text = "";
    }

    public class InputField : Component {
        public string text = "";
    }

    public class Image : Component {
        public Sprite sprite;
    }
}
