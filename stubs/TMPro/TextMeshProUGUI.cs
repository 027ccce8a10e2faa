// Stand-in for TextMeshPro (TMPro), written for this game's calls.
namespace TMPro
{
    /// <summary>TextMeshPro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
