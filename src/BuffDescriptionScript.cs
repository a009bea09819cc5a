/*
 * While pressed, shows the description of the first BuffUiScript on this object or its children,
 * inactive ones included, and hides it on release.
 */
using UnityEngine;

public class BuffDescriptionScript : MonoBehaviour
{
    public GameObject goDescription;
    public UILabel textDescription;

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            textDescription.text = GetComponentInChildren<BuffUiScript>(true).description;
            goDescription.SetActive(true);
        }
        else
        {
            HideDescription();
        }
    }

    public void HideDescription()
    {
        goDescription.SetActive(false);
    }
}
