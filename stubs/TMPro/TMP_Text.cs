// Stand-in for TextMeshPro's TMP_Text: the base of TMP texts; holds its text and font size, draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        public float fontSize { get; set; } = 36f;
    }
}
