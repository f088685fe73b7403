// Stand-in for the Unity engine (UnityEngine): UI state holders (UnityEngine.UI, TMPro). Not the real engine; it lets the game's code run.
namespace UnityEngine
{
    /// <summary>
    /// Only UpperCenter of Unity's nine anchors is defined; its value 1 matches Unity's numbering.
    /// </summary>
    public enum TextAnchor
    {
        UpperCenter = 1
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        private float fillAmountValue = 1f;

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        private string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        private string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }
    }
}
