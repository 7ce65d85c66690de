// Stand-in for TextMesh Pro (TMPro): the text component the scripts fill in and the type that TMPro_Types.cs uses.
using UnityEngine;

namespace TMPro {

    public class TextMeshPro : Component {
        public string text = "";
    }

    public struct Extents {
        public Vector2 min;
        public Vector2 max;
    }
}
