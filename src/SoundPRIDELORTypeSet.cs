/*
 * Registers the banks held by a sibling SoundPRIDELORSet, giving each one a SEADMan sound type
 * chosen by its array position. EntryCor uses per-position types with ETC as the fallback.
 * EntryCorSysPRIDELOR takes a starting type that later entries can overwrite. Both coroutines null
 * the sibling's arrays and their own type arrays once registration is done, so every bank is
 * registered only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundPRIDELORTypeSet : MonoBehaviour 
{
	[Serializable]
	public class pridelorWT
	{
		public int index;
		public SEADMan.soundType type;
	}
	[Serializable]
	public class pridelor_streamWT
	{
		public int index;
		public SEADMan.soundType type;
	}

	/// <summary>
	/// Entry i supplies the type for bank i. The index field inside each entry is not read here.
	/// </summary>
	public pridelorWT[] akbwt;
	public pridelor_streamWT[] pridelor_streamwt;

	private SoundPRIDELORSet akbset;

	/// <summary>
	/// Stores the IDs from both bank kinds, unregistered together in OnDestroy.
	/// </summary>
	protected List<string> lstID = new List<string>();

	/// <summary>
	/// Uses the SoundPRIDELORSet on the same object as its source of bank assets.
	/// </summary>
	void Awake() {
        if( akbset == null ){
            akbset = gameObject.GetComponent<SoundPRIDELORSet>();
		}
	}

	public void OnDestroy() {
		if( SEADMan.m_isInitialized ){
			foreach( string tid in lstID ){
				SEADMan.UnregisterBank( tid );
			}
		}

		lstID.Clear();
		lstID = null;

		akbwt = null;
		pridelor_streamwt = null;

		akbset = null;
	}

	public void Entry( System.Action act )
	{
		StartCoroutine( EntryCor( act ) );
	}

	public IEnumerator EntryCor( System.Action act = null )
	{
		// Without a SoundPRIDELORSet the coroutine ends at once and the callback is never called.
		if( akbset == null ){
			yield break;
		}

		if( akbset.pridelor != null ){
			for( int i = 0; i < akbset.pridelor.Length; i++ ){
				var v = akbset.pridelor[i];
				SEADMan.soundType st = SEADMan.soundType.ETC;
				// When there are fewer type entries than banks, the extra banks get ETC. For
				// example, 3 banks and 2 types give the third bank ETC.
				if( akbwt != null && akbwt.Length > 0 && akbwt.Length > i ){
					st = akbwt[i].type;
				}
				string tid = SEADMan.RegisterBank( v, st );
				lstID.Add( tid );
			}
			// Clears the shared SoundPRIDELORSet arrays too, so its own Entry will not register these
			// banks a second time.
			akbset.pridelor = null;
			akbwt = null;
		}

		if( akbset.pridelor_stream != null ){
			for( int i = 0; i < akbset.pridelor_stream.Length; i++ ){
				var v = akbset.pridelor_stream[i];
				// Each download finishes before the next starts. A stream's type is looked up only
				// once its download returns a non-empty result.
				yield return StartCoroutine( SEADMan.s_inst.DL( v, (rp)=>{
					if( !string.IsNullOrEmpty( rp ) ){
						SEADMan.soundType st = SEADMan.soundType.ETC;
						if( pridelor_streamwt != null && pridelor_streamwt.Length > 0 && pridelor_streamwt.Length > i ){
							st = pridelor_streamwt[i].type;
						}
						string tid = SEADMan.RegisterStreamBank( v, v, rp, st );
						lstID.Add( tid );
					}
					return;
				}));
			}
			akbset.pridelor_stream = null;
			pridelor_streamwt = null;
		}

		if( act != null ){
			act();
		}
	}

	/// <summary>
	/// Unlike EntryCor, st is reassigned rather than reset for each bank. A bank past the end of
	/// akbwt keeps the last type taken. For example, one type entry X and three banks register all
	/// three as X. The stream loop also starts from whatever st the bank loop left.
	/// </summary>
	public IEnumerator EntryCorSysPRIDELOR( System.Action act = null, SEADMan.soundType st = SEADMan.soundType.ETC )
	{
		if( akbset == null ){
            // Looked up again here so this works before Awake has run; a missing SoundPRIDELORSet
            // throws on the next line.
            akbset = gameObject.GetComponent<SoundPRIDELORSet>();
		}

		if( akbset.pridelor != null ){
			for( int i = 0; i < akbset.pridelor.Length; i++ ){
				var v = akbset.pridelor[i];
				if( akbwt != null && akbwt.Length > 0 && akbwt.Length > i ){
					st = akbwt[i].type;
				}
				string tid = SEADMan.RegisterBank( v, st );
				lstID.Add( tid );
			}
			akbset.pridelor = null;
			akbwt = null;
		}

		if( akbset.pridelor_stream != null ){
			for( int i = 0; i < akbset.pridelor_stream.Length; i++ ){
				var v = akbset.pridelor_stream[i];
				// The lambda writes to the captured st, so a type taken here carries over to the
				// following streams.
				yield return StartCoroutine( SEADMan.s_inst.DL( v, (rp)=>{
					if( !string.IsNullOrEmpty( rp ) ){
						if( pridelor_streamwt != null && pridelor_streamwt.Length > 0 && pridelor_streamwt.Length > i ){
							st = pridelor_streamwt[i].type;
						}
						string tid = SEADMan.RegisterStreamBank( v, v, rp, st );
						lstID.Add( tid );
					}
					return;
				}));
			}
			akbset.pridelor_stream = null;
			pridelor_streamwt = null;
		}

		if( act != null ){
			act();
		}
	}
		
}
