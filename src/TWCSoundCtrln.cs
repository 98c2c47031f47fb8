/*
 * Starts named sounds when PlaySound selects a tween group and keeps looping entries tied to that
 * group. PlaySound stores the group and plays the entries whose trigger is Start, applying any
 * non-default volume. Update then handles each entry every frame. A looping sound stops when its
 * group is no longer current and restarts if it has ended while current. A one-shot handle is
 * cleared once SEADMan stops tracking it, and a looping one-shot is also stopped when the group
 * changes. The attached TweenCtrln fields are not consulted.
 */
using UnityEngine;

[System.Serializable]
public class TWCSoundCtrln : MonoBehaviour
{
	/// <summary>
	/// インスペクターから設定する値
	/// </summary>
	[System.Serializable]
	public class DataSet
	{
		public int tweenGroup;
		public PRIDELORNames name;
		public float interval;
		public Trigger trigger;
		public bool   bLoop;
		[HideInInspector]
		public float tc;
		[HideInInspector]
		public string  srid;
		public float volume = 1.0f;
		/// <summary>
		/// Play receives the member name as text, so each name must match a sound SEADMan can play.
		/// </summary>
		public enum PRIDELORNames
		{
			sys_cancel,
			sys_choice,
			sys_levelup_chara,
			sys_levelup_player,
			bt_countup,
			sys_ok,
			sys_window_close,
			sys_window_open,
			com_deremode,
			bt_get_okurimono,
		}

		public enum Trigger
		{
			Start,
		}
	}
	public DataSet[] dataSet;
	//フィールド
	[HideInInspector]
	public TweenCtrln twc;
	[HideInInspector]
	public TweenCtrl2n twc2;
	/// <summary>
	/// The active group is set only by PlaySound and starts at 0 from Awake.
	/// </summary>
	private int curGN;
	//メソッド



	void OnDestroy()
	{
		dataSet = null;
		twc = null;
		twc2 = null;
	}


	void Awake()
	{
		curGN = 0;
	}
	

	void Update () 
	{
		foreach( var v in dataSet ){
			if( v.bLoop ){
				// A loop outside the current group is stopped once and its handle cleared, so
				// later frames do nothing for it.
				if( v.tweenGroup != curGN ){
					if( !string.IsNullOrEmpty( v.srid ) ){
						SEADMan.Stop( v.srid, 200 );
						v.srid = null;
					}
				}
				else{
					if( !SEADMan.IsExist( v.srid ) ){
						v.srid = SEADMan.Play( v.name.ToString(), 0, SEADMan.soundType.ETC );
						if( v.volume != 1.0f && !string.IsNullOrEmpty( v.srid ) ){
							SEADMan.SetVolume( v.srid, v.volume );
						}
					}
				}
			}
			else{
				// One-shots that have no handle are skipped entirely.
				if( string.IsNullOrEmpty( v.srid ) ){
					continue;
				}
				var pinfo = SEADMan.GetPlayInfo( v.srid );
				if( pinfo == null ){
					v.srid = null;
					continue;
				}
				// The play info is checked for looping before stopping, so plain one-shots of the
				// old group just lose their handle.
				if( v.tweenGroup != curGN ){
					if( pinfo.isLoop ){
						SEADMan.Stop( v.srid, 200 );
					}
					v.srid = null;
					continue;
				}
			}
		}
	}

	public void PlaySound(int gn)
	{
		curGN = gn;
		_PlaySound( DataSet.Trigger.Start );
	}

	void _PlaySound( DataSet.Trigger tri=DataSet.Trigger.Start )
	{
		foreach( var v in dataSet ){
			if( v.tweenGroup != curGN ){continue;}
			// Start is the only Trigger member, so this test passes for every entry in the group.
			if( v.trigger != tri ){continue;}
			v.srid = SEADMan.Play( v.name.ToString(), 0, SEADMan.soundType.ETC );
			if( v.volume != 1.0f && !string.IsNullOrEmpty( v.srid ) ){
				SEADMan.SetVolume( v.srid, v.volume );
			}
		}
	}
}
