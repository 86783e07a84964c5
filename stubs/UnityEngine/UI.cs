// Stand-in for Unity's UI module (UnityEngine.UI): graphics that hold their text and colour, laid out
// in a RectTransform. Nothing is drawn. Not Unity.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }
}

namespace UnityEngine.EventSystems
{
    // The plug-ins import this namespace and use nothing from it.
    internal static class NamespaceMarker { }
}
