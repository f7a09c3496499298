/*
 * Opens the URL stored in the inspector field through Unity's Application.OpenURL.
 */
using EditorExtensions.Attributes;
using UnityEngine;

public class OpenHyperlinks : MonoBehaviour
{
    [SerializeField] private string _hyperlink;
    
    public void OpenHyperlink()
    {
        Application.OpenURL( _hyperlink);
    }
}
