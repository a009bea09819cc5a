/*
 * Places two reveal lights at the screen position of the touched brick and turns each on when
 * asked.
 */
using UnityEngine;

namespace LuckyDraw
{
	public class LuckyDrawFPShowAllBricks : MonoBehaviour
	{
		public GameObject firstLight;
		public GameObject secondLight;

		public void Setup(Vector3 pos)
		{
			// Each light keeps the brick's viewport x and y, with depth taken from firstLight's z
			// offset to the draw camera, and both are converted back to world space.
			var cam = LuckyDraw.LuckyDrawManager.GetInstance().cameraInstance.cameraInstance;

			pos = cam.WorldToViewportPoint(pos);

			var pos1 = pos;
			pos1.z = -(firstLight.transform.position.z - cam.transform.position.z);
			pos1 = cam.ViewportToWorldPoint(pos1);
			firstLight.transform.position = pos1;

			var pos2 = pos;
			pos2.z = -(firstLight.transform.position.z - cam.transform.position.z);
			pos2 = cam.ViewportToWorldPoint(pos2);
			secondLight.transform.position = pos2;
		}

		public void PlayFirstLight()
		{
			firstLight.SetActive(true);
		}

		public void PlaySecondLight()
		{
			secondLight.SetActive(true);
		}
	}
}
