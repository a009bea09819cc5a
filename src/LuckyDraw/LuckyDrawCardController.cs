/*
 * An empty component; its Awake does nothing.
 */
using UnityEngine;

using MH;

namespace LuckyDraw
{
	public class LuckyDrawCardController : MonoBehaviour
	{
		void Awake()
		{

		}
	}
}
