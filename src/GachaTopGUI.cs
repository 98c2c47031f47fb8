using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The gacha top screen. GachaTop hands it the root, the cut-in and talk player and the BGM, then
/// calls init. It lists the gachas of the chosen tab as banners with one draw button each, asks
/// before a draw, draws on the server and shows each drawn card until it is tapped.
/// </summary>
public class GachaTopGUI : MonoBehaviour {

	/// <summary>
	/// The tabs. The number is also the gacha's "gacha_type" in the server's list.
	/// </summary>
	public enum selectTabNo {
		Normal,		// サポートポイント
		Event,		// イベントの専用ポイント
		Ticket,		// ガチャチケット
		Special,	// 感応石
	}

	/// <summary>
	/// One gacha of the list.
	/// </summary>
	public class Gacha {
		public string m_id;
		public string m_name;
		public string m_itemId;		// 引くのに使うアイテム
		public int m_price;			// 1回分
		public int m_count;			// 1回押して引く回数
		public selectTabNo m_tab;
		public string m_assetName;
		public bool m_isFever;
	}

	// 開くタブ (マイページが選ぶ)
	public static selectTabNo selectTab = selectTabNo.Special;
	// 先頭に出すバナー (マイページのリンク名)
	public static string s_JumpBaner = null;
	// スタンプシートが出ている間はリストを押せない
	public static bool isSheetOn = false;

	// GachaTop sets these before init.
	[System.NonSerialized] public GachaTop m_root;
	[System.NonSerialized] public ADVGacha m_ADVGacha;
	[System.NonSerialized] public string m_BGMDataStr;

	public UIGrid m_bannerGrid;
	public GachaBanner m_bannerBase;	// ガチャごとに複製する (非表示)
	public GachaButton m_buttonBase;	// バナーごとに複製する (非表示)
	public UIButton m_tabNormal;
	public UIButton m_tabEvent;
	public UIButton m_tabTicket;
	public UIButton m_tabSpecial;
	public Card m_resultCard;			// 引いたカード
	public UILabel m_resultName;
	public UIButton m_resultButton;		// 押すと次へ

	// Dialog ids by tab: the confirmation ("_1" or "_multiple" is added) and the shortage suffix of sa_error_4028.
	private static readonly string[] s_confirmIds = { "gacha_support", "gacha_event", "gacha_ticket", "gacha_jewel" };
	private static readonly string[] s_shortIds = { "_gacha_supportp", "_gacha_eventp", "", "_gacha_jewel" };

	private List<Gacha> m_gachas = new List<Gacha>();
	private List<GameObject> m_banners = new List<GameObject>();
	private bool m_busy = true;		// 読み込み中と引いている間
	private bool m_resultTap;
	private bool isReturnOK;

	void OnDestroy() {
		m_root = null;
		m_ADVGacha = null;
		m_bannerGrid = null;
		m_bannerBase = null;
		m_buttonBase = null;
		m_tabNormal = null;
		m_tabEvent = null;
		m_tabTicket = null;
		m_tabSpecial = null;
		m_resultCard = null;
		m_resultName = null;
		m_resultButton = null;
		m_gachas.Clear();
		m_banners.Clear();
	}

	public void init() {
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.Gacha, CheckSC, NotifySC);
		if (!string.IsNullOrEmpty(m_BGMDataStr)) SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);

		m_bannerBase.gameObject.SetActive(false);
		m_buttonBase.gameObject.SetActive(false);
		ShowResult(false);
		EventDelegate.Set(m_resultButton.onClick, OnClickResult);
		EventDelegate.Set(m_tabNormal.onClick, () => OnClickTab(selectTabNo.Normal));
		EventDelegate.Set(m_tabEvent.onClick, () => OnClickTab(selectTabNo.Event));
		EventDelegate.Set(m_tabTicket.onClick, () => OnClickTab(selectTabNo.Ticket));
		EventDelegate.Set(m_tabSpecial.onClick, () => OnClickTab(selectTabNo.Special));

		StartCoroutine(_init());
	}

	private IEnumerator _init() {
		// Every gacha (-1: all types) with the player's items.
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.gachas(-1), (_st, _txt) => { st = _st; txt = _txt; }, true));
		if (st != 0) {
			yield return StartCoroutine(OpenError(ErrDlg.FindSAErr(st)));
			SceneLoader.s_inst.GoMyPageKicker();
			yield break;
		}
		JSONObject jo = JSONObject.Parse(txt);
		ParamWatcher.SetData(jo);
		foreach (JSONValue v in jo.GetArray("gachas")) {
			Gacha g = new Gacha();
			g.m_id = JsonUtil.GetString(v.Obj, "gacha_id", string.Empty);
			g.m_name = JsonUtil.GetString(v.Obj, "name", string.Empty);
			g.m_itemId = JsonUtil.GetString(v.Obj, "mst_item_id", string.Empty);
			g.m_price = JsonUtil.GetInt(v.Obj, "price", 0);
			g.m_count = JsonUtil.GetInt(v.Obj, "count", 1);
			g.m_tab = (selectTabNo)JsonUtil.GetInt(v.Obj, "gacha_type", 0);
			g.m_assetName = JsonUtil.GetString(v.Obj, "assetname", string.Empty);
			m_gachas.Add(g);
		}

		// The cut-ins of the gachas that name a character and a sequence.
		bool end = false;
		m_ADVGacha.Init(jo, false, () => end = true);
		while (!end) yield return null;
		m_ADVGacha.GetGuideText("gachaTop", new JSONObject());

		ShowTab(selectTab);
		SceneLoader.s_inst.LoadingGUIOff(true);
		SceneLoader.s_inst.FadeIn(0.2f);
		m_busy = false;
	}

	void Update() {
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec()) {
			isReturnOK = false;
			ShortCutCtrl.Jump();
		}
	}

	// One banner with one draw button for each gacha of the tab; the banner my page links to comes first.
	private void ShowTab(selectTabNo tab) {
		selectTab = tab;
		foreach (GameObject go in m_banners) Destroy(go);
		m_banners.Clear();

		List<Gacha> list = m_gachas.FindAll(g => g.m_tab == tab);
		int jump = list.FindIndex(g => g.m_assetName == s_JumpBaner);
		if (jump > 0) {
			Gacha j = list[jump];
			list.RemoveAt(jump);
			list.Insert(0, j);
		}
		s_JumpBaner = null;

		foreach (Gacha g in list) {
			GameObject bgo = (GameObject)Instantiate(m_bannerBase.gameObject);
			BUtil.Nest(m_bannerGrid.gameObject, bgo);
			bgo.name = "banner_" + g.m_id;
			bgo.SetActive(true);
			GachaBanner banner = bgo.GetComponent<GachaBanner>();
			banner.m_assetName = g.m_assetName;

			GameObject go = (GameObject)Instantiate(m_buttonBase.gameObject);
			BUtil.Nest(banner.m_buttonsRoot, go);
			go.name = "gacha_" + g.m_id;
			go.SetActive(true);
			GachaButton gb = go.GetComponent<GachaButton>();
			gb.m_type = GachaButton.Type.Gacha;
			gb.m_gachaId = g.m_id;
			gb.m_parent = banner;
			gb.SetLabelText(g.m_name + " " + (g.m_price * g.m_count));
			gb.SetCountSprite(g.m_count);
			EventDelegate.Set(go.AddComponent<UIButton>().onClick, () => OnClickGacha(g));

			banner.m_buttons = new GachaBanner.Button[] {
				new GachaBanner.Button { m_gachaId = g.m_id, m_buttonName = go.name, m_gd = g, m_gb = gb }
			};
			m_banners.Add(bgo);
		}
		m_bannerGrid.Reposition();
	}

	private void OnClickTab(selectTabNo tab) {
		if (m_busy || isSheetOn || tab == selectTab) return;
		ShowTab(tab);
	}

	// Asks with the price and what the player holds; "ガチャを引く" (button 2) draws.
	private void OnClickGacha(Gacha g) {
		if (m_busy || isSheetOn) return;
		m_busy = true;
		string id = s_confirmIds[(int)g.m_tab] + (g.m_count == 1 || g.m_tab == selectTabNo.Ticket ? "_1" : "_multiple");
		MsgDlgCore.TextData data = MsgDlg.Find(id);
		data.m_message = string.Format(data.m_message, g.m_price * g.m_count, ParamWatcher.GetItemCount(g.m_itemId), g.m_count);
		MsgDlg.Open(data, (ret) => {
			if (ret == 1) StartCoroutine(Draw(g));
			else m_busy = false;
		});
	}

	private IEnumerator Draw(Gacha g) {
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.gacha(g.m_id, false, g.m_itemId, g.m_count), (_st, _txt) => { st = _st; txt = _txt; }, true));
		if (st != 0) {
			// Not enough to pay names what is short.
			yield return StartCoroutine(OpenError(st == 4028 ? ErrDlg.FindSAErr("sa_error_4028" + s_shortIds[(int)g.m_tab], st) : ErrDlg.FindSAErr(st)));
			m_busy = false;
			yield break;
		}
		JSONObject jo = JSONObject.Parse(txt);
		ParamWatcher.SetData(jo);
		TeamInfo.jsontext = null;	// カード画面は読み直す
		m_ADVGacha.SetGachaJson(jo);

		// A gacha with a cut-in plays it before the cards and its talk after them.
		bool talk = m_ADVGacha.scDic.ContainsKey(g.m_id);
		bool end = false;
		if (talk) {
			m_ADVGacha.PlayCutIn(g.m_id, string.Empty, () => end = true);
			while (!end) yield return null;
			m_ADVGacha.DestCutIn();
		}

		foreach (JSONValue v in jo.GetArray("rewards")) {
			yield return StartCoroutine(ShowCard(JsonUtil.GetString(v.Obj, "name", string.Empty)));
		}

		if (talk) {
			end = false;
			m_ADVGacha.StartGachaScript(false, () => end = true);
			while (!end) yield return null;
			m_ADVGacha.DestGachaScript();
		}
		m_busy = false;
	}

	// Shows one drawn card (a master persona id) until the screen is tapped.
	private IEnumerator ShowCard(string id) {
		PersonalityInfo pi = PersonalityInfo.Find(id);
		m_resultName.text = pi.m_name;
		ShowResult(true);
		yield return StartCoroutine(m_resultCard.InitSync2(id, 0, 1, 0));
		SEADMan.Play(pi.m_rarity >= PersonalityInfo.Rarity.SR ? "gacha_get_rare" : "gacha_get_normal", 0, SEADMan.soundType.ETC);
		m_resultTap = false;
		while (!m_resultTap) yield return null;
		ShowResult(false);
	}

	private void ShowResult(bool on) {
		m_resultCard.gameObject.SetActive(on);
		m_resultName.gameObject.SetActive(on);
		m_resultButton.gameObject.SetActive(on);
	}

	private void OnClickResult() {
		m_resultTap = true;
	}

	private IEnumerator OpenError(MsgDlgCore.TextData data) {
		bool close = false;
		ErrDlg.Open(data, (ret) => close = true);
		while (!close) yield return null;
	}

	private bool CheckSC() {
		if (MsgDlg.IsBgOpening()) return false;
		return !m_busy;
	}

	private void NotifySC() {
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
}
