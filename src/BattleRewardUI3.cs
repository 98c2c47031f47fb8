/*
 * Builds a reward list in an NGUI scroll view: Init turns each entry of an InitParam into a row,
 * one coroutine at a time, then asks the grid to lay the rows out. Each row comes from a prefab,
 * is nested under the grid, reports taps back here and is bound to the scroll view for dragging.
 * Open, Open2 and Close drive the window, and IsTap lets a caller poll whether the player has
 * tapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleRewardUI3 : MonoBehaviour {

	//rewards
	public UIScrollView m_scrollView = null;
	public UIGrid m_scrollViewGrid = null;
	public GameObject m_scrollItemPresentPrefab = null;

	public UIButton		m_nextButton = null;

	void OnDestroy(){
		m_scrollItemPresentPrefab = null;
		m_scrollViewGrid = null;
		m_scrollView = null;
		m_nextButton = null;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}


	public class InitParam{
		public class Item{
			public RewardInfo m_rewardInfo;
			public ItemInfo m_itemInfo;

			~Item(){
				m_rewardInfo = null;
				m_itemInfo = null;
			}
		};

		public Item[] m_items = null;

		~InitParam(){
			m_items = null;
		}
	}
	/// <summary>
	/// Rows are numbered from 0 in input order, and each AddItem finishes, icon load included,
	/// before the next starts. A null or empty m_items goes straight to the reposition. Every entry
	/// needs a non-null m_itemInfo and m_rewardInfo.
	/// </summary>
	public IEnumerator Init(InitParam param){
		if (param.m_items != null && param.m_items.Length > 0) {
			int itemNo = 0;
			foreach (var item in param.m_items) {
				yield return StartCoroutine (AddItem (itemNo++, m_scrollItemPresentPrefab, item.m_itemInfo.m_id, item.m_rewardInfo.m_count));
			}
		}

		var grid = m_scrollViewGrid.gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
	}

	//アイテム増設
	IEnumerator AddItem(int no, GameObject prefab, string itemId, int itemCount)
	{
		GameObject itemObject = GameObject.Instantiate(prefab) as GameObject;
		// The zero-padded index comes first, so row 7 of a prefab named Row is called 007Row.
		itemObject.name = no.ToString("000") + prefab.name;

		BUtil.Nest(m_scrollViewGrid.gameObject, itemObject, false);

		//行クリック通知
		UIEventTrigger tr = itemObject.GetComponent<UIEventTrigger>();
		if(tr != null){
			// The handler is bound by method name, so renaming OnClickLine breaks row taps without
			// a compile error.
			EventDelegate ev = new EventDelegate(this, "OnClickLine");
			tr.onClick.Add(ev);
		}
		BattleRewardUI3_Item item = itemObject.GetComponent<BattleRewardUI3_Item>();
		yield return StartCoroutine(item.Init(itemId, itemCount));

		UIDragScrollView sview = itemObject.GetComponent<UIDragScrollView> ();
		sview.scrollView = m_scrollView;
	}

	//アイテム破壊
	public void DestroyItems()
	{
		// Rows are found through their UIDragScrollView. Each one is unhooked and taken off the
		// grid before Destroy, so it leaves the grid at once.
		var drags = m_scrollViewGrid.gameObject.GetComponentsInChildren<UIDragScrollView> ();
		if(drags != null){
			foreach(var drag in drags){
				UIEventTrigger tr = drag.gameObject.GetComponent<UIEventTrigger>();
				if(tr != null){
					tr.onClick.Clear ();
				}

				drag.scrollView = null;
				drag.gameObject.transform.parent = null;
				GameObject.Destroy (drag.gameObject);
			}
		}
	}

	//リポジション
	public void reposition()
	{
		var grid = m_scrollViewGrid.gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
	}


	public void Open()
	{
		//一時的に描画させてアイテム生成と整列をさせる
		var panel = m_scrollView.gameObject.GetComponent<UIPanel>();
		if(panel != null){
			panel.alpha = 0.999f;
		}

		BUtil.PlayTween(gameObject, 1);

		//effect
		SEADMan.Play("bt_result_window_open", 0, SEADMan.soundType.ETC);
	}

	public void Open2()
	{
		// Brings the panel to full alpha after Open left it at 0.999.
		var panel = m_scrollView.gameObject.GetComponent<UIPanel>();
		if(panel != null){
			panel.alpha = 1.0f;
		}
	}

	public void Close()
	{
		BUtil.PlayTween(gameObject, 3);
	}

	#region EVENT
	//クマボタンか行をタップ
	private bool m_tap = false;
	public void OnClickNext()
	{
		m_tap = true;
	}
	public void OnClickLine()
	{
		m_tap = true;
	}
	public bool IsTap()
	{
		return m_tap;
	}
	#endregion
}
