using UnityEngine;

/// <summary>
/// Has no behaviour; its Start and Update do nothing.
/// </summary>
public class MailContentItem : MonoBehaviour {

   // Use this for initialization
   void Start () {

   }
   
   // Update is called once per frame
   void Update () {
   
   }
}
