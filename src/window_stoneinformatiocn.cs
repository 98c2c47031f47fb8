/*
 * Jewel balance dialog. init starts a coroutine that calls get_jewel_info. A nonzero status opens
 * the error dialog and leaves the labels untouched. Otherwise it fills total, paid and free counts
 * from the reply and the fragment count from ParamWatcher. OnClickReturn is ignored until loading
 * ends, and that happens after a failure too.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class window_stoneinformatiocn : MonoBehaviour
{
	public UILabel m_freestonenumber;
	public UILabel m_paidstonenumber;
	public UILabel m_totalstonenumber;
	public UILabel m_fragmentstonenumber;

	/// <summary>
	/// Starts false, so Return does nothing until init has been called and its coroutine has
	/// finished.
	/// </summary>
	bool isInitDone = false;
	
	private GameObject m_EventTerget;
	
	void OnDestroy()
	{
		m_freestonenumber = null;
		m_paidstonenumber= null;
		m_totalstonenumber = null;
		m_fragmentstonenumber = null;
		m_EventTerget = null;
	}
	
	IEnumerator _init_EndPoints()
	{
		int st = 0;
		string txt = string.Empty;
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.get_jewel_info(),
													(int _st, string _txt) => { st = _st; txt= _txt; }, true));
		if( st != 0 ){
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true));
			// Ending here still lets _init set isInitDone once the error dialog has finished.
			yield break;
		}

		// ステータス描画処理.
		JSONObject ret = JSONObject.Parse(txt);
		int count = JsonUtil.GetInt(ret, "jewel");
		m_totalstonenumber.text = count.ToString();

		count = JsonUtil.GetInt(ret, "paid_jewel");
		m_paidstonenumber.text = count.ToString();

		count = JsonUtil.GetInt(ret, "free_jewel");
		m_freestonenumber.text = count.ToString();

		// 残高の取得.
		m_fragmentstonenumber.text = ParamWatcher.GetItemCount("jewel_fragment").ToString();
	}
	
	IEnumerator _init()
	{
		yield return StartCoroutine(_init_EndPoints());
		isInitDone = true;
	}

	// 石の所持情報を初期化する
	public void init()
	{
		isInitDone = false;

		StartCoroutine(_init());
	}

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public GameObject EventTerget { get { return m_EventTerget; } set { m_EventTerget = value; } }
	
	public void OnClickReturn()
	{
		if (!isInitDone) {
			return;
		}
		
		if (m_EventTerget != null)
		{
			m_EventTerget.SendMessage("OnClickCloseDialg", this.gameObject);
		}
	}
}
