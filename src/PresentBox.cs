/*
 * Shows the presents held on the server as cells, filtered by tab and split into pages, and lets
 * the player receive one present or every present of the shown tab. Awake raises the loading
 * screen and marks the screen busy; Start runs _init, which fetches the list, builds the cells
 * through MakeCells, lowers the loading screen and clears the busy flag. Most input handlers
 * return while m_isBusy is set, so no tab, page or receive action runs during a request, a rebuild
 * or the detail dialog. Leaving sets isReturnOK and starts a fade-out, and Update makes the jump
 * once the fade is over.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// プレゼントボックス画面。サーバーのプレゼント一覧をタブ別・ページ別に並べ、1件または表示中のタブの全件を受け取る。
/// One cell is made per present; a tab or page change only shows and hides cells. Every answer
/// from the server carries the whole remaining list, and the cells are made again from it.
/// </summary>
public class PresentBox : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this instance, so a
	/// newer screen's pointer is not wiped.
	/// </summary>
	public static PresentBox s_inst = null;

	/// <summary>
	/// プレゼント1件 (presentlist の "presents" の要素)
	/// </summary>
	public class Present
	{
		public int		m_id;
		public string	m_title;
		public string	m_text;
		public string	m_dispName;
		public string	m_rewardTypeStr;
		public string	m_rewardName;
		public int		m_rewardCount;
		public string	m_iconName;
		public string	m_getdate;
		public string	m_enddate;			// 受取期限の日付
		public string	m_enddatet;			// 受取期限の時刻
		public int		m_tabNo;
		public RewardInfo.CardAdditionalInfo	m_cardAdditionalInfo;

		/// <summary>
		/// A missing key falls back to 0 or an empty string; for example, a present without "tab"
		/// goes to tab 0.
		/// </summary>
		public Present(JSONObject jo)
		{
			m_id			= JsonUtil.GetInt(jo, "id", 0);
			m_title			= JsonUtil.GetString(jo, "title", string.Empty);
			m_text			= JsonUtil.GetString(jo, "text", string.Empty);
			m_dispName		= JsonUtil.GetString(jo, "viewstr", string.Empty);
			m_rewardTypeStr	= JsonUtil.GetString(jo, "reward_type", string.Empty);
			m_rewardName	= JsonUtil.GetString(jo, "reward_name", string.Empty);
			m_rewardCount	= JsonUtil.GetInt(jo, "count", 0);
			m_iconName		= JsonUtil.GetString(jo, "assetname", string.Empty);
			m_tabNo			= JsonUtil.GetInt(jo, "tab", 0);

			// Server times are UTC; they are shown in local time. A missing time shows nothing.
			DateTime dt;
			m_getdate = string.Empty;
			m_enddate = string.Empty;
			m_enddatet = string.Empty;
			if (ParamWatcher.CnvStrToUTC(JsonUtil.GetString(jo, "get_date", string.Empty), out dt)) {
				m_getdate = dt.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
			}
			if (ParamWatcher.CnvStrToUTC(JsonUtil.GetString(jo, "end_date", string.Empty), out dt)) {
				m_enddate = dt.ToLocalTime().ToString("yyyy/MM/dd");
				m_enddatet = dt.ToLocalTime().ToString("HH:mm");
			}

			// Only a card reward carries the card's levels.
			m_cardAdditionalInfo = (RewardInfo.GetType(m_rewardTypeStr) == RewardInfo.Type.Card) ? new RewardInfo.CardAdditionalInfo(jo) : null;
		}
	}

	//--[Inspector]--
	public string				m_BGMDataStr;
	public PresentButton		m_ListCellPrefab;		// プレゼントのセル
	public UIScrollView			m_ListView;
	public UIGrid				m_ListGrid;
	public PresentBoxTab[]		m_Tabs;					// 種類別のタブ。並びはプレゼントの "tab" の番号
	public PresentBoxTab		m_TabAll;				// すべて (m_Tabs の次の番号)
	public PresentPageButton	m_PageUp;				// 前のページ
	public PresentPageButton	m_PageDown;				// 次のページ
	public UILabel				m_PageNo;				// "1/3"
	public int					m_PageSize = 10;		// 1ページのセル数
	public PresentBoxDialog		m_Dialog;				// 1件の説明と受け取り

	/// <summary>
	/// Kept in the server's order for every tab; which tab a cell belongs to is read from its
	/// m_types, not from its place here.
	/// </summary>
	private List<PresentButton>	m_cells = new List<PresentButton>();
	private int					m_tabIndex;				// 表示中のタブ
	private int					m_page;
	private PresentButton		m_selected;				// 説明を出しているプレゼント
	private bool				m_isBusy;				// 読み込み中・通信中・ダイアログ表示中
	/// <summary>
	/// Set when leaving starts; it blocks a second leave and any shortcut until Update clears it.
	/// </summary>
	private bool				isReturnOK;
	/// <summary>
	/// "shortcut" makes Update call ShortCutCtrl.Jump; any other value goes to my page.
	/// </summary>
	private string				sname;

	/// <summary>タブの数。最後の1つが「すべて」</summary>
	private int TabCount { get { return m_Tabs.Length + 1; } }

	/// <summary>
	/// プレゼントのタブ番号からタブの位置を返す。種類別のタブが無い番号は「すべて」にだけ入る
	/// </summary>
	public int GetTabIndex(int tabNo)
	{
		// With 3 category tabs, tab 2 gives index 2, while tab 5 or -1 gives 3, the "all" tab.
		if (tabNo >= 0 && tabNo < m_Tabs.Length) {
			return tabNo;
		}
		return m_Tabs.Length;
	}

	void Awake()
	{
		s_inst = this;
		PresentButton.InitTextures();
		// The screen opens on the "all" tab.
		m_tabIndex = m_Tabs.Length;
		m_PageUp.EventTarget = gameObject;
		m_PageDown.EventTarget = gameObject;
		m_Dialog.gameObject.SetActive(false);
		// Busy until _init ends, so clicks during loading are ignored.
		m_isBusy = true;

		// The loading screen stays until the first list is laid out.
		LoadingTC.s_inst.BeginTC(() => {
			SceneLoader.s_inst.LoadingGUIOn(true);
		});
	}

	void Start()
	{
		// The shortcut menu asks CheckSC whether it may act and calls NotifySC to leave.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.Others, CheckSC, NotifySC);
		if (!string.IsNullOrEmpty(m_BGMDataStr)) {
			SEADMan.PlayBGMDirect("sounds/bgm/" + m_BGMDataStr);
		}
		StartCoroutine(_init());
	}

	void OnDestroy()
	{
		if (s_inst == this) {
			s_inst = null;
		}
		m_cells.Clear();
		m_selected = null;
		PresentButton.TermTextures();
		UIDrawCall.ReleaseInactive();
	}

	void Update()
	{
		// The scene is left only after the fade-out has finished.
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec()) {
			isReturnOK = false;
			if (sname == "shortcut") {
				ShortCutCtrl.Jump();
			}
			else {
				SceneLoader.s_inst.GoMyPageKicker();
			}
		}
	}

	private IEnumerator _init()
	{
		int st = 0;
		string txt = string.Empty;
		// ExCall reports the status and body through the callback; a status of 0 is success.
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.presentlist(), (int _st, string _txt) => { st = _st; txt = _txt; }, true));
		if (st != 0) {
			// On failure the loading screen is not ended here; the scene goes home through login.
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			SceneLoader.GoHomeWithLogin();
			yield break;
		}
		ParamWatcher.SetData(txt);
		yield return StartCoroutine(MakeCells(txt));

		// fl is cleared by the EndTC callback, so the loop waits until the loading transition has
		// closed.
		bool fl = true;
		LoadingTC.s_inst.EndTC(() => {
			fl = false;
		});
		while (fl) {
			yield return null;
		}
		SceneLoader.s_inst.LoadingGUIOff(true);
		SceneLoader.s_inst.FadeIn(0.2f);
		m_isBusy = false;
	}

	/// <summary>
	/// 答えの "presents" からセルを作り直す
	/// </summary>
	private IEnumerator MakeCells(string txt)
	{
		// Destroy only takes effect at the end of the frame, so old cells are hidden at once.
		foreach (PresentButton pb in m_cells) {
			pb.gameObject.SetActive(false);
			Destroy(pb.gameObject);
		}
		m_cells.Clear();

		JSONArray presents;
		// A missing "presents" array gives no cells, and ShowPage then shows page "1/1".
		if (!JSONObject.Parse(txt).TryGetArray("presents", out presents)) {
			presents = new JSONArray();
		}
		for (int i = 0; i < presents.Length; i++) {
			PresentButton pb = (PresentButton)Instantiate(m_ListCellPrefab);
			// Zero-padded index, for example the eighth cell is "present007".
			pb.name = "present" + i.ToString("000");
			pb.transform.parent = m_ListGrid.transform;
			pb.transform.localScale = Vector3.one;
			pb.transform.localPosition = Vector3.zero;
			// Cells report presses to this object.
			pb.EventTerget = gameObject;
			// One at a time: two cells loading the same icon at once would both add it to the cache.
			yield return StartCoroutine(pb.Init(new Present(presents[i].Obj), TabCount));
			m_cells.Add(pb);
		}
		ShowPage();
	}

	/// <summary>
	/// 表示中のタブのセルのうち、今のページの分だけを出す
	/// </summary>
	private void ShowPage()
	{
		int count = 0;
		foreach (PresentButton pb in m_cells) {
			// A nonzero entry at the shown tab's position means the cell belongs to that tab.
			if (pb.m_types[m_tabIndex] != 0) {
				count++;
			}
		}
		// Rounds up with at least one page: 23 cells of size 10 give (23+9)/10 = 3 pages, and 0
		// cells give 1.
		int pages = Mathf.Max(1, (count + m_PageSize - 1) / m_PageSize);
		// Pulls the page back into range, e.g. page 2 (0-based) when receiving leaves 15 cells and
		// so 2 pages becomes page 1.
		m_page = Mathf.Clamp(m_page, 0, pages - 1);

		int n = 0;
		foreach (PresentButton pb in m_cells) {
			bool show = false;
			if (pb.m_types[m_tabIndex] != 0) {
				// n counts only this tab's cells, so n 0 to 9 fall on page 0 and 10 to 19 on page
				// 1.
				show = (n / m_PageSize == m_page);
				n++;
			}
			pb.gameObject.SetActive(show);
		}
		m_PageNo.text = (m_page + 1) + "/" + pages;
		// The page buttons hide at the first and last page; the clamp above still guards a stray
		// press.
		m_PageUp.gameObject.SetActive(m_page > 0);
		m_PageDown.gameObject.SetActive(m_page < pages - 1);
		m_ListGrid.Reposition();
		m_ListView.ResetPosition();
	}

	/// <summary>
	/// タブが押された (PresentBoxTab から)
	/// </summary>
	public void OnPressTab(GameObject go)
	{
		if (m_isBusy) {
			return;
		}
		// The "all" tab is matched first; an object matching no tab leaves -1 and the press is
		// ignored.
		int idx = (go == m_TabAll.gameObject) ? m_Tabs.Length : -1;
		for (int i = 0; i < m_Tabs.Length; i++) {
			if (m_Tabs[i].gameObject == go) {
				idx = i;
			}
		}
		// Pressing the shown tab again keeps the current page.
		if (idx < 0 || idx == m_tabIndex) {
			return;
		}
		m_tabIndex = idx;
		m_page = 0;
		ShowPage();
	}

	public void OnClickPageUp(GameObject go)
	{
		if (m_isBusy) {
			return;
		}
		// May drop below 0; ShowPage clamps it back.
		m_page--;
		ShowPage();
	}

	public void OnClickPageDown(GameObject go)
	{
		if (m_isBusy) {
			return;
		}
		m_page++;
		ShowPage();
	}

	/// <summary>
	/// プレゼントが押された (PresentButton から): 説明を出す
	/// </summary>
	private void OnPressItem(GameObject go)
	{
		if (m_isBusy) {
			return;
		}
		// The dialog copies its texts from the pressed cell's fields and labels.
		m_selected = go.GetComponent<PresentButton>();
		m_Dialog.m_title.text = m_selected.m_titleName;
		m_Dialog.m_text.text = m_selected.m_Comment.text;
		m_Dialog.m_time.text = m_selected.m_Data.text;
		m_Dialog.m_timelimit.text = m_selected.m_enddate + " " + m_selected.m_enddatet;
		m_Dialog.m_Present.text = m_selected.m_ItemName.text;
		m_Dialog.m_UpItems.text = UpItemsText(m_selected.m_cardAdditionalInfo);
		// The card line is hidden when no value was raised.
		m_Dialog.m_UpItems.enabled = !string.IsNullOrEmpty(m_Dialog.m_UpItems.text);
		m_Dialog.gameObject.SetActive(true);
		// Stays busy while the dialog is open; closing it or _Receive finishing clears the flag.
		m_isBusy = true;
	}

	/// <summary>
	/// カードの上がっている値 (レベル・スピード・スキル・限界突破) の行
	/// </summary>
	private static string UpItemsText(RewardInfo.CardAdditionalInfo info)
	{
		string s = string.Empty;
		if (info == null) {
			return s;
		}
		if ((info.m_uped & RewardInfo.CardAdditionalInfo.UpItem.Exp) != 0) {
			// Each set flag adds its message filled with the matching value.
			s += string.Format(MsgDlg.Find("presentbox_upcardlv").m_message, info.m_lv);
		}
		if ((info.m_uped & RewardInfo.CardAdditionalInfo.UpItem.SpeedExp) != 0) {
			s += string.Format(MsgDlg.Find("presentbox_upspeedlv").m_message, info.m_speed);
		}
		if ((info.m_uped & RewardInfo.CardAdditionalInfo.UpItem.SkilExp) != 0) {
			s += string.Format(MsgDlg.Find("presentbox_upskilllv").m_message, info.m_skil);
		}
		if ((info.m_uped & RewardInfo.CardAdditionalInfo.UpItem.LimitBreak) != 0) {
			s += string.Format(MsgDlg.Find("presentbox_uplimitover").m_message, info.m_limitbreakNum);
		}
		return s;
	}

	/// <summary>
	/// 説明ダイアログの「受け取る」
	/// </summary>
	public void OnClickReceive()
	{
		// This runs while busy, since the open dialog set the flag; m_selected is what guards it.
		if (m_selected == null) {
			return;
		}
		m_Dialog.gameObject.SetActive(false);
		// The ID is read before m_selected is cleared, and the busy flag set by OnPressItem stays
		// on through _Receive.
		StartCoroutine(_Receive(EndPoints.s_inst.presentreceive(m_selected.m_presentID)));
		m_selected = null;
	}

	/// <summary>
	/// 説明ダイアログの「閉じる」
	/// </summary>
	public void OnClickDialogClose()
	{
		if (m_selected == null) {
			return;
		}
		m_Dialog.gameObject.SetActive(false);
		m_selected = null;
		m_isBusy = false;
	}

	/// <summary>
	/// 「一括受け取り」: 表示中のタブのプレゼントを全部受け取る
	/// </summary>
	public void OnClickReceiveAll()
	{
		if (m_isBusy) {
			return;
		}
		// No request is sent when the shown tab has no present.
		bool any = false;
		foreach (PresentButton pb in m_cells) {
			if (pb.m_types[m_tabIndex] != 0) {
				any = true;
			}
		}
		if (!any) {
			return;
		}
		m_isBusy = true;
		// The "all" tab asks for every tab (-1).
		StartCoroutine(_Receive(EndPoints.s_inst.presentreceiveall((m_tabIndex < m_Tabs.Length) ? m_tabIndex : -1)));
	}

	/// <summary>
	/// 受け取りを送り、残りの一覧でセルを作り直す。失敗したときはエラーを出して一覧を取り直す
	/// </summary>
	private IEnumerator _Receive(IEnumerator api)
	{
		// Set here as well so both callers enter _Receive with input blocked.
		m_isBusy = true;
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(api, (int _st, string _txt) => { st = _st; txt = _txt; }, true));
		// After the error dialog the list is fetched again so the cells match the server; if that
		// also fails the scene goes home through login.
		if (st != 0) {
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.presentlist(), (int _st, string _txt) => { st = _st; txt = _txt; }, true));
			if (st != 0) {
				SceneLoader.GoHomeWithLogin();
				yield break;
			}
		}
		// Both a good answer and the fetched list rebuild the cells the same way.
		ParamWatcher.SetData(txt);
		yield return StartCoroutine(MakeCells(txt));
		m_isBusy = false;
	}

	public void OnClickReturn()
	{
		// No leaving while a message dialog's background is opening.
		if (MsgDlg.IsBgOpening()) {
			return;
		}
		if (m_isBusy || isReturnOK) {
			return;
		}
		// Any name other than "shortcut" leads Update to GoMyPageKicker.
		sname = "MyPageV2Kicker";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}

	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()) {
			return false;
		}
		// The same rule as the return button: no shortcut while busy or already leaving.
		return !m_isBusy && !isReturnOK;
	}

	private void NotifySC()
	{
		// Makes Update call ShortCutCtrl.Jump once the fade-out ends.
		sname = "shortcut";
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
}
