// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Text, Image, RawImage): data only, nothing is drawn; written from this project's callers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        internal bool colorset; // the code set the colour: the console's show lists such an Image
        public Color color { get { return m_Color; } set { m_Color = value; colorset = true; } }
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class HorizontalLayoutGroup : UIBehaviour { }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1, preferredWidth = -1;
    }
}
