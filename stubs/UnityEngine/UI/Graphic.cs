// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Text): colour and
// raycast-target state on a RectTransform; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        // Unity's UI components start here; subclasses override it (ImageForHoleRaycast).
        protected virtual void Awake()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }
    }
}
