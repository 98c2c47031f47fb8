/*
 * Fills one gift list item (name, count, icon texture, rank icon and comment) from a JSON object,
 * and wires its button to send callback name cb to the given GameObject. The rank icon comes from
 * a number-to-sprite-name table built in Awake from the serialized efIconDat array, so SetData
 * must run after Awake. SetData_mE fills the same fields for an emotion entry but takes the sprite
 * for number 4 instead of a rank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using p = ParamWatcher;

[Serializable]
public class GiftBase : MonoBehaviour
{
   [Serializable]
   public class efIconDataSet
   {
      public int  number;
      public string name;
   }
   public UILabel    labName;
   public UILabel    labCnt;
   public UITexture  texIcon;
   public UISprite   sprEfIcon;
   public ButtonCB   buttonCB;
   public UILabel    labComment;

   public efIconDataSet[] efIconDat;
   Dictionary<int,string> dicEfIconDat;
   
   void Awake()
   {
      //フレグランスアイコンの取得
      dicEfIconDat = new Dictionary<int, string>();
      foreach( var n in efIconDat ){
         // A duplicate number in efIconDat makes Add throw.
         dicEfIconDat.Add( n.number, n.name );
      }
   }
   
   void OnDestroy()
   {
      labName = null;
      labCnt = null;
      texIcon.mainTexture= null;
      texIcon = null;
      sprEfIcon = null;
      buttonCB = null;
      labComment = null;
      if( dicEfIconDat!=null ){
         dicEfIconDat.Clear();
         dicEfIconDat = null;
      }
   }
   public void SetData(
      JSONObject jo,
      GameObject go,
      Texture2D  tex,
      string     cb,
      bool       active
   ){
      labName.text = jo.GetString("name");
      labCnt.text = "" + (int)jo.GetNumber("count");

      int rank = (int)jo.GetNumber("present_rank");
      string frg_sprite_name;
      // A rank with no entry hides the icon; this class never sets enabled back to true, so a
      // reused item keeps it hidden.
      if( dicEfIconDat.TryGetValue( rank, out frg_sprite_name ) ){
         sprEfIcon.spriteName = frg_sprite_name;
      }else{
         sprEfIcon.enabled = false;
      }
      
      texIcon.mainTexture= tex;
      buttonCB.sendGO = go;
      buttonCB.func = cb;
      labComment.text = jo.GetString("text");

      //アニメーション状態が残りそうなのでこの設定は最後にやっておく
      if( !active ){
         UIWidgetDisabledColor[] col = gameObject.GetComponentsInChildren<UIWidgetDisabledColor>();
         foreach( var c in col ){
            c.SetDisabledColor();
         }
      }
   }
   public void SetData_mE(
      JSONObject jo,
      GameObject go,
      Texture2D  tex,
      string     cb
   ){
      labName.text = jo.GetString("name");
      labCnt.text = "" + (int)jo.GetNumber("count");

      string frg;
      // If no entry for 4 exists, frg stays null and the sprite name is set to null.
      dicEfIconDat.TryGetValue( 4, out frg );
      sprEfIcon.spriteName = frg;//エモーションはコモン扱い
      
      texIcon.mainTexture= tex;
      buttonCB.sendGO = go;
      buttonCB.func = cb;
      labComment.text = jo.GetString("text");
   }
}
