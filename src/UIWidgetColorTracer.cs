/*
 * After each frame's updates, copies the target widget's color onto the UIWidget on this object,
 * so this widget follows the target's tint.
 */
using UnityEngine;
public class UIWidgetColorTracer : MonoBehaviour
{
   public UIWidget target;
   UIWidget myWidget;
   void Start()
   {
      myWidget = gameObject.GetComponent<UIWidget>();
   }
   void OnDestroy()
   {
      target = null;
      myWidget = null;
   }
   void LateUpdate()
   {
      // Without a UIWidget on this object nothing is copied; target must be assigned, or reading
      // its color fails.
      if( myWidget!=null ){
         myWidget.color = target.color;
      }
   }
}
