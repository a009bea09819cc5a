/*
 * Calls updateCallback every frame while the left mouse button is held down.
 */
using UnityEngine;

public class OnPressButton : MonoBehaviour
{
    public SimpleCallback updateCallback = null;

    void Update()
    {
        if(Input.GetMouseButton(0))
        {
            if(updateCallback != null)
                updateCallback.SendCallback();
        }
    }
}
