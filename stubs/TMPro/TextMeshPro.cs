// Stand-in for TextMesh Pro (TMPro.TextMeshPro): a text renderer kept as state (text, colour).
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        [SerializeField] Color m_fontColor = Color.white;

        public string text { get { return m_text; } set { m_text = value; } }
        public Color color { get { return m_fontColor; } set { m_fontColor = value; } }
    }
}
