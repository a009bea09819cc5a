/*
 * PlayOneShot restarts the one-shot object by deactivating and then reactivating it.
 */
using UnityEngine;

public class FeverEffect : MonoBehaviour
{
    public GameObject goOneShot;

    public void PlayOneShot()
    {
        goOneShot.SetActive(false);
        goOneShot.SetActive(true);
    }
}
