// Stand-in for TextMeshPro (TMPro): text components that only hold their text and colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        [SerializeField] Color m_color = Color.white;

        public string text { get => m_text; set => m_text = value; }
        public Color color { get => m_color; set => m_color = value; }
        public float alpha { get => m_color.a; set => m_color.a = value; }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
