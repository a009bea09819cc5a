/*
 * Sets its widget's alpha every frame from the shared AnimationHelper.globalAlpha3, so all such
 * sprites show one alpha; isStartLate hides the object at Start, and SetActive toggles it.
 */
using UnityEngine;

public class MHTweenSprite : MonoBehaviour {
   public UIWidget widget;
   public bool isStartLate;

   private void Start () {
      if (widget == null) {
         widget = gameObject.GetComponent<UIWidget>();
      }

      if (isStartLate == true) {
         gameObject.SetActive(false);
      }
   }

   private void Update () {
      if (widget) {
         widget.alpha = AnimationHelper.globalAlpha3;
      }
   }

   public void SetActive () {
      if (gameObject.activeSelf == true) {
         gameObject.SetActive(false);
      }
      else {
         gameObject.SetActive(true);
      }
   }

   public void OnDestroy () {
      
   }
}
