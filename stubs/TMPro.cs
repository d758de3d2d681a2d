// Stand-in for Unity's TextMeshPro (TMPro): a text and an input field that only hold their text; nothing is drawn.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
