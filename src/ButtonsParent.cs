/*
 * Shows or hides all direct children of this object at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonsParent : MonoBehaviour
{
	List<GameObject> buttons = new List<GameObject>();

    private void Awake()
    {
        // Only the direct children present at Awake are collected; children added later are not
        // toggled.
        for(int i = 0; i < transform.childCount; i++)
        {
            buttons.Add(transform.GetChild(i).gameObject);
        }
    }

    public void Show()
    {
        buttons?.ForEach(btn =>
        {
            btn?.SetActive(true);
        });
    }

    public void Hide()
    {
        buttons?.ForEach(btn =>
        {
            btn?.SetActive(false);
        });
    }
}
