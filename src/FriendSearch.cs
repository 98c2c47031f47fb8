/*
 * Drives the friend-search screen. On start it shows the player's own user code, then makes two
 * endpoint calls in turn, for the invite code and for the invite counts. It copies the friend
 * counts from ParamWatcher.friendStatus into the top bar and only then fades in. Typing enables
 * the search button, and a search either opens the FriendData scene or shows the error panel.
 * Return and the shortcut both raise isReturnOK and start a fade-out, and Update leaves the scene
 * only once that fade has finished.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendSearch : MonoBehaviour
{
	public friend_topbar2 m_friendTopbar;
	public UIButton m_search;
	public UIInput m_searchID;
	public UILabel m_myID;
	public UILabel m_code;
	public UILabel m_invitationCount;
	public GameObject m_findError;

	/// <summary>
	/// Set by OnClickReturn or NotifySC and polled by Update each frame; it is cleared before the
	/// scene change so the change runs once.
	/// </summary>
	private bool isReturnOK;
	/// <summary>
	/// Only NotifySC sets this, and it makes Update use ShortCutCtrl.Jump instead of loading
	/// FriendTop.
	/// </summary>
	private bool isShortCut;

	private void OnDestroy()
	{
		m_friendTopbar = null;
		m_search = null;
		m_searchID = null;
		m_myID = null;
		m_code = null;
		m_invitationCount = null;
		m_findError = null;
	}

	private IEnumerator _init()
	{
		m_myID.text = ParamWatcher.playerInfo.GetString("user_code");

		string txt = string.Empty;
		// The same callback serves both calls and overwrites txt, so each response is parsed
		// before the next call starts.
		Action<int, string> Epact = delegate (int _st, string _txt) { txt = _txt; };
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.get_invite_code(), Epact, true));
		var res = Boomlagoon.JSON.JSONObject.Parse(txt);
		var tmp = JsonUtil.GetString(res, "invite_code", string.Empty);
		m_code.text = tmp;

		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.get_invite_status(), Epact, true));
		res = Boomlagoon.JSON.JSONObject.Parse(txt);
		int a = JsonUtil.GetInt(res, "invite_count", 0);
		// Builds "used / max", for example invite_count 3 and max_invite_count 10 give "3 / 10"; a
		// missing key counts as 0.
		tmp = a + " / ";
		a = JsonUtil.GetInt(res, "max_invite_count", 0);
		m_invitationCount.text = tmp + a;

		double num;
		if (ParamWatcher.friendStatus.TryGetNumber("friends_count", out num)) m_friendTopbar.m_count1.text = "" + num;
		else m_friendTopbar.m_count1.text = "0";
		if (ParamWatcher.friendStatus.TryGetNumber("max_friends", out num)) m_friendTopbar.m_count2.text = "" + num;
		else m_friendTopbar.m_count2.text = "0";
		// The fade-in waits until every label has been filled.
		SceneLoader.s_inst.FadeIn(0.2f);
	}

	public void init()
	{
		StartCoroutine(_init());
	}

	// Use this for initialization
	private void Start()
	{
		isShortCut = false;
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		// The button stays off until OnChengedInput sees a non-empty input.
		m_search.isEnabled = false;
		init();
	}

	// Update is called once per frame
	private void Update()
	{
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec())
		{
			isReturnOK = false;
			// Drops the search response that _Search stored, before leaving the screen.
			TeamInfo.jsontext = null;
			if (isShortCut) ShortCutCtrl.Jump();
			else SceneManager.LoadScene("FriendTop");
		}
	}

	public void OnChengedInput()
	{
		if (m_searchID.value.Length > 0) m_search.isEnabled = true;
		else m_search.isEnabled = false;
	}

	private IEnumerator _Search()
	{
		// Searching for one's own code is refused locally, without a server call.
		if (m_searchID.value == ParamWatcher.playerInfo.GetString("user_code"))
		{
			m_search.isEnabled = false;
			m_findError.SetActive(true);
			var comm = m_findError.gameObject.transform.GetComponentInChildren<UILabel>();
			if (null != comm) comm.text = "自分自身を検索することはできません";
			// Re-enables the input that OnClickSearch disabled, so another search can be made.
			m_searchID.enabled = true;
			yield break;
		}

		string txt = string.Empty;
		Action<int, string> Epact = delegate (int _st, string _txt) { txt = _txt; };
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendsearch(m_searchID.value), Epact, true));
		TeamInfo.jsontext = txt;
		var res = Boomlagoon.JSON.JSONObject.Parse(txt);
		double scode;
		if (res.TryGetNumber("status_code", out scode) && scode == 0)
		{
			var Array = res.GetArray("friends");
			// Exactly one result counts as found; zero or several results fall through to the
			// error panel.
			if (Array.Length == 1)
			{
				// The typed ID text itself becomes the friend UID.
				FriendData.s_friendUID = int.Parse(m_searchID.value);
				if (Array[0].Obj.GetBoolean("is_friend"))
				{
					FriendData.s_DialogMode = FriendData.DialogMode.DM_SEARCH_FRIEND;
				}
				else
				{
					FriendData.s_DialogMode = FriendData.DialogMode.DM_SEARCH_ANYONE;
				}
				SceneLoader.s_inst.FadeOut(0.2f);
				// The scene is loaded only after the fade-out has completed.
				while (SceneLoader.s_inst.IsFadeExec())
				{
					yield return null;
				}
				SceneManager.LoadScene("FriendData");
				yield break;
			}
		}

		// Reached when status_code is missing or non-zero, or when the friends array does not hold
		// exactly one entry.
		m_search.isEnabled = false;
		m_findError.SetActive(true);
		var com = m_findError.gameObject.transform.GetComponentInChildren<UILabel>();
		if (null != com) com.text = "検索相手が見つかりませんでした。";
		m_searchID.enabled = true;
	}

	public void OnClickSearch()
	{
		if (TouchScreenKeyboard.visible) return; // キーボードがだしてたら推しても反応しない
		if (!m_searchID.enabled) return; // 連打対策
		// The input's enabled state works as a busy flag and stays false until _Search shows the
		// error panel or the scene changes.
		m_searchID.enabled = false;
		StartCoroutine(_Search());
	}

	public void OnClickReturn()
	{
		if (MsgDlg.IsBgOpening()) return; // ダイアログが出ていたら何もしない
		// While the error panel is open, Return only closes it and clears the typed ID instead of
		// leaving.
		if (m_findError.activeSelf)
		{
			m_findError.SetActive(false);
			m_searchID.value = string.Empty;
		}
		else
		{
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		}
	}

	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening()) return false; // ダイアログが出ていたら何もしない
		return true;
	}

	private void NotifySC()
	{
		// Marks the exit as a shortcut so that Update jumps once the fade-out ends.
		isShortCut = true;
		isReturnOK = true;
		SceneLoader.s_inst.FadeOut(0.2f);
	}
}
