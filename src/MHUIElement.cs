/*
 * Fades a uGUI element in or out with a cubic ease. The alpha goes either to a CanvasGroup or into
 * the colors of one Image, one Text, or all child Images and Texts. Start fills the single
 * references from the same GameObject. The child lists are filled only by GetAllUIItem, which
 * FadeIn and FadeOut call when isGetAllItem is true. Each fade stops this component's running
 * coroutines first, so a new fade replaces the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MHUIElement : MonoBehaviour {
   public UIElementType type;
   public List<Image> imageList;
   public List<Text> textList;
   public Image image;
   public Text text;
   public CanvasGroup canvasGroup;

   public void GetAllUIItem () {
      GetAllImage();
      GetAllText();
   }

   public void GetAllImage () {
      imageList = new List<Image>(this.gameObject.GetComponentsInChildren<Image>());
   }

   public void GetAllText () {
      textList = new List<Text>(this.gameObject.GetComponentsInChildren<Text>());
   }

   /// <summary>
   /// Keeps each color's RGB and replaces only alpha; the Both case relies on imageList and
   /// textList having been filled first.
   /// </summary>
   public virtual void SetAlpha (float alpha) {
      Color c = Color.white;

      switch (type) {
         case UIElementType.Image:
            c = image.color;
            image.color = new Color(c.r, c.g, c.b, alpha);
            break;

         case UIElementType.Text:
            c = text.color;
            text.color = new Color(c.r, c.g, c.b, alpha);
            break;

         case UIElementType.Both:
            imageList.ForEach((imageItem) => {
               c = imageItem.color;
               imageItem.color = new Color(c.r, c.g, c.b, alpha);
            });

            textList.ForEach((textItem) => {
               c = textItem.color;
               textItem.color = new Color(c.r, c.g, c.b, alpha);
            });
            break;

         // Looks the CanvasGroup up lazily in case SetAlpha runs before Start.
         case UIElementType.CanvasGroup:
            if (canvasGroup == null) {
               canvasGroup = gameObject.GetComponent<CanvasGroup>();
            }
            canvasGroup.alpha = alpha;
            break;
      }
   }

   #region MonoBehaviour

   public void Start () {
      if (image == null) {
         image = gameObject.GetComponent<Image>();
      }

      if (text == null) {
         text = gameObject.GetComponent<Text>();
      }

      if (canvasGroup == null) {
         canvasGroup = gameObject.GetComponent<CanvasGroup>();
      }
   }

   #endregion

   #region Animation
   public void FadeIn (float time = 0.5f, bool isGetAllItem = false, float delay = 0, SimpleCallback callback = null) {
      if (isGetAllItem) {
         GetAllUIItem();
      }
      StopAllCoroutines();
      // A coroutine cannot be started on an inactive object, so on an inactive object the fade and
      // its callback are both skipped.
      if (gameObject.activeInHierarchy) {
         StartCoroutine(_StartFadeAnimation(0f, 1f, time, delay, callback));
      }
   }

   public void FadeOut (float time = 0.5f, bool isGetAllItem = false, float delay = 0, SimpleCallback callback = null) {
      if (isGetAllItem) {
         GetAllUIItem();
      }
      StopAllCoroutines();
      if (gameObject.activeInHierarchy) {
         StartCoroutine(_StartFadeAnimation(1f, 0f, time, delay, callback));
      }
   }

   /// <summary>
   /// When a CanvasGroup exists, it takes the alpha regardless of type. A fade down uses
   /// EaseOutCubic and a fade up uses EaseInCubic, with progress timeDelta / duration. After the
   /// loop the exact target value is set before the callback fires.
   /// </summary>
   private IEnumerator _StartFadeAnimation (float from, float to, float duration, float delay = 0, SimpleCallback callback = null) {
      float timeDelta = 0f;
      var frameCount = 0;
      if (canvasGroup == null) {
         SetAlpha(from);
      }
      else {
         canvasGroup.alpha = from;
      }
      yield return new WaitForSeconds(delay);
      while (timeDelta < duration) {
         frameCount++;
         var realValue = 0f;
         if (from > to) {
            realValue = GameMaths.EaseOutCubic(from, to, timeDelta / duration);
         }
         else {
            realValue = GameMaths.EaseInCubic(from, to, timeDelta / duration);
         }
         if (canvasGroup == null) {
            SetAlpha(realValue);
         }
         else {
            canvasGroup.alpha = realValue;
         }
         // Time is added only after the yield, so the first frame shows the start value at
         // progress 0.
         yield return null;
         timeDelta += Time.deltaTime;
      }
      if (canvasGroup == null) {
         SetAlpha(to);
      }
      else {
         canvasGroup.alpha = to;
      }
      if (callback != null) {
         callback.SendCallback();
      }
   }
   #endregion
}

public enum UIElementType { 
   Image,
   Text,
   Both,
   CanvasGroup
}
