/*
 * Adjusts one UI object once for the current screen setup. When YPData.resolutionSet is W3H4, it
 * applies the inspector's replacement size, position, scale and sprite name, or hides the object.
 * Otherwise it scales, resizes or widens the object by the UIRoot manual width relative to a base
 * width. Resize runs from OnEnable when isEnable is set, else from Start. Nothing is changed when
 * YPData.isSmallerThanW9H16 is set.
 */
using UnityEngine;

public class MHUI : MonoBehaviour {
   public bool isEnable;
   public bool isResize;
   public bool isWidthOnly;
   public bool isHeightOnly;
   public bool isReposition;
   public bool isRescale;
   public bool isDisactive;
   public bool isCardViewInfo;

   public Vector2 newSize;
   public Vector3 newPosition;
   public Vector2 newScale;
   public string newSpriteName;

   public bool isBaseOnHeight;
   public bool isFitWidthScale;
   public bool isFitHeightScale;
   public bool isFitWidthReszie;
   public bool isFitHeightReszie;
   public bool isFitWidthAdd;
   public bool isDisactiveIfWidthIn;

   /// <summary>
   /// Set on the first Resize call, before any early return, so the adjustments are never stacked,
   /// such as a width scaled twice on a second enable.
   /// </summary>
   private bool _isResized;

   #region MonoBehaviour

   /// <summary>
   /// OnEnable runs before Start, so with isEnable set, an object that is activated later is
   /// resized on its first activation.
   /// </summary>
   public void OnEnable () {
      if (isEnable) {
         Resize();
      }
   }

   public void Start () {
      if (!isEnable) {
         Resize();
      }
   }

   #endregion

   private void Resize () {
      if (_isResized) {
         return;
      }
      _isResized = true;
      if (YPData.isSmallerThanW9H16) {
         return;
      }
      var uiSprite = gameObject.GetComponent<UIWidget>();

      if (YPData.resolutionSet == Resolution.W3H4) {
         if (isDisactive) {
            gameObject.SetActive(false);
            return;
         }

         // Objects with a RectTransform take the new size and position through it; isCardViewInfo
         // picks localPosition over the anchor-relative anchoredPosition3D.
         RectTransform rect = gameObject.GetComponent<RectTransform>();
         if (rect != null) {
            if (isResize) {
               rect.sizeDelta = newSize;
            }

            if (isReposition) {
               if (isCardViewInfo) {
                  rect.localPosition = newPosition;
               }
               else {
                  rect.anchoredPosition3D = newPosition;
               }
            }
         }
         else {
            if (isReposition) {
               gameObject.transform.localPosition = newPosition;
            }
         }

         // The NGUI widget is resized as well; isHeightOnly wins over isWidthOnly when both are
         // set, and the float sizes are truncated to int.
         if (uiSprite && isResize) {
            if (isHeightOnly) {
               uiSprite.height = (int)newSize.y;
            }
            else if (isWidthOnly) {
               uiSprite.width = (int)newSize.x;
            }
            else {
               uiSprite.width = (int)newSize.x;
               uiSprite.height = (int)newSize.y;
            }
         }

         if (isRescale) {
            gameObject.transform.localScale = newScale;
         }

         if (!string.IsNullOrEmpty(newSpriteName)) {
            var uis = uiSprite as UISprite;
            uis.spriteName = newSpriteName;
         }
      }

      if (isDisactiveIfWidthIn && YPData.resolutionSet == Resolution.W3H4 && !YPData.isSmallerThanW9H16) {
         gameObject.SetActive(false);
         return;
      }

      // Scales by manualWidth / baseWidth, e.g. manualWidth 720 over base 640 gives 1.125. On W3H4
      // this returns, so the steps below are skipped.
      if (isFitWidthScale || isFitHeightScale) {
         if (YPData.resolutionSet == Resolution.W3H4) {
            return;
         }
         else {
            var width = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth;
            float baseWidth = 0;
            // isBaseOnHeight only changes the divisor to 1136; the numerator is still the manual
            // width.
            if (!isBaseOnHeight) {
               baseWidth = 640f;
            }
            else {
               baseWidth = 1136f;
            }
            var sc = gameObject.transform.localScale;

            if (isFitWidthScale && isFitHeightScale) {
               gameObject.transform.localScale = new Vector3(width / baseWidth, width / baseWidth, sc.z);
            }
            else {
               if (isFitWidthScale) {
                  gameObject.transform.localScale = new Vector3(width / baseWidth, sc.y, sc.z);
               }
               else if (isFitHeightScale) {
                  gameObject.transform.localScale = new Vector3(sc.x, width / baseWidth, sc.z);
               }
            }
         }
      }

      if (isFitWidthReszie || isFitHeightReszie) {
         if (uiSprite && YPData.resolutionSet != Resolution.W3H4 && MenuSceneSingleton<MenuController>.GetInstance() != null) {
            var width = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth;
            float baseWidth = 0;
            if (!isBaseOnHeight) {
               baseWidth = 640f;
            }
            else {
               baseWidth = 1136f;
            }
            if (isFitWidthReszie) {
               // Multiplies the current size, e.g. width 200 with manualWidth 720 and base 640
               // becomes (int)225.0 = 225; fractions are truncated.
               uiSprite.width = (int)(uiSprite.width * (width / baseWidth));
            }
            if (isFitHeightReszie) {
               uiSprite.height = (int)(uiSprite.height * (width / baseWidth));
            }
         }
      }

      if (isFitWidthAdd && uiSprite && YPData.resolutionSet != Resolution.W3H4 && MenuSceneSingleton<MenuController>.GetInstance() != null) {
         var width = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth;
         // Adds the width beyond 640 to the widget, e.g. manualWidth 700 widens it by 60; a manual
         // width below 640 narrows it.
         width -= 640;
         uiSprite.width += width;
      }
   }
}
