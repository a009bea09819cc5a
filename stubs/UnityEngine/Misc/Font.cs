// Stand-in for UnityEngine.Font and FontStyle: a named font asset.
namespace UnityEngine
{
    public class Font : Object { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
