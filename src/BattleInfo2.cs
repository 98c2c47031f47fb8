/*
 * Holds the state of one battle as a singleton MonoBehaviour. This state covers the quest settings
 * handed over from the chapter screen, the parsed QuestInfo, the player, friend and enemy builds
 * for the current stage, and the scenes to return to afterwards. InitStage reads questInfo, so
 * InitQuest must run before it; NextStage then moves through the stages and TermQuest clears the
 * per-quest values. Each frame, Update advances a Preloader queue that loads one asset bundle
 * object or voice set at a time, and it eases a loading bar fed by AddLoadProgress and
 * SetLoadProgress. LateUpdate then frees preload entries whose reference count has fallen to zero.
 * The nested Character class resolves persona, costume model, voice, skill and booster card data
 * for each fighter.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;

[System.Serializable]
public class BattleInfo2	: MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this instance, so
	/// destroying an older instance never unregisters a newer one. GetMultiDeckNo, InitStage and
	/// Preloader.Update all reach the component through it, and Preloader.Update dereferences it,
	/// so it must be set whenever the preload queue holds work.
	/// </summary>
	public static BattleInfo2 s_inst;

	////////////////////////////
	// Quest Info
	//
	public class QuestInitParam
	{
		/// <summary>
		/// A plain carrier that SetQuestIdFromChapter copies field by field into the component:
		/// m_jsonObj becomes questJson and m_pvpTactics becomes the player-side tactic.
		/// </summary>
		public JSONObject m_jsonObj;
		public string m_questId;
		public int m_supportUserId;
		public string m_tokuseiSelectId;
		public string m_questType;
		public int m_deckNo;
		public string m_backToSceneName;
		public string m_backToSceneNameLose;
		public BattleInfo2.NPCCmd m_pvpTactics;

		~QuestInitParam()
		{
			m_jsonObj = null;
		}
	}
	
	[SerializeField]
	private DateTime m_startTime;

	[SerializeField]
	private string m_questId;					// クエストID
	[SerializeField]
	private QuestInfo m_questInfo;				// クエスト情報
	private JSONObject m_questJson;				// クエスト情報 JSON
	[SerializeField]
	private string m_questType;					// クエスト種別
	[SerializeField]
	private int m_supportUserId;				// 助っ人のユーザID
	private JSONObject m_supportJson;			// 助っ人情報
	[SerializeField]
	private int m_supportCharaLv;				// 助っ人のキャラレベル
	[SerializeField]
	private string m_tokuseiSelectId;			// 特性で選択した味方のメンバーID
	[SerializeField]
	private string m_deckType;					// デッキタイプ

	[SerializeField]
	private int m_deckNo;						// デッキ番号

	/// <summary>
	/// Zero-based index into questInfo.stages, exposed as stageIndex. NextStage increments it, and
	/// IsLastStage compares stageIndex + 1 with the stage count.
	/// </summary>
	[SerializeField]
	private int m_stage;						// 現在進行中のステージ

	public string m_bg;							// 背景ID
	public Character[] m_player;				// プレイヤー情報
	public Character m_friend;					// フレンド情報
	public Character[] m_enemy;					// 敵情報

	/// <summary>
	/// Recomputed by every InitStage. It is true when any enemy of the current stage has a non-zero
	/// isBoss, and IsBossStage combines it with IsLastStage.
	/// </summary>
	private bool m_isBossExist;					// ボスいるか？
	
	public Deck[] m_decks;

	/// <summary>
	/// InitQuest fills this rate and the two below from percentages divided by 100, so a value of
	/// 150 becomes 1.5.
	/// </summary>
	private float m_hpRate;						// 味方の初期HP補正＆回復効果の倍率
	private CharaInfo.StatusScope[] m_hpRateScope;
	private float m_hpRateP;					// 敵による味方の回復効果の倍率
	private float m_hpRateE;					// 味方による敵の回復効果の倍率

	[SerializeField]
	private bool	m_tutorial;					// チュートリアルフラグ

	[HideInInspector] public string	m_assetName;

	// ロード進捗
	private LinkedList<ProgressParam> m_progress;
	/// <summary>
	/// Fraction of registered progress keys that are checked, recomputed by SetLoadProgress;
	/// m_loadProgressCurrent eases toward it each frame in UpdateLoadProgress.
	/// </summary>
	private float m_loadProgressTarget;
	private float m_loadProgressCurrent;

	// ボイス
	private BattleVoiceSet m_voiceSet;

	// プリロード
	public bool m_preloadOff;
	/// <summary>
	/// The deck whose asset and voice names currently hold references in m_preloader; PreloadStart
	/// uses it to release the previous deck's references.
	/// </summary>
	private DeckPreloadParam m_preloadCurrentDeck;
	private Preloader m_preloader = new Preloader();
	/// <summary>
	/// Starts true, so the preload queue does not begin loading until PreloadStop(false) is called;
	/// PreloadEnd sets it back to true.
	/// </summary>
	public bool m_preloadStop = true;

	/// <summary>
	/// Clears the singleton only when it still refers to this component, then empties and drops the
	/// JSON objects this component keeps.
	/// </summary>
	private void OnDestroy()
	{
		if (s_inst == this)
		{
			s_inst = null;
		}
		m_questInfo = null;
		m_questJson = null;
		m_player = null;
		m_friend = null;
		m_enemy = null;
		m_voiceSet = null;
		m_assetName = null;
		if (m_progress != null)
		{
			m_progress.Clear();
			m_progress = null;
		}
		if (m_eventItemJson != null)
		{
			m_eventItemJson.Clear();
			m_eventItemJson = null;
		}
		if (m_supportJson != null)
		{
			m_supportJson.Clear();
			m_supportJson = null;
		}
	}
	/// <summary>
	/// Registers the singleton and creates the progress list and voice component. TermQuest and
	/// ResetLoadProgress call m_progress without a null check, so they need Awake to have run.
	/// </summary>
	private void Awake()
	{
		s_inst = this;
		m_progress = new LinkedList<ProgressParam>();
		m_voiceSet = gameObject.AddComponent<BattleVoiceSet>();
	}
	/// <summary>
	/// Preloading runs before the bar update, so any progress set during this frame's load
	/// callbacks is eased in the same frame.
	/// </summary>
	private void Update()
	{
		PreloadUpdate();
		UpdateLoadProgress();
	}
	private void LateUpdate()
	{
		PreloadLateUpdate();
	}

	/// <summary>
	/// A null param is ignored. Clearing m_questInfo makes questInfo-based helpers return their
	/// defaults (one stage, Single deck, location 1) until InitQuest is called. InitQuest may later
	/// overwrite the player tactic set here.
	/// </summary>
	public void	SetQuestIdFromChapter(QuestInitParam param)
	{
		if (param == null)
		{
			return;
		}
		m_questJson = param.m_jsonObj;
		m_questId = param.m_questId;
		m_supportUserId = param.m_supportUserId;
		m_tokuseiSelectId = param.m_tokuseiSelectId;
		m_questType = param.m_questType;
		m_questInfo = null;
		m_deckNo = param.m_deckNo;
		m_pvpNpcCmdP = param.m_pvpTactics;

		// Always marks the battle as not started from the co-op screen, so GotoNextScene uses the
		// stored scene names.
		SetBackToScene(false, param.m_backToSceneName, param.m_backToSceneNameLose);
	}
	/// <summary>
	/// GotoNextScene reads these values; an empty sceneNameLose makes a loss return to sceneName as
	/// well.
	/// </summary>
	public void	SetBackToScene(bool fromCommu, string sceneName, string sceneNameLose = "")
	{
		m_fromCommu = fromCommu;
		m_backToSceneName = sceneName;
		m_backToSceneNameLose = sceneNameLose;
	}
	/// <summary>
	/// A null argument keeps the previously stored support JSON rather than clearing it.
	/// </summary>
	public void	SetSelectedSupportData(JSONObject jsonObj)
	{
		if (jsonObj != null)
		{
			m_supportJson = jsonObj;
		}
	}
	
	public System.DateTime	startTime
	{
		get { return m_startTime; }
		set { m_startTime = value; }
	}

	public string		questId				{ get { return m_questId; } }
	public int			supportUserId		{ get { return m_supportUserId; } }
	public string 		tokuseiSelectId		{ get { return m_tokuseiSelectId; } }
	public JSONObject	supportJson			{ get { return m_supportJson; } }
	public int			supportCharaLv		
	{
		get { return m_supportCharaLv; } 
		set { m_supportCharaLv = value; } 
	}
	public QuestInfo	questInfo			{ get { return m_questInfo; } }
	public JSONObject	questJson
	{
		get { return m_questJson; }
		set { m_questJson = value; }
	}
	public string		questType
	{
		get { return m_questType; }
		set { m_questType = value; }
	}
	/// <summary>
	/// Returns the deck number taken from QuestInitParam, not a Deck object.
	/// </summary>
	public int			deck 				{ get { return m_deckNo; } }
	public bool			isBossExist			{ get { return m_isBossExist; } }
	public float		hpRate				{ get { return m_hpRate; } }
	public CharaInfo.StatusScope[]	hpRateScope	{ get { return m_hpRateScope; } }
	public float		hpRateP				{ get { return m_hpRateP; } }
	public float		hpRateE				{ get { return m_hpRateE; } }

	/// <summary>
	/// A null qinfo is stored as null and leaves every other field as it was. Tactics are read only
	/// when the quest carries a deck.
	/// </summary>
	public void	InitQuest(QuestInfo qinfo)
	{
		m_questInfo = qinfo;

		if (qinfo != null)
		{
			m_questType = m_questInfo.type;

			m_bg = m_questInfo.bgId;

			if (qinfo.deck != null)
			{
				// MEMO : 互換性の為、残しています
				//        QUEST_API_VERSION 項目の利用を想定している為、qinfoで判断されるようにしてください
				//        PVPの対戦相手が使用している
				if (!string.IsNullOrEmpty(qinfo.pvpTacticsP))
				{
					// The player tactic is overwritten only when the quest supplies one, so a
					// tactic passed in through QuestInitParam otherwise stays.
					m_pvpNpcCmdP = GetNpcCmdType(qinfo.pvpTacticsP);
				}
				// A missing or unrecognised enemy tactic maps to Manual in GetNpcCmdType and is
				// then turned into Auto below, so after this block the enemy side never stays
				// Manual.
				m_pvpNpcCmdE = GetNpcCmdType(qinfo.pvpTacticsE);
				// プレイヤーが初期戦略を受け取っていない時
				if (m_pvpNpcCmdE == NPCCmd.Manual)
				{
					// 自動操作ON
					m_pvpNpcCmdE = NPCCmd.Auto;
				}
			} 

			// Converts a percentage into a multiplier, so a hpRate of 80 gives 0.8.
			m_hpRate = qinfo.hpRate / 100.0f;
			m_hpRateScope = CharaInfo.ReadStatusScope(qinfo.hpRateScope);
			m_hpRateP = qinfo.hpRateP / 100.0f;
			m_hpRateE = qinfo.hpRateE / 100.0f;
		}
	}

	/// <summary>
	/// With no quest loaded, the battle counts as having a single stage.
	/// </summary>
	public int GetQuestStageNum()
	{
		if (m_questInfo == null)
			return 1;

		return m_questInfo.stages.Length;
	}
	/// <summary>
	/// Example: a quest with 3 stages at stageIndex 2 gives 2 + 1 &gt;= 3, which is true.
	/// </summary>
	public bool IsLastStage()
	{
		// 0 オリジン
		return (stageIndex + 1) >= GetQuestStageNum();
	}
	/// <summary>
	/// Adds the quest's wave offset. For example, wave 4 with 6 waves at stageIndex 1 gives 1 + 1 +
	/// 4 &gt;= 6, which is true. Unlike the other stage helpers it dereferences questInfo without a
	/// null check.
	/// </summary>
	public bool IsRelayLastStage()
	{
		return (stageIndex + 1 + questInfo.wave) >= questInfo.waves;
	}
	public bool	IsBossStage()
	{
		// 最後のステージでボスを倒すと終了
		return (IsLastStage() && m_isBossExist);
	}
	/// <summary>
	/// Any positive time limit turns on timer mode; zero or a negative value turns it off.
	/// </summary>
	public bool	IsTimerMode()
	{
		if (m_questInfo == null)
			return false;

		return m_questInfo.timelimit > 0;
	}
	/// <summary>
	/// Returns null rather than throwing when no quest is loaded, there are no stages, or the index
	/// has run past the end, so GetCurrentStageId then yields 0.
	/// </summary>
	public StageInfo GetCurrentStageInfo()
	{
		if (m_questInfo == null)
			return null;
		if (m_questInfo.stages == null)
			return null;
		if (stageIndex >= m_questInfo.stages.Length)
			return null;

		return m_questInfo.stages[stageIndex];
	}
	public int GetCurrentStageId()
	{
		StageInfo stg = GetCurrentStageInfo();
		if (stg != null)
		{
			return stg.m_id;
		}
		return 0;
	}
	public int GetLocationNo()
	{
		if (m_questInfo == null)
			return 1;

		return m_questInfo.location;
	}
	/// <summary>
	/// Resets the per-quest values. m_friend is replaced by a new Character whose m_id is empty, so
	/// BuildPlayerParams skips the friend until it is set again. stageIndex, m_player, m_enemy and
	/// the tactics are left as they are.
	/// </summary>
	public void	TermQuest()
	{
		m_questId = string.Empty;
		m_supportUserId = -1;
		if (m_supportJson != null)
		{
			m_supportJson.Clear();
			m_supportJson = null;
		}
		m_tokuseiSelectId = string.Empty;
		m_questInfo = null;
		m_bg = string.Empty;
		m_friend = new Character();
		m_progress.Clear();
		m_tutorial = false;

		m_recordingBaseText = string.Empty;
		m_recordingTextAddNo = -1;
	}
	
	/// <summary>
	/// Chosen from the text of questInfo.deckType by GetDeckType.
	/// </summary>
	public enum	DeckType
	{
		Single,
		Multi,
		AllStar
	}
	/// <summary>
	/// Rebuilds the enemies of the current stage. For Multi deck quests from the second stage on,
	/// it first swaps in the player party and friend of the deck chosen by GetMultiDeckNo. The
	/// first stage keeps whatever m_player already holds. questInfo must be set, and stageIndex
	/// must be inside stages, because both are indexed without checks.
	/// </summary>
	public void InitStage()
	{
		TermStage();

		// マルチ
		if (deckType == DeckType.Multi)
		{
			if (stageIndex > 0 && m_decks != null && m_decks.Length > 0)
			{
				// GetMultiDeckNo returns a one-based number, hence the -1. For example, with 3
				// decks at stageIndex 4, GetMultiDeckNo(5) gives 4 % 3 + 1 = 2, so m_decks[1] is
				// used.
				int deckno = GetMultiDeckNo(stageIndex + 1);
				deckno = deckno - 1; // 配列の番号に変換
                Deck d = m_decks[deckno];
				s_inst.m_player = d.m_charas;
				s_inst.m_friend = d.m_friend;
			}
		}

		StageInfo st = questInfo.stages[stageIndex];

		m_isBossExist = false;

		// 敵フレンドデータ構築
		m_enemy = new Character[st.m_enemy.Length];
		// Each stage enemy becomes a new Character. Most fields are copied directly, but the
		// escape chance is divided by 100, so 25 becomes 0.25.
		for (int i = 0; i < st.m_enemy.Length; i++)
		{
			Character nc = new Character();
			nc.m_id = st.m_enemy[i].m_id;
			nc.m_lv = st.m_enemy[i].m_lv;
			nc.positionNo = st.m_enemy[i].m_pos;
			nc.m_cardId = st.m_enemy[i].m_cardId;
			nc.m_cardLv = st.m_enemy[i].m_cardLv;
			nc.m_spdLv = st.m_enemy[i].m_spdLv;
			nc.m_skillLv = st.m_enemy[i].m_skillLv;
			nc.m_isTokusei = st.m_enemy[i].m_isTokusei;
			nc.m_tokuseiLv = st.m_enemy[i].m_tokuseiLv;
			nc.m_charaType = st.m_enemy[i].m_charaType;
			nc.m_charaTypeStr = st.m_enemy[i].m_charaTypeStr;
			nc.enemyId = st.m_enemy[i].m_uid;
			nc.useSp = st.m_enemy[i].m_spUse;
			nc.isBoss = st.m_enemy[i].m_isBoss;
			nc.isRaidBoss = st.m_enemy[i].m_isRaidBoss;
			nc.rewardIndex = st.m_enemy[i].m_reward;
			nc.escape = st.m_enemy[i].m_escape;
			nc.escape_percent = st.m_enemy[i].m_escape_percent / 100.0f;
			nc.dead_atk = st.m_enemy[i].m_dead_atk;
			nc.cosCardId = st.m_enemy[i].m_cosCardId;
			nc.m_shield_id = st.m_enemy[i].m_shield_id;
			nc.m_isCaptain = st.m_enemy[i].m_isCaptain;
			string growType_ = st.m_enemy[i].m_growType;
			// Stats come from id, level and grow type. When this returns null, SetInfo and
			// SetMainPersonality are skipped, so the enemy keeps no CharaInfo or persona data,
			// although booster cards are still applied below.
			CharaInfo ci = ParamWatcher.CulcCharaParam(nc.m_id, nc.m_lv, growType_);
			if (ci != null)
			{
				ci.m_growType = growType_;
				nc.SetInfo(ci, false);
				nc.SetMainPersonality(nc.m_cardId, nc.cosCardId, nc.m_cardMaxLv);
			}
			nc.InitBoosterCardsByStageInfo(st.m_enemy[i]);
			if (nc.isBoss != 0)
			{
				m_isBossExist = true;
			}

			m_enemy[i] = nc;
		}
	}
	/// <summary>
	/// Nulls each enemy slot and then drops the array, so m_enemy is null until the next InitStage.
	/// </summary>
	public void	TermStage()
	{
		if (m_enemy != null)
		{
			for (int i = 0; i < m_enemy.Length; i++)
			{
				m_enemy[i] = null;
			}
			m_enemy = null;
		}
	}

	/// <summary>
	/// Sets the character level to charaLv when that is positive. Otherwise it derives the level
	/// from experience, capped at max_charaLv when that is positive. It then derives persona, speed
	/// and skill levels from experience for the main card and for every booster card, and finally
	/// attaches computed stats as a player-side character.
	/// </summary>
	private void	LoadPlayerParam2(Character btlc, int index, int charaLv, int max_charaLv)
	{
		TimeKeeper2.BeginSample("LoadPlayerParam2 " + btlc.m_id + " (" + index + ")");

		// キャラ
		if (charaLv > 0)
		{
			btlc.m_lv = charaLv;
		}
		else
		{
			btlc.m_lv = ParamWatcher.GetCharaLvInExp(btlc.m_exp, 1);
			if (max_charaLv > 0)
			{
				if (btlc.m_lv > max_charaLv)
				{
					btlc.m_lv = max_charaLv;
				}
			}
		}

		// ペルソナ
		btlc.m_cardLv = ParamWatcher.GetPersonaLvInExp(btlc.m_cardExp, 1);
		btlc.m_spdLv  = ParamWatcher.GetPersonaSpeedLvInExp(btlc.m_spdExp, 1);
		btlc.m_skillLv= ParamWatcher.GetPersonaSkillLvInExp(btlc.m_skillExp, 1);

		//ブースターカード
		Character.BoosterCard[] bc = btlc.GetBoosterCards();
		if (bc != null && bc.Length > 0)
		{
			for (int i = 0; i < bc.Length; i++)
			{
				bc[i].m_lv = ParamWatcher.GetPersonaLvInExp(bc[i].m_exp, 1);
				bc[i].m_spdLv  = ParamWatcher.GetPersonaSpeedLvInExp(bc[i].m_spd_exp, 1);
				bc[i].m_skillLv= ParamWatcher.GetPersonaSkillLvInExp(bc[i].m_skill_exp, 1);
			}
		}

		// パラメータ計算値をキャラ情報にセット
		CharaInfo ci = ParamWatcher.CulcCharaParam(btlc.m_id, btlc.m_lv, "");
		if (ci != null)
		{
			btlc.SetInfo(ci, true);
		}

		TimeKeeper2.EndSample("LoadPlayerParam2 " + btlc.m_id + " (" + index + ")");
	}
	/// <summary>
	/// Loads all party members first while tracking the highest level in maxh, then loads the
	/// friend using that level as its cap. When supportCharaLvInit is true, the friend's level
	/// comes from experience capped at maxh and is stored in m_supportCharaLv. Otherwise the stored
	/// level is applied directly. Example: party levels 30, 45 and 40 give maxh 45, so a friend
	/// whose experience gives level 60 is set to 45.
	/// </summary>
	public void	BuildPlayerParams(Character[] players, Character friend, bool supportCharaLvInit)
	{
		int index = 0;
		int maxh = 0;
		if (players != null)
		{
			foreach (Character btlc in players)
			{
				LoadPlayerParam2(btlc, index, -1, -1);
				index++;

				if (maxh == 0 || btlc.m_lv > maxh)
				{
					maxh = btlc.m_lv;
				}
			}
		}
		// An empty m_id, as left by the Character constructor or TermQuest, means there is no
		// friend.
		if (friend != null && friend.m_id.Length > 0)
		{
			LoadPlayerParam2(friend, index, (supportCharaLvInit) ? -1 : m_supportCharaLv, maxh);
			if (supportCharaLvInit)
			{
				m_supportCharaLv = friend.m_lv;
			}
			index++;
		}
	}

	public	int stageIndex
	{
		set {
			m_stage	= value;
		}
		get	{ return m_stage; }
	}

	public void		ContinueStage()
	{
	}
	/// <summary>
	/// InitStage indexes stages without a range check, so this should only run while IsLastStage is
	/// false.
	/// </summary>
	public void		NextStage()
	{
		m_stage++;
		InitStage();
	}

	//////////////////////////////////////////////////////////
	// チュートリアル
	//
	public void	SetTutorialMode(bool flg)
	{
		m_tutorial = flg;
	}
	public bool	isTutorial		{ get { return m_tutorial; } }

	// QuestTypeによる判定
	public bool isTraining		{ get { return m_questType == "training"; } }
	public bool isEvent			{ get { return m_questType == "event"; } }

	/// <summary>
	/// The == comparisons accept a null quest type, but the IndexOf checks here and below need
	/// m_questType to be non-null. Any type containing "_large" counts as a solo raid.
	/// </summary>
	public bool isSoloRaid		{ get { return m_questType == "large_boss" || m_questType.IndexOf("_large") >= 0; } }
	public bool isMultiRaid		{ get { return m_questType == "raid"; } }

	public bool isMonolithCode	{ get { return m_questType.IndexOf("monolithcode") >= 0; } }
	public bool isCaptain		{ get { return m_questType.IndexOf("captain") >= 0; } }

	public bool isRelay		    { get { return m_questType.IndexOf("relay") >= 0; } }

	// イベント
	private string[] m_eventPointId;
	/// <summary>
	/// The component keeps its own JSONObject made in SetEventData, and clears it there and in
	/// OnDestroy.
	/// </summary>
	private JSONObject m_eventItemJson;
	public JSONObject GetEventCondition()
	{
		return m_eventItemJson;
	}
	/// <summary>
	/// Always discards the previous event data and point ids first, so passing null leaves both
	/// empty. Point ids are parsed only when the key holds non-empty text. The stored object is a
	/// new JSONObject built from the argument.
	/// </summary>
	public void SetEventData(JSONObject eventItemJson)
	{
		if (m_eventItemJson != null)
		{
			m_eventItemJson.Clear();
			m_eventItemJson = null;
		}
		m_eventPointId = null;

		if (eventItemJson != null)
		{
			if (eventItemJson.ContainsKey("point_mst_item_id"))
			{
				string pointIdStr = JsonUtil.GetString(eventItemJson, "point_mst_item_id", string.Empty);
				if (!string.IsNullOrEmpty(pointIdStr))
				{
					m_eventPointId = ReadEventPoint(pointIdStr);
				}
			}

			m_eventItemJson = new JSONObject(eventItemJson);
		}
	}
	/// <summary>
	/// Removes tabs and both kinds of space, including spaces inside ids, then splits on commas and
	/// drops empty pieces. Example: " 101,\t202, ,303" becomes "101,202,,303", and that yields the
	/// three ids 101, 202 and 303.
	/// </summary>
	static string[] ReadEventPoint(string point_mst_item_id)
	{
		point_mst_item_id = point_mst_item_id.Replace("\t", " ");		// タブをスペース1つに
		point_mst_item_id = point_mst_item_id.Replace("　", " ");				// 全角スペースを半角スペース1つに変換
		point_mst_item_id = point_mst_item_id.Replace(" ", string.Empty);			// スペース削除
		string[] ret = point_mst_item_id.Split(',');

		List<string> plist = new List<string>();
		foreach (string item in ret)
		{
			if (string.IsNullOrEmpty(item)) continue;
			plist.Add(item);
		}

		return plist.ToArray();
	}

	/// <summary>
	/// A negative index from the quest, or no quest at all, gives None. Any non-negative index is
	/// cast directly to the enum, so 2 gives Levitate.
	/// </summary>
	public MoveInOutType GetEventMoveInOutType(bool playerSide)
	{
		MoveInOutType type = MoveInOutType.None;
		if (m_questInfo != null)
		{
			int typeIndex = playerSide ? m_questInfo.moveTypePlayer : m_questInfo.moveTypeEnemy;
			if (typeIndex >= 0)
			{
				type = (MoveInOutType)typeIndex;
			}
		}
		return type;
	}

	public string[] eventPointId { get { return m_eventPointId; } }

	//////////////////////////////////////////////////////////
	// 自動で戦う
	//
	public bool	autoPlayMode
	{
		// Auto play follows the player-side tactic only; any value other than Manual counts as
		// auto.
		get {
			return m_pvpNpcCmdP != NPCCmd.Manual;
		}
	}

	// マルチデッキ
	public DeckType deckType
	{
		get {
			if (m_questInfo == null)
				return DeckType.Single;

			string sstr = m_questInfo.deckType;
			return GetDeckType(sstr);
		}
	}
	/// <summary>
	/// The match ignores case through ToUpper, and unknown text gives Single. str must be non-null;
	/// the JSONObject overload passes an empty string when the key is missing.
	/// </summary>
	public static DeckType GetDeckType(string str)
	{
		DeckType dt = DeckType.Single;
		switch (str.ToUpper())
		{
		case "MULTI":		dt = DeckType.Multi;	break;
		case "ALLSTAR":		dt = DeckType.AllStar;	break;
		}
		return dt;
	}
	public static bool IsMultiDeck(string str)
	{
		DeckType dt = GetDeckType(str);	
		return (dt == DeckType.Multi);
	}
	public static bool IsMultiDeck(JSONObject jsonObj)
	{
		string dataStr = JsonUtil.GetString(jsonObj, "deck_type", string.Empty);
		return IsMultiDeck(dataStr);
	}
	public int useDecksCount
	{
		get {
			if (m_questInfo == null)
				return 0;

			return m_questInfo.useDecksCount;
      	}
    }
	// 今のステージ番号から表示する利用デッキの番号を追う
    public static int GetMultiDeckNo(int stageNo)
    {
		// Maps a one-based stage number to a one-based deck number by cycling through the decks.
		// With 2 decks, stages 1, 2, 3 and 4 use decks 1, 2, 1 and 2. It falls back to 1 when
		// there is no instance or the deck count is 0, which also avoids a modulo by zero.
		if (s_inst == null)
		{
			return 1;
		}
		int decks = s_inst.useDecksCount;
		if (decks == 0)
		{
			return 1;
		}
      	return (stageNo-1) % decks + 1;
	}

	public bool isPVP
	{
		get {
			return (m_questType == "pvp");
		}
	}

	// PVPチャレンジ
	[SerializeField]
	private int m_pvpEnemyUserId;
	public int pvpEnemyUserId
	{
		get {
			return m_pvpEnemyUserId;
		}
		set {
			m_pvpEnemyUserId = value;
		}
	}

	// 戦略タイプ
	public NPCCmd pvpNpcCmd(bool playerSide)
	{
		return playerSide ? m_pvpNpcCmdP : m_pvpNpcCmdE;
	}
	/// <summary>
	/// Case-insensitive. Null, empty or unrecognised text gives Manual. GetNpcCmdTypeStr produces
	/// the lowercase forms, which map back to the same value here.
	/// </summary>
	public static NPCCmd GetNpcCmdType(string str)
	{
		NPCCmd nct = NPCCmd.Manual;
		if (string.IsNullOrEmpty(str))
		{
			return nct;
		}
		switch (str.ToUpper())
		{
		case "MANUAL":		nct = NPCCmd.Manual;	break;
		case "AUTO":		nct = NPCCmd.Auto;		break;
		}
		return nct;
	}
	public static string GetNpcCmdTypeStr(NPCCmd cmd)
	{
		string ret = "manual";
		switch (cmd)
		{
		case NPCCmd.Manual:	ret = "manual";	break;
		case NPCCmd.Auto:	ret = "auto";	break;
		}
		return ret;
	}

	// 特殊攻撃カットイン
	public static bool IsSPMagicSkipEnable()
	{
		// Off unless the key has been saved with a non-zero value.
		string key = "SkipSPMagic";
		if (PlayerPrefs.HasKey(key))
		{
			return (PlayerPrefs.GetInt(key, 0) != 0);
		}
		return false;
	}

	// バトル結果でスキップ
	public static bool GetResultSkipSetting()
	{
		// False when the key has never been saved; once it is saved, any non-zero value turns
		// skipping on.
		bool enable = false;
		string key = "SkipBattleResult";
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetInt(key, 1) != 0;
		}
		return enable;
	}

	//////////////////////////////////////////////////////////
	// 協力プレイ・PVP
	//
	private bool m_fromCommu;

	public bool fromCommu
	{
		get { return m_fromCommu; }
	}
	[SerializeField]
	private string m_backToSceneName;
	[SerializeField]
	private string m_backToSceneNameLose;
	public string backToSceneName
	{
		get { return m_backToSceneName; }
	}
	public string backToSceneNameLose
	{
		get { return m_backToSceneNameLose; }
	}

	// バトル終了後に遷移
	public void GotoNextScene(bool win = true)
	{
		// Returning from the co-op screen ignores the result and the stored scene names. Otherwise
		// a win, or a loss with no lose scene set, goes to m_backToSceneName.
		if (m_fromCommu)
		{
			SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = "UseScriptsInAssetBundle";
			SceneLoader.s_inst.KickoffBuiltinScene = "CommuSelect";
			SceneLoader.s_inst.Go();
		}
		else
		{
			SceneLoader.s_inst.SceneName = null;
			SceneLoader.s_inst.AssetBundleNames = null;
			SceneLoader.s_inst.AdditionBuiltinScene = null;
			if (win || (!win && string.IsNullOrEmpty(m_backToSceneNameLose)))
			{
				SceneLoader.s_inst.KickoffBuiltinScene = m_backToSceneName;
			}
			else
			{
				SceneLoader.s_inst.KickoffBuiltinScene = m_backToSceneNameLose;
			}
			SceneLoader.s_inst.Go();
		}
	}

	/// <summary>
	/// Returns null for an empty id or an id missing from the master data; otherwise it builds a
	/// new PersonalityInfo from the master JSON on every call.
	/// </summary>
	public static PersonalityInfo GetPersonalityInfo(string cardId)
	{
		if (!string.IsNullOrEmpty(cardId))
		{
			JSONObject pinfo = ParamWatcher.GetPersonality(cardId);
			if (pinfo != null)
			{
				PersonalityInfo info = PersonalityInfo.ReadJson(pinfo);
				return info;
			}
		}
		return null;
	}

	//////////////////////////////////////////////////////////
	// ロード進捗
	//
	private ProgressParam FindLoadProgress(string key)
	{
		// Linear search; AddLoadProgress relies on it to keep each key registered only once.
		foreach (ProgressParam pp in m_progress)
		{
			if (pp.m_key == key)
			{
				return pp;
			}
		}
		return null;
	}
	private float GetLoadProgressRatio()
	{
		// Example: 3 checked keys out of 4 registered give a ratio of 0.75.
		int total = m_progress.Count;
		int done = 0;
		foreach (ProgressParam pp in m_progress)
		{
			if (pp.m_check)
			{
				done++;
			}
		}
		return Mathf.Clamp01((float)done / (float)total);
	}
	/// <summary>
	/// The target starts at 0.01 rather than 0 so that UpdateLoadProgress's "0 &lt; target"
	/// condition holds and the bar moves before any key is checked. The SceneLoader value is zeroed
	/// only for stages after the first.
	/// </summary>
	public void ResetLoadProgress()
	{
		m_progress.Clear();
		m_loadProgressTarget = 0.01f;
		m_loadProgressCurrent = 0.0f;
		if (stageIndex > 0)
		{
			SceneLoader.s_inst.loadProgress = 0.0f;
		}
		SceneLoader.s_inst.StartProgressAdd();
	}
	/// <summary>
	/// A key that is already registered is left untouched. A new key starts unchecked but only
	/// lowers the target at the next SetLoadProgress call.
	/// </summary>
	public void AddLoadProgress(string key)
	{
		ProgressParam pp = FindLoadProgress(key);
		if (pp == null)
		{
			pp = new ProgressParam();
			pp.m_key = key;
			pp.m_check = false;
			m_progress.AddLast(pp);
		}
	}
	/// <summary>
	/// An unknown key changes nothing, but the target is still recomputed from all registered keys.
	/// </summary>
	public void SetLoadProgress(string key, bool ok)
	{
		ProgressParam pp = FindLoadProgress(key);
		if (pp != null)
		{
			pp.m_check = ok;
		}
		m_loadProgressTarget = GetLoadProgressRatio();
	}
	private void UpdateLoadProgress()
	{
		// Runs only while the bar is below full and the target is within (0, 1]. When the target
		// reaches 1 the bar fills at 2 per second. Below 0.4 it covers a quarter of the remaining
		// distance per second, so at 0.2 it adds 0.2 per second. Between 0.4 and 0.9 it moves at a
		// fixed rate chosen by the gap to the target, and keeps moving at 0.02 per second even
		// when it has passed the target. Between 0.9 and 0.97 it crawls at 0.003 per second, and
		// from 0.97 it waits for the target to reach 1.
		if (m_loadProgressCurrent < 1.0f && 0.0f < m_loadProgressTarget && m_loadProgressTarget <= 1.0f)
		{
			float dt = Time.deltaTime;
			float add = 0.0f;
			float diff = m_loadProgressTarget - m_loadProgressCurrent;
			if (m_loadProgressTarget >= 1.0f)
			{
				// 完了したら一気に進める
				add = dt * 2.0f;
			}
			else if (m_loadProgressCurrent < 0.4f)
			{
				add = (1.0f - m_loadProgressCurrent) * 0.25f * dt;
			}
			else if (m_loadProgressCurrent < 0.9f)
			{
				if (diff >= 0.15f)
				{
					add = 0.075f * dt;
				}
				else if (diff > 0.0f)
				{
					add = 0.05f * dt;
				}
				else
				{
					add = 0.02f * dt;
				}
			}
			else if (m_loadProgressCurrent < 0.97f)
			{
				add = 0.003f * dt;
			}
			m_loadProgressCurrent = Mathf.Clamp01(m_loadProgressCurrent + add);
			SceneLoader.s_inst.UpdateProgressAddF(m_loadProgressCurrent * 100.0f);
		}
	}

	//////////////////////////////////////////////////////////
	// ボイス
	//
	public IEnumerator LoadVoice(string voiceDataName, Action endCB)
	{
		// Yields until the voice set's load coroutine finishes. When there is no voice set it ends
		// at once without calling endCB, unlike PreloadVoice.
		if (m_voiceSet == null)
		{
			yield break;
		}
		yield return StartCoroutine(m_voiceSet.LoadCor(voiceDataName, endCB, 100));
	}
	/// <summary>
	/// When there is no voice set, endCB is called immediately, so the Preloader's completion
	/// callback still marks the entry done and removes it from the queue.
	/// </summary>
	private void PreloadVoice(string voiceDataName, Action endCB)
	{
		if (m_voiceSet == null)
		{
			endCB();
			return;
		}
		StartCoroutine(m_voiceSet.LoadCor(voiceDataName, endCB, 100));
	}
	public void UnloadVoice(string voiceDataName)
	{
		if (m_voiceSet == null)
		{
			return;
		}
		m_voiceSet.Remove(voiceDataName);
	}
	/// <summary>
	/// Replaces the voice component with a new, empty one instead of removing names one by one.
	/// </summary>
	public void UnloadVoiceAll()
	{
		if (m_voiceSet == null)
		{
			return;
		}
		Destroy(m_voiceSet);
		m_voiceSet = gameObject.AddComponent<BattleVoiceSet>();
	}
	public void PlayVoice(string voiceDataName, string typeStr, int index = -1)
	{
		if (m_voiceSet == null)
		{
			return;
		}
		m_voiceSet.Play(voiceDataName, typeStr, index);
	}
	public void DumpVoiceDataList()
	{
		if (m_voiceSet == null)
		{
			return;
		}
		m_voiceSet.Dump();
	}
	/// <summary>
	/// Unlike the other voice methods, this has no null check on m_voiceSet.
	/// </summary>
	public Dictionary<string, BtCharaVoiceSet>.KeyCollection GetLoadedVoiceDataNames()
	{
		return m_voiceSet.GetDataNames();
	}

	//////////////////////////////////////////////////////////
	// プリロード
	//
	public IEnumerator UpdateDowunload(GameObject parentObj, Preloader.Data data, LinkedList<Preloader.Data> loadOrder)
	{
		// Coroutine for one gameobject entry of the Preloader. It waits frame by frame for the
		// bundle callback, loads the asset, and instantiates it off-screen under parentObj. It
		// then marks the entry finished, releases the bundle request and removes the queue head.
		// RemoveFirst depends on this entry still being the head: Preloader only appends, and its
		// LateUpdate never removes an entry in state 0.
		bool isEnd = false;
		AssetBundleContainer ac = null;
		string reqId = AssetBundleMan.s_inst.Load(data.m_name, (AssetBundleContainer p) =>
		{
			ac = p;
			isEnd = true;
		}, 100);
		while (!isEnd)
		{
			yield return null;
		}

		if (ac != null)
		{
			yield return ac.LoadAsset<GameObject>(data.m_name);
			GameObject go = Instantiate(ac.AssetObj) as GameObject;
			go.name = data.m_name;
			go.transform.position = new Vector3(0.0f, -1000.0f, 0.0f);	// 画面外に置いておく
			data.m_go = go;
			BUtil.Nest(parentObj, go, false);
		}
		// The entry is marked finished even when no container came back, so the queue still moves
		// on without an object.
		data.m_state = 1;
		AssetBundleMan.s_inst.Unload(reqId);
		loadOrder.RemoveFirst();
		data.m_download = false;
	}
	/// <summary>
	/// Plain wrapper so Preloader, which is not a MonoBehaviour, can start the coroutine on this
	/// component.
	/// </summary>
	public void _UpdateDowunload(GameObject parentObj, Preloader.Data data, LinkedList<Preloader.Data> loadOrder)
	{
		StartCoroutine(UpdateDowunload(parentObj, data, loadOrder));
	}

	/// <summary>
	/// Adds the sequence asset names of the persona's normal, special and synchro magic, skipping
	/// ids or names that are empty or are only the listed prefix, plus the costume's battle voice.
	/// Nothing is added for an unknown persona. Repeated names are added again, and each one
	/// becomes another reference in Preloader.Add.
	/// </summary>
	public static void AddPreloadParamOne(string pid, ref DeckPreloadParam dpp)
	{
		PersonalityInfo pinfo = PersonalityInfo.Find(pid);
		if (pinfo == null)
		{
			return;
		}

		if (pinfo.m_normalMagic != null && !string.IsNullOrEmpty(pinfo.m_normalMagic.m_id)
			&& !string.IsNullOrEmpty(pinfo.m_normalMagic.m_seqAssetName) && pinfo.m_normalMagic.m_seqAssetName != "N_")
		{
			dpp.m_assetNames.Add(pinfo.m_normalMagic.m_seqAssetName);
		}
		if (pinfo.m_specialMagic != null && !string.IsNullOrEmpty(pinfo.m_specialMagic.m_id)
			&& !string.IsNullOrEmpty(pinfo.m_specialMagic.m_seqAssetName)
			&& pinfo.m_specialMagic.m_seqAssetName != "S_" && pinfo.m_specialMagic.m_seqAssetName != "JS_")
		{
			dpp.m_assetNames.Add(pinfo.m_specialMagic.m_seqAssetName);
		}
		if (pinfo.m_synchroMagic != null && !string.IsNullOrEmpty(pinfo.m_synchroMagic.m_id)
			&& !string.IsNullOrEmpty(pinfo.m_synchroMagic.m_seqAssetName) && pinfo.m_synchroMagic.m_seqAssetName != "S_")
		{
			dpp.m_assetNames.Add(pinfo.m_synchroMagic.m_seqAssetName);
		}

		MstCostume cost = ParamWatcher.mst_costume_array.GetMaster(pinfo.m_cosId);
		if (cost != null && !string.IsNullOrEmpty(cost.battle_voicedata))
		{
			dpp.m_voiceNames.Add(cost.battle_voicedata);
		}
	}
	/// <summary>
	/// Returns null when the deck cannot be read or has no characters; the deck number defaults to
	/// 1 when "deck_num" is absent.
	/// </summary>
	public DeckPreloadParam GetPreloadParam(JSONObject deckJson)
	{
		DeckPreloadParam dpp = null;
		QuestInfo.Deck qdeck = QuestInfo.ReadDeck(deckJson);
		if (qdeck != null && qdeck.m_charas != null && qdeck.m_charas.Length > 0)
		{
			dpp = new DeckPreloadParam();
			dpp.m_deck = JsonUtil.GetInt(deckJson, "deck_num", 1);
			foreach (QuestInfo.DeckChara dc in qdeck.m_charas)
			{
				AddPreloadParamOne(dc.m_cardId, ref dpp);
			}
		}
		return dpp;
	}
	/// <summary>
	/// A single "deck" object takes priority. Otherwise, from the "decks" array, the first entry
	/// with a non-zero "is_selected" is used, falling back to the first deck.
	/// </summary>
	public void PreloadStart(JSONObject jsonObjFromApi)
	{
		DeckPreloadParam dpp = null;
		if (jsonObjFromApi["deck"] != null)
		{
			dpp = GetPreloadParam(jsonObjFromApi["deck"].Obj);
			if (dpp != null)
			{
				PreloadStart(dpp);
			}
		}
		else if (jsonObjFromApi["decks"] != null)
		{
			// 選択中のデッキ、無ければ先頭のデッキ
			JSONArray decks = jsonObjFromApi["decks"].Array;
			for (int i = 0; i < decks.Length; i++)
			{
				if (JsonUtil.GetInt(decks[i].Obj, "is_selected", 0) != 0)
				{
					dpp = GetPreloadParam(decks[i].Obj);
					break;
				}
			}
			if (dpp == null)
			{
				dpp = GetPreloadParam(decks[0].Obj);
			}
		}
		if (dpp != null)
		{
			PreloadStart(dpp);
		}
	}
	/// <summary>
	/// Does nothing while m_preloadOff is set, and in that case leaves m_preloadCurrentDeck
	/// unchanged. The previous deck's references are released and the new deck's added in the same
	/// call, before LateUpdate runs. An asset shared by both decks therefore goes from 1 to 2 and
	/// back to 1 references and is never discarded.
	/// </summary>
	public void PreloadStart(DeckPreloadParam dpp)
	{
		if (m_preloadOff)
		{
			return;
		}

		DeckPreloadParam prev = m_preloadCurrentDeck;
		if (prev != null)
		{
			foreach (string name in prev.m_voiceNames)
			{
				m_preloader.Remove(name);
			}
		}
		foreach (string name in dpp.m_assetNames)
		{
			m_preloader.Add(name, Preloader.Data.Type.gameobject);
		}
		foreach (string name in dpp.m_voiceNames)
		{
			m_preloader.Add(name, Preloader.Data.Type.voice);
		}
		m_preloadCurrentDeck = dpp;

		if (prev != null)
		{
			foreach (string name in prev.m_assetNames)
			{
				m_preloader.Remove(name);
			}
		}
	}
	/// <summary>
	/// Zeroing every reference makes the next LateUpdate destroy every entry that is not mid-load;
	/// stopping the queue keeps pending entries from starting.
	/// </summary>
	public void PreloadEnd()
	{
		m_preloader.RemoveAll();
		m_preloadStop = true;
		m_preloadCurrentDeck = null;
	}
	private void PreloadUpdate()
	{
		m_preloader.Update(gameObject, m_preloadStop);
	}
	private void PreloadLateUpdate()
	{
		m_preloader.LateUpdate();
	}
	public void PreloadStop(bool stop)
	{
		m_preloadStop = stop;
	}
	/// <summary>
	/// Returns the entry even while it is still pending or loading; m_state and m_go tell whether
	/// an object is ready.
	/// </summary>
	public Preloader.Data PreloadFind(string assetName)
	{
		return m_preloader.Find(assetName);
	}
	/// <summary>
	/// Only entries in state 0 count as loading, so pending entries, for example while the queue is
	/// paused, still report finished.
	/// </summary>
	public bool IsPreloadFinished()
	{
		return !m_preloader.IsLoading();
	}

	[System.Serializable]
	public class Character
	{
		/// <summary>
		/// The constructor sets this to an empty string, and BuildPlayerParams treats an empty id
		/// as no friend.
		/// </summary>
		public string m_id;
		public string m_dispName;
		public int m_exp;			// キャラ経験値
		public string m_cardId;		// ペルソナ
		public int m_cardExp;		// ペルソナ経験値
		public int m_cardLv;		// ペルソナレベル
		public int m_spdExp;		// ペルソナ【速さボーナス】経験値
		public int m_spdLv;		    // ペルソナ【速さボーナス】レベル
		public int m_skillExp;		// ペルソナスキル経験値
		public int m_skillLv;		// ペルソナスキルレベル
		public int m_isTokusei;		// 特性を設定したか
		public int m_tokuseiLv;
		public int m_cardMaxLv;		// ペルソナ限界突破レベル
		public int m_limitbreakCnt;		// ペルソナ限界突破段階
		public CharaInfo.Type m_charaType;
		public string m_charaTypeStr;
		public string[] m_shield_id;	// シールドスキル
		public int		m_isCaptain;	// 隊長かどうか

		/// <summary>
		/// Set by SetInfo. GetMaxHP dereferences it without a check, so SetInfo must have received
		/// a non-null CharaInfo first.
		/// </summary>
		private CharaInfo m_info;
		/// <summary>
		/// メンバーのペルソナ情報
		/// </summary>
		private PersonalityInfo m_personalityInfo;
		/// <summary>
		/// メンバーのペルソナスキル情報
		/// </summary>
		private SkillInfo m_skillInfo;
		private SkillInfo m_specialSkillInfo;
		/// <summary>
		/// メンバーのペルソナ特性情報
		/// </summary>
		private TokuseiInfo m_tokuseiInfo;
		private MetamorInfo m_metamorInfo;

		[SerializeField]
		private string m_cosCardId;
		[SerializeField]
		private string m_assetName;		// モデル名
		[SerializeField]
		private string m_assetNameForMetamor = string.Empty;
		[SerializeField]
		private string m_voiceName;
		/// <summary>
		/// -1 means no deck position has been assigned.
		/// </summary>
		[SerializeField]
		private int m_positionNo = -1;	// デッキでの位置番号（0ｵﾘｼﾞﾝ）
	
		/// <summary>
		/// GetMemberId reports "support" for any value other than None.
		/// </summary>
		public MemberType m_memberType;

		public enum MemberType
		{
			None,
			Guest_Friend,
			Guest_Passerby,
			Count
		}

		private int m_dp;				// 現在進行中のクエストでもらったDP
		private int m_dpMax;			// 現在進行中のクエスト終了後にもらえるDP
									 //(※maxではない)
		private bool m_dere;			// アイドルタイムに戦う
		private bool m_playerSide;		// 味方かどうか

		/// <summary>
		/// Replaced either by LoadPlayerParam2 or by the stage data in InitStage.
		/// </summary>
		public int	m_lv		= 1;		// キャラレベル

		/// <summary>
		/// Extends a booster deck persona with its resolved PersonalityInfo and levels.
		/// LoadPlayerParam2 derives these levels from experience for players, while enemies copy
		/// them from stage data.
		/// </summary>
		[System.Serializable]
		public class BoosterCard : BoosterDeck.Persona
		{
			public PersonalityInfo m_pinfo;
			public int m_lv = 1;
			public int m_spdLv = 1;
			public int m_skillLv = 1;

			public BoosterCard()
			{
			}
			~BoosterCard()
			{
				m_pinfo = null;
			}
		}
		/// <summary>
		/// The Init methods leave this either null or a non-empty array; GetBoosterCards also
		/// returns null for an empty array.
		/// </summary>
		private BoosterCard[] m_boosterCards;

		private string m_enemyId;
		private int m_isBoss;		// ボスかどうか
		private int m_isRaidBoss;		// ボスかどうか
		private int m_useSp;		// 使用可能特殊攻撃箇所
		private int m_rewardIndex;	// 【レイド】報酬インデックス

		// 【レイド】ランダム機構
		private string m_escape;	// 戦闘離脱状態
		private float m_escape_percent;	// 離脱確率(0.0-1.0)
		private string m_dead_atk;	// 戦闘不能での攻撃可否

		private int m_uid;			// MonolithCode用

		public string[] m_assetReqId;

		public Character()
		{
			m_id = string.Empty;
		}
		~Character()
		{
			m_info = null;
			m_personalityInfo = null;
			m_skillInfo = null;
			m_specialSkillInfo = null;
			m_tokuseiInfo = null;
			m_metamorInfo = null;

			m_assetReqId = null;
			if (m_boosterCards != null && m_boosterCards.Length > 0)
			{
				for (int i = 0; i < m_boosterCards.Length; i++)
				{
					m_boosterCards[i] = null;
				}
			}
			m_boosterCards = null;
			m_shield_id = null;
		}

		// REMARK: BattleMember.cs の信用マネに合わせるため
		public CharaInfo info	{ get { return m_info; } }

		/// <summary>
		/// メンバーの種別
		/// </summary>
		public MemberType	memberType { get { return m_memberType; } }

		// 位置
		public int positionNo
		{
			get { return m_positionNo; }
			set { m_positionNo = value; }
		}

		/// <summary>
		/// 低下前のDP
		/// </summary>
		public int dp
		{
			get { return m_dp; }
			set { m_dp = value; }
		}
		
		/// <summary>
		/// DPの最大値
		/// </summary>
		public int dpMax
		{
			get { return m_dpMax; }
			set { m_dpMax = value; }
		}
		
		/// <summary>
		/// アイドルタイム
		/// </summary>
		public bool dere
		{
			get { return m_dere; }
			set { m_dere = value; }
		}

		/// <summary>
		/// モンスターのユニークID
		/// </summary>
		public int	uid { get { return m_uid; } set { m_uid = value; } }
		
		/// <summary>
		/// 衣装ペルソナID
		/// </summary>
		public string cosCardId { get { return m_cosCardId; } set { m_cosCardId = value; } }

		/// <summary>
		/// アセットバンドル名
		/// </summary>
		public string assetName
		{
			get { return m_assetName; }
		}
		public string assetNameForMetamor
		{
			get { return m_assetNameForMetamor; }
		}

		/// <summary>
		/// ボイスデータ名
		/// </summary>
		public string voiceName
		{
			get { return m_voiceName; }
		}
		
		/// <summary>
		/// 味方か？
		/// </summary>
		public bool	playerSide
		{
			get	{ return m_playerSide; }
		}
		
		// MonolithCode
		public int isCaptain			{ get { return m_isCaptain; } set { m_isCaptain = value; } }

		/// <summary>
		/// 敵専用。特殊攻撃を使用するかどうか。0、１以外は使用しない
		/// </summary>
		public int useSp { get { return m_useSp; } set { m_useSp = value; } }

		/// <summary>
		/// 敵専用。InfiniteEnemyDB　と関係ナシで決めてる敵ID
		/// </summary>
		public string enemyId { get { return m_enemyId; } set { m_enemyId = value; } }

		/// <summary>
		/// Boss か? 非0がtrue
		/// </summary>
		public int isBoss { get { return m_isBoss; } set { m_isBoss = value; } }

		/// <summary>
		/// Raid Boss か? 非0がtrue
		/// </summary>
		public int isRaidBoss { get { return m_isRaidBoss; } set { m_isRaidBoss = value; } }

		/// <summary>
		/// リワードインデックス
		/// </summary>
		public int rewardIndex { get { return m_rewardIndex; } set { m_rewardIndex = value; } }

		/// <summary>
		/// 離脱状態	1：未離脱
		/// 			2：残っている間離脱拒否
		/// 			3：戦闘エリアで離脱拒否
		/// 			4：指定ターンで離脱不可能
		/// 			5：指定以下の体力の時、離脱可能
		/// 			6：指定以上の体力の時、離脱不能
		/// </summary>
		public string escape { get { return m_escape; } set { m_escape = value; } }

		/// <summary>
		/// 離脱率
		/// 値が0.0-1.0以外の場合は当然正しい値を入れてください
		/// </summary>
		public float escape_percent { get { return m_escape_percent; } set { m_escape_percent = value; } }

		/// <summary>
		/// 戦闘不能時の攻撃可否	0: false
		/// 						1: true
		/// </summary>
		public string dead_atk { get { return m_dead_atk; } set { m_dead_atk = value; } }

		/// <summary>
		/// キャラ情報をセット
		/// </summary>
		public void	SetInfo(CharaInfo info, bool playerSide)
		{
			// Display name prefers a non-empty short name. For Monolith characters the sex is
			// forced to "none" on the passed CharaInfo object itself, so m_charaType must be set
			// before this call, as InitStage does.
			m_info = info;
			m_playerSide = playerSide;
			if (info != null)
			{
				m_dispName = (info.m_shortName.Length > 0) ? info.m_shortName : info.m_name;

				if (m_charaType == CharaInfo.Type.Monolith)	// モノリスコードキャラは性別が無いので
				{
					m_info.m_sexStr = "none";
					m_info.m_sex = CharaInfo.GetSex(m_info.m_sexStr);
				}
			}
		}

		public CharaInfo.Sex GetSex()
		{
			if (m_info != null)
			{
				return m_info.m_sex;
			}
			return CharaInfo.Sex.None;
		}
		public string GetSexStr()
		{
			if (m_info != null)
			{
				return m_info.m_sexStr;
			}
			return string.Empty;
		}
		/// <summary>
		/// Every guest type reports the fixed id "support" instead of its own m_id.
		/// </summary>
		public string GetMemberId()
		{
			return (memberType == MemberType.None)
				? m_id : "support";
		}
		public string GetAlias()
		{
			if (m_info != null)
			{
				return m_info.m_alias;
			}
			return string.Empty;
		}
		public string GetScopeKey()
		{
			if (m_info != null)
			{
				return m_info.m_scopeKey;
			}
			return string.Empty;
		}
		/// <summary>
		/// ペルソナ情報などをデッキデータからメンバーにコピー
		/// </summary>
		public void InitPersonality(QuestInfo.DeckChara deck)
		{
			// Copies persona fields from the deck. Booster cards are rebuilt only when the deck
			// has some; otherwise any earlier array stays. They are set before SetMainPersonality
			// because it searches them for a costume.
			m_cardId = deck.m_cardId;
			m_cardExp = deck.m_cardExp;
			m_spdExp = deck.m_spdExp;
			m_skillExp = deck.m_skillExp;
			m_isTokusei = deck.m_isTokusei;
			m_tokuseiLv = deck.m_tokuseiLv;
			m_cardMaxLv = deck.m_cardMaxLv;
			m_cosCardId = deck.m_cosCardId;

			if (deck.m_boosterCards != null && deck.m_boosterCards.Length > 0)
			{
				List<BoosterCard> bcs = new List<BoosterCard>();
				foreach (BoosterDeck.Persona p in deck.m_boosterCards)
				{
					BoosterCard bc = new BoosterCard();
					bc.Set(p);
					bc.m_pinfo = BattleInfo2.GetPersonalityInfo(bc.m_mst_persona_id);
					bcs.Add(bc);
				}
				if (bcs.Count > 0)
				{
					m_boosterCards = bcs.ToArray();
				}
				bcs.Clear();
				bcs = null;
			}

			SetMainPersonality(m_cardId, m_cosCardId, m_cardMaxLv);
		}
		/// <summary>
		/// Enemy boosters take their levels straight from the stage data instead of deriving them
		/// from experience; an enemy without boosters keeps its array unchanged.
		/// </summary>
		public void InitBoosterCardsByStageInfo(StageInfo.Enemy en)
		{
			if (en.m_boosterCards != null && en.m_boosterCards.Length > 0)
			{
				List<BoosterCard> bcs = new List<BoosterCard>();
				foreach (StageInfo.Enemy.BoosterCard p in en.m_boosterCards)
				{
					BoosterCard bc = new BoosterCard();
					bc.Set(p);
					bc.m_lv = p.m_lv;
					bc.m_spdLv = p.m_spdLv;
					bc.m_skillLv = p.m_skillLv;
					bc.m_pinfo = BattleInfo2.GetPersonalityInfo(bc.m_mst_persona_id);
					bcs.Add(bc);
				}
				if (bcs.Count > 0)
				{
					m_boosterCards = bcs.ToArray();
				}
			}
		}

		/// <summary>
		/// An unknown pid logs a warning and leaves all persona data as it was. The costume id is
		/// cosCardId when given; otherwise it is pid, overridden by any costume-slot booster whose
		/// persona has a costume. The model and voice names change only when a costume set is
		/// found. A special magic with a transformation also sets the transformed model name. The
		/// trait is resolved only when the persona has one and m_isTokusei is non-zero.
		/// </summary>
		public void SetMainPersonality(string pid, string cosCardId, int cardMaxLv)
		{
			// カードのペルソナ情報を設定
			PersonalityInfo info = BattleInfo2.GetPersonalityInfo(pid);
			if (info == null)
			{
				Battle.Log(Battle.LogLv.WARN, "SetMainPersonality:" + pid + "  wrong id?");
				return;
			}
			m_personalityInfo = info;
			if (info != null)
			{
				if (string.IsNullOrEmpty(cosCardId))
				{
					cosCardId = pid;
					if (m_boosterCards != null && m_boosterCards.Length > 0)
					{
						// 衣装が装備されてたらそれを取得する
						foreach (var b in m_boosterCards)
						{
							if (b.m_pinfo == null)
								continue;
							if (b.m_position != BoosterDeck.POS_COSTUME)
								continue;
							if (string.IsNullOrEmpty(b.m_pinfo.m_cosId))
								continue;
							// No break, so when several boosters qualify the last one in the array
							// wins.
							cosCardId = b.m_pinfo.m_id;	// ブースター衣装ペルソナ
						}
					}
				}

				// ペルソナの衣装からモデルデータ名を取得
				var cost = ParamWatcher.GetCostumeSetFromPersonalID(cosCardId);
				if (cost != null)
				{
					m_assetName = (cost.sdmodel_id == null) ? string.Empty : cost.sdmodel_id;
					m_voiceName = (cost.battle_voicedata == null) ? string.Empty : cost.battle_voicedata;
				}

				// スペシャルスキルが変身系の場合
				// 変身後のペルソナの衣装からモデルデータ名を取得
				if (info.m_specialMagic != null && !string.IsNullOrEmpty(info.m_specialMagic.m_id))
				{
					MagicInfo mi = MagicInfo.Find(info.m_specialMagic.m_id);
					if (mi != null && !string.IsNullOrEmpty(mi.m_metamorId))
					{
						m_metamorInfo = MetamorInfo.Find(mi.m_metamorId);
						if (m_metamorInfo != null)
						{
							cost = ParamWatcher.GetCostumeSetFromPersonalID(m_metamorInfo.m_cardId);
							if (cost != null)
							{
								m_assetNameForMetamor = (cost.sdmodel_id == null) ? string.Empty : cost.sdmodel_id;
							}
						}
					}
				}

				// ペルソナのスキル情報
				if (string.IsNullOrEmpty(info.m_skillId))
				{
					m_skillInfo = null;
				}
				else
				{
					m_skillInfo = SkillInfo.Find(info.m_skillId);
				}
				if (string.IsNullOrEmpty(info.m_specialSkillId))
				{
					m_specialSkillInfo = null;
				}
				else
				{
					m_specialSkillInfo = SkillInfo.Find(info.m_specialSkillId);
				}
				if (string.IsNullOrEmpty(info.m_tokuseiId) || (m_isTokusei == 0))
				{
					m_tokuseiInfo = null;
				}
				else
				{
					m_tokuseiInfo = TokuseiInfo.Find(info.m_tokuseiId);
				}

				// The limit break step count is derived from the persona's level cap and the
				// card's raised cap.
				m_limitbreakCnt = ParamWatcher.GetPersonaLimitbreakCount(info.m_lvMax, cardMaxLv);
			}
		}
		/// <summary>
		/// メインカードか、ブースターカードの情報を返す
		/// </summary>
		public PersonalityInfo GetPersonality(string slot = "")
		{
			// Returns the booster whose position equals slot, if any; otherwise the main persona.
			// With the default empty slot, the main persona is returned unless a booster's
			// position is the empty string.
			if (m_boosterCards != null && m_boosterCards.Length > 0)
			{
				for (int i = 0; i < m_boosterCards.Length; i++)
				{
					if (m_boosterCards[i].m_position == slot)
					{
						return m_boosterCards[i].m_pinfo;
					}
				}
			}
			return m_personalityInfo;
		}

		public void SetBoosterCards(BoosterCard[] boosters)
		{
			m_boosterCards = boosters;
		}
		public BoosterCard[] GetBoosterCards()
		{
			if (m_boosterCards != null && m_boosterCards.Length > 0)
			{
				return m_boosterCards;
			}
			return null;
		}
		public BoosterCard GetBoosterCard(string pos)
		{
			if (m_boosterCards != null && m_boosterCards.Length > 0)
			{
				for (int i = 0; i < m_boosterCards.Length; i++)
				{
					if (m_boosterCards[i].m_position == pos)
					{
						return m_boosterCards[i];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Sums the HP bonus of each booster that has a persona id and a position beginning with
		/// "hp"; two such boosters giving 120 and 80 add 200.
		/// </summary>
		public int GetBoostHP()
		{
			if (m_boosterCards != null && m_boosterCards.Length > 0)
			{
				int sp = 0;
				for (int i = 0; i < m_boosterCards.Length; i++)
				{
					if (string.IsNullOrEmpty(m_boosterCards[i].m_mst_persona_id))
						continue;

					if (m_boosterCards[i].m_position.IndexOf("hp") == 0)
					{
						sp += ParamWatcher.GetPersonaBoostHp(m_boosterCards[i].m_mst_persona_id, m_boosterCards[i].m_lv);
					}
				}

				return sp;
			}
			return 0;
		}
		/// <summary>
		/// Base HP from CharaInfo plus booster HP.
		/// </summary>
		public int GetMaxHP()
		{
			return m_info.m_hp + GetBoostHP();
		}
		public SkillInfo GetSkill()
		{
			return m_skillInfo;
		}
		public SkillInfo GetSpecialSkill()
		{
			return m_specialSkillInfo;
		}
		public TokuseiInfo GetTokusei()
		{
			return m_tokuseiInfo;
		}
		public MetamorInfo GetMetamorInfo()
		{
			return m_metamorInfo;
		}
	}
	/// <summary>
	/// Player-side tactic, set from QuestInitParam and possibly by InitQuest; autoPlayMode reads
	/// it.
	/// </summary>
	[SerializeField]
	private NPCCmd m_pvpNpcCmdP;
	[SerializeField]
	private NPCCmd m_pvpNpcCmdE;

	// デッキ
	[System.Serializable]
	public class Deck
	{
		/// <summary>
		/// One entry of m_decks; for Multi deck quests InitStage copies these two into m_player and
		/// m_friend.
		/// </summary>
		public Character[] m_charas;
		public Character m_friend;
	}

	// ロード進捗
	private class ProgressParam
	{
		/// <summary>
		/// Unique within m_progress because AddLoadProgress skips keys that already exist.
		/// </summary>
		public string m_key;
		public bool m_check;
	}

	// プリロード
	public class Preloader
	{
		/// <summary>
		/// Queue of entries not yet finished. Only the head is ever started, and it is removed from
		/// the front when it finishes, while LateUpdate may remove unreferenced entries from
		/// anywhere. m_dic keeps every entry, finished ones included, until LateUpdate discards it,
		/// which is how Find returns loaded objects.
		/// </summary>
		public LinkedList<Data> m_loadOrder;
		public Dictionary<string, Data> m_dic;

		public class Data
		{
			public enum Type
			{
				gameobject,
				voice
			}

			public string m_name;
			public GameObject m_go;
			public int m_state;			// -1:未着手 0:ロード中 1:完了
			public int m_sema;			// 参照数
			/// <summary>
			/// Set while the bundle coroutine for this entry is running and cleared when it ends.
			/// </summary>
			public bool m_download;
			public Type m_type;

			public Data()
			{
				m_state = -1;
				m_go = null;
				m_sema = 0;
				m_type = Type.gameobject;
				m_download = false;
			}
			~Data()
			{
				m_go = null;
			}
		}

		public Preloader()
		{
			m_loadOrder = new LinkedList<Data>();
			m_dic = new Dictionary<string, Data>();
		}
		~Preloader()
		{
			m_loadOrder.Clear();
			m_loadOrder = null;
			m_dic.Clear();
			m_dic = null;
		}

		/// <summary>
		/// A name that already exists only gains a reference and keeps its original type and queue
		/// position. For example, an asset requested by two decks ends with a count of 2.
		/// </summary>
		public void Add(string assetName, Data.Type type = Data.Type.gameobject)
		{
			Data data = Find(assetName);
			if (data != null)
			{
				data.m_sema++;
			}
			else
			{
				data = new Data();
				data.m_name = assetName;
				data.m_sema = 1;
				data.m_type = type;
				m_loadOrder.AddLast(data);
				m_dic.Add(assetName, data);
			}
		}
		public Data Find(string assetName)
		{
			Data data = null;
			if (m_dic.TryGetValue(assetName, out data))
			{
				return data;
			}
			return null;
		}
		/// <summary>
		/// Only decrements, so the count can drop below zero; LateUpdate treats any count of zero
		/// or less as unreferenced. Unknown names are ignored.
		/// </summary>
		public void Remove(string assetName)
		{
			Data data = Find(assetName);
			if (data != null)
			{
				data.m_sema--;
			}
		}
		public void RemoveAll()
		{
			foreach (Data data in m_dic.Values)
			{
				data.m_sema = 0;
			}
		}
		public void Update(GameObject parentObj, bool pause)
		{
			if (m_loadOrder.Count <= 0)
			{
				return;
			}

			// Only the head is examined. Once it is in state 0 nothing else starts until its
			// completion removes it, so loads run strictly one at a time. Pausing stops new starts
			// but not a load already running.
			Data data = m_loadOrder.First.Value;
			if (data.m_state < 0 && !pause)
			{
				data.m_state = 0;
				if (data.m_type == Data.Type.voice)
				{
					BattleInfo2.s_inst.PreloadVoice(data.m_name, () =>
					{
						data.m_state = 1;
						m_loadOrder.RemoveFirst();
					});
				}
				else if (!data.m_download)
				{
					data.m_download = true;
					BattleInfo2.s_inst._UpdateDowunload(parentObj, data, m_loadOrder);
				}
			}
		}
		public void LateUpdate()
		{
			// 参照が無くなり、ロード中でないものを破棄
			List<Data> removeList = new List<Data>();
			// Entries with no references that are pending or finished are discarded, so a pending
			// entry that loses its last reference is never loaded. Entries in state 0 stay until
			// they finish. Unused assets are unloaded once per pass that removed something.
			foreach (Data data in m_dic.Values)
			{
				if (data.m_sema <= 0 && data.m_state != 0)
				{
					removeList.Add(data);
				}
			}
			if (removeList.Count > 0)
			{
				for (int i = 0; i < removeList.Count; i++)
				{
					m_loadOrder.Remove(removeList[i]);
					m_dic.Remove(removeList[i].m_name);
					if (removeList[i].m_go != null)
					{
						UnityEngine.Object.Destroy(removeList[i].m_go);
						removeList[i].m_go = null;
					}
				}
				removeList.Clear();
				Resources.UnloadUnusedAssets();
			}
		}
		/// <summary>
		/// Checks only the queue; finished entries have already left it.
		/// </summary>
		public bool IsLoading()
		{
			foreach (Data data in m_loadOrder)
			{
				if (data.m_state == 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Names collected by AddPreloadParamOne for one deck; m_deck comes from "deck_num".
	/// </summary>
	public class DeckPreloadParam
	{
		public int m_deck;
		public List<string> m_assetNames;
		public List<string> m_voiceNames;

		public DeckPreloadParam()
		{
			m_assetNames = new List<string>();
			m_voiceNames = new List<string>();
		}
		~DeckPreloadParam()
		{
			if (m_assetNames != null)
			{
				m_assetNames.Clear();
				m_assetNames = null;
			}
			if (m_voiceNames != null)
			{
				m_voiceNames.Clear();
				m_voiceNames = null;
			}
		}
		public void Dump()
		{
		}
	}

	/// <summary>
	/// GetEventMoveInOutType casts the quest's move type index directly to this enum, so the order
	/// of values must match those indices.
	/// </summary>
	public enum MoveInOutType
	{
		None,
		Warp,
		Levitate,
		Fly
	}

	//////////////////////////////////////////////////////////
	// 協力プレイ・PVP準備
	//
	public enum NPCCmd
	{
		/// <summary>
		/// Text forms are mapped by GetNpcCmdType and GetNpcCmdTypeStr.
		/// </summary>
		Manual,
		Auto
	}
	
	// RecordingScene
	[SerializeField]
	private string m_recordingBaseText;
	[SerializeField]
	private int m_recordingTextAddNo;
	
	
	public string recordingBaseText
	{
		set { m_recordingBaseText = value; }
		get { return m_recordingBaseText; }
	}
	public int recordingTextAddNo
	{
		set { m_recordingTextAddNo = value; }
		get { return m_recordingTextAddNo; }
	}
	
	/// <summary>
	/// Sets both recording values together; TermQuest resets the text to empty and the number to
	/// -1.
	/// </summary>
	public void SetChapterDataForReplayVideo(string str, int no)
	{
		m_recordingBaseText = str;
		m_recordingTextAddNo = no;
	}
}
