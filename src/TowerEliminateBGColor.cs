/*
 * Gives static access to one renderer that starts hidden. OnOffFinish shows or hides it, and it
 * does nothing while no instance is awake or after that instance is destroyed.
 */
using UnityEngine;

public class TowerEliminateBGColor : MonoBehaviour
{
    static TowerEliminateBGColor _instance;

    Renderer _renderer;

    void Awake()
    {
        _instance = this;
        _renderer = GetComponent<Renderer>();
        _renderer.enabled = false;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void OnOffFinish(bool isOn)
    {
        if (_instance == null)
        {
            return;
        }
        _instance._renderer.enabled = isOn;
    }
}
