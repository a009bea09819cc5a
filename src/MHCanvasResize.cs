/*
 * Sets the NGUI root's manual reference size once in Awake, using the aspect class chosen by
 * YPData, and resizes the optional container widget to match. A 3:4 class gets a fixed 768x1024.
 * Other classes get either a width scaled to keep 1136 height or fit-width mode. Screens at 9:16
 * or narrower then take a fixed 640x1136. Every other case falls through to the content size from
 * GameMaths, with the width capped.
 */
using UnityEngine;

public class MHCanvasResize : MonoBehaviour {

    public UIWidget container;

    void Awake() {

		YPData.DefineResolution();

		UIRoot root = this.gameObject.GetComponent<UIRoot>();

		if(YPData.resolutionSet == Resolution.W3H4) {
			UnityEngine.UI.CanvasScaler canvasScaler = this.gameObject.GetComponent<UnityEngine.UI.CanvasScaler>();
			if (canvasScaler != null) {
				canvasScaler.referenceResolution = new Vector2(768f, 1024f);
			}

			if(root) {
				root.manualWidth  = 768;
				root.manualHeight = 1024;
				if (container && root) {
					container.width  = root.manualWidth;
					container.height = root.manualHeight;
				}
				// The return only happens when a root exists; without a root, the 3:4 case falls
				// through to the content-size step below.
				return;
			}
		}
		else {
			Debug.Log("YPData.isSmallerThanW9H16 == " + YPData.isSmallerThanW9H16);
			if (!YPData.isSmallerThanW9H16) {
				if (root) {
					root.manualWidth = 
						(int)( 1136f * Screen.width / Screen.height + 0.5f );
				}
			}
			else {
				if(root) {
					root.fitHeight = false;
					root.fitWidth  = true;
				}
			}

			// 0.5625 is 9/16, so a 1080x1920 portrait screen gives exactly 0.5625 and takes this
			// branch.
			if((float)Screen.width / (float)Screen.height <= 0.5625f) {
				if(root) {
					root.manualWidth  = 640;
					root.manualHeight = 1136;
					if (container) {
						container.width  = root.manualWidth;
						container.height = root.manualHeight;
					}
				}
				return;
			}
		}


        Debug.Log("GetContentWidthAndHeight() == " + GameMaths.GetContentWidthAndHeight());
        if (root != null) {
            root.manualWidth = (int)(GameMaths.GetContentWidthAndHeight().x);
            if(root.manualWidth > 768) {
                root.manualWidth = 768;
            }
            
            if(root.manualWidth > 1136) {
                root.manualWidth = 1136;
            }
			root.manualHeight      = (int)(GameMaths.GetContentWidthAndHeight().y);
        }

        if (container && root) {
            container.width  = root.manualWidth;
            container.height = root.manualHeight;
        }
	}
};
