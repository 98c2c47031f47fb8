/*
 * Shows combat point bonuses on the battle result screen one at a time. The Set methods register
 * each positive amount in call order, Show and ShowNext reveal them in that order with a sound,
 * and ShowAll reveals all of them without counting.
 */
using System;
using UnityEngine;

public class BattleResultCP : MonoBehaviour
{
	public GameObject m_overKillBonus;
	public GameObject m_allAliveBonus;
	public GameObject m_specialFinishBonus;
	public GameObject m_totalGetCp;

	private GameObject[]		m_showArray;
	private int					m_showIndex;


	void OnDestroy()
	{
		m_overKillBonus				= null;
		m_allAliveBonus				= null;
		m_specialFinishBonus		= null;
		m_totalGetCp				= null;
		m_showArray					= null;
	}

	void Awake()
	{

	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void In()
	{
		gameObject.SetActive(true);
		BUtil.PlayTween(gameObject, 1);
		SEADMan.Play("bt_result_window_open");
	}

	public void Out()
	{
		BUtil.PlayTween(gameObject, 3);
	}
	
	private ResultUI_Value _GetValue(GameObject go)
	{
		// Adds the value component when missing, so any bonus object works here.
		ResultUI_Value value = go.GetComponent<ResultUI_Value>();
		if (value == null) {
			value = go.AddComponent<ResultUI_Value>();
		}
		return value;
	}

	private void _SetBonus(GameObject go, int n)
	{
		if (go == null) {
			return;
		}

		// Zero or negative amounts are never registered, so they are skipped when showing.
		if (n <= 0) {
			return;
		}

		ResultUI_Value value = _GetValue(go);
		value.SetCount(0, n);

		if (m_showArray == null) {
			m_showArray = new GameObject[1];
			m_showArray[0] = go;
		} else {
			// Grows the array by one per call: the first bonus makes length 1, and the second
			// copies it into a length-2 array.
			GameObject[] valArray = new GameObject[m_showArray.Length + 1];
			m_showArray.CopyTo(valArray, 0);
			valArray[m_showArray.Length]	= go;
			m_showArray						= valArray;
			valArray						= null;
		}
	}
	
	public void SetOverKillBonus(int n)		{ _SetBonus(m_overKillBonus,		n); }
	public void SetAllAliveBonus(int n)		{ _SetBonus(m_allAliveBonus,		n); }
	public void SetSpecialFinishBonus(int n){ _SetBonus(m_specialFinishBonus,	n); }
	public void SetTotalGetCp(int n)		{ _SetBonus(m_totalGetCp,			n); }

	private void _ShowBonus(GameObject go)
	{
		ResultUI_Value value = _GetValue(go);
		value.On(1);

		SEADMan.Play("bt_result_bonusitem");
	}

	private void _ShowBonusNotCount(GameObject go)
	{
		ResultUI_Value value = _GetValue(go);
		value.On(1);
		value.EndCount();
	}

	public void ShowOverKillBonus()			{ _ShowBonus(m_overKillBonus); }
	public void ShowAllAliveBonus()			{ _ShowBonus(m_allAliveBonus); }
	public void ShowSpecialFinishBonus()	{ _ShowBonus(m_specialFinishBonus); }
	public void ShowTotalGetCp()			{ _ShowBonus(m_totalGetCp); }

	public bool Show()
	{
		if (m_showArray == null || m_showArray.Length == 0) {
			return true;
		}

		// Starting at -1 lets ShowNext step to index 0. With overkill 5, all alive 0 and total 12,
		// two entries exist; Show reveals overkill and returns false, ShowNext reveals total and
		// returns false, and the next call returns true.
		m_showIndex				= -1;
		return ShowNext();
	}

	public bool ShowNext()
	{
		if (m_showArray == null || m_showArray.Length == 0) {
			return true;
		}

		m_showIndex ++;
		if (m_showIndex >= m_showArray.Length) {
			return true;
		}

		_ShowBonus(m_showArray[m_showIndex]);
		return false;
	}

	/// <summary>
	/// Skips counting and shows every final value; with no bonus set it does nothing.
	/// </summary>
	public void ShowAll()
	{
		if (m_showArray == null) {
			return;
		}

		for (int i = 0; i < m_showArray.Length; i ++) {
			_ShowBonusNotCount(m_showArray[i]);
		}

		// Moving the index past the end makes later ShowNext calls return true.
		m_showIndex				= m_showArray.Length;
	}

	public bool IsCountFinish()
	{
		// Reads the entry at the current index, so it expects Show or ShowNext to have just
		// revealed one.
		ResultUI_Value value	= _GetValue(m_showArray[m_showIndex]);
		return value.IsCountFinish();
	}
}
