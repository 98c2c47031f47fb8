/*
 * Test harness like a single cut-in test but for two sequences, a user's and a partner's, either
 * of which may be left unset. Awake deactivates every CASequence object in the scene, and Start
 * initializes the SEAD plugin, waits one second, then registers whichever sequences are set.
 * Update then walks phases: 10 starts both on Enter or a click, 15 waits until CASeqMan reports
 * nothing executing, and 16 waits for another press to destroy and return to 10.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class SynchroCutInTest : MonoBehaviour
{
   [Header("使用者")]
   public CASequence m_userSeq;
   public GameObject m_userChara;

   [Header("パートナー")]
   public CASequence m_partnerSeq;
   public GameObject m_partnerChara;

   /// <summary>
   /// Phase of the Update state machine; input is ignored until CorLoadEffect sets 10.
   /// </summary>
   int ph;
   void Awake()
   {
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
      yield return 0;
      // Each sequence is registered only if set, so either pair can be omitted.
      if( null != m_userSeq ){
         CASequence.EntryEffect( m_userSeq, false );
         CASequence.RegisterPRIDELOR( m_userSeq, false );
      }
      if( null != m_partnerSeq ){
         CASequence.EntryEffect( m_partnerSeq, false );
         CASequence.RegisterPRIDELOR( m_partnerSeq, false );
      }

      ph = 10;
   }
   void Update()
   {
      switch( ph ){
      default: break;
      case 10:
         if( Input.GetKeyUp( KeyCode.Return ) || Input.GetKeyUp( KeyCode.KeypadEnter ) || Input.GetMouseButtonUp(0) ){
            // A sequence starts only when both its sequence and character are set, but the phase
            // moves to 15 either way.
            if( ( null != m_userSeq ) && ( null != m_userChara ) ){
               CASeqMan.StartAction2( m_userSeq, m_userChara, false, true );
            }
            if( ( null != m_partnerSeq ) && ( null != m_partnerChara ) ){
               CASeqMan.StartAction2( m_partnerSeq, m_partnerChara, false, true );
            }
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
            // DestSeq takes no argument and is called once for both sequences.
            CASeqMan.DestSeq();
            ph = 10;
         }
         break;
      }
   }
}
