using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The gacha top screen. GachaTop hands it the root, the cut-in and talk player and the BGM, then
/// calls init. It lists the gachas of the chosen tab as banners (the ticket tab: the tickets held, as
/// cells), a banner with a button for each draw (one, ten, today's free one), its step, extra points,
/// fever countdown, info page and stamp sheet; asks before a draw (a ten-draw in its own window),
/// draws on the server and shows each drawn card until it is tapped, then the sheet's stamp.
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
		public bool m_isFree;		// 今日の無料の1回
		public JSONObject m_row;	// the list's row: step, fever, info page, sheet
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
	public Gacha_TopTab m_tabNormal;
	public Gacha_TopTab m_tabEvent;
	public Gacha_TopTab m_tabTicket;
	public Gacha_TopTab m_tabSpecial;
	public UIGrid m_ticketGrid;
	public gacha_ticketbase m_ticketBase;	// 持っているチケットごとに複製する (非表示)
	public window_premiumgacha10play_title m_premium10;	// 感応石の10連
	public window_pointgacha10play_title m_point10;		// ポイントの10連
	public GameObject m_infoPage;		// バナーの説明ページが出ている間
	public Card m_resultCard;			// 引いたカード
	public UILabel m_resultName;
	public UIButton m_resultButton;		// 押すと次へ

	// Dialog ids by tab: the confirmation ("_1" or "_multiple" is added) and the shortage suffix of sa_error_4028.
	private static readonly string[] s_confirmIds = { "gacha_support", "gacha_event", "gacha_ticket", "gacha_jewel" };
	private static readonly string[] s_shortIds = { "_gacha_supportp", "_gacha_eventp", "", "_gacha_jewel" };

	private List<Gacha> m_gachas = new List<Gacha>();
	private List<GameObject> m_banners = new List<GameObject>();
	private JSONArray m_tickets;
	private Dictionary<GameObject, string> m_ticketCells = new Dictionary<GameObject, string>();
	private Gacha m_multi;			// 10連の窓が聞いているガチャ
	private bool m_sheetInit;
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
		m_ticketGrid = null;
		m_ticketBase = null;
		m_premium10 = null;
		m_point10 = null;
		if (m_infoPage != null && m_infoPage.activeSelf) InfoWebView.release();
		m_infoPage = null;
		m_ticketCells.Clear();
		gacha_ticketbase.TermTextures();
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
		m_ticketBase.gameObject.SetActive(false);
		m_premium10.gameObject.SetActive(false);
		m_point10.gameObject.SetActive(false);
		m_infoPage.SetActive(false);
		isSheetOn = false;
		m_ADVGacha.gscom.gameObject.SetActive(false);
		gacha_ticketbase.InitTextures();
		ShowResult(false);
		EventDelegate.Set(m_resultButton.onClick, OnClickResult);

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
		// One entry a draw button: the gacha's own count, today's free draw, the multi draw.
		foreach (JSONValue v in jo.GetArray("gachas")) {
			AddGacha(v.Obj, JsonUtil.GetInt(v.Obj, "count", 1), false);
			if (JsonUtil.GetBoolean(v.Obj, "is_free", false)) AddGacha(v.Obj, 1, true);
			if (JsonUtil.GetInt(v.Obj, "count_multi", 0) > 1) AddGacha(v.Obj, JsonUtil.GetInt(v.Obj, "count_multi", 0), false);
		}
		m_tickets = jo.GetArray("tickets");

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

	private void AddGacha(JSONObject row, int count, bool free) {
		Gacha g = new Gacha();
		g.m_id = JsonUtil.GetString(row, "gacha_id", string.Empty);
		g.m_name = JsonUtil.GetString(row, "name", string.Empty);
		g.m_itemId = JsonUtil.GetString(row, "mst_item_id", string.Empty);
		g.m_price = free ? 0 : JsonUtil.GetInt(row, "price", 0);
		g.m_count = count;
		g.m_tab = (selectTabNo)JsonUtil.GetInt(row, "gacha_type", 0);
		g.m_assetName = JsonUtil.GetString(row, "assetname", string.Empty);
		g.m_isFever = JsonUtil.GetInt(row, "fever_remain", 0) > 0;
		g.m_isFree = free;
		g.m_row = row;
		m_gachas.Add(g);
	}

	void Update() {
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec()) {
			isReturnOK = false;
			ShortCutCtrl.Jump();
		}
		// シートは出し終わったら隠す
		if (m_ADVGacha != null && !isSheetOn && !GachaSheet.isDsplaySheet && m_ADVGacha.gscom.gameObject.activeSelf) {
			m_ADVGacha.gscom.gameObject.SetActive(false);
		}
		// フィーバー終了までの時間
		foreach (GameObject bgo in m_banners) {
			GachaBanner b = bgo.GetComponent<GachaBanner>();
			if (b.m_feverStep != GachaBanner.FeverStep.Disp) continue;
			System.TimeSpan left = b.m_feverLimit - System.DateTime.Now;
			b.m_labFeverHour.text = ((int)left.TotalHours).ToString();
			b.m_labFeverMinutes.text = left.Minutes.ToString("00");
		}
	}

	// A banner for each gacha of the tab, the one my page links to first; the ticket tab lists the tickets held.
	private void ShowTab(selectTabNo tab) {
		selectTab = tab;
		foreach (GameObject go in m_banners) Destroy(go);
		m_banners.Clear();
		foreach (GameObject go in m_ticketCells.Keys) Destroy(go);
		m_ticketCells.Clear();
		if (tab == selectTabNo.Ticket) {
			StartCoroutine(ShowTickets());
			return;
		}

		List<Gacha> list = m_gachas.FindAll(g => g.m_tab == tab);
		int jump = list.FindIndex(g => g.m_assetName == s_JumpBaner);
		if (jump > 0) {
			Gacha j = list[jump];
			list.RemoveAt(jump);
			list.Insert(0, j);
		}
		s_JumpBaner = null;

		foreach (Gacha g in list) {
			if (m_banners.Exists(b => b.name == "banner_" + g.m_id)) continue;
			m_banners.Add(MakeBanner(list.FindAll(d => d.m_id == g.m_id)));
		}
		m_bannerGrid.Reposition();
	}

	// One gacha's banner: a button (its BtnElem, its message to this screen, its highlight) a draw, and the parts its row has.
	private GameObject MakeBanner(List<Gacha> draws) {
		Gacha g = draws[0];
		GameObject bgo = (GameObject)Instantiate(m_bannerBase.gameObject);
		BUtil.Nest(m_bannerGrid.gameObject, bgo);
		bgo.name = "banner_" + g.m_id;
		bgo.SetActive(true);
		GachaBanner banner = bgo.GetComponent<GachaBanner>();
		banner.m_assetName = g.m_assetName;
		banner.m_infoUrl = JsonUtil.GetString(g.m_row, "info_url", string.Empty);
		banner.m_infoButton.gameObject.SetActive(banner.m_infoUrl.Length > 0);
		banner.ShowNewIcon(JsonUtil.GetBoolean(g.m_row, "is_new", false));
		banner.ShowExtraPoint(g.m_row.ContainsKey("extra_point"));
		ShowStep(banner, g.m_row);
		if (g.m_isFever) {
			banner.m_feverLimit = System.DateTime.Now.AddMilliseconds(g.m_row.GetNumber("fever_remain"));
			banner.m_feverStep = GachaBanner.FeverStep.Start;
		}
		banner.m_sheetMstGachaID = g.m_row.ContainsKey("sheet") ? g.m_id : null;
		banner.m_sheetButton.gameObject.SetActive(banner.m_sheetMstGachaID != null);

		banner.m_buttons = new GachaBanner.Button[draws.Count];
		banner.m_buttonmsgs = new UIButtonMessage[draws.Count];
		banner.m_buttonelems = new BtnElem[draws.Count];
		for (int i = 0; i < draws.Count; i++) {
			Gacha d = draws[i];
			GameObject go = (GameObject)Instantiate(m_buttonBase.gameObject);
			BUtil.Nest(banner.m_buttonsRoot, go);
			go.name = "gacha_" + d.m_id + (d.m_isFree ? "_free" : d.m_count > 1 ? "_" + d.m_count : string.Empty);
			go.SetActive(true);
			GachaButton gb = go.GetComponent<GachaButton>();
			gb.m_type = GachaButton.Type.Gacha;
			gb.m_gachaId = d.m_id;
			gb.m_parent = banner;
			gb.m_btnelem = go.GetComponent<BtnElem>();
			gb.SetLabelText(d.m_name + " " + (d.m_price * d.m_count));
			gb.SetCountSprite(d.m_count);
			banner.m_buttonHighlightDic[go.name] = gb.m_serviceHighlight;
			banner.SetButtonHighlightActive(go.name, d.m_isFree || d.m_isFever);
			banner.m_buttons[i] = new GachaBanner.Button { m_gachaId = d.m_id, m_buttonName = go.name, m_gd = d, m_gb = gb };
			banner.m_buttonmsgs[i] = go.GetComponent<UIButtonMessage>();
			banner.m_buttonelems[i] = gb.m_btnelem;
		}
		return bgo;
	}

	// The step count and its text, and the extra points, as the gacha's row has them.
	private void ShowStep(GachaBanner banner, JSONObject row) {
		banner.ShowStepCount(row.ContainsKey("step"));
		banner.SetStepCount(JsonUtil.GetInt(row, "step", 0));
		banner.ShowStepViewstr(row.ContainsKey("step_viewstr"));
		banner.SetStepViewstr(JsonUtil.GetString(row, "step_viewstr", string.Empty));
		banner.SetExtraPoint(JsonUtil.GetInt(row, "extra_point", 0));
	}

	// A cell for each ticket held: filled up to its false yield, then checked against its time limit.
	private IEnumerator ShowTickets() {
		m_busy = true;
		foreach (JSONValue v in m_tickets) {
			string id = JsonUtil.GetString(v.Obj, "mst_item_id", string.Empty);
			int count = (int)ParamWatcher.GetItemCount(id);
			if (count <= 0) continue;
			GameObject go = (GameObject)Instantiate(m_ticketBase.gameObject);
			BUtil.Nest(m_ticketGrid.gameObject, go);
			go.name = "ticket_" + id;
			go.SetActive(true);
			m_ticketCells.Add(go, id);
			gacha_ticketbase cell = go.GetComponent<gacha_ticketbase>();
			cell.EventTerget = gameObject;
			IEnumerator init = cell.Init_forTicket(v.Obj, count);
			while (init.MoveNext() && !(init.Current is bool && !(bool)init.Current)) yield return init.Current;
			cell.InitByTime();
		}
		m_ticketGrid.Reposition();
		m_busy = false;
	}

	// A ticket cell: the ticket tab's gacha that takes it.
	private void OnPressItem(GameObject cell) {
		string id;
		if (!m_ticketCells.TryGetValue(cell, out id)) return;
		Gacha g = m_gachas.Find(d => d.m_tab == selectTabNo.Ticket && d.m_itemId == id);
		if (g != null) OnClickGacha(g);
	}

	// A tab (Gacha_TopTab sends its object).
	private void OnClickTab2(GameObject tab) {
		Gacha_TopTab[] tabs = { m_tabNormal, m_tabEvent, m_tabTicket, m_tabSpecial };
		int n = System.Array.FindIndex(tabs, t => t.gameObject == tab);
		if (n >= 0) OnClickTab((selectTabNo)n);
	}

	private void OnClickTab(selectTabNo tab) {
		if (m_busy || isSheetOn || tab == selectTab) return;
		ShowTab(tab);
	}

	// A banner's draw button (its UIButtonMessage).
	private void OnClickGachaButton(GameObject go) {
		GachaButton gb = go.GetComponent<GachaButton>();
		foreach (GachaBanner.Button b in gb.m_parent.m_buttons) {
			if (b.m_buttonName == go.name) OnClickGacha(b.m_gd);
		}
	}

	// Asks with the price and what the player holds; "ガチャを引く" (button 2) draws. A ten-draw asks in its window.
	private void OnClickGacha(Gacha g) {
		if (m_busy || isSheetOn) return;
		m_busy = true;
		if (g.m_count >= 10) {
			OpenMulti(g);
			return;
		}
		string id = s_confirmIds[(int)g.m_tab] + (g.m_count == 1 || g.m_tab == selectTabNo.Ticket ? "_1" : "_multiple");
		MsgDlgCore.TextData data = MsgDlg.Find(id);
		data.m_message = string.Format(data.m_message, g.m_price * g.m_count, ParamWatcher.GetItemCount(g.m_itemId), g.m_count);
		MsgDlg.Open(data, (ret) => {
			if (ret == 1) StartCoroutine(Draw(g));
			else m_busy = false;
		});
	}

	// The ten-draw window: the premium one for jewels, the point one for points.
	private void OpenMulti(Gacha g) {
		m_multi = g;
		int price = g.m_price * g.m_count;
		int held = (int)ParamWatcher.GetItemCount(g.m_itemId);
		if (g.m_tab == selectTabNo.Special) {
			SetMulti(m_premium10.m_title, m_premium10.m_gachamaxtime, m_premium10.m_gachatimenumber, m_premium10.m_stonenumber, g, held);
			m_premium10.m_needstonenumber.text = price.ToString();
			ShowMulti(m_premium10.gameObject, m_premium10.m_rootTween, m_premium10.m_dialogTween);
		} else {
			SetMulti(m_point10.m_title, m_point10.m_gachamaxtime, m_point10.m_gachatimenumber, m_point10.m_stonenumber, g, held);
			m_point10.m_needpointnumber.text = price.ToString();
			ShowMulti(m_point10.gameObject, m_point10.m_rootTween, m_point10.m_dialogTween);
		}
	}

	private void SetMulti(UILabel title, UILabel max, UILabel times, UILabel held, Gacha g, int count) {
		title.text = g.m_name;
		max.text = g.m_count.ToString();
		times.text = g.m_count.ToString();
		held.text = count.ToString();
	}

	private void ShowMulti(GameObject window, TweenCtrl root, TweenCtrl dialog) {
		window.SetActive(true);
		root.Play(1);
		dialog.Play(1);
	}

	// The ten-draw window's buttons.
	private void OnClickMultiOK() {
		CloseMulti();
		StartCoroutine(Draw(m_multi));
	}

	private void OnClickMultiClose() {
		CloseMulti();
		m_busy = false;
	}

	private void CloseMulti() {
		m_premium10.gameObject.SetActive(false);
		m_point10.gameObject.SetActive(false);
	}

	private IEnumerator Draw(Gacha g) {
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.gacha(g.m_id, g.m_isFree, g.m_itemId, g.m_count), (_st, _txt) => { st = _st; txt = _txt; }, true));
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

		JSONObject row = jo.GetObject("gacha");
		GameObject bgo = m_banners.Find(b => b.name == "banner_" + g.m_id);
		if (bgo != null) ShowStep(bgo.GetComponent<GachaBanner>(), row);

		// A gacha with a cut-in plays it before the cards; its talk, or its sheet's stamp, comes after them.
		bool talk = m_ADVGacha.scDic.ContainsKey(g.m_id);
		JSONObject sheet = row.ContainsKey("sheet") ? row.GetObject("sheet") : null;
		bool end = false;
		m_ADVGacha.PlayCutIn(g.m_id, string.Empty, () => end = true);
		while (!end) yield return null;
		if (talk) m_ADVGacha.DestCutIn();

		foreach (JSONValue v in jo.GetArray("rewards")) {
			yield return StartCoroutine(ShowCard(JsonUtil.GetString(v.Obj, "name", string.Empty)));
		}

		if (talk || sheet != null) {
			if (sheet != null) SetSheet(g.m_id, sheet);
			end = false;
			m_ADVGacha.StartGachaScript(false, sheet, () => end = true);
			while (!end) yield return null;
			m_ADVGacha.DestGachaScript();
		}
		if (selectTab == selectTabNo.Ticket) ShowTab(selectTab);
		m_busy = false;
	}

	// A banner's sheet button: the sheet as it stands, shown by the script.
	private void OnClickSheet(GameObject go) {
		GachaBanner banner = go.transform.parent.GetComponent<GachaBanner>();
		Gacha g = m_gachas.Find(d => d.m_id == banner.m_sheetMstGachaID);
		if (m_busy || isSheetOn || g == null) return;
		m_busy = true;
		SetSheet(g.m_id, g.m_row.GetObject("sheet"));
		m_ADVGacha.SheetInfoScript(false, g.m_id, g.m_row.GetObject("sheet"), () => {
			m_ADVGacha.DestGachaScript();
			m_busy = false;
		});
	}

	// The stamp sheet (ADVGacha's) takes the gacha's sheet: its size, its change button, the stamps in its label. The
	// list is held still until the script takes the sheet's back away (undispGachaSheetBack).
	private void SetSheet(string id, JSONObject sheet) {
		isSheetOn = true;
		GachaSheet gs = m_ADVGacha.gscom;
		gs.gameObject.SetActive(true);
		gs.m_sheetMstGachaID = id;
		gs.m_sheetMstGachaSheetID = JsonUtil.GetString(sheet, "mst_gacha_sheet_id", string.Empty);
		if (!m_sheetInit) gs.Init(sheet, this, "OnClickSheetChange");
		m_sheetInit = true;
		gs.SetChangeButtonStatus(sheet);
		int stamps = 0;
		foreach (JSONValue v in sheet.GetArray("sheet_items")) {
			if (v.Obj.GetNumber("is_stamped") != 0) stamps++;
		}
		gs.m_label.text = stamps + "/" + sheet.GetArray("sheet_items").Length;
		foreach (Gacha d in m_gachas.FindAll(d => d.m_id == id)) d.m_row.Add("sheet", sheet);
	}

	// The sheet's change button, which the script's dispGachaChangeButton waits on.
	public void OnClickSheetChange() {
		m_ADVGacha.isChangePress = true;
		m_ADVGacha.isChangeAct = true;
	}

	// A banner's info page, in the web view over the screen until it is closed.
	private void OnClickInfo(GameObject go) {
		if (m_busy || isSheetOn) return;
		m_busy = true;
		InfoWebView.init(gameObject.name, EndPoints.SessionKey);
		InfoWebView.setFrame(0f, 76f, 1136f, 564f);
		InfoWebView.loadURL(NetworkConfig.WebURL + go.transform.parent.GetComponent<GachaBanner>().m_infoUrl);
	}

	private void OnInfoWebViewFinishLoad(string url) {
		InfoWebView.hidden(false);
		m_infoPage.SetActive(true);
	}

	private void OnInfoWebViewError(string error) {
		InfoWebView.release();
		m_busy = false;
	}

	private void OnClickInfoClose() {
		InfoWebView.release();
		m_infoPage.SetActive(false);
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
