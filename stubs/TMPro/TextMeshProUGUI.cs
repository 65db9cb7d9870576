// Stand-in for TextMeshPro's TextMeshProUGUI: a UI text that holds its text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
