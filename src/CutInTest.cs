/*
 * Test harness that plays one cut-in sequence on one character. Awake deactivates every CASequence
 * object in the scene, and Start initializes the SEAD plugin, waits one second, then registers the
 * effect. Update then walks phases: 10 waits for Enter or a click to start the sequence, 15 waits
 * for it to finish, and 16 waits for another press to destroy it and return to 10.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class CutInTest : MonoBehaviour 
{
   public CASequence seq;
   public GameObject chara;
   /// <summary>
   /// Phase of the Update state machine; it stays 0 (ignored) until CorLoadEffect sets 10, so input
   /// before loading does nothing.
   /// </summary>
   int ph;
   void Awake()
   {
      if( seq==null || chara==null ){
         // Destroy removes the component only at the end of the frame, so the deactivation loop
         // below still runs.
         Destroy( this );
      }
      var seqs = GameObject.FindObjectsOfType<CASequence>();
      foreach( var s in seqs ){
         s.gameObject.SetActive(false);
      }
   }
   IEnumerator Start()
   {
      SEADMan.InitializePlugin();
      
      yield return new WaitForSeconds(1.0f);//AKB初期化待ち
      
      StartCoroutine( CorLoadEffect() );

   }
   IEnumerator CorLoadEffect()
   {
      // Waits one frame before registering the effect.
      yield return 0;
      CASequence.EntryEffect( seq, false );
      CASequence.RegisterPRIDELOR( seq, false );
      ph = 10;
   }
   void Update()
   {
      switch( ph ){
      default: break;
      case 10:
         if( Input.GetKeyUp( KeyCode.Return ) || Input.GetKeyUp( KeyCode.KeypadEnter ) || Input.GetMouseButtonUp(0) ){
            CASeqMan.StartAction2( seq, chara, false, false );
            ph = 15;
         }
         break;
      case 15:
         //アニメーション終了待ち
         if( !CASeqMan.IsExec() ){
            ph+=1;
         }
         break;
      case 16:
         if( Input.GetKeyUp( KeyCode.Return ) || Input.GetKeyUp( KeyCode.KeypadEnter ) || Input.GetMouseButtonUp(0) ){
            CASeqMan.DestSeq();
            ph = 10;
         }
         break;
      }
   }
}
