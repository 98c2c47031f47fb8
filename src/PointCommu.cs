/*
 * Tracks, per point item id, the highest point-unlocked community already read, storing it as a
 * JSON string in PlayerPrefs under "commuevent". GetData loads that store into sd0, drops entries
 * whose end date is more than three days past, then selects or creates the entry sd1 for the
 * event's item. GetPointCommu uses sd1 to pick the next unlocked entry, and SaveData writes a new
 * point back. GetData must run first, since the other methods rely on sd0 and sd1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;
using p = ParamWatcher;
using pp = UnityEngine.PlayerPrefs;

public class PointCommu
{
   public static JSONObject sd0=null;
   public static JSONObject sd1;
   
   public static void Dest()
   {
      if( sd1!=null )  sd1 = null;
      if( sd0!=null ){
         sd0.Clear();
         sd0 = null;
      }
   }
   /// <summary>
   /// Returns true only when a new entry was created; null input, a missing key or an empty list
   /// return false, and bSave false keeps changes in memory until SaveData.
   /// </summary>
   public static bool GetData( JSONObject eventinfo, bool bSave = true )
   {
      if( eventinfo == null ){
         return false;
      }
      // Clearing first means any early return below leaves sd0 and sd1 null, so GetPointCommu then
      // returns null and SaveData does nothing.
      Dest();
      
      bool isNew = false;
      bool isWritePP = false;
      string pmstid;
      if( !eventinfo.TryGetString("point_mst_item_id", out pmstid ) ){
         return false;
      }
      JSONArray jary;
      if( !eventinfo.TryGetArray("point_community", out jary ) ){
         return false;
      }
      if( jary.Length==0 ){
         return false;
      }
      string jstr = string.Empty;
      jstr = pp.GetString("commuevent",string.Empty);
      sd0 = JSONObject.Parse( jstr );

      // If parsing yields null, the store starts empty.
      if( sd0 == null ){
         sd0 = new JSONObject();
      }
      
      //残ってるゴミデータを消しておく
      var toDel = new List<string>();
      // Keys are collected first and removed afterwards because sd0 cannot be changed while it is
      // enumerated; an end date four days ago gives TotalDays 4 > 3 and is removed.
      foreach( var kv in sd0 ){
         string endDate = kv.Value.Obj.GetString("enddate");
         DateTime edt;
         p.CnvStrToUTC( endDate, out edt );
         TimeSpan ts = p.GetDateTimeUtcNow() - edt;
         if( ts.TotalDays > 3 ){
            toDel.Add( kv.Key );
         }
      }
      if( toDel.Count!=0 ){
         foreach( var d in toDel ){
            sd0.Remove( d );
         }
         isWritePP = true;
      }

      if( !sd0.TryGetObject( pmstid, out sd1 ) ){
         sd1 = new JSONObject();
         sd1.Add("enddate", eventinfo.GetString("enddate"));
         // -1 marks that nothing has been read yet, so any positive community point exceeds it.
         sd1.Add("point", -1.0);//int型だと負数の初期設定を含むコードを書けない
         sd0.Add( pmstid, sd1 );
         isNew = true;
         isWritePP = true;
      }

      if( isWritePP && bSave ){
         pp.SetString( "commuevent", sd0.ToString() );
         pp.Save();
      }

      return isNew;
   }
   public static void SaveData( int pts )
   {
      if( sd0!=null ){
         // sd1 is always set whenever sd0 is, because GetData assigns both together.
         sd1["point"] = (double)pts;
         pp.SetString( "commuevent", sd0.ToString() );
         pp.Save();
      }
   }
   public static void SaveData()
   {
      if( sd0!=null ){
         pp.SetString( "commuevent", sd0.ToString() );
         pp.Save();
      }
   }
   public static JSONObject GetPointCommu( JSONObject eventinfo )
   {
      JSONArray jary;
      if( !eventinfo.TryGetArray("point_community", out jary ) ){
         return null;
      }
      if( jary.Length==0 ){
         return null;
      }
      if( sd1==null ){
         return null;
      }
      string pmstid;
      if( !eventinfo.TryGetString("point_mst_item_id", out pmstid ) ){
         return null;
      }
      //残りアイテム数を取得
      int item = p.GetItemCount( pmstid );
      //今読んでる最大解放ポイント
      int point = (int)sd1.GetNumber("point");
      //新規なら-1

      JSONObject jo = null;
      // Picks the largest point that is within the items owned and above the point already read:
      // entries 10, 20, 30 with 25 items and point 10 give 20; with point 20 nothing qualifies and
      // null is returned.
      int maxpt = int.MinValue;
      foreach( JSONValue jv in jary ){
         int p_commu = (int)jv.Obj.GetNumber("point");
         if( p_commu <= item && point < p_commu && maxpt < p_commu ){
            jo = jv.Obj;
            maxpt = p_commu;
         }
      }

      return jo;
   }
}
