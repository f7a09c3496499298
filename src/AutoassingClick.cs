/*
 * Forwards taps on this object's Button to Character.Instance.OnTap and hides the branding screen
 * when that call returns true.
 */
using BombIt;
using UnityEngine;
using UnityEngine.UI;

public class AutoassingClick : MonoBehaviour
{
    private Character character => Character.Instance;

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(OnTap);
    }

    void OnTap()
    {
        if (character.OnTap())
        {
            GUIManager.Instance.BrandingScreen.Hide();
        }
        
    }
}
