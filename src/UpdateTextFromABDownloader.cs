/*
 * Each frame, copies the AssetsBundleDownloader instance's state into the assigned UI Text.
 */
using UnityEngine;


public class UpdateTextFromABDownloader : MonoBehaviour {
    public UnityEngine.UI.Text _text;
    private void Update() {
        _text.text = AssetsBundleDownloader.GetInstance().state;
    }
}
