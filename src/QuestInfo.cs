/*
 * Builds a QuestInfo from quest JSON. ReadJson(string) parses the text and passes the result to
 * ReadJson(JSONObject). That overload requires a non-empty battle_id, then reads the player deck,
 * the selectable decks, the opposing deck, supports, rewards, medals and finally the stage block.
 * Decks go through ReadDeck, traits through ReadTokusei, shield lists through ReadShield and party
 * characters through ReadCharas. The stage block yields one StageInfo per wave; when it has no
 * waves but an opposing deck was read, it yields a single wave built from that deck, so vs_deck
 * must be read before stage. ReadJson sets initialized last, and IsAvailable then checks that the
 * id, background, player deck and stages all arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/**
クエスト情報
*/
[System.Serializable]
public class QuestInfo
{
	/// <summary>
	/// False until ReadJson has read every section; IsAvailable rejects the quest while this is
	/// false, whatever the other fields hold.
	/// </summary>
	private bool m_initialized = false;

	// クエストID
	private string m_battle_id;

	// クエスト種別
	private string m_type;

	// クエスト名
	private string m_questName;

	// 背景画像ID
	private string m_bgId;

	// 場所(画像切り替えに利用)
	private int m_location;

	// ステージ情報
	private StageInfo[] m_stage;

	// トーク
	private string m_talk1;
	private string m_talk2;

	// 制限時間
	private float m_timelimit;

	// イベントポイント名(報酬文言差し替え用)
	private string m_eventBasePointName;

	// イベントストック名(報酬文言差し替え用)
	private string m_eventSubTotalName;

	// タイムスケール
	private float m_timescale;

	// BGM再生情報
	private string m_bgm;	// 戦闘BGM
	private string m_bgmBoss;	// ボス戦BGM
	/// <summary>
	/// Both direction values come from the stage block and are -1 when their keys are missing
	/// there, but stay 0 when the stage block itself is absent.
	/// </summary>
	private int m_moveTypePlayer;	// プレイヤー侵入方向
	private int m_moveTypeEnemy;	// 敵侵入方向

	// クリアテロップ画像番号
	private int m_clearTelop;

	// 属性アップ(Water | Fire | Thunder)
	private int m_elementUp;
	private int m_elementDown;

	// レイドバトル
	private int m_hpRate;
	private string m_hpRateScope;
	/// <summary>
	/// The raid values are read only from the stage block, and a missing key gives 0.
	/// </summary>
	private int m_raidMaxHP;
	private int m_raidHP;
	private int m_raidKillCount;
	private int m_hiscore;

	// アリーナ
	private string m_deckType;
	private int m_useDecksCount;
	private int m_hpRateP;
	private int m_hpRateE;

	// ガチャ連動ミッション(w1/2)
	private int m_wave;
	/// <summary>
	/// m_wave holds relay_current_waves and m_waves holds relay_waves, both read from the top-level
	/// object rather than from the stage block.
	/// </summary>
	private int m_waves;

	// 敵の特性情報(全ユニットに適用)
	private Tokusei enemy_tokusei;

	// 通常クエスト
	private PlayerInfo m_user;
	/// <summary>
	/// Read from the top-level deck object; IsAvailable requires it to hold at least one character.
	/// </summary>
	private Deck m_deck;		// フレンドデッキ or 本人デッキ

	// アリーナ
	private Deck[] m_decks;		// デッキ選択用。
	/// <summary>
	/// Filled by ReadCharas; null when the charas key is absent or yields no entries.
	/// </summary>
	private Chara[] m_charas;	// 選択支援リスト

	private SupportInfo m_support;

	// クエストクリア報酬
	private RewardInfo[] m_rewards;

	// メダル
	private MedalInfo[] m_medals;

	// VS player
	private Deck m_vsdeck;
	/// <summary>
	/// Set only when vs_player is a JSON object; otherwise it stays null.
	/// </summary>
	private SupportInfo m_vsuser;

	// PvP 配置
	private string m_pvpTacticsP;
	/// <summary>
	/// Each tactics string sits inside its own deck object: P comes from deck and E comes from
	/// vs_deck.
	/// </summary>
	private string m_pvpTacticsE;

	public bool initialized
	{
		get { return m_initialized; }
		set { m_initialized = value; }
	}

	public string battle_id
	{
		get { return m_battle_id; }
		set { m_battle_id = value; }
	}

	public string type
	{
		get { return m_type; }
		set { m_type = value; }
	}

	public string questName
	{
		get { return m_questName; }
		set { m_questName = value; }
	}

	public string bgId
	{
		get { return m_bgId; }
		set { m_bgId = value; }
	}

	public int location
	{
		get { return m_location; }
		set { m_location = value; }
	}

	public string talk1
	{
		get { return m_talk1; }
		set { m_talk1 = value; }
	}

	public string talk2
	{
		get
		{
			return m_talk2;
		}

		set
		{
			m_talk2 = value;
		}
	}

	public float timelimit
	{
		get { return m_timelimit; }
		set { m_timelimit = value; }
	}

	public string eventBasePointName
	{
		get { return m_eventBasePointName; }
		set { m_eventBasePointName = value; }
	}

	public string eventSubTotalName
	{
		get { return m_eventSubTotalName; }
		set { m_eventSubTotalName = value; }
	}

	public float timescale
	{
		get { return m_timescale; }
		set { m_timescale = value; }
	}

	public string bgm
	{
		get { return m_bgm; }
		set { m_bgm = value; }
	}

	public string bgmBoss
	{
		get { return m_bgmBoss; }
		set { m_bgmBoss = value; }
	}

	public int moveTypePlayer
	{
		get { return m_moveTypePlayer; }
		set { m_moveTypePlayer = value; }
	}

	public int moveTypeEnemy
	{
		get { return m_moveTypeEnemy; }
		set { m_moveTypeEnemy = value; }
	}

	public int clearTelop
	{
		get { return m_clearTelop; }
		set { m_clearTelop = value; }
	}

	public int elementUp
	{
		get { return m_elementUp; }
		set { m_elementUp = value; }
	}

	public int elementDown
	{
		get { return m_elementDown; }
		set { m_elementDown = value; }
	}

	public int raidMaxHP
	{
		get { return m_raidMaxHP; }
		set { m_raidMaxHP = value; }
	}

	public int raidHP
	{
		get { return m_raidHP; }
		set { m_raidHP = value; }
	}

	public int raidKillCount
	{
		get { return m_raidKillCount; }
		set { m_raidKillCount = value; }
	}

	public int hiscore
	{
		get { return m_hiscore; }
		set { m_hiscore = value; }
	}

	public int hpRate
	{
		get { return m_hpRate; }
		set { m_hpRate = value; }
	}

	public string hpRateScope
	{
		get { return m_hpRateScope; }
		set { m_hpRateScope = value; }
	}

	public StageInfo[] stages
	{
		get { return m_stage; }
		set { m_stage = value; }
	}

	public PlayerInfo user
	{
		get { return m_user; }
		set { m_user = value; }
	}

	public Deck deck
	{
		get { return m_deck; }
		set { m_deck = value; }
	}

	public Deck[] decks
	{
		get { return m_decks; }
		set { m_decks = value; }
	}

	public Chara[] charas
	{
		get { return m_charas; }
		set { m_charas = value; }
	}

	public SupportInfo support
	{
		get { return m_support; }
		set { m_support = value; }
	}

	public RewardInfo[] rewards
	{
		get { return m_rewards; }
		set { m_rewards = value; }
	}

	public MedalInfo[] medals
	{
		get { return m_medals; }
		set { m_medals = value; }
	}

	public Deck vsdeck {
		get { return m_vsdeck; }
		set { m_vsdeck = value; }
	}

	public SupportInfo vsuser {
		get { return m_vsuser; }
		set { m_vsuser = value; }
	}

	public string pvpTacticsP { 
		get { return m_pvpTacticsP; } 
		set { m_pvpTacticsP = value; } 
	}

	public string pvpTacticsE { 
		get { return m_pvpTacticsE; } 
		set { m_pvpTacticsE = value; } 
	}

	public string deckType
	{
		get { return m_deckType; }
		set { m_deckType = value; }
	}

	public int useDecksCount
	{
		get { return m_useDecksCount; }
		set { m_useDecksCount = value; }
	}

	public int hpRateP
	{
		get { return m_hpRateP; }
		set { m_hpRateP = value; }
	}

	public int hpRateE
	{
		get { return m_hpRateE; }
		set { m_hpRateE = value; }
	}

	public int wave
	{
		get { return m_wave; }
		set { m_wave = value; }
	}

	public int waves
	{
		get { return m_waves; }
		set { m_waves = value; }
	}

	/// <summary>
	/// Read-only view of the trait parsed from enemy_tokusei; it is null when that value is missing
	/// or is not an object.
	/// </summary>
	public Tokusei stageTokusei
	{
		get { return enemy_tokusei; }
	}

	/// <summary>
	/// Reaches through the deck property, so a player deck must have been read before this is used.
	/// </summary>
	public Tokusei deckTokusei
	{
		get { return deck.m_tokusei; }
	}

	/// <summary>
	/// Trait record filled by ReadTokusei; m_tokusei_info is whatever TokuseiInfo.Find returns for
	/// m_tokusei_id.
	/// </summary>
	public class Tokusei
	{
		/// <summary>
		/// Holds mst_wave_enemy_id when that key is non-empty, otherwise mst_chara_id when that key
		/// is non-empty.
		/// </summary>
		public string m_exe_id;				// 把握用(未使用)

		public string m_tokusei_id;			// mst_tokusei_id
		public int m_tokusei_lv;				// 特性レベル
		public TokuseiInfo m_tokusei_info;
	}

	/// <summary>
	/// During finalization, each array has its elements cleared before the array reference itself
	/// is dropped, and the single-object fields are set to null.
	/// </summary>
	~QuestInfo()
	{
		if(m_stage != null)
		{
			for(int i = 0; i < m_stage.Length; i++)
			{
				m_stage[i] = null;
			}
			m_stage = null;
		}

		m_user = null;

		m_deck = null;
		if(m_decks != null)
		{
			for(int i = 0; i < m_decks.Length; i++)
			{
				m_decks[i] = null;
			}
			m_decks = null;
		}
		if(m_charas != null)
		{
			for(int i = 0; i < m_charas.Length; i++)
			{
				m_charas[i] = null;
			}
			m_charas = null;
		}

		m_support = null;

		if (m_rewards != null) {
			for (int i = 0; i < m_rewards.Length; i++) {
				m_rewards [i] = null;
			}
			m_rewards = null;
		}

		if (m_medals != null) {
			for (int i = 0; i < m_medals.Length; i++) {
				m_medals [i] = null;
			}
			m_medals = null;
		}

		m_vsuser = null;
		m_vsdeck = null;
	}

	// 解析
	public static QuestInfo ReadJson(string jsonText)
	{
		// The whole text is parsed up front; every value after that is read from the resulting
		// object by the overload below.
		JSONObject jsonObj = JSONObject.Parse(jsonText);
		return ReadJson(jsonObj);
	}

	// 解析
	public static QuestInfo ReadJson(JSONObject jsonObj)
	{
		// A missing or empty battle_id ends parsing with null instead of a partly filled object,
		// so callers must check the result for null.
		string battle_id = JsonUtil.GetString(jsonObj, "battle_id");

		if(string.IsNullOrEmpty(battle_id))
		{
			return null;
		}

		QuestInfo info = new QuestInfo();
		info.battle_id = battle_id;

		// 拠点戦線順序
		info.wave = JsonUtil.GetInt(jsonObj, "relay_current_waves");
		info.waves = JsonUtil.GetInt(jsonObj, "relay_waves");

		// 敵の特性
		info.enemy_tokusei = ReadTokusei(jsonObj["enemy_tokusei"]);

		// プレイヤー
		info.user = PlayerInfo.Find(jsonObj);

		// 味方情報(パーティ編成画面用)
		info.charas = ReadCharas(jsonObj);

		// とりあえずプレイヤーのデッキのみ。
		JSONValue jsonVal = jsonObj["deck"];
		// Only an object-typed deck is read. Its tactics string is stored as the player-side
		// tactics.
		if(jsonVal != null && jsonVal.Type == JSONValueType.Object)
		{
			info.deck = ReadDeck(jsonVal.Obj);
			info.pvpTacticsP = JsonUtil.GetString(jsonVal.Obj, "tactics");
		}
		// Each element of decks is read with ReadDeck, which accepts a JSON object for each entry.
		jsonVal = jsonObj["decks"];
		if(jsonVal != null && jsonVal.Type == JSONValueType.Array)
		{
			List<Deck> decks = new List<Deck>();
			for(int i = 0; i < jsonVal.Array.Length; i++)
			{
				Deck d = ReadDeck(jsonVal.Array[i].Obj);

				// ReadDeck leaves m_charas null when every entry was skipped, so a deck with no
				// usable characters is dropped here. If no deck survives, decks stays null rather
				// than becoming an empty array.
				if (d != null && d.m_charas != null && d.m_charas.Length > 0) {
					decks.Add (d);
				}
			}
			if(decks.Count > 0)
			{
				info.decks = decks.ToArray();
			}
			decks.Clear();
			decks = null;
		}

		// This must run before the stage block, whose fallback builds a pseudo wave from vsdeck
		// when the stage gives no waves.
		jsonVal = jsonObj["vs_deck"];
		if(jsonVal != null && jsonVal.Type == JSONValueType.Object)
		{
			info.vsdeck = ReadDeck(jsonVal.Obj);
			info.pvpTacticsE = JsonUtil.GetString(jsonVal.Obj, "tactics");
		}

		// SupportInfo.Find receives the top-level object.
		info.support = SupportInfo.Find(jsonObj);

		jsonVal = jsonObj["vs_player"];

		if(jsonVal != null && jsonVal.Type == JSONValueType.Object)
		{
			// The opposing player is read only when vs_player is an object.
			info.vsuser = SupportInfo.ReadJson(jsonVal.Obj);
		}

		// クリア報酬
		jsonVal = jsonObj["rewards"];
		// Every array element goes through RewardInfo.ReadJson in order and is stored as returned;
		// an empty array leaves rewards null.
		if(jsonVal != null && jsonVal.Type == JSONValueType.Array)
		{
			JSONArray array = jsonVal.Array;
			var arraylist = new ArrayList();
			for(int i = 0; i < array.Length; i++)
			{
				JSONObject rewardJson = array[i].Obj;
				RewardInfo reward = RewardInfo.ReadJson(rewardJson);
				arraylist.Add(reward);
			}
			if(arraylist.Count > 0)
			{
				info.rewards = new RewardInfo[arraylist.Count];
				arraylist.CopyTo(info.rewards);
			}
			arraylist.Clear();
			arraylist = null;
		}

		// A null or empty medal list leaves medals null rather than an empty array.
		List<MedalInfo> medalList = MedalInfo.GetList(jsonObj);
		if(medalList != null && medalList.Count > 0)
		{
			info.medals = medalList.ToArray();
		}

		jsonVal = jsonObj["stage"];
		// Without a stage value, none of the stage fields are set and m_stage stays null, which
		// IsAvailable treats as not available.
		if(jsonVal != null)
		{
			JSONObject stageJson = jsonVal.Obj;
			string bgId = JsonUtil.GetString(stageJson, "bgid");
			info.bgId = bgId;

			info.questName = JsonUtil.GetString(stageJson, "name");
			info.location = JsonUtil.GetInt(stageJson, "location");
			info.talk1 = JsonUtil.GetString(stageJson, "talk1");
			info.talk2 = JsonUtil.GetString(stageJson, "talk2");
			info.type = JsonUtil.GetString(stageJson, "type");
			info.timelimit = JsonUtil.GetFloat(stageJson, "limittime");

			// イベントポイント名
			info.eventBasePointName = JsonUtil.GetString(stageJson, "basepoint_name");
			info.eventSubTotalName = JsonUtil.GetString(stageJson, "subtotal_name");

			// 再生情報
			info.bgm = JsonUtil.GetString(stageJson, "bgm");
			info.bgmBoss = JsonUtil.GetString(stageJson, "bgm_boss");
			// -1 marks a missing key, so a stage that sends an explicit 0 stays distinct from one
			// that sends nothing.
			info.moveTypePlayer = JsonUtil.GetInt(stageJson, "move_type_player", -1);
			info.moveTypeEnemy = JsonUtil.GetInt(stageJson, "move_type_enemy", -1);

			// clear_telop also uses -1 for a missing key.
			info.clearTelop = JsonUtil.GetInt(stageJson, "clear_telop", -1);

			// 属性
			info.elementUp = JsonUtil.GetInt(stageJson, "element_up");
			info.elementDown = JsonUtil.GetInt(stageJson, "element_down");

			// レイド用
			info.hpRate = JsonUtil.GetInt(stageJson, "hp_rate");
			info.hpRateScope = JsonUtil.GetString(stageJson, "hp_scope");
			info.raidMaxHP = JsonUtil.GetInt(stageJson, "raid_hp_max");
			info.raidHP = JsonUtil.GetInt(stageJson, "raid_hp");
			info.raidKillCount = JsonUtil.GetInt(stageJson, "raid_killcount");
			info.hiscore = JsonUtil.GetInt(stageJson, "hiscore");

			// タイムスケールを決定
			int timescale = JsonUtil.GetInt(stageJson, "timescale", -1);
			// Positive values are percentages turned into a ratio: 150 gives 1.5 and 100 gives
			// 1.0. Zero, negatives and a missing key are kept unchanged, so timescale is -1 when
			// the key is absent and 0 when the server sends 0.
			if(timescale > 0) {
				info.timescale = (float)timescale / 100.0f;
			} else {
				info.timescale = timescale;
			}

			// アリーナ/対人戦用
			info.deckType = JsonUtil.GetString(stageJson, "deck_type");
			info.useDecksCount = JsonUtil.GetInt(stageJson, "use_decks_count");
			info.hpRateP = JsonUtil.GetInt(stageJson, "my_hp_rate");
			info.hpRateE = JsonUtil.GetInt(stageJson, "enemy_hp_rate");

			// ウェーブ情報
			List<StageInfo> stages = new List<StageInfo>();
			// Waves take precedence. The vs deck fallback runs only when the stage has no wave key
			// at all, and not merely when the wave array is empty.
			JSONValue val_stage = stageJson["wave"];
			if(val_stage != null)
			{
				var array = val_stage.Array;
				for(int i = 0; i < array.Length; i++)
				{
					JSONObject valueJson = array[i].Obj;

					StageInfo stageInfo = new StageInfo();

					stageInfo.m_mst_wave_id = JsonUtil.GetString(jsonObj, "mst_wave_id");

					// A wave without its own id gets its 1-based position; with no ids given, the
					// third wave becomes 3.
					stageInfo.m_id = JsonUtil.GetInt(valueJson, "id", i+1);

					List<StageInfo.Enemy> enemies = new List<StageInfo.Enemy>();
					JSONValue enemyVal = valueJson["enemy"];
					var array2 = enemyVal.Array;
					for(int j = 0; j < array2.Length; j++)
					{
						JSONObject enemyJson = array2[j].Obj;

						StageInfo.Enemy enemy = new StageInfo.Enemy();

						enemy.m_id = JsonUtil.GetString(enemyJson, "mst_enemy_id");
						enemy.m_uid = JsonUtil.GetString(enemyJson, "mst_wave_enemy_id");

						enemy.m_lv = JsonUtil.GetInt(enemyJson, "lv");

						// Enemy position defaults to -1 when the key is missing, while the three
						// card levels below default to 1.
						enemy.m_pos = JsonUtil.GetInt(enemyJson, "position", -1);	// 配置位置

						enemy.m_cardId = JsonUtil.GetString(enemyJson, "persona_id");

						enemy.m_cardLv = JsonUtil.GetInt(enemyJson, "card_lv", 1);
						enemy.m_spdLv = JsonUtil.GetInt(enemyJson, "spd_lv", 1);
						enemy.m_skillLv = JsonUtil.GetInt(enemyJson, "skill_lv", 1);

						enemy.m_isTokusei = JsonUtil.GetInt(enemyJson, "is_tokusei");
						enemy.m_tokuseiLv = JsonUtil.GetInt(enemyJson, "tokusei_lv");

						enemy.m_growType = JsonUtil.GetString(enemyJson, "grow_type");

						// 討伐報酬(RM経由でデータを渡すとき便利。通常クエストでは使用しない。)
						enemy.m_reward = JsonUtil.GetInt(enemyJson, "stagereward", -1);

						// キャラ属性(ボスの振る舞いを決定する)
						enemy.m_charaTypeStr = JsonUtil.GetString(enemyJson, "chara_type");
						// The raw chara_type string and its mapped CharaInfo.Type are both kept on
						// the enemy.
						enemy.m_charaType = CharaInfo.GetType(enemy.m_charaTypeStr);

						// SP消費割合
						enemy.m_spUse = JsonUtil.GetInt(enemyJson, "use_sp_rate");

						// ボスフラグ
						enemy.m_isBoss = JsonUtil.GetInt(enemyJson, "boss");

						// レイドボス
						enemy.m_isRaidBoss = JsonUtil.GetInt(enemyJson, "raid_boss");

						// エスケープ行動
						enemy.m_escape = JsonUtil.GetString(enemyJson, "escape");
						enemy.m_escape_percent = JsonUtil.GetInt(enemyJson, "escape_percent");

						// 死亡時行動
						enemy.m_dead_atk = JsonUtil.GetString(enemyJson, "dead_atk");

						// コスチュームカードをセット。
						enemy.m_cosCardId = BoosterDeck.GetCostumePersonaIDFromCharaData(enemyJson);

						// シールド
						enemy.m_shield_id = ReadShield(JsonUtil.GetString(enemyJson, "shield_id", null));

						// キャプテンフラグ。
						enemy.m_isCaptain = JsonUtil.GetInt(enemyJson, "is_captain");

						// リストに追加。
						if(enemy.m_id.Length > 0)
						{
							// Enemies with an empty mst_enemy_id are left out, so a wave can hold
							// fewer enemies than its JSON array.
							enemies.Add(enemy);
						}
					}

					// 敵情報を設定。
					stageInfo.m_enemy = new StageInfo.Enemy[enemies.Count];
					// The enemy array is sized from the filtered list, so it has no empty slots.
					enemies.CopyTo(stageInfo.m_enemy);

					stages.Add(stageInfo);
				}
			}
			else if(info.vsdeck != null)
			{
				// 擬似wave を作る。（デッキをそのまま使う）

				var charas = info.vsdeck.m_charas;

				// A vs deck without characters adds no wave, which leaves stages empty.
				if (charas != null && charas.Length > 0) 
				{
					List<StageInfo.Enemy> enemies = new List<StageInfo.Enemy> ();

					for (int j = 0; j < charas.Length; j++) 
					{
						StageInfo.Enemy enemy = new StageInfo.Enemy ();
						// The opposing deck character's id, position, card and costume carry over
						// directly to the enemy.
						enemy.m_id = charas [j].m_charaId;
						enemy.m_uid = string.Empty;
						enemy.m_pos = charas [j].m_position;
						enemy.m_cardId = charas [j].m_cardId;
						enemy.m_reward = -1;
						enemy.m_charaTypeStr = "normal";
						enemy.m_charaType = CharaInfo.Type.Human;
						// Deck characters carry no enemy-only data, so these fields get fixed
						// values: no reward, human type, not a boss, raid boss or captain, and no
						// escape or death action.
						enemy.m_spUse = 10;
						enemy.m_isBoss = 0;
						enemy.m_isRaidBoss = 0;
						enemy.m_isCaptain = 0;

						enemy.m_escape = string.Empty;
						enemy.m_escape_percent = 0;
						enemy.m_dead_atk = string.Empty;

						enemy.m_cosCardId = charas [j].m_cosCardId;

						// Levels are derived here from the experience totals through ParamWatcher,
						// whereas real waves send the levels directly.
						enemy.m_lv = ParamWatcher.GetCharaLvInExp(charas[j].m_charaExp, 1);
						enemy.m_cardLv = ParamWatcher.GetPersonaLvInExp(charas[j].m_cardExp, 1);
						enemy.m_spdLv = ParamWatcher.GetPersonaSpeedLvInExp(charas[j].m_spdExp, 1);
						enemy.m_skillLv = ParamWatcher.GetPersonaSkillLvInExp(charas[j].m_skillExp, 1);
						enemy.m_isTokusei = charas [j].m_isTokusei;
						enemy.m_tokuseiLv = charas [j].m_tokuseiLv;
						enemy.m_cardLvMax = charas [j].m_cardMaxLv;

						// grow_paramdata の内容から職業を設定
						CharaInfo info2 = ParamWatcher.CulcCharaParam(enemy.m_id, enemy.m_lv);
						// The grow type comes from parameters computed for this character id at
						// the level just derived, so m_lv must be set before that call.
						enemy.m_growType = info2.m_growType;
	
						// Each booster card is copied with Set, and its level, speed level and
						// skill level are then derived from its experience totals.
						if (charas [j].m_boosterCards != null && charas [j].m_boosterCards.Length > 0) 
						{
							enemy.m_boosterCards = new StageInfo.Enemy.BoosterCard[charas [j].m_boosterCards.Length];
							for (int k = 0; k < charas [j].m_boosterCards.Length; k++) 
							{
								BoosterDeck.Persona c = charas [j].m_boosterCards [k];
								StageInfo.Enemy.BoosterCard c2 = new StageInfo.Enemy.BoosterCard ();
								c2.Set (c);
								c2.m_lv = ParamWatcher.GetPersonaLvInExp (c.m_exp, 1);
								c2.m_spdLv = ParamWatcher.GetPersonaSpeedLvInExp (c.m_spd_exp, 1);
								c2.m_skillLv = ParamWatcher.GetPersonaSkillLvInExp (c.m_skill_exp, 1);
								// The booster's max level is copied as is, not derived from
								// experience.
								c2.m_lvMax = c.m_max_lv;
								enemy.m_boosterCards [k] = c2;
							}
						}

						// The same empty-id filter as in real waves applies here.
						if (enemy.m_id.Length > 0) 
						{
							enemies.Add (enemy);
						}
					}

					StageInfo stageInfo = new StageInfo();
					// The pseudo wave is always the only wave, with id 1.
					stageInfo.m_id = 1;

					// 敵情報を設定。
					stageInfo.m_enemy = new StageInfo.Enemy[enemies.Count];
					enemies.CopyTo(stageInfo.m_enemy);

					stages.Add(stageInfo);
				}
			}

			// m_stage becomes an empty array, not null, when the stage has neither waves nor a vs
			// deck with characters.
			info.m_stage = new StageInfo[stages.Count];
			stages.CopyTo(info.m_stage);

			stages.Clear();
			stages = null;
		}

		// This is set only after every section has been read, so IsAvailable never passes a
		// half-parsed object.
		info.initialized = true;

		info.Dump();
		return info;
	}

	// シールドID
	private static string[] ReadShield(string shield)
	{
		// A missing shield key returns null rather than an empty array.
		if (shield == null) {
			return null;
		}

		// Tabs and full-width spaces first become ordinary spaces, and then all spaces are removed
		// before splitting on commas. So "a, b" gives a and b, and an empty string gives one empty
		// entry.
		shield = shield.Replace ("\t", " ");
		shield = shield.Replace ("\u3000", " ");
		shield = shield.Replace (" ", string.Empty);

		return shield.Split (',');
	}

	private static Tokusei ReadTokusei(JSONValue tokuseiJson)
	{
		// Returns null unless the value is a JSON object, so an absent trait and a malformed one
		// look the same to callers.
		Tokusei info = null;
		if(tokuseiJson != null && tokuseiJson.Type == JSONValueType.Object)
		{
			info = new Tokusei();

			string id1 = JsonUtil.GetString(tokuseiJson.Obj, "mst_chara_id");
			if(string.IsNullOrEmpty(id1) == false) {
				info.m_exe_id = id1;
			}
			// mst_wave_enemy_id is read second, so it overwrites mst_chara_id when both are
			// non-empty.
			string id2 = JsonUtil.GetString(tokuseiJson.Obj, "mst_wave_enemy_id");
			if(string.IsNullOrEmpty(id2) == false) {
				info.m_exe_id = id2;
			}
			info.m_tokusei_id = JsonUtil.GetString(tokuseiJson.Obj, "mst_tokusei_id");
			info.m_tokusei_lv = JsonUtil.GetInt(tokuseiJson.Obj, "tokusei_lv");

			info.m_tokusei_info = TokuseiInfo.Find(info.m_tokusei_id);
		}
		return info;
	}

	public static Deck ReadDeck(JSONObject deckJson)
	{
		JSONArray charaArray = deckJson.GetArray("charas");
		List<DeckChara> charaList = new List<DeckChara>();

		// Each entry becomes one DeckChara, in array order.
		for(int i = 0; i < charaArray.Length; i++)
		{
			JSONValue value = charaArray[i];
			if(value == null)
			{
				continue;
			}

			JSONObject charaJson = value.Obj;

			string charaId = JsonUtil.GetString(charaJson, "mst_chara_id");
			string cardId = JsonUtil.GetString(charaJson, "mst_persona_id");

			// An entry lacking either a character id or a persona id is skipped entirely, and none
			// of its other fields are read.
			if(charaId.Length == 0 || cardId.Length == 0)
			{
				continue;
			}

			DeckChara deckChara = new DeckChara();
			deckChara.m_charaId = charaId;
			deckChara.m_charaExp = JsonUtil.GetInt(charaJson, "chara_exp");
			// Position defaults to -1 when the key is missing.
			deckChara.m_position = JsonUtil.GetInt(charaJson, "position", -1);
			deckChara.m_dp = JsonUtil.GetInt(charaJson, "dp");

			deckChara.m_dpMax = JsonUtil.GetInt(charaJson, "max_dp");
			deckChara.m_cardId = cardId;
			deckChara.m_cardExp = JsonUtil.GetInt(charaJson, "persona_exp");

			deckChara.m_spdExp = JsonUtil.GetInt(charaJson, "persona_spd_exp");
			deckChara.m_skillExp = JsonUtil.GetInt(charaJson, "persona_skill_exp");

			deckChara.m_isTokusei = JsonUtil.GetInt(charaJson, "is_tokusei");
			deckChara.m_tokuseiLv = JsonUtil.GetInt(charaJson, "tokusei_lv");

			deckChara.m_cardMaxLv = JsonUtil.GetInt(charaJson, "persona_max_level");
			deckChara.m_isSupport = JsonUtil.GetInt(charaJson, "is_support");

			List<BoosterDeck.Persona> boosters = BoosterDeck.ReadBoosters(charaJson);
			// An empty booster list is stored as null, so code that reads boosters checks for
			// null, not for length zero.
			if(boosters != null && boosters.Count > 0)
			{
				deckChara.m_boosterCards = boosters.ToArray();
			}
			else
			{
				deckChara.m_boosterCards = null;
			}

			// コスチューム。
			deckChara.m_cosCardId = BoosterDeck.GetCostumePersonaIDFromCharaData(charaJson);

			deckChara.m_initialized = true;

			charaList.Add(deckChara);
		}

		Deck deckInfo = new Deck();

		// Deck-level fields are read after the characters, from the same deck object.
		deckInfo.m_selected = JsonUtil.GetInt(deckJson, "is_selected");
		deckInfo.m_no = JsonUtil.GetInt(deckJson, "deck_num");
		deckInfo.m_leader = JsonUtil.GetString(deckJson, "leader");
		deckInfo.m_tokusei = ReadTokusei(deckJson["tokusei"]);

		// With no valid entries, m_charas stays null, but the Deck is still returned with its
		// number, leader and trait.
		if(charaList.Count > 0)
		{
			deckInfo.m_charas = charaList.ToArray();
		}
		charaList.Clear();
		charaList = null;

		return deckInfo;
	}

	// デッキオブジェクト生成
	public static JSONObject ConvDeckJson(DeckChara deck)
	{
		// Writes one character under the same keys ReadDeck reads for it, with integers cast to
		// double for JSON numbers. The costume id and m_initialized are not written.
		JSONObject json = new JSONObject();
		json.Add("mst_chara_id", deck.m_charaId);
		json.Add("chara_exp", (double)deck.m_charaExp);

		json.Add("mst_persona_id", deck.m_cardId);
		json.Add("persona_exp", (double)deck.m_cardExp);
		json.Add("persona_spd_exp", (double)deck.m_spdExp);
		json.Add("persona_skill_exp", (double)deck.m_skillExp);
		json.Add("persona_max_level", (double)deck.m_cardMaxLv);

		json.Add("position", (double)deck.m_position);
		json.Add("dp", (double)deck.m_dp);
		json.Add("max_dp", (double)deck.m_dpMax);

		json.Add("is_support", (double)deck.m_isSupport);
		
		json.Add("is_tokusei", (double)deck.m_isTokusei);
		json.Add("tokusei_lv", (double)deck.m_tokuseiLv);

		// The boosters key appears only when the character has boosters, and any persona whose
		// ToJson returns null is left out.
		if(deck.m_boosterCards != null && deck.m_boosterCards.Length > 0)
		{
			JSONArray boosterArrayJson = new JSONArray();
			foreach(BoosterDeck.Persona persona in deck.m_boosterCards)
			{
				JSONObject obj = persona.ToJson();
				if(obj != null)
				{
					boosterArrayJson.Add(obj);
				}
			}
			json.Add("boosters", boosterArrayJson);
		}

		return json;
	}

	/// <summary>
	/// One deck slot as ReadDeck fills it; m_initialized turns true only after every field of that
	/// slot has been read.
	/// </summary>
	[System.Serializable]
	public class DeckChara
	{
		// キャラID
		public string m_charaId;
		public int m_charaExp;

		// スコア計算用
		public int m_position;

		// HP
		public int m_dp;
		public int m_dpMax;

		// サポート状態かどうかを示す。
		public int m_isSupport;

		// カードID
		public string m_cardId;
		public int m_cardExp;
		public int m_spdExp;
		public int m_skillExp;

		// 特性
		public int m_isTokusei;
		public int m_tokuseiLv;

		// 進化状態
		public int m_cardMaxLv;

		// コスチュームカードID。
		public string m_cosCardId = string.Empty;

		// ブースター
		public BoosterDeck.Persona[] m_boosterCards;

		// データの読み取りが完了したかどうか
		public bool m_initialized = false;

		~DeckChara()
		{
			m_boosterCards = null;
		}
	}

	/// <summary>
	/// m_charas holds only the entries that had both ids, and it is null rather than empty when
	/// there were none.
	/// </summary>
	public class Deck
	{
		// キャラ情報
		public DeckChara[] m_charas;

		// デッキ情報
		public int m_no;
		/// <summary>
		/// m_selected holds is_selected as an integer flag, and m_no holds deck_num.
		/// </summary>
		public int m_selected;
		public string m_leader;

		// 特性
		public Tokusei m_tokusei;

		~Deck()
		{
			if(m_charas != null)
			{
				for(int i = 0; i < m_charas.Length; i++)
				{
					m_charas[i] = null;
				}
			}
			m_charas = null;
		}
	}

	// キャラデータ
	[System.Serializable]
	public class Chara
	{
		// キャラID
		public string m_charaId;
		/// <summary>
		/// These fields mirror the same JSON keys that ReadDeck uses, but under persona-prefixed
		/// names.
		/// </summary>
		public int m_charaExp;
		public int m_dp;
		public int m_dpMax;

		// カードID
		public string m_personaId;
		public int m_personaExp;
		public int m_personaSpdExp;
		public int m_personaSkillExp;

		public int m_personaTokuseiLv;

		// ブースター
		public BoosterDeck.Persona[] m_boosters;

		// データの読み取りが完了したかどうか
		public bool m_initialized = false;

		~Chara()
		{
			m_boosters = null;
		}
	}

	// キャラ情報読み取り
	public static Chara[] ReadCharas(JSONObject jsonObj)
	{
		// A missing charas key returns null.
		JSONValue arrayVal = jsonObj["charas"];
		if(arrayVal == null)
		{
			return null;
		}

		JSONArray charaArray = arrayVal.Array;
		ArrayList array = new ArrayList();

		// Unlike ReadDeck, this keeps entries even when their ids are empty; only null entries are
		// skipped.
		for(int i = 0; i < charaArray.Length; i++)
		{
			JSONValue value = charaArray[i];
			if(value == null)
			{
				continue;
			}

			JSONObject charaJson = value.Obj;

			Chara info = new Chara();

			info.m_charaId = JsonUtil.GetString(charaJson, "mst_chara_id");
			info.m_charaExp = JsonUtil.GetInt(charaJson, "chara_exp");
			info.m_personaId = JsonUtil.GetString(charaJson, "mst_persona_id");
			info.m_personaExp = JsonUtil.GetInt(charaJson, "persona_exp");
			info.m_personaSpdExp = JsonUtil.GetInt(charaJson, "persona_spd_exp");
			info.m_personaSkillExp = JsonUtil.GetInt(charaJson, "persona_skill_exp");
			info.m_personaTokuseiLv = JsonUtil.GetInt(charaJson, "tokusei_lv");
			info.m_dp = JsonUtil.GetInt(charaJson, "dp");
			info.m_dpMax = JsonUtil.GetInt(charaJson, "max_dp");

			List<BoosterDeck.Persona> boostList = BoosterDeck.ReadBoosters(charaJson);
			if(boostList != null && boostList.Count > 0)
			{
				// m_boosters stays null when the list is null or empty.
				info.m_boosters = boostList.ToArray();
			}

			info.m_initialized = true;

			array.Add(info);
		}

		Chara[] returnArray = null;
		// An empty result returns null rather than a zero-length array, matching how ReadJson
		// treats its other lists.
		if(array.Count > 0)
		{
			returnArray = (Chara[])array.ToArray(typeof(Chara));
		}

		return returnArray;
	}

	/**
	必要な情報がそろっているかどうかをチェックする

	戻り値：
	情報が揃っているならtrue、それ以外はfalse
	*/
	public bool IsAvailable()
	{
		// The checks stop at the first failure, in this order: parsed flag, battle id, background
		// id, at least one player deck character, and then at least one stage.
		if(!m_initialized)
		{
			return false;
		}

		if(m_battle_id.Length == 0)
		{
			return false;
		}

		// bgId comes only from the stage block, so a quest without one fails here.
		if(string.IsNullOrEmpty(m_bgId))
		{
			return false;
		}

		// A player deck whose entries were all skipped by ReadDeck has null m_charas and fails
		// here.
		if(m_deck == null || m_deck.m_charas == null || m_deck.m_charas.Length == 0)
		{
			return false;
		}

		// The empty stage array left by a stage block with no waves and no usable vs deck counts
		// as unavailable.
		if(m_stage == null || m_stage.Length == 0)
		{
			return false;
		}

		return true;
	}

	public void Dump()
	{
	}
}
