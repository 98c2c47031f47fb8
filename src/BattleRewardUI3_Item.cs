/*
 * Fills one reward row. It sets the count label first, then looks up the item by id and, if found,
 * sets the icon from an asset bundle and the item name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleRewardUI3_Item : MonoBehaviour {

	public UILabel m_nameLabel;
	public UILabel m_countLabel;
	public UITexture m_icon;

	void OnDestroy(){
		m_nameLabel = null;
		m_countLabel = null;
		m_icon = null;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}



	public IEnumerator Init(string id, int count)
	{
		if(m_countLabel!=null){
			m_countLabel.text = count.ToString();
		}

		var iinfo = ItemInfo.Find(id);
		if(iinfo!=null){
			//アイコン
			if (string.IsNullOrEmpty (iinfo.m_assetName)) {
				m_icon.enabled = false;
			} else {
				bool loadEnd = false;
				AssetBundleContainer ac = null;
				string reqId = string.Empty;

				reqId = AssetBundleMan.s_inst.Load(iinfo.m_assetName, 
					(AssetBundleContainer p)=>{
						ac = p;
						loadEnd = true;
					});
				// The load reports only through its callback, so this polls once per frame until
				// the callback fires.
				while(!loadEnd){
					yield return null;
				}
				if (ac!=null && ac.m_data != null) {
					yield return ac.LoadAsset<Texture> (iinfo.m_assetName);
					var t = ac.AssetObj;
					if(t != null) {
						m_icon.mainTexture = t as Texture;
					}
				}
				// The request is released even when the bundle or texture failed to load.
				AssetBundleMan.s_inst.Unload (reqId);
			}
			//アイテム名
			m_nameLabel.text = iinfo.m_name;
		}
	}
}
