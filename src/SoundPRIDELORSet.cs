/*
 * Registers sound banks with SEADMan when Entry is called, then unregisters them on destroy.
 * TextAsset banks register at once. Each stream name is downloaded in turn, and only a non-empty
 * result is registered. Then the callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundPRIDELORSet : MonoBehaviour
{
	public TextAsset[] pridelor;
	public string[] pridelor_stream;

	/// <summary>
	/// Stores the IDs returned by registration. OnDestroy unregisters them only while SEADMan
	/// reports it is initialized.
	/// </summary>
	protected List<string> lstID = new List<string>();

	public virtual void OnDestroy() {
		if( SEADMan.m_isInitialized ){
			foreach( string tid in lstID ){
				SEADMan.UnregisterBank( tid );
			}
		}

		lstID.Clear();
		lstID = null;

		pridelor = null;
		pridelor_stream = null;
	}

	public virtual void Entry( System.Action act )
	{
		StartCoroutine( EntryCor( act ) );
	}

	public IEnumerator EntryCor( System.Action act )
	{
		if( pridelor != null ){
			foreach( var v in pridelor ) {
				string tid = SEADMan.RegisterBank( v, SEADMan.soundType.ETC );
				lstID.Add( tid );
			}
			// Clearing the array makes a later Entry skip these banks instead of registering them
			// twice.
			pridelor = null;
		}

		if( pridelor_stream != null ){
			foreach( var v in pridelor_stream ) {
				// Each download is awaited before the next one starts, so stream banks register in
				// array order. An empty or null result registers nothing.
				yield return StartCoroutine( SEADMan.s_inst.DL( v, (rp)=>{
					if( !string.IsNullOrEmpty( rp ) ){
						string tid = SEADMan.RegisterStreamBank( v, v, rp, SEADMan.soundType.ETC );
						lstID.Add( tid );
					}
					return;
				}));
			}
			pridelor_stream = null;
		}

		if( act != null ){
			act();
		}
	}

		
}
