/*
 * Drives a selection panel that shows one of three status layouts (character, enemy or event) and
 * points mstPos and fxPos at the transforms of whichever layout is showing. Each SetStats variant
 * hides the other two layouts, shows its own, then fills labels and gauges from JSON. The
 * character variant looks its data up by id in ParamWatcher.charas, while the other two read a
 * JSON object passed in. Disp plays the panel's show or hide animation by messaging this object's
 * components, and OnDestroy drops every serialized reference.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

using p = ParamWatcher;

[Serializable]
public class CommuSel_CS : MonoBehaviour
{
   [Serializable]
   public class CharaStatus
   {
      public GameObject root;
      public GameObject fxPos;
      public GameObject top;     // 一番前面に配置するUIをぶら下げておく親
      public UISprite sprHeart;  // キャラクターのハートゲージ
      public UISprite sprBar;    // キャラクターの経験値ゲージ
      public UILabel labLv;      // キャラクター称号
      public UILabel labCP;      // 開始に必要なCP量
      public TweenCtrl twcHeartFx;// マックス時に光らせるTween
   }
   [Serializable]
   public class EnemyStatus
   {
      public GameObject root;
      public GameObject fxPos;
      public Transform  fxPos_GameObject;
      public UISprite sprElement;//敵キャラのアイコン
      public UILabel labBP;     // 開始に必要なBP量
      public UILabel labStage;  // 開始に必要なStage
   }
   [Serializable]
   public class EventStatus
   {
      public GameObject root;
      public GameObject fxPos;
      public UILabel labCP;     // 開始に必要なCP量
   }
   public Transform mstPos;
   public Transform fxPos;
   public CharaStatus  chara_status_root;
   public EnemyStatus  enemy_status_root;
   public EventStatus  event_status_root;
   
   /// <summary>
   /// Last visibility passed to Disp; it starts false, so a first Disp(false) does nothing.
   /// </summary>
   bool isDisp;
   
   void OnDestroy()
   {
      mstPos = null;
      fxPos = null;
      chara_status_root.root      = null;
      chara_status_root.fxPos     = null;
      chara_status_root.top       = null;
      chara_status_root.sprHeart  = null;
      chara_status_root.sprBar    = null;
      chara_status_root.labLv     = null;
      chara_status_root.labCP     = null;
      chara_status_root.twcHeartFx= null;
      chara_status_root           = null;
      enemy_status_root.root      = null;
      enemy_status_root.fxPos     = null;
      enemy_status_root.sprElement= null;
      enemy_status_root.labBP     = null;
      enemy_status_root.labStage  = null;
      enemy_status_root           = null;
      event_status_root.root      = null;
      event_status_root.fxPos     = null;
      event_status_root.labCP     = null;
      event_status_root           = null;
   }
   /// <summary>
   /// The layout switch runs before the lookup, so an unknown cid still shows the character layout
   /// with whatever texts and gauges it held before.
   /// </summary>
   public void SetStats( string cid )
   {
      enemy_status_root.root.SetActive( false );
      enemy_status_root.fxPos.SetActive( false );
      event_status_root.root.SetActive( false );
      event_status_root.fxPos.SetActive( false );
      chara_status_root.root.SetActive( true );
      chara_status_root.fxPos.SetActive( true );
      chara_status_root.top.SetActive( true  );
      mstPos = chara_status_root.root.transform;
      fxPos = chara_status_root.fxPos.transform;

      JSONObject jo;
      if( !p.charas.TryGetObject( cid, out jo ) ){
         return;
      }
      chara_status_root.labCP.text = "" + (int)jo.GetNumber("require_cp");
      int dp = (int)jo.GetNumber("dp");
      // dp is a percentage, so dp 50 gives a half-filled heart (0.5); only exactly 100 plays tween
      // group 2, and any other value plays group 0.
      chara_status_root.sprHeart.fillAmount = dp / 100.0f;
      chara_status_root.twcHeartFx.PlayGroup( dp==100 ? 2 : 0 );

      int lv = (int)jo.GetNumber("level");
      chara_status_root.labLv.text = "" + lv;
      // The number is truncated to int before being stored as a double, so a fractional exp loses
      // its fraction.
      double exp = (int)jo.GetNumber("chara_exp");//exp in a level not total exp
      // lv is passed by ref, but the level label was already set above, so any change the call
      // makes to lv never reaches the label.
      chara_status_root.sprBar.fillAmount = (float)p.CulcFillAmountChar( ref lv, exp );
   }
   /// <summary>
   /// Fills the enemy layout from jo; unlike the other layouts, fxPos comes from the serialized
   /// fxPos_GameObject transform, not from the fxPos GameObject.
   /// </summary>
   public void SetStats_mT( JSONObject jo )
   {
      chara_status_root.root.SetActive( false );
      chara_status_root.fxPos.SetActive( false  );
      chara_status_root.top.SetActive( false  );
      event_status_root.root.SetActive( false );
      event_status_root.fxPos.SetActive( false );
      enemy_status_root.root.SetActive(true  );
      enemy_status_root.fxPos.SetActive( true  );
      mstPos = enemy_status_root.root.transform;
      fxPos = enemy_status_root.fxPos_GameObject;
            
      // The element string is mapped to an enum first, and the sprite name is derived from that
      // enum.
      PersonalityInfo.Element elem = PersonalityInfo.GetElement( jo.GetString("element") );
      enemy_status_root.sprElement.spriteName = PersonalityInfo.GetCardElementSpriteName( elem );
      enemy_status_root.labBP.text = "" + (int)jo.GetNumber("require_bp");
      enemy_status_root.labStage.text = "" + (int)jo.GetNumber("trainer_lv");

   }
   /// <summary>
   /// cid is not read here; only require_cp from jo is shown.
   /// </summary>
   public void SetStats_mE( string cid, JSONObject jo )
   {
      enemy_status_root.root.SetActive( false );
      enemy_status_root.fxPos.SetActive( false  );
      chara_status_root.root.SetActive( false );
      chara_status_root.fxPos.SetActive( false );
      chara_status_root.top.SetActive( false  );
      event_status_root.root.SetActive( true  );
      event_status_root.fxPos.SetActive( true  );
      mstPos = event_status_root.root.transform;
      fxPos = event_status_root.fxPos.transform;
      
      event_status_root.labCP.text = "" + (int)jo.GetNumber("require_cp");
   }
   
   public void Disp( bool fl )
   {
      if( isDisp == fl ){
         return;
      }
      isDisp = fl;
      // Group 1 plays the show animation and 3 the hide; every component on this object with a
      // PlayGroup(int) receives it, and DontRequireReceiver avoids an error when none has one.
      int gi = fl ? 1 : 3;
      gameObject.SendMessage( "PlayGroup", gi, SendMessageOptions.DontRequireReceiver );
   }
}
