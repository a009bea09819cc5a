/*
 * Hides the platform child by parking it at local x = 100, and shows it by sliding it from y = -7
 * up to y = 0 at x = 0 over the given duration, one step per frame.
 */
using UnityEngine;

using System.Collections;

public class CardBackground : MonoBehaviour
{
    public Transform bg;
    public Transform platform;

    public void HidePlatform()
    {
        platform.localPosition = new Vector3(100, 0, 0);
    }

    public IEnumerator ShowPlatform(float duration)
    {
        float progress = 0;
        Vector3 pos = platform.localPosition;
        pos.x = 0;
        pos.y = -7;

        float startY = pos.y;

        while (progress < 1)
        {
            pos.y = GameMaths.Linear(startY, 0, progress);

            platform.localPosition = pos;
            
            yield return 1;

            progress += Time.deltaTime / duration;
        }

        // The loop can end with progress past 1, so this final assignment makes sure the platform
        // lands exactly at y = 0.
        pos.y = 0;
        platform.localPosition = pos;
    }
}
