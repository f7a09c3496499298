/*
 * Shows or hides the badge by activating or deactivating its own GameObject, and with it every
 * child.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace UI.Notification
{
    public class NotificationSign : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
    
}
