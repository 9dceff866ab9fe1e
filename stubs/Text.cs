// Stand-in for the text library (TMPro): a label is only its text.
namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text;
    }
}
