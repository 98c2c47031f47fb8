/*
 * Shows one user's profile card: a friend, a search result, a friend request, a ranking or PVP
 * opponent, or the local player. Which one is chosen by the static s_DialogMode and s_friendUID,
 * which are set before the scene loads. Start picks the root object and title sprite and then
 * calls init. _init loads the rank badge prefabs from asset bundles, fetches opponent info in PVP
 * mode, and hands off to initSubUserRank (reads ParamWatcher.player) or initSub (reads
 * TeamInfo.jsontext). The button handlers run confirm dialogs and EndPoints calls, then set sname
 * and isReturnOK and fade out; Update loads the next scene once the fade ends, while the ranking
 * and PVP modes message a "Ranking" object instead.
 */
using System.Collections;
using UnityEngine;
using System;

using Boomlagoon.JSON;

public class FriendData : MonoBehaviour {
	/// <summary>
	/// Chooses which root object and title sprite are shown, where the data comes from, which
	/// action panel is enabled, and where Return and the shortcut lead.
	/// </summary>
	public enum DialogMode {
		DM_FRIEND,
		DM_REQUEST,
		DM_SEARCH_ANYONE,
		DM_SENDREQUEST,
		DM_SEARCH_FRIEND,
		DM_RANKING,
		DM_PVP,
		DM_USERRANK,
	}

	/// <summary>
	/// Static, so it outlives scene loads; callers set it before opening this scene. _Request sets
	/// it to DM_SENDREQUEST before reloading "FriendData", so the reloaded scene opens in that
	/// mode.
	/// </summary>
	public static DialogMode s_DialogMode = DialogMode.DM_FRIEND;
	/// <summary>
	/// user_id of the shown user, and the argument to every friend endpoint call here. In the
	/// search and sent-request modes, initSub overwrites it with the user_id of the first array
	/// entry.
	/// </summary>
	public static int s_friendUID = -1;

	public chararoot m_charaRoot;
	public UISprite m_title;
	public GameObject m_friendRoot;
	public GameObject m_pvpRoot;
	public GameObject m_playerRoot;
	public UILabel		m_friendname;
	public UILabel		m_friendID;
	public UILabel		m_lastlogin;
	public UILabel		m_comment;
	public UILabel		m_question;
	public UILabel		m_comment_only;
	public friend_agreement m_friendAgreement;
	public friend_request	m_friendRequest;
	public friend_requestcancel m_friendRequestCancel;
	public frined_remove	m_frinedRemove;
	public UILabel		m_pvp_friendname;
	public UILabel		m_pvp_friendID;
	public UILabel		m_pvp_lastlogin;
	public UILabel		m_pvp_comment;
	public UILabel		m_pvp_question;
	public UILabel		m_pvp_comment_only;
	public UILabel		m_pvp_win;
	public UILabel		m_pvp_number;
	public UILabel		m_player_name;
	public UILabel		m_player_ID;
	public UILabel		m_player_lastlogin;
	public UILabel		m_player_comment;
	public UILabel		m_player_question;
	public UILabel		m_player_comment_only;
	public	UIButton	m_return;

	/// <summary>
	/// Set by each OnClick action handler before its coroutine starts and cleared at the
	/// coroutine's end, so a second tap is ignored while a dialog or request is pending.
	/// </summary>
	private	bool		isProssecing = false;

	/// <summary>
	/// A positive SetRank result rs activates element rs-1; a result of -1 activates the element
	/// whose GameObject name matches the rank text instead.
	/// </summary>
	public GameObject[]		m_playerRanBases;
	public GameObject		m_playerrank_position;
	public playerrank_assets2		m_playerRank;
	public GameObject		m_torophy_potiton;
	public torophy_root		m_torophy;
	public UILabel		m_playerRankPoint;
	
	public UILabel	m_eventname;
	public UILabel	m_eventdate;

	public TweenCtrl2 m_tc2;
	/// <summary>
	/// Element i is given trophy rank i+1 and shows the "top(i+1)_count" value read in
	/// initSubUserRank.
	/// </summary>
	public torophy_root[] m_torophy_counts;

	//上位８人用
	public GameObject[]		m_playerRanBases_pvp;
	public GameObject		m_playerrank_position_pvp;
	public playerrank_assets2		m_playerRank_pvp;
	public UILabel		m_playerRankPoint_pvp;

	//フレンド用
	public GameObject[]		m_playerRanBases_f;
	public GameObject		m_playerrank_position_f;
	public playerrank_assets2		m_playerRank_f;
	public UILabel		m_playerRankPoint_f;

	/// <summary>
	/// Drops every inspector reference first, including the bundle-loaded prefabs in
	/// chararoot_playerrank and playerrank, so the following UnloadUnusedAssets can treat them as
	/// unreferenced.
	/// </summary>
	void OnDestroy() {
		m_charaRoot	= null;
		m_title = null;
		m_friendRoot	= null;
		m_pvpRoot	= null;
		m_playerRoot	= null;
		m_friendname	= null;
		m_friendID	= null;
		m_lastlogin	= null;
		m_comment	= null;
		m_question	= null;
		m_friendAgreement	= null;
		m_friendRequest	= null;
		m_friendRequestCancel	= null;
		m_frinedRemove	= null;
		m_pvp_friendname	= null;
		m_pvp_friendID	= null;
		m_pvp_lastlogin	= null;
		m_pvp_comment	= null;
		m_pvp_question	= null;
		m_pvp_win	= null;
		m_pvp_number	= null;
		m_player_name	= null;
		m_player_ID	= null;
		m_player_lastlogin	= null;
		m_player_comment	= null;
		m_player_question	= null;
		m_player_comment_only = null;
		m_return		= null;

		m_playerRanBases	= null;
		m_playerrank_position	= null;
		m_playerRank	= null;
		m_torophy_potiton	= null;
		m_torophy	= null;
		m_playerRankPoint	= null;

		m_eventname = null;
		m_eventdate = null;

		m_tc2 = null;
		m_torophy_counts = null;

		//上位８人用
		m_playerRanBases_pvp	= null;
		m_playerrank_position_pvp	= null;
		m_playerRank_pvp	= null;
		m_playerRankPoint_pvp	= null;

		//フレンド用
		m_playerRanBases_f	= null;
		m_playerrank_position_f	= null;
		m_playerRank_f	= null;
		m_playerRankPoint_f	= null;

		chararoot_playerrank = null;
		playerrank = null;

		UIDrawCall.ReleaseInactive();

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Return stays disabled until initSub or initSubUserRank reaches its end, so the screen cannot
	/// be left halfway through loading.
	/// </summary>
	void Awake() {
		if (m_return != null)
		{
			m_return.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Raw response text of opponent_info in PVP mode, or null when that call reports a nonzero
	/// status; initSub reads target_win_rate from it.
	/// </summary>
	private string m_OpponentInfo;

	/// <summary>
	/// Only DM_PVP makes a call here; in every other mode the coroutine ends at once and
	/// m_OpponentInfo stays null.
	/// </summary>
	private IEnumerator _init_EndPoints()
	{
		int st = 0;
		string txt = string.Empty;
		switch (s_DialogMode) {
		case DialogMode.DM_PVP:
			//対戦相手情報
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.opponent_info(Mission_Top2.s_selectQuest, s_friendUID), (int _st, string _txt)=>{
				st = _st;
				txt = _txt;
			}, true));

			m_OpponentInfo = txt;
			if (st != 0) {
				m_OpponentInfo = null;
			}

			break;
		}
	}
	/// <summary>
	/// Request id returned by AssetBundleMan.Load; it is unloaded and cleared after each asset is
	/// taken out.
	/// </summary>
	private string ldReqId = null;

	/// <summary>
	/// Rank badge prefabs filled by _init; initSub and initSubUserRank instantiate them to replace
	/// the placeholder badges, so _init must finish loading them first.
	/// </summary>
	public GameObject chararoot_playerrank;
	public GameObject playerrank;

	private IEnumerator _init() {
		string aname = null;
		// Each child object's name is used as both the bundle name and the asset name. The badge
		// that is m_charaRoot.m_playerRank goes to chararoot_playerrank, and the first other badge
		// fills playerrank.
		playerrank_assets2[] pacs = gameObject.GetComponentsInChildren<playerrank_assets2>();
		if (pacs != null) {
			for (int i = 0; i < pacs.Length; i++) {
				playerrank_assets2 pac = pacs[i];
				if (m_charaRoot.m_playerRank == pac) {
					aname = pac.gameObject.name;
				} else if (playerrank == null) {
					aname = pac.gameObject.name;
				}
				AssetBundleContainer ac = null;
				bool end = false;
				// Load reports through a callback, so the loop below yields one frame at a time
				// until the callback has set end; a null container stores nothing.
				ldReqId = AssetBundleMan.s_inst.Load(aname, (AssetBundleContainer p)=>{
					ac = p;
					end = true;
				}, 0);
				while(end == false) {
					yield return null;
				}
				if (ac != null) {
					// Waits for the asset to load, then casts AssetObj to a GameObject and keeps
					// it in a field, even though the bundle request is released just after.
					yield return ac.LoadAsset<GameObject>(aname);
					if (m_charaRoot.m_playerRank == pac) {
						chararoot_playerrank = (GameObject)ac.AssetObj;
					} else if (playerrank == null) {
						playerrank = (GameObject)ac.AssetObj;
					}
				}
				AssetBundleMan.s_inst.Unload(ldReqId);
				ldReqId = null;
			}
		}

		// Awaited so that m_OpponentInfo is set before initSub reads it.
		yield return StartCoroutine(_init_EndPoints());

		// Started without waiting; each sub-coroutine fades in and enables Return on its own.
		switch (s_DialogMode) {
		case DialogMode.DM_USERRANK:
			StartCoroutine(initSubUserRank());
			break;
		default:
			StartCoroutine(initSub());
			break;
		}

		yield return true;
	}

	/// <summary>
	/// Splits at the first newline. "Hi\nNice to meet you" puts "Hi" in q and the rest in c, and
	/// hides co's parent. "\nHello" has an empty first part, so co shows "Hello" and c's parent is
	/// hidden. Text without a newline goes whole into co. An empty or null salutation hides both
	/// parents. q's parent is never toggled, and every path uses co, so callers pass all four
	/// labels.
	/// </summary>
	public static void dispSalutation(string salutation, UILabel q, UILabel c, UILabel co = null) {
		if (!string.IsNullOrEmpty(salutation)) {
			int i = salutation.IndexOf('\n');
			if (i != -1) {
				string s = salutation.Substring(0, i).Trim();
				string a = salutation.Substring(i + 1, salutation.Length - i - 1).Trim();
				if (string.IsNullOrEmpty(s)) {
					co.text = a;
					c.transform.parent.gameObject.SetActive(false);
				} else {
					q.text = s;
					c.text = a;
					co.transform.parent.gameObject.SetActive(false);
				}
			} else {
				co.text = salutation;
				c.transform.parent.gameObject.SetActive(false);
			}
		} else {
			c.transform.parent.gameObject.SetActive(false);
			co.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the local player using the leader card of their deck. A missing "charas" array or no
	/// leader found ends the coroutine early, before the loading indicator is hidden, the fade-in
	/// runs and Return is enabled.
	/// </summary>
	private IEnumerator initSubUserRank() {

		JSONArray ja;
		if (!ParamWatcher.player["deck"].Obj.TryGetArray("charas", out ja)) {
			yield break;
		}

		string leaderID = null;
		JSONValue ljv = null;
		// With a "leader" id, the entry with a matching mst_chara_id is used; without one, the
		// entry at position 0. In both loops the last match wins.
		if (ParamWatcher.player["deck"].Obj.TryGetString("leader", out leaderID)) {
			foreach (JSONValue jv in ja) {
				if (jv.Obj["mst_chara_id"].Str == leaderID) {
					ljv = jv;
				}
			}
		} else {
			foreach (JSONValue jv in ja) {
				if (jv.Obj["position"].Number != 0) {
					continue;
				}
				leaderID = jv.Obj["mst_chara_id"].Str;
				ljv = jv;
			}
		}
		if (ljv == null) {
			yield break;
		}

		if (m_charaRoot != null) {
			int exp = 0;
			int lv = 0;

			m_charaRoot.EventTerget			= null;
			// SendMessageのあて先
			m_charaRoot.m_isDestroyRequest	= false;
			// 個別にDestroyするか
			m_charaRoot.Init(-1, -1, 0);
			m_charaRoot.SetMark(0);
			m_charaRoot.m_pInfo.cname = ljv.Obj["mst_persona_id"].Str;									// 描画するカードの名前
			exp = (int)ljv.Obj["chara_exp"].Number;
			// Three separate tables turn experience into levels: character level goes to the
			// label, and persona level and speed level go to m_pInfo for the card build below.
			lv = ParamWatcher.mst_lvup_chara_array.GetLvInExp(exp, 1);
			m_charaRoot.m_level.text = string.Empty + lv;
			exp = (int)ljv.Obj["persona_exp"].Number;
			lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(exp, 1);
			m_charaRoot.m_pInfo.clv = lv;									// UIレベル
			exp = (int)ljv.Obj["persona_spd_exp"].Number;
			lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(exp, 1);
			m_charaRoot.m_pInfo.speed = lv;									// UI速さレベル
			//キャラクター名称表示名もここでセットするとよいです
			m_charaRoot.m_name.text = ParamWatcher.player.GetString("nickname");

			// Awaited so the card exists before its element type and texture are set.
			yield return StartCoroutine(m_charaRoot.m_cardBase.InitSync2(m_charaRoot.m_pInfo.cname, m_charaRoot.m_pInfo.speed, m_charaRoot.m_pInfo.clv, (int)TeamInfo.GetCardPower(m_charaRoot.m_pInfo.cname, m_charaRoot.m_pInfo.clv), -1, Card.ThumbTypeClass.ThumbType.MID));
			//カードの属性設定
			m_charaRoot.m_cardBase.SetElementType(m_charaRoot.m_pInfo.cname, true);

			yield return StartCoroutine(TeamInfo.s_inst._SetCharaTexture(m_charaRoot.icon, leaderID));

			// With the card drawn, the icon is made fully opaque and the empty-slot image almost
			// transparent (alpha 0.01).
			m_charaRoot.icon.color = new Color(1f, 1f, 1f, 1f);
			m_charaRoot.m_cardEmpty.color = new Color(0f, 0f, 0f, 0.01f);

			m_charaRoot.SetDirty();
		}

		m_player_ID.text = ParamWatcher.player.GetString("user_code");
		m_player_name.text = ParamWatcher.player.GetString("nickname");
		string salutation = string.Empty;
		if (ParamWatcher.player.ContainsKey("salutation")) {
			salutation = ParamWatcher.player.GetString("salutation");
		}
		dispSalutation(salutation, m_player_question, m_player_comment, m_player_comment_only);
		string ll = ParamWatcher.player.GetString("last_login");
		DateTime datetime;
		// The parse result is ignored; the parsed UTC time is shown in local time as "MM/dd
		// HH:mm".
		ParamWatcher.CnvStrToUTC(ll, out datetime);
		m_player_lastlogin.text = datetime.ToLocalTime().ToString("MM/dd HH:mm");

		int rp = (int)ParamWatcher.player.GetNumber("rank_point");
		// A rank_point of -1 means no rank, and every rank widget is left as it is.
		if (rp != -1) {
			//プレーヤーランク
			m_playerRankPoint.text = string.Empty + rp;
			if (m_playerRank != null) {
				GameObject pgo = m_playerRank.gameObject.transform.parent.gameObject;

				// Replaces the placeholder badge with a clone of the loaded prefab under the same
				// parent, at unit scale and zero local position, then destroys the old one. If the
				// clone has no playerrank_assets2, the clone is destroyed and the placeholder
				// kept.
				GameObject _playerrank = (GameObject)Instantiate(playerrank, Vector3.zero, Quaternion.identity);
				playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
				if (pra != null) {
					_playerrank.transform.parent = pgo.transform;
					_playerrank.transform.localScale = Vector3.one;
					_playerrank.transform.localPosition = Vector3.zero;
					Destroy(m_playerRank.gameObject);
					m_playerRank = pra;
				} else {
					Destroy(_playerrank);
				}

				// rs picks the decoration. When positive, m_playerRanBases[rs-1] is activated if
				// the array is long enough (rs=2 activates index 1). When -1, a base is matched by
				// name. When 0 and the rank text yields no sprite names, the text is centred.
				int rs = m_playerRank.SetRank(rp, false, true);

				TweenCtrl tc = m_playerrank_position.GetComponent<TweenCtrl>();
				if (tc != null) {
					string[] rt = playerrank_assets2.GetRankSpriteNamesFromText(m_playerRank.GetRankText(rp));
					if (rt != null) {
						// The tween group depends on how many sprite names the rank text gives: 2
						// names plays group 21.
						tc.PlayGroup(19 + rt.Length);
					} else if (rs == 0 && m_playerRank.m_text != null) {
						m_playerRank.m_text.pivot = UIWidget.Pivot.Center;
					}
				}
				if (rs > 0 && m_playerRanBases != null && m_playerRanBases.Length > rs - 1) {
					m_playerRanBases[rs - 1].SetActive(true);
				}
				if (rs == -1) {
					string name = null;
					// Compares case-insensitively against the badge's rank text; if several match,
					// the last name wins.
					foreach (playerrank_assets2.FriendDataObjectName v in m_playerRank.m_FriendDataObjectNames) {
						if (v.text.ToLower() == m_playerRank.m_ranktext.ToLower()) {
							name = v.name;
						}
					}
					if (name != null) {
						foreach (GameObject go in m_playerRanBases) {
							if (go.name == name) {
								go.SetActive(true);
							}
						}
					}
				}
			}

			// The card's own badge is swapped the same way, using the chararoot prefab and
			// SetRank(rp, true, false); its return value is not used.
			if (m_charaRoot.m_playerRank != null) {
				GameObject pgo = m_charaRoot.m_playerRank.gameObject.transform.parent.gameObject;

				GameObject _playerrank = (GameObject)Instantiate(chararoot_playerrank, Vector3.zero, Quaternion.identity);
				playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
				if (pra != null) {
					_playerrank.transform.parent = pgo.transform;
					_playerrank.transform.localScale = Vector3.one;
					_playerrank.transform.localPosition = Vector3.zero;
					Destroy(m_charaRoot.m_playerRank.gameObject);
					m_charaRoot.m_playerRank = pra;
				} else {
					Destroy(_playerrank);
				}

				m_charaRoot.m_playerRank.SetRank(rp, true, false);
			}
		}

		//プレーヤー情報
		JSONObject rankingjson = ParamWatcher.player.GetObject("ranking_winning");
		if (rankingjson != null) {
			// Missing "topN_count" keys count as 0, and tcc counts the nonzero ones. Example: only
			// top1_count=2 gives tcs {2,0,0} and tcc 1, so tween 21 plays, trophy 1 shows "2" and
			// plays effect group 201.
			int[] tcs = new int[3];
			int tcc = 0;
			double tc;
			for (int i = 0; i < tcs.Length; i++) {
				if (!rankingjson.TryGetNumber("top" + (i + 1) + "_count", out tc)) {
					tc = 0;
				}
				tcs[i] = (int)tc;
				if (tc != 0) {
					tcc++;
				}
			}
			if (tcc > 0) {
				m_tc2.Play(21);
				for (int i = 0; i < m_torophy_counts.Length; i++) {
					m_torophy_counts[i].SetRank(i + 1);
					UILabel uil = m_torophy_counts[i].gameObject.GetComponentInChildren<UILabel>();
					if (uil != null) {
						uil.text = string.Empty + tcs[i];
					}
					if (tcs[i] > 0) {
						TweenCtrl tfx = m_torophy_counts[i].gameObject.GetComponentInChildren<TweenCtrl>();
						if (tfx != null) {
							tfx.PlayGroup(201 + i);
						}
					}
				}
			} else {
				// All three counts are zero, so the alternative tween 20 plays.
				m_tc2.Play(20);
			}
			if (!rankingjson.TryGetNumber("top_rank", out tc)) {
				tc = 0;
			}
			// A top_rank above 0 shows the trophy, event name and date range. A missing date
			// leaves its side empty, for example "(～2nd date)" with only an end date.
			if (tc > 0) {
				if (m_torophy != null) {
					m_torophy.SetRank((int)tc);
				}
				string ts;
				if (m_eventname != null) {
					if (rankingjson.TryGetString("top_event_name", out ts)) {
						m_eventname.text = ts;
					}
				}
				if (m_eventdate != null) {
					string tts = "(";
					if (rankingjson.TryGetString("top_start_date", out ts)) {
						ParamWatcher.CnvStrToUTC(ts, out datetime);
						tts += datetime.ToLocalTime().ToString("yyyy年MM月dd日");
					}
					tts += "～";
					if (rankingjson.TryGetString("top_end_date", out ts)) {
						ParamWatcher.CnvStrToUTC(ts, out datetime);
						tts += datetime.ToLocalTime().ToString("yyyy年MM月dd日");
					}
					tts += ")";
					m_eventdate.text = tts;
				}
			}
		}

		// End of loading: hide the loading indicator, fade in, and allow Return.
		if (m_charaRoot != null) {
			m_charaRoot.m_loading.SetActive(false);
		}
		SceneLoader.s_inst.FadeIn(0.2f);

		if (m_return != null)
		{
			m_return.isEnabled = true;
		}

		yield return true;
	}

	/// <summary>
	/// Parses TeamInfo.jsontext and takes its "friends" array, or else its "accounts" array.
	/// </summary>
	private IEnumerator initSub() {

		JSONObject res = JSONObject.Parse(TeamInfo.jsontext);
		JSONArray friendArray = null;

		int arrayindex = 0;
		if (!res.TryGetArray("friends", out friendArray)) {
			friendArray = res.GetArray("accounts");
		}

		switch (s_DialogMode) {
		case DialogMode.DM_SEARCH_ANYONE:
		case DialogMode.DM_SENDREQUEST:
		case DialogMode.DM_SEARCH_FRIEND:
			// The search and sent-request modes show the first entry and adopt its user_id, so
			// later friend requests target that user.
			s_friendUID = JsonUtil.GetInt(friendArray[arrayindex].Obj, "user_id", 0);
			break;
		default:
			// For friend, request, ranking and PVP modes the entry is found by s_friendUID. If no
			// entry matches, arrayindex ends at friendArray.Length, and the next check skips the
			// display block.
			for (arrayindex = 0; arrayindex < friendArray.Length; arrayindex++) {
				if (JsonUtil.GetInt(friendArray[arrayindex].Obj, "user_id", 0) == s_friendUID) {
					break;
				}
			}
			break;
		}
		if (arrayindex < friendArray.Length && JsonUtil.GetInt(friendArray[arrayindex].Obj, "user_id", 0) == s_friendUID) {
			
			if (m_charaRoot != null) {
				int exp = 0;
				int lv = 0;

				m_charaRoot.EventTerget			= null;							// SendMessageのあて先
				m_charaRoot.m_isDestroyRequest	= false;						// 個別にDestroyするか
				m_charaRoot.Init(arrayindex, -1, 1);
				m_charaRoot.SetMark(999);
				m_charaRoot.m_pInfo.cname = JsonUtil.GetString(friendArray[arrayindex].Obj, "mst_persona_id", string.Empty);	// 描画するカードの名前
				exp = JsonUtil.GetInt(friendArray[arrayindex].Obj, "chara_exp", 0);
				lv = ParamWatcher.mst_lvup_chara_array.GetLvInExp(exp, 1);
				m_charaRoot.m_level.text = string.Empty + lv;
				exp = JsonUtil.GetInt(friendArray[arrayindex].Obj, "persona_exp", 0);
				lv = ParamWatcher.mst_lvup_persona_array.GetLvInExp(exp, 1);
				m_charaRoot.m_pInfo.clv = lv;									// UIレベル
				exp = JsonUtil.GetInt(friendArray[arrayindex].Obj, "persona_spd_exp", 0);
				lv = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp(exp, 1);
				m_charaRoot.m_pInfo.speed = lv;									// UI速さレベル
				m_charaRoot.m_name.text = JsonUtil.GetString(friendArray[arrayindex].Obj, "nickname", string.Empty);
				// A nonzero is_friend turns on the friend mark on the card.
				if (JsonUtil.GetInt(friendArray[arrayindex].Obj, "is_friend", 0) != 0) {
					m_charaRoot.m_friend.enabled = true;
				} else {
					m_charaRoot.m_friend.enabled = false;
				}

				yield return StartCoroutine(m_charaRoot.m_cardBase.InitSync2(m_charaRoot.m_pInfo.cname, m_charaRoot.m_pInfo.speed, m_charaRoot.m_pInfo.clv, (int)TeamInfo.GetCardPower(m_charaRoot.m_pInfo.cname, m_charaRoot.m_pInfo.clv), -1, Card.ThumbTypeClass.ThumbType.MID));
				//カードの属性設定
				m_charaRoot.m_cardBase.SetElementType(m_charaRoot.m_pInfo.cname, true);

				yield return StartCoroutine(TeamInfo.s_inst._SetCharaTexture(m_charaRoot.icon, JsonUtil.GetString(friendArray[arrayindex].Obj, "mst_chara_id", string.Empty)));

				m_charaRoot.icon.color = new Color(1f, 1f, 1f, 1f);
				m_charaRoot.m_cardEmpty.color = new Color(0f, 0f, 0f, 0.01f);

				m_charaRoot.SetDirty();
			}

			// PVP entries use their own labels and the _pvp rank widgets; every other mode fills
			// the friend labels and the _f rank widgets.
			if (s_DialogMode != DialogMode.DM_PVP) {
				m_friendID.text = JsonUtil.GetString(friendArray[arrayindex].Obj, "user_code", string.Empty);
				m_friendname.text = string.Empty + JsonUtil.GetString(friendArray[arrayindex].Obj, "nickname", string.Empty);
				string salutation = JsonUtil.GetString(friendArray[arrayindex].Obj, "salutation", string.Empty);
				dispSalutation(salutation, m_question, m_comment, m_comment_only);
				string ll = JsonUtil.GetString(friendArray[arrayindex].Obj, "last_login", string.Empty);
				DateTime datetime;
				ParamWatcher.CnvStrToUTC(ll, out datetime);
				m_lastlogin.text = datetime.ToLocalTime().ToString("MM/dd HH:mm");

				// The default of -1 for a missing rank_point skips all rank widgets.
				int rp = JsonUtil.GetInt(friendArray[arrayindex].Obj, "rank_point", -1);
				if (rp != -1) {
					//フレンド情報のプレーヤーランク
					m_playerRankPoint_f.text = string.Empty + rp;
					// Same badge swap and rs handling as in initSubUserRank, applied to the _f
					// widgets.
					if (m_playerRank_f != null) {
						GameObject pgo = m_playerRank_f.gameObject.transform.parent.gameObject;

						GameObject _playerrank = (GameObject)Instantiate(playerrank, Vector3.zero, Quaternion.identity);
						playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
						if (pra != null) {
							_playerrank.transform.parent = pgo.transform;
							_playerrank.transform.localScale = Vector3.one;
							_playerrank.transform.localPosition = Vector3.zero;
							Destroy(m_playerRank_f.gameObject);
							m_playerRank_f = pra;
						} else {
							Destroy(_playerrank);
						}

						int rs = m_playerRank_f.SetRank(rp, false, true);

						TweenCtrl tc = m_playerrank_position_f.GetComponent<TweenCtrl>();
						if (tc != null) {
							string[] rt = playerrank_assets2.GetRankSpriteNamesFromText(m_playerRank_f.GetRankText(rp));
							if (rt != null) {
								tc.PlayGroup(19 + rt.Length);
							} else if (rs == 0 && m_playerRank_f.m_text != null) {
								m_playerRank_f.m_text.pivot = UIWidget.Pivot.Center;
							}
						}
						if (rs > 0 && m_playerRanBases_f != null && m_playerRanBases_f.Length > rs - 1) {
							m_playerRanBases_f[rs - 1].SetActive(true);
						}
						if (rs == -1) {
							string name = null;
							foreach (playerrank_assets2.FriendDataObjectName v in m_playerRank_f.m_FriendDataObjectNames) {
								if (v.text.ToLower() == m_playerRank_f.m_ranktext.ToLower()) {
									name = v.name;
								}
							}
							if (name != null) {
								foreach (GameObject go in m_playerRanBases_f) {
									if (go.name == name) {
										go.SetActive(true);
									}
								}
							}
						}
					}
					if (m_charaRoot.m_playerRank != null) {
						GameObject pgo = m_charaRoot.m_playerRank.gameObject.transform.parent.gameObject;

						GameObject _playerrank = (GameObject)Instantiate(chararoot_playerrank, Vector3.zero, Quaternion.identity);
						playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
						if (pra != null) {
							_playerrank.transform.parent = pgo.transform;
							_playerrank.transform.localScale = Vector3.one;
							_playerrank.transform.localPosition = Vector3.zero;
							Destroy(m_charaRoot.m_playerRank.gameObject);
							m_charaRoot.m_playerRank = pra;
						} else {
							Destroy(_playerrank);
						}

						m_charaRoot.m_playerRank.SetRank(rp, true, false);
					}
				}
			} else {
				//pvpの場合は上位８人なので形式が違うのでその前提で作る
				//ニックネーム
				m_pvp_friendID.text = JsonUtil.GetString(friendArray[arrayindex].Obj, "user_code", string.Empty);
				m_pvp_friendname.text = string.Empty + JsonUtil.GetString(friendArray[arrayindex].Obj, "nickname", string.Empty);
				string salutation = JsonUtil.GetString(friendArray[arrayindex].Obj, "salutation", string.Empty);
				dispSalutation(salutation, m_pvp_question, m_pvp_comment, m_pvp_comment_only);
				string ll = JsonUtil.GetString(friendArray[arrayindex].Obj, "last_login", string.Empty);
				DateTime datetime;
				ParamWatcher.CnvStrToUTC(ll, out datetime);
				m_pvp_lastlogin.text = datetime.ToLocalTime().ToString("MM/dd HH:mm");
				// A positive rank is shown as "N位"; 0 or a missing rank clears the label.
				int r = JsonUtil.GetInt(friendArray[arrayindex].Obj, "rank", 0);
				if (r > 0) {
					m_pvp_number.text = string.Empty + r + "位";
				} else {
					m_pvp_number.text = string.Empty;
				}
				//対戦成績
				if (m_OpponentInfo != null) {
					// target_win_rate is divided by 10 and shown with one decimal: 625 becomes
					// "62.5 ％". The label is left untouched when the opponent info call failed.
					double wr = JSONObject.Parse(m_OpponentInfo).GetNumber("target_win_rate") / 10.0f;
					m_pvp_win.text = string.Empty + wr.ToString("F1") + " ％";
				}

				int rp = JsonUtil.GetInt(friendArray[arrayindex].Obj, "rank_point", -1);
				if (rp != -1) {
					//フレンド情報のプレーヤーランク
					m_playerRankPoint_pvp.text = string.Empty + rp;
					// Same badge swap and rs handling, applied to the _pvp widgets.
					if (m_playerRank_pvp != null) {
						GameObject pgo = m_playerRank_pvp.gameObject.transform.parent.gameObject;

						GameObject _playerrank = (GameObject)Instantiate(playerrank, Vector3.zero, Quaternion.identity);
						playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
						if (pra != null) {
							_playerrank.transform.parent = pgo.transform;
							_playerrank.transform.localScale = Vector3.one;
							_playerrank.transform.localPosition = Vector3.zero;
							Destroy(m_playerRank_pvp.gameObject);
							m_playerRank_pvp = pra;
						} else {
							Destroy(_playerrank);
						}

						int rs = m_playerRank_pvp.SetRank(rp, false, true);

						TweenCtrl tc = m_playerrank_position_pvp.GetComponent<TweenCtrl>();
						if (tc != null) {
							string[] rt = playerrank_assets2.GetRankSpriteNamesFromText(m_playerRank_pvp.GetRankText(rp));
							if (rt != null) {
								tc.PlayGroup(19 + rt.Length);
							} else if (rs == 0 && m_playerRank_pvp.m_text != null) {
								m_playerRank_pvp.m_text.pivot = UIWidget.Pivot.Center;
							}
						}
						if (rs > 0 && m_playerRanBases_pvp != null && m_playerRanBases_pvp.Length > rs - 1) {
							m_playerRanBases_pvp[rs - 1].SetActive(true);
						}
						if (rs == -1) {
							string name = null;
							foreach (playerrank_assets2.FriendDataObjectName v in m_playerRank_pvp.m_FriendDataObjectNames) {
								if (v.text.ToLower() == m_playerRank_pvp.m_ranktext.ToLower()) {
									name = v.name;
								}
							}
							if (name != null) {
								foreach (GameObject go in m_playerRanBases_pvp) {
									if (go.name == name) {
										go.SetActive(true);
									}
								}
							}
						}
					}
					if (m_charaRoot.m_playerRank != null) {
						GameObject pgo = m_charaRoot.m_playerRank.gameObject.transform.parent.gameObject;

						GameObject _playerrank = (GameObject)Instantiate(chararoot_playerrank, Vector3.zero, Quaternion.identity);
						playerrank_assets2 pra = _playerrank.GetComponent<playerrank_assets2>();
						if (pra != null) {
							_playerrank.transform.parent = pgo.transform;
							_playerrank.transform.localScale = Vector3.one;
							_playerrank.transform.localPosition = Vector3.zero;
							Destroy(m_charaRoot.m_playerRank.gameObject);
							m_charaRoot.m_playerRank = pra;
						} else {
							Destroy(_playerrank);
						}

						m_charaRoot.m_playerRank.SetRank(rp, true, false);
					}
				}
			}
        }

        // friend_status is optional; when it is absent, the panels below are shown without their
        // counts.
        JSONObject jsonObj = null;
        if( !res.TryGetObject( "friend_status", out jsonObj ) ) jsonObj = null;

		// Enables the action panel for the mode. DM_PVP and DM_RANKING enable none, so those views
		// have no friend actions.
		switch (s_DialogMode) {
		case DialogMode.DM_FRIEND:
		case DialogMode.DM_SEARCH_FRIEND:
			m_frinedRemove.gameObject.SetActive(true);
            if( jsonObj != null ) {
				m_frinedRemove.m_friendTopbar.m_count1.text = string.Empty + jsonObj["friends_count"];
				m_frinedRemove.m_friendTopbar.m_count2.text = string.Empty + jsonObj["max_friends"];
            }
			break;
		case DialogMode.DM_REQUEST:
			m_friendAgreement.gameObject.SetActive(true);
            if(jsonObj != null)
                m_friendAgreement.m_friendTopbar.m_count.text = string.Empty + jsonObj["recv_request_count"];
			break;
		case DialogMode.DM_SEARCH_ANYONE:
			m_friendRequest.gameObject.SetActive(true);
            if( jsonObj != null ) {
				m_friendRequest.m_friendTopbar.m_count1.text = string.Empty + jsonObj["friends_count"];
				m_friendRequest.m_friendTopbar.m_count2.text = string.Empty + jsonObj["max_friends"];
            }
			break;
		case DialogMode.DM_SENDREQUEST:
			m_friendRequestCancel.gameObject.SetActive(true);
            if( jsonObj != null ) {
				m_friendRequestCancel.m_friendTopbar.m_count1.text = string.Empty + jsonObj["friends_count"];
				m_friendRequestCancel.m_friendTopbar.m_count2.text = string.Empty + jsonObj["max_friends"];
            }
			break;
		case DialogMode.DM_PVP:
			break;
		}

		// Same finish as in initSubUserRank: hide loading, fade in, enable Return.
		if (m_charaRoot != null) {
			m_charaRoot.m_loading.SetActive(false);
		}
		SceneLoader.s_inst.FadeIn(0.2f);
		if (m_return != null)
		{
			m_return.isEnabled = true;
		}

		yield return true;
	}

	/// <summary>
	/// Entry point for the loading chain; Start calls it after choosing the layout.
	/// </summary>
	public void init() {
		StartCoroutine(_init());
	}

    /// <summary>
    /// Shown in sent-request mode: opens a message over a background and waits until it is closed.
    /// While the background is up, OnClickReturn and CheckSC refuse input.
    /// </summary>
    private IEnumerator _SendFriendRequest() {
		bool dlgClose = false;
		MsgDlg.OpenBg();
		MsgDlg.Open("send_friendrequest_0", delegate (int res) {
			dlgClose = true;
			MsgDlg.CloseBg();
		}, false);

		while (false == dlgClose)
		{
			yield return null;
		}
    }

	/// <summary>
	/// Name of the scene Update loads, or "shortcut" to call ShortCutCtrl.Jump. isReturnOK is set
	/// together with a fade-out; from then on every input is refused until Update navigates.
	/// </summary>
	string sname;
	bool isReturnOK = false;

	/// <summary>
	/// Set only by NotifySC in the ranking and PVP modes, where the "Ranking" object handles the
	/// close; it also blocks further input.
	/// </summary>
	bool isReturn = false;

	// Use this for initialization
	void Start () {
		// CheckSC decides whether a shortcut may be taken, and NotifySC performs it.
		ShortCutCtrl.SetUp(ShortCutCtrl.Location.LastLocation, CheckSC, NotifySC);
		isReturn = false;
		switch (s_DialogMode) {
		case DialogMode.DM_SEARCH_ANYONE:
			m_friendRoot.SetActive(true);

			m_title.spriteName = "friend_search";
			

			break;
		case DialogMode.DM_FRIEND:
			m_friendRoot.SetActive(true);

			m_title.spriteName = "friend_data2";
			
			
			break;
		case DialogMode.DM_REQUEST:
		case DialogMode.DM_SEARCH_FRIEND:
			m_friendRoot.SetActive(true);

			m_title.spriteName = "friend_agreement";
			
			break;
		case DialogMode.DM_SENDREQUEST:
			m_friendRoot.SetActive(true);

			m_title.spriteName = "friend_search";
            
			StartCoroutine(_SendFriendRequest());
			break;
		case DialogMode.DM_RANKING:
			m_friendRoot.SetActive(true);

			m_title.spriteName = "friend_data2";
			
			break;
		case DialogMode.DM_USERRANK:
			m_playerRoot.SetActive(true);

			m_title.spriteName = "friend_data";
			
			break;
		case DialogMode.DM_PVP:
			m_pvpRoot.SetActive(true);

			m_title.spriteName = "friend_data2";
			
			break;
		}
		// The loading indicator stays on until initSub or initSubUserRank hides it.
		if (m_charaRoot != null) {
			m_charaRoot.m_loading.SetActive(true);
		}

		init();
	}

	/// <summary>
	/// Waits for the fade-out started by a handler. The flag is cleared before navigating, so the
	/// load or jump happens only once.
	/// </summary>
	void Update() {
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec()) {
			isReturnOK = false;
			if (sname == "shortcut") {
				ShortCutCtrl.Jump();
			} else {
				UnityEngine.SceneManagement.SceneManager.LoadScene(sname);
			}
		}
	}

	/// <summary>
	/// sw true approves the request and false rejects it. A dialog result of 0 makes no call; any
	/// other result calls the endpoint. On success the response goes to ParamWatcher.SetData, and
	/// the screen returns to the friend request list. On failure the error dialog is awaited.
	/// isProssecing is cleared on every path.
	/// </summary>
	private IEnumerator _Agreement(bool sw) {
		int select = -1;
		MsgDlg.Open(sw ? "approve_friendrequest_0" : "cancel_friendrequest_0", delegate(int res) {
			select = res;
		}, true);
		while(select < 0) {
			yield return null;
		}
		int st = 0;
		string txt = string.Empty;
		// Shared callback that captures the status and response text for either endpoint.
		Action<int, string>	epact = delegate(int _st, string _txt) {
			st = _st;
			txt = _txt;
		};
		if (select != 0) {
			if (sw) {
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequestallow(s_friendUID), epact, true));
			} else {
				yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequestcancel(s_friendUID), epact, true));
			}
			if (st == 0) {
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDREQUEST;
				ParamWatcher.SetData(txt);
				sname = "Mission_SupportSelect";
				isReturnOK = true;
				SceneLoader.s_inst.FadeOut(0.2f);
			} else {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			}
		}
		isProssecing = false;
	}

	/// <summary>
	/// Sends the request with no confirmation. On success it reloads this same scene in
	/// DM_SENDREQUEST mode, whose Start then shows the sent-request message.
	/// </summary>
	private IEnumerator _Request()
	{
		int st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequest(s_friendUID, null), delegate(int _st, string _txt) {
			st = _st;
		}, true));
		if (st == 0) {
			s_DialogMode = DialogMode.DM_SENDREQUEST;
			sname = "FriendData";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
		} else {
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
		}
		isProssecing = false;
	}

	/// <summary>
	/// After confirmation, withdraws the request this user sent; on success it goes back to
	/// FriendSearch.
	/// </summary>
	private IEnumerator _RequestCancel()
	{
		int select = -1;
		MsgDlg.Open("cancel_friendrequest_1", delegate(int res) {
			select = res;
		}, true);
		while (select < 0) {
			yield return null;
		}
		if (select != 0) {
			int st = 0;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.friendrequestsendcancel(s_friendUID), delegate(int _st, string _txt) {
				st = _st;
			}, true));
			if (st == 0) {
				sname = "FriendSearch";
				isReturnOK = true;
				SceneLoader.s_inst.FadeOut(0.2f);
			} else {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			}
		}
		isProssecing = false;
	}

	/// <summary>
	/// After confirmation, removes the friend; on success it goes back to the friend list in
	/// Mission_SupportSelect.
	/// </summary>
	private IEnumerator _Remove() {
		int select = -1;
		MsgDlg.Open("remove_friend_0", delegate(int res) {
			select = res;
		}, true);
		while(select < 0) {
			yield return null;
		}
		if (select != 0) {
			int st = 0;
			yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.frienderase(s_friendUID), delegate(int _st, string _txt) {
				st = _st;
			}, true));
			if (st == 0) {
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDLIST;
        		sname = "Mission_SupportSelect";
				isReturnOK = true;
				SceneLoader.s_inst.FadeOut(0.2f);
			} else {
				yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			}
		}
		isProssecing = false;
	}

	/// <summary>
	/// All five action handlers share the same guards (leaving, already busy, closed by Ranking)
	/// and set isProssecing before starting their coroutine.
	/// </summary>
	public void OnClickAgreement()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProssecing)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		isProssecing = true;

		StartCoroutine(_Agreement(true));
	}

	public void OnClickDontAgreement()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProssecing)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		isProssecing = true;

		StartCoroutine(_Agreement(false));
	}

	/// <summary>
	/// Entry for sending a friend request; the guards and busy flag work as in OnClickAgreement.
	/// </summary>
	public void OnClickRequest()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProssecing)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		isProssecing = true;
		StartCoroutine(_Request());
	}

	public void OnClickRequestCancel()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProssecing)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		isProssecing = true;
		StartCoroutine(_RequestCancel());
	}

	public void OnClickRemove()
	{
		if (isReturnOK)
		{
			return;
		}

		if (isProssecing)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		isProssecing = true;
		StartCoroutine(_Remove());
	}

	/// <summary>
	/// Refused while a background dialog is open or the screen is already leaving. The search modes
	/// clear TeamInfo.jsontext before returning to FriendSearch. Ranking and PVP load no scene
	/// here; they pass this GameObject to "Ranking" via OnCloseFriendData.
	/// </summary>
	public void OnClickReturn()
	{
		if (MsgDlg.IsBgOpening())
		{
			return;
		}

		if (isReturnOK)
		{
			return;
		}

		if (isReturn)
		{
			return;
		}

		switch (s_DialogMode) {
		case DialogMode.DM_FRIEND:
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDLIST;
            sname = "Mission_SupportSelect";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case DialogMode.DM_REQUEST:
			Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_FRIENDREQUEST;
			sname = "Mission_SupportSelect";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case DialogMode.DM_SEARCH_ANYONE:
		case DialogMode.DM_SENDREQUEST:
		case DialogMode.DM_SEARCH_FRIEND:
        	TeamInfo.jsontext = null;
        	sname = "FriendSearch";
        	isReturnOK = true;
        	SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case DialogMode.DM_RANKING:
		case DialogMode.DM_PVP:
			GameObject rgo = GameObject.Find("Ranking");
			if (rgo != null) {
				rgo.SendMessage("OnCloseFriendData", this.gameObject);
			}
			break;
		case DialogMode.DM_USERRANK:
			sname = "MenuTop2";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		}
	}

	/// <summary>
	/// Shortcut guard: refuses while a background dialog is open, after a return has started, or
	/// after a ranking or PVP close.
	/// </summary>
	private bool CheckSC()
	{
		if (MsgDlg.IsBgOpening())
		{
			return false;
		}

		if (isReturnOK)
		{
			return false;
		}

		if (isReturn)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Clears TeamInfo.jsontext in every mode except PVP. Scene-based modes fade out and jump
	/// through the shortcut in Update; ranking and PVP set isReturn and leave the close to
	/// "Ranking" via OnCloseFriendDataSC.
	/// </summary>
	private void NotifySC() {
		if (s_DialogMode != DialogMode.DM_PVP) {
			TeamInfo.jsontext = null;
		}

		switch (s_DialogMode)
		{
		case DialogMode.DM_FRIEND:
		case DialogMode.DM_REQUEST:
		case DialogMode.DM_SEARCH_ANYONE:
		case DialogMode.DM_SENDREQUEST:
		case DialogMode.DM_SEARCH_FRIEND:
		case DialogMode.DM_USERRANK:
			sname = "shortcut";
			isReturnOK = true;
			SceneLoader.s_inst.FadeOut(0.2f);
			break;
		case DialogMode.DM_RANKING:
		case DialogMode.DM_PVP:
			isReturn = true;
			GameObject rgo = GameObject.Find("Ranking");
			if (rgo != null) {
				rgo.SendMessage("OnCloseFriendDataSC");
			}
			break;
		}
	}
}
