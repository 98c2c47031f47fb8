/*
 * Tracks card storage depots: the depot list, the contents of one loaded depot, and per-master-id
 * counts of the cards in it. It moves cards between the deck and a depot through the server.
 * Coroutines call EndPoints and leave their results in public fields such as m_selectDepotNo,
 * depotEndPointsStaturs, depotMoveNo, depotMoveCount and checkIDIndex for the screen to read
 * afterwards. DepotIn needs the depot list from _InitDepotList; DepotOut and
 * MakeTeamInfoMemberCards need a depot loaded by InitDepotList(int). After a successful move,
 * counts and depot_count are updated locally in place rather than reloaded.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System.Collections;
using System.Collections.Generic;
public class CardDepotManager : MonoBehaviour
{
	public JSONArray depotListjsonArray;	//倉庫情報
	private JSONArray charasArray, personasArray;// API返答時の選択した倉庫の中身

	/// <summary>
	/// One entry per card in the loaded depot, in personasArray order.
	/// </summary>
	public List<personasJsonIndex> lstAllDepotPersonas = new List<personasJsonIndex>();//倉庫の全情報

	public int m_selectDepotNo = -1;					//選択した倉庫NO(1オリジン)
	public int m_selectDepotCardCount = 0;				//選択した倉庫のカードの所持数

	Dictionary<string, int> cardCounter = new Dictionary<string, int>() ;//同一カードの所持数（MST_PERSONA_IDで管理）

	string depottxt = string.Empty;						// 倉庫API返答時取得一時格納

	/// <summary>
	/// Starts at -1. DepotOut checks it against max_personas and raises it after a successful
	/// withdrawal.
	/// </summary>
	public int deckCardCount = -1;						//デッキのカードの所持数

	public int depotCardMax;							//倉庫のMAXカード数

	/// <summary>
	/// 0 on success, -1 when a local capacity check rejects the move, otherwise the server status.
	/// </summary>
	public int depotEndPointsStaturs;					//倉庫API返答ステータス

	public int depotMoveNo = -1;						//倉庫異動のデポ番号
	public int depotMoveCount;  						//倉庫異動のカード枚数

	public int checkIDIndex; 							//倉庫異動前を確認するため
	public bool isDepotOutToDeck;						//倉庫API引出し時のフラグ(ホーム画面のみ）
	//-----------------------------------------------------
	/// <summary>
	/// 静的変数1
	/// </summary>
	public static CardDepotManager s_inst = null;
	//-----------------------------------------------------
	void Awake() {
		// 初期化
		if( s_inst == null ) s_inst = this;
	}
	/// <summary>
	/// Clears the collections and sets them to null, so this instance cannot be used after it is
	/// destroyed.
	/// </summary>
	void OnDestroy()
	{
		if(depotListjsonArray!=null){depotListjsonArray.Clear();depotListjsonArray=null;}
		if(charasArray!=null){charasArray.Clear();charasArray=null;}
		if(personasArray!=null){personasArray.Clear();personasArray=null;}
		lstAllDepotPersonas.Clear();lstAllDepotPersonas = null;
		cardCounter.Clear();cardCounter = null;
	}

	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// 倉庫一覧取得コルーチン
	/// </summary>
	public IEnumerator _InitDepotList(System.Action _act = null)
	{
		// Any nonzero status leaves depotListjsonArray null. The callback runs in both cases, so
		// it must check the array itself.
		int st = 0;
		JSONObject jsonObj = null;
		yield return StartCoroutine(EndPoints.s_inst.ExCall2(EndPoints.s_inst.depotlist(), (_st,_json)=>{
			st = _st;jsonObj = _json;
		} ,true ));
		if(st == 0){
			//正常に取得できたら
			depotListjsonArray = jsonObj.GetArray("depots");	
		}else{
			depotListjsonArray = null;	
		}
		if(_act!=null)_act();
		yield return true;
	}
	
	/// <summary>
	/// 倉庫一覧取得
	/// </summary>
	public void InitDepotList(System.Action _act)
	{
		StartCoroutine(_InitDepotList(_act));
	}

	/// <summary>
	/// 【倉庫画面専用】
	/// カードにたいするもちかずカウンターカウント＋１
	/// </summary>
	void cardCounterUp(string name)
	{
		// The first time a master id is seen, its count starts at 1.
		if(cardCounter.ContainsKey(name))
		{
			cardCounter[name] ++ ;
		}
		else
		{
			cardCounter.Add(name, 1);
		}
	}
	/// <summary>
	/// 【倉庫画面専用】
	/// カードにたいする持ち数カウンターカウント−１
	/// </summary>
	void cardCounterDown(string name)
	{
		// Unknown ids are ignored, and a count never drops below zero.
		if(cardCounter.ContainsKey(name))
		{
			cardCounter[name] -- ;
			if(cardCounter[name] < 0){cardCounter[name] = 0;}
		}
	}
	/// <summary>
	/// カードの持ち数確認（カードの名前で持ち数を返す・持ち数に関しての重要ポイントは
	///　倉庫に入れ時にデッキからくる可能性があるため
	/// TeamInfoのcardCounterDown{カウントをデクリメント）と上手に関連付けたことです。
	/// </summary>
	public int getCardCounter(string name)
	{
		if(name == null){return 0;}
		if(cardCounter.ContainsKey(name))
		{
			return cardCounter[name] ;
		}
		return 0;
	}
	/// <summary>
	/// APIからパース処理までコルーチン
	/// </summary>
	public IEnumerator _init_EndPoints(int depotNo)
	{
		// Stores the raw response text in depottxt for InitDepotList to parse. m_selectDepotNo
		// becomes depotNo on success and -1 on failure, which is how the caller learns the
		// outcome.
		int st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall( EndPoints.s_inst.depotload(depotNo),
		                                                    (_st,_txt)=>{
			st = _st;
			depottxt = _txt;
		},true ));
		if(st == 0){
			m_selectDepotNo = depotNo;
		}else{
			m_selectDepotNo = -1;
		}
		yield return true;
	}

	/// <summary>
	/// 
	/// 倉庫深度の中身取得
	/// </summary>
	/// <returns>The depot list.</returns>
	public IEnumerator InitDepotList(int depotNo ,bool isClear = false)
	{
		// The server is called only when a different depot is requested. Asking again for the
		// loaded depot rebuilds the index list only when isClear is true.
		if(m_selectDepotNo != depotNo)
		{
			m_selectDepotCardCount = 0;	
			yield return StartCoroutine(_init_EndPoints(depotNo));
			// Ends without rebuilding; m_selectDepotCardCount was already reset to 0 above.
			if(m_selectDepotNo == -1){yield break;}	
			
			JSONObject jsonObj = JSONObject.Parse(depottxt);
			JSONValue val ;
			val = jsonObj["personas"];
			if(val != null)
			{
				personasArray = val.Array;
				m_selectDepotCardCount = personasArray.Length;
			}
			val = jsonObj["charas"];
			if(val != null)
			{
				charasArray = val.Array;
			}
			// A newly loaded depot always rebuilds the index list and the counts.
			isClear = true;
		}
		
		if(isClear)
		{	// クリア(倉庫番号切替＋画面戻り後の再度処理対応)
			lstAllDepotPersonas.Clear();
			cardCounter.Clear();
			// Example: a depot holding three copies of one card and one copy of another yields
			// four index entries and counts of 3 and 1.
			for(int i = 0 ; i < m_selectDepotCardCount ; i++ )
			{
				var pji = new personasJsonIndex();
				pji.m_index = i;
				pji.m_select = -1;
				lstAllDepotPersonas.Add(pji);	
				cardCounterUp(JsonUtil.GetString(personasArray[i].Obj, "mst_persona_id", string.Empty));	//カウントアップ
			}
		}
		yield return true;
	}

	/// <summary>
	/// 倉庫に入れるメソッド
	/// </summary>
	public IEnumerator DepotIn(int depotNoIndex,string checkID)
	{
		// Stores every flagged deck card, not only checkID. checkIDIndex records where checkID sat
		// in the member list, or stays -1.
		depotEndPointsStaturs = 0;
		
		var lstSelectIndex = new List<int>();
		checkIDIndex = -1;
		int i=0;TeamInfo.MemberCards mc;
		while(i < TeamInfo.s_inst.m_MemberCardList.Count)
		{
			mc = TeamInfo.s_inst.m_MemberCardList[i];
			// A PowerUpIndex above zero marks a deck card selected for storing; the count is
			// lowered only once the server accepts the move.
			if(mc.PowerUpIndex > 0)
			{
				lstSelectIndex.Add(i);
				if(mc.ID == checkID)
				{//倉庫に格納後の記録
					checkIDIndex = i;	
				}
			}
			i++;
		}
		
		string[] personaAry = new string[lstSelectIndex.Count];
		int personaAryIndex=0;
		foreach(var temp in lstSelectIndex)
		{
			mc = TeamInfo.s_inst.m_MemberCardList[temp];
			personaAry[personaAryIndex] = mc.ID.Clone().ToString();
			personaAryIndex ++;
		}
		// 倉庫に送る枚数をストックに保持
		depotMoveCount = personaAryIndex;
		//倉庫番号を取得
		depotMoveNo = (int)depotListjsonArray[depotNoIndex].Obj.GetNumber("depot_no");
		//倉庫一杯チェックデータ取り出し
		foreach(JSONValue _temp in depotListjsonArray)
		{
			// Capacity check example: depot_count 95 plus 10 selected cards against a depotCardMax
			// of 100 sets the status to -1 and ends without calling the server.
			if((int)_temp.Obj.GetNumber("depot_no") == depotMoveNo)
			{
				int depotCount = (int)_temp.Obj.GetNumber("depot_count");
				if(depotCount + personaAryIndex > depotCardMax)
				{//倉庫オーバ
					depotEndPointsStaturs = -1;
					yield break;
				}
			}
		}
		
		int st = 0;
		// The source is 0 and the destination is depotMoveNo, the reverse order of DepotOut's
		// call.
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.depotsave(0, depotMoveNo, personaAry)
		                                                    ,(_st,_txt)=>{st = _st;},true ));

		depotEndPointsStaturs = st;
		if(st == 0){	//成功時情報を変更する（倉庫はAPI返答がないため内部で処理）
			
			// Each moved card's deck count drops, and its PowerUpIndex becomes -4, so it is no
			// longer treated as selected.
			foreach(var temp in lstSelectIndex)
			{
				TeamInfo.s_inst.cardCounterDown(TeamInfo.s_inst.m_MemberCardList[temp]);
				TeamInfo.s_inst.m_MemberCardList[temp].PowerUpIndex = -4;
			}
			
			
			//倉庫データの変更
			foreach(JSONValue _temp in depotListjsonArray)
			{
				if((int)_temp.Obj.GetNumber("depot_no") == depotMoveNo)
				{
					// Replaces depot_count by removing and re-adding it, raised by the number of
					// cards stored, so the list stays current without another depotlist call.
					int depotCount = (int)_temp.Obj.GetNumber("depot_count");
					_temp.Obj.Remove("depot_count");
					_temp.Obj.Add("depot_count", new JSONValue((double)(depotCount + personaAryIndex)));
				}
			}
		}
		yield return true;
	}

	/// <summary>
	/// 倉庫から出すメソッド
	/// </summary>
	public IEnumerator DepotOut(int checkIndex)
	{
		depotEndPointsStaturs = 0;
		var lstSelectIndex = new List<int>();
		foreach(personasJsonIndex _temp in lstAllDepotPersonas)
		{
			// Collects the depot cards marked for withdrawal. If none are marked, the coroutine
			// ends with status 0 and no server call.
			if(_temp.m_select > 0)
			{
				lstSelectIndex.Add(_temp.m_index);
			}
		}
		if(lstSelectIndex.Count <= 0){yield break;}
		string[] personaAry = new string[lstSelectIndex.Count];
		int personaAryIndex=0;
		checkIDIndex = -1;
		foreach(var temp in lstSelectIndex)
		{
			personaAry[personaAryIndex] = JsonUtil.GetString(personasArray[temp].Obj, "persona_id", string.Empty);
			personaAryIndex ++;
			if(temp == checkIndex)
			{
				checkIDIndex = temp;
			}
		}
		
		// Example: a deck of 98 plus 3 selected cards against a max_personas of 100 sets the
		// status to -1 and makes no call.
		if(deckCardCount + personaAryIndex > (int)ParamWatcher.playerInfo.GetNumber("max_personas"))
		{//デッキ最大数オーバ
			depotEndPointsStaturs = -1;
			yield break;
		}
		
		// 倉庫からデッキに送る枚数をストックに保持
		depotMoveCount = personaAryIndex;
		//倉庫番号を取得
		depotMoveNo = m_selectDepotNo;
		
		int st = 0;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.depotsave(m_selectDepotNo, 0, personaAry)
		                                                    ,(_st,_txt)=>{st = _st;},true ));
		depotEndPointsStaturs = st;
		if(st == 0){	//成功時情報を変更する
			foreach(var temp in lstSelectIndex)
			{
				// Withdrawn entries get m_select -4, which fails the "above zero" test, so they
				// are not sent again.
				lstAllDepotPersonas[temp].m_select = -4;
				cardCounterDown(JsonUtil.GetString(personasArray[temp].Obj, "mst_persona_id", string.Empty));
			}
			//倉庫データの変更
			foreach(JSONValue _temp in depotListjsonArray)
			{
				if((int)_temp.Obj.GetNumber("depot_no") == m_selectDepotNo)
				{
					int depotCount = (int)_temp.Obj.GetNumber("depot_count");
					_temp.Obj.Remove("depot_count");
					// Lowers depot_count by the number of cards withdrawn.
					_temp.Obj.Add("depot_count", new JSONValue((double)(depotCount - personaAryIndex)));
				}
			}
			deckCardCount += personaAryIndex; //持ち数更新
			// Set for the caller to notice; nothing in this class resets it.
			isDepotOutToDeck = true;
		}
		yield return true;
	}
	/// <summary>
	/// 
	/// 倉庫カード下画面に出すから一覧にする
	/// 
	/// </summary>
	public TeamInfo.MemberCards MakeTeamInfoMemberCards(int index)
	{
		// Builds a deck-style card from the depot entry at index, which must lie within
		// personasArray.
		JSONObject card = personasArray[index].Obj;
		// パーソナリティの基本情報
		System.DateTime _date;
		// A missing or unparsable create_date falls back to the current local time.
		if ( ParamWatcher.CnvStrToUTC( JsonUtil.GetString(card,"create_date",string.Empty), out _date ) ) {
			_date = _date.ToLocalTime();
		} else {
			_date = System.DateTime.Now;
		}
		TeamInfo.MemberCards m = new TeamInfo.MemberCards();
		
		m.ID = JsonUtil.GetString(card, "persona_id", string.Empty);
		m.No = index;
		m.name = JsonUtil.GetString(card,"mst_persona_id",string.Empty);
		m.m_pi = PersonalityInfo.Find(m.name);
		m.MaxLevel = 0;
		m.Level = 0;
		m.Power = 0;
		m.Speed = 0;
		m.create_date = _date;
		m.PowerUpIndex = -100;
		m.isRenew = false;
		// isLockOrg keeps the lock state as loaded, alongside isLock.
		m.isLock = m.isLockOrg = JsonUtil.GetBoolean( card, "locked", false );
		
		// exp
		m.Exp = JsonUtil.GetInt(card,"persona_exp",0);
		m.SpedExp = JsonUtil.GetInt(card,"persona_spd_exp",0);
		m.SkilExp = JsonUtil.GetInt(card,"persona_skill_exp",0);
		m.MaxLevel = JsonUtil.GetInt(card,"persona_max_level",0);
		
		// Levels are derived from the exp totals through the ParamWatcher tables, and Power from
		// the resulting level, so the exp fields must be read first.
		m.Level = ParamWatcher.mst_lvup_persona_array.GetLvInExp( m.Exp, 1 );
		m.Speed = ParamWatcher.mst_lvup_persona_spd_array.GetLvInExp( m.SpedExp, 1 );
		m.Skil = ParamWatcher.mst_lvup_persona_skill_array.GetLvInExp( m.SkilExp, 1 );
		
		m.Power = (int)TeamInfo.GetCardPower( m.name, m.Level );
		
		//属性
		m.Point = -1;
		//とくせい
		m.TokuseiLevel = JsonUtil.GetInt(card,"tokusei_lv",0);
		return m;
	}
	//-----------------------------------------------------
	public  class personasJsonIndex
	{
		/// <summary>
		/// Position in personasArray, so the entry can be mapped back to its JSON.
		/// </summary>
		public int m_index;
		/// <summary>
		/// Selection state: starts at -1, a value above zero queues the card for DepotOut, and -4
		/// marks it as withdrawn.
		/// </summary>
		public int m_select;

	}
	//-----------------------------------------------------
}
