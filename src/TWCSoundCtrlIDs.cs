/*
 * Plays sounds by ID string for the current tween group, following the group of an attached
 * TweenCtrl, or TweenCtrl2 when the first is absent. A group change calls PlaySound. That stops
 * repeating and looping sounds of other groups and plays each entry of the new group once. Each
 * frame, repeating entries restart when they stop. One-shot entries with an interval of at least
 * 0.066 replay each time their timer passes that interval.
 */
using UnityEngine;

[System.Serializable]
public class TWCSoundCtrlIDs : MonoBehaviour
{
	/// <summary>
	/// インスペクターから設定する値
	/// </summary>
	[System.Serializable]
	public class DataSet
	{
		public int tweenGroup;
		public SndIDs id;
		public string id_str;
		public float interval;
		public bool   bRepeat;
		[HideInInspector]
		public float tc;
		[HideInInspector]
		public string  srid;
	}
	public DataSet[] dataSet;
	//フィールド
	[HideInInspector]
	public TweenCtrl twc;
	[HideInInspector]
	public TweenCtrl2 twc2;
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
		if( twc != null ){
			if( curGN != twc.curGN ){
				// twc takes priority. twc2 is read only when twc is null.
				PlaySound( twc.curGN );
			}
		}
		else if( twc2 != null ){
			if( curGN != twc2.curGN ){
				PlaySound( twc2.curGN );
			}
		}

		foreach( var v in dataSet ){
			if( v.bRepeat ){
				if( v.tweenGroup != curGN ){
					if( !string.IsNullOrEmpty( v.srid ) ){
						// Only the handle is cleared here. The actual stop happens in _PlaySound
						// when the group changes.
						v.srid = null;
					}
				}
				else{
					if( !SEADMan.IsExist( v.srid ) ){
						v.srid = SEADMan.PlayID( v.id_str );
					}
				}
			}
			else{
				var pinfo = SEADMan.GetPlayInfo( v.srid );
				if( pinfo == null ){
					v.srid = null;
				}

				if( v.tweenGroup != curGN ){
					continue;
				}
				//Interval判定
				if( v.tweenGroup != curGN 
				|| v.interval < 0.066f 	//1frame 0.066sec
				){
					continue;
				}

				// The timer accumulates frame time. With interval 0.5 at 60 fps it passes 0.5
				// after about 31 frames, replays, and restarts from 0.
				v.tc += Time.deltaTime;
				if( v.tc > v.interval ){
					v.srid = SEADMan.PlayID( v.id_str );
					v.tc = 0f;
				}
			}

		}
	}

	public void PlaySound(int gn)
	{
		curGN = gn;
		_PlaySound();
	}

	void _PlaySound()
	{
		foreach( var v in dataSet ){
			if( v.tweenGroup != curGN ){
				if( !string.IsNullOrEmpty( v.srid ) ){
						if( v.bRepeat ){
							SEADMan.Stop( v.srid, 200 );
							v.srid = null;
						}
						else{
							// A one-shot entry from another group is stopped only if SEADMan
							// reports it as looping. Otherwise it finishes naturally.
							var pinfo = SEADMan.GetPlayInfo( v.srid );
							if( pinfo != null ){
								if( pinfo.isLoop ){
									SEADMan.Stop( v.srid, 200 );
									v.srid = null;
								}
							}
						}
				}
				continue;
			}
			v.srid = SEADMan.PlayID( v.id_str );
			// Resetting the timer makes the first interval replay count from this play.
			v.tc = 0f;
		}
	}
}
