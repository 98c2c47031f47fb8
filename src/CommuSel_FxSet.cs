/*
 * Holds a serialized list of effect entries, each naming an asset for a commu type, and once Init
 * is called copies them into a dictionary for lookup by that type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

using p = ParamWatcher;

[Serializable]
public class CommuSel_FxSet : ScriptableObject
{
   [Serializable]
   public class fxdata
   {
      public string  commuType;
      public string assetName;
      public bool dontPresent;//通常はfalse つまりプレゼントとつなげて演出する。trueだとカットイン単体。
   }
   public fxdata[] dat;

   public Dictionary<string, fxdata> dic = new Dictionary<string, fxdata>();
   
   void OnDestroy()
   {
      dic.Clear();
      dic = null;
   }
   public void Init()
   {
      //IL2CPP時のKeyNotFoundエラー対策にデータをコピーしておく
      foreach( fxdata d in dat ){
         // Dictionary.Add throws on a duplicate commuType, and a second Init call throws the same
         // way because dic is never cleared first.
         dic.Add( d.commuType, d );
      }
   }
}
