using UnityEngine;

// On the tower ground's fever mode effect (TowerGround.feverModeEffect): a burst on each merge during the fever.
public class FeverEffect : MonoBehaviour
{
    public GameObject goOneShot;

    public void PlayOneShot()
    {
        goOneShot.SetActive(false);
        goOneShot.SetActive(true);
    }
}
