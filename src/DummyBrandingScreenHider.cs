/*
 * Hide turns off the GameObject this component sits on.
 */
using UnityEngine;

public class DummyBrandingScreenHider : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
