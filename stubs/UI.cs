// Stand-ins for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): they hold what is shown.
namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
        public float maxValue;
    }

    public class Image : Component
    {
        public float fillAmount = 1f;
        public Color color = new Color { a = 1f };
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
