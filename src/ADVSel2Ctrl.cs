/*
 * Builds choice buttons from JSON answers, places them, and passes the chosen index to a callback.
 * Set uses selprefab and, when no transforms are given, one of three fixed layouts. SetA can swap
 * in loaded assets and add a return button. Each ADVSel2 click goes to OnClick, which closes every
 * button and calls the callback once with the index. The return button goes through
 * CBReturnButton, which passes -1.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

[System.Serializable]
public class ADVSel2Ctrl : MonoBehaviour {

	public GameObject advctrl;
	public GameObject selprefab;
	public Transform[] pos1;
	public Transform[] pos2;
	public Transform[] pos3;
	
	private Transform[][] positions;
	private ADVSel2[] sels;

	void OnDestroy() {
		advctrl = null;
		selprefab = null;
		if (sels != null) {
			for(int i = 0; i < sels.Length; ++i) {
				sels[i] = null;
			}
		}
		sels = null;
		pos1 = null;
		pos2 = null;
		pos3 = null;
		positions = null;

		returnGO = null;
		returnAssetPostion = null;
		m_PrefabFont = null;
	}

	void Awake () {
		// Index n-1 holds the slots used when n choices are shown.
		positions = new Transform[][] {pos1, pos2, pos3};
	}

	Action<int> act;

	public bool Set(JSONValue jv_ans, JSONValue jv_trns, Action<int> _act) {
		act = _act;
		JSONArray ja0 = null, ja1 = null;
		if (jv_trns != null) {
			if (jv_trns.Type == JSONValueType.Object) {
				ja1 = jv_trns.Array;
			} else if (jv_trns.Type == JSONValueType.Array) {
				ja1 = jv_trns.Array;
			}
		}
		int cnt = 0;
		// A single string gives one choice. An array is limited by the transform count when
		// transforms exist, and otherwise by 3, the number of layouts. Any other type gives 0, and
		// Set returns false.
		if (jv_ans.Type == JSONValueType.String) {
			cnt = 1;

			ja0 = new JSONArray();
			ja0.Add(jv_ans);

		} else if (jv_ans.Type == JSONValueType.Array) {

			ja0 = jv_ans.Array;
			if (ja1 != null) {
				cnt = ja0.Length < ja1.Length ? ja0.Length : ja1.Length;
			} else {
				// For example, five answers with no transforms show three buttons.
				cnt = jv_ans.Array.Length > 3 ? 3 : jv_ans.Array.Length;
			}
		}
		sels = new ADVSel2[cnt];
		for (int i = 0; i < cnt; ++i) {
			GameObject go = (GameObject)Instantiate(selprefab);
			Vector3 p = go.transform.localPosition;
			Quaternion q = go.transform.localRotation;
			Vector3 s = go.transform.localScale;

			// The index is stored in the name so ADVSel2.OnClick can report it.
			go.name = string.Empty + i;
			sels[i] = go.GetComponent<ADVSel2>();
			sels[i].ctrl = this;
			sels[i].SetText(ja0[i]);

			if (ja1 == null) {
				// With two choices, button i goes under pos2[i] and keeps the prefab's local
				// values.
				go.transform.parent = positions[cnt-1][i];
				go.transform.localScale = s;
				go.transform.localPosition = p;
				go.transform.localRotation = q;
			} else {
				Vector3 sp = Vector3.zero;
				Quaternion sq = Quaternion.identity;
				Vector3 ss = Vector3.one;
			    ADVCmds.GetTrans(ja1[i].Obj, ref sp, ref sq, ref ss);

				// With transforms, every button shares pos1[0]'s parent. Scale is multiplied,
				// position is replaced and rotation is combined with the given values.
				go.transform.parent = positions[0][0].parent;
				go.transform.localScale = Vector3.Scale(s, ss);
				go.transform.localPosition = sp;
				go.transform.localRotation = q * sq;

				UILabel[] labs = go.GetComponentsInChildren<UILabel>();
				if (labs != null) {
					//UILabel用の係数を計算して後調整する
					Vector3 us = new Vector3((float)(1d/ss.x), (float)(1d/ss.y), (float)(1d/ss.z));
					foreach (UILabel lab in labs) {
						Vector3 os = lab.transform.localScale;
						lab.transform.localScale = Vector3.Scale(os, us);
					}
				}
			}
		}
		// The wrapper array made for a single string is emptied once its text has been used.
		if (jv_ans.Type == JSONValueType.String) {
			ja0.Clear();
		}
		ja0 = null;

		return cnt != 0;
	}

	GameObject returnGO;
	public Transform returnAssetPostion;
	public Font m_PrefabFont;

	/// <summary>
	/// Returns false, before storing the callback, if transforms are missing or a named asset is
	/// absent from dicLdAS.
	/// </summary>
	public bool SetA(JSONValue jv_ans, JSONValue jv_trns, Dictionary<string, GameObject> dicLdAS, string selAsset, string retAsset, Action<int> _act) {
		returnGO = null;

		if (jv_trns == null) {
			return false;
		}

		if (selAsset != null) {
			if (!dicLdAS.ContainsKey(selAsset)) {
				return false;
			}
		}
		if (retAsset != null) {
			if (!dicLdAS.ContainsKey(retAsset)) {
				return false;
			}
			GameObject goA;
			if (!dicLdAS.TryGetValue(retAsset, out goA)) {
				return false;
			}
			// The return button sits at returnAssetPostion with identity local values, and its
			// UIButtonMessage is pointed at CBReturnButton on this object.
			returnGO = (GameObject)GameObject.Instantiate(goA);
			returnGO.transform.parent = returnAssetPostion;
			returnGO.transform.localPosition = Vector3.zero;
			returnGO.transform.localRotation = Quaternion.identity;
			returnGO.transform.localScale = Vector3.one;

			UIButtonMessage uibm = returnGO.GetComponentInChildren<UIButtonMessage>();
			if (uibm != null) {
				uibm.target = gameObject;
				uibm.functionName = "CBReturnButton";
			}

		}


		act = _act;
		JSONArray ja0 = null, ja1 = null;

		if (jv_trns.Type == JSONValueType.Object) {
			ja1 = jv_trns.Array;
		} else if (jv_trns.Type == JSONValueType.Array) {
			ja1 = jv_trns.Array;
		}

		int cnt = 0;
		if (jv_ans.Type == JSONValueType.String) {
			cnt = 1;

			ja0 = new JSONArray();
			ja0.Add(jv_ans);

		} else if (jv_ans.Type == JSONValueType.Array) {

			ja0 = jv_ans.Array;
			// Transforms are required here, so the count is the shorter of the two arrays.
			cnt = ja0.Length < ja1.Length ? ja0.Length : ja1.Length;

		}
		sels = new ADVSel2[cnt];
		GameObject go = null;
		for (int i = 0; i < cnt; ++i) {

			if (selAsset == null) {
				go = (GameObject)Instantiate(selprefab);
			} else {
				GameObject goA;
				if (!dicLdAS.TryGetValue(selAsset, out goA)) {
					return false;
				}
				go = (GameObject)GameObject.Instantiate(goA);
				UILabel[] labs = go.GetComponentsInChildren<UILabel>();
				foreach (UILabel lab in labs) {
					//通常の親がprefabのラベルだった場合
					if (lab.gameObject.GetComponent<AssetBundlesetterUILabelSetter>() != null) {
						continue;
					}
					// Labels in a loaded asset take m_PrefabFont unless they carry
					// AssetBundlesetterUILabelSetter.
					lab.trueTypeFont = m_PrefabFont;
				}
			}

			Vector3 p = go.transform.localPosition;
			Quaternion q = go.transform.localRotation;
			Vector3 s = go.transform.localScale;

			go.name = string.Empty + i;
			sels[i] = go.GetComponent<ADVSel2>();
			sels[i].ctrl = this;
			sels[i].SetText(ja0[i]);

			Vector3 sp = Vector3.zero;
			Quaternion sq = Quaternion.identity;
			Vector3 ss = Vector3.one;
		    ADVCmds.GetTrans(ja1[i].Obj, ref sp, ref sq, ref ss);

			go.transform.parent = positions[0][0].parent;
			go.transform.localScale = Vector3.Scale(s, ss);
			go.transform.localPosition = sp;
			go.transform.localRotation = q * sq;

			UILabel[] labs2 = go.GetComponentsInChildren<UILabel>();
			if (labs2 != null) {
				//UILabel用の係数を計算して後調整する
				Vector3 us = new Vector3((float)(1d/ss.x), (float)(1d/ss.y), (float)(1d/ss.z));
				foreach (UILabel lab in labs2) {
					Vector3 os = lab.transform.localScale;
					lab.transform.localScale = Vector3.Scale(os, us);
				}
			}
		}
		if (jv_ans.Type == JSONValueType.String) {
			ja0.Clear();
		}
		ja0 = null;

		return cnt != 0;
	}

	public void OnClick(int no) {
		foreach (ADVSel2 sel in sels) {
			if (sel == null) {
				continue;
			}
			sel.Close();
		}
		if (returnGO != null) {
			UnityEngine.Object.Destroy(returnGO);
			returnGO = null;
		}
		if (act != null) {
			Action<int> x = act;
			// Cleared before the call, so later clicks on closing buttons do nothing more.
			act = null;
			x(no);
		}
	}

	void CBReturnButton(object obj) {
		foreach (ADVSel2 sel in sels) {
			if (sel == null) {
				continue;
			}
			sel.Close();
		}
		if (returnGO != null) {
			UnityEngine.Object.Destroy(returnGO);
			returnGO = null;
		}
		if (act != null) {
			Action<int> x = act;
			act = null;
			// -1 tells the callback that the return button was used instead of a choice.
			x(-1);
		}

		
	}


}
