// Stand-in for TextMeshPro's UI label: it keeps its text, and draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
