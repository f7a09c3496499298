/*
 * Base class for screens that track whether they are shown. Toggle switches between Show and Hide,
 * then fires the static ToggleScreen signal so that listeners can check ActiveNow again.
 */
using SignalsFramework;
using UI;
using UnityEngine;
using UniRx;

public class ParentScreen : MonoBehaviour
{
    public static Signal ToggleScreen = new Signal();
    internal bool ActiveNow;
  
    public virtual void Show()
    {
        ActiveNow = true;
    }

    public virtual void Hide()
    {
        ActiveNow = false;
    }

    public virtual void Toggle()
    {
        if (ActiveNow)
        {
            Hide();
        }
        else
        {
            Show();
        }
        
        // The signal fires after Show or Hide, so listeners read the new ActiveNow value.
        ToggleScreen.Fire();
    }
}
