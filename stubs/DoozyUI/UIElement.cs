// Stand-in for the DoozyUI animation asset's UIElement: showing or hiding it shows or hides its
// object (the animation itself is not played).
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public void Show(bool instantAction)
        {
            gameObject.SetActive(true);
        }

        public void Hide(bool instantAction)
        {
            gameObject.SetActive(false);
        }
    }
}
