using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

/// <summary>
/// BP recovery flow outside battle (RelayBPRecoverSeq is the one inside a battle). It offers a BP
/// recovery item first, else premium currency; without enough currency it offers the shop, which opens
/// over the current screen. The callback gets true only when a shortcut was chosen in that shop (the
/// caller then leaves through ShortCutCtrl.Jump), false otherwise, recovered or not.
/// mode 0: from the BP button; 1: BP is short for what the screen wants; 2: that needs more BP than the
/// maximum. Modes 1 and 2 word the currency dialog as a BP shortage.
/// </summary>
public class BPRecoverSeq : MonoBehaviour
{
	private static BPRecoverSeq s_inst = null;

	private Action<bool> m_retAct;
	private int m_mode;
	private bool m_shortCut;
	private string m_itemId;
	private GameObject[] m_disShopGOS;
	private GameObject m_shop;

	private int epSt = 0;
	private string epTxt = string.Empty;

	void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}
	}

	public static void StartSeq(Action<bool> act, int mode = 0)
	{
		if (s_inst == null) {
			s_inst = new GameObject("BPRecoverSeq").AddComponent<BPRecoverSeq>();
		}
		s_inst.m_retAct = act;
		s_inst.m_mode = mode;
		s_inst.m_shortCut = false;
		s_inst.m_itemId = null;
		MsgDlg.OpenBg();

		if (mode == 0 && ParamWatcher.player2.bp > ParamWatcher.player2.max_bp) {
			MsgDlg.Open("bp_recover_err_0", (int ret) => { s_inst.EndSeq(); }, false);
			return;
		}
		s_inst.Phase1();
	}

	private void EndSeq()
	{
		MsgDlg.CloseBg();
		Action<bool> act = m_retAct;
		m_retAct = null;
		if (act != null) {
			act(m_shortCut);
		}
	}

	// Minutes until BP is full: bp_time is the unix time (s) when it is; 0 or past when nothing is due.
	private static int FullMinutes()
	{
		if (ParamWatcher.player2.bp >= ParamWatcher.player2.max_bp) {
			return 0;
		}
		double t;
		if (!ParamWatcher.player.TryGetNumber("bp_time", out t) || t <= 0) {
			return 0;
		}
		double sec = (ParamWatcher.UnixTimeToDateTime((int)t) - DateTime.UtcNow).TotalSeconds;
		return sec > 0 ? (int)Math.Ceiling(sec / 60.0) : 0;
	}

	private void Phase1()
	{
		int min = FullMinutes();
		JSONObject item = null;
		int itemCount = ParamWatcher.GetBPRecoverItem(ref item);
		if (item != null) {
			m_itemId = JsonUtil.GetString(item, "mst_item_id", string.Empty);
			string enddate = ParamWatcher.UnixTimeToDateTime(JsonUtil.GetInt(item, "enddate")).ToString("yyyy年MM月dd日");
			MsgDlg.OpenBPRecover(string.Empty, string.Empty, (int ret) => {
				if (ret == 1) {
					StartCoroutine(Recover("bp_repair_item", m_itemId));
				} else {
					EndSeq();
				}
			}, (GameObject dlgGO) => {
				MsgDlgWindowBPRecover dlg = dlgGO.GetComponent<MsgDlgWindowBPRecover>();
				if (dlg == null) {
					return;
				}
				MsgDlgCore.TextData data = MsgDlg.Find(min > 0 ? "bp_recover_maxitem_0_1" : "bp_recover_maxitem_0_max");
				dlg.m_messageRootE.SetActive(min > 0);
				dlg.m_messageRootF.SetActive(min <= 0);
				dlg.m_messageRootB.SetActive(false);
				string time = min >= 60 ? (min / 60) + "時間" + (min % 60) + "分" : min + "分";
				dlg.messageBPRecoverE = string.Format(data.m_message, enddate);
				dlg.messageBPRecoverE1 = string.Format(data.m_button1, time);
				dlg.messageBPRecoverE2 = string.Format(data.m_button2, itemCount);
				dlg.messageBPRecoverE3 = string.Format(data.m_button3, itemCount - 1);
			}, false, false);
			return;
		}

		// Without an item the currency pays.
		int have = ParamWatcher.GetJewelCount();
		int cost = ParamWatcher.GetUseItemCount("bp_repair");
		bool enough = have >= cost;
		string id;
		if (m_mode == 0) {
			id = "bp_recover_0" + (min >= 60 ? "_1" : "") + (enough ? "" : "_St0");
		} else {
			id = "mission_bperror" + (enough ? "" : "_nj") + (min >= 60 ? "_hm" : "");
		}
		if (min <= 0) {
			id += "_max";
		}
		MsgDlgCore.TextData td = MsgDlg.Find(id);
		if (enough) {
			td.m_message = min >= 60
				? string.Format(td.m_message, have, have - cost, min / 60, min % 60, cost)
				: string.Format(td.m_message, have, have - cost, min, cost);
		} else {
			td.m_message = min >= 60
				? string.Format(td.m_message, have, min / 60, min % 60, cost)
				: string.Format(td.m_message, have, min, cost);
		}
		MsgDlg.Open(td, (int ret) => {
			if (ret != 1) {
				EndSeq();
			} else if (ParamWatcher.GetJewelCount() < cost) {
				ShopInduce();
			} else {
				StartCoroutine(Recover("bp_repair", null));
			}
		}, false);
	}

	private IEnumerator Recover(string type, string itemId)
	{
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.item_use(type, itemId, null),
			(int _st, string _txt) => { epSt = _st; epTxt = _txt; }, true));
		Result();
	}

	private void Result()
	{
		if (epSt == 0) {
			ParamWatcher.SetData(epTxt);
			MsgDlg.Open("bp_recover_1", (int ret) => { EndSeq(); }, false);
		} else if (epSt == 2203 || epSt == 4080) {
			// BP already full / not enough currency
			ErrDlg.Open(ErrDlg.FindSAErr(epSt), (int ret) => { EndSeq(); }, false);
		} else {
			// Any other failure: back ends, the other button offers the choice again.
			ErrDlg.Open(ErrDlg.FindSAErr(epSt), (int ret) => {
				if (ret == 1) {
					Phase1();
				} else {
					EndSeq();
				}
			}, false);
		}
	}

	//--ショップ--//

	private void ShopInduce()
	{
		MsgDlg.Open("shop_induce_0", (int ret) => {
			if (ret == 1) {
				SceneLoader.s_inst.SetFadeCallBack(ShopOpen);
				SceneLoader.s_inst.FadeOut(0.2f);
			} else {
				// Declining the shop goes back to the first choice.
				Phase1();
			}
		}, false);
	}

	private void ShopOpen()
	{
		MsgDlg.CloseBg();
		m_disShopGOS = GameObject.FindGameObjectsWithTag("DisableInShop");
		foreach (GameObject go in m_disShopGOS) {
			go.SetActive(false);
		}
		Shop.s_endAct = (Shop shop) => {
			m_shop = shop.gameObject;
			m_shortCut = shop.isShortCut;
			ShopClose();
		};
		Shop.s_inpIgnore = true;
		SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
		SceneLoader.s_inst.SetFadeCallBack(() => { Shop.s_inpIgnore = false; });
		SceneLoader.s_inst.FadeIn(0.2f);
	}

	private void ShopClose()
	{
		Shop.s_inpIgnore = true;
		SceneLoader.s_inst.SetFadeCallBack(ShopCloseP2);
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	private void ShopCloseP2()
	{
		Shop.s_inpIgnore = false;
		Destroy(m_shop);
		m_shop = null;
		foreach (GameObject go in m_disShopGOS) {
			go.SetActive(true);
		}
		m_disShopGOS = null;
		MsgDlg.OpenBg();
		SceneLoader.s_inst.FadeIn(0.2f);
		if (m_shortCut) {
			// A shortcut chosen in the shop: the caller leaves through it.
			EndSeq();
		} else {
			// Back from the shop: new currency is counted in the first choice again.
			Phase1();
		}
	}
}
