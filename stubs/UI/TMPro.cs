// Stand-in for TextMesh Pro's text and dropdown: they keep their text and options; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center = 514
    }

    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; }
        public TMP_FontAsset font { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>TextMesh Pro's dropdown behaves as uGUI's: options, the selected index and its event.</summary>
    public class TMP_Dropdown : Dropdown
    {
    }
}
