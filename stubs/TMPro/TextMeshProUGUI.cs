// Stand-in for TextMesh Pro's text components: TMP_Text and TextMeshProUGUI hold their text (no
// rendering); colour comes from UnityEngine.UI.Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
