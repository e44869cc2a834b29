// Stand-in for Unity's engine (UnityEngine.UI): Graphic, MaskableGraphic, Text and Image as plain holders (nothing is drawn).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; }
    }

    public class Image : MaskableGraphic { }
}
