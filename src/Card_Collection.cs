/*
 * Builds the data for the card collection screen. Start calls init, which fetches the owned
 * persona names from the persona_collection endpoint. It then walks the persona master, counting
 * numbered entries and building a card entry for each owned one, and loads Character_CardSelect
 * additively. Meanwhile Start polls each frame until the Character_CardSelect and CardFilter
 * objects exist, then switches the list mode and sends NGUCameraON. resetSub rebuilds the
 * filtered, sorted selection that GetPersonaInfo and the count methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// カードコレクション（図鑑）画面のクラス
/// </summary>
public class Card_Collection : MonoBehaviour {

	//図鑑総カード枚数のカウンタ
	private int _AllCnt;
	//所持総ペルソナのカウンタ
	private int ownAllCnt;
	//選択表示したカード枚数のカウンタ
	private int ownSelCnt;

	/// <summary>
	/// ショートカットから遷移してきたか
	/// </summary>
	public bool bShortCut;
	/// <summary>
	/// 所持（図鑑）ペルソナHashSet、名前データ
	/// </summary>
	public HashSet<string> hsOwnPersonas = new HashSet<string>();
	/// <summary>
	/// 所持してるペルソナリスト
	/// </summary>
	public List<TeamInfo.MemberCards> lstHavePersonas = new List<TeamInfo.MemberCards>();
	/// <summary>
	/// 選択表示したペルソナリスト
	/// </summary>
	public List<TeamInfo.MemberCards> lstSelPersonas = new List<TeamInfo.MemberCards>();
	/// <summary>
	/// 初期化。
	/// </summary>
	private IEnumerator _init_EndPoints()
	{
		int st = 0;
		JSONObject jsonObj = null;
		yield return StartCoroutine(
			EndPoints.s_inst.ExCall2(
				EndPoints.s_inst.persona_collection(),
				(int _st, JSONObject _json)=>{
					st = _st;
					jsonObj= _json;
				},
				true
			)
		);
		// A non-zero status shows the error dialog and returns to login.
		if( st != 0 )
		{	// ネットワークに異常があったのでエラー用の画面へ
			//ペルソナセットエラー
			yield return StartCoroutine( ErrDlg.OpenSAErr( st, true, null ) );
			// ログインにもどす
			SceneLoader.GoHomeWithLogin();
			yield return 0;
			yield break;
		}

		// Only string elements of the "collection" array are kept; any other shape leaves the set
		// empty, and duplicate names collapse in the HashSet.
		JSONValue jv0 = jsonObj["collection"];
		if( jv0.Type == JSONValueType.Array )
		{
			foreach( JSONValue jv1 in jv0.Array )
			{
				if( jv1.Type == JSONValueType.String )
				{
					hsOwnPersonas.Add( jv1.Str );
				}
			}
		}
	}

	/// <summary>
	/// 開放。
	/// </summary>
	private void OnDestroy()
	{
		hsOwnPersonas.Clear();
		hsOwnPersonas = null;

		lstHavePersonas.Clear();
		lstHavePersonas = null;

		lstSelPersonas.Clear();
		lstSelPersonas = null;
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	private IEnumerator _init()
	{
		yield return StartCoroutine( _init_EndPoints() );
		StartCoroutine( initSub() );
	}
	//--------------------------------------
	private IEnumerator initSub()
	{
		_AllCnt = 0;
		ownAllCnt = 0;
		foreach( var p in ParamWatcher.mst_persona_array.index )
		{
			MstPersona jv = p.Value;
			int no = jv.number;
			// Entries numbered 0 are left out of both totals.
			if( no == 0 )
			{
				continue;
			}

			_AllCnt++;
			if( hsOwnPersonas.Contains( p.Key ) ){
				PersonalityInfo pi = PersonalityInfo.Find( p.Key );
				TeamInfo.MemberCards mc = new TeamInfo.MemberCards();
				mc.m_pi = pi;
				mc.name = p.Key;
				// For example, limit break 2 and max level 50 give level 70; the same value is
				// passed to GetPersonaBoost for Power.
				mc.Level = pi.m_limitbreak * 10 + pi.m_lvMax;
				mc.Speed = pi.m_spdMax;
				mc.Power = ParamWatcher.GetPersonaBoost( pi.m_id, pi.m_limitbreak * 10 + pi.m_lvMax );
				lstHavePersonas.Add( mc );
				ownAllCnt++;
			}
		}
		// Start replaces this with LM_COLLECTION once the loaded scene's objects are found.
		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_COLLECTIONLOAD;

		//図鑑をロードしてから初期化！
		UnityEngine.SceneManagement.SceneManager.LoadScene( "Character_CardSelect", UnityEngine.SceneManagement.LoadSceneMode.Additive );
		yield return true;
	}
	//--------------------------------------
	public IEnumerator resetSub( bool isRenew )
	{
		// When false, filtering is skipped and only the existing selection is re-sorted and
		// counted.
		if( isRenew == true )
		{	// フィルタリングが操作されたよ
			lstSelPersonas.Clear();

			//--------------------------------------
			int i = 0;
			// oder is the list size divided by 100, and a yield happens when i % oder equals 1.
			// With 250 items, oder is 2, so it yields at every odd i. Under 100 items it yields
			// only at the first match. With 100 to 199 items, i % 1 is always 0, so it never
			// yields.
			int oder = lstHavePersonas.Count / 100;
			foreach( TeamInfo.MemberCards mc in lstHavePersonas )
			{
				i++;
				bool goa = CardFilter.refinementItem( mc );
				if( goa == false )
				{
					//絞り込み条件に合致しないため単純に表示対象にしない
					continue;
				}

				// i counts every item, including rejected ones, so the 50th of 200 reports 25
				// percent.
				SceneLoader.s_inst.UpdateProgress( ( i * 100 ) / lstHavePersonas.Count );
				if( oder != 0 )
				{
					if( i % oder == 1 )
					{
						yield return null;
					}
				}else if( i == 1 ){
					yield return null;
				}
				//--------------------------------------
				//検索条件に合致したため追加
				lstSelPersonas.Add( mc );
			}
		}

		//--------------------------------------
		lstSelPersonas.Sort( CardSort.SortProc2 );
		// A snapshot taken here, while SelCnt returns the live count.
		ownSelCnt = lstSelPersonas.Count;
		yield return true;
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	public void init()
	{
		StartCoroutine( _init() );
	}

	/// <summary>
	/// 開始時の初期化。
	/// </summary>
	void Awake()
	{
		// The loading screen is shown through LoadingTC as soon as the object wakes.
		LoadingTC.s_inst.BeginTC( () =>{
			//ローディング画面表示を開始する
			SceneLoader.s_inst.LoadingGUIOn( true );
		});
	}
	/// <summary>
	/// 開始時の初期化。
	/// </summary>
	IEnumerator Start () {
		init();
		// Checks once per frame until both objects from the additive load are present.
		while(true) {
			GameObject go = GameObject.Find("Character_CardSelect");
			GameObject gof = GameObject.Find("CardFilter");
			if( go != null && gof != null )
			{
				Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_COLLECTION;
				go.SendMessage("NGUCameraON",1);
				break;
			}
			yield return true;
		}
	}

	/// <summary>
	/// _ペルソナ情報取得
	/// </summary>
	public PersonalityInfo GetPersonaInfo( int idx )
	{
		// idx indexes the filtered list, so it is valid only after resetSub and below SelCnt.
		return lstSelPersonas[ idx ].m_pi;
	}

	/// <summary>
	/// 前の画面へ戻る
	/// </summary>
	public void returnPage( GameObject go )
	{
		if( go != null )
		{
			Destroy( go );
		}
		// A screen reached by shortcut goes back through ShortCutCtrl; otherwise MenuTop2 is
		// loaded.
		if( bShortCut == true )
		{
			ShortCutCtrl.Jump();
		}else{
			UnityEngine.SceneManagement.SceneManager.LoadScene( "MenuTop2" );
		}
	}

	/// <summary>
	/// 図鑑全てのカード枚数
	/// </summary>
	/// <returns>カード枚数。</returns>
	public int AllCnt()
	{
		return _AllCnt;
	}
	/// <summary>
	/// 所持ペルソナの総数
	/// </summary>
	/// <returns>カード枚数。</returns>
	public int OwnAllCnt()
	{
		return ownAllCnt;
	}
	//--------------------------------------
	/// <summary>
	/// 選択表示ペルソナカウント処理
	/// </summary>
	/// <returns>カード枚数。</returns>
	public int SelCnt()
	{
		return lstSelPersonas.Count;
	}
	//--------------------------------------
	/// <summary>
	/// 所持ペルソナカウント処理
	/// </summary>
	/// <returns>カード枚数。</returns>
	public int OwnSelCnt()
	{
		return ownSelCnt;
	}
}
