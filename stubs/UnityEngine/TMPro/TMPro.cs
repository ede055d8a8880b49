// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown): text as data, no mesh; written from this project's callers.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public Vector3 bottomLeft;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
    }

    // Not abstract here (it is in TMPro) so that a scene builder can add one directly.
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize = 36;

        // Characters on a plain monospaced grid (fontSize/2 wide, fontSize high) from the rect's top left.
        public TMP_TextInfo textInfo
        {
            // Rebuilt from the current text on every read; TMPro fills textInfo only when it
            // generates the text mesh.
            get
            {
                TMP_TextInfo info = new TMP_TextInfo { characterCount = m_text.Length, characterInfo = new TMP_CharacterInfo[m_text.Length + 1] };
                float x = 0, y = -fontSize;
                for (int i = 0; i < m_text.Length; i++)
                {
                    info.characterInfo[i] = new TMP_CharacterInfo { character = m_text[i], bottomLeft = new Vector3(x, y, 0) };
                    if (m_text[i] == '\n') { x = 0; y -= fontSize; } else x += fontSize / 2;
                }
                info.characterInfo[m_text.Length].bottomLeft = new Vector3(x, y, 0);
                return info;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : InputFieldBase
    {
        public TMP_Text textComponent;
        protected override void ShowText(string shown) { if (textComponent != null) textComponent.text = shown; }
    }

    public class TMP_Dropdown : DropdownBase
    {
        public TMP_Text captionText;
        protected override void ShowCaption(string caption) { if (captionText != null) captionText.text = caption; }
    }
}
