// Stand-in for TextMeshPro's TextMeshPro: a text in the world that holds its text.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
