/*
 * Plays effects for named animation events. Start indexes the serialized dat entries by id.
 * meca_EffectOn finds the entry for the event name and plays each listed effect at its named
 * linker node, or at this object when no node is found. OnDestroy drops all references.
 */
using UnityEngine;
using System.Collections.Generic;

//メカアニメーションのイベントを受け取り以下のエフェクトを（単体）再生する
[System.Serializable]
public class MecaEffectRecv : MonoBehaviour
{
	[System.Serializable]
	public class EffectInfo {
		public string linker;			// EffectNode in prefab.
		public string effect;			// effect name
		public bool noLink;				// link_flagを無視するか
	};

	[System.Serializable]
	public class EffectData {
		public string id;				// event name
		public EffectInfo[] info;	// play effects
	};

	public EffectData[] dat;
	private Dictionary<string, EffectData> efDic = new Dictionary<string, EffectData>();

	CharLinker charLinker = null;

	private void OnDestroy(){
		foreach (EffectData d in dat) {
			foreach (EffectInfo i in d.info) {
				i.linker = null;
				i.effect = null;
			}
			d.id = null;
			d.info = null;
		}
		dat = null;
		efDic.Clear();
		efDic = null;
		charLinker = null;
	}

	void Start(){
		foreach (EffectData d in dat) {
			// Dictionary.Add throws on a repeated key, so every id in dat must be unique.
			efDic.Add (d.id, d);
		}
		charLinker = gameObject.GetComponent<CharLinker> ();
	}

	void meca_EffectOn( string str ){
		// Without a CharLinker on this object nothing plays, not even effects that name no linker.
		if( charLinker == null ) return;

		EffectData dat;
		//イベントの名前からef配列を検索
		if( !efDic.TryGetValue( str, out dat ) ){
			return;
		}
		foreach (EffectInfo info in dat.info) {
			GameObject link = null;
			if (info.linker != null) {
				link = charLinker.GetLinker (info.linker);
			}
			if (link == null) {
				link = gameObject;
			}
			ADVCmds.EffectOn( link, info.effect, info.noLink );
		}
	}
}
