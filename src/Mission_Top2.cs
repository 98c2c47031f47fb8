using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

/// <summary>
/// Scene Mission_Top3: the quest list, in five tabs (story chapters, story view, events, campaigns,
/// trainings). The lists come from the server's "quests" call, one array of chapters per tab under
/// getJSONKeyNameByTabNo(tab), and are kept in TeamInfo.missionjsontext until a battle starts.
/// A tap on a chapter lists its quests here (s_selectChapter); a tap on a quest keeps it in
/// s_selectQuest (with its BP and deck count) and goes on to support select. The training tab's
/// chapter opens the training select instead, its comment entry the comment select.
/// The tab shown last is kept in PlayerPrefs, once overall and once per list mode (story or event),
/// so each way in (s_ListMode) starts on the last tab of its own mode.
/// </summary>
public class Mission_Top2 : MonoBehaviour
{
	public enum ListMode
	{
		LM_NONE,
		LM_STORY,
		LM_EVENT,
	}
	public enum selectTabNo
	{
		Chapters1,
		Chapters2,
		Events,
		Campaign,
		Training,
	}

	public static ListMode		s_ListMode = ListMode.LM_STORY;
	public static string		s_selectQuest = string.Empty;		// mst_stage_id of the chosen quest
	public static int			s_selectBP = 0;
	public static int			s_selectUseDecksCount = 0;			// decks the chosen quest uses together (0: one)
	public static int			s_selectChapter = -1;				// chapter whose quests are listed (-1: the chapter list)
	public static JSONObject	s_eventJSON = null;					// event chapter opened last
	public static bool			s_hasNewEvent = false;
	public static bool			s_hasNewStrory = false;
	public static string		s_JumpBaner = null;					// event to open first (mst_event_id), from a my page banner

	private const string KEY_TAB = "MissionTopTab";

	public UIScrollView					m_ListView;
	public UIGrid						m_Grid;
	public MissionSelect_chapterCell	m_chapterCell;		// row templates, held inactive
	public MissionSelect_chapterPVPCell	m_chapterPVPCell;	// a chapter of type "pvp": its win count; it opens the PvP ranking
	public chapter_parts				m_questCell;
	public Mission_TopTab				m_tabChapters1;
	public Mission_TopTab				m_tabChapters2;
	public Mission_TopTab				m_tabEvents;
	public Mission_TopTab				m_tabCampaign;
	public Mission_TopTab				m_tabTraining;
	public UISprite						m_newStory;
	public UISprite						m_newEvent;
	public UIButton						m_returnButton;

	[HideInInspector]
	public bool							m_isLoadEnd = false;

	private selectTabNo		m_tab;
	private JSONObject		m_list = null;
	private JSONArray		m_chapters = null;
	private string			sname = null;		// scene to go to after the fade ("": gone)

	private static selectTabNo	s_selectChapterTab;		// tab of s_selectChapter

	public static string getJSONKeyNameByTabNo(selectTabNo no)
	{
		switch (no) {
		case selectTabNo.Chapters2:	return "story";
		case selectTabNo.Events:	return "event";
		case selectTabNo.Campaign:	return "campaign";
		case selectTabNo.Training:	return "training";
		}
		return "normal";
	}

	static ListMode ModeOf(selectTabNo no)
	{
		return (no == selectTabNo.Chapters1 || no == selectTabNo.Chapters2) ? ListMode.LM_STORY : ListMode.LM_EVENT;
	}

	public static void saveTabNo(selectTabNo no)
	{
		PlayerPrefs.SetInt(KEY_TAB, (int)no);
		PlayerPrefs.SetInt(KEY_TAB + (int)ModeOf(no), (int)no);
		PlayerPrefs.Save();
	}

	// LM_NONE: the tab saved last; LM_STORY / LM_EVENT: the tab saved last in that mode.
	public static selectTabNo loadTabNo(ListMode mode)
	{
		if (mode == ListMode.LM_NONE) {
			return (selectTabNo)PlayerPrefs.GetInt(KEY_TAB, (int)selectTabNo.Chapters1);
		}
		selectTabNo def = mode == ListMode.LM_STORY ? selectTabNo.Chapters1 : selectTabNo.Events;
		return (selectTabNo)PlayerPrefs.GetInt(KEY_TAB + (int)mode, (int)def);
	}

	void OnDestroy()
	{
		m_ListView = null;
		m_Grid = null;
		m_chapterCell = null;
		m_questCell = null;
		m_list = null;
		m_chapters = null;
	}

	// What the scene holds: the row templates hidden, the tabs and the back button wired to this object.
	void Awake()
	{
		m_chapterCell.gameObject.SetActive(false);
		m_chapterPVPCell.gameObject.SetActive(false);
		m_questCell.gameObject.SetActive(false);
		foreach (Mission_TopTab tab in Tabs()) {
			tab.m_target = gameObject;
			SetButton(tab, tab.OnPressTab);
		}
		SetButton(m_returnButton, OnClickReturn);
	}

	void Start()
	{
		m_tab = loadTabNo(ListMode.LM_NONE);
		if (s_ListMode != ListMode.LM_NONE && ModeOf(m_tab) != s_ListMode) {
			m_tab = loadTabNo(s_ListMode);
		}
		if (!string.IsNullOrEmpty(ShortCutCtrl.s_inst.m_MissionBGMStr)) {
			SEADMan.PlayBGMDirect("sounds/bgm/" + ShortCutCtrl.s_inst.m_MissionBGMStr);
		}
		StartCoroutine(_init());
	}

	IEnumerator _init()
	{
		Tutorial.Progress tutoProg = Tutorial.GetProgress();
		if (tutoProg != null && !string.IsNullOrEmpty(tutoProg.m_json1Path)) {
			// The tutorial lists its own quests.
			yield return StartCoroutine(SceneLoader.s_inst.DownloadJson(tutoProg.m_json1Path));
			m_list = SceneLoader.s_inst.m_loadedJson;
		} else {
			if (TeamInfo.missionjsontext == null) {
				int st = 0;
				string txt = null;
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.quests(), (int _st, string _txt) => {
					st = _st;
					txt = _txt;
				}, true));
				if (st != 0) {
					yield return StartCoroutine(ErrDlg.OpenSAErr(st));
					SceneLoader.GoHomeWithLogin();
					yield break;
				}
				TeamInfo.missionjsontext = txt;
			}
			m_list = JSONObject.Parse(TeamInfo.missionjsontext);
		}

		// Back from support select: the same chapter's quests again.
		int chapter = s_selectChapterTab == m_tab ? s_selectChapter : -1;
		ShowTab(m_tab);
		if (!string.IsNullOrEmpty(s_JumpBaner)) {
			chapter = -1;
			for (int i = 0; m_chapters != null && i < m_chapters.Length; i++) {
				if (JsonUtil.GetString(m_chapters[i].Obj, "mst_event_id", string.Empty) == s_JumpBaner) {
					chapter = i;
				}
			}
			s_JumpBaner = null;
		}
		if (chapter >= 0) {
			OpenChapter(chapter);
		}

		SceneLoader.s_inst.LoadingGUIOff(true);
		SceneLoader.s_inst.FadeIn();
		m_isLoadEnd = true;
		SetUpShortCut();
	}

	void Update()
	{
		if (string.IsNullOrEmpty(sname) || SceneLoader.s_inst.IsFadeExec()) {
			return;
		}
		string next = sname;
		sname = string.Empty;
		switch (next) {
		case "MyPageV2Kicker":	SceneLoader.s_inst.GoMyPageKicker();	break;
		case "TrainingSelect":	SceneLoader.s_inst.GoTrainingSelect();	break;
		case "CommentInpSelect":	SceneLoader.s_inst.GoCommentInpSelect();	break;
		case "shortcut":		ShortCutCtrl.Jump();					break;
		default:				SceneManager.LoadScene(next);			break;
		}
	}

	Mission_TopTab[] Tabs()
	{
		// in the order of selectTabNo
		return new Mission_TopTab[] { m_tabChapters1, m_tabChapters2, m_tabEvents, m_tabCampaign, m_tabTraining };
	}

	// The scene's buttons: a tap on the object runs cb.
	static void SetButton(Component c, EventDelegate.Callback cb)
	{
		UIButton btn = c.GetComponent<UIButton>();
		if (btn == null) {
			btn = c.gameObject.AddComponent<UIButton>();
		}
		EventDelegate.Set(btn.onClick, cb);
	}

	T AddRow<T>(T template, string name) where T : Component
	{
		T row = Instantiate(template);
		row.name = name;
		row.transform.parent = m_Grid.transform;
		row.transform.localScale = Vector3.one;
		row.gameObject.SetActive(true);
		return row;
	}

	void ClearList()
	{
		Transform t = m_Grid.transform;
		while (t.childCount > 0) {
			Transform child = t.GetChild(0);
			child.parent = null;
			Destroy(child.gameObject);
		}
	}

	// The chapter list of a tab.
	void ShowTab(selectTabNo tab)
	{
		m_tab = tab;
		saveTabNo(tab);
		s_ListMode = ModeOf(tab);
		s_selectChapter = -1;
		if (s_ListMode == ListMode.LM_STORY) {
			s_hasNewStrory = false;
		} else {
			s_hasNewEvent = false;
		}
		m_newStory.enabled = s_hasNewStrory;
		m_newEvent.enabled = s_hasNewEvent;

		ClearList();
		m_chapters = m_list != null ? m_list.GetArray(getJSONKeyNameByTabNo(tab)) : null;
		for (int i = 0; m_chapters != null && i < m_chapters.Length; i++) {
			JSONObject json = m_chapters[i].Obj;
			if (JsonUtil.GetString(json, "type", string.Empty) == "pvp") {
				MissionSelect_chapterPVPCell pvp = AddRow(m_chapterPVPCell, "chapter" + (i + 1));
				pvp.m_win_count.text = string.Empty + JsonUtil.GetInt(json, "win_count", 0);
				SetButton(pvp, () => OpenPvp(json));
				continue;
			}
			MissionSelect_chapterCell cell = AddRow(m_chapterCell, "chapter" + (i + 1));
			cell.Init(json, i);
			cell.EventTerget = gameObject;
			// new: a quest not yet fought; cleared: every quest cleared
			JSONArray quests = json.GetArray("quests");
			bool newf = false;
			bool clearf = quests != null && quests.Length > 0;
			for (int q = 0; quests != null && q < quests.Length; q++) {
				newf |= JsonUtil.GetInt(quests[q].Obj, "battle_num", -1) == 0;
				clearf &= JsonUtil.GetInt(quests[q].Obj, "clear_num", -1) > 0;
			}
			cell.SetNewIcon(newf, clearf);
			SetButton(cell, cell.OnClickMain);
		}
		m_Grid.Reposition();
		m_ListView.ResetPosition();
	}

	// The quest list of a chapter (the training chapter opens the training select).
	void OpenChapter(int index)
	{
		if (m_chapters == null || index < 0 || index >= m_chapters.Length) {
			return;
		}
		if (m_tab == selectTabNo.Training) {
			// the tab's comment entry opens the comment select (a comment's talk comes back to this tab)
			GoScene(JsonUtil.GetString(m_chapters[index].Obj, "type", string.Empty) == "comment" ? "CommentInpSelect" : "TrainingSelect");
			return;
		}
		JSONObject json = m_chapters[index].Obj;
		s_selectChapter = index;
		s_selectChapterTab = m_tab;
		s_selectUseDecksCount = JsonUtil.GetInt(json, "use_decks_count", 0);
		if (m_tab != selectTabNo.Chapters1) {
			s_eventJSON = new JSONObject(json);
		}

		ClearList();
		JSONArray quests = json.GetArray("quests");
		for (int i = 0; quests != null && i < quests.Length; i++) {
			chapter_parts part = AddRow(m_questCell, "quest" + (i + 1));
			part.Init(quests[i], i);
			part.EventTerget = gameObject;
			SetButton(part, () => part.SendMessage("OnPressItem", part.gameObject));
		}
		m_Grid.Reposition();
		m_ListView.ResetPosition();
		if (Tutorial.GetProgress() != null) {
			Tutorial.SaveAndCheckNext(null);
		}
		if (m_isLoadEnd) {
			ShortCutCtrl.SetMissionPh(ShortCutCtrl.MissionPh.MissionSel);
		}
	}

	// PvP starts at the ranking of PvP, whose opponent select leads to the final check; the chapter's quest is the one fought.
	void OpenPvp(JSONObject json)
	{
		if (!CanTap()) {
			return;
		}
		JSONArray quests = json.GetArray("quests");
		if (quests != null && quests.Length > 0) {
			s_selectQuest = JsonUtil.GetString(quests[0].Obj, "mst_stage_id", string.Empty);
			s_selectBP = JsonUtil.GetInt(quests[0].Obj, "bp", 0);
		}
		BattleInfo2.s_inst.SetEventData(json);
		Ranking.s_RankingID = "pvp";
		Ranking.s_RankingFrom = "Mission_Top3";
		Ranking.s_RankingMode = Ranking.RankingMode.RM_PVP;
		PlayerPrefs.SetString("mv2kNext", "Ranking");
		GoScene("MyPageV2Kicker");
	}

	void SelectQuest(chapter_parts part)
	{
		JSONObject json = m_chapters[s_selectChapter].Obj;
		s_selectQuest = part.qID;
		s_selectBP = part.qBC;
		if (s_selectUseDecksCount != 0) {
			s_selectUseDecksCount = part.useDecksCount;
		}
		// Story chapters have no event conditions.
		BattleInfo2.s_inst.SetEventData(m_tab == selectTabNo.Chapters1 ? null : json);
		BattleInfo2.s_inst.SetChapterDataForReplayVideo(JsonUtil.GetString(json, "name", string.Empty), part.number);
		// A new quest: a new support list.
		TeamInfo.jsontext = null;
		TeamInfo.s_supportjsontext = null;
		Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_SUPPORT;
		if (Tutorial.GetProgress() != null) {
			sname = string.Empty;
			Tutorial.SaveAndCheckNext(() => GoScene("Mission_SupportSelect"));
			return;
		}
		GoScene("Mission_SupportSelect");
	}

	void GoScene(string scene)
	{
		sname = scene;
		SceneLoader.s_inst.FadeOut();
	}

	bool CanTap()
	{
		return m_isLoadEnd && sname == null && !MsgDlg.IsBgOpening();
	}

	void SetUpShortCut()
	{
		ShortCutCtrl.isMission = s_ListMode == ListMode.LM_STORY;
		ShortCutCtrl.SetUp(ShortCutCtrl.isMission ? ShortCutCtrl.Location.Mission : ShortCutCtrl.Location.Event, CheckSC, NotifySC);
		ShortCutCtrl.SetMissionPh(s_selectChapter >= 0 ? ShortCutCtrl.MissionPh.MissionSel : ShortCutCtrl.MissionPh.Top);
	}

	bool CheckSC()
	{
		return CanTap() && Tutorial.GetProgress() == null;
	}

	void NotifySC()
	{
		GoScene("shortcut");
	}

	void OnPressTab(GameObject go)
	{
		if (!CheckSC()) {
			return;
		}
		int no = System.Array.IndexOf(Tabs(), go.GetComponent<Mission_TopTab>());
		if (no >= 0) {
			ShowTab((selectTabNo)no);
			SetUpShortCut();
		}
	}

	// A chapter's main button.
	void OnClickMain(GameObject go)
	{
		if (!CanTap()) {
			return;
		}
		OpenChapter(go.GetComponent<MissionSelect_chapterCell>().m_index);
	}

	// A press on a chapter or on a quest.
	void OnPressItem(GameObject go)
	{
		if (!CanTap()) {
			return;
		}
		chapter_parts part = go.GetComponent<chapter_parts>();
		if (part != null) {
			SelectQuest(part);
		} else if (go.GetComponent<MissionSelect_chapterCell>() != null) {
			OpenChapter(go.GetComponent<MissionSelect_chapterCell>().m_index);
		}
	}

	// An event chapter's second button: the event's talks.
	void OnClickSub(GameObject go)
	{
		if (!CanTap() || m_tab == selectTabNo.Chapters1 || m_tab == selectTabNo.Chapters2) {
			return;
		}
		JSONObject json = m_chapters[go.GetComponent<MissionSelect_chapterCell>().m_index].Obj;
		CommuSelCtrl3.eventNew = true;
		SceneLoader.s_inst.GoCommuEventSelect(json, json);
	}

	// Back: from a chapter's quests to the chapter list, from there to my page.
	void OnClickReturn()
	{
		if (!CheckSC()) {
			return;
		}
		if (s_selectChapter >= 0) {
			ShowTab(m_tab);
			SetUpShortCut();
			return;
		}
		GoScene("MyPageV2Kicker");
	}
}
