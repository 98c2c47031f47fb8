/*
 * Keeps one static table of the boosters equipped on each character, filled from an API response
 * and read by many screens. SetData discards the table and rebuilds it from the "charas" array,
 * keyed by mst_chara_id, and from the optional "support" object, keyed by SUPPORT_KEY. Static
 * lookups go through GetChara to a Chara, whose methods search its Persona list either by slot
 * name or by card instance id. Chara can also turn its list back into JSON or into deck-save
 * arguments, leaving out entries whose persona_id is empty. All data lives in the static
 * dictionary, so it is null until SetData runs and again after ClearData.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class BoosterDeck : MonoBehaviour
{
	#region ブースター関係

	/// <summary>
	/// One booster card in one slot. The position names the slot, such as POS_COSTUME, POS_HP1 or
	/// POS_HP2, and the exp fields are raw experience totals that are turned into levels or HP
	/// elsewhere.
	/// </summary>
	[System.Serializable]
	public class Persona
	{
		public string m_position;       // "costume","hp1","hp2"
		public string m_persona_id;
		public string m_mst_persona_id;
		public int m_exp;
		public int m_spd_exp;
		public int m_skill_exp;
		public int m_max_lv;

		/// <summary>
		/// Copies every field from p, so a stored entry keeps its identity while taking new values.
		/// A null p leaves this entry unchanged.
		/// </summary>
		virtual public void Set( Persona p )
		{
			if ( p == null ) return;
			m_position = p.m_position;
			m_persona_id = p.m_persona_id;
			m_mst_persona_id = p.m_mst_persona_id;
			m_exp = p.m_exp;
			m_spd_exp = p.m_spd_exp;
			m_skill_exp = p.m_skill_exp;
			m_max_lv = p.m_max_lv;
		}

		/// <summary>
		/// Writes the same keys that ReadPersona reads, so the output can be read back. The ints
		/// are cast to double for the JSONValue number constructor.
		/// </summary>
		public JSONObject ToJson()
		{
			return new JSONObject()
			{
				{"persona_id",new JSONValue(m_persona_id)},
				{"mst_persona_id",new JSONValue(m_mst_persona_id)},
				{"persona_exp",new JSONValue((double)m_exp)},
				{"persona_spd_exp",new JSONValue((double)m_spd_exp)},
				{"persona_skill_exp",new JSONValue((double)m_skill_exp)},
				{"position",new JSONValue(m_position)},
				{"persona_max_level",new JSONValue((double)m_max_lv)},
			};
		}
	}

	/// <summary>
	/// All boosters attached to one character. m_is_support marks the entry built from a friend's
	/// support data, which is stored under SUPPORT_KEY rather than under its own id.
	/// </summary>
	[System.Serializable]
	public class Chara
	{
		public string m_mst_chara_id;   // chara_data["mst_chara_id"]
		public List<Persona> m_personas;
		public bool m_is_support;		// true=frt

		~Chara()
		{
			if ( m_personas != null ) {
				m_personas.Clear();
				m_personas = null;
			}
		}

		/// <summary>
		/// Linear search that returns the first entry whose slot equals position. If a slot appears
		/// more than once, only the first entry is ever returned.
		/// </summary>
		public Persona GetPersona( string position )
		{
			if ( m_personas == null ) return null;
			foreach ( var v in m_personas ) {
				if ( v.m_position == position ) return v;
			}
			return null;
		}

		/// <summary>
		/// The same search keyed by card instance id instead of slot, used to find where a specific
		/// card is equipped.
		/// </summary>
		public Persona GetPersonaByInstanceId( string persona_id )
		{
			if ( m_personas == null ) return null;
			foreach ( var v in m_personas ) {
				if ( v.m_persona_id == persona_id ) return v;
			}
			return null;
		}

		/// <summary>
		/// Updates or inserts by slot. An existing entry in that slot is overwritten in place;
		/// otherwise a new copy is appended. The caller's object is never stored itself, so later
		/// changes to it do not reach the list.
		/// </summary>
		public void SetPersona( Persona persona )
		{
			if ( persona == null ) return;
			var target = GetPersona( persona.m_position );
			if ( target != null ) {
				target.Set( persona );
			} else {
				target = new Persona();
				target.Set( persona );
				if ( m_personas == null ) m_personas = new List<Persona>();
				m_personas.Add( target );
			}
		}

		public Persona GetCostumePersona()
		{
			Persona p = GetPersona( POS_COSTUME );
			return p;
		}

		/// <summary>
		/// Resolves the costume slot's master id through ParamWatcher.GetPersonality and
		/// PersonalityInfo.ReadJson to the variation id m_cosId. If any step finds nothing, it
		/// returns an empty string rather than null.
		/// </summary>
		public string GetCostumeId()
		{
			var c = GetCostumePersona();
			if ( c != null ) {
				string mst_persona_id = c.m_mst_persona_id;
				if ( !string.IsNullOrEmpty( mst_persona_id ) ) {
					JSONObject jsonObj = ParamWatcher.GetPersonality( mst_persona_id );
					if ( jsonObj != null ) {
						PersonalityInfo _pers = PersonalityInfo.ReadJson( jsonObj );
						if ( _pers != null ) {
							return _pers.m_cosId;
						}
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// 補正含めた最終値を返す
		/// </summary>
		public int GetBoostHP()
		{
			return CalcBoostHP( m_personas );
		}

		/// <summary>
		/// Adds HP only from slots whose name starts with "hp", such as hp1 and hp2. The costume
		/// slot and null or unnamed entries add nothing. Example: hp1 giving 30 and hp2 giving 20
		/// returns 50.
		/// </summary>
		public static int CalcBoostHP( List<Persona> personas )
		{
			if ( personas == null ) return 0;

			int hp = 0;
			foreach ( var p in personas ) {
				if ( p != null && !string.IsNullOrEmpty( p.m_position ) ) {
					if ( p.m_position.IndexOf( "hp" ) == 0 ) {
						hp += ParamWatcher.GetPersonaBoostHpInExp( p.m_mst_persona_id, p.m_exp );
					}
				}
			}

			return hp;
		}

		/// <summary>
		/// 指定ブーストの装備状況を検索
		/// </summary>
		public string CheckEquipedPosition( string persona_id )
		{
			// An empty string means the card is not on this character; it is also returned when
			// the list is absent.
			if ( m_personas == null ) return string.Empty;
			Persona p = GetPersonaByInstanceId(persona_id);
			if ( p != null ) return p.m_position;
			return string.Empty;
		}
		
		/// <summary>
		/// キャラ選択画面に渡すデータ用
		/// </summary>
		public JSONArray ToJson()
		{
			// Returns null, not an empty array, when the list is absent. Entries with an empty
			// persona_id are left out.
			if ( m_personas == null ) return null;

			JSONArray jsonarray = new JSONArray();
			foreach ( var v in m_personas ) {
				if ( string.IsNullOrEmpty( v.m_persona_id ) ) continue;
				var obj = v.ToJson();
				jsonarray.Add( obj );
			}

			return jsonarray;
		}

		/// <summary>
		/// デッキセーブ用。必要なパラメータを絞ったJsonにする
		/// </summary>
		public JSONArray ToJsonForDeckSave()
		{
			// Filters the same way as ToJson but keeps only persona_id and position for each
			// entry.
			if ( m_personas == null ) return null;

			JSONArray jsonarray = new JSONArray();
			foreach ( var v in m_personas ) {
				if ( string.IsNullOrEmpty( v.m_persona_id ) ) continue;
				var obj = new JSONObject();
				obj.Add( "persona_id", new JSONValue( v.m_persona_id ) );
				obj.Add( "position", new JSONValue( v.m_position ) );
				jsonarray.Add( obj );
			}

			return jsonarray;
		}

		/// <summary>
		/// デッキセーブAPI用の見慣れたクラス
		/// </summary>
		public EndPoints.decksave_arg.BoostCard[] ToArgClassesForDeckSave()
		{
			if ( m_personas == null ) return null;

			var ret = new List<EndPoints.decksave_arg.BoostCard>();
			foreach ( var p in m_personas ) {
				if ( string.IsNullOrEmpty( p.m_persona_id ) ) continue;
				var decksaveArg = new EndPoints.decksave_arg.BoostCard();
				decksaveArg.persona_id = p.m_persona_id;
				decksaveArg.position = p.m_position;
				ret.Add( decksaveArg );
			}
			// Returns null both when the list is absent and when every entry was filtered out, so
			// callers never receive an empty array.
			if ( ret.Count > 0 ) {
				return ret.ToArray();
			}

			return null;
		}
	}
	
	[SerializeField]
	private bool m_dbgUpdate = true;
	[SerializeField]
	private Chara[] m_dbgCharas;		// Editorで見るための配列

	/// <summary>
	/// Slot names compared against Persona.m_position. SUPPORT_KEY shares the dictionary key space
	/// with the mst_chara_id values.
	/// </summary>
	public static string POS_COSTUME = "costume";
	public static string POS_HP1 = "hp1";
	public static string POS_HP2 = "hp2";
	public static string SUPPORT_KEY = "support";

	/// <summary>
	/// mst_chara_id -> Chara
	/// m_mst_chara_id を鍵に
	/// </summary>
	private static Dictionary<string, Chara> s_dic;

	void OnDestroy()
	{
	}
	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	#region STATIC
	/// <summary>
	/// ホーム取得・更新、ブースター関連API姿勢成功時に一度行う
	/// </summary>
	public static void SetData( JSONObject api_ret )
	{
		// A null response leaves the current table untouched; any other response replaces the
		// table completely.
		if ( api_ret == null ) return;
		ClearData();
		// Entries added earlier through SetPersona are lost here, because the table is rebuilt
		// from scratch.
		s_dic = new Dictionary<string, Chara>();
		{
			JSONValue charas = api_ret["charas"];
			if (charas != null && charas.Type == JSONValueType.Array)
			{
				for( int i=0 ; i<charas.Array.Length ; ++i )
				{
					JSONObject c = charas.Array[i].Obj;
					string mst_chara_id = JsonUtil.GetString(c, "mst_chara_id", string.Empty);
					// ReadBoosters returns null when there is no "boosters" key. That leaves this
					// Chara with a null list, which the Chara lookups treat as empty.
					List<Persona> personas = ReadBoosters(c);

					var chara = new Chara();
					chara.m_mst_chara_id = mst_chara_id;
					chara.m_personas = personas;
					// Dictionary.Add throws on a repeated mst_chara_id. This includes two entries
					// with a missing id, since both map to the empty string.
					s_dic.Add( chara.m_mst_chara_id, chara );
				}
			}
		}

		{
			JSONValue support = api_ret["support"];
			// The support entry is created only when the supporter has at least one booster;
			// otherwise GetSupportChara returns null.
			if ( support != null && support.Type == JSONValueType.Object ) {
				SupportInfo supporter = SupportInfo.ReadJson( support.Obj );
				if ( supporter != null && supporter.m_boosters != null && supporter.m_boosters.Length > 0 ) {
					List<Persona> personas = new List<Persona>();
					// The SupportInfo boosters are added by reference, unlike Chara.SetPersona,
					// which stores copies.
					foreach ( var v in supporter.m_boosters ) {
						personas.Add( v );
					}

					var chara = new Chara();
					chara.m_mst_chara_id = supporter.m_mst_chara_id;
					chara.m_personas = personas;
					chara.m_is_support = true;
					s_dic.Add( SUPPORT_KEY, chara );
				}
			}
		}
	}
	/// <summary>
	/// Parses the raw response text and delegates to the object overload; an empty string is
	/// ignored, the same way a null object is.
	/// </summary>
	public static void SetData( string api_ret )
	{
		if ( string.IsNullOrEmpty( api_ret ) ) return;
		JSONObject c = JSONObject.Parse( api_ret );
		SetData( c );
	}

	/// <summary>
	/// Json->構造体
	/// </summary>
	public static Persona ReadPersona( JSONObject jsonObj )
	{
		// Each missing key falls back to an empty string or zero, so a partial object still yields
		// a Persona.
		string mst_id = JsonUtil.GetString(jsonObj, "mst_persona_id", string.Empty);
		var persona = new Persona() {
			m_mst_persona_id = mst_id,
			m_persona_id = JsonUtil.GetString(jsonObj, "persona_id", string.Empty),
			m_exp = JsonUtil.GetInt(jsonObj, "persona_exp", 0),
			m_spd_exp = JsonUtil.GetInt(jsonObj, "persona_spd_exp", 0),
			m_skill_exp = JsonUtil.GetInt(jsonObj, "persona_skill_exp", 0),
			m_position = JsonUtil.GetString(jsonObj, "position", string.Empty),
			m_max_lv = JsonUtil.GetInt(jsonObj, "persona_max_level", 0),
		};
		return persona;
	}

	/// <summary>
	/// ブースターのJSONを読んで Persona リストに
	/// </summary>
	public static List<Persona> ReadBoosters( JSONObject jsonObj )
	{
		// Accepts either an array of booster objects or a single object and returns a list in both
		// cases. Any other value type gives an empty list, while a missing key gives null.
		JSONValue jsonVal = jsonObj["boosters"];
		if ( jsonVal == null ) return null; // エラー
		var list = new List<Persona>();

		if (jsonVal.Type == JSONValueType.Array)
		{
			for( int i=0 ; i<jsonVal.Array.Length ; ++i )
			{
				JSONObject j = jsonVal.Array[i].Obj;
				Persona persona = ReadPersona( j );
				list.Add( persona );
			}
		}
		else if (jsonVal.Type == JSONValueType.Object)
		{
			Persona persona = ReadPersona( jsonVal.Obj );
			list.Add( persona );
		}

		return list;
	}

	/// <summary>
	/// JSON->持ってくる
	/// </summary>
	public static JSONArray GetBoostersJson( string mst_chara_id )
	{
		// Returns null when the character is unknown or has no list; otherwise returns the
		// filtered array from Chara.ToJson.
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			JSONArray arr = chara.ToJson();
			return arr;
		}
		return null;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public static void ClearData()
	{
		// Also sets s_dic to null, so every static getter returns null or its empty default until
		// SetData runs again.
		if ( s_dic != null ) {
			s_dic.Clear();
			s_dic = null;
		}
	}
	/// <summary>
	/// キャラブースター関連全取得
	/// </summary>
	public static Chara GetChara( string mst_chara_id )
	{
		// Returns null when the table is not loaded, the id is empty or the id is unknown. Passing
		// SUPPORT_KEY returns the friend support entry.
		if ( s_dic == null ) return null;
		if ( string.IsNullOrEmpty( mst_chara_id ) ) return null;
		Chara ret;
		if ( s_dic.TryGetValue( mst_chara_id, out ret ) ) {
			return ret;
		}
		return null;
	}

	/// <summary>
	/// フレンドサポートの情報
	/// </summary>
	/// <returns>The support chara.</returns>
	public static Chara GetSupportChara()
	{
		return GetChara( SUPPORT_KEY );
	}

	/// <summary>
	/// 各キャラの情報
	/// </summary>
	/// <returns>The charas.</returns>
	public static Chara[] GetCharas()
	{
		// Includes the support entry alongside the normal characters; use m_is_support to tell
		// them apart. The order follows Dictionary enumeration. An empty table returns null rather
		// than an empty array.
		if ( s_dic == null ) return null;

		if ( s_dic.Values.Count > 0 ) {
			var _list = new List<Chara>();
			foreach ( var v in s_dic.Values ) {
				_list.Add( v );
			}
			return _list.ToArray();
		}

		return null;
	}

	/// <summary>
	/// JSON->ブースタ構造体
	/// </summary>
	/// <returns>The persona.</returns>
	/// <param name="mst_chara_id">Mst chara identifier.</param>
	/// <param name="position">Position.</param>
	public static Persona GetPersona( string mst_chara_id, string position )
	{
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.GetPersona( position );
		}
		return null;
	}

	/// <summary>
	/// JSON->フレンドサポートブースタ構造体
	/// </summary>
	public static Persona GetSupportPersona( string position )
	{
		return GetPersona( SUPPORT_KEY, position );
	}

	/// <summary>
	/// 構造体を突っ込む
	/// </summary>
	public static void SetPersona( string mst_chara_id, Persona persona )
	{
		// Creates the character entry on first use, marking it as support only when the id is
		// SUPPORT_KEY itself, then updates or inserts the booster by slot. This writes into s_dic,
		// so SetData must have run first.
		var target = GetChara( mst_chara_id );
		if ( target == null ) {
			target = new Chara();
			target.m_mst_chara_id = mst_chara_id;
			target.m_personas = new List<Persona>();
			target.m_is_support = mst_chara_id == SUPPORT_KEY;
			s_dic.Add( mst_chara_id, target );
		}
		target.SetPersona( persona );
	}
	public static void SetSupportPersona( string mst_chara_id, Persona persona )
	{
		// Always writes under SUPPORT_KEY. The mst_chara_id argument only records which character
		// the supporter uses, and it replaces the previous value on every call.
		var target = GetChara( SUPPORT_KEY );
		if ( target == null ) {
			target = new Chara();
			target.m_personas = new List<Persona>();
			target.m_is_support = true;
			s_dic.Add( SUPPORT_KEY, target );
		}
		target.m_mst_chara_id = mst_chara_id;	// 一応上書きしておく
		target.SetPersona( persona );
	}

	/// <summary>
	/// 衣装を返す
	/// </summary>
	public static Persona GetCostumePersona( string mst_chara_id )
	{
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.GetCostumePersona();
		}
		return null;
	}

	/// <summary>
	/// 衣装なのを返す
	/// </summary>
	/// <returns>The costume identifier.</returns>
	/// <param name="mst_chara_id">Mst chara identifier.</param>
	public static string GetCostumePersonaId( string mst_chara_id )
	{
		// Returns the raw master persona id in the costume slot, unlike GetCostumeId, which maps
		// it to a costume variation.
		Persona p = GetCostumePersona( mst_chara_id );
		if ( p != null ) {
			return p.m_mst_persona_id;
		}
		return string.Empty;
	}

	/// <summary>
	/// 衣装が装備しているパーソナリティをもとに衣装バリエーションを返す
	/// </summary>
	public static string GetCostumeId( string mst_chara_id )
	{
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.GetCostumeId();
		}
		return string.Empty;
	}

	/// <summary>
	/// ブースト適用HPを返す
	/// </summary>
	public static int GetBoostHP( string mst_chara_id )
	{
		// Returns 0 for an unknown character, the same result as a character with no HP boosters.
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.GetBoostHP();
		}
		return 0;
	}

	/// <summary>
	/// ブーストに乗ってるか
	/// </summary>
	public static Chara CheckEquiped( string persona_id )
	{
		// Scans every character, support entry included, and returns the first one holding this
		// card instance.
		if ( s_dic == null ) return null;
		
		if ( s_dic.Values.Count > 0 ) {
			foreach ( var v in s_dic.Values ) {
				Persona p = v.GetPersonaByInstanceId( persona_id );
				if ( p != null ) {
					return v;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// ブースト割り当てを返す
	/// </summary>
	public static string CheckEquipedPosition( string mst_chara_id, string persona_id )
	{
		// Three outcomes: null when the character is unknown, an empty string when the card is not
		// on it, otherwise the slot name.
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.CheckEquipedPosition( persona_id );
		}
		return null;
	}

	/// <summary>
	/// ブーストカード情報取得
	/// </summary>
	/// <returns>The deck save arg.</returns>
	public static EndPoints.decksave_arg.BoostCard[] GetDeckSaveArgs( string mst_chara_id )
	{
		// Returns null for an unknown character or for one with no boosters that can be saved.
		Chara chara = GetChara( mst_chara_id );
		if ( chara != null ) {
			return chara.ToArgClassesForDeckSave();
		}
		return null;
	}

	/// <summary>
	/// キャラクタ詳細用。
	/// キャラクタが装備しているパーソナリティ（衣装）idを返す
	/// </summary>
	public static string GetCostumePersonaIDFromCharaData( JSONObject d )
	{
		// Falls back to mst_enemy_id, so enemy data can also be matched against a persona's owning
		// character.
		string charaId = JsonUtil.GetString( d, "mst_chara_id", string.Empty );
		if ( string.IsNullOrEmpty( charaId ) ) {
			charaId = JsonUtil.GetString( d, "mst_enemy_id", string.Empty );
		}

		// ブーストの costumeポジションに着けているパーソナリティ
		JSONArray boosters;
		if ( d.TryGetArray( "boosters", out boosters ) ) {	// 無い場合があるので、エラーで止まらないように
			foreach( var booster in boosters ) {
				if( booster.Type != JSONValueType.Object ) continue;

				// コスチューム ポジション
				if ( booster.Obj.GetString( "position" ) == BoosterDeck.POS_COSTUME ) {
					string mst_pers_id = JsonUtil.GetString( booster.Obj, "mst_persona_id", string.Empty );
	
					// チェック
					if ( !string.IsNullOrEmpty( charaId ) && !string.IsNullOrEmpty( mst_pers_id ) ) {
						JSONObject personality = ParamWatcher.GetPersonality( mst_pers_id );
						if ( personality != null ) {
							string _id = PersonalityInfo.ReadCharaId( personality );
							if ( charaId == _id ) {
								// ブーストの適用キャラと、キャラが適合。と思われる
								return mst_pers_id;
							}
						}
					}
				}
			}
		}

		// キャラクタが着ているパーソナリティ（衣装）。
		// 他力本願で、当面はキャラみずからが着ている衣装を出す
		{
			// Fallback order is the data's own mst_persona_id, then persona_id; null is returned
			// only when neither key is present.
			string mst_pers_id;
			if( d.TryGetString( "mst_persona_id", out mst_pers_id ) ) {
				return mst_pers_id;
			}
			if ( d.TryGetString( "persona_id", out mst_pers_id ) ) {
				return mst_pers_id;
			}
		}

		return null;
	}
	#endregion STATIC
	#endregion ブースター関係
}
