// Stand-in for Unity's UI (UnityEngine.UI): the text, image and input field that the game fills.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount;
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }
}
